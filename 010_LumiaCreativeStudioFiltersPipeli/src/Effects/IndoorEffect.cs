using Lumia.CreativeStudio.FiltersPipeline.Extras.Layers;

namespace Lumia.CreativeStudio.FiltersPipeline.Effects
{
    /// <summary>
    /// Brightens a dim indoor picture and warms it a little, through the indoor tone curves.
    /// </summary>
    class IndoorEffect : CreativeStudioEffect
    {
        public IndoorEffect()
        {
            LayerList.AddRange(
                new AdjustmentLayer(
                    LayerStyle.Normal(),
                    GetFilter(Filters.IndoorCurvesFilter))
                );
        }
    }
}
