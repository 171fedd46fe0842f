// Stand-in for the imaging library's custom filter adapter (Lumia.Imaging.Custom.CustomFilterAdapter): runs a block filter over a filter effect's image.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading.Tasks;
using Windows.Foundation;

namespace Lumia.Imaging.Custom
{
    /// <summary>
    /// Cuts the image into blocks, and has the filter process them in parallel, one session a
    /// worker. Each block comes with its margins: pixels from beyond the image's border are
    /// taken from the opposite side when borders wrap, else from the nearest edge.
    /// </summary>
    public sealed class CustomFilterAdapter : IDisposable
    {
        private const int BlockSize = 64;

        private ICustomFilter2 m_filter;

        public CustomFilterAdapter(ICustomFilter2 filter)
        {
            m_filter = filter;
        }

        public Margins BlockMargins { get; set; }

        public bool WrapBorders { get; set; }

        public IAsyncAction PrepareAsync()
        {
            return Rendering.RunAsync(m_filter.PrepareAsync()).AsAsyncAction();
        }

        /// <summary>
        /// Replaces the effect's image with the filtered one.
        /// </summary>
        public void Apply(IFilterEffect filterEffect)
        {
            var effect = (FilterEffect)filterEffect;
            effect.Image = Filter(effect.Image);
        }

        /// <summary>
        /// Blocks are cut when the filter is applied, so there is nothing to lock.
        /// </summary>
        public bool Lock(RenderRequest renderRequest)
        {
            return true;
        }

        public void Dispose()
        {
            m_filter = null;
        }

        private BgraImage Filter(BgraImage image)
        {
            var blocks = new List<Rect>();
            for (int y = 0; y < image.Height; y += BlockSize)
            {
                for (int x = 0; x < image.Width; x += BlockSize)
                {
                    blocks.Add(new Rect(x, y, Math.Min(BlockSize, image.Width - x), Math.Min(BlockSize, image.Height - y)));
                }
            }

            var result = new BgraImage(image.Width, image.Height);
            Parallel.ForEach(blocks,
                () => m_filter.CreateSession(),
                (block, loop, session) =>
                {
                    ProcessBlock(session, image, block, result);
                    return session;
                },
                session => (session as IDisposable)?.Dispose());
            return result;
        }

        private void ProcessBlock(ICustomFilterSession session, BgraImage image, Rect block, BgraImage result)
        {
            int left = (int)BlockMargins.Left, top = (int)BlockMargins.Top;
            int blockX = (int)block.X, blockY = (int)block.Y, width = (int)block.Width, height = (int)block.Height;
            int pitch = left + width + (int)BlockMargins.Right;
            int rows = top + height + (int)BlockMargins.Bottom;

            ICustomFilterResponse response = session.BeginProcessing(
                new Request(ColorMode.Bgra8888, (uint)(pitch * rows * 4), (uint)(width * height * 4), image.Size));

            var source = new BgraImage(pitch, rows);
            for (int y = 0; y < rows; y++)
            {
                int imageY = Inside(blockY - top + y, image.Height);
                for (int x = 0; x < pitch; x++)
                {
                    uint pixel = image.Pixels[imageY * image.Width + Inside(blockX - left + x, image.Width)];
                    source.Pixels[y * pitch + x] = ColorConversion.FromBgra(pixel, response.ColorMode);
                }
            }
            source.ToBytes().CopyTo(response.SourceBuffer);

            session.ProcessBlock(new CustomFilterBlockParameters
            {
                SourceStartIndex = (uint)(top * pitch + left),
                SourcePitch = pitch,
                X = blockX,
                Y = blockY,
                Width = width,
                Height = height,
            });

            byte[] target = response.TargetBuffer.ToArray();
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    uint pixel = BitConverter.ToUInt32(target, (y * width + x) * 4);
                    result.Pixels[(blockY + y) * image.Width + blockX + x] = ColorConversion.ToBgra(pixel, response.ColorMode);
                }
            }
        }

        /// <summary>
        /// A row or column inside the image for one that may lie beyond its border.
        /// </summary>
        private int Inside(int position, int length)
        {
            if (WrapBorders)
            {
                return ((position % length) + length) % length;
            }
            return Math.Max(0, Math.Min(length - 1, position));
        }

        private sealed class Request : ICustomFilterRequest
        {
            public Request(ColorMode preferredColorMode, uint sourceBufferLength, uint targetBufferLength, Size imageSize)
            {
                PreferredColorMode = preferredColorMode;
                SourceBufferLength = sourceBufferLength;
                TargetBufferLength = targetBufferLength;
                ImageSize = imageSize;
            }

            public ColorMode PreferredColorMode { get; }

            public uint SourceBufferLength { get; }

            public uint TargetBufferLength { get; }

            public Size ImageSize { get; }
        }
    }
}
