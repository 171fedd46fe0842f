// Part of the camera stand-in (Windows.Media.Capture): the picture the camera sees, from CAMERA_SOURCE_IMAGE or a grey gradient.
using System;
using System.Collections.Generic;
using System.IO;
using Windows.Graphics.Imaging;

namespace Windows.Media.Capture
{
    /// <summary>
    /// The scene in front of the stand-in camera: the JPEG or PNG file named by the environment variable
    /// CAMERA_SOURCE_IMAGE, read when the camera is initialised, else a grey gradient from black at the left
    /// to white at the right. Frames of any size are the scene scaled to that size.
    /// </summary>
    internal sealed class FrameSource
    {
        private readonly byte[] m_file;
        private readonly Dictionary<long, byte[]> m_scaled = new Dictionary<long, byte[]>();
        private byte[] m_rgba;
        private int m_width;
        private int m_height;

        private FrameSource(byte[] file)
        {
            m_file = file;
        }

        public static FrameSource Open()
        {
            var path = Environment.GetEnvironmentVariable("CAMERA_SOURCE_IMAGE");
            return new FrameSource(string.IsNullOrEmpty(path) ? null : File.ReadAllBytes(path));
        }

        private bool IsJpeg
        {
            get { return m_file != null && m_file.Length > 2 && m_file[0] == 0xFF && m_file[1] == 0xD8; }
        }

        /// <summary>
        /// The scene as RGBA pixels of the given size.
        /// </summary>
        public byte[] Rgba(uint width, uint height)
        {
            lock (m_scaled)
            {
                byte[] result;
                long key = ((long)width << 32) | height;
                if (!m_scaled.TryGetValue(key, out result))
                {
                    result = m_file == null ? Gradient((int)width, (int)height) : ScaleFile((int)width, (int)height);
                    m_scaled[key] = result;
                }
                return result;
            }
        }

        /// <summary>
        /// A photo: the source file itself when it is a JPEG, else the scene encoded at the given size.
        /// </summary>
        public byte[] Photo(uint width, uint height, out uint photoWidth, out uint photoHeight)
        {
            if (IsJpeg)
            {
                int w, h;
                ImageCodec.ReadSize(m_file, out w, out h);
                photoWidth = (uint)w;
                photoHeight = (uint)h;
                return m_file;
            }
            photoWidth = width;
            photoHeight = height;
            return Jpeg(width, height);
        }

        public byte[] Jpeg(uint width, uint height)
        {
            return ImageCodec.EncodeJpeg(Rgba(width, height), (int)width, (int)height);
        }

        public byte[] Bgra(uint width, uint height)
        {
            var bgra = (byte[])Rgba(width, height).Clone();
            for (int i = 0; i < bgra.Length; i += 4)
            {
                byte r = bgra[i];
                bgra[i] = bgra[i + 2];
                bgra[i + 2] = r;
            }
            return bgra;
        }

        /// <summary>
        /// NV12: the luma plane, then the chroma plane with U and V interleaved at half resolution (BT.601).
        /// </summary>
        public byte[] Nv12(uint width, uint height)
        {
            var rgba = Rgba(width, height);
            int w = (int)width, h = (int)height;
            var nv12 = new byte[w * h + ((w + 1) / 2) * ((h + 1) / 2) * 2];
            for (int y = 0; y < h; y++)
            {
                for (int x = 0; x < w; x++)
                {
                    int i = (y * w + x) * 4;
                    int r = rgba[i], g = rgba[i + 1], b = rgba[i + 2];
                    nv12[y * w + x] = (byte)((66 * r + 129 * g + 25 * b + 128 >> 8) + 16);
                    if (x % 2 == 0 && y % 2 == 0)
                    {
                        int uv = w * h + (y / 2) * ((w + 1) / 2) * 2 + x;
                        nv12[uv] = (byte)((-38 * r - 74 * g + 112 * b + 128 >> 8) + 128);
                        nv12[uv + 1] = (byte)((112 * r - 94 * g - 18 * b + 128 >> 8) + 128);
                    }
                }
            }
            return nv12;
        }

        private static byte[] Gradient(int width, int height)
        {
            var rgba = new byte[width * height * 4];
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    byte grey = (byte)(width > 1 ? x * 255 / (width - 1) : 128);
                    int i = (y * width + x) * 4;
                    rgba[i] = rgba[i + 1] = rgba[i + 2] = grey;
                    rgba[i + 3] = 255;
                }
            }
            return rgba;
        }

        private byte[] ScaleFile(int width, int height)
        {
            if (m_rgba == null)
            {
                m_rgba = ImageCodec.Decode(m_file, out m_width, out m_height);
            }
            return ImageCodec.Scale(m_rgba, m_width, m_height, width, height);
        }
    }
}
