using System;

namespace Lumia.AppTk.Framework.MVVM
{
    /// <summary>
    /// Type passed to NavigatedTo
    /// </summary>
    /// <typeparam name="TArguments">Type of the argument data passed when navigating to the page</typeparam>
    public class NavigatedToContext<TArguments> : NavigatedToContext where TArguments : class, new()
    {
        /// <summary>
        /// Constructor, called internally
        /// </summary>
        public NavigatedToContext(Windows.UI.Xaml.Navigation.NavigationMode mode, TArguments arguments)
            : base(mode)
        {
            // Arguments is a fresh instance filled from the navigation parameter string, not the
            // object passed by the caller.
            Arguments = arguments;
        }

        /// <summary>
        /// The arguments that was passed when navigating to the page
        /// </summary>
        public TArguments Arguments { get; private set; }
    }
}
