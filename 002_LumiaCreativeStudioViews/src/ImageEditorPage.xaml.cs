using Microsoft.Phone.Controls;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Lumia.CreativeStudio.Components;
using Lumia.CreativeStudio.Components.Controls;
using Lumia.CreativeStudio.FiltersPipeline;
using Lumia.CreativeStudio.L10n;
using Lumia.CreativeStudio.Model;
using Lumia.CreativeStudio.Model.Contracts;
using Lumia.CreativeStudio.ViewModel;
using Lumia.CreativeStudio.ViewModel.IoC;
using Microsoft.Xna.Framework.Media;

using Lumia.ImageViewer;




namespace Lumia.CreativeStudio.Views
{
    public partial class ImageEditorPage : InjectablePage
    {
        #region Constants

        /// <summary>
        /// These indices are the positions passed back in NavigateBackArgs after tombstoning.
        /// GetModule maps them to modules, so changing a value changes which tool is restored.
        /// </summary>
        private const int MenuIndexDepthOfField = 0;
        private const int MenuIndexColorPop = 1;
        private const int MenuIndexRedEye = 2;
        private const int MenuIndexSave = 3;
        private const int MenuIndexSaveCopy = 4;
        private const int MenuIndexRevert = 5;
        private const int MenuIndexAbout = 6;
        private const string SavedFromMenu = "SavedFromMenu";
        private const string SavedFromDialog = "SavedFromDialog";

        #endregion Constants

        #region Private members

        private readonly System.Windows.Threading.DispatcherTimer _imageViewerTapTimer;
        private readonly System.Windows.Threading.DispatcherTimer _aboutPageTimer;   
        private readonly AspectRatio _aspectRatio;

        private CancellationTokenSource _cancellationTokenSource;
        private ControlBase _currentModule;
        private HoldRecognizer _holdRecognizer;
        /// <summary>
        /// This field is set and read only by the image viewer double-tap handling.
        /// </summary>
        private System.Windows.Point _tapDisplayPosition;       // Used in ImageViewer.DoubleTap ONLY!
        private System.Windows.Point _tapDrawingSurfacePosition;          // Used in ImageViewer.DoubleTap ONLY!
        private bool _isDofFtuVisible;
        private bool _isPageLoaded;
        private bool _isChromeVisibilitySetWithTap;
        private bool _isSaveFtuVisible ;
        private bool _isProcessingChromeVisibility;
        private bool _imageViewerIsRendering;
        private bool _isProcessingSelection;
        private bool _closingReframe;

        internal DrawingSurfaceBackgroundGrid DrawingSurfaceBackground;
        internal ImageViewerControl ImageViewer;
        internal FloatingTextControl FloatingTextControl;

        #endregion Private members

        public ImageEditorPage()
        {
            InitializeComponent();

            DataContext = ViewModel;

            // Orientation is set on the view model here and again on each navigation in
            // ProcessNewNavigation, because the page can be revisited in a different orientation.
            ViewModel.SetAppPageOrientation(Orientation);

            IsBusyViewModel.SetDispatcher(Dispatcher);

            // Set up image aspect ratio
            var width = Application.Current.Host.Content.ActualWidth;
            var height = Application.Current.Host.Content.ActualHeight;
            // The aspect ratio comes from the host content size when the page is built, and it is
            // never recomputed. Later orientation changes do not update _aspectRatio.
            _aspectRatio = AspectRatioHelper.GetAspectRatio(width, height);

            // About timer..
            _aboutPageTimer = new System.Windows.Threading.DispatcherTimer { Interval = TimeSpan.FromMilliseconds(200) };

            // Imageviewertap timer...
            _imageViewerTapTimer = new System.Windows.Threading.DispatcherTimer { Interval = TimeSpan.FromMilliseconds(150) };

            // by default chrome visibility is not set with a tap
            _isChromeVisibilitySetWithTap = false;
        }

        #region Event handlers

