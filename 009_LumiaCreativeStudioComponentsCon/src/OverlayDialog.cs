using System;
using System.Threading.Tasks;

namespace Lumia.CreativeStudio.Components.Controls
{
    /// <summary>
    /// The answer of a dialog shown over the page: the index of the button picked, or null when
    /// the dialog closed without one.
    /// </summary>
    public static class OverlayDialog
    {
        public static int? EndShow(IAsyncResult result)
        {
            return ((Task<int?>)result).Result;
        }

        internal static IAsyncResult Choice(int? choice)
        {
            return Task.FromResult(choice);
        }
    }
}
