using System;
using Lumia.CreativeStudio.ViewModel.IoC;
using Microsoft.Phone.Controls;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Animation;

namespace Lumia.CreativeStudio.Components.Controls
{
    /// <summary>
    /// Base for sliding panels: each Show/Hide storyboard is chosen from CurrentOrientation, which
    /// derived classes keep up to date.
    /// </summary>
    public class ControlBase : InjectableUserControl
    {        
        public bool IsVisible { get; private set; }

        protected PageOrientation CurrentOrientation;
        protected Storyboard ShowLandscapeRight;
        protected Storyboard ShowLandscapeLeft;
        protected Storyboard ShowPortrait;
        protected Storyboard HideLandscapeRight;
        protected Storyboard HideLandscapeLeft;
        protected Storyboard HidePortrait;

        protected ControlBase()
        {
            Unloaded += this.ReleaseDataContext;
        }

        /// <summary>
        /// The panel is made visible before the storyboard starts so the slide-in is seen; the task
        /// completes with true once the storyboard finishes.
        /// </summary>
        public virtual async Task<bool> ShowAsync()
        {
            this.ShowPanel();

            var tcs = new TaskCompletionSource<bool>();
            EventHandler onStoryboardCompleted = (s, e) => tcs.TrySetResult(true);
            var storyboard = this.GetStoryboardForOrienation(this.ShowLandscapeLeft,this.ShowLandscapeRight, this.ShowPortrait);
            return await WaitForStoryboardCompletedAsync(onStoryboardCompleted, storyboard, tcs);
        }

        public virtual async Task<bool> HideAsync(HidingMode mode)
        {
            switch (mode)
            {
                case HidingMode.HideAndActivate:
                case HidingMode.HideWithAnimation:
                    // HideAndActivate hides the same way as HideWithAnimation here.
                    return await HideAnimatedAsync();

                case HidingMode.HideWithoutAnimation:
                    return await HideWithoutAnimationAsync();

                default:
                    // Any other HidingMode value throws rather than leaving the panel half hidden.
                    throw new System.ArgumentException("Supported modes are HidingMode.HideWithAnimation, HidingMode.HideWithoutAnimation or HidingMode.HideAndActivate", "mode");
            }
        }

        private async Task<bool> HideWithoutAnimationAsync()
        {
            this.HidePanel();
            return await Task.FromResult(true);
        }

        private async Task<bool> HideAnimatedAsync()
        {
            var tcs = new TaskCompletionSource<bool>();
            // The panel is collapsed only after the slide-out ends, otherwise the animation would
            // not be seen.
            EventHandler onStoryboardCompleted = (s, e) =>
            {
                this.HidePanel();
                tcs.TrySetResult(true);
            };
            var storyboard = this.GetStoryboardForOrienation(this.HideLandscapeLeft, this.HideLandscapeRight, this.HidePortrait);
            return await WaitForStoryboardCompletedAsync(onStoryboardCompleted, storyboard, tcs);
        }

        /// <summary>
        /// The handler is attached before Begin so a storyboard that completes at once still
        /// resolves the task, and detached afterwards so a later run of the same storyboard does
        /// not fire a stale handler.
        /// </summary>
        private static async Task<bool> WaitForStoryboardCompletedAsync(EventHandler onStoryboardCompleted, Storyboard storyboard, TaskCompletionSource<bool> tcs)
        {
            storyboard.Completed += onStoryboardCompleted;
            storyboard.Begin();
            var result = await tcs.Task;
            storyboard.Completed -= onStoryboardCompleted;

            return result;
        }

        private void HidePanel()
        {
            this.Visibility = Visibility.Collapsed;
            this.IsVisible = false;
        }

        private void ShowPanel()
        {
            this.Visibility = Visibility.Visible;
            this.IsVisible = true;
        }

        private Storyboard GetStoryboardForOrienation(Storyboard landscapeLeft, Storyboard landscapeRight, Storyboard portrait)
        {
            switch (this.CurrentOrientation)
            {
                // Plain Landscape is treated as LandscapeLeft; every other value, including None,
                // falls back to portrait.
                case PageOrientation.Landscape:
                case PageOrientation.LandscapeLeft:
                    return landscapeLeft;
                case PageOrientation.LandscapeRight:
                    return landscapeRight;
                default:
                    return portrait;
            }
        }

        /// <summary>
        /// Clears the DataContext on unload so the view model is no longer held by this control.
        /// </summary>
        private void ReleaseDataContext(object sender, RoutedEventArgs e)
        {
            this.DataContext = null;
        }
    }
}
