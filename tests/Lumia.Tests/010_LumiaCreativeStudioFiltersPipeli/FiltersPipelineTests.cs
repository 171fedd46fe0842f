using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Lumia.CreativeStudio.FiltersPipeline;
using Lumia.Imaging;
using Lumia.Imaging.Adjustments;
using Lumia.ImageViewer;
using Lumia.Metadata;
using StbImageSharp;
using StbImageWriteSharp;
using Xunit;
using Point = Windows.Foundation.Point;
using Rect = Windows.Foundation.Rect;
using Size = Windows.Foundation.Size;
using SilverlightPoint = System.Windows.Point;

namespace Lumia.Tests.CreativeStudio
{
    /// <summary>
    /// The photo editor's pipeline, created as the model's factory creates it, on a 1500 x 1000
    /// picture: red on the left, blue on the right, both with faint stripes four rows high, and a
    /// skin patch with a red pupil at (1150, 500).
    /// </summary>
    [Collection("UI")]
    public class FiltersPipelineTests : IDisposable
    {
        private const int Width = 1500, Height = 1000;
        /// <summary>
        /// The pupil's centre as fractions of the picture: 1150 / 1500 ≈ 0.767 across and 500 /
        /// 1000 down. This holds at any preview size.
        /// </summary>
        private static readonly Point Pupil = new Point(1150.0 / Width, 0.5);

        private readonly FiltersPipelineController m_pipeline = new FiltersPipelineController();
        private TaskCompletionSource<Bitmap> m_next;

        public FiltersPipelineTests()
        {
            // A frame raised while m_next is null is dropped, and so is one raised after its
            // result is set. Only the first frame after each setting is kept.
            m_pipeline.ImageReady += bitmap => m_next?.TrySetResult(bitmap.SafeClone());
        }

        public void Dispose()
        {
            m_pipeline.Dispose();
        }

