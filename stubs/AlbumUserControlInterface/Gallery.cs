// Stand-in for the gallery library's control: a plain gallery showing one item of a list at a time.
using System;
using System.IO;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Storage.Streams;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media.Imaging;

namespace AlbumUserControlInterface
{
    /// <summary>
    /// Shows the selected item of its list: the preview picture, then the full one, with the item's
    /// caption and where it stands in the list; an item with a playable source then starts playing it,
    /// from the image at the start of its timeline. A horizontal swipe moves to the next item (finger to
    /// the left) or the previous one (to the right); the last index is the newest item, and with no
    /// index set the gallery opens at it.
    /// </summary>
    public sealed class Gallery : UserControl
    {
        /// <summary>
        /// The shortest horizontal drag, in pixels, that moves to another item.
        /// </summary>
        private const double SWIPE_DISTANCE = 40;

        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register("ItemsSource", typeof(IMediaContentList), typeof(Gallery), new PropertyMetadata(null, OnShownChanged));

        public static readonly DependencyProperty SelectedIndexProperty = DependencyProperty.Register("SelectedIndex", typeof(int), typeof(Gallery), new PropertyMetadata(-1, OnShownChanged));

        private readonly Image m_image = new Image { Name = "GalleryImage" };
        private readonly TextBlock m_caption = new TextBlock { Name = "GalleryCaption", VerticalAlignment = VerticalAlignment.Bottom };
        private readonly TextBlock m_status = new TextBlock { Name = "GalleryStatus", VerticalAlignment = VerticalAlignment.Top };

        /// <summary>
        /// The item shown, whose sources were asked for (null when none is), the list's count when
        /// last read, and how many times an item was left: an item still loading when that count
        /// moves on is dropped.
        /// </summary>
        private IMediaContentItem m_item;
        private IMediaContentPlayableSource m_playable;
        private int m_count;
        private int m_showing;

        public Gallery()
        {
            Content = new Grid { Children = { m_image, m_status, m_caption } };
            ManipulationCompleted += OnManipulationCompleted;
            Unloaded += (sender, e) => Leave();
        }

        /// <summary>
        /// Raised when the selected index changes: by the host page, a swipe or the list's count.
        /// </summary>
        public event EventHandler SelectionChanged;

        public IMediaContentList ItemsSource
        {
            get { return (IMediaContentList)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        /// <summary>
        /// The index of the item shown; kept within the list, -1 while the list is empty.
        /// </summary>
        public int SelectedIndex
        {
            get { return (int)GetValue(SelectedIndexProperty); }
            set { SetValue(SelectedIndexProperty, value); }
        }

        private static void OnShownChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var gallery = (Gallery)d;
            if (e.Property == SelectedIndexProperty)
            {
                gallery.SelectionChanged?.Invoke(gallery, EventArgs.Empty);
            }
            gallery.ShowAsync();
        }

        private void OnManipulationCompleted(object sender, ManipulationCompletedRoutedEventArgs e)
        {
            double dx = e.Cumulative.Translation.X;
            int next = SelectedIndex + (dx < 0 ? 1 : -1);
            if (Math.Abs(dx) >= SWIPE_DISTANCE && Math.Abs(dx) > Math.Abs(e.Cumulative.Translation.Y) && next >= 0 && next < m_count)
            {
                SelectedIndex = next;
            }
        }

        /// <summary>
        /// Leaves the item shown, then shows the selected one: its preview, then its full picture.
        /// </summary>
        private async void ShowAsync()
        {
            Leave();
            int showing = m_showing;
            // Shown once the changes made together with this one are done, as bindings set them.
            await Task.Yield();
            IMediaContentList list = ItemsSource;
            int count = list != null && showing == m_showing ? await list.CountAsync() : 0;
            if (showing != m_showing || list == null)
            {
                return;
            }
            m_count = count;
            int index = SelectedIndex < 0 ? count - 1 : Math.Min(SelectedIndex, count - 1);
            if (index != SelectedIndex)
            {
                // The change shows the item in its turn.
                SelectedIndex = index;
                return;
            }
            if (index < 0)
            {
                m_status.Text = "no items";
                return;
            }
            IMediaContentItem item = await list.GetAtAsync(index);
            if (showing != m_showing || item == null)
            {
                return;
            }
            m_item = item;
            m_caption.Text = item.CaptionText ?? string.Empty;
            ShowStatus(null);
            await ShowSourceAsync(item.GetPreviewSource(), showing);
            if (showing == m_showing)
            {
                await ShowSourceAsync(item.GetSource(), showing);
            }
            IMediaContentPlayableSource playable = showing == m_showing ? item.GetMediaContentPlayableSource() : null;
            if (playable != null)
            {
                // A playable item starts playing: its image at the start of its timeline shows.
                m_playable = playable;
                IBuffer image = await playable.getImageAsync((uint)playable.getStateAt(0).ImageId, new Size(ActualWidth, ActualHeight));
                if (showing == m_showing && await ShowPictureAsync(image, showing))
                {
                    m_status.Text += ", playing " + playable.getImageCount() + " images in " + playable.getLength();
                }
            }
        }

        /// <summary>
        /// Shows the source's picture, read from its data or else from its stream; a source that
        /// gives neither, or no picture, leaves the picture shown as it is.
        /// </summary>
        private async Task ShowSourceAsync(IMediaContentSource source, int showing)
        {
            try
            {
                IBuffer data = source != null ? await source.GetDataAsync() : null;
                var streamAsync = source != null && data == null && showing == m_showing ? source.GetRandomAccessStreamAsync() : null;
                using (IRandomAccessStream stream = data != null ? new MemoryStream(data.ToArray()).AsRandomAccessStream() : streamAsync != null ? await streamAsync : null)
                {
                    if (await ShowPictureAsync(stream, showing))
                    {
                        ShowStatus(source.Uri);
                    }
                }
            }
            catch (Exception)
            {
                // A source that fails to give its picture is passed over, as one that gives none.
            }
        }

        private Task<bool> ShowPictureAsync(IBuffer data, int showing)
        {
            return ShowPictureAsync(data != null ? new MemoryStream(data.ToArray()).AsRandomAccessStream() : null, showing);
        }

        /// <summary>
        /// Shows the stream's picture; false when it holds none, or another item is shown by now.
        /// </summary>
        private async Task<bool> ShowPictureAsync(IRandomAccessStream stream, int showing)
        {
            var bitmap = new BitmapImage();
            if (stream != null && showing == m_showing)
            {
                await bitmap.SetSourceAsync(stream);
            }
            if (bitmap.PixelWidth > 0 && showing == m_showing)
            {
                m_image.Source = bitmap;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Tells the item's place in the list (from 1), the picture's file and if it is processing.
        /// </summary>
        private void ShowStatus(string uri)
        {
            m_status.Text = (SelectedIndex + 1) + " of " + m_count + (uri != null ? ": " + Path.GetFileName(uri) : string.Empty) + (m_item.IsProcessing ? ", processing" : string.Empty);
        }

        /// <summary>
        /// Leaves the item shown: it disposes its sources, and any item still loading is dropped.
        /// </summary>
        private void Leave()
        {
            m_showing++;
            if (m_playable != null)
            {
                m_playable.releaseResources();
                m_playable = null;
            }
            if (m_item != null)
            {
                m_item.DisposeSources();
                m_item = null;
            }
            m_image.Source = null;
            m_caption.Text = m_status.Text = string.Empty;
        }
    }
}
