using Lumia.AppTk.Framework.Core;
using Lumia.AppTk.Framework.DependencyInjection;
using Lumia.AppTk.Framework.MVVM;
using Lumia.MagicEdit.Models;
using Lumia.MagicEdit.Utils;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Imaging;

namespace Lumia.MagicEdit.ViewModels
{
    /// <summary>
    /// <c>ViewModel</c> for post save page.
    /// </summary>
    public class PostSaveViewModel : NotifyPropertyChangedBase, INavigationAware<NavigatedToContext>
    {
        /// <summary>
        /// Starts as an empty BitmapImage, so bindings never see null before loading finishes.
        /// </summary>
        private ImageSource savedImage = new BitmapImage();

        /// <summary>
        /// <c>PostSaveViewModel</c> constructor.
        /// </summary>
        public PostSaveViewModel()
        {
        }

        /// <summary>
        /// Image provider.
        /// </summary>
        [Import]
        public IImageProvider ImageProvider { get; set; }

        /// <summary>
        /// Resulting image after saving.
        /// </summary>
        public ImageSource SavedImage
        {
            get
            {
                return this.savedImage;
            }

            private set
            {
                // The name string must match the property name, or bindings will not update.
                SetProperty(ref this.savedImage, value, "SavedImage");
            }
        }

        /// <summary>
        /// Sets the image's displayed image source.
        /// </summary>
        public void NavigatedTo(NavigatedToContext context)
        {
            // Only a New navigation loads the image. Other modes, such as Back, leave SavedImage
            // as it is.
            if (context.NavigationMode == Windows.UI.Xaml.Navigation.NavigationMode.New)
            {
                // The callback assigns through the private setter, so bindings are notified when
                // the image is ready.
                AsyncUtil.InitImageSource((ImageSource im) => this.SavedImage = im, this.ImageProvider.JpegPath);
            }
        }

        /// <summary>
        /// Forces a garbage collection when leaving the page.
        /// </summary>
        public void NavigatingFrom(Windows.UI.Xaml.Navigation.NavigationMode navigationMode)
        {
            // Runs on every navigation mode.
            Lumia.AppTk.Base.MemUtil.GCHelper.ForceCollect();
        }

        public void NavigatedFrom(Windows.UI.Xaml.Navigation.NavigationMode navigationMode)
        {
        }
    }
}
