// Stand-in for the gallery library's source contract (AlbumUserControlInterface.IMediaContentSource).
using Windows.Foundation;
using Windows.Storage.Streams;

namespace AlbumUserControlInterface
{
    /// <summary>
    /// Where a gallery reads one picture or video of an item from.
    /// </summary>
    public interface IMediaContentSource
    {
        string MimeType { get; }

        int OriginalWidth { get; }

        int OriginalHeight { get; }

        int OriginalOrientation { get; }

        string Uri { get; }

        /// <summary>
        /// The content's bytes, or null when the caller should read the stream instead.
        /// </summary>
        IAsyncOperation<IBuffer> GetDataAsync();

        IAsyncOperation<IRandomAccessStream> GetRandomAccessStreamAsync();

        IAsyncOperation<int> GetSharpeningStrengthAsync();

        /// <summary>
        /// The region of the picture that was framed, or null.
        /// </summary>
        IAsyncOperation<IRegionOfInterest> GetFramedAreaAsync();
    }
}
