using Lumia.AppTk.Framework.Core;
using Lumia.MagicEdit.Models;
using Lumia.MagicEdit.Utils;
using Windows.ApplicationModel.Core;
using Windows.Foundation;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Imaging;

namespace Lumia.MagicEdit.ViewModels
{
    /// <summary>
    /// Landing page item model.
    /// </summary>
    public class LandingItemViewModel : NotifyPropertyChangedBase
    {
        /// <summary>
        /// Starts as an empty bitmap rather than null, so bindings always have a source before
        /// decoding finishes.
        /// </summary>
        private ImageSource image = new BitmapImage();
        private ImageSource imageOverlay = new BitmapImage();
        private MagicUseCase useCase;
        private ImageType imageType;
        private double blendValue;
        private Rect cropRect;

        /// <summary>
        /// Defauld constructor
        /// </summary>
        public LandingItemViewModel()
        {
        }

        /// <summary>
        /// Constructor for an item with a single image.
        /// </summary>
        public LandingItemViewModel(byte[] imageData, Rect normalizedCropRect, 
            ImageType imageType = ImageType.Unknown, MagicUseCase useCase = MagicUseCase.Unknown)
        {
            // Cast binds before division, so the window height is truncated to an int first and
            // then halved: a height of 640.8 gives 640 / 2 = 320 pixels for decoding.
            int parentHeight = (int)CoreApplication.MainView.CoreWindow.Bounds.Height / 2;
            // The crop area is normalized, so it stays valid whatever size the image is decoded
            // to.
            CropRect = normalizedCropRect;
            // The image is decoded in the background and assigned through the setter, so it
            // arrives after the constructor returns and raises a change notification; until then
            // the empty default bitmap is shown.
            AsyncUtil.InitImageSource(im => Image = im, imageData, parentHeight);
            ImageType = imageType;
            UseCase = useCase;
        }

        /// <summary>
        /// Constructor for an item with an image, an overlay image and a blend value.
        /// </summary>
        public LandingItemViewModel(byte[] imageData, byte[] imageOverlay, double blendValue, Rect normalizedCropRect,
            ImageType imageType = ImageType.Unknown, MagicUseCase useCase = MagicUseCase.Unknown)
        {
            int parentHeight = (int)CoreApplication.MainView.CoreWindow.Bounds.Height / 2; 
            CropRect = normalizedCropRect;
            AsyncUtil.InitImageSource(im => Image = im, imageData, parentHeight);
            // The overlay is decoded separately with the same target height, so the two images can
            // arrive in either order.
            AsyncUtil.InitImageSource(im => ImageOverlay = im, imageOverlay, parentHeight);
            BlendValue = blendValue;
            ImageType = imageType;
            UseCase = useCase;
        }

        /// <summary>
        /// Image for the ViewModel.
        /// </summary>
        public ImageSource Image
        {
            get { return image; }
            set
            {
                SetProperty(ref this.image, value, "Image");
            }
        }

        public ImageSource ImageOverlay
        {
            get { return imageOverlay; }
            set
            {
                SetProperty(ref this.imageOverlay, value, "ImageOverlay");
            }
        }

        /// <summary>
        /// Blend level for the overlay; it stays zero for items built without one.
        /// </summary>
        public double BlendValue
        {
            get { return blendValue; }
            set
            {
                SetProperty(ref this.blendValue, value, "BlendValue");
            }
        }

        public ImageType ImageType
        {
            get { return imageType; }
            set
            {
                SetProperty(ref this.imageType, value, "ImageType");
            }
        }

        public MagicUseCase UseCase
        {
            get { return useCase; }
            set
            {
                SetProperty(ref this.useCase, value, "UseCase");
            }
        }

        public Rect CropRect
        {
            get { return cropRect; }
            set
            {
                SetProperty(ref cropRect, value, "CropRect");
            }
        }
    }
}
