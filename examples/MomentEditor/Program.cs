// Saves a moment of a video into the camera roll, as a moment editor would:
//     dotnet run --project examples/MomentEditor -- video.mp4 frame.jpg [frame.jpg ...]
// the best frame (the first frame given, with the video as its living image) and a smart edit whose
// relive shows the frames given in turn, each fading in over the one before.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Lumia.MomentEditor.Common;
using Lumia.Relive;
using Lumia.Relive.Xml;
using Windows.Storage;

namespace MomentEditorExample
{
    public static class Program
    {
        private const uint SceneDuration = 1000;

        public static async Task Main(string[] args)
        {
            string video = args[0];
            List<byte[]> frames = args.Skip(1).Select(File.ReadAllBytes).ToList();
            DateTimeOffset timestamp = File.GetLastWriteTime(video);
            string roll = KnownFolders.CameraRoll.Path;

            string[] best = FileManager.GetUniqueFilePaths(roll, FileManager.GetFileNameWithoutExtension(video, "Pro"),
                FileManager.JpegExtension, FileManager.LivingImageVideo, FileManager.LivingImageThumbnail);
            var bestFrame = new BestFrame(video) { Frame = frames[0], LivingImage = File.ReadAllBytes(video), LivingImageThumbnail = frames[0] };
            await FileManager.SaveBestFrameAsync(bestFrame, timestamp, best[0], best[1], best[2]);
            Console.WriteLine("best frame: " + best[0]);

            string[] smart = FileManager.GetUniqueFilePaths(roll, FileManager.GetFileNameWithoutExtension(video, "Smart"),
                FileManager.JpegExtension, FileManager.NarExtension);
            var scenes = new Lumia.Relive.Xml.ReliveSequence { m_timelineType = TimelineType.Rotate };
            for (int i = 0; i < frames.Count; i++)
            {
                scenes.m_scenes.Add(new Scene
                {
                    m_duration = SceneDuration,
                    m_backgroundImage = new Image { m_id = "frame" + (i + frames.Count - 1) % frames.Count + ".jpg" },
                    m_image = new Image { m_id = "frame" + i + ".jpg", m_transition = new Transition { m_opacityFrom = 0, m_opacityTo = 1 } },
                });
            }
            var relive = new Lumia.Relive.ReliveSequence(scenes, frames.Select((frame, i) => new KeyValuePair<string, byte[]>("frame" + i + ".jpg", frame)));
            await FileManager.SaveSmartEditAsync(frames[0], smart[0], video, timestamp, relive, smart[1]);
            Console.WriteLine("smart edit: " + smart[0] + " with its relive " + smart[1]);
        }
    }
}
