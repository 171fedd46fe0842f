using Windows.Foundation;
using Lumia.CreativeStudio.FiltersPipeline.Extras.Layers;
using Lumia.Imaging.Adjustments;

namespace Lumia.CreativeStudio.FiltersPipeline.Effects
{
    class BwHiEffect : CreativeStudioEffect
    {
        public BwHiEffect()
        {
            // The black curve is the base for every channel. It lifts pure black to 8 and caps
            // white at 251.
            var blackCurveHi = new Curve(CurveInterpolation.MonotoneCubic, new[]
                                                                               {
                                                                                   new Point(0, 8),
                                                                                   new Point(42, 29),
                                                                                   new Point(137, 157),
                                                                                   new Point(220, 229),
                                                                                   new Point(255, 251),
                                                                               });
            var redCurveHi = new Curve(CurveInterpolation.MonotoneCubic, new[]
                                                                             {
                                                                                 new Point(0, 0),
                                                                                 new Point(93, 79),
                                                                                 new Point(149, 117),
                                                                                 new Point(207, 186),
                                                                                 new Point(255, 255),
                                                                             });
            var blueCurveHi = new Curve(CurveInterpolation.MonotoneCubic, new[]
                                {
                                    new Point(0, 0),
                                    new Point(118, 125),
                                    new Point(255, 255),
                                });
            // The red and blue curves are combined with the black base using Curve.Compose.
            redCurveHi = Curve.Compose(blackCurveHi, redCurveHi);
            blueCurveHi = Curve.Compose(blackCurveHi, blueCurveHi);
            // Green uses the base curve only.
            var greenCurveHi = blackCurveHi;

            LayerList.AddRange(
                new AdjustmentLayer(LayerStyle.Normal(),
                                                new CurvesFilter(redCurveHi, greenCurveHi, blueCurveHi),
                                                new GrayscaleFilter(0.39, 0.55, 0.32, -0.1))
                );
        }
    }
}
