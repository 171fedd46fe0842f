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
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using System.Windows.Threading;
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

        private void InitializePageComponents()
        {
            ApplicationBar = AppBarController.InitializeApplicationBar(ModeSelectionButtonClick, ApplicationBar_MenuItemClick);

            InitializeTools();
        }

        private void RefreshView()
        {
            // During a module switch _closingReframe is true, so the reframe module is not
            // reactivated while its panel is hiding.
            if (ViewModel.ActiveModule == ModuleId.Reframe && !_closingReframe)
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

        private void ProcessBackNavigation()
        {
            ViewModel.ClearToolName();

            if (IsFtuVisible)
            {
                HideFtu();
            }
            else
            {
                if (ViewModel.ActiveModule == ModuleId.Reframe)
                {
                    ReframeToolsControl.DeInitSpv();
                }
            }
        }

        private async Task SaveAfterDialogConfirmationAsync(CancellationToken token)
        {
            await DeactivateActiveModuleBeforeSaving(token);
            // Back-key saves always write a copy.
            await SaveAsync(SavingMode.SaveAsCopy, SavingOrigin.FromDialog, token);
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
            SupportedOrientations = ViewModel.Ctx.Photo.Orientation == ImageOrientation.Portrait ? SupportedPageOrientation.Landscape : SupportedPageOrientation.Portrait;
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

        private void DelayAppBarActionIfNeeded()
        {
            if (ViewModel.ActiveModule == ModuleId.Reframe && AppBarController.IsMenuVisible)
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

                    return OpenModuleAsync(ModuleId.DepthOfField, token);
                case 1:

                    return OpenModuleAsync(ModuleId.ColorPop, token);
                case 2:
                    return OpenModuleAsync(ModuleId.RedEye, token);
                case 3:
                    return HandleSaveAsync(token);
                case 4:
                    return HandleSaveCopyAsync(token);
                case 5:
                    return SwitchToMainModuleAsync((ApplicationBarMenuItem)ApplicationBar.MenuItems[menuIndex]);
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

        private async Task HandleSaveAsync(CancellationToken token)
        {
            await DeactivateActiveModuleBeforeSaving(token);

            // Deactivating the module can take a while; cancellation is checked before the preview
            // and the save.
            token.ThrowIfCancellationRequested();

            await SaveAsync(SavingMode.Replace, SavingOrigin.FromMenu, token);
        }

        private async Task HandleSaveCopyAsync(CancellationToken token)
        {
            await DeactivateActiveModuleBeforeSaving(token);

            token.ThrowIfCancellationRequested();

            await SaveAsync(SavingMode.SaveAsCopy, SavingOrigin.FromMenu, token);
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
            CloseDofFtu();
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

        private void LogSaveAction(SavingMode savingMode, SavingOrigin origin)
        {
            ViewModel.LogSaveActionToNac(origin.ToString(), savingMode.ToString());
        }

        private void FinalizeSaving(SavingMode savingMode, SavingOrigin origin)
        {
            LogSaveAction(savingMode, origin);
            switch (savingMode)
            {
                case SavingMode.SaveAsCopy:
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

                case SavingMode.Replace:
                    // An overwrite from the menu keeps the user in the editor.
                    if (origin == SavingOrigin.FromDialog)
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
            if (ViewModel.ActiveModule != ModuleId.Undefined)
            {
                await HandleClosingModuleAsync(ModuleClosingMode.UnsetAllButtons, token);
            }
        }
    }
}
