namespace Leadtools.Camera.Xamarin
{
    /// <summary>
    /// Capture type.
    /// </summary>
    public enum CaptureMode
    {
        /// <summary>
        /// Capture snapshot manually.
        /// </summary>
        Snapshot,
        /// <summary>
        /// Capture text snapshot manually.
        /// </summary>
        TextSnapshot,
        /// <summary>
        /// Auto capture document.
        /// </summary>
        AutoCaptureDocument,
        /// <summary>
        /// Auto capture text.
        /// </summary>
        AutoCaptureText,
        /// <summary>
        /// Capture ID card manually.
        /// </summary>
        IDCard,
        /// <summary>
        /// Capture Passport manually.
        /// </summary>
        PassportCard,
        /// <summary>
        /// Capture barcode manually.
        /// </summary>
        #pragma warning disable CA1704 // Identifiers should be spelled correctly - The name is correct
        BarcodeSnapshot,
        #pragma warning restore CA1704
        /// <summary>
        /// Auto capture barcode.
        /// </summary>
        AutoRecognizeBarcode,
        /// <summary>
        /// Recognize barcode from image.
        /// </summary>
        RecognizeBarcode,
        /// <summary>
        /// Selecting image using PhotoLibrary.
        /// </summary>
        Library
    }
}
