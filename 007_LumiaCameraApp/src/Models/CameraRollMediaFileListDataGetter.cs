using System;
using System.Collections.Generic;
using System.Linq;
using Lumia.MediaPortal.Base;

namespace Lumia.CameraApp.Models
{
    /// <summary>
    /// Implements predefined interface to get contextual data index.
    /// Provides actual index data from media file collection (lumia camera roll).
    /// </summary>
    /// <seealso cref="Lumia.CameraApp.Models.ICameraRollItemListDataGetter" />
    public class CameraRollMediaFileListDataGetter : ICameraRollItemListDataGetter
    {
        /// <summary>
        /// May be null, which counts as an empty camera roll.
        /// </summary>
        private IList<IMediaFile> m_mediaFileList;

        /// <summary>
        /// Initializes a new instance of the CameraRollMediaFileListDataGetter class.
        /// </summary>
        /// <param name="mediaFileList">The media file list.</param>
        public CameraRollMediaFileListDataGetter(IList<IMediaFile> mediaFileList)
        {
            m_mediaFileList = mediaFileList;            
        }

        /// <summary>
        /// Gets the number of elements in media file list.
        /// </summary>
        /// <value>
        /// Media file list item count.
        /// </value>
        public int Count
        {
            get 
            {
                int returnValue = 0;
                // Empty camera roll                
                if (m_mediaFileList != null)
                {
                    returnValue = m_mediaFileList.Count;
                }

                return returnValue; 
            }
        }

        /// <summary>
        /// Gets the date time and sequence index for given item.
        /// </summary>
        /// <param name="index">The index of desired item.</param>
        /// <returns>
        /// Date time and sequence index pair for item with given index.
        /// </returns>
        public DateTimeIndexComparable GetDateTimeAndSequenceIndex(int index)
        {
            DateTimeIndexComparable returnValue = null;
            // Indexes at or past Count, including any index on a null list, return null rather
            // than throwing; negative indexes are not checked.
            if (index < Count)
            {
                // Camera Roll item date time presented as part of filename, but sometimes (camera roll warm up phase) camera roll date time parsing as filename failed,
                // if so , we got DateTimeOffset value from Mediafile. This is a way to get DateTimeOffset and sequence index separately.                               
                try
                {
                    string fileName = m_mediaFileList.ElementAt(index).FilePath;
                    // Date and sequence come from the file name so shots taken in the same second
                    // still order by sequence.
                    returnValue = new DateTimeIndexComparable(CameraRollFileNameParser.ParseDateTime(fileName), CameraRollFileNameParser.ParseIndex(fileName));
                }
                catch // Provide index directly from obtained MediaFile object
                {
                    DateTimeOffset dateTimeOffset = m_mediaFileList.ElementAt(index).DateCreated;
                    returnValue = new DateTimeIndexComparable(dateTimeOffset.UtcDateTime, 0);
                }
            }

            return returnValue;
        }
    }
}
