using System;
using System.Collections.Generic;
using System.IO;

namespace Lumia.CameraApp.Models
{
    /// <summary>
    /// The MIME types of the files the camera roll shows, by extension.
    /// </summary>
    public static class CameraRollMimeTypes
    {
        private static readonly Dictionary<string, string> s_types = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { ".jpg", "image/jpeg" },
            { ".jpeg", "image/jpeg" },
            { ".png", "image/png" },
            { ".gif", "image/gif" },
            { ".mp4", "video/mp4" },
        };

        /// <summary>
        /// Null for a file the camera roll does not show.
        /// </summary>
        public static string GetMimeTypeForSupportedFile(string filePath)
        {
            string mimeType;
            return s_types.TryGetValue(Path.GetExtension(filePath), out mimeType) ? mimeType : null;
        }
    }
}
