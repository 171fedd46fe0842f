using Lumia.CreativeStudio.Components;
using Lumia.CreativeStudio.Components.Controls;
using Lumia.CreativeStudio.FiltersPipeline;
using Lumia.CreativeStudio.L10n;
using Lumia.CreativeStudio.Model;
using Lumia.CreativeStudio.ViewModel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using System.Windows.Threading;
using Lumia.CreativeStudio.Phone;
using Lumia.CreativeStudio.ViewModel.IoC;
using Lumia.ImageViewer;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;


namespace Lumia.CreativeStudio.Views
{
    /// <summary>
    /// Main image editing page
    /// </summary>
    public partial class ImageEditorPage : InjectablePage
    {
        /// <summary>
        /// Each cancellation check sits after an await, so a cancelled load stops before the viewer
        /// is shown or the tools and application bar are built.
        /// </summary>
        private async Task InitializeEditingPageAsync(CancellationToken token)
        {
            token.ThrowIfCancellationRequested();

            // The viewer is made visible only after this refresh, so it never shows an image that
            // is still loading.
            await ViewModel.Refresh(ImageViewer, blockSize: 600);
            
            token.ThrowIfCancellationRequested();
            
            ImageViewer.Visibility = System.Windows.Visibility.Visible;
            // Must precede the filter preparer and tool setup below, which run against the viewer
            // once its context is set.
            ImageViewer.Ctx = Ctx;

            InitializeFilterPreparer();

            Ctx.MainViewModel.SetClickedThumbIndex();
            
            InitializePageComponents();
        }

        private void InitializePageComponents()
        {
            ApplicationBar = AppBarController.InitializeApplicationBar(AppBarButtonOnClick, AppBarMenuItemOnClick);

            InitializeTools();
        }

        /// <summary>
        /// Async void: exceptions thrown by the initialization are caught here, because nothing
        /// awaits this method.
        /// </summary>
        protected override async void OnNavigatedTo(NavigationEventArgs e)
        {
            // When special navigation handling claims the event, the base handler and all page
            // initialization are skipped.
            if (DoSpecialNavigationHandling(e))
            {
                return;
            }

            base.OnNavigatedTo(e);

            using (ToolkitTraceAgent.Watch(COMPONENT_TYPE))
            {
                using (ViewModel.InitializationTrace.Watch(VmTrace.Components.Others.ImageEditorPage.LOG_MESSAGE))
                {
                    try
                    {
                        await InitializeEditingPageAsync(CancellationToken.None);
                    }
                    catch (Exception ex)
                    {
                        HandleInitializationError(ex);
                    }
                }
            }

            // The depth-of-field hint runs even when initialization failed, and only while the
            // "dofFTU" key is absent; ShowDofFtu writes that key, so the hint is shown once per
            // install.
            if (!AppSettings.Contains("dofFTU"))
            {
                ShowDofFtu();
            }
        }

        private void RefreshView()
        {
            // During a module switch _closingReframe is true, so the reframe module is not
            // reactivated while its panel is hiding.
            if (ViewModel.ActiveModule == ModuleId.Spv && !_closingReframe)
            {
                ReframeToolsControl.ActivateSpvModule(DrawingSurfaceBackground);
            }
            else if (!_isProcessingSelection)
            {
                // Outside a module switch, colour pop and red-eye refresh their own controls after
                // the image so the overlays match the new pipeline output.
                switch (ViewModel.ActiveModule)
                {
                    case ModuleId.ColorPop:
                        RefreshImage();
                        ColorPopToolsControl.Refresh();
                        break;

                    case ModuleId.RedEye:
                        RefreshImage();
                        RedEyeControl.Refresh();
                        break;
                    default:
                        RefreshImage();
                        break;
                }
            }
            else if (!_closingReframe)
            {
                RefreshImage();
            }
        }

