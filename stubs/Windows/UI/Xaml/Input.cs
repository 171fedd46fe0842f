// Stand-in for the Windows Runtime touch input (Windows.UI.Xaml.Input, Windows.UI.Input): the events the
// headless host raises for tap, hold and drag; and the host's keys, dialogs and calls on this platform.
#pragma warning disable CS0067 // The host raises these events by reflection.
using System;
using Windows.Foundation;
using Windows.UI.Input;
using Windows.UI.Xaml.Input;

namespace Windows.UI.Xaml
{
    public partial class UIElement
    {
        /// <summary>
        /// The element that holds the pointer, if any: moves and the release go to it.
        /// </summary>
        internal static UIElement Captured { get; set; }

        public event PointerEventHandler PointerPressed;

        public event PointerEventHandler PointerMoved;

        public event PointerEventHandler PointerReleased;

        public event PointerEventHandler PointerCanceled;

        public event PointerEventHandler PointerCaptureLost;

        public event TappedEventHandler Tapped;

        public event HoldingEventHandler Holding;

        public event ManipulationStartedEventHandler ManipulationStarted;

        public event ManipulationDeltaEventHandler ManipulationDelta;

        public event ManipulationCompletedEventHandler ManipulationCompleted;

        /// <summary>
        /// The pointer is ignored and capture always succeeds in this stub, while the Windows
        /// Runtime can refuse capture and return false.
        /// </summary>
        public bool CapturePointer(Pointer value)
        {
            Captured = this;
            return true;
        }

        /// <summary>
        /// This stub only clears the capture and raises no PointerCaptureLost, unlike the Windows
        /// Runtime, which raises it when a capture is released.
        /// </summary>
        public void ReleasePointerCaptures()
        {
            if (Captured == this)
            {
                Captured = null;
            }
        }
    }
}

namespace Windows.UI.Xaml.Input
{
    public delegate void PointerEventHandler(object sender, PointerRoutedEventArgs e);

    public delegate void TappedEventHandler(object sender, TappedRoutedEventArgs e);

    public delegate void HoldingEventHandler(object sender, HoldingRoutedEventArgs e);

    public delegate void ManipulationStartedEventHandler(object sender, ManipulationStartedRoutedEventArgs e);

    public delegate void ManipulationDeltaEventHandler(object sender, ManipulationDeltaRoutedEventArgs e);

    public delegate void ManipulationCompletedEventHandler(object sender, ManipulationCompletedRoutedEventArgs e);

    public sealed class Pointer
    {
        internal Pointer(bool isInContact)
        {
            IsInContact = isInContact;
        }

        public bool IsInContact { get; }
    }

    /// <summary>
    /// A routed event at a point of the window.
    /// </summary>
    public abstract class PositionedRoutedEventArgs : RoutedEventArgs
    {
        internal Point WindowPoint { get; set; }

        public bool Handled { get; set; }

        public Point GetPosition(UIElement relativeTo)
        {
            return relativeTo == null ? WindowPoint : Host.Layout.WorldOf(relativeTo).Inverse().Apply(WindowPoint);
        }
    }

    public sealed class PointerRoutedEventArgs : PositionedRoutedEventArgs
    {
        public Pointer Pointer { get; internal set; }

        public PointerPoint GetCurrentPoint(UIElement relativeTo)
        {
            return new PointerPoint(GetPosition(relativeTo));
        }
    }

    public sealed class TappedRoutedEventArgs : PositionedRoutedEventArgs
    {
    }

    public sealed class HoldingRoutedEventArgs : PositionedRoutedEventArgs
    {
        public HoldingState HoldingState { get; internal set; }
    }

    public sealed class ManipulationStartedRoutedEventArgs : PositionedRoutedEventArgs
    {
        public Point Position
        {
            get { return WindowPoint; }
        }
    }

    public sealed class ManipulationDeltaRoutedEventArgs : PositionedRoutedEventArgs
    {
        public Point Position
        {
            get { return WindowPoint; }
        }

        public ManipulationDelta Delta { get; internal set; }

        public ManipulationDelta Cumulative { get; internal set; }
    }

    public sealed class ManipulationCompletedRoutedEventArgs : PositionedRoutedEventArgs
    {
        public Point Position
        {
            get { return WindowPoint; }
        }

        public ManipulationDelta Cumulative { get; internal set; }
    }
}

namespace Windows.UI.Input
{
    public sealed class PointerPoint
    {
        internal PointerPoint(Point position)
        {
            Position = position;
        }

        public Point Position { get; }
    }

    public enum HoldingState
    {
        Started,
        Completed,
        Canceled,
    }

