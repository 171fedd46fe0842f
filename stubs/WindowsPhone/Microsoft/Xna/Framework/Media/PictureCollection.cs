// Stand-in for the phone's media library (Microsoft.Xna.Framework.Media.PictureCollection): the pictures the library listed.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.Media
{
    /// <summary>
    /// The pictures of the library as they were when it was listed; each enumeration gives the
    /// same Picture objects.
    /// </summary>
    public sealed class PictureCollection : IEnumerable<Picture>, IDisposable
    {
        private readonly List<Picture> m_pictures;
        private bool m_disposed;

        internal PictureCollection(List<Picture> pictures)
        {
            m_pictures = pictures;
        }

        public IEnumerator<Picture> GetEnumerator()
        {
            if (m_disposed)
            {
                throw new ObjectDisposedException(nameof(PictureCollection));
            }
            return m_pictures.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public void Dispose()
        {
            m_disposed = true;
        }
    }
}