        private async Task ProcessNewNavigation()
        {
            ViewModel.SetAppPageOrientation(Orientation);
            // The token is read on both branches before any await; the back key cancels it.
            _cancellationTokenSource = new CancellationTokenSource();
            IsBusyViewModel.StartIsBusy(IsBusyMode.TopUntilStopped);

            try
            {
                if (NavigationContext.QueryString.ContainsKey(QueryString.FromTombstone))
                {
                    await CreateContextFromTombstoneAsync(_cancellationTokenSource.Token);
                }
                else
                {
                    await CreateContextFromQueryParameterAsync(_cancellationTokenSource.Token);
                }

                await InitializePageAsync(_cancellationTokenSource.Token);
                _isPageLoaded = true;
            }
            catch (OperationCanceledException)
            {
                // Ignore exception
            }
            catch (Exception exception)
            {
                // When Unknown error occured
                ViewModel.LogExceptions("ImageEditorPage", exception.Message);
            }

            // Ends the busy state and enables the application bar once the page is loaded.
            IsBusyViewModel.StopIsBusy();
        }

        private async Task CreateContextFromTombstoneAsync(CancellationToken token)
        {
            // Editing context has been already serialized, deserialize it.
            // Sequence of Stream read doesn't make sense, so don't run them parallel.
            MainViewModel.RecoverFromTombstone();
            await ViewModel.ContextFactory.CreateContextAsync(token);
            ViewModel.LoadAdjustmentsFromAppSettings();

            // Get the queryString set of the base page
            var argQueryString = (NavigationContext.QueryString.ContainsKey(QueryString.NavigateBackArgs))
                            ? NavigationContext.QueryString[QueryString.NavigateBackArgs]
                            : null;

            // If we have valid queryString check for the module
            int arg;
            // A missing NavigateBackArgs gives null, which TryParse rejects. In that case no
            // module is reactivated and only the deserialized context is restored.
            if (int.TryParse(argQueryString, out arg))
            {
                var module = GetModule(arg);
                if (module == ModuleId.Reframe)
                {
                    // Enable preview
                    await PrepareImage(token);

                    // Reactivate reframe
                    ActivateSpvModule();
                }
            }
        }

        private Task CreateContextFromQueryParameterAsync(CancellationToken token)
        {
            // This can be opened with three ways:
            // 1) Lumia creative suite opening an image for editing
            // 2) From camera using deel link after image capture
            // 3) From file explorer etc, file path as FilePath

            string querystring;
            // The mode is None unless a "Type" key is present. LoadPictureFromQueryParameters
            // receives a null querystring in that case.
            QueryStringMode mode = CheckQueryDictionary(NavigationContext.QueryString, out querystring);
            ViewModel.LoadPictureFromQueryParameters(mode, querystring);

            // Create editing context
            return CreateEditingContextAsync(token);
        }

        private Task CreateEditingContextAsync(CancellationToken token)
        {
            // Checking the token before starting means no context creation begins after a
            // cancellation. The OperationCanceledException is caught in ProcessNewNavigation.
            token.ThrowIfCancellationRequested();
            return ViewModel.ContextFactory.CreateContextAsync(token);
        }

        #endregion

        #region Properties

        private IsBusyViewModel IsBusyViewModel { get; set; }

        private MainViewModel ViewModel { get; set; }

        private AppBarController AppBarController { get; set; }

        private ColorPopToolsControl ColorPopToolsControl { get; set; }

        private DepthOfFieldToolsControl DepthOfFieldToolsControl { get; set; }

        private BlurToolsControl BlurToolsControl { get; set; }

        private FilterToolsControl FilterToolsControl { get; set; }

        private AdjustToolsControl AdjustToolsControl { get; set; }

        private ReframeToolsControl ReframeToolsControl { get; set; }

        private RedEyeControl RedEyeControl { get; set; }

        private BlurAreaControl BlurAreaControl { get; set; }
        private DepthOfFieldEditingControl DofEditingControl { get; set; }

