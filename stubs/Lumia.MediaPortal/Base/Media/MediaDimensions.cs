// Stand-in for the phone's media library (Lumia.MediaPortal.Base.Media): the size of a picture or video.
namespace Lumia.MediaPortal.Base.Media
{
    /// <summary>
    /// The stored size in pixels, before any orientation is applied; 0 x 0 when unknown.
    /// </summary>
    public struct MediaDimensions
    {
        internal MediaDimensions(uint width, uint height)
        {
            Width = width;
            Height = height;
        }

        public uint Width { get; }

        public uint Height { get; }
    }
}
