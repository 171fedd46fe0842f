namespace Lumia.AppTk.Framework.MVVM
{
    using System;

    public interface INavigationManager
    {
        bool CanGoBack { get; }

        void GoBack();
        /// <summary>
        /// The returned bool tells whether an entry was removed.
        /// </summary>
        bool RemoveLastFromBackStack();

        /// <summary>
        /// Navigates to the given URI. This method should be used if you changed the default URI scheme for the page,
        /// or if you add query string parameters in the URI.
        /// </summary>
        void NavigateTo(Uri uri);

        /// <summary>
        /// Navigates to the view for the given ViewModel type. This method uses the URINavigationModule to determine the URI
        /// for the given viewmodel type. It requires you to use the Query String parameter for identifying your ViewModels.
        /// </summary>
        void NavigateTo(Type typeOfViewModel);

        /// <summary>
        /// Navigates to the view for the given ViewModel type. This method uses the URINavigationModule to determine the URI
        /// for the given viewmodel type. It requires you to use the Query String parameter for identifying your ViewModels.
        /// </summary>
        void NavigateTo<TArguments>(Type typeOfViewModel, TArguments arguments) where TArguments : class, new();
    }
}
