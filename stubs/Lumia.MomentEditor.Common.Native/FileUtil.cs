// Stand-in for the moment editor's native file helper (Lumia.MomentEditor.Common.Native): the machine's files.
using System;
using System.IO;

namespace Lumia.MomentEditor.Common.Native
{
    public static class FileUtil
    {
        public static bool FileExists(string path)
        {
            return File.Exists(path);
        }

        /// <summary>
        /// Sets the file's creation, last access, last write and change times; a time of
        /// DateTimeOffset.MinValue leaves that one as it is. The change time is the file system's
        /// own and is never set here. False when the file can't be changed.
        /// </summary>
        public static bool SetFileTime(string path, DateTimeOffset creationTime, DateTimeOffset lastAccessTime, DateTimeOffset lastWriteTime, DateTimeOffset changeTime)
        {
            try
            {
                if (creationTime != DateTimeOffset.MinValue)
                {
                    File.SetCreationTimeUtc(path, creationTime.UtcDateTime);
                }
                if (lastAccessTime != DateTimeOffset.MinValue)
                {
                    File.SetLastAccessTimeUtc(path, lastAccessTime.UtcDateTime);
                }
                if (lastWriteTime != DateTimeOffset.MinValue)
                {
                    File.SetLastWriteTimeUtc(path, lastWriteTime.UtcDateTime);
                }
                return true;
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                return false;
            }
        }
    }
}
