using System;
using System.IO;
using AlbumUserControlInterface;
using Lumia.JpegEditDetectionLibrary;
using Lumia.MediaPortal.Base;
using FilesystemUtils = Lumia.CameraApp.Native.FilesystemUtils;
using Lumia.CameraApp.Utils;
using Windows.Storage;

namespace Lumia.CameraApp.Models
{
    /// <summary>
    /// CameraRollItem defines all the camera roll item specific properties and methods.
    /// </summary>
    public abstract class CameraRollItem : ICameraRollItem, IMediaContentItem
    {
        /// <summary>
        /// LOW_END_MAX_SIZE
        /// </summary>
        private const int LOW_END_MAX_SIZE = 5000000;

        /// <summary>
        /// MAX_TIME_FOR_GPS_TAG_IN_SECONDS
        /// </summary>
        private const int MAX_TIME_FOR_GPS_TAG_IN_SECONDS = 60;

        #region Properties

        /// <summary>
        /// m_originalWidth
        /// </summary>
        private int m_originalWidth;

        /// <summary>
        /// m_originalHeight
        /// </summary>
        private int m_originalHeight;

        /// <summary>
        /// m_originalOrientation
        /// </summary>
        private int m_originalOrientation;

        /// <summary>
        /// m_noPlayableContent
        /// </summary>
        private bool m_noPlayableContent;

        /// <summary>
        /// m_previewFilePath
        /// </summary>
        private string m_previewFilePath;

        /// <summary>
        /// m_isLowMem
        /// </summary>
        private bool m_isLowMem;

        /// <summary>
        /// m_isPlayLivingImages
        /// </summary>
        private bool m_isPlayLivingImages;

        /// <summary>
        /// Partially initializes the CameraRollItem from a media file.
        /// </summary>
        /// <param name="mediaFile">Media file</param>
        /// <param name="isLowMem">Is low RAM</param>
        /// <param name="isPlayLivingImages">Is playing living images</param>
        protected void InitFromMediaFile(IMediaFile mediaFile, bool isLowMem, bool isPlayLivingImages)
        {
            // Called by derived types; only the fields below are set here, and other properties
            // stay at defaults until the subclass sets them.
            CaptureTime = mediaFile.DateCreated;
            ProductId = mediaFile.CaptureAppId;
            UniqueId = mediaFile.UniqueId;
            FilePath = mediaFile.FilePath;
            this.MimeType = CameraRollMimeTypes.GetMimeTypeForSupportedFile(this.FilePath);

            // check the orientation
            this.m_originalOrientation = (int)mediaFile.Orientation;

            // original dimensions
            this.m_originalWidth = (int)mediaFile.Dimensions.Width;
            this.m_originalHeight = (int)mediaFile.Dimensions.Height;

            // initialize
            this.m_previewFilePath = mediaFile.FilePath;
            this.m_isLowMem = isLowMem;
            this.m_isPlayLivingImages = isPlayLivingImages;

            // The suffix check is case-insensitive here, but later ".jpg" checks in this class are
            // case-sensitive.
            bool isCinemagraph = this.FilePath.ToLower().EndsWith("_cinemagraph.jpg");
            bool isVideo = this.MimeType != null && this.MimeType.StartsWith("video");

            // On low-memory devices cinemagraphs and videos are shown as a still with a play
            // button and no playable content, so the NAR and rich sources are never loaded.
            if (isLowMem)
            {
                // on low-end, bail out early if we're dealing with Cinemagraph or video
                if (isCinemagraph || isVideo)
                {
                    this.ShowPlayButton = true;
                    this.m_noPlayableContent = true;
                    return;
                }
            }
            else if (isCinemagraph)
            {
                // not low memory device and we have a Cinemagraph image
                if (FilesystemUtils.FileExists(Path.ChangeExtension(mediaFile.FilePath, ".mp4.thm")))
                {
                    // found a Cinemagraph video, so let's display it instead
                    this.LoopVideoPlayback = true;
                    // FilePath now points at the looping video while m_previewFilePath keeps the
                    // original JPG, so previews still come from the image.
                    this.FilePath = Path.ChangeExtension(mediaFile.FilePath, ".mp4.thm");
                    this.MimeType = "video/mp4";
                }
                else
                {
                    // couldn't find the video, so let's just show the image
                    this.ShowPlayButton = true;
                }
                // Set in both branches so a cinemagraph is never also offered as a NAR playable
                // source.
                this.m_noPlayableContent = true;
            }
        }

        /// <summary>
        /// DisposeSources
        /// </summary>
        public virtual void DisposeSources()
        {
            // Subclasses that override should call base so listeners still get Released.
            if (this.Released != null)
            {
                this.Released(this, null);
            }
        }

