using System;
using System.Windows.Input;
using Windows.ApplicationModel.Core;
using Windows.Foundation;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Imaging;
using Lumia.AppTk.Base.MemUtil;
using Lumia.AppTk.Framework.Core;
using Lumia.AppTk.Framework.DependencyInjection;
using Lumia.AppTk.Framework.MVVM;
using Lumia.CameraApp.Telemetry;
using Lumia.MagicEdit.Models;
using Lumia.MagicEdit.Utils;

namespace Lumia.MagicEdit.ViewModels
{
    /// <summary>
    /// Three-capture blend screen: one slider value in [-1, 1] moves from image A through B to
    /// image C.
    /// </summary>
    public class ThreeWayBlendViewModel : NotifyPropertyChangedBase, INavigationAware<NavigatedToContext<ThreeWayBlendViewModel.Arguments>>
    {
        public class Arguments
        {
            public Arguments()
            {
                // Defaults apply only when the caller leaves these fields unset.
                this.BlendValue        = InitialOpacity;
                this.BlendRangeMin     = DefaultBlendRangeMin;
                this.BlendRangeMax     = DefaultBlendRangeMax;
                this.BlendStepSize     = DefaultBlendStepSize;
            }

            public int    ImageAIndex     { get; set; }
            public int    ImageBIndex     { get; set; }
            public int    ImageCIndex     { get; set; }
            public double BlendValue      { get; set; }
            public double BlendRangeMin   { get; set; }
            public double BlendRangeMax   { get; set; }
            public double BlendStepSize   { get; set; }
        };

        /// <summary>
        /// Zero selects image B alone, the middle of the -1..1 range.
        /// </summary>
        private const double InitialOpacity       = 0.0;  // This only impacts in app update situation. Navigation from image strip to preview define proper value 
        private const double DefaultBlendRangeMin = -1.0; // Min blender value to interpolate to image A
        private const double DefaultBlendRangeMax = +1.0; // Max blender value to interpolate to image C
        private const double DefaultBlendStepSize = 0.01;

        private      byte[]                jpegDataA;
        private      byte[]                jpegDataB;
        private      byte[]                jpegDataC;
        private      Rect                  cropRect;
        private      ImageSource           imageA         = new BitmapImage(); // 3 important images
        private      ImageSource           imageB         = new BitmapImage();
        private      ImageSource           imageC         = new BitmapImage();
        private      double                opacity;
        private      double                minValue;
        private      double                maxValue;
        private      double                stepSize;
        private      bool                  isBusy;

        [Import]
        public INavigationManager NavigationManager { get; set; }

        [Import]
        public IImageProvider ImageProvider { get; set; }

        [Import]
        public IImageBlender ImageBlender { get; set; }

        [Import]
        public IImageScaler ImageScaler { get; set; }

        [Import]
        public IFileSaver FileSaver { get; set; }

        public ImageSource ImageA
        {
            get { return imageA; }
            set { SetProperty(ref imageA, value); }
        }

        public ImageSource ImageB
        {
            get { return imageB; }
            set { SetProperty(ref imageB, value); }
        }

        public ImageSource ImageC
        {
            get { return imageC; }
            set { SetProperty(ref imageC, value); }
        }

        public Rect CropRect
        {
            get
            {
                return cropRect;
            }
            set
            {
                SetProperty(ref cropRect, value);
            }
        }

        public double Opacity
        {
            get { return this.opacity; }
            set
            {
                // Checked against the fixed default range, not MinValue/MaxValue, so navigation
                // arguments with a wider range can still throw here.
                if(value < DefaultBlendRangeMin || value > DefaultBlendRangeMax)
                {
                    throw new ArgumentOutOfRangeException("Value must be between -1 and 1");
                }
                SetProperty(ref this.opacity, value);
            }
        }

        public double MinValue
        {
            get { return this.minValue; }
            set { SetProperty(ref this.minValue, value); }
        }
        public double MaxValue
        {
            get { return this.maxValue; }
            set { SetProperty(ref this.maxValue, value); }
        }
        public double StepSize
        {
            get { return this.stepSize; }
            set { SetProperty(ref this.stepSize, value); }
        }

        public bool IsBusy
        {
            get
            {
                return isBusy;
            }
            private set
            {
                SetProperty(ref isBusy, value);
            }
        }

