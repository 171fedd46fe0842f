using Lumia.CreativeStudio.FiltersPipeline;
using Windows.Storage;

namespace Lumia.CreativeStudio.ViewModel
{
    /// <summary>
    /// Lists the adjustments, with Undefined as the default value 0.
    /// </summary>
    public enum Adjustment
    {
        Undefined,
        Brightness,
        Clarity,
        ColorTone,
        VibranceAndDesaturation,
        Shadows
    }
}
