using Windows.Foundation;
using Lumia.Imaging;
using Lumia.Imaging.Adjustments;
using Lumia.CreativeStudio.ImagingSDK.Extensions.Native;
using Lumia.CreativeStudio.FiltersPipeline.Tools;
using Lumia.CreativeStudio.FiltersPipeline.Extras.Effects;
using Lumia.CreativeStudio.FiltersPipeline.Extras.Layers;

namespace Lumia.CreativeStudio.FiltersPipeline.Effects
{
    /// <summary>
    /// Photo look that lifts tones with curves and a softened vignette curve, adds clarity, then
    /// mutes saturation and warms the highlights.
    /// </summary>
    internal class QuartzEffect : CreativeStudioEffect
    {
        /// <summary>
        /// Released in Dispose and invalidated before every render, so each call reads the current
        /// source.
        /// </summary>
        private CachingEffect _clarityCachingEffect;

        internal QuartzEffect()
        {
            var baseCurve = new Curve();
            baseCurve.SetPoint(16, 7);
            baseCurve.SetPoint(39, 24);
            baseCurve.SetPoint(208, 223);
            baseCurve.SetPoint(234, 247);
            var vignetteCurve = new Curve(CurveInterpolation.Linear, new Point[]
                                                            {
                                                                new Point(0x30, 0x7c), new Point(0x40, 0xa2), new Point(80, 0xc1), new Point(0x60, 0xd6), 
                                                                new Point(0x70, 0xe5), new Point(0x80, 0xef), new Point(0x90, 0xf5), new Point(160, 0xf9), 
                                                                new Point(0xc0, 0xfd), new Point(240, 0xff)
                                                            });
            // Blends 90% of the way from an identity curve toward vignetteCurve, keeping a little
            // of the original tones.
            var vignetteSubtle = Curve.Interpolate(new Curve(), vignetteCurve, .9);
            _clarityCachingEffect = new CachingEffect();
            // The caching effect sits first so the Softlight highpass layer is blended over the
            // cached image.
            var clarityList = new LayerList(
                new AdjustmentLayer(LayerStyle.Normal(), _clarityCachingEffect),
                new AdjustmentLayer(LayerStyle.Softlight(), new HighpassEffect()));
            LayerList.AddRange(new AdjustmentLayer(LayerStyle.Normal(), new CurvesFilter(baseCurve)),
                                new AdjustmentLayer(LayerStyle.Normal(), new CurvesFilter(vignetteSubtle)), 
                                new Layer(LayerStyle.Darken(), context => clarityList.ToImageProvider(context.BackgroundImage, context.RenderSize)),
                                new AdjustmentLayer(LayerStyle.Normal(), new HueSaturationFilter(hue: 0 , saturation: -0.35)),
                                new AdjustmentLayer(LayerStyle.Normal(), new VibranceFilter { Level = 0.1 }), 
                                new AdjustmentLayer(LayerStyle.Normal(), new SplitToningFilter { HighlightsSaturation = 42, HighlightsHue = 45 })
                                );
        }

        /// <summary>
        /// Releases the cached clarity effect before the base class disposes of its layers.
        /// </summary>
        public override void Dispose()
        {
            DisposableHelper.TryDisposeAndSetToNull(ref _clarityCachingEffect);

            base.Dispose();
        }

        internal override System.Threading.Tasks.Task<IImageProvider> GetEffectAsync(IImageProvider source, Windows.Foundation.Size sourceSize, Windows.Foundation.Size renderSize)
        {
            // Without this the cache could return the previous photo's pixels when a new source or
            // size is rendered.
            _clarityCachingEffect.Invalidate();

            return base.GetEffectAsync(source, sourceSize, renderSize);
        }

    }
}
