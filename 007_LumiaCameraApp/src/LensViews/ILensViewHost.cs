using Lumia.CameraApp.Controls;
using Windows.UI.Xaml.Controls;

namespace Lumia.CameraApp.LensViews
{
    /// <summary>
    /// Gives lens views the shared page controls they attach to.
    /// </summary>
    public interface ILensViewHost
    {
        /// <summary>
        /// Container.
        /// </summary>
        UIElementCollection Container  
        {
            // Children collection the lens view adds its elements to.
            get;
        }

        /// <summary>
        /// Viewfinder.
        /// </summary>
        Viewfinder Viewfinder
        {
            get;
        }

        /// <summary>
        /// Camera capture button.
        /// </summary>
        CaptureButton CaptureButton
        {
            get;
        }

        /// <summary>
        /// Focus indicator.
        /// </summary>
        FocusIndicator FocusIndicator
        {
            get; 
        }

        /// <summary>
        /// Roll button.
        /// </summary>
        ViewfinderButton RollButton
        {
            get;
        }

        /// <summary>
        /// Menu (lens selection) button.
        /// </summary>
        ViewfinderButton MenuButton
        {
            get;
        }

        /// <summary>
        /// Sliders.
        /// </summary>
        EnsoUI Enso
        {
            // Slider control used for manual capture settings.
            get;
        }
    }
}
