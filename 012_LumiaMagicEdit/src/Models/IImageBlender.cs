using System.Threading.Tasks;

namespace Lumia.MagicEdit.Models
{
    public interface IImageBlender
    {
        /// <summary>
        /// Blends two JPEG images: opacity 0 gives the first, 1 the second.
        /// </summary>
        Task<byte[]> RenderAsync(byte[] imageOneJpeg, byte[] imageTwoJpeg, double opacity);
    }
}