        private void RefreshImage()
        {
            // The orientation is applied to the viewer before the pipeline redraws, so the image
            // is rendered for the page's current orientation.
            ImageViewer.SetOrientationNow(Orientation);
            ViewModel.RefreshFiltersPipelineImage();
        }


        private void ShowErrorDialogAndExitEditing(Action<AsyncCallback> dialogAction)
        {
            // The dialog callback may arrive off the UI thread, so navigation is marshalled back
            // through the dispatcher.
            dialogAction(r => Dispatcher.BeginInvoke((Action) NavigateBackOrTerminate));
        }

        private void HideFtu()
        {
            // Dismissing the save hint also leaves the page, because that hint is only shown after
            // a copy has been saved.
            if (_isSaveFtuVisible)
            {
                HideSavingFtu();
                NavigateBackOrTerminate();
            }
            else
            {
                HideDofFtu();
            }
        }

        private Task HandleClosingModuleAsync(ModuleClosingMode mode)
        {
            return HandleClosingModuleAsync(mode, CancellationToken.None);
        }

        /// <summary>
        /// Saving adds the active module's result to the view model before restoring; cancelling
        /// discards mask edits first, and both paths end by restoring the last saved module.
        /// </summary>
        private async Task HandleClosingModuleAsync(ModuleClosingMode mode, CancellationToken token)
        {
            if (mode == ModuleClosingMode.Saving)
            {
                var activeModule = await CreateModule(ViewModel.ActiveModule);
                ViewModel.AddModule(activeModule);
                await RestoreLastSavedModuleAsync(token);
            }
            else
            {
                ResetMaskEdits();
                await RestoreLastSavedModuleAsync(token);
            }
        }

        private async Task HideToolOrModule()
        {
            // A reframe control in edit mode only leaves edit mode and stays open; any other open
            // tool panel is hidden and the bottom panel is toggled back.
            if (_currentModule is ReframeToolsControl && ((ReframeToolsControl)_currentModule).IsInEditMode)
            {
                await ((ReframeToolsControl)_currentModule).HideEditModuleAsync();
            }
            else if (_currentModule != null)
            {
                await _currentModule.HideWithAnimationAsync(HidingMode.BackToModule);

                ToggleBottomPanel();
            }
            else
            {
                await HideCurrentModule();
            }
        }

        /// <summary>
        /// Back is always cancelled here; the page decides itself whether to close a hint, close a
        /// module or leave.
        /// </summary>
        protected override async void OnBackKeyPress(CancelEventArgs e)
        {
            e.Cancel = true;

            // HideFtu runs on a pool thread through StartNew, while HideToolOrModule runs on the
            // calling thread.
            var hideTask = IsFtuVisible ? Task.Factory.StartNew(HideFtu) : HideToolOrModule();

            // ContinueWith with an async lambda completes once the lambda reaches its first await,
            // so the steps after that are not awaited by this handler.
            await hideTask.ContinueWith(async t =>
            {
                switch (ViewModel.ActiveModule)
                {
                    // With no active module nothing more happens after hiding, so back navigation
                    // and module closing are skipped.
                    case ModuleId.Unknown:
                        return;
                    case ModuleId.Spv:
                        await HideSelectedModuleAsync();
                        break;
                    default:
                        await HideSelectedModuleAsync();
                        break;
                }

                // Clearing the tool name and tearing down reframing must happen after the selected
                // module is hidden and before its edits are discarded.
                ProcessBackNavigation();
                
                // Back always leaves a module as a cancel: mask edits are reset and the last saved
                // module is restored.
                await HandleClosingModuleAsync(ModuleClosingMode.Cancel);
            });
        }

        private void ProcessBackNavigation()
        {
            ViewModel.ClearToolName();

            if (IsFtuVisible)
            {
                HideFtu();
            }
            else
            {
                if (ViewModel.ActiveModule == ModuleId.Spv)
                {
                    ReframeToolsControl.DeInitSpv();
                }
            }
        }

