// Stand-in for the capture framework's custom video sink (Lumia.CaptureFramework.Native.StereoVideo): hands the recording's frames to a muxer track.
using System;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Media;
using Windows.Media.MediaProperties;

namespace Lumia.CaptureFramework.Native.StereoVideo
{
    public sealed class VideoSink : IDisposable
    {
        public IAsyncOperation<IMediaExtension> InitializeAsync(VideoEncodingProperties properties, int videoTrack)
        {
            return Task.FromResult<IMediaExtension>(new TrackSink(videoTrack)).AsAsyncOperation();
        }

        public void Dispose()
        {
        }

        private sealed class TrackSink : IMediaExtension, IFrameSink
        {
            private readonly int m_track;

            public TrackSink(int track)
            {
                m_track = track;
            }

            public void WriteFrame(byte[] frame)
            {
                MuxerRt.Muxer.WriteSample(m_track, frame);
            }

            public void Close()
            {
            }
        }
    }
}
