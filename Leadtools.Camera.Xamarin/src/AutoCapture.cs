/*
 * Decides from successive camera preview frames whether the view is steady enough to capture.
 * CheckStability is meant to be called once per frame. It compares each frame with a clone of the
 * previous one, and after three steady frames it runs either document corner detection or text and
 * QR barcode detection, depending on CaptureMethod, and then sets IsStable. CheckHoldStability
 * instead judges a single image by blur, QR presence and amount of text, reading the barcode
 * counter that only CheckStability advances. Each detection command runs inline on iOS, and
 * elsewhere on a thread-pool task that the caller blocks on.
 */
using Leadtools.ImageProcessing.Core;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Leadtools.Camera.Xamarin
{
    /// <summary>
    /// This class represents an auto capture processor which uses the image to check the stability .
    /// </summary>
    public class AutoCapture
    {
        private bool _isStable;
        /// <summary>
        /// Counts consecutive frames whose correlation with the previous frame exceeded 0.9;
        /// detection starts once it reaches 3.
        /// </summary>
        private int _stabilityCount = 0;
        /// <summary>
        /// Raised by text-detection failures and QR misses. Above 3 it enables the QR check, and it
        /// wraps to 0 once a QR miss pushes it past 6.
        /// </summary>
        private int _barcodeCounter = 0;
        /// <summary>
        /// Counts consecutive document detections whose corners stayed close to the previous ones;
        /// reaching 2 sets IsStable.
        /// </summary>
        private int _documentDetectedStability = 0;
        /// <summary>
        /// Corners from the last document detection, compared index by index with the next
        /// detection.
        /// </summary>
        List<LeadPoint> _documentPoints = null;

        /// <summary>
        /// Clone of the previous frame, owned and disposed by this class.
        /// </summary>
        RasterImage _referenceImage;

        /// <summary>
        /// The result of the stability check.
        /// </summary>
        public bool IsStable
        {
            get
            {
                return _isStable;
            }
            internal set
            {
                _isStable = value;
            }
        }
        /// <summary>
        /// Selects which detector CheckStability runs once frames are steady. DocumentDetection, as
        /// the zero value, is the default for CaptureMethod.
        /// </summary>
        public enum AutoCaptureMethod
        {
            DocumentDetection,
            TextDetection
        }

        /// <summary>
        /// The method used to decide whether the image is stable.
        /// </summary>
        public AutoCaptureMethod CaptureMethod { get; set; }

        /// <summary>
        /// Resets the internal stability counter.
        /// </summary>
        public void Reset()
        {
            // Only the flag, frame counter and reference image are cleared; _barcodeCounter,
            // _documentPoints and _documentDetectedStability carry over to later frames.
            IsStable = false;
            _stabilityCount = 0;
            _referenceImage?.Dispose();
            _referenceImage = null;
        }

        /// <summary>
        /// This method checks if the image is well focused and stable.
        /// </summary>
        /// <param name="image">Input image.</param>
        /// <returns>True if the image is well focused and stable, otherwise false.</returns>
        public bool CheckHoldStability(RasterImage image)
        {
            // Off iOS the command runs on a thread-pool task and this call blocks until it
            // finishes, so the method is synchronous either way.
            var blurDetectionCommand = new BlurDetectionCommand();
            if (Platform.IsIOS)
                blurDetectionCommand.Run(image);
            else
                Task.Run(() => { blurDetectionCommand.Run(image); }).Wait();
            // A blur extent above 0.8 is accepted at once, without the QR or text checks.
            if (blurDetectionCommand.BlurExtent > 0.8 && blurDetectionCommand.BlurExtent != 0)
                return true;

            // Check for barcode's presence within the image captured.
            if (_barcodeCounter > 3)
            {
                // This check is only tried once CheckStability has raised _barcodeCounter above 3.
                var detectQRBarcodeCommand = new DetectQRBarcodeCommand();
                if (Platform.IsIOS)
                    detectQRBarcodeCommand.Run(image);
                else
                    Task.Run(() =>
                    {
                        detectQRBarcodeCommand.Run(image);
                    }).Wait();
                if (detectQRBarcodeCommand.QRBarcodeFound)
                    return true;
            }
            var previewTextDetectionCommand = new PreviewTextDetectionCommand();
            if (Platform.IsIOS)
                previewTextDetectionCommand.Run(image);
            else
                Task.Run(() => previewTextDetectionCommand.Run(image)).Wait();
            // This text rule is stricter than the one in CheckStability: at least 5 lines and more
            // than 64 characters.
            if(previewTextDetectionCommand.TextLinesCount >= 5 && previewTextDetectionCommand.CharactersCount > 64)
                return true;
            return false;
        }

        /// <summary>
        /// Method checks the camera stability. 
        /// </summary>
        /// <param name="rasterImage">A <see cref="RasterImage"/> object which contains information about the source image.</param>
        public void CheckStability(RasterImage rasterImage)
        {
            // Kept so the previous reference can be disposed once the correlation has used it.
            var oldRefImage = _referenceImage;
            // Without a reference, or with a frame of different size, no correlation is possible,
            // so the frame only becomes the new reference.
            if (_referenceImage != null && _referenceImage.Width == rasterImage.Width && _referenceImage.Height == rasterImage.Height)
            {
                var comparator = new PreviewsCorrelationCommand();

                comparator.ReferenceImage = _referenceImage;
                comparator.Run(rasterImage);

                // The current frame is cloned before the old reference is disposed, so the next
                // call compares against the immediately preceding frame.
                _referenceImage = rasterImage.Clone();
                oldRefImage.Dispose();
                oldRefImage = null;

                // A single frame correlating at or below 0.9 restarts the count.
                if (comparator.Rate2 > 0.9)
                {
                    _stabilityCount++;
                }
                else
                {
                    _stabilityCount = 0;
                    return;
                }
            }
            else
            {
                _referenceImage?.Dispose();
                _referenceImage = rasterImage.Clone();
                return;
            }

            // Example: frame 1 becomes the reference, and frames 2 to 4 each correlate above 0.9,
            // giving counts 1, 2 and 3. Detection first runs on frame 4 and then on every further
            // steady frame, because a successful detection does not reset the count.
            if (_stabilityCount >= 3)
            {
                if (CaptureMethod == AutoCaptureMethod.DocumentDetection)
                {
                    var documentDetectionCommand = new DocumentDetectionCommand();

                    if (Platform.IsIOS)
                        documentDetectionCommand.Run(rasterImage);
                    else
                        Task.Run(() => { documentDetectionCommand.Run(rasterImage); }).Wait();


                    if (documentDetectionCommand.CornerPoints != null && documentDetectionCommand.CornerPoints.Count == 4)
                    {
                        foreach (LeadPoint point in documentDetectionCommand.CornerPoints)
                        {
                            // Every corner must lie at least 10 pixels inside the frame; on a
                            // 640-wide image X must be between 10 and 630, otherwise the count
                            // restarts.
                            if (!(point.X >= 10) || !(point.Y >= 10) ||
                                !(point.X <= rasterImage.Width - 10) || !(point.Y <= rasterImage.Height - 10))
                            {
                                IsStable = false;
                                _stabilityCount = 0;
                                return;
                            }
                        }
                        if (_documentPoints == null)
                        {
                            _documentPoints = new List<LeadPoint>(documentDetectionCommand.CornerPoints);
                        }
                        else
                        {
                            var result = true;
                            for (int i = 0; i < 4; i++)
                            {
                                // A corner counts as moved only when it shifted more than 20 in
                                // both X and Y.
                                if (System.Math.Abs(documentDetectionCommand.CornerPoints[i].X - _documentPoints[i].X) > 20 &&
                                    System.Math.Abs(documentDetectionCommand.CornerPoints[i].Y - _documentPoints[i].Y) > 20)
                                    result = false;

                            }

                            if (result)
                                _documentDetectedStability++;
                            else
                                _documentDetectedStability = 0;

                            _documentPoints = new List<LeadPoint>(documentDetectionCommand.CornerPoints);
                        }

                        // The first detection only stores corners, so three consecutive close
                        // detections are needed: one to store, then counts of 1 and 2.
                        if (_documentDetectedStability >= 2)
                        {
                            IsStable = true;
                            _documentDetectedStability = 0;
                        }
                    }
                    else
                    {
                        // When the four corners are lost, the stored corners are dropped as well,
                        // so the next detection starts over.
                        IsStable = false;
                        _stabilityCount = 0;
                        _documentPoints = null;
                        _documentDetectedStability = 0;
                    }
                }
                else //TextDetection
                {
                    // Handle barcode detection to reduce processing time
                    if (_barcodeCounter > 3)
                    {
                        var detectQRBarcodeCommand = new DetectQRBarcodeCommand();
                        if (Platform.IsIOS)
                            detectQRBarcodeCommand.Run(rasterImage);
                        else
                            Task.Run(() =>
                            {
                                detectQRBarcodeCommand.Run(rasterImage);
                            }).Wait();
                        if (detectQRBarcodeCommand.QRBarcodeFound)
                        {
                            IsStable = true;
                            return;
                        }
                        // Example: starting at 4, a QR miss gives 5 and a text miss gives 6. On
                        // the next frame a QR miss gives 7, which wraps to 0, and a text miss then
                        // leaves 1.
                        _barcodeCounter++;
                        if (_barcodeCounter > 6)
                            _barcodeCounter = 0;
                    }
                    var previewTextDetectionCommand = new PreviewTextDetectionCommand();
                    if (Platform.IsIOS)
                        previewTextDetectionCommand.Run(rasterImage);
                    else
                        Task.Run(() => previewTextDetectionCommand.Run(rasterImage)).Wait();
                    // Text rule: at least 4 lines and more than 45 characters. Success keeps
                    // _stabilityCount, so the next steady frame is checked again.
                    if (previewTextDetectionCommand.TextLinesCount >= 4 &&
                        previewTextDetectionCommand.CharactersCount > 45)
                    { 
                        IsStable = true;
                    }
                    else
                    {
                        _barcodeCounter++;
                        IsStable = false;
                        _stabilityCount = 0;
                    }
                }
            }
        }
    }
}
