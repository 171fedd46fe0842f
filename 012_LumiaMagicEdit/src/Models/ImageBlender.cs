using System;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading.Tasks;
using Lumia.Imaging;
using Lumia.Imaging.Compositing;
using Windows.Storage.Streams;

namespace Lumia.MagicEdit.Models
{
    /// <summary>
    /// Processes JPEG image by blending.
    /// </summary>
    public class ImageBlender : IImageBlender
    {
        /// <summary>
        /// Processes JPEG image by blending.
        /// </summary>
        /// <param name="imageOneJpeg">The first JPEG image of the blending.</param>
        /// <param name="imageTwoJpeg">The second JPEG image of the blending.</param>
        /// <param name="opacity">
        /// The degree of the blending between the images.<br />
        /// When the value is 0.0, the blended image would be identical to the imageOneJpeg.<br />
        /// When the value is 1.0, the blended image would be identical to the imageTwoJpeg.
        /// </param>
        public async Task<byte[]> RenderAsync(byte[] imageOneJpeg, byte[] imageTwoJpeg, double opacity)
        {
            // Images are compared by reference, not content, and may be the same array.
            if (imageOneJpeg == null || imageTwoJpeg == null)
            {
                throw new InvalidOperationException("Image data must not be null.");
            }

            if (opacity < 0 || opacity > 1)
            {
                throw new InvalidOperationException("Opacity must be between 0 and 1.");
            }

            byte[] buffer = null;

            // The end points return the matching input array itself, with no re-encoding or
            // quality loss.
            if (opacity == 0.0)
            {
                // nothing done
                buffer = imageOneJpeg;
            }
            else if (opacity == 1.0)
            {
                // nothing done
                buffer = imageTwoJpeg;
            }
            else
            {
                using (var sourceOne = new BufferImageSource(imageOneJpeg.AsBuffer()))
                {
                    using (var sourceTwo = new BufferImageSource(imageTwoJpeg.AsBuffer()))
                    {
                        // Normal blend with global opacity mixes the second image over the first,
                        // so 0.3 gives 70% image one and 30% image two.
                        using (var blendEffect = new BlendEffect(sourceOne, sourceTwo, BlendFunction.Normal, opacity))
                        {
                            using (var renderer = new JpegRenderer(blendEffect))
                            {
                                IBuffer ibuffer = await renderer.RenderAsync();
                                buffer = ibuffer.ToArray();
                            }
                        }
                    }
                }
            }

            return buffer;
        }
    }
}