        /// <summary>
        /// Detect if the first time use window is present on the screen
        /// </summary>
        private bool IsFtuVisible
        {
            // Either first-use overlay counts, so both flags must be cleared before this returns
            // false.
            get { return _isDofFtuVisible || _isSaveFtuVisible; }
        }

        #endregion






        
        private void RegisterEvents()
        {
            IsBusyViewModel.OnButtonStateChanged += ViewModel_OnButtonStateChanged;

            BlurAreaControl.OnBlurAreaManipulationStarted += HideChromeOnManipulation;
            BlurAreaControl.OnBlurAreaManipulationCompleted += ShowChromeOnManipulationCompleted;
            BlurAreaControl.OnBlurAreaTap += BlurAreaControlOnOnBlurAreaTap;

           

            DepthOfFieldToolsControl.DofMaskEditStateChanged += OnDofEditConfirmStateChanged;
            DepthOfFieldToolsControl.OnDofManipulationCompleted += OnDofManipulationCompleted;
            DepthOfFieldToolsControl.OnDofManipulationStarted += OnDofManipulationStarted;
            DepthOfFieldToolsControl.OnDofTap += OnDepthOfFieldToolsControlTap;
            

            ColorPopToolsControl.OnColorpopManipulationCompleted += OnColorpopManipulationCompleted;
            ColorPopToolsControl.OnColorpopManipulationStarted += OnColorpopManipulationStarted;
            ColorPopToolsControl.OnColorPopConfirmToolStateChanged += OnColorPopColorPopConfirmStateChanged;
            ColorPopToolsControl.OnColorPopToolsControlTap += OnColorPopToolsControlTap;

            // The hold recognizer is created here, not in the constructor. UnregisterEvents
            // disposes it and sets it to null, so each Register/Unregister pair gets a fresh one.
            _holdRecognizer = new HoldRecognizer(ImageViewer);
            _holdRecognizer.HoldRecognized += OnHoldRecognized;

            AdjustToolsControl.AdjustValueSliderVisibility += AdjustToolsControlOnAdjustValueSliderVisibility;
            // The pipeline image is refreshed whenever the root frame is unobscured, for example
            // after a lock screen or a system dialog. This subscription must be removed in
            // UnregisterEvents, because RootFrame outlives the page.
            App.RootFrame.Unobscured += RootFrameOnUnobscured;
            _imageViewerTapTimer.Tick += OnImageViewerTapTimerTick;
        }

        private void RootFrameOnUnobscured(object sender, EventArgs eventArgs)
        {
            ViewModel.RefreshFiltersPipelineImage();
        }

        /// <summary>
        /// This must mirror RegisterEvents. Handlers left on the long-lived controls or on
        /// RootFrame would keep this page alive.
        /// </summary>
        private void UnregisterEvents()
        {
            IsBusyViewModel.OnButtonStateChanged -= ViewModel_OnButtonStateChanged;

            

            BlurAreaControl.OnBlurAreaManipulationStarted -= HideChromeOnManipulation;
            BlurAreaControl.OnBlurAreaManipulationCompleted -= ShowChromeOnManipulationCompleted;

            BlurAreaControl.OnBlurAreaTap -= BlurAreaControlOnOnBlurAreaTap;

            DepthOfFieldToolsControl.DofMaskEditStateChanged -= OnDofEditConfirmStateChanged;
            DepthOfFieldToolsControl.OnDofManipulationCompleted -= OnDofManipulationCompleted;
            DepthOfFieldToolsControl.OnDofManipulationStarted -= OnDofManipulationStarted;
            DepthOfFieldToolsControl.OnDofTap -= OnDepthOfFieldToolsControlTap;

            ColorPopToolsControl.OnColorpopManipulationCompleted -= OnColorpopManipulationCompleted;
            ColorPopToolsControl.OnColorpopManipulationStarted -= OnColorpopManipulationStarted;
            ColorPopToolsControl.OnColorPopConfirmToolStateChanged -= OnColorPopColorPopConfirmStateChanged;
            ColorPopToolsControl.OnColorPopToolsControlTap -= OnColorPopToolsControlTap;

            AppBarController.Cleanup();
            
            AdjustToolsControl.AdjustValueSliderVisibility -= AdjustToolsControlOnAdjustValueSliderVisibility;
            App.RootFrame.Unobscured -= RootFrameOnUnobscured;

            _imageViewerTapTimer.Tick -= OnImageViewerTapTimerTick;

            // The null check makes a repeated unregister skip the hold recognizer, which has
            // already been disposed and set to null.
            if (_holdRecognizer != null)
            {
                _holdRecognizer.HoldRecognized -= OnHoldRecognized;
                FiltersPipeline.Utils.SafeDisposeAndNull(ref _holdRecognizer);
            }
        }

