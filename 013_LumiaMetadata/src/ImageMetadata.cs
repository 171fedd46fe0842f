using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Lumia.JpegEditDetectionLibrary;
using Lumia.Metadata.Interface;
using Lumia.Metadata.Jpeg;
using MetaDataLibrary;
using Windows.Foundation;

namespace Lumia.Metadata
{
    /// <summary>
    /// The metadata of one picture, read from the whole stream from position 0 (the stream is left
    /// at its end). A JPEG's settings are read through Metadata, which is kept for writing the
    /// edited picture; a PNG gives only its size.
    /// </summary>
    public class ImageMetadata : IImageMetadata, IMasterImageMetadata
    {
        private const string EXIF_HEADER = "Exif\0\0";
        private const int EXIF_ORIENTATION_TAG = 0x0112;
        private const int PNG_WIDTH_OFFSET = 16; // after the signature, the IHDR length and type
        private static readonly byte[] PngSignature = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };

        /// <summary>
        /// A stream whose content does not match a JPEG or PNG imageType throws
        /// UnsupportedFileException; an UNKNOWN stream that is neither is left empty.
        /// </summary>
        public ImageMetadata(Stream stream, FileType fileType, ImageType imageType)
        {
            this.ExifFlag = 1;
            bool isJpeg = JpegHelper.IsValidJpegStream(stream);
            bool isPng = HasValidImagePNGStream(stream);
            if ((imageType == ImageType.JPEG && !isJpeg) || (imageType == ImageType.PNG && !isPng))
            {
                throw new UnsupportedFileException("The stream holds no " + imageType + " image");
            }

            byte[] data;
            stream.Position = 0;
            using (var buffer = new MemoryStream())
            {
                stream.CopyTo(buffer);
                data = buffer.ToArray();
            }

            if (isJpeg)
            {
                ReadJpeg(data, fileType);
            }
            else if (isPng)
            {
                this.ImageSize = new Size(ReadBigEndian(data, PNG_WIDTH_OFFSET, 4), ReadBigEndian(data, PNG_WIDTH_OFFSET + 4, 4));
            }
        }

        public MetaDataLib Metadata { get; private set; }

        public Dictionary<string, string> Filters { get; private set; }
        public Dictionary<string, string> BlurValues { get; private set; }
        public Dictionary<string, string> DepthOfFieldValues { get; private set; }
        public Dictionary<string, string> ColorPop { get; private set; }

        /// <summary>
        /// The masks as stored in their custom markers (compressed by the writer), or null.
        /// </summary>
        public byte[] ColorpopMask { get; private set; }
        public byte[] DofMask { get; private set; }
        public Size ImageSize { get; private set; }
        /// <summary>
        /// For a master file, the region stored for the high-res file.
        /// </summary>
        public StoredROI CurrentROI { get; private set; }
        public StoredROI OriginalROI { get; private set; }
        public string Effect { get; private set; }
        public string RedEyes { get; private set; }
        public bool AutoFix { get; private set; }
        /// <summary>
        /// The EXIF orientation (1 when there is none); 5 to 8 swap width and height.
        /// </summary>
        public ushort ExifFlag { get; private set; }
        public bool IsRotated { get; private set; }
        public bool HasParsingError { get; private set; }
        public bool ContainsEditDetection { get; private set; }

        /// <summary>
        /// Whether the stream starts with the PNG signature; reads from position 0 and leaves the
        /// position there.
        /// </summary>
        public bool HasValidImagePNGStream(Stream stream)
        {
            stream.Position = 0;
            var signature = new byte[PngSignature.Length];
            int read = stream.ReadAtLeast(signature, signature.Length, false);
            stream.Position = 0;
            return read == signature.Length && signature.SequenceEqual(PngSignature);
        }

