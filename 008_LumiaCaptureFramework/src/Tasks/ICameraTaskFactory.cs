using Lumia.CaptureFramework.Cameras;
using Lumia.CaptureFramework.Lenses;
using Windows.Foundation;

namespace Lumia.CaptureFramework.Tasks
{
    /// <summary>
    /// Each method wraps one camera or lens operation as an ICameraTask so that it runs in order
    /// through ICameraTaskRunner instead of being called directly. The methods typed object receive
    /// the setting value, whose expected type depends on the task.
    /// </summary>
    public interface ICameraTaskFactory
    {
        /// <summary>
        /// Queue this before any other task that uses the same camera, because camera members need
        /// an initialized device.
        /// </summary>
        ICameraTask CreateCameraInitTask(ICamera camera, CameraSensorLocation location = CameraSensorLocation.Back);
        /// <summary>
        /// A pause that takes its place in the queue, holding back the tasks after it by
        /// delayInMilliseconds.
        /// </summary>
        ICameraTask CreateCameraDelayTask(ICamera camera, int delayInMilliseconds);
        ICameraTask CreateCameraDisposeTask(ICamera camera);
        ICameraTask CreateCameraPreviewResolutionTask(ICamera camera, Size resolution);
        ICameraTask CreateCameraPreviewStartTask(ICamera camera);
        ICameraTask CreateCameraPreviewStopTask(ICamera camera);
        /// <summary>
        /// A null position focuses without a chosen point, matching the null case of
        /// SetFocusPointAsync.
        /// </summary>
        ICameraTask CreateCameraFocusStartTask(ICamera camera, Point? position = null);
        ICameraTask CreateCameraFocusLockTask(ICamera camera);
        ICameraTask CreateCameraFocusUnlockTask(ICamera camera);
        ICameraTask CreateCameraFocusSettingsTask(ICamera camera, CameraFocusMode focusMode, uint? focusValue);
        ICameraTask CreateCameraAssistLightTask(ICamera camera, object value);
        ICameraTask CreateCameraExposureCompTask(ICamera camera, object value);
        ICameraTask CreateCameraExposureTimeTask(ICamera camera, object value);
        ICameraTask CreateCameraFlashTask(ICamera camera, object value);
        ICameraTask CreateCameraFocusDistanceTask(ICamera camera, object value);
        ICameraTask CreateCameraIsoTask(ICamera camera, object value);
        ICameraTask CreateCameraSceneModeTask(ICamera camera, object value);
        ICameraTask CreateCameraTorchTask(ICamera camera, object value);
        ICameraTask CreateCameraWhiteBalanceTask(ICamera camera, object value);

        /// <summary>
        /// Queue the lens init task after its camera's init task.
        /// </summary>
        ICameraTask CreateLensInitTask(ILens lens);
        ICameraTask CreateLensDisposeTask(ILens lens);
        ICameraTask CreateLensCaptureStartTask(ILens lens);
        ICameraTask CreateLensCaptureStopTask(ILens lens);
        ICameraTask CreateLensRichCaptureModeTask(ILens lens, object value);
    }
}
