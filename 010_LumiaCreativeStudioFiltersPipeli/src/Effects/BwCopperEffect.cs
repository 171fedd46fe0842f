using Lumia.CreativeStudio.FiltersPipeline.Extras.Layers;
using Lumia.Imaging.Adjustments;

namespace Lumia.CreativeStudio.FiltersPipeline.Effects
{
    /// <summary>
    /// Converts to grayscale first, then applies the copper tone curves to the gray result.
    /// </summary>
    class BwCopperEffect : CreativeStudioEffect
    {
        public BwCopperEffect()
        {
            LayerList.AddRange(
                 new AdjustmentLayer(LayerStyle.Normal(),
                     new GrayscaleFilter(0.54, 0.64, 0, -0.1)),

                 new AdjustmentLayer(LayerStyle.Normal(),
                     GetFilter(Filters.CopperCurvesFilter).Result)
                 );
        }
    }
}