        /// <summary>
        /// A parse failure sets HasParsingError and leaves the settings, regions and masks empty.
        /// </summary>
        private void ReadJpeg(byte[] data, FileType fileType)
        {
            this.Metadata = new MetaDataLib();
            this.ImageSize = MetadataService.GetImageSize(data);
            this.ContainsEditDetection = JpegEditDetection.Detect(new MemoryStream(data)) != JpegEditDetection.EditDetectionResult.Failed;

            byte[] dofMask, colorpopMask;
            ushort exifFlag = 1;
            try
            {
                this.Metadata.LoadImageAndMetaData(data);
                var helper = new JpegHelper();
                var markers = helper.GetMarkersFromJpegData(data);
                dofMask = ReadCustomMarkerData(MetadataKeys.DOF_HEADER, markers, data);
                colorpopMask = ReadCustomMarkerData(MetadataKeys.COLORPOP_HEADER, markers, data);
                var exif = helper.FindMatchingApp1Marker(EXIF_HEADER, markers, data);
                if (exif != null)
                {
                    exifFlag = ReadExifOrientation(data, exif.DataIndex + EXIF_HEADER.Length);
                }
            }
            catch (Exception)
            {
                this.HasParsingError = true;
                return;
            }

            this.DofMask = dofMask;
            this.ColorpopMask = colorpopMask;
            this.ExifFlag = exifFlag;
            this.IsRotated = exifFlag >= 5 && exifFlag <= 8;

            var metadata = this.Metadata;
            this.CurrentROI = fileType == FileType.MasterFile ? metadata.HighressFileROI : metadata.CurrentROI;
            this.OriginalROI = metadata.OriginalROI;
            this.Filters = ReadSettings(metadata.Filters);
            this.BlurValues = ReadSettings(metadata.Blur);
            this.DepthOfFieldValues = ReadSettings(metadata.DepthOfField);
            this.ColorPop = ReadSettings(metadata.ColorPop);
            this.Effect = metadata.Effect;
            this.RedEyes = metadata.RedEyes;
            bool autoFix;
            this.AutoFix = bool.TryParse(metadata.AutoFix, out autoFix) && autoFix;
        }

        /// <summary>
        /// Reads back the "key:value;" strings MetadataService writes; null when absent.
        /// </summary>
        private static Dictionary<string, string> ReadSettings(string settings)
        {
            if (settings == null)
            {
                return null;
            }

            var values = new Dictionary<string, string>();
            foreach (var item in settings.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int colon = item.IndexOf(':');
                if (colon > 0)
                {
                    values[item.Substring(0, colon)] = item.Substring(colon + 1);
                }
            }
            return values;
        }

        /// <summary>
        /// The data of every custom marker with header, joined in order (JpegExtender splits large
        /// data over several); null when there is none.
        /// </summary>
        private static byte[] ReadCustomMarkerData(string header, List<Marker> markers, byte[] data)
        {
            int headerLength = Encoding.ASCII.GetByteCount(header);
            var parts = markers.Where(marker => JpegHelper.IsApp1WithHeader(marker, header, data)).ToList();
            if (parts.Count == 0)
            {
                return null;
            }
            return parts.SelectMany(marker => data.Skip(marker.DataIndex + headerLength).Take(marker.DataLength - headerLength)).ToArray();
        }

        /// <summary>
        /// The orientation tag of the first IFD of the TIFF structure at tiff; 1 when it is absent.
        /// </summary>
        private static ushort ReadExifOrientation(byte[] data, int tiff)
        {
            bool littleEndian = data[tiff] == 'I';
            Func<int, int, int> read = (index, count) => littleEndian
                ? ReadBigEndian(data.Skip(index).Take(count).Reverse().ToArray(), 0, count)
                : ReadBigEndian(data, index, count);

            int ifd = tiff + read(tiff + 4, 4);
            int entries = read(ifd, 2);
            for (int i = 0; i < entries; i++)
            {
                int entry = ifd + 2 + (i * 12);
                if (read(entry, 2) == EXIF_ORIENTATION_TAG)
                {
                    return (ushort)read(entry + 8, 2);
                }
            }
            return 1;
        }

        private static int ReadBigEndian(byte[] data, int index, int count)
        {
            int value = 0;
            for (int i = 0; i < count; i++)
            {
                value = (value << 8) | data[index + i];
            }
            return value;
        }
    }
}
