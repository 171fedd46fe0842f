using Lumia.JpegEditDetectionLibrary;
using Lumia.Metadata.Interface;
using MetaDataLibrary;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Windows.Foundation;
using Lumia.Metadata.Jpeg;

namespace Lumia.Metadata
{
    /// <summary>
    /// Keeps one shared ImageMetadata for the currently opened picture; Initialize must run before
    /// GetMetadata or the Add methods that use it.
    /// </summary>
    public class MetadataService
    {
        private const byte JPEG_MARKER_STARTCODE = 0xFF;
        private const byte JPEG_MARKER_SOF0 = 0xC0;
        private const byte JPEG_MARKER_DHT = 0xC4;
        private const byte JPEG_MARKER_JPG = 0xC8;
        private const byte JPEG_MARKER_DAC = 0xCC;
        private const byte JPEG_MARKER_SOF15 = 0xCF;
        private const byte JPEG_MARKER_SOI = 0xD8;
        private const byte JPEG_MARKER_EOI = 0xD9;
        private const int JPEG_MARKER_LENGTH = 2;
        private const int SOF_LENGTH_OFFSET = 2;
        /// <summary>
        /// Height is the big-endian 16-bit value at marker index plus 5 and 6, after the two length
        /// bytes and one precision byte.
        /// </summary>
        private const int SOF_HEIGHT_OFFSET = 5; // offset from marker 2, bytes
        private const int SOF_WIDTH_OFFSET = 7; // offset from marker 2, bytes

        private static ImageMetadata _imageMetadata;
        
        public static void Initialize(string path, ImageType type)
        {
            if (string.IsNullOrEmpty(path))
            {
                throw new ArgumentNullException("path");
            }

            using (var stream = File.OpenRead(path))
            {
                Initialize(stream, type);
            }
        }

        public static void Initialize(Stream stream, ImageType type)
        {
            // Replaces any metadata from a previously opened picture; the stream is not disposed
            // here.
            _imageMetadata = new ImageMetadata(stream, FileType.Normal, type);
        }

        public static string GetValidatedImageName(Stream stream, string imageName)
        {
            string ret = imageName;
            // Overwrites the shared metadata and then clears it, so GetMetadata throws after this
            // until Initialize runs again.
            _imageMetadata = new ImageMetadata(stream, FileType.Normal, ImageType.UNKNOWN);
            if (_imageMetadata.HasValidImagePNGStream(stream))
            {
                ret = Path.ChangeExtension(ret, ".png");
            }
            else
            {
                ret = Path.ChangeExtension(ret, ".jpg");
            }
            _imageMetadata = null;
            return ret;
        }

        /// <summary>
        /// ImageMetadata object will be returned if it has already been created for a previously opened picture.
        /// </summary>
        public static IImageMetadata GetMetadata()
        {
            if (_imageMetadata == null)
            {
                throw new NotInitializedException("Forgot to call Initialize?");
            }
            return _imageMetadata;
        }

        /// <summary>
        /// Creates a new instance for handling masters.
        /// </summary>
        public static IMasterImageMetadata GetMetadataInstanceForMasterFile(Stream stream)
        {
            return new ImageMetadata(stream, FileType.MasterFile, ImageType.JPEG);
        }

