using System;

namespace Lumia.CameraApp.Models
{
    /// <summary>
    /// Helper interface for app info and versions.
    /// </summary>
    public interface IAppInfoReader
    {
        /// <summary>
        /// Appinfo retrieval complete.
        /// </summary>
        event EventHandler Loaded;

        /// <summary>
        /// Starts the appinfo loading.
        /// </summary>
        void StartLoading();

        /// <summary>
        /// Gets the application info associated with the given guid.
        /// </summary>
        /// <param name="guid">Application GUID to query.</param>
        /// <returns>Application info.</returns>
        AppInfo GetAppInfo(Guid guid);
    }
}
