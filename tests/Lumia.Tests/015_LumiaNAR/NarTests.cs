using System;
using System.IO;
using System.Linq;
using System.Text;
using Lumia.NAR;
using Lumia.NAR.Native;
using Lumia.Tests.TracingLib;
using Xunit;

namespace Lumia.Tests.NAR
{
    public class NarTests
    {
        private static string TempPath()
        {
            return Path.Combine(Path.GetTempPath(), "nar-" + Guid.NewGuid().ToString("N") + ".nar");
        }

        private static byte[] Bytes(string text)
        {
            return Encoding.ASCII.GetBytes(text);
        }

        [Fact]
        public void AnArchiveWrittenByTheWriterReadsBack()
        {
            string path = TempPath();
            var writer = new NarWriter { Application = "camera", UseCase = "rich" };
            writer.Open(path);
            writer.AddImage(Bytes("cover"), "cover");
            // Numbered images are stored as "<n>.jpg", thumbnails as "<n>_thumb.jpg" and
            // viewfinder frames as "<n>_vff.jpg", as the asserts below show.
            writer.AddImage(Bytes("frame1"), 1, "ev=-1");
            writer.AddThumbnail(Bytes("thumb1"), 1);
            writer.AddViewfinderFrame(Bytes("vff1"), 1);
            writer.AddDataFile(Bytes("data"), "data.bin");
            writer.Close();

            using (var reader = new NarReader())
            {
                reader.Open(path);
                Assert.Equal("camera", reader.Application);
                Assert.Equal("rich", reader.UseCase);
                // Images keep the order in which they were added.
                Assert.Equal(new[] { "cover.jpg", "1.jpg" }, reader.ImageFilenames);
                Assert.Equal(new[] { "1_thumb.jpg" }, reader.ThumbnailFilenames);
                Assert.Equal(new[] { "1_vff.jpg" }, reader.ViewfinderFrameFilenames);
                Assert.True(reader.ContainsDataFile("data.bin"));
                Assert.False(reader.ContainsImage("2.jpg"));

                var images = reader.LoadImagesEx().ToList();
                Assert.Equal("frame1", Encoding.ASCII.GetString(images[1].Data));
                // An image added without properties reads back null, not empty.
                Assert.Null(images[0].Properties);
                Assert.Equal("ev=-1", images[1].Properties);
                Assert.Equal("cover", Encoding.ASCII.GetString(reader.LoadImages()[0]));
                Assert.Equal("thumb1", Encoding.ASCII.GetString(reader.LoadThumbnails().Single()));
                Assert.Equal("vff1", Encoding.ASCII.GetString(reader.LoadViewfinderFrames().Single()));
                Assert.Equal("data", Encoding.ASCII.GetString(reader.LoadDataFiles().Single()));
                Assert.Equal("data", Encoding.ASCII.GetString(reader.LoadFile("data.bin")));
                // A name not in the archive throws rather than returning null.
                Assert.Throws<FileNotFoundException>(() => reader.LoadFile("absent.jpg"));
            }
            File.Delete(path);
        }

        [Fact]
        public void OpeningTrimsManifestEntriesWhoseFileIsMissing_AndNamesThem()
        {
            string path = TempPath();
            var manifest = new NarManifest();
            // The manifest lists gone.jpg and 0_thumb.jpg, but only 0.jpg is stored, so opening
            // must drop both.
            manifest.ImagesEx.Add(new NarManifest.Image("0.jpg"));
            manifest.ImagesEx.Add(new NarManifest.Image("gone.jpg", "p"));
            manifest.Thumbnails.Add("0_thumb.jpg");
            var container = new DataContainerWriter();
            container.Init(path, 0);
            container.Add(Bytes("zero"), "0.jpg");
            container.Add(manifest.ToXml(), manifest.Filename);
            container.CloseArchive();
            container.Dispose();

            using (var recorder = new TraceRecorder())
            using (var reader = new NarReader())
            {
                reader.Open(path);
                Assert.Equal(new[] { "0.jpg" }, reader.ImageFilenames);
                Assert.Empty(reader.ThumbnailFilenames);
                Assert.Single(reader.LoadImages());
                // Trimming writes a warning naming the missing image.
                Assert.Contains(recorder.Events, e => e.EventName == "WARNING! gone.jpg not found in nar!");
            }
            File.Delete(path);
        }

        [Fact]
        public void ClosingAfterAFailedOpenIsHarmless()
        {
            var reader = new NarReader();
            // The temp path does not exist, so Open fails; Close must still not throw.
            Assert.ThrowsAny<IOException>(() => reader.Open(TempPath()));
            reader.Close();
        }

        [Fact]
        public void CompactManifestKeepsTheElementAfterAnEmptyOne_AndEmptyElementsReadAsEmptyText()
        {
            // <application/> sits right before the first <image>. Stepping past the empty element
            // must not skip that image too.
            var xml = "<content><version>1.2</version><application/><image>0.jpg</image><image>1.jpg</image><usecase></usecase></content>";
            var manifest = new NarManifest(Bytes(xml));
            Assert.Equal(new[] { "0.jpg", "1.jpg" }, manifest.Images);
            Assert.Equal("", manifest.Application);
            Assert.Equal("", manifest.UseCase);
        }

        [Fact]
        public void AManifestWithoutAnImageListStillWrites()
        {
            // A null image list must still write, and it reads back as an empty list.
            var manifest = new NarManifest { ImagesEx = null, Application = "" };
            manifest.Thumbnails.Add("0_thumb.jpg");
            var read = new NarManifest(manifest.ToXml());
            Assert.Empty(read.Images);
            Assert.Equal("", read.Application);
            Assert.Equal(new[] { "0_thumb.jpg" }, read.Thumbnails);
        }
    }
}
