// Stand-in for the Windows Runtime media formats (Windows.Media.MediaProperties).
using System;
using System.Collections.Generic;

namespace Windows.Media.MediaProperties
{
    public interface IMediaEncodingProperties
    {
    }

    public sealed class MediaRatio
    {
        internal MediaRatio()
        {
        }

        public uint Numerator { get; set; }

        public uint Denominator { get; set; }
    }

    public sealed class MediaPropertySet : Dictionary<Guid, object>
    {
        internal MediaPropertySet()
        {
        }
    }

    public sealed class VideoEncodingProperties : IMediaEncodingProperties
    {
        internal VideoEncodingProperties(uint width, uint height, uint framesPerSecond)
        {
            Width = width;
            Height = height;
            FrameRate.Numerator = framesPerSecond;
            FrameRate.Denominator = 1;
        }

        public uint Width { get; set; }

        public uint Height { get; set; }

        public uint Bitrate { get; set; }

        public MediaRatio FrameRate { get; } = new MediaRatio();

        public MediaPropertySet Properties { get; } = new MediaPropertySet();
    }

    public enum MediaPixelFormat
    {
        Nv12,
    }

    public sealed class ImageEncodingProperties : IMediaEncodingProperties
    {
        private ImageEncodingProperties(string subtype)
        {
            Subtype = subtype;
        }

        public uint Width { get; set; }

        public uint Height { get; set; }

        public string Subtype { get; set; }

        public static ImageEncodingProperties CreateJpeg()
        {
            return new ImageEncodingProperties("JPEG");
        }

        public static ImageEncodingProperties CreateUncompressed(MediaPixelFormat format)
        {
            return new ImageEncodingProperties("NV12");
        }
    }

    public sealed class AudioEncodingProperties : IMediaEncodingProperties
    {
        internal AudioEncodingProperties()
        {
        }
    }

    public enum VideoEncodingQuality
    {
        Auto,
        HD1080p,
        HD720p,
    }

    public enum MediaThumbnailFormat
    {
        Bgra8 = 1,
    }

    public sealed class MediaEncodingProfile
    {
        private MediaEncodingProfile()
        {
        }

        public VideoEncodingProperties Video { get; set; }

        public AudioEncodingProperties Audio { get; set; }

        /// <summary>
        /// Auto leaves the size at 0 x 0: the recording takes the size of the camera's record format.
        /// </summary>
        public static MediaEncodingProfile CreateMp4(VideoEncodingQuality quality)
        {
            uint width = quality == VideoEncodingQuality.HD1080p ? 1920u : quality == VideoEncodingQuality.HD720p ? 1280u : 0u;
            uint height = quality == VideoEncodingQuality.HD1080p ? 1080u : quality == VideoEncodingQuality.HD720p ? 720u : 0u;
            // Bitrate stays 0 here, whereas Windows Runtime fills it in for the chosen quality.
            return new MediaEncodingProfile { Video = new VideoEncodingProperties(width, height, 30), Audio = new AudioEncodingProperties() };
        }
    }
}
