using AlbumUserControlInterface;
using Lumia.CameraApp.Native;
using Lumia.MediaPortal.Base;
using Lumia.MediaPortal.ZMediaLib;
using System;
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.Foundation;
using Windows.Storage.Streams;

namespace Lumia.CameraApp.Models
{
    /// <summary>
    /// This class implements the IMediaContentSource interface. It maintains the original .jpg file.
    /// </summary>
    public class CameraRollPreviewSource : IMediaContentSource
    {
        private string m_filePath;
        private string m_mimeType;
        private int m_originalWidth;
        private int m_originalHeight;
        private int m_originalOrientation;

        public string MimeType
        {
            get { return m_mimeType; }
        }

        public int OriginalHeight
        {
            get { return m_originalHeight; }
        }

        public int OriginalOrientation
        {
            get { return m_originalOrientation; }
        }

        public int OriginalWidth
        {
            get { return m_originalWidth; }
        }

        public string Uri
        {
            get { return m_filePath; }
        }

        public CameraRollPreviewSource(string path, string mimeType, int originalWidth, int originalHeight, int originalOrientation)
        {
            m_filePath = path;
            m_mimeType = mimeType;
            m_originalWidth = originalWidth;
            m_originalHeight = originalHeight;
            m_originalOrientation = originalOrientation;
        }

        /// <summary>
        /// Returns the large thumbnail of the media file at this path, or the full file while the
        /// media library has not indexed it yet.
        /// </summary>
        public IAsyncOperation<IBuffer> GetDataAsync()
        {
            return AsyncInfo.Run<IBuffer>(
                async (cancellationToken) =>
                {
                    IMediaPortal mediaPortal = new Lumia.MediaPortal.ZMediaLib.MediaPortal();
                    IMediaFile mediaFile = mediaPortal.GetMediaFileByFilePath(m_filePath);
                    // A fresh media portal is created on each call to look up the file by its
                    // path.
                    IBuffer data = FilesystemUtils.ReadFile(mediaFile != null ? mediaFile.ThumbnailLargePath : m_filePath);
                    return data;
                });
        }

        // The following are functions required by AlbumUserControl, but as we don't
        // use any extensions, they do not need to properly implemented.

        public IAsyncOperation<IRandomAccessStream> GetRandomAccessStreamAsync()
        {
            // Returns null instead of an operation, so a caller awaiting it would fail.
            return null;
        }

        public IAsyncOperation<int> GetSharpeningStrengthAsync()
        {
            return AsyncInfo.Run<int>(
                async (cancellationToken) =>
                {
                    return 0;
                });
        }

        public IAsyncOperation<IRegionOfInterest> GetFramedAreaAsync()
        {
            return AsyncInfo.Run<IRegionOfInterest>(
                (cancellationToken) =>
                {
                    // A completed task with a null result, so the operation reports no framed
                    // area.
                    var tcs = new System.Threading.Tasks.TaskCompletionSource<IRegionOfInterest>();
                    tcs.SetResult(null);
                    return tcs.Task;
                });
        }
    }
}
