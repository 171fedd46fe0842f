using Lumia.CaptureFramework.Cameras;
using Lumia.CaptureFramework.Tasks;

namespace Lumia.CameraApp.LensViewModels
{
    public interface ILensViewModelFactory
    {
        /// <summary>
        /// Creates the model for a lens type bound to a camera and task runner.
        /// </summary>
        ILensViewModel CreateLensViewModel(LensType type, ICamera camera, ICameraTaskRunner runner);
    }
}