        /// <summary>
        /// The pixel function must give exactly three bytes: red, green, blue. Rows are packed with
        /// no padding.
        /// </summary>
        private static byte[] Jpeg(int width, int height, Func<int, int, byte[]> pixel)
        {
            var rgb = new byte[width * height * 3];
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    pixel(x, y).CopyTo(rgb, (y * width + x) * 3);
                }
            }
            using (var stream = new MemoryStream())
            {
                new ImageWriter().WriteJpg(rgb, width, height, StbImageWriteSharp.ColorComponents.RedGreenBlue, stream, 95);
                return stream.ToArray();
            }
        }

        private static byte[] Picture()
        {
            return Jpeg(Width, Height, (x, y) =>
            {
                int dx = x - 1150, dy = y - 500;
                // The pupil is tested before the skin square because the disc lies inside it.
                if (dx * dx + dy * dy <= 15 * 15)
                    return new byte[] { 220, 20, 20 };
                if (Math.Abs(dx) <= 100 && Math.Abs(dy) <= 100)
                    return new byte[] { 224, 172, 140 };
                // Stripes alternate every four rows between +12 and -12 about the base colour, so
                // sharp stripes differ by 24 in each channel.
                int stripe = (y / 4) % 2 == 0 ? 12 : -12;
                return x < Width / 2
                    ? new[] { (byte)(190 + stripe), (byte)(40 + stripe), (byte)(40 + stripe) }
                    : new[] { (byte)(40 + stripe), (byte)(60 + stripe), (byte)(190 + stripe) };
            });
        }

        /// <summary>
        /// Loads the picture as the editor does: its metadata first, then the pipeline, which
        /// starts rendering; gives the first preview.
        /// </summary>
        private async Task<Bitmap> StartAsync(byte[] jpeg)
        {
            using (var stream = new MemoryStream(jpeg))
            {
                MetadataService.Initialize(stream, ImageType.JPEG);
            }
            await m_pipeline.LoadAsync(jpeg, CancellationToken.None);
            // The first preview is the first frame raised after Start.
            return await RenderAsync(m_pipeline.Start);
        }

        /// <summary>
        /// The preview rendered after the given setting.
        /// </summary>
        private async Task<Bitmap> RenderAsync(Action setting)
        {
            // Set before the setting runs, so a frame raised during it is not missed.
            // Continuations run apart from the ImageReady handler. A frame that takes over 60
            // seconds fails the test with a TimeoutException.
            m_next = new TaskCompletionSource<Bitmap>(TaskCreationOptions.RunContinuationsAsynchronously);
            setting();
            return await m_next.Task.WaitAsync(TimeSpan.FromSeconds(60));
        }

        /// <summary>
        /// Red, green, blue of a Bgra8888 bitmap at a point given as fractions of its size.
        /// </summary>
        private static int[] Rgb(Bitmap bitmap, double fx, double fy)
        {
            // Fractions are truncated to pixels, so they must stay below 1. Pitch is the row
            // length in bytes, and Bgra8888 keeps blue, green, red, alpha in that order.
            int x = (int)(fx * bitmap.Dimensions.Width), y = (int)(fy * bitmap.Dimensions.Height);
            byte[] bytes = bitmap.Buffers[0].Buffer.ToArray();
            int i = (int)(y * bitmap.Buffers[0].Pitch) + x * 4;
            return new int[] { bytes[i + 2], bytes[i + 1], bytes[i] };
        }

        private static double MeanLuma(Bitmap bitmap)
        {
            byte[] bytes = bitmap.Buffers[0].Buffer.ToArray();
            double sum = 0;
            for (int i = 0; i < bytes.Length; i += 4)
                sum += 0.114 * bytes[i] + 0.587 * bytes[i + 1] + 0.299 * bytes[i + 2];
            return sum / (bytes.Length / 4);
        }

        /// <summary>
        /// How far the stripes stand out around a point: the mean green step over the four rows
        /// below it, along a short run of pixels.
        /// </summary>
        private static double Stripes(Bitmap bitmap, double fx, double fy)
        {
            double sum = 0;
            for (int i = 0; i < 32; i++)
            {
                // Dimensions are doubles, so each step is one preview row: 32 rows down the
                // column, each compared with the row four below. The preview scales the 8-row
                // stripe period by 0.816 to about 6.5 rows. A 4-row shift therefore differs in
                // phase on about 77% of rows, so sharp stripes give roughly 0.77 × 24 ≈ 18 and
                // blurred ones near 0.
                double y = fy + i / bitmap.Dimensions.Height;
                sum += Math.Abs(Rgb(bitmap, fx, y)[1] - Rgb(bitmap, fx, y + 4 / bitmap.Dimensions.Height)[1]);
            }
            return sum / 32;
        }

        private static ImageViewerControl Viewer(out DrawingSurfaceBackgroundGrid grid)
        {
            new System.Windows.Application();
            grid = new DrawingSurfaceBackgroundGrid();
            var viewer = new ImageViewerControl { Grid = grid };
            viewer.InitRendering();
            return viewer;
        }

        private static Bitmap Gray8(Size size, Func<int, int, byte> value)
        {
            // One byte per pixel, with rows Width long and no padding. A fractional size is
            // truncated.
            var bytes = new byte[(int)size.Width * (int)size.Height];
            for (int y = 0; y < (int)size.Height; y++)
                for (int x = 0; x < (int)size.Width; x++)
                    bytes[y * (int)size.Width + x] = value(x, y);
            return ImageProcessing.PixelDataToGray8Bitmap(size, bytes);
        }

        private static byte MaskAt(Bitmap mask, double fx, double fy)
        {
            // One byte per pixel, rows Pitch bytes apart, fractions truncated as in Rgb.
            return mask.Buffers[0].Buffer.ToArray()[(int)(fy * mask.Dimensions.Height) * (int)mask.Buffers[0].Pitch + (int)(fx * mask.Dimensions.Width)];
        }

        [Fact]
        public async Task ALoadedPictureRendersAPreviewOfAtMostAMegapixelWithEvenSides()
        {
            Bitmap preview = await StartAsync(Picture());

            // This is the largest 3:2 size with even sides within a megapixel: 1224 x 816 =
            // 998,784. The next one up, 1230 x 820, is 1,008,600.
            Assert.Equal(new Size(1224, 816), preview.Dimensions);
            Assert.Equal(preview.Dimensions, m_pipeline.OutputSize);
            // The quarter points lie in the plain red and blue halves. They are clear of the skin
            // square, which spans 0.7 to 0.83 across and 0.4 to 0.6 down.
            Assert.True(Rgb(preview, 0.25, 0.25)[0] > 150 && Rgb(preview, 0.75, 0.25)[2] > 150);
        }

        [Fact]
        public async Task TheAdjustmentsBrightenAndDesaturateThePreview()
        {
            Bitmap original = await StartAsync(Picture());

            // The third of the five values at 0.5 must lift mean luma by over 10 levels. Below,
            // the first at -1 must shrink the red-blue gap (about 150 here) to under a quarter.
            Bitmap brighter = await RenderAsync(() => m_pipeline.SetAdjustments(0, 0, 0.5f, 0, 0));
            Assert.True(MeanLuma(brighter) > MeanLuma(original) + 10);

            Bitmap grey = await RenderAsync(() => m_pipeline.SetAdjustments(-1, 0, 0, 0, 0));
            int[] red = Rgb(original, 0.25, 0.25), greyed = Rgb(grey, 0.25, 0.25);
            Assert.True(greyed[0] - greyed[2] < (red[0] - red[2]) / 4);
        }

        [Fact]
        public async Task AutoEnhanceStretchesADullPicture()
        {
            // A grey ramp from 100 to 159 across the width. At 0.05 and 0.95 it reads 103 and 157,
            // a spread of 54 before enhancement.
            Bitmap dull = await StartAsync(Jpeg(800, 600, (x, y) => Enumerable.Repeat((byte)(100 + x * 60 / 800), 3).ToArray()));

            Bitmap enhanced = await RenderAsync(() => m_pipeline.SetAutoEnhance(true));

            int before = Rgb(dull, 0.95, 0.5)[1] - Rgb(dull, 0.05, 0.5)[1];
            int after = Rgb(enhanced, 0.95, 0.5)[1] - Rgb(enhanced, 0.05, 0.5)[1];
            Assert.True(after > before + 10, before + " -> " + after);
        }

        [Fact]
        public async Task TheSunsetEffectWarmsThePreview()
        {
            Bitmap original = await StartAsync(Picture());

            Bitmap sunset = await RenderAsync(() => m_pipeline.SetEffect(EffectType.SunsetEffect));

            int[] before = Rgb(original, 0.75, 0.25), after = Rgb(sunset, 0.75, 0.25);
            // On the blue half R - B starts near 40 - 190 = -150, and the effect must raise it by
            // over 20.
            Assert.True(after[0] - after[2] > before[0] - before[2] + 20);
        }

        [Fact]
        public async Task ALinearBlurKeepsItsBandSharpAndBlursTheRest()
        {
            await StartAsync(Picture());

            // The band is in preview pixels: all 1224 columns, rows 300 to 500 of 816. Row 400,
            // plus the 36 rows Stripes reads, stays inside it. Row 40, at 0.05, is far outside.
            var blur = new BlurEffectInfo { BlurType = BlurEffectType.LinearBlur, BlurLevel = 200, BlurArea = new Rect(0, 300, 1224, 200) };
            Bitmap blurred = await RenderAsync(() => m_pipeline.SetBlurEffect(blur));

            Assert.True(Stripes(blurred, 0.25, 400.0 / 816) > 15);
            Assert.True(Stripes(blurred, 0.25, 0.05) < 5);
        }

        [Fact]
        public async Task DepthOfFieldFromScribblesBlursOnlyTheBackground()
        {
            byte[] jpeg = Picture();
            await StartAsync(jpeg);
            var foreground = Windows.UI.Color.FromArgb(255, 0, 255, 0);
            var background = Windows.UI.Color.FromArgb(255, 255, 0, 255);
            var dof = new BlurBackgroundController(m_pipeline);
            await dof.InitializeAsync(foreground, background, jpeg.AsBuffer(), CancellationToken.None);

            // A stroke of each colour, on the red half and on the blue half.
            var scribbles = new WriteableBitmap(480, 320);
            for (int x = 40; x < 200; x++)
            {
                // Pixels are ARGB ints. These are opaque green and magenta, the colours given to
                // InitializeAsync as foreground and background. Row 100 of 320 is 0.3125 down. The
                // foreground stroke covers columns 40 to 199 of 480 (red half) and the background
                // one 280 to 439 (blue half).
                scribbles.Pixels[100 * 480 + x] = unchecked((int)0xFF00FF00);
                scribbles.Pixels[100 * 480 + x + 240] = unchecked((int)0xFFFF00FF);
            }
            var info = new DepthOfFieldEffectInfo { BlurMode = DofBlurMode.Blur, BlurLevel = 200 };
            await dof.GenerateSegmentationMaskAsync(info, scribbles);
            // 255 marks foreground, 0 background.
            Assert.Equal(255, MaskAt(info.SegmentationMask, 0.25, 0.1));
            Assert.Equal(0, MaskAt(info.SegmentationMask, 0.75, 0.1));

            Bitmap preview = await RenderAsync(() => dof.RenderPreview(info));

            Assert.True(Stripes(preview, 0.25, 0.1) > 15);
            Assert.True(Stripes(preview, 0.75, 0.1) < 5);
        }

        [Fact]
        public async Task RedEyeRemovalTakesTheRedOutOfThePupil()
        {
            Bitmap original = await StartAsync(Picture());
            Assert.True(Rgb(original, Pupil.X, Pupil.Y)[0] > 180);

            // A 0.075 square in fractions covers 112.5 x 75 pixels of the 1500 x 1000 picture,
            // around a pupil of radius 15.
            var area = new Rect(Pupil.X - 0.0375, Pupil.Y - 0.0375, 0.075, 0.075);
            Bitmap removed = await RenderAsync(() => m_pipeline.SetRedEye(new List<Rect> { area }));

            int[] pupil = Rgb(removed, Pupil.X, Pupil.Y);
            // The pupil starts at 220, 20, 20. Afterwards its red must be below 1.5 times the
            // stronger of green and blue.
            Assert.True(pupil[0] < 1.5 * Math.Max(pupil[1], pupil[2]), string.Join(",", pupil));
        }

        [Fact]
        public async Task ColourPopGreysWhereItsMaskIsSet()
        {
            await StartAsync(Picture());

            // The mask is in preview pixels, and 612 is half of 1224. Where it is 0 the colour is
            // kept; where it is 255 the colour is greyed.
            Bitmap mask = Gray8(m_pipeline.OutputSize, (x, y) => (byte)(x < 612 ? 0 : 255));
            Bitmap popped = await RenderAsync(() => m_pipeline.SetColorpopMaskAndRender(mask));

            int[] kept = Rgb(popped, 0.25, 0.25), greyed = Rgb(popped, 0.75, 0.25);
            Assert.True(kept[0] > 150 && kept[2] < 80);
            Assert.True(Math.Abs(greyed[0] - greyed[2]) < 8);
        }

        [Fact]
        public async Task TheFullSizeJpegCarriesTheSameEdits()
        {
            await StartAsync(Picture());
            await RenderAsync(() => m_pipeline.SetAdjustments(0, 0, 0.5f, 0, 0));
            Bitmap preview = await RenderAsync(() => m_pipeline.SetEffect(EffectType.SunsetEffect));

            // The encoded JPEG is at the picture's full 1500 x 1000, not at the preview's size.
            byte[] jpeg = (await m_pipeline.EncodeJpegAsync(CancellationToken.None)).ToArray();
            await m_pipeline.CompleteRenderingAsync();

            ImageResult full = ImageResult.FromMemory(jpeg, StbImageSharp.ColorComponents.RedGreenBlue);
            Assert.Equal((Width, Height), (full.Width, full.Height));
            foreach (var (fx, fy) in new[] { (0.25, 0.25), (0.75, 0.25) })
            {
                int[] small = Rgb(preview, fx, fy);
                // The same fractions in the full picture, RGB bytes row after row. The 16-level
                // margin allows for resampling and JPEG loss.
                int i = ((int)(fy * Height) * Width + (int)(fx * Width)) * 3;
                for (int c = 0; c < 3; c++)
                    Assert.InRange(full.Data[i + c], small[c] - 16, small[c] + 16);
            }
        }

        [Fact]
        public async Task ColourPopFindsTheDominantColours_FloodsATappedArea_AndBrushesOrRevertsTheMask()
        {
            await StartAsync(Picture());
            var viewer = Viewer(out DrawingSurfaceBackgroundGrid grid);
            var info = new ColorPopEffectInfo();
            var colourPop = new ColorPopController(m_pipeline);
            await colourPop.InitializeAsync(info, viewer, CancellationToken.None);

            var colours = colourPop.GetDominantColors();
            // Finds one colour with red over twice its blue and one with blue over twice its red.
            int red = Array.FindIndex(colours, c => c.R > 2 * c.B), blue = Array.FindIndex(colours, c => c.B > 2 * c.R);
            Assert.True(red >= 0 && blue >= 0);
            // The viewer's background gets the preview's size.
            Assert.Contains("Background 1224x816", grid.BackgroundContentProvider.ToString());

            // Keeping the red, the blue is greyed.
            await colourPop.EnableDominantColorAsync(red, viewer);
            // In BlendMask, 0 keeps the colour and 255 greys it.
            Assert.Equal(0, MaskAt(info.BlendMask, 0.25, 0.25));
            Assert.Equal(255, MaskAt(info.BlendMask, 0.75, 0.25));

            // A tap on the blue floods it, stripes and all, and confirming keeps its colour too.
            await colourPop.ActivateFloodingMode(viewer);
            // The mask is then checked at (0.6, 0.9), away from the tap, so the flood must have
            // spread across the stripes.
            await colourPop.TappedToFloodAsync(new SilverlightPoint(0.9, 0.2), viewer, CancellationToken.None);
            colourPop.DeactivateFloodingMode(viewer, ColorpopToolClosingMode.ConfirmAndClose);
            Assert.True(info.IsFlooded);
            Assert.Equal(0, MaskAt(info.BlendMask, 0.6, 0.9));

            // A brushed stroke greys again once confirmed; one that is closed is undone.
            await colourPop.ActivateDrawingMode(viewer);
            colourPop.DrawOnMask(viewer, new SilverlightPoint(0.9, 0.8), new SilverlightPoint(0.8, 0.8), 255);
            colourPop.DeactivateDrawingMode(viewer, ColorpopToolClosingMode.Close);
            Assert.Equal(0, MaskAt(info.BlendMask, 0.85, 0.8));
            await colourPop.ActivateDrawingMode(viewer);
            colourPop.DrawOnMask(viewer, new SilverlightPoint(0.9, 0.8), new SilverlightPoint(0.8, 0.8), 255);
            colourPop.DeactivateDrawingMode(viewer, ColorpopToolClosingMode.ConfirmAndClose);
            Assert.True(info.IsManuallyEdited);
            Assert.Equal(255, MaskAt(info.BlendMask, 0.85, 0.8));
            // (0.85, 0.6) is off the stroke and stays flooded.
            Assert.Equal(0, MaskAt(info.BlendMask, 0.85, 0.6));
        }

        [Fact]
        public async Task ARedEyeTapSelectsAnAreaOnlyWhereAnEyeIs_ASecondTapUnselects_AndSixteenIsTheLimit()
        {
            await StartAsync(Picture());
            var viewer = Viewer(out DrawingSurfaceBackgroundGrid grid);
            var redEye = new RedEyeController(m_pipeline);
            await redEye.InitializeAsync(new List<Rect>(), viewer, CancellationToken.None);

            // ProcessSelectedArea gives true when it adds or removes an area. A second tap 0.01
            // away (15 pixels) removes the first area, and a tap on plain blue adds none.
            Assert.True(await redEye.ProcessSelectedArea(Pupil));
            Assert.Single(redEye.GetSelectedAreas());
            Assert.True(await redEye.ProcessSelectedArea(new Point(Pupil.X + 0.01, Pupil.Y)));
            Assert.Empty(redEye.GetSelectedAreas());
            Assert.False(await redEye.ProcessSelectedArea(new Point(0.9, 0.2)));
            Assert.Empty(redEye.GetSelectedAreas());

            // These areas run down the left edge, clear of the pupil, and fill the list to
            // MaxRedEyeSelections. One more tap must throw.
            var full = Enumerable.Range(0, RedEyeController.MaxRedEyeSelections).Select(i => new Rect(0, i * 0.05, 0.075, 0.075)).ToList();
            await redEye.InitializeAsync(full, viewer, CancellationToken.None);
            await Assert.ThrowsAsync<InvalidOperationException>(() => redEye.ProcessSelectedArea(Pupil));
        }

        [Fact]
        public async Task TheComparisonShowsTheOriginalOverThePreviewUntilHidden_AndAQuickPreviewFitsTheViewer()
        {
            byte[] jpeg = Picture();
            var viewer = Viewer(out DrawingSurfaceBackgroundGrid grid);

            await PreviewController.ShowPreviewAsync(jpeg, new Size(Width, Height), viewer, CancellationToken.None);
            // Given the full 1500 x 1000 size, the quick preview is held to the same 1224 x 816.
            Assert.Contains("DefaultLayer 1224x816", grid.BackgroundContentProvider.ToString());

            // The original is shown at the size passed, here half the preview.
            await CompareUiController.ShowOriginalImageAsync(viewer, jpeg.AsBuffer(), new Size(612, 408), CancellationToken.None);
            Assert.Contains("BaseFilter 612x408", grid.BackgroundContentProvider.ToString());
            bool hidden = false;
            EventHandler done = (sender, e) => hidden = true;
            // OnHidingCompleted is static, so the handler is removed again and does not outlive
            // this test.
            CompareUiController.OnHidingCompleted += done;
            await CompareUiController.HideOriginalImageAsync(viewer);
            CompareUiController.OnHidingCompleted -= done;
            Assert.True(hidden);
            Assert.Contains("BaseFilter empty", grid.BackgroundContentProvider.ToString());
        }

        [Fact]
        public async Task AReframedFileIsTheTurnedCropAtItsOutputSize()
        {
            // The region's centre turns about the picture's centre, and the pivot is that centre
            // within the crop.
            Rect turned = ImageProcessing.GetCropRect((float)(Math.PI / 2), new Point(0.75, 0.5), new Size(0.2, 0.2), new Size(1000, 1000), out Point pivot);
            // Worked example: the centre (750, 500) is 250 right of the picture's centre. Turned
            // by π/2 it sits 250 above, at (500, 250), so the 200-pixel square starts at (400,
            // 150). X and Y are rounded to absorb the floating error of π/2.
            Assert.Equal(new Rect(400, 150, 200, 200), new Rect(Math.Round(turned.X), Math.Round(turned.Y), turned.Width, turned.Height));
            // The pivot is the picture's centre in crop units: (500 - 400) / 200 = 0.5 and (500 -
            // 150) / 200 = 1.75.
            Assert.Equal(0.5, pivot.X, 6);
            Assert.Equal(1.75, pivot.Y, 6);

            // Above 5 Mpx the output takes the standard size of its ratio; below, the crop's own.
            Assert.Equal(new Size(2592, 1936), ImageProcessing.GetReframingOutputSize(new Size(1, 1), new Size(4000, 3000)));
            Size half = ImageProcessing.GetReframingOutputSize(new Size(0.5, 1), new Size(Width, Height));
            Assert.Equal(new Size(750, 1000), half);

            Rect left = ImageProcessing.GetCropRect(0, new Point(0.25, 0.5), new Size(0.5, 1), new Size(Width, Height), out Point leftPivot);
            var reframed = await ImageProcessing.ReframeFileAsync(0, left, half, Picture(), leftPivot, CancellationToken.None);
            ImageResult result = ImageResult.FromMemory(reframed.ToArray(), StbImageSharp.ColorComponents.RedGreenBlue);
            Assert.Equal((750, 1000), (result.Width, result.Height));
            // Pixel (700, 100) of the output is source column 700, inside the red half that ends
            // at 750.
            Assert.True(result.Data[(100 * 750 + 700) * 3] > 150 && result.Data[(100 * 750 + 700) * 3 + 2] < 80);
        }

        [Fact]
        public void AspectRatiosAreRecognisedTurnedAndSizedToFiveMegapixels()
        {
            // The order of the sides does not matter: 1080 x 1920 is 16:9. 1.6 matches no listed
            // ratio. A relative size of 0.75 x 1 turns 4000 x 3000 into a 3000 x 3000 square.
            Assert.Equal(AspectRatio.AspectRatio16x9, AspectRatioHelper.GetAspectRatio(1080, 1920));
            Assert.Equal(AspectRatio.AspectRatio3x2, AspectRatioHelper.GetAspectRatio(new Size(3000, 2000)));
            Assert.Equal(AspectRatio.AspectRatioCustom, AspectRatioHelper.GetAspectRatio(1.6));
            Assert.Equal(AspectRatio.AspectRatio1x1, AspectRatioHelper.GetAspectRatio(new Size(4000, 3000), new Size(0.75, 1)));

            // A named ratio gives width over height for the orientation and ignores the size. A
            // custom ratio takes it from the size, here 1000 / 2000.
            Assert.Equal(0.75, AspectRatioHelper.GetAspectRatioDependingOnOrientation(AspectRatio.AspectRatio4x3, ImageOrientation.Portrait, new Size()));
            Assert.Equal(0.5, AspectRatioHelper.GetAspectRatioDependingOnOrientation(AspectRatio.AspectRatioCustom, ImageOrientation.Portrait, new Size(2000, 1000)));

            // 2160 x 3840 (8.3 Mpx) comes down to 1728 x 3072, while 1000 x 1000 is below the
            // limit and is kept. A custom ratio is sized to 5,100,000 pixels, compared after
            // rounding to whole numbers.
            Assert.Equal(new Size(1728, 3072), AspectRatioHelper.Get5MpxSize(AspectRatio.AspectRatio16x9, new Size(2160, 3840)));
            Assert.Equal(new Size(1000, 1000), AspectRatioHelper.Get5MpxSize(AspectRatio.AspectRatio1x1, new Size(1000, 1000)));
            Size custom = AspectRatioHelper.Get5MpxSize(AspectRatio.AspectRatioCustom, new Size(4000, 2000));
            Assert.Equal(5100000, custom.Width * custom.Height, 0);
            Assert.Equal("16:9", AspectRatioHelper.GetAspectRatioToolTip(AspectRatio.AspectRatio16x9));
        }

        /// <summary>
        /// The curve's value at a grey level, read through a curves filter.
        /// </summary>
        private static async Task<int> ThroughAsync(Curve curve, byte grey)
        {
            // A single grey pixel. Byte 1 of Bgra8888 is green, which equals the other channels
            // for grey.
            var bitmap = new Bitmap(new Size(1, 1), ColorMode.Bgra8888);
            var source = new ColorImageSource(new Size(1, 1), Windows.UI.Color.FromArgb(255, grey, grey, grey));
            using (var effect = new FilterEffect(source) { Filters = new IFilter[] { new CurvesFilter(curve) } })
            using (var renderer = new BitmapRenderer(effect, bitmap))
            {
                await renderer.RenderAsync();
            }
            return bitmap.Buffers[0].Buffer.ToArray()[1];
        }

        [Fact]
        public async Task TheBrightnessCurveLiftsTheMiddle_AndTheShadowsCurveMovesOnlyTheDarks()
        {
            // Brightness +1 maps 88 to 168 and -1 maps 168 back to 88. At 0, middle grey 128 is
            // unchanged.
            Assert.Equal(168, await ThroughAsync(EffectsManager.GenerateBrightnessCurve(1), 88));
            Assert.Equal(88, await ThroughAsync(EffectsManager.GenerateBrightnessCurve(-1), 168));
            Assert.Equal(128, await ThroughAsync(EffectsManager.GenerateBrightnessCurve(0), 128));

            // Shadows +1 lifts 40 to 90 but leaves 200 alone. Shadows -1 takes 40 to black.
            Assert.Equal(90, await ThroughAsync(EffectsManager.GenerateShadowsCurve(1), 40));
            Assert.Equal(0, await ThroughAsync(EffectsManager.GenerateShadowsCurve(-1), 40));
            Assert.Equal(200, await ThroughAsync(EffectsManager.GenerateShadowsCurve(1), 200));
        }
    }
}
