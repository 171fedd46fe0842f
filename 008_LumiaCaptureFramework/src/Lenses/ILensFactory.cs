using Lumia.CaptureFramework.Cameras;
using Lumia.CaptureFramework.Lenses.Photo;
using Lumia.CaptureFramework.Lenses.Video;

namespace Lumia.CaptureFramework.Lenses
{
    /// <summary>
    /// Manages creation of different kind of lenses.
    /// </summary>
    public interface ILensFactory
    {
        /// <summary>
        /// Each method builds a lens around the given camera. Several lenses may share one camera,
        /// so one lens's capture and unload can affect the others.
        /// </summary>
        IPhotoLens CreateQualityPhotoLens(ICamera camera);
        IPhotoLens CreateQuickPhotoLens(ICamera camera);
        IPhotoLens CreateBurstLens(ICamera camera);
        IVideoLens CreateMonoVideoLens(ICamera camera);
        IVideoLens CreateStereoVideoLens(ICamera camera);
        IDualPhotoLens CreateDualPhotoLens(ICamera camera);
    }
}
