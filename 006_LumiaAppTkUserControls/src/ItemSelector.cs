using System;
using Windows.UI;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Shapes;

namespace Lumia.AppTk.UserControls
{
    /// <summary>
    /// ItemSelector user control.
    /// </summary>
    public sealed partial class ItemSelector
    {
        /// <summary>
        /// Dependency property for the number of items.
        /// </summary>
        public static readonly DependencyProperty ItemsCountProperty =
            DependencyProperty.Register("ItemCount",
                typeof (Int32),
                typeof (ItemSelector),
                new PropertyMetadata(2, (d, e) => ((ItemSelector)d).ApplyItemCount((int)e.NewValue)));

        /// <summary>
        /// Dependency property for orientation. Orientation of a slider.
        /// </summary>
        public static readonly DependencyProperty OrientationProperty =
            DependencyProperty.Register("Orientation",
                typeof (Orientation),
                typeof (ItemSelector),
                new PropertyMetadata(Orientation.Horizontal));

        private double maximumValue;
        private double currentValue;
        private int itemCount;
        private double sliderSize;
        // Each item is a 24 px check box with 12 px around it: a 48 px touch target.
        private double itemSize = 24;
        private double itemMargin = 12;
        private double interItemsSize;
        private bool[] selectionEnabled;
        private bool[] selected;
        private ToggleButton[] items;
        private Rectangle[] lines;
        private Rectangle selectorLine;
        private double sideMargin;
        private bool wasDragging;

        /// <summary>
        /// Creates a new instance of ItemSelector
        /// </summary>
        public ItemSelector()
        {
            this.InitializeComponent();
            this.SizeChanged += this.ItemSelector_SizeChanged;
            this.ApplyItemCount(this.ItemCount);
        }

        /// <summary>
        /// ItemState changed delegate.
        /// </summary>
        public delegate void ItemStateHandler(Object sender, ItemStateEventArgs e);

        /// <summary>
        /// ValueChangeStarted delegate.
        /// </summary>
        public delegate void ValueChangeStartedHandler(Object sender, ValueChangeEventArgs e);

        /// <summary>
        /// ValueChanged delegate.
        /// </summary>
        public delegate void ValueChangedHandler(Object sender, ValueChangeEventArgs e);

        /// <summary>
        /// ValueChangeEnded delegate.
        /// </summary>
        public delegate void ValueChangeEndedHandler(Object sender, ValueChangeEventArgs e);

        /// <summary>
        /// Event fired when any of the items state is changed.
        /// </summary>
        public event ItemStateHandler OnItemStateChanged;

        /// <summary>
        /// OnValueChangeStarted event is fired when the value of the control starts changing.
        /// </summary>
        public event ValueChangeStartedHandler OnValueChangeStarted;

        /// <summary>
        /// OnValueChanged event is fired when the value of the control changes.
        /// OnValueChangeStarted is fired when the first change takes place.
        /// </summary>
        public event ValueChangedHandler OnValueChanged;

        /// <summary>
        /// OnValueChangeEnded event is fired when the value of the control stops changing and value is not changing anymore.
        /// </summary>
        public event ValueChangeEndedHandler OnValueChangeEnded;

        /// <summary>
        /// Gets or sets the number of items. Minimum itemCount is two.
        /// </summary>
        public int ItemCount
        {
            get { return (Int32) GetValue(ItemsCountProperty); }

            set
            {
                // Fewer than two items would leave no lines and a MaxValue of zero, which the
                // layout divides by.
                if (value < 2)
                {
                    throw new Exception("ItemSelector items number should more than 1!");
                }

                SetValue(ItemsCountProperty, value);
            }
        }

        private void ApplyItemCount(int value)
        {
            // Changing the count resets the value to the first item and rebuilds every child
            // element.
            currentValue = 0;
            maximumValue = value - 1;
            itemCount = value;
            CreateCanvasItems();
            ResizeCanvasItems();
        }

        /// <summary>
        /// Gets or sets orienttionValue of the control which defines how it is toggled
        /// </summary>
        public Orientation Orientation
        {
            get { return (Orientation) GetValue(OrientationProperty); }

            set
            {
                var oldValue = (Orientation)GetValue(OrientationProperty);
                if (oldValue != value)
                {
                    // The items are only re-laid out when the orientation actually changes.
                    SetValue(OrientationProperty, value);
                    ResizeCanvasItems();
                }
            }
        }

