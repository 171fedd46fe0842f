// Stand-in for the app's view (Windows.UI.ViewManagement): the whole window is visible and stays so.
#pragma warning disable CS0067 // The window's bounds never change here.
using Windows.Foundation;

namespace Windows.UI.ViewManagement
{
    public enum ApplicationViewBoundsMode
    {
        UseVisible,
        UseCoreWindow,
    }

    public sealed class ApplicationView
    {
        private static readonly ApplicationView s_current = new ApplicationView();

        private ApplicationView()
        {
        }

        public event TypedEventHandler<ApplicationView, object> VisibleBoundsChanged;

        public ApplicationViewBoundsMode DesiredBoundsMode { get; private set; } = ApplicationViewBoundsMode.UseVisible;

        public Rect VisibleBounds
        {
            // The whole window here, whereas Windows Runtime leaves out areas covered by system UI
            // such as the status bar.
            get { return new Rect(0, 0, Xaml.Host.Layout.WindowWidth, Xaml.Host.Layout.WindowHeight); }
        }

        public static ApplicationView GetForCurrentView()
        {
            return s_current;
        }

        public bool SetDesiredBoundsMode(ApplicationViewBoundsMode boundsMode)
        {
            DesiredBoundsMode = boundsMode;
            return true;
        }
    }
}
