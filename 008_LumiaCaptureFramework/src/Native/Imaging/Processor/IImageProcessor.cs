namespace Lumia.CaptureFramework.Native.Imaging.Processor
{
    public delegate void NumberOfBuffersChangedHandler(uint available, uint max);

    public delegate void NumberOfBufferFailedHandler();

    public delegate void ScreenSizeImageGeneratedHandler(string path);

    public delegate void ProcessingImagesListChangedHandler(string fileNameList);

    /// <summary>
    /// The image processor as the camera roll uses it: loaded, it reports the rich captures being
    /// processed.
    /// </summary>
    public interface IImageProcessor
    {
        /// <summary>
        /// Raised with the screen-size images of the captures being processed, separated by ';'
        /// (empty when none).
        /// </summary>
        event ProcessingImagesListChangedHandler ProcessingImagesListChangedEvent;

        void Load();

        void Unload();
    }
}
