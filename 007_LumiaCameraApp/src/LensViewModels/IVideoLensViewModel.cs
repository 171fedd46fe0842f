namespace Lumia.CameraApp.LensViewModels
{
    public interface IVideoLensViewModel : ILensViewModel
    {
        /// <summary>
        /// Delay applied before video recording starts.
        /// </summary>
        int DelayInVideoRecordingStart
        {
            get;
            set;
        }

        bool IsSoundPlaybackSupported
        {
            get;
        }
    }
}
