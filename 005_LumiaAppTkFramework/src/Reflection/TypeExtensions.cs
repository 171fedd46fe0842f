namespace Lumia.AppTk.Framework.Reflection
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;

    /// <summary>
    /// A static class that implements some type extension methods.
    /// </summary>
    public static class TypeExtensions
    {
        public static Type GetImplementedGenericType(this Type objectType, Type openGenericInterfaceType)
        {
            // Includes interfaces inherited through base types and other interfaces.
            IEnumerable<Type> list = objectType.GetTypeInfo().ImplementedInterfaces;

            // Returns the first constructed match, or null when none; if several closed versions
            // exist, which one comes first is not fixed here.
            return list.Where(iface => iface.IsConstructedGenericType && iface.GetGenericTypeDefinition() == openGenericInterfaceType).FirstOrDefault();
        }
    }
}
