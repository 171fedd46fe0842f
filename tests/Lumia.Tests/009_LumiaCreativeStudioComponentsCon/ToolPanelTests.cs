using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Host;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Lumia.CreativeStudio.Components.Controls;
using Lumia.CreativeStudio.FiltersPipeline;
using Lumia.CreativeStudio.Model;
using Lumia.CreativeStudio.ViewModel;
using Lumia.CreativeStudio.ViewModel.IoC;
using Lumia.ImageViewer;
using Lumia.Imaging;
using Microsoft.Phone.Controls;
using Lumia.Tests.Hosting;
using Xunit;
using static Lumia.Tests.CreativeStudio.EditorViewModelTests;
using Size = Windows.Foundation.Size;

namespace Lumia.Tests.CreativeStudio
{
    /// <summary>
    /// The photo editor's tool panels on an editor page as it lays them out, each with the view
    /// models the container injects into it, over the 400 x 300 JPEG of the view model tests (red
    /// on the left, blue on the right), touched through the headless host.
    /// </summary>
    [Collection("UI")]
    public class ToolPanelTests : IAsyncLifetime
    {
        private PhoneFolder m_folder;
        private PhoneHost m_host;
        private EditorPage m_page;

        /// <summary>
        /// xUnit runs this before each test, so every test gets a new folder, host and page and
        /// sees none of another test's edits.
        /// </summary>
        public async Task InitializeAsync()
        {
            m_folder = new PhoneFolder();
            string path = Path.Combine(m_folder.Roll, "WP_20260512_001.jpg");
            File.WriteAllBytes(path, Picture());
            m_host = new PhoneHost(() => new EditorApp());
            m_page = await m_host.OnUi(async () =>
            {
                var page = new EditorPage();
                page.ViewModel.SetAppPageOrientation(page.Orientation);
                page.IsBusyViewModel.SetDispatcher(page.Dispatcher);
                page.ImageViewer.InitRendering();
                // The photo path is set before the context is created. The filters pipeline is
                // initialised before the picture is reframed and loaded into it.
                EditingContextFactory.SetPhotoPath(path);
                await page.ViewModel.ContextFactory.CreateContextAsync(CancellationToken.None);
                MainViewModel.InitializeFiltersPipeline(page.ImageViewer);
                await page.ViewModel.ReframeFromMasterFileAsync(CancellationToken.None);
                await Shown(() => page.ViewModel.LoadImageToFilterPipeLineAsync(CancellationToken.None));
                // The page becomes the root visual only after the picture is loaded.
                Application.Current.RootVisual = page;
                return page;
            });
        }

        public async Task DisposeAsync()
        {
            // The pipeline is released on the UI thread while the host still runs. The folder goes
            // last, after the host is disposed.
            await m_host.OnUi(MainViewModel.ReleaseFiltersPipelineAsync);
            m_host.Dispose();
            m_folder.Dispose();
        }

        /// <summary>
        /// The editor page's parts that the panels use: its view models, and the background grid
        /// that shows the picture and holds the panels over it.
        /// </summary>
        private sealed class EditorPage : InjectablePage
        {
            public EditorPage()
            {
                // One grid is both the viewer's grid and the page's content, so panels added to it
                // lie over the picture.
                ImageViewer.Grid = DrawingSurfaceBackground;
                Content = DrawingSurfaceBackground;
            }

            public MainViewModel ViewModel { get; set; }

            public IsBusyViewModel IsBusyViewModel { get; set; }

            public DrawingSurfaceBackgroundGrid DrawingSurfaceBackground { get; } = new DrawingSurfaceBackgroundGrid { Name = "DrawingSurfaceBackground" };

            public ImageViewerControl ImageViewer { get; } = new ImageViewerControl();

            public ImageAdjustParams Adjust
            {
                // Read through Ctx on each access, so it follows the current editing context.
                get { return ViewModel.Ctx.ImageAdjust; }
            }
        }

        /// <summary>
        /// Puts a panel over the picture, hidden, as the editor page's InitializeTools does, and
        /// lets it load.
        /// </summary>
        private async Task<T> AddAsync<T>(Func<T> create, bool show = true) where T : ControlBase
        {
            var panel = await m_host.OnUi(() =>
            {
                var made = create();
                made.VerticalAlignment = VerticalAlignment.Bottom;
                made.Visibility = Visibility.Collapsed;
                m_page.DrawingSurfaceBackground.Children.Add(made);
                return Task.FromResult(made);
            });
            // With show false, the panel stays collapsed; this is for tests that activate it
            // before showing it.
            if (show)
            {
                // ShowAsync must report true.
                Assert.True(await m_host.OnUi(panel.ShowAsync));
            }
            return panel;
        }

