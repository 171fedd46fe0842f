using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Windows.Foundation;

namespace Lumia.CaptureFramework.Cameras
{
    public interface ICamera : IDisposable
    {
        /// <summary>
        /// Raised when focus state value has changed.
        /// </summary>
        event EventHandler<CameraFocusState> FocusChanged;

        /// <summary>
        /// The underlying object for this camera implementation.
        /// </summary>
        object NativeDevice { get; }

        /// <summary>
        /// Gets the source object to be used as a source for the preview display.
        /// </summary>
        object PreviewSource { get; }

        /// <summary>
        /// The list of available preview resolutions.
        /// </summary>
        IReadOnlyList<Size> AvailablePreviewResolutions { get; }

        /// <summary>
        /// The list of available capture resolutions.
        /// </summary>
        IReadOnlyList<Size> AvailablePhotoCaptureResolutions { get; }

        /// <summary>
        /// The list of available video capture settings.
        /// </summary>
        IReadOnlyList<IVideoSettings> AvailableVideoCaptureSettings { get; }

        /// <summary>
        /// The current preview resolution.
        /// </summary>
        Size PreviewResolution { get; }

        /// <summary>
        /// The current photo capture resolution.
        /// </summary>
        Size PhotoCaptureResolution { get; }
        
        /// <summary>
        /// The current video capture setting.
        /// </summary>
        IVideoSettings VideoCaptureSettings { get; }

        /// <summary>
        /// Gets whether the flash is supported by the current hardware.
        /// </summary>
        bool IsFlashSupported { get; }

        /// <summary>
        /// Gets whether the torch is supported by the current hardware.
        /// </summary>
        bool IsTorchSupported { get; }

        /// <summary>
        /// Gets whether the automatic focus is supported by the current hardware.
        /// </summary>
        bool IsFocusSupported { get; }

        /// <summary>
        /// Gets whether the focus point (where to focus) is supported by the current hardware.
        /// </summary>
        bool IsFocusAtPointSupported { get; }

        /// <summary>
        /// Gets the state of the focus at the moment.
        /// </summary>
        CameraFocusState FocusState { get; }

        /// <summary>
        /// Gets or sets the zoom value.
        /// </summary>
        float Zoom { get; set; }

        /// <summary>
        /// Gets minimum zoom value.
        /// </summary>
        float ZoomMin { get; }

        /// <summary>
        /// Gets maximum zoom value.
        /// </summary>
        float ZoomMax { get; }

        /// <summary>
        /// Gets zoom step value.
        /// </summary>
        float ZoomStep { get; }

        /// <summary>
        /// Gets or sets the device orientation value.
        /// </summary>
        CameraOrientation Orientation { get; set; }

        /// <summary>
        /// Gets the type of the flash.
        /// </summary>
        CameraFlashType Flash { get; }

        /// <summary>
        /// Gets the minimum value for the ISO values.
        /// </summary>
        uint MinIso { get; }

        /// <summary>
        /// Gets the maximum value for the ISO values.
        /// </summary>
        uint MaxIso { get; }

        /// <summary>
        /// Gets the minimum value for the ExposureTime values.
        /// </summary>
        uint MinExposure { get; }

        /// <summary>
        /// Gets the maximum value for the ExposureTime values.
        /// </summary>
        uint MaxExposure { get; }

        /// <summary>
        /// Gets the minimum value for the ExposureCompensation values.
        /// </summary>
        float MinExposureCompensation { get; }

        /// <summary>
        /// Gets the maximum value for the ExposureCompensation values.
        /// </summary>
        float MaxExposureCompensation { get; }

        /// <summary>
        /// Gets the current camera sensor location. I.e. front or back?
        /// </summary>
        CameraSensorLocation Location { get; }

        /// <summary>
        /// Gets the value whether the current hardware supports front facing camera sensor.
        /// </summary>
        bool IsFrontCameraSupported { get; }

        /// <summary>
        /// Initializes this camera instance by opening the camera driver and setting it ready for operation.
        /// </summary>
        /// <param name="location">The Camera to initialize. Default is Back</param>
        Task InitializeAsync(CameraSensorLocation location = CameraSensorLocation.Back);

        /// <summary>
        /// Sets the photo capture resolution.
        /// </summary>
        /// <param name="width">The width value of the resolution.</param>
        /// <param name="height">The height value of the resolution.</param>
        Task SetPhotoCaptureResolutionAsync(uint width, uint height);

