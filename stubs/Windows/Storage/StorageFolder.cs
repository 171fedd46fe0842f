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

        /// <summary>
        /// The folder must exist; a missing one fails the operation with DirectoryNotFoundException.
        /// </summary>
        public static IAsyncOperation<StorageFolder> GetFolderFromPathAsync(string path)
        {
            return Task.Run(() =>
            {
                if (!Directory.Exists(path))
                {
                    throw new DirectoryNotFoundException("No such folder: " + path);
                }
                return new StorageFolder(global::System.IO.Path.GetFullPath(path));
            }).AsAsyncOperation();
        }

        /// <summary>
        /// Makes an empty file of that name in the folder. Where a file has the name already, it is
        /// emptied (ReplaceExisting), opened as it is (OpenIfExists), or the new file gets the
        /// name with " (2)", " (3)" … before its extension (GenerateUniqueName).
        /// </summary>
        public IAsyncOperation<StorageFile> CreateFileAsync(string desiredName, CreationCollisionOption options)
        {
            return Task.Run(() =>
            {
                string path = PathFor(desiredName, options == CreationCollisionOption.GenerateUniqueName);
                if (options != CreationCollisionOption.OpenIfExists || !File.Exists(path))
                {
                    File.WriteAllBytes(path, new byte[0]);
                }
                return new StorageFile(path);
            }).AsAsyncOperation();
        }

        /// <summary>
        /// The path of that name in the folder; made unique, where asked and a file has the name,
        /// with " (2)", " (3)" … before its extension.
        /// </summary>
        internal string PathFor(string desiredName, bool unique)
        {
            string path = global::System.IO.Path.Combine(Path, desiredName);
            string name = global::System.IO.Path.GetFileNameWithoutExtension(desiredName);
            string extension = global::System.IO.Path.GetExtension(desiredName);
            for (int number = 2; unique && File.Exists(path); number++)
            {
                path = global::System.IO.Path.Combine(Path, name + " (" + number + ")" + extension);
            }
            return path;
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
        /// Opens the file for reading, as OpenReadAsync does, or for reading and writing from its
        /// start.
        /// </summary>
        public IAsyncOperation<IRandomAccessStream> OpenAsync(FileAccessMode accessMode)
        {
            if (accessMode == FileAccessMode.Read)
            {
                return OpenReadAsync();
            }
            return Task.Run(() => (IRandomAccessStream)new StreamRandomAccessStream(new FileStream(Path, FileMode.Open, FileAccess.ReadWrite))).AsAsyncOperation();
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
        /// There is no recycle bin here: either way the file is gone.
        /// </summary>
        public IAsyncAction DeleteAsync(StorageDeleteOption option)
        {
            return DeleteAsync();
        }

        /// <summary>
        /// Copies this file into the folder under that name, over a file of the name
        /// (ReplaceExisting) or beside it under a unique name (GenerateUniqueName).
        /// </summary>
        public IAsyncOperation<StorageFile> CopyAsync(StorageFolder destinationFolder, string desiredNewName, NameCollisionOption option)
        {
            return Task.Run(() =>
            {
                string path = destinationFolder.PathFor(desiredNewName, option == NameCollisionOption.GenerateUniqueName);
                File.Copy(Path, path, true);
                return new StorageFile(path);
            }).AsAsyncOperation();
        }

        /// <summary>
        /// Moves this file into the folder under that name, as CopyAsync places it; this file then
        /// has that path.
        /// </summary>
        public IAsyncAction MoveAsync(StorageFolder destinationFolder, string desiredNewName, NameCollisionOption option)
        {
            return Task.Run(() =>
            {
                string path = destinationFolder.PathFor(desiredNewName, option == NameCollisionOption.GenerateUniqueName);
                File.Move(Path, path, true);
                Path = path;
            }).AsAsyncAction();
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