        /// <summary>
        /// A command of the host, as a finger or the keys give it.
        /// </summary>
        private static async Task<string> Host(string command)
        {
            string done = await HeadlessHost.Submit(command).WaitAsync(EditorViewModelTests.Timeout);
            // Fails the test on a reply starting with "no element", "unknown command" or "error:",
            // or containing "can't be touched". The reply is awaited for at most
            // EditorViewModelTests.Timeout.
            Assert.DoesNotMatch("^(no element|unknown command|error:)|can't be touched", done);
            return done;
        }

        private Task<T> OnUi<T>(Func<T> read)
        {
            return m_host.OnUi(() => Task.FromResult(read()));
        }

        private async Task Until(Func<bool> condition)
        {
            // Polls the condition on the UI thread every 10 ms and fails with "timed out" once the
            // deadline passes.
            var deadline = DateTime.UtcNow + EditorViewModelTests.Timeout;
            while (!await OnUi(condition))
            {
                Assert.True(DateTime.UtcNow < deadline, "timed out");
                await Task.Delay(10);
            }
        }

        private static T Named<T>(FrameworkElement panel, string name)
        {
            return (T)panel.FindName(name);
        }

        private static byte MaskAt(Bitmap mask, double fx, double fy)
        {
            // Fractions of the mask's size pick a byte of its first buffer: row floor(fy ×
            // height), column floor(fx × width), with rows Pitch bytes apart. For a 400 x 300 mask
            // with a pitch of 400, (0.25, 0.5) is byte 150 × 400 + 100 = 60100. The whole buffer
            // is copied on each call.
            return mask.Buffers[0].Buffer.ToArray()[(int)(fy * mask.Dimensions.Height) * (int)mask.Buffers[0].Pitch + (int)(fx * mask.Dimensions.Width)];
        }

        [Fact]
        public async Task AutoFixIsTappedOn_ThenTheSliderOfATappedAdjustmentSetsIt()
        {
            var panel = await AddAsync(() => new AdjustToolsControl());
            var sliderShown = new List<bool>();
            await m_host.OnUi(() =>
            {
                // Records each visibility change of the value slider, in order. The test expects
                // it shown, then hidden.
                panel.AdjustValueSliderVisibility += sliderShown.Add;
                panel.Activate();
                Assert.Equal(Visibility.Visible, Named<UIElement>(panel, "AutofixPanel").Visibility);
                return Task.CompletedTask;
            });

            await Shown(() => Host("tap AutofixBtn"));
            Assert.True(await OnUi(() => m_page.Adjust.AutoFix));

            await Host("tap AdjustmentOneBtn");
            await Shown(() => Host("drag AdjustValueSliderHorizontal 120 0"));
            await m_host.OnUi(() =>
            {
                Assert.Equal(Visibility.Collapsed, Named<UIElement>(panel, "AutofixPanel").Visibility);
                Assert.Equal(0.5f, m_page.Adjust.Brightness, 3);
                // The 120 px drag set brightness to 0.5, shown as +50 after U+200E, the
                // left-to-right mark.
                Assert.Equal("\u200E+50", Named<TextBlock>(panel, "AdjustmentOneValue").Text);
                Assert.Equal(new[] { true, false }, sliderShown);
                return Task.CompletedTask;
            });
        }

        [Fact]
        public async Task AnEffectTappedIsAppliedAndCheckedAlone_TappedAgainItGivesWayToTheOriginal()
        {
            var panel = await AddAsync(() => new FilterToolsControl());
            await m_host.OnUi(() =>
            {
                panel.Activate();
                return Task.CompletedTask;
            });
            Func<string, bool?> isChecked = name => Named<IconToggleButton>(panel, name).IsChecked;
            // Before any tap, only the original is checked.
            Assert.True(await OnUi(() => isChecked("OriginalBtn")));

            await Shown(() => Host("tap SunsetBtn"));
            Assert.Equal(EffectType.SunsetEffect, await OnUi(() => m_page.Adjust.Effect));
            Assert.Equal((true, false), await OnUi(() => (isChecked("SunsetBtn"), isChecked("OriginalBtn"))));

            // Tapping the checked effect again turns it off and rechecks the original.
            await Shown(() => Host("tap SunsetBtn"));
            Assert.Equal(EffectType.NoEffect, await OnUi(() => m_page.Adjust.Effect));
            Assert.Equal((false, true), await OnUi(() => (isChecked("SunsetBtn"), isChecked("OriginalBtn"))));
        }

