// Stand-in for the phone's media library (Microsoft.Xna.Framework.Media.Picture): one picture file of the library.
using System;
using System.IO;

namespace Microsoft.Xna.Framework.Media
{
    /// <summary>
    /// A JPEG or PNG file of the library: its name and date from the file, its size from the
    /// picture's header (read once, 0 x 0 when it is no picture the decoder knows).
    /// </summary>
    public sealed class Picture : IDisposable
    {
        private int m_width = -1;
        private int m_height = -1;
        private bool m_disposed;

        internal Picture(string filePath)
        {
            FilePath = filePath;
            // A copy keeps its old write time but gets a new creation time: the earlier is when
            // the picture was made.
            var info = new FileInfo(filePath);
            Date = info.CreationTime < info.LastWriteTime ? info.CreationTime : info.LastWriteTime;
        }

        /// <summary>
        /// The file's full path.
        /// </summary>
        internal string FilePath { get; }

        /// <summary>
        /// The file name, with its extension.
        /// </summary>
        public string Name
        {
            get { return Path.GetFileName(FilePath); }
        }

        public DateTime Date { get; }

        public int Width
        {
            get
            {
                ReadSize();
                return m_width;
            }
        }

        public int Height
        {
            get
            {
                ReadSize();
                return m_height;
            }
        }

        /// <summary>
        /// A JPEG of the picture scaled down to fit a thumbnail; throws when the file cannot be
        /// read as a picture.
        /// </summary>
        public Stream GetThumbnail()
        {
            CheckDisposed();
            return PictureReader.Thumbnail(FilePath);
        }

        /// <summary>
        /// The picture file, open for reading.
        /// </summary>
        public Stream GetImage()
        {
            CheckDisposed();
            return new FileStream(FilePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete);
        }

        public void Dispose()
        {
            m_disposed = true;
        }

        private void ReadSize()
        {
            if (m_width < 0)
            {
                PictureReader.ReadSize(FilePath, out m_width, out m_height);
            }
        }

        private void CheckDisposed()
        {
            if (m_disposed)
            {
                throw new ObjectDisposedException(nameof(Picture));
            }
        }
    }
}
