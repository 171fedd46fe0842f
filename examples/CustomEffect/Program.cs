// Turns a JPEG into its inverse through a custom effect:
//     dotnet run --project examples/CustomEffect -- in.jpg out.jpg
using System;
using System.IO;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading.Tasks;
using Lumia.Imaging;
using Lumia.Imaging.Custom;
using Windows.Storage.Streams;

namespace CustomEffectExample
{
    /// <summary>
    /// Inverts red, green and blue of each pixel, and keeps alpha.
    /// </summary>
    public class InvertEffect : CustomEffectBase
    {
        public InvertEffect(IImageProvider source) : base(source)
        {
        }

        protected override void OnProcess(PixelRegion sourcePixelRegion, PixelRegion targetPixelRegion)
        {
            // Source and target rows each have their own start index, so each side is read or
            // written through its own index.
            targetPixelRegion.ForEachRow(sourcePixelRegion, (sourceStartIndex, targetStartIndex, width, startPosition) =>
            {
                for (int x = 0; x < width; x++)
                {
                    // Pixels are packed ARGB words, so the XOR flips the low 24 bits and leaves
                    // alpha as it is: 0xFF102030 becomes 0xFFEFDFCF.
                    targetPixelRegion.ImagePixels[targetStartIndex + x] = sourcePixelRegion.ImagePixels[sourceStartIndex + x] ^ 0x00FFFFFF;
                }
            });
        }
    }

    public static class Program
    {
        public static async Task<int> Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.Error.WriteLine("usage: CustomEffect IN.jpg OUT.jpg");
                return 1;
            }

            // The file stream stays open until rendering ends, because the source reads from it
            // only when the renderer asks for pixels.
            using (var input = File.OpenRead(args[0]))
            using (var source = new StreamImageSource(input))
            using (var effect = new InvertEffect(source))
            using (var renderer = new JpegRenderer(effect))
            {
                IBuffer jpeg = await renderer.RenderAsync();
                File.WriteAllBytes(args[1], jpeg.ToArray());
            }
            return 0;
        }
    }
}
