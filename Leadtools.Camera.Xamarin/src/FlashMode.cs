namespace Leadtools.Camera.Xamarin
{
    /// <summary>
    /// Specifies the flash mode of the camera
    /// </summary>
    public enum FlashMode
    {
        /// <summary>
        /// Turn flash on.
        /// </summary>
        On = 0,
        /// <summary>
        /// Turn flash off.
        /// </summary>
        Off = 1
    }
}
