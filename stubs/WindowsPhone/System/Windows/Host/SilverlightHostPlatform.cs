// Part of the Silverlight stand-in: the host's gestures and keys as the phone's Silverlight events.
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;

namespace System.Windows.Host
{
    /// <summary>
    /// The host's gestures as Silverlight events: mouse events, then tap, hold or manipulation;
    /// the back key reaches the page's OnBackKeyPress; the page's application bar shows over it.
    /// </summary>
    internal sealed class SilverlightHostPlatform : HostPlatform
    {
        private Point? m_last;
        private UIElement m_container;

        public override UIElement Root
        {
            get { return Application.Current != null ? Application.Current.RootVisual : null; }
        }

        public override object CurrentPage
        {
            get { return (Root as Frame)?.Content ?? Root; }
        }

        private PhoneApplicationPage Page
        {
            get { return CurrentPage as PhoneApplicationPage; }
        }

        public override bool Handles(UIElement element, string gesture)
        {
            string[] events = gesture == "tap" ? new[] { "MouseLeftButtonDown", "MouseLeftButtonUp", "Tap", "DoubleTap" }
                : gesture == "hold" ? new[] { "MouseLeftButtonDown", "Hold" }
                : new[] { "MouseLeftButtonDown", "MouseMove", "ManipulationStarted", "ManipulationDelta", "ManipulationCompleted" };
            return element is Controls.Primitives.ButtonBase || Array.Exists(events, e => HeadlessHost.HasHandler(element, e));
        }

        /// <summary>
        /// A finger down starts a manipulation, as on the phone, which ends when it lifts.
        /// </summary>
        public override void Press(UIElement target, Point point)
        {
            HeadlessHost.RaiseRouted(target, "MouseLeftButtonDown", new MouseButtonEventArgs { WindowPoint = point });
            m_last = point;
            m_container = target;
            HeadlessHost.RaiseRouted(target, "ManipulationStarted", new ManipulationStartedEventArgs { ManipulationOrigin = Origin(point), ManipulationContainer = target });
        }

        public override void Move(UIElement target, Point point, Point start)
        {
            HeadlessHost.RaiseRouted(target, "MouseMove", new MouseEventArgs { WindowPoint = point });
            var delta = new ManipulationDelta { Translation = new Point(point.X - m_last.Value.X, point.Y - m_last.Value.Y), Scale = new Point(1, 1) };
            var cumulative = new ManipulationDelta { Translation = new Point(point.X - start.X, point.Y - start.Y), Scale = new Point(1, 1) };
            m_last = point;
            HeadlessHost.RaiseRouted(target, "ManipulationDelta", new ManipulationDeltaEventArgs
            {
                ManipulationOrigin = Origin(point),
                ManipulationContainer = target,
                DeltaManipulation = delta,
                CumulativeManipulation = cumulative,
            });
        }

        public override void Release(UIElement target, Point point, Point start)
        {
            HeadlessHost.RaiseRouted(target, "MouseLeftButtonUp", new MouseButtonEventArgs { WindowPoint = point });
            if (m_last != null)
            {
                m_last = null;
                var e = new ManipulationCompletedEventArgs
                {
                    ManipulationOrigin = Origin(point),
                    ManipulationContainer = target,
                    TotalManipulation = new ManipulationDelta { Translation = new Point(point.X - start.X, point.Y - start.Y), Scale = new Point(1, 1) },
                };
                for (var element = target; element != null && !e.Handled; element = element.VisualParent)
                {
                    element.CallOnManipulationCompleted(e);
                }
                HeadlessHost.RaiseRouted(target, "ManipulationCompleted", e);
            }
        }

        public override void Tap(UIElement target, Point point)
        {
            HeadlessHost.RaiseRouted(target, "Tap", new GestureEventArgs { WindowPoint = point });
            for (var element = target; element != null; element = element.VisualParent)
            {
                var button = element as Controls.Primitives.ButtonBase;
                if (button != null)
                {
                    button.OnClick();
                    return;
                }
            }
        }

        public override void Hold(UIElement target, Point point)
        {
            HeadlessHost.RaiseRouted(target, "Hold", new GestureEventArgs { WindowPoint = point });
        }

        public override string Key(string key)
        {
            if (key != "back")
            {
                return "unknown key " + key;
            }
            var e = new CancelEventArgs();
            Page?.BackKeyPress(e);
            if (e.Cancel)
            {
                return "back: handled by the app";
            }
            var frame = Root as Frame;
            if (frame != null && frame.CanGoBack)
            {
                frame.GoBack();
                return "back: went back";
            }
            Application.Current.Terminate();
            return "back: left the app";
        }

        public override string Overlay
        {
            get
            {
                string bar = ApplicationBars.Describe(Page?.ApplicationBar);
                bar = Microsoft.Phone.Tasks.PhotoChooserTask.IsOpen ? (bar != null ? bar + Environment.NewLine : string.Empty) + "photo chooser: open" : bar;
                string box = MessageBox.DescribeOpen();
                return box != null ? (bar != null ? bar + Environment.NewLine : string.Empty) + box : bar;
            }
        }

        /// <summary>
        /// An open message box takes the taps; else the application bar.
        /// </summary>
        public override string TapText(string text)
        {
            return MessageBox.Pick(text) ?? ApplicationBars.Press(Page?.ApplicationBar, text);
        }

        public override string Call(string argument)
        {
            return "there is no phone line here";
        }

        public override void Quit()
        {
            Application.Current.Terminate();
        }

        public override string Pick(string path)
        {
            return Microsoft.Phone.Tasks.PhotoChooserTask.Pick(path);
        }

        public override string Drawn(FrameworkElement element)
        {
            var provider = (element as DrawingSurfaceBackgroundGrid)?.BackgroundContentProvider;
            return provider != null ? provider.ToString() : null;
        }

        /// <summary>
        /// The point in the coordinates of the element the manipulation started on.
        /// </summary>
        private Point Origin(Point windowPoint)
        {
            return Layout.WorldOf(m_container).Inverse().Apply(windowPoint);
        }
    }
}