        private async Task CloseImageEditingAsync()
        {
            // Ensuring the previous control reinializations are complete 
            // before uninitializing the connected controls.
           
            using (new StopWatchTracer("CloseImageEditingAsync()"))
            {
                // This is an async void method, so only the part before its first await runs
                // before navigation. The SPV and color pop teardown can still be running after
                // GoBack or the gallery launch has started.
                DeInitializeImageEditingComponentsAsync();

                if (NavigationService.CanGoBack)
                {
                    // GoBack is used only when there is a back stack. Otherwise the gallery is
                    // launched so that the user still has somewhere to go.
                    NavigationService.GoBack();
                }
                else
                {
                    // When on boarding, gallery is not present in back stack.
                    // So go to gallery using main viewmodel. This action also
                    // makes gallery to be in back stack.
                    NavigationService.Navigate(new Uri("/Views/MainPage.xaml", UriKind.Relative));
                }
            }
        }

        private void ActivateImageViewerModule()
        {
            ImageViewer.Grid = DrawingSurfaceBackground;
            ImageViewer.InitRendering();
            ImageViewer.EnableDoubleTapToZoom = true;
            _imageViewerIsRendering = true;
        }

        private void DeactivateImageViewerModule()
        {
            // The guard makes deactivation idempotent, so calling it twice, or before activation,
            // does not call DeInitRendering a second time.
            if (_imageViewerIsRendering)
            {
                ImageViewer.DeInitRendering();
                ImageViewer.Grid = null;
                ImageViewer.EnableDoubleTapToZoom = false;
                _imageViewerIsRendering = false;
            }
        }

        private void ActivateSpvModule()
        {
            // The busy state wraps only the synchronous setup. StopIsBusy runs right after
            // ReframeToolsControl.ActivateSpvModule returns.
            IsBusyViewModel.StartIsBusy(IsBusyMode.TopUntilStopped);
            // These handlers are attached on each call and nothing here detaches them. Calling
            // this again adds a second subscription.
            ImageViewer.ManipulationDelta += HideChromeOnManipulation;
            ImageViewer.ManipulationCompleted += ShowChromeOnManipulationCompleted;

            ReframeToolsControl.ActivateSpvModule(DrawingSurfaceBackground);

            IsBusyViewModel.StopIsBusy();
        }

        private async Task InitializeImageEditingComponentsAsync(CancellationToken token)
        {
            ActivateImageViewerModule();
            await PrepareImage(token);

            // Grab needed references for current context:
            MainViewModel.InitializeFiltersPipeline(ImageViewer);
            await ViewModel.LoadImageToFilterPipeLineAsync(token);
            // The token source is disposed and set to null once the image is prepared. Code that
            // runs after this must not read _cancellationTokenSource.Token.
            FiltersPipeline.Utils.SafeDisposeAndNull(ref _cancellationTokenSource);
        }

        private Task PrepareImage(CancellationToken token)
        {
            var tasks = new[]{
                ViewModel.ShowPreviewAsync(ImageViewer, token),
                ViewModel.ReframeFromMasterFileAsync(token)
            };

            // The preview and the reframe from the master file run at the same time with the same
            // token. The returned task completes only when both are done, and it faults if either
            // one faults.
            return Task.WhenAll(tasks);
        }

