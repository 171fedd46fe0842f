using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading.Tasks;
using Lumia.Imaging;
using Lumia.Imaging.Custom;
using Lumia.Imaging.Internals;
using Lumia.InteropServices.WindowsRuntime;
using Windows.Foundation;
using Windows.Storage.Streams;
using Windows.UI.Xaml.Media.Imaging;
using Xunit;

namespace Lumia.Tests.Imaging
{
    public class ImagingTests
    {
        /// <summary>
        /// Red from <see cref="GradientSource.Red"/>, green the column, blue the row.
        /// </summary>
        private static uint Pixel(int x, int y, uint red = 0)
        {
            // Alpha is always 0xFF, red sits in bits 16-23, the column in green and the row in
            // blue; x and y must stay below 256 or they spill into the next channel. Pixel(3, 2,
            // 7) is 0xFF070302.
            return 0xFF000000 | red << 16 | (uint)x << 8 | (uint)y;
        }

        private static uint[] Gradient(int width, int height, uint red = 0)
        {
            // Row-major: with width 4, index 5 is column 1, row 1.
            return Enumerable.Range(0, width * height).Select(i => Pixel(i % width, i / width, red)).ToArray();
        }

        private static uint Invert(uint pixel)
        {
            // Flips red, green and blue but keeps alpha: 0xFF000102 becomes 0xFFFFFEFD.
            return pixel ^ 0x00FFFFFF;
        }

        /// <summary>
        /// Renders through the library's own WriteableBitmap extension.
        /// </summary>
        private static async Task<uint[]> RenderAsync(IImageProvider provider, int width, int height)
        {
            WriteableBitmap bitmap = await provider.GetBitmapAsync(new WriteableBitmap(width, height), OutputOption.Stretch);
            byte[] bytes = bitmap.PixelBuffer.ToArray();
            var pixels = new uint[bytes.Length / 4];
            // Each four bytes become one uint in the machine's byte order, so the result compares
            // directly with values built by Pixel.
            System.Buffer.BlockCopy(bytes, 0, pixels, 0, bytes.Length);
            return pixels;
        }

        private static void AssertClose(uint[] expected, uint[] actual, int tolerance)
        {
            Assert.Equal(expected.Length, actual.Length);
            for (int i = 0; i < expected.Length; i++)
            {
                // Channels are compared one at a time, so a tolerance of 1 allows one step in each
                // channel; as a whole uint, one step of red is a difference of 0x10000.
                for (int shift = 0; shift < 32; shift += 8)
                {
                    int difference = (int)((expected[i] >> shift) & 0xff) - (int)((actual[i] >> shift) & 0xff);
                    Assert.True(Math.Abs(difference) <= tolerance, string.Format("pixel {0}: {1:X8} for {2:X8}", i, actual[i], expected[i]));
                }
            }
        }

        private sealed class GradientSource : CustomImageSourceBase
        {
            public GradientSource(Size size) : base(size)
            {
            }

            public uint Red { get; set; }

            protected override void OnProcess(PixelRegion pixelRegion)
            {
                pixelRegion.ForEachRow((startIndex, width, startPosition) =>
                {
                    for (int x = 0; x < width; x++)
                    {
                        // startPosition is in image coordinates, so the blocks together draw one
                        // gradient over the whole image rather than repeating it per block.
                        pixelRegion.ImagePixels[startIndex + x] = Pixel((int)startPosition.X + x, (int)startPosition.Y, Red);
                    }
                });
            }
        }

        private sealed class InvertEffect : CustomEffectBase
        {
            public InvertEffect(IImageProvider source, bool isInplace = false) : base(source, isInplace)
            {
            }

            protected override void OnProcess(PixelRegion sourcePixelRegion, PixelRegion targetPixelRegion)
            {
                targetPixelRegion.ForEachRow(sourcePixelRegion, (sourceStartIndex, targetStartIndex, width, startPosition) =>
                {
                    for (int x = 0; x < width; x++)
                    {
                        targetPixelRegion.ImagePixels[targetStartIndex + x] = Invert(sourcePixelRegion.ImagePixels[sourceStartIndex + x]);
                    }
                });
            }
        }

