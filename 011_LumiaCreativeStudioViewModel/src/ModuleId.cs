using Lumia.CreativeStudio.FiltersPipeline;

namespace Lumia.CreativeStudio.ViewModel
{
    public enum ModuleId
    {
        /// <summary>
        /// Set to -1 so that Reframe starts at 0.
        /// </summary>
        Undefined = -1,
        Reframe,
        Filters,
        Adjust,
        Blur,
        DepthOfField,
        ColorPop,
        RedEye
    };
}
