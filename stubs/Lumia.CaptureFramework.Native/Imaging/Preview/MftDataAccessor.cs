// Stand-in for the capture framework's viewfinder frame access (Lumia.CaptureFramework.Native.Imaging.Preview): face tracking, property estimates and viewfinder recording over the stand-in camera.
using System;
using System.IO;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Media.Capture;
using Windows.Media.Devices;
using Windows.Media.MediaProperties;

namespace Lumia.CaptureFramework.Native.Imaging.Preview
{
    public delegate void RegionsDetectedHandler(Rect[] regions);

    /// <summary>
    /// Reaches the viewfinder of the camera whose controller it is loaded with.
    /// </summary>
    public sealed class MftDataAccessor
    {
        private VideoDeviceController m_controller;
        private FaceTracker m_faceTracker;
        private PropertyRecorder m_propertyRecorder;
        private PreviewRecorder m_previewRecorder;

        public bool IsLoaded
        {
            get { return m_controller != null; }
        }

        public void Load(VideoDeviceController controller)
        {
            m_controller = controller;
        }

        public FaceTracker GetFaceTracker(bool isFrontCamera)
        {
            return m_faceTracker = m_faceTracker ?? new FaceTracker();
        }

        public PropertyRecorder GetPropertyRecorder()
        {
            return m_propertyRecorder = new PropertyRecorder(m_controller);
        }

        public PreviewRecorder GetPreviewRecorder(Size previewResolution)
        {
            return m_previewRecorder = new PreviewRecorder(m_controller, previewResolution);
        }

        public void StopFaceTracker()
        {
            m_faceTracker = null;
        }

        public void StopPropertyRecorder()
        {
            m_propertyRecorder = null;
        }

        public void StopPreviewRecorder()
        {
            m_previewRecorder?.StopRecording();
            m_previewRecorder = null;
        }
    }

    /// <summary>
    /// The stand-in scene has no faces, so no regions are ever reported.
    /// </summary>
    public sealed class FaceTracker
    {
        internal FaceTracker()
        {
        }

#pragma warning disable CS0067
        public event RegionsDetectedHandler RegionsDetected;
#pragma warning restore CS0067
    }

    /// <summary>
    /// Reports the camera's current ISO, exposure time (µs) and exposure compensation.
    /// </summary>
    public sealed class PropertyRecorder
    {
        private readonly VideoDeviceController m_controller;

        internal PropertyRecorder(VideoDeviceController controller)
        {
            m_controller = controller;
        }

        public Enum EstimationType { get; private set; }

        public uint GetEstimatedIso()
        {
            return m_controller.IsoSpeedControl.Value;
        }

        public uint GetEstimatedExposureTime()
        {
            return (uint)(m_controller.ExposureControl.Value.Ticks / 10);
        }

        public double GetEstimatedExposureCompensation()
        {
            return m_controller.ExposureCompensationControl.Value;
        }

        public void SetEstimationType(Enum type)
        {
            EstimationType = type;
        }
    }

    /// <summary>
    /// Records the viewfinder like a video recording (motion-JPEG at 30 frames a second, at the preview
    /// size, the camera's preview format when the size is empty) and saves it, with a JPEG thumbnail;
    /// the rotation angle is not applied.
    /// </summary>
    public sealed class PreviewRecorder
    {
        private readonly MemoryStream m_frames = new MemoryStream();
        private readonly MotionJpegRecorder m_recorder;
        private readonly byte[] m_frame;
        private bool m_started;

        internal PreviewRecorder(VideoDeviceController controller, Size previewResolution)
        {
            VideoEncodingProperties preview = controller.Current(MediaStreamType.VideoPreview);
            m_frame = previewResolution.Width >= 1 ? controller.Source.Jpeg((uint)previewResolution.Width, (uint)previewResolution.Height) : controller.Source.Jpeg(preview.Width, preview.Height);
            m_recorder = new MotionJpegRecorder(m_frame, 30, frame => m_frames.Write(frame, 0, frame.Length));
        }

        public void StartRecording()
        {
            m_started = true;
            m_recorder.Start();
        }

        public void StopRecording()
        {
            if (m_started)
            {
                m_started = false;
                m_recorder.StopAsync().Wait();
            }
        }

        public IAsyncAction SaveAsync(string videoFilename, string thumbnailFilename, int rotationAngle)
        {
            return Task.Run(() =>
            {
                File.WriteAllBytes(videoFilename, m_frames.ToArray());
                File.WriteAllBytes(thumbnailFilename, m_frame);
            }).AsAsyncAction();
        }
    }
}
