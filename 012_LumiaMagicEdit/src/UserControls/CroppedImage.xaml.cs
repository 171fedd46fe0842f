using Windows.Foundation;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;

namespace Lumia.MagicEdit.UserControls
{
    public sealed partial class CroppedImage : UserControl
    {
        /// <summary>
        /// Identifies the ImageSource dependency property
        /// </summary>
        public static readonly DependencyProperty ImageSourceProperty =
            DependencyProperty.Register("ImageSource", typeof(ImageSource), typeof(CroppedImage), new PropertyMetadata(null, OnImageSourcePropertyChanged));

        /// <summary>
        /// Identifies the CropRect dependency property
        /// </summary>
        public static readonly DependencyProperty CropRectProperty =
            DependencyProperty.Register("CropRect", typeof(Rect), typeof(CroppedImage), new PropertyMetadata(new Rect(0, 0, 1, 1), OnCropRectPropertyChanged));

        public CroppedImage()
        {
            InitializeComponent();
            // The transform follows the image's layout until the control leaves the tree.
            LayoutUpdated += CroppedImage_LayoutUpdated;
            Unloaded += CroppedImage_Unloaded;
        }

        /// <summary>
        /// Gets or sets the ImageSource of the image
        /// </summary>
        public ImageSource ImageSource
        {
            get { return (ImageSource)GetValue(ImageSourceProperty); }
            set { SetValue(ImageSourceProperty, value); }
        }

        /// <summary>
        /// Gets or sets the crop rectangle. The rectangle uses relative coordinates (0-1.0.)
        /// </summary>
        public Rect CropRect
        {
            get { return (Rect)GetValue(CropRectProperty); }
            set { SetValue(CropRectProperty, value); }
        }

        private static void OnImageSourcePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var croppedImage = sender as CroppedImage;
            // The inner Image receives the new source first so the transform is recomputed against
            // it.
            croppedImage.Image.Source = (ImageSource)e.NewValue;
            croppedImage.UpdateTransformAndClip();
        }

        private static void OnCropRectPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var croppedImage = sender as CroppedImage;
            croppedImage.UpdateTransformAndClip();
        }

        private void CroppedImage_Unloaded(object sender, RoutedEventArgs e)
        {
            // Handlers are removed on unload so the control stops recomputing its transform after
            // it leaves the tree.
            Unloaded -= CroppedImage_Unloaded;
            LayoutUpdated -= CroppedImage_LayoutUpdated;
        }

        private void CroppedImage_LayoutUpdated(object sender, object e)
        {
            UpdateTransformAndClip();
        }

        /// <summary>
        /// Scales the image by 1/CropRect.Width and shifts it so the crop's top-left lands at the
        /// origin, then clips to the crop area in untransformed image coordinates. Example:
        /// CropRect (0.25, 0, 0.5, 0.5) on a 400x300 image gives scale 2, TranslateX -200, clip
        /// (100, 0, 200, 150).
        /// </summary>
        private void UpdateTransformAndClip()
        {
            // Does nothing until the image has a measured size, and removes the transform and clip
            // when the crop is the full image.
            if (HasLayoutParams() && !IsIdentityTransform())
            {
                var transform = new CompositeTransform();
                // The same scale is used for both axes, so CropRect.Height only affects the clip,
                // not the zoom.
                double scale = 1.0 / CropRect.Width;
                transform.ScaleX = scale;
                transform.ScaleY = scale;
                transform.TranslateX = -CropRect.X * Image.ActualWidth * scale;
                transform.TranslateY = -CropRect.Y * Image.ActualHeight * scale;

                var clip = new RectangleGeometry();
                clip.Rect = new Rect(CropRect.X * Image.ActualWidth, CropRect.Y * Image.ActualHeight,
                                     CropRect.Width * Image.ActualWidth, CropRect.Height * Image.ActualHeight);

                Image.RenderTransform = transform;
                Image.Clip = clip;
            }
            else if (IsIdentityTransform())
            {
                Image.RenderTransform = null;
                Image.Clip = null;
            }
        }

        /// <summary>
        /// ActualWidth and ActualHeight are zero or NaN before layout; transforms computed from
        /// them would be empty.
        /// </summary>
        private bool HasLayoutParams()
        {
            return
                !System.Double.IsNaN(Image.ActualWidth) &&
                !System.Double.IsNaN(Image.ActualHeight) &&
                Image.ActualWidth != 0 &&
                Image.ActualHeight != 0 &&
                true;
        }

        private bool IsIdentityTransform()
        {
            return CropRect.X == 0 && CropRect.Y == 0 && CropRect.Width == 1 && CropRect.Height == 1;
        }
    }
}
