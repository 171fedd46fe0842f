using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Microsoft.Phone.Controls;
using Lumia.CreativeStudio.Components;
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
            IsBusyViewModel.StartIsBusy(IsBusyMode.FullScreenUntilStopped);

            switch (savingMode)
            {
                case SavingMode.Replace:
                    IsBusyViewModel.InProgressText = L10n.Resx.AppResources.NLNokiaCreativeStudioSavingProgressText;
                    break;

                case SavingMode.SaveAsCopy:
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
            if (args.IsActive && args.ColorPopEditingState == ColorPopEditingState.Flooding)
            {
                ColorPopToolsControl.OnColorpopManipulationCompleted -= OnColorpopManipulationCompleted;
                ColorPopToolsControl.OnColorpopManipulationStarted -= OnColorpopManipulationStarted;
            }
            else if (args.ColorPopEditingState == ColorPopEditingState.Flooding && !args.IsActive)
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
                AppBarController.ResetAppBarToNormalState(ModeSelectionButtonClick, ApplicationBar_MenuItemClick);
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
                ColorPopToolsControl.CloseColorPopTool(ColorpopClosingMode.ConfirmAndClose);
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
                    await RedEyeControl.ProcessTapAsync(_tapDisplayPosition, ImageViewer.MapToImageCoordinates(_tapDrawingSurfacePosition, ViewModel.Ctx.Photo.ImageSize));
                    break;
                case ModuleId.Reframe:
                    // Reframe ignores taps completely, including the chrome toggle.
                    return;
                case ModuleId.Blur:
                    await ToggleChromeVisibility();
                    break;
                case ModuleId.DepthOfField:
                    // While the mask is edited, the editing control takes the strokes.
                    if (!DepthOfFieldToolsControl.IsInEditMode)
                    {
                        await ToggleChromeVisibility();
                    }
                    break;
                case ModuleId.ColorPop:
                    await HandleColorpopTap(ImageViewer.MapToImageCoordinates(_tapDrawingSurfacePosition, ViewModel.Ctx.Photo.ImageSize));
                    break;
                default:
                    await ToggleChromeVisibility();
                    break;
            }
        }

        private void ViewModel_OnButtonStateChanged(object sender, ButtonEventArgs e)
        {
            AppBarController.SetIsEnabledForAllApplicationBarItems(e.ButtonsEnabled);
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