        protected override async void OnNavigatedFrom(NavigationEventArgs e)
        {
            // A visible hint is removed before teardown, because the save hint also sets
            // orientations and can navigate.
            if (IsFtuVisible)
            {
                HideFtu();
            }

            base.OnNavigatedFrom(e);
            await ViewModel.ClearAll();
            
            ViewModel.ClosePageCleanUp();

            // Forces collection after ClearAll and cleanup, so the memory of the released image is
            // reclaimed before the next page loads.
            GC.Collect();
        }

        private void OnSaveConfirmation(IAsyncResult result)
        {
            // A null result means the box closed without a choice, and then nothing happens.
            var choice = SystemDialogs.EndShowMessageBox(result);
            if (choice.HasValue)
            {
                // The box reports on its own callback, so saving is marshalled to the UI thread.
                Dispatcher.BeginInvoke(async () =>
                {
                    switch (choice.Value)
                    {
                        case MessageBoxResult.OK:
                            await SaveAfterDialogConfirmationAsync(CancellationToken.None);
                            break;
                        case MessageBoxResult.Cancel:
                            break;
                        default:
                            // Only OK and Cancel are expected from this box; any other result
                            // throws inside the dispatched action.
                            throw new ArgumentOutOfRangeException();
                    }
                });
            }
        }

        private async Task SaveAfterDialogConfirmationAsync(CancellationToken token)
        {
            await DeactivateActiveModuleBeforeSaving(token);
            // Back-key saves always write a copy.
            Ctx.MainViewModel.Save(SavingMode.Copy, SavingOrigin.BackKey);
        }

        private void NavigateBackOrTerminate()
        {
            // The viewer module is deactivated before either navigating back or exiting.
            DeactivateImageViewerModule();
            // With history, the container scope is reset and the page goes back; as the last page,
            // the scope is disposed and the app terminates.
            if (NavigationService.CanGoBack)
            {
                ((IContainerProvider)Application.Current).Container.ResetLifetimeScope();
                NavigationService.GoBack();
            }
            else
            {
                ((IContainerProvider)Application.Current).Container.DisposeLifetimeScope();
                Application.Current.Terminate();
            }
        }

        private async Task CloseModuleAsync(ModuleId module, HidingMode mode, CancellationToken cancellationToken)
        {
            if (module == ModuleId.Spv)
            {
                await CloseReframingAsync(cancellationToken);
            }
            else
            {
                if (_currentModule != null)
                {
                    await _currentModule.HideWithAnimationAsync(mode);
                }

                // Gestures turned off by a tool such as red-eye are turned back on when that
                // module closes.
                if (ImageViewer.Gesture.IsDisabled)
                {
                    ImageViewer.Gesture.EnableGesture(true);
                }
            }
        }

        private async Task CloseReframingAsync(CancellationToken token)
        {
            // The reframe panel hides and tears down before the image is redrawn, so the redraw
            // uses the final frame.
            await ReframeToolsControl.HideWithAnimationAsync(HidingMode.SaveAndContinue);
            ReframeToolsControl.DeInitSpv();
            SystemTray.ProgressIndicator.IsVisible = true;

            await ViewModel.RedrawImage();
            
            // Checked after the redraw, so a cancelled close leaves manipulation and chrome
            // handlers as they were.
            token.ThrowIfCancellationRequested();
            ImageViewer.ManipulationsEnabled = true;
            ImageViewer.Visibility = System.Windows.Visibility.Visible;
            DeactivateSpvControl();
        }

        private void DeactivateSpvControl()
        {
            // Unsubscribes the chrome handlers, so repeated activations never stack duplicate
            // handlers.
            ImageViewer.ManipulationDelta -= HideChromeOnManipulation;
            ImageViewer.ManipulationCompleted -= ShowChromeOnManipulationCompleted;
            ReframeToolsControl.DeInitSpv();
        }

        private void EnableZoom()
        {
            ImageViewer.ZoomingEnabled = true;
            ImageViewer.EnableDoubleTapToZoom = true;
        }

