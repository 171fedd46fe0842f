using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Lumia.MagicEdit;
using Lumia.MagicEdit.Models;
using Lumia.MagicEdit.Pages;
using Lumia.MagicEdit.ViewModels;
using Lumia.NAR;
using Lumia.Tests.Hosting;
using MetaDataLibrary;
using StbImageSharp;
using StbImageWriteSharp;
using Windows.Foundation;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Xunit;

namespace Lumia.Tests.MagicEdit
{
    /// <summary>
    /// The blend editor as the camera roll starts it: from a page of the app's frame, on a rich
    /// capture's cover JPEG with its archive and full-resolution copy beside it.
    /// </summary>
    [Collection("UI")]
    public class BlendEditorTests : IDisposable
    {
        private static readonly byte[] Red = { 255, 0, 0 };
        private static readonly byte[] Green = { 0, 255, 0 };
        private static readonly byte[] Blue = { 0, 0, 255 };

        /// <summary>
        /// Each test instance gets its own folder, so tests never see each other's captures.
        /// </summary>
        private readonly string m_folder = Path.Combine(Path.GetTempPath(), "blend-" + Guid.NewGuid().ToString("N"));

        public BlendEditorTests()
        {
            Directory.CreateDirectory(m_folder);
        }

        public void Dispose()
        {
            try
            {
                // A file still held open must not fail an otherwise finished test.
                Directory.Delete(m_folder, true);
            }
            catch (IOException)
            {
            }
        }

        private string Cover
        {
            get { return Path.Combine(m_folder, "WP_20261214_Rich.jpg"); }
        }

        private string Nar
        {
            // The archive shares the cover's name, with the .nar extension.
            get { return Path.ChangeExtension(Cover, "nar"); }
        }

        private string HighRes
        {
            get { return Path.Combine(m_folder, "WP_20261214_Rich__highres.jpg"); }
        }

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

        private static byte[] Plain(byte[] colour)
        {
            return Jpeg(64, 48, (x, y) => colour);
        }

        /// <summary>
        /// The cover, and the archive beside it with its frames of the given types, a data file and,
        /// when given, settings holding a custom blend.
        /// </summary>
        private void WriteCapture(string useCase, double? customBlend, params Tuple<byte[], string>[] frames)
        {
            File.WriteAllBytes(Cover, Plain(Red));
            var writer = new NarWriter { Application = "camera", UseCase = useCase };
            writer.Open(Nar);
            for (int i = 0; i < frames.Length; i++)
            {
                // The frame's index is its position in the archive. The type string is read back
                // by name.
                writer.AddImage(frames[i].Item1, i, frames[i].Item2);
            }
            // SavedBlend reads this file back to check that a save keeps the archive's other data
            // files.
            writer.AddDataFile(Encoding.ASCII.GetBytes("kept"), "notes.txt");
            if (customBlend != null)
            {
                var settings = new RichSettings { Version = "1" };
                settings.SetRichEditorCustomBlend(customBlend.Value);
                writer.AddDataFile(settings.AsXmlBuffer(), "richsettings.xml");
            }
            writer.Close();
        }

        /// <summary>
        /// The full-resolution copy with its region of interest: the middle of the upper half. Its
        /// picture is noise, larger than any blend, so that a save must shorten the file.
        /// </summary>
        private void WriteHighRes(string roiTitle)
        {
            // A fixed seed makes the noise, and so the high-res file's length, the same on every
            // run.
            var noise = new Random(1);
            var metadata = new MetaDataLib();
            // Noise compresses poorly, so this file is larger than any blend of plain colours.
            metadata.LoadImageAndMetaData(Jpeg(64, 48, (x, y) => new[] { (byte)noise.Next(256), (byte)noise.Next(256), (byte)noise.Next(256) }));
            metadata.PoiList = new List<PointOfInterest> { new PointOfInterest(roiTitle, 0.5, 0.25, 0.5, 0.5) };
            using (var file = File.Create(HighRes))
            {
                metadata.StoreImageAndMetaData(file, true);
            }
        }

