// Stand-in for the capture framework's driver property helper (Lumia.CaptureFramework.Native.Helpers): device properties of the camera controller.
using Windows.Media.Capture;

namespace Lumia.CaptureFramework.Native.Helpers
{
    /// <summary>
    /// A driver property is a device property of the camera's controller, under the id "{property set} n".
    /// </summary>
    public static class CustomPropertyHelper
    {
        private const string ExtendedPropertySetId = "{FBC8366E-7FBB-4AD4-BA96-19D6DE91BFD5}";

        public const uint NokiaCameraControlExtMediaTypeFilterControlID = 22;
        public const uint NokiaFaceTrackerPropertyID = 40;
        public const uint NokiaThermalCheckPropertyID = 41;
        public const uint NokiaCameraControlExtMaxExposureTimeStillID = 42;

        public const uint Nokia3ABracketing_EMultiframeModeOff = 0;
        public const uint Nokia3ABracketing_EMultiframeModeAuto = 1;
        public const uint Nokia3ABracketing_EMultiframeModeHDR = 2;
        public const uint Nokia3ABracketing_EMultiframeModeFnF = 3;
        public const uint Nokia3ABracketing_EMultiframeModeGoodLight = 4;
        public const uint Nokia3ABracketing_EMultiframeModeLowLight = 5;

        public static string GetStringProperty(uint propertyId)
        {
            return ExtendedPropertySetId + " " + propertyId;
        }

        public static void SetBoolProperty(MediaCapture mediaCapture, uint propertyId, bool value)
        {
            mediaCapture.VideoDeviceController.SetDeviceProperty(GetStringProperty(propertyId), value);
        }

        public static void SetUint32Property(MediaCapture mediaCapture, uint propertyId, uint value)
        {
            mediaCapture.VideoDeviceController.SetDeviceProperty(GetStringProperty(propertyId), value);
        }
    }
}
