namespace Lumia.CreativeStudio.FiltersPipeline.Stages
{
    using System;
    using Annotations;
    using Lumia.Imaging;
    using Windows.Foundation;

    /// <summary>
    /// The plain blur: the picture is blurred outside its sharp area, which LinearBlur takes as a
    /// horizontal band (tilt-shift) and RadialBlur as the circle inscribed in the area. The area is
    /// in pixels of the pipeline's output size, as the view models measure the picture, and is
    /// scaled to the size the stage renders at. Beyond the area the blur fades in over the band's
    /// half-height or the circle's radius; the level (1 to 255) sets its strength. With NoBlur the
    /// source passes through.
    /// </summary>
    internal sealed class BlurStage : MaskedBlurStage
    {
        private readonly Size _outputSize;
        private readonly BlurEffectInfo _blurEffect = new BlurEffectInfo();

        /// <summary>
        /// Initializes a new instance of the <see cref="BlurStage"/> class.
        /// </summary>
        /// <param name="parent">The parent stage.</param>
        /// <param name="outputSize">The pipeline's output size, which the blur area is measured in.</param>
        public BlurStage([NotNull] Stage parent, Size outputSize)
            : base(parent)
        {
            _outputSize = outputSize;
        }

        /// <summary>
        /// Sets the blur; only a real change marks the stage dirty.
        /// </summary>
        public void SetBlurEffect(BlurEffectInfo blurEffect)
        {
            if (!blurEffect.Equals(_blurEffect))
            {
                blurEffect.CopyTo(_blurEffect);
                SetDirty();
            }
        }

        protected override bool HasBlur
        {
            get { return _blurEffect.BlurType != BlurEffectType.NoBlur; }
        }

        protected override MaskedBlurEffect CreateBlur([NotNull] IImageProvider source)
        {
            var blurType = _blurEffect.BlurType;
            var blurArea = _blurEffect.BlurArea;
            var outputSize = _outputSize;
            return new MaskedBlurEffect(source, size => GetAreaWeights(size, blurType, blurArea, outputSize), _blurEffect.BlurLevel, 1.0);
        }

        /// <summary>
        /// 0 inside the area, rising smoothly to 255 at a band's half-height or a circle's radius
        /// beyond it.
        /// </summary>
        private static byte[] GetAreaWeights(Size size, BlurEffectType blurType, Rect blurArea, Size outputSize)
        {
            int width = (int)size.Width, height = (int)size.Height;
            double scaleX = size.Width / outputSize.Width, scaleY = size.Height / outputSize.Height;
            double centerX = (blurArea.X + blurArea.Width / 2) * scaleX, centerY = (blurArea.Y + blurArea.Height / 2) * scaleY;
            double radiusX = blurArea.Width / 2 * scaleX, radiusY = blurArea.Height / 2 * scaleY;

            var weights = new byte[width * height];
            for (int y = 0; y < height; y++)
            {
                double dy = y + 0.5 - centerY;
                for (int x = 0; x < width; x++)
                {
                    double distance, fade;
                    if (blurType == BlurEffectType.LinearBlur)
                    {
                        distance = Math.Abs(dy) - radiusY;
                        fade = radiusY;
                    }
                    else
                    {
                        // Measured in units of radiusX·radiusY, in which the inscribed ellipse is
                        // a circle.
                        double dx = x + 0.5 - centerX;
                        distance = Math.Sqrt(dx * radiusY * dx * radiusY + dy * radiusX * dy * radiusX) - radiusX * radiusY;
                        fade = radiusX * radiusY;
                    }

                    double t = distance <= 0 ? 0 : (distance >= fade ? 1 : distance / fade);
                    weights[y * width + x] = (byte)Math.Round(255 * t * t * (3 - 2 * t));
                }
            }
            return weights;
        }
    }
}
