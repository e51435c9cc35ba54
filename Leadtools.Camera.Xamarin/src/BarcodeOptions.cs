namespace Leadtools.Camera.Xamarin
{
    /// <summary>
    /// Barcode recognition options.
    /// </summary>
    public enum BarcodeOptions
    {
        /// <summary>
        /// First barcode is recognized.
        /// </summary>
        FirstBarcodeOnly = 0,
        /// <summary>
        /// First barcode and all recognized barcodes have same value are recognized. 
        /// </summary>
        MatchAll = 1,
        /// <summary>
        /// All barcodes in the image is recognized.
        /// </summary>
        ReadAll = 2
    }
}
