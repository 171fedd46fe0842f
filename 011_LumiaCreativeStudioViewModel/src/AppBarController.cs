using System;
using System.Collections;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Lumia.CreativeStudio.L10n.Resx;
using Lumia.CreativeStudio.Model;
using Microsoft.Phone.Shell;

namespace Lumia.CreativeStudio.ViewModel
{
    /// <summary>
    /// Builds the application bar and keeps its state. Module buttons map to ModuleId by index, and
    /// the menu item indices used below depend on the order in which SetApplicationBarMenuItems
    /// adds them.
    /// </summary>
    public class AppBarController
    {
        private const string AppbarAssets = @"/Assets/AppBar/";
        private const string ReframePng = AppbarAssets + @"appbar_reframe.png";
        private const string FilterPng = AppbarAssets + @"appbar_filter.png";
        private const string AdjustPng = AppbarAssets + @"appbar_adjust.png";
        private const string BlurPng = AppbarAssets + @"appbar_blur.png";
        private const string ConfirmPng = AppbarAssets + @"ApplicationBar.Check.png";
        private const string PressedStateEnding = "_pressed.png";
        private const string PngEnding = ".png";
        private IApplicationBar _applicationBar;

        public IsBusyViewModel IsBusyViewModel { get; set; }

        public MainViewModel MainViewModel { get; set; }

        public bool IsMenuVisible { get; private set; }

        public bool IsVisible
        {
            get { return _applicationBar.IsVisible; }
        }

        private bool IsSavingEnabled
        {
            get { return MainViewModel.IsSavingEnabled; }
        }

        public void Cleanup()
        {
            _applicationBar.StateChanged -= ApplicationBarStateChanged;
            _applicationBar.Buttons.Clear();
            _applicationBar.MenuItems.Clear();
        }

        public void SetVisibility(bool isVisible)
        {
            _applicationBar.IsVisible = isVisible;
        }

        public int GetButtonIndex(object sender)
        {
            // Returns -1 when sender is not one of the current buttons.
            return _applicationBar.Buttons.IndexOf(sender);
        }

        /// <summary>
        /// Replaces the whole bar with one confirm button. ResetAppBarToNormalState has to be
        /// called to get the module buttons back.
        /// </summary>
        public void ChangeAppBarToConfirmState(EventHandler onConfirmClick)
        {
            _applicationBar.Buttons.Clear();
            _applicationBar.MenuItems.Clear();

            var confirmButton = new ApplicationBarIconButton(new Uri(ConfirmPng, UriKind.Relative)) { Text = AppResources.NLNokiaCreativeStudioReadyText };
            confirmButton.Click += onConfirmClick;
            _applicationBar.Buttons.Add(confirmButton);
        }

        /// <summary>
        /// Only the buttons are cleared here; the menu items are not, so they get added again.
        /// After a confirm state this is harmless, because ChangeAppBarToConfirmState has already
        /// emptied the menu.
        /// </summary>
        public void ResetAppBarToNormalState(EventHandler appBarButtonOnClick, EventHandler appBarMenuItemOnClick)
        {
            _applicationBar.Buttons.Clear();
            SetButtonsAndMenuItems(appBarButtonOnClick, appBarMenuItemOnClick);
        }

        public void ChangeAppBarButtonState(ModuleId moduleId)
        {
            // The ModuleId value is used directly as the button index, so the enum order has to
            // match the order of SetApplicationBarButtons.
            ChangeAppBarButtonState((int)moduleId);
        }

        private void ChangeAppBarButtonState(int index)
        {
            if (index < 0 || index >= _applicationBar.Buttons.Count)
            {
                throw new ArgumentException("Invalid index");
            }

            var clickedButton = (ApplicationBarIconButton)_applicationBar.Buttons[index];
            // The URI is read before all buttons are unset, so a second press on a pressed button
            // toggles it back to normal. For example, appbar_adjust_pressed.png becomes
            // appbar_adjust.png.
            var iconUri = clickedButton.IconUri.ToString();

            UnsetAllAppBarButtons();

            if (iconUri.EndsWith(PressedStateEnding))
            {
                clickedButton.IconUri = new Uri(iconUri.Replace(PressedStateEnding, PngEnding), UriKind.Relative);
            }
            else
            {
                clickedButton.IconUri = new Uri(iconUri.Replace(PngEnding, PressedStateEnding), UriKind.Relative);
            }
        }

        public void UnsetAllAppBarButtons()
        {
            foreach (ApplicationBarIconButton button in _applicationBar.Buttons)
            {
                button.IconUri = new Uri(button.IconUri.ToString().Replace(PressedStateEnding, PngEnding), UriKind.Relative);
            }
        }

        public IApplicationBar InitializeApplicationBar(EventHandler appBarButtonOnClick, EventHandler appBarMenuItemOnClick)
        {
            _applicationBar = new ApplicationBar()
            {
                ForegroundColor = (Color)Application.Current.Resources[UiResources.ApplicationBarForegroundKey],
                BackgroundColor = (Color)Application.Current.Resources[UiResources.ApplicationBarBackgroundKey]
            };

            SetButtonsAndMenuItems(appBarButtonOnClick, appBarMenuItemOnClick);

            // The bar starts with everything disabled; callers enable it once the app is ready.
            SetIsEnabledForAllApplicationBarItems(false);

            _applicationBar.StateChanged += ApplicationBarStateChanged;

            return _applicationBar;
        }

