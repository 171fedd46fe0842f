using AlbumUserControlInterface;
using Lumia.MediaPortal.Base;
using Lumia.MediaPortal.ZMediaLib;

namespace Lumia.CameraApp.Models
{
    /// <summary>
    /// Links a photo to its short video clip and the preview shown before the clip plays.
    /// </summary>
    public class CameraRollVoodooItem : IRelatedVideoItem
    {
        private string m_videoPath;
        // currently, video preview path is the path of the thumbnail of video being currently played
        // but this may also be a video in future
        private string m_videoPreviewPath;
        private int m_originalOrientation;
        private bool m_isFlashFired;

        public CameraRollVoodooItem(string videoPath, string videoPreviewPath, int originalOrientation, bool isFlashFired)
        {
            m_videoPath = videoPath;
            m_videoPreviewPath = videoPreviewPath;
            m_originalOrientation = originalOrientation;
            m_isFlashFired = isFlashFired;
        }

        public IMediaContentSource GetVideoSource()
        {
            // Width and height are passed as zero, meaning the clip size is not known here.
            return new CameraRollContentSource(m_videoPath, "video/mp4", 0, 0, m_originalOrientation, false);
        }

        public IMediaContentSource GetVideoPreviewSource()
        {
            // Without a preview path, no preview source is given and the caller gets null.
            if (m_videoPreviewPath != null)
            {
                return new CameraRollContentSource(m_videoPreviewPath, "image/jpg", 0, 0, m_originalOrientation, false);
            }
            return null;
        }

        public bool UseFlash()
        {
            return m_isFlashFired;
        }
    }
}
