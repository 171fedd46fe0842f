using Lumia.CaptureFramework.Cameras;
using Lumia.CaptureFramework.Native.Imaging.Preview;
using Windows.Media.Capture;

namespace Lumia.CaptureFramework.Voodoo
{
    /// <summary>
    /// Reports estimated ISO, exposure time and exposure compensation from the native property
    /// recorder; every estimate reads 0 while no recorder is available.
    /// </summary>
    public class CapturePropertyEstimator : ICapturePropertyEstimator
    {
        private PropertyRecorder m_recorder;

        /// <summary>
        /// Estimated ISO sensitivity value.
        /// </summary>
        public uint EstimatedIso
        {
            get
            {
                if (m_recorder == null)
                {
                    return 0;
                }

                return m_recorder.GetEstimatedIso();
            }
        }

        /// <summary>
        /// Estimated exposure time value.
        /// </summary>
        public uint EstimatedExposureTime
        {
            get
            {
                if (m_recorder == null)
                {
                    return 0;
                }

                return m_recorder.GetEstimatedExposureTime();
            }
        }

        /// <summary>
        /// Estimated exposure compensation value.
        /// </summary>
        public double EstimatedExposureCompensation
        {
            get
            {
                if(m_recorder == null)
                {
                    return 0;
                }

                return m_recorder.GetEstimatedExposureCompensation();
            }
        }

        /// <summary>
        /// Defines is the CapturePropertyEstimator currently open or not.
        /// </summary>
        public bool IsOpen { get; set; }

        /// <summary>
        /// Open CapturePropertyEstimator service.
        /// </summary>
        /// <param name="camera">Camera instance</param>
        public void Open(ICamera camera)
        {
            // The recorder is null when the native data accessor fails to load, yet IsOpen is
            // still set to true.
            m_recorder = DataAccessor.Instance.GetPropertyRecorderService(camera);
            IsOpen = true;
        }

        /// <summary>
        /// Close CapturePropertyEstimator service.
        /// </summary>
        public void Close()
        {
            // The recorder reference is kept after closing, so the estimates can still be read
            // from it.
            DataAccessor.Instance.StopPropertyRecorder();
            IsOpen = false;
        }

        /// <summary>
        /// Has no effect until Open has obtained a recorder.
        /// </summary>
        public void SetEstimationType(EstimatedPropertyType type)
        {
            if (m_recorder != null)
            {
                m_recorder.SetEstimationType(type);
            }
        }
    }
}
