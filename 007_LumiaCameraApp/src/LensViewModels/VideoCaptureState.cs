namespace Lumia.CameraApp.LensViewModels
{
    /// <summary>
    /// Video recording lifecycle; Starting and Stopping are transitional states.
    /// </summary>
    public enum VideoCaptureState
    {
        Stopped,

        Starting,

        Started,

        Stopping
    }
}
