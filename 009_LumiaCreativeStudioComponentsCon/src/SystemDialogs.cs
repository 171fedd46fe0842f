using System.Globalization;
using System.Windows;
using Lumia.CreativeStudio.L10n.Resx;

namespace Lumia.CreativeStudio.Components.Controls
{
    /// <summary>
    /// The message boxes that the tool panels show.
    /// </summary>
    public static class SystemDialogs
    {
        /// <summary>
        /// Tells that no more red eyes than the limit can be selected.
        /// </summary>
        public static void ShowRedEyeErrorDialog(int maxRedEyeSelections)
        {
            MessageBox.Show(string.Format(CultureInfo.CurrentCulture, AppResources.NLNokiaCreativeStudioRedEyeErrorText, maxRedEyeSelections));
        }
    }
}
