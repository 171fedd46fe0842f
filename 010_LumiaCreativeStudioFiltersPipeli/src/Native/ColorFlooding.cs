using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Lumia.Imaging;
using Windows.Foundation;

namespace Lumia.CreativeStudio.ImagingSDK.Extensions.Native
{
    /// <summary>
    /// Floods the colour of a picture into its colour-pop editing mask from tapped points.
    /// </summary>
    public class ColorFlooding : IDisposable
    {
        /// <summary>
        /// A pixel is flooded when its red, green and blue lie at most this far (as a distance in
        /// the 0 to 255 cube) from those of the tapped pixel.
        /// </summary>
        private const int Tolerance = 48;

        private uint[] _pixels;
        private readonly int _width;
        private readonly int _height;
        private readonly Bitmap _editingMask;

        /// <param name="originalBgra">The picture, in Bgra8888.</param>
        /// <param name="editingMask">The editing mask of the picture's size that the floods change.</param>
        public ColorFlooding(Bitmap originalBgra, Bitmap editingMask)
        {
            _pixels = BitmapUtils.GetPixels(originalBgra);
            _width = (int)originalBgra.Dimensions.Width;
            _height = (int)originalBgra.Dimensions.Height;
            _editingMask = editingMask;
        }

        /// <summary>
        /// Lets the colour through the editing mask (makes it transparent) over the area of
        /// similar colour around (x, y): the pixels reached from it through side-by-side
        /// neighbours each within 48 of the tapped pixel's colour.
        /// </summary>
        public IAsyncAction Flood(int x, int y)
        {
            return Task.Run(() =>
            {
                bool[] flooded = FindArea(x, y);
                BitmapUtils.SetAlpha(_editingMask, 0, (px, py) => flooded[py * _width + px]);
            }).AsAsyncAction();
        }

        private bool[] FindArea(int x, int y)
        {
            var flooded = new bool[_pixels.Length];
            uint seed = _pixels[y * _width + x];
            var pending = new Stack<int>();
            flooded[y * _width + x] = true;
            pending.Push(y * _width + x);
            while (pending.Count > 0)
            {
                int index = pending.Pop();
                int px = index % _width;
                int py = index / _width;
                if (px > 0) Visit(index - 1, seed, flooded, pending);
                if (px < _width - 1) Visit(index + 1, seed, flooded, pending);
                if (py > 0) Visit(index - _width, seed, flooded, pending);
                if (py < _height - 1) Visit(index + _width, seed, flooded, pending);
            }
            return flooded;
        }

        private void Visit(int index, uint seed, bool[] flooded, Stack<int> pending)
        {
            if (!flooded[index] && IsSimilar(_pixels[index], seed))
            {
                flooded[index] = true;
                pending.Push(index);
            }
        }

        private static bool IsSimilar(uint pixel, uint seed)
        {
            int r = (int)(pixel >> 16 & 0xFF) - (int)(seed >> 16 & 0xFF);
            int g = (int)(pixel >> 8 & 0xFF) - (int)(seed >> 8 & 0xFF);
            int b = (int)(pixel & 0xFF) - (int)(seed & 0xFF);
            return r * r + g * g + b * b <= Tolerance * Tolerance;
        }

        public void Dispose()
        {
            _pixels = null;
        }
    }
}
