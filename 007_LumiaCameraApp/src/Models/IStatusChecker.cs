namespace Lumia.CameraApp.Models
{
    /// <summary>
    /// Status checker.
    /// </summary>
    public interface IStatusChecker
    {
        /// <summary>
        /// The overload without a folder checks the default storage location.
        /// </summary>
        bool IsDiskSpaceSufficient();
        bool IsDiskSpaceSufficient(string folderPath);
        bool IsDeviceTemperatureAcceptable(object processorCapacity);
        /// <summary>
        /// Checks whether the remaining charge lasts for the given recording duration.
        /// </summary>
        bool IsBatteryLevelSufficient(int chargeRemaining, int recordingDuration);

    }
}
