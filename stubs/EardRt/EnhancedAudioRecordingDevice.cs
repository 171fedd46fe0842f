// Stand-in for the program's enhanced audio recording device (EardRt): a phone with no microphone, whose recordings are silence.
using System;
using System.Diagnostics;
using MuxerRt;

namespace EardRt
{
    [Flags]
    public enum DeviceType
    {
        DeviceSpecific = 0,
        Builtin = 1,
        Surround = 2,
    }

    [Flags]
    public enum EncodingType
    {
        EncodingSpecific = 0,
        Stereo = 1,
        SurroundStereo = 2,
        SurroundAcc = 4,
        EncodingAll = 7,
    }

    public enum RecordingOrientationType
    {
        Clockwise0,
        Clockwise90,
        Clockwise180,
    }

    public enum LowFrequencyPresetType
    {
        LowFrequencyPresetNone,
    }

    /// <summary>
    /// Built-in stereo only, with no low-frequency preset or directional capture. When stopped, it hands its
    /// muxer track the silence of the time it recorded: 16-bit stereo PCM at 48 kHz, all zeros.
    /// </summary>
    public sealed class EnhancedAudioRecordingDevice : IDisposable
    {
        private const int E_FAIL = unchecked((int)0x80004005);
        private const int SampleRate = 48000;
        private const int BytesPerFrame = 4;

        private readonly Stopwatch m_clock = new Stopwatch();
        private bool m_initialized;
        private int m_track;

        public RecordingOrientationType RecordingOrientation { get; set; }

        public LowFrequencyPresetType LowFrequencyPreset { get; set; }

        public bool DirectionalCapture { get; set; }

        public DeviceType SupportedDeviceTypes(EncodingType encodingType)
        {
            return DeviceType.Builtin;
        }

        public EncodingType SupportedEncodingTypes(DeviceType deviceType)
        {
            return deviceType == DeviceType.Surround ? EncodingType.EncodingSpecific : EncodingType.Stereo;
        }

        public int Initialize(DeviceType deviceType, EncodingType encodingType)
        {
            if ((deviceType & DeviceType.Surround) != 0)
            {
                return E_FAIL;
            }
            m_initialized = true;
            return 0;
        }

        public bool IsLowFrequencyPresetSupported()
        {
            return false;
        }

        public bool IsDirectionalCaptureSupported()
        {
            return false;
        }

        public int SetAudioTrackHandle(int track)
        {
            m_track = track;
            return 0;
        }

        public int Start()
        {
            if (!m_initialized)
            {
                return E_FAIL;
            }
            m_clock.Restart();
            return 0;
        }

        public int Stop()
        {
            if (m_clock.IsRunning)
            {
                m_clock.Stop();
                Muxer.WriteSample(m_track, new byte[(long)(m_clock.Elapsed.TotalSeconds * SampleRate) * BytesPerFrame]);
            }
            return 0;
        }

        public void RemoveAudioTrack()
        {
            m_track = 0;
        }

        public void Uninitialize()
        {
            m_initialized = false;
        }

        public void Dispose()
        {
            Uninitialize();
        }
    }
}
