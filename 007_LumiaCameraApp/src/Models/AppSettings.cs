using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text.Json;
using Lumia.CameraApp.Controls;
using Lumia.CaptureFramework.Lenses.Photo;
using Windows.Storage;

namespace Lumia.CameraApp.Models
{
    /// <summary>
    /// The app's local settings, kept across runs in a file of the app's local folder. A setting
    /// never set reads as its type's default; the camera roll's last index as -1, none.
    /// </summary>
    public sealed class AppSettings : IAppSettings
    {
        private const string FileName = "AppSettings.json";

        private static readonly object s_lock = new object();
        private static AppSettings s_instance;

        /// <summary>
        /// Values stay as raw JSON and are converted to the property's type on each read.
        /// </summary>
        private readonly Dictionary<string, JsonElement> m_values;

        private AppSettings()
        {
            // The file is read only once, here; changes made to it afterwards by anything other
            // than this instance are not seen.
            m_values = File.Exists(FilePath)
                ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath))
                : new Dictionary<string, JsonElement>();
        }

        private static string FilePath
        {
            get { return Path.Combine(ApplicationData.Current.LocalFolder.Path, FileName); }
        }

        public static AppSettings Instance
        {
            get
            {
                lock (s_lock)
                {
                    // Created under the lock so that two first callers cannot each load the file
                    // and hold separate dictionaries.
                    return s_instance ?? (s_instance = new AppSettings());
                }
            }
        }

        public bool IsFrontCameraSupported { get { return Get<bool>(); } set { Set(value); } }
        public bool IsFrontCameraActivated { get { return Get<bool>(); } set { Set(value); } }
        public bool IsFlashSupported { get { return Get<bool>(); } set { Set(value); } }
        public bool IsFocusSupported { get { return Get<bool>(); } set { Set(value); } }
        public bool IsDualCaptureSupported { get { return Get<bool>(); } set { Set(value); } }
        public bool IsDNGCaptureSupported { get { return Get<bool>(); } set { Set(value); } }
        public bool IsRichCaptureModeSupported { get { return Get<bool>(); } set { Set(value); } }
        public bool Is16By9PhotoCaptureSupported { get { return Get<bool>(); } set { Set(value); } }
        public bool Is16By9PhotoCaptureEnabled { get { return Get<bool>(); } set { Set(value); } }
        public bool IsVideoCaptureSupported { get { return Get<bool>(); } set { Set(value); } }
        public bool IsVideoSettingsSelectionAllowed { get { return Get<bool>(); } set { Set(value); } }
        public int FrontCameraVideoCaptureSetting { get { return Get<int>(); } set { Set(value); } }
        public int MainCameraVideoCaptureSetting { get { return Get<int>(); } set { Set(value); } }
        public int CurrentCameraVideoCaptureSetting { get { return Get<int>(); } set { Set(value); } }
        public int DefaultCameraVideoCaptureSetting { get { return Get<int>(); } set { Set(value); } }
        /// <summary>
        /// Each read deserializes a new list, so changing the returned list stores nothing; assign
        /// the list back to persist it.
        /// </summary>
        public List<VideoControlSetting> CameraVideoSettingsList { get { return Get<List<VideoControlSetting>>(); } set { Set(value); } }
        public bool IsVoodooEnabled { get { return Get<bool>(); } set { Set(value); } }
        public bool IsBackupPhotoCapture { get { return Get<bool>(); } set { Set(value); } }
        public int PhotoFlash { get { return Get<int>(); } set { Set(value); } }
        public int FocusAssistLight { get { return Get<int>(); } set { Set(value); } }
        public int FramingGrid { get { return Get<int>(); } set { Set(value); } }
        public int ActiveLens { get { return Get<int>(); } set { Set(value); } }
        public int SurroundVideoMode { get { return Get<int>(); } set { Set(value); } }
        /// <summary>
        /// Reads null until a time stamp has been stored.
        /// </summary>
        public DateTimeOffset? LastFileTimeStampInCameraRoll { get { return Get<DateTimeOffset?>(); } set { Set(value); } }
        public ControlMode EnsoControlMode { get { return Get<ControlMode>(); } set { Set(value); } }
        public AutoValue WhiteBalance { get { return Get<AutoValue>(); } set { Set(value); } }
        public AutoValue ManualFocus { get { return Get<AutoValue>(); } set { Set(value); } }
        public AutoValue PhotoIso { get { return Get<AutoValue>(); } set { Set(value); } }
        public AutoValue PhotoExposureTime { get { return Get<AutoValue>(); } set { Set(value); } }
        public double PhotoExposureCompensation { get { return Get<double>(); } set { Set(value); } }
        public bool VideoTorchActivity { get { return Get<bool>(); } set { Set(value); } }
        public bool IsRichCaptureModeActivated { get { return Get<bool>(); } set { Set(value); } }
        public bool IsSurroundVideoSupported { get { return Get<bool>(); } set { Set(value); } }
        public PhotoCaptureResolutions PhotoCaptureResolutions { get { return Get<PhotoCaptureResolutions>(); } set { Set(value); } }
        public MomentCapture MomentCaptureMode { get { return Get<MomentCapture>(); } set { Set(value); } }
        public bool IsFirstTimeLaunch { get { return Get<bool>(); } set { Set(value); } }
        public DateTime AppLaunchTime { get { return Get<DateTime>(); } set { Set(value); } }
        /// <summary>
        /// -1 stands for no index when the setting was never stored.
        /// </summary>
        public int CameraRollLastIndex { get { return Get<int>(-1); } set { Set(value); } }
        public bool IsAppRunningAboveLock { get { return Get<bool>(); } set { Set(value); } }
        public string CameraRollPath { get { return Get<string>(); } set { Set(value); } }
        public bool IsLockedScreenSession { get { return Get<bool>(); } set { Set(value); } }
        public bool HasCaptured { get { return Get<bool>(); } set { Set(value); } }
        public bool IsDefaultCameraSet { get { return Get<bool>(); } set { Set(value); } }
        public PhotoCaptureMode PhotoCaptureMode { get { return Get<PhotoCaptureMode>(); } set { Set(value); } }
        public PhotoCaptureMode DefaultPhotoCaptureMode { get { return Get<PhotoCaptureMode>(); } set { Set(value); } }
        /// <summary>
        /// The key is the calling property's name, filled in by CallerMemberName, so renaming a
        /// property leaves its stored value unread under the old name. A key not yet stored returns
        /// defaultValue without writing it.
        /// </summary>
        private T Get<T>(T defaultValue = default(T), [CallerMemberName] string name = null)
        {
            // Get and Set share this lock, so a read never sees the dictionary mid-update.
            lock (m_values)
            {
                JsonElement value;
                return m_values.TryGetValue(name, out value) ? value.Deserialize<T>() : defaultValue;
            }
        }

        /// <summary>
        /// Stores the value and writes all the settings to the file.
        /// </summary>
        private void Set<T>(T value, [CallerMemberName] string name = null)
        {
            lock (m_values)
            {
                // The in-memory value is replaced before the file write, so if the write throws,
                // this run still sees the new value but the next run reads the old file.
                m_values[name] = JsonSerializer.SerializeToElement(value);
                // Every set rewrites the whole file while holding the lock, so each change costs
                // one full serialize and write.
                File.WriteAllText(FilePath, JsonSerializer.Serialize(m_values));
            }
        }
    }
}
