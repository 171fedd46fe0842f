namespace Lumia.CreativeStudio.FiltersPipeline
{
    /// <summary>
    /// Blurs packed 0xAARRGGBB pixels: three box passes each way, close to a gaussian whose
    /// radius is about the given one. Alpha is kept.
    /// </summary>
    internal static class BoxBlur
    {
        public static uint[] Blur(uint[] pixels, int width, int height, int radius)
        {
            var result = (uint[])pixels.Clone();
            if (radius < 1)
                return result;

            var temp = new uint[pixels.Length];
            for (int pass = 0; pass < 3; pass++)
            {
                BlurLines(result, temp, width, height, 1, width, radius);
                BlurLines(temp, result, height, width, width, 1, radius);
            }
            return result;
        }

        /// <summary>
        /// Blurs `count` lines of `length` pixels, `step` apart within a line and `lineStep` apart
        /// between lines; pixels past the ends repeat the edge one.
        /// </summary>
        private static void BlurLines(uint[] source, uint[] target, int length, int count, int step, int lineStep, int radius)
        {
            int window = 2 * radius + 1;
            for (int line = 0; line < count; line++)
            {
                int start = line * lineStep;
                int r = 0, g = 0, b = 0;
                for (int i = -radius; i <= radius; i++)
                {
                    uint p = source[start + Clamp(i, length) * step];
                    r += (int)(p >> 16) & 0xFF;
                    g += (int)(p >> 8) & 0xFF;
                    b += (int)p & 0xFF;
                }
                for (int i = 0; i < length; i++)
                {
                    int index = start + i * step;
                    target[index] = (source[index] & 0xFF000000) | (uint)(r / window) << 16 | (uint)(g / window) << 8 | (uint)(b / window);
                    uint outgoing = source[start + Clamp(i - radius, length) * step];
                    uint incoming = source[start + Clamp(i + radius + 1, length) * step];
                    r += ((int)(incoming >> 16) & 0xFF) - ((int)(outgoing >> 16) & 0xFF);
                    g += ((int)(incoming >> 8) & 0xFF) - ((int)(outgoing >> 8) & 0xFF);
                    b += ((int)incoming & 0xFF) - ((int)outgoing & 0xFF);
                }
            }
        }

        private static int Clamp(int i, int length)
        {
            return i < 0 ? 0 : (i >= length ? length - 1 : i);
        }
    }
}
