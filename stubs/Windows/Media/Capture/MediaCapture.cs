// Stand-in for the Windows Runtime camera (Windows.Media.Capture): photos, photo sequences and recordings of the FrameSource scene.
using System;
using System.Linq;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Media.Capture.Core;
using Windows.Media.Devices;
using Windows.Media.MediaProperties;
using Windows.Storage;
using Windows.Storage.Streams;

namespace Windows.Media.Capture
{
    public enum MediaStreamType
    {
        VideoPreview,
        VideoRecord,
        Photo = 3,
    }

    public sealed class MediaCaptureInitializationSettings
    {
        public string VideoDeviceId { get; set; }
    }

    public sealed class MediaCaptureFocusChangedEventArgs
    {
        internal MediaCaptureFocusChangedEventArgs()
        {
        }
    }

    public sealed class PhotoConfirmationCapturedEventArgs
    {
        internal PhotoConfirmationCapturedEventArgs(CapturedFrame frame)
        {
            Frame = frame;
        }

        public CapturedFrame Frame { get; }
    }

    /// <summary>
    /// One of the phone's cameras, chosen by the device id of the initialisation settings (the back one when
    /// none is given). Photos are JPEGs of the scene (the source file itself when that is a JPEG), photo
    /// confirmations are JPEGs at the preview size, and recordings are motion-JPEG (see MotionJpegRecorder).
    /// </summary>
    public sealed class MediaCapture : IDisposable
    {
        private VideoDeviceController m_controller;

        public event TypedEventHandler<MediaCapture, MediaCaptureFocusChangedEventArgs> FocusChanged;

        public event TypedEventHandler<MediaCapture, PhotoConfirmationCapturedEventArgs> PhotoConfirmationCaptured;

        public VideoDeviceController VideoDeviceController
        {
            get
            {
                Operation.Require(m_controller != null, "initialized camera");
                return m_controller;
            }
        }

        internal bool IsPreviewing { get; private set; }

        public IAsyncAction InitializeAsync(MediaCaptureInitializationSettings mediaCaptureInitializationSettings)
        {
            return Operation.Run(() =>
            {
                var id = mediaCaptureInitializationSettings.VideoDeviceId;
                var device = id == null ? CameraDevice.All[0] : CameraDevice.All.FirstOrDefault(d => d.Id == id);
                if (device == null)
                {
                    throw new ArgumentException("No camera has the id " + id + ".");
                }
                m_controller = new VideoDeviceController(device, FrameSource.Open());
                m_controller.FocusControl.Changed += () => FocusChanged?.Invoke(this, new MediaCaptureFocusChangedEventArgs());
            });
        }

        public IAsyncAction StartPreviewAsync()
        {
            return Operation.Run(() =>
            {
                Operation.Require(m_controller != null, "initialized camera");
                IsPreviewing = true;
            });
        }

        public IAsyncAction StopPreviewAsync()
        {
            return Operation.Run(() =>
            {
                Operation.Require(m_controller != null, "initialized camera");
                IsPreviewing = false;
            });
        }

        public IAsyncAction CapturePhotoToStreamAsync(ImageEncodingProperties type, IRandomAccessStream stream)
        {
            // The encoding properties are ignored and the stream must be in memory here; Windows
            // writes the format asked for into any random-access stream.
            return Operation.Run(() => ((InMemoryRandomAccessStream)stream).Write(TakePhoto()));
        }

        public IAsyncOperation<LowLagPhotoCapture> PrepareLowLagPhotoCaptureAsync(ImageEncodingProperties type)
        {
            return Operation.Run(() => new LowLagPhotoCapture(this));
        }

        public IAsyncOperation<LowLagPhotoSequenceCapture> PrepareLowLagPhotoSequenceCaptureAsync(ImageEncodingProperties type)
        {
            return Operation.Run(() => new LowLagPhotoSequenceCapture(this));
        }

        public IAsyncOperation<VariablePhotoSequenceCapture> PrepareVariablePhotoSequenceCaptureAsync(ImageEncodingProperties type)
        {
            return Operation.Run(() => new VariablePhotoSequenceCapture(this, type));
        }

        public IAsyncOperation<LowLagMediaRecording> PrepareLowLagRecordToStorageFileAsync(MediaEncodingProfile encodingProfile, IStorageFile file)
        {
            // The encoding profile is ignored here, so the file is always motion JPEG; Windows
            // encodes to the profile given.
            return Operation.Run(() => new LowLagMediaRecording(this, new FileFrameSink(file.Path)));
        }

