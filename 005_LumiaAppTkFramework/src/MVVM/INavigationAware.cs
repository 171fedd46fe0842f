namespace Lumia.AppTk.Framework.MVVM
{
    using Windows.UI.Xaml.Navigation;

    /// <summary>
    /// Lets a view model react to page navigation; the context type must derive from
    /// NavigatedToContext.
    /// </summary>
    public interface INavigationAware<TNavigationContext> where TNavigationContext : NavigatedToContext
    {
        void NavigatedTo(TNavigationContext context);
        /// <summary>
        /// Called before leaving the page, then NavigatedFrom once it has been left.
        /// </summary>
        void NavigatingFrom(NavigationMode navigationMode);
        void NavigatedFrom(NavigationMode navigationMode);
    }
}