        [Fact]
        public async Task RadialThenTiltIsTapped_AndTheSliderOfTheManualStateSetsTheLevel()
        {
            var panel = await AddAsync(() => new BlurToolsControl());
            await m_host.OnUi(() =>
            {
                panel.Activate();
                return Task.CompletedTask;
            });

            await Shown(() => Host("tap RadialBtn"));
            Assert.Equal(BlurEffectType.RadialBlur, await OnUi(() => m_page.Adjust.BlurEffect.BlurType));
            await Shown(() => Host("tap TiltBtn"));
            await Host("tap BlurStateBtn");
            await Shown(() => Host("drag BlurSliderHorizontal 96 0"));

            await m_host.OnUi(() =>
            {
                Assert.Equal(BlurEffectType.LinearBlur, m_page.Adjust.BlurEffect.BlurType);
                Assert.False(Named<IconToggleButton>(panel, "RadialBtn").IsChecked);
                Assert.True(Named<IconToggleButton>(panel, "TiltBtn").IsChecked);
                // From the default 57.4, a fifth of the slider's 1..255.
                Assert.Equal(108, m_page.Adjust.BlurEffect.BlurLevel);
                return Task.CompletedTask;
            });
        }

        [Fact]
        public async Task ADominantColourTappedOnKeepsItsColour_AndOffAgainDropsTheMask_ThenATapFloodsAnArea()
        {
            // Shown only after ActivateAsync below.
            var panel = await AddAsync(() => new ColorPopToolsControl(), show: false);
            var confirmBar = new List<ColorPopConfirmToolStateChangedArgs>();
            string red = await m_host.OnUi(async () =>
            {
                panel.OnColorPopConfirmToolStateChanged += (sender, e) => confirmBar.Add(e);
                await panel.ActivateAsync(m_page.ImageViewer, CancellationToken.None);
                await panel.ShowAsync();
                var colours = m_page.ViewModel.ColorPopViewModel.DominantColors;
                // Box i (1 to 5) is visible exactly when there is a dominant colour at index i -
                // 1.
                Assert.Equal(Enumerable.Range(0, 5).Select(i => i < colours.Length),
                    Enumerable.Range(1, 5).Select(i => Named<UIElement>(panel, "ColorBox" + i + "Btn").Visibility == Visibility.Visible));
                // The box of the first colour whose red is more than twice its blue. Boxes are
                // numbered from 1.
                return "ColorBox" + (Array.FindIndex(colours, c => c.R > 2 * c.B) + 1) + "Btn";
            });
            var effect = m_page.Adjust.ColorPopEffect;

            await Host("tap " + red);
            // The mask is read only once the busy flag clears.
            await Until(() => !m_page.IsBusyViewModel.IsBusy);
            // With red kept, the mask is 0 on the red left half and 255 on the blue right half.
            Assert.Equal((0, 255), await OnUi(() => (MaskAt(effect.BlendMask, 0.25, 0.5), MaskAt(effect.BlendMask, 0.75, 0.5))));
            await Host("tap " + red);
            await Until(() => !m_page.IsBusyViewModel.IsBusy);
            Assert.False(await OnUi(() => effect.HasMask));

            await Host("tap FloodBtn");
            // Flooding opens the confirm bar, reported as its first state change.
            await Until(() => confirmBar.Count == 1);
            await m_host.OnUi(async () =>
            {
                Assert.True(confirmBar[0].IsActive);
                Assert.Equal(ColorPopEditingState.Flooding, panel.EditingState);
                Assert.Equal(Visibility.Collapsed, Named<UIElement>(panel, "LayoutRoot").Visibility);
                // A tap on the blue right half, then confirm. The mask flips to 255 on the left
                // and 0 on the right, and the bar reports closed.
                await panel.ProcessTapAsync(new Point(0.75, 0.5), CancellationToken.None);
                panel.CloseColorPopTool(ColorpopClosingMode.ConfirmAndClose);
                Assert.True(effect.IsFlooded);
                Assert.Equal((255, 0), (MaskAt(effect.BlendMask, 0.25, 0.5), MaskAt(effect.BlendMask, 0.75, 0.5)));
                Assert.Equal(ColorPopEditingState.Idle, panel.EditingState);
                Assert.Equal(new[] { true, false }, confirmBar.Select(e => e.IsActive));
                Assert.Equal(Visibility.Visible, Named<UIElement>(panel, "LayoutRoot").Visibility);
            });
        }