        public IAsyncOperation<LowLagMediaRecording> PrepareLowLagRecordToCustomSinkAsync(MediaEncodingProfile encodingProfile, IMediaExtension customMediaSink)
        {
            return Operation.Run(() => new LowLagMediaRecording(this, (IFrameSink)customMediaSink));
        }

        public void Dispose()
        {
            m_controller = null;
            IsPreviewing = false;
        }

        /// <summary>
        /// A JPEG photo at the photo format's size, confirmed when photo confirmation is on.
        /// </summary>
        internal byte[] TakePhoto()
        {
            uint width, height;
            return TakePhoto(out width, out height);
        }

        internal byte[] TakePhoto(out uint width, out uint height)
        {
            var format = VideoDeviceController.Current(MediaStreamType.Photo);
            var photo = m_controller.Source.Photo(format.Width, format.Height, out width, out height);
            // The camera reports the settings each photo was taken with.
            var c = m_controller;
            Console.Error.WriteLine("camera: photo {0}x{1}, ISO {2}, exposure {3}, compensation {4}, white balance {5}, flash {6}",
                width, height, c.IsoSpeedControl.Auto ? "auto" : c.IsoSpeedControl.Value.ToString(),
                c.ExposureControl.Auto ? "auto" : c.ExposureControl.Value.TotalMilliseconds + " ms", c.ExposureCompensationControl.Value,
                c.WhiteBalanceControl.Preset, c.FlashControl.Auto ? "auto" : c.FlashControl.Enabled ? "on" : "off");
            if (m_controller.PhotoConfirmationControl.Enabled)
            {
                Confirm();
            }
            return photo;
        }

        internal void Confirm()
        {
            var preview = VideoDeviceController.Current(MediaStreamType.VideoPreview);
            var frame = new CapturedFrame(m_controller.Source.Jpeg(preview.Width, preview.Height), preview.Width, preview.Height);
            PhotoConfirmationCaptured?.Invoke(this, new PhotoConfirmationCapturedEventArgs(frame));
        }
    }

    /// <summary>
    /// A captured image: its bytes (JPEG, or raw pixels for uncompressed formats) and its size.
    /// </summary>
    public sealed class CapturedFrame : IRandomAccessStream
    {
        private readonly byte[] m_data;
        private long m_position;

        internal CapturedFrame(byte[] data, uint width, uint height)
        {
            m_data = data;
            Width = width;
            Height = height;
        }

        public uint Width { get; }

        public uint Height { get; }

        public ulong Size
        {
            get { return (ulong)m_data.Length; }
        }

        public IInputStream GetInputStreamAt(ulong position)
        {
            return new ByteInputStream(m_data, (long)position);
        }

        public void Seek(ulong position)
        {
            m_position = (long)position;
        }

        public IAsyncOperation<IBuffer> ReadAsync(IBuffer buffer, uint count, InputStreamOptions options)
        {
            var data = new global::System.IO.MemoryStream(m_data, false) { Position = m_position };
            var result = StreamRandomAccessStream.Read(data, buffer, count);
            m_position = data.Position;
            return Task.FromResult(result).AsAsyncOperation();
        }

        /// <summary>
        /// A captured frame is read only.
        /// </summary>
        public IAsyncOperation<uint> WriteAsync(IBuffer buffer)
        {
            throw new NotSupportedException("A captured frame is read only.");
        }

        public IAsyncOperation<bool> FlushAsync()
        {
            return Task.FromResult(true).AsAsyncOperation();
        }

        public void Dispose()
        {
        }
    }

    public sealed class CapturedPhoto
    {
        internal CapturedPhoto(CapturedFrame frame)
        {
            Frame = frame;
        }

        public CapturedFrame Frame { get; }

        /// <summary>
        /// Null: the low-lag photo thumbnail is never switched on.
        /// </summary>
        public CapturedFrame Thumbnail
        {
            get { return null; }
        }
    }

    public sealed class LowLagPhotoCapture
    {
        private MediaCapture m_capture;

        internal LowLagPhotoCapture(MediaCapture capture)
        {
            m_capture = capture;
        }

        public IAsyncOperation<CapturedPhoto> CaptureAsync()
        {
            return Operation.Run(() =>
            {
                uint width, height;
                var photo = Prepared(m_capture).TakePhoto(out width, out height);
                return new CapturedPhoto(new CapturedFrame(photo, width, height));
            });
        }

        public IAsyncAction FinishAsync()
        {
            return Operation.Run(() => { m_capture = null; });
        }

        internal static MediaCapture Prepared(MediaCapture capture)
        {
            if (capture == null)
            {
                throw new InvalidOperationException("The capture is finished.");
            }
            return capture;
        }
    }
}
