using System;

namespace Lumia.CameraApp.Models
{
    /// <summary>
    /// A plain holder with no checks; both values may be null.
    /// </summary>
    public class AppInfo
    {
        public string Title { get; set; }
        public Uri Icon { get; set; }
    }
}
