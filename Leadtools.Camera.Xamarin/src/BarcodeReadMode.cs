namespace Leadtools.Camera.Xamarin
{
    /// <summary>
    /// Barcode type for auto recognize.
    /// </summary>
    public enum BarcodeReadMode
    {
        /// <summary>
        /// Auto recognize any barcode symbology.
        /// </summary>
        Any,
        /// <summary>
        /// Auto recognize all linear barcodes.
        /// </summary>
        Linear,
        /// <summary>
        /// Auto recognize all 2D barcodes.
        /// </summary>
        TwoD,
        /// <summary>
        /// Auto recognize specified barcode symbology.
        /// </summary>
        Custom
    }
}