        /// <summary>
        /// Gets or sets the value of the slider. Value can be between
        /// 0 to number of itmes - 1, e.g. number of items is 3, the value can be 0, 1, or 2.
        /// </summary>
        /// <value>The value.</value>
        public double Value
        {
            get { return currentValue; }

            set
            {
                // Values set from code are rounded to the nearest item but not clamped to
                // 0..MaxValue.
                currentValue = Math.Round(value);
                MoveSliderToValue();
                RecalculateLines();
            }
        }

        /// <summary>
        /// Gets the maximum value of the ItemSelector.
        /// </summary>
        /// <value>The value that is being presented for the maximum value.</value>
        public double MaxValue
        {
            get 
            {
                return maximumValue;
            }
        }

        /// <summary>
        /// Hide or show slider thumb.
        /// </summary>
        /// <param name="hide">Hide or unhide.</param>
        public void HideThumb(bool hide)
        {
            // Collapsing the thumb changes how the lines are drawn, so the layout is recomputed.
            SliderElement.Visibility = hide ? Visibility.Collapsed : Visibility.Visible;
            ResizeCanvasItems();
        }

        /// <summary>
        /// Enable selection for all the Items.
        /// </summary>
        public void EnableSelection()
        {
            for (int i = 0; i < this.ItemCount; i++)
            {
                this.SetEnabled(i, true);
            }
        }

        /// <summary>
        /// Disable selection for all the Items.
        /// </summary>
        public void DisableSelection()
        {
            for (int i = 0; i < this.ItemCount; i++)
            {
                this.SetEnabled(i, false);
            }
        }

        /// <summary>
        /// Set selected index and state to enabled or disabled.
        /// </summary>
        /// <param name="index">Index of the item to handle.</param>
        /// <param name="state">If true, item is enabled, otherwise disabled.</param>
        public void SetSelected(int index, bool state)
        {
            // Negative indexes are not rejected here.
            if (index < ItemCount)
            {
                // If Control already has been initialized, then the value can
                // be given to the control directly. Otherwise we just hold it
                // for the InitializeComponent() to apply it.
                if (this.ItemsCanvas != null)
                {
                    var button = this.items[index];
                    button.IsChecked = state;
                }
                else
                {
                    // Reallocating on a count mismatch discards any states already buffered for a
                    // different count.
                    if (this.selected == null || this.selected.Length != this.ItemCount)
                    {
                        this.selected = new bool[this.ItemCount];
                    }

                    this.selected[index] = state;
                }
            }
        }

        /// <summary>
        /// Check if the given item is currently selected or not.
        /// </summary>
        /// <param name="index">Index of the item to check.</param>
        /// <returns>True if the given item is selected.</returns>
        public bool IsSelected(int index)
        {
            if (this.ItemsCanvas != null && index < this.items.Length)
            {
                var button = this.items[index];
                // A disabled item always reports as selected, whatever its checked state.
                if (!button.IsEnabled)
                {
                    return true;
                }

                return button.IsChecked.Value;
            }

            return false;
        }

        /// <summary>
        /// Set enabled / disabled state of an item.
        /// </summary>
        /// <param name="index">Index of the item to handle.</param>
        /// <param name="state">If true, item is enabled, otherwise disabled.</param>
        public void SetEnabled(int index, bool state)
        {
            if (index < ItemCount)
            {
                // If Control already has been initialized, then the value can
                // be given to the control directly. Otherwise we just hold it
                // for the InitializeComponent() to apply it.
                if (this.ItemsCanvas != null)
                {
                    var button = this.items[index];
                    button.IsEnabled = state;
                }
                else
                {
                    if (this.selectionEnabled == null || this.selectionEnabled.Length != this.ItemCount)
                    {
                        this.selectionEnabled = new bool[ItemCount];
                    }
                    this.selectionEnabled[index] = state;
                }
            }
        }

