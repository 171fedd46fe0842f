using Lumia.CaptureFramework.Cameras;
using Lumia.CaptureFramework.Lenses;

namespace Lumia.CaptureFramework.Tasks
{
    /// <summary>
    /// Builds each camera and lens job by name. Every call returns a new instance and keeps no
    /// state.
    /// </summary>
    public class CameraTaskFactory : ICameraTaskFactory
    {
        /// <summary>
        /// The sensor location defaults to the back camera when the caller omits it.
        /// </summary>
        public ICameraTask CreateCameraInitTask(ICamera camera, CameraSensorLocation location = CameraSensorLocation.Back)
        {
            return new CameraInitTask(camera, location);
        }

        /// <summary>
        /// The delay is given in milliseconds and passed through unchanged.
        /// </summary>
        public ICameraTask CreateCameraDelayTask(ICamera camera, int delayInMilliseconds)
        {
            return new CameraCaptureDelayTask(camera, delayInMilliseconds);
        }

        public ICameraTask CreateCameraDisposeTask(ICamera camera)
        {
            return new CameraDisposeTask(camera);
        }

        /// <summary>
        /// The size is passed through as is. The preview job later truncates it to whole pixels.
        /// </summary>
        public ICameraTask CreateCameraPreviewResolutionTask(ICamera camera, Windows.Foundation.Size resolution)
        {
            return new CameraPreviewResolutionTask(camera, resolution);
        }

        public ICameraTask CreateCameraPreviewStartTask(ICamera camera)
        {
            return new CameraPreviewStartTask(camera);
        }

        public ICameraTask CreateCameraPreviewStopTask(ICamera camera)
        {
            return new CameraPreviewStopTask(camera);
        }

        /// <summary>
        /// A null position is forwarded unchanged to the focus job.
        /// </summary>
        public ICameraTask CreateCameraFocusStartTask(ICamera camera, Windows.Foundation.Point? position = null)
        {
            return new CameraFocusStartTask(camera, position);
        }

        public ICameraTask CreateCameraFocusLockTask(ICamera camera)
        {
            return new CameraFocusLockTask(camera);
        }

        public ICameraTask CreateCameraFocusUnlockTask(ICamera camera)
        {
            return new CameraFocusUnlockTask(camera);
        }

        /// <summary>
        /// A null focusValue is forwarded unchanged together with the focus mode.
        /// </summary>
        public ICameraTask CreateCameraFocusSettingsTask(ICamera camera, CameraFocusMode focusMode, uint? focusValue)
        {
            return new CameraFocusSettingsTask(camera, focusMode, focusValue);
        }

        /// <summary>
        /// The value-based factories accept any object. The value's type is checked only when the
        /// job runs, which may fail the job or throw.
        /// </summary>
        public ICameraTask CreateCameraAssistLightTask(ICamera camera, object value)
        {
            return new CameraAssistLightTask(camera, value);
        }

        public ICameraTask CreateCameraExposureCompTask(ICamera camera, object value)
        {
            return new CameraExposureCompTask(camera, value);
        }

        public ICameraTask CreateCameraExposureTimeTask(ICamera camera, object value)
        {
            return new CameraExposureTimeTask(camera, value);
        }

        public ICameraTask CreateCameraFlashTask(ICamera camera, object value)
        {
            return new CameraFlashTask(camera, value);
        }

        public ICameraTask CreateCameraFocusDistanceTask(ICamera camera, object value)
        {
            return new CameraFocusDistanceTask(camera, value);
        }

        /// <summary>
        /// The ISO job treats null as auto ISO, and any other value must be a boxed uint.
        /// </summary>
        public ICameraTask CreateCameraIsoTask(ICamera camera, object value)
        {
            return new CameraIsoTask(camera, value);
        }

        /// <summary>
        /// The scene mode value must be a boxed CameraSceneMode. Anything else makes the job report
        /// failure.
        /// </summary>
        public ICameraTask CreateCameraSceneModeTask(ICamera camera, object value)
        {
            return new CameraSceneModeTask(camera, value);
        }

        public ICameraTask CreateCameraTorchTask(ICamera camera, object value)
        {
            return new CameraTorchTask(camera, value);
        }

        public ICameraTask CreateCameraWhiteBalanceTask(ICamera camera, object value)
        {
            return new CameraWhiteBalanceTask(camera, value);
        }

        /// <summary>
        /// Lens jobs take an ILens instead of an ICamera but are still returned as ICameraTask.
        /// </summary>
        public ICameraTask CreateLensInitTask(ILens lens)
        {
            return new LensInitTask(lens);
        }

        public ICameraTask CreateLensDisposeTask(ILens lens)
        {
            return new LensDisposeTask(lens);
        }

        public ICameraTask CreateLensCaptureStartTask(ILens lens)
        {
            return new LensCaptureStartTask(lens);
        }

        public ICameraTask CreateLensCaptureStopTask(ILens lens)
        {
            return new LensCaptureStopTask(lens);
        }

        public ICameraTask CreateLensRichCaptureModeTask(ILens lens, object value)
        {
            return new RichCaptureModeTask(lens, value);
        }

        /// <summary>
        /// This job is built from a camera and a MagicLensForceMode, not from a lens.
        /// </summary>
        public ICameraTask CreateRichModePropertyTask(ICamera camera, MagicLensForceMode property)
        {
            return new RichModePropertyTask(camera, property);
        }
    }
}
