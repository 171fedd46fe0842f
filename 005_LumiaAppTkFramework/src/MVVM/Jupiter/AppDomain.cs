using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Windows.ApplicationModel;
using Windows.Storage;

namespace Lumia.AppTk.Framework.MVVM.Jupiter
{
    internal sealed class AppDomain
    {
        static AppDomain()
        {
            CurrentDomain = new AppDomain();
        }
        public Assembly[] GetAssemblies()
        {
            // This blocks on the async file listing via Result. It must not be called on a thread
            // where the awaited continuation needs to resume.
            return GetAssemblyListAsync().Result.ToArray();
        }

        private async Task<IEnumerable<Assembly>> GetAssemblyListAsync()
        {
            StorageFolder assemblyRootFolder = Package.Current.InstalledLocation;
            List<Assembly> assemblies = new List<Assembly>();
            foreach (StorageFile file in await assemblyRootFolder.GetFilesAsync())
            {
                // Only package files with a .dll or .exe extension are loaded, and only the
                // top-level installed folder is scanned.
                if (file.FileType == ".dll" || file.FileType == ".exe")
                {
                    // The assembly is loaded by simple name only, taken from the file name without
                    // its extension.
                    AssemblyName name = new AssemblyName { Name = System.IO.Path.GetFileNameWithoutExtension(file.Name) };
                    Assembly asm;
                    try
                    {
                        asm = Assembly.Load(name);
                    }
                    catch (BadImageFormatException)
                    {
                        continue;
                    }
                    catch (System.IO.FileLoadException)
                    {
                        continue;
                    }
                    catch (System.IO.FileNotFoundException)
                    {
                        continue;
                    }
                    assemblies.Add(asm);
                }
            }
            return assemblies;
        }

        public static AppDomain CurrentDomain
        {
            get;
            private set;
        }
    }
}
