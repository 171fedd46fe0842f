// Stand-in for the gallery library's framed region (AlbumUserControlInterface.IRegionOfInterest).
using Windows.Foundation;

namespace AlbumUserControlInterface
{
    /// <summary>
    /// A turned rectangle of a picture: its centre, its size and its angle.
    /// </summary>
    public interface IRegionOfInterest
    {
        Point Centre { get; set; }

        Size Size { get; set; }

        float Angle { get; set; }
    }
}
