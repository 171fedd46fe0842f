using System;
using Windows.ApplicationModel.Core;
using Windows.Storage;
using Windows.UI.Core;
using Windows.UI.Popups;
using Lumia.CameraApp.L10n;

namespace Lumia.CameraApp.Utils
{
    public static class ErrorDialogs
    {
        public static void ShowDiskSpaceInsufficientDialog(EventHandler callback)
        {
            ComposeErrorDialog(Localizer.GetString("NLNokiaCameraMemoryFullDialogTitleText"), Localizer.GetString("NLNokiaCameraFreeSomeSpaceDialogText"), callback);
        }

        public static void ShowMemoryInsufficientDialog(EventHandler callback)
        {
            ComposeErrorDialog(Localizer.GetString("NLNokiaCameraMemoryBusyDialogTitleText"), Localizer.GetString("NLNokiaCameraCloseSomeAppsDialogText"), callback);
        }

        public static void ShowSomethingWentWrongDialog(EventHandler callback)
        {
            ComposeErrorDialog(Localizer.GetString("NLNokiaCameraCardGenericErrorDialogTitleText"), string.Empty, callback);
        }

        public static void ShowBatteryLowDialog(EventHandler callback)
        {
            ComposeErrorDialog(Localizer.GetString("NLNokiaCameraLowBatteryDialogTitleText"), Localizer.GetString("NLNokiaCameraLowBatteryDialogText"), callback);
        }

        public static void ShowOverHeatingDialog(EventHandler callback)
        {
            ComposeErrorDialog(Localizer.GetString("NLNokiaCameraThermalDialogTitleText"), Localizer.GetString("NLNokiaCameraThermalDialogText"), callback);
        }

        public static void ShowVideoSizeLimitDialog(EventHandler callback)
        {
            ComposeErrorDialog(Localizer.GetString("NLNokiaCameraVideoSizeLimitDialogTitleText"), Localizer.GetString("NLNokiaCameraVideoSizeLimitDialogText"), callback);
        }

        /// <summary>
        /// Every public dialog helper routes through here, so all of them share one OK button and
        /// one callback path.
        /// </summary>
        private static void ComposeErrorDialog(string title, string content, EventHandler callback)
        {
            // Dialogs must be invoked from UI thread
            CoreApplication.MainView.CoreWindow.Dispatcher.RunAsync(CoreDispatcherPriority.Normal, new DispatchedHandler(() =>
            {
                // MessageDialog takes the content first and the title second; the generic error
                // dialog passes an empty content.
                var errorDialog = new MessageDialog(content, title);
                errorDialog.Commands.Add(new UICommand(Localizer.GetString("NLNokiaCameraOkButtonText"), command =>
                {
                    // The callback is optional, and it runs only when the user presses OK, with a
                    // null sender and null args.
                    if (callback != null)
                    {
                        callback(null, null);
                    }
                }));

                // ShowAsync is not awaited, so the calling code carries on before the dialog is
                // closed.
                errorDialog.ShowAsync();
            }));
        }
    }
}