        private void SetButtonsAndMenuItems(EventHandler appBarButtonOnClick, EventHandler appBarMenuItemOnClick)
        {
            SetApplicationBarButtons(_applicationBar);
            SetApplicationBarMenuItems(_applicationBar);

            foreach (ApplicationBarIconButton button in _applicationBar.Buttons)
            {
                button.Click += appBarButtonOnClick;
            }

            foreach (ApplicationBarMenuItem menuItem in _applicationBar.MenuItems)
            {
                menuItem.Click += appBarMenuItemOnClick;
            }
        }

        public void SetIsEnabledForAllApplicationBarItems(bool isEnabled)
        {
            // Can run before InitializeApplicationBar has created the bar.
            if (_applicationBar == null)
            {
                return;
            }

            SetIsEnabledForAllButtons(_applicationBar, isEnabled);
            SetIsEnabledForAllMenuItems(_applicationBar, isEnabled);
            if (_applicationBar.MenuItems.Count > 0)
            {
                // The save item stays disabled unless the bar is being enabled and MainViewModel
                // allows saving.
                EnableSavingMenuItem(FindSavingMenuItem(_applicationBar.MenuItems), isEnabled, IsSavingEnabled);
            }
        }

        private void ApplicationBarStateChanged(object sender, ApplicationBarStateChangedEventArgs applicationBarStateChangedEventArgs)
        {
            IsMenuVisible = applicationBarStateChangedEventArgs.IsMenuVisible;
            if (!IsMenuVisible)
            {
                return;
            }

            // Index 3 is the Save item in the order from SetApplicationBarMenuItems.
            var saveMenu = (ApplicationBarMenuItem)_applicationBar.MenuItems[3];
            if (IsBusyViewModel.IsBusy)
            {
                // Indices 4 and 5 are Save copy and Revert; the local names do not match those
                // texts.
                var aboutMenu = (ApplicationBarMenuItem)_applicationBar.MenuItems[4];
                aboutMenu.IsEnabled = false;
                var report = (ApplicationBarMenuItem)_applicationBar.MenuItems[5];
                report.IsEnabled = false;
                saveMenu.IsEnabled = false;
            }
            else
            {
                saveMenu.IsEnabled = IsSavingEnabled;
            }
        }

        private static ApplicationBarMenuItem FindSavingMenuItem(IList menuItems)
        {
            // Throws instead of returning null if the list has fewer than four items; the caller
            // checks the count first.
            return menuItems[3] as ApplicationBarMenuItem;
        }

        private static void SetApplicationBarButtons(IApplicationBar bar)
        {
            bar.Buttons.Add(new ApplicationBarIconButton(new Uri(ReframePng, UriKind.Relative)) { Text = AppResources.NLNokiaCreativeStudioReframeModuleButtonIconText });
            bar.Buttons.Add(new ApplicationBarIconButton(new Uri(FilterPng, UriKind.Relative)) { Text = AppResources.NLNokiaCreativeStudioFiltersModuleButtonIconText });
            bar.Buttons.Add(new ApplicationBarIconButton(new Uri(AdjustPng, UriKind.Relative)) { Text = AppResources.NLNokiaCreativeStudioAdjustModuleButtonIconText });
            bar.Buttons.Add(new ApplicationBarIconButton(new Uri(BlurPng, UriKind.Relative)) { Text = AppResources.NLNokiaCreativeStudioBlurModuleButtonIconText });
        }

        private static void SetIsEnabledForAllButtons(IApplicationBar bar, bool isEnabled)
        {
            bar.Buttons.OfType<ApplicationBarIconButton>()
                .ForEach(button =>
                    EnableButton(button, isEnabled));
        }

        private static void EnableButton(IApplicationBarMenuItem button, bool enable)
        {
            button.IsEnabled = enable;
        }

        private static void SetApplicationBarMenuItems(IApplicationBar bar)
        {
            bar.MenuItems.Add(new ApplicationBarMenuItem(AppResources.NLNokiaCreativeStudioDoFModuleText));
            bar.MenuItems.Add(new ApplicationBarMenuItem(AppResources.NLNokiaCreativeStudioColorPopModuleText));
            bar.MenuItems.Add(new ApplicationBarMenuItem(AppResources.NLNokiaCreativeStudioRedEyeModuleText));
            bar.MenuItems.Add(new ApplicationBarMenuItem(AppResources.NLNokiaCreativeStudioSaveText));
            bar.MenuItems.Add(new ApplicationBarMenuItem(AppResources.NLNokiaCreativeStudioSaveCopyText));
            bar.MenuItems.Add(new ApplicationBarMenuItem(AppResources.NLNokiaCreativeStudioRevertText));
            bar.MenuItems.Add(new ApplicationBarMenuItem(AppResources.NLNokiaCreativeStudioAboutText));
        }

        private static void SetIsEnabledForAllMenuItems(IApplicationBar bar, bool enable)
        {
            bar.MenuItems.OfType<ApplicationBarMenuItem>()
                .ForEach(menuItem =>
                    EnableMenuItem(menuItem, enable));
        }

        private static void EnableMenuItem(IApplicationBarMenuItem menuItem, bool enable)
        {
            menuItem.IsEnabled = enable;
        }

        private static void EnableSavingMenuItem(IApplicationBarMenuItem saveMenuItem, bool enable, bool isSavingEnabled)
        {
            EnableMenuItem(saveMenuItem, enable && isSavingEnabled);
        }
    }
}
