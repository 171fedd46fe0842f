namespace Lumia.CameraApp.LensViewModels
{
    public interface IPhotoLensViewModel : ILensViewModel
    {
        /// <summary>
        /// By default the choice is also written back to the stored setting.
        /// </summary>
        void StartApplyingRichCaptureMode(bool richCaptureActivate, bool updateSetting = true);
    }
}
