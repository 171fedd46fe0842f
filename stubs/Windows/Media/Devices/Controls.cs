// Stand-in for the Windows Runtime camera controls (Windows.Media.Devices, .Core): each keeps what is set and reports it back.
using System;
using System.Collections.Generic;
using System.Linq;
using Windows.Foundation;
using Windows.Media.MediaProperties;

namespace Windows.Media.Devices
{
    public sealed class FlashControl
    {
        private bool m_enabled;
        private bool m_auto;
        private bool m_assistantLight;

        internal FlashControl(bool supported)
        {
            Supported = supported;
        }

        public bool Supported { get; }

        public bool Enabled
        {
            get { return m_enabled; }
            set { Operation.Require(Supported, "flash"); m_enabled = value; }
        }

        public bool Auto
        {
            get { return m_auto; }
            set { Operation.Require(Supported, "flash"); m_auto = value; }
        }

        public bool AssistantLightEnabled
        {
            get { return m_assistantLight; }
            set { Operation.Require(Supported, "assistant light"); m_assistantLight = value; }
        }
    }

    public sealed class TorchControl
    {
        private bool m_enabled;

        internal TorchControl(bool supported)
        {
            Supported = supported;
        }

        public bool Supported { get; }

        public bool Enabled
        {
            get { return m_enabled; }
            set { Operation.Require(Supported, "torch"); m_enabled = value; }
        }
    }

    public enum MediaCaptureFocusState
    {
        Uninitialized,
        Lost,
        Searching,
        Focused,
        Failed,
    }

    public enum FocusMode
    {
        Auto,
        Single,
        Continuous,
        Manual,
    }

    public enum AutoFocusRange
    {
        FullRange,
    }

    public enum ManualFocusDistance
    {
        Infinity,
    }

    public sealed class FocusSettings
    {
        public AutoFocusRange? AutoFocusRange { get; set; }

        public FocusMode Mode { get; set; }

        public ManualFocusDistance? Distance { get; set; }

        public uint? Value { get; set; }
    }

    /// <summary>
    /// Focusing completes at once; the state goes to Focused, and to Lost when unlocked.
    /// </summary>
    public sealed class FocusControl
    {
        internal FocusControl(bool supported)
        {
            Supported = supported;
        }

        internal event Action Changed;

        public bool Supported { get; }

        public bool FocusChangedSupported
        {
            get { return Supported; }
        }

        public MediaCaptureFocusState FocusState { get; private set; }

        public FocusMode Mode { get; private set; }

        public uint Value { get; private set; }

        public ManualFocusDistance? Distance { get; private set; }

        public void Configure(FocusSettings settings)
        {
            Operation.Require(Supported, "focus control");
            Mode = settings.Mode;
            Value = settings.Value ?? 0;
            Distance = settings.Distance;
        }

        public IAsyncAction FocusAsync()
        {
            return Operation.Run(() => SetState(MediaCaptureFocusState.Focused));
        }

        public IAsyncAction LockAsync()
        {
            return Operation.Run(() => SetState(MediaCaptureFocusState.Focused));
        }

        public IAsyncAction UnlockAsync()
        {
            return Operation.Run(() => SetState(MediaCaptureFocusState.Lost));
        }

        private void SetState(MediaCaptureFocusState state)
        {
            Operation.Require(Supported, "focus control");
            FocusState = state;
            Changed?.Invoke();
        }
    }

    public enum RegionOfInterestType
    {
        Unknown,
    }

    public sealed class RegionOfInterest
    {
        public RegionOfInterestType Type { get; set; }

        public bool BoundsNormalized { get; set; }

        public Rect Bounds { get; set; }

        public bool AutoFocusEnabled { get; set; }

        public bool AutoExposureEnabled { get; set; }

        public uint Weight { get; set; }
    }

    public sealed class RegionsOfInterestControl
    {
        internal RegionsOfInterestControl(bool supported)
        {
            AutoFocusSupported = supported;
        }

        public bool AutoFocusSupported { get; }

        internal IReadOnlyList<RegionOfInterest> Regions { get; private set; } = new RegionOfInterest[0];

        public IAsyncAction SetRegionsAsync(IEnumerable<RegionOfInterest> regions)
        {
            return Operation.Run(() =>
            {
                Operation.Require(AutoFocusSupported, "focus regions");
                Regions = regions.ToList();
            });
        }

        public IAsyncAction ClearRegionsAsync()
        {
            return Operation.Run(() => { Regions = new RegionOfInterest[0]; });
        }
    }

    public sealed class ZoomControl
    {
        private float m_value = 1;

        internal ZoomControl(float max)
        {
            Max = max;
        }

        public float Min
        {
            get { return 1; }
        }

        public float Max { get; }

        public float Step
        {
            // Min and Step are fixed here, whereas Windows Runtime reports the zoom range and step
            // the camera offers.
            get { return 0.1f; }
        }

        public float Value
        {
            get { return m_value; }
            set
            {
                if (value < Min || value > Max)
                {
                    throw new ArgumentOutOfRangeException(nameof(value));
                }
                m_value = value;
            }
        }
    }

