using System;
using System.Linq;
using System.Text;
using System.Diagnostics;

namespace Lumia.CameraApp.Models
{
    /// <summary>
    /// Index mapper that handles the mapping of the element indexes of the reorderable list.
    /// 
    /// When the result of a film mode photo is rendered to the queue list
    /// its index between the film mode associated images must be found. 
    /// Because all the list items are sorted by DateTime, it's possible to
    /// find the right index with just a simple for loop.
    /// 
    /// The result is a lookup table that is later used to map an
    /// index of the reorderable list to the correct index. When the
    /// index is greater than or equal to reorderingStartIndex and
    /// index - reorderingStartIndex is less than the lookup table's length,
    /// use the value fetched from the table, otherwise use
    /// the requested index.
    /// </summary>
    public class CameraRollIndexMapper
    {
        /// <summary>
        /// Null means no mapping, and MapIndex then returns every index unchanged.
        /// </summary>
        internal int[] m_indexMappingLUT = null;
        /// <summary>
        /// Keeps its previous value when Init skips work or throws.
        /// </summary>
        internal int m_reorderingStartIndex = 0;

        public void Init( ICameraRollItemListDataGetter readyItems, ICameraRollItemListDataGetter queueItems )
        {
            try
            {
                // With either list empty, both fields keep their previous values.
                if( readyItems != null && readyItems.Count > 0 && queueItems != null && queueItems.Count > 0 )
                {
                    // The queue is merged oldest first, whatever order it comes in; its items keep
                    // their own indexes.
                    int[] order = Enumerable.Range(0, queueItems.Count).OrderBy(i => queueItems.GetDateTimeAndSequenceIndex(i)).ToArray();
                    var ascending = new OrderedItems(queueItems, order);
                    int readyCount = readyItems.Count;
                    m_reorderingStartIndex = FindFirstIndexToBeMapped(readyItems, ascending);
                    m_indexMappingLUT = CreateIndexMappingLookupTable(readyItems, ascending, m_reorderingStartIndex)
                        .Select(i => i < readyCount ? i : readyCount + order[i - readyCount]).ToArray();
                }
            }
            catch( Exception )
            {
                // Any failure, such as a name that cannot be parsed, disables the mapping rather
                // than leaving a partial table.
                m_indexMappingLUT = null;
            }
        }

        /// <summary>
        /// Gets a new index value fetched from the LUT table if the index is qualified.
        /// If the index cannot be qualified index is left untouched
        /// </summary>
        /// <param name="index">Desired index value</param>
        /// <returns>Qualified or unqualified index value</returns>
        public int MapIndex(int index)
        {
            int newIndex = index;

            // Only update the mapping if one exists and the new index is within the calculated LUT
            if (
                (m_indexMappingLUT != null)
                && index >= m_reorderingStartIndex
                && index - m_reorderingStartIndex < m_indexMappingLUT.Length
                )
            {
                newIndex = m_indexMappingLUT[index - m_reorderingStartIndex];
            }

            return newIndex;
        }

        private int FindFirstIndexToBeMapped( ICameraRollItemListDataGetter readyItems, ICameraRollItemListDataGetter queueItems )
        {
            // Stays 0 when no ready item is at or before the newest queued item, so mapping then
            // starts at the head.
            int firstMappedIndex = 0;

            // Find the first index of readyItems that needs to be taken
            // into account in the reordering process.

            // The first item in this sorted queue list is the oldest, where the reordering starts
            DateTimeIndexComparable maxValue = queueItems.GetDateTimeAndSequenceIndex(0);

            // And that's the place where this video's film assets SHOULD be positioned in the ready sorted order, because
            // readyItems are in right position in the sequence already apart from our current processed item
            for (int readyIndex = readyItems.Count - 1; readyIndex >= 0; readyIndex--)
            {
                DateTimeIndexComparable comparable = readyItems.GetDateTimeAndSequenceIndex(readyIndex);

                // Scans from the end and stops at the last ready item that compares less than or
                // equal to the oldest queued item.
                if (comparable.CompareTo(maxValue) <= 0)
                {
                    firstMappedIndex = readyIndex;
                    break;
                }
            }

            return firstMappedIndex;
        }

        private int[] CreateIndexMappingLookupTable( ICameraRollItemListDataGetter readyItems, ICameraRollItemListDataGetter queueItems, int reorderingStartIndex )
        {
            int[] newIndexMappingLUT = null;

            if (readyItems != null && queueItems != null)
            {
                int readyCount = readyItems.Count;
                int queueCount = queueItems.Count;
                int combinedCount = readyCount + queueCount;

                // Allocate a mapper for rearranging the indexes
                int lookupTableLength = combinedCount - reorderingStartIndex;
                // Ready items keep their own indexes, and queue items get indexes after them, from
                // readyCount to combinedCount - 1.
                int intArrayIndex = reorderingStartIndex;
                int queueItemIndex = readyCount;
                int lutArrayIndex = 0;

                // Example: with 5 ready, 2 queued and a start index of 3, the table holds 4
                // entries covering combined indexes 3 to 6.
                newIndexMappingLUT = new int[lookupTableLength];

                while (lutArrayIndex < lookupTableLength)
                {
                    // Merge step: the smaller of the two current items comes first, and on a tie
                    // the ready item wins.
                    if ((intArrayIndex < readyCount) && (queueItemIndex < combinedCount))
                    {
                        DateTimeIndexComparable readyItemDT = readyItems.GetDateTimeAndSequenceIndex(intArrayIndex);
                        DateTimeIndexComparable queueItemDT = queueItems.GetDateTimeAndSequenceIndex(queueItemIndex - readyCount);

                        if (readyItemDT.CompareTo(queueItemDT) <= 0)
                        {
                            newIndexMappingLUT[lutArrayIndex++] = intArrayIndex++;
                        }
                        else
                        {
                            newIndexMappingLUT[lutArrayIndex++] = queueItemIndex++;
                        }
                    }
                    else if (intArrayIndex < readyCount)
                    {
                        newIndexMappingLUT[lutArrayIndex++] = intArrayIndex++;
                    }
                    else if (queueItemIndex < combinedCount)
                    {
                        newIndexMappingLUT[lutArrayIndex++] = queueItemIndex++;
                    }
                }
            }

            return newIndexMappingLUT;
        }

        /// <summary>
        /// The items of a list in the given order.
        /// </summary>
        private sealed class OrderedItems : ICameraRollItemListDataGetter
        {
            private readonly ICameraRollItemListDataGetter m_items;
            private readonly int[] m_order;

            public OrderedItems(ICameraRollItemListDataGetter items, int[] order)
            {
                m_items = items;
                m_order = order;
            }

            public int Count
            {
                get { return m_order.Length; }
            }

            public DateTimeIndexComparable GetDateTimeAndSequenceIndex(int index)
            {
                return m_items.GetDateTimeAndSequenceIndex(m_order[index]);
            }
        }

        [Conditional("DEBUG")]
        private void PrintDebugInformation( long elapsedMilliseconds )
        {
            if( m_indexMappingLUT != null )
            {
                StringBuilder sb = new StringBuilder("Index mapping LUT:\n");
                int n = m_indexMappingLUT.Length;
                for (int i = 0; i < n; i++)
                {
                    // The text is built but never written out.
                    sb.Append( "" + ( m_reorderingStartIndex + i ) + " => " + m_indexMappingLUT[i] + "\n" );
                }
            }
        }
    }
}