        private async void DeInitializeImageEditingComponentsAsync()
        {
            FiltersPipeline.Utils.SafeDisposeAndNull(ref _cancellationTokenSource);

            DeactivateImageViewerModule();

            ReframeToolsControl.DeInitSpv();

            await MainViewModel.ReleaseFiltersPipelineAsync();
        }

        private static ModuleId GetModule(int index)
        {
            // Indices that no case handles, including SaveCopy, Revert, About and any out-of-range
            // value, give ModuleId.Undefined. CreateContextFromTombstoneAsync then reactivates
            // nothing.
            var module = ModuleId.Undefined;
            switch (index)
            {
                case MenuIndexDepthOfField:
                    module = ModuleId.DepthOfField;
                    break;
                case MenuIndexColorPop:
                    module = ModuleId.ColorPop;
                    break;
                case MenuIndexRedEye:
                    module = ModuleId.RedEye;
                    break;
                case MenuIndexSave:
                    module = ModuleId.Reframe;
                    break;
                case MenuIndexSaveCopy:
                case MenuIndexRevert:
                case MenuIndexAbout:
                default:
                    break;
            }

            return module;
        }

        /// <summary>
        /// checks the querystring dictionary to determine how the app was launched.
        /// </summary>
        /// <param name="queryDictionary">The querystring dictionary</param>
        /// <param name="querystring">querystring value</param>
        private QueryStringMode CheckQueryDictionary(IDictionary<string, string> queryDictionary, out string querystring)
        {
            if (queryDictionary == null)
            {
                throw new ArgumentNullException("queryDictionary");
            }
            querystring = null;
            string type = null;
            
            QueryStringMode mode = QueryStringMode.None;

            if (queryDictionary.TryGetValue("Type", out type)) 
            {
                // FileId takes priority over FilePath. When both keys are present, the picture is
                // loaded from the media library.
                if (queryDictionary.TryGetValue("FileId", out querystring)) 
                {
                    mode = QueryStringMode.Id;
                }
                else
                {
                    // If "Type" is present but neither FileId nor FilePath is, the mode is still
                    // ExternalFile and querystring stays null.
                    queryDictionary.TryGetValue("FilePath", out querystring);
                    mode = QueryStringMode.Path;
                }
            }

            // The launch is logged on every call, including when the mode is None. In that case
            // type is null, and the source is logged as "OtherApps".
            ViewModel.Nac.LogUserActivity("ImageEditorPage", "ApplicationLaunchedFromDeeplink", new Dictionary<string, object> { { "Source", GetLaunchSource(type) } });

            return mode;
        }

        private static string GetLaunchSource(string launchParam)
        {
            // Only the exact, case-sensitive value "PhotoLib" is logged as itself. Every other
            // value, including null, is logged as "OtherApps".
            if (launchParam == "PhotoLib")
            {
                return launchParam;
            }

            return "OtherApps";
        }


        private async void OnDepthOfFieldToolsControlTap(object sender, EventArgs e)
        {
            // Once the focus area has been set meaning at least one tap has been done -> delete current ftu
            if (DepthOfFieldToolsControl.IsFocalPointSet && _isDofFtuVisible)
            {
                HideDofFtu();
                _isDofFtuVisible = false;
            }

            // automatically switch back to default view mode when focus area is set (applicaiton bar isn't visible in fullscreen mode)
            DepthOfFieldToolsControl.IsFullScreenMode = false;
        }



        // Fixed parameters to automatically switch back to default view mode when focus area is set (applicaiton 
        // bar isn't visible in fullscreen mode)
        private async void OnColorPopToolsControlTap(object sender, EventArgs e)
        {
            ColorPopToolsControl.IsFullScreenMode = false;
        }

        #region Handle Fullscreen mode

        /// <summary>
        /// Hides application bar on dial manipulation start in fullscreen mode
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        private void OnDofManipulationStarted(object sender, EventArgs eventArgs)
        {
            // A tap that hid the chrome sets _isChromeVisibilitySetWithTap. After that,
            // manipulations no longer show or hide the application bar, so a drag does not undo
            // the tap's choice.
            if (!_isChromeVisibilitySetWithTap)
            {
                ApplicationBar.IsVisible = false;
            }
        }

