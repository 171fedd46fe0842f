using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Lumia.CameraApp.Common;
using Lumia.CameraApp.Controls;
using Lumia.CameraApp.Models;
using Lumia.CameraApp.Utils;
using Lumia.CaptureFramework.Cameras;
using Lumia.CaptureFramework.Lenses;
using Lumia.CaptureFramework.Lenses.Photo;
using Lumia.CaptureFramework.Lenses.Video;
using Lumia.CaptureFramework.Tasks;
using Lumia.CaptureFramework.Utils;
using Windows.Foundation;
using Windows.Storage;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Navigation;

namespace Lumia.CameraApp.Pages
{
    /// <summary>
    /// The camera screen. On navigation it starts the back camera, its preview in the viewfinder and
    /// the photo lens. The capture button and the camera key capture into the camera roll; the
    /// button's wheel switches between video (below) and photo; each indicator opens the slider with
    /// its setting's values; the rich capture indicator switches the dual photo lens on and off; a
    /// tap on the viewfinder focuses there and shows the focus indicator; the roll button opens the
    /// camera roll. Camera work runs as tasks through the task runner; until the camera has started,
    /// input only changes what it will start with. Each capture needs free disk space, runs as a
    /// session, and its file is tagged as this app's. While the page shows, the screen stays on and
    /// an incoming call stops a recording; the page and its camera stay while another page shows.
    /// </summary>
    public sealed partial class CameraPage : Page, ICameraAppPage
    {
        private const int VideoMode = 0;

        private readonly ICameraTaskFactory m_tasks = new CameraTaskFactory();
        private readonly ILensFactory m_lenses = new LensFactory();
        private readonly IUiDispatcher m_dispatcher = new UiDispatcher();
        private readonly ICameraTaskRunner m_runner;
        private readonly ShutterKey m_shutterKey = new ShutterKey();
        private readonly CallMonitor m_callMonitor = new CallMonitor();
        private readonly ScreenLock m_screenLock = new ScreenLock();
        private readonly FileToucher m_fileToucher = new FileToucher();
        private readonly Dictionary<IndicatorButton, Setting> m_settings = new Dictionary<IndicatorButton, Setting>();
        private ICamera m_camera;
        private ILens m_lens;
        private bool m_recording;
        private string m_recordingPath;
        private bool m_richCapture;
        private IndicatorButton m_sliderIndicator;

        /// <summary>
        /// A setting of the pro controls: the labels of its values, the values, and its task.
        /// </summary>
        private sealed class Setting
        {
            public List<string> Labels = new List<string>();
            public List<object> Values = new List<object>();
            public Func<ICamera, object, ICameraTask> CreateTask;

            public Setting Add(string label, object value)
            {
                Labels.Add(label);
                Values.Add(value);
                return this;
            }
        }

        public CameraPage()
        {
            this.InitializeComponent();
            NavigationCacheMode = NavigationCacheMode.Required;
            m_runner = new CameraTaskRunner(m_dispatcher);
            CaptureButton.SetModes(new List<string> { "/Assets/Video.png", "/Assets/Photo.png" });
            CaptureButton.SetMode(1);
            m_shutterKey.HalfPressed += (s, e) => m_runner.Enqueue(m_tasks.CreateCameraFocusStartTask(m_camera));
            m_shutterKey.FullyPressed += (s, e) => Capture();
            m_callMonitor.CallActivated += (s, e) => m_dispatcher.Dispatch(StopRecording);
        }

        protected override async void OnNavigatedTo(NavigationEventArgs e)
        {
            m_screenLock.PreventScreenBlackout();
            m_callMonitor.Load();
            m_callMonitor.Activate();
            if (m_camera != null)
            {
                // Back from another page: the camera has kept running.
                m_shutterKey.Activate();
                return;
            }
            m_dispatcher.Activate();
            var sensors = new CameraSensorFinder();
            await sensors.ScanAsync();
            m_camera = new CameraFactory().CreateCamera();
            m_runner.Enqueue(m_tasks.CreateCameraInitTask(m_camera, sensors.BackFacingSensor.Location));
            await WaitTasksAsync();
            m_runner.Enqueue(m_tasks.CreateCameraPreviewResolutionTask(m_camera, m_camera.AvailablePreviewResolutions.Last()));
            await WaitTasksAsync();

            object preview = new PreviewControlFactory().CreatePreviewControl(m_camera.PreviewResolution, Screen.ViewSize, false);
            new PreviewConnecter().Connect(preview, m_camera.PreviewSource);
            Viewfinder.Preview = (CaptureElement)preview;
            m_runner.Enqueue(m_tasks.CreateCameraPreviewStartTask(m_camera));

            SetUpSettings();
            LoadLens(LensFor(CaptureButton.GetMode()));
            m_shutterKey.Activate();
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            m_shutterKey.Deactivate();
            StopRecording();
            m_callMonitor.Deactivate();
            m_callMonitor.Unload();
            m_screenLock.AllowScreenBlackout();
        }

