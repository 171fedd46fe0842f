using System;
using System.IO;
using System.Threading.Tasks;

using Lumia.CreativeStudio.Model;
using Lumia.CreativeStudio.Utils;

using Windows.Storage;

namespace Lumia.CreativeStudio.Model.Contracts
{
    /// <summary>
    /// Interface for Manager class that manages the edited file saving and 
    /// editing session states.
    /// </summary>
    public interface IFileManager
    {
        /// <summary>
        /// Copy original file as hidden for dot orig
        /// </summary>
        /// <param name="sourcePath">Path of the image file Example: "Picture/Filters/a.jpg" </param>
        /// <param name="destinationPath">destination path</param>
        /// <returns>full path of copied file</returns>
        Task<string> CopyFileAsHiddenAsync(string sourcePath, string destinationPath = null);

        /// <summary>
        /// Synchronous counterpart of CopyFileAsHiddenAsync, with the same parameters and the
        /// copied file's path as the result.
        /// </summary>
        string CopyFileAsHidden(string sourcePath, string destinationPath = null);

        /// <summary>
        /// Save file
        /// </summary>
        /// <param name="path">destination path</param>
        /// <param name="func">Func that should be called to decode and save image</param>
        /// <returns>Task</returns>
        Task SaveNewFileAsync(string path, Action<Stream> func);

        /// <summary>
        /// Creates the file in the given folder. The option controls what happens when the name
        /// already exists: replace, rename, fail or open.
        /// </summary>
        Task SaveNewFileAsync(string fileName, StorageFolder folder, Action<Stream> func, CreationCollisionOption option);

        /// <summary>
        /// Replace file content
        /// </summary>
        /// <param name="file">Path of the file want to replace</param>
        /// <param name="func">Action that want to take consume the stream</param>
        /// <returns>Task</returns>
        Task ReplaceFileContentAsync(StorageFile file, Action<Stream> func);

        /// <summary>
        /// Synchronous counterpart of ReplaceFileContentAsync, taking a path instead of a
        /// StorageFile.
        /// </summary>
        void ReplaceFileContent(string imagePath, Action<Stream> func);

        /// <summary>
        /// Creates a temp file for decoding.
        /// </summary>
        /// <param name="folder">Folder that exists for storing file</param>
        /// <returns>Temp file for consuming the bytes</returns>
        Task<StorageFile> CreateTempFileAsync(StorageFolder folder);

        /// <summary>
        /// Resolves a folder path to a StorageFolder that the other methods can take as a
        /// parameter.
        /// </summary>
        Task<StorageFolder> GetFolderAsync(string path);

        /// <summary>
        /// Move file to new destination
        /// </summary>        
        /// <param name="sourceFile">source file</param>
        /// <param name="destinationFolder">destination folder</param>
        /// <param name="fileName">file name</param>
        /// <param name="collisionOption">rename, replace or fail in case of name collision</param>
        /// <returns>Task</returns>
        Task MoveAndReplaceAsync(StorageFile sourceFile, StorageFolder destinationFolder, string fileName, NameCollisionOption collisionOption);

        /// <summary>
        /// Delete image file and highress if case it exists.
        /// </summary>
        /// <param name="filePath">Image file path</param>
        /// <returns>Task</returns>
        Task DeleteFileAsync(string filePath);

        /// <summary>
        /// Delete current working file and highress
        /// </summary>
        /// <param name="imagePath">working file path</param>
        /// <returns>true if able to delete</returns>
        bool DeleteFile(string imagePath);

        /// <summary>
        /// Save MasterFile
        /// </summary>
        /// <param name="fileName">Name of the master file</param>
        /// <param name="func">Func that decodes the image data</param>
        void SaveMasterFile(string fileName, Action<Stream> func);
    }
}
