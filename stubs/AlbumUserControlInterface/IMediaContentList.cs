// Stand-in for the gallery library's list contract (AlbumUserControlInterface.IMediaContentList).
using Windows.Foundation;

namespace AlbumUserControlInterface
{
    /// <summary>
    /// The items a gallery pages through, fetched one at a time by index.
    /// </summary>
    public interface IMediaContentList
    {
        IAsyncOperation<int> CountAsync();

        IAsyncOperation<IMediaContentItem> GetAtAsync(int index);

        void RemoveAt(int index);
    }
}
