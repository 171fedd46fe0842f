// Stand-in for the phone's application settings (System.IO.IsolatedStorage.IsolatedStorageSettings): kept in PHONE_STORAGE/IsolatedStorage/settings.json.
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.Phone;

namespace System.IO.IsolatedStorage
{
    /// <summary>
    /// The app's settings: a dictionary read from PHONE_STORAGE/IsolatedStorage/settings.json on
    /// first use and written back there by Save. A value is a string, a List&lt;string&gt;, a
    /// Dictionary&lt;string, string&gt; or a byte[]; other values are refused.
    /// </summary>
    public sealed class IsolatedStorageSettings
    {
        private const string StringType = "string";
        private const string StringListType = "string-list";
        private const string StringDictionaryType = "string-dictionary";
        private const string BytesType = "bytes";

        private static readonly object s_lock = new object();
        private static IsolatedStorageSettings s_applicationSettings;

        private readonly string m_path;
        private readonly Dictionary<string, object> m_values;

        private IsolatedStorageSettings(string path)
        {
            m_path = path;
            m_values = Load(path);
        }

        /// <summary>
        /// The app's settings, read from their file on first use, and again when PHONE_STORAGE
        /// names another folder.
        /// </summary>
        public static IsolatedStorageSettings ApplicationSettings
        {
            get
            {
                string path = Path.Combine(PhoneStorage.Folder("IsolatedStorage"), "settings.json");
                lock (s_lock)
                {
                    if (s_applicationSettings == null || s_applicationSettings.m_path != path)
                    {
                        s_applicationSettings = new IsolatedStorageSettings(path);
                    }
                    return s_applicationSettings;
                }
            }
        }

        /// <summary>
        /// The value of key (KeyNotFoundException when there is none); setting adds or replaces it.
        /// </summary>
        public object this[string key]
        {
            get
            {
                lock (s_lock)
                {
                    return m_values[key];
                }
            }
            set
            {
                CheckValue(key, value);
                lock (s_lock)
                {
                    m_values[key] = value;
                }
            }
        }

        /// <summary>
        /// Adds the value; ArgumentException when key already has one.
        /// </summary>
        public void Add(string key, object value)
        {
            CheckValue(key, value);
            lock (s_lock)
            {
                m_values.Add(key, value);
            }
        }

        public bool Contains(string key)
        {
            lock (s_lock)
            {
                return m_values.ContainsKey(key);
            }
        }

        /// <summary>
        /// The value of key as a T (InvalidCastException when it is of another type); false, with
        /// value the default, when key has none.
        /// </summary>
        public bool TryGetValue<T>(string key, out T value)
        {
            object stored;
            lock (s_lock)
            {
                if (!m_values.TryGetValue(key, out stored))
                {
                    value = default(T);
                    return false;
                }
            }
            value = (T)stored;
            return true;
        }

        public bool Remove(string key)
        {
            lock (s_lock)
            {
                return m_values.Remove(key);
            }
        }

        /// <summary>
        /// Writes all the settings to their file, replacing it whole.
        /// </summary>
        public void Save()
        {
            var document = new JsonObject();
            lock (s_lock)
            {
                foreach (var pair in m_values)
                {
                    document[pair.Key] = ToJson(pair.Value);
                }
            }

            // Written beside and moved over, so a failed write never leaves half a file.
            Directory.CreateDirectory(Path.GetDirectoryName(m_path));
            string temporaryPath = m_path + ".tmp";
            File.WriteAllText(temporaryPath, document.ToJsonString(new JsonSerializerOptions { WriteIndented = true }));
            File.Move(temporaryPath, m_path, true);
        }

        private static void CheckValue(string key, object value)
        {
            if (key == null)
            {
                throw new ArgumentNullException(nameof(key));
            }
            if (!(value == null || value is string || value is List<string> || value is Dictionary<string, string> || value is byte[]))
            {
                throw new ArgumentException("A setting of type " + value.GetType() + " cannot be kept.", nameof(value));
            }
        }

        /// <summary>
        /// The settings in the file; none when there is no file, or when it cannot be read (said on
        /// standard error).
        /// </summary>
        private static Dictionary<string, object> Load(string path)
        {
            var values = new Dictionary<string, object>();
            if (!File.Exists(path))
            {
                return values;
            }

            try
            {
                var document = JsonNode.Parse(File.ReadAllText(path)).AsObject();
                foreach (var pair in document)
                {
                    values[pair.Key] = FromJson(pair.Value);
                }
            }
            catch (Exception e) when (e is JsonException || e is InvalidOperationException || e is FormatException || e is IOException)
            {
                Console.Error.WriteLine("settings not read from " + path + ": " + e.Message);
                values.Clear();
            }
            return values;
        }

        /// <summary>
        /// A value as {"type": ..., "value": ...}; a null value is kept as a null node.
        /// </summary>
        private static JsonNode ToJson(object value)
        {
            if (value == null)
            {
                return null;
            }

            string type;
            JsonNode node;
            if (value is string text)
            {
                type = StringType;
                node = JsonValue.Create(text);
            }
            else if (value is List<string> list)
            {
                type = StringListType;
                var array = new JsonArray();
                foreach (string item in list)
                {
                    array.Add(JsonValue.Create(item));
                }
                node = array;
            }
            else if (value is Dictionary<string, string> dictionary)
            {
                type = StringDictionaryType;
                var entries = new JsonObject();
                foreach (var pair in dictionary)
                {
                    entries[pair.Key] = JsonValue.Create(pair.Value);
                }
                node = entries;
            }
            else
            {
                type = BytesType;
                node = JsonValue.Create(Convert.ToBase64String((byte[])value));
            }
            return new JsonObject { ["type"] = type, ["value"] = node };
        }

        private static object FromJson(JsonNode node)
        {
            if (node == null)
            {
                return null;
            }

            string type = (string)node["type"];
            JsonNode value = node["value"];
            switch (type)
            {
                case StringType:
                    return (string)value;
                case StringListType:
                    var list = new List<string>();
                    foreach (JsonNode item in value.AsArray())
                    {
                        list.Add((string)item);
                    }
                    return list;
                case StringDictionaryType:
                    var dictionary = new Dictionary<string, string>();
                    foreach (var pair in value.AsObject())
                    {
                        dictionary[pair.Key] = (string)pair.Value;
                    }
                    return dictionary;
                case BytesType:
                    return Convert.FromBase64String((string)value);
                default:
                    throw new FormatException("Unknown setting type " + type + ".");
            }
        }
    }
}
