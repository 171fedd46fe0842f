using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using Lumia.CreativeStudio.L10n.Resx;
using Lumia.CreativeStudio.Model;
using Lumia.CreativeStudio.ViewModel;
using Lumia.CreativeStudio.ViewModel.IoC;
using Microsoft.Phone.Shell;
using Microsoft.Phone.Tasks;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Media.PhoneExtensions;
using System.Windows;

namespace Lumia.CreativeStudio.Views
{
    public class MainPage : InjectablePage
    {
        private readonly PhotoChooserTask _photoChooser;
        private bool _isPhotoChoosen;
        internal Grid LayoutRoot;
        internal Grid LatestPictures;
        private bool _contentLoaded;
        /// <summary>
        /// Row and column per thumbnail slot, indexed in parallel with LatestPictureColumns; slot 0
        /// spans two rows and two columns, so rows 0-1 of columns 0-1 hold one large tile. Both
        /// arrays need exactly MaxImageAmount entries, or SetImageGridPosition throws.
        /// </summary>
        private static readonly int[] LatestPictureRows =
        {
            0,
            0,
            0,
            1,
            1,
            2,
            2,
            2,
            2,
            3,
            3,
            3,
            3
        };
        private static readonly int[] LatestPictureColumns =
        {
            0,
            2,
            3,
            2,
            3,
            0,
            1,
            2,
            3,
            0,
            1,
            2,
            3
        };

        private static int MaxImageAmount
        {
            get { return 13; }
        }

        public MainPage()
        {
            InitializeComponent();

            // The flow direction comes from the localized resources so right-to-left languages
            // mirror the layout.
            LayoutRoot.FlowDirection = (FlowDirection) Enum.Parse((typeof (FlowDirection)), AppResources.ResourceFlowDirection);

            BuildApplicationBar();

            _photoChooser = new PhotoChooserTask();
            _photoChooser.Completed += _photoChooser_Completed;
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);

            // Returning from the photo chooser lands here with Back; a successful pick redirects
            // straight to the editor instead of rebuilding the grid. The flag is cleared first so
            // a later Back from the editor shows the grid again.
            if (e.NavigationMode == NavigationMode.Back && _isPhotoChoosen)
            {
                _isPhotoChoosen = false;
                NavigationService.Navigate(new Uri("/Views/ImageEditorPage.xaml", UriKind.Relative));
            }
            else
            {
                LayoutRoot.Visibility = Visibility.Visible;
                InitializePage();
            }
            RemoveImageViewerPageFromMemory();
        }

        private static void RemoveImageViewerPageFromMemory()
        {
            // Forces a full collection shortly after navigation so memory held by the page just
            // left can be reclaimed; the delay lets that page be released first.
            Task.Run(async () =>
            {
                await Task.Delay(200);
                GC.Collect(2, GCCollectionMode.Forced, true);
                GC.WaitForPendingFinalizers();
            });
        }

        private void _photoChooser_Completed(object sender, PhotoResult e)
        {
            if (e.TaskResult != TaskResult.OK)
            {
                _isPhotoChoosen = false;
                return;
            }
            if (ViewModelBase.IsPictureInPicturesFolder(e.OriginalFileName))
            {
                EditingContextFactory.SetPhotoPath(e.OriginalFileName);
            }
            else
            {
                // The chosen stream is disposed once SetPhotoStream returns, so that call has to
                // finish reading it.
                using (e.ChosenPhoto)
                {
                    EditingContextFactory.SetPhotoStream(e.ChosenPhoto, Path.GetFileName(e.OriginalFileName));
                }
            }
            _isPhotoChoosen = true;
            // The page is hidden so the grid does not flash before OnNavigatedTo moves on to the
            // editor.
            LayoutRoot.Visibility = Visibility.Collapsed;
        }

        private static Stream MakeStreamCopy(Stream stream)
        {
            var copy = new MemoryStream((int) stream.Length);
            stream.CopyTo(copy);
            return copy;
        }

        private void ChoosePhotoAndOpenPage(object sender, GestureEventArgs e)
        {
            _photoChooser.Show();
        }

        private void InitializePage()
        {
            // Source is cleared on each thumbnail before the children are removed so their bitmaps
            // can be freed; this cast requires the grid to hold only Image controls.
            LatestPictures.Children.Cast<Image>().ForEach(img => img.Source = null);
            LatestPictures.Children.Clear();
            using (var pics = new MediaLibrary().Pictures)
            {
                PopulatePictureGrid(GetPicturesForGrid(MaxImageAmount, pics), LatestPictures);
            }
        }

