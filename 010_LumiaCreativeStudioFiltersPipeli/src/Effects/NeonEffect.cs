using Lumia.CreativeStudio.FiltersPipeline.Extras.Layers;
using Lumia.Imaging.Adjustments;

namespace Lumia.CreativeStudio.FiltersPipeline.Effects
{
    /// <summary>
    /// Night-club light: the neon curves push the shadows to blue and the highlights to magenta
    /// with hard contrast, and the colours are boosted.
    /// </summary>
    class NeonEffect : CreativeStudioEffect
    {
        public NeonEffect()
        {
            LayerList.AddRange(
                new AdjustmentLayer(
                    LayerStyle.Normal(),
                    GetFilter(Filters.NeonCurvesFilter)),
                new AdjustmentLayer(
                    LayerStyle.Normal(),
                    new HueSaturationFilter(hue: 0, saturation: 0.3))
                );
        }
    }
}
