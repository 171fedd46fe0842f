// Stand-in for the Silverlight application start (System.Windows, System.Windows.Interop): the headless host runs the app that the phone's runtime makes.
using System.IO;
using System.Windows.Host;

namespace System.Windows
{
    public partial class Application
    {
        private UIElement m_rootVisual;

        /// <summary>
        /// Runs the application headless, as the phone's runtime does: it makes the app, whose root
        /// visual is its frame, and navigates the frame to the start page; a screen 480 x 800, the
        /// dispatcher loop on this thread, and the host's commands read from standard input; the
        /// process ends when the app does.
        /// </summary>
        public static void Start(Func<Application> createApplication, Uri startPage)
        {
            Run(createApplication, startPage, Console.In, Console.Out);
            // On the phone the app's process ends with the app, whatever threads it has left.
            Environment.Exit(0);
        }

        internal static void Run(Func<Application> createApplication, Uri startPage, TextReader input, TextWriter output)
        {
            HeadlessHost.Run(new SilverlightHostPlatform(), () =>
            {
                createApplication();
                (Current.RootVisual as Controls.Frame)?.Navigate(startPage);
            }, input, output);
        }

        public Interop.SilverlightHost Host { get; } = new Interop.SilverlightHost();

        /// <summary>
        /// What the screen shows: the app's frame.
        /// </summary>
        public UIElement RootVisual
        {
            get { return m_rootVisual; }
            set
            {
                m_rootVisual = value;
                Layout.Invalidate();
                if (value != null)
                {
                    UiLoop.Current.Post(() => HeadlessHost.RaiseLoaded(value));
                }
            }
        }

        /// <summary>
        /// Ends the app.
        /// </summary>
        public void Terminate()
        {
            UiLoop.Current.Stop();
        }
    }
}

namespace System.Windows.Interop
{
    public sealed class SilverlightHost
    {
        internal SilverlightHost()
        {
        }

        public Content Content { get; } = new Content();
    }

    /// <summary>
    /// The screen: 480 x 800 view pixels, one raw pixel each.
    /// </summary>
    public sealed class Content
    {
        internal Content()
        {
        }

        public double ActualWidth
        {
            get { return Host.Layout.WindowWidth; }
        }

        public double ActualHeight
        {
            get { return Host.Layout.WindowHeight; }
        }

        /// <summary>
        /// Raw pixels per hundred view pixels.
        /// </summary>
        public int ScaleFactor
        {
            get { return 100; }
        }
    }
}
