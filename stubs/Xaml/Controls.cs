// Stand-in for the UI framework's panels and controls, shared by the Windows Runtime and the Silverlight stand-ins.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

#if SILVERLIGHT
namespace System.Windows.Controls
#else
namespace Windows.UI.Xaml.Controls
#endif
{
    public enum Orientation
    {
        Vertical,
        Horizontal,
    }

    /// <summary>
    /// The children of a panel; adding and removing hooks them into the tree.
    /// </summary>
    public sealed class UIElementCollection : Collection<UIElement>
    {
        private readonly UIElement m_owner;

        internal UIElementCollection(UIElement owner)
        {
            m_owner = owner;
        }

        protected override void InsertItem(int index, UIElement item)
        {
            base.InsertItem(index, item);
            m_owner.AttachChild(item);
        }

        protected override void RemoveItem(int index)
        {
            var item = this[index];
            base.RemoveItem(index);
            m_owner.DetachChild(item);
        }

        protected override void SetItem(int index, UIElement item)
        {
            var old = this[index];
            base.SetItem(index, item);
            m_owner.DetachChild(old);
            m_owner.AttachChild(item);
        }

        protected override void ClearItems()
        {
            var items = this.ToArray();
            base.ClearItems();
            foreach (var item in items)
            {
                m_owner.DetachChild(item);
            }
        }
    }

    [Markup.ContentProperty(Name = "Children")]
    public class Panel : FrameworkElement
    {
        public Panel()
        {
            Children = new UIElementCollection(this);
        }

        public UIElementCollection Children { get; }

        public Media.Brush Background { get; set; }

        internal override IEnumerable<UIElement> VisualChildren
        {
            get { return Children; }
        }
    }

    public class Canvas : Panel
    {
        public static readonly DependencyProperty LeftProperty = DependencyProperty.RegisterAttached("Left", typeof(double), typeof(Canvas), new PropertyMetadata(0.0));

        public static readonly DependencyProperty TopProperty = DependencyProperty.RegisterAttached("Top", typeof(double), typeof(Canvas), new PropertyMetadata(0.0));

        public static double GetLeft(UIElement element)
        {
            return (double)element.GetValue(LeftProperty);
        }

        public static void SetLeft(UIElement element, double length)
        {
            element.SetValue(LeftProperty, length);
        }

        public static double GetTop(UIElement element)
        {
            return (double)element.GetValue(TopProperty);
        }

        public static void SetTop(UIElement element, double length)
        {
            element.SetValue(TopProperty, length);
        }
    }

    public class StackPanel : Panel
    {
        public Orientation Orientation { get; set; }
    }

    public enum GridUnitType
    {
        Auto,
        Pixel,
        Star,
    }

    public struct GridLength
    {
        public GridLength(double pixels) : this(pixels, GridUnitType.Pixel)
        {
        }

        public GridLength(double value, GridUnitType type)
        {
            Value = value;
            GridUnitType = type;
        }

        public static GridLength Auto
        {
            get { return new GridLength(1, GridUnitType.Auto); }
        }

        public double Value { get; }

        public GridUnitType GridUnitType { get; }
    }

    public sealed class RowDefinition : DependencyObject
    {
        public GridLength Height { get; set; } = new GridLength(1, GridUnitType.Star);
    }

    public sealed class ColumnDefinition : DependencyObject
    {
        public GridLength Width { get; set; } = new GridLength(1, GridUnitType.Star);
    }

    public class Grid : Panel
    {
        public static readonly DependencyProperty RowProperty = DependencyProperty.RegisterAttached("Row", typeof(int), typeof(Grid), new PropertyMetadata(0));

        public static readonly DependencyProperty ColumnProperty = DependencyProperty.RegisterAttached("Column", typeof(int), typeof(Grid), new PropertyMetadata(0));

        public static readonly DependencyProperty RowSpanProperty = DependencyProperty.RegisterAttached("RowSpan", typeof(int), typeof(Grid), new PropertyMetadata(1));

        public static readonly DependencyProperty ColumnSpanProperty = DependencyProperty.RegisterAttached("ColumnSpan", typeof(int), typeof(Grid), new PropertyMetadata(1));

        public List<RowDefinition> RowDefinitions { get; } = new List<RowDefinition>();

        public List<ColumnDefinition> ColumnDefinitions { get; } = new List<ColumnDefinition>();

        public static void SetRow(FrameworkElement element, int value)
        {
            element.SetValue(RowProperty, value);
        }

        public static void SetColumn(FrameworkElement element, int value)
        {
            element.SetValue(ColumnProperty, value);
        }

        public static void SetRowSpan(FrameworkElement element, int value)
        {
            element.SetValue(RowSpanProperty, value);
        }

        public static void SetColumnSpan(FrameworkElement element, int value)
        {
            element.SetValue(ColumnSpanProperty, value);
        }
    }

    [Markup.ContentProperty(Name = "Child")]
    public class Border : FrameworkElement
    {
        private UIElement m_child;

        public UIElement Child
        {
            get { return m_child; }
            set
            {
                DetachChild(m_child);
                m_child = value;
                AttachChild(value);
            }
        }

        public Media.Brush Background { get; set; }

        internal override IEnumerable<UIElement> VisualChildren
        {
            get { return m_child != null ? new[] { m_child } : Enumerable.Empty<UIElement>(); }
        }
    }

    public class Control : FrameworkElement
    {
        public static readonly DependencyProperty IsEnabledProperty = DependencyProperty.Register("IsEnabled", typeof(bool), typeof(Control), new PropertyMetadata(true));

        public bool IsEnabled
        {
            get { return (bool)GetValue(IsEnabledProperty); }
            set { SetValue(IsEnabledProperty, value); }
        }

        public static readonly DependencyProperty ForegroundProperty = DependencyProperty.Register("Foreground", typeof(Media.Brush), typeof(Control), new PropertyMetadata(null));

        public static readonly DependencyProperty BackgroundProperty = DependencyProperty.Register("Background", typeof(Media.Brush), typeof(Control), new PropertyMetadata(null));

        public Media.Brush Foreground
        {
            get { return (Media.Brush)GetValue(ForegroundProperty); }
            set { SetValue(ForegroundProperty, value); }
        }

        public Media.Brush Background
        {
            get { return (Media.Brush)GetValue(BackgroundProperty); }
            set { SetValue(BackgroundProperty, value); }
        }

        public double FontSize { get; set; } = 15;

        public Thickness Padding { get; set; }
    }

    public class Button : Primitives.ButtonBase
    {
    }

    public class CheckBox : Primitives.ToggleButton
    {
    }

    [Markup.ContentProperty(Name = "Content")]
    public class ContentControl : Control
    {
        public static readonly DependencyProperty ContentProperty = DependencyProperty.Register("Content", typeof(object), typeof(ContentControl), new PropertyMetadata(null));

        public object Content
        {
            get { return GetValue(ContentProperty); }
            set { SetValue(ContentProperty, value); }
        }

        internal override void OnValueChanged(DependencyProperty dp, object oldValue, object newValue)
        {
            if (dp == ContentProperty)
            {
                DetachChild(oldValue as UIElement);
                AttachChild(newValue as UIElement);
            }
            base.OnValueChanged(dp, oldValue, newValue);
        }

        internal override IEnumerable<UIElement> VisualChildren
        {
            get { return Content is UIElement ? new[] { (UIElement)Content } : Enumerable.Empty<UIElement>(); }
        }
    }

    [Markup.ContentProperty(Name = "Content")]
    public class UserControl : Control
    {
        private UIElement m_content;

        public UIElement Content
        {
            get { return m_content; }
            set
            {
                DetachChild(m_content);
                m_content = value;
                AttachChild(value);
            }
        }

        internal override IEnumerable<UIElement> VisualChildren
        {
            get { return m_content != null ? new[] { m_content } : Enumerable.Empty<UIElement>(); }
        }
    }

    [Markup.ContentProperty(Name = "Inlines")]
    public sealed class TextBlock : FrameworkElement
    {
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(TextBlock), new PropertyMetadata(string.Empty));

        public string Text
        {
            get
            {
                return Inlines.Count > 0 ? string.Concat(Inlines.OfType<Documents.Run>().Select(run => run.Text)) : (string)GetValue(TextProperty);
            }
            set
            {
                Inlines.Clear();
                SetValue(TextProperty, value ?? string.Empty);
            }
        }

        public List<Documents.Inline> Inlines { get; } = new List<Documents.Inline>();

        public Media.Brush Foreground { get; set; }

        public double FontSize { get; set; } = 15;

        public TextWrapping TextWrapping { get; set; }
    }

    public sealed class Image : FrameworkElement
    {
        public static readonly DependencyProperty SourceProperty = DependencyProperty.Register("Source", typeof(Media.ImageSource), typeof(Image), new PropertyMetadata(null));

        public Media.ImageSource Source
        {
            get { return (Media.ImageSource)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }

        public Media.Stretch Stretch { get; set; }
    }

    public enum ScrollBarVisibility
    {
        Disabled,
        Auto,
    }

    /// <summary>
    /// Scrolls its content, no further than its ends: a finger's drag moves it along.
    /// </summary>
    public sealed class ScrollViewer : ContentControl
    {
        public ScrollViewer()
        {
            ManipulationDelta += (sender, e) =>
            {
#if SILVERLIGHT
                var translation = e.DeltaManipulation.Translation;
#else
                var translation = e.Delta.Translation;
#endif
                ScrollToHorizontalOffset(HorizontalOffset - translation.X);
                ScrollToVerticalOffset(VerticalOffset - translation.Y);
            };
        }

        public ScrollBarVisibility HorizontalScrollBarVisibility { get; set; }

        public double HorizontalOffset { get; private set; }

        public double VerticalOffset { get; private set; }

        public void ScrollToHorizontalOffset(double offset)
        {
            HorizontalOffset = Math.Max(0, Math.Min(offset, ((Content as FrameworkElement)?.ActualWidth ?? 0) - ActualWidth));
            Host.Layout.Invalidate();
        }

        public void ScrollToVerticalOffset(double offset)
        {
            VerticalOffset = Math.Max(0, Math.Min(offset, ((Content as FrameworkElement)?.ActualHeight ?? 0) - ActualHeight));
            Host.Layout.Invalidate();
        }
    }

    public class ProgressBar : Control
    {
        public bool IsIndeterminate { get; set; }
    }
}

