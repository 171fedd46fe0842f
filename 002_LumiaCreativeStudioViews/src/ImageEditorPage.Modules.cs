using Lumia.CreativeStudio.Components;
using Lumia.CreativeStudio.Model;
using Lumia.CreativeStudio.ViewModel;
using Lumia.CreativeStudio.ViewModel.IoC;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Lumia.CreativeStudio.Components.Controls;

namespace Lumia.CreativeStudio.Views
{
    /// <summary>
    /// A page for image preview and editing. 
    /// </summary>
    public partial class ImageEditorPage : InjectablePage
    {
        /// <summary>
        /// Closes the given module.
        /// </summary>
        private async Task CloseCurrentModuleAsync(ModuleId module, HidingMode mode, CancellationToken cancellationToken)
        {
            // ActiveModule is cleared before any await, so the page already counts as having no
            // open tool while the module's own teardown and the panel hide are still running.
            this.ViewModel.ActiveModule = ModuleId.Undefined;

            switch (module)
            {
                case ModuleId.Reframe:
                    {
                        await this.CloseReframingAsync(cancellationToken);
                        break;
                    }

                case ModuleId.Blur:
                    {
                        this.BlurAreaControl.Deactivate();
                        this.BlurToolsControl.Deactivate();
                        this.EnableZoom();
                        this.UnlockOrientation();

                        break;
                    }

                case ModuleId.DepthOfField:
                    {
                        this.DepthOfFieldToolsControl.Deactivate();
                        this.RemoveEditingControl(this.DofEditingControl);
                        this.EnableZoom();
                        this.UnlockOrientation();

                        break;
                    }

                case ModuleId.ColorPop:
                    {
                        await this.ColorPopToolsControl.DeactivateAsync(ColorPopDeactivateMode.CloseModule);

                        this.EnableZoom();
                        this.UnlockOrientation();

                        break;
                    }

                case ModuleId.RedEye:
                    {
                        await this.RedEyeControl.DeactivateAsync();
                        break;
                    }
            }

            // The panel is hidden after the module-specific teardown, for every module including
            // Filters and Adjust, which have no case above and only need their panel hidden.
            await this.HideToolPanelAsync(mode);
        }

        private async Task CloseReframingAsync(CancellationToken token)
        {
            // The flag stays set for the whole reframing teardown and the finally always clears
            // it, even when processing throws or is cancelled.
            this._closingReframe = true;
            try
            {
                await this.ReframeToolsControl.ProcessReframingAsync(this.ResetMaskEdits, token);
                this.DeactivateSpvControl();
                this.ActivateImageViewerModule();

                // Refreshing the editing state is given CancellationToken.None so that, once
                // reframing has been processed, the page state is always brought up to date even
                // if the caller's token is cancelled.
                await this.ViewModel.RefreshEditingStateAsync(CancellationToken.None);

                // Runs only after the viewer module is active again and the editing state is
                // refreshed.
                this.ImageViewer.SetOrientationNow(this.Orientation);
            }
            finally
            {
                this._closingReframe = false;
            }
        }

        /// <summary>
        /// Handles the mode selection button Click event of the PhoneApplicationBar.
        /// </summary>
        private async void ModeSelectionButtonClick(object sender, EventArgs e)
        {
            // Ignore input while actual modes are changed
            if (this.IsBusyViewModel.IsBusy || this._isProcessingSelection)
            {
                return;
            }

            // The busy indicator and the selection flag are both set inside the try, so the
            // finally always resets them, even when selection throws.
            try
            {
                this._isProcessingSelection = true;
                this.IsBusyViewModel.StartIsBusy(IsBusyMode.TopUntilStopped);
                // The pressed app bar button is mapped to a module through its index in the bar.
                var selectedModule = (ModuleId)this.AppBarController.GetButtonIndex(sender);
                await this.OpenModuleAsync(selectedModule, CancellationToken.None);
            }
            finally
            {
                this.IsBusyViewModel.CancelIsBusy();
                this._isProcessingSelection = false;
            }
        }

        private async Task HandleModuleSelection(ModuleId selectedModule, CancellationToken token)
        {
            // When no module is open, the selected one is always opened.
            var openSelectedModule = true;

            if (this.ViewModel.ActiveModule != ModuleId.Undefined)
            {
                // selecting the active module again only closes it
                openSelectedModule = selectedModule != this.ViewModel.ActiveModule;

                // Close active tools and remove unapplied edits and effects.
                await this.HandleClosingModuleAsync(ModuleClosingMode.KeepButtonState, CancellationToken.None);
            }

            // If the active module was selected again it has already been closed above and nothing
            // else is opened, so that button acts as a toggle.
            if (openSelectedModule)
            {
                try
                {
                    await this.ShowSelectedToolPanel(selectedModule, token);
                }
                catch (OperationCanceledException)
                {
                }

                // If cancellation came while the panel was opening, whatever got partly opened is
                // closed again with ApplyChanges.
                if (token.IsCancellationRequested)
                {
                    await this.HandleClosingModuleAsync(ModuleClosingMode.KeepButtonState, CancellationToken.None);
                }
            }
        }

