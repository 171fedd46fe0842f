using System;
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

        /// <summary>
        /// Asks whether to save the edits before leaving; the callback's OverlayDialog choice is 0
        /// to save, 1 to leave without saving.
        /// </summary>
        public static void ShowSaveConfirmationDialog(AsyncCallback callback)
        {
            var result = MessageBox.Show(AppResources.NLNokiaCreativeStudioSaveConfirmationText, AppResources.NLNokiaCreativeStudioSaveText, MessageBoxButton.OKCancel);
            callback(OverlayDialog.Choice(result == MessageBoxResult.OK ? 0 : result == MessageBoxResult.Cancel ? 1 : (int?)null));
        }

        /// <summary>
        /// Tells that the picture could not be saved; the callback, when given, runs once it is closed.
        /// </summary>
        public static void ShowSaveErrorDialog(AsyncCallback callback)
        {
            var result = MessageBox.Show(AppResources.NLNokiaCreativeStudioSaveErrorText);
            if (callback != null)
            {
                callback(OverlayDialog.Choice(result == MessageBoxResult.OK ? 0 : (int?)null));
            }
        }
    }
}
