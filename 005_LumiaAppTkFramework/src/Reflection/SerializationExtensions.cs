namespace Lumia.AppTk.Framework.Reflection
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;

    /// <summary>
    /// Contains methods for serializing and deserializing MVVM and UI related size models.
    /// These methods are for example used for passing models as query string parameters.
    /// </summary>
    public static class SerializationExtensions
    {
        /// <summary>
        /// Serializes an object as an URI query string. This method uses reflection to get all public properties that can be read,
        /// and then builds the query string from the name = value pairs.
        /// </summary>
        public static string SerializeToUriString(this object thiz)
        {
            var queryString = string.Empty;
            if (thiz != null)
            {
                // Only properties with a setter and a non-null value are written, so a later
                // deserialize can set each one back. Names are not escaped, only values; e.g. Name
                // "a b" gives "?Name=a%20b".
                queryString = string.Join("&", thiz.GetType().GetRuntimeProperties().Where(p => p.CanWrite && p.GetValue(thiz, null) != null).Select(p => p.Name + "=" + Uri.EscapeDataString(p.GetValue(thiz, null).ToString())).ToArray());

                // An object with no such properties gives an empty string, never a lone "?".
                if (!string.IsNullOrEmpty(queryString))
                {
                    queryString = "?" + queryString;
                }
            }
            return queryString;
        }

        /// <summary>
        /// Deserializes the given query string to the given object by mapping the query string values to the public properties on the object.
        /// </summary>
        public static void DeserializeFromUriString(this object thiz, string queryString)
        {
            // Only the empty string is skipped; a null query string fails at the Substring call.
            if (queryString != "")
            {
                var queryStringDictionary = new Dictionary<string, string>();
                // Everything after the last '?' is kept, so both "page.xaml?a=1" and "a=1" are
                // accepted.
                var searchString = queryString.Substring(queryString.LastIndexOf('?') + 1);
                foreach (var pair in searchString.Split('&'))
                {
                    // A pair without '=' has no array[1] and throws; a value holding '=' is cut at
                    // the first one; a repeated key throws on Add.
                    var array = pair.Split('=');
                    queryStringDictionary.Add(array[0], Uri.UnescapeDataString(array[1]));
                }

                thiz.DeserializeFromUriString(queryStringDictionary);
            }
        }

        /// <summary>
        /// Deserializes the given query string to the given object by mapping the query string values to the public properties on the object.
        /// </summary>
        public static void DeserializeFromUriString(this object thiz, IDictionary<string, string> queryStringDictionary)
        {
            // A null dictionary leaves the object unchanged; unknown keys are ignored.
            if (queryStringDictionary != null)
            {
                Type thisType = thiz.GetType();
                var properties = thisType.GetRuntimeProperties().Where(p => p.CanWrite).ToDictionary(p => p.Name, p => p);

                foreach (var item in queryStringDictionary)
                {
                    PropertyInfo prop;
                    if (properties.TryGetValue(item.Key, out prop))
                    {
                        object val = null;
                        var targetType = Nullable.GetUnderlyingType(prop.PropertyType) ?? prop.PropertyType;
                        if (targetType.GetTypeInfo().IsEnum)
                        {
                            // Enum values are parsed by name, matching the ToString output used
                            // when serializing.
                            val = Enum.Parse(targetType, item.Value);
                        }
                        else
                        {
                            // Other values are converted from the string, so the property type
                            // must be convertible from a string; e.g. "42" to int.
                            val = Convert.ChangeType(item.Value, targetType, null);
                        }
                        prop.SetValue(thiz, val, null);
                    }
                }
            }
        }
    }
}