        /// <summary>
        /// Shows application bar on dial manipulation completion in fullscreen mode
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        private void OnDofManipulationCompleted(object sender, EventArgs eventArgs)
        {
            if (!_isChromeVisibilitySetWithTap)
            {
                ApplicationBar.IsVisible = true;
            }
        }

        /// <summary>
        /// hides application bar on manipulation start in fullscreen mode
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        private void OnColorpopManipulationStarted(object sender, EventArgs eventArgs)
        {
            if (!_isChromeVisibilitySetWithTap)
            {
                ApplicationBar.IsVisible = false;
            }
        }

        /// <summary>
        /// shows application bar on manipulation completion in fullscreen mode
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        private void OnColorpopManipulationCompleted(object sender, EventArgs eventArgs)
        {
            if (!_isChromeVisibilitySetWithTap)
            {
                ApplicationBar.IsVisible = true;
            }
        }

        /// <summary>
        /// Hides Chrome on stylus manipulation
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        private async void HideChromeOnManipulation(object sender, EventArgs eventArgs)
        {
            // The tap flag is checked before hiding, for the same reason: after a tap has hidden
            // the chrome, manipulations leave its visibility alone.
            if (!_isChromeVisibilitySetWithTap)
            {
                await HideChromeAsync(HidingMode.HideWithoutAnimation);
            }
        }

        /// <summary>
        /// Shows chrome on stylus hiding manipulation completed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        private async void ShowChromeOnManipulationCompleted(object sender, EventArgs eventArgs)
        {
            if (!_isChromeVisibilitySetWithTap)
            {
                await ShowChromeAsync();
            }
        }

        /// <summary>
        /// Set the visibility of ApplicationBar, necessary because we need to reinstate it when 
        /// the background app comes back.
        /// </summary>
        /// <param name="visible"></param>
        private void SetApplicationBarVisible(bool visible)
        {
            ApplicationBar.IsVisible = visible;
        }

        /// <summary>
        /// Handles taps on blur area. Tap fades chrome. 
        /// </summary>
        private async void BlurAreaControlOnOnBlurAreaTap(object sender, EventArgs eventArgs)
        {
            await HideChromeAsync(HidingMode.HideWithAnimation);
            // The flag is set only after hiding has finished. A manipulation that starts during
            // the await can therefore still toggle the chrome.
            _isChromeVisibilitySetWithTap = true;
        }

        #endregion

        #region Initialization