        /// <summary>
        /// Remove all ToggleButtons and add new ones calculating the size
        /// to be the same as current sizes of the canvas/control in use.
        /// </summary>
        private void CreateCanvasItems()
        {
            if (items != null)
            {
                foreach (var item in items)
                {
                    ItemsCanvas.Children.Remove(item);
                }
            }

            // The style is looked up by key. If the resource is missing or of another type, `as`
            // leaves the style null.
            this.items = new ToggleButton[itemCount];
            for (int i = 0; i < itemCount; i++)
            {
                var button = new CheckBox();
                button.Style = Resources["ItemToggleStyle"] as Style;
                button.Height = itemSize + itemMargin * 2;
                button.Width = itemSize + itemMargin * 2;
                button.MaxWidth = button.Width;
                button.MinWidth = button.Width;
                button.Background = new SolidColorBrush(Colors.Transparent);

                // apply enabled state and selection if they were set before
                // this change is needed to support the enabled/disable and setSelected calls before
                // the InitializeComponent is finished.
                if (selectionEnabled != null)
                {
                    button.IsEnabled = selectionEnabled[i];
                }
                if (selected != null)
                {
                    button.IsChecked = selected[i];
                }

                button.Checked += this.ItemButton_StateChanged;
                button.Unchecked += this.ItemButton_StateChanged;
                // insert item to 0 index, the list is layer order dependent
                ItemsCanvas.Children.Insert(0, button);
                this.items[i] = button;
            }

            // calculate lines count
            if (lines != null)
            {
                foreach (var item in lines)
                {
                    ItemsCanvas.Children.Remove(item);
                }
            }

            this.lines = new Rectangle[itemCount - 1];
            for (int i = 0; i < itemCount - 1; i++)
            {
                var line = new Rectangle();
                line.Style = Resources["LineStyle"] as Style;

                ItemsCanvas.Children.Add(line);
                this.lines[i] = line;
            }

            // create selector line
            if (selectorLine != null)
            {
                // Only one selector line may exist. The previous one is removed before a new one
                // is added.
                ItemsCanvas.Children.Remove(selectorLine);
            }

            var selector = new Rectangle();
            selector.Style = Resources["LineStyle"] as Style;
            ItemsCanvas.Children.Add(selector);
            this.selectorLine = selector;

            // Buffers are cleared once applied, so later calls to SetSelected and SetEnabled go
            // straight to the buttons.
            selectionEnabled = null;
            selected = null;
        }

        /// <summary>
        /// Reposition of children elements in the Canvas.
        /// Take maintenance of the orientation of the control.
        /// </summary>
        private void ResizeCanvasItems()
        {
            // Offset that centres the thumb over an item: the item's full size with margins minus
            // the thumb width, halved. Example: with itemSize 40, itemMargin 10 and a thumb 48
            // wide, this gives (20 + 40 - 48) / 2 = 6.
            this.sideMargin = (this.itemMargin * 2 + this.itemSize - SliderElement.ActualWidth) / 2;
            this.sliderSize = Orientation.Equals(Orientation.Horizontal) ? SliderElement.ActualWidth : SliderElement.ActualHeight;
            if (Orientation.Equals(Orientation.Horizontal))
            {
                // Spacing between item origins: the free length divided by itemCount - 1 gaps.
                // ItemCount is never below 2, so this never divides by zero. The result is floored
                // at 0 for canvases smaller than one item.
                this.interItemsSize = Math.Max(0, (ItemsCanvas.ActualWidth - itemSize - itemMargin * 2) / (itemCount - 1));
                SliderElement.SetValue(Canvas.TopProperty, (ItemsCanvas.ActualHeight - SliderElement.ActualHeight) / 2);
                // Places the thumb proportionally along the track. maximumValue is 0 until
                // ItemCount is set, so this yields NaN before then.
                SliderElement.SetValue(Canvas.LeftProperty,
                    (((ItemsCanvas.ActualWidth - SliderElement.ActualWidth) - sideMargin * 2) * currentValue / maximumValue) + sideMargin);
            }
            else
            {
                this.interItemsSize = Math.Max(0, (ItemsCanvas.ActualHeight - itemSize - itemMargin * 2) / (itemCount - 1));
                SliderElement.SetValue(Canvas.LeftProperty, (ItemsCanvas.ActualWidth - SliderElement.ActualWidth) / 2);
                SliderElement.SetValue(Canvas.TopProperty,
                    (((ItemsCanvas.ActualHeight - SliderElement.ActualHeight) - sideMargin * 2) * currentValue / maximumValue) + sideMargin);
            }

            if (items != null)
            {
                for (int i = 0; i < items.Length; i++)
                {
                    if (Orientation.Equals(Orientation.Horizontal))
                    {
                        items[i].SetValue(Canvas.TopProperty, (ItemsCanvas.ActualHeight - itemSize - itemMargin * 2) / 2);
                        items[i].SetValue(Canvas.LeftProperty, interItemsSize * i);
                    }
                    else
                    {
                        items[i].SetValue(Canvas.LeftProperty, (ItemsCanvas.ActualWidth - itemSize - itemMargin * 2) / 2);
                        items[i].SetValue(Canvas.TopProperty, interItemsSize * i);
                    }
                }
            }

            if (lines != null)
            {
                for (int i = 0; i < lines.Length; i++)
                {
                    if (Orientation.Equals(Orientation.Horizontal))
                    {
                        // Lines take their thickness from the LineThick resource, which must be a
                        // double.
                        lines[i].Height = (double)Resources["LineThick"];
                        lines[i].SetValue(Canvas.LeftProperty, interItemsSize * i + itemSize + itemMargin);
                        // Centring uses ActualHeight, which may not reflect the Height set just
                        // above until the next layout pass.
                        lines[i].SetValue(Canvas.TopProperty, (ItemsCanvas.ActualHeight - lines[i].ActualHeight) / 2);
                    }
                    else
                    {
                        lines[i].Width = (double)Resources["LineThick"];
                        lines[i].SetValue(Canvas.TopProperty, interItemsSize * i + itemSize + itemMargin);
                        lines[i].SetValue(Canvas.LeftProperty, (ItemsCanvas.ActualWidth - lines[i].ActualWidth) / 2);
                    }
                }
            }

            if (selectorLine != null)
            {
                if (this.Orientation.Equals(Orientation.Horizontal))
                {
                    this.selectorLine.Height = (double)Resources["LineThick"];
                    this.selectorLine.SetValue(Canvas.TopProperty, (ItemsCanvas.ActualHeight - selectorLine.ActualHeight) / 2);
                }
                else
                {
                    this.selectorLine.Width = (double)Resources["LineThick"];
                    this.selectorLine.SetValue(Canvas.LeftProperty, (ItemsCanvas.ActualWidth - selectorLine.ActualWidth) / 2);
                }
            }

            // Must run after the thumb and items are positioned, because it reads their Canvas
            // offsets.
            RecalculateLines();
        }

