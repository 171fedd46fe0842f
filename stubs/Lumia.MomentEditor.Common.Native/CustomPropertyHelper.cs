// Stand-in for the moment editor's native driver property helper (Lumia.MomentEditor.Common.Native): values for the camera controller's device properties.
namespace Lumia.MomentEditor.Common.Native
{
    public static class CustomPropertyHelper
    {
        /// <summary>
        /// The value as the camera controller takes it: the camera stand-in keeps a driver
        /// property's value as given, as the capture framework's helper sets them.
        /// </summary>
        public static object CreateCustomPropertyValue(bool value)
        {
            return value;
        }
    }
}
