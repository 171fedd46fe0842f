using System;
using System.Threading.Tasks;
using AlbumUserControlInterface;
using Lumia.CameraApp.Native;
using Windows.Storage.Streams;
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.Foundation;
using Lumia.MediaPortal.Base.Media;

namespace Lumia.CameraApp.Models
{
    /// <summary>
    /// Preview source for a picture that is still being processed.
    /// </summary>
    public class CameraRollBarcPreviewSource : IMediaContentSource
    {
        /// <summary>
        /// All fields are set once in the constructor and never change afterwards.
        /// </summary>
        private string m_filePath;
        private string m_mimeType;
        private int m_originalWidth;
        private int m_originalHeight;
        private int m_originalOrientation;

        /// <summary>
        /// Mime type, e.g. without extension.
        /// </summary>
        public string MimeType { get { return m_mimeType; } }

        /// <summary>
        /// Original height of the visual content.
        /// </summary>
        public int OriginalHeight { get { return m_originalHeight; } }
        
        /// <summary>
        /// Original orientation of the visual content.
        /// </summary>
        public int OriginalOrientation { get { return m_originalOrientation; } }
        
        /// <summary>
        /// Original width of the visual content.
        /// </summary>
        public int OriginalWidth { get { return m_originalWidth; } }
        
        /// <summary>
        /// URI for getting to the specific media content.
        /// </summary>
        public string Uri { get { return m_filePath; } }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="path"></param>
        /// <param name="mimeType"></param>
        /// <param name="originalWidth"></param>
        /// <param name="originalHeight"></param>
        /// <param name="originalOrientation"></param>
        public CameraRollBarcPreviewSource(string path, string mimeType, int originalWidth, int originalHeight, int originalOrientation)
        {
            m_filePath = path;
            m_mimeType = mimeType;

            m_originalWidth = originalWidth;
            m_originalHeight = originalHeight;
            m_originalOrientation = originalOrientation;
        }

        public IAsyncOperation<IBuffer> GetDataAsync()
        {
            return AsyncInfo.Run<IBuffer>(async (cancellationToken) =>
            {
                // The whole file is read into a buffer; the cancellation token is ignored.
                return FilesystemUtils.ReadFile(m_filePath);
            });
        }

        public IAsyncOperation<IRandomAccessStream> GetRandomAccessStreamAsync()
        {
            // This source offers no stream, so callers get null rather than an operation.
            return null;
        }

        public IAsyncOperation<int> GetSharpeningStrengthAsync()
        {
            return AsyncInfo.Run<int>(async (cancellationToken) =>
            {
                // A placeholder never asks for sharpening.
                return 0;
            });
        }

        public IAsyncOperation<IRegionOfInterest> GetFramedAreaAsync()
        {
            return AsyncInfo.Run<IRegionOfInterest>((cancellationToken) =>
            {
                // The operation completes at once with no framed area.
                var region = new TaskCompletionSource<IRegionOfInterest>();
                region.SetResult(null);

                return region.Task;
            });
        }
    }
}