        private void ResetMaskEdits()
        {
            ViewModel.ResetRedEyeAreas();
            ViewModel.ResetBlur();
            ViewModel.ResetDepthOfField();
            ViewModel.ResetRedEye();
            ColorPopToolsControl.ResetColorPop();
        }

        private async Task ChangeModuleAsync(ModuleId selectedModule, CancellationToken token)
        {
            Tracer("ImageEditorPage", "ChangeModuleAsync", selectedModule.ToString());
            DelayAppBarActionIfNeeded();

            // The current panel is fully hidden before the next is shown, so two tool panels are
            // never active together.
            await HideCurrentModule();

            if (_currentModule != null)
            {
                token.ThrowIfCancellationRequested();
            }

            await ShowSelectedToolPanel(selectedModule, token);
        }

        private async Task HideToolPanelAsync(HidingMode mode)
        {
            if (_currentModule != null)
            {
                await _currentModule.HideWithAnimationAsync(mode);
            }
        }

        private async Task ShowSelectedToolPanel(ModuleId selectedModule, CancellationToken token)
        {
            switch (selectedModule)
            {
                case ModuleId.ColorPop:
                    await ShowColorpopModuleAsync(token);
                    break;

                case ModuleId.Blur:
                    ShowBlurModule();
                    break;

                case ModuleId.Spv:
                    ShowSpvModule(selectedModule);
                    break;

                case ModuleId.RedEye:
                    await ShowRedEyeModuleAsync(token);
                    break;
                case ModuleId.Dof:
                    await ShowDepthOfFieldModuleAsync(token);
                    break;
            }
            // Blur is the only module that skips this toggle; depth of field also toggles inside
            // its dispatched action, so it toggles twice.
            if (selectedModule != ModuleId.Blur)
            {
                ToggleBottomPanel();
            }
        }

        private async Task ShowRedEyeModuleAsync(CancellationToken token)
        {
            _currentModule = RedEyeControl;
            
            // Taps must reach the red-eye control, so viewer gestures are disabled until the
            // module closes.
            ImageViewer.Gesture.EnableGesture(false);

            RotateAndLockOrientation();
            
            await RedEyeControl.ActivateAsync();
        }

        private async Task ShowDepthOfFieldModuleAsync(CancellationToken token)
        {
            ImageViewer.ZoomingEnabled = false;
                        

            // The control is built on a pool thread only when none exists yet; the view-model
            // changes that follow are marshalled to the UI thread.
            await Task.Factory.StartNew(() =>
            {
                // Reuses an existing depth control; the dispatched code assigns only a newly
                // created one.
                var depthOfFieldEditingControl = (ViewModel.DepthControl == null) ? CreateDepthOfFieldEditingControl() : null;
                
                    // Not awaited: the outer task completes before the module is entered.
                    Dispatcher.BeginInvoke(async () =>
                    {
                        GoToDof();

                        if (depthOfFieldEditingControl != null)
                        {
                            ViewModel.DepthControl = depthOfFieldEditingControl;
                        }
                        await ViewModel.EnterDepthOfField();
                        ToggleBottomPanel();
                    });
            });
        }
        private async Task ShowColorpopModuleAsync(CancellationToken token){

            LockOrientation();
            Tracer("ImageEditorPage", "ShowSelectedToolPanel", ModuleId.ColorPop.ToString());
            _currentModule = ColorPopToolsControl;
            ColorPopToolsControl.Activate();
            EnableZoom();


        }
        private void ShowBlurModule()
        {
            
            _currentModule = BlurToolsControl;
            DisableZooming();

            RotateAndLockOrientation();

            BlurToolsControl.Activate();
            BlurAreaControl.Activate();
        }

        private void DisableZooming()
        {
            ImageViewer.ResetZoom();
            ImageViewer.EnableDoubleTapToZoom = false;
            ImageViewer.ZoomingEnabled = false;
        }

