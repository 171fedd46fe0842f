using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Lumia.CaptureFramework.Cameras;
using Lumia.CaptureFramework.Lenses;
using Lumia.CaptureFramework.Lenses.Photo;
using Lumia.CaptureFramework.Lenses.Video;
using Lumia.CaptureFramework.Tasks;
using Lumia.NAR;
using Windows.Foundation;
using Windows.Storage;
using Xunit;

namespace Lumia.Tests.CaptureFramework
{
    /// <summary>
    /// Tests in the "UI" collection never run in parallel with one another.
    /// </summary>
    [Collection("UI")]
    public class LensTests
    {
        /// <summary>
        /// Upper bound for waiting on an event raised by a lens; see Within.
        /// </summary>
        private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(20);

        private static string TempFolder()
        {
            // A new folder per call, named with a 32-digit hex GUID, so tests don't share files.
            string folder = Path.Combine(Path.GetTempPath(), "capture-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>
        /// Fails the test if the source isn't completed within Timeout. Result doesn't block,
        /// because the task has already finished.
        /// </summary>
        private static async Task<T> Within<T>(TaskCompletionSource<T> done)
        {
            Assert.Same(done.Task, await Task.WhenAny(done.Task, Task.Delay(Timeout)));
            return done.Task.Result;
        }

        private static bool IsJpeg(byte[] data)
        {
            // A JPEG starts with the start-of-image marker FF D8. At least three bytes are
            // required.
            return data.Length > 2 && data[0] == 0xFF && data[1] == 0xD8;
        }

        [Fact]
        public async Task TheQuickLensCapturesAJpegFrame()
        {
            ICamera camera = await CameraTests.StartCameraAsync();
            IPhotoLens lens = new LensFactory().CreateQuickPhotoLens(camera);
            var frames = new List<Frame>();
            lens.FrameCaptured += (s, frame) => frames.Add(frame);

            await lens.InitializeAsync();
            await lens.StartCapturingAsync();

            // Exactly one frame must have been raised by the time StartCapturingAsync returns, and
            // it is 640 wide.
            Assert.Equal(640u, frames.Single().Width);
            Assert.True(IsJpeg(await frames[0].DetachDataAsync()));
            await lens.UnloadAsync();
            lens.Dispose();
        }

        [Fact]
        public async Task TheQualityLensCapturesAtItsResolution_WithAThumbnail()
        {
            ICamera camera = await CameraTests.StartCameraAsync();
            IPhotoLens lens = new LensFactory().CreateQualityPhotoLens(camera);
            // Set before InitializeAsync. After the capture, the camera's photo capture resolution
            // reflects it.
            lens.CaptureResolution = new Resolution(1280, 960);
            lens.ThumbnailCaptureEnabled = true;
            Frame frame = null, thumbnail = null;
            lens.FrameCaptured += (s, f) => frame = f;
            lens.ThumbnailCaptured += (s, f) => thumbnail = f;

            await lens.InitializeAsync();
            await lens.StartCapturingAsync();

            Assert.Equal(new Size(1280, 960), camera.PhotoCaptureResolution);
            Assert.Equal(960u, frame.Height);
            Assert.True(IsJpeg(await frame.DetachDataAsync()));
            // The thumbnail is 640 wide, half the width of the 1280 frame.
            Assert.Equal(640u, thumbnail.Width);
            lens.Dispose();
        }

        [Fact]
        public async Task TheBurstLensCapturesTenIndexedFramesWithThumbnails_ThenStops()
        {
            ICamera camera = await CameraTests.StartCameraAsync();
            IPhotoLens lens = new LensFactory().CreateBurstLens(camera);
            lens.CaptureResolution = new Resolution(640, 480);
            var indexes = new List<uint>();
            int thumbnails = 0;
            var stopped = new TaskCompletionSource<bool>();
            // Locked, since FrameCaptured may be raised off the test's thread while the burst
            // runs.
            lens.FrameCaptured += (s, f) => { lock (indexes) indexes.Add(f.Index); };
            // Only thumbnails that carry a stream are counted.
            lens.ThumbnailCaptured += (s, f) => { if (f.Stream != null) thumbnails++; };
            lens.CaptureStopped += (s, e) => stopped.TrySetResult(true);

            await lens.InitializeAsync();
            await lens.StartCapturingAsync();
            // The burst stops on its own; CaptureStopped is awaited for at most Timeout.
            await Within(stopped);

            // Ten frames, indexed 0 to 9 in the order they were raised.
            Assert.Equal(Enumerable.Range(0, 10).Select(i => (uint)i), indexes);
            Assert.Equal(10, thumbnails);
            await lens.UnloadAsync();
            lens.Dispose();
        }

        [Fact]
        public async Task TheDualLensWithRichCaptureLeavesTheCoverTheHighResImageAndTheArchiveOfTheFrames()
        {
            string folder = TempFolder();
            ICamera camera = await CameraTests.StartCameraAsync();
            IDualPhotoLens lens = new LensFactory().CreateDualPhotoLens(camera);
            lens.CaptureResolution = new Resolution(640, 480);
            // A bound, not an exact size. The 640 x 480 capture keeps its 4:3 aspect, so the cover
            // comes out 320 x 240.
            lens.LowResImageSize = new Size(320, 320);
            lens.CameraRollPath = folder;
            lens.LowResImageFileName = "WP_1.jpg";
            lens.HighResImageFileName = "WP_1__highres.jpg";
            lens.NarFileName = "WP_1.nar";
            int covers = 0;
            var stopped = new TaskCompletionSource<bool>();
            lens.LowResImageSaved += (s, e) => covers++;
            lens.CaptureStopped += (s, e) => stopped.TrySetResult(true);

            await lens.InitializeAsync();
            // Rich capture is switched on through a task after the lens is initialised and before
            // capture starts.
            Assert.True(CameraTests.RunAll(new CameraTaskFactory().CreateLensRichCaptureModeTask(lens, true))[0].Succeeded);
            await lens.StartCapturingAsync();
            await Within(stopped);

            Assert.Equal(1, covers);
            var cover = StbImageSharp.ImageInfo.FromStream(File.OpenRead(Path.Combine(folder, "WP_1.jpg"))).Value;
            Assert.Equal(320, cover.Width);
            Assert.Equal(240, cover.Height);
            var highRes = StbImageSharp.ImageInfo.FromStream(File.OpenRead(Path.Combine(folder, "WP_1__highres.jpg"))).Value;
            Assert.Equal(640, highRes.Width);
            using (var reader = new NarReader())
            {
                reader.Open(Path.Combine(folder, "WP_1.nar"));
                Assert.Equal("MultiFrame_GoodLight", reader.UseCase);
                // The archive holds three frames, each a JPEG.
                Assert.Equal(3, reader.LoadImages().Count(IsJpeg));
            }
            Assert.Equal(1u, lens.CaptureSlotStatus.Available);
            await lens.UnloadAsync();
            lens.Dispose();
            Directory.Delete(folder, true);
        }

        [Fact]
        public async Task BothVideoLensesRecordIntoTheirFile_FromStartToStop()
        {
            string folder = TempFolder();
            ICamera camera = await CameraTests.StartCameraAsync();
            var factory = new LensFactory();
            foreach (IVideoLens lens in new[] { factory.CreateMonoVideoLens(camera), factory.CreateStereoVideoLens(camera) })
            {
                string path = Path.Combine(folder, lens.GetType().Name + ".mp4");
                // StorageFile.GetFileFromPathAsync needs an existing file, so an empty one is
                // written first.
                File.WriteAllBytes(path, new byte[0]);
                lens.File = await StorageFile.GetFileFromPathAsync(path);
                // The setting is picked by its hash code. The second setting gives 1280 x 720, as
                // asserted after init.
                lens.CaptureSettingId = camera.AvailableVideoCaptureSettings[1].GetHashCode();
                // Reset for each lens, so each lens must raise CaptureStopped exactly once.
                int stops = 0;
                lens.CaptureStopped += (s, e) => stops++;

                await lens.InitializeAsync();
                Assert.Equal(new Resolution(1280, 720), lens.CaptureResolution);
                await lens.StartCapturingAsync();
                // Records for about 100 ms before stopping.
                await Task.Delay(100);
                await lens.StopCapturingAsync();

                Assert.Equal(1, stops);
                Assert.True(IsJpeg(File.ReadAllBytes(path)));
                lens.Dispose();
            }
            Directory.Delete(folder, true);
        }
    }
}