        [Fact]
        public async Task ARedEyeTapAddsAnArea_AndATapPastTheLimitShowsTheLimitsDialog()
        {
            var panel = await AddAsync(() => new RedEyeControl(), show: false);
            var areas = m_page.Adjust.RedEyesEffect.SelectedAreas;
            await m_host.OnUi(async () =>
            {
                await panel.ActivateAsync(m_page.ImageViewer, CancellationToken.None);
                // The circle is drawn 35 px up and left of the tapped point: 100 - 35 = 65, 200 -
                // 35 = 165.
                await panel.ProcessTapAsync(new Point(100, 200), new Point(0.05, 0.1));
                Assert.Single(areas);
                var circle = Named<FrameworkElement>(panel, "RedEyeCircle");
                Assert.Equal((65.0, 165.0, 1.0), (Canvas.GetLeft(circle), Canvas.GetTop(circle), circle.Opacity));

                // Red all over the left half, a pupil is found in each area until there are sixteen.
                for (int i = 1; i < RedEyeViewModel.MaxRedEyeSelections; i++)
                {
                    // Four columns at x 0.05 to 0.35 and rows 0.2 apart from 0.1; for example, i =
                    // 5 taps (0.15, 0.3). Each pass adds one area, so the limit is reached at 16.
                    await panel.ProcessTapAsync(new Point(100, 200), new Point(0.05 + 0.1 * (i % 4), 0.1 + 0.2 * (i / 4)));
                }
                Assert.Equal(16, areas.Count);
            });

            // Not awaited yet. This tap, past the limit, waits on the dialog until OK is tapped
            // below.
            var tapping = m_host.OnUi(() => panel.ProcessTapAsync(new Point(100, 200), new Point(0.45, 0.9)));
            var deadline = DateTime.UtcNow + EditorViewModelTests.Timeout;
            string shown;
            // Asks the host what it shows until a message box appears, with no pause between asks.
            while (!(shown = await Host("show")).Contains("message box:"))
            {
                Assert.True(DateTime.UtcNow < deadline, "no dialog");
            }
            Assert.Contains("\"you can fix up to 16 eyes in one picture\"", shown);
            await Host("tap OK");
            await tapping;
            // The refused tap adds no area.
            Assert.Equal(16, areas.Count);
        }

        [Fact]
        public async Task TheAspectButtonAndAFingerMovingThePictureReachTheReframe()
        {
            var panel = await AddAsync(() => new ReframeToolsControl());
            var reframe = m_page.ViewModel.ReframeViewModel;
            await m_host.OnUi(() =>
            {
                panel.ActivateSpvModule(m_page.DrawingSurfaceBackground);
                panel.SetupOriginRatio();
                return Task.CompletedTask;
            });

            await Host("tap ReframeBtn");
            var cropped = await OnUi(() => reframe.NewRoi);
            // 400 / 1.5 = 266.7 of the picture's 300 rows, a height fraction of about 0.889.
            Assert.Equal(1.5, reframe.AspectRatioFrac);
            // 3:2 across the whole width of the 4:3 picture.
            Assert.Equal(new Size(1, 400 / 1.5 / 300), cropped.Size);

            // The picture fills the screen's width: a grid pixel is 400 / 480 of the picture's.
            await Host("drag DrawingSurfaceBackground 0 12");
            await m_host.OnUi(async () =>
            {
                Assert.True(reframe.HasRoiChanged);
                Assert.Equal(cropped.Size, reframe.NewRoi.Size);
                // 12 grid px × 400 / 480 = 10 picture px down, so the centre moves from row 150 to
                // 160 of 300.
                Assert.Equal((150 + 10) / 300.0, reframe.NewRoi.Center.Y, 6);
                // Applying the reframe crops the photo to 400 x 266.7 and clears HasRoiChanged.
                await panel.ProcessReframingAsync(() => { }, CancellationToken.None);
                Assert.Equal(new Size(400, 400 / 1.5), m_page.ViewModel.Ctx.Photo.ImageSize);
                Assert.False(reframe.HasRoiChanged);
            });
        }

