using System;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Navigation;
using Lumia.CreativeStudio.Components;
using Lumia.CreativeStudio.Model;
using Lumia.CreativeStudio.ViewModel;
using Lumia.CreativeStudio.ViewModel.IoC;
using Lumia.CreativeStudio.Components.Controls;

namespace Lumia.CreativeStudio.Views
{
    public partial class ImageEditorPage : InjectablePage
    {
        #region event handlers
        /// <summary>
        /// Called when the page becomes the active page.
        /// </summary>
        protected override async void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);

            switch (e.NavigationMode)
            {
                case NavigationMode.New:
                case NavigationMode.Reset:
                    // when eg. launching from camera, new page may be navigated to before image is fully processed, so add logic to process current image when needed
                    await ProcessNewNavigation();
                    break;

                case NavigationMode.Back:
                case NavigationMode.Forward:
                case NavigationMode.Refresh:
                    // After tombstoning, in-memory state is gone, so a back or forward navigation
                    // has to rebuild the page as for a new navigation; the flag is cleared only
                    // after that has finished.
                    if (App.WasTombstoned)
                    {
                        await ProcessNewNavigation();
                        App.WasTombstoned = false;
                    }
                    else
                    {
                        // some select queue mappings are processed when page has been loaded and is being navigated to
                        if (_isPageLoaded)
                        {
                            RefreshView();
                        }
                    }

                    break;
            }
        }

        /// <summary>
        /// Hides the chrome unless its visibility was set with a tap.
        /// </summary>
        private async void OnGrabHandlePressed(object sender, RoutedEventArgs e)
        {
            // A tap-set visibility wins over the grab handle, so pressing the handle never hides
            // chrome that the user showed or hid by tapping.
            if (!_isChromeVisibilitySetWithTap)
            {
                await HideChromeAsync(HidingMode.HideWithAnimation);
            }
        }

        /// <summary>
        /// Invokes the toggle chrome visibility command when the image editor works in the full screen mode
        /// </summary>
        private async void OnImageViewerTap(object sender, GestureEventArgs e)
        {
            await ToggleChromeVisibility();
        }

        /// <summary>
        /// Handles the <see cref="ImageViewer.EditImageRequested"/> event.
        /// </summary>
        private async void OnImageViewerEditImageRequested(object sender, EventArgs e)
        {
            if (!_isChromeVisibilitySetWithTap)
            {
                await ShowChromeAsync();
            }
        }
        #endregion

        #region private helper methods
        private async Task ShowChromeAsync()
        {
            SetApplicationBarVisible(true);

            // The module is shown only when the view model still reports an active module; hiding
            // has no such check, so the bar and module are always hidden together.
            if (_currentModule != null && this.ViewModel.ActiveModule != ModuleId.Undefined)
            {
                await _currentModule.ShowAsync();
            }
        }

        private async Task HideChromeAsync(HidingMode hidingMode)
        {
            SetApplicationBarVisible(false);

            if (_currentModule != null)
            {
                await _currentModule.HideAsync(hidingMode);
            }
        }
        #endregion

        #region private methods
        /// <summary>
        /// Does the shown/hide the chrome.
        /// </summary>
        private async Task ToggleChromeVisibility()
        {
            await (ApplicationBar.IsVisible ? HideChromeAsync(HidingMode.HideWithAnimation) : ShowChromeAsync());
        }

        /// <summary>
        /// Initializes the page components.
        /// </summary>
        /// <param name="token">
        /// The cancellation token.
        /// </param>
        private async Task InitializePageAsync(CancellationToken token)
        {
            try
            {
                // Page components are initialized before image editing components, and events are
                // registered last, after the cancellation check, so a cancelled load never leaves
                // handlers attached.
                this.InitializePageComponents();

                await InitializeImageEditingComponentsAsync(token);
                token.ThrowIfCancellationRequested();
                this.RegisterEvents();
            }
            catch (Exception)
            {
                // when loading is cancelled, de-activate all components
                DeInitializeImageEditingComponentsAsync();
                UnregisterEvents();
                throw;
            }
        }

        /// <summary>
        /// Closes the active tool editing, or the active module when no tool editing is in progress.
        /// </summary>
        private async Task CloseActiveModuleAsync()
        {
            // A tool editing session inside Depth or Color Pop is closed on its own first, leaving
            // the module open; only when no such session is active is the whole module closed.
            if (this.ViewModel.ActiveModule == ModuleId.DepthOfField && this.DepthOfFieldToolsControl.IsInEditMode)
            {
                DepthOfFieldToolsControl.CloseMaskEditing(false);
            }
            else if (this.ViewModel.ActiveModule == ModuleId.ColorPop && this.ColorPopToolsControl.EditingState != ColorPopEditingState.Idle)
            {
                ColorPopToolsControl.CloseColorPopTool(ColorpopClosingMode.Close);
            }
            else
            {
                // The token source is kept in a field so that a back press during closing can
                // cancel it; it is cleared in finally, which is what lets a later back press fall
                // through to the other branches.
                _cancellationTokenSource = new CancellationTokenSource();

                this.IsBusyViewModel.StartIsBusy(IsBusyMode.TopUntilStopped);

                try
                {
                    await HandleClosingModuleAsync(ModuleClosingMode.UnsetAllButtons, _cancellationTokenSource.Token);
                }
                catch (OperationCanceledException)
                {
                }
                finally
                {
                    // set flag to false in order to allow processing select button taps for next module
                    _isProcessingSelection = false;
                    _cancellationTokenSource = null;
                    this.IsBusyViewModel.StopIsBusy();
                }
            }
        }

        /// <summary>
        /// Handles the back key: hides the ftu, cancels a running operation, closes the tool panel or leaves the editor.
        /// </summary>
        protected override async void OnBackKeyPress(CancelEventArgs e)
        {
            // Cancel the default back navigation first; every branch below decides for itself
            // whether to stay, close something or leave, and only the last two branches can end up
            // navigating away.
            e.Cancel = true;
            base.OnBackKeyPress(e);

            // back key pressed while ftu is visible
            if (IsFtuVisible)
            {
                HideFtu();
            }
            else if (_cancellationTokenSource != null)
            {
                _cancellationTokenSource.Cancel();
            }
            else if (ViewModel.IsToolPanelActive)
            {
                // Disable tap manually, since IsEnabled property does not block
                // tap events for Tap gesture (but only for buttons...).
                if (IsBusyViewModel.IsBusy || _isProcessingSelection)
                {
                    return;
                }

                // The flag is raised before the first await so a second back press arriving while
                // the panel closes returns early instead of closing twice.
                _isProcessingSelection = true;

                try
                {
                    // close tool panel
                    await HideToolOrModule();
                }
                finally
                {
                    _isProcessingSelection = false;
                }
            }
            // image is being edited
            else if (this.ViewModel.IsImageModified)
            {
                // ask user wait confirmation when navigating out of editor
                SystemDialogs.ShowSaveConfirmationDialog(this.OnSaveConfirmation);
            }
            else
            {
                // no need to confirm since image is not modified
                NavigateBackOrTerminate();
            }
        }

        private Task HideToolOrModule()
        {
            // Closes the open module; with none open there is nothing to hide.
            return this.ViewModel.IsToolPanelActive
                ? this.HandleClosingModuleAsync(ModuleClosingMode.UnsetAllButtons, CancellationToken.None)
                : Task.FromResult(0);
        }

        private void OnSaveConfirmation(IAsyncResult result)
        {
            var choice = OverlayDialog.EndShow(result);

            // A null choice means the dialog was dismissed without a button, so the page stays as
            // it is.
            if (choice == null)
            {
                return;
            }

            // The dialog completes through an async callback, so the work is marshalled back to
            // the UI thread before touching the page and navigation.
            Dispatcher.BeginInvoke(async () =>
            {
                // Choice 0 saves and choice 1 leaves without saving; any other value does nothing.
                if (choice.Value == 0)
                {
                    _cancellationTokenSource = new CancellationTokenSource();

                    try
                    {
                        await SaveAfterDialogConfirmationAsync(_cancellationTokenSource.Token);
                    }
                    catch (OperationCanceledException)
                    {
                    }
                    finally
                    {
                        _cancellationTokenSource = null;
                    }
                }
                else if (choice.Value == 1)
                {
                    NavigateBackOrTerminate();
                }
            });
        }
        #endregion

        /// <summary>
        /// Closes the active module and removes the application bar buttons when the module is disposed.
        /// </summary>
        /// <param name="mode">
        /// The closing mode.
        /// </param>
        /// <param name="token">
        /// The cancellation token.
        /// </param>
        private async Task HandleClosingModuleAsync(ModuleClosingMode mode, CancellationToken token)
        {
            await this.CloseCurrentModuleAsync(this.ViewModel.ActiveModule, HidingMode.HideWithAnimation, token);
            if (mode == ModuleClosingMode.UnsetAllButtons)
            {
                // Only the disposing mode clears the app bar buttons; other modes close the module
                // but keep its buttons.
                this.AppBarController.UnsetAllAppBarButtons();
            }
        }

        /// <summary>
        /// Called when the page is no longer the active page.
        /// </summary>
        /// <param name="e">
        /// The <see cref="NavigationEventArgs"/> instance containing the event data.
        /// </param>
        protected override async void OnNavigatedFrom(NavigationEventArgs e)
        {
            base.OnNavigatedFrom(e);

            // Teardown runs only when leaving backwards from a loaded page; a forward navigation
            // keeps the editor state for returning.
            if (e.NavigationMode == NavigationMode.Back && this._isPageLoaded)
            {
                this.IsBusyViewModel.StartIsBusy(IsBusyMode.TopUntilStopped);
                // Events are unhooked before closing editing so that handlers do not react to the
                // teardown itself.
                this.UnregisterEvents();

                this.DeInitializeImageEditingComponentsAsync();

                this._isPageLoaded = false;
                this.IsBusyViewModel.StopIsBusy();

                // The viewer is disposed and the context cleared only after editing has closed,
                // since closing may still use them.
                this.ImageViewer.Dispose();
                this.ViewModel.ContextFactory.CurrentContext = null;
            }

            // need to trigger processing navigations when terminating, since page will not be reloaded
            this.ProcessBackNavigation();
        }

    }
}
