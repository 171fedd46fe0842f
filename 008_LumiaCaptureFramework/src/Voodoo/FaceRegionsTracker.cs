using System;
using Windows.Foundation;
using Lumia.CaptureFramework.Cameras;
using Lumia.CaptureFramework.Native.Imaging.Preview;
using System.Runtime.InteropServices.WindowsRuntime;

namespace Lumia.CaptureFramework.Voodoo
{
    /// <summary>
    /// Forwards face regions from the native face tracker as an event whose sender is this object.
    /// </summary>
    public class FaceRegionsTracker : IFaceRegionsTracker
    {
        private FaceTracker m_faceTracker;
        public event EventHandler<Rect[]> RegionsDetected;

        /// <summary>
        /// Defines is the FaceRegionsTracker currently running or not.
        /// </summary>
        public bool IsStarted { get; set; }

        /// <summary>
        /// Start the FaceRegionsTracker.
        /// </summary>
        /// <param name="camera">Camera instance</param>
        public void Start(ICamera camera)
        {
            // Null when the native accessor fails to load; IsStarted then stays unchanged.
            m_faceTracker = DataAccessor.Instance.GetFaceTrackerService(camera);

            if (m_faceTracker != null)
            {
                // Calling Start twice without Stop leaves the old tracker's handler attached.
                m_faceTracker.RegionsDetected += FaceTracker_RegionsDetected;
                IsStarted = true;
            }
        }

        /// <summary>
        /// Stop the FaceRegionsTracker.
        /// </summary>
        public void Stop()
        {
            // The native service is stopped even if Start never obtained a tracker.
            DataAccessor.Instance.StopFaceTrackerService();

            if (m_faceTracker != null)
            {
                m_faceTracker.RegionsDetected -= FaceTracker_RegionsDetected;
                IsStarted = false;
            }
        }

        private void FaceTracker_RegionsDetected(Rect[] regions)
        {
            // The delegate is read twice, so a handler removed on another thread between check and
            // call can leave a null delegate to invoke.
            if (RegionsDetected != null)
            {
                RegionsDetected(this, regions);
            }
        }
    }
}
