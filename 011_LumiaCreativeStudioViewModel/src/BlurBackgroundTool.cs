using Lumia.CreativeStudio.FiltersPipeline;
using Lumia.CreativeStudio.ViewModel.Messages;
using Lumia.CreativeStudio.FiltersPipeline.DataContracts;
using System.Windows;
using Lumia.CreativeStudio.FiltersPipeline.MaskEditor;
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