        [Fact]
        public async Task APanelShowsAndHidesWithTheStoryboardsOfItsOrientation_OrHidesAtOnce_AndLetsItsViewModelGoWhenUnloaded()
        {
            var panel = await AddAsync(() => new BlurToolsControl(), show: false);
            var run = new List<string>();
            await m_host.OnUi(async () =>
            {
                foreach (var name in new[] { "ShowBlurOnLandscapeRight", "HideBlurOnLandscapeRight", "ShowBlurOnPortrait", "HideBlurOnPortrait" })
                {
                    Named<Storyboard>(panel, name).Completed += (sender, e) => run.Add(name);
                }
                var buttons = Named<UIElement>(panel, "ButtonsContainer");
                // The orientation set before showing decides which storyboards run: only the
                // LandscapeRight pair here.
                panel.ChangeOrientation(PageOrientation.LandscapeRight);

                Assert.True(await panel.ShowAsync());
                Assert.Equal((true, Visibility.Visible, Visibility.Visible), (panel.IsVisible, panel.Visibility, buttons.Visibility));
                Assert.True(await panel.HideAsync(HidingMode.HideWithAnimation));
                Assert.Equal((false, Visibility.Collapsed, Visibility.Collapsed), (panel.IsVisible, panel.Visibility, buttons.Visibility));
                Assert.Equal(new[] { "ShowBlurOnLandscapeRight", "HideBlurOnLandscapeRight" }, run);

                await panel.ShowAsync();
                Assert.True(await panel.HideAsync(HidingMode.HideWithoutAnimation));
                // Hiding at once collapses the panel but leaves its buttons visible, and runs no
                // storyboard, so the count stays at the three from before.
                Assert.Equal((false, Visibility.Collapsed, Visibility.Visible), (panel.IsVisible, panel.Visibility, buttons.Visibility));
                Assert.Equal(3, run.Count);

                // Removing the panel clears its DataContext. Adding it back gives it the page's
                // blur view model again, read on a later UI call.
                m_page.DrawingSurfaceBackground.Children.Remove(panel);
                Assert.Null(panel.DataContext);
                m_page.DrawingSurfaceBackground.Children.Add(panel);
            });
            Assert.Same(m_page.ViewModel.BlurViewModel, await OnUi(() => panel.DataContext));
        }

        [Fact]
        public async Task ARotatingPanelTurnsItsButtonsAgainstThePageAndGoesToItsEdge_OnceLoaded()
        {
            var panel = await m_host.OnUi(() =>
            {
                // Built here rather than through AddAsync, so no alignment is preset and the panel
                // places itself. The orientation is set before the panel is in the tree.
                var made = new ReframeToolsControl();
                made.ChangeOrientation(PageOrientation.LandscapeLeft);
                // Before loading, the button has no transform.
                Assert.Null(Named<UIElement>(made, "ReframeBtn").RenderTransform);
                m_page.DrawingSurfaceBackground.Children.Add(made);
                return Task.FromResult(made);
            });

            Func<(HorizontalAlignment, VerticalAlignment, double, double, double, double)> placed = () =>
            {
                var slide = (CompositeTransform)panel.RenderTransform;
                var button = (RotateTransform)Named<UIElement>(panel, "RotateBtn").RenderTransform;
                var wrap = (CompositeTransform)Named<UIElement>(panel, "RotateBtnOrientationWrap").RenderTransform;
                return (panel.HorizontalAlignment, panel.VerticalAlignment, slide.TranslateX, slide.TranslateY, button.Angle, wrap.Rotation);
            };
            // Placement is applied once the panel has loaded, so this waits for its slide
            // transform.
            await Until(() => panel.RenderTransform is CompositeTransform);
            // LandscapeLeft puts the panel at the right edge, slid by 1, with the button turned
            // 90° and its wrap -90°.
            Assert.Equal((HorizontalAlignment.Right, VerticalAlignment.Center, 1.0, 0.0, 90.0, -90.0), await OnUi(placed));

            await m_host.OnUi(() =>
            {
                panel.ChangeOrientation(PageOrientation.LandscapeRight);
                // LandscapeRight mirrors LandscapeLeft; PortraitUp sits at the bottom with no
                // rotation.
                Assert.Equal((HorizontalAlignment.Left, VerticalAlignment.Center, -1.0, 0.0, -90.0, 90.0), placed());
                panel.ChangeOrientation(PageOrientation.PortraitUp);
                Assert.Equal((HorizontalAlignment.Center, VerticalAlignment.Bottom, 0.0, 1.0, 0.0, 0.0), placed());
                return Task.CompletedTask;
            });
        }
    }
}
