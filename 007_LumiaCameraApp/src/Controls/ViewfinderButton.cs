using Windows.UI.Xaml.Controls;

namespace Lumia.CameraApp.Controls
{
    /// <summary>
    /// A round button laid over the viewfinder, such as the one that opens the camera roll.
    /// </summary>
    public class ViewfinderButton : Button
    {
    }
}
