using System;
using System.Collections.Generic;
using System.Linq;
using Windows.Devices.Sensors;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Automation.Peers;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Imaging;
using Lumia.CameraApp.Utils;

namespace Lumia.CameraApp.Controls
{
    /// <summary>
    /// Indicator button UI.
    /// </summary>
    public sealed partial class IndicatorButton : UserControl
    {
        /// <summary>
        /// Applied to ButtonIcon in SetState and to the active label in UpdateContent whenever the
        /// button is not clickable or the label is marked dimmed; 1.0 means full opacity.
        /// </summary>
        private const double DimmingFactor = 0.5;
        /// <summary>
        /// Applied to the whole ContentGrid, so it multiplies with the label opacity: a dimmed
        /// label inside dimmed content shows at 0.5 × 0.5 = 0.25.
        /// </summary>
        private const double ContentDimmingFactor = 0.5;
        /// <summary>
        /// Texts longer than this many characters get the smaller font; a 7-letter label uses 15, a
        /// 6-letter one uses 17.
        /// </summary>
        private const int textLengthLimit = 6;
        private const int sizeForLongerTexts = 15;
        private const int sizeForNormalTexts = 17;

        public static readonly DependencyProperty IconProperty = DependencyProperty.Register(
            "Icon",
            typeof(string),
            typeof(IndicatorButton),
            new PropertyMetadata(null, IconChanged));

        private int index;
        private List<UILabelData> labels = new List<UILabelData>();

        /// <summary>
        /// Starting value that the first SetOrientation call rotates away from, so the first
        /// rotation is measured from counterclockwise 90 degrees.
        /// </summary>
        private SimpleOrientation currentOrientation = SimpleOrientation.Rotated90DegreesCounterclockwise;

        /// <summary>
        /// Initializes a new instance of the <see cref="IndicatorButton" /> class.
        /// </summary>
        public IndicatorButton()
        {
            this.InitializeComponent();

            this.Clickable = true;
        }

        /// <summary>
        /// Gets a value indicating whether the button is clickable (i.e. enabled or not).
        /// </summary>
        public bool Clickable { get; private set; }

        /// <summary>
        /// Gets the shape element for the danger indication line.
        /// </summary>
        /// <value>
        /// Shape element for danger line.
        /// </value>
        public Windows.UI.Xaml.Shapes.Line IndicatorDangerLine
        {
            get
            {
                return this.IndicatorDangerLineCtrl;
            }
        }

        /// <summary>
        /// Sets the orientation used in the UI.
        /// </summary>
        /// <param name="orientation">UI orientation.</param>
        /// <param name="useButtonRollAnimation">Indicates whether to use the roll animation.</param>
        public void SetOrientation(SimpleOrientation orientation, bool useButtonRollAnimation)
        {
            // Computed from the previous orientation before currentOrientation is overwritten at
            // the end, so the order here matters.
            int targetAngle = OrientationUtils.GetTargetAngle(this.currentOrientation, orientation);

            if (useButtonRollAnimation)
            {
                // Pausing before changing From/To keeps the running animation from jumping while
                // its endpoints are replaced; Begin then restarts it from the old angle.
                this.StoryBoardOrientation.Pause();
                this.DAOrientation.From = (double)OrientationUtils.GetAngleFromOrientation(this.currentOrientation);
                this.DAOrientation.To = (double)targetAngle;
                this.StoryBoardOrientation.Begin();
            }
            else
            {
                // Stop releases the animated value so that the direct Angle assignment below takes
                // effect instead of being held by the storyboard.
                this.StoryBoardOrientation.Stop();
                this.OrientationTransform.Angle = (double)targetAngle;
            }

            this.currentOrientation = orientation;
        }

        /// <summary>
        /// Sets the list of labels the button has.
        /// </summary>
        /// <param name="labels">List of labels.</param>
        public void SetLabels(List<UILabelData> labels)
        {
            // The list is stored by reference, not copied, so later changes the caller makes to it
            // show up here. An empty list makes SetIndex(0) fail, because UpdateContent reads
            // labels[0].
            this.labels = labels;
            this.SetIndex(0);
        }

        /// <summary>
        /// Sets the content item at a given index.
        /// </summary>
        /// <param name="label">New content for the given index.</param>
        /// <param name="i">Index of the item being changed.</param>
        public void SetLabel(UILabelData label, int i)
        {
            // Indexes past the end are ignored rather than growing the list; a negative index is
            // not checked here.
            if (i < this.labels.Count)
            {
                this.labels[i] = label;

                // Only the visible label needs a redraw; other slots are picked up the next time
                // SetIndex selects them.
                if (i == this.index)
                {
                    this.UpdateContent();
                }
            }
        }

