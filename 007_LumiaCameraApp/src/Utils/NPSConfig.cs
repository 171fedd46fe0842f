using System;
using Windows.System;
using Lumia.CameraApp.L10n;

namespace Lumia.CameraApp.Utils
{
    public class NPSConfig
    {
        private const string LUMIACAMERA_PROJECT_ID = "PROJECT_ID_PLACEHOLDER";
        private const string SOURCE_ID = "SOURCE_ID_PLACEHOLDER";
        private const string ENVIRONMENT = "PROD";
        /// <summary>
        /// This lazy singleton has no lock, so two threads racing on first access could each create
        /// an instance.
        /// </summary>
        private static NPSConfig instance;
        /// <summary>
        /// The release string is read from the app version once, when the single instance is
        /// created.
        /// </summary>
        private string RELEASE = App.Version;

        private NPSConfig()
        { }

        public static NPSConfig Instance
        {
            get
            {
                return instance ?? (instance = new NPSConfig());
            }
        }

        /// <summary>
        /// Executes the default click action (relaunch quiz)
        /// </summary>
        public async void NPSLaunchClickAction()
        {
            var projectId = LUMIACAMERA_PROJECT_ID;
            // EscapeUriString percent-encodes the localized app names, so non-ASCII titles still
            // form a valid absolute URI.
            await Launcher.LaunchUriAsync(new Uri(Uri.EscapeUriString("nokiafeedback://app/?projectId=" + projectId
                                     + "&sourceId=" + SOURCE_ID
                                     + "&release=" + RELEASE
                                     + "&appNameCap=" + Localizer.GetString("NLNokiaCameraAppTitle")
                                     + "&appName=" + Localizer.GetString("NLNokiaCameraOOBETitleText")
                                     + "&supportedOrientations=PortraitOrLandscape"
                                     + "&environment=" + ENVIRONMENT
                                     + "&forceRTLForAppName=" + (Localizer.GetString("ResourceFlowDirection") == "RightToLeft" ? "true" : "false")), UriKind.Absolute));
        }
    }
}
