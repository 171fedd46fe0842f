namespace Lumia.CaptureFramework.Cameras
{
    /// <summary>
    /// Creates camera objects for the capture framework; each call returns a new, unshared
    /// instance.
    /// </summary>
    public class CameraFactory : ICameraFactory
    {
        
        public ICamera CreateCamera() {
            return new Camera();
        }
    }
}