        /// <summary>
        /// Recalculate and modify lines and lines to match with the current position of the dragbox.
        /// </summary>
        private void RecalculateLines()
        {
            if (this.lines != null)
            {
                if (this.Orientation.Equals(Orientation.Horizontal))
                {
                    double left = (double)SliderElement.GetValue(Canvas.LeftProperty);
                    // Converts the thumb's canvas offset back to a value on the 0..MaxValue scale
                    // by dividing by the travel length. Example: a canvas 300 wide with a thumb 60
                    // wide and sideMargin 0 gives a travel of 240, so left 120 with MaxValue 2
                    // gives 1.0. The index is clamped to a valid line, so a thumb at the far end
                    // uses the last line.
                    double leftValue = left / ((ItemsCanvas.ActualWidth - SliderElement.ActualWidth) - sideMargin * 2) * maximumValue;

                    int index = Math.Max(0, Math.Min(lines.Length - 1, (int)Math.Floor(leftValue)));
                    // The line on the leading side of the thumb grows only up to the thumb. It is
                    // never given a negative width.
                    lines[index].Width = Math.Max(0, left - (double)lines[index].GetValue(Canvas.LeftProperty) + this.itemMargin);

                    double right = left + itemSize;
                    double rightValue = right / ((ItemsCanvas.ActualWidth - SliderElement.ActualWidth) - sideMargin * 2) * maximumValue;
                    // Uses the item just past the thumb's trailing edge, clamped to the last item.
                    // The selector line runs from the thumb to that item.
                    int rightIndex = Math.Max(0, Math.Min(items.Length - 1, ((int)Math.Floor(rightValue)) + 1));

                    this.selectorLine.SetValue(Canvas.LeftProperty, (left + this.sliderSize + itemMargin));
                    this.selectorLine.Width = Math.Max(0, (double)items[rightIndex].GetValue(Canvas.LeftProperty) - left - this.sliderSize);

                    // Check visibility, no need to hide this if the user has chosen it to be hidden.
                    if (this.SliderElement.Visibility.Equals(Visibility.Visible))
                    {
                        // Lines wholly before the thumb, and those after the trailing item, keep
                        // the full gap between items.
                        for (var i = 0; i < index; i++)
                        {
                            lines[i].Width = Math.Max(0, interItemsSize - itemSize);
                        }

                        for (var i = rightIndex; i < lines.Length; i++)
                        {
                            lines[i].Width = Math.Max(0, interItemsSize - itemSize);
                        }

                        // When exactly one item lies between the leading line and the trailing
                        // item, the line under the thumb is collapsed to zero so no segment is
                        // drawn beneath it.
                        if ((rightIndex - 1) == (index + 1))
                        {
                            var ri = rightIndex - 1;
                            if (ri < lines.Length)
                            {
                                lines[ri].Width = 0;
                            }
                        }
                    }
                    else
                    {
                        for (var i = 0; i < lines.Length; i++)
                        {
                            lines[i].Width = Math.Max(0, interItemsSize - itemSize);
                        }
                    }
                }
                else
                {
                    double top = (double)SliderElement.GetValue(Canvas.TopProperty);
                    double topValue = top / ((ItemsCanvas.ActualHeight - SliderElement.ActualHeight) - sideMargin * 2) * maximumValue;

                    int index = Math.Max(0, Math.Min(lines.Length - 1, (int)Math.Floor(topValue)));
                    lines[index].Height = Math.Max(0, top - (double)lines[index].GetValue(Canvas.TopProperty) + this.itemMargin);

                    double bottom = top + itemSize;
                    double bottomValue = bottom / ((ItemsCanvas.ActualHeight - SliderElement.ActualHeight) - sideMargin * 2) * maximumValue;
                    int bottomIndex = Math.Max(0, Math.Min(items.Length - 1, ((int)Math.Floor(bottomValue)) + 1));

                    this.selectorLine.SetValue(Canvas.TopProperty, (top + sliderSize + itemMargin));
                    this.selectorLine.Height = Math.Max(0, (double)items[bottomIndex].GetValue(Canvas.TopProperty) - top - sliderSize);

                    if (this.SliderElement.Visibility.Equals(Visibility.Visible))
                    {
                        for (var i = 0; i < index; i++)
                        {
                            lines[i].Height = Math.Max(0, interItemsSize - itemSize);
                        }

                        for (var i = bottomIndex; i < lines.Length; i++)
                        {
                            lines[i].Height = Math.Max(0, interItemsSize - itemSize);
                        }

                        if ((bottomIndex - 1) == (index + 1))
                        {
                            var bi = bottomIndex - 1;
                            if (bi < lines.Length)
                            {
                                lines[bi].Height = 0;
                            }
                        }
                    }
                    else
                    {
                        for (var i = 0; i < lines.Length; i++)
                        {
                            lines[i].Height = Math.Max(0, interItemsSize - itemSize);
                        }
                    }

                }
            }
        }

