// Stand-in for the Windows Runtime application start (Windows.UI.Xaml): the headless host runs the app.
using System;
using Windows.ApplicationModel.Activation;

namespace Windows.UI.Xaml
{
    public delegate void ApplicationInitializationCallback(ApplicationInitializationCallbackParams p);

    public sealed class ApplicationInitializationCallbackParams
    {
    }

    public enum ComponentResourceLocation
    {
        Application,
        Nested,
    }

    public delegate void SuspendingEventHandler(object sender, Windows.ApplicationModel.SuspendingEventArgs e);

    public partial class Application
    {
        /// <summary>
        /// Raised as the app is left, before it ends.
        /// </summary>
        public event SuspendingEventHandler Suspending;

#pragma warning disable CS0067 // A left app is not come back to here.
        public event EventHandler<object> Resuming;
#pragma warning restore CS0067

        /// <summary>
        /// Runs the application headless: a window 480 x 800, the dispatcher loop on this thread, and
        /// the host's commands read from standard input.
        /// </summary>
        public static void Start(ApplicationInitializationCallback callback)
        {
            Run(callback, Console.In, Console.Out);
        }

        internal static void Run(ApplicationInitializationCallback callback, global::System.IO.TextReader input, global::System.IO.TextWriter output)
        {
            Host.HeadlessHost.Run(new Host.RuntimeHostPlatform(), () =>
            {
                Window.Current = new Window();
                Phone.UI.Input.HardwareButtons.Reset();
                Phone.PhoneLine.Reset();
                Popups.MessageDialog.Reset();
                callback(new ApplicationInitializationCallbackParams());
                Current.OnLaunched(new LaunchActivatedEventArgs());
            }, input, output);
        }

        protected virtual void OnLaunched(LaunchActivatedEventArgs args)
        {
        }

        public void Exit()
        {
            Suspending?.Invoke(this, new Windows.ApplicationModel.SuspendingEventArgs());
            Host.UiLoop.Current.Stop();
        }

        public static void LoadComponent(object component, Uri resourceLocator, ComponentResourceLocation componentResourceLocation)
        {
            LoadComponent(component, resourceLocator);
        }
    }

    public sealed class Window
    {
        private UIElement m_content;

        internal Window()
        {
        }

        public static Window Current { get; internal set; }

        public UIElement Content
        {
            get { return m_content; }
            set
            {
                if (m_content != null)
                {
                    Host.HeadlessHost.RaiseUnloaded(m_content);
                }
                m_content = value;
                Host.Layout.Invalidate();
                if (value != null)
                {
                    Host.UiLoop.Current.Post(() => Host.HeadlessHost.RaiseLoaded(value));
                }
            }
        }

        public Core.CoreDispatcher Dispatcher
        {
            get { return Core.CoreDispatcher.Current; }
        }

        public void Activate()
        {
        }
    }
}

namespace Windows.ApplicationModel.Activation
{
    public sealed class LaunchActivatedEventArgs
    {
        /// <summary>
        /// Always empty here, whereas Windows Runtime gives the arguments the app was launched
        /// with.
        /// </summary>
        public string Arguments { get; } = string.Empty;
    }
}

namespace Windows.ApplicationModel
{
    public sealed class SuspendingEventArgs
    {
        internal SuspendingEventArgs()
        {
        }
    }

    public static class DesignMode
    {
        public static bool DesignModeEnabled
        {
            get { return false; }
        }
    }
}
