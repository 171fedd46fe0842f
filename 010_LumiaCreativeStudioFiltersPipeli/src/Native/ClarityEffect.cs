using System;
using System.Threading.Tasks;
using Lumia.CreativeStudio.FiltersPipeline;
using Lumia.Imaging;
using Lumia.Imaging.Custom;
using Windows.Foundation;

namespace Lumia.CreativeStudio.ImagingSDK.Extensions.Native
{
    /// <summary>
    /// Local contrast: each pixel's lightness moves away from (or, at a negative level, towards)
    /// the lightness of its blurred surroundings, an unsharp mask of a large radius. The blurred
    /// source is made once by PreblurSourceAsync, which must run before rendering and again when
    /// the source changes; the level can change in between without blurring again.
    /// </summary>
    public class ClarityEffect : CustomEffectBase
    {
        /// <summary>
        /// The blur's radius is this share of the longer side, so that a preview and the full-size
        /// picture look alike.
        /// </summary>
        private const double BlurRadiusFactor = 0.02;

        private uint[] _blurredPixels;
        private int _blurredWidth;
        private int _blurredHeight;

        public ClarityEffect(IImageProvider source)
            : base(source)
        {
        }

        /// <summary>
        /// How much of the difference from the surroundings is added: 0.8 adds 80% more local
        /// contrast, -0.8 takes 80% of it away.
        /// </summary>
        public double Level { get; set; }

        /// <summary>
        /// Renders the source at its size and keeps it blurred.
        /// </summary>
        public IAsyncAction PreblurSourceAsync()
        {
            return PreblurAsync().AsAsyncAction();
        }

        private async Task PreblurAsync()
        {
            IImageProvider source = Source;
            Size size = (await source.GetInfoAsync().AsTask().ConfigureAwait(false)).ImageSize;
            using (var renderer = new BitmapRenderer(source, new Bitmap(size, ColorMode.Bgra8888)))
            {
                Bitmap bitmap = await renderer.RenderAsync().AsTask().ConfigureAwait(false);
                int width = (int)size.Width;
                int height = (int)size.Height;
                int radius = Math.Max(1, (int)Math.Round(Math.Max(width, height) * BlurRadiusFactor));
                _blurredPixels = BoxBlur.Blur(BitmapUtils.GetPixels(bitmap), width, height, radius);
                _blurredWidth = width;
                _blurredHeight = height;
            }
        }

        /// <summary>
        /// Red, green and blue each get the level times the difference between the luma of the
        /// pixel and that of the blurred pixel at the same place; alpha stays.
        /// </summary>
        protected override void OnProcess(PixelRegion sourcePixelRegion, PixelRegion targetPixelRegion)
        {
            double level = Level;
            uint[] blurred = _blurredPixels;
            int blurredWidth = _blurredWidth;
            int blurredHeight = _blurredHeight;
            int width = (int)sourcePixelRegion.ImageSize.Width;
            int height = (int)sourcePixelRegion.ImageSize.Height;
            uint[] source = sourcePixelRegion.ImagePixels;
            uint[] target = targetPixelRegion.ImagePixels;

            targetPixelRegion.ForEachRow(sourcePixelRegion, (sourceStartIndex, targetStartIndex, rowWidth, startPosition) =>
            {
                int blurredRow = (int)startPosition.Y * blurredHeight / height * blurredWidth;
                for (int i = 0; i < rowWidth; i++)
                {
                    uint pixel = source[sourceStartIndex + i];
                    uint surroundings = blurred[blurredRow + ((int)startPosition.X + i) * blurredWidth / width];
                    int delta = (int)Math.Round(level * (Luma(pixel) - Luma(surroundings)));
                    target[targetStartIndex + i] = (pixel & 0xFF000000)
                        | Shift(pixel >> 16, delta) << 16
                        | Shift(pixel >> 8, delta) << 8
                        | Shift(pixel, delta);
                }
            });
        }

        private static double Luma(uint pixel)
        {
            return 0.299 * (pixel >> 16 & 0xFF) + 0.587 * (pixel >> 8 & 0xFF) + 0.114 * (pixel & 0xFF);
        }

        /// <summary>
        /// The channel in the low byte moved by delta, kept within 0 to 255.
        /// </summary>
        private static uint Shift(uint channel, int delta)
        {
            return (uint)Math.Max(0, Math.Min(255, (int)(channel & 0xFF) + delta));
        }
    }
}
