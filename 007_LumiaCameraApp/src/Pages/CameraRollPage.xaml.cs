using System;
using System.Threading.Tasks;
using Lumia.CameraApp.Models;
using Lumia.CameraApp.ViewModels;
using Windows.Phone.UI.Input;
using Windows.UI.Core;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Navigation;

namespace Lumia.CameraApp.Pages
{
    /// <summary>
    /// The camera roll: the gallery shows the view model's items one at a time, starting at the
    /// newest; the item shown is the view model's active one, whose data (its type and the app it
    /// came from) the page shows. The app bar relives or opens, edits, shares, deletes or plays it.
    /// The back key, or the removal of the last item, returns to the camera page.
    /// </summary>
    public sealed partial class CameraRollPage : Page
    {
        private readonly CameraRollViewModel m_viewModel = new CameraRollViewModel();
        private readonly IPageNavigator m_pageNavigator = new PageNavigator();

        public CameraRollPage()
        {
            this.InitializeComponent();
            // The view model raises its events from worker threads.
            m_viewModel.Loaded += (s, e) => Dispatch(OnLoaded);
            m_viewModel.ItemRetrieved += (s, data) => Dispatch(() => ShowItemData(data));
            m_viewModel.AllItemsRemoved += (s, e) => m_pageNavigator.NavigateToCameraPageAsync();
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            HardwareButtons.BackPressed += OnBackPressed;
            m_viewModel.StartLoading(e.NavigationMode == NavigationMode.Back);
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            HardwareButtons.BackPressed -= OnBackPressed;
            m_viewModel.Unload();
        }

        private void Dispatch(DispatchedHandler action)
        {
            Dispatcher.RunAsync(CoreDispatcherPriority.Normal, action);
        }

        private void OnLoaded()
        {
            Gallery.ItemsSource = m_viewModel.ContentList;
            Gallery.SelectedIndex = m_viewModel.ActiveItemIndex;
            RetrieveSelected();
        }

        private void OnGallerySelectionChanged(object sender, EventArgs e)
        {
            RetrieveSelected();
        }

        /// <summary>
        /// Makes the item the gallery shows the active one, and asks for its data.
        /// </summary>
        private void RetrieveSelected()
        {
            m_viewModel.StopRetrieving();
            m_viewModel.ActiveItemIndex = Gallery.SelectedIndex;
            m_viewModel.StartRetrieving();
        }

        private void ShowItemData(CameraRollItemData data)
        {
            ItemType.Text = data.Type.ToString();
            AppTitle.Text = data.AppTitle ?? string.Empty;
            ReliveButton.Content = data.AppAction ?? "relive";
        }

        private void OnReliveClick(object sender, RoutedEventArgs e)
        {
            m_viewModel.StartReliving();
        }

        private void OnEditClick(object sender, RoutedEventArgs e)
        {
            m_viewModel.StartEditing();
        }

        private void OnShareClick(object sender, RoutedEventArgs e)
        {
            m_viewModel.StartSharing();
        }

        /// <summary>
        /// Deletes the item shown, if it is still the one at that place, and shows the next: the one
        /// now at that place, or the one before it when it was the last.
        /// </summary>
        private async void OnDeleteClick(object sender, RoutedEventArgs e)
        {
            int index = Gallery.SelectedIndex;
            var item = await m_viewModel.ContentList.GetAtAsync(index) as ICameraRollItem;
            if (item == null || !await m_viewModel.IsCameraRollItemIndexValid(index, item.FilePath))
            {
                return;
            }
            m_viewModel.StartDeleting(item.FilePath);
            m_viewModel.ContentList.RemoveAt(index);
            int count = await m_viewModel.ContentList.CountAsync();
            Gallery.ItemsSource = null;
            Gallery.SelectedIndex = Math.Min(index, count - 1);
            Gallery.ItemsSource = m_viewModel.ContentList;
            // The view model takes no other work until the deletion is done, which clears the
            // deleted item's data as it starts retrieving the next one.
            while (m_viewModel.ActiveItemData != null)
            {
                await Task.Delay(50);
                RetrieveSelected();
            }
        }

        private void OnPlayClick(object sender, RoutedEventArgs e)
        {
            m_viewModel.PlayContentInAssociatedAppAsync();
        }

        private void OnBackPressed(object sender, BackPressedEventArgs e)
        {
            e.Handled = true;
            m_pageNavigator.NavigateToCameraPageAsync();
        }
    }
}