        /// <summary>
        /// Sets the index, rounded to the nearest whole number.
        /// </summary>
        /// <param name="i">Index for labels.</param>
        public void SetIndex(double i)
        {
            // Math.Round uses banker's rounding, so 1.5 and 2.5 both map to 2 before clamping.
            this.SetIndex((int)Math.Round(i));
        }

        /// <summary>
        /// Sets the index, which label of content is used.
        /// </summary>
        /// <param name="i">Index of the label to use.</param>
        public void SetIndex(int i)
        {
            this.index = this.ClampIndexToValidRange(i);
            this.UpdateContent();
        }

        /// <summary>
        /// Sets control to enabled or disabled state.
        /// </summary>
        /// <param name="enabled">True = set control clickable and content visible, false = disable.</param>
        public void SetState(bool enabled)
        {
            // Dim if disabled
            this.Clickable = enabled;
            // Only the background icon is dimmed here; the current label keeps its old opacity
            // until UpdateContent runs again, for example through SetIndex or SetLabel.
            this.ButtonIcon.Opacity = enabled ? 1.0 : DimmingFactor;
        }

        /// <summary>
        /// Sets control dim state and opacity accordingly.
        /// </summary>
        /// <param name="dim">True = set opacity level to dimmed, false = full opacity.</param>
        public void DimContent(bool dim)
        {
            if (dim)
            {
                this.ContentGrid.Opacity = ContentDimmingFactor;
            }
            else
            {
                this.ContentGrid.Opacity = 1;
            }
        }

        /// <summary>
        /// Gets or sets the name (path) to the resource used to display the
        /// IndicatorButton icon.
        /// </summary>
        /// <Value>
        /// Path to the image file.
        /// </Value>
        public string Icon
        {
            get
            {
                return (string)this.GetValue(IconProperty);
            }

            set
            {
                this.SetValue(IconProperty, value);
            }
        }

        /// <summary>
        /// Updates UI content according to current index.
        /// </summary>
        private void UpdateContent()
        {
            // Assumes index is valid for the current list; an empty list gives Count - 1 = -1,
            // which the clamp turns into 0, and that is still out of range.
            UILabelData label = this.labels[this.index];

            // Disabled state and a per-label dim flag give the same opacity; they do not add up.
            double opacity = (this.Clickable && !label.dimmed) ? 1.0 : DimmingFactor;

            // image?
            if (label.icon != null)
            {
                this.ButtonImageLabel.Source = label.icon;
                this.ButtonImageLabel.Opacity = opacity;
                this.ButtonImageLabel.Visibility = Visibility.Visible;
                this.ButtonTextLabel.Visibility = Visibility.Collapsed;
            }
            else
            {
                // handle texts (Enable, Disable)
                this.ButtonTextLabel.Text = label.text;
                // label.text must be non-null whenever icon is null, because Length is read here.
                this.ButtonTextLabel.FontSize = label.text.Length > textLengthLimit ? sizeForLongerTexts : sizeForNormalTexts;
                this.ButtonTextLabel.Opacity = opacity;
                this.ButtonTextLabel.Visibility = Visibility.Visible;
                this.ButtonImageLabel.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Clamps the index to valid range.
        /// </summary>
        /// <param name="index">Index to clamp.</param>
        /// <returns>Clamped index value.</returns>
        private int ClampIndexToValidRange(int index)
        {
            // check index range
            if (index > this.labels.Count - 1)
            {
                index = this.labels.Count - 1;
            }

            // Checked after the upper bound so that an empty list ends at 0 rather than -1.
            if (index < 0)
            {
                index = 0;
            }

            return index;
        }

        /// <summary>Called when the icon path changes.</summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The DependencyPropertyChangedEventArgs instance containing the event data.</param>
        private static void IconChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var ctrls = sender as IndicatorButton;

            ctrls.ButtonIcon.Source = new BitmapImage(new Uri("ms-appx://" + e.NewValue));
        }

        /// <summary>
        /// Creates an AutomationPeer for the current IndicatorButton.
        /// </summary>
        /// <returns>An AutomationPeer for the IndicatorButton.</returns>
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new IndicatorButtonPeer(this);
        }

        /// <summary>
        /// The automation peer we use to expose the IndicatorButton to automation.
        /// </summary>
        private class IndicatorButtonPeer : FrameworkElementAutomationPeer
        {
            /// <summary>
            /// Initializes a new instance of the IndicatorButtonPeer class.
            /// </summary>
            /// <param name="control">The control for which to create the peer.</param>
            public IndicatorButtonPeer(IndicatorButton control)
                : base(control)
            {
            }

            /// <summary>
            /// Gets class name.
            /// </summary>
            /// <returns>Class name string.</returns>
            protected override string GetClassNameCore()
            {
                // Reports the runtime type name, such as "IndicatorButton", to UI automation
                // instead of the framework default.
                if (this.Owner != null)
                {
                    return this.Owner.GetType().Name;
                }

                return string.Empty;
            }
        }
    }
}
