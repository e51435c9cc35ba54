namespace Leadtools.Camera.Xamarin
{
	/// <summary>
	/// Defines a handler for the FrameAvailable event of CameraView.
	/// </summary>
	public delegate void FrameHandler(FrameHandlerEventArgs e);
}