        /// <summary>
        /// Each pixel takes the value of the one to its left, read from the block's left margin.
        /// </summary>
        private sealed class ShiftRightFilter : CustomFilterBase
        {
            /// <summary>
            /// The left margin of one pixel is what lets OnProcess read at sourceStartIndex - 1.
            /// </summary>
            public ShiftRightFilter(params ColorMode[] colorModes)
                : base(new Margins { Left = 1 }, true, colorModes)
            {
            }

            public Size SeenImageSize { get; private set; }

            public ColorMode SeenColorMode { get; private set; }

            public bool SawSessionState { get; private set; }

            protected override object CreateSessionState()
            {
                return new object();
            }

            protected override void OnProcess(PixelRegion sourcePixelRegion, PixelRegion targetPixelRegion)
            {
                SeenImageSize = ImageSize;
                SeenColorMode = AcceptedColorMode;
                SawSessionState = SessionState != null;
                targetPixelRegion.ForEachRow(sourcePixelRegion, (sourceStartIndex, targetStartIndex, width, startPosition) =>
                {
                    // Starting one pixel early reads the margin for the first column; without the
                    // margin this would read the previous row's last pixel or before the buffer.
                    Array.Copy(sourcePixelRegion.ImagePixels, sourceStartIndex - 1, targetPixelRegion.ImagePixels, targetStartIndex, width);
                });
            }
        }

        private sealed class InvertGroup : EffectGroupBase
        {
            public string Calls { get; private set; } = "";

            protected override IAsyncAction LoadAsync()
            {
                Calls += "load ";
                return null;
            }

            protected override IImageProvider PrepareGroup(IImageProvider groupSource)
            {
                Calls += "prepare ";
                return new InvertEffect(groupSource);
            }
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public async Task ACustomEffectWritesItsTargetFromItsSource(bool isInplace)
        {
            using (var source = new GradientSource(new Size(4, 3)))
            using (var effect = new InvertEffect(source, isInplace))
            {
                Assert.Equal(Gradient(4, 3).Select(Invert), await RenderAsync(effect, 4, 3));
            }
        }

        [Theory]
        [InlineData(ColorMode.Bgra8888)]
        [InlineData(ColorMode.Ayuv4444)]
        public async Task ACustomFilterGetsItsBlocksWithMarginsWrappedAtTheBorder(ColorMode colorMode)
        {
            // 100 columns make two blocks: the second's margin comes from the first, the first's
            // from the right border.
            using (var source = new GradientSource(new Size(100, 2)))
            using (var filter = new ShiftRightFilter(colorMode))
            using (var effect = new FilterEffect(source) { Filters = new IFilter[] { filter } })
            {
                uint[] pixels = await RenderAsync(effect, 100, 2);

                // Pixel i expects the column to its left, with column 0 taking column 99 of the
                // same row: for i = 100 that is column 99, row 1. The one-step tolerance covers
                // Ayuv4444, whose values pass through another color mode.
                AssertClose(Enumerable.Range(0, 200).Select(i => Pixel((i + 99) % 100, i / 100)).ToArray(), pixels, 1);
                Assert.Equal(new Size(100, 2), filter.SeenImageSize);
                Assert.Equal(colorMode, filter.SeenColorMode);
                Assert.True(filter.SawSessionState);
            }
        }

        [Fact]
        public async Task ACustomImageSourceFillsItsBufferAgainWhenInvalidatedOrResized()
        {
            using (var source = new GradientSource(new Size(3, 2)))
            {
                Assert.Equal(Gradient(3, 2), await RenderAsync(source, 3, 2));
                source.Red = 7;
                // Setting Red alone does not redraw; the buffer filled by the first render is
                // reused until Invalidate.
                Assert.Equal(Gradient(3, 2), await RenderAsync(source, 3, 2));
                source.Invalidate();
                Assert.Equal(Gradient(3, 2, 7), await RenderAsync(source, 3, 2));
                // A new size refills the buffer at that size, keeping Red.
                source.Size = new Size(4, 3);
                Assert.Equal(Gradient(4, 3, 7), await RenderAsync(source, 4, 3));
            }
        }

