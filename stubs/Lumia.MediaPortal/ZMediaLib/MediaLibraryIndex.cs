// Stand-in for the phone's media library (Lumia.MediaPortal.ZMediaLib): the library's index of ids and capture apps.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace Lumia.MediaPortal.ZMediaLib
{
    /// <summary>
    /// PHONE_STORAGE/MediaLibrary/index.json: for each camera roll file name, its unique id and
    /// capture app id. The thumbnails are PHONE_STORAGE/MediaLibrary/Thumbnails/{unique id}.jpg.
    /// Every call reads the file afresh, so all portals see the same library; calls are serialized.
    /// </summary>
    internal static class MediaLibraryIndex
    {
        internal sealed class Entry
        {
            public Guid UniqueId { get; set; }

            public Guid CaptureAppId { get; set; }
        }

        private static readonly object s_lock = new object();
        private static readonly JsonSerializerOptions s_jsonOptions = new JsonSerializerOptions { WriteIndented = true };

        private static string LibraryFolder
        {
            get
            {
                string root = Environment.GetEnvironmentVariable("PHONE_STORAGE");
                string folder = Path.GetFullPath(Path.Combine(string.IsNullOrEmpty(root) ? "phone-storage" : root, "MediaLibrary"));
                Directory.CreateDirectory(folder);
                return folder;
            }
        }

        private static string IndexPath
        {
            get { return Path.Combine(LibraryFolder, "index.json"); }
        }

        public static string ThumbnailPath(Guid uniqueId)
        {
            string folder = Path.Combine(LibraryFolder, "Thumbnails");
            Directory.CreateDirectory(folder);
            return Path.Combine(folder, uniqueId.ToString("D") + ".jpg");
        }

        /// <summary>
        /// The entry of a file, made (with a new id and no capture app) when the file has none.
        /// </summary>
        public static Entry GetOrAdd(string fileName)
        {
            lock (s_lock)
            {
                Dictionary<string, Entry> entries = Load();
                Entry entry;
                if (!entries.TryGetValue(fileName, out entry))
                {
                    entry = new Entry { UniqueId = Guid.NewGuid(), CaptureAppId = Guid.Empty };
                    entries[fileName] = entry;
                    Save(entries);
                }
                return entry;
            }
        }

        /// <summary>
        /// Gives each of fileNames, the media files just listed in folder, an entry (a new one has
        /// a new id and no capture app), and drops the entries of files no longer in folder, with
        /// their thumbnails. Returns the entries of fileNames.
        /// </summary>
        public static Dictionary<string, Entry> Update(string folder, IEnumerable<string> fileNames)
        {
            lock (s_lock)
            {
                Dictionary<string, Entry> entries = Load();
                bool changed = false;
                var listed = new Dictionary<string, Entry>(StringComparer.Ordinal);
                foreach (string fileName in fileNames)
                {
                    Entry entry;
                    if (!entries.TryGetValue(fileName, out entry))
                    {
                        entry = new Entry { UniqueId = Guid.NewGuid(), CaptureAppId = Guid.Empty };
                        entries[fileName] = entry;
                        changed = true;
                    }
                    listed[fileName] = entry;
                }

                // A file made since the folder was listed keeps its entry.
                List<string> gone = entries.Keys
                    .Where(fileName => !listed.ContainsKey(fileName) && !File.Exists(Path.Combine(folder, fileName)))
                    .ToList();
                foreach (string fileName in gone)
                {
                    DeleteThumbnail(entries[fileName].UniqueId);
                    entries.Remove(fileName);
                    changed = true;
                }

                if (changed)
                {
                    Save(entries);
                }
                return listed;
            }
        }

        /// <summary>
        /// Keeps the capture app id of a file, adding its entry (with uniqueId) when it has none.
        /// </summary>
        public static void SetCaptureAppId(string fileName, Guid uniqueId, Guid captureAppId)
        {
            lock (s_lock)
            {
                Dictionary<string, Entry> entries = Load();
                Entry entry;
                if (!entries.TryGetValue(fileName, out entry))
                {
                    entry = new Entry { UniqueId = uniqueId };
                    entries[fileName] = entry;
                }
                entry.CaptureAppId = captureAppId;
                Save(entries);
            }
        }

        /// <summary>
        /// Drops the entry of a file and its thumbnail.
        /// </summary>
        public static void Remove(string fileName)
        {
            lock (s_lock)
            {
                Dictionary<string, Entry> entries = Load();
                Entry entry;
                if (entries.TryGetValue(fileName, out entry))
                {
                    entries.Remove(fileName);
                    Save(entries);
                    DeleteThumbnail(entry.UniqueId);
                }
            }
        }

        private static void DeleteThumbnail(Guid uniqueId)
        {
            File.Delete(ThumbnailPath(uniqueId));
        }

        /// <summary>
        /// The index as on disk; empty when there is none or it cannot be read.
        /// </summary>
        private static Dictionary<string, Entry> Load()
        {
            var entries = new Dictionary<string, Entry>(StringComparer.Ordinal);
            string path = IndexPath;
            if (File.Exists(path))
            {
                try
                {
                    var read = JsonSerializer.Deserialize<Dictionary<string, Entry>>(File.ReadAllText(path));
                    if (read != null)
                    {
                        foreach (KeyValuePair<string, Entry> pair in read.Where(pair => pair.Value != null))
                        {
                            entries[pair.Key] = pair.Value;
                        }
                    }
                }
                catch (JsonException)
                {
                    // A damaged index starts afresh.
                }
            }
            return entries;
        }

        /// <summary>
        /// Writes a new file and moves it over the index, so a reader never sees half of it.
        /// </summary>
        private static void Save(Dictionary<string, Entry> entries)
        {
            string path = IndexPath;
            string temporaryPath = path + "." + Guid.NewGuid().ToString("N") + ".tmp";
            var sorted = new SortedDictionary<string, Entry>(entries, StringComparer.Ordinal);
            File.WriteAllText(temporaryPath, JsonSerializer.Serialize(sorted, s_jsonOptions));
            File.Move(temporaryPath, path, true);
        }
    }
}
