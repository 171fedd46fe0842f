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
    /// Two-capture blend screen: the slider value in [0, 1] is passed directly to the blender.
    /// </summary>
    public class TwoWayBlendViewModel : NotifyPropertyChangedBase, INavigationAware<NavigatedToContext<TwoWayBlendViewModel.Arguments>>
    {
        public class Arguments
        {
            public Arguments()
            {
                BlendValue = InitialOpacity;
            }
            public int ImageAIndex { get; set; }
            public int ImageBIndex { get; set; }
            public double BlendValue { get; set; }
        };

        /// <summary>
        /// Halfway between the two captures.
        /// </summary>
        private const double InitialOpacity = 0.5; // This only impacts in app update situation. Navigation from image strip to preview define proper value 

        private      ImageSource           imageA = new BitmapImage();
        private      byte[]                jpegDataA;
        private      Rect                  cropRect;
        private      ImageSource           imageB = new BitmapImage();
        private      byte[]                jpegDataB;
        private      double                opacity = InitialOpacity;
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
                // The range here is 0..1, unlike the three-way screen.
                if (value < 0.0 || value > 1.0)
                {
                    throw new ArgumentOutOfRangeException("Value must be between 0 and 1");
                }
                SetProperty(ref this.opacity, value);
            }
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

        public TwoWayBlendViewModel()
        {
            // Disabled while IsBusy so repeated taps cannot start overlapping saves.
            SaveCommand = new RelayCommand(() => { SaveAsync(); }, () => { return !IsBusy; });
        }

        public ICommand SaveCommand
        {
            get;
            private set;
        }

        public void NavigatedTo(NavigatedToContext<Arguments> context)
        {
            // Back navigation keeps the current state; only a new navigation with arguments
            // reloads it.
            if(context.NavigationMode == Windows.UI.Xaml.Navigation.NavigationMode.New && context.Arguments!=null)
            {
                // Throws for a BlendValue outside 0..1 before any image is fetched.
                this.Opacity = context.Arguments.BlendValue;
                jpegDataA = ImageProvider.GetImage(context.Arguments.ImageAIndex); 
                jpegDataB = ImageProvider.GetImage(context.Arguments.ImageBIndex); 
                this.CropRect = ImageProvider.GetRoiRect();

                // Previews are decoded to window height to limit memory use.
                var resolutionHeight = (int)CoreApplication.MainView.CoreWindow.Bounds.Height;

                AsyncUtil.InitImageSource((im) => ImageA = im, jpegDataA, resolutionHeight);
                AsyncUtil.InitImageSource((im) => ImageB = im, jpegDataB, resolutionHeight);
            }
        }

        public void NavigatingFrom(Windows.UI.Xaml.Navigation.NavigationMode navigationMode)
        {
            // Forces collection of the large image buffers when leaving the screen.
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
                blendedData = await ImageBlender.RenderAsync(jpegDataA, jpegDataB, Opacity);

                data = blendedData;
                var   highResPath = FileUtils.HighResPath(ImageProvider.JpegPath);

                // Save the final image. If high resolution crop 
                // image exists, save that also
                if (await FileUtils.FileExists(highResPath))
                {
                    FileSaver.SaveImageToPath(blendedData, highResPath, ImageProvider.GetRois(), !ImageProvider.IsReframed);
                    data = await ImageScaler.ScaleAsync(blendedData, ImageProvider.GetRoiRect());
                }

                FileSaver.SaveImageToPath(data, ImageProvider.JpegPath, null, !ImageProvider.IsReframed);

                var settings = RichSettings.CreateFromBuffer(ImageProvider.GetSettings());
                // Persists the chosen blend value alongside the photo's other settings.
                settings.SetRichEditorCustomBlend(this.Opacity);
                FileSaver.UpdateSettingsInNar(ImageProvider.NarPath, settings.AsXmlBuffer());

                if (NavigationManager.CanGoBack)
                {
                    // Removes the entry below this screen from the back stack before returning; the
                    // app exits when no page remains.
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
