using System.IO;
using System.IO.Compression;
using System.Linq;

namespace Lumia.NAR.Native
{
    /// <summary>
    /// Reads the archive container: a ZIP whose entries are stored uncompressed.
    /// </summary>
    public sealed class DataContainerReader
    {
        private ZipArchive m_archive;

        public void Init(string filename)
        {
            m_archive = ZipFile.OpenRead(filename);
        }

        public void GetFileList(out string[] files)
        {
            files = m_archive.Entries.Select(entry => entry.FullName).ToArray();
        }

        /// <summary>
        /// A name that is not in the archive throws FileNotFoundException.
        /// </summary>
        public void ExtractFile(string name, out byte[] data)
        {
            var entry = m_archive.GetEntry(name);
            if (entry == null)
            {
                throw new FileNotFoundException("Not in the archive: " + name, name);
            }
            using (var input = entry.Open())
            using (var output = new MemoryStream())
            {
                input.CopyTo(output);
                data = output.ToArray();
            }
        }

        /// <summary>
        /// Harmless after a failed or skipped Init, and when called twice.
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
