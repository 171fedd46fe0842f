// Stand-in for the imaging library's custom callback interfaces (Lumia.Imaging.Custom): what the adapters call back on the managed custom classes.
using Windows.Foundation;
using Windows.Storage.Streams;

namespace Lumia.Imaging.Custom
{
    /// <summary>
    /// A per-pixel effect: gets its source pixels in the buffer it provides, and writes its target
    /// pixels into the other, both 0xAARRGGBB.
    /// </summary>
    public interface ICustomEffect
    {
        /// <summary>
        /// Null when there is nothing to load.
        /// </summary>
        IAsyncAction LoadAsync();

        IBuffer ProvideSourceBuffer(Size imageSize);

        IBuffer ProvideTargetBuffer(Size imageSize);

        void Process(Rect rect);
    }

    /// <summary>
    /// A source that fills the buffer it provides with 0xAARRGGBB pixels.
    /// </summary>
    public interface ICustomImageSource
    {
        IAsyncAction LoadAsync();

        IBuffer ProvideBuffer(Size imageSize);

        void Process(Rect rect);
    }

    /// <summary>
    /// A sub-pipeline packaged as one provider.
    /// </summary>
    public interface IEffectGroup
    {
        /// <summary>
        /// Null when there is nothing to load.
        /// </summary>
        IAsyncAction LoadAsync();

        /// <summary>
        /// The provider to render for the given source.
        /// </summary>
        IImageProvider PrepareGroup(IImageProvider groupSource);
    }

    /// <summary>
    /// A filter that processes an image block by block.
    /// </summary>
    public interface ICustomFilter
    {
        /// <summary>
        /// Null when there is nothing to prepare.
        /// </summary>
        IAsyncAction PrepareAsync();

        ICustomFilterResponse BeginProcessing(ICustomFilterRequest request);

        void ProcessBlock(CustomFilterBlockParameters blockParameters);
    }

    /// <summary>
    /// A block filter whose blocks are processed in sessions, one session a thread.
    /// </summary>
    public interface ICustomFilter2 : ICustomFilter
    {
        ICustomFilterSession CreateSession();
    }

    public interface ICustomFilterSession
    {
        ICustomFilterResponse BeginProcessing(ICustomFilterRequest request);

        void ProcessBlock(CustomFilterBlockParameters blockParameters);
    }

    /// <summary>
    /// What a block needs: its lengths in bytes, 4 a pixel.
    /// </summary>
    public interface ICustomFilterRequest
    {
        ColorMode PreferredColorMode { get; }

        uint SourceBufferLength { get; }

        uint TargetBufferLength { get; }

        /// <summary>
        /// The whole image's size.
        /// </summary>
        Size ImageSize { get; }
    }

    /// <summary>
    /// The buffers a session gives for its blocks, and the colour mode it takes them in.
    /// </summary>
    public interface ICustomFilterResponse
    {
        ColorMode ColorMode { get; }

        IBuffer SourceBuffer { get; }

        IBuffer TargetBuffer { get; }
    }

    /// <summary>
    /// One block: where its first pixel is in the source buffer (pixels) and that buffer's row
    /// length, and the block's place in the image. The target buffer holds the block alone.
    /// </summary>
    public struct CustomFilterBlockParameters
    {
        public uint SourceStartIndex;
        public int SourcePitch;
        public int X;
        public int Y;
        public int Width;
        public int Height;
    }
}