        /// <summary>
        /// Starts the editor on the cover from a page of the app, as the camera roll does.
        /// </summary>
        private Frame StartEditor(HostedApp app)
        {
            return app.OnUi(() =>
            {
                var frame = new Frame();
                Window.Current.Content = frame;
                // Gives the editor a page of the app to go back to when it closes.
                frame.Navigate(typeof(Page));
                Editor.Start(Cover, frame);
                return frame;
            });
        }

        /// <summary>
        /// Asks on the UI thread until the answer is there.
        /// </summary>
        private static T Eventually<T>(HostedApp app, Func<T> probe) where T : class
        {
            // 400 tries, 25 ms apart: about ten seconds before giving up.
            for (int i = 0; i < 400; i++)
            {
                var value = app.OnUi(probe);
                if (value != null)
                {
                    return value;
                }
                Thread.Sleep(25);
            }
            throw new TimeoutException("Not there in time.");
        }

        private static LandingViewModel Landing(HostedApp app, Frame frame, int items)
        {
            return Eventually(app, () =>
            {
                var model = (frame.Content as LandingPage)?.DataContext as LandingViewModel;
                // Waits until every tile's bitmap has decoded (PixelWidth above zero), not just
                // until the items exist.
                return model != null && model.Items.Count == items && model.Items.All(i => ((Windows.UI.Xaml.Media.Imaging.BitmapSource)i.Image).PixelWidth > 0) ? model : null;
            });
        }

        private static T Blend<T>(HostedApp app, Frame frame) where T : class
        {
            return Eventually(app, () => (frame.Content as Page)?.DataContext as T);
        }

        /// <summary>
        /// Taps save on the blend page and waits for the editor to go back to the page it was
        /// started from.
        /// </summary>
        private static void Save(HostedApp app, Frame frame)
        {
            Assert.StartsWith("tap SaveButton", app.Send("tap SaveButton"));
            // This is an exact type check, because the landing and blend pages are Pages too. Only
            // the plain starting page counts as having returned.
            Eventually(app, () => frame.Content != null && frame.Content.GetType() == typeof(Page) ? frame.Content : null);
        }

        private static ImageResult Decode(byte[] jpeg)
        {
            return ImageResult.FromMemory(jpeg, StbImageSharp.ColorComponents.RedGreenBlue);
        }

        private static void AssertColour(byte[] expected, ImageResult image)
        {
            // Offset of the centre pixel in row-major RGB. For 64 × 48 it is (24 × 64 + 32) × 3 =
            // 4704.
            int middle = (image.Height / 2 * image.Width + image.Width / 2) * 3;
            for (int c = 0; c < 3; c++)
            {
                // Allows for JPEG loss at quality 95.
                Assert.InRange(image.Data[middle + c], expected[c] - 6, expected[c] + 6);
            }
        }

        private double SavedBlend()
        {
            using (var reader = new NarReader())
            {
                reader.Open(Nar);
                // The save must rewrite the archive without dropping files it does not change.
                Assert.Equal("kept", Encoding.ASCII.GetString(reader.LoadFile("notes.txt")));
                return RichSettings.CreateFromBuffer(reader.LoadFile("richsettings.xml")).GetRichEditorCustomBlend();
            }
        }