        private static IEnumerable<Picture> GetPicturesForGrid(int count, IEnumerable<Picture> pics)
        {
            var result = new List<Picture>(count);

            // The ordering is deferred and runs once per AddRangeFromLib call, each time over the
            // library while it is still open in InitializePage.
            var sortedPictures = pics.OrderByDescending(pic => pic.Date);
            var latestPictures = AppSettings.GetLatestEditedPictures();
            // Recently edited pictures come first, ordered by their position in the saved list
            // rather than by date. Each group is capped separately, so result may hold more than
            // count pictures.
            AddRangeFromLib(result, sortedPictures, count, pic => latestPictures.Contains(pic.Name) && ValidatePicture(pic), pic => latestPictures.IndexOf(pic.Name));
            // Twice the slot count is taken here because CreateImageControls skips pictures whose
            // thumbnail fails, and the spare ones fill the gaps.
            AddRangeFromLib(result, sortedPictures, count*2, pic => !latestPictures.Contains(pic.Name) && ValidatePicture(pic));
            return result;
        }

        private static void AddRangeFromLib(List<Picture> to, IEnumerable<Picture> from, int count, Func<Picture, bool> predicate, Func<Picture, object> keySelector = null)
        {
            to.AddRange((keySelector != null)
                ? from.Where(predicate).OrderBy(keySelector).Take(count)
                : from.Where(predicate).Take(count));
        }

        /// <summary>
        /// Only JPEG files in the pictures folder with a non-empty path and a valid size are shown.
        /// </summary>
        private static bool ValidatePicture(Picture picture)
        {
            var path = picture.GetPath();
            return !string.IsNullOrEmpty(path) &&
                   ViewModelBase.IsExtensionJpeg(path) &&
                   ViewModelBase.IsPictureInPicturesFolder(path) &&
                   ViewModelBase.IsPictureSizeValid(picture.Width, picture.Height);
        }

        private void PopulatePictureGrid(IEnumerable<Picture> pics, Grid imageGrid)
        {
            CreateImageControls(pics)
                .ForEachWithIndex((i, image) =>
                {
                    SetImageGridPosition(image, i);
                    imageGrid.Children.Add(image);
                });
        }

        private IEnumerable<Image> CreateImageControls(IEnumerable<Picture> pics)
        {
            var index = 0;
            var images = new List<Image>(MaxImageAmount);
            // index counts only thumbnails that were created, so a failed picture frees its slot
            // for the next one; TakeWhile stops once MaxImageAmount controls exist.
            foreach (var pic in pics.TakeWhile(p => index < MaxImageAmount))
            {
                try
                {
                    using (var thumb = pic.GetThumbnail())
                    {
                        images.Add(CreateThumbnailControl(thumb, pic.GetPath()));
                        index++;
                    }
                }
                catch (Exception)
                {
                }
                finally
                {
                    // Each enumerated picture is disposed whether or not it produced a control;
                    // pictures past the limit are never enumerated.
                    pic.Dispose();
                }
            }
            return images;
        }

        private Image CreateThumbnailControl(Stream thumbSource, string imageTag)
        {
            var thumbImage = new BitmapImage();
            thumbImage.SetSource(thumbSource);
            // The file path is kept in Tag so Image_Tap can hand it to the editing context.
            var image = new Image { Source = thumbImage, Tag = imageTag, Stretch = Stretch.UniformToFill, Margin = new Thickness(6) };
            image.Tap += Image_Tap;
            return image;
        }

        private static void SetImageGridPosition(Image image, int index)
        {
            Grid.SetRow(image, LatestPictureRows[index]);
            // Only the first slot gets a two-by-two span.
            Grid.SetRowSpan(image, index == 0 ? 2 : 1);
            Grid.SetColumn(image, LatestPictureColumns[index]);
            Grid.SetColumnSpan(image, index == 0 ? 2 : 1);
        }

        private void Image_Tap(object sender, GestureEventArgs e)
        {
            var image = (Image)sender;
            EditingContextFactory.SetPhotoPath(image.Tag.ToString());
            NavigationService.Navigate(new Uri("/Views/ImageEditorPage.xaml", UriKind.Relative));
        }

        private void BuildApplicationBar()
        {
            this.ApplicationBar = new ApplicationBar
            {
                ForegroundColor = (Color) Application.Current.Resources[UiResources.ApplicationBarForegroundKey],
                BackgroundColor = (Color) Application.Current.Resources[UiResources.ApplicationBarBackgroundKey],
                Mode = ApplicationBarMode.Minimized
            };
            var appBarAboutMenuItem = new ApplicationBarMenuItem
            {
                IsEnabled = true, Text = AppResources.NLNokiaCreativeStudioAboutText
            };
            appBarAboutMenuItem.Click += appBarAboutMenuItem_Click;
            this.ApplicationBar.MenuItems.Add(appBarAboutMenuItem);
        }

        private void appBarAboutMenuItem_Click(object sender, EventArgs e)
        {
            this.NavigationService.Navigate(new Uri("/Views/AboutPage.xaml", UriKind.Relative));
        }

        [DebuggerNonUserCode]
        public void InitializeComponent()
        {
            if (_contentLoaded)
                return;
            _contentLoaded = true;
            Application.LoadComponent(this,
                new Uri(
                    "/Lumia.CreativeStudio;component/Views/MainPage.xaml",
                    UriKind.Relative));
            LayoutRoot = (Grid) FindName("LayoutRoot");
            LatestPictures = (Grid) FindName("LatestPictures");
        }
    }
}
