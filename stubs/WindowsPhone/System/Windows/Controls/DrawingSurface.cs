// Stand-in for the Silverlight surfaces a native renderer draws on (System.Windows.Controls.DrawingSurface, DrawingSurfaceBackgroundGrid): nothing is drawn; the host's show tells what the renderer holds.
namespace System.Windows.Controls
{
    /// <summary>
    /// An area of the page that a renderer draws; here it only takes the input.
    /// </summary>
    public class DrawingSurface : FrameworkElement
    {
    }

    /// <summary>
    /// A grid whose background a renderer draws over the whole screen.
    /// </summary>
    public class DrawingSurfaceBackgroundGrid : Grid
    {
        internal object BackgroundContentProvider { get; private set; }

        public void SetBackgroundContentProvider(object provider)
        {
            BackgroundContentProvider = provider;
        }
    }
}