        private async Task ShowSelectedToolPanel(ModuleId selectedModule, CancellationToken token)
        {
            // open wanted module
            // open wanted tools panel
            switch (selectedModule)
            {
                case ModuleId.Reframe:
                    // Reframe, Filters and Adjust set _currentModule before activating; the async
                    // modules below set it only once activation has completed.
                    this._currentModule = this.ReframeToolsControl;
                    this.ActivateSpvModule();
                    break;
                case ModuleId.Filters:
                    this._currentModule = this.FilterToolsControl;
                    this.FilterToolsControl.Activate();
                    break;
                case ModuleId.Adjust:
                    this._currentModule = this.AdjustToolsControl;
                    this.AdjustToolsControl.Activate();
                    break;

                case ModuleId.Blur:
                    this.ShowBlurModule();
                    break;

                case ModuleId.DepthOfField:
                    try
                    {
                        await this.ShowDepthOfFieldModuleAsync(token);
                    }
                    catch (Exception ex)
                    {
						// This might happen when the depth map is missing, 
                        // this happens if mcapture is skipped or missing for other reasons
                        System.Diagnostics.Debug.WriteLine(this + " Exception " + ex);
                        // A failed depth-of-field activation leaves no module active and skips
                        // showing the panel and the app bar.
                        this.ViewModel.ActiveModule = ModuleId.Undefined;
                        return;
                    }

                    break;

                case ModuleId.ColorPop:
                    try
                    {
                        await this.ShowColorpopModuleAsync(token);
                    }
                    catch (InvalidOperationException)
                    {
                        // Only InvalidOperationException is handled here; any other exception from
                        // Color Pop activation goes up to the caller.
                        this.ViewModel.ActiveModule = ModuleId.Undefined;
                        return;
                    }

                    break;

                case ModuleId.RedEye:
                    await this.ShowRedEyeModuleAsync(token);
                    break;

                default:
                    // Unknown modules, Undefined among them, return without changing ActiveModule or
                    // the panel.
                    return;
            }

            // ActiveModule is set only once the module has activated successfully, so the failure
            // paths above never mark a module as open.
            this.ViewModel.ActiveModule = selectedModule;

            await this._currentModule.ShowAsync();

            this.ViewModel.ShowSelectedModuleName(selectedModule);

            this.ApplicationBar.IsVisible = true;
        }

        private async Task HideToolPanelAsync(HidingMode mode)
        {
            if (this._currentModule != null)
            {
                var hidden = await this._currentModule.HideAsync(mode);

                // _currentModule is cleared only when HideAsync reports success; otherwise it
                // stays set and the next close tries to hide it again.
                if (hidden)
                {
                    this._currentModule = null;
                }
            }
        }

        /// <summary>
        /// Activates DepthOfField module.
        /// </summary>
        private async Task ShowDepthOfFieldModuleAsync(CancellationToken token)
        {
            // Zoom is turned off and orientation locked before the editing control is made; the
            // DepthOfField case in the close path turns both back on.
            this.DisableZooming();
            this.RotateAndLockOrientation();

            DepthOfFieldEditingControl control = this.CreateDepthOfFieldEditingControl();

            await this.DepthOfFieldToolsControl.ActivateAsync(control, token);

            // _currentModule and DofEditingControl are set only after ActivateAsync completes, so
            // a failed or cancelled activation leaves neither pointing at the new control.
            this._currentModule = this.DepthOfFieldToolsControl;
            this.DofEditingControl = control;
        }

        /// <summary>
        /// Activates Color Pop module.
        /// </summary>
        private async Task ShowColorpopModuleAsync(CancellationToken token)
        {
            await this.ColorPopToolsControl.ActivateAsync(this.ImageViewer, token);

            this._currentModule = this.ColorPopToolsControl;

            // Orientation is locked only after activation succeeds; the ColorPop close path
            // unlocks it.
            this.RotateAndLockOrientation();
        }

        /// <summary>
        /// Activates editing tools and changes toolbar to RedEye tools
        /// </summary>
        private async Task ShowRedEyeModuleAsync(CancellationToken token)
        {
            await this.RedEyeControl.ActivateAsync(this.ImageViewer, token);
            this._currentModule = this.RedEyeControl;
            // Red-eye turns zoom on and leaves orientation unlocked, so its close path restores
            // neither.
            this.EnableZoom();
        }
    }
}
