using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Lumia.CreativeStudio.L10n.Resx;
using Lumia.CreativeStudio.ViewModel;
using Microsoft.Phone.Controls;
using Lumia.ImageViewer;
using Lumia.CreativeStudio.FiltersPipeline;

namespace Lumia.CreativeStudio.Components.Controls
{
    public partial class RedEyeControl
    {
        /// <summary>
        /// Matches the Ellipse size in the XAML; half of it centres the circle on the tap.
        /// </summary>
        private const int RedEyeCircleDiameter = 70;
        /// <summary>
        /// Subtracted in LandscapeRight so the circle position leaves room for the app bar.
        /// </summary>
        private const int AppBarHeight = 72;

        /// <summary>
        /// Taps and deactivation are ignored until ActivateAsync has completed.
        /// </summary>
        private bool _activated;

        public RedEyeViewModel RedEyeViewModel { get; set; }

        private static int MaxRedEyeSelections
        {
            // The limit shown in the error dialog comes from the view model.
            get { return RedEyeViewModel.MaxRedEyeSelections; }
        }

        public RedEyeControl()
        {
            InitializeComponent();
            this.DataContext = RedEyeViewModel;
            Loaded += OnLoaded;
        }

        private void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            // DataContext may still be null from construction, so it is set again once the control
            // is loaded.
            if (DataContext == null)
            {
                DataContext = RedEyeViewModel;
            }
        }

        public async Task ActivateAsync(ImageViewerControl imageViewer, CancellationToken token)
        {
            // The control is shown only after the view model finishes activating; if that throws,
            // it stays hidden and inactive.
            await RedEyeViewModel.Activate(imageViewer, token);

            this.Visibility = System.Windows.Visibility.Visible;
            RedEyeCanvas.Visibility = Visibility.Visible;

            RedEyeViewModel.ShowHintText(AppResources.NLNokiaCreativeStudioRedEyeHintText);

            _activated = true;
        }

        public void Refresh()
        {
            RedEyeViewModel.Refresh();
        }

        public async Task ProcessTapAsync(Point displayTapPosition, Point bitmapTapPosition)
        {
            try
            {
                // The bitmap position is normalized, so only points with both coordinates from 0
                // to 1 inclusive are inside the image.
                if (_activated && IsInBounds(bitmapTapPosition))
                {
                    ShowRedEyeCircle(displayTapPosition.X, displayTapPosition.Y);

                    // The canvas takes hit testing while the selection is processed; finally
                    // always turns it off, even on error.
                    RedEyeCanvas.IsHitTestVisible = true;
                    var tempConverting = new Windows.Foundation.Point(bitmapTapPosition.X, bitmapTapPosition.Y);
                    await RedEyeViewModel.ProcessSelectedAreaAsync(tempConverting);
                }
            }
            catch (InvalidOperationException)
            {
                SystemDialogs.ShowRedEyeErrorDialog(MaxRedEyeSelections);
            }
            finally
            {
                RedEyeCanvas.IsHitTestVisible = false;
            }
        }

        private static bool IsInBounds(Point bitmapPosition)
        {
            return bitmapPosition.X >= 0 && bitmapPosition.X <= 1
                && bitmapPosition.Y >= 0 && bitmapPosition.Y <= 1;
        }

        public async Task DeactivateAsync()
        {
            if (_activated)
            {
                await RedEyeViewModel.DeactivateAsync();
                _activated = false;
            }
        }

        /// <summary>
        /// Maps the display tap into canvas coordinates for the page orientation, minus half the
        /// diameter. For example, portrait tap (100, 200) gives left 65, top 165. Orientations
        /// other than PortraitUp, LandscapeLeft and LandscapeRight throw.
        /// </summary>
        private void ShowRedEyeCircle(double x, double y)
        {
            switch (RedEyeViewModel.AppPageOrientation)
            {
                case PageOrientation.LandscapeLeft:
                    Canvas.SetLeft(RedEyeCircle, y - RedEyeCircleDiameter / 2d);
                    Canvas.SetTop(RedEyeCircle, Application.Current.Host.Content.ActualWidth - x - RedEyeCircleDiameter / 2d);
                    break;

                case PageOrientation.LandscapeRight:
                    Canvas.SetLeft(RedEyeCircle, Application.Current.Host.Content.ActualHeight - AppBarHeight - y - RedEyeCircleDiameter / 2d);
                    Canvas.SetTop(RedEyeCircle, x - RedEyeCircleDiameter / 2d);
                    break;

                case PageOrientation.PortraitUp:
                    Canvas.SetLeft(RedEyeCircle, x - RedEyeCircleDiameter / 2d);
                    Canvas.SetTop(RedEyeCircle, y - RedEyeCircleDiameter / 2d);
                    break;

                default:
                    throw new NotSupportedException("Not supported orientation to process red eyes");
            }

            // Made visible before starting the animation, because the XAML opacity is 0.
            RedEyeCircle.Opacity = 1;
            RedEyeCircleAnimation.Begin();
        }

        public override Task<bool> ShowAsync()
        {
            Visibility = Visibility.Visible;
         
            return Task.FromResult(true);
        }

        public override Task<bool> HideAsync(HidingMode mode)
        {
            Visibility = Visibility.Collapsed;

            return Task.FromResult(true);
        }
    }
}
