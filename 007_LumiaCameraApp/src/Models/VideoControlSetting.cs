using System;

namespace Lumia.CameraApp.Models
{
    public class VideoControlSetting : IComparable
    {
        public static string FormatString { private get; set; }

        public uint Height { get; set; }

        public uint Width { get; set; }

        public uint FrameRate { get; set; }

        public int Id { get; set; }

        public override string ToString()
        {
            // Height and FrameRate
            return string.Format(FormatString, Height, FrameRate);
        }

        /// <summary>
        /// Orders by Height, then Width, then FrameRate, ascending. Null sorts first, and any
        /// non-VideoControlSetting object throws.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (obj == null)
            {
                return 1;
            }
            VideoControlSetting other = obj as VideoControlSetting;
            if (other != null)
            {
                if ((Height).Equals(other.Height))
                {
                    if ((Width).Equals(other.Width))
                    {
                        return FrameRate.CompareTo(other.FrameRate);
                    }
                    return Width.CompareTo(other.Width);
                }
                return Height.CompareTo(other.Height);
            }
            throw new ArgumentException("Object is not a VideoControlSetting");
        }
    }
}
