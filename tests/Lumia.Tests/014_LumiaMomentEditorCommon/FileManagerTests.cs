using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Lumia.MomentEditor.Common;
using Lumia.NAR;
using Lumia.Relive.Xml;
using MetaDataLibrary;
using StbImageWriteSharp;
using Windows.Devices.Geolocation;
using Windows.Storage;
using Xunit;

namespace Lumia.Tests.MomentEditor
{
    /// <summary>
    /// The moment editor's saving into the camera roll of a phone folder that each test makes.
    /// </summary>
    [Collection("UI")]
    public class FileManagerTests : IDisposable
    {
        /// <summary>
        /// The offset is the local one on that day, so the time compares equal after a round trip
        /// through local file properties.
        /// </summary>
        private static readonly DateTimeOffset Moment = new DateTimeOffset(2026, 5, 12, 10, 22, 33, TimeZoneInfo.Local.GetUtcOffset(new DateTime(2026, 5, 12)));

        /// <summary>
        /// Each test gets its own phone folder, so no test sees another's files.
        /// </summary>
        private readonly string m_storage = Path.Combine(Path.GetTempPath(), "phone-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Kept so Dispose can put the variable back.
        /// </summary>
        private readonly string m_previousStorage = Environment.GetEnvironmentVariable("PHONE_STORAGE");

        public FileManagerTests()
        {
            // Set before any test reaches KnownFolders; the tests expect the camera roll to lie
            // under this folder.
            Environment.SetEnvironmentVariable("PHONE_STORAGE", m_storage);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("PHONE_STORAGE", m_previousStorage);
            // A folder still in use is left behind rather than failing the test.
            try
            {
                Directory.Delete(m_storage, true);
            }
            catch (IOException)
            {
            }
        }

        private static string Roll
        {
            get { return KnownFolders.CameraRoll.Path; }
        }

        private static byte[] Jpeg(byte grey)
        {
            using (var stream = new MemoryStream())
            {
                // A 16 by 8 picture of one grey, so the pixel buffer is 16 * 8 * 3 = 384 bytes.
                new ImageWriter().WriteJpg(Enumerable.Repeat(grey, 16 * 8 * 3).ToArray(), 16, 8, ColorComponents.RedGreenBlue, stream, 90);
                return stream.ToArray();
            }
        }

        /// <summary>
        /// A camera video, motion-JPEG, whose first frame tells where it was shot.
        /// </summary>
        private static string Video()
        {
            var metadata = new MetaDataLib();
            // The empty EXIF gives the first frame a place for the GPS location.
            metadata.CreateBasicExif(string.Empty, 0, 0, 0);
            metadata.SetGPSLocation(new BasicGeoposition { Latitude = 60.1699, Longitude = 24.9384 });
            metadata.LoadNewImageData(Jpeg(10));
            string path = Path.Combine(Roll, "WP_20260512_10_22_33.mp4");
            using (var file = File.Create(path))
            {
                // Only the first frame carries metadata; the second follows as a plain JPEG.
                metadata.StoreImageAndMetaData(file, true);
                file.Write(Jpeg(20), 0, Jpeg(20).Length);
            }
            return path;
        }

        [Fact]
        public void PairedNamesTakeTheFirstNumberFreeForEveryExtension_AndTheNameLosesAllButItsTimestamp()
        {
            File.WriteAllBytes(Path.Combine(Roll, "img.jpg"), new byte[0]);
            File.WriteAllBytes(Path.Combine(Roll, "img(2).nar"), new byte[0]);

            // img(2).nar is taken, so both names move to 3 even though img(2).jpg is free: the
            // pair must share a number. Extensions are accepted with or without a dot.
            Assert.Equal(new[] { Path.Combine(Roll, "img(3).jpg"), Path.Combine(Roll, "img(3).nar") },
                FileManager.GetUniqueFilePaths(Roll, "img", "jpg", ".nar"));
            // Everything after the timestamp, here _Pro, is replaced by the given suffix.
            Assert.Equal("WP_20140512_10_22_33_Smart", FileManager.GetFileNameWithoutExtension("/x/WP_20140512_10_22_33_Pro.mp4", "Smart"));
        }

        [Fact]
        public async Task ABestFrameIsSavedWithItsLivingImage_TheMomentsDate_AndTheVideosPlace()
        {
            string video = Video();
            string[] paths = FileManager.GetUniqueFilePaths(Roll, FileManager.GetFileNameWithoutExtension(video, "Pro"),
                FileManager.JpegExtension, FileManager.LivingImageVideo, FileManager.LivingImageThumbnail);
            var bestFrame = new BestFrame(video) { Frame = Jpeg(30), LivingImage = new byte[] { 1, 2, 3 }, LivingImageThumbnail = new byte[] { 4 } };

            Assert.True(await FileManager.SaveBestFrameAsync(bestFrame, Moment, paths[0], paths[1], paths[2]));

            StorageFile frame = await StorageFile.GetFileFromPathAsync(paths[0]);
            Assert.Equal(Moment, (await frame.Properties.GetImagePropertiesAsync()).DateTaken);
            IDictionary<string, object> gps = await frame.Properties.RetrievePropertiesAsync(new[] { "System.GPS.LatitudeNumerator", "System.GPS.LatitudeRef", "System.GPS.LongitudeRef" });
            // 60.1699 degrees is 60 degrees, 10 minutes and 11.64 seconds, held here as 11640.
            Assert.Equal(new uint[] { 60, 10, 11640 }, gps["System.GPS.LatitudeNumerator"]);
            Assert.Equal("E", gps["System.GPS.LongitudeRef"]);
            // The file's write time is set to the moment as well.
            Assert.Equal(Moment.UtcDateTime, File.GetLastWriteTimeUtc(paths[0]));
            Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(paths[1]));
            Assert.Equal(new byte[] { 4 }, File.ReadAllBytes(paths[2]));
        }