        /// <summary>
        /// GetMediaContentPlayableSource
        /// </summary>
        /// <returns>IMediaContentPlayableSource</returns>
        public virtual IMediaContentPlayableSource GetMediaContentPlayableSource()
        {
            if (!this.m_noPlayableContent)
            {
                // NAR sidecar lives beside the main file with the same base name, e.g. "a.jpg" ->
                // "a.nar".
                string narFileName = Path.ChangeExtension(this.FilePath, ".nar");
                if (CheckIfSidecarFileShouldBeShown(narFileName))
                {
                    var source = new CameraRollPlayableSource();
                    if (source.Init(narFileName))
                    {
                        return source;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// GetPreviewSource
        /// </summary>
        /// <returns>IMediaContentSource</returns>
        public virtual IMediaContentSource GetPreviewSource()
        {
            return new CameraRollPreviewSource(this.m_previewFilePath, this.MimeType, this.m_originalWidth, this.m_originalHeight, this.m_originalOrientation);
        }

        /// <summary>
        /// GetRichContentSource
        /// </summary>
        /// <returns>IMediaContentSource</returns>
        public virtual IMediaContentSource GetRichContentSource()
        {
            // For "a.jpg" the high-res sidecar is "a__highres.jpg"; Replace hits every ".jpg"
            // occurrence in the path.
            if (this.FilePath.Contains(".jpg"))
            {
                // High-res images
                string highResFileName = this.FilePath.Replace(".jpg", "__highres.jpg");

                if (CheckIfSidecarFileShouldBeShown(highResFileName))
                {
                    return new CameraRollContentSource(highResFileName, this.MimeType, this.m_originalWidth, this.m_originalHeight, this.m_originalOrientation, this.m_isLowMem);
                }
            }
            return null;
        }

        /// <summary>
        /// GetSource
        /// </summary>
        /// <returns>IMediaContentSource</returns>
        public virtual IMediaContentSource GetSource()
        {
            // Only GIF and PNG are size-capped on low-memory devices; e.g. 2500x2500 = 6,250,000
            // pixels exceeds 5,000,000 and yields no source.
            if (this.m_isLowMem)
            {
                if (this.MimeType == "image/gif" || this.MimeType == "image/png")
                {
                    // this image is just too much for this device
                    if ((this.m_originalHeight * this.m_originalWidth) > LOW_END_MAX_SIZE)
                    {
                        return null;
                    }
                }
            }

            return new CameraRollContentSource(this.FilePath, this.MimeType, this.m_originalWidth, this.m_originalHeight, this.m_originalOrientation, this.m_isLowMem);
        }

        /// <summary>
        /// GetRelatedVideoItem
        /// </summary>
        /// <returns>IRelatedVideoItem</returns>
        public virtual IRelatedVideoItem GetRelatedVideoItem()
        {
            if (!this.m_isLowMem)
            {
                if (this.m_isPlayLivingImages)
                {
                    // For "a.jpg" the living-image video is "a.mp4.thm" and its optional thumbnail
                    // is "a.mp4.tnl".
                    string videoPath = Path.ChangeExtension(this.FilePath, ".mp4.thm");
                    if (CheckIfSidecarFileShouldBeShown(videoPath))
                    {
                        bool showStereo = false;
                        string videoPreviewPath = Path.ChangeExtension(this.FilePath, ".mp4.tnl");
                        if (!FilesystemUtils.FileExists(videoPreviewPath))
                        {
                            // A missing thumbnail file is passed as null rather than a
                            // nonexistent path.
                            videoPreviewPath = null;
                        }

                        return new CameraRollVoodooItem(videoPath, videoPreviewPath, this.m_originalOrientation, showStereo);
                    }
                }
            }

            return null;
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Triggers the update event
        /// </summary>
        protected void TriggerUpdateEvent()
        {
            if (this.Updated != null)
            {
                this.Updated(this, null);
            }
        }

        /// <summary>
        /// Checks if the sidecar file can be shown using the media items image editing information.
        /// </summary>
        /// <param name="sideCarFileName">Sidecar file name (must have same folder as original).</param>
        /// <returns>If sidecar can be shown.</returns>
        protected bool CheckIfSidecarFileShouldBeShown(string sideCarFileName)
        {
            bool show = false;
            if (FilesystemUtils.FileExists(sideCarFileName))
            {
                if (IsPhotoEditingInformationAvailable())
                {
                    // An edited photo hides its sidecars, since they no longer match, except the
                    // high-res file when the only edit is a reframe.
                    show = !(this.m_editedPhoto) || (this.m_reframedPhoto && sideCarFileName.EndsWith("__highres.jpg"));
                }
                else
                {
                    // Without edit metadata, a sidecar counts as matching only if both files were
                    // written within 60 seconds of each other.
                    show = this.IsFileTimeCloseEnough(sideCarFileName);
                }
            }

            return show;
        }

        /// <summary>
        /// Checks if the corresponding sidecar file can be shown by comparing time difference.
        /// </summary>
        /// <param name="sidecarFileName">Sidecar file name.</param>
        /// <returns>Can be shown or not.</returns>
        protected bool IsFileTimeCloseEnough(string sidecarFileName)
        {
            bool show;
            try
            {
                // Any failure reading either timestamp hides the sidecar rather than throwing.
                DateTimeOffset originalFileTime = FilesystemUtils.GetLastWriteTime(this.FilePath);
                DateTimeOffset sidecarFileTime = FilesystemUtils.GetLastWriteTime(sidecarFileName);
                double timeDifference = Math.Abs((sidecarFileTime - originalFileTime).TotalSeconds);
                show = timeDifference <= MAX_TIME_FOR_GPS_TAG_IN_SECONDS;
            }
            catch (Exception)
            {
                show = false;
            }
            return show;
        }

        /// <summary>
        /// Checks if the photo editing informautin is available i.e if the photo has been edited and the way
        /// it has been edited.
        /// </summary>
        /// <returns>Whether the information is available or not.</returns>
        protected bool IsPhotoEditingInformationAvailable()
        {
            // Detection runs once per item and the results are cached in the four fields below.
            if (!m_photoEditingInfoFetched)
            {
                JpegEditDetection.EditDetectionResult detectionResult = JpegEditDetection.EditDetectionResult.Failed;

                try
                {
                    // Do the image editing detection check.
                    if (FilePath != null && FilePath.EndsWith(".jpg"))
                    {
                        // Blocks on async file access via .Result; calling this on the UI thread
                        // can stall or deadlock it.
                        StorageFile file = StorageFile.GetFileFromPathAsync(FilePath).AsTask().Result;
                        var filestreamTask = file.OpenStreamForReadAsync();
                        using (var stream = filestreamTask.Result)
                        {
                            detectionResult = JpegEditDetection.Detect(stream);
                        }
                    }
                }
                catch (Exception)
                {
                    // file detection failed.
                }
                // A failed detection or a non-JPG leaves result Failed, so m_editedPhoto becomes
                // true; callers then use the file-time fallback, since this method returns false.
                this.m_photoEditingInfoDetected = detectionResult != JpegEditDetection.EditDetectionResult.Failed;
                this.m_editedPhoto = detectionResult != JpegEditDetection.EditDetectionResult.OriginalUnedited;
                this.m_reframedPhoto = (detectionResult == JpegEditDetection.EditDetectionResult.ReFrame);
                this.m_photoEditingInfoFetched = true;
            }

            return m_photoEditingInfoDetected;
        }

        #endregion

        #region Editing

        /// <summary>
        /// m_photoEditingInfoFetched
        /// </summary>
        private bool m_photoEditingInfoFetched;

        /// <summary>
        /// m_photoEditingInfoDetected
        /// </summary>
        private bool m_photoEditingInfoDetected;

        /// <summary>
        /// m_reframedPhoto
        /// </summary>
        private bool m_reframedPhoto;

        /// <summary>
        /// m_editedPhoto
        /// </summary>
        private bool m_editedPhoto;

        #endregion

        #region Events

        /// <summary>
        /// Released event
        /// </summary>
        public event EventHandler Released;

        /// <summary>
        /// Updated event
        /// </summary>
        public event EventHandler Updated;
        #endregion Events

        #region Properties

        /// <summary>
        /// CaptionText
        /// </summary>
        public string CaptionText { get; protected set; }

        /// <summary>
        /// CaptureTime
        /// </summary>
        public DateTimeOffset CaptureTime { get; protected set; }

        /// <summary>
        /// DominantColor
        /// </summary>
        public DominantColorData DominantColor { get; set; }

        /// <summary>
        /// LoopVideoPlayback
        /// </summary>
        public bool LoopVideoPlayback { get; protected set; }

        /// <summary>
        /// ShowPlayButton
        /// </summary>
        public bool ShowPlayButton { get; protected set; }

        /// <summary>
        /// CaptionEditingAllowed
        /// </summary>
        public bool CaptionEditingAllowed { get; set; }

        /// <summary>
        /// IsProcessing
        /// </summary>
        public bool IsProcessing { get; set; }

        /// <summary>
        /// FilePath
        /// </summary>
        public string FilePath { get; protected set; }

        /// <summary>
        /// TempPath
        /// </summary>
        public string TempPath { get; protected set; }

        /// <summary>
        /// MimeType
        /// </summary>
        public string MimeType { get; protected set; }

        /// <summary>
        /// ProductId
        /// </summary>
        public Guid ProductId { get; protected set; }

        /// <summary>
        /// UniqueId
        /// </summary>
        public Guid UniqueId { get; protected set; }

        #endregion
    }
}
