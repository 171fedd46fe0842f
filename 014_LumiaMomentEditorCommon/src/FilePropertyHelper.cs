using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Windows.Devices.Geolocation;
using Windows.Storage;
using Windows.Storage.FileProperties;

namespace Lumia.MomentEditor.Common
{
    internal static class FilePropertyHelper
    {
        private const string JpegContentType = "image/jpeg";

        /// <summary>
        /// Reads only the properties the wrapper asks for, so the wrapper decides which GPS fields
        /// come back.
        /// </summary>
        public static async Task<GpsPropertyWrapper> GetFileGpsLocation(string sourceFile)
        {
            StorageFile file = await StorageFile.GetFileFromPathAsync(sourceFile);
            List<string> propertyList = GpsPropertyWrapper.GetPropertyRequestList();

            IDictionary<string, object> gpsPropertyValuesRaw = await file.Properties.RetrievePropertiesAsync(propertyList);
            GpsPropertyWrapper gpsPropertyValues = new GpsPropertyWrapper(gpsPropertyValuesRaw);

            return gpsPropertyValues;
        }

        /// <summary>
        /// Returns null unless the video holds both latitude and longitude; one without the other
        /// counts as no position.
        /// </summary>
        public static async Task<BasicGeoposition?> GetVideoGpsPosition(string videoFile)
        {
            StorageFile file = await StorageFile.GetFileFromPathAsync(videoFile);

            VideoProperties videoProperties = await file.Properties.GetVideoPropertiesAsync();

            // Assign the result if data is available
            if (videoProperties.Latitude != null && videoProperties.Longitude != null)
            {
                var gpsPoint = new BasicGeoposition()
                {
                    Latitude = videoProperties.Latitude.Value,
                    Longitude = videoProperties.Longitude.Value
                };

                return gpsPoint;
            }
            
            return null;
        }

        public static async Task<bool> SetFileGpsLocation(GpsPropertyWrapper gpsProperties, string destinationFile)
        {
            bool success = false;
            // Only a missing file is caught; other failures from opening or saving still reach the
            // caller.
            try
            {
                StorageFile file = await StorageFile.GetFileFromPathAsync(destinationFile);
                success = await SetStorageFileGpsLocationProperties(file, gpsProperties);
            }
            catch (FileNotFoundException)
            {
                // Do not crash if the file cannot be found
                // Just do nothing.
                // Return false.
            }

            return success;
        }

        public static async Task<bool> SetStorageFileGpsLocationProperties(
            StorageFile file,
            GpsPropertyWrapper gpsProperties)
        {
            // Only JPEG files get GPS properties; any other type is left unchanged and still
            // reports true.
            if (file.ContentType == JpegContentType)
            {
                try
                {
                    await file.Properties.SavePropertiesAsync(gpsProperties.GetPropertySaveDictionary());
                }
                catch (UnauthorizedAccessException)
                {
                    // Cannot set file properties for this file.
                    // Just proceed without setting the gps location of this file.
                    return false;
                }
            }

            // True means either saved or skipped as not JPEG; false only when the save was
            // refused.
            return true;
        }

        public static async Task<bool> SetFileDateTaken(DateTimeOffset timestamp, string destinationFile)
        {
            // Unlike SetFileGpsLocation, a missing file here is not caught and the exception
            // reaches the caller.
            StorageFile file = await StorageFile.GetFileFromPathAsync(destinationFile);
            return await SetStorageFileDateTaken(file, timestamp);
        }

        public static async Task<bool> SetStorageFileDateTaken(StorageFile file, DateTimeOffset timestamp)
        {
            // A null file or a non-JPEG file is skipped and still reports true.
            if (file != null && file.ContentType == JpegContentType)
            {
                ImageProperties destinationProperties = await file.Properties.GetImagePropertiesAsync();

                // Set only if the properties are available
                if (destinationProperties != null)
                {
                    destinationProperties.DateTaken = timestamp;

                    // Save the updated properties
                    try
                    {
                        await destinationProperties.SavePropertiesAsync();
                    }
                    catch (UnauthorizedAccessException)
                    {
                        // Cannot set file properties for this file.
                        // Just proceed without setting the date taken of this file.
                        return false;
                    }
                }
            }

            return true;
        }
    }
}
