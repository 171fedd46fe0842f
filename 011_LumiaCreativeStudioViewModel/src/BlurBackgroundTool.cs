using Lumia.CreativeStudio.FiltersPipeline;
using System.Windows;
using Windows.Foundation;

namespace Lumia.CreativeStudio.ViewModel
{
    /// <summary>
    /// Implements TOOL SWITCH pattern, added to provide exclusivity between Blur / Focus / Pencil / Eraser modes.
    /// </summary>
    public enum BlurBackgroundTool
    {
        /// <summary>
        /// Undefined is the default value 0, meaning no tool is selected. The other values are
        /// mutually exclusive modes.
        /// </summary>
        Undefined,
        Blur,
        Focus,
        Edit,
        AddBlurMask,
        EraseBlurMask,
    }
}
