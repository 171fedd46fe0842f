using Lumia.CaptureFramework.Cameras;
using Windows.Foundation;

namespace Lumia.CaptureFramework.Native.Imaging.Processor
{
    /// <summary>
    /// Where and how the image processor writes the files of a rich capture. File names are names
    /// within CameraRollPath; an empty or null name leaves that file out.
    /// </summary>
    public class ImageGenerationConfiguration
    {
        public ImageGenerationConfiguration(Size lowResImageSize, CameraOrientation orientation, double zoomInFactor, Size previewResolution, string cameraRollPath, string screenSizeJpegTempFileName)
        {
            LowResImageSize = lowResImageSize;
            Orientation = orientation;
            ZoomInFactor = zoomInFactor;
            PreviewResolution = previewResolution;
            CameraRollPath = cameraRollPath;
            ScreenSizeJpegTempFileName = screenSizeJpegTempFileName;
        }

        /// <summary>
        /// The box the screen-size (low-res) image is fitted into; an empty or zero size keeps the
        /// frame's size.
        /// </summary>
        public Size LowResImageSize { get; private set; }

        public Size PreviewResolution { get; private set; }

        /// <summary>
        /// Clockwise turn given to the images.
        /// </summary>
        public CameraOrientation Orientation { get; set; }

        /// <summary>
        /// Digital zoom: the images keep the middle 1/zoom of each side.
        /// </summary>
        public double ZoomInFactor { get; set; }

        /// <summary>
        /// Folder of the files; when empty, the phone's camera roll.
        /// </summary>
        public string CameraRollPath { get; set; }

        public string ScreenSizeJpegTempFileName { get; set; }

        public string FileNameLowResJpg { get; set; }

        public string FileNameFullResJpg { get; set; }

        public string FileNameFullResDng { get; set; }

        public string FileNameNar { get; set; }
    }
}
