using System.Collections.Generic;
using System.IO;
using System.Linq;
using Lumia.Metadata;
using Lumia.Metadata.Jpeg;
using Windows.Foundation;
using Xunit;

namespace Lumia.Tests.Metadata
{
    /// <summary>
    /// MetadataService keeps the opened picture in a static field, so its tests share one collection.
    /// </summary>
    [Collection("MetadataService")]
    public class MetadataServiceTests
    {
        /// <summary>
        /// The tests read this as a 3 by 2 PNG; it holds just enough for the type check and the
        /// size.
        /// </summary>
        private static readonly byte[] Png =
        {
            0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A, 0, 0, 0, 13, 0x49, 0x48, 0x44, 0x52,
            0, 0, 0, 3, 0, 0, 0, 2, 8, 2, 0, 0, 0, 0, 0, 0, 0
        };

        // A TIFF structure in big-endian order with one entry: orientation 6.
        private static readonly byte[] ExifOrientation6 =
        {
            0x4D, 0x4D, 0, 0x2A, 0, 0, 0, 8, 0, 1, 0x01, 0x12, 0, 3, 0, 0, 0, 1, 0, 6, 0, 0, 0, 0, 0, 0, 0, 0
        };

        /// <summary>
        /// SOI, a baseline frame header of the given size, a scan header, two bytes of scan data, EOI.
        /// </summary>
        private static byte[] Jpeg(int width, int height, byte pixel)
        {
            // Height comes before width, each as two big-endian bytes: a width of 640 is written
            // as 2, 128. Sizes above 65535 lose their high bits. The pixel byte only makes the
            // scan data differ between pictures.
            return new byte[]
            {
                0xFF, 0xD8, 0xFF, 0xC0, 0, 17, 8, (byte)(height >> 8), (byte)height, (byte)(width >> 8), (byte)width,
                3, 1, 0x22, 0, 2, 0x11, 1, 3, 0x11, 1,
                0xFF, 0xDA, 0, 12, 3, 1, 0, 2, 0x11, 3, 0x11, 0, 0x3F, 0, pixel, 0x55, 0xFF, 0xD9
            };
        }

        private static Dictionary<string, string> Adjustments()
        {
            // The order matters: each key's value is "0." plus its position. So Colortone (3) is
            // "0.3", blurX (7) "0.7", dofPitch (15) "0.15" and cmw (17) "0.17", as the read-back
            // asserts expect.
            var keys = "Brightness Shadows Clarity Colortone VibranceAndDesaturation blurType blurLevel blurX blurY blurWidth " +
                       "blurHeight dofLevel dofBlurMode dofWidth dofHeight dofPitch colorPopDcKeys cmw cmh";
            var adjustments = keys.Split(' ').Select((key, i) => new { key, i }).ToDictionary(k => k.key, k => "0." + k.i);
            adjustments["Autofix"] = "True";
            adjustments["Effect"] = "Sepia";
            adjustments["redEyes"] = "10,20,5";
            return adjustments;
        }

        /// <summary>
        /// The mask is 70000 bytes, more than one marker segment's two-byte length can cover, so
        /// saving has to spread it over several markers. The i % 251 pattern makes lost or
        /// misordered pieces show.
        /// </summary>
        private static readonly byte[] DofMask = Enumerable.Range(0, 70000).Select(i => (byte)(i % 251)).ToArray();

        /// <summary>
        /// Opens a picture with an EXIF orientation, then saves new pixels with a depth-of-field mask
        /// (larger than one marker) and the edits; returns the saved JPEG.
        /// </summary>
        private static byte[] SaveEdited()
        {
            // This is the picture being edited; its EXIF orientation is what the saved file must
            // carry over.
            MetadataService.Initialize(new MemoryStream(JpegExtender.AddCustomMarker("Exif\0\0", ExifOrientation6, Jpeg(40, 30, 1))), ImageType.JPEG);
            // The mask comes inside the new image data, under the DOF header marker.
            var imageData = JpegExtender.AddCustomMarker(MetadataKeys.DOF_HEADER, DofMask, Jpeg(40, 30, 2));
            var target = new MemoryStream();
            // StoredROI takes width, height, x, y, angle and an optional title; the first region
            // is the current one, the second the original.
            MetadataService.AddMetadataToImageDataWithAdjustments(target, imageData, Adjustments(),
                new StoredROI(0.5, 0.4, 0.3, 0.2, 15f, "crop"), new StoredROI(1, 1, 0.5, 0.5, 0f), GenerateEditDetectionMode.Reframed);
            return target.ToArray();
        }

