// Stand-in for the phone's photo chooser (Microsoft.Phone.Tasks.PhotoChooserTask): the headless host picks the file.
using System;
using System.IO;
using System.Windows;

namespace Microsoft.Phone.Tasks
{
    /// <summary>
    /// Show opens the chooser; the host's pick command ends it through Pick, which raises
    /// Completed on the UI loop, and the app's page is navigated to again, as back from the chooser.
    /// </summary>
    public sealed class PhotoChooserTask
    {
        private static readonly object s_lock = new object();
        private static PhotoChooserTask s_open;

        public event EventHandler<PhotoResult> Completed;

        /// <summary>
        /// Whether a chooser is open, waiting for Pick.
        /// </summary>
        internal static bool IsOpen
        {
            get
            {
                lock (s_lock)
                {
                    return s_open != null;
                }
            }
        }

        /// <summary>
        /// Opens the chooser; one opened before and not yet ended is replaced.
        /// </summary>
        public void Show()
        {
            lock (s_lock)
            {
                s_open = this;
            }
        }

        /// <summary>
        /// Ends the open chooser: with the picture file at path (TaskResult.OK, its full path and a
        /// copy of its bytes), or cancelled when path is null; its Completed is raised on the UI
        /// loop. The chooser stays open when path is no picture file. Returns one line saying what
        /// it did.
        /// </summary>
        internal static string Pick(string path)
        {
            if (!IsOpen)
            {
                return "no chooser is open";
            }

            PhotoResult result;
            string done;
            if (path == null)
            {
                result = new PhotoResult(TaskResult.Cancel, null, null);
                done = "cancelled the photo chooser";
            }
            else
            {
                if (path.Trim().Length == 0)
                {
                    return "no file named";
                }
                string fullPath = Path.GetFullPath(path);
                if (!File.Exists(fullPath))
                {
                    return "no such file " + fullPath;
                }
                byte[] bytes = File.ReadAllBytes(fullPath);
                if (!IsPicture(bytes))
                {
                    return "not a picture " + fullPath;
                }
                result = new PhotoResult(TaskResult.OK, fullPath, new MemoryStream(bytes, false));
                done = "picked " + fullPath;
            }

            PhotoChooserTask task;
            lock (s_lock)
            {
                task = s_open;
                s_open = null;
            }
            if (task == null)
            {
                return "no chooser is open";
            }

            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                EventHandler<PhotoResult> completed = task.Completed;
                if (completed != null)
                {
                    completed(task, result);
                }
                (Application.Current.RootVisual as System.Windows.Controls.Frame)?.ReturnFromTask();
            });
            return done;
        }

        /// <summary>
        /// Whether the bytes are a picture the decoder knows (its header read).
        /// </summary>
        private static bool IsPicture(byte[] bytes)
        {
            try
            {
                return StbImageSharp.ImageInfo.FromStream(new MemoryStream(bytes, false)) != null;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
