using System;
using Windows.Storage;
using Lumia.CameraApp.Native;
using Lumia.CameraApp.Models;

namespace Lumia.CameraApp.Utils
{
    public class StatusChecker : IStatusChecker
    {
        private const int SHORT_BATTERY_CUTOFF_PERCENTAGE = 4;
        private const int LONG_BATTERY_CUTOFF_PERCENTAGE = 6;

        /// <summary>
        /// Threshold for minimum disk space left in phone memory (in bytes)
        /// </summary>
        private const ulong DISK_SPACE_THRESHOLD = 50 * 1024 * 1024;

        /// <summary>
        /// Threshold for Camera device processor capacity (expressed in percentage)
        /// </summary>
        private const int PROCESSOR_CAPACITY_THRESHOLD = 50;

        private const int CUSTOM_PROPERTY_VALUE_INDEX = 48;

        private static StatusChecker m_instance;

        public static StatusChecker Instance
        {
            get { return m_instance ?? (m_instance = new StatusChecker()); }
        }

        /// <summary>
        /// Checks if phone has adequate disk space
        /// </summary>
        /// <returns>
        /// true if free disk space is above threshold
        /// </returns>
        public bool IsDiskSpaceSufficient()
        {
            // Stripping "Camera Roll" from the path leaves its parent folder, and that parent is
            // where free space is measured.
            string ProfilePath = KnownFolders.CameraRoll.Path.Replace("Camera Roll", "");
            ulong CapturingFolderFreeSpace = FilesystemUtils.GetFreeDiskSpace(ProfilePath);
            // ulong can never be below zero, so only the threshold check has any effect, and
            // exactly 50 MB counts as insufficient.
            if ((0 > CapturingFolderFreeSpace) || (CapturingFolderFreeSpace > DISK_SPACE_THRESHOLD))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Checks if phone has adequate disk space for given path
        /// </summary>
        /// <returns>
        /// true if free disk space is above threshold
        /// </returns>
        public bool IsDiskSpaceSufficient(string folderPath)
        {
            bool result = false;
            // A null or empty path gives false, the same result as a full disk.
            if (!string.IsNullOrEmpty(folderPath))
            {
                ulong freespace = FilesystemUtils.GetFreeDiskSpace(folderPath);
                if ((0 > freespace) || (freespace > DISK_SPACE_THRESHOLD))
                {
                    result = true;
                }
                else
                {
                    result = false;
                }
            }

            return result;
        }

        /// <summary>
        /// Checks if Camera device processor is not overheating
        /// </summary>
        /// <returns>
        /// true if Processor capacity is at least 50%
        /// </returns>
        public bool IsDeviceTemperatureAcceptable(object processorCapacity)
        {
            // The value must be a byte array of at least 52 bytes; the integer at offset 48 is
            // read in machine byte order.
            return BitConverter.ToInt32((byte[])processorCapacity, CUSTOM_PROPERTY_VALUE_INDEX) >= PROCESSOR_CAPACITY_THRESHOLD;
        }

        /// <summary>
        /// Checks if battery level is adequate to start/continue video recording
        /// </summary>
        /// <returns>
        /// true if battery level is sufficient for video recording
        /// </returns>
        public bool IsBatteryLevelSufficient(int chargeRemaining, int recordingDuration)
        {
            int buffer;

            // Durations above 10 use the 6% cutoff and all others use 4%, so a charge equal to the
            // cutoff is refused.
            if (recordingDuration > 10)
            {
                buffer = LONG_BATTERY_CUTOFF_PERCENTAGE;
            }
            else
            {
                buffer = SHORT_BATTERY_CUTOFF_PERCENTAGE;
            }

            // Leave a bit of buffer
            if (chargeRemaining <= buffer)
            {
                return false;
            }
            return true;
        }
    }
}
