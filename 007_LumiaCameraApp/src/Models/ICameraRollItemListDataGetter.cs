using System;

namespace Lumia.CameraApp.Models
{
    /// <summary>
    /// Used for retrieval of camera roll item list data.
    /// </summary>
    public interface ICameraRollItemListDataGetter
    {
        /// <summary>
        /// Total number of items in the collection.
        /// </summary>
        int Count { get; }

        /// <summary>
        /// Used for retrieval of camera roll item date and sequence data.
        /// </summary>
        /// <param name="index">Index of the item to query.</param>
        /// <returns>Comparable date and sequence parameters.</returns>
        DateTimeIndexComparable GetDateTimeAndSequenceIndex(int index);
    }
}