        // Returns image size in Size class
        // If no sizes has been found, new empty Size object will be returned (0,0)
        public static Size GetImageSize(byte[] jpegData)
        {
            if (jpegData == null)
            {
                throw new ArgumentNullException("jpegData");
            }

            // Throws when the data is shorter than two bytes or does not start with the SOI marker
            // 0xFF 0xD8.
            if (jpegData.Length < JPEG_MARKER_LENGTH ||
                jpegData[0] != JPEG_MARKER_STARTCODE ||
                jpegData[1] != JPEG_MARKER_SOI)
            {
                throw new UnsupportedFileException("no jpeg data detected");
            }

            for (int i = 2; i + 1 < jpegData.Length; i++)
            {
                // parse marker
                if (jpegData[i] == JPEG_MARKER_STARTCODE && jpegData[i+1] != JPEG_MARKER_STARTCODE)
                {
                    var type = jpegData[i+1];
                    int len = JPEG_MARKER_LENGTH;

                    if (type == JPEG_MARKER_SOI)
                    {
                        // SOI carries no length field, so only its two marker bytes are skipped.
                        len = JPEG_MARKER_LENGTH;
                    }
                    else if (type == JPEG_MARKER_EOI)
                    {
                        break;
                    }
                    else
                    {
                        // Needs both length bytes at i+2 and i+3 before reading them.
                        if (i + 3 >= jpegData.Length)
                        {
                            break;
                        }

                        // The segment length counts its own two bytes but not the marker; for
                        // example length bytes 0x00 0x11 give 17 + 2 = 19 bytes to skip.
                        len = (jpegData[i+2] << 8 | jpegData[i+3]) + JPEG_MARKER_LENGTH;

                        // The C0 to CF range includes DHT, JPG and DAC, which are not frame
                        // headers, so they are excluded.
                        if (type >= JPEG_MARKER_SOF0 && type <= JPEG_MARKER_SOF15 && 
                            type != JPEG_MARKER_DHT && type != JPEG_MARKER_JPG && type != JPEG_MARKER_DAC)
                        {
                            // SOF marker found
                            if (i + SOF_WIDTH_OFFSET + 1 >= jpegData.Length)
                            {
                                break;
                            }

                            int height = jpegData[i+SOF_HEIGHT_OFFSET] << 8 | jpegData[i+SOF_HEIGHT_OFFSET+1];
                            int width = jpegData[i+SOF_WIDTH_OFFSET] << 8 | jpegData[i+SOF_WIDTH_OFFSET+1];
                           
                            return new Size(width, height);
                        }
                    }
                    // Subtracts one because the loop increment adds the last byte, putting i on
                    // the next marker.
                    i += (len - 1);
                }
            }

            // Reached when no SOF was found or the data ran out; callers must treat (0, 0) as
            // unknown size.
            return new Size(); // no size, returns (0, 0)
        }

        /// <summary>
        /// Every key used by the Form dictionaries plus effect, autofix and red eyes must be in
        /// adjustments, or the indexer throws KeyNotFoundException; Initialize must have run.
        /// </summary>
        public static void AddMetadataToImageDataWithAdjustments(Stream target, byte[] imageData, IReadOnlyDictionary<string, string> adjustments, StoredROI sroi, StoredROI sroiOrig, GenerateEditDetectionMode generateMode)
        {
            // generate edit detection code
            switch (generateMode)
            {
                case GenerateEditDetectionMode.Original:
                    // The edit detection code goes in first, so the metadata library loads the
                    // already marked image data.
                    imageData = JpegEditDetection.AddEditDetectionCode(imageData, ActionCodes.Original);                    
                    break;
                case GenerateEditDetectionMode.Reframed:
                    imageData = JpegEditDetection.AddEditDetectionCode(imageData, ActionCodes.Reframed);
                    break;
                case GenerateEditDetectionMode.Edited:
                    imageData = JpegEditDetection.AddEditDetectionCode(imageData, ActionCodes.Edited);
                    break;
                case GenerateEditDetectionMode.None:
                    break;
            }

            var metadataLib = _imageMetadata.Metadata;
            metadataLib.LoadNewImageData(imageData);

            metadataLib.AddCurrentROI(sroi);
            metadataLib.AddOriginalROI(sroiOrig);
            metadataLib.AddVersion(MetadataKeys.VERSION);
            metadataLib.AddEffect(adjustments[MetadataKeys.EFFECT_KEY]);
            metadataLib.AddAutoFix(adjustments[MetadataKeys.AUTOFIX_KEY]);
            metadataLib.AddFilters(ConvertDictionaryToString(FormFiltersDictionary(adjustments)));
            metadataLib.AddBlur(ConvertDictionaryToString(FormBlurDictionary(adjustments)));
            metadataLib.AddDepthOfField(ConvertDictionaryToString(FormDofDictionary(adjustments)));
            metadataLib.AddColorPop(ConvertDictionaryToString(FormColorPopDictionary(adjustments)));
            metadataLib.AddRedEyes(adjustments[MetadataKeys.RED_EYES_KEY]);

            metadataLib.StoreImageAndMetaData(target, true);
        }

        public static void AddMetadataToImageData(Stream target, byte[] imageData)
        {
            // Falls back to a fresh library when the opened picture has no metadata object,
            // writing only the image data.
            if (_imageMetadata.Metadata == null)
            {
                var metadataLib = new MetaDataLibrary.MetaDataLib();
                metadataLib.LoadNewImageData(imageData);
                metadataLib.StoreImageAndMetaData(target, false);
            }
            else
            {
                _imageMetadata.Metadata.LoadNewImageData(imageData);
                _imageMetadata.Metadata.StoreImageAndMetaData(target, false);
            }
        }

        public static void UpdateHighressRoi(byte[] imageData, Stream target, StoredROI sroi)
        {
            var metadataLib = new MetaDataLibrary.MetaDataLib();
            // Loads the existing metadata with the image, so only the high resolution ROI is
            // replaced and the rest is kept.
            metadataLib.LoadImageAndMetaData(imageData);

            metadataLib.UpdateHighressFileROI(sroi);
            metadataLib.StoreImageAndMetaData(target, true); 
        }

