/*
 * Drives the photo editor's view models on a headless UI loop. PhoneHost starts the app on its own
 * thread, and OnUi posts work to that loop and waits for the result. Each test gets a new phone
 * folder holding the JPEG built by Picture. InitializeAsync opens it through OpenAsync, which
 * repeats the editor page's open sequence, and DisposeAsync releases the static filters pipeline
 * before stopping the host and deleting the folder. Shown listens to the image uploader around a
 * step so a test resumes only once a new frame has reached the viewer. Until polls a condition on
 * the UI loop. Most assertions read view-model state on the loop, and then files, metadata and
 * settings.json on disk.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Host;
using System.Windows.Input;
using Lumia.CreativeStudio.FiltersPipeline;
using Lumia.CreativeStudio.L10n.Resx;
using Lumia.CreativeStudio.Model;
using Lumia.CreativeStudio.ViewModel;
using Lumia.CreativeStudio.ViewModel.IoC;
using Lumia.ImageViewer;
using Lumia.JpegEditDetectionLibrary;
using Lumia.Metadata;
using SinglePhotoViewerUserControl;
using StbImageSharp;
using StbImageWriteSharp;
using Lumia.Tests.Hosting;
using Xunit;
using Color = System.Windows.Media.Color;
using Point = Windows.Foundation.Point;
using Rect = Windows.Foundation.Rect;
using Size = Windows.Foundation.Size;

namespace Lumia.Tests.CreativeStudio
{
    /// <summary>
    /// The photo editor's view models as the container makes them for a page, on the UI loop of the
    /// phone's stand-in, editing a 400 x 300 JPEG in the camera roll of a phone folder each test
    /// makes: red on the left, blue on the right.
    /// </summary>
    [Collection("UI")]
    public class EditorViewModelTests : IAsyncLifetime
    {
        /// <summary>
        /// Used both to build the picture and in every size assertion.
        /// </summary>
        private const int Width = 400, Height = 300;
        /// <summary>
        /// Bounds every wait here: host start-up, posted work, frame waits and Until.
        /// </summary>
        internal static readonly TimeSpan Timeout = TimeSpan.FromSeconds(20);

        /// <summary>
        /// Gives the test its own phone root and camera roll. It is disposed last in DisposeAsync.
        /// </summary>
        private readonly PhoneFolder m_folder = new PhoneFolder();
        private readonly string m_path;
        /// <summary>
        /// Keeps the original bytes so later saves can be compared against them.
        /// </summary>
        private readonly byte[] m_jpeg = Picture();
        private PhoneHost m_host;
        private EditorPage m_page;

        public EditorViewModelTests()
        {
            m_path = Path.Combine(m_folder.Roll, "WP_20260512_001.jpg");
            // Written in the constructor, which xUnit runs before InitializeAsync opens the file.
            File.WriteAllBytes(m_path, m_jpeg);
        }

        public async Task InitializeAsync()
        {
            m_host = new PhoneHost(() => new EditorApp());
            // The page that tests use unless they reopen a file.
            m_page = await OpenAsync(m_path);
        }

        public async Task DisposeAsync()
        {
            // Released on the UI loop while it is still running. Every reopen in the tests does
            // the same before OpenAsync, since the pipeline is held statically.
            await m_host.OnUi(MainViewModel.ReleaseFiltersPipelineAsync);
            m_host.Dispose();
            m_folder.Dispose();
        }

        /// <summary>
        /// The app's part that the view models need: the container, and the resources its App.xaml holds.
        /// </summary>
        internal sealed class EditorApp : Application, IContainerProvider
        {
            public EditorApp()
            {
                // The four colours are what the view models look up as application resources. The
                // app-bar background uses alpha 0xCC over a dark grey.
                Resources.Add(UiResources.ApplicationBarForegroundKey, Color.FromArgb(0xFF, 0xFF, 0xFF, 0xFF));
                Resources.Add(UiResources.ApplicationBarBackgroundKey, Color.FromArgb(0xCC, 0x1F, 0x1F, 0x1F));
                Resources.Add(UiResources.DepthOfFieldBackgroundScribbleColor, Color.FromArgb(0xFF, 0xFF, 0x00, 0xFF));
                Resources.Add(UiResources.DepthOfFieldForegroundScribbleColor, Color.FromArgb(0xFF, 0x00, 0xFF, 0x00));
            }

            /// <summary>
            /// One container per app instance. The tombstone test resets its lifetime scope so a
            /// later page gets new view models.
            /// </summary>
            public Container Container { get; } = new Container();
        }

        /// <summary>
        /// The editor page's declared view models, filled by the container.
        /// </summary>
        private sealed class EditorPage : InjectablePage
        {
            public MainViewModel ViewModel { get; set; }

            public IsBusyViewModel IsBusyViewModel { get; set; }

            public AdjustViewModel AdjustViewModel { get; set; }

            public FiltersViewModel FiltersViewModel { get; set; }

            public BlurViewModel BlurViewModel { get; set; }

            public FloatingTextViewModel FloatingTextViewModel { get; set; }

            /// <summary>
            /// Each page owns a viewer with its own background grid. OpenAsync hands it to
            /// InitializeFiltersPipeline.
            /// </summary>
            public ImageViewerControl ImageViewer { get; } = new ImageViewerControl { Grid = new DrawingSurfaceBackgroundGrid() };

            public Lumia.CreativeStudio.Model.Contracts.IEditingContext Ctx
            {
                get { return ViewModel.Ctx; }
            }
        }

        internal static byte[] Picture()
        {
            var rgb = new byte[Width * Height * 3];
            for (int y = 0; y < Height; y++)
            {
                for (int x = 0; x < Width; x++)
                {
                    // Bands four rows tall alternate between +12 and -12, so the picture is not
                    // flat. For example, rows 0-3 get +12 and rows 4-7 get -12.
                    int stripe = (y / 4) % 2 == 0 ? 12 : -12;
                    // Columns 0-199 are reddish (170, 60, 60) and columns 200-399 bluish (60, 70,
                    // 170), each shifted by the stripe. Every channel stays between 48 and 182, so
                    // the byte cast never wraps.
                    var pixel = x < Width / 2 ? new[] { 170 + stripe, 60 + stripe, 60 + stripe } : new[] { 60 + stripe, 70 + stripe, 170 + stripe };
                    for (int c = 0; c < 3; c++)
                        rgb[(y * Width + x) * 3 + c] = (byte)pixel[c];
                }
            }
            using (var stream = new MemoryStream())
            {
                // Quality 95 keeps the colours close enough for the later luma and grey checks.
                new ImageWriter().WriteJpg(rgb, Width, Height, StbImageWriteSharp.ColorComponents.RedGreenBlue, stream, 95);
                return stream.ToArray();
            }
        }

        private static double MeanLuma(byte[] jpeg)
        {
            // Decodes to 3 bytes per pixel, so the data length divided by 3 is the pixel count.
            var image = ImageResult.FromMemory(jpeg, StbImageSharp.ColorComponents.RedGreenBlue);
            double sum = 0;
            for (int i = 0; i < image.Data.Length; i += 3)
                sum += 0.299 * image.Data[i] + 0.587 * image.Data[i + 1] + 0.114 * image.Data[i + 2];
            return sum / (image.Data.Length / 3);
        }

        /// <summary>
        /// A new page of the editor opening the picture, as the editor page does after the photo
        /// chooser gave a picture of the pictures folder, or back from a tombstone (path null): the
        /// context, the picture reframed from its master, and the pipeline started on it (its
        /// first frame shown).
        /// </summary>
        private Task<EditorPage> OpenAsync(string path)
        {
            // The whole open sequence runs as one task posted to the UI loop, so the steps run
            // there in order.
            return m_host.OnUi(async () =>
            {
                var page = new EditorPage();
                // Orientation, dispatcher and rendering are set on the page before any context
                // exists.
                page.ViewModel.SetAppPageOrientation(page.Orientation);
                page.IsBusyViewModel.SetDispatcher(page.Dispatcher);
                page.ImageViewer.InitRendering();

                if (path != null)
                {
                    // The path is set statically first, then the context is created from it.
                    EditingContextFactory.SetPhotoPath(path);
                    await page.ViewModel.ContextFactory.CreateContextAsync(CancellationToken.None);
                }
                else
                {
                    // With a null path the context comes from the tombstoned state, and the saved
                    // adjustments are loaded back from the app settings.
                    MainViewModel.RecoverFromTombstone();
                    await page.ViewModel.ContextFactory.CreateContextAsync(CancellationToken.None);
                    page.ViewModel.LoadAdjustmentsFromAppSettings();
                }
                // Binds the static pipeline to this page's viewer. It must be released before
                // another page opens.
                MainViewModel.InitializeFiltersPipeline(page.ImageViewer);
                // Reframes from the master file before the first frame is loaded.
                await page.ViewModel.ReframeFromMasterFileAsync(CancellationToken.None);
                // Returns only after the first frame has been shown.
                await Shown(() => page.ViewModel.LoadImageToFilterPipeLineAsync(CancellationToken.None));
                return page;
            });
        }

        /// <summary>
        /// Runs the step, and waits for the pipeline's next frame to be in the viewer.
        /// </summary>
        internal static async Task Shown(Func<Task> step)
        {
            // RunContinuationsAsynchronously keeps the waiting code from resuming inline inside
            // the uploader's event.
            var shown = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            // TrySetResult ignores any later frames raised before the handler is removed.
            EventHandler<ImageUploadEventArgs> handler = (sender, e) => shown.TrySetResult(true);
            // Subscribing before the step means a frame raised while the step runs is not missed.
            FiltersPipelineFactory.ImageUploader.ImageUploadIsReadyCallback += handler;
            try
            {
                await step();
                // Throws a TimeoutException if no frame arrives within 20 seconds.
                await shown.Task.WaitAsync(Timeout);
            }
            finally
            {
                // The uploader is reached through the factory's static property, so the handler is
                // removed on every path.
                FiltersPipelineFactory.ImageUploader.ImageUploadIsReadyCallback -= handler;
            }
        }

        internal static Task Shown(Action step)
        {
            // Wraps a synchronous step so both overloads share one wait.
            return Shown(() =>
            {
                step();
                return Task.CompletedTask;
            });
        }

        /// <summary>
        /// Waits on the UI loop until the condition holds.
        /// </summary>
        private async Task Until(Func<bool> condition)
        {
            var deadline = DateTime.UtcNow + Timeout;
            // Each check is posted to the UI loop, so the condition reads view-model state on that
            // thread. Checks are 10 ms apart until the deadline fails the assertion.
            while (!await m_host.OnUi(() => Task.FromResult(condition())))
            {
                Assert.True(DateTime.UtcNow < deadline, "timed out");
                await Task.Delay(10);
            }
        }

        [Fact]
        public async Task OpeningAPictureReadsItsSizeAndStartsUnedited()
        {
            await m_host.OnUi(() =>
            {
                var photo = m_page.Ctx.Photo;
                // A fresh open has the image, the master and the pipeline output all at 400 x 300,
                // and no master file.
                Assert.Equal(new Size(Width, Height), photo.ImageSize);
                Assert.Equal(new Size(Width, Height), photo.MasterImageSize);
                Assert.Equal(MasterFileType.None, photo.MasterfileType);
                Assert.True(m_page.ViewModel.IsLocalImage);
                Assert.False(m_page.Ctx.ImageAdjust.IsChanged());
                Assert.False(m_page.ViewModel.IsImageModified);
                Assert.True(m_page.ViewModel.IsOriginal);
                Assert.Equal(new Size(Width, Height), FiltersPipelineFactory.Current.OutputSize);
                return Task.CompletedTask;
            });
        }

        [Fact]
        public async Task AutoFixClearsTheAdjustmentsAndIsBusyUntilItsFrameIsShown()
        {
            await m_host.OnUi(async () =>
            {
                var adjust = m_page.AdjustViewModel;
                adjust.Activate();
                adjust.BrightnessIsSelected = true;
                // Sets brightness first and waits for its frame, so auto-fix has an adjustment to
                // clear.
                await Shown(() => adjust.SliderValue = 0.4);

                adjust.AutofixSelected = true;
                // Busy is checked right after auto-fix is selected. Until then waits for the next
                // frame to clear it.
                Assert.True(m_page.IsBusyViewModel.IsBusy);
                Assert.True(m_page.Ctx.ImageAdjust.AutoFix);
                Assert.Equal(0, m_page.Ctx.ImageAdjust.Brightness);
                Assert.True(adjust.AllAdjusmentsUnselected);
            });
            await Until(() => !m_page.IsBusyViewModel.IsBusy);
        }

        [Fact]
        public async Task TheSliderMovesTheSelectedAdjustmentOnly()
        {
            await m_host.OnUi(() =>
            {
                var adjust = m_page.AdjustViewModel;
                adjust.Activate();
                adjust.BrightnessIsSelected = true;
                adjust.SliderValue = 0.5;
                // Selecting shadows deselects brightness and shows the slider at 0, while
                // brightness keeps 0.5.
                adjust.ShadowsIsSelected = true;
                Assert.Equal(0, adjust.SliderValue);
                adjust.SliderValue = -0.25;

                Assert.False(adjust.BrightnessIsSelected);
                Assert.Equal(0.5f, m_page.Ctx.ImageAdjust.Brightness);
                Assert.Equal(-0.25f, m_page.Ctx.ImageAdjust.Shadows);
                // 0.5 displays as +50, preceded by a left-to-right mark (U+200E).
                Assert.Equal("\u200E+50", adjust.BrightnessValue);
                Assert.True(m_page.ViewModel.IsSavingEnabled);

                // With no adjustment selected, the slider writes none.
                adjust.ResetSliderToolSelections();
                adjust.SliderValue = 0.9;
                Assert.Equal(-0.25f, m_page.Ctx.ImageAdjust.Shadows);
                Assert.Equal(0.5f, m_page.Ctx.ImageAdjust.Brightness);
                return Task.CompletedTask;
            });
        }

        [Fact]
        public async Task AFilterIsAppliedAndTappingItAgainTakesItOff()
        {
            await m_host.OnUi(async () =>
            {
                var filters = m_page.FiltersViewModel;
                // Each selection is wrapped in Shown, so its frame is in the viewer before the
                // assertions run.
                await Shown(() => filters.OnEffectSelection(EffectType.SunsetEffect));
                Assert.Equal(EffectType.SunsetEffect, m_page.Ctx.ImageAdjust.Effect);
                Assert.True(m_page.ViewModel.IsImageModified);

                // Selecting the same effect again removes it, and the picture counts as
                // unmodified.
                await Shown(() => filters.OnEffectSelection(EffectType.SunsetEffect));
                Assert.Equal(EffectType.NoEffect, m_page.Ctx.ImageAdjust.Effect);
                Assert.False(m_page.ViewModel.IsImageModified);
            });
        }

        [Fact]
        public async Task TheBlurToolSetsABandAtTheDefaultLevel_ThenTheSlidersLevel_ThenOff()
        {
            await m_host.OnUi(async () =>
            {
                var blur = m_page.BlurViewModel;
                blur.Activate();
                await Shown(() => blur.OnBlurSelection(BlurEffectType.LinearBlur));
                var effect = m_page.Ctx.ImageAdjust.BlurEffect;
                Assert.Equal(BlurEffectType.LinearBlur, effect.BlurType);
                // The default linear band has level 57 and covers the full width and rows 100-199,
                // the middle third of the 300 rows.
                Assert.Equal(57, effect.BlurLevel);
                Assert.Equal(new Rect(0, 100, Width, 100), effect.BlurArea);

                // Stepping the blur state to Manual lets the slider's level apply through
                // UpdateBlurLevel.
                blur.SetToNextBlurState();
                Assert.Equal(BlurToggle.Manual, blur.BlurState);
                blur.SliderValue = 200;
                await Shown(() => blur.UpdateBlurLevel());
                Assert.Equal(200, m_page.Ctx.ImageAdjust.BlurEffect.BlurLevel);

                // Selecting the same blur type again turns blur off.
                await Shown(() => blur.OnBlurSelection(BlurEffectType.LinearBlur));
                Assert.Equal(BlurEffectType.NoBlur, m_page.Ctx.ImageAdjust.BlurEffect.BlurType);
            });
        }

        [Fact]
        public async Task SavingOverTheOriginalWritesTheEditsIntoThePicture_AndKeepsTheOriginalHidden()
        {
            await m_host.OnUi(async () =>
            {
                m_page.AdjustViewModel.BrightnessIsSelected = true;
                m_page.AdjustViewModel.SliderValue = 0.5;
                m_page.BlurViewModel.Activate();
                await Shown(() => m_page.BlurViewModel.OnBlurSelection(BlurEffectType.RadialBlur));
                await Shown(() => m_page.FiltersViewModel.OnEffectSelection(EffectType.SunsetEffect));
                // Replace writes the edited picture over the file itself.
                await m_page.ViewModel.SaveJpegAsync(SavingMode.Replace, CancellationToken.None);
                Assert.False(m_page.ViewModel.IsImageModified);
            });

            // The original bytes move to the path with ".orig" appended.
            Assert.Equal(m_jpeg, File.ReadAllBytes(m_path + ".orig"));
            // The brightened file must average more than 10 luma above the original.
            Assert.True(MeanLuma(File.ReadAllBytes(m_path)) > MeanLuma(m_jpeg) + 10);
            // Reads the saved edits back from the file's metadata, where they are kept as strings.
            MetadataService.Initialize(m_path, Lumia.Metadata.ImageType.JPEG);
            var metadata = MetadataService.GetMetadata();
            Assert.Equal("0.5", metadata.Filters["Brightness"]);
            Assert.Equal("SunsetEffect", metadata.Effect);
            Assert.Equal("RadialBlur", metadata.BlurValues["blurType"]);
            Assert.Equal(1.0, metadata.CurrentROI.Width);
            Assert.Equal(0.5, metadata.OriginalROI.X);

            // Opened again, the picture gives back its edits over its hidden original.
            await m_host.OnUi(MainViewModel.ReleaseFiltersPipelineAsync);
            var reopened = await OpenAsync(m_path);
            await m_host.OnUi(() =>
            {
                Assert.Equal(MasterFileType.DotOrig, reopened.Ctx.Photo.MasterfileType);
                Assert.Equal(0.5f, reopened.Ctx.ImageAdjust.Brightness);
                Assert.Equal(EffectType.SunsetEffect, reopened.Ctx.ImageAdjust.Effect);
                // The radial blur comes back at level 57 over a 100 x 100 square centred in the
                // picture: (150, 100) plus half of 100 gives (200, 150), the centre of 400 x 300.
                Assert.Equal(new BlurEffectInfo { BlurType = BlurEffectType.RadialBlur, BlurLevel = 57, BlurArea = new Rect(150, 100, 100, 100) },
                    reopened.Ctx.ImageAdjust.BlurEffect);
                Assert.False(reopened.ViewModel.IsImageModified);
                Assert.False(reopened.ViewModel.IsOriginal);
                // The reopened image data is within 2 luma of the original, not the brightened
                // file.
                Assert.InRange(MeanLuma(reopened.Ctx.Photo.ImageData), MeanLuma(m_jpeg) - 2, MeanLuma(m_jpeg) + 2);
                return Task.CompletedTask;
            });
        }

        [Fact]
        public void ReplacingAFilesContentLeavesNothingOfTheLongerContentBefore()
        {
            // Writes only 100 bytes over a longer file. The result must be exactly those bytes,
            // with nothing of the old tail left.
            new FileManager().ReplaceFileContent(m_path, stream => stream.Write(m_jpeg, 0, 100));

            Assert.Equal(m_jpeg.Take(100), File.ReadAllBytes(m_path));
        }

        [Fact]
        public async Task ASavedPictureLeadsTheLatestEditedList_KeptToThirteenInTheSettingsFile()
        {
            var earlier = Enumerable.Range(1, 13).Select(i => "WP_older_" + i + ".jpg").ToList();
            // Seeds 13 earlier names, passing a copy so the local list stays unchanged for the
            // expectation.
            AppSettings.Update("LatestEditedPictures", earlier.ToList());
            await m_host.OnUi(async () =>
            {
                await Shown(() => m_page.FiltersViewModel.OnEffectSelection(EffectType.IndoorEffect));
                await m_page.ViewModel.SaveJpegAsync(SavingMode.Replace, CancellationToken.None);
            });

            // The saved name goes first and the list stays at 13, so the 13th earlier name drops
            // off.
            var expected = new[] { "WP_20260512_001.jpg" }.Concat(earlier.Take(12)).ToList();
            Assert.Equal(expected, AppSettings.GetLatestEditedPictures());
            // The settings file lives under the phone root in IsolatedStorage, with each setting's
            // data under a "value" key.
            var kept = JsonNode.Parse(File.ReadAllText(Path.Combine(m_folder.Root, "IsolatedStorage", "settings.json")));
            Assert.Equal(expected, kept["LatestEditedPictures"]["value"].AsArray().Select(n => (string)n).ToList());
        }

        [Fact]
        public async Task SavingACopyWritesTheEditedPictureBesideTheOriginal()
        {
            await m_host.OnUi(async () =>
            {
                await Shown(() => m_page.FiltersViewModel.OnEffectSelection(EffectType.BlackAndWhiteEffect));
                await m_page.ViewModel.SaveJpegAsync(SavingMode.SaveAsCopy, CancellationToken.None);
            });

            // The copy takes " (2)" before the extension, beside the original.
            string copy = Path.Combine(Path.GetDirectoryName(m_path), "WP_20260512_001 (2).jpg");
            // Saving a copy leaves the original's bytes untouched and makes no .orig file.
            Assert.Equal(m_jpeg, File.ReadAllBytes(m_path));
            Assert.False(File.Exists(m_path + ".orig"));
            var image = ImageResult.FromMemory(File.ReadAllBytes(copy), StbImageSharp.ColorComponents.RedGreenBlue);
            Assert.Equal((Width, Height), (image.Width, image.Height));
            // Pixel at row 150, column 100, in the red half: (150 * 400 + 100) * 3 = 180300. After
            // black and white, red and blue must be within 8 of each other.
            int i = (Height / 2 * Width + Width / 4) * 3;
            Assert.InRange(image.Data[i] - image.Data[i + 2], -8, 8);
            MetadataService.Initialize(copy, Lumia.Metadata.ImageType.JPEG);
            // The copy carries no filter metadata, and adds no entry to the latest-edited list.
            Assert.Null(MetadataService.GetMetadata().Filters);
            Assert.Empty(AppSettings.GetLatestEditedPictures());
        }

        [Theory]
        [InlineData("WP_20260512_001.jpg")]
        [InlineData("WP_20260512_002.JPG")]
        public async Task RevertingASavedPictureAndSavingPutsTheOriginalBack(string name)
        {
            string path = Path.Combine(m_folder.Roll, name);
            var page = m_page;
            // The upper-case case writes and opens a second file. The copy name then keeps that
            // extension, as in "WP_20260512_002 (2).JPG".
            if (path != m_path)
            {
                File.WriteAllBytes(path, m_jpeg);
                await m_host.OnUi(MainViewModel.ReleaseFiltersPipelineAsync);
                page = await OpenAsync(path);
            }
            await m_host.OnUi(async () =>
            {
                page.AdjustViewModel.BrightnessIsSelected = true;
                await Shown(() => page.AdjustViewModel.SliderValue = 0.5);
                await page.ViewModel.SaveJpegAsync(SavingMode.Replace, CancellationToken.None);

                // After a revert the state matches the original yet differs from what was saved,
                // so IsOriginal and IsImageModified both hold.
                await page.ViewModel.RevertToOriginalAsync();
                await Shown(page.ViewModel.RefreshEditingStateAsync);
                Assert.True(page.ViewModel.IsOriginal);
                Assert.True(page.ViewModel.IsImageModified);
                Assert.True(page.AdjustViewModel.AllAdjusmentsUnselected);

                // Saving over the file and then saving a copy must both give back the original
                // bytes.
                await page.ViewModel.SaveJpegAsync(SavingMode.Replace, CancellationToken.None);
                await page.ViewModel.SaveJpegAsync(SavingMode.SaveAsCopy, CancellationToken.None);
            });

            Assert.Equal(m_jpeg, File.ReadAllBytes(path));
            string copy = Path.GetFileNameWithoutExtension(name) + " (2)" + Path.GetExtension(name);
            Assert.Equal(m_jpeg, File.ReadAllBytes(Path.Combine(m_folder.Roll, copy)));
        }

        [Fact]
        public async Task APictureWithAHighResolutionMasterCroppedBackToItsOriginalRegionIsMarkedOriginal()
        {
            // A high-res sibling with the same bytes makes the reopened photo use it as its
            // master.
            File.WriteAllBytes(FileManager.FormHighressPath(m_path), m_jpeg);
            await m_host.OnUi(MainViewModel.ReleaseFiltersPipelineAsync);
            var page = await OpenAsync(m_path);
            var marks = new List<JpegEditDetection.EditDetectionResult>();
            await m_host.OnUi(async () =>
            {
                Assert.Equal(MasterFileType.Highress, page.Ctx.Photo.MasterfileType);
                var reframe = page.ViewModel.ReframeViewModel;
                // Crops to a half-width region, then back to the photo's original region, saving
                // and checking the file after each.
                foreach (var roi in new[] { new RegionOfInterest(new Point(0.25, 0.5), new Size(0.5, 1), 0), page.Ctx.Photo.OriginalRegionOfInterest })
                {
                    reframe.OnRoiChanged(roi);
                    await reframe.ProcessReframingAsync(() => { }, CancellationToken.None);
                    await Shown(() => page.ViewModel.LoadImageToFilterPipeLineAsync(CancellationToken.None));
                    await page.ViewModel.SaveJpegAsync(SavingMode.Replace, CancellationToken.None);
                    using (var saved = File.OpenRead(m_path))
                        marks.Add(JpegEditDetection.Detect(saved));
                }
            });

            // The half-width crop is marked ReFrame, and the crop back to the original region is
            // marked OriginalUnedited.
            Assert.Equal(new[] { JpegEditDetection.EditDetectionResult.ReFrame, JpegEditDetection.EditDetectionResult.OriginalUnedited }, marks);
        }

        [Fact]
        public async Task TheEditingStateKeptForATombstoneIsRestoredOnANewPage()
        {
            await m_host.OnUi(async () =>
            {
                await Shown(() => m_page.FiltersViewModel.OnEffectSelection(EffectType.VividEffect));
                m_page.AdjustViewModel.ClarityIsSelected = true;
                m_page.AdjustViewModel.SliderValue = 0.3;
                // Crops to a half-height band. The restored page must report 400 x 150.
                m_page.ViewModel.ReframeViewModel.OnRoiChanged(new RegionOfInterest(new Point(0.5, 0.25), new Size(1, 0.5), 0));
                await m_page.ViewModel.ReframeViewModel.ProcessReframingAsync(() => { }, CancellationToken.None);
                // Preserves the editing state into the settings and writes them to disk before the
                // pipeline is released.
                AppSettings.PreserveEditingState(m_page.Ctx);
                AppSettings.Save();
                await MainViewModel.ReleaseFiltersPipelineAsync();
                ((IContainerProvider)Application.Current).Container.ResetLifetimeScope();
            });

            var kept = JsonNode.Parse(File.ReadAllText(Path.Combine(m_folder.Root, "IsolatedStorage", "settings.json")));
            Assert.Equal("VividEffect", (string)kept["ImageAdjust"]["value"]["Effect"]);

            // A null path takes the tombstone branch of OpenAsync.
            var page = await OpenAsync(null);
            await m_host.OnUi(() =>
            {
                Assert.NotSame(m_page.ViewModel, page.ViewModel);
                Assert.Equal(m_path, page.Ctx.Photo.ImagePath);
                Assert.Equal(EffectType.VividEffect, page.Ctx.ImageAdjust.Effect);
                Assert.Equal(0.3f, page.Ctx.ImageAdjust.Clarity);
                Assert.Equal(new Size(Width, Height / 2), page.Ctx.Photo.ImageSize);
                Assert.True(page.ViewModel.IsImageModified);
                return Task.CompletedTask;
            });
        }

        [Fact]
        public async Task ACropAloneModifiesThePicture_AndOnceSavedACropBackToTheOriginalNeedsTheMasterUpdated()
        {
            await m_host.OnUi(async () =>
            {
                var reframe = m_page.ViewModel.ReframeViewModel;
                var ctx = (EditingContext)m_page.Ctx;
                // A region within 0.0004 of the full frame counts as no change.
                reframe.OnRoiChanged(new RegionOfInterest(new Point(0.5004, 0.5), new Size(1, 0.9996), 0));
                Assert.False(reframe.HasRoiChanged);

                reframe.OnRoiChanged(new RegionOfInterest(new Point(0.25, 0.5), new Size(0.5, 1), 0));
                await reframe.ProcessReframingAsync(() => { }, CancellationToken.None);
                Assert.Equal(new Size(Width / 2, Height), ctx.Photo.ImageSize);
                Assert.True(ctx.IsModified);
                Assert.False(ctx.IsOriginal);
                Assert.True(ctx.IsOnlyReframed);
                // Cropping a picture that was never saved needs no master update.
                Assert.False(ctx.IsMasterFileUpdateRequired);

                await Shown(() => m_page.ViewModel.LoadImageToFilterPipeLineAsync(CancellationToken.None));
                await m_page.ViewModel.SaveJpegAsync(SavingMode.Replace, CancellationToken.None);
                Assert.False(ctx.IsModified);
                Assert.False(ctx.IsOriginal);

                // Once a crop has been saved, cropping back to the original region is original
                // again, but the master must be updated.
                reframe.OnRoiChanged(ctx.Photo.OriginalRegionOfInterest);
                await reframe.ProcessReframingAsync(() => { }, CancellationToken.None);
                Assert.True(ctx.IsModified);
                Assert.True(ctx.IsOriginal);
                Assert.True(ctx.IsMasterFileUpdateRequired);

                // Any other adjustment ends "only reframed" and "original".
                ctx.ImageAdjust.Shadows = 0.2f;
                Assert.False(ctx.IsOnlyReframed);
                Assert.False(ctx.IsOriginal);
            });
        }

        [Fact]
        public async Task TheUntilProcessedBusyModesEndWithTheNextShownFrame_TheUntilStoppedOnesOnStop()
        {
            var buttons = new List<bool>();
            int ready = 0;
            var busy = m_page.IsBusyViewModel;
            await m_host.OnUi(() =>
            {
                busy.OnButtonStateChanged += (sender, e) => buttons.Add(e.ButtonsEnabled);
                busy.IsBusyReadyCallback = () => ready++;
                busy.StartIsBusy(IsBusyMode.FullScreenUntilProcessed);
                // In an until-processed mode Stop does not end the busy state. The overlay stays
                // until a frame is shown.
                busy.StopIsBusy();
                Assert.True(busy.IsBusy);
                Assert.True(busy.FullScreenOverlayIsVisible);
                // Asks the pipeline for a new frame, which ends the busy state.
                m_page.ViewModel.RefreshFiltersPipelineImage();
                return Task.CompletedTask;
            });
            await Until(() => !busy.IsBusy);
            // That frame fired the ready callback once. The buttons were disabled at the start and
            // enabled at the end.
            Assert.Equal(1, ready);
            Assert.Equal(new[] { false, true }, buttons);

            // Busy until stopped as well, a shown frame ends only the wait for it.
            await m_host.OnUi(() =>
            {
                busy.IsBusyReadyCallback = () => ready++;
                busy.StartIsBusy(IsBusyMode.TopUntilStopped);
                // Stacks an until-processed mode on an until-stopped one. The frame ends only the
                // first, so ready reaches 2 while busy remains until Stop.
                busy.StartIsBusy(IsBusyMode.TopUntilProcessed);
                m_page.ViewModel.RefreshFiltersPipelineImage();
                return Task.CompletedTask;
            });
            await Until(() => ready == 2);
            await m_host.OnUi(() =>
            {
                Assert.True(busy.IsBusy);
                busy.StopIsBusy();
                Assert.False(busy.IsBusy);

                // Full screen until stopped: the stop hides the overlay and enables the buttons.
                buttons.Clear();
                busy.StartIsBusy(IsBusyMode.FullScreenUntilStopped);
                busy.StopIsBusy();
                Assert.False(busy.FullScreenOverlayIsVisible);
                Assert.Equal(new[] { false, true }, buttons);
                return Task.CompletedTask;
            });
        }

        [Fact]
        public async Task AHoldIsRecognisedAfterThreeQuartersOfASecondStill_AndReleasedWithTheFinger_ButNotOnAMoveOrATap()
        {
            // Three separate grids, one for each case, keyed by name.
            var elements = new[] { "still", "moved", "tapped" }.ToDictionary(name => name, name => new Grid());
            var seen = new List<string>();
            var clock = new System.Diagnostics.Stopwatch();
            long recognisedAt = 0;
            // Replaced with the token the hold event hands out, so its cancellation can be checked
            // after release.
            var token = CancellationToken.None;
            await m_host.OnUi(() =>
            {
                clock.Start();
                foreach (var pair in elements)
                {
                    var recognizer = new HoldRecognizer(pair.Value);
                    recognizer.HoldRecognized += (sender, e) =>
                    {
                        seen.Add("held " + pair.Key);
                        recognisedAt = clock.ElapsedMilliseconds;
                        token = e.CancellationToken;
                    };
                    recognizer.HoldReleased += (sender, e) => seen.Add("released " + pair.Key);
                    // ManipulationStarted on each grid starts its recognizer's timer.
                    HeadlessHost.RaiseRouted(pair.Value, "ManipulationStarted", new ManipulationStartedEventArgs());
                }
                // A move on one grid and a tap on another, before any hold is due.
                HeadlessHost.RaiseRouted(elements["moved"], "ManipulationDelta", new ManipulationDeltaEventArgs());
                HeadlessHost.RaiseRouted(elements["tapped"], "Tap", new GestureEventArgs());
                return Task.CompletedTask;
            });

            // Waits for the first hold, then 200 ms more so a late hold on the other grids would
            // show up.
            await Until(() => seen.Count > 0);
            await Task.Delay(200);
            await m_host.OnUi(() =>
            {
                Assert.Equal(new[] { "held still" }, seen);
                // The UI loop counts whole milliseconds.
                Assert.InRange(recognisedAt, 749, 999);
                // The token stays live while the finger is down.
                Assert.False(token.IsCancellationRequested);
                foreach (var element in elements.Values)
                {
                    // Completes the manipulation on all three grids. Only the held grid reports a
                    // release, and its token is cancelled.
                    HeadlessHost.RaiseRouted(element, "ManipulationCompleted", new ManipulationCompletedEventArgs());
                }
                Assert.Equal(new[] { "held still", "released still" }, seen);
                Assert.True(token.IsCancellationRequested);
                return Task.CompletedTask;
            });
        }

        [Fact]
        public void DeepLinksMapToTheEditorPageWithTheirFileAndHowItIsFound()
        {
            var mapper = new CustomUriMapper();
            string Map(string uri) => mapper.MapUri(new Uri(uri, UriKind.Relative)).ToString();

            // A bare token becomes a FileId in EditMode.
            Assert.Equal("/Views/ImageEditorPage.xaml?FileId={6B2A}&Type=EditMode", Map("/MainPage.xaml?token={6B2A}"));
            // EditPhotoContent with a FileId maps to PhotoLib.
            Assert.Equal("/Views/ImageEditorPage.xaml?FileId=42&Type=PhotoLib", Map("/MainPage.xaml?Action=EditPhotoContent&FileId=42"));
            // A FileName is percent-decoded into FilePath: %3A becomes ':', %5C becomes '\' and
            // %20 becomes a space.
            Assert.Equal("/Views/ImageEditorPage.xaml?FilePath=D:\\Pictures\\a b.jpg&Type=EditMode",
                Map("/MainPage.xaml?Action=EditPhotoContent&FileName=D%3A%5CPictures%5Ca%20b.jpg"));
            Assert.Equal("/Views/ImageEditorPage.xaml?FileId=77&Type=EditMode", Map("/MainPage.xaml?Action=RichMediaEdit&token=77"));
            // A URI with no query comes back unchanged. An unknown action throws
            // ArgumentException.
            Assert.Equal("/MainPage.xaml", Map("/MainPage.xaml"));
            Assert.Throws<ArgumentException>(() => Map("/MainPage.xaml?Action=Share&FileId=42"));
        }

        /// <summary>
        /// Runs the phone's app headless on a thread of its own, as the stand-in's host runs it, with
        /// no commands but the test's work posted to its UI loop.
        /// </summary>
        internal sealed class PhoneHost : IDisposable
        {
            /// <summary>
            /// Set by Dispose. HeldInput's ReadLine blocks on it.
            /// </summary>
            private readonly ManualResetEventSlim m_closed = new ManualResetEventSlim();
            private readonly Thread m_thread;

            public PhoneHost(Func<Application> create, Uri start = null)
            {
                // Signalled only after the factory has returned the app, so the constructor
                // returns once the app object exists.
                var started = new ManualResetEventSlim();
                Func<Application> made = () =>
                {
                    var app = create();
                    started.Set();
                    return app;
                };
                // The app's input is HeldInput, so it receives no commands until close. Its output
                // is discarded through TextWriter.Null.
                m_thread = new Thread(() => Application.Run(made, start, new HeldInput(m_closed), TextWriter.Null));
                m_thread.Start();
                // Fails the test if the app is not created within the timeout.
                Assert.True(started.Wait(Timeout), "The app did not start.");
            }

            public Task OnUi(Func<Task> work)
            {
                // Wraps work without a result as one returning true, so both overloads share one
                // path.
                return OnUi(async () =>
                {
                    await work();
                    return true;
                });
            }

            public async Task<T> OnUi<T>(Func<Task<T>> work)
            {
                // RunContinuationsAsynchronously keeps the awaiting test code from resuming inside
                // the posted work on the UI loop.
                var done = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
                UiLoop.Current.Post(async () =>
                {
                    try
                    {
                        // Exceptions, assertion failures included, are passed back to the caller's
                        // await.
                        done.SetResult(await work());
                    }
                    catch (Exception e)
                    {
                        done.SetException(e);
                    }
                });
                // On a timeout the caller gets a TimeoutException, while the posted work may still
                // run on the loop.
                return await done.Task.WaitAsync(Timeout);
            }

            public void Dispose()
            {
                m_closed.Set();
                // The join waits at most the timeout, and its result is not checked.
                m_thread.Join(Timeout);
            }

            private sealed class HeldInput : TextReader
            {
                private readonly ManualResetEventSlim m_closed;

                public HeldInput(ManualResetEventSlim closed)
                {
                    m_closed = closed;
                }

                public override string ReadLine()
                {
                    // Blocks until the host closes, then returns null as the end of input.
                    m_closed.Wait();
                    return null;
                }
            }
        }
    }
}
