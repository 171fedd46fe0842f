using System;
using System.IO;
using System.Threading.Tasks;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.System;

namespace Lumia.CameraApp.Models
{
    /// <summary>
    /// Each method hands a file path to an external editor, either in-process on the UI thread or
    /// through a URI scheme, and completes once the launch request returns.
    /// </summary>
    public class AppLauncher : IAppLauncher
    {
        /// <summary>
        /// Launches Lumia Rich editor.
        /// </summary>
        /// <param name="path">Path to image file to be edited.</param>
        /// <returns>Nothing.</returns>
        public async Task LaunchRichEditorAsync(string path)
        {
            // Assumes the window content is a Frame; any other root leaves frame null and the next
            // line throws.
            Frame frame = Window.Current.Content as Frame;
            // The editor must start on the UI dispatcher because it navigates the given frame.
            await frame.Dispatcher.RunAsync(Windows.UI.Core.CoreDispatcherPriority.Normal, () => Lumia.MagicEdit.Editor.Start(path, frame));
        }

        /// <summary>
        /// Launches Moment Editor.
        /// </summary>
        /// <param name="path">Path to media file to be edited.</param>
        /// <returns>Nothing.</returns>
        public async Task LaunchMomentEditorAsync(string path)
        {
            await Launcher.LaunchUriAsync(new Uri("lumia-momenteditor:" + path));
        }

        /// <summary>
        /// Launches Cinemagraph editor.
        /// </summary>
        /// <param name="path">File path to edited</param>
        /// <returns>Nothing.</returns>
        public async Task LaunchCinemagraphAsync(string path)
        {
            // Thumbnail paths such as "x.mp4.thm" map back to "x.jpg" first, because
            // ChangeExtension alone would give "x.mp4.nar".
            if (path.EndsWith(".thm"))
            {
                path = path.Replace(".mp4.thm", ".jpg");
            }
            else if (path.EndsWith(".jpg"))
            {
                // This replaces every ".jpg" in the path, not only the final extension; the
                // ChangeExtension below forces ".nar" on any other input.
                path = path.Replace(".jpg", ".nar");
            }

            // convert Cinemagraph/HiRes file paths to NAR file path, then launch Cinemagraph
            await Launcher.LaunchUriAsync(new Uri("cinemagraph:Edit?FilePath=" + Path.ChangeExtension(path, "nar")));
        }

        /// <summary>
        /// Launches Creative Studio.
        /// </summary>
        /// <param name="path">Path to image file which should be opened in Creative Studio.</param>
        /// <returns>Nothing.</returns>
        public async Task LaunchPhotoEditorsPickerAsync(string path)
        {
            // The path is concatenated raw into the URI, so a path containing ";" or "?" changes
            // how the picker parses the query.
            await Launcher.LaunchUriAsync(new Uri("ms-editpicker:?FilePath=" + path + ";EditType=photo"));
        }

        /// <summary>
        /// Launches Video Editor.
        /// </summary>
        /// <param name="path">Path to photo or video.</param>
        /// <returns>Nothing.</returns>
        public async Task LaunchVideoEditorsPickerAsync(string path)
        {
            await Launcher.LaunchUriAsync(new Uri("ms-editpicker:?FilePath=" + path + ";EditType=video"));
        }

        /// <summary>
        /// Launches Lumia Creator.
        /// </summary>
        /// <param name="mediaDbUniqueId">A unique id for the mediaset to render and share.</param>
        /// <returns>Nothing.</returns>
        public async Task Launch3rdPartyCameraAppAsync(Guid mediaDbUniqueId)
        {
            // The GUID is wrapped in braces; its default ToString gives no braces, so "{...}" is
            // produced explicitly.
            await Launcher.LaunchUriAsync(new Uri("ms-richmedia-creator:?mediaId={" + mediaDbUniqueId + "}"));
        }
    }
}
