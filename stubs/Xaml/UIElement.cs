// Stand-in for the UI framework's element classes, shared by the Windows Runtime and the Silverlight stand-ins.
using System;
using System.Collections.Generic;
using System.Linq;

#if SILVERLIGHT
namespace System.Windows
#else
namespace Windows.UI.Xaml
#endif
{
    public enum Visibility
    {
        Visible,
        Collapsed,
    }

    public enum HorizontalAlignment
    {
        Left,
        Center,
        Right,
        Stretch,
    }

    public enum VerticalAlignment
    {
        Top,
        Center,
        Bottom,
        Stretch,
    }

    public enum FlowDirection
    {
        LeftToRight,
        RightToLeft,
    }

    public enum TextWrapping
    {
        NoWrap,
        Wrap,
    }

    public struct Thickness
    {
        public Thickness(double uniformLength) : this(uniformLength, uniformLength, uniformLength, uniformLength)
        {
        }

        public Thickness(double left, double top, double right, double bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        public double Left { get; set; }

        public double Top { get; set; }

        public double Right { get; set; }

        public double Bottom { get; set; }
    }

    public struct Duration
    {
        public Duration(TimeSpan timeSpan)
        {
            TimeSpan = timeSpan;
        }

        public TimeSpan TimeSpan { get; }

        public static implicit operator Duration(TimeSpan timeSpan)
        {
            return new Duration(timeSpan);
        }
    }

    public partial class UIElement : DependencyObject
    {
        public static readonly DependencyProperty VisibilityProperty = DependencyProperty.Register("Visibility", typeof(Visibility), typeof(UIElement), new PropertyMetadata(Visibility.Visible));

        public static readonly DependencyProperty OpacityProperty = DependencyProperty.Register("Opacity", typeof(double), typeof(UIElement), new PropertyMetadata(1.0));

        public Visibility Visibility
        {
            get { return (Visibility)GetValue(VisibilityProperty); }
            set { SetValue(VisibilityProperty, value); }
        }

        public double Opacity
        {
            get { return (double)GetValue(OpacityProperty); }
            set { SetValue(OpacityProperty, value); }
        }

        public bool IsHitTestVisible { get; set; } = true;

        public Media.Transform RenderTransform { get; set; }

        public Media.Geometry Clip { get; set; }

        public Point RenderTransformOrigin { get; set; }

        public bool UseLayoutRounding { get; set; }

        public Size RenderSize
        {
            get { return Host.Layout.SizeOf(this); }
        }

        /// <summary>
        /// The element that holds this one in the tree.
        /// </summary>
        internal UIElement VisualParent { get; private set; }

        internal virtual IEnumerable<UIElement> VisualChildren
        {
            get { return Enumerable.Empty<UIElement>(); }
        }

        /// <summary>
        /// Where layout placed the element, in window coordinates before its render transform.
        /// </summary>
        internal Rect LayoutSlot { get; set; }

        internal bool IsLoaded { get; set; }

        internal void AttachChild(UIElement child)
        {
            if (child == null)
            {
                return;
            }
            child.VisualParent = this;
            child.OnParentChanged();
            if (IsLoaded)
            {
                // Raised once the current work is done, as after a layout pass: a page is loaded
                // after it was navigated to.
                Host.UiLoop.Current.Post(() =>
                {
                    if (IsLoaded && child.VisualParent == this)
                    {
                        Host.HeadlessHost.RaiseLoaded(child);
                    }
                });
            }
            Host.Layout.Invalidate();
        }

        internal void DetachChild(UIElement child)
        {
            if (child == null || child.VisualParent != this)
            {
                return;
            }
            child.VisualParent = null;
            child.OnParentChanged();
            Host.HeadlessHost.RaiseUnloaded(child);
            Host.Layout.Invalidate();
        }

        internal virtual void OnParentChanged()
        {
        }

        /// <summary>
        /// From this element's coordinates to the other's, or to the window's for null.
        /// </summary>
        public Media.GeneralTransform TransformToVisual(UIElement visual)
        {
            var toWindow = Host.Layout.WorldOf(this);
            return new Media.MatrixTransform(visual != null ? toWindow.Then(Host.Layout.WorldOf(visual).Inverse()) : toWindow);
        }

        protected virtual Automation.Peers.AutomationPeer OnCreateAutomationPeer()
        {
            return null;
        }
    }

    public partial class FrameworkElement : UIElement
    {
        public static readonly DependencyProperty DataContextProperty = DependencyProperty.Register("DataContext", typeof(object), typeof(FrameworkElement), new PropertyMetadata(null));

        public static readonly DependencyProperty WidthProperty = DependencyProperty.Register("Width", typeof(double), typeof(FrameworkElement), new PropertyMetadata(double.NaN));

        public static readonly DependencyProperty HeightProperty = DependencyProperty.Register("Height", typeof(double), typeof(FrameworkElement), new PropertyMetadata(double.NaN));

        private ResourceDictionary m_resources;
        private Style m_style;

        public event RoutedEventHandler Loaded;

        public event RoutedEventHandler Unloaded;

        public event SizeChangedEventHandler SizeChanged;

#if SILVERLIGHT
        public event EventHandler LayoutUpdated;
#else
        public event EventHandler<object> LayoutUpdated;
#endif

        public string Name { get; set; }

        public object Tag { get; set; }

        public double Width
        {
            get { return (double)GetValue(WidthProperty); }
            set { SetValue(WidthProperty, value); }
        }

        public double Height
        {
            get { return (double)GetValue(HeightProperty); }
            set { SetValue(HeightProperty, value); }
        }

        public double MinWidth { get; set; }

        public double MaxWidth { get; set; } = double.PositiveInfinity;

        public double ActualWidth { get; internal set; }

        public double ActualHeight { get; internal set; }

        public Thickness Margin { get; set; }

        public HorizontalAlignment HorizontalAlignment { get; set; } = HorizontalAlignment.Stretch;

        public VerticalAlignment VerticalAlignment { get; set; } = VerticalAlignment.Stretch;

        public FlowDirection FlowDirection { get; set; }

        public Style Style
        {
            get { return m_style; }
            set
            {
                m_style = value;
                foreach (var setter in value != null ? value.Setters : new List<Setter>())
                {
                    Host.PropertyAccess.Find(this, setter.Property).Set(setter.Value);
                }
            }
        }

        public object DataContext
        {
            get { return GetValue(DataContextProperty); }
            set { SetValue(DataContextProperty, value); }
        }

        public DependencyObject Parent
        {
            get { return VisualParent; }
        }

        public ResourceDictionary Resources
        {
            get { return m_resources ?? (m_resources = new ResourceDictionary()); }
            set { m_resources = value; }
        }

        /// <summary>
        /// The names that the XAML this element was loaded from gives, when it was the root.
        /// </summary>
        internal Dictionary<string, object> NameScope { get; set; }

        public object FindName(string name)
        {
            for (UIElement element = this; element != null; element = element.VisualParent)
            {
                var scope = (element as FrameworkElement)?.NameScope;
                object found;
                if (scope != null && scope.TryGetValue(name, out found))
                {
                    return found;
                }
            }
            return Host.HeadlessHost.FindInTree(this, name);
        }

        internal override object GetDefaultValue(DependencyProperty dp)
        {
            // The data context is inherited from the element's parent.
            if (dp == DataContextProperty && VisualParent != null)
            {
                return VisualParent.GetValue(DataContextProperty);
            }
            return base.GetDefaultValue(dp);
        }

        internal override void OnValueChanged(DependencyProperty dp, object oldValue, object newValue)
        {
            base.OnValueChanged(dp, oldValue, newValue);
            if (dp == DataContextProperty)
            {
                OnDataContextChanged();
            }
        }

        internal override void OnParentChanged()
        {
            OnDataContextChanged();
        }

        private void OnDataContextChanged()
        {
            foreach (var binding in Bindings.ToArray())
            {
                binding.OnDataContextChanged();
            }
            foreach (var child in VisualChildren.OfType<FrameworkElement>())
            {
                if (child.ReadLocalValue(DataContextProperty) == DependencyProperty.UnsetValue)
                {
                    child.OnDataContextChanged();
                }
            }
        }

        internal void RaiseLoaded()
        {
            Loaded?.Invoke(this, new RoutedEventArgs(this));
        }

        internal void RaiseUnloaded()
        {
            Unloaded?.Invoke(this, new RoutedEventArgs(this));
        }

        public void UpdateLayout()
        {
            Host.Layout.Update(Host.HeadlessHost.Root);
        }

        internal void RaiseLayoutUpdated()
        {
#if SILVERLIGHT
            LayoutUpdated?.Invoke(this, EventArgs.Empty);
#else
            LayoutUpdated?.Invoke(this, null);
#endif
        }

        internal void RaiseSizeChanged(Size previousSize, Size newSize)
        {
            SizeChanged?.Invoke(this, new SizeChangedEventArgs(previousSize, newSize));
        }
    }

    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);

    public class RoutedEventArgs : EventArgs
    {
        public RoutedEventArgs()
        {
        }

        internal RoutedEventArgs(object originalSource)
        {
            OriginalSource = originalSource;
        }

        public object OriginalSource { get; internal set; }
    }

    public delegate void SizeChangedEventHandler(object sender, SizeChangedEventArgs e);

    public sealed class SizeChangedEventArgs : RoutedEventArgs
    {
        internal SizeChangedEventArgs(Size previousSize, Size newSize)
        {
            PreviousSize = previousSize;
            NewSize = newSize;
        }

        public Size PreviousSize { get; }

        public Size NewSize { get; }
    }
}
