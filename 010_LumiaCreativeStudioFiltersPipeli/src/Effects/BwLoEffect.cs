using Lumia.CreativeStudio.FiltersPipeline.Extras;
using Lumia.CreativeStudio.FiltersPipeline.Extras.Layers;
using Lumia.Imaging;
using Lumia.Imaging.Adjustments;

namespace Lumia.CreativeStudio.FiltersPipeline.Effects
{
    class BwLoEffect : CreativeStudioEffect
    {
        public BwLoEffect()
        {
            // The same curve is used on every channel. It lifts black to 65 and lowers white to
            // 239, giving a flat, low-contrast look.
            IFilter leCurve = new CurvesFilter(
                 new Curve(CurveInterpolation.MonotoneCubic,
                           new[]
                     {
                         new Windows.Foundation.Point(0, 65),
                         new Windows.Foundation.Point(83, 109),
                         new Windows.Foundation.Point(160, 158),
                         new Windows.Foundation.Point(255, 239),
                     })
                );

            LayerList.AddRange(
                new AdjustmentLayer(LayerStyle.Normal(),
                     leCurve,
                     new GrayscaleFilter(0.69, 0.61, -0.15, -0.10)),
                new Layer(LayerStyle.Overlay(1.0),
                     context => new NoiseImageSource(context.RenderSize, 19))
                );
        }
    }
}
