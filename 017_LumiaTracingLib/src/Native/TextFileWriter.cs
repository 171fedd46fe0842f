using System;
using System.IO;

namespace Lumia.TracingLib.Native
{
    /// <summary>
    /// Appends text to a log file. A phone path under C:\Data\Users\Public\ lands in the folder
    /// named by PHONE_STORAGE (default ./phone-storage).
    /// </summary>
    public sealed class TextFileWriter
    {
        private const string PhonePublicFolder = "C:\\Data\\Users\\Public\\";

        private string m_path;

        public void Load(string path)
        {
            if (path.StartsWith(PhonePublicFolder, StringComparison.OrdinalIgnoreCase))
            {
                string root = Environment.GetEnvironmentVariable("PHONE_STORAGE");
                path = Path.Combine(string.IsNullOrEmpty(root) ? "phone-storage" : root,
                    path.Substring(PhonePublicFolder.Length).Replace('\\', Path.DirectorySeparatorChar));
            }
            m_path = Path.GetFullPath(path);
            Directory.CreateDirectory(Path.GetDirectoryName(m_path));
            File.AppendAllText(m_path, string.Empty);
        }

        public void Append(string text)
        {
            File.AppendAllText(m_path, text);
        }
    }
}
