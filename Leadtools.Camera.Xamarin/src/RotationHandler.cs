namespace Leadtools.Camera.Xamarin
{
	/// <summary>
	/// Defines a handler for rotation events.
	/// </summary>
	public delegate void RotationHandler(RotationEventArgs e);
}
