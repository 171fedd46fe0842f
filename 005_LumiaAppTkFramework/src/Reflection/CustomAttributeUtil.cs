namespace Lumia.AppTk.Framework.Reflection
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using Lumia.AppTk.Framework.Core;

    /// <summary>
    /// Looks up types and properties by attribute so callers can discover marked classes without
    /// naming them.
    /// </summary>
    public static class CustomAttributeUtil
    {
        /// <summary>
        /// Lazy: the assembly's types are scanned only as the result is enumerated, and only the
        /// attributes declared on each type are returned, one tuple for each.
        /// </summary>
        public static IEnumerable<Tuple<Type, TAttribute>> ClassesWithAttribute<TAttribute>(this Assembly assembly) where TAttribute : Attribute
        {
            Check.ArgumentNotNull(assembly);

            var assemblyTypes = assembly.DefinedTypes;
            foreach (var type in assemblyTypes)
            {
                foreach (var attribute in type.GetCustomAttributes<TAttribute>())
                    yield return Tuple.Create(type.AsType(), attribute);
            }
        }

        public static IEnumerable<Tuple<Type, TAttribute>> ClassesWithAttribute<TAttribute>() where TAttribute : Attribute
        {
            // Walks every assembly that AppDomain returns, so the result can mix types from
            // several assemblies.
            var assemblies = MVVM.Jupiter.AppDomain.CurrentDomain.GetAssemblies();
            foreach (var assembly in assemblies)
            {
                foreach (var tuple in ClassesWithAttribute<TAttribute>(assembly))
                {
                    yield return tuple;
                }
            }
        }

        public static IEnumerable<PropertyInfo> PropertiesWithAttribute<TAttribute>(this Type type) where TAttribute : Attribute
        {
            Check.ArgumentNotNull(type);

            // Passes false for inherit, so an attribute declared only on a base class's property
            // is not matched here.
            return type.GetRuntimeProperties().Where(pi => pi.GetCustomAttributes(typeof(TAttribute), false).ToArray().Length > 0);
        }
    }
}
