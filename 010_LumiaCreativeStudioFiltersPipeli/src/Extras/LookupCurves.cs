using System;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading.Tasks;
using Windows.Foundation;
using Lumia.Imaging;
using Lumia.Imaging.Adjustments;

namespace Lumia.CreativeStudio.FiltersPipeline.Extras
{
    /// <summary>
    /// Tone curves read from a lookup-table image (see <see cref="LookupImage"/> for the path).
    /// The table is 256 × 1 pixels: pixel x holds the red, green and blue that an input of x
    /// becomes in each channel, so a grey ramp from black to white changes nothing. A table of
    /// another size is scaled to 256 × 1. Each output is multiplied by the gain, up to 255.
    /// </summary>
    public class LookupCurves
    {
        private const int TableLength = 256;

        private readonly string _path;
        private readonly double _gain;

        public LookupCurves(string path, double gain = 1.0)
        {
            _path = path;
            _gain = gain;
        }

        /// <summary>
        /// A curves filter with the table's red, green and blue curves.
        /// </summary>
        public async Task<IFilter> GetFilterAsync()
        {
            var size = new Size(TableLength, 1);
            var table = await new LookupImage(_path).GetAsync(size).ConfigureAwait(false);
            var bitmap = await table.GetBitmapAsync(new Bitmap(size, ColorMode.Bgra8888), OutputOption.Stretch).AsTask().ConfigureAwait(false);

            // Bgra8888 holds each pixel as the bytes blue, green, red, alpha.
            var pixels = bitmap.Buffers[0].Buffer.ToArray();
            return new CurvesFilter(CreateCurve(pixels, 2), CreateCurve(pixels, 1), CreateCurve(pixels, 0));
        }

        private Curve CreateCurve(byte[] pixels, int channel)
        {
            var points = new Point[TableLength];
            for (int x = 0; x < TableLength; x++)
            {
                points[x] = new Point(x, Math.Min(255, Math.Round(pixels[x * 4 + channel] * _gain)));
            }
            return new Curve(CurveInterpolation.Linear, points);
        }
    }
}
