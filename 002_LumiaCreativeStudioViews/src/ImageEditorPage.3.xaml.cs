using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Microsoft.Phone.Controls;
using Nokia.Graphics.Imaging;
using Lumia.CreativeStudio.Components;
using Lumia.CreativeStudio.Controls.Lenses;
using Lumia.CreativeStudio.Model;
using Lumia.CreativeStudio.ViewModel;
using Lumia.CreativeStudio.ViewModel.IoC;
using Lumia.Metadata;
using Lumia.ImageViewer;
using Lumia.CreativeStudio.Components.Controls;
using Microsoft.Phone.Shell;

namespace Lumia.CreativeStudio.Views
{
    public partial class ImageEditorPage : InjectablePage
    {
        private void SetIsBusyForSaving(SavingMode savingMode)
        {
            // Blocking busy state starts for every mode. The progress text is set only for Save
            // and SaveCopy.
            IsBusyViewModel.StartIsBusy(IsBusyMode.Blocking);

            switch (savingMode)
            {
                case SavingMode.Save:
                    IsBusyViewModel.InProgressText = L10n.Resx.AppResources.NLNokiaCreativeStudioSavingProgressText;
                    break;

                case SavingMode.SaveCopy:
                    IsBusyViewModel.InProgressText = L10n.Resx.AppResources.NLNokiaCreativeStudioSavingCopyProgressText;
                    break;

                default:
                    break;
            }
        }

        private void OnDofEditConfirmStateChanged(object sender, bool active)
        {
            ConfirmButtonStateChanged(active, OnDofEditConfirmClick);
        }

        private void OnColorPopColorPopConfirmStateChanged(object sender, ColorPopConfirmToolStateChangedArgs args)
        {
            // While the flood-change confirm state is active, the manipulation handlers are
            // detached. They are attached again when it ends. Other editing states leave the
            // subscriptions unchanged.
            if (args.IsActive && args.ColorPopEditingState == ColorPopEditingState.FloodChange)
            {
                ColorPopToolsControl.OnColorpopManipulationCompleted -= OnColorpopManipulationCompleted;
                ColorPopToolsControl.OnColorpopManipulationStarted -= OnColorpopManipulationStarted;
            }
            else if (args.ColorPopEditingState == ColorPopEditingState.FloodChange && !args.IsActive)
            {
                ColorPopToolsControl.OnColorpopManipulationCompleted += OnColorpopManipulationCompleted;
                ColorPopToolsControl.OnColorpopManipulationStarted += OnColorpopManipulationStarted;
            }

            ConfirmButtonStateChanged(args.IsActive, OnColorPopFloodingConfirmClick);
        }

        /// <summary>
        /// Confirm state disables hold recognition so a hold cannot toggle the chrome while the app
        /// bar shows the confirm button. Leaving confirm state enables it again and restores the
        /// normal buttons and menu items.
        /// </summary>
        private void ConfirmButtonStateChanged(bool active, EventHandler onConfirmClick)
        {
            if (active)
            {
                _holdRecognizer.Disable();
                AppBarController.ChangeAppBarToConfirmState(onConfirmClick);
            }
            else
            {
                _holdRecognizer.Enable();
                AppBarController.ResetAppBarToNormalState(AppBarButtonOnClick, AppBarMenuItemOnClick);
            }
        }

        private void OnDofEditConfirmClick(object sender, EventArgs eventArgs)
        {
            var button = sender as ApplicationBarIconButton;

            if (button != null)
            {
                // The handler detaches itself from the button so that a later confirm state does
                // not fire it twice.
                button.Click -= OnDofEditConfirmClick;
                DepthOfFieldToolsControl.CloseMaskEditing(true);
            }
        }

        private void OnColorPopFloodingConfirmClick(object sender, EventArgs e)
        {
            var applicationBarIconButton = sender as ApplicationBarIconButton;

            // Clicks that arrive while colour-pop is processing are ignored and the handler stays
            // attached, so the user can confirm again once processing ends.
            if (applicationBarIconButton != null && !ColorPopToolsControl.IsProcessing)
            {
                applicationBarIconButton.Click -= OnColorPopFloodingConfirmClick;
                ColorPopToolsControl.CloseColorPopTool(ColorpopClosingMode.Confirm);
            }
        }

        private void imageViewer_Tap(object sender, GestureEventArgs eventArgs)
        {
            // Both positions are stored for the timer tick: one relative to the whole display, one
            // relative to the drawing surface.
            _tapDisplayPosition = eventArgs.GetPosition(null);
            _tapDrawingSurfacePosition = eventArgs.GetPosition(DrawingSurfaceBackground);

            _imageViewerTapTimer.Start();
        }

