using Lumia.CaptureFramework.Cameras;
using Lumia.CaptureFramework.Native.Helpers;
using Lumia.CaptureFramework.Native.Imaging.Processor;
using System;
using System.Threading.Tasks;
using Windows.Media.Capture;
using Windows.Media.Devices;

namespace Lumia.CaptureFramework.Tasks
{
    /// <summary>
    /// Class that can be used to control the rich capture mode property of the camera driver.
    /// </summary>
    public class RichModePropertyTask : CameraTask
    {
        private MagicLensForceMode m_mode;
        private MediaCapture m_mediaCapture;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="camera">Camera</param>
        /// <param name="mode">Mode that will be set.</param>
        public RichModePropertyTask(ICamera camera, MagicLensForceMode mode) : base(camera)
        {
            m_mode = mode;
            // Throws InvalidCastException at construction if the camera's native device is not a
            // MediaCapture.
            m_mediaCapture = (MediaCapture)Camera.NativeDevice;
        }

        /// <summary>
        /// Convert the enum value to the corresponding integer value.
        /// </summary>
        /// <param name="magicLensMode">Enum value</param>
        /// <returns>UInt32 value</returns>
        public static uint MagicForceModeToDriverValue(MagicLensForceMode magicLensMode)
        {
            // An enum value not listed below falls through and is returned as 0.
            uint driverValue = 0;

            // Maps each forced rich mode to the driver's multiframe bracketing value, e.g.
            // ForceHDR gives the HDR multiframe constant.
            switch (magicLensMode)
            {
                case MagicLensForceMode.MagicLens_RichModeOff:
                    driverValue = CustomPropertyHelper.Nokia3ABracketing_EMultiframeModeOff;
                    break;
                case MagicLensForceMode.MagicLens_RichModeAuto:
                    driverValue = CustomPropertyHelper.Nokia3ABracketing_EMultiframeModeAuto;
                    break;
                case MagicLensForceMode.MagicLens_RichModeForceHDR:
                    driverValue = CustomPropertyHelper.Nokia3ABracketing_EMultiframeModeHDR;
                    break;
                case MagicLensForceMode.MagicLens_RichModeForceFnF:
                    driverValue = CustomPropertyHelper.Nokia3ABracketing_EMultiframeModeFnF;
                    break;
                case MagicLensForceMode.MagicLens_RichModeForceGoodLight:
                    driverValue = CustomPropertyHelper.Nokia3ABracketing_EMultiframeModeGoodLight;
                    break;
                case MagicLensForceMode.MagicLens_RichModeForceLowLight:
                    driverValue = CustomPropertyHelper.Nokia3ABracketing_EMultiframeModeLowLight;
                    break;
            }

            return driverValue;
        }

        /// <summary>
        /// Run the task.
        /// </summary>
        public async override Task RunAsync()
        {
            bool result = true;

            try
            {
                // A driver failure is reported through Done with succeeded false; the task never
                // reports itself as cancelled.
                ImageProcessorUtil.SetRichCaptureMode(m_mediaCapture.VideoDeviceController, MagicForceModeToDriverValue(m_mode));
            }
            catch (Exception)
            {
                result = false;
            }

            this.OnDone(result, false);
        }

        /// <summary>
        /// Cancel the task.
        /// </summary>
        public override void Cancel()
        {
            //Not implemented.
        }
    }
}