        private void ItemButton_StateChanged(Object sender, RoutedEventArgs e)
        {
            ToggleButton button = sender as ToggleButton;
            for (int i = 0; i < items.Length; i++)
            {
                // The event reports the item's index, found by comparing references against the
                // items array.
                if (button == items[i] && OnItemStateChanged != null)
                {
                    OnItemStateChanged((Object)sender, new ItemStateEventArgs(i, (bool)button.IsChecked));
                    break;
                }
            }
        }

        private void ItemSelector_SizeChanged(Object sender, SizeChangedEventArgs e)
        {
            ResizeCanvasItems();
        }

        /// <summary>
        /// Move slider to proper position and recalculate according to the current values of the layout.
        /// </summary>
        private void MoveSliderToValue()
        {
            if (Orientation.Equals(Orientation.Horizontal))
            {
                // Same mapping as in ResizeCanvasItems: value 0 sits at sideMargin and MaxValue
                // sits at the far end minus the margin.
                var pos = ((ItemsCanvas.ActualWidth - SliderElement.ActualWidth) - sideMargin * 2) * currentValue / maximumValue + sideMargin;
                SliderElement.SetValue(Canvas.LeftProperty, pos);
            }
            else
            {
                var pos = ((ItemsCanvas.ActualHeight - SliderElement.ActualHeight) - sideMargin * 2) * currentValue / maximumValue + sideMargin;
                SliderElement.SetValue(Canvas.TopProperty, pos);
            }
        }

        private void SliderElement_DragStarted(Object sender, DragStartedEventArgs e)
        {
            if (OnValueChangeStarted != null)
            {
                // At drag start the old and new values are the same.
                OnValueChangeStarted(this, new ValueChangeEventArgs(currentValue, currentValue));
            }
        }

