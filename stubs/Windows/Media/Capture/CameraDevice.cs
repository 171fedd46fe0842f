// Part of the camera stand-in (Windows.Media.Capture): the phone's two cameras and what each offers.
using System.Collections.Generic;
using Windows.Media.MediaProperties;

namespace Windows.Media.Capture
{
    /// <summary>
    /// A back camera with every control, and a front camera with no flash, torch, focus, exposure or
    /// exposure compensation control.
    /// </summary>
    internal sealed class CameraDevice
    {
        public static readonly CameraDevice[] All =
        {
            new CameraDevice
            {
                Id = "camera-back", IsBack = true, HasAllControls = true,
                Photo = new[] { Size(640, 480), Size(1280, 960), Size(2592, 1936), Size(3072, 1728) },
                Preview = new[] { Size(640, 480), Size(800, 450), Size(1280, 720) },
                Record = new[] { Size(640, 480), Size(1280, 720), Size(1920, 1080, 24), Size(1920, 1080) },
            },
            new CameraDevice
            {
                Id = "camera-front", IsBack = false, HasAllControls = false,
                Photo = new[] { Size(640, 480), Size(1280, 960) },
                Preview = new[] { Size(640, 480) },
                Record = new[] { Size(640, 480), Size(1280, 720) },
            },
        };

        public string Id { get; private set; }

        public bool IsBack { get; private set; }

        public bool HasAllControls { get; private set; }

        public VideoEncodingProperties[] Photo { get; private set; }

        public VideoEncodingProperties[] Preview { get; private set; }

        public VideoEncodingProperties[] Record { get; private set; }

        public IReadOnlyList<IMediaEncodingProperties> Formats(MediaStreamType type)
        {
            return type == MediaStreamType.Photo ? Photo : type == MediaStreamType.VideoPreview ? Preview : Record;
        }

        private static VideoEncodingProperties Size(uint width, uint height, uint framesPerSecond = 30)
        {
            return new VideoEncodingProperties(width, height, framesPerSecond);
        }
    }
}
