// Stand-in for the Windows Runtime files and folders (Windows.Storage), over the machine's file system.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Windows.Foundation;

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

    public sealed class StorageFile
    {
        internal StorageFile(string path)
        {
            Path = path;
        }

        public string Path { get; }

        public string Name
        {
            get { return System.IO.Path.GetFileName(Path); }
        }

        public string FileType
        {
            get { return System.IO.Path.GetExtension(Path); }
        }
    }
}
