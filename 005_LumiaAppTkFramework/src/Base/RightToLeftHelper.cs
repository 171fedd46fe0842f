using System.Globalization;
using Windows.UI.Xaml;

namespace Lumia.AppTk.Base.Culture
{
    public static class RightToLeftHelper
    {
        /// <summary>
        /// Lays the element out right to left when the current UI language is written that way.
        /// </summary>
        public static void SetFlowDirectionFromCulture(FrameworkElement element)
        {
            element.FlowDirection = CultureInfo.CurrentUICulture.TextInfo.IsRightToLeft ? FlowDirection.RightToLeft : FlowDirection.LeftToRight;
        }
    }
}
