using Lumia.CreativeStudio.FiltersPipeline.Extras.Layers;

namespace Lumia.CreativeStudio.FiltersPipeline.Effects
{
    class CrossProcessColdEffect : CreativeStudioEffect
    {
        public CrossProcessColdEffect()
        {
            LayerList.AddRange(
                new AdjustmentLayer(
                    LayerStyle.Normal(),
                    GetFilter(Filters.ColdCurvesFilter)), 

                new Layer(
                    LayerStyle.Overlay(0.8),
                    context => new Extras.NoiseImageSource(context.RenderSize, 12)), 

                new Layer(
                    LayerStyle.Softlight(),
                    GetLookupImage(LookupImages.ColdVignette))
                );
        }
    }
}