        [Fact]
        public async Task AnEffectGroupLoadsThenRendersWhatItPrepares()
        {
            using (var source = new GradientSource(new Size(2, 2)))
            using (var group = source.Then(new InvertGroup()))
            {
                Assert.Equal(Gradient(2, 2).Select(Invert), await RenderAsync(group, 2, 2));
                // Loading runs before preparing, and each runs once.
                Assert.Equal("load prepare ", group.Calls);
            }
        }

        private static async Task<MemoryStream> JpegAsync(int width, int height)
        {
            using (var source = new GradientSource(new Size(width, height)) { Red = 0x80 })
            using (var renderer = new JpegRenderer(source))
            {
                return new MemoryStream((await renderer.RenderAsync()).ToArray());
            }
        }

        [Fact]
        public async Task AStreamImageSourceDecodesTheFrameOfItsStream()
        {
            using (var source = new StreamImageSource(await JpegAsync(5, 3)))
            {
                Assert.Equal(new Size(5, 3), (await source.GetInfoAsync()).ImageSize);
                // JPEG is lossy, so six steps per channel are allowed.
                AssertClose(Gradient(5, 3, 0x80), await RenderAsync(source, 5, 3), 6);

                source.FrameIndex = 1;
                // The file has one frame; index 1 is refused only when the source is read, not
                // when set.
                await Assert.ThrowsAsync<ArgumentOutOfRangeException>(() => source.GetInfoAsync().AsTask());

                source.Stream = await JpegAsync(2, 7);
                Assert.Equal(new Size(2, 7), (await source.GetInfoAsync()).ImageSize);
            }
        }

        [Fact]
        public void ArrayBuffersShowTheirArraysAndUnpinThemOnRelease()
        {
            var pixels = new uint[] { 0x04030201, 0x08070605, 0x0C0B0A09 };
            // Elements 1 and 2 give eight bytes, low byte first: 0x08070605 reads as 5, 6, 7, 8.
            IBuffer middle = pixels.AsBuffer(1, 2);
            Assert.Equal(new byte[] { 5, 6, 7, 8, 9, 10, 11, 12 }, middle.ToArray());
            new byte[] { 0xAA, 0xBB }.CopyTo(middle);
            // The buffer is a view: writing its first two bytes changes the array itself.
            Assert.Equal(0x0807BBAAu, pixels[1]);

            IBuffer bytes = new byte[] { 1, 2, 3 }.AsBufferWithRelease();
            Assert.Equal(new byte[] { 1, 2, 3 }, bytes.ToArray());
            // Each read released its pointer, so the buffer is disposed at once.
            ((IDisposable)bytes).Dispose();
            Assert.Throws<ObjectDisposedException>(() => bytes.ToArray());
        }

        [Fact]
        public void BadArgumentsAreRefused()
        {
            Assert.Throws<ArgumentNullException>(() => new InvertEffect(null));
            Assert.Throws<ArgumentNullException>(() => new StreamImageSource(null));
            Assert.Throws<ArgumentOutOfRangeException>(() => new uint[0].AsBuffer());
            // An unknown color mode is out of range; no color mode at all is refused as an
            // argument.
            Assert.Throws<ArgumentOutOfRangeException>(() => new ShiftRightFilter(ColorMode.Bgra8888, (ColorMode)99));
            Assert.Throws<ArgumentException>(() => new ShiftRightFilter());
        }

        [Fact]
        public void AnAnimationFrameIsMadeOnceWithNoDitheringByDefault()
        {
            using (var source = new GradientSource(new Size(1, 1)))
            {
                AnimationFrame frame = source.AsAnimationFrame(40);
                Assert.Equal(AnimationFrameDithering.None, frame.Dithering);
                // A frame made from a frame is the same object, taking the newer duration.
                Assert.Same(frame, frame.AsAnimationFrame(80));
                Assert.Equal(80, frame.Duration);
            }
        }

        [Fact]
        public async Task ThePrivateApiKeepsTheInternalDiagnosticsItProbed()
        {
            await PrivateApi.CreateAsync();
            Assert.NotNull(PrivateApi.InternalDiagnostics);
        }
    }
}