#if SILVERLIGHT
namespace System.Windows.Documents
#else
namespace Windows.UI.Xaml.Documents
#endif
{
    public abstract class Inline : DependencyObject
    {
    }

    [Markup.ContentProperty(Name = "Text")]
    public sealed class Run : Inline
    {
        public string Text { get; set; } = string.Empty;

        public Media.Brush Foreground { get; set; }
    }
}

#if SILVERLIGHT
namespace System.Windows.Controls.Primitives
#else
namespace Windows.UI.Xaml.Controls.Primitives
#endif
{
    public delegate void DragStartedEventHandler(object sender, DragStartedEventArgs e);

    public delegate void DragDeltaEventHandler(object sender, DragDeltaEventArgs e);

    public delegate void DragCompletedEventHandler(object sender, DragCompletedEventArgs e);

    public sealed class DragStartedEventArgs : RoutedEventArgs
    {
    }

    public sealed class DragDeltaEventArgs : RoutedEventArgs
    {
        internal DragDeltaEventArgs(double horizontalChange, double verticalChange)
        {
            HorizontalChange = horizontalChange;
            VerticalChange = verticalChange;
        }

        public double HorizontalChange { get; }

        public double VerticalChange { get; }
    }

    public sealed class DragCompletedEventArgs : RoutedEventArgs
    {
    }

    /// <summary>
    /// A part that a finger drags: the host's drag on it raises DragStarted, DragDelta for each move
    /// and DragCompleted.
    /// </summary>
    public class Thumb : Control
    {
        public event DragStartedEventHandler DragStarted;

        public event DragDeltaEventHandler DragDelta;

        public event DragCompletedEventHandler DragCompleted;

        internal void OnDragStarted()
        {
            DragStarted?.Invoke(this, new DragStartedEventArgs());
        }

        internal void OnDragDelta(double horizontalChange, double verticalChange)
        {
            DragDelta?.Invoke(this, new DragDeltaEventArgs(horizontalChange, verticalChange));
        }

        internal void OnDragCompleted()
        {
            DragCompleted?.Invoke(this, new DragCompletedEventArgs());
        }
    }

    public abstract class ButtonBase : ContentControl
    {
        public event RoutedEventHandler Click;

        public global::System.Windows.Input.ICommand Command { get; set; }

        public object CommandParameter { get; set; }

        /// <summary>
        /// A tap on the button: Click, then the command if it can run.
        /// </summary>
        internal virtual void OnClick()
        {
            Click?.Invoke(this, new RoutedEventArgs(this));
            if (Command != null && Command.CanExecute(CommandParameter))
            {
                Command.Execute(CommandParameter);
            }
        }
    }

    public class ToggleButton : ButtonBase
    {
        public static readonly DependencyProperty IsCheckedProperty = DependencyProperty.Register("IsChecked", typeof(bool?), typeof(ToggleButton), new PropertyMetadata(false));

        public event RoutedEventHandler Checked;

        public event RoutedEventHandler Unchecked;

        public bool? IsChecked
        {
            get { return (bool?)GetValue(IsCheckedProperty); }
            set { SetValue(IsCheckedProperty, value); }
        }

        internal override void OnValueChanged(DependencyProperty dp, object oldValue, object newValue)
        {
            base.OnValueChanged(dp, oldValue, newValue);
            if (dp == IsCheckedProperty)
            {
                (true.Equals(newValue) ? Checked : Unchecked)?.Invoke(this, new RoutedEventArgs(this));
            }
        }

        /// <summary>
        /// A tap toggles the button, then clicks it.
        /// </summary>
        internal override void OnClick()
        {
            IsChecked = IsChecked != true;
            base.OnClick();
        }
    }
}
