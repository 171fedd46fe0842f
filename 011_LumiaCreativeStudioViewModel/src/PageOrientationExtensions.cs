using System.Diagnostics.CodeAnalysis;
using Microsoft.Phone.Controls;

namespace Lumia.CreativeStudio.ViewModel
{
    /// <summary>
    /// Contains extensions for <see cref="PageOrientation"/> enumeration.
    /// </summary>
    internal static class PageOrientationExtensions
    {
        /// <summary>
        /// Checks if this page orientation instance is portrait or not.
        /// </summary>
        /// <param name="pageOrientation">This page orientation.</param>
        /// <returns><code>True</code> if this page orientation is portrait; otherwise <code>false</code>.</returns>
        public static bool IsPortrait(this PageOrientation pageOrientation)
        {
            // PortraitUp and PortraitDown count as portrait, as does the plain Portrait value
            // through the default branch; every other value counts as not portrait.
            switch (pageOrientation)
            {
                case PageOrientation.PortraitUp:
                case PageOrientation.PortraitDown:
                    return true;

                default:
                    return (pageOrientation == PageOrientation.Portrait);
            }
        }

        /// <summary>
        /// Checks if this page orientation instance is landscape or not.
        /// </summary>
        /// <param name="pageOrientation">This page orientation.</param>
        /// <returns><code>True</code> if this page orientation is landscape; otherwise <code>false</code>.</returns>
        public static bool IsLandscape(this PageOrientation pageOrientation)
        {
            // LandscapeLeft and LandscapeRight count as landscape, as does the plain Landscape
            // value through the default branch, so the two checks never both return true.
            switch (pageOrientation)
            {
                case PageOrientation.LandscapeLeft:
                case PageOrientation.LandscapeRight:
                    return true;

                default:
                    return (pageOrientation == PageOrientation.Landscape);
            }
        }
    }
}
