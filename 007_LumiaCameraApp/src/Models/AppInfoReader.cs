using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Lumia.CameraApp.L10n;

namespace Lumia.CameraApp.Models
{
    /// <summary>
    /// The apps installed on the phone that can have captured a camera-roll file: this app, under
    /// each product id it has shipped with.
    /// </summary>
    public class AppInfoReader : IAppInfoReader
    {
        private readonly Dictionary<Guid, AppInfo> m_apps = new Dictionary<Guid, AppInfo>();

        public event EventHandler Loaded;

        /// <summary>
        /// Reads the installed apps on a worker thread, then raises Loaded.
        /// </summary>
        public void StartLoading()
        {
            Task.Run(() =>
            {
                var thisApp = new AppInfo { Title = Localizer.GetString("NLNokiaCameraAppTitle"), Icon = new Uri("ms-appx:///Assets/ApplicationIcon.png") };
                lock (m_apps)
                {
                    foreach (Guid id in new[] { AppGuids.LUMIA_CAMERA_GUID, AppGuids.NOKIA_CAMERA_GUID, AppGuids.NOKIA_CAMERA_BETA_GUID })
                    {
                        m_apps[id] = thisApp;
                    }
                }
                Loaded?.Invoke(this, EventArgs.Empty);
            });
        }

        /// <summary>
        /// Null for an app that is not installed, or before loading.
        /// </summary>
        public AppInfo GetAppInfo(Guid guid)
        {
            lock (m_apps)
            {
                AppInfo info;
                return m_apps.TryGetValue(guid, out info) ? info : null;
            }
        }
    }
}
