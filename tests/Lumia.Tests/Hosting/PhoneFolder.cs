using System;
using System.IO;

namespace Lumia.Tests.Hosting
{
    /// <summary>
    /// The phone's folders for one test: PHONE_STORAGE names a new temporary folder, with an empty
    /// camera roll, until disposed, when the folder goes and PHONE_STORAGE is as it was.
    /// </summary>
    internal sealed class PhoneFolder : IDisposable
    {
        private readonly string m_previous = Environment.GetEnvironmentVariable("PHONE_STORAGE");

        public PhoneFolder()
        {
            Environment.SetEnvironmentVariable("PHONE_STORAGE", Root);
            Directory.CreateDirectory(Roll);
        }

        public string Root { get; } = Path.Combine(Path.GetTempPath(), "phone-" + Guid.NewGuid().ToString("N"));

        public string Roll
        {
            get { return Path.Combine(Root, "Pictures", "Camera Roll"); }
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("PHONE_STORAGE", m_previous);
            try
            {
                Directory.Delete(Root, true);
            }
            catch (IOException)
            {
            }
        }
    }
}
