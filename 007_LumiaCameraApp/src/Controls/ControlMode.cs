namespace Lumia.CameraApp.Controls
{
    /// <summary>
    /// Chooses between the basic and advanced layout of the slider controls.
    /// </summary>
    public enum ControlMode
    {
        Basic,
        Advanced
    }
}
