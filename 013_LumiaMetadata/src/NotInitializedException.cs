using System;

namespace Lumia.Metadata
{
    /// <summary>
    /// Thrown when the shared metadata is asked for before Initialize has run.
    /// </summary>
    public class NotInitializedException : Exception
    {
        public NotInitializedException(string message) : base(message)
        {
        }
    }
}
