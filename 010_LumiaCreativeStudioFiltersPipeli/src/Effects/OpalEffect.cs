using Lumia.Imaging;
using Lumia.Imaging.Adjustments;
using Lumia.CreativeStudio.ImagingSDK.Extensions.Native;
using Lumia.CreativeStudio.FiltersPipeline.Extras.Layers;
using Lumia.CreativeStudio.FiltersPipeline.Tools;

namespace Lumia.CreativeStudio.FiltersPipeline.Effects
{
    /// <summary>
    /// Photo look built from a highpass clarity pass, selective colour, a saturation boost and a
    /// warm overlay, applied in the order they are added.
    /// </summary>
    internal class OpalEffect : CreativeStudioEffect
    {
        public OpalEffect()
        {
            var clarityEffect = new Extras.Effects.HighpassEffect();
            var clarityList = new LayerList(new Extras.Layers.AdjustmentLayer(LayerStyle.Softlight(), clarityEffect));

            var colorizationFilter = new SelectiveColorFilter
                                        {
                                            Yellow = new CMYK { Yellow = 40, Key = 15 },
                                            Green = new CMYK { Cyan = 20, Yellow = 20, Key = 30 },
                                            Cyan = new CMYK { Key = 61 },
                                            Blue = new CMYK { Key = 30 },
                                        };

            // The clarity layer is rebuilt from the current background image for each render, then
            // mixed in with Darken at half opacity so it can only lower values.
            LayerList.AddRange(new Layer(LayerStyle.Darken(0.5), context => clarityList.ToImageProvider(context.BackgroundImage, context.RenderSize)),
                new Extras.Layers.AdjustmentLayer(LayerStyle.Normal(), colorizationFilter), 
                new Extras.Layers.AdjustmentLayer(LayerStyle.Normal(), new HueSaturationFilter(hue: 0 , saturation: 0.16)),
                new Layer(LayerStyle.Overlay(0.2), context => new ColorImageSource(context.RenderSize, ColorExtensions.ColorFromRGBA(255,230,153,255))));
        }
    }
}
