using System;
using Windows.Devices.Sensors;
using Windows.UI;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Automation.Peers;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Media;
using Lumia.CameraApp.L10n;
using Lumia.CameraApp.Utils;

namespace Lumia.CameraApp.Controls
{
    /// <summary>
    /// LensTitle UI.
    /// </summary>
    public sealed partial class LensTitle : UserControl
    {
        private const double TEXT_FIELD_LANDSCAPE_WIDTH = 800d;
        private const double TEXT_FIELD_PORTRAIT_WIDTH = 280d;
        private const double TEXT_FIELD_PORTRAIT_HEIGHT = 120d;
        private const double TEXT_FIELD_PORTRAIT_MARGIN = -80d;

        public event EventHandler Hidden;

        /// <summary>
        /// Gets or sets the secondary lens title string.
        /// </summary>
        public string Text
        {
            get
            {
                return this.InfoTextBlock.Text;
            }

            set
            {
                this.InfoTextBlock.Text = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether hebrew or arabic text is used.
        /// </summary>
        public bool IsRightToLeft { get; set; }

        /// <summary>
        /// Constructor.
        /// </summary>
        public LensTitle()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Shows the lens title.
        /// </summary>
        /// <param name="fadeIn">Boolean value, whether or not to use animation.</param>
        public void Show(bool fadeIn = true)
        {
            // Set flow direction ( supports RTL languages i.e. Arabic and Hebrew )
            this.InfoTextBlock.FlowDirection = this.IsRightToLeft ? FlowDirection.RightToLeft : FlowDirection.LeftToRight;

            // Reset to 0 on every Show, so a title that is fading out starts over instead of
            // continuing from its current opacity.
            this.LayoutRoot.Opacity = 0.0;
            this.Visibility = Visibility.Visible;
            // From is read after the reset, so fading in starts at 0; without the fade it starts
            // at 1, and the storyboard still runs to completion and then starts the fade-out.
            this.AnimationFadeIn.From = fadeIn ? this.LayoutRoot.Opacity : 1.0;
            // Both storyboards are stopped so an old fade-out cannot complete during the new
            // fade-in and collapse the control or raise Hidden.
            this.StoryboardFadeOut.Stop();
            this.StoryBoardFadeIn.Stop();

            this.StoryBoardFadeIn.Begin();
        }

        /// <summary>
        /// Hides the lens title.
        /// </summary>
        public void Hide()
        {
            // Stopping both storyboards here means Hidden is not raised when the title is hidden
            // directly; it fires only after a full fade-out.
            this.StoryBoardFadeIn.Stop();
            this.StoryboardFadeOut.Stop();

            this.LayoutRoot.Opacity = 0.0;
            this.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Sets the element orientation.
        /// </summary>
        /// <param name="orientation">Orientation.</param>
        public void SetOrientation(SimpleOrientation orientation)
        {
            if (OrientationUtils.IsPortrait(orientation))
            {
                this.TextStackPanel.HorizontalAlignment = HorizontalAlignment.Right;
                this.TextStackPanel.VerticalAlignment = VerticalAlignment.Center;
                this.TextStackPanel.Width = TEXT_FIELD_PORTRAIT_WIDTH;
                // A negative horizontal margin lets the 280-wide panel extend 80 past each side of
                // its slot, because in portrait it is rotated to run along the short edge.
                this.TextStackPanel.Margin = new Thickness(TEXT_FIELD_PORTRAIT_MARGIN, 0, TEXT_FIELD_PORTRAIT_MARGIN, 0);
            }
            else
            {
                this.TextStackPanel.HorizontalAlignment = HorizontalAlignment.Center;
                this.TextStackPanel.VerticalAlignment = VerticalAlignment.Bottom;
                this.TextStackPanel.Width = TEXT_FIELD_LANDSCAPE_WIDTH;
                this.TextStackPanel.Margin = new Thickness(0, 0, 0, 0);
            }

            // Rotation is applied after the layout values so that both describe the same
            // orientation. The portrait height constant is not used here.
            this.TextRotateTransform.Angle = OrientationUtils.GetAngleFromOrientation(orientation);
        }

        /// <summary>
        /// When storyboard fade in ends, begin the fade out animation.
        /// </summary>
        /// <param name="sender">Sender object.</param>
        /// <param name="e">Event args.</param>
        private void OnStoryboardFadeInCompleted(object sender, object e)
        {
            // Chains the two storyboards: every Show runs a full fade in and then a fade out, with
            // no hold between them.
            this.StoryboardFadeOut.Begin();
        }

        /// <summary>
        /// When storyboard fade out ends, set the control state to hide it.
        /// </summary>
        /// <param name="sender">Object that triggers the event.</param>
        /// <param name="e">The event arguments for the invoked event.</param>
        private void StoryboardFadeOut_Completed(object sender, object e)
        {
            // Collapsed only after the fade-out finishes, so the control stays hit-testable and
            // visible while it fades.
            this.Visibility = Visibility.Collapsed;

            if (this.Hidden != null)
            {
                Hidden(this, new EventArgs());
            }
        }

        /// <summary>Called when [create automation peer].</summary>
        /// <returns>AutomationPeer.</returns>
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new LensTitlePeer(this);
        }
        /// <summary>
        /// The automation peer we use to expose the Lenstitle to automation.
        /// </summary>
        private class LensTitlePeer : FrameworkElementAutomationPeer
        {
            /// <summary>
            /// Initializes a new instance of the LensTitlePeer class.
            /// </summary>
            /// <param name="control">The control for which to create the peer.</param>
            public LensTitlePeer(LensTitle control)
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
