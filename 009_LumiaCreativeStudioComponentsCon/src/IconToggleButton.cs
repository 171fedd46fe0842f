using System.Windows.Controls.Primitives;

namespace Lumia.CreativeStudio.Components.Controls
{
    /// <summary>
    /// The tool panels' toggle button, as IconButton is their push button.
    /// </summary>
    public class IconToggleButton : ToggleButton
    {
    }
}
