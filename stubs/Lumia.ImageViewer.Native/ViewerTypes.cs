// Stand-in for the image viewer renderer's enums, callback and interface (Lumia.ImageViewer.Native).

namespace Lumia.ImageViewer.Native
{
    /// <summary>
    /// How far the image may be dragged past its edges. Only StopAtBounds holds the image inside
    /// the render area; the other two let it go anywhere.
    /// </summary>
    public enum BoundsBehaviour
    {
        DragAndOvershootBounds,
        DragOverBounds,
        StopAtBounds
    }

    /// <summary>
    /// The turn of the whole view, set from the page orientation.
    /// </summary>
    public enum Rotation
    {
        Rotation0Degrees,
        Rotation90Degrees,
        Rotation270Degrees
    }

    /// <summary>
    /// The viewer's image layers. DefaultLayer starts shown, the others start hidden.
    /// </summary>
    public enum Layer
    {
        DefaultLayer,
        Background,
        BackgroundBorder,
        BaseFilter,
        Edits,
        Foreground
    }

    /// <summary>
    /// Told the image's offset in render pixels, its rotation in degrees and its zoom level.
    /// </summary>
    public delegate void ImageOrientationChangedDelegate(float posx, float posy, float rot, float scale);

    /// <summary>
    /// The viewer as other components take it; they call nothing on it.
    /// </summary>
    public interface IImageViewer
    {
    }
}
