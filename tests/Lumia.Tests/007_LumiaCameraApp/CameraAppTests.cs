/*
 * Runs the camera app in a hosted UI and checks it. Each test builds the app through HostedApp,
 * drives it with text commands through Send, and reads or wires up controls on the UI thread
 * through OnUi. The constructor points the process-wide PHONE_STORAGE variable at a new temporary
 * folder, and Dispose restores the earlier value and deletes that folder. Captures therefore land
 * in a camera roll owned by one test, which WrittenFile polls. The "UI" collection keeps these
 * tests from running in parallel with the other tests in that collection, which the shared
 * environment variable and window need. The slider, timer and session tests skip the host and call
 * the controls or the singleton directly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Lumia.CameraApp;
using Lumia.CameraApp.Controls;
using Lumia.CameraApp.Pages;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Lumia.Tests.Hosting;
using Xunit;

namespace Lumia.Tests.CameraApp
{
    [Collection("UI")]
    public class CameraAppTests : IDisposable
    {
        /// <summary>
        /// The "N" format gives 32 hex digits without dashes, and xUnit makes a new instance for
        /// each test, so each test gets its own folder.
        /// </summary>
        private readonly string m_storage = Path.Combine(Path.GetTempPath(), "phone-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// A field initializer runs before the constructor body, so this reads the value in place
        /// before the test replaces it. If the variable was unset this is null, and restoring null
        /// deletes the variable again.
        /// </summary>
        private readonly string m_previousStorage = Environment.GetEnvironmentVariable("PHONE_STORAGE");

        public CameraAppTests()
        {
            Environment.SetEnvironmentVariable("PHONE_STORAGE", m_storage);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("PHONE_STORAGE", m_previousStorage);
            // Deleting recursively can fail while a file is still held open. A missing folder
            // throws DirectoryNotFoundException, which is also an IOException, so a test that
            // never captured anything is covered by the same catch.
            try
            {
                Directory.Delete(m_storage, true);
            }
            catch (IOException)
            {
            }
        }

        /// <summary>
        /// The camera roll's file of that pattern once something has been written to it.
        /// </summary>
        private string WrittenFile(string pattern)
        {
            // The camera roll sits under the storage root at Pictures/Camera Roll, the same
            // sub-path the roll tests create.
            string roll = Path.Combine(m_storage, "Pictures", "Camera Roll");
            // Polls up to 200 times at 50 ms each, so it waits about 10 seconds before returning
            // null.
            for (int i = 0; i < 200; i++)
            {
                // The folder may not exist until the first capture. Files of zero length are
                // passed over, so a file that has been created but not yet written does not count.
                var file = Directory.Exists(roll) ? Directory.GetFiles(roll, pattern).FirstOrDefault(f => new FileInfo(f).Length > 0) : null;
                if (file != null)
                {
                    // Returns only the file name, which is what the name-pattern assertions match
                    // against.
                    return Path.GetFileName(file);
                }
                Thread.Sleep(50);
            }
            return null;
        }

        private static CaptureButton CaptureButtonOf(HostedApp app)
        {
            // Assumes the window content is a Frame whose page has an element named
            // "CaptureButton". Any other shape throws an InvalidCastException.
            return app.OnUi(() => (CaptureButton)((Page)((Frame)Window.Current.Content).Content).FindName("CaptureButton"));
        }

        [Fact]
        public void TheAppStartsOnTheCameraPageWithItsControls()
        {
            using (var app = new HostedApp(() => new App()))
            {
                // The `as` casts turn a missing frame or a different page type into null instead
                // of an exception, so Assert.NotNull reports the failure.
                var page = app.OnUi(() => (Window.Current.Content as Frame)?.Content) as CameraPage;
                Assert.NotNull(page);
                Assert.IsType<Viewfinder>(app.OnUi(() => page.FindName("Viewfinder")));
                Assert.IsType<CaptureButton>(app.OnUi(() => page.FindName("CaptureButton")));
                // The host's reply to "show" is expected to begin with the page's type name.
                Assert.StartsWith("CameraPage", app.Send("show"));
            }
        }

        [Fact]
        public void TheCameraKeySavesAPhotoIntoTheCameraRoll_AndTheVideoModeRecordsBetweenTwoTaps()
        {
            using (var app = new HostedApp(() => new App()))
            {
                var page = app.OnUi(() => (Page)((Frame)Window.Current.Content).Content);
                var viewfinder = app.OnUi(() => (Viewfinder)page.FindName("Viewfinder"));
                // Waits up to about 10 seconds for the viewfinder to get a preview before pressing
                // the camera key. Each check reads Preview on the UI thread.
                for (int i = 0; i < 200 && app.OnUi(() => viewfinder.Preview) == null; i++)
                {
                    Thread.Sleep(50);
                }

                app.Send("key camera");
                // Expects WP_, eight digits, three two-digit groups, an optional parenthesised
                // counter, and then .jpg.
                Assert.Matches(@"^WP_\d{8}_\d{2}_\d{2}_\d{2}(\(\d+\))?\.jpg$", WrittenFile("*.jpg"));

                // After this upward drag on the capture button, two taps 100 ms apart are expected
                // to leave an .mp4 in the roll.
                app.Send("drag CaptureButton 0 -100");
                app.Send("tap CaptureButton");
                app.Send("wait 100");
                app.Send("tap CaptureButton");
                Assert.EndsWith(".mp4", WrittenFile("*.mp4"));
            }
        }

        [Fact]
        public void ATapOnTheCaptureButtonRequestsACapture_AndAHoldStartsALongPress()
        {
            using (var app = new HostedApp(() => new App()))
            {
                var button = CaptureButtonOf(app);
                // The handlers run on the UI thread. The test thread reads these counters after
                // each Send has returned.
                int captures = 0, longPresses = 0, stops = 0;
                app.OnUi(() =>
                {
                    button.CaptureRequested += (s, e) => captures++;
                    button.LongPressStarted += (s, e) => longPresses++;
                    button.LongPressStopped += (s, e) => stops++;
                    // OnUi takes a function with a result, so the lambda returns a dummy 0.
                    return 0;
                });

                // The reply names the touch grid that received the tap. A tap on the button itself
                // lands on the middle grid and counts as one capture, not a long press.
                Assert.Contains("on TouchGridMiddle", app.Send("tap CaptureButton"));
                Assert.Equal(1, captures);
                Assert.Equal(0, longPresses);

                // A hold is both a press and a release, so it raises exactly one start and one
                // stop.
                app.Send("hold CaptureButton");
                Assert.Equal(1, longPresses);
                Assert.Equal(1, stops);

                // A later tap on a side is no end of a long press.
                Assert.Contains("on TouchGridRight", app.Send("tap TouchGridRight"));
                Assert.Equal(1, stops);
            }
        }

        [Fact]
        public void AVerticalFlickStepsOneMode_OnlyPastHalfAStep_AndNotPastTheEnds()
        {
            using (var app = new HostedApp(() => new App()))
            {
                var button = CaptureButtonOf(app);
                var changes = new List<int>();
                app.OnUi(() => { button.ModeChanged += (s, e) => changes.Add(e.NewMode); return 0; });

                // Two upward drags from the first mode leave the mode at 0.
                app.Send("drag CaptureButton 0 -100");
                Assert.Equal(0, app.OnUi(() => button.GetMode()));
                app.Send("drag CaptureButton 0 -100");
                Assert.Equal(0, app.OnUi(() => button.GetMode()));
                app.Send("drag CaptureButton 0 100");
                app.Send("drag CaptureButton 0 -20");

                Assert.Equal(1, app.OnUi(() => button.GetMode()));
                // This checks every NewMode raised across all four drags, in order.
                Assert.Equal(new[] { 0, 1 }, changes);
            }
        }

        [Fact]
        public void AHorizontalFlickTurnsTheButtonOnAndBackOff_OnlyWhenFlickable()
        {
            using (var app = new HostedApp(() => new App()))
            {
                var button = CaptureButtonOf(app);
                var flicks = new List<bool>();
                app.OnUi(() => { button.Flicked += (s, e) => flicks.Add(e.FlickedOn); return 0; });

                // The button is not horizontally flickable yet, so this drag must raise no Flicked
                // event.
                app.Send("drag CaptureButton -60 0");
                Assert.Empty(flicks);

                app.OnUi(() => { button.SetHorizontallyFlickable(true); return 0; });
                // Once flickable, a leftward drag reports FlickedOn true and the rightward drag
                // back reports false.
                app.Send("drag CaptureButton -60 0");
                app.Send("drag CaptureButton 60 0");

                Assert.Equal(new[] { true, false }, flicks);
            }
        }

        [Fact]
        public void ASideTapAnimatesToTheNeighbourMode_WithoutReplayingAnEarlierChange()
        {
            using (var app = new HostedApp(() => new App()))
            {
                var button = CaptureButtonOf(app);
                // Three modes, starting at the middle one (index 1). A tap on the right grid steps
                // to index 2.
                app.OnUi(() => { button.SetModes(new List<string> { "/a.png", "/b.png", "/c.png" }); button.SetMode(1); return 0; });
                app.Send("tap TouchGridRight");
                Assert.Equal(2, app.OnUi(() => button.GetMode()));

                // The list shrinks to two modes while the button is still at index 2. The next
                // right tap is expected to end at index 1, the last index of the new list.
                app.OnUi(() => { button.SetModes(new List<string> { "/a.png", "/b.png" }); return 0; });
                app.Send("tap TouchGridRight");
                Assert.Equal(1, app.OnUi(() => button.GetMode()));

                // The new list's icons alone are on the wheel, each moved to its place.
                var icons = app.OnUi(() => ((Canvas)button.FindName("ButtonsContainer")).Children
                    .Select(icon => ((Windows.UI.Xaml.Media.TranslateTransform)icon.RenderTransform).X).ToList());
                // Only the two icons of the new list remain in ButtonsContainer, and none is left
                // at an X offset of 0.
                Assert.Equal(2, icons.Count);
                Assert.DoesNotContain(0.0, icons);
            }
        }

        [Fact]
        public void TheCurvedSliderRoundsAndClampsItsIndex_ExceptInsideAContinuousRange()
        {
            var slider = new CurvedSlider();
            // Five labels, "L0" to "L4", each built with a null first argument and false as the
            // third.
            slider.SetLabels(Enumerable.Range(0, 5).Select(i => new UILabelData(null, "L" + i, false)).ToList());

            // The index is rounded and clamped: 2.4 shows L2, 9 clamps to the last label L4, and
            // -3 clamps to L0.
            slider.SetIndex(2.4);
            Assert.Equal("L2", slider.GetLabel().text);
            slider.SetIndex(9);
            Assert.Equal("L4", slider.GetLabel().text);
            slider.SetIndex(-3);
            Assert.Equal("L0", slider.GetLabel().text);

            // Turns on a continuous range from 1 to 3. The index 1.6 falls inside it and shows L2
            // on SliderTextLabel0 while SliderLabel1 is collapsed.
            slider.EnableContinuousRange(true, 1, 3);
            slider.SetIndex(1.6);
            Assert.Equal("L2", slider.GetLabel().text);
            Assert.Equal("L2", ((TextBlock)slider.FindName("SliderTextLabel0")).Text);
            Assert.Equal(Visibility.Collapsed, ((UIElement)slider.FindName("SliderLabel1")).Visibility);
        }

        [Fact]
        public void TheTimerShowsHoursOnlyPastAnHour_AndHundredthsWhenAsked()
        {
            var timer = new TimerControl();
            var text = (TextBlock)timer.FindName("TimerTextBlock");

            // 3725.4 s is 1 h 2 min 5.4 s, which shows as "01:02:05".
            timer.SetTime(TimeSpan.FromSeconds(3725.4));
            Assert.Equal("01:02:05", text.Text);
            // 65.5 s is under an hour, so the hours field is dropped and it shows "01:05".
            timer.SetTime(TimeSpan.FromSeconds(65.5));
            Assert.Equal("01:05", text.Text);

            // Setting DisplayHundreds re-renders the last time without another SetTime, so 65.5 s
            // becomes "01:05.50".
            timer.DisplayHundreds = true;
            Assert.Equal("01:05.50", text.Text);
        }

        [Fact]
        public void ASuspendThatStopsWaitingForACaptureLetsItsLateReleaseAndTheNextCaptureThrough()
        {
            // The tracker is a process-wide singleton, so these calls share its state with any
            // other user of it.
            var sessions = Lumia.CameraApp.Models.SessionTracker.Instance;
            sessions.AcquireSession();
            // Waits with a session still held. The test passes only if this returns after its
            // 10-unit wait instead of blocking.
            sessions.WaitSessions(10);

            // Releases the session acquired before the wait, then runs a full acquire and release.
            // The final wait must also return without throwing.
            sessions.ReleaseSession();
            sessions.AcquireSession();
            sessions.ReleaseSession();
            sessions.WaitSessions(10);
        }
    }
}
