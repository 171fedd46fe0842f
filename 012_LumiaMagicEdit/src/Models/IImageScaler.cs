using System.Threading.Tasks;
using Windows.Foundation;

namespace Lumia.MagicEdit.Models
{
    public interface IImageScaler
    {
        /// <summary>
        /// Crops the JPEG image to the rectangle (in 0..1 coordinates) and scales it down to about
        /// 5 MP.
        /// </summary>
        Task<byte[]> ScaleAsync(byte[] image, Rect normalizedCropRect);
    }
}
