using Lumia.Imaging.Compositing;

namespace Lumia.CreativeStudio.FiltersPipeline.Extras.Layers
{
    /// <summary>
    /// How a layer's image is blended over the image below it: a blend function, at an opacity
    /// from 0 (not at all) to 1 (fully).
    /// </summary>
    public sealed class LayerStyle
    {
        /// <summary>
        /// Only the factory methods below create instances. Opacity is stored as given, without
        /// clamping to 0..1.
        /// </summary>
        private LayerStyle(BlendFunction blendFunction, double opacity)
        {
            BlendFunction = blendFunction;
            Opacity = opacity;
        }

        internal BlendFunction BlendFunction { get; private set; }

        internal double Opacity { get; private set; }

        /// <summary>
        /// Same as Normal(1.0): full opacity.
        /// </summary>
        public static LayerStyle Normal()
        {
            return Normal(1.0);
        }

        public static LayerStyle Normal(double opacity)
        {
            return new LayerStyle(BlendFunction.Normal, opacity);
        }

        public static LayerStyle Overlay(double opacity)
        {
            return new LayerStyle(BlendFunction.Overlay, opacity);
        }

        /// <summary>
        /// Always full opacity; unlike Normal and Darken, no overload takes an opacity.
        /// </summary>
        public static LayerStyle Softlight()
        {
            return new LayerStyle(BlendFunction.Softlight, 1.0);
        }

        public static LayerStyle Darken()
        {
            return Darken(1.0);
        }

        public static LayerStyle Darken(double opacity)
        {
            return new LayerStyle(BlendFunction.Darken, opacity);
        }

        public static LayerStyle Multiply(double opacity)
        {
            return new LayerStyle(BlendFunction.Multiply, opacity);
        }
    }
}
