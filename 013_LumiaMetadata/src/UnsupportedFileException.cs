using System;

namespace Lumia.Metadata
{
    /// <summary>
    /// Thrown when data is not of an image type the metadata service handles.
    /// </summary>
    public class UnsupportedFileException : Exception
    {
        public UnsupportedFileException(string message) : base(message)
        {
        }
    }
}
