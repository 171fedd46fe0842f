// Stand-in for the UI framework's lists and sliders, shared by the Windows Runtime and the Silverlight stand-ins.
using System;
using System.Collections;
using System.Linq;

#if SILVERLIGHT
namespace System.Windows.Controls
#else
namespace Windows.UI.Xaml.Controls
#endif
{
    /// <summary>
    /// Shows the items of its source; with no templates here, nothing of them is drawn.
    /// </summary>
    public class ItemsControl : Control
    {
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register("ItemsSource", typeof(object), typeof(ItemsControl), new PropertyMetadata(null));

        public object ItemsSource
        {
            get { return GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }
    }

    public class ListView : Primitives.Selector
    {
    }

    public delegate void SelectionChangedEventHandler(object sender, SelectionChangedEventArgs e);

    public sealed class SelectionChangedEventArgs : RoutedEventArgs
    {
        internal SelectionChangedEventArgs(object originalSource) : base(originalSource)
        {
        }
    }

    /// <summary>
    /// Dragging along the slider moves its value across its range.
    /// </summary>
    public class Slider : Primitives.RangeBase
    {
        public Slider()
        {
            Maximum = 100;
            ManipulationDelta += (sender, e) =>
            {
                double length = Orientation == Orientation.Horizontal ? ActualWidth : ActualHeight;
#if SILVERLIGHT
                var translation = e.DeltaManipulation.Translation;
#else
                var translation = e.Delta.Translation;
#endif
                double along = Orientation == Orientation.Horizontal ? translation.X : -translation.Y;
                if (length > 0)
                {
                    Value += along / length * (Maximum - Minimum);
                }
            };
        }

        public Orientation Orientation { get; set; } = Orientation.Horizontal;
    }
}

#if SILVERLIGHT
namespace System.Windows.Controls.Primitives
#else
namespace Windows.UI.Xaml.Controls.Primitives
#endif
{
    /// <summary>
    /// Selects one item of the source, by index or by the item itself.
    /// </summary>
    public class Selector : ItemsControl
    {
        public static readonly DependencyProperty SelectedIndexProperty = DependencyProperty.Register("SelectedIndex", typeof(int), typeof(Selector), new PropertyMetadata(-1));

        public event SelectionChangedEventHandler SelectionChanged;

        public int SelectedIndex
        {
            get { return (int)GetValue(SelectedIndexProperty); }
            set { SetValue(SelectedIndexProperty, value); }
        }

        public object SelectedItem
        {
            get
            {
                var items = (ItemsSource as IEnumerable)?.Cast<object>().ToList();
                return items != null && SelectedIndex >= 0 && SelectedIndex < items.Count ? items[SelectedIndex] : null;
            }
            set
            {
                var items = (ItemsSource as IEnumerable)?.Cast<object>().ToList();
                SelectedIndex = items != null ? items.IndexOf(value) : -1;
            }
        }

        internal override void OnValueChanged(DependencyProperty dp, object oldValue, object newValue)
        {
            base.OnValueChanged(dp, oldValue, newValue);
            if (dp == SelectedIndexProperty)
            {
                SelectionChanged?.Invoke(this, new SelectionChangedEventArgs(this));
            }
        }
    }

#if !SILVERLIGHT
    public delegate void RangeBaseValueChangedEventHandler(object sender, RangeBaseValueChangedEventArgs e);

    public sealed class RangeBaseValueChangedEventArgs : RoutedEventArgs
    {
        internal RangeBaseValueChangedEventArgs(object originalSource, double oldValue, double newValue) : base(originalSource)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }

        public double OldValue { get; }

        public double NewValue { get; }
    }
#endif

    /// <summary>
    /// A value kept within its minimum and maximum.
    /// </summary>
    public class RangeBase : Control
    {
        public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register("Minimum", typeof(double), typeof(RangeBase), new PropertyMetadata(0.0));

        public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register("Maximum", typeof(double), typeof(RangeBase), new PropertyMetadata(1.0));

        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(double), typeof(RangeBase), new PropertyMetadata(0.0));

#if SILVERLIGHT
        public event RoutedPropertyChangedEventHandler<double> ValueChanged;
#else
        public event RangeBaseValueChangedEventHandler ValueChanged;
#endif

        public double Minimum
        {
            get { return (double)GetValue(MinimumProperty); }
            set { SetValue(MinimumProperty, value); }
        }

        public double Maximum
        {
            get { return (double)GetValue(MaximumProperty); }
            set { SetValue(MaximumProperty, value); }
        }

        public double Value
        {
            get { return (double)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        internal override void OnValueChanged(DependencyProperty dp, object oldValue, object newValue)
        {
            double clamped = Math.Max(Minimum, Math.Min(Math.Max(Minimum, Maximum), Value));
            if (dp == ValueProperty && clamped != Value)
            {
                // A value outside the range moves into it; that change is raised in its turn.
                Value = clamped;
                return;
            }
            base.OnValueChanged(dp, oldValue, newValue);
            if (dp == ValueProperty)
            {
#if SILVERLIGHT
                ValueChanged?.Invoke(this, new RoutedPropertyChangedEventArgs<double>((double)oldValue, (double)newValue));
#else
                ValueChanged?.Invoke(this, new RangeBaseValueChangedEventArgs(this, (double)oldValue, (double)newValue));
#endif
            }
            else if (clamped != Value)
            {
                Value = clamped;
            }
        }
    }
}
