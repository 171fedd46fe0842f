using Windows.Devices.Sensors;
using Lumia.CameraApp.LensViewModels;
using System;
using Windows.UI.Xaml;

namespace Lumia.CameraApp.LensViews
{
    /// <summary>
    /// A lens's visual layer, disposed when the lens is torn down.
    /// </summary>
    public interface ILensView : IDisposable
    {
        Thickness InfoMargin
        {
            get;
            set;
        }

        string Title
        {
            get;
        }

        /// <summary>
        /// Called when device orientation changes so the view can rotate its content.
        /// </summary>
        void SetOrientation(SimpleOrientation orientation);

        /// <summary>
        /// By default the info overlay is shown along with the view.
        /// </summary>
        void StartShowing(bool showInfo = true);

        void StartHiding();

        void ShowInfo();

        void HideInfo();
    }
}
