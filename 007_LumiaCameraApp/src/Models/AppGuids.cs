using System;

namespace Lumia.CameraApp.Models
{
    /// <summary>
    /// The product ids this camera app has shipped under; a file tagged with one of them was
    /// captured by this app.
    /// </summary>
    public static class AppGuids
    {
        public static readonly Guid LUMIA_CAMERA_GUID = new Guid("df4b5bbd-13d4-4d8f-a3ea-b1973971f4e6");
        public static readonly Guid NOKIA_CAMERA_GUID = new Guid("d66e5868-9d3f-4180-ba1e-972f733f89d3");
        public static readonly Guid NOKIA_CAMERA_BETA_GUID = new Guid("1f6e0e5e-8840-41b8-a836-eded6bc53c12");
    }
}
