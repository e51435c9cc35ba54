namespace Leadtools.Camera.Xamarin
{
    /// <summary>
    /// Capture frame shape.
    /// </summary>
    public enum FrameMode
    {
        /// <summary>
        /// Use fixed 4:3 aspect ratio frame.
        /// </summary>
        Simple,
        /// <summary>
        /// Use square frame.
        /// </summary>
        Square,
        /// <summary>
        /// Use X shape frame.
        /// </summary>
        Cross,
        /// <summary>
        /// Use passport frame.
        /// </summary>
        Passport,
        /// <summary>
        /// Use ID card frame.
        /// </summary>
        IDCard,
        /// <summary>
        /// Do not show frame.
        /// </summary>
        None,
        /// <summary>
        /// Use barcode frame.
        /// </summary>
        Barcode,
        /// <summary>
        /// Use custom frame image.
        /// </summary>
        Custom
    }
}