        private void ImageViewer_OnDoubleTap(object sender, GestureEventArgs e)
        {
            _imageViewerTapTimer.Stop();
        }

        private async Task HandleColorpopTap(Point position)
        {
            await ColorPopToolsControl.HandleColorpopTapAsync(position);
        }

        /// <summary>
        /// Tap handling runs from a timer instead of in the Tap event, so a double tap can cancel
        /// the pending single tap before it acts.
        /// </summary>
        private async void OnImageViewerTapTimerTick(object sender, EventArgs eventArgs)
        {
            // Stop first so the timer fires only once per tap. A later tap restarts it.
            _imageViewerTapTimer.Stop();

            if (_holdRecognizer.IsHoldRecognized)
            {
                // Do not handle tap if hold event is recognized
                return;
            }

            switch (ViewModel.ActiveModule)
            {
                case ModuleId.RedEye:
                    // Red-eye uses the hold recognizer's touch point, not the stored tap
                    // positions.
                    ViewModel.RedEye.HandleTap(_holdRecognizer.TouchPoint);
                    break;
                case ModuleId.Reframe:
                    // Reframe ignores taps completely, including the chrome toggle.
                    return;
                case ModuleId.BlurTools:
                    ViewModel.BlurTools.HandleTap(_tapDrawingSurfacePosition, _tapDisplayPosition);
                    await ToggleChromeVisibility();
                    break;
                case ModuleId.DepthOfField:
                    if (DepthOfFieldToolsControl.IsInEditMode)
                    {
                        HandleMaskTap(_tapDrawingSurfacePosition);
                    }
                    else
                    {
                        await ToggleChromeVisibility();
                    }
                    break;
                case ModuleId.ColorPop:
                    await HandleColorpopTap(_tapDisplayPosition);
                    break;
                default:
                    await ToggleChromeVisibility();
                    break;
            }
        }

        /// <summary>
        /// Does nothing while the floating text animates. Hiding the chrome comes before
        /// deactivating the viewer module, and activation comes before showing it, so the steps
        /// mirror each other.
        /// </summary>
        private async Task ToggleChromeVisibility()
        {
            if (FloatingTextControl.IsAnimating)
                return;
            if (ViewModel.IsChromeVisible)
            {
                await HideChromeAsync();
                await DeactivateImageViewerModule();
            }
            else
            {
                await ActivateImageViewerModule();
                await ShowChromeAsync();
            }
        }

        private void ViewModel_OnButtonStateChanged(object sender, ButtonEventArgs e)
        {
            AppBarController.SetIsEnabledForAllApplicationBarItems(e.ButtonsEnabled);
        }

        private async void OnHoldReleased(object sender, HoldReleasedEventArgs e)
        {
            if (IsTraySuppressed()) return;
            // With the chrome hidden, a hold release does not bring it back while a red-eye or
            // blur selector is visible or the image is in an invalid state.
            if (!ViewModel.IsChromeVisible && (ViewModel.RedEye.SelectorVisibility != Visibility.Collapsed || ViewModel.BlurTools.SelectorVisibility != Visibility.Collapsed ||
                                               ViewModel.IsImageInValidState == false))
            {
                return;
            }
            await ToggleChromeVisibility();
        }

        private async void OnHoldRecognized(object sender, HoldRecognizedEventArgs e)
        {
            if (IsTraySuppressed()) return;
            switch (ViewModel.ActiveModule)
            {
                // These modules toggle only the chrome on hold, unlike ToggleChromeVisibility,
                // which also changes the image viewer module.
                case ModuleId.Reframe:
                case ModuleId.DepthOfField:
                case ModuleId.BlurTools:
                case ModuleId.ColorPop:
                    if (FloatingTextControl.IsAnimating)
                        return;
                    if (ViewModel.IsChromeVisible)
                    {
                        await HideChromeAsync();
                    }
                    else
                    {
                        await ShowChromeAsync();
                    }
                    break;
                case ModuleId.RedEye:
                    // A hold in red-eye acts as a tap at the hold point, unless a selection is
                    // already in progress.
                    if (!ViewModel.RedEye.IsInSelectionState)
                    {
                        ViewModel.RedEye.HandleTap(_holdRecognizer.TouchPoint);
                    }
                    break;
                default:
                    break;
            }
        }

        private void AdjustToolsControlOnAdjustValueSliderVisibility(bool shown)
        {
            // Orientation stays locked while the adjust slider is shown.
            if (shown)
            {
                LockOrientation();
            }
            else
            {
                UnlockOrientation();
            }
        }
    }
}