    /// <summary>
    /// In auto mode the value reads 100.
    /// </summary>
    public sealed class IsoSpeedControl
    {
        internal IsoSpeedControl()
        {
        }

        public uint Min
        {
            // The ISO range is fixed at 100 to 3200 here, whereas Windows Runtime reports the
            // range the camera offers.
            get { return 100; }
        }

        public uint Max
        {
            get { return 3200; }
        }

        public bool Auto { get; private set; } = true;

        public uint Value { get; private set; } = 100;

        public IAsyncAction SetAutoAsync()
        {
            return Operation.Run(() =>
            {
                Auto = true;
                Value = 100;
            });
        }

        public IAsyncAction SetValueAsync(uint isoSpeed)
        {
            return Operation.Run(() =>
            {
                if (isoSpeed < Min || isoSpeed > Max)
                {
                    throw new ArgumentOutOfRangeException(nameof(isoSpeed));
                }
                Auto = false;
                Value = isoSpeed;
            });
        }
    }

    /// <summary>
    /// From 100 µs to 4 s; in auto mode the value reads 1/30 s.
    /// </summary>
    public sealed class ExposureControl
    {
        private static readonly TimeSpan AutoValue = TimeSpan.FromTicks(333333);

        internal ExposureControl(bool supported)
        {
            Supported = supported;
        }

        public bool Supported { get; }

        public TimeSpan Min
        {
            get { return TimeSpan.FromTicks(1000); }
        }

        public TimeSpan Max
        {
            get { return TimeSpan.FromSeconds(4); }
        }

        public bool Auto { get; private set; } = true;

        public TimeSpan Value { get; private set; } = AutoValue;

        public IAsyncAction SetAutoAsync(bool value)
        {
            return Operation.Run(() =>
            {
                Operation.Require(Supported, "exposure control");
                Auto = value;
                if (value)
                {
                    Value = AutoValue;
                }
            });
        }

        public IAsyncAction SetValueAsync(TimeSpan shutterDuration)
        {
            return Operation.Run(() =>
            {
                Operation.Require(Supported, "exposure control");
                if (shutterDuration < Min || shutterDuration > Max)
                {
                    throw new ArgumentOutOfRangeException(nameof(shutterDuration));
                }
                Auto = false;
                Value = shutterDuration;
            });
        }
    }

    public sealed class ExposureCompensationControl
    {
        internal ExposureCompensationControl(bool supported)
        {
            Supported = supported;
        }

        public bool Supported { get; }

        public float Min
        {
            get { return -2; }
        }

        public float Max
        {
            get { return 2; }
        }

        public float Value { get; private set; }

        public IAsyncAction SetValueAsync(float value)
        {
            return Operation.Run(() =>
            {
                Operation.Require(Supported, "exposure compensation");
                if (value < Min || value > Max)
                {
                    throw new ArgumentOutOfRangeException(nameof(value));
                }
                Value = value;
            });
        }
    }

    public enum CaptureSceneMode
    {
        Auto,
        Sport,
        Night,
    }

    public sealed class SceneModeControl
    {
        internal SceneModeControl()
        {
        }

        public CaptureSceneMode Value { get; private set; }

        public IAsyncAction SetValueAsync(CaptureSceneMode sceneMode)
        {
            return Operation.Run(() => { Value = sceneMode; });
        }
    }

    public enum ColorTemperaturePreset
    {
        Auto,
        Cloudy,
        Daylight,
        Fluorescent,
        Tungsten,
    }

    public sealed class WhiteBalanceControl
    {
        internal WhiteBalanceControl()
        {
        }

        public ColorTemperaturePreset Preset { get; private set; }

        public IAsyncAction SetPresetAsync(ColorTemperaturePreset preset)
        {
            return Operation.Run(() => { Preset = preset; });
        }
    }

    public sealed class PhotoConfirmationControl
    {
        internal PhotoConfirmationControl()
        {
        }

        public bool Supported
        {
            // Always true here, whereas Windows Runtime reports whether the camera supports photo
            // confirmation.
            get { return true; }
        }

        public bool Enabled { get; set; }
    }

    public sealed class LowLagPhotoSequenceControl
    {
        internal LowLagPhotoSequenceControl()
        {
        }

        public float MaxPhotosPerSecond
        {
            // A fixed 30 here, whereas Windows Runtime reports the highest rate this camera can
            // reach.
            get { return 30; }
        }

        public float PhotosPerSecondLimit { get; set; }

        public bool ThumbnailEnabled { get; set; }

        public MediaThumbnailFormat ThumbnailFormat { get; set; }

        public uint DesiredThumbnailSize { get; set; }
    }
}

namespace Windows.Media.Devices.Core
{
    public sealed class FrameController
    {
        public bool? PhotoConfirmationEnabled { get; set; }
    }

    public sealed class VariablePhotoSequenceController
    {
        internal VariablePhotoSequenceController()
        {
        }

        public IList<FrameController> DesiredFrameControllers { get; } = new List<FrameController>();
    }
}
