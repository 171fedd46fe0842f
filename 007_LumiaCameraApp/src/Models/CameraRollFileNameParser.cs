using System;
using System.Globalization;

namespace Lumia.CameraApp.Models
{
    /// <summary>
    /// Contains DateTime and sequence file naming conversion methods
    /// </summary>
    public class CameraRollFileNameParser
    {
        public const string IMAGE_NAME_PREFIX = "WP_";
        private static int m_imageNamePrefixLength = IMAGE_NAME_PREFIX.Length;
        public const string DATE_FORMAT_STRING = "yyyyMMdd_HH_mm_ss";
        private static int m_dateFormatStringLength = DATE_FORMAT_STRING.Length;
        public const string SEQUENCE_INDEX_CONTAINER = "()";
        public const string IMAGE_NAME_POSTFIX = ".jpg";

        /// <summary>
        /// Parses a filename and returns a DateTime value using a literal test matching.
        /// </summary>
        /// <param name="filePath">Name of the file to parse</param>
        /// <returns>DateTime value</returns>
        public static DateTime ParseDateTime(string filePath)
        {
            // Takes the 17 characters after the last "WP_", for example "20140102_03_04_05" from
            // "WP_20140102_03_04_05(2).jpg"; a shorter or malformed name throws.
            string fileName = filePath.Substring(filePath.LastIndexOf(IMAGE_NAME_PREFIX) + m_imageNamePrefixLength, m_dateFormatStringLength);

            return DateTime.ParseExact(fileName, DATE_FORMAT_STRING, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Parses a filename and returns a sequence index value using a literal test matching.
        /// </summary>
        /// <param name="filePath">Name of the file to parse</param>
        /// <returns>Sequence index number or 0 if not found</returns>
        public static int ParseIndex(string filePath)
        {
            int indexValue = 0;

            try
            {
                // Everything after the last '(' is kept; with no '(', LastIndexOf gives -1 and the
                // whole path is used.
                var sequenceIndexStart = filePath.LastIndexOf( SEQUENCE_INDEX_CONTAINER[ 0 ] ) + 1;
                var indexString = filePath.Substring( sequenceIndexStart );
                var sequenceIndexEnd = indexString.LastIndexOf( SEQUENCE_INDEX_CONTAINER[ 1 ] );
                // Needs at least one character before ')', so "()" and a missing ')' both give 0.
                if( sequenceIndexEnd > 0 )
                {
                    var numberString = indexString.Substring( 0, sequenceIndexEnd );
                    // A non-numeric value falls into the catch and gives 0.
                    indexValue = Convert.ToInt32( numberString );
                }
            }
            catch
            {
                indexValue = 0;
            }

            return indexValue;
        }

        public static string ConvertToFileName(DateTime dateTime, int index)
        {
            string fileName = IMAGE_NAME_PREFIX + dateTime.ToString(DATE_FORMAT_STRING, CultureInfo.InvariantCulture);

            // Index 0 and negative indexes get no brackets, which round-trips with ParseIndex
            // returning 0.
            if (index > 0)
            {
                fileName = fileName + SEQUENCE_INDEX_CONTAINER[ 0 ] 
                  + index + SEQUENCE_INDEX_CONTAINER[ 1 ];
            }
            
            // Example: 2014-01-02 03:04:05 with index 2 gives "WP_20140102_03_04_05(2).jpg".
            return fileName + IMAGE_NAME_POSTFIX;
        }
    }
}
