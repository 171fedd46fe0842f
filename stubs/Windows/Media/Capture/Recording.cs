// Stand-in for the Windows Runtime video recording (Windows.Media.Capture): a motion-JPEG stream of the FrameSource scene.
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Media.Devices;

namespace Windows.Media.Capture
{
    /// <summary>
    /// Records at the camera's current record format: from StartAsync to StopAsync one JPEG of the scene
    /// per frame at the format's frame rate goes to the file or the custom sink it was prepared for. The
    /// file is a motion-JPEG stream (JPEG images one after the other), not an MP4.
    /// </summary>
    public sealed class LowLagMediaRecording
    {
        private readonly MediaCapture m_capture;
        private readonly IFrameSink m_sink;
        private MotionJpegRecorder m_recorder;

        internal LowLagMediaRecording(MediaCapture capture, IFrameSink sink)
        {
            m_capture = capture;
            m_sink = sink;
        }

        public IAsyncAction StartAsync()
        {
            return Operation.Run(() =>
            {
                var format = m_capture.VideoDeviceController.Current(MediaStreamType.VideoRecord);
                var frame = m_capture.VideoDeviceController.Source.Jpeg(format.Width, format.Height);
                m_recorder = new MotionJpegRecorder(frame, (double)format.FrameRate.Numerator / Math.Max(1, format.FrameRate.Denominator), m_sink.WriteFrame);
                m_recorder.Start();
            });
        }

        public IAsyncAction StopAsync()
        {
            return (m_recorder == null ? Task.CompletedTask : m_recorder.StopAsync()).AsAsyncAction();
        }

        public IAsyncAction FinishAsync()
        {
            return Operation.Run(() => m_sink.Close());
        }
    }

    /// <summary>
    /// Writes the same encoded frame as often as the frame rate asks for the time between Start and Stop
    /// (at least once), on a thread of its own.
    /// </summary>
    internal sealed class MotionJpegRecorder
    {
        private readonly byte[] m_frame;
        private readonly double m_framesPerSecond;
        private readonly Action<byte[]> m_write;
        private readonly CancellationTokenSource m_stop = new CancellationTokenSource();
        private readonly Stopwatch m_clock = new Stopwatch();
        private Task m_run = Task.CompletedTask;
        private long m_written;

        public MotionJpegRecorder(byte[] frame, double framesPerSecond, Action<byte[]> write)
        {
            m_frame = frame;
            m_framesPerSecond = framesPerSecond;
            m_write = write;
        }

        public void Start()
        {
            m_clock.Start();
            m_run = Task.Run(async () =>
            {
                while (!m_stop.IsCancellationRequested)
                {
                    WriteDue();
                    await Task.Delay(TimeSpan.FromSeconds(1 / m_framesPerSecond), m_stop.Token).ContinueWith(t => { });
                }
            });
        }

        public async Task StopAsync()
        {
            m_stop.Cancel();
            await m_run;
            m_clock.Stop();
            WriteDue();
        }

        private void WriteDue()
        {
            long due = Math.Max(1, (long)Math.Ceiling(m_clock.Elapsed.TotalSeconds * m_framesPerSecond));
            for (; m_written < due; m_written++)
            {
                m_write(m_frame);
            }
        }
    }

    internal sealed class FileFrameSink : IFrameSink
    {
        private readonly FileStream m_file;

        public FileFrameSink(string path)
        {
            m_file = new FileStream(path, FileMode.Create, FileAccess.Write);
        }

        public void WriteFrame(byte[] frame)
        {
            m_file.Write(frame, 0, frame.Length);
        }

        public void Close()
        {
            m_file.Dispose();
        }
    }
}