    public struct ManipulationDelta
    {
        public Point Translation;
        public float Scale;
    }
}

namespace Windows.UI.Xaml.Host
{
    /// <summary>
    /// The host's gestures as Windows Runtime events: pointer events, then tap, hold or manipulation.
    /// </summary>
    internal sealed class RuntimeHostPlatform : HostPlatform
    {
        private Point? m_last;

        public override UIElement Root
        {
            get { return Window.Current != null ? Window.Current.Content : null; }
        }

        public override object CurrentPage
        {
            get { return (Root as Controls.Frame)?.Content ?? Root; }
        }

        public override bool Handles(UIElement element, string gesture)
        {
            string[] events = gesture == "tap" ? new[] { "PointerPressed", "PointerReleased", "Tapped" }
                : gesture == "hold" ? new[] { "PointerPressed", "Holding" }
                : new[] { "PointerPressed", "PointerMoved", "ManipulationStarted", "ManipulationDelta", "ManipulationCompleted" };
            return element is Controls.Primitives.ButtonBase || Array.Exists(events, e => HeadlessHost.HasHandler(element, e));
        }

        public override void Press(UIElement target, Point point)
        {
            UIElement.Captured = null;
            HeadlessHost.RaiseRouted(target, "PointerPressed", new PointerRoutedEventArgs { Pointer = new Pointer(true), WindowPoint = point });
        }

        public override void Move(UIElement target, Point point, Point start)
        {
            HeadlessHost.RaiseRouted(UIElement.Captured ?? target, "PointerMoved", new PointerRoutedEventArgs { Pointer = new Pointer(true), WindowPoint = point });
            if (m_last == null)
            {
                m_last = start;
                HeadlessHost.RaiseRouted(target, "ManipulationStarted", new ManipulationStartedRoutedEventArgs { WindowPoint = start });
            }
            var delta = new ManipulationDelta { Translation = new Point(point.X - m_last.Value.X, point.Y - m_last.Value.Y), Scale = 1 };
            var cumulative = new ManipulationDelta { Translation = new Point(point.X - start.X, point.Y - start.Y), Scale = 1 };
            m_last = point;
            HeadlessHost.RaiseRouted(target, "ManipulationDelta", new ManipulationDeltaRoutedEventArgs { WindowPoint = point, Delta = delta, Cumulative = cumulative });
        }

        public override void Release(UIElement target, Point point, Point start)
        {
            HeadlessHost.RaiseRouted(UIElement.Captured ?? target, "PointerReleased", new PointerRoutedEventArgs { Pointer = new Pointer(false), WindowPoint = point });
            UIElement.Captured = null;
            if (m_last != null)
            {
                m_last = null;
                var cumulative = new ManipulationDelta { Translation = new Point(point.X - start.X, point.Y - start.Y), Scale = 1 };
                HeadlessHost.RaiseRouted(target, "ManipulationCompleted", new ManipulationCompletedRoutedEventArgs { WindowPoint = point, Cumulative = cumulative });
            }
        }

        public override void Tap(UIElement target, Point point)
        {
            HeadlessHost.RaiseRouted(target, "Tapped", new TappedRoutedEventArgs { WindowPoint = point });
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
            HeadlessHost.RaiseRouted(target, "Holding", new HoldingRoutedEventArgs { WindowPoint = point, HoldingState = HoldingState.Started });
        }

        public override void Quit()
        {
            Application.Current.Exit();
        }

        public override string Key(string key)
        {
            switch (key)
            {
                case "back":
                    var e = new Phone.UI.Input.BackPressedEventArgs();
                    Phone.UI.Input.HardwareButtons.RaiseBackPressed(e);
                    if (e.Handled)
                    {
                        return "back: handled by the app";
                    }
                    Application.Current.Exit();
                    return "back: left the app";
                case "camera-half":
                    Phone.UI.Input.HardwareButtons.RaiseCamera("CameraHalfPressed");
                    return "camera key half pressed";
                case "camera":
                    Phone.UI.Input.HardwareButtons.RaiseCamera("CameraPressed");
                    return "camera key pressed";
                case "camera-release":
                    Phone.UI.Input.HardwareButtons.RaiseCamera("CameraReleased");
                    return "camera key released";
            }
            return "unknown key " + key;
        }

        public override string Overlay
        {
            get { return Popups.MessageDialog.DescribeOpen(); }
        }

        public override string TapText(string label)
        {
            return Popups.MessageDialog.Pick(label);
        }

        public override string Call(string argument)
        {
            switch (argument)
            {
                case null:
                    return Phone.PhoneLine.Ring();
                case "end":
                    return Phone.PhoneLine.End();
            }
            return "unknown call command " + argument;
        }
    }
}
