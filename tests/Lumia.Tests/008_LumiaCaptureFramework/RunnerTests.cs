using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Lumia.CaptureFramework.Cameras;
using Lumia.CaptureFramework.Tasks;
using Lumia.CaptureFramework.Utils;
using Lumia.Tests.Hosting;
using Windows.UI.Xaml;
using Xunit;

namespace Lumia.Tests.CaptureFramework
{
    [Collection("UI")]
    public class RunnerTests
    {
        [Fact]
        public async Task ALaterMergeableTaskSupersedesAWaitingOne_AndCancelledTasksNeverRun()
        {
            ICamera camera = await CameraTests.StartCameraAsync();
            var factory = new CameraTaskFactory();
            var done = new List<ICameraTask>();
            // Not in a using block: the runner is reused for both halves and disposed at the end.
            var runner = new CameraTaskRunner(new UiDispatcher());
            // Two tasks of the same kind. The later one may replace the earlier while both are
            // waiting.
            ICameraTask iso100 = factory.CreateCameraIsoTask(camera, 100u), iso800 = factory.CreateCameraIsoTask(camera, 800u);
            ICameraTask flash = factory.CreateCameraFlashTask(camera, true);
            foreach (ICameraTask task in new[] { iso100, iso800, flash })
            {
                // The sender is the task. The list is locked because Done may be raised off the
                // test's thread.
                task.Done += (s, e) => { lock (done) done.Add((ICameraTask)s); };
            }

            // The delay task holds the queue, and raises no Done of its own.
            runner.Enqueue(factory.CreateCameraDelayTask(camera, 200));
            // Both ISO tasks wait behind the 200 ms delay, so iso800 replaces iso100. iso100's
            // Done is never raised and its value is never set.
            runner.Enqueue(iso100);
            runner.Enqueue(iso800);
            runner.WaitTasks();
            Assert.Equal(new[] { iso800 }, done);
            Assert.Equal(800u, ((Windows.Media.Capture.MediaCapture)camera.NativeDevice).VideoDeviceController.IsoSpeedControl.Value);

            runner.Enqueue(factory.CreateCameraDelayTask(camera, 200));
            runner.Enqueue(flash);
            // Cancelling happens while flash still waits behind the delay. Flash never runs and
            // never raises Done, so the flash stays off.
            runner.CancelTasks();
            runner.WaitTasks();
            Assert.Equal(new[] { iso800 }, done);
            Assert.Equal(CameraFlashType.Off, camera.Flash);
            runner.Dispose();
        }
    }

    [Collection("UI")]
    public class UiTaskTests
    {
        private sealed class EmptyApp : Application
        {
        }

        /// <summary>
        /// A UI task with no camera (the base gets null) that records the thread it ran on.
        /// </summary>
        private sealed class UiTask : CameraTask
        {
            public UiTask()
                : base(null)
            {
                IsUiTask = true;
            }

            public Thread RanOn { get; private set; }

            public override Task RunAsync()
            {
                RanOn = Thread.CurrentThread;
                OnDone(true);
                return Task.CompletedTask;
            }
        }

        [Fact]
        public void AUiTaskRunsOnTheUiThread_OnceTheDispatcherIsActive()
        {
            using (var app = new HostedApp(() => new EmptyApp()))
            {
                var dispatcher = new UiDispatcher();
                var runner = new CameraTaskRunner(dispatcher);
                var task = new UiTask();
                runner.Enqueue(task);
                // Gives the runner 50 ms. The task must not have run while the dispatcher is
                // inactive.
                Thread.Sleep(50);
                Assert.Null(task.RanOn);

                // Activate is called on the UI thread. The 0 is there only because OnUi takes a
                // function with a result.
                app.OnUi(() => { dispatcher.Activate(); return 0; });
                runner.WaitTasks();
                // The task ran on the same thread as the host's UI callbacks.
                Assert.Same(app.OnUi(() => Thread.CurrentThread), task.RanOn);
            }
        }
    }
}