        /// <summary>
        /// The app is leaving: a recording ends, and the captures under way are waited for.
        /// </summary>
        public void OnSuspending()
        {
            StopRecording();
            SessionTracker.Instance.WaitSessions();
        }

        public void OnResuming()
        {
        }

        private Task WaitTasksAsync()
        {
            return Task.Run(() => m_runner.WaitTasks());
        }

        /// <summary>
        /// The values each setting offers, within what the camera supports.
        /// </summary>
        private void SetUpSettings()
        {
            m_settings[FlashIndicator] = new Setting { CreateTask = m_tasks.CreateCameraFlashTask }.Add("auto", null).Add("on", true).Add("off", false);
            var whiteBalance = new Setting { CreateTask = m_tasks.CreateCameraWhiteBalanceTask };
            foreach (CameraWhiteBalance preset in Enum.GetValues(typeof(CameraWhiteBalance)).Cast<CameraWhiteBalance>().OrderBy(preset => (int)preset))
            {
                whiteBalance.Add(preset.ToString().ToLowerInvariant(), preset);
            }
            m_settings[WhiteBalanceIndicator] = whiteBalance;
            m_settings[FocusDistanceIndicator] = new Setting { CreateTask = m_tasks.CreateCameraFocusDistanceTask }.Add("auto", null).Add("infinity", uint.MaxValue);
            var iso = new Setting { CreateTask = m_tasks.CreateCameraIsoTask }.Add("auto", null);
            for (uint value = 100; value <= m_camera.MaxIso; value *= 2)
            {
                if (value >= m_camera.MinIso)
                {
                    iso.Add(value.ToString(), value);
                }
            }
            m_settings[IsoIndicator] = iso;
            var exposureTime = new Setting { CreateTask = m_tasks.CreateCameraExposureTimeTask }.Add("auto", null);
            for (uint microseconds = m_camera.MinExposure; microseconds <= m_camera.MaxExposure && microseconds > 0; microseconds *= 4)
            {
                exposureTime.Add("1/" + Math.Round(1000000.0 / microseconds), microseconds);
            }
            m_settings[ExposureTimeIndicator] = exposureTime;
            var compensation = new Setting { CreateTask = m_tasks.CreateCameraExposureCompTask };
            for (float value = (float)Math.Ceiling(m_camera.MinExposureCompensation); value <= m_camera.MaxExposureCompensation; value++)
            {
                compensation.Add(value.ToString("+0;-0;0"), value);
            }
            m_settings[ExposureCompensationIndicator] = compensation;

            foreach (var setting in m_settings)
            {
                setting.Key.SetLabels(Labels(setting.Value.Labels));
                // Exposure compensation starts at 0; the others at their first value.
                setting.Key.SetIndex(Math.Max(0, setting.Value.Values.IndexOf(0f)));
            }
            RichCaptureIndicator.SetLabels(Labels(new List<string> { "off", "rich" }));
        }

        private static List<UILabelData> Labels(List<string> texts)
        {
            return texts.Select(text => new UILabelData(null, text, false)).ToList();
        }

        private void LoadLens(ILens lens)
        {
            if (m_lens != null)
            {
                StopRecording();
                m_runner.Enqueue(m_tasks.CreateLensDisposeTask(m_lens));
            }
            m_lens = lens;
            var photoLens = lens as IPhotoLens;
            if (photoLens != null)
            {
                photoLens.CaptureResolution = new Resolution(m_camera.AvailablePhotoCaptureResolutions.Last());
                photoLens.FrameCaptured += OnFrameCaptured;
            }
            var dualLens = lens as IDualPhotoLens;
            if (dualLens != null)
            {
                dualLens.LowResImageSize = Screen.ViewSize;
                dualLens.CameraRollPath = KnownFolders.CameraRoll.Path;
            }
            var videoLens = lens as IVideoLens;
            if (videoLens != null)
            {
                videoLens.CaptureSettingId = m_camera.AvailableVideoCaptureSettings[0].GetHashCode();
            }
            m_runner.Enqueue(m_tasks.CreateLensInitTask(lens));
            if (dualLens != null)
            {
                m_runner.Enqueue(m_tasks.CreateLensRichCaptureModeTask(lens, true));
            }
        }

        private void OnCaptureRequested(object sender, EventArgs e)
        {
            Capture();
        }

