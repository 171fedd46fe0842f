using Lumia.AppTk.Framework.Core;
using System;
using Windows.UI.Core;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Navigation;

namespace Lumia.AppTk.Framework.MVVM.Jupiter
{
    public class NavigationManager : INavigationManager
    {
        static Frame ActiveFrame
        {
            get
            {
                // This is null when the window content is not a Frame, for example before the root
                // frame is assigned.
                return Windows.UI.Xaml.Window.Current.Content as Frame;
            }
        }

        public bool CanGoBack
        {
            get
            {
                return ActiveFrame != null && ActiveFrame.CanGoBack;
            }
        }

        public void GoBack()
        {
            Check.Precondition(ActiveFrame != null, "GoBack is only valid when called within a navigated to context.");

            ActiveFrame.GoBack();
        }
        public bool RemoveLastFromBackStack()
        {
            // Unlike GoBack, this has no null check on ActiveFrame.
            if (ActiveFrame.BackStack.Count > 0)
            {
                ActiveFrame.BackStack.RemoveAt(ActiveFrame.BackStack.Count - 1);
                return true;
            }
            return false;
        }

        public void NavigateTo(Uri uri)
        {
            throw new NotImplementedException("Uri navigation not implemented!");
        }

        public void NavigateTo(Type typeOfViewModel)
        {
            Check.Precondition(ActiveFrame != null, "NavigateTo is only valid when called within a navigated to context.");

            // This throws KeyNotFoundException if no page in the view model's assembly exports
            // this view model type.
            Type page = ViewLocator.PageFor(typeOfViewModel);

            ActiveFrame.Navigate(page);
        }

        public void NavigateTo<TArguments>(Type typeOfViewModel, TArguments arguments) where TArguments : class, new()
        {
         
            Type page = ViewLocator.PageFor(typeOfViewModel);

            // Arguments travel as a string parameter. PageBase.OnNavigatedTo parses it back into a
            // new TArguments.
            ActiveFrame.Navigate(page, Reflection.SerializationExtensions.SerializeToUriString(arguments));
        }
    }
}
