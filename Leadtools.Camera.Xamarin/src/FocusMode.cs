namespace Leadtools.Camera.Xamarin
{
	/// <summary>
	/// Defines how the camera focuses on what is in particular area of the scene.
	/// </summary>
	public enum FocusMode
	{
		/// <summary>
		/// The camera attempts to focus based on what is in the auto-focus area.
		/// </summary>
		Auto = 0,
		/// <summary>
		/// The camera constantly tries to focus on what is in the auto-focus area.
		/// </summary>
		Continuous = 1,
		/// <summary>
		/// The camera focuses on what is in the middle of the preview frame and doesn't change.
		/// </summary>
		Fixed = 2,
	}
}
