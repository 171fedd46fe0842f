namespace Lumia.CameraApp.PageViewModels
{
    /// <summary>
    /// Capture options paired on and off; note flash order differs from CameraViewModelFlash, where
    /// Off is zero and On is one.
    /// </summary>
    public enum CaptureParameter
    {
        /// <summary>
        /// Flash on.
        /// </summary>
        FlashOn = 0,

        /// <summary>
        /// Flash off
        /// </summary>
        FlashOff = 1,

        /// <summary>
        /// Flash auto.
        /// </summary>
        FlashAuto = 2,

        /// <summary>
        /// VideoTorch on.
        /// </summary>
        VideoTorchEnabled = 3,

        /// <summary>
        /// VideoTorch off.
        /// </summary>
        VideoTorchDisabled = 4,

        /// <summary>
        /// Front Camera on.
        /// </summary>
        FrontCameraEnabled = 5,

        /// <summary>
        /// Rear Camera on.
        /// </summary>
        RearCameraEnabled = 6,

        /// <summary>
        /// Rich Shot on.
        /// </summary>
        RichShotOn = 7,

        /// <summary>
        /// Rich Shot off.
        /// </summary>
        RichShotOff = 8,

    }
}
