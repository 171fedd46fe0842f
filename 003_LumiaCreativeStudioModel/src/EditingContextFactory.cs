using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Lumia.CreativeStudio.Model
{
    /// <summary>
    /// Builds an editing context from the photo source last registered through SetPhotoStream or
    /// SetPhotoPath, which is static state shared by every instance.
    /// </summary>
    public class EditingContextFactory
    {
        public enum MasterFilePolicy
        {
            CreateMasterFileIfDoesntExist,
            DoNotCreateMasterFile
        }

        private static Stream _photoStream;
        private static string _photoPath;
        private static string _photoName;
        private static ImageSourceType _mode;


        public Contracts.IEditingContext CurrentContext
        {
            get; set;
        }

        public Contracts.IFileManager Manager { get; set; }

        
        /// <summary>
        /// Copies the caller's stream into memory, so the caller may close its own stream
        /// afterwards. The copy reads from the caller's current position.
        /// </summary>
        public static void SetPhotoStream(Stream stream, string imageName)
        {
            _photoStream = new MemoryStream();
            stream.CopyTo(_photoStream);

            _photoName = imageName;
            _mode = ImageSourceType.Stream;
        }

        public static void SetPhotoPath(string path)
        {
            _photoPath = path;
            _mode = ImageSourceType.Path;
        }

        /// <summary>
        /// Throws InvalidOperationException if neither setter has been called, because _mode then
        /// keeps its default value.
        /// </summary>
        public async Task CreateContextAsync(CancellationToken token)
        {
            ImageInfo info;
            switch (_mode)
            {
                case ImageSourceType.Stream:
                    // The buffered stream is disposed after loading but the field still refers to
                    // it, so a second call in Stream mode needs a fresh SetPhotoStream first.
                    using (var imageStream = _photoStream)
                    {
                        info = await CreateImageInfoAsync(_photoName,imageStream,token);
                    }
                    break;
                case ImageSourceType.Path:
                    info = await CreateImageInfoAsync(_photoPath, token);
                    break;
                default: throw new InvalidOperationException("Unknown mode");
            }

            CurrentContext = new EditingContext(info);
        }

        /// <summary>
        /// Takes its path directly and ignores the static source fields.
        /// </summary>
        public static async Task<EditingContext> CreateContextAsync(string path, CancellationToken token)
        {
            if (string.IsNullOrEmpty(path)) throw new ArgumentException("image path can't be null or empty");

            var info = await CreateImageInfoAsync(path, token);

            var context = new EditingContext(info);
            return context;
        }


        private static async Task<ImageInfo> CreateImageInfoAsync(string imageName, Stream imageStream, CancellationToken token)
        {
            var info = new ImageInfo(imageName, imageStream)
            {
                ImageData = await ImageInfo.LoadImageDataFromStreamAsync(imageStream, token)
            };
            await PrepareImageInfo(info, token);
            return info;
        }

        private static async Task<ImageInfo> CreateImageInfoAsync(string path, CancellationToken token)
        {
            var info = new ImageInfo(path) 
            { 
                ImageData = await ImageInfo.LoadImageDataFromPathAsync(path, token)
            };
            await PrepareImageInfo(info, token);
            return info;
        }

        /// <summary>
        /// Loads master image data first. Crop regions and adjustments are reset only when no saved
        /// master file exists, so saved edits survive.
        /// </summary>
        private static async Task PrepareImageInfo(ImageInfo imageInfo, CancellationToken token)
        {
            await imageInfo.InitializeMasterImageData(token);

            if (!imageInfo.HasMasterFile)
            {
                imageInfo.ResetRoisAndAdjustments();
            }
        }
    }
}
