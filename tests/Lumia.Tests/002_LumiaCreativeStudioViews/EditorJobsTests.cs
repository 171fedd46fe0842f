using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Host;
using Lumia.CreativeStudio;
using Lumia.CreativeStudio.FiltersPipeline;
using Lumia.CreativeStudio.FiltersPipeline.Stages;
using Lumia.CreativeStudio.Model;
using Lumia.CreativeStudio.ViewModel;
using Lumia.CreativeStudio.Views;
using StbImageSharp;
using StbImageWriteSharp;
using Lumia.Tests.Hosting;
using Xunit;
using static Lumia.Tests.CreativeStudio.EditorViewModelTests;

namespace Lumia.Tests.CreativeStudio
{
    /// <summary>
    /// Each job of the photo editor through its page, as the app runs it from its start, on an
    /// 800 x 600 picture (WP_1) opened from the grid: a blue background striped every 4 rows, an
    /// orange disc in the middle (radius 150) and two red pupils (radius 12) at (340,260) and
    /// (460,260). A small newer picture (WP_2) comes before it in the grid until it is edited.
    /// </summary>
    [Collection("UI")]
    public class EditorJobsTests : IAsyncLifetime
    {
        private readonly PhoneFolder m_folder = new PhoneFolder();
        private readonly string m_roll;
        private readonly string m_path;
        private readonly byte[] m_jpeg = Picture(800, 600);
        private PhoneHost m_host;

        public EditorJobsTests()
        {
            m_roll = m_folder.Roll;
            m_path = Path.Combine(m_roll, "WP_1.jpg");
            File.WriteAllBytes(m_path, m_jpeg);
            // Ten minutes back makes WP_2, written just after, the newer picture, so WP_1 is
            // second in the grid until a save makes it the newest.
            File.SetLastWriteTime(m_path, DateTime.Now.AddMinutes(-10));
            File.WriteAllBytes(Path.Combine(m_roll, "WP_2.jpg"), Picture(64, 48));
        }

