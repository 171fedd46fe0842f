namespace Lumia.CaptureFramework.Tasks
{
    /// <summary>
    /// The capture property a CameraPropertyTask sets.
    /// </summary>
    public enum CameraCaptureProperty
    {
        SceneMode,
        Flash,
        FocusAssistLight,
        Torch,
        WhiteBalance,
        ExposureCompensation,
        FocusDistanceValue,
        FocusDistanceAuto,
        FocusDistanceInfinite,
        Iso,
        ExposureTime,
    }
}
