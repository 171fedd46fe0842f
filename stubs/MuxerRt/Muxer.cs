// Stand-in for the program's muxer component (MuxerRt): writes the samples its tracks get, one after the other, into the file it opens.
using System;
using System.Collections.Generic;
using System.IO;

namespace MuxerRt
{
    public struct VideoFormat
    {
        public uint frameRate;
        public uint width;
        public uint height;
        public uint orientation;
    }

    /// <summary>
    /// Each track has a number of its own across all muxers; what a video sink or an audio device hands a
    /// track is written as it comes (a sample handed while no file is open is dropped). Once the file
    /// reaches the size threshold (0 is none), FileSizeThresholdReached is raised once.
    /// </summary>
    public sealed class Muxer : IDisposable
    {
        private const int E_FAIL = unchecked((int)0x80004005);

        private static readonly Dictionary<int, Muxer> s_tracks = new Dictionary<int, Muxer>();
        private static int s_lastTrack;

        private readonly object m_mutex = new object();
        private FileStream m_file;
        private ulong m_threshold;
        private bool m_thresholdReached;

        public event EventHandler<object> FileSizeThresholdReached;

        public int Initialize()
        {
            return 0;
        }

        public int CreateAudioTrack(out int track)
        {
            track = AddTrack();
            return 0;
        }

        public int CreateVideoTrack(VideoFormat format, out int track)
        {
            track = AddTrack();
            return 0;
        }

        public int OpenFile(string path)
        {
            lock (m_mutex)
            {
                try
                {
                    m_file = new FileStream(path, FileMode.Create, FileAccess.Write);
                    m_thresholdReached = false;
                    return 0;
                }
                catch (IOException)
                {
                    return E_FAIL;
                }
            }
        }

        public void SetFileSizeThreshold(ulong size)
        {
            m_threshold = size;
        }

        public int CloseFile()
        {
            lock (m_mutex)
            {
                if (m_file != null)
                {
                    m_file.Dispose();
                    m_file = null;
                }
            }
            return 0;
        }

        public void ReleaseAudioTrack(int track)
        {
            ReleaseTrack(track);
        }

        public void ReleaseVideoTrack(int track)
        {
            ReleaseTrack(track);
        }

        public void Uninitialize()
        {
        }

        public void Dispose()
        {
            CloseFile();
            lock (s_tracks)
            {
                foreach (var track in new List<int>(s_tracks.Keys))
                {
                    if (s_tracks[track] == this)
                    {
                        s_tracks.Remove(track);
                    }
                }
            }
        }

        /// <summary>
        /// Writes a sample into the file of the muxer that owns the track; an unknown track drops it.
        /// </summary>
        internal static void WriteSample(int track, byte[] sample)
        {
            Muxer muxer;
            lock (s_tracks)
            {
                if (!s_tracks.TryGetValue(track, out muxer))
                {
                    return;
                }
            }
            muxer.Write(sample);
        }

        private void Write(byte[] sample)
        {
            bool reached = false;
            lock (m_mutex)
            {
                if (m_file == null)
                {
                    return;
                }
                m_file.Write(sample, 0, sample.Length);
                if (m_threshold > 0 && !m_thresholdReached && (ulong)m_file.Length >= m_threshold)
                {
                    m_thresholdReached = reached = true;
                }
            }
            if (reached)
            {
                FileSizeThresholdReached?.Invoke(this, null);
            }
        }

        private int AddTrack()
        {
            lock (s_tracks)
            {
                s_tracks[++s_lastTrack] = this;
                return s_lastTrack;
            }
        }

        private static void ReleaseTrack(int track)
        {
            lock (s_tracks)
            {
                s_tracks.Remove(track);
            }
        }
    }
}
