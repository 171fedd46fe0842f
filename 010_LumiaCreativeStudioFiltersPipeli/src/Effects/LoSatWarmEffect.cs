using Lumia.CreativeStudio.FiltersPipeline.Extras.Layers;
using Lumia.Imaging.Adjustments;

namespace Lumia.CreativeStudio.FiltersPipeline.Effects
{
    /// <summary>
    /// A soft warm look: the colours half faded to grey, the flat warm tone curves over them, and
    /// brown edges from the vignette.
    /// </summary>
    class LoSatWarmEffect : CreativeStudioEffect
    {
        public LoSatWarmEffect()
        {
            LayerList.AddRange(
                new AdjustmentLayer(
                    LayerStyle.Normal(0.5),
                    new GrayscaleFilter()),
                new AdjustmentLayer(
                    LayerStyle.Normal(),
                    GetFilter(Filters.LoSatWarmCurvesFilter)),
                new Layer(
                    LayerStyle.Softlight(),
                    GetLookupImage(LookupImages.LoSatWarmVignette))
                );
        }
    }
}
