using System;
using System.IO;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading;
using System.Threading.Tasks;
using Lumia.CreativeStudio.FiltersPipeline;
using Lumia.CreativeStudio.FiltersPipeline.Annotations;
using Lumia.Metadata;
using Lumia.Metadata.Interface;
using SinglePhotoViewerUserControl;
using Windows.Storage.Streams;
using Point = Windows.Foundation.Point;
using Size = Windows.Foundation.Size;

namespace Lumia.CreativeStudio.Model
{
    /// <summary>
    /// One picture's file identity, size, crop regions, stored edit settings and pixel data, with
    /// an optional full-resolution master file.
    /// </summary>
    public sealed class ImageInfo
    {
        #region Public properties

        public MasterFileType MasterfileType;

        public ImageType ImageType { get; set; }

        [CanBeNull]
        public string ImagePath { get; set; }

        public string MasterPath { get; set; }

        [NotNull]
        public string ImageName { get; private set; }
        
        public bool IsMasterImageDataLoaded { get; set; }

        public bool IsImageDataLoaded { get; set; }
        public bool ContainsLivingImage { get; set; }

        public bool HasMasterFile
        {
            get { return this.MasterfileType != MasterFileType.None; }
        }

        /// <summary>
        /// Paths on other drives count as local. On drive C, only paths under the public pictures
        /// folder count; the folder test ignores case, but the drive test matches only an
        /// upper-case "C:".
        /// </summary>
        public bool IsLocalImage
        {
            get
            {
                return ImagePath != null && (!ImagePath.StartsWith("C:") ||
                                             ImagePath.ToLower().StartsWith("c:\\data\\users\\public\\pictures\\"));
            }
        }

        /// <summary>
        /// Assigning null only clears the loaded flag and keeps the previous array.
        /// </summary>
        public byte[] ImageData
        {
            get { return this._imageData; }
            set
            {
                if (value != null)
                {
                    this._imageData = value;
                    this.IsImageDataLoaded = true;
                    return;
                } 
                this.IsImageDataLoaded = false;
            }
        }

        public byte[] MasterImageData
        {
            get { return this._masterImageData; }
            private set
            {
                if (value != null)
                {
                    this._masterImageData = value;
                    this.IsMasterImageDataLoaded = true;
                    return;
                }
                this.IsMasterImageDataLoaded = false;
            }
        }

        /// <summary>
        /// Throws if the master data has not been loaded, because MasterImageData is then null.
        /// </summary>
        public IBuffer MasterImageBuffer
        {
            get { return this.MasterImageData.AsBuffer(); }
        }

        public string BestQualityImagePath
        {
            get { return this.MasterPath ?? this.ImagePath; }
        }

        public Size BestQualityImageSize
        {
            get { return this.MasterPath != null ? this.MasterImageSize : this.ImageSize; }
        }

        public ImageOrientation MasterOrientation
        {
            get
            {
                var imageSize = this.MasterImageSize;
                return imageSize.Width > this.MasterImageSize.Height
                           ? ImageOrientation.Landscape
                           : ImageOrientation.Portrait;
            }
        }

        public ImageOrientation Orientation
        {
            get
            {
                var imageSize = this.ImageSize;
                return imageSize.Width > this.ImageSize.Height
                           ? ImageOrientation.Landscape
                           : ImageOrientation.Portrait;
            }
        }

        public RegionOfInterest OriginalRegionOfInterest { get; private set; }

        public RegionOfInterest Roi { get; set; }

        public Size ImageSize { get; set; }

        public Size MasterImageSize { get; private set; }

        /// <summary>
        /// Always at least 1: long side divided by short side, e.g. 4000x3000 gives 1.333.
        /// </summary>
        public double AspectRatio { get; private set; }

        public ImageAdjustParams StoredParams { get; set; }
        #endregion

        #region Private Fields

        #region Backing fields

        private byte[] _imageData;
        private byte[] _masterImageData;

        #endregion

        #endregion

        #region C'tors

