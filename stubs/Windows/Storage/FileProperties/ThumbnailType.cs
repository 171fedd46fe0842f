// Stand-in for the file properties namespace (Windows.Storage.FileProperties), which the capture framework imports: its thumbnail kinds.
namespace Windows.Storage.FileProperties
{
    public enum ThumbnailType
    {
        Image,
        Icon,
    }
}
