using System;
using System.Threading.Tasks;
using Lumia.AppTk.Base.Culture;
using Windows.UI.Core;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media.Animation;

namespace Lumia.AppTk.UserControls
{
    /// <summary>
    /// A simple control for showing a banner with a text (message) inside. The banner is shown at the bottom of the screen.
    /// </summary>
    public sealed partial class Banner : UserControl
    {
        /// <summary>
        /// This is in milliseconds and is passed to Task.Delay through ExecuteWithDelayAsync.
        /// </summary>
        private const int DefaultHideDelay = 3000;
        /// <summary>
        /// These must match the TextBlock margin in the XAML, because Show rebuilds the margin from
        /// them.
        /// </summary>
        private const double TextMarginLeft = 10;
        private const double TextMarginTop = 12;
        private const double TextMarginRight = 10;
        private const double TextMarginBottom = 11;

        private enum State
        {
            Shown,
            Hidden,
            AnimatingToShown,
            AnimatingToHidden
        }

        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string), typeof(Banner), null);

        private State state;
        /// <summary>
        /// Starts at -1 so that the first LayoutUpdated always differs and sets up the hide offset.
        /// </summary>
        private double height = -1;
        private EventHandler bannerShown;
        private EventHandler bannerHidden;

        /// <summary>
        /// Constructor.
        /// </summary>
        public Banner()
        {
            this.InitializeComponent();
            this.state = State.Hidden;
            this.HideDelay = DefaultHideDelay;
            // Flow direction comes from the current culture, so left and right margins may be
            // mirrored.
            RightToLeftHelper.SetFlowDirectionFromCulture(this);
        }

        /// <summary>
        /// Raised when the banner has been shown.
        /// </summary>
        public event EventHandler BannerShown
        {
            add { this.bannerShown += value; }
            remove { this.bannerShown -= value; }
        }

        /// <summary>
        /// Raised when the banner has been hidden.
        /// </summary>
        public event EventHandler BannerHidden
        {
            add { this.bannerHidden += value; }
            remove { this.bannerHidden -= value; }
        }

        /// <summary>
        /// The text that should be shown in the banner.
        /// </summary>
        public string Text { get { return (string)GetValue(TextProperty); } set { SetValue(TextProperty, value); this.UpdateLayout(); } }

        /// <summary>
        /// Property indicating if the banner is currently shown (either animating or shown). This
        /// can be true when the ShowAndHideAfterDelayAsync method is called.
        /// </summary>
        public bool IsShown { get { return this.state == State.Shown || this.state == State.AnimatingToShown; } }

        /// <summary>
        /// Property indicating if the banner is currently hidden (either animating or hidden). This
        /// can be true when the ShowAndHideAfterDelayAsync method is called.
        /// </summary>
        public bool IsHidden { get { return this.state == State.Hidden || this.state == State.AnimatingToHidden; } }

        /// <summary>
        /// How long the banner is shown when calling ShowAndHideAfterDelayAsync. The anymatings also consume some
        /// time and are not included in the delay.The value can affect if the next ShowAndHideAfterDelayAsync is called
        /// when the first call still executes.If the showing or hiding hasn't finished by the end of the delay set here, 
        /// this is not notified in the next call to ShowAndHideAfterDelayAsync.
        /// </summary>
        public int HideDelay { get; set; }

        /// <summary>
        /// Shows the banner. Use the Text property to show some text in the banner.
        /// </summary>
        /// <param name="textAdjustmentForAppBar">AppBar will hide some of the message text, this value can be used to move the whole text forward.
        /// AppBarText will handle this for you.</param>
        public void Show(int textAdjustmentForAppBar = 0)
        {
            // Calling Show while the banner is shown or animating in does nothing, so the text
            // margin is not changed mid-show.
            if (this.state != State.Shown && this.state != State.AnimatingToShown)
            {
                if (this.state == State.AnimatingToHidden)
                {
                    // The hide animation is stopped first so that two storyboards do not fight
                    // over TranslateTransformBanner.Y.
                    this.StoryboardHideBanner.Stop();
                }

                double marginLeft = TextMarginLeft;
                double marginRight = TextMarginRight;

                // The same amount is added on both sides. For example, an adjustment of 20 gives
                // margins of 30 on the left and 30 on the right.
                marginLeft += textAdjustmentForAppBar;
                marginRight += textAdjustmentForAppBar;
                this.TextBlockText.Margin = new Thickness(marginLeft, TextMarginTop, marginRight, TextMarginBottom);

                this.StoryboardShowBanner.Begin();
                // The state is set after Begin. Completed later moves it to Shown.
                this.state = State.AnimatingToShown;
            }
        }

        /// <summary>
        /// Shows the banner. Use the Text property to show some text in the banner. After a delay set in HideDelay property, the banner is
        /// hidden. Note that this method is asyncronous and returns once the banner has been shown, so the actual
        /// banner can stay in visible for some more time.
        /// </summary>
        /// <param name="textAdjustmentForAppBar">AppBar will hide some of the message text, this value can be used to move the whole text forward.
        /// AppBarText will handle this for you.</param>
        public async Task ShowAndHideAfterDelayAsync(int textAdjustmentForAppBar = 0)
        {
            this.Show(textAdjustmentForAppBar);

            // TimeSpan.Milliseconds is only the millisecond part of the duration, 300 for the 0.3
            // s animation, so the total is HideDelay plus 300, which is 3300 by default.
            await this.ExecuteWithDelayAsync(() => this.Hide(), this.HideDelay + (int)this.AnimationShowBanner.Duration.TimeSpan.Milliseconds);
        }

        /// <summary>
        /// Hides the banner. Nothing is done if the banner is currently hidden.
        /// </summary>
        public void Hide()
        {
            if (this.state != State.Hidden && this.state != State.AnimatingToHidden)
            {
                if (this.state == State.AnimatingToShown)
                {
                    // The show animation is paused rather than stopped, so Y stays where it is and
                    // the hide animation starts from the current offset.
                    this.StoryboardShowBanner.Pause();
                }

                this.StoryboardHideBanner.Begin();
                this.state = State.AnimatingToHidden;
            }
        }

        #region Private methods
        /// <summary>
        /// Helper, on the dispatcher execute the given action after the set time.
        /// </summary>
        /// <param name="action">Action to be executed after delay.</param>
        /// <param name="delayInMilliseconds">Delay in milliseconds.</param>
        /// <returns>Task, which is complete once the action is completed.</returns>
        private async Task ExecuteWithDelayAsync(Action action, int delayInMilliseconds)
        {
            // The delay runs inside the dispatcher lambda. RunAsync completes once the lambda has
            // started, not after the delay, so the outer await may finish before Hide runs.
            await this.Dispatcher.RunAsync(CoreDispatcherPriority.Normal, async () =>
            {
                await Task.Delay(delayInMilliseconds);
                // The action runs on the UI thread, which the storyboards in Hide require.
                action();
            });
        }

        /// <summary>
        /// Completed callback of show banner storyboard.Notify that the banner is shown.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event args.</param>
        private void StoryboardShowBanner_Completed(object sender, object e)
        {
            // Completed also fires for a storyboard that runs to the end after a pause and resume.
            // State only becomes Shown here, not in Show.
            this.state = State.Shown;

            if (this.bannerShown != null)
            {
                this.bannerShown(this, null);
            }
        }

        /// <summary>
        /// Completed callback of hide banner storyboard. Nofity that the banner is hidden.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event args.</param>
        private void StoryboardHideBanner_Completed(object sender, object e)
        {
            this.state = State.Hidden;

            if (this.bannerHidden != null)
            {
                this.bannerHidden(this, null);
            }
        }

        /// <summary>
        /// On layout change, if the height of the banner has changed, update the height to the animation -
        /// so that the banner can be hidden completely.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event args.</param>
        private void Banner_LayoutUpdated(object sender, object e)
        {
            // The height is the rendered height of the content, so it changes whenever the wrapped
            // text changes the number of lines.
            double newHeight = this.Content.RenderSize.Height;

            if (this.height != newHeight)
            {
                this.height = newHeight;
                // The hide target is kept at exactly minus the height, so hiding moves the banner
                // fully out of view.
                this.AnimationHideBanner.To = -newHeight;
                // This also moves the banner straight to the hidden offset whenever the height
                // changes, even while it is shown.
                this.TranslateTransformBanner.Y = -newHeight;
            }
        }
        #endregion
    }
}