        /// <summary>
        /// Row-major RGB at 3 bytes a pixel, the layout Pixel reads. The disc and pupils sit at
        /// fixed coordinates, so the 64 x 48 picture is only striped background.
        /// </summary>
        private static byte[] Picture(int width, int height)
        {
            var rgb = new byte[width * height * 3];
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    int dx = x - 400, dy = y - 300;
                    // Green alternates 125 and 75 every 4 rows, so neighbouring stripes differ by
                    // 50 in green; red climbs from 60 to 134 down the 600 rows.
                    var p = new[] { 60 + y / 8, (y / 4) % 2 == 0 ? 125 : 75, 170 };
                    if (dx * dx + dy * dy < 150 * 150)
                        p = new[] { 240, 140, 20 };
                    // 144 is 12 squared. The nearer of the two eye columns decides, so one test
                    // covers both pupils.
                    if (Math.Min((x - 340) * (x - 340), (x - 460) * (x - 460)) + (y - 260) * (y - 260) < 144)
                        p = new[] { 220, 20, 20 };
                    for (int c = 0; c < 3; c++)
                        rgb[(y * width + x) * 3 + c] = (byte)p[c];
                }
            }
            var stream = new MemoryStream();
            // Quality 95 is still lossy, so the tests compare colours with margins, never exact
            // values.
            new ImageWriter().WriteJpg(rgb, width, height, StbImageWriteSharp.ColorComponents.RedGreenBlue, stream, 95);
            return stream.ToArray();
        }

        public async Task InitializeAsync()
        {
            m_host = new PhoneHost(() => new App(), new Uri("/Views/MainPage.xaml", UriKind.Relative));
            // Index 1 is WP_1, because the newer WP_2 comes first.
            await Send("tap LatestPictures/1");
            await Until(s => s.Contains("drawing DefaultLayer 800x600"));
            // The pipeline has rendered its decoded picture, which colour pop and red eye start from.
            await Poll(() =>
            {
                // Current is null until the pipeline is made, and the stage is read from a private
                // field.
                var stage = FiltersPipelineFactory.Current == null ? null : (InitialStage)Get(FiltersPipelineFactory.Current, "_jpegDecodingStage");
                return stage != null && stage.GetCachedBitmap() != null && !stage.IsDirty();
            }, "the pipeline renders no picture");
            await Idle();
        }

        public async Task DisposeAsync()
        {
            // The pipeline is released on the app's thread before the host goes.
            await m_host.OnUi(MainViewModel.ReleaseFiltersPipelineAsync);
            m_host.Dispose();
            m_folder.Dispose();
        }

        private static Task<string> Send(string command)
        {
            // Timeout makes a command the app never answers fail the test instead of hanging it.
            return HeadlessHost.Submit(command).WaitAsync(Timeout);
        }

        /// <summary>
        /// Sends the commands in turn, each once the page is idle again; what the last printed.
        /// </summary>
        private async Task<string> Do(params string[] commands)
        {
            string done = null;
            foreach (string command in commands)
            {
                done = await Send(command);
                // The host reports a command it could not carry out in its reply, not by throwing.
                Assert.DoesNotContain("can't", done);
                Assert.DoesNotContain("no element", done);
                await Idle();
            }
            return done;
        }

        /// <summary>
        /// Lets the app run until the condition, read on its thread, holds.
        /// </summary>
        private async Task Poll(Func<bool> holds, string failure)
        {
            var deadline = DateTime.UtcNow + Timeout;
            // The condition is checked first and a wait comes only when it fails, so a condition
            // that already holds costs no wait.
            while (!await m_host.OnUi(() => Task.FromResult(holds())))
            {
                Assert.True(DateTime.UtcNow < deadline, failure);
                await Send("wait 20");
            }
        }

        /// <summary>
        /// Waits until the editor page (when it shows) is neither busy nor choosing a module.
        /// </summary>
        private async Task Idle()
        {
            // This first wait lets the app run at least once, even when the page already looks
            // idle.
            await Send("wait 20");
            await Poll(() =>
            {
                // Any page other than the editor counts as idle.
                var page = App.RootFrame.Content as ImageEditorPage;
                return page == null || !((bool)Get(Get(page, "IsBusyViewModel"), "IsBusy") || (bool)Get(page, "_isProcessingSelection"));
            }, "the editor stays busy");
        }

        /// <summary>
        /// Shows the page until what it shows holds.
        /// </summary>
        private static async Task<string> Until(Func<string, bool> holds)
        {
            var deadline = DateTime.UtcNow + Timeout;
            string shown;
            while (!holds(shown = await Send("show")))
            {
                Assert.True(DateTime.UtcNow < deadline, shown);
                await Send("wait 20");
            }
            return shown;
        }

        private static object Get(object owner, string name)
        {
            const BindingFlags all = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            var property = owner.GetType().GetProperty(name, all);
            // A property wins over a field of the same name. When neither exists, GetField gives
            // null and the call throws.
            return property != null ? property.GetValue(owner) : owner.GetType().GetField(name, all).GetValue(owner);
        }

        /// <summary>
        /// The edits of the picture open in the editor, read on the app's thread.
        /// </summary>
        private static ImageAdjustParams Adjust
        {
            get { return ((MainViewModel)Get(App.RootFrame.Content, "ViewModel")).Ctx.ImageAdjust; }
        }

        private Task<ImageAdjustParams> Edits()
        {
            return m_host.OnUi(() => Task.FromResult(Adjust));
        }

        private static string Line(string shown, string name)
        {
            string line = shown.Split('\n').Select(l => l.Trim()).FirstOrDefault(l => l.StartsWith(name + ": "));
            Assert.True(line != null, name + " not in " + shown);
            return line;
        }

        private static string Text(string shown, string name)
        {
            string line = Line(shown, name);
            int quote = line.IndexOf("=\"", StringComparison.Ordinal);
            // Only the first attribute is taken: for "LatestPictures/0: Image source="256x192"
            // tag=..." this gives "256x192". A line with no attribute gives "".
            return quote < 0 ? "" : line.Substring(quote + 2, line.IndexOf('"', quote + 2) - quote - 2);
        }

        private ImageResult Read(string name)
        {
            return ImageResult.FromMemory(File.ReadAllBytes(Path.Combine(m_roll, name)), StbImageSharp.ColorComponents.RedGreenBlue);
        }

        private static int[] Pixel(ImageResult image, int x, int y)
        {
            int at = (y * image.Width + x) * 3;
            return new int[] { image.Data[at], image.Data[at + 1], image.Data[at + 2] };
        }

        /// <summary>
        /// How far apart two rows of neighbouring stripes are in green at the column.
        /// </summary>
        private static int Stripes(ImageResult image, int x, int y)
        {
            // Rows 4 apart always fall in neighbouring stripes: about 50 in the sharp picture,
            // near 0 once blurred.
            return Math.Abs(Pixel(image, x, y)[1] - Pixel(image, x, y + 4)[1]);
        }

        private static bool IsRed(int[] p)
        {
            // The pupils' (220,20,20) passes, but the disc's (240,140,20) fails, since 240 is not
            // above 2 x 140.
            return p[0] > 2 * Math.Max(p[1], p[2]) && p[0] > 150;
        }

        [Fact]
        public async Task TheBarsModulesEachChangeThePictureSaveWritesThemOverItAndRevertUndoesThem()
        {
            // Each ReframeBtn tap moves to the next ratio; the third reaches 16:9.
            await Do("tap reframe", "tap ReframeBtn", "tap ReframeBtn", "tap ReframeBtn");
            Assert.Equal("16:9", Text(await Send("show"), "SelectedToolNameTextBlock"));
            await Do("tap reframe");
            // 800 x 9 / 16 is 450; the frame draws 448 rows.
            await Until(s => s.Contains("drawing DefaultLayer 800x448;"));

            await Do("tap filters", "tap VividBtn");
            Assert.Equal("vivid", Text(await Send("show"), "SelectedToolNameTextBlock"));
            Assert.Equal(EffectType.VividEffect, (await Edits()).Effect);

            await Do("tap adjust", "tap AutofixBtn", "tap AdjustmentOneBtn", "drag AdjustValueSliderHorizontal 10 0");
            string shown = await Send("show");
            string brightness = Text(shown, "AdjustmentOneValue");
            Assert.Equal(brightness, Text(shown, "SliderValueTextBlock"));
            Assert.True((await Edits()).AutoFix);
            Assert.True((await Edits()).Brightness > 0, brightness);

            await Do("tap blur", "tap RadialBtn");
            Assert.Equal("radial blur", Text(await Send("show"), "SelectedToolNameTextBlock"));
            Assert.Equal(BlurEffectType.RadialBlur, (await Edits()).BlurEffect.BlurType);

            await Do("tap blur", "tap save");
            // The first save keeps the untouched bytes beside the picture as ".orig".
            Assert.Equal(m_jpeg, File.ReadAllBytes(m_path + ".orig"));
            var saved = Read("WP_1.jpg");
            var original = Read("WP_1.jpg.orig");
            Assert.Equal(800, saved.Width);
            Assert.InRange(saved.Height, 448, 450);
            // The crop is taken as centred: 448 rows give top = 76.
            int top = (600 - saved.Height) / 2;
            // The same point of the scene, sharp in the original, must be blurred at the corner by
            // the radial blur.
            Assert.True(Stripes(original, 40, 40 + top) > 40 && Stripes(saved, 40, 40) < 15, "the corners are not blurred");
            Assert.True(IsRed(Pixel(saved, 340, 260 - top)), "the pupil is not where the 16:9 frame puts it");
            Assert.NotEqual(Pixel(original, 400, 300), Pixel(saved, 400, 300 - top));

            await Do("key back");
            // Once saved, WP_1 is newer than WP_2 and leads the grid.
            Assert.EndsWith("tag=\"" + m_path + "\"", Line(await Until(s => s.StartsWith("MainPage")), "LatestPictures/0"));
            await Send("tap LatestPictures/0");
            shown = await Until(s => s.Contains("drawing DefaultLayer 800x448;"));
            await Idle();
            // Opening it again brings back the saved edits, not just the saved pixels.
            Assert.Equal("True", Text(shown, "AutofixBtn"));
            Assert.Equal(brightness, Text(shown, "AdjustmentOneValue"));

            // Revert restores the full 800 x 600 and leaves no edit set.
            await Do("tap revert to original");
            shown = await Until(s => s.Contains("drawing DefaultLayer 800x600"));
            Assert.Equal("False", Text(shown, "AutofixBtn"));
            Assert.False((await Edits()).IsChanged());
        }

        [Fact]
        public async Task ColourPopKeepsTheDominantColourAndAFloodedAreaInTheSavedCopy()
        {
            await Do("tap colour pop", "tap ColorBox1Btn", "tap FloodBtn");
            Assert.EndsWith("application bar: button \"done\"", await Send("show"));
            await Do("tap ImageViewer");
            // The tap on the middle lands on the disc, which the flood adds.
            await Until(s => Text(s, "TitleHintTextTextBlock") == "tap an area to remove its colour");
            await Do("tap done", "tap save a copy");
            await Until(s => s.Contains("OkButton: Button"));
            await Do("tap OkButton");
            // A copy takes the next free numbered name and, as the newest file, leads the grid.
            Assert.EndsWith("tag=\"" + Path.Combine(m_roll, "WP_1 (2).jpg") + "\"", Line(await Until(s => s.StartsWith("MainPage")), "LatestPictures/0"));
            Assert.Equal(m_jpeg, File.ReadAllBytes(m_path));
            var copy = Read("WP_1 (2).jpg");
            // Blue is the kept colour, the disc is flooded back to orange and everything else
            // turns grey, the red pupils with it.
            int[] background = Pixel(copy, 100, 100), disc = Pixel(copy, 400, 300), pupil = Pixel(copy, 340, 260);
            Assert.True(background[2] > background[0] + 50, "the background's blue is not kept");
            Assert.True(disc[0] > disc[2] + 150, "the flooded disc is not orange");
            Assert.True(pupil.Max() - pupil.Min() < 20, "the pupil keeps its colour");
        }

        [Fact]
        public async Task RedEyeOnATappedEyeTakesTheRedOutOfThatPupil()
        {
            await Do("tap red eye", "tap ImageViewer -36 12");
            await Poll(() => Adjust.RedEyesEffect.SelectedAreas.Count == 1, "no area added");
            await Do("tap red eye", "tap save");
            var saved = Read("WP_1.jpg");
            // Only the tapped pupil loses its red; the other stays as it was.
            Assert.False(IsRed(Pixel(saved, 340, 260)));
            Assert.True(IsRed(Pixel(saved, 460, 260)));
        }

        [Fact]
        public async Task BlurBackgroundAfterItsFirstUseNoteBlursWhatIsMarkedAsBackground()
        {
            await Do("tap blur background");
            await Until(s => s.Contains(": FtuDof"));
            // Tapping the first-use note closes it and records it, so it shows only once.
            await Do("tap BgImage");
            Assert.True(await m_host.OnUi(() => Task.FromResult(AppSettings.Contains("dofFTU"))));
            await Do("tap FocusBtn", "drag RootCanvas 30 30", "tap BlurBtn", "drag RootCanvas 200 -150", "tap BlurModeBtn");
            Assert.NotEqual(DofBlurMode.Off, (await Edits()).DofEffect.BlurMode);
            await Do("tap save");
            var saved = Read("WP_1.jpg");
            Assert.True(Stripes(saved, 100, 100) < 15 && Stripes(saved, 700, 100) < 15, "the background is sharp");
        }

        [Fact]
        public async Task ADragOnThePictureMovesTheTiltShiftBandThatIsSavedAndOpenedAgain()
        {
            await Do("tap blur", "tap TiltBtn", "drag ImageViewer 0 150");
            // The band is given in the viewer's coordinates.
            Assert.Contains("RectangularBlurArea: Rectangle at 0,460 480x120", await Send("show"));
            await Do("tap blur", "tap save");
            var saved = Read("WP_1.jpg");
            // The sharp band now lies low: rows near 500 keep their stripes while rows near 300
            // are blurred.
            Assert.True(Stripes(saved, 100, 500) > 30 && Stripes(saved, 100, 300) < 15, "the sharp band is not the moved one");
            await Do("key back", "tap LatestPictures/0");
            await Until(s => s.Contains("drawing DefaultLayer 800x600;"));
            // Opened again, the band comes back in the picture's coordinates, 800 wide.
            Assert.Equal(new Windows.Foundation.Rect(0, 400, 800, 200), (await Edits()).BlurEffect.BlurArea);
        }

        [Fact]
        public async Task HoldingThePictureShowsTheOriginalUntilReleased()
        {
            await Do("tap filters", "tap VividBtn", "tap filters");
            // Not awaited: the hold lasts while the page is checked below.
            var held = HeadlessHost.Submit("hold ImageViewer");
            // While held, the unfiltered picture is drawn over the edited one.
            await Until(s => s.Contains("drawing DefaultLayer 800x600, BaseFilter 800x600;"));
            // The next command comes the moment the hold ends, as the host's input gives it.
            string shown = await held.ContinueWith(done => HeadlessHost.Submit("show"), TaskContinuationOptions.ExecuteSynchronously).Unwrap().WaitAsync(Timeout);
            Assert.Contains("drawing DefaultLayer 800x600, BaseFilter empty;", shown);
            Assert.Contains("application bar: button \"reframe\"", shown);
        }

        [Fact]
        public async Task ANameThatTwoPanelsBearReachesTheOpenPanelsElement()
        {
            // EditBtn and DrawColorBtn are names that both panels bear.
            await Do("tap colour pop", "tap EditBtn", "tap DrawColorBtn");
            Assert.Contains("DrawColorBtn: IconToggleButton ischecked=\"True\"", await Send("show"));
        }

        [Fact]
        public async Task AboutOpensTheAboutPageAndBackReturns()
        {
            await Do("tap about");
            string shown = await Until(s => s.StartsWith("AboutPage"));
            Assert.NotEqual("", Text(shown, "TitleText"));
            Assert.NotEqual("", Text(shown, "AboutText"));
            Assert.Matches(@"^\d+\.\d+", Text(shown, "VersionText"));
            await Send("key back");
            await Until(s => s.StartsWith("ImageEditorPage"));
        }

        [Theory]
        [InlineData(null)]
        [InlineData("Cancel")]
        [InlineData("OK")]
        public async Task BackClosesAPanelThenLeavesAskingFirstToSaveEdits(string answer)
        {
            if (answer != null)
            {
                await Do("tap filters", "tap VividBtn", "key back");
                // The first back only closes the open panel.
                Assert.Contains("FiltersControl: FilterToolsControl collapsed", await Send("show"));
                // Not awaited: back does not return while the message box is open.
                var back = Send("key back");
                await Until(s => s.Contains("message box: \"save: save your edits before leaving?\", buttons [OK, Cancel]"));
                await Send("tap " + answer);
                await back;
                if (answer == "OK")
                {
                    await Until(s => s.Contains("OkButton: Button"));
                    await Send("tap OkButton");
                }
            }
            else
            {
                // With nothing edited, back leaves at once with no question.
                Assert.StartsWith("back", await Send("key back"));
            }
            await Until(s => s.StartsWith("MainPage"));
            // No answer ever overwrites the opened picture; only OK writes a copy.
            Assert.Equal(m_jpeg, File.ReadAllBytes(m_path));
            Assert.Equal(answer == "OK", File.Exists(Path.Combine(m_roll, "WP_1 (2).jpg")));
        }
    }
}