        [Fact]
        public void TheLandingShowsATileForEachFrameAndTheSavedBlend_AndEachTileOpensTheBlendAtWhatItShows()
        {
            WriteCapture("MultiFrame_FnF", 0.3, Tuple.Create(Plain(Red), "NoFlash"), Tuple.Create(Plain(Blue), "Flash"), Tuple.Create(Plain(Green), "FlashNoFlash"));
            WriteHighRes("LumiaReframedROI");
            using (var app = new HostedApp(() => new Application()))
            {
                var frame = StartEditor(app);
                var landing = Landing(app, frame, 4);
                Assert.Equal(new[] { ImageType.NoFlash, ImageType.Flash, ImageType.FlashNoFlash, ImageType.Custom }, landing.Items.Select(i => i.ImageType));
                Assert.All(landing.Items, i => Assert.Equal(MagicUseCase.FlashNoFlash, i.UseCase));
                // The region is centred at 0.5, 0.25 and spans half the picture each way. That
                // gives a left of 0.5 - 0.25 = 0.25 and a top of 0.25 - 0.25 = 0.
                Assert.All(landing.Items, i => Assert.Equal(new Rect(0.25, 0, 0.5, 0.5), i.CropRect));
                Assert.Equal(0.3, landing.Items[3].BlendValue);

                // A frame that is blended opens at its own end of the slider, the custom tile at
                // the saved blend, and the camera's own result at the middle (no cover blend saved).
                foreach (var tile in new[] { Tuple.Create(1, 1.0), Tuple.Create(3, 0.3), Tuple.Create(2, 0.5) })
                {
                    app.Send("select ListView " + tile.Item1);
                    // Flash opens at 1.0, the custom tile at the saved 0.3, and FlashNoFlash at
                    // 0.5.
                    Assert.Equal(tile.Item2, Blend<TwoWayBlendViewModel>(app, frame).Opacity);
                    // The back key must return to the landing rather than leave the app. The next
                    // line then waits for all four tiles again before the next tap.
                    Assert.Equal("back: handled by the app", app.Send("key back"));
                    Landing(app, frame, 4);
                }
            }
        }

        [Fact]
        public void ATwoWaySaveWritesTheBlendIntoTheCoverItsHighResCopyWithItsRegionsAndTheSettings()
        {
            WriteCapture("MultiFrame_LowLight", null, Tuple.Create(Plain(Red), "Original"), Tuple.Create(Plain(Blue), "LongExposure"));
            WriteHighRes("LumiaReframedROI");
            using (var app = new HostedApp(() => new Application()))
            {
                var frame = StartEditor(app);
                Landing(app, frame, 2);
                app.Send("select ListView 0");
                var blend = Blend<TwoWayBlendViewModel>(app, frame);
                Assert.Equal(0.0, blend.Opacity);
                // A drag over three tenths of the slider's width.
                app.Send("drag HorizontalOpacitySlider 144 0");
                // A drag lands near 0.3, not exactly on it, so only two decimal places are
                // compared.
                Assert.Equal(0.3, app.OnUi(() => blend.Opacity), 2);
                Save(app, frame);
            }

            // Each channel is 70% red plus 30% blue: 0.7 × 255 = 178.5 and 0.3 × 255 = 76.5, taken
            // down to 178 and 76. AssertColour's ±6 covers the rounding and the JPEG loss.
            byte[] red70Blue30 = { 178, 0, 76 };
            byte[] highRes = File.ReadAllBytes(HighRes);
            var highResImage = Decode(highRes);
            Assert.Equal(64, highResImage.Width);
            AssertColour(red70Blue30, highResImage);
            // The file ends at the end of its picture, with nothing of the longer file before it.
            int scan = Enumerable.Range(0, highRes.Length - 1).First(i => highRes[i] == 0xFF && highRes[i + 1] == 0xDA);
            Assert.Equal(highRes.Length - 2, Enumerable.Range(scan, highRes.Length - 1 - scan).First(i => highRes[i] == 0xFF && highRes[i + 1] == 0xD9));
            var metadata = new MetaDataLib();
            metadata.LoadImageAndMetaData(highRes);
            Assert.Equal("LumiaReframedROI", metadata.PoiList.Single().Title);

            // The cover shows the region of interest.
            var cover = Decode(File.ReadAllBytes(Cover));
            // The cover holds only the region of interest: half of the 64 × 48 copy is 32 × 24.
            Assert.Equal(new[] { 32, 24 }, new[] { cover.Width, cover.Height });
            AssertColour(red70Blue30, cover);

            Assert.Equal(0.3, SavedBlend(), 2);
        }

