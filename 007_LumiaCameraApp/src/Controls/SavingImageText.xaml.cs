using Windows.Devices.Sensors;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Automation.Peers;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Lumia.CameraApp.L10n;
using Lumia.CameraApp.Utils;

namespace Lumia.CameraApp.Controls
{
    /// <summary>
    /// SavingImageText UI.
    /// </summary>
    public sealed partial class SavingImageText : UserControl
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public SavingImageText()
        {
            this.InitializeComponent();

            // Text and flow direction are set once at construction, so a language change at
            // runtime is not picked up by an existing instance.
            this.SavingText.Text = Localizer.GetString("NLNokiaCameraSavingProgressBarText");

            // Matches the exact string "RightToLeft"; any other value, including a missing
            // resource, gives left-to-right.
            var dirString = Localizer.GetString("ResourceFlowDirection");

            // Set flow direction ( supports RTL languages i.e. Arabic and Hebrew )
            this.SavingText.FlowDirection = dirString == "RightToLeft" ? FlowDirection.RightToLeft : FlowDirection.LeftToRight;
            // The progress bar follows the text so the indeterminate dots move in reading
            // direction.
            this.ProgressBar.FlowDirection = this.SavingText.FlowDirection;
        }

        /// <summary>
        /// Shows the control.
        /// </summary>
        public void Show()
        {
            // Turned on only while shown and turned off in Hide, so the indeterminate animation
            // does not run while the bar is collapsed.
            this.ProgressBar.IsIndeterminate = true;
            this.ProgressBar.Visibility = Visibility.Visible;
            this.SavingText.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Hides the control.
        /// </summary>
        public void Hide()
        {
            this.SavingText.Visibility = Visibility.Collapsed;
            this.ProgressBar.Visibility = Visibility.Collapsed;
            this.ProgressBar.IsIndeterminate = false;
        }

        /// <summary>
        /// Sets the element orientation.
        /// </summary>
        /// <param name="orientation">Orientation.</param>
        public void SetOrientation(SimpleOrientation orientation)
        {
            switch (orientation)
            {
                case SimpleOrientation.Rotated90DegreesCounterclockwise:
                    this.ProgressBar.RenderTransformOrigin = new Windows.Foundation.Point(0.5, 0.5);
                    this.ProgressBar.Margin = new Thickness(0, 0, 0, 0);
                    this.ProgressBar.VerticalAlignment = VerticalAlignment.Top;
                    this.ProgressBar.HorizontalAlignment = HorizontalAlignment.Stretch;
                    // For the two landscape-style cases the bar spans the view width; the other
                    // two cases use the view height, because after rotation the bar runs along the
                    // long edge.
                    this.ProgressBar.Width = Screen.ViewWidth;
                    this.SavingText.VerticalAlignment = VerticalAlignment.Bottom;
                    break;
                case SimpleOrientation.Rotated180DegreesCounterclockwise:
                    // The bar rotates about its bottom-right corner; the right margin equal to its
                    // own height (10) moves it back into view after the turn.
                    this.ProgressBar.RenderTransformOrigin = new Windows.Foundation.Point(1, 1);
                    this.ProgressBar.Margin = new Thickness(0, 0, this.ProgressBar.Height, 0);
                    this.ProgressBar.VerticalAlignment = VerticalAlignment.Bottom;
                    this.ProgressBar.HorizontalAlignment = HorizontalAlignment.Right;
                    this.ProgressBar.Width = Screen.ViewHeight;
                    this.SavingText.VerticalAlignment = VerticalAlignment.Center;
                    break;
                case SimpleOrientation.Rotated270DegreesCounterclockwise:
                    this.ProgressBar.RenderTransformOrigin = new Windows.Foundation.Point(0.5, 0.5);
                    this.ProgressBar.Margin = new Thickness(0, 0, 0, 0);
                    this.ProgressBar.VerticalAlignment = VerticalAlignment.Bottom;
                    this.ProgressBar.HorizontalAlignment = HorizontalAlignment.Stretch;
                    this.ProgressBar.Width = Screen.ViewWidth;
                    this.SavingText.VerticalAlignment = VerticalAlignment.Top;
                    break;
                case SimpleOrientation.NotRotated:
                    // The bar rotates about its top-left corner; the negative bottom margin of one
                    // bar height makes up for the shift the rotation causes.
                    this.ProgressBar.RenderTransformOrigin = new Windows.Foundation.Point(0, 0);
                    this.ProgressBar.Margin = new Thickness(0, 0, 0, -this.ProgressBar.Height);
                    this.ProgressBar.VerticalAlignment = VerticalAlignment.Bottom;
                    this.ProgressBar.HorizontalAlignment = HorizontalAlignment.Left;
                    this.ProgressBar.Width = Screen.ViewHeight;
                    this.SavingText.VerticalAlignment = VerticalAlignment.Center;
                    break;
            }

            // Orientations not handled by the switch above keep the previous layout but still get
            // their rotation angle.
            var angle = OrientationUtils.GetAngleFromOrientation(orientation);
            this.ProgressBarRotateTransform.Angle = angle;
            this.TextRotateTransform.Angle = angle;
        }

        /// <summary>Called when [create automation peer].</summary>
        /// <returns>AutomationPeer.</returns>
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new SavingImageTextPeer(this);
        }
        /// <summary>
        /// The automation peer we use to expose the SavingImageText to automation.
        /// </summary>
        private class SavingImageTextPeer : FrameworkElementAutomationPeer
        {
            /// <summary>
            /// Initializes a new instance of the SavingImageTextPeer class.
            /// </summary>
            /// <param name="control">The control for which to create the peer.</param>
            public SavingImageTextPeer(SavingImageText control)
                : base(control)
            {
            }

            /// <summary>
            /// Gets class name.
            /// </summary>
            /// <returns>Class name string.</returns>
            protected override string GetClassNameCore()
            {
                if (this.Owner != null)
                {
                    return this.Owner.GetType().Name;
                }

                return string.Empty;
            }
        }
    }
}
