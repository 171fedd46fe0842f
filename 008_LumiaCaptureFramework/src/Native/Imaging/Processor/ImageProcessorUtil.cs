using Lumia.CaptureFramework.Native.Helpers;
using Windows.Media.Devices;

namespace Lumia.CaptureFramework.Native.Imaging.Processor
{
    /// <summary>
    /// The camera driver's rich capture (multiframe) mode, one of the
    /// CustomPropertyHelper.Nokia3ABracketing_EMultiframeMode values.
    /// </summary>
    public static class ImageProcessorUtil
    {
        private const uint MultiframeModePropertyId = 43;

        public static void SetRichCaptureMode(VideoDeviceController controller, uint driverValue)
        {
            controller.SetDeviceProperty(CustomPropertyHelper.GetStringProperty(MultiframeModePropertyId), driverValue);
        }

        /// <summary>
        /// Off until a mode is set.
        /// </summary>
        internal static uint GetRichCaptureMode(VideoDeviceController controller)
        {
            object value = controller.GetDeviceProperty(CustomPropertyHelper.GetStringProperty(MultiframeModePropertyId));
            return value is uint ? (uint)value : CustomPropertyHelper.Nokia3ABracketing_EMultiframeModeOff;
        }
    }
}
