using Windows.UI.Xaml.Controls;

namespace Lumia.CameraApp.Controls
{
    /// <summary>
    /// The panel over the viewfinder that holds the slider for the manual capture settings.
    /// </summary>
    public class EnsoUI : Grid
    {
    }
}
