using System.IO;
using System.IO.Compression;

namespace Lumia.NAR.Native
{
    /// <summary>
    /// Writes the archive container: a ZIP whose entries are stored uncompressed.
    /// </summary>
    public sealed class DataContainerWriter
    {
        private ZipArchive m_archive;

        /// <summary>
        /// Creates or overwrites the file. The estimated size is only a preallocation hint and is
        /// not needed here.
        /// </summary>
        public void Init(string path, long estimatedArchiveSize)
        {
            m_archive = new ZipArchive(new FileStream(path, FileMode.Create, FileAccess.Write), ZipArchiveMode.Create);
        }

        public void Add(byte[] data, string filename)
        {
            using (var output = m_archive.CreateEntry(filename, CompressionLevel.NoCompression).Open())
            {
                output.Write(data, 0, data.Length);
            }
        }

        /// <summary>
        /// Writes the central directory and closes the file.
        /// </summary>
        public void CloseArchive()
        {
            if (m_archive != null)
            {
                m_archive.Dispose();
                m_archive = null;
            }
        }

        public void Dispose()
        {
            CloseArchive();
        }
    }
}