        private DepthOfFieldEditingControl CreateDepthOfFieldEditingControl()
        {
            // Inserted at index 1 so it sits above the first background child and below later
            // overlays such as the hints.
            var depthOfFieldEditingControl = new DepthOfFieldEditingControl() { RenderTransformOrigin = new System.Windows.Point(0, 0.5) };
            depthOfFieldEditingControl.ChangeOrientation(Orientation);
            // This subscription must be undone in RemoveEditingControl, or the page keeps the
            // control alive.
            OrientationChanged += depthOfFieldEditingControl.OnOrientationChanged;
            DrawingSurfaceBackground.Children.Insert(1, depthOfFieldEditingControl);
            return depthOfFieldEditingControl;
        }
        
        private void RemoveEditingControl(DepthOfFieldEditingControl editingControl)
        {
            OrientationChanged -= editingControl.OnOrientationChanged;
            DrawingSurfaceBackground.Children.Remove(editingControl);
        }

        private void RotateAndLockOrientation()
        {
            // Forces the opposite of the photo's orientation, for example a landscape page for a
            // portrait photo.
            SupportedOrientations = Ctx.Photo.Orientation == ImageOrientation.Portrait ? SupportedPageOrientation.Landscape : SupportedPageOrientation.Portrait;
        }

        private void UnlockOrientation()
        {
            SupportedOrientations = SupportedPageOrientation.PortraitOrLandscape;
        }

        private void LockOrientation()
        {
            // Pins the page to its current family, portrait or landscape, so a colour pop session
            // never rotates.
            switch (Orientation)
            {
                case PageOrientation.Portrait:
                case PageOrientation.PortraitUp:
                case PageOrientation.PortraitDown:
                    SupportedOrientations = SupportedPageOrientation.Portrait;
                    break;
                case PageOrientation.Landscape:
                case PageOrientation.LandscapeLeft:
                case PageOrientation.LandscapeRight:
                    SupportedOrientations = SupportedPageOrientation.Landscape;
                    break;
            }
        }

