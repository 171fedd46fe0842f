using System.IO.IsolatedStorage;
using Lumia.CreativeStudio.FiltersPipeline.Annotations;

namespace Lumia.CreativeStudio.Model
{
    public static class SettingsExtensions
    {
        /// <summary>
        /// A null obj means "remove the key". Passing null for a key that is absent does nothing.
        /// Nothing is saved until Save is called.
        /// </summary>
        public static void AddOrUpdateOrRemove(this IsolatedStorageSettings settings, [NotNull]string key, [CanBeNull]object obj)
        {
            if (settings.Contains(key))
            {
                if (obj != null)
                {
                    settings[key] = obj;
                }
                else
                {
                    settings.Remove(key);
                }
            }
            else
            {
                if (obj != null)
                {
                    settings.Add(key, obj);
                }
            }
        }
    }
}
