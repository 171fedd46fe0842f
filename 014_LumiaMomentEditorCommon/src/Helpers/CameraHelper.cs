using Windows.Media.Capture;
using Windows.Media.MediaProperties;
using Lumia.MomentEditor.Common.Native;

namespace Lumia.MomentEditor.Common.Helpers
{
    public static class CameraHelper
    {
        private const string LumiaExtendedPropertySetId = @"{FBC8366E-7FBB-4AD4-BA96-19D6DE91BFD5}";

        // Lumia extended properties
        private const int KsPropertyNokiaCameraControlExtMediaTypeFilterControl = 22;

        /// <summary>
        /// Enables 4k video encoding.
        /// </summary>
        public static void Enable4kVideoEncoding(MediaCapture mediaCapture)
        {
            // The video device must be initialized before this call
            // So, it is better to set this property after having bound the MediaCapture to CaptureElement
            SetCustomProperty(mediaCapture, KsPropertyNokiaCameraControlExtMediaTypeFilterControl, false);
        }

        /// <summary>
        /// Converts the bool to a device property value and sets it on the camera's video device
        /// controller under the built id.
        /// </summary>
        private static void SetCustomProperty(MediaCapture mediaCapture, int propertyId, bool value)
        {
            string propertyIdString = CreatePropertyIdString(propertyId);

            // Create a property value    
            object customPropertyValue = CustomPropertyHelper.CreateCustomPropertyValue(value);

            // Apply the property and value to the video device
            mediaCapture.VideoDeviceController.SetDeviceProperty(propertyIdString, customPropertyValue);
        }

        /// <summary>
        /// The id string depends only on propertyId, so the same number always gives the same
        /// string.
        /// </summary>
        private static string CreatePropertyIdString(int propertyId)
        {
            // The device property id is the property set GUID, one space, then the decimal
            // property number, e.g. "{...} 22".
            return LumiaExtendedPropertySetId + " " + propertyId;
        }
    }
}