        public static ImageType GetImageFileTypeFromStream(Stream imageStream)
        {
            bool isJpeg = JpegHelper.IsValidJpegStream(imageStream);

            if (isJpeg == true)
            {
                return ImageType.JPEG;
            }

            return ImageType.UNKNOWN;
        }

        private static string ConvertDictionaryToString<T>(IReadOnlyDictionary<string, T> dic)
        {
            var builder = new StringBuilder();

            foreach (var item in dic)
            {
                // Writes key:value; for each entry, for example "blurX:12;blurY:40;". Invariant
                // culture keeps number formatting the same on every locale.
                builder.AppendFormat(CultureInfo.InvariantCulture, "{0}{1}{2}{3}", item.Key, ':', item.Value, ';');
            }

            return builder.ToString();
        }

        private static IReadOnlyDictionary<string, string> FormFiltersDictionary(IReadOnlyDictionary<string, string> dic)
        {
            var filters = new Dictionary<string, string>();

            filters.Add(MetadataKeys.BRIGHTNESS_KEY, dic[MetadataKeys.BRIGHTNESS_KEY]);
            filters.Add(MetadataKeys.SHADOWS_KEY, dic[MetadataKeys.SHADOWS_KEY]);
            filters.Add(MetadataKeys.COLORTONE_KEY, dic[MetadataKeys.COLORTONE_KEY]);
            filters.Add(MetadataKeys.CLARITY_KEY, dic[MetadataKeys.CLARITY_KEY]);
            filters.Add(MetadataKeys.VIBRANCE_AND_DESATURATION_KEY, dic[MetadataKeys.VIBRANCE_AND_DESATURATION_KEY]);

            return filters;
        }

        private static IReadOnlyDictionary<string, string> FormDofDictionary(IReadOnlyDictionary<string, string> dic)
        {
            var dofValues = new Dictionary<string, string>();

            // The segmentation mask path and mask keys are not included in the stored depth of
            // field values.
            dofValues.Add(MetadataKeys.DOF_LEVEL_KEY, dic[MetadataKeys.DOF_LEVEL_KEY]);
            dofValues.Add(MetadataKeys.DOF_BLUR_MODE, dic[MetadataKeys.DOF_BLUR_MODE]);
            dofValues.Add(MetadataKeys.DOF_WIDTH, dic[MetadataKeys.DOF_WIDTH]);
            dofValues.Add(MetadataKeys.DOF_HEIGHT, dic[MetadataKeys.DOF_HEIGHT]);
            dofValues.Add(MetadataKeys.DOF_PITCH, dic[MetadataKeys.DOF_PITCH]);

            return dofValues;
        }

        private static IReadOnlyDictionary<string, string> FormColorPopDictionary(IReadOnlyDictionary<string, string> dic)
        {
            var colorPopValues = new Dictionary<string, string>();

            colorPopValues.Add(MetadataKeys.COLORPOP_KEYS, dic[MetadataKeys.COLORPOP_KEYS]);
            colorPopValues.Add(MetadataKeys.COLORPOP_HEIGHT, dic[MetadataKeys.COLORPOP_HEIGHT]);
            colorPopValues.Add(MetadataKeys.COLORPOP_WIDTH, dic[MetadataKeys.COLORPOP_WIDTH]);

            return colorPopValues;
        }

        private static IReadOnlyDictionary<string, string> FormBlurDictionary(IReadOnlyDictionary<string, string> dic)
        {
            var blurValues = new Dictionary<string, string>();

            blurValues.Add(MetadataKeys.BLUR_TYPE_KEY, dic[MetadataKeys.BLUR_TYPE_KEY]);
            blurValues.Add(MetadataKeys.BLUR_LEVEL_KEY, dic[MetadataKeys.BLUR_LEVEL_KEY]);
            blurValues.Add(MetadataKeys.BLUR_X_KEY, dic[MetadataKeys.BLUR_X_KEY]);
            blurValues.Add(MetadataKeys.BLUR_Y_KEY, dic[MetadataKeys.BLUR_Y_KEY]);
            blurValues.Add(MetadataKeys.BLUR_WIDTH_KEY, dic[MetadataKeys.BLUR_WIDTH_KEY]);
            blurValues.Add(MetadataKeys.BLUR_HEIGHT_KEY, dic[MetadataKeys.BLUR_HEIGHT_KEY]);

            return blurValues;
        }
    }
}
