// Stand-in for the gallery library's dominant colour (AlbumUserControlInterface.DominantColorData).
namespace AlbumUserControlInterface
{
    /// <summary>
    /// An item's dominant colour as the gallery keeps it; nothing in the program reads or makes one.
    /// </summary>
    public class DominantColorData
    {
    }
}
