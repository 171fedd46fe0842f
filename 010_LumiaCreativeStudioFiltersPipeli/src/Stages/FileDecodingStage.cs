namespace Lumia.CreativeStudio.FiltersPipeline.Stages
{
    using System.Diagnostics.CodeAnalysis;
    using Annotations;
    using Windows.Storage.Streams;
    using Lumia.Imaging;

    /// <summary>
    /// First stage of a chain, which supplies the decoded JPEG and ignores any incoming source.
    /// </summary>
    [SuppressMessage("TodoComment", "CR009:TodoCommentMessage")]
    public sealed class FileDecodingStage : InitialStage
    {
        private readonly BufferImageSource _jpegImageSource;

        /// <summary>
        /// Initializes a new instance of the <see cref="FileDecodingStage" /> class.
        /// </summary>
        /// <param name="jpeg">The JPEG data.</param>
        public FileDecodingStage(IBuffer jpeg)
        {
            _jpegImageSource = new BufferImageSource(jpeg);
            // Starts dirty so the first prepare builds the chain from this image.
            SetDirty();
        }

        protected internal override IImageProvider DoPrepareImageProvider(IImageProvider source)
        {
            // The same buffer source is returned on every prepare, and the source argument is
            // always ignored.
            return _jpegImageSource;
        }

        public override void Dispose()
        {
            base.Dispose();
            _jpegImageSource.Dispose();
        }    
    }
}
