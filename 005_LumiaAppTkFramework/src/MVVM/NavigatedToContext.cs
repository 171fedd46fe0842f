using System;
using Windows.UI.Xaml.Navigation;

namespace Lumia.AppTk.Framework.MVVM
{
    /// <summary>
    /// Type passed to NavigatedTo
    /// </summary>
    public class NavigatedToContext
    {
        /// <summary>
        /// Constructor, called internally
        /// </summary>
        /// <param name="mode">Used navigation mode</param>
        public NavigatedToContext(NavigationMode mode)
        {
            // The mode says how the page was reached, for example a new navigation or a return via
            // back.
            NavigationMode = mode;
        }

        /// <summary>
        /// The navigation mode that was used when navigating to the page
        /// </summary>
        public NavigationMode NavigationMode { get; private set; }
    }
}