        /// <summary>
        /// Sets the video capture setting.
        /// </summary>
        /// <param name="id">The id of the setting.</param>
        Task SetVideoCaptureSettingAsync(int id);

        /// <summary>
        /// Sets the preview resolution.
        /// </summary>
        /// <param name="width">The width value of the resolution.</param>
        /// <param name="height">The height value of the resolution.</param>
        Task SetPreviewResolutionAsync(uint width, uint height);

        /// <summary>
        /// Start this camera instance, meaning the camera driver is started by this method so that images start to be captured by the sensor.
        /// The preview is started also to keep the UX fluid.
        /// </summary>
        Task StartPreviewAsync();

        /// <summary>
        /// Stop the camera instance, so that preview is stopped.
        /// </summary>
        Task StopPreviewAsync();

        /// <summary>
        /// Sets the point to focus at.
        /// </summary>
        /// <param name="point">The focus point. Null when not applicable</param>
        Task SetFocusPointAsync(Point? point);

        /// <summary>
        /// Clear region of interest for AF/AE/AWB center weighting.
        /// </summary>
        Task ClearROITaskAsync();

        /// <summary>
        /// Asynchronously focuses, i.e. refocuses the camera sensor.
        /// </summary>
        IAsyncAction FocusAsync();

        /// <summary>
        /// Locks the current focus.
        /// </summary>
        IAsyncAction LockFocusAsync();

        /// <summary>
        /// Unlocks the current focus.
        /// </summary>
        IAsyncAction UnlockFocusAsync();

        /// <summary>
        /// Applies the given scene mode to the camera.
        /// </summary>
        /// <param name="preset">The mode to apply</param>
        IAsyncAction SetSceneModeAsync(CameraSceneMode preset);

        /// <summary>
        /// Applies the given WB mode to the camera.
        /// </summary>
        /// <param name="preset">The mode to apply</param>
        IAsyncAction SetWhiteBalanceAsync(CameraWhiteBalance preset);

        /// <summary>
        /// Sets the ISO to auto mode.
        /// </summary>
        IAsyncAction SetAutoIsoAsync();

        /// <summary>
        /// Sets the given ISO value.
        /// </summary>
        /// <param name="value">The value to be set.</param>
        IAsyncAction SetIsoAsync(uint value);

        /// <summary>
        /// Sets the exposure time to auto mode.
        /// </summary>
        IAsyncAction SetAutoExposureTimeAsync();

        /// <summary>
        /// Sets the given ExposureTime value.
        /// </summary>
        /// <param name="microseconds">The value in microseconds to be set.</param>
        IAsyncAction SetExposureTimeAsync(uint microseconds);

        /// <summary>
        /// Sets the ExposureCompensation value.
        /// </summary>
        /// <param name="value">The given value.</param>
        IAsyncAction SetExposureCompensationAsync(float value);

        /// <summary>
        /// Sets the focus to auto mode.
        /// </summary>
        IAsyncAction SetAutoFocusDistanceAsync();

        /// <summary>
        /// Sets the given focus value.
        /// </summary>
        /// <param name="value">The value to be set.</param>
        IAsyncAction SetFocusDistanceAsync(uint value);

        /// <summary>
        /// Sets the infinite focus mode.
        /// </summary>
        IAsyncAction SetInfiniteFocusDistanceAsync();

        /// <summary>
        /// Set focus mode and value.
        /// </summary>
        /// <param name="mode">The focus mode</param>
        /// <param name="value">The focus value. Null when not applicable</param>
        void SetFocusSettings(CameraFocusMode mode, uint? value);

        /// <summary>
        /// Set Flash mode to auto
        /// </summary>
        void SetAutoFlash();

        /// <summary>
        /// Sets Flash mode to "flash" or "no flash"
        /// </summary>
        /// <param name="value">true if flash should be turned on.</param>
        void SetFlash(bool value);

        /// <summary>
        /// Sets the AF assist light mode.
        /// </summary>
        /// <param name="on">true for on</param>
        void SetAssistLight(bool on);

        /// <summary>
        /// Set Torch mode on and off. IsTorchSupported for platform availability.
        /// </summary>
        /// <param name="on">Toggles Torch mode: true for on false for off</param>
        void SetTorch(bool on);

        /// <summary>
        /// Gets the native processor capacity of the current sensor, if available.
        /// </summary>
        /// <returns>Native capacity of the processor if available.</returns>
        object GetProcessorCapacity();

        /// <summary>
        /// Used to set custom max exposure time which will override default value.
        /// </summary>
        void SetCustomMaxExposureTime(uint max);
    }
}