        /// <summary>
        /// Initialize all tools
        /// </summary>
        private void InitializeTools()
        {
            // Insertion starts at 1, not 0, so every tool control sits above the element already
            // at position 0 of DrawingSurfaceBackground. The controls are stacked in the order
            // inserted, and each later insert lands above the earlier ones, so
            // ColorPopToolsControl ends up at position 7 and topmost.
            int index = 1;

            // BlurAreaControl 
            BlurAreaControl = new BlurAreaControl
            {
                HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch,
                VerticalAlignment = VerticalAlignment.Stretch
            };
            this.OrientationChanged += BlurAreaControl.OnOrientationChanged;
            DrawingSurfaceBackground.Children.Insert(index++, BlurAreaControl);

            // RedEyeControl
            RedEyeControl = new RedEyeControl
            {
                HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch,
                VerticalAlignment = VerticalAlignment.Stretch,
                Visibility = Visibility.Collapsed
            };

            DrawingSurfaceBackground.Children.Insert(index++, RedEyeControl);

            // ReframeToolsControl at index 3
            ReframeToolsControl = new ReframeToolsControl
            {
                // HorizontalAlignment is set in the property
                // VerticalAlignment is set in the property
                VerticalAlignment = VerticalAlignment.Bottom,
                Visibility = Visibility.Collapsed,
                RenderTransformOrigin = new Point(0.5, 0.5),
                RenderTransform = new CompositeTransform { TranslateY = 1 }    // Initial position 1
            };
            this.OrientationChanged += ReframeToolsControl.OnOrientationChanged;
            DrawingSurfaceBackground.Children.Insert(index++, ReframeToolsControl);

            // AdjustToolsControl at index 4
            AdjustToolsControl = new AdjustToolsControl
            {
                VerticalAlignment = VerticalAlignment.Bottom,
                Visibility = Visibility.Collapsed,
                RenderTransformOrigin = new Point(0.5, 0.5),
                RenderTransform = new CompositeTransform { TranslateY = 1 }    // Initial position 1
            };
            this.OrientationChanged += AdjustToolsControl.OnOrientationChanged;
            DrawingSurfaceBackground.Children.Insert(index++, AdjustToolsControl);
            
            // FilterToolsControl at index 5
            FilterToolsControl = new FilterToolsControl
            {
                VerticalAlignment = VerticalAlignment.Bottom,
                Visibility = Visibility.Collapsed,
                RenderTransformOrigin = new Point(0.5, 0.5),
                RenderTransform = new CompositeTransform { TranslateY = 1 }    // Initial position 1
            };
            this.OrientationChanged += FilterToolsControl.OnOrientationChanged;
            DrawingSurfaceBackground.Children.Insert(index++, FilterToolsControl);
            
            // FocusBlurControl
            BlurToolsControl = new BlurToolsControl
            {
                VerticalAlignment = VerticalAlignment.Bottom,
                Visibility = Visibility.Collapsed,
                RenderTransformOrigin = new Point(0.5, 0.5),
                RenderTransform = new CompositeTransform { TranslateY = 1 }    // Initial position 1
            };
           
            this.OrientationChanged += BlurToolsControl.OnOrientationChanged;
            DrawingSurfaceBackground.Children.Insert(index++, BlurToolsControl);
            
            // DepthOfFieldToolsControl
            DepthOfFieldToolsControl = new DepthOfFieldToolsControl
             {
                 VerticalAlignment = VerticalAlignment.Bottom,
                 Visibility = Visibility.Collapsed,
                 RenderTransformOrigin = new Point(0.5, 0.5),
                 RenderTransform = new CompositeTransform { TranslateY = 1 }    // Initial position 1
             };
            this.OrientationChanged += DepthOfFieldToolsControl.OnOrientationChanged;
            DrawingSurfaceBackground.Children.Insert(index++, DepthOfFieldToolsControl);

            // ColorPopToolsControl
            ColorPopToolsControl = new ColorPopToolsControl
            {
                VerticalAlignment = VerticalAlignment.Bottom,
                Visibility = Visibility.Collapsed,
                RenderTransformOrigin = new Point(0.5, 0.5),
                RenderTransform = new CompositeTransform { TranslateY = 1 }    // Initial position 1
            };
            this.OrientationChanged += ColorPopToolsControl.OnOrientationChanged;
            // The last insert uses index without incrementing it because nothing is inserted after
            // it. Any control added after this line has to use index + 1.
            DrawingSurfaceBackground.Children.Insert(index, ColorPopToolsControl);

            // These calls run only after every control exists and is in the visual tree. Each
            // control then starts with the page's current orientation, because OrientationChanged
            // only reports later changes.
            ReframeToolsControl.SetupOriginRatio();
            BlurAreaControl.ResetBlurArea();
            AdjustToolsControl.ChangeOrientation(Orientation);
            FilterToolsControl.ChangeOrientation(Orientation);
            ReframeToolsControl.ChangeOrientation(Orientation);
            BlurToolsControl.ChangeOrientation(Orientation);
            DepthOfFieldToolsControl.ChangeOrientation(Orientation);
            ColorPopToolsControl.ChangeOrientation(Orientation);
            FloatingTextControl.ChangeOrientation(Orientation);
            BlurAreaControl.ChangeOrientation(Orientation);
        }

        #endregion
    }
}
