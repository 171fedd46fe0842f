namespace Lumia.CreativeStudio.Model
{
    using System;
    using System.IO;
    using System.Threading.Tasks;
    using FiltersPipeline.Annotations;
    using Contracts;
    using Windows.Storage;
    using Utils.Native;

    /// <summary>
    /// IFileManager implementation
    /// </summary>
    public class FileManager : IFileManager
    {
        /// <summary>
        /// Jpeg file extension
        /// </summary>
        public const string JpegExtension = ".jpg";
        /// <summary>
        /// Png file extension
        /// </summary>
        public const string PngExtension = ".png";
        /// <summary>
        /// High resolution file identifier
        /// </summary>
        public const string MasterFileId = ".orig";
        /// <summary>
        /// Smart image file identifier
        /// </summary>
        public const string NarExtension = ".nar";
        /// <summary>
        /// DAT image file identifier
        /// </summary>
        public const string DatExtension = ".dat";
        /// <summary>
        /// Living images video file extension
        /// </summary>
        public const string LivingImagesExtension = ".mp4.thm";
        /// <summary>
        /// Living images thumb video file extension
        /// </summary>
        public const string LivingImagesThumbExtension = ".mp4.tnl";
        /// <summary>
        /// High resolution/high jpeg quality file name postfix
        /// </summary>
        public const string MasterFileAltId = "__highres";
        /// <summary>
        /// Cinemagraph identifier
        /// </summary>
        public const string CinemagraphIdentifier = "Cinemagraph";
        /// <summary>
        /// Smartshoot identifier
        /// </summary>
        public const string SmartshootIdentifier = "_Smart";
        /// <summary>
        /// Master file alternative identifier
        /// </summary>
        public const string HigressExtension = "__highres.jpg";
        private const string TempFile = "CSTemp.dat";

        /// <summary>
        /// Generates path with alternative high resolution/high Jpeg quality image identifier
        /// </summary>
        /// <param name="path">Path to be modified</param>
        /// <returns>returns resuting string</returns>
        public static string FormHighressPath(string path)
        {
            // The last extension is replaced, not kept. "C:\a\b.jpg" becomes
            // "C:\a\b__highres.jpg".
            return GetPathWithoutExtension(path) + HigressExtension;
        }

        /// <summary>
        /// Generates path with DotOrigExtension
        /// </summary>
        /// <param name="path">Path to be modified</param>
        /// <returns>returns resuting string</returns>
        public static string FormDotOrigPath(string path)
        {
            // Appends rather than replaces, so the original extension stays in the name. "b.jpg"
            // becomes "b.jpg.orig", which keeps it apart from the "__highres" form.
            return path + MasterFileId;
        }

        /// <summary>
        /// Generates path with LivingImages video extension
        /// </summary>
        /// <param name="path">Path to be modified</param>
        /// <returns>returns resuting string</returns>
        public static string FormLivingImagePath(string path)
        {
            // "b.jpg" becomes "b.mp4.thm". Only the last extension is swapped.
            return GetPathWithoutExtension(path) + LivingImagesExtension;
        }

        /// <summary>
        /// Changes extension to Jpeg
        /// </summary>
        /// <param name="path">Path to be modified</param>
        /// <returns>returns modified string</returns>
        public static string GetPathWithJpgExtension(string path)
        {
            return Path.ChangeExtension(path, JpegExtension);
        }

        /// <summary>
        /// Strips extension from path
        /// </summary>
        /// <param name="path">Path to be modified</param>
        /// <returns>returns resulting string</returns>
        public static string GetPathWithoutExtension(string path)
        {
            // Cuts only the last extension, so "C:\a\b.tar.jpg" becomes "C:\a\b.tar". A path with
            // no extension comes back unchanged.
            return path.Remove(path.Length - Path.GetExtension(path).Length);
        }

        /// <summary>
        /// Copies a file as a hidden file (to preserve master files)
        /// </summary>
        /// <param name="sourcePath">Path to source file</param>
        /// <param name="destinationPath">path to target file</param>
        /// <returns>task for completion</returns>
        public async Task<string> CopyFileAsHiddenAsync(string sourcePath, string destinationPath = null)
        {
            if (destinationPath == null)
                destinationPath = sourcePath;
            // The native copy runs on a pool thread so the caller is not blocked. A non-zero error
            // code is thrown inside the task and surfaces at the await.
            await Task.Run(() =>
                {
                    // FileHelper reports failure through a return code rather than by throwing.
                    // Zero means success, and the code is passed into the IOException.
                    int error = FileHelper.CopyFile(sourcePath, destinationPath + MasterFileId);
                    if (error != 0)
                        throw new IOException("Copying HiddenFile failed", error);
                });

            // The caller gets the hidden copy's path, which is the destination (or the source when
            // no destination is given) plus ".orig".
            return destinationPath + MasterFileId;
        }

        /// <summary>
        /// Copies file as a hidden file (to preserve master files)
        /// </summary>
        /// <param name="sourcePath">Path to source file</param>
        /// <param name="destinationPath">Path to target file</param>
        /// <returns>path to new file</returns>
        public string CopyFileAsHidden(string sourcePath, string destinationPath = null)
        {
            if (destinationPath == null)
                destinationPath = sourcePath;
            int error = FileHelper.CopyFile(sourcePath, destinationPath + MasterFileId);
            if (error != 0)
                throw new IOException("Copying HiddenFile failed", error);

            return destinationPath + MasterFileId;
        }
        
        /// <summary>
        /// Creates Temporary file to speed up save-process
        /// </summary>
        /// <param name="folder">Folder to store temp file</param>
        /// <returns>Temp file</returns>
        public async Task<StorageFile> CreateTempFileAsync(StorageFolder folder)
        {
            // Every temp file shares one fixed name, and ReplaceExisting discards any earlier one
            // in the folder. Only one temp file per folder can be live at a time.
            return await folder.CreateFileAsync(TempFile, CreationCollisionOption.ReplaceExisting);
        }

        /// <summary>
        /// Saves a new file and executes an operation on the given stream 
        /// </summary>
        /// <param name="path">Path to the new file</param>
        /// <param name="func">Function to execute on the stream aka Writes</param>
        /// <returns>Task for completion</returns>
        public async Task SaveNewFileAsync(string path, Action<Stream> func)
        {
            StorageFolder folder = await GetFolderAsync(path);

            // The folder and file name are split so the file can be created through the storage
            // API. Under a name collision the saved name can differ from the one in the path.
            string fileName = Path.GetFileName(path);
            await CreateFileAsync(fileName, folder, func);
        }

        /// <summary>
        /// Saves a new file with selected storagefolder and collision options
        /// </summary>
        /// <param name="fileName">filename</param>
        /// <param name="folder">storagefolder</param>
        /// <param name="func">function to execute</param>
        /// <param name="option">collision option</param>
        /// <returns>task instance for completion</returns>
        public Task SaveNewFileAsync(string fileName, StorageFolder folder, Action<Stream> func, CreationCollisionOption option)
        {
            return CreateFileAsync(fileName, folder, func, option);
        }

        /// <summary>
        /// Saves a new master file
        /// </summary>
        /// <param name="fileName">file that master file describes</param>
        /// <param name="func">Action to be executed on the stream</param>
        public void SaveMasterFile(string fileName, Action<Stream> func)
        {
            using (var ms = new MemoryStream())
            {
                // The whole image is rendered into memory first. If func throws, no master file is
                // written.
                func(ms);
                byte[] buffer = ms.ToArray();
                // The master file is written next to fileName with ".orig" appended, the same
                // naming FormDotOrigPath produces.
                int error = FileHelper.WriteFile(buffer, 0, buffer.Length, fileName + MasterFileId);
                if (error != 0)
                    throw new IOException("Saving MasterFile failed", error);
            }
        }

        /// <summary>
        /// Replaces content of the given file with new content
        /// </summary>
        /// <param name="file">File to replace</param>
        /// <param name="func">Action to be executed on the stream</param>
        /// <returns>task for completion</returns>
        public async Task ReplaceFileContentAsync(StorageFile file, Action<Stream> func)
        {
            using (var stream = await file.OpenStreamForWriteAsync())
            {
                stream.SetLength(0);
                func(stream);
                // The flush happens inside the using so the content func wrote reaches the file
                // before the stream is disposed.
                stream.Flush();
            }
        }

        /// <summary>
        /// Replaces content of the given file with new content
        /// </summary>
        /// <param name="imagePath">file where content is saved</param>
        /// <param name="func">Action to execute on the stream</param>
        public void ReplaceFileContent(string imagePath, Action<Stream> func)
        {
            using (var ms = new MemoryStream())
            {
                // The content is fully built in memory before the target file is opened. If func
                // throws, the file on disk is not touched.
                func(ms);
                // Without this rewind, CopyTo would start at the end of the stream and copy
                // nothing.
                ms.Position = 0;

                using (FileStream fileStream = File.OpenWrite(imagePath))
                {
                    fileStream.SetLength(0);
                    ms.CopyTo(fileStream);
                    fileStream.Flush();
                }
            }
        }

        /// <summary>
        /// Returns StorageFolder by file path
        /// </summary>
        /// <param name="path">path to file that the storage folder is related to</param>
        /// <returns>Task for completion</returns>
        public Task<StorageFolder> GetFolderAsync([NotNull] string path)
        {
            // Only the directory part of the path is used. The file itself does not need to exist
            // yet.
            return StorageFolder.GetFolderFromPathAsync(Path.GetDirectoryName(path)).AsTask();
        }

        /// <summary>
        /// Moves and replaces destinationFile with sourceFile
        /// </summary>
        /// <param name="sourceFile">File to be moved</param>
        /// <param name="destinationFolder">Destination folder</param>
        /// <param name="fileName">file to be replaces with</param>
        /// <param name="option">Collision option</param>
        /// <returns>Task for completion</returns>
        public Task MoveAndReplaceAsync(StorageFile sourceFile, StorageFolder destinationFolder, string fileName, NameCollisionOption option)
        {
            return sourceFile.MoveAsync(destinationFolder, fileName, option).AsTask();
        }

        /// <summary>
        /// Deletes image
        /// </summary>
        /// <param name="imagePath">Target path to be removed</param>
        /// <returns>true if the image was deleted</returns>
        public bool DeleteFile(string imagePath)
        {
            // Only a return of exactly 1 counts as deleted. Any other value gives false.
            return FileHelper.DeleteImage(imagePath) == 1;
        }

        private async Task CreateFileAsync(string fileName, StorageFolder folder, Action<Stream> func,
            CreationCollisionOption option = CreationCollisionOption.GenerateUniqueName)
        {
            // GenerateUniqueName never overwrites an existing file. If the name is taken, the file
            // is created under a new name, so the name the caller passed may not be the name that
            // ends up on disk.
            StorageFile file = await folder.CreateFileAsync(fileName, option);

            using (Stream stream = await file.OpenStreamForWriteAsync())
            {
                func(stream);
                stream.Flush();
            }
        }

        /// <summary>
        /// Deletes image
        /// </summary>
        /// <param name="filePath">Target path to be removed</param>
        /// <returns>Task for completion</returns>
        public async Task DeleteFileAsync(string filePath)
        {
            // A missing file is not treated as an error; the method just returns.
            if (!File.Exists(filePath))
                return;

            StorageFile file = await StorageFile.GetFileFromPathAsync(filePath);
            // Null is checked before deleting, so only a file that was actually obtained is
            // deleted.
            if (file != null)
                await file.DeleteAsync();
        }
    }
}
