using Lumia.CameraApp.Models;

namespace Lumia.CameraApp.Models
{
    public class CameraRollItemListDataGetter : ICameraRollItemListDataGetter
    {
        private string[] m_fileNames;

        public int Count
        {
            get
            {
                int count = 0;

                if (m_fileNames != null)
                {
                    count = m_fileNames.Length;
                }

                return count;
            }
        }

        public CameraRollItemListDataGetter(string[] fileNames)
        {
            m_fileNames = fileNames;
        }

        public DateTimeIndexComparable GetDateTimeAndSequenceIndex( int index )
        {
            DateTimeIndexComparable returnValue = null;

            // Returns null for an index past the end; a negative index still throws.
            if (m_fileNames != null && index < Count)
            {
                string fileName = m_fileNames[index];

                // Throws if the name has no readable date part; the index falls back to 0.
                returnValue = new DateTimeIndexComparable(CameraRollFileNameParser.ParseDateTime(fileName), CameraRollFileNameParser.ParseIndex(fileName));
            }

            return returnValue;
        }
    }
}
