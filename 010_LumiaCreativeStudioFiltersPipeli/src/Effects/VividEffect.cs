using Lumia.CreativeStudio.FiltersPipeline.Extras.Layers;
using Lumia.Imaging.Adjustments;

namespace Lumia.CreativeStudio.FiltersPipeline.Effects
{
    /// <summary>
    /// Strong colour: the vivid contrast curves, a saturation boost, and edges darkened by the
    /// vivid vignette to hold the eye in the middle.
    /// </summary>
    class VividEffect : CreativeStudioEffect
    {
        public VividEffect()
        {
            LayerList.AddRange(
                new AdjustmentLayer(
                    LayerStyle.Normal(),
                    GetFilter(Filters.VividCurvesFilter)),
                new AdjustmentLayer(
                    LayerStyle.Normal(),
                    new HueSaturationFilter(hue: 0, saturation: 0.35)),
                new Layer(
                    LayerStyle.Softlight(),
                    GetLookupImage(LookupImages.VividVignette))
                );
        }
    }
}
