using Windows.Foundation;
using Lumia.CreativeStudio.FiltersPipeline.Extras.Layers;
using Lumia.Imaging.Adjustments;

namespace Lumia.CreativeStudio.FiltersPipeline.Effects
{
    /// <summary>
    /// An old print: the colours partly faded to grey, the blacks lifted and the whites dulled to
    /// a yellowed paper tone, and the edges darkened by the grey vignette.
    /// </summary>
    class RetrotoneEffect : CreativeStudioEffect
    {
        public RetrotoneEffect()
        {
            // Each channel runs from a lifted black to a dulled white; blue gives up most at the
            // top, which yellows the highlights, and keeps a little in the shadows.
            var redCurve = new Curve(CurveInterpolation.MonotoneCubic, new[]
                                                                       {
                                                                           new Point(0, 38),
                                                                           new Point(128, 146),
                                                                           new Point(255, 240),
                                                                       });
            var greenCurve = new Curve(CurveInterpolation.MonotoneCubic, new[]
                                                                         {
                                                                             new Point(0, 32),
                                                                             new Point(128, 134),
                                                                             new Point(255, 228),
                                                                         });
            var blueCurve = new Curve(CurveInterpolation.MonotoneCubic, new[]
                                                                        {
                                                                            new Point(0, 44),
                                                                            new Point(128, 114),
                                                                            new Point(255, 186),
                                                                        });
            LayerList.AddRange(
                new AdjustmentLayer(
                    LayerStyle.Normal(0.6),
                    new GrayscaleFilter()),
                new AdjustmentLayer(
                    LayerStyle.Normal(),
                    new CurvesFilter(redCurve, greenCurve, blueCurve)),
                new Layer(
                    LayerStyle.Softlight(),
                    GetLookupImage(LookupImages.RetrotoneVignette))
                );
        }
    }
}
