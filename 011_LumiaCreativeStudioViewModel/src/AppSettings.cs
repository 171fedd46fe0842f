using System.Collections.Generic;
using System.IO.IsolatedStorage;
using Lumia.CreativeStudio.FiltersPipeline.Annotations;
using Lumia.CreativeStudio.Model;
using Lumia.CreativeStudio.Model.Contracts;
using Lumia.Imaging;
using Lumia.Metadata;

namespace Lumia.CreativeStudio.ViewModel
{
    using System;

    public static class AppSettings
    {
        /// <summary>
        /// Upper bound on the recent-pictures list.
        /// </summary>
        public const int MainPageImageGridCount = 13;

		private static IsolatedStorageSettings Settings
		{
			get { return IsolatedStorageSettings.ApplicationSettings; }
		}

        public static void Add(string key, object value)
        {
			Settings.Add(key, value);
        }

        /// <summary>
        /// Overwrites any existing entry, unlike Add, which fails on an existing key.
        /// </summary>
        public static void Update(string key, List<string> latestEdited)
        {
            Settings[key] = latestEdited;
        }

        public static bool Contains(string key)
        {
			return Settings.Contains(key);
        }

        public static bool TryGetValue<T>(string key, out T value)
        {
			return Settings.TryGetValue(key, out value);
        }

        public static List<string> GetLatestEditedPictures()
        {
            List<string> latestEdited;

            // A missing entry yields a new empty list that is not stored.
            return TryGetValue("LatestEditedPictures", out latestEdited) == false ? new List<string>() : latestEdited;
        }

        public static void AddPictureToLatestEdited(string key, string name)
        {
            List<string> latestEdited;

            if (TryGetValue(key, out latestEdited))
            {
                // Newest first; with the bound of 13, a 14th insert drops the oldest at index 13,
                // so the list never exceeds 13.
                latestEdited.Insert(0, name);
                if (latestEdited.Count > MainPageImageGridCount)
                {
                    latestEdited.RemoveAt(MainPageImageGridCount);
                }
                // Reassigning marks the entry changed; nothing is persisted until Save.
                Update(key, latestEdited);
            }
            else
            {
                Add(key, new List<string> { name });
            }
        }

        /// <summary>
        /// Writes the image, its name, path, adjustments and view region; only Save persists the
        /// settings entries.
        /// </summary>
        public static void PreserveEditingState([NotNull] IEditingContext context)
        {
            StoreImage(context.Photo, IsolatedStorageFile.GetUserStoreForApplication());
            StoreImageName(context.Photo);
            StoreImagePath(context.Photo);
            StoreImageAdjusts(context.ImageAdjust, context.CurrentRegionOfInterest);
        }

        public static void Save()
        {
			// Flushes added data to isolated storage.
			Settings.Save();
        }

		private static void StoreImagePath([NotNull] ImageInfo imageInfo)
		{
			Settings.AddOrUpdateOrRemove("imagePath", imageInfo.ImagePath);
		}

		private static void StoreImageName([NotNull] ImageInfo imageInfo)
		{
			Settings.AddOrUpdateOrRemove("imageName", imageInfo.ImageName);
		}

        private static void StoreImage([NotNull] ImageInfo imageInfo, [NotNull] IsolatedStorageFile imageStorage)
        {
            // Raw bytes are stored only when the image has no path, since otherwise the path is
            // enough to reload it. An existing "imageData" file is overwritten.
            if (imageInfo.ImagePath == null)
            {
                using (IsolatedStorageFileStream stream = imageStorage.CreateFile("imageData"))
                {
                    stream.Write(imageInfo.ImageData, 0, imageInfo.ImageData.Length);
                }
            }
        }

		private static void StoreImageAdjusts([NotNull] ImageAdjustParams adjustParams, [NotNull] SinglePhotoViewerUserControl.RegionOfInterest roi)
        {
			Settings.AddOrUpdateOrRemove("ImageAdjust", adjustParams.ToDictionary());
			Settings.AddOrUpdateOrRemove("ImageCurrentRoi", roi.ToDictionary());

            // Masks are compressed before storing; with no mask the old key is removed so a stale
            // mask is not restored with new adjustments.
            if (adjustParams.DofEffect != null && adjustParams.DofEffect.HasMask)
            {
                var compressed = CompressionHelper.Compress(adjustParams.DofEffect.GetMaskData());
                Settings.AddOrUpdateOrRemove("dofMask", compressed);
            }
            else if(Contains("dofMask"))
            {
                Settings.Remove("dofMask");
            }

            if (adjustParams.ColorPopEffect != null && adjustParams.ColorPopEffect.HasMask)
            {
                var compressed = CompressionHelper.Compress(adjustParams.ColorPopEffect.GetMaskData());
                Settings.AddOrUpdateOrRemove("colorpopData", compressed);
            }
            else if (Contains("colorpopData"))
            {
                Settings.Remove("colorpopData");
            }
        }
    }
}