        /// <summary>
        /// -0.5 lies halfway between Original and Natural, so red and green are each about 128.
        /// +0.5 lies halfway between Natural and Artistic, so green and blue are each about 128.
        /// </summary>
        [Theory]
        [InlineData(-0.5, 128, 128, 0)]
        [InlineData(0.5, 0, 128, 128)]
        public void AThreeWaySaveBlendsTheFirstPairBelowZeroAndTheLastPairAbove(double value, byte red, byte green, byte blue)
        {
            WriteCapture("MultiFrame_HDR", null, Tuple.Create(Plain(Red), "Original"), Tuple.Create(Plain(Green), "Natural"), Tuple.Create(Plain(Blue), "Artistic"));
            WriteHighRes("LumiaOriginalROI");
            using (var app = new HostedApp(() => new Application()))
            {
                var frame = StartEditor(app);
                Landing(app, frame, 3);
                app.Send("select ListView 1");
                var blend = Blend<ThreeWayBlendViewModel>(app, frame);
                Assert.Equal(0.0, blend.Opacity);
                app.Send(FormattableString.Invariant($"set HorizontalOpacitySlider Value {value}"));
                // A set value, unlike a drag, must come back exactly.
                Assert.Equal(value, app.OnUi(() => blend.Opacity));
                Save(app, frame);
            }

            byte[] expected = { red, green, blue };
            AssertColour(expected, Decode(File.ReadAllBytes(HighRes)));
            var cover = Decode(File.ReadAllBytes(Cover));
            Assert.Equal(32, cover.Width);
            AssertColour(expected, cover);
            Assert.Equal(value, SavedBlend());
        }

        [Theory]
        [InlineData("MultiFrame_HDR", "Natural", MagicUseCase.Hdr, ImageType.Natural)]
        [InlineData("MultiFrame_GoodLight", "ShortExposure", MagicUseCase.GoodLight, ImageType.ShortExposure)]
        [InlineData("LowLightFusion", "natural", MagicUseCase.LowLightFusion, ImageType.Unknown)]
        [InlineData("MultiFrame_Unheard", null, MagicUseCase.Unknown, ImageType.Unknown)]
        public void TheArchivesUseCaseAndFrameTypesAreReadByName(string useCase, string properties, MagicUseCase expectedUseCase, ImageType expectedType)
        {
            WriteCapture(useCase, null, Tuple.Create(Plain(Red), properties));
            // This is a shared instance. Its state comes from the last InitiateFromNar call.
            var provider = ImageProvider.Instance;
            provider.InitiateFromNar(Nar);
            Assert.Equal(expectedUseCase, provider.UseCase);
            Assert.Equal(expectedType, provider.GetImageType(0));
        }

        [Fact]
        public async Task TheScalerBringsAnExactSixteenByNinePictureToItsFiveMegapixelSize()
        {
            // 3840 × 2160 is about 8.3 megapixels. Scaling both sides by 0.8 gives 3072 × 1728 =
            // 5,308,416 pixels. x / 16 is at most 239, so it fits a byte.
            byte[] large = Jpeg(3840, 2160, (x, y) => new[] { (byte)(x / 16), (byte)(y / 9), (byte)128 });
            byte[] scaled = await new ImageScaler().ScaleAsync(large, new Rect(0, 0, 1, 1));
            var info = ImageInfo.FromStream(new MemoryStream(scaled)).Value;
            Assert.Equal(new[] { 3072, 1728 }, new[] { info.Width, info.Height });
        }

        [Fact]
        public async Task TheBlendValueMustStayInItsRange()
        {
            // 1.01 is just past the two-way slider's top of 1, and -1.01 is just past the
            // three-way slider's bottom of -1.
            Assert.Throws<ArgumentOutOfRangeException>(() => new TwoWayBlendViewModel().Opacity = 1.01);
            Assert.Throws<ArgumentOutOfRangeException>(() => new ThreeWayBlendViewModel().Opacity = -1.01);
            // The two-image renderer must refuse a value below zero.
            await Assert.ThrowsAsync<InvalidOperationException>(() => new ImageBlender().RenderAsync(Plain(Red), Plain(Blue), -0.1));
        }
    }
}
