using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using Lumia.CaptureFramework.Cameras;
using Lumia.CaptureFramework.Lenses;
using Lumia.CaptureFramework.Tasks;
using Lumia.CaptureFramework.Utils;
using Lumia.CaptureFramework.Voodoo;
using Windows.Foundation;
using Windows.Media.Capture;
using Windows.Media.Devices;
using Xunit;

namespace Lumia.Tests.CaptureFramework
{
    /// <summary>
    /// Tests in the "UI" collection never run in parallel with one another, so no two of them use
    /// the camera at once.
    /// </summary>
    [Collection("UI")]
    public class CameraTests
    {
        /// <summary>
        /// Creates a camera and initialises it on the given sensor, the back one by default. The
        /// settings and lens tests rely on getting it already initialised.
        /// </summary>
        internal static async Task<ICamera> StartCameraAsync(CameraSensorLocation location = CameraSensorLocation.Back)
        {
            ICamera camera = new CameraFactory().CreateCamera();
            await camera.InitializeAsync(location);
            return camera;
        }

        /// <summary>
        /// Runs the tasks through a runner and gives each one's Done arguments (null for one that raised none).
        /// </summary>
        internal static CameraTaskEventArgs[] RunAll(params ICameraTask[] tasks)
        {
            // One slot per task, in the order given. A slot stays null if its task never raises
            // Done.
            var results = new CameraTaskEventArgs[tasks.Length];
            using (var runner = new CameraTaskRunner(new UiDispatcher()))
            {
                for (int i = 0; i < tasks.Length; i++)
                {
                    // Each iteration gets its own copy. Otherwise every handler would share i, and
                    // a Done raised after the loop ends would write to results[tasks.Length] and
                    // throw.
                    int index = i;
                    // The handler is attached before the task is queued, so a task that finishes
                    // at once still fills its slot.
                    tasks[i].Done += (s, e) => results[index] = e;
                    runner.Enqueue(tasks[i]);
                }
                // WaitTasks runs inside the using block, so the tasks are waited for before the
                // runner is disposed.
                runner.WaitTasks();
            }
            return results;
        }

        /// <summary>
        /// Throws InvalidCastException if the camera's native device is not a MediaCapture.
        /// </summary>
        private static VideoDeviceController Controller(ICamera camera)
        {
            return ((MediaCapture)camera.NativeDevice).VideoDeviceController;
        }

        [Fact]
        public async Task TheScanFindsTheBackAndFrontSensors_AndTheBackOneIsTheDefault()
        {
            var finder = new CameraSensorFinder();
            await finder.ScanAsync();

            Assert.Equal(CameraSensorLocation.Back, finder.BackFacingSensor.Location);
            Assert.Equal(CameraSensorLocation.Front, finder.FrontFacingSensor.Location);
            Assert.Same(finder.BackFacingSensor, finder.DefaultSensor);
            Assert.False(finder.BackFacingSensor.IsExternal);
        }

        [Fact]
        public void TheInitTaskOpensTheCamera_AndThePreviewTasksStartAndStopItsPreview()
        {
            var factory = new CameraTaskFactory();
            ICamera camera = new CameraFactory().CreateCamera();
            // The init task runs on a camera that was never initialised, so StartCameraAsync isn't
            // used here.
            var init = RunAll(factory.CreateCameraInitTask(camera));
            Assert.True(init[0].Succeeded);
            Assert.True(camera.IsFrontCameraSupported);
            Assert.Contains(new Size(2592, 1936), camera.AvailablePhotoCaptureResolutions);
            Assert.Equal(new Resolution(640, 480), camera.VideoCaptureSettings.Resolution);

            var capture = (MediaCapture)camera.PreviewSource;
            Assert.True(RunAll(factory.CreateCameraPreviewStartTask(camera))[0].Succeeded);
            Assert.True(capture.IsPreviewing);
            Assert.True(RunAll(factory.CreateCameraPreviewStopTask(camera))[0].Succeeded);
            Assert.False(capture.IsPreviewing);
            Assert.True(RunAll(factory.CreateCameraDisposeTask(camera))[0].Succeeded);
        }