        /// <summary>
        /// A photo, a rich capture, or the start or the stop of a recording.
        /// </summary>
        private async void Capture()
        {
            if (m_lens == null)
            {
                return;
            }
            if (m_recording)
            {
                StopRecording();
                return;
            }
            if (!StatusChecker.Instance.IsDiskSpaceSufficient())
            {
                ErrorDialogs.ShowDiskSpaceInsufficientDialog(null);
                return;
            }
            var videoLens = m_lens as IVideoLens;
            if (videoLens != null)
            {
                m_recordingPath = Path.Combine(KnownFolders.CameraRoll.Path, NewFileName(".mp4"));
                File.WriteAllBytes(m_recordingPath, new byte[0]);
                videoLens.File = await StorageFile.GetFileFromPathAsync(m_recordingPath);
                m_recording = true;
                SessionTracker.Instance.AcquireSession();
                m_runner.Enqueue(m_tasks.CreateLensCaptureStartTask(m_lens));
                return;
            }
            var dualLens = m_lens as IDualPhotoLens;
            if (dualLens != null)
            {
                // The rich capture leaves a cover, its high-res image and the archive of its frames.
                string cover = NewFileName("_Rich.jpg");
                dualLens.LowResImageFileName = cover;
                // The camera roll shows the capture from this file while it is being processed.
                dualLens.TempImageFileName = cover + ".tmp";
                dualLens.HighResImageFileName = cover.Replace(".jpg", "__highres.jpg");
                dualLens.NarFileName = Path.ChangeExtension(cover, ".nar");
                m_fileToucher.TouchLumiaCameraFileAsync(Path.Combine(KnownFolders.CameraRoll.Path, cover));
            }
            SessionTracker.Instance.AcquireSession();
            m_runner.Enqueue(m_tasks.CreateLensCaptureStartTask(m_lens));
            ReleaseSessionAfterTasks(null);
        }

        private void StopRecording()
        {
            if (!m_recording)
            {
                return;
            }
            m_recording = false;
            m_runner.Enqueue(m_tasks.CreateLensCaptureStopTask(m_lens));
            ReleaseSessionAfterTasks(m_recordingPath);
        }

        /// <summary>
        /// Ends the capture's session once the camera's tasks have run, and tags its file, if any.
        /// </summary>
        private void ReleaseSessionAfterTasks(string path)
        {
            Task.Run(async () =>
            {
                m_runner.WaitTasks();
                SessionTracker.Instance.ReleaseSession();
                if (path != null)
                {
                    await m_fileToucher.TouchLumiaCameraFileAsync(path);
                }
            });
        }

        private async void OnFrameCaptured(object sender, Lumia.CaptureFramework.Lenses.Photo.Frame frame)
        {
            byte[] data = await frame.DetachDataAsync();
            string path = Path.Combine(KnownFolders.CameraRoll.Path, NewFileName(".jpg"));
            File.WriteAllBytes(path, data);
            await m_fileToucher.TouchLumiaCameraFileAsync(path);
        }

        /// <summary>
        /// The camera roll's name for a capture made now, with the ending given; a number is added
        /// when that name is taken.
        /// </summary>
        private static string NewFileName(string ending)
        {
            DateTime now = DateTime.Now;
            int index = 0;
            string name;
            while (File.Exists(Path.Combine(KnownFolders.CameraRoll.Path, name = CameraRollFileNameParser.ConvertToFileName(now, index).Replace(".jpg", ending))))
            {
                index++;
            }
            return name;
        }

        private void OnModeChanged(object sender, CaptureButton.ModeChangedEventArgs e)
        {
            if (m_lens != null)
            {
                LoadLens(LensFor(e.NewMode));
            }
        }

        private ILens LensFor(int mode)
        {
            return mode == VideoMode ? m_lenses.CreateMonoVideoLens(m_camera)
                : m_richCapture ? (ILens)m_lenses.CreateDualPhotoLens(m_camera) : m_lenses.CreateQualityPhotoLens(m_camera);
        }

        private void OnRichCaptureTapped(object sender, TappedRoutedEventArgs e)
        {
            m_richCapture = !m_richCapture;
            RichCaptureIndicator.SetIndex(m_richCapture ? 1 : 0);
            if (m_lens is IDualPhotoLens)
            {
                m_runner.Enqueue(m_tasks.CreateLensRichCaptureModeTask(m_lens, false));
            }
            if (m_lens != null && CaptureButton.GetMode() != VideoMode)
            {
                LoadLens(LensFor(CaptureButton.GetMode()));
            }
        }

        private void OnIndicatorTapped(object sender, TappedRoutedEventArgs e)
        {
            Setting setting;
            if (!m_settings.TryGetValue((IndicatorButton)sender, out setting))
            {
                return;
            }
            m_sliderIndicator = (IndicatorButton)sender;
            Slider.SetLabels(Labels(setting.Labels));
            Slider.BringIn();
        }

        private void OnSliderIndexChanged(object sender, CurvedSlider.IndexChangedEventArgs e)
        {
            int index = (int)Math.Round(e.newIndex);
            Setting setting = m_settings[m_sliderIndicator];
            m_runner.Enqueue(setting.CreateTask(m_camera, setting.Values[index]));
            m_sliderIndicator.SetIndex(index);
        }

        private void OnViewfinderTapped(object sender, TappedRoutedEventArgs e)
        {
            if (m_lens == null)
            {
                return;
            }
            // The focus point is given as a fraction of the viewfinder.
            Point point = e.GetPosition(Viewfinder);
            FocusIndicator.ShowAt(e.GetPosition(LayoutRoot));
            m_runner.Enqueue(m_tasks.CreateCameraFocusStartTask(m_camera, new Point(point.X / Viewfinder.ActualWidth, point.Y / Viewfinder.ActualHeight)));
        }

        private void OnRollButtonClick(object sender, RoutedEventArgs e)
        {
            Frame.Navigate(typeof(CameraRollPage));
        }
    }
}
