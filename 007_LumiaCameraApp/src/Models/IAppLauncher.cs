using System;
using System.Linq;
using System.Threading.Tasks;

namespace Lumia.CameraApp.Models
{
    /// <summary>
    /// Used to launch other applications from the camera app.
    /// </summary>
    public interface IAppLauncher
    {
        
        /// <summary>
        /// Launches the rich capture editor.
        /// </summary>
        /// <param name="path">Path of the captured content.</param>
        /// <returns>Awaitable task.</returns>
        Task LaunchRichEditorAsync(string path);

        /// <summary>
        /// Launches the moment editor.
        /// </summary>
        /// <param name="path">Path of the captured content.</param>
        /// <returns>Awaitable task.</returns>
        Task LaunchMomentEditorAsync(string path);

        /// <summary>
        /// Launches cinemagraph.
        /// </summary>
        /// <param name="path">Path of the captured content.</param>
        /// <returns>Awaitable task.</returns>
        Task LaunchCinemagraphAsync(string path);

        /// <summary>
        /// Launches the defined picker.
        /// </summary>
        /// <param name="path">Path of the captured content.</param>
        /// <returns>Awaitable task.</returns>
        Task LaunchPhotoEditorsPickerAsync(string path);

        /// <summary>
        /// Launches the defined picker.
        /// </summary>
        /// <param name="path">Path of the captured content.</param>
        /// <returns>Awaitable task.</returns>
        Task LaunchVideoEditorsPickerAsync(string path);

        /// <summary>
        /// Launches the given 3rd party camera.
        /// </summary>
        /// <param name="mediaDbUniqueId">Unique id of the item that was just captured.</param>
        /// <returns>Awaitable task.</returns>
        Task Launch3rdPartyCameraAppAsync(Guid mediaDbUniqueId);
    }
}
