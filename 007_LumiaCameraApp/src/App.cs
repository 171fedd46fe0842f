using System;
using Lumia.CameraApp.Common;
using Lumia.CameraApp.Models;
using Lumia.CameraApp.Pages;
using Windows.ApplicationModel.Activation;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

namespace Lumia.CameraApp
{
    /// <summary>
    /// The camera app: on launch the root frame shows the camera page. Suspend and resume are
    /// passed on to the page shown.
    /// </summary>
    public sealed class App : Application
    {
        public static readonly string Version = typeof(App).Assembly.GetName().Version.ToString();

        private Frame m_rootFrame;

        public App()
        {
            Suspending += (sender, e) => (m_rootFrame?.Content as ICameraAppPage)?.OnSuspending();
            Resuming += (sender, e) => (m_rootFrame?.Content as ICameraAppPage)?.OnResuming();
        }

        protected override void OnLaunched(LaunchActivatedEventArgs args)
        {
            // The camera roll shows the files of this session only while the app runs above the
            // lock screen.
            AppSettings.Instance.AppLaunchTime = DateTime.UtcNow;
            AppSettings.Instance.IsAppRunningAboveLock = new ScreenLock().IsScreenLocked;
            m_rootFrame = new Frame();
            Window.Current.Content = m_rootFrame;
            m_rootFrame.Navigate(typeof(CameraPage), args.Arguments);
            Window.Current.Activate();
        }
    }
}
