using Lumia.CameraApp.LensViewModels;

namespace Lumia.CameraApp.LensViews
{
    /// <summary>
    /// Builds the view for a lens model inside the given host.
    /// </summary>
    public interface ILensViewFactory
    {
        ILensView CreateLensView(ILensViewModel model, ILensViewHost host);
    }
}
