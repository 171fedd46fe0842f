using System;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading.Tasks;
using System.Windows.Controls;
using Lumia.Imaging;
using Lumia.ImageViewer;
using Lumia.ImageViewer.Native;
using Microsoft.Phone.Controls;
using Xunit;
using Size = Windows.Foundation.Size;
using SilverlightPoint = System.Windows.Point;

namespace Lumia.Tests.ImageViewer
{
    /// <summary>
    /// The image viewer control on the phone's 480 x 800 screen, rendering through its renderer.
    /// </summary>
    [Collection("UI")]
    public class ImageViewerTests
    {
        /// <summary>
        /// Builds a viewer ready to render into the given grid. Grid is set in the initializer, so
        /// it is already in place when InitRendering runs.
        /// </summary>
        private static ImageViewerControl Viewer(DrawingSurfaceBackgroundGrid grid)
        {
            // Constructed only for the side effect of creating it. The instance is not kept.
            new System.Windows.Application();
            var viewer = new ImageViewerControl { Grid = grid };
            viewer.InitRendering();
            return viewer;
        }

        private static void AssertPoint(double x, double y, SilverlightPoint point)
        {
            Assert.Equal(x, point.X, 3);
            Assert.Equal(y, point.Y, 3);
        }

        [Fact]
        public async Task ABitmapSetOnALayerShowsThere_AndZoomingAtAPointGoesAndComesBack()
        {
            var grid = new DrawingSurfaceBackgroundGrid();
            var viewer = Viewer(grid);
            // The stride is 640 * 4 = 2560 bytes per row, matching four bytes per Bgra8888 pixel.
            // The buffer is 640 * 480 * 4 = 1,228,800 bytes.
            var bitmap = new Bitmap(new Size(640, 480), ColorMode.Bgra8888, 640 * 4, new byte[640 * 480 * 4].AsBuffer());

            await viewer.DoInRenderingThreadAsync(iv =>
            {
                iv.SetBitmapNow(bitmap, Layer.Background);
                iv.ShowNow(Layer.Background);
            });
            // Checked only after the await, so the work queued on the rendering thread has already
            // run.
            Assert.Contains("Background 640x480", grid.BackgroundContentProvider.ToString());

            viewer.ZoomAt(new SilverlightPoint(100, 300), 3);
            Assert.Equal(3, viewer.ZoomLevel);
            viewer.ResetZoom();
            Assert.Equal(1, viewer.ZoomLevel);
        }

        [Fact]
        public async Task ATapMapsToThePointOfTheImageUnderIt_LetterboxedZoomedAndTurnedWithThePage()
        {
            var viewer = Viewer(new DrawingSurfaceBackgroundGrid());
            var square = new Size(100, 100);

            // Upright, a square picture fills the width, between 0.2 and 0.8 of the height.
            AssertPoint(0, 0, viewer.MapToImageCoordinates(new SilverlightPoint(0, 160), square));

            // Twice as large about the centre, the picture overflows both ways.
            viewer.ZoomAt(new SilverlightPoint(240, 400), 2);
            // The zoomed picture is 960 px square, with its top at 400 - 2 * 240 = -80. A tap at y
            // 200 lies 280 px down it, and 280 / 960 ≈ 0.2917 (200/960 + 80/960). Centred
            // horizontally, x is 0.5.
            AssertPoint(0.5, 0.25 / 1.2 + 80.0 / 960, viewer.MapToImageCoordinates(new SilverlightPoint(240, 200), square));
            viewer.ResetZoom();

            // Turned left, the screen's long side runs across the picture.
            viewer.SetOrientationNow(PageOrientation.LandscapeLeft);
            // An empty round trip through the rendering thread, so the mapping below sees the new
            // orientation.
            await viewer.DoInRenderingThreadAsync(iv => { });
            // Turned, the screen is 800 x 480. The 480 px square starts at x (800 - 480) / 2 =
            // 160, so this tap is its left edge, halfway down.
            AssertPoint(0, 0.5, viewer.MapToImageCoordinates(new SilverlightPoint(160, 240), square));
        }
    }
}
