using System;
using System.Collections.Generic;
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.Foundation;
using AlbumUserControlInterface;
using Lumia.MediaPortal.Base;

namespace Lumia.CameraApp.Models
{
    /// <summary>
    /// Lists saved media files first, then burst images not yet saved, as one index space; the
    /// burst part is sized from the first set of temp paths received.
    /// </summary>
    public class CameraRollItemList : ICameraRollItemList, IMediaContentList
    {
        private IMediaPortal m_mediaPortal;
        private bool m_isLowMem;
        private bool m_isPlayLivingImages;
        private string[] m_initialBarcImagePaths;
        private string[] m_currentBarcImagePaths;
        private List<ICameraRollBarcItem> m_liveBarcItems;
        private CameraRollIndexMapper m_cameraRollIndexMapper;
        private Cache<int, ICameraRollItem> m_cache;

        public CameraRollItemList(IMediaPortal portal, bool isLowMem = false, bool isPlayLivingImages = true)
        {
            m_mediaPortal = portal;
            m_isLowMem = isLowMem;
            m_isPlayLivingImages = isPlayLivingImages;
            m_liveBarcItems = new List<ICameraRollBarcItem>();
            // Holds only five built items, so a viewer scrolling back and forth rebuilds items
            // from the media portal.
            m_cache = new Cache<int, ICameraRollItem>(5);
        }

        public IAsyncOperation<int> CountAsync()
        {
            return AsyncInfo.Run<int>(
                async (t) =>
                {
                    // Counts the first burst path set, not the latest, so the count stays stable
                    // while temp files are saved and removed.
                    return m_mediaPortal.MediaFileList.Count + (m_initialBarcImagePaths != null
                        ? m_initialBarcImagePaths.Length
                        : 0);
                });
        }

        public IAsyncOperation<IMediaContentItem> GetAtAsync(int index)
        {
            // The mapper is built on first use, so it reflects whatever burst paths were set
            // before the first lookup.
            if (m_cameraRollIndexMapper == null)
            {
                m_cameraRollIndexMapper = CreateCameraRollIndexMapper();
            }
            // The mapped index, not the caller's, keys the cache and selects the source list.
            index = m_cameraRollIndexMapper.MapIndex(index);

            return AsyncInfo.Run<IMediaContentItem>(
                async (workItem) =>
                {
                    ICameraRollItem item = m_cache.Get(index);

                    if (item == null)
                    {
                        int mediaPortalItemCount = m_mediaPortal.MediaFileList.Count;
                        int totalItemCount = TotalItemCount();

                        // An out-of-range index yields null, and that null is cached too, so a
                        // later fetch of the same index returns null until the cache is reset.
                        if (index >= 0 && index < totalItemCount)
                        {
                            if (index < mediaPortalItemCount)
                            {
                                item = new CameraRollBasicItem(
                                    m_mediaPortal.MediaFileList[index],
                                    m_isLowMem,
                                    m_isPlayLivingImages);
                            }
                            else
                            {
                                CameraRollBarcItem bitem = new CameraRollBarcItem(
                                    m_initialBarcImagePaths[index - mediaPortalItemCount]);
                                // A burst item whose temp path is no longer among the current
                                // paths is marked ready at once.
                                UpdateBarcItemReadiness(bitem);
                                m_liveBarcItems.Add(bitem);
                                // The handler drops the item from the live list and the cache when
                                // the viewer releases it, so it stops receiving readiness updates.
                                bitem.Released += BarcItem_Released;
                                item = bitem;
                            }
                        }

                        m_cache.Add(index, item);
                    }

                    return item;
                });
        }

        public void RemoveAt(int index)
        {
            if (m_cameraRollIndexMapper != null)
            {
                // Maps only if a mapper exists; with none yet built the raw index is used as is.
                index = m_cameraRollIndexMapper.MapIndex(index);
            }

            // media portal index going to be different now

            int mediaPortalItemCount = 0;
            if (m_mediaPortal != null && m_mediaPortal.MediaFileList != null)
            {
                mediaPortalItemCount = m_mediaPortal.MediaFileList.Count;
            }

            if (index < mediaPortalItemCount)
            {
                m_mediaPortal.MediaFileList.RemoveAt(index);
            }
            else
            {
                RemoveBarcItem(index - mediaPortalItemCount);
            }

            // after single item removed, the mapping needs to be updated

            m_cameraRollIndexMapper = CreateCameraRollIndexMapper();

            if (m_cache != null)
            {
                m_cache.Reset();
            }
        }

        public void SetBarcTempImagePaths(string[] paths)
        {
            // The latest paths decide readiness; the first set stays fixed as the burst entries of
            // the list.
            m_currentBarcImagePaths = paths;

            if (m_initialBarcImagePaths == null)
            {
                m_initialBarcImagePaths = paths;
            }

            // Re-checks every live burst item so ones whose temp file has gone become ready.
            for (int i = 0; i < m_liveBarcItems.Count; ++i)
            {
                UpdateBarcItemReadiness(m_liveBarcItems[i]);
            }
        }

        // Total item count = media item count + Temporary BarC image count.

        private int TotalItemCount()
        {
            int itemCount = m_mediaPortal.MediaFileList.Count;

            if (m_initialBarcImagePaths != null)
            {
                itemCount += m_initialBarcImagePaths.Length;
            }

            return itemCount;
        }

        private DateTime DateToUtc(DateTimeOffset date)
        {
            DateTime utcDate = date.UtcDateTime;
            // Drops the sub-second part, so two times within the same second compare equal.
            return new DateTime(utcDate.Year, date.UtcDateTime.Month, date.UtcDateTime.Day, date.UtcDateTime.Hour, date.UtcDateTime.Minute, date.UtcDateTime.Second);
        }

        private void UpdateBarcItemReadiness(ICameraRollBarcItem item)
        {
            bool isStillInTemp = false;
            if (m_currentBarcImagePaths != null)
            {
                for (int i = 0; i < m_currentBarcImagePaths.Length; ++i)
                {
                    if (item.TempPath == m_currentBarcImagePaths[i])
                    {
                        isStillInTemp = true;
                        break;
                    }
                }
            }
            if (!isStillInTemp)
            {
                item.SetReady();
            }
        }

        private void BarcItem_Released(object sender, EventArgs e)
        {
            ICameraRollBarcItem item = (ICameraRollBarcItem)sender;
            item.Released -= BarcItem_Released;
            m_liveBarcItems.Remove(item);

            m_cache.Remove(item);
        }

        private CameraRollIndexMapper CreateCameraRollIndexMapper()
        {
            CameraRollIndexMapper mapper = new CameraRollIndexMapper();
            CameraRollMediaFileListDataGetter test1 = new CameraRollMediaFileListDataGetter(m_mediaPortal.MediaFileList);
            CameraRollItemListDataGetter test2 = new CameraRollItemListDataGetter(m_initialBarcImagePaths);
            mapper.Init(test1, test2);
            return mapper;
        }

        private void RemoveBarcItem(int barcIndex)
        {
            if (m_initialBarcImagePaths != null)
            {
                int barcCount = m_initialBarcImagePaths.Length;
                // An out-of-range burst index leaves the list unchanged.
                if (barcCount > 1 && barcIndex < barcCount)
                {
                    List<string> temp = new List<string>(m_initialBarcImagePaths);

                    temp.RemoveAt(barcIndex);

                    m_initialBarcImagePaths = temp.ToArray();
                }
                else if (barcCount == 1 && barcIndex == 0)
                {
                    // Removing the last burst entry clears the array, so the count falls back to
                    // media files only.
                    m_initialBarcImagePaths = null;
                }
            }
        }
    }
}
