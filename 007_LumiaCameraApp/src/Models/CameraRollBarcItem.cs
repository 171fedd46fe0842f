using System;
using System.Threading.Tasks;
using Lumia.MediaPortal.Base;
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.Storage.Streams;
using Lumia.MediaPortal.Base.Media;
using AlbumUserControlInterface;
using Lumia.CameraApp.Native;
using Lumia.CaptureFramework.Native;
using Lumia.MediaPortal.ZMediaLib;

namespace Lumia.CameraApp.Models
{
    /// <summary>
    /// Camera roll item for a picture that is still being processed.
    /// </summary>
    public class CameraRollBarcItem : CameraRollItem, ICameraRollBarcItem
    {
        private CameraRollContentSource m_barcContentSource;

        private CameraRollBarcPreviewSource m_barcPreviewSource;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="path"></param>
        public CameraRollBarcItem(string path)
            : base()
        {
            // The item starts in the processing state; every override below checks this flag until
            // SetReady finds the finished file.
            IsProcessing = true;

            TempPath = path;
            // FilePath is TempPath with its last four characters dropped, so a temporary path must
            // end in a four-character suffix; a path shorter than four characters throws here.
            FilePath = TempPath.Substring(0, TempPath.Length - 4);
            MimeType = "image/jpeg";
        }

        /// <summary>
        /// Returns a playable object pointing to the original video. While the item is
        /// still being processed, this method returns null.
        /// </summary>
        /// <returns></returns>
        public override IMediaContentPlayableSource GetMediaContentPlayableSource()
        {
            if( IsProcessing )
            {
                return null;
            }
            else
            {
                return base.GetMediaContentPlayableSource();
            }
        }

        /// <summary>
        /// Returns an IMediaContentSource for this instance.
        /// </summary>
        /// <returns></returns>
        public override IMediaContentSource GetPreviewSource()
        {
            if( IsProcessing )
            {
                if( m_barcPreviewSource == null )
                {
                    // The preview reads the temporary file, with zero width, height and
                    // orientation, and is created once and reused while processing.
                    m_barcPreviewSource = new CameraRollBarcPreviewSource( TempPath, "image/jpeg", 0, 0, 0);
                }

                return m_barcPreviewSource;
            }
            else
            {
                return base.GetPreviewSource();
            }
        }

        /// <summary>
        /// Returns an IMediaContentSource for this instance.
        /// </summary>
        /// <returns></returns>
        public override IMediaContentSource GetRichContentSource()
        {
            if( IsProcessing )
            {
                return null;
            }
            else
            {
                return base.GetRichContentSource();
            }
        }

        /// <summary>
        /// Returns an IMediaContentSource for this instance.
        /// </summary>
        /// <returns></returns>
        public override IMediaContentSource GetSource()
        {
            if( IsProcessing )
            {
                if( m_barcContentSource == null )
                {
                    // This source points at the final path, which may not exist yet, so data
                    // access is blocked until SetReady unblocks it.
                    m_barcContentSource = new CameraRollContentSource(FilePath,
                        "image/jpeg", 0, 0, 0, false);
                    m_barcContentSource.BlockDataAccess();
                }

                return m_barcContentSource;
            }
            else
            {
                return base.GetSource();
            }
        }

        /// <summary>
        /// Returns related video item.
        /// </summary>
        /// <returns></returns>
        public override IRelatedVideoItem GetRelatedVideoItem()
        {
            if( IsProcessing )
            {
                return null;
            }
            else
            {
                return base.GetRelatedVideoItem();
            }
        }

        /// <summary>
        /// Runs in the background and returns at once; if the media library never lists the file,
        /// the item stays in the processing state with no retry.
        /// </summary>
        public void SetReady()
        {
            Task.Run(async () =>
            {
                IMediaFile mediaFile = await FindMediaFileAsync();

                if( mediaFile != null )
                {
                    if( m_barcContentSource != null )
                    {
                        // Unblock first so that readers of the cached source can reach the
                        // finished file once the state flips.
                        m_barcContentSource.UnblockDataAccess();
                    }

                    IsProcessing = false;
                    // InitFromMediaFile is called with low-memory off and living-image playback
                    // on.
                    InitFromMediaFile(mediaFile, false, true);
                    // Listeners are notified only after the state and media data are updated.
                    TriggerUpdateEvent();
                }
            });
        }

        /// <summary>
        /// Wait for the record to appear to MP and then return it
        /// </summary>
        /// <returns></returns>
        private async Task<IMediaFile> FindMediaFileAsync()
        {
            IMediaPortal mediaPortal = new Lumia.MediaPortal.ZMediaLib.MediaPortal();
            IMediaFile newMediaFile = mediaPortal.GetMediaFileByFilePath(FilePath);

            int maxTimeToWaitRecord = 10; // wait at maximum 10 seconds
            int currentWait = 0;

            // Polls once a second for up to ten tries, so about ten seconds at most; the result is
            // null if the file never appears.
            while (newMediaFile == null && currentWait < maxTimeToWaitRecord)
            {
                await Task.Delay(1000);
                newMediaFile = mediaPortal.GetMediaFileByFilePath(FilePath);
                currentWait++;
            }

            return newMediaFile;
        }
    }
}
