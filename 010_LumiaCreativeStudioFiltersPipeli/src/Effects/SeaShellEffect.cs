using Windows.Foundation;
using Lumia.Imaging;
using Lumia.Imaging.Adjustments;
using Lumia.CreativeStudio.ImagingSDK.Extensions.Native;
using Lumia.CreativeStudio.FiltersPipeline.Tools;
using Lumia.CreativeStudio.FiltersPipeline.Extras.Layers;

namespace Lumia.CreativeStudio.FiltersPipeline.Effects
{
    /// <summary>
    /// Photo look that flattens contrast, lifts tones with curves, trades saturation for vibrance
    /// and split tones shadows cool and highlights warm.
    /// </summary>
    internal class SeaShellEffect : CreativeStudioEffect
    {
        public SeaShellEffect()
        {
            const double saturation = -0.4;
            var saturationFilter = new HueSaturationFilter() { Saturation = saturation };

            const double vibranceLevel = 0.6;
            var vibranceFilter = new VibranceFilter() { Level = vibranceLevel };

            var splitToningFilter = new SplitToningFilter() { ShadowsHue = 230, ShadowsSaturation = 37, HighlightsHue = 50, HighlightsSaturation = 20 };
            const double splitToningOpacity = 1;
            var splitToningStyle = LayerStyle.Normal(splitToningOpacity);

            var toneCurve = new Curve(
                CurveInterpolation.Linear,
                new []
                    {
                        new Point( 0,       10 ),
                        new Point( 32 ,     68 ),
                        new Point( 64 ,     119 ),
                        new Point( 96 ,     158 ),
                        new Point( 128 ,    187 ),
                        new Point( 160 ,    209 ),
                        new Point( 192 ,    226 ),
                        new Point( 255 ,    248 )
                    } );

            var greenAdjustCurve = new Curve(
                CurveInterpolation.Linear,
                new []
                    {
                        new Point( 10,  0 ),
                        new Point( 32, 27 ),
                        new Point( 70, 70 )
                    } );

            // Red and blue share the tone curve; only green is first reshaped by greenAdjustCurve
            // and then passed through the tone curve.
            var redCurve = toneCurve;
            var greenCurve = Curve.Compose( greenAdjustCurve, toneCurve );
            var blueCurve = toneCurve;
            var curvesFilter = new CurvesFilter( redCurve, greenCurve, blueCurve );
            const double grayscaleOpacity = 1;
            var grayscaleStyle = LayerStyle.Normal( grayscaleOpacity );
            var grayscaleFilter = new GrayscaleFilter();
            const double colorOpacity = 1;
            // Grayscale copy multiplied by a warm solid colour gives a tinted monochrome, later
            // mixed in at only 20% opacity.
            var colorizationLayerList = new LayerList(
                new AdjustmentLayer( grayscaleStyle, new IFilter[] { grayscaleFilter } ),
                new Layer(
                    LayerStyle.Multiply( colorOpacity ),
                    context => new ColorImageSource( context.RenderSize, ColorExtensions.ColorFromRGBA( 255, 230, 153, 255 ) ) ) );

            const double colorizationOpacity = 0.2;
            var colorizationStyle = LayerStyle.Normal( colorizationOpacity );
            const double contrastLevel = -.15;
            var contrastFilter = new ContrastFilter( contrastLevel );
            const double contrastOpacity = 1;
            var contrastStyle = LayerStyle.Normal( contrastOpacity );
            const double curvesOpacity = 1;
            var curvesStyle = LayerStyle.Normal( curvesOpacity );
            const double saturationOpacity = 1;
            var saturationStyle = LayerStyle.Normal( saturationOpacity );
            const double vibranceOpacity = 1;
            var vibranceStyle = LayerStyle.Normal( vibranceOpacity );
            // Order matters: colorization and contrast run before the curves, and split toning
            // comes last so it tints the already adjusted tones.
            LayerList.AddRange(
                new AdjustmentLayer( colorizationStyle, context => colorizationLayerList.ToImageProvider( context.BackgroundImage, context.RenderSize, context.RenderSize ) ),
                new AdjustmentLayer( contrastStyle, contrastFilter ),
                new AdjustmentLayer( curvesStyle, curvesFilter ),
                new AdjustmentLayer( saturationStyle, saturationFilter ),
                new AdjustmentLayer( vibranceStyle, vibranceFilter ),
                new AdjustmentLayer( splitToningStyle, splitToningFilter )
                );
        }
    }
}
