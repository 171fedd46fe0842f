using Lumia.CreativeStudio.FiltersPipeline.Extras.Layers;

namespace Lumia.CreativeStudio.FiltersPipeline.Effects
{
    /// <summary>
    /// Turns the light to a warm orange with the sunset tone curves, then glows the edges red
    /// with the sunset vignette.
    /// </summary>
    class SunsetEffect : CreativeStudioEffect
    {
        public SunsetEffect()
        {
            LayerList.AddRange(
                new AdjustmentLayer(
                    LayerStyle.Normal(),
                    GetFilter(Filters.SunsetCurvesFilter)),
                new Layer(
                    LayerStyle.Softlight(),
                    GetLookupImage(LookupImages.SunsetVignette))
                );
        }
    }
}
