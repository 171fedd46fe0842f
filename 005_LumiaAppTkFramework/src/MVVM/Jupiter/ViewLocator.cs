using Lumia.AppTk.Framework.Core;
using Lumia.AppTk.Framework.Reflection;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Windows.ApplicationModel;
using Windows.Storage;
using Windows.UI.Xaml.Controls;

namespace Lumia.AppTk.Framework.MVVM.Jupiter
{
    internal static class ViewLocator
    {
        static HashSet<string> mappedAssemblies = new HashSet<string>();
        static Dictionary<Type, Type> viewModelMappings = new Dictionary<Type, Type>();

        public static Type PageFor(Type typeOfViewModel)
        {
            // Each assembly is scanned once, on the first lookup of any of its view model types.
            Initialize(typeOfViewModel.GetTypeInfo().Assembly);
            return viewModelMappings[typeOfViewModel];
        }

        static void Initialize(Assembly assembly)
        {
            if (mappedAssemblies.Contains(assembly.FullName))
                return;

            // The assembly is marked before scanning. If the scan throws, it will not be scanned
            // again.
            mappedAssemblies.Add(assembly.FullName);

            // Reflect on assembly to find exported pages.
            foreach (var curr in assembly.ClassesWithAttribute<PageExportAttribute>())
            {
                var pageClass = curr.Item1;
                var attribute = curr.Item2;
                // Add throws if two pages export the same view model type. These dictionaries are
                // not guarded by any lock.
                viewModelMappings.Add(attribute.ViewModelType, pageClass);
            }
        }
    }
}