        [Fact]
        public void EditsSavedWithAdjustmentsReadBack()
        {
            // Reopening replaces the static picture, so everything below is read from the saved
            // bytes.
            MetadataService.Initialize(new MemoryStream(SaveEdited()), ImageType.JPEG);
            var metadata = MetadataService.GetMetadata();

            Assert.False(metadata.HasParsingError);
            Assert.Equal(new Size(40, 30), metadata.ImageSize);
            // Only the first five keys count as filters; the blur, dof and colour-pop keys read
            // back in their own dictionaries.
            Assert.Equal(5, metadata.Filters.Count);
            Assert.Equal("0.3", metadata.Filters["Colortone"]);
            Assert.Equal("0.7", metadata.BlurValues["blurX"]);
            Assert.Equal("0.15", metadata.DepthOfFieldValues["dofPitch"]);
            Assert.Equal("0.17", metadata.ColorPop["cmw"]);
            Assert.Equal("Sepia", metadata.Effect);
            Assert.Equal("10,20,5", metadata.RedEyes);
            Assert.True(metadata.AutoFix);
            var roi = metadata.CurrentROI;
            Assert.Equal(new object[] { 0.5, 0.4, 0.3, 0.2, 15f, "crop" }, new object[] { roi.Width, roi.Height, roi.X, roi.Y, roi.Angle, roi.Title });
            Assert.Equal(0.5, metadata.OriginalROI.X);
            Assert.Equal(DofMask, metadata.DofMask);
            Assert.Null(metadata.ColorpopMask);
            Assert.Equal(6, metadata.ExifFlag);
            Assert.True(metadata.IsRotated);
            Assert.True(metadata.ContainsEditDetection);
        }

        [Fact]
        public void ACopyKeepsThePicturesMetadataButNotItsEdits()
        {
            MetadataService.Initialize(new MemoryStream(SaveEdited()), ImageType.JPEG);
            var copy = new MemoryStream();
            // Saving without adjustments carries the opened picture's EXIF onto the new pixels but
            // none of its edits.
            MetadataService.AddMetadataToImageData(copy, Jpeg(40, 30, 3));

            MetadataService.Initialize(copy, ImageType.JPEG);
            var metadata = MetadataService.GetMetadata();
            Assert.Equal(6, metadata.ExifFlag);
            Assert.Null(metadata.Filters);
            Assert.Null(metadata.CurrentROI);
            Assert.Null(metadata.Effect);
            Assert.Null(metadata.DofMask);
            Assert.False(metadata.ContainsEditDetection);

            // A PNG has no metadata object: the JPEG is written as it is.
            MetadataService.Initialize(new MemoryStream(Png), ImageType.PNG);
            Assert.Equal(new Size(3, 2), MetadataService.GetMetadata().ImageSize);
            copy = new MemoryStream();
            MetadataService.AddMetadataToImageData(copy, Jpeg(40, 30, 3));
            Assert.Equal(Jpeg(40, 30, 3), copy.ToArray());
        }

