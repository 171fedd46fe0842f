// Part of the UI stand-in: finding the types that XAML names.
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Reflection;

#if SILVERLIGHT
namespace System.Windows.Host
#else
namespace Windows.UI.Xaml.Host
#endif
{
    internal static class Types
    {
        private static readonly string[] UiNamespaces =
        {
            "", ".Controls", ".Controls.Primitives", ".Documents", ".Media", ".Media.Animation", ".Media.Imaging",
            ".Shapes", ".Data", ".Input", ".Navigation", ".Automation",
        };

        private static readonly ConcurrentDictionary<string, Type> s_found = new ConcurrentDictionary<string, Type>();

        /// <summary>
        /// The UI framework's type of that simple name, or null.
        /// </summary>
        public static Type FindUiType(string name)
        {
            return s_found.GetOrAdd(name, n =>
            {
                var assembly = typeof(UIElement).Assembly;
                string root = typeof(UIElement).Namespace;
                return UiNamespaces.Select(ns => assembly.GetType(root + ns + "." + n)).FirstOrDefault(t => t != null);
            });
        }

        /// <summary>
        /// The type of that name in the namespace: in the assembly named, else in the context assembly,
        /// the assemblies it references, or any loaded one; or null.
        /// </summary>
        public static Type FindType(string ns, string name, string assemblyName, Assembly context)
        {
            string full = ns + "." + name;
            var names = context.GetReferencedAssemblies().Select(a => a.Name).Prepend(context.GetName().Name);
            if (assemblyName != null)
            {
                names = names.Prepend(assemblyName);
            }
            foreach (var candidate in names.Distinct())
            {
                Type type = null;
                try
                {
                    type = Assembly.Load(new AssemblyName(candidate)).GetType(full);
                }
                catch (global::System.IO.IOException)
                {
                }
                if (type != null)
                {
                    return type;
                }
            }
            return AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(full)).FirstOrDefault(t => t != null);
        }
    }
}
