namespace Lumia.CaptureFramework.Cameras
{
    /// <summary>
    /// The ICameraFactory interface is a factory interface to create different camera instances. 
    /// For example camera for preview, camera for capture or camera for video call.
    /// </summary>
    public interface ICameraFactory
    {
        /// <summary>
        /// Creates a new camera instance.
        /// </summary>
        /// <returns>An uninitialized instance of a camera.</returns>
        ICamera CreateCamera();
    }
}