        [Fact]
        public void UpdatingTheHighResRegionKeepsTheRest()
        {
            var master = new MemoryStream();
            // The master is a copy of the saved file with a new current region.
            MetadataService.UpdateHighressRoi(SaveEdited(), master, new StoredROI(0.9, 0.8, 0.7, 0.6, 5f));

            // Read as a master file, the new region shows while the original region keeps width 1.
            var masterMetadata = MetadataService.GetMetadataInstanceForMasterFile(master);
            Assert.Equal(0.9, masterMetadata.CurrentROI.Width);
            Assert.Equal(1, masterMetadata.OriginalROI.Width);
            Assert.Equal(new Size(40, 30), masterMetadata.ImageSize);

            // Read the normal way, the master still shows the edit's region and adjustments. The
            // new region is seen only through GetMetadataInstanceForMasterFile.
            MetadataService.Initialize(master, ImageType.JPEG);
            var metadata = MetadataService.GetMetadata();
            Assert.Equal(0.5, metadata.CurrentROI.Width);
            Assert.Equal("0.3", metadata.Filters["Colortone"]);
            Assert.Equal(DofMask, metadata.DofMask);
            Assert.True(metadata.ContainsEditDetection);
        }

        [Fact]
        public void GetImageSizeReadsTheFrameHeader()
        {
            // An unrelated 300-byte marker must not be taken for the frame header.
            var jpeg = JpegExtender.AddCustomMarker("other", new byte[300], Jpeg(640, 480, 1));
            Assert.Equal(new Size(640, 480), MetadataService.GetImageSize(jpeg));
        }

        [Fact]
        public void GetImageSizeRejectsDataWithoutSoi()
        {
            // The first lacks the leading 0xFF of SOI; the second starts one byte late.
            Assert.Throws<UnsupportedFileException>(() => MetadataService.GetImageSize(new byte[] { 0x00, 0xD8, 0xFF, 0xD9 }));
            Assert.Throws<UnsupportedFileException>(() => MetadataService.GetImageSize(new byte[] { 0xD8, 0xFF, 0xFF, 0xD9 }));
        }

        [Fact]
        public void TypeIsSniffedAndUnnamedStreamsNamed()
        {
            Assert.Equal(ImageType.JPEG, MetadataService.GetImageFileTypeFromStream(new MemoryStream(Jpeg(1, 1, 1))));
            // Only JPEG is recognised here; a PNG sniffs as UNKNOWN.
            Assert.Equal(ImageType.UNKNOWN, MetadataService.GetImageFileTypeFromStream(new MemoryStream(Png)));

            // Unrecognised content and a wrong extension both end in .jpg; only a recognised PNG
            // gets .png.
            Assert.Equal("photo.jpg", MetadataService.GetValidatedImageName(new MemoryStream(new byte[] { 1, 2, 3 }), "photo.dat"));
            Assert.Equal("photo.jpg", MetadataService.GetValidatedImageName(new MemoryStream(Jpeg(1, 1, 1)), "photo"));
            Assert.Equal("photo.png", MetadataService.GetValidatedImageName(new MemoryStream(Png), "photo"));
            // Naming clears the opened picture.
            Assert.Throws<NotInitializedException>(() => MetadataService.GetMetadata());
        }

        [Fact]
        public void UnsupportedAndBrokenFiles()
        {
            // The declared type must match the content, either way round.
            Assert.Throws<UnsupportedFileException>(() => MetadataService.Initialize(new MemoryStream(Png), ImageType.JPEG));
            Assert.Throws<UnsupportedFileException>(() => MetadataService.Initialize(new MemoryStream(Jpeg(1, 1, 1)), ImageType.PNG));

            // An XMP marker cut short after two bytes makes parsing fail. The edits are then
            // dropped as a whole, while the frame size still reads.
            var brokenXmp = JpegExtender.AddCustomMarker("http://ns.adobe.com/xap/1.0/\0", new byte[] { 0x3C, 0x78 }, SaveEdited());
            MetadataService.Initialize(new MemoryStream(brokenXmp), ImageType.JPEG);
            var metadata = MetadataService.GetMetadata();
            Assert.True(metadata.HasParsingError);
            Assert.Null(metadata.Filters);
            Assert.Null(metadata.DofMask);
            Assert.Equal(new Size(40, 30), metadata.ImageSize);
        }
    }
}
