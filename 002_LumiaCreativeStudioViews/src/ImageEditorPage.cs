namespace Lumia.CreativeStudio.Views
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;
    using Lumia.CreativeStudio.Components;
    using Lumia.CreativeStudio.Model;
    using Lumia.CreativeStudio.ViewModel;
    using Lumia.CreativeStudio.ViewModel.IoC;
    using Lumia.CreativeStudio.Components.Controls;
    using Microsoft.Phone.Shell;

    public partial class ImageEditorPage : InjectablePage
    {
        private async Task OpenModuleAsync(ModuleId moduleId, CancellationToken token)
        {
            switch (moduleId)
            {
                case ModuleId.Undefined:
                    return;

                case ModuleId.Reframe:
                case ModuleId.Filters:
                case ModuleId.Adjust:
                case ModuleId.Blur:
                    AppBarController.ChangeAppBarButtonState(moduleId);
                    break;

                case ModuleId.DepthOfField:
                    AppBarController.UnsetAllAppBarButtons();

                    // The depth-of-field intro shows only while the "dofFTU" setting is absent;
                    // returning here skips opening the module, which CloseDofFtu opens later.
                    if (!AppSettings.Contains("dofFTU"))
                    {
                        ShowDofFtu();
                        return;
                    }

                    break;

                case ModuleId.ColorPop:
                case ModuleId.RedEye:
                    {
                        AppBarController.UnsetAllAppBarButtons();

                        break;
                    }

                default:
                    throw new ArgumentOutOfRangeException("moduleId");
            }

            // Reached only by modules that fall out of the switch; NONE and the first-time blur
            // intro return earlier and never delay the app bar or change module.
            DelayAppBarActionIfNeeded();

            await HandleModuleSelection(moduleId, token);
        }

        private async void ApplicationBar_MenuItemClick(object sender, EventArgs e)
        {
            // Ignores taps while busy or while an earlier selection is still running, so only one
            // menu command and one cancellation source exist at a time.
            if (this.IsBusyViewModel.IsBusy || this._isProcessingSelection)
            {
                return;
            }

            try
            {
                this._isProcessingSelection = true;
                var index = ApplicationBar.MenuItems.IndexOf(sender);
                // A new source per command lets a cancel reach only the running command; the
                // finally block drops it once the command ends.
                _cancellationTokenSource = new CancellationTokenSource();
                await HandleMenuItemPress(index, _cancellationTokenSource.Token);
            }
            catch (OperationCanceledException)
            {
            }
            finally
            {
                IsBusyViewModel.CancelIsBusy();
                _cancellationTokenSource = null;
                _isProcessingSelection = false;
            }
        }

        /// <summary>
        /// Busy state is only cleared here on the unchanged-image path; when edits are reverted it
        /// stays up until the menu-click handler's finally block calls CancelIsBusy.
        /// </summary>
        private async Task SwitchToMainModuleAsync(ApplicationBarMenuItem menuItem)
        {
            IsBusyViewModel.StartIsBusy(IsBusyMode.FullScreenUntilStopped);  
            if (!ViewModel.IsOriginal)
            {
                // Reframe reverts the image before resetting its region and closing, while the
                // other tools close first and revert afterwards, so the revert order depends on
                // the active tool.
                if (ViewModel.ActiveModule == ModuleId.Reframe)
                {
                    await ViewModel.RevertToOriginalAsync();  
                    await ResetReframe();
                    await HandleClosingModuleAsync(ModuleClosingMode.UnsetAllButtons);  
                }
                else
                {
                    await HandleClosingModuleAsync(ModuleClosingMode.UnsetAllButtons);  
                    await ViewModel.RevertToOriginalAsync();   
                }

                await ViewModel.RefreshEditingStateAsync();   
            }
            else
            {
                if (ViewModel.ActiveModule == ModuleId.Reframe)
                {
                    await ResetReframe();
                }

                await HandleClosingModuleAsync(ModuleClosingMode.UnsetAllButtons);

                this.IsBusyViewModel.CancelIsBusy();
            }
        }

        private async Task ResetReframe()
        {
            ReframeToolsControl.ResetRoiChanges();

            // Waits 150 ms on a pool thread after resetting the region of interest, so the UI
            // thread is not blocked while the reset settles before the next step.
            await Task.Run(() => System.Threading.Thread.Sleep(150));
        }

        private async Task Save(CancellationToken token)
        {
            await SaveAsync(SavingMode.Replace, SavingOrigin.FromMenu, token);
        }

        private async Task SaveAndShareAsync(CancellationToken token)
        {
            await SaveAsync(SavingMode.SaveAsCopy, SavingOrigin.FromMenu, token);
        }

        private async void CloseDofFtu()
        {
            HideDofFtu();

            await HandleModuleSelection(ModuleId.DepthOfField, CancellationToken.None);
        }

        /// <summary>
        /// Any failure, cancellation included, is logged and reported with the save error dialog
        /// instead of being thrown to the caller.
        /// </summary>
        private async Task SaveAsync(SavingMode savingMode, SavingOrigin origin, CancellationToken token)
        {
            try
            {
                SetIsBusyForSaving(savingMode);
                // The active module is deactivated and closed silently before encoding, so the
                // saved JPEG is taken from the image without an open tool.
                await DeactivateActiveModuleBeforeSaving(token);
                await CloseCurrentModuleAsync(ViewModel.ActiveModule, HidingMode.HideWithoutAnimation, token);
                await ViewModel.SaveJpegAsync(savingMode, token);
                FinalizeSaving(savingMode, origin);
            }
            catch (Exception e)
            {
                ViewModel.LogExceptions("SaveException", e.Message);
                SystemDialogs.ShowSaveErrorDialog(null);
            }
            finally
            {
                this.IsBusyViewModel.StopIsBusy();
            }
        }

        private async Task ApplyEditsAsync(CancellationToken token)
        {
            switch (ViewModel.ActiveModule)
            {
                case ModuleId.ColorPop:
                    ColorPopToolsControl.ApplyColorpop();
                    break;
                case ModuleId.RedEye:
                    await RedEyeControl.DeactivateAsync();
                    break;
                case ModuleId.Reframe:
                    await ReframeToolsControl.ProcessReframingAsync(ResetMaskEdits, token);

                    // A cancelled reframe skips reloading the filter pipeline.
                    if (token.IsCancellationRequested)
                    {
                        break;
                    }

                    await ViewModel.LoadImageToFilterPipeLineAsync(token);
                    break;
            }
        }
    }
}
