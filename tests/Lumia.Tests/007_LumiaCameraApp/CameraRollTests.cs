/*
 * Checks the camera roll page and its helpers against files written into a temporary camera-roll
 * folder. As in the camera tests, each test points PHONE_STORAGE at a new folder, restores it and
 * deletes the folder afterwards. Here the roll folder is also created up front. Put writes a small
 * JPEG with a chosen age, FillRoll lays out a mixed roll, and OpenRoll shows the roll page in a
 * new frame. UI checks poll with Eventually and read named TextBlocks through Text. The last tests
 * call the index mapper, file-name parser, cache and status checker directly.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Lumia.CameraApp;
using Lumia.CameraApp.Models;
using Lumia.CameraApp.Pages;
using Lumia.CameraApp.Utils;
using Lumia.MagicEdit.Pages;
using Lumia.NAR;
using Lumia.Tests.Hosting;
using StbImageWriteSharp;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Xunit;

namespace Lumia.Tests.CameraApp
{
    /// <summary>
    /// The camera roll over a camera-roll folder that each test fills: its page joins the view model
    /// to the gallery, as the app shows it.
    /// </summary>
    [Collection("UI")]
    public class CameraRollTests : IDisposable
    {
        private readonly string m_storage = Path.Combine(Path.GetTempPath(), "phone-" + Guid.NewGuid().ToString("N"));
        private readonly string m_previousStorage = Environment.GetEnvironmentVariable("PHONE_STORAGE");

        public CameraRollTests()
        {
            Environment.SetEnvironmentVariable("PHONE_STORAGE", m_storage);
            // Created here so Put can write without making directories, and so a test that adds no
            // files still opens the page on an existing folder.
            Directory.CreateDirectory(Roll);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("PHONE_STORAGE", m_previousStorage);
            try
            {
                Directory.Delete(m_storage, true);
            }
            catch (IOException)
            {
            }
        }

        private string Roll
        {
            // The same Pictures/Camera Roll sub-path the camera tests poll for captures.
            get { return Path.Combine(m_storage, "Pictures", "Camera Roll"); }
        }

        private static byte[] Jpeg()
        {
            using (var stream = new MemoryStream())
            {
                // A zeroed 32 x 24 RGB buffer at quality 90 gives a small black JPEG. Each call
                // encodes it anew, so every file holds the same bytes.
                new ImageWriter().WriteJpg(new byte[32 * 24 * 3], 32, 24, ColorComponents.RedGreenBlue, stream, 90);
                return stream.ToArray();
            }
        }

        /// <summary>
        /// A file of the camera roll, written that many minutes ago.
        /// </summary>
        private string Put(string name, int minutesAgo)
        {
            string path = Path.Combine(Roll, name);
            File.WriteAllBytes(path, Jpeg());
            // The last-write time gives each file its age. Fewer minutes ago means newer, so
            // FillRoll's ages of 4, 3, 2 and 1 order its items from oldest to newest.
            File.SetLastWriteTime(path, DateTime.Now.AddMinutes(-minutesAgo));
            return path;
        }

        /// <summary>
        /// From oldest to newest: a photo, a video, a rich capture with its high-res copy and
        /// archive, and a cinemagraph with its video.
        /// </summary>
        private void FillRoll()
        {
            Put("WP_20261201_10_00_00.jpg", 4);
            Put("WP_20261201_10_00_01.mp4", 3);
            // The rich capture's path is kept so ChangeExtension can derive its archive name,
            // turning "..._Rich.jpg" into "..._Rich.nar".
            string rich = Put("WP_20261201_10_00_02_Rich.jpg", 2);
            Put("WP_20261201_10_00_02_Rich__highres.jpg", 2);
            // The archive holds two JPEG frames, at indices 0 and 1 and tagged NoFlash and Flash.
            // Its own last-write time is left at the moment it was written.
            var nar = new NarWriter { UseCase = "MultiFrame_FnF" };
            nar.Open(Path.ChangeExtension(rich, "nar"));
            nar.AddImage(Jpeg(), 0, "NoFlash");
            nar.AddImage(Jpeg(), 1, "Flash");
            nar.Close();
            Put("WP_20261201_10_00_03_Cinemagraph.jpg", 1);
            // The cinemagraph's second file is named ".mp4.thm" but holds the same JPEG bytes.
            Put("WP_20261201_10_00_03_Cinemagraph.mp4.thm", 1);
        }

        /// <summary>
        /// The roll from a page of the app, as the roll button opens it.
        /// </summary>
        private static void OpenRoll(HostedApp app)
        {
            // Replaces the window content with a new frame. A plain Page goes first so the roll
            // page has a page behind it, which the deletion test expects to return to once the
            // roll is empty.
            app.OnUi(() =>
            {
                var frame = new Frame();
                Window.Current.Content = frame;
                frame.Navigate(typeof(Page));
                frame.Navigate(typeof(CameraRollPage));
                return 0;
            });
        }

        private static object Shown(HostedApp app)
        {
            // Returns whatever the frame currently shows, so a test can check its type.
            return app.OnUi(() => ((Frame)Window.Current.Content).Content);
        }

        private static string Text(HostedApp app, string name)
        {
            // Throws if the shown page is not a Page or has no element of that name. The polling
            // callers then fail on the timeout.
            return app.OnUi(() => ((TextBlock)((Page)((Frame)Window.Current.Content).Content).FindName(name)).Text);
        }

        private static void Eventually(Func<bool> condition, string what)
        {
            // Polls up to 200 times at 25 ms each, about 5 seconds.
            for (int i = 0; i < 200 && !condition(); i++)
            {
                Thread.Sleep(25);
            }
            // Checks the condition once more so a timeout fails with the given message.
            Assert.True(condition(), what);
        }

        [Fact]
        public void TheRollButtonOpensTheRollAtTheNewestItem_AndASwipeGoesBackThroughTheItemsWithTheirTypes()
        {
            FillRoll();
            using (var app = new HostedApp(() => new App()))
            {
                // The reply echoes the command.
                Assert.StartsWith("tap RollButton", app.Send("tap RollButton"));
                // The roll opens at the newest item. Each rightward drag of 200 on the gallery
                // goes to the next older one, from the cinemagraph down to the photo.
                foreach (string type in new[] { "Cinemagraph", "Rich", "Video", "Image" })
                {
                    Eventually(() => Text(app, "ItemType") == type, "The roll shows the " + type + " item.");
                    app.Send("drag Gallery 200 0");
                }
                // The app handles the back key itself and returns to the camera page.
                Assert.Equal("back: handled by the app", app.Send("key back"));
                Eventually(() => Shown(app) is CameraPage, "Back goes to the camera page.");
            }
        }

        [Fact]
        public void ReliveHandsEachItemToItsApp_AndARichCaptureToTheBlendEditor()
        {
            FillRoll();
            // Uses a bare Application, so OpenRoll supplies the frame and the roll page.
            using (var app = new HostedApp(() => new Application()))
            {
                OpenRoll(app);
                // Indexed by gallery position, oldest first: 0 is the photo, 1 the video, 2 the
                // rich capture, and 3 the cinemagraph. Position 2 is null because the rich capture
                // opens the blend editor instead of launching anything, which is checked after the
                // loop.
                string[] launches =
                {
                    "launch: ms-richmedia-creator:?mediaId={",
                    "launch: lumia-momenteditor:" + Path.Combine(Roll, "WP_20261201_10_00_01.mp4"),
                    null,
                    "launch: cinemagraph:Edit?FilePath=" + Path.Combine(Roll, "WP_20261201_10_00_03_Cinemagraph.nar"),
                };
                // Gallery positions count from the oldest item, while the roll opens at the
                // newest, position 3.
                foreach (int index in new[] { 3, 1, 0 })
                {
                    app.Send("select Gallery " + index);
                    // Each item must be retrieved (its type shown) before Relive is tapped.
                    Eventually(() => Text(app, "ItemType") == (index == 3 ? "Cinemagraph" : index == 1 ? "Video" : "Image"), "The item is retrieved.");
                    app.Send("tap ReliveButton");
                    // The cinemagraph's launch names the .nar path beside its JPEG, and the
                    // video's launch names the .mp4 itself.
                    Eventually(() => app.Printed.Contains(launches[index]), "Relive launches " + launches[index]);
                }

                app.Send("select Gallery 2");
                Eventually(() => Text(app, "ItemType") == "Rich", "The rich capture is retrieved.");
                app.Send("tap ReliveButton");
                // LandingPage is the blend editor's page.
                Eventually(() => Shown(app) is LandingPage, "The blend editor opens on the rich capture.");
            }
        }

        [Fact]
        public void DeletingAnItemRemovesItsSidecars_AndTheLastDeletionGoesBackToTheCamera()
        {
            Put("WP_20261201_10_00_00.jpg", 2);
            string rich = Put("WP_20261201_10_00_02_Rich.jpg", 1);
            string highRes = Put("WP_20261201_10_00_02_Rich__highres.jpg", 1);
            // This ".nar" sidecar is only a JPEG under that name. The test only needs it to be
            // deleted with the capture.
            string nar = Put("WP_20261201_10_00_02_Rich.nar", 1);
            using (var app = new HostedApp(() => new Application()))
            {
                OpenRoll(app);
                Eventually(() => Text(app, "ItemType") == "Rich", "The roll opens at the rich capture.");

                app.Send("tap DeleteButton");
                // A single tap on Delete must remove the rich JPEG, its high-res copy and its
                // archive together.
                Eventually(() => !File.Exists(rich) && !File.Exists(highRes) && !File.Exists(nar), "The capture and its sidecars are deleted.");
                // After the deletion the roll falls back to the remaining photo, and the status
                // starts with "1 of 1".
                Eventually(() => Text(app, "ItemType") == "Image" && Text(app, "GalleryStatus").StartsWith("1 of 1"), "The roll shows the photo.");

                app.Send("tap DeleteButton");
                Eventually(() => Directory.GetFiles(Roll).Length == 0, "The photo is deleted.");
                // Checks for exactly Page, not a subclass: the empty roll goes back to the first
                // page OpenRoll navigated to.
                Eventually(() => Shown(app).GetType() == typeof(Page), "An empty roll goes back to the first page.");
            }
        }

        [Fact]
        public void AnItemWhoseFileIsAlreadyGoneLeavesTheRoll_AndTheNextDeletionStillRuns()
        {
            string photo = Put("WP_20261201_10_00_00.jpg", 2);
            string gone = Put("WP_20261201_10_00_01.jpg", 1);
            using (var app = new HostedApp(() => new Application()))
            {
                OpenRoll(app);
                Eventually(() => Text(app, "GalleryStatus").StartsWith("2 of 2"), "The roll opens at the newest photo.");
                // The file is removed behind the app's back after the roll has listed it as the
                // newest item.
                File.Delete(gone);

                app.Send("tap DeleteButton");
                // The delete on the missing file drops its item, leaving one.
                Eventually(() => Text(app, "GalleryStatus").StartsWith("1 of 1"), "The roll shows the other photo.");
                app.Send("tap DeleteButton");
                // A second delete still works and removes the remaining file.
                Eventually(() => !File.Exists(photo), "The other photo is deleted.");
            }
        }

        [Fact]
        public void ShareDoesNothingWhileNoItemIsRetrieved()
        {
            using (var app = new HostedApp(() => new Application()))
            {
                OpenRoll(app);
                // No file was put, so no item is ever retrieved. The 300 ms wait gives the page
                // time to load.
                app.Send("wait 300");

                Assert.StartsWith("tap ShareButton", app.Send("tap ShareButton"));
                // A tap on Share with no retrieved item must print nothing with "share:".
                Assert.DoesNotContain("share:", app.Printed);
            }
        }

        [Fact]
        public void TheIndexMapperPlacesItemsStillProcessingByTheirTimes_InWhateverOrderTheyCome()
        {
            // Maps a second to a name such as "WP_20261201_10_00_05.jpg" for second 5.
            Func<int, string> name = second => "WP_20261201_10_00_0" + second + ".jpg";
            var mapper = new CameraRollIndexMapper();
            // The first getter lists the saved items (seconds 1, 2, 3, 5 and 6). The second lists
            // the items still processing, with ".tmp" appended and given out of order (7 then 4).
            // Placed by time, position 3 is the 4 s item, so MapIndex(3) is 6. Positions 4 and 5
            // are the 5 s and 6 s saved items at 3 and 4, and position 6 is the 7 s item at 5.
            mapper.Init(new CameraRollItemListDataGetter(new[] { 1, 2, 3, 5, 6 }.Select(name).ToArray()),
                new CameraRollItemListDataGetter(new[] { name(7) + ".tmp", name(4) + ".tmp" }));

            // Saved items keep 0-4 and the processing ones 5 (7 s) and 6 (4 s).
            Assert.Equal(new[] { 0, 1, 2, 6, 3, 4, 5 }, Enumerable.Range(0, 7).Select(mapper.MapIndex));
        }

        [Fact]
        public void ACaptureIsNamedByItsTimeAndIndex_ReadBackTheSameWhateverThePhonesCalendar()
        {
            var culture = CultureInfo.CurrentCulture;
            // th-TH's default calendar numbers years differently from the Gregorian one. A name
            // built or parsed with the current culture's calendar would therefore not read "2014".
            CultureInfo.CurrentCulture = new CultureInfo("th-TH");
            try
            {
                var time = new DateTime(2014, 1, 2, 3, 4, 5);
                string name = CameraRollFileNameParser.ConvertToFileName(time, 2);
                // The index is appended in parentheses before the extension.
                Assert.Equal("WP_20140102_03_04_05(2).jpg", name);
                Assert.Equal(time, CameraRollFileNameParser.ParseDateTime(name));
                Assert.Equal(2, CameraRollFileNameParser.ParseIndex(name));
            }
            finally
            {
                // Restored in finally because CurrentCulture stays set on the thread after the
                // test.
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void TheCacheKeepsTheMostRecentlyUsedValues_AndDropsAValueWhereverItIs()
        {
            // Capacity 2. Reading key 1 makes key 2 the least recently used, so adding key 3
            // evicts 2 and keeps 1.
            var cache = new Cache<int, string>(2);
            cache.Add(1, "a");
            cache.Add(2, "b");
            Assert.Equal("a", cache.Get(1));
            cache.Add(3, "c");

            Assert.Null(cache.Get(2));
            Assert.Equal("a", cache.Get(1));
            // Removes by value, not by key: dropping "c" empties key 3.
            cache.Remove("c");
            Assert.Null(cache.Get(3));
        }

        [Fact]
        public void TheStatusCheckerWantsAFolderWithRoom_AndMoreBatteryForLongerRecordings()
        {
            var checker = StatusChecker.Instance;
            // The temp folder has room. An empty path reports false instead of throwing.
            Assert.True(checker.IsDiskSpaceSufficient(Path.GetTempPath()));
            Assert.False(checker.IsDiskSpaceSufficient(string.Empty));

            // As the second argument rises from 10 to 11, the smallest first argument that passes
            // rises from 5 to 7.
            Assert.True(checker.IsBatteryLevelSufficient(5, 10));
            Assert.False(checker.IsBatteryLevelSufficient(4, 10));
            Assert.False(checker.IsBatteryLevelSufficient(6, 11));
            Assert.True(checker.IsBatteryLevelSufficient(7, 11));
        }
    }
}
