// Stand-in for the photo editor's native file helper (Lumia.CreativeStudio.Utils.Native.FileHelper): copies, writes and deletes picture files on the machine's files, answering with the native return codes.
using System;
using System.IO;

namespace Lumia.CreativeStudio.Utils.Native
{
    public static class FileHelper
    {
        /// <summary>
        /// Copies the file over any file at the destination and marks the copy hidden; 0 when
        /// done, else the failure's code.
        /// </summary>
        public static int CopyFile(string sourcePath, string destinationPath)
        {
            return Run(() =>
            {
                File.Copy(sourcePath, destinationPath, true);
                File.SetAttributes(destinationPath, File.GetAttributes(destinationPath) | FileAttributes.Hidden);
            });
        }

        /// <summary>
        /// Writes count bytes of the buffer from offset into the file, replacing it; 0 when done,
        /// else the failure's code.
        /// </summary>
        public static int WriteFile(byte[] buffer, int offset, int count, string path)
        {
            return Run(() =>
            {
                using (var stream = new FileStream(path, FileMode.Create, FileAccess.Write))
                {
                    stream.Write(buffer, offset, count);
                }
            });
        }

        /// <summary>
        /// 1 when the picture was there and is deleted, else 0.
        /// </summary>
        public static int DeleteImage(string path)
        {
            if (!File.Exists(path))
            {
                return 0;
            }
            return Run(() => File.Delete(path)) == 0 ? 1 : 0;
        }

        private static int Run(Action action)
        {
            try
            {
                action();
                return 0;
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                return e.HResult != 0 ? e.HResult : 1;
            }
        }
    }
}