        private void SliderElement_DragDelta(Object sender, DragDeltaEventArgs e)
        {
            var oldValue = currentValue;

            // Identify the direction, before locking with exact position.
            if (Orientation.Equals(Orientation.Horizontal))
            {
                double left = (double)SliderElement.GetValue(Canvas.LeftProperty);

                left += e.HorizontalChange;
                // Clamps the thumb between sideMargin at both ends, which keeps the value within
                // 0..MaxValue.
                left = Math.Max(sideMargin, Math.Min(left, ItemsCanvas.ActualWidth - SliderElement.ActualWidth - sideMargin));

                // The value stays fractional while dragging. It is rounded only when the drag
                // completes, so OnValueChanged can report values such as 1.37.
                currentValue = ((left - sideMargin) / ((ItemsCanvas.ActualWidth - SliderElement.ActualWidth) - sideMargin * 2)) * maximumValue;
                SliderElement.SetValue(Canvas.LeftProperty, left);
            }
            else
            {
                double top = (double)SliderElement.GetValue(Canvas.TopProperty);

                top += e.VerticalChange;
                top = Math.Max(sideMargin, Math.Min(top, ItemsCanvas.ActualHeight - SliderElement.ActualHeight - sideMargin));

                currentValue = ((top - sideMargin) / ((ItemsCanvas.ActualHeight - SliderElement.ActualHeight) - sideMargin * 2)) * maximumValue;
                SliderElement.SetValue(Canvas.TopProperty, top);
            }

            RecalculateLines();
            // Any DragDelta marks this gesture as a drag, so DragCompleted snaps the thumb instead
            // of toggling an item.
            this.wasDragging = true;

            // OnValueChanged is raised only when a drag step actually moves the value.
            if (oldValue != currentValue)
            {
                if (OnValueChanged != null)
                {
                    OnValueChanged(this, new ValueChangeEventArgs(oldValue, currentValue));
                }
            }
        }

        private void SliderElement_DragCompleted(Object sender, DragCompletedEventArgs e)
        {
            // OldValue here is the unrounded value from the last drag step, not the value before
            // the drag began.
            var oldValue = currentValue;

            // A press with no movement counts as a tap. It toggles the item whose index is the
            // integer part of the current value.
            if (!this.wasDragging)
            {
                // We want to toggle the state of a check box here.
                int index = (int)currentValue;
                bool current = IsSelected(index);
                this.SetSelected(index, !current);
            }
            else
            {
                if (Orientation.Equals(Orientation.Horizontal))
                {
                    double left = (double)SliderElement.GetValue(Canvas.LeftProperty);
                    // As in DragDelta, sideMargin is subtracted before dividing.
                    double leftValue = (left - sideMargin) / ((ItemsCanvas.ActualWidth - SliderElement.ActualWidth) - sideMargin * 2) * maximumValue;
                    currentValue = Math.Round(leftValue);
                    MoveSliderToValue();
                }
                else
                {
                    double top = (double)SliderElement.GetValue(Canvas.TopProperty);
                    double topValue = (top - sideMargin) / ((ItemsCanvas.ActualHeight - SliderElement.ActualHeight) - sideMargin * 2) * maximumValue;
                    currentValue = Math.Round(topValue);
                    MoveSliderToValue();
                }

                RecalculateLines();

                if (OnValueChangeEnded != null)
                {
                    OnValueChangeEnded(this, new ValueChangeEventArgs(oldValue, currentValue));
                }
            }

            // Reset on every completion, so the next gesture starts out as a tap.
            this.wasDragging = false;
        }

        /// <summary>
        /// Arguments for OnItemStateChanged event.
        /// </summary>
        public class ItemStateEventArgs : EventArgs
        {
            /// <summary>
            /// The constructor.
            /// </summary>
            /// <param name="number">Item number.</param>
            /// <param name="state">The new state of item.</param>
            public ItemStateEventArgs(int number, Boolean state)
            {
                this.Number = number;
                this.State = state;
            }

            /// <summary>
            /// Index of the item. The first item is 0, the second is 1 and etc.
            /// </summary>
            public readonly int Number;

            /// <summary>
            /// Item state.
            /// </summary>
            public readonly bool State;
        }

        /// <summary>
        /// Arguments for value change events.
        /// </summary>
        public class ValueChangeEventArgs : EventArgs
        {
            /// <summary>
            /// The constructor.
            /// </summary>
            /// <param name="oldValue">The old value.</param>
            /// <param name="newValue">The new value.</param>
            public ValueChangeEventArgs(double oldValue, double newValue)
            {
                OldValue = oldValue;
                NewValue = newValue;
            }

            /// <summary>
            /// Old value that will be replaced.
            /// </summary>
            public readonly double OldValue;

            /// <summary>
            /// New value that will replace the old value.
            /// </summary>
            public readonly double NewValue;
        }
    }
}