        public ThreeWayBlendViewModel()
        {
            // CanExecute reads IsBusy, which keeps a second save from starting while one is
            // already running.
            SaveCommand = new RelayCommand(() => { SaveAsync(); }, () => { return !IsBusy; });
        }

        public ICommand SaveCommand
        {
            get;
            private set;
        }

        public void NavigatedTo(NavigatedToContext<Arguments> context)
        {
            // Only a fresh navigation loads state; returning via back keeps the already loaded
            // images and slider value.
            if (context.NavigationMode == Windows.UI.Xaml.Navigation.NavigationMode.New && context.Arguments != null)
            {
                // Opacity is assigned first, so a BlendValue outside -1..1 throws before any image
                // is loaded.
                this.Opacity    = context.Arguments.BlendValue;
                this.MinValue   = context.Arguments.BlendRangeMin;
                this.MaxValue   = context.Arguments.BlendRangeMax;
                this.StepSize   = context.Arguments.BlendStepSize;
                jpegDataA = ImageProvider.GetImage(context.Arguments.ImageAIndex);
                jpegDataB = ImageProvider.GetImage(context.Arguments.ImageBIndex);
                jpegDataC = ImageProvider.GetImage(context.Arguments.ImageCIndex);
                this.CropRect = ImageProvider.GetRoiRect();

                // Window height is used as the decode size, so previews are not decoded at full
                // capture resolution.
                var resolutionHeight = (int)CoreApplication.MainView.CoreWindow.Bounds.Height;

                AsyncUtil.InitImageSource((im) => ImageA = im, jpegDataA, resolutionHeight);
                AsyncUtil.InitImageSource((im) => ImageB = im, jpegDataB, resolutionHeight);
                AsyncUtil.InitImageSource((im) => ImageC = im, jpegDataC, resolutionHeight);
            }
        }

        public void NavigatingFrom(Windows.UI.Xaml.Navigation.NavigationMode navigationMode)
        {
            // Full-size JPEG buffers and bitmaps are held; collecting on leave releases memory
            // before the next screen loads.
            GCHelper.ForceCollect();
        }

        public void NavigatedFrom(Windows.UI.Xaml.Navigation.NavigationMode navigationMode)
        {
        }

        private async void SaveAsync()
        {
            byte[] blendedData;
            byte[] data;
            
            IsBusy = true;
            try
            {
                // Combine image data
                if(this.Opacity<0)
                {
                    blendedData = await ImageBlender.RenderAsync(jpegDataA, jpegDataB, this.Opacity+1);
                }
                else
                {
                    blendedData = await ImageBlender.RenderAsync(jpegDataB, jpegDataC, this.Opacity);
                }

                data = blendedData;
                var    highResPath = FileUtils.HighResPath(ImageProvider.JpegPath);

                // Save the final image. If high resolution crop 
                // image exists, save that also
                if (await FileUtils.FileExists(highResPath))
                {
                    FileSaver.SaveImageToPath(blendedData, highResPath, ImageProvider.GetRois(), !ImageProvider.IsReframed);
                    data = await ImageScaler.ScaleAsync(blendedData, ImageProvider.GetRoiRect());
                }

                // The main JPEG is written with no ROI list, unlike the full-resolution copy.
                FileSaver.SaveImageToPath(data, ImageProvider.JpegPath, null, !ImageProvider.IsReframed);

                // The blend value is stored in the settings so the photo keeps the chosen mix.
                var settings = RichSettings.CreateFromBuffer(ImageProvider.GetSettings());
                settings.SetRichEditorCustomBlend(this.Opacity);
                FileSaver.UpdateSettingsInNar(ImageProvider.NarPath, settings.AsXmlBuffer());

                if (NavigationManager.CanGoBack)
                {
                    // Drops the entry below this screen from the back stack so going back skips it;
                    // with nothing left to return to, the app exits.
                    NavigationManager.RemoveLastFromBackStack();

                    if (NavigationManager.CanGoBack)
                    {
                        NavigationManager.GoBack();
                    }
                    else
                    {
                        Windows.UI.Xaml.Application.Current.Exit();
                    }
                }

                TelemetryLogger.Current.IncreaseCounter(TelemetryCounterType.PostProcessingChanged);
            }
            catch (Exception)
            {
                // The save did not complete; the screen stays open so the user can try again.
            }
            finally
            {
                // Runs whether or not the save completed, so the command is enabled again.
                IsBusy = false;
            }
        }
    }
}