        private async void AppBarButtonOnClick(object sender, EventArgs eventArgs)
        {
            var appBarButton = (ApplicationBarIconButton)sender;

            // Buttons are matched by position; reordering buttons in the controller changes which
            // action runs.
            var index = ApplicationBar.Buttons.IndexOf(appBarButton);

            switch (index)
            {
                case 0:
                    if (_currentModule != null)
                    {
                        await _currentModule.AcceptChangesAsync();
                    }
                    // The preview updates even when no module is open.
                    await ViewModel.UpdatePreview();
                    break;
                case 1:
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        private async Task HandleModuleSelection(ModuleId moduleId, CancellationToken token)
        {
            ViewModel.ResetToolNameLocation();
            AppBarController.UpdateResetIconToolName(moduleId);
            // While true, RefreshView does only a plain refresh and skips module-specific
            // refreshes.
            _isProcessingSelection = true;
            if (_currentModule != null)
            {
                // _closingReframe brackets the hide so that refreshes during it never reactivate
                // reframing.
                _closingReframe = true;
                await _currentModule.HideWithAnimationAsync(HidingMode.SaveAndContinue);
                _closingReframe = false;
            }

            await ChangeModuleAsync(moduleId, token);
            await ViewModel.EnterActiveModule(true);

            await ViewModel.SavePreview();

            _isProcessingSelection = false;

            // Re-enabled only after selection completes; an exception before this leaves the flag
            // set and the bar unchanged.
            AppBarController.SetIsEnabledForAllApplicationBarItems(true, true);
        }

        private void DelayAppBarActionIfNeeded()
        {
            if (ViewModel.ActiveModule == ModuleId.Spv && AppBarController.IsMenuVisible)
            {
                // need to wait for the animation of the application bar: we do not get a event when animation completes 
                Thread.Sleep(150);
            }
        }
        private async void AppBarMenuItemOnClick(object sender, EventArgs eventArgs)
        {
            var applicationBarMenuItem = (ApplicationBarMenuItem)sender;

            var menuIndex = ApplicationBar.MenuItems.IndexOf(applicationBarMenuItem);

            await HandleMenuItemPress(menuIndex, CancellationToken.None);
        }


        private Task HandleMenuItemPress(int menuIndex, CancellationToken token)
        {
            // Menu items are matched by position, so the order here must match the order of menu
            // items the controller creates.
            switch (menuIndex)
            {
                case 0:

                    return HandleModuleSelection(ModuleId.Dof, token);
                case 1:

                    return HandleModuleSelection(ModuleId.ColorPop, token);
                case 2:
                    return HandleModuleSelection(ModuleId.RedEye, token);
                case 3:
                    return HandleSaveAsync(token);
                case 4:
                    return HandleSaveCopyAsync(token);
                case 5:
                    return RevertToOriginalAsync();
                case 6:
                    return OpenAboutPage();
                default:
                    throw new ArgumentOutOfRangeException("menuIndex");
            }
        }

        private Task OpenAboutPage()
        {
            // Navigation to the about page is deferred to a timer tick rather than done from
            // inside the menu click.
            _aboutPageTimer.Tick += AboutPageTimerOnTick;
            _aboutPageTimer.Start();
            return Task.FromResult(0);
        }

        private async Task RevertToOriginalAsync()
        {
            // Mask edits are cleared before the revert, so no tool state survives onto the
            // original image.
            ResetMaskEdits();
            ViewModel.ApplyRevert();

            await HideCurrentModule();
        }

        private async Task ResetReframe()
        {
            ReframeToolsControl.ResetReframing();
            await ViewModel.RedrawImage();
            

            // Empties the module history so that undo cannot bring back frames from before the
            // reset.
            while (ViewModel.ModuleMemento.CanUndo)
            {
                ViewModel.ModuleMemento.Undo();
            }
        }

        private async Task HandleSaveAsync(CancellationToken token)
        {
            await DeactivateActiveModuleBeforeSaving(token);

            // Deactivating the module can take a while; cancellation is checked before the preview
            // and the save.
            token.ThrowIfCancellationRequested();

            await ViewModel.SavePreview();

            await SaveAsync(SavingMode.Overwrite, SavingOrigin.MenuItem, token);
        }

        private async Task HandleSaveCopyAsync(CancellationToken token)
        {
            await DeactivateActiveModuleBeforeSaving(token);

            token.ThrowIfCancellationRequested();

            await ViewModel.SavePreview();

            await SaveAsync(SavingMode.Copy, SavingOrigin.MenuItem, token);
        }

        private void ShowSaveFtu()
        {
            _isSaveFtuVisible = true;
            AppBarController.SetIsEnabledForAllApplicationBarItems(false);
            SupportedOrientations = SupportedPageOrientation.Portrait;
            var ftu = new FtuSave
            {
                OnOkBtnClick = OnFirstTimeSaveOkClick,
                Visibility = System.Windows.Visibility.Visible
            };
            DrawingSurfaceBackground.Children.Add(ftu);
            // Add throws if the key already exists; callers show this only when "saveFTU" is
            // absent.
            AppSettings.Add("saveFTU", "true");
            AppSettings.Save();
        }

        private void ShowDofFtu()
        {
            AppBarController.SetIsEnabledForAllApplicationBarItems(false);
            SupportedOrientations = SupportedPageOrientation.Portrait;
            var ftu = new FtuDof(_aspectRatio == AspectRatio.AspectRatio16x9)
            {
                OnOkBtnClick = OnFirstTimeDofOkBtnClick,
                Visibility = System.Windows.Visibility.Visible
            };
            DrawingSurfaceBackground.Children.Add(ftu);
            _isDofFtuVisible = true;
            AppSettings.Add("dofFTU", "true");
            AppSettings.Save();
        }

        private async void OnFirstTimeDofOkBtnClick()
        {
            await OnFirstTimeDofOkAsync(CancellationToken.None);
        }

        private void HideDofFtu()
        {
            AppBarController.SetIsEnabledForAllApplicationBarItems(true);
            // Assumes the hint is the last child; if something was added after it, the cast yields
            // null and only the flag is cleared.
            var ftu = DrawingSurfaceBackground.Children.Last() as FtuDof;
            if (ftu != null)
            {
                ftu.OnOkBtnClick = null;
                ftu.Visibility = System.Windows.Visibility.Collapsed;
                DrawingSurfaceBackground.Children.Remove(ftu);
            }
            _isDofFtuVisible = false;
        }

        private void OnFirstTimeSaveOkClick()
        {
            HideSavingFtu();
            NavigateBackOrTerminate();
        }

        private void HideSavingFtu()
        {
            SupportedOrientations = SupportedPageOrientation.PortraitOrLandscape;
            var ftu = DrawingSurfaceBackground.Children.Last() as FtuSave;
            if (ftu != null)
            {
                ftu.OnOkBtnClick = null;
                ftu.Visibility = System.Windows.Visibility.Collapsed;
                DrawingSurfaceBackground.Children.Remove(ftu);
            }
            _isSaveFtuVisible = false;
        }

        protected override void OnOrientationChanged(OrientationChangedEventArgs e)
        {
            // While reframing is active the viewer's orientation is left unchanged.
            if (ImageViewer != null && !ViewModel.IsSpvModuleActive)
            {
                ImageViewer.SetOrientation(e.Orientation);
            }
            ViewModel.SetAppPageOrientation(Orientation);
            base.OnOrientationChanged(e);
        }

        private void AboutPageTimerOnTick(object sender, EventArgs e)
        {
            _aboutPageTimer.Stop();
            // Unsubscribed on the first tick so that each menu press navigates once.
            _aboutPageTimer.Tick -= AboutPageTimerOnTick;
            NavigationService.Navigate(new Uri("/Views/AboutPage.xaml", UriKind.Relative));
        }

        private async Task SaveAsync(SavingMode savingMode, SavingOrigin origin, CancellationToken token)
        {
            // Handle-save paths already deactivated; a second call runs only if a module is still
            // active.
            await DeactivateActiveModuleBeforeSaving(token);

            Task saving = null;
            switch (savingMode)
            {
                case SavingMode.Copy:
                case SavingMode.Overwrite:
                    saving = ViewModel.Save(savingMode, origin);
                    break;

                default:
                    throw new ArgumentOutOfRangeException("savingMode");
            }

            // The continuation runs whether the save succeeded or failed, and it can run off the
            // UI thread.
            await saving.ContinueWith(t =>
            {
                 FinalizeSaving(savingMode, origin);
            });
        }

        private void LogSaveAction(SavingMode savingMode, SavingOrigin origin)
        {
            ViewModel.LogSaveActionToNac(origin.ToString(), savingMode.ToString());
        }

        private void FinalizeSaving(SavingMode savingMode, SavingOrigin origin)
        {
            LogSaveAction(savingMode, origin);
            switch (savingMode)
            {
                case SavingMode.Copy:
                    // The first saved copy shows the save hint, whose OK button then leaves the
                    // page; later copies leave at once.
                    if (!AppSettings.Contains("saveFTU"))
                    {
                        ShowSaveFtu();
                    }
                    else
                    {
                        NavigateBackOrTerminate();
                    }
                    break;

                case SavingMode.Overwrite:
                    // An overwrite from the menu keeps the user in the editor.
                    if (origin == SavingOrigin.BackKey)
                    {
                        NavigateBackOrTerminate();
                    }
                    break;
            }
        }

        private async Task DeactivateActiveModuleBeforeSaving(CancellationToken token)
        {
            // With no active module there is nothing to commit, so saving goes on with the current
            // state.
            if (ViewModel.ActiveModule != ModuleId.Unknown)
            {
                await HandleClosingModuleAsync(ModuleClosingMode.Saving, token);
            }
        }
    }
}
