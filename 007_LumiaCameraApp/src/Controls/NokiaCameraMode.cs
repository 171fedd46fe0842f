namespace Lumia.CameraApp.Controls
{
    /// <summary>
    /// Camera mode shown by the controls, photo or video.
    /// </summary>
    public enum NokiaCameraMode
    {
        Photo, 
        Video
    }
}
