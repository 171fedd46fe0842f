using Lumia.Relive;
using Windows.Media.Capture;
using Windows.Storage.FileProperties;

namespace Lumia.MomentEditor.Common
{
    /// <summary>
    /// Base class for video extraction operation result.
    /// </summary>
    public abstract class VideoExtractionResult 
    {
        /// <summary>
        /// Every extraction result records the path of the video it was taken from; the path is
        /// fixed after construction.
        /// </summary>
        public VideoExtractionResult(string videoSourcePath)
        {
            this.VideoSourcePath = videoSourcePath;
        }

        /// <summary>
        /// Gets the video source path.
        /// </summary>
        /// <value>
        /// The video source path.
        /// </value>
        public string VideoSourcePath { get; private set; }
    }

    /// <summary>
    /// Best frame extraction result.
    /// </summary>
    /// <seealso cref="Lumia.MomentEditor.Common.VideoExtractionResult" />
    public sealed class BestFrame : VideoExtractionResult
    {
        /// <summary>
        /// Holds the best frame, the animated image and its thumbnail pulled from one clip; each
        /// array stays null until set.
        /// </summary>
        public BestFrame(string videoSourcePath)
            : base(videoSourcePath)
        {
        }

        /// <summary>
        /// Gets or sets the frame.
        /// </summary>
        /// <value>
        /// The frame.
        /// </value>
        public byte[] Frame { get;  set; }

        /// <summary>
        /// Gets or sets the living image.
        /// </summary>
        /// <value>
        /// The living image.
        /// </value>
        public byte[] LivingImage { get; set; }

        /// <summary>
        /// Gets or sets the living image thumbnail.
        /// </summary>
        /// <value>
        /// The living image thumbnail.
        /// </value>
        public byte[] LivingImageThumbnail { get; set; }
    }
}
