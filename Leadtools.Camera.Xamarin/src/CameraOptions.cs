using Xamarin.Forms;

namespace Leadtools.Camera.Xamarin
{
    /// <summary>
    /// This class can be used to set the camera page's options.
    /// </summary>
    public class CameraOptions : BindableObject
    {
        /// <summary>
        /// Specifies the camera to be used when the user opens the camera page. 
        /// If the camera is available on the device, the user can toggle between the different cameras. The default value is CAMERA_INDEX_REAR.
        /// 0 for Rear Camera.
        /// 1 for Front Camera.
        /// </summary>
        public const int CAMERA_INDEX_REAR = 0;

        /// <summary>
        /// 0 for Rear Camera.
        /// 1 for Front Camera
        /// </summary>
        public const int CAMERA_INDEX_FRONT = 1;

        /// <summary>
        /// Internal, so only this assembly creates instances; callers change the values through the
        /// properties.
        /// </summary>
        internal CameraOptions()
        {
        }

        /// <summary>
        /// Specifies the camera to be used when the user opens the camera page. 
        /// If the camera is available on the device, the user can toggle between the different cameras. The default value is CAMERA_INDEX_REAR.
        /// </summary>
        public static readonly BindableProperty CameraIndexProperty = 
            BindableProperty.Create(
                propertyName: "CameraIndex", 
                returnType: typeof(int), 
                declaringType: typeof(CameraOptions), 
                defaultValue: 0, 
                defaultBindingMode: BindingMode.TwoWay);

        /// <summary>
        /// Specifies the camera to be used when the user opens the camera page. 
        /// If the camera is available on the device, the user can toggle between the different cameras. The default value is CAMERA_INDEX_REAR.
        /// 0 for Rear Camera.
        /// 1 for Front Camera.
        /// </summary>
        public int CameraIndex
        {
            // Holds 0 for the rear camera or 1 for the front; the setter accepts any int, so other
            // values reach the camera page unchanged.
            get { return (int)GetValue(CameraIndexProperty); }
            set { SetValue(CameraIndexProperty, value); }
        }

        /// <summary>
        /// Specifies the cameraflash mode.
        /// </summary>
        public static readonly BindableProperty FlashModeProperty =
            BindableProperty.Create(
                propertyName: "FlashMode",
                returnType: typeof(FlashMode),
                declaringType: typeof(CameraOptions),
                defaultValue: FlashMode.Off,
                defaultBindingMode: BindingMode.TwoWay);

        /// <summary>
        /// Specifies the cameraflash mode.
        /// </summary>
        public FlashMode FlashMode
        {
            // Defaults to Off, so the flash stays off unless the caller turns it on.
            get { return (FlashMode)GetValue(FlashModeProperty); }
            set { SetValue(FlashModeProperty, value); }
        }

        /// <summary>
        /// Use this property to define the behavior when the user captures the image. If ReturnDataOnly is set to true,the captured image will be returned as a RasterImage byte array when the user taps the image to answer.
        /// </summary>
        public static readonly BindableProperty ReturnDataOnlyProperty =
            BindableProperty.Create(
                propertyName: "ReturnDataOnly",
                returnType: typeof(bool),
                declaringType: typeof(CameraOptions),
                defaultValue: false,
                defaultBindingMode: BindingMode.TwoWay);

        /// <summary>
        /// Use this property to define the behavior when the user captures the image. If ReturnDataOnly is set to true,the captured image will be returned as a RasterImage byte array when the user taps the image to answer.
        /// </summary>
        public bool ReturnDataOnly
        {
            // Defaults to false; the TwoWay binding lets the camera page write the value back to a
            // bound source.
            get { return (bool)GetValue(ReturnDataOnlyProperty); }
            set { SetValue(ReturnDataOnlyProperty, value); }
        }

        /// <summary>
        /// Use this property to define the behavior when the user captures the image. If the AutoRotateImage property is set to true, the captured image will automatically rotates based on the device orientation.
        /// </summary>
        public static readonly BindableProperty AutoRotateImageProperty =
            BindableProperty.Create(
                propertyName: "AutoRotateImage",
                returnType: typeof(bool),
                declaringType: typeof(CameraOptions),
                defaultValue: false,
                defaultBindingMode: BindingMode.TwoWay);

        /// <summary>
        /// Use this property to define the behavior when the user captures the image. If the AutoRotateImage property is set to true, the captured image will automatically rotates based on the device orientation.
        /// </summary>
        public bool AutoRotateImage
        {
            // Defaults to false, so the captured image keeps its sensor orientation unless this is
            // set.
            get { return (bool)GetValue(AutoRotateImageProperty); }
            set { SetValue(AutoRotateImageProperty, value); }
        }

        /// <summary>
        /// Internal and not part of the public options; defaults to 0 and uses a TwoWay binding
        /// like the public settings.
        /// </summary>
        internal static readonly BindableProperty RotationProperty =
            BindableProperty.Create(
                propertyName: "Rotation",
                returnType: typeof(int),
                declaringType: typeof(CameraOptions),
                defaultValue: 0,
                defaultBindingMode: BindingMode.TwoWay);

        /// <summary>
        /// Set from inside this assembly; this class does not limit the value to any range.
        /// </summary>
        internal int Rotation
        {
            get { return (int)GetValue(RotationProperty); }
            set { SetValue(RotationProperty, value); }
        }
    }
}
