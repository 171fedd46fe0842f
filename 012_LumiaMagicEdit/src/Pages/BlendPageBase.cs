/*
 * Base page for the blend screens. It switches between portrait and left or right landscape visual
 * states, mirroring them for right-to-left languages, and hides the bottom app bar while a slider
 * is being dragged. It also resizes the slider area that a subclass provides when the visible
 * screen area changes. OnNavigatedTo switches the view to the visible bounds and subscribes to
 * orientation and bounds changes, and OnNavigatingFrom undoes both, so the two must stay paired.
 */
using Lumia.AppTk.Framework.MVVM.Jupiter;
using Windows.Graphics.Display;
using Windows.UI.ViewManagement;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Input;
using Lumia.CameraApp.L10n;

namespace Lumia.MagicEdit.Pages
{
    public abstract class BlendPageBase : PageBase
    {
        private ApplicationView applicationView;
        /// <summary>
        /// Saved on navigation to the page so the same bounds mode can be restored when leaving it.
        /// </summary>
        private ApplicationViewBoundsMode previousBoundsMode;

        /// <summary>
        /// Grid resized on visible-bounds changes; a null value turns the resizing off.
        /// </summary>
        protected abstract FrameworkElement SliderOuterGridImpl { get; }

        public BlendPageBase()
        {
            // Allows all four rotations, so every orientation reaches UpdatePageOrientation.
            DisplayInformation.AutoRotationPreferences = DisplayOrientations.Landscape | DisplayOrientations.LandscapeFlipped | DisplayOrientations.Portrait | DisplayOrientations.PortraitFlipped;

            // Right-to-left only when the localized resource string equals exactly "RightToLeft";
            // any other value gives left-to-right.
            this.FlowDirection = Localizer.GetString("ResourceFlowDirection") == "RightToLeft" ? FlowDirection.RightToLeft : FlowDirection.LeftToRight;
        }

        public void InitOrientation()
        {
            // The orientation handler fires only on later changes, so this applies the state for
            // the orientation already in effect.
            this.UpdatePageOrientation(DisplayInformation.GetForCurrentView().CurrentOrientation);
        }

        protected void Slider_ManipulationCompleted(object sender, ManipulationCompletedRoutedEventArgs e)
        {
            VisualStateManager.GoToState(this, "SliderActionCompleted", true);
            if (this.BottomAppBar != null)
            {
                this.BottomAppBar.Visibility = Visibility.Visible;
            }
        }

        protected void Slider_ManipulationStarted(object sender, ManipulationStartedRoutedEventArgs e)
        {
            VisualStateManager.GoToState(this, "SliderAction", true);
            // Hides the app bar during the drag; the completed handler brings it back.
            if (this.BottomAppBar != null)
            {
                this.BottomAppBar.Visibility = Visibility.Collapsed;
            }
        }

        protected override void OnNavigatedTo(Windows.UI.Xaml.Navigation.NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);

            this.applicationView = ApplicationView.GetForCurrentView();
            this.previousBoundsMode = this.applicationView.DesiredBoundsMode;

            // List of bounds modes: http://msdn.microsoft.com/en-us/library/windows/apps/windows.ui.viewmanagement.applicationviewboundsmode.aspx
            this.applicationView.SetDesiredBoundsMode(ApplicationViewBoundsMode.UseVisible);

            DisplayInformation displayInformation = DisplayInformation.GetForCurrentView();
            // Removed again in OnNavigatingFrom; without that, the page would keep receiving these
            // events after the user leaves it.
            displayInformation.OrientationChanged += this.BlendPageBase_OrientationChanged;
            this.applicationView.VisibleBoundsChanged += this.BlendPageBase_VisibleBoundsChanged;
        }

        protected override void OnNavigatingFrom(Windows.UI.Xaml.Navigation.NavigatingCancelEventArgs e)
        {
            base.OnNavigatingFrom(e);

            this.applicationView.SetDesiredBoundsMode(this.previousBoundsMode);

            DisplayInformation displayInformation = DisplayInformation.GetForCurrentView();
            displayInformation.OrientationChanged -= this.BlendPageBase_OrientationChanged;
            this.applicationView.VisibleBoundsChanged -= this.BlendPageBase_VisibleBoundsChanged;
        }

        private void BlendPageBase_OrientationChanged(DisplayInformation sender, object args)
        {
            this.UpdatePageOrientation(sender.CurrentOrientation);
        }

        private void BlendPageBase_VisibleBoundsChanged(ApplicationView sender, object args)
        {
            if (this.SliderOuterGridImpl != null)
            {
                DisplayOrientations orientation = DisplayInformation.GetForCurrentView().CurrentOrientation;
                if (orientation == DisplayOrientations.Landscape || orientation == DisplayOrientations.LandscapeFlipped)
                {
                    // In landscape only the width is reduced, by the app bar's last measured
                    // width, and only while the bar is collapsed; for example 800 visible with a
                    // collapsed 72-wide bar gives 728.
                    this.SliderOuterGridImpl.Width = sender.VisibleBounds.Width - (this.BottomAppBar.Visibility == Visibility.Collapsed ? this.BottomAppBar.ActualWidth : 0);
                    this.SliderOuterGridImpl.Height = sender.VisibleBounds.Height;
                }
                else
                {
                    this.SliderOuterGridImpl.Width = sender.VisibleBounds.Width;
                    // In portrait the reduction uses the bar's height instead.
                    this.SliderOuterGridImpl.Height = sender.VisibleBounds.Height - (this.BottomAppBar.Visibility == Visibility.Collapsed ? this.BottomAppBar.ActualHeight : 0);
                }
            }
        }

        private void UpdatePageOrientation(DisplayOrientations orientation)
        {
            bool isRightToLeft = this.FlowDirection == FlowDirection.RightToLeft;

            switch (orientation)
            {
                case DisplayOrientations.Landscape:
                    // Landscape and flipped landscape swap state names for right-to-left layouts,
                    // so the controls stay on the correct side for the reading direction.
                    VisualStateManager.GoToState(this, isRightToLeft ? "LandscapeRight" : "LandscapeLeft", true);
                    break;
                case DisplayOrientations.LandscapeFlipped:
                    VisualStateManager.GoToState(this, isRightToLeft ? "LandscapeLeft" : "LandscapeRight", true);
                    break;
                default:
                    // Portrait, flipped portrait and any other value all use the single portrait
                    // state.
                    VisualStateManager.GoToState(this, "Portrait", true);
                    break;
            }
        }
    }
}
