using Windows.Media.Capture;
using Lumia.CaptureFramework.Native.Imaging.Preview;
using Lumia.CaptureFramework.Cameras;

namespace Lumia.CaptureFramework.Voodoo
{
    /// <summary>
    /// DataAccessor class is a singleton that wraps native MftDataAccessor class.
    /// </summary>
    public class DataAccessor
    {
        #region private members

        private static DataAccessor m_instance;
        private readonly MftDataAccessor m_dataAccessor;
        private int m_controllerCode;

        #endregion

        /// <summary>
        /// Get instance (Singleton-implementation).
        /// </summary>
        public static DataAccessor Instance
        {
            get
            {
                // Lazily created on first use without locking, so first access from two threads
                // can create two instances.
                return m_instance ?? (m_instance = new DataAccessor());
            }
        }

        /// <summary>
        /// Get FaceTracker instance
        /// </summary>
        /// <param name="camera">Camera instance</param>
        /// <returns>FaceTracker instance</returns>
        public FaceTracker GetFaceTrackerService(ICamera camera)
        {
            // Every service getter reloads the native accessor when the camera's video controller
            // differs from the last one seen, and returns null if loading fails.
            var initialized = Initialize(camera);

            if (initialized == false)
            {
                return null;
            }

            // The front-facing flag is passed so the native tracker can account for the front
            // camera.
            return m_dataAccessor.GetFaceTracker(camera.Location == CameraSensorLocation.Front);
        }

        /// <summary>
        /// Get PropertyRecorder instance.
        /// </summary>
        /// <param name="camera">Camera instance</param>
        /// <returns>PropertyRecorder instance</returns>
        public PropertyRecorder GetPropertyRecorderService(ICamera camera)
        {
            var initialized = Initialize(camera);

            if (initialized == false)
            {
                return null;
            }

            return m_dataAccessor.GetPropertyRecorder();
        }

        /// <summary>
        /// Get PreviewRecorder instance.
        /// </summary>
        /// <param name="camera">Camera instance</param>
        /// <returns>PreviewRecorder instance</returns>
        public PreviewRecorder GetPreviewRecorderService(ICamera camera)
        {
            var initialized = Initialize(camera);

            if (initialized == false)
            {
                return null;
            }

            return m_dataAccessor.GetPreviewRecorder(camera.PreviewResolution);
        }

        /// <summary>
        /// Stop FaceTracker service.
        /// </summary>
        public void StopFaceTrackerService()
        {
            // The Stop methods call the native accessor directly without loading it first.
            m_dataAccessor.StopFaceTracker();
        }

        /// <summary>
        /// Stop PropertyRecorder service.
        /// </summary>
        public void StopPropertyRecorder()
        {
            m_dataAccessor.StopPropertyRecorder();
        }

        /// <summary>
        /// Stop PreviewRecorder service.
        /// </summary>
        public void StopPreviewRecorder()
        {
            m_dataAccessor.StopPreviewRecorder();
        }

        private DataAccessor()
        {
            m_dataAccessor = new MftDataAccessor();
        }

        private bool Initialize(ICamera camera)
        {
            bool initialized = false;

            // The controller's hash code is used as its identity; two controllers with the same
            // hash would be treated as the same one.
            int videoControllerCode = ((MediaCapture)camera.NativeDevice).VideoDeviceController.GetHashCode();

            // Skips reloading only when the same controller is already loaded.
            if (m_controllerCode.Equals(videoControllerCode) && m_dataAccessor.IsLoaded)
            {
                initialized = true;
            }
            else
            {
                // Stored before loading, so after a failed load the next call with the same
                // controller still retries, because IsLoaded stays false.
                m_controllerCode = videoControllerCode;

                try
                {
                    m_dataAccessor.Load(((MediaCapture)camera.NativeDevice).VideoDeviceController);
                    initialized = true;
                }
                catch (System.Exception)
                {
                }
            }

            return initialized;
        }
    }
}
