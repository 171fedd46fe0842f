// Stand-in for the Silverlight touch and mouse input (System.Windows.Input): the events the headless host raises for tap, double tap, hold and drag.
#pragma warning disable CS0067 // The host raises these events by reflection.
using System.Windows.Input;

namespace System.Windows
{
    public partial class UIElement
    {
        public event EventHandler<GestureEventArgs> Tap;

        public event EventHandler<GestureEventArgs> DoubleTap;

        public event EventHandler<GestureEventArgs> Hold;

        public event EventHandler<ManipulationStartedEventArgs> ManipulationStarted;

        public event EventHandler<ManipulationDeltaEventArgs> ManipulationDelta;

        public event EventHandler<ManipulationCompletedEventArgs> ManipulationCompleted;

        public event MouseButtonEventHandler MouseLeftButtonDown;

        public event MouseButtonEventHandler MouseLeftButtonUp;

        public event MouseEventHandler MouseMove;

        /// <summary>
        /// Called as a manipulation that reached the element completes, before its event.
        /// </summary>
        protected virtual void OnManipulationCompleted(ManipulationCompletedEventArgs e)
        {
        }

        internal void CallOnManipulationCompleted(ManipulationCompletedEventArgs e)
        {
            OnManipulationCompleted(e);
        }
    }

    public delegate void RoutedPropertyChangedEventHandler<T>(object sender, RoutedPropertyChangedEventArgs<T> e);

    public class RoutedPropertyChangedEventArgs<T> : RoutedEventArgs
    {
        public RoutedPropertyChangedEventArgs(T oldValue, T newValue)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }

        public T OldValue { get; }

        public T NewValue { get; }
    }
}

namespace System.Windows.Input
{
    public delegate void MouseEventHandler(object sender, MouseEventArgs e);

    public delegate void MouseButtonEventHandler(object sender, MouseButtonEventArgs e);

    /// <summary>
    /// An event at a point of the window.
    /// </summary>
    public class PositionedEventArgs : RoutedEventArgs
    {
        internal Point WindowPoint { get; set; }

        public bool Handled { get; set; }

        /// <summary>
        /// The point in the element's coordinates, or the window's for null.
        /// </summary>
        public Point GetPosition(UIElement relativeTo)
        {
            return relativeTo == null ? WindowPoint : Host.Layout.WorldOf(relativeTo).Inverse().Apply(WindowPoint);
        }
    }

    public class MouseEventArgs : PositionedEventArgs
    {
    }

    public sealed class MouseButtonEventArgs : MouseEventArgs
    {
    }

    public sealed class GestureEventArgs : PositionedEventArgs
    {
    }

    public struct ManipulationDelta
    {
        public Point Translation { get; internal set; }

        public Point Scale { get; internal set; }
    }

    public struct PinchContactPoints
    {
        public Point PrimaryContact { get; internal set; }

        public Point SecondaryContact { get; internal set; }
    }

    /// <summary>
    /// Two fingers' positions and how far apart they moved; the host's drags are one finger.
    /// </summary>
    public sealed class PinchManipulation
    {
        public PinchContactPoints Current { get; internal set; }

        public double DeltaScale { get; internal set; }
    }

    /// <summary>
    /// The origin is in the coordinates of the element the manipulation started on.
    /// </summary>
    public abstract class ManipulationEventArgs : RoutedEventArgs
    {
        public Point ManipulationOrigin { get; internal set; }

        public UIElement ManipulationContainer { get; internal set; }

        public bool Handled { get; set; }
    }

    public sealed class ManipulationStartedEventArgs : ManipulationEventArgs
    {
    }

    public sealed class ManipulationDeltaEventArgs : ManipulationEventArgs
    {
        public ManipulationDelta DeltaManipulation { get; internal set; }

        public ManipulationDelta CumulativeManipulation { get; internal set; }

        public PinchManipulation PinchManipulation { get; internal set; }
    }

    public sealed class ManipulationCompletedEventArgs : ManipulationEventArgs
    {
        public ManipulationDelta TotalManipulation { get; internal set; }
    }
}
