// Stand-in for the Windows Runtime photo sequences (Windows.Media.Capture, .Core): frames of the FrameSource scene on a thread of their own.
using System;
using System.Threading;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Media.Devices;
using Windows.Media.MediaProperties;

namespace Windows.Media.Capture
{
    public sealed class PhotoCapturedEventArgs
    {
        internal PhotoCapturedEventArgs(CapturedFrame frame, CapturedFrame thumbnail)
        {
            Frame = frame;
            Thumbnail = thumbnail;
        }

        public CapturedFrame Frame { get; }

        public CapturedFrame Thumbnail { get; }
    }

    /// <summary>
    /// Takes photos at the sequence control's rate (its maximum when no limit is set) from StartAsync
    /// until StopAsync; with thumbnails on, each comes with Bgra8 pixels the desired width wide (the
    /// preview's width when none is set).
    /// </summary>
    public sealed class LowLagPhotoSequenceCapture
    {
        private MediaCapture m_capture;
        private CancellationTokenSource m_stop;
        private Task m_run = Task.CompletedTask;

        internal LowLagPhotoSequenceCapture(MediaCapture capture)
        {
            m_capture = capture;
        }

        public event TypedEventHandler<LowLagPhotoSequenceCapture, PhotoCapturedEventArgs> PhotoCaptured;

        public IAsyncAction StartAsync()
        {
            return Operation.Run(() =>
            {
                var capture = LowLagPhotoCapture.Prepared(m_capture);
                var control = capture.VideoDeviceController.LowLagPhotoSequence;
                var rate = control.PhotosPerSecondLimit > 0 ? control.PhotosPerSecondLimit : control.MaxPhotosPerSecond;
                var stop = m_stop = new CancellationTokenSource();
                m_run = Task.Run(async () =>
                {
                    var start = DateTime.UtcNow;
                    for (int i = 0; !stop.IsCancellationRequested; i++)
                    {
                        var due = start.AddSeconds(i / rate) - DateTime.UtcNow;
                        if (due > TimeSpan.Zero)
                        {
                            await Task.Delay(due, stop.Token).ContinueWith(t => { });
                        }
                        if (!stop.IsCancellationRequested)
                        {
                            Take(capture, control);
                        }
                    }
                });
            });
        }

        /// <summary>
        /// Stops taking photos; a photo being reported is reported to its end.
        /// </summary>
        public IAsyncAction StopAsync()
        {
            return Operation.Run(() => m_stop?.Cancel());
        }

        public IAsyncAction FinishAsync()
        {
            m_stop?.Cancel();
            m_capture = null;
            return m_run.AsAsyncAction();
        }

        private void Take(MediaCapture capture, LowLagPhotoSequenceControl control)
        {
            uint width, height;
            var frame = new CapturedFrame(capture.TakePhoto(out width, out height), width, height);
            CapturedFrame thumbnail = null;
            if (control.ThumbnailEnabled)
            {
                uint thumbnailWidth = control.DesiredThumbnailSize > 0 ? control.DesiredThumbnailSize : capture.VideoDeviceController.Current(MediaStreamType.VideoPreview).Width;
                uint thumbnailHeight = Math.Max(1, thumbnailWidth * height / width);
                thumbnail = new CapturedFrame(capture.VideoDeviceController.Source.Bgra(thumbnailWidth, thumbnailHeight), thumbnailWidth, thumbnailHeight);
            }
            PhotoCaptured?.Invoke(this, new PhotoCapturedEventArgs(frame, thumbnail));
        }
    }
}

namespace Windows.Media.Capture.Core
{
    public sealed class VariablePhotoCapturedEventArgs
    {
        internal VariablePhotoCapturedEventArgs(CapturedFrame frame, uint index)
        {
            Frame = frame;
            UsedFrameControllerIndex = index;
        }

        public CapturedFrame Frame { get; }

        public uint? UsedFrameControllerIndex { get; }
    }

    /// <summary>
    /// StartAsync takes one frame per desired frame controller (at least one), in the prepared format
    /// (NV12 pixels or JPEG) at the prepared size, then raises Stopped. Each frame goes to PhotoCaptured and
    /// to every handler of this event type that is set as a device property of the controller: that is how a
    /// driver-side frame consumer (the multishot image processor) is given the sequence.
    /// </summary>
    public sealed class VariablePhotoSequenceCapture
    {
        private readonly ImageEncodingProperties m_format;
        private MediaCapture m_capture;
        private Task m_run = Task.CompletedTask;

        internal VariablePhotoSequenceCapture(MediaCapture capture, ImageEncodingProperties format)
        {
            m_capture = capture;
            m_format = format;
        }

        public event TypedEventHandler<VariablePhotoSequenceCapture, VariablePhotoCapturedEventArgs> PhotoCaptured;

        public event TypedEventHandler<VariablePhotoSequenceCapture, object> Stopped;

        public IAsyncAction StartAsync()
        {
            return Operation.Run(() =>
            {
                var capture = LowLagPhotoCapture.Prepared(m_capture);
                var controller = capture.VideoDeviceController;
                m_run = Task.Run(() =>
                {
                    var frameControllers = controller.VariablePhotoSequenceController.DesiredFrameControllers;
                    int count = Math.Max(1, frameControllers.Count);
                    for (int i = 0; i < count; i++)
                    {
                        var data = m_format.Subtype == "NV12" ? controller.Source.Nv12(m_format.Width, m_format.Height) : controller.Source.Jpeg(m_format.Width, m_format.Height);
                        var args = new VariablePhotoCapturedEventArgs(new CapturedFrame(data, m_format.Width, m_format.Height), (uint)i);
                        PhotoCaptured?.Invoke(this, args);
                        foreach (var consumer in controller.DevicePropertiesOf<TypedEventHandler<VariablePhotoSequenceCapture, VariablePhotoCapturedEventArgs>>())
                        {
                            consumer(this, args);
                        }
                        if (i < frameControllers.Count && frameControllers[i].PhotoConfirmationEnabled == true && controller.PhotoConfirmationControl.Enabled)
                        {
                            capture.Confirm();
                        }
                    }
                    Stopped?.Invoke(this, null);
                });
            });
        }

        public IAsyncAction StopAsync()
        {
            return m_run.AsAsyncAction();
        }

        /// <summary>
        /// Waits for the sequence under way.
        /// </summary>
        public IAsyncAction FinishAsync()
        {
            m_capture = null;
            return m_run.AsAsyncAction();
        }
    }
}
