// Stand-in for the Leadtools SDK core (a licensed SDK that is not served). Its licence check stays in force:
// SetLicense keeps nothing, KernelExpired and IsLocked stay true, and no key is made. Barcode reading hands on to
// ZXing.Net over the image's RGB pixels; the camera's preview analysis commands (blur, text, correlation, document
// corners) are plain stand-ins that find nothing.
using System;
using System.Collections.Generic;

namespace Leadtools
{
    public enum RasterSupportType { Forms }

    public enum RasterExceptionCode { NotInitialized }

    public class RasterException : Exception
    {
        public RasterException(RasterExceptionCode code) : base(code.ToString()) => Code = code;
        public RasterExceptionCode Code { get; }
    }

    public static class RasterSupport
    {
        public static void Initialize(object context) { }

        /// <summary>No licence is accepted here: nothing is kept.</summary>
        public static void SetLicense(byte[] licenseBuffer, string developerKey) { }

        public static bool KernelExpired => true;

        public static bool IsLocked(RasterSupportType type) => true;
    }

    public static class Platform
    {
        public static string RuntimePlatform { get; set; }
        public static bool IsIOS => RuntimePlatform == "iOS";
    }

    public struct LeadSize
    {
        public LeadSize(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public int Width { get; set; }
        public int Height { get; set; }
        public static LeadSize Empty => new LeadSize();
        public bool IsEmpty => Width == 0 && Height == 0;
        public static LeadSize Create(int width, int height) => new LeadSize(width, height);
        public static bool operator ==(LeadSize a, LeadSize b) => a.Width == b.Width && a.Height == b.Height;
        public static bool operator !=(LeadSize a, LeadSize b) => !(a == b);
        public override bool Equals(object obj) => obj is LeadSize other && this == other;
        public override int GetHashCode() => HashCode.Combine(Width, Height);
    }

    public struct LeadPoint
    {
        public int X { get; set; }
        public int Y { get; set; }
    }

    public struct LeadRect
    {
        public static LeadRect Empty => new LeadRect();
    }

    /// <summary>An image as the camera hands it on: RGB24 pixels, row by row.</summary>
    public class RasterImage : IDisposable
    {
        public RasterImage(int width, int height, byte[] rgb24)
        {
            Width = width;
            Height = height;
            Pixels = rgb24;
        }

        public int Width { get; }
        public int Height { get; }
        public byte[] Pixels { get; }
        public RasterImage Clone() => new RasterImage(Width, Height, (byte[]) Pixels.Clone());
        public void Dispose() { }
    }

    internal static class Decoder
    {
        public static ZXing.Result Read(RasterImage image) =>
            image == null
                ? null
                : new ZXing.BarcodeReaderGeneric().Decode(
                    new ZXing.RGBLuminanceSource(image.Pixels, image.Width, image.Height, ZXing.RGBLuminanceSource.BitmapFormat.RGB24));
    }
}

namespace Leadtools.Core
{
    public static class Assembly { public static void Use() { } }
}

namespace Leadtools.Svg
{
    public static class Assembly { public static void Use() { } }
}

namespace Leadtools.Barcode
{
    public enum BarcodeSymbology { Unknown, QR }

    public class BarcodeData
    {
        public string Value { get; set; }
    }

    public class BarcodeReader
    {
        /// <summary>The barcode in the image (any symbology for Unknown), or null when there is none.</summary>
        public BarcodeData ReadBarcode(RasterImage image, LeadRect searchBounds, BarcodeSymbology symbology)
        {
            var result = Decoder.Read(image);
            return result == null ? null : new BarcodeData { Value = result.Text };
        }
    }

    public class BarcodeEngine
    {
        public BarcodeReader Reader { get; } = new BarcodeReader();
    }
}

namespace Leadtools.ImageProcessing.Core
{
    public class BlurDetectionCommand
    {
        public double BlurExtent { get; private set; }
        public void Run(RasterImage image) { }
    }

    public class DetectQRBarcodeCommand
    {
        public bool QRBarcodeFound { get; private set; }
        public void Run(RasterImage image) => QRBarcodeFound = Decoder.Read(image)?.BarcodeFormat == ZXing.BarcodeFormat.QR_CODE;
    }

    public class PreviewTextDetectionCommand
    {
        public int TextLinesCount { get; private set; }
        public int CharactersCount { get; private set; }
        public void Run(RasterImage image) { }
    }

    public class PreviewsCorrelationCommand
    {
        public RasterImage ReferenceImage { get; set; }
        public double Rate2 { get; private set; }
        public void Run(RasterImage image) { }
    }

    public class DocumentDetectionCommand
    {
        public IList<LeadPoint> CornerPoints { get; private set; }
        public void Run(RasterImage image) { }
    }
}
