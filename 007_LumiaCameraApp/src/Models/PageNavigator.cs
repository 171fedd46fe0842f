using System;
using System.Threading.Tasks;
using Lumia.CameraApp.Pages;
using Windows.ApplicationModel.Core;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

namespace Lumia.CameraApp.Models
{
    internal class PageNavigator : IPageNavigator
    {
        public async System.Threading.Tasks.Task NavigateToCameraPageAsync()
        {
            // Frame navigation must run on the UI thread, so the work is marshalled through the
            // main view's dispatcher; the returned task completes once the lambda has run.
            await CoreApplication.MainView.CoreWindow.Dispatcher.RunAsync(Windows.UI.Core.CoreDispatcherPriority.Normal, () =>
                {
                    var rootFrame = Window.Current.Content as Frame;
                    if (null != rootFrame && !(rootFrame.Content is CameraPage))
                    {
                        // Pops the whole back stack rather than navigating forward, so the camera
                        // page is reached only if it is the first page in the stack.
                        while (rootFrame.CanGoBack)
                        {
                            rootFrame.GoBack();
                        }
                    }
                });
        }
    }
}
