// Stand-in for the gallery library's playback state (AlbumUserControlInterface.PlayableState).
namespace AlbumUserControlInterface
{
    /// <summary>
    /// What a playable source shows at one position: the image behind, the image over it and how
    /// far that one has faded in.
    /// </summary>
    public class PlayableState
    {
        public int BackgroundImageId { get; set; }

        public int ImageId { get; set; }

        public float TransitionValue { get; set; }
    }
}
