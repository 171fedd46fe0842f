using System;

namespace Lumia.CameraApp.Models
{
    public class DateTimeIndexComparable : IComparable<DateTimeIndexComparable>
    {
        public DateTime DateTime { get; set; }
        public int SequenceIndex { get; set; }

        public DateTimeIndexComparable( DateTime dateTime, int index )
        {
            DateTime = dateTime;
            SequenceIndex = index;
        }

        public int CompareTo(DateTimeIndexComparable other)
        {
            int result = 0;

            // Orders by time first; SequenceIndex breaks ties, so names with the same second still
            // sort in a stable order.
            if (DateTime > other.DateTime)
            {
                result = 1;
            }
            else if (DateTime == other.DateTime)
            {
                if (SequenceIndex > other.SequenceIndex)
                {
                    result = 1;
                }
                else if (SequenceIndex < other.SequenceIndex)
                {
                    result = -1;
                }
                else
                {
                    result = 0;
                }
            }
            else
            {
                result = -1;
            }

            return result;
        }
    }
}
