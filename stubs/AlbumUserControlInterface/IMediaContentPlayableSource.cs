// Stand-in for the gallery library's playable contract (AlbumUserControlInterface.IMediaContentPlayableSource).
using System.Collections.Generic;
using Windows.Foundation;
using Windows.Storage.Streams;

namespace AlbumUserControlInterface
{
    /// <summary>
    /// An animation of stills along a timeline: which images show at a position and how far the
    /// one fades over the other.
    /// </summary>
    public interface IMediaContentPlayableSource
    {
        uint getImageCount();

        IList<uint> getImageIdsInRange(uint startPos, uint endPos);

        uint getLength();

        PlayableState getStateAt(uint position);

        bool isLooping();

        IAsyncOperation<IBuffer> getImageAsync(uint imageId, Size toFit);

        void releaseResources();
    }
}