        [Fact]
        public async Task ASmartEditsArchiveHoldsItsFramesAndTheReliveXmlThatReadsBackSceneByScene()
        {
            string video = Video();
            string[] paths = FileManager.GetUniqueFilePaths(Roll, FileManager.GetFileNameWithoutExtension(video, "Smart"), FileManager.JpegExtension, FileManager.NarExtension);
            var scenes = new Lumia.Relive.Xml.ReliveSequence { m_timelineType = TimelineType.Rotate };
            scenes.m_scenes.Add(new Scene { m_duration = 400, m_backgroundImage = new Image { m_id = "b.jpg" }, m_image = new Image { m_id = "a.jpg", m_transition = new Transition { m_opacityFrom = 0, m_opacityTo = 1 } } });
            scenes.m_scenes.Add(new Scene { m_duration = 600, m_backgroundImage = new Image { m_id = "a.jpg" }, m_image = new Image { m_id = "b.jpg" } });
            var relive = new Lumia.Relive.ReliveSequence(scenes, new[] { new KeyValuePair<string, byte[]>("a.jpg", Jpeg(40)), new KeyValuePair<string, byte[]>("b.jpg", Jpeg(50)) });

            Assert.True(await FileManager.SaveSmartEditAsync(Jpeg(40), paths[0], video, Moment, relive, paths[1]));

            Assert.True(File.Exists(paths[0]));
            using (var reader = new NarReader())
            {
                reader.Open(paths[1]);
                Assert.Equal(Jpeg(50), reader.LoadFile("b.jpg"));
                var read = ReliveXml.Read(reader.LoadFile("relive.xml"));
                Assert.Equal(TimelineType.Rotate, read.m_timelineType);
                // Each scene reads as background/image, then duration, then the transition's
                // from-to only when it has one.
                Assert.Equal(new[] { "b.jpg/a.jpg 400 0-1", "a.jpg/b.jpg 600" },
                    read.m_scenes.Select(s => s.m_backgroundImage.m_id + "/" + s.m_image.m_id + " " + s.m_duration +
                        (s.m_image.m_transition != null ? " " + s.m_image.m_transition.m_opacityFrom + "-" + s.m_image.m_transition.m_opacityTo : string.Empty)));
            }
        }

        [Fact]
        public async Task AQuietDeleteRemovesAFile_AndAnswersFalseForOneThatIsNot()
        {
            string path = Path.Combine(Roll, "gone.jpg");
            File.WriteAllBytes(path, new byte[] { 1 });

            Assert.True(await FileManager.TryDeleteFileAsync(path));
            Assert.False(File.Exists(path));
            // A file that is not there answers false rather than throwing.
            Assert.False(await FileManager.TryDeleteFileAsync(path));
        }

        [Fact]
        public async Task ABestFrameWithoutAFrameSavesNothing_AndALivingImageThatFailsHalfwayLeavesNoHalf()
        {
            string video = Video();
            string frame = Path.Combine(Roll, "best.jpg");
            string livingImage = Path.Combine(Roll, "best.mp4.thm");

            // With no frame nothing is written, even though the living image paths are null.
            Assert.False(await FileManager.SaveBestFrameAsync(new BestFrame(video), Moment, frame, null, null));
            Assert.False(File.Exists(frame));

            // The thumbnail's folder is missing, so its write fails after the video's.
            var bestFrame = new BestFrame(video) { Frame = Jpeg(30), LivingImage = new byte[] { 1 }, LivingImageThumbnail = new byte[] { 2 } };
            Assert.True(await FileManager.SaveBestFrameAsync(bestFrame, Moment, frame, livingImage, Path.Combine(Roll, "missing", "best.mp4.tnl")));
            Assert.True(File.Exists(frame));
            // The living image, written before the thumbnail failed, is gone afterwards.
            Assert.False(File.Exists(livingImage));
        }
    }
}