        [Fact]
        public async Task EachSettingTaskSetsTheCamera_AndTheCameraReportsTheValueBack()
        {
            ICamera camera = await StartCameraAsync();
            var factory = new CameraTaskFactory();
            var results = RunAll(
                factory.CreateCameraFlashTask(camera, true),
                factory.CreateCameraTorchTask(camera, true),
                factory.CreateCameraAssistLightTask(camera, true),
                factory.CreateCameraIsoTask(camera, 400u),
                factory.CreateCameraExposureTimeTask(camera, 10000u),
                factory.CreateCameraExposureCompTask(camera, 1.5f),
                factory.CreateCameraWhiteBalanceTask(camera, CameraWhiteBalance.Tungsten),
                factory.CreateCameraSceneModeTask(camera, CameraSceneMode.Night),
                factory.CreateCameraFocusDistanceTask(camera, 250u),
                factory.CreateCameraFocusStartTask(camera, new Point(0.5, 0.5)),
                factory.CreateCameraFocusLockTask(camera),
                factory.CreateCameraPreviewResolutionTask(camera, new Size(1280, 720)));

            Assert.All(results, result => Assert.True(result.Succeeded));
            var controller = Controller(camera);
            Assert.Equal(CameraFlashType.On, camera.Flash);
            Assert.True(controller.TorchControl.Enabled);
            Assert.True(controller.FlashControl.AssistantLightEnabled);
            Assert.Equal(400u, controller.IsoSpeedControl.Value);
            // The exposure time is in microseconds: 10000 µs reads back as 10 ms.
            Assert.Equal(TimeSpan.FromMilliseconds(10), controller.ExposureControl.Value);
            Assert.Equal(1.5f, controller.ExposureCompensationControl.Value);
            Assert.Equal(ColorTemperaturePreset.Tungsten, controller.WhiteBalanceControl.Preset);
            Assert.Equal(CaptureSceneMode.Night, controller.SceneModeControl.Value);
            // Setting a focus distance switches the focus control to manual.
            Assert.Equal(FocusMode.Manual, controller.FocusControl.Mode);
            Assert.Equal(250u, controller.FocusControl.Value);
            // A focus start at the centre followed by a lock leaves the camera focused.
            Assert.Equal(CameraFocusState.Focused, camera.FocusState);
            Assert.Equal(new Size(1280, 720), camera.PreviewResolution);

            // Null sets auto where a setting has one.
            results = RunAll(factory.CreateCameraFlashTask(camera, null), factory.CreateCameraIsoTask(camera, null), factory.CreateCameraFocusUnlockTask(camera));
            Assert.All(results, result => Assert.True(result.Succeeded));
            Assert.Equal(CameraFlashType.Auto, camera.Flash);
            Assert.True(controller.IsoSpeedControl.Auto);
            Assert.Equal(CameraFocusState.Lost, camera.FocusState);
        }

        [Fact]
        public async Task TasksRunBeforeTheirCameraOrLensIsInitialisedFail()
        {
            var factory = new CameraTaskFactory();
            // Starting the preview of a camera that was never initialised fails.
            var results = RunAll(factory.CreateCameraPreviewStartTask(new CameraFactory().CreateCamera()));
            Assert.False(results[0].Succeeded);

            ICamera camera = await StartCameraAsync();
            var lens = new LensFactory().CreateQuickPhotoLens(camera);
            // The same capture task fails before the lens init and succeeds after it. One failed
            // task therefore doesn't stop the runner from going on with the queue.
            results = RunAll(factory.CreateLensCaptureStartTask(lens), factory.CreateLensInitTask(lens), factory.CreateLensCaptureStartTask(lens));
            Assert.False(results[0].Succeeded);
            Assert.True(results[1].Succeeded);
            Assert.True(results[2].Succeeded);
        }

        [Fact]
        public async Task SettingsTheFrontCameraLacksFail_AndItsExposureRangesFallBack()
        {
            ICamera camera = await StartCameraAsync(CameraSensorLocation.Front);
            var factory = new CameraTaskFactory();

            Assert.False(camera.IsFlashSupported);
            // The front sensor has no flash, focus or exposure-time control. Each of these tasks
            // fails, and the flash stays off.
            var results = RunAll(factory.CreateCameraFlashTask(camera, true), factory.CreateCameraFocusStartTask(camera), factory.CreateCameraExposureTimeTask(camera, 1000u));
            Assert.All(results, result => Assert.False(result.Succeeded));
            Assert.Equal(CameraFlashType.Off, camera.Flash);
            // With no exposure range of its own, the front camera reports 1..1000 and a
            // compensation floor of -3.
            Assert.Equal(1u, camera.MinExposure);
            Assert.Equal(1000u, camera.MaxExposure);
            Assert.Equal(-3f, camera.MinExposureCompensation);
        }

        [Fact]
        public async Task TheEstimatorReportsTheCamerasIso_AndTheViewfinderRecorderSavesAVideoAndAThumbnail()
        {
            ICamera camera = await CameraTests.StartCameraAsync();
            await camera.SetIsoAsync(400);
            var estimator = new CapturePropertyEstimator();
            estimator.Open(camera);
            Assert.Equal(400u, estimator.EstimatedIso);
            estimator.Close();

            string video = Path.GetTempFileName(), thumbnail = Path.GetTempFileName();
            var recorder = new ViewfinderFrameRecorder();
            recorder.Open(camera);
            recorder.StartRecording();
            recorder.StopRecording();
            await recorder.SaveAsync(video, thumbnail, 0);
            recorder.Close();
            Assert.Equal(0xD8, File.ReadAllBytes(video)[1]);
            Assert.Equal(0xD8, File.ReadAllBytes(thumbnail)[1]);
            File.Delete(video);
            File.Delete(thumbnail);
        }

        [Fact]
        public void TheRegionOfInterestTakesItsOwnHeight()
        {
            // The private method is found by name through reflection. Renaming it or changing its
            // signature makes GetMethod return null, so the test fails at run time, not at compile
            // time.
            var getRect = typeof(Camera).GetMethod("GetRectOfInterest", BindingFlags.NonPublic | BindingFlags.Instance);
            // The last two arguments are 0.1 and 0.4: the height comes from the fourth argument
            // and is not a copy of the width.
            var rect = (Rect)getRect.Invoke(new Camera(), new object[] { 0.2, 0.3, 0.1, 0.4 });
            Assert.Equal(0.1, rect.Width);
            Assert.Equal(0.4, rect.Height);
        }
    }
}
