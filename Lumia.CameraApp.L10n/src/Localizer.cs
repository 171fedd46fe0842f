using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Lumia.CameraApp.L10n
{
    /// <summary>
    /// The camera app's strings, read once from its string resources (Strings/Resources.resw).
    /// </summary>
    public static class Localizer
    {
        private static readonly Dictionary<string, string> s_strings = Load();

        /// <summary>
        /// The string for the key, or an empty string when the resources have none.
        /// </summary>
        public static string GetString(string key)
        {
            string value;
            return s_strings.TryGetValue(key, out value) ? value : string.Empty;
        }

        private static Dictionary<string, string> Load()
        {
            using (var stream = typeof(Localizer).Assembly.GetManifestResourceStream("Strings/Resources.resw"))
            {
                return XDocument.Load(stream).Root.Elements("data")
                    .ToDictionary(data => (string)data.Attribute("name"), data => (string)data.Element("value"));
            }
        }
    }
}
