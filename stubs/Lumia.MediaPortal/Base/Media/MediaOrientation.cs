// Stand-in for the phone's media library (Lumia.MediaPortal.Base.Media): how a picture's stored pixels are turned.
namespace Lumia.MediaPortal.Base.Media
{
    /// <summary>
    /// How a picture's stored pixels are to be turned for showing, numbered as the EXIF
    /// orientation tag (rotations clockwise); Normal for a picture without the tag.
    /// </summary>
    public enum MediaOrientation
    {
        Normal = 1,
        FlipHorizontal = 2,
        Rotate180 = 3,
        FlipVertical = 4,
        Transpose = 5,
        Rotate90 = 6,
        Transverse = 7,
        Rotate270 = 8
    }
}
