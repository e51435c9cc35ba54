namespace Leadtools.Camera.Xamarin
{
	/// <summary>
	/// Defines the interface for the Xamarin Form camera
	/// </summary>
	public interface ICamera
	{
		/// <summary>
		/// Gets the native camera object.
		/// </summary>
		object NativeCamera
		{
			// The type of this object depends on the platform. Callers must cast it to the native
			// camera class of the running platform.
			get;
		}

		/// <summary>
		/// Gets the width of a preview frame.
		/// </summary>
		int CameraWidth
		{
			// This is measured in pixels of the preview frame, which can differ from the size of
			// the view on screen.
			get;
		}

		/// <summary>
		/// Gets the height of a preview frame.
		/// </summary>
		int CameraHeight
		{
			// This is measured in pixels of the preview frame, which can differ from the size of
			// the view on screen.
			get;
		}

		/// <summary>
		/// Focus the camera on the current scene before taking a picture.
		/// </summary>
		/// <exception cref="CameraAPIException">Thrown if an error occurs, such as a native exception that was thrown portably.</exception>
		void Focus();

		/// <summary>
		/// Takes a picture and rasies the FrameAvailable event
		/// </summary>
		/// <exception cref="CameraAPIException">Thrown if an error occurs, such as a native exception that was thrown portably.</exception>
		void TakePicture();

		/// <summary>
		/// Gets whether the camera is currently recording a video.
		/// </summary>
		/// <value>Returns true if is recording a video. Otherwise false.</value>
		bool IsRecording
		{
			// This stays true while recording is paused. Check IsRecordingPaused to tell the two
			// states apart.
			get;
		}

		/// <summary>
		/// Gets whether the camera is recording is paused.
		/// </summary>
		/// <value>Returns true if IsRecording is true and is in paused mode.</value>
		bool IsRecordingPaused
		{
			// This can only be true while IsRecording is true.
			get;
		}

		/// <summary>
		/// Starts recording and saves the video to the specified filename (full path).
		/// </summary>
		/// <param name="fileName">The filename (full path) of the file that should be recorded to.</param>
		void StartRecording(string fileName);

		/// <summary>
		/// Pauses the current video recording.
		/// </summary>
		void PauseRecording();

		/// <summary>
		/// Resumes the recording.
		/// </summary>
		void ResumeRecording();

		/// <summary>
		/// Stops the current video recording.
		/// </summary>
		void StopRecording();

		/// <summary>
		/// Starts the preview and raises the CameraPreviewRunning event.
		///
		/// This method should be called in the OnResume event of Xamarin Forms Pages.
		/// </summary>
		void Start();

		/// <summary>
		/// Stops the preview and camera service and raises the CameraPreviewStopped event.
		///
		/// This method should be called in the OnPause event of Xamarin Forms Pages.
		/// </summary>
		void Stop();

		/// <summary>
		/// This property is currently ignored.
		/// </summary>
		/// <value>True</value>
		bool IsFlashSupported
		{
			// Callers should not rely on this value to decide whether flash is available.
			get;
		}

		/// <summary>
		/// This property is currently ignored.
		/// </summary>
		/// <value>True</value>
		bool IsFocusSupported
		{
			// Callers should not rely on this value to decide whether Focus() will work.
			get;
		}

		/// <summary>
		/// Gets or sets the supported frame rates of the camera.
		///
		/// If this property is set after Start() is called, it will restart the camera.
		///
		/// In most cases on Android the frame rates are identitical. The second value is typically a constant offset of the first value.
		/// </summary>
		/// <value>
		/// An array of all the supported frame rates.
		///</value>
		/// <remarks>
		/// This method is only available when the Device is using the USB API:
		///
		/// Storage API (Deprecated): DeviceType.Storage or
		/// USB API:                  DeviceType.USB.
		///
		/// You can specify the device type in the CameraViewConfig object that is passed to CameraView.Start
		///</remarks>
		/// <exception cref="CameraAPIException">Thrown if an error occurs while getting the property. This may not be used when accessing the Setter.</exception>
		/// <exception cref="ArgumentException">Thrown if the value is empty or null.</exception>
		int[] FrameRate
		{
			// Each entry pairs with the one after it. On Android the second value often equals the
			// first plus a constant offset.
			get;
			// Setting this after Start() restarts the camera, so a live preview or recording is
			// interrupted. Set it before Start() to avoid the restart.
			set;
		}

		/// <summary>
		/// Gets the frame rate of a preview frame.
		/// </summary>
		/// <value>
		/// The frame rate of a preview frame.
		/// </value>
		/// <remarks>
		/// This method is only available when the Device is using the USB API:
		///
		/// Storage API (Deprecated): DeviceType.Storage or
		/// USB API:                  DeviceType.USB.
		///
		/// You can specify the device type in the CameraViewConfig object that is passed to CameraView.Start
		/// </remarks>
		/// <exception cref="CameraAPIException">Thrown if an error occurs while getting the property.</exception>
		int PreviewFrameRate
		{
			// This is the rate of frames reaching the preview, and it can differ from the entries
			// in FrameRate.
			get;
		}

		/// <summary>
		/// Gets or sets the resolution of the preview frame. This property may change but sets a resolution
		/// that can be restored at a later time.
		///
		/// If this property is set after Start() is called, it will restart the camera.
		/// This property does not get updated to the value of the actual preview frame because the camera provides a preview
		/// frame that is larger than the preview window. See PreviewResolution for the actual resolution of the preview frame.
		/// </summary>
		/// <value>
		/// The resolution of a preview frame.
		/// </value>
		/// <remarks>
		/// This method is only available when the Device is using the USB API:
		///
		/// Storage API (Deprecated): DeviceType.Storage or
		/// USB API:                  DeviceType.USB.
		///
		/// You can specify the device type in the CameraViewConfig object that is passed to CameraView.Start
		/// </remarks>
		/// <exception cref="CameraAPIException">Thrown if an error occurs while getting the property. This may not be used when accessing the Setter.</exception>
		/// <exception cref="ArgumentException">Thrown if the value is empty or null.</exception>
		LeadSize Resolution
		{
			// This reads back the requested value, not the size of the frames actually delivered.
			get;
			// Because a set after Start() restarts the camera, setting Resolution and then
			// CaptureQuality can undo the chosen Resolution. Setting CaptureQuality to Low, Medium
			// or High picks from SupportedResolutions, and Manual or Auto resets it to the
			// default.
			set;
		}

		/// <summary>
		/// Gets the resolution of a preview frame.
		/// </summary>
		/// <value>
		/// The resolution of a preview frame.
		/// </value>
		/// <remarks>
		/// This property does not get updated to the value of the actual preview frame because the camera provides a preview
		/// frame that is larger than the preview window.
		///
		/// This method is only available when the Device is using the USB API:
		///
		/// Storage API (Deprecated): DeviceType.Storage or
		/// USB API:                  DeviceType.USB.
		///
		/// You can specify the device type in the CameraViewConfig object that is passed to CameraView.Start
		/// </remarks>
		/// <exception cref="CameraAPIException">Thrown if an error occurs while getting the property.</exception>
		LeadSize PreviewResolution
		{
			// This can differ from Resolution, because the camera may deliver a frame larger than
			// the preview window. Size frame buffers from this value, not from Resolution.
			get;
		}

		/// <summary>
		/// Gets or sets the video and picture quality of the camera.
		///
		/// If this property is set after Start() is called, it will restart the camera.
		/// When this value is set to Manual (or Auto), the Resolution will be updated to the default resolution.
		/// When its value is set to Low, Medium or High, the Resolution will be set to the lowest, middle or highest value in SupportedResolutions, respectively.
		/// </summary>
		/// <value>
		/// The quality of the capture that will occur when TakePicture or
		/// StartRecording is called.
		/// </value>
		/// <remarks>
		/// This method is only available when the Device is using the Storage API:
		///
		/// Storage API (Deprecated): DeviceType.Storage or
		///
		/// You can specify the device type in the CameraViewConfig object that is passed to CameraView.Start
		/// </remarks>
		/// <exception cref="CameraAPIException">Thrown if an error occurs while getting the property. This may not be used when accessing the Setter.</exception>
		CaptureQuality CaptureQuality
		{
			get;
			// Setting this overwrites Resolution. Apply CaptureQuality first and then Resolution
			// if a specific size is needed.
			set;
		}

		/// <summary>
		/// Gets or sets the focus mode.
		/// </summary>
		/// <value>
		/// The camera's current focus mode.
		/// </value>
		/// <exception cref="CameraAPIException">Thrown if an error occurs while getting the property. This may not be used when accessing the Setter.</exception>
		/// <remarks>
		/// FocusMode defines how the camera focuses on what is in partcular area of the scene.
		///
		/// This method is only available when the Device is using the Storage API:
		///
		/// Storage API (Deprecated): DeviceType.Storage or
		///
		/// You can specify the device type in the CameraViewConfig object that is passed to CameraView.Start
		/// </remarks>
		FocusMode FocusMode
		{
			// The values come from FocusMode: Auto, Continuous or Fixed.
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the digital zoom factor of the camera. ScaleFactor is the zoom factor that the
		/// camera is set to.
		///
		/// If this property is set after Start() is called, it will restart the camera.
		/// This value must be between 1 and MaxScaleFactor, or an ArgumentException will be raised.
		/// </summary>
		/// <value>
		/// The digital zoom factor.
		/// </value>
		/// <remarks>
		/// This method is only available when the Device is using the Storage API:
		///
		/// Storage API (Deprecated): DeviceType.Storage or
		///
		/// You can specify the device type in the CameraViewConfig object that is passed to CameraView.Start
		/// </remarks>
		/// <exception cref="CameraAPIException">Thrown if an error occurs while getting the property. This may not be used when accessing the Setter.</exception>
		/// <exception cref="ArgumentException">Thrown if the value is outside 1 and MaxScaleFactor, inclusively.</exception>
		double ScaleFactor
		{
			get;
			// Valid values run from 1 to MaxScaleFactor, both ends included. For example, with
			// MaxScaleFactor at 4, both 1.0 and 4.0 are accepted and 0.5 is rejected. Read
			// MaxScaleFactor before setting this, since the limit differs between cameras.
			set;
		}

		/// <summary>
		/// Gets the maximum supported digital zoom factor supported by the camera.
		/// </summary>
		/// <value>
		/// The max digital zoom factor.
		/// </value>
		/// <remarks>
		/// This method is only available when the Device is using the Storage API:
		///
		/// Storage API (Deprecated): DeviceType.Storage or
		///
		/// You can specify the device type in the CameraViewConfig object that is passed to CameraView.Start
		/// </remarks>
		/// <exception cref="CameraAPIException">Thrown if an error occurs while getting the property.</exception>
		double MaxScaleFactor
		{
			// This is the upper bound that ScaleFactor accepts.
			get;
		}

		/// <summary>
		/// Gets the number of supported cameras.
		/// </summary>
		/// <value>
		/// The number of supported cameras.
		/// </value>
		/// <remarks>
		/// This method is only available when the Device is using the USB API:
		///
		/// Storage API (Deprecated): DeviceType.Storage or
		/// USB API:                  DeviceType.USB.
		///
		/// You can specify the device type in the CameraViewConfig object that is passed to CameraView.Start
		/// </remarks>
		/// <exception cref="CameraAPIException">Thrown if an error occurs while getting the property.</exception>
		int NumberOfCameras
		{
			// Reading this can throw CameraAPIException when the device cannot be queried.
			get;
		}
	}
}
