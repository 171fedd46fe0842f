// Stand-in for the Windows Runtime files and folders (Windows.Storage), over the machine's file system.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Storage.FileProperties;
using Windows.Storage.Streams;

namespace Windows.Storage
{
    public sealed class StorageFolder
    {
        internal StorageFolder(string path)
        {
            Path = path;
        }

        public string Path { get; }

        public IAsyncOperation<IReadOnlyList<StorageFile>> GetFilesAsync()
        {
            return Task.Run(() => (IReadOnlyList<StorageFile>)Directory.GetFiles(Path).Select(file => new StorageFile(file)).ToList()).AsAsyncOperation();
        }
    }

    public interface IStorageItem
    {
    }

    public interface IStorageFile : IStorageItem
    {
        string Path { get; }
    }

    public sealed partial class StorageFile : IStorageFile
    {
        internal StorageFile(string path)
        {
            Path = path;
        }

        public string Path { get; private set; }

        public string Name
        {
            get { return global::System.IO.Path.GetFileName(Path); }
        }

        public string FileType
        {
            get { return global::System.IO.Path.GetExtension(Path); }
        }

        /// <summary>
        /// The file must exist; a missing one fails the operation with FileNotFoundException.
        /// </summary>
        public static IAsyncOperation<StorageFile> GetFileFromPathAsync(string path)
        {
            return Task.Run(() =>
            {
                if (!File.Exists(path))
                {
                    throw new FileNotFoundException("No such file.", path);
                }
                return new StorageFile(global::System.IO.Path.GetFullPath(path));
            }).AsAsyncOperation();
        }

        /// <summary>
        /// A file of the app's package: ms-appx:/// names the folder the app runs from.
        /// </summary>
        public static IAsyncOperation<StorageFile> GetFileFromApplicationUriAsync(Uri uri)
        {
            return GetFileFromPathAsync(global::System.IO.Path.Combine(AppContext.BaseDirectory, uri.AbsolutePath.TrimStart('/')));
        }

        public IAsyncOperation<IRandomAccessStream> OpenReadAsync()
        {
            return Task.Run(() => (IRandomAccessStream)new StreamRandomAccessStream(File.OpenRead(Path))).AsAsyncOperation();
        }

        /// <summary>
        /// Opens the file for reading, as OpenReadAsync does.
        /// </summary>
        public IAsyncOperation<IRandomAccessStream> OpenAsync(FileAccessMode accessMode)
        {
            return OpenReadAsync();
        }

        public IAsyncOperation<BasicProperties> GetBasicPropertiesAsync()
        {
            return Task.Run(() => new BasicProperties((ulong)new FileInfo(Path).Length)).AsAsyncOperation();
        }

        public IAsyncAction DeleteAsync()
        {
            return Task.Run(() => File.Delete(Path)).AsAsyncAction();
        }

        /// <summary>
        /// Moves this file over the other one, which it replaces; this file then has that path.
        /// </summary>
        public IAsyncAction MoveAndReplaceAsync(IStorageFile fileToReplace)
        {
            return Task.Run(() =>
            {
                File.Move(Path, fileToReplace.Path, true);
                Path = fileToReplace.Path;
            }).AsAsyncAction();
        }
    }
}