        public ImageInfo([NotNull] string imagePath)
        {
            this.ImagePath = imagePath;
            this.ImageName = Path.GetFileName(imagePath);
            MetadataService.Initialize(imagePath,this.Convert2MetadataImageType(GetImageTypeFromNameOrPath(imagePath)));
            LoadDataFromMetadata();
        }

        public ImageInfo([NotNull] string imageName, [NotNull] Stream imageStream)
        {
            ImageName = MetadataService.GetValidatedImageName(imageStream, imageName);
            MetadataService.Initialize(imageStream, this.Convert2MetadataImageType(GetImageTypeFromNameOrPath(ImageName)));
            LoadDataFromMetadata();
        }
        #endregion

        #region Public methods

        /// <summary>
        /// The default region covers the whole picture: centred at (0.5, 0.5), full relative size,
        /// no rotation.
        /// </summary>
        public void ResetRoisAndAdjustments()
        {
            this.StoredParams = new ImageAdjustParams();
            this.Roi = new RegionOfInterest(new Point(0.5,0.5),new Size(1,1),0.0f); 
            this.OriginalRegionOfInterest = new RegionOfInterest(new Point(0.5, 0.5), new Size(1, 1), 0.0f);
        }

        /// <summary>
        /// A master file is looked for only for JPEG pictures that have a path. Without a master,
        /// the picture's own bytes are copied and used as the master, PNG data being converted to
        /// JPEG first. ImageData must already be loaded in that case.
        /// </summary>
        public async Task InitializeMasterImageData(CancellationToken token)
        {
            // Set filetype
            if (this.ImagePath != null && this.ImageType == ImageType.Jpeg)
            {
                var fileInfo = FindMasterFileFromDisk(this.ImagePath);
                this.MasterfileType = fileInfo.Item1;
                this.MasterPath = fileInfo.Item2;
            }
            else
            {
                this.MasterfileType = MasterFileType.None;
            }

            // Set Master Image Data from disk
            if (this.MasterfileType != MasterFileType.None)
            {
                using (var file = File.Open(this.MasterPath, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    var metadata = MetadataService.GetMetadataInstanceForMasterFile(file);
                    // Reading the metadata moves the stream position, so it is rewound before the
                    // full file is read.
                    file.Rewind();
                    byte[] masterImageData = new byte[file.Length];
                    await file.ReadAsync(masterImageData, 0, masterImageData.Length, token);

                    token.ThrowIfCancellationRequested();

                    this.MasterImageData = masterImageData;
                    this.MasterImageSize = metadata.ImageSize;

                    // A region already loaded from the picture's own metadata takes precedence
                    // over the master file's.
                    if (this.OriginalRegionOfInterest == null)
                    {
                        if (metadata.OriginalROI != null)
                        {
                            this.OriginalRegionOfInterest = metadata.OriginalROI.ToRegionOfInterest();
                        }
                        else
                        {
                            this.OriginalRegionOfInterest = new RegionOfInterest(new Point(0.5, 0.5), new Size(1, 1), 0.0f);
                        }
                    }

                    if (metadata.CurrentROI != null && this.Roi == null)
                    {
                       this.Roi = metadata.CurrentROI.ToRegionOfInterest();
                    }
                }
            }
            else
            {
                // If we don't have master file, load jpg data and use that as master
                this.MasterImageSize = this.ImageSize;
                // The converted JPEG replaces ImageData itself, not only the master copy.
                if (this.ImageType == ImageType.Png)
                {
                    this.ImageData = await ImageProcessing.ConvertDataToJpeg(this.ImageData, this.MasterImageSize, token);
                    token.ThrowIfCancellationRequested();
                }

                var masterImageData = new byte[this.ImageData.Length];
                this.ImageData.CopyTo(masterImageData, 0);
                this.MasterImageData = masterImageData;
                this.OriginalRegionOfInterest = new RegionOfInterest(new Point(0.5, 0.5), new Size(1, 1), 0.0f);
            }

            // When no current region came from metadata, the current region starts as the same
            // object as the original region.
            if (this.Roi == null)
            {
                this.Roi = this.OriginalRegionOfInterest;
            }
        }
        #endregion

        #region Private methods

        public static async Task<byte[]> LoadImageDataFromPathAsync(string path, CancellationToken token)
        {
            using (var stream = File.OpenRead(path))
            {
                return await LoadImageDataFromStreamAsync(stream, token);
            }
        }

        public static async Task<byte[]> LoadImageDataFromStreamAsync(Stream stream, CancellationToken token)
        {
            // Always reads from the start, whatever the stream's position was. A stream without a
            // length cannot be read this way.
            stream.Rewind();
            var returnValue = new byte[stream.Length];
            var offset = 0;
            int read;
            while (offset < returnValue.Length &&
                   (read = await stream.ReadAsync(returnValue, offset, returnValue.Length - offset, token)) > 0)
            {
                offset += read;
            }
            token.ThrowIfCancellationRequested();
            return returnValue;
        }

        /// <summary>
        /// A "highress" file wins over a ".orig" file. With neither, the result is None paired with
        /// the original path, and the caller ignores that path.
        /// </summary>
        private static Tuple<MasterFileType, string> FindMasterFileFromDisk(string path)
        {
            if (path == null)
            {
                throw new ArgumentNullException("path");
            }

            var highressPath = FileManager.FormHighressPath(path);
            var dotOrigPath = FileManager.FormDotOrigPath(path);

            if (File.Exists(highressPath))
            {
                return new Tuple<MasterFileType, string>(MasterFileType.Highress, highressPath);
            }
            if (File.Exists(dotOrigPath))
            {
                return new Tuple<MasterFileType, string>(MasterFileType.DotOrig, dotOrigPath);
            }

            return new Tuple<MasterFileType, string>(MasterFileType.None, path);
        }

        private static double CalculateAspectRatio(Size image)
        {
            return image.Width >= image.Height
                ? image.Width/image.Height
                : image.Height/image.Width;
        }

        private void LoadDataFromMetadata()
        {
            var metadata = MetadataService.GetMetadata();
            this.ImageSize = metadata.ImageSize;
            this.AspectRatio = CalculateAspectRatio(this.ImageSize);

            if (metadata.CurrentROI != null)
            {
                this.Roi = metadata.CurrentROI.ToRegionOfInterest();
            }
            if (metadata.OriginalROI != null)
            {
                this.OriginalRegionOfInterest = metadata.OriginalROI.ToRegionOfInterest();
            }
            
            this.StoredParams = ImageParamsSerializer.Load(metadata);
        }

        /// <summary>
        /// Also sets this.ImageType as a side effect. Extensions not in the list throw
        /// UnsupportedFileException, so construction fails for them.
        /// </summary>
        private Lumia.Metadata.ImageType Convert2MetadataImageType(ImageType imgType)
        {
            switch (imgType)
            {
                case ImageType.Jpeg:
                    {
                        this.ImageType = ImageType.Jpeg;
                        return Lumia.Metadata.ImageType.JPEG;
                    }
                case ImageType.Png:
                    {
                        this.ImageType = ImageType.Png;
                        return Lumia.Metadata.ImageType.PNG;
                    }
                case ImageType.Unknown:
                    {
                        this.ImageType = ImageType.Unknown;
                        return Lumia.Metadata.ImageType.UNKNOWN;
                    }
                default:
                    throw new UnsupportedFileException("Not supported fileType");
            }
        }

        /// <summary>
        /// Case-insensitive. ".dat" maps to Unknown, which is still accepted; every other
        /// extension, or none at all, maps to NotSupported.
        /// </summary>
        private static ImageType GetImageTypeFromNameOrPath(string path)
        {
            var extension = path == null ? "" : Path.GetExtension(path);

            switch (extension.ToLower())
            {
                case ".jpg":
                    return ImageType.Jpeg;
                case ".png":
                    return ImageType.Png;
                case ".dat":
                    return ImageType.Unknown;
            }

            return ImageType.NotSupported;
        }
        #endregion
    }
}
