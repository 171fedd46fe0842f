namespace Lumia.CreativeStudio.FiltersPipeline.Stages
{
    using System.Runtime.InteropServices.WindowsRuntime;
    using Annotations;
    using Lumia.Imaging;
    using Windows.Foundation;

    /// <summary>
    /// The depth-of-field blur: the background is blurred as by a lens, the foreground kept sharp.
    /// The segmentation mask (Gray8, scaled to the picture) tells them apart: 255 is foreground,
    /// 0 background, values between mix the two. BlurAuto blurs at a level of its own, Blur at the
    /// level set (1 to 255); the quality (0.25, 0.5 or 1.0) is the fraction of the picture's
    /// resolution the blur is computed at. Off, or no mask, passes the source through.
    /// </summary>
    internal sealed class BlurBackgroundStage : MaskedBlurStage
    {
        /// <summary>
        /// The blur slider's starting level.
        /// </summary>
        private const uint AutoBlurLevel = 57;

        private Bitmap _segmentationMask;
        private uint _blurLevel;
        private double _blurQuality;
        private DofBlurMode _blurMode;

        /// <summary>
        /// Initializes a new instance of the <see cref="BlurBackgroundStage"/> class.
        /// </summary>
        /// <param name="parent">The parent stage.</param>
        public BlurBackgroundStage([NotNull] Stage parent)
            : base(parent)
        {
        }

        public void SetSegmentationMask(Bitmap mask)
        {
            // Compares by reference, as the pipeline keeps the caller's mask by reference.
            if (mask != _segmentationMask)
            {
                _segmentationMask = mask;
                SetDirty();
            }
        }

        public void SetBlurLevel(uint blurLevel)
        {
            if (_blurLevel != blurLevel)
            {
                _blurLevel = blurLevel;
                SetDirty();
            }
        }

        public void SetBlurQuality(double blurQuality)
        {
            if (_blurQuality != blurQuality)
            {
                _blurQuality = blurQuality;
                SetDirty();
            }
        }

        public void SetBlurMode(DofBlurMode blurMode)
        {
            if (_blurMode != blurMode)
            {
                _blurMode = blurMode;
                SetDirty();
            }
        }

        protected override bool HasBlur
        {
            get { return _blurMode != DofBlurMode.Off && _segmentationMask != null; }
        }

        protected override MaskedBlurEffect CreateBlur([NotNull] IImageProvider source)
        {
            var mask = _segmentationMask;
            var level = _blurMode == DofBlurMode.BlurAuto ? AutoBlurLevel : _blurLevel;
            return new MaskedBlurEffect(source, size => GetBackgroundWeights(mask, size), level, _blurQuality);
        }

        /// <summary>
        /// The mask scaled to the size and inverted, so that the background weighs 255.
        /// </summary>
        private static byte[] GetBackgroundWeights([NotNull] Bitmap mask, Size size)
        {
            var scaled = new Bitmap(size, ColorMode.Gray8);
            scaled.CopyDataFrom(mask);
            byte[] weights = scaled.Buffers[0].Buffer.ToArray();
            for (int i = 0; i < weights.Length; i++)
            {
                weights[i] = (byte)(255 - weights[i]);
            }
            return weights;
        }
    }
}
