using Lumia.AppTk.Framework.Core;
using Lumia.AppTk.Framework.Reflection;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.ApplicationModel;

namespace Lumia.AppTk.Framework.DependencyInjection
{
    /// <summary>
    /// Default factory is a basic dependency injection registry that allows resolving types by declaring properties as imports.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
    public class DependencyInjector
    {
        /// <summary>
        /// State wrapper. Usually acquired with CreateState.
        /// </summary>
        public sealed class State : IDisposable
        {
            /// <summary>
            /// This is a copy of the factories taken when the state was created. It is null if no
            /// factory had been registered by then.
            /// </summary>
            private Dictionary<Type, Func<object>> oldState;
            public State(Dictionary<Type, Func<object>> oldState)
            {
                this.oldState = oldState;
            }



            /// <summary>
            /// Resets the DependencyInjector to it's state before the CreateState call was made
            /// </summary>
            public void Dispose()
            {
                // Dispose swaps the whole dictionary back, so every registration made after
                // CreateState is discarded. Disposing twice restores the same snapshot again.
                lock (lockObject)
                {
                    DependencyInjector.factories = oldState;
                }
            }
        }

        private static object lockObject = new object();
        /// <summary>
        /// Injects dependencies to a target object that has fields that are marked with the ImportAttribute
        /// </summary>
        /// <param name="injectable">Object which properties will be populated</param>
        public static void InjectDependencies(object injectable)
        {
            Check.ArgumentNotNull(injectable);

            // Only interface-typed properties that are readable, writable and still null are
            // filled. Values that are already set are kept.
            foreach (PropertyInfo property in injectable.GetType().PropertiesWithAttribute<ImportAttribute>())
            {
                var type = property.PropertyType;

                // CanRead is tested before GetValue so that a write-only property is never read.
                if (type.GetTypeInfo().IsInterface && property.CanRead && property.GetValue(injectable) == null && property.CanWrite)
                {
                    // This throws InvalidOperationException if no factory is registered for the
                    // interface, leaving earlier properties already injected.
                    var instance = GetInstance(type);
                    property.SetValue(injectable, instance);
                }
            }
        }

        /// <summary>
        /// Registers a concrete instance factory to resolve a given interface. Resolving always returns a new instance;
        /// a shared instance is registered with a factory that returns it.
        /// </summary>
        public static void RegisterFactory<Interface, Class>()
            where Interface : class
            where Class : Interface, new()
        {
            RegisterFactory<Interface>(() => new Class());
        }

        /// <summary>
        /// Registers a factory that instantiates the given interface with the provided constructor.
        /// </summary>
        /// <param name="constructor">Constructor function, called by the registry. Never called by the user.</param>
        public static void RegisterFactory<Interface>(Func<Interface> constructor)
            where Interface : class
        {
            Check.ArgumentNotNull(constructor);

            lock (lockObject)
            {
                // The dictionary is created lazily on first registration, and CreateState
                // snapshots can restore it to null.
                if (factories == null)
                {
                    factories = new Dictionary<Type, Func<object>>();
                }

                // Re-registering replaces the earlier factory, so the last registration wins.
                if (factories.ContainsKey(typeof(Interface)))
                {
                    factories.Remove(typeof(Interface));
                }

                factories.Add(typeof(Interface), constructor);
            }
        }

        /// <summary>
        /// Unregisters a factory from the registry.
        /// </summary>
        public static void UnregisterFactory<Interface>()
            where Interface : class
        {
            lock (lockObject)
            {
                if (factories != null)
                {
                    factories.Remove(typeof(Interface));
                }
            }
        }

        /// <summary>
        /// Clears the registry.
        /// </summary>
        public static void UnregisterAllFactories()
        {
            lock (lockObject)
            {
                if (factories != null)
                {
                    factories.Clear();
                }
            }
        }

        /// <summary>
        /// Instantiates the an object based on the registered factory for a given interface type.
        /// </summary>
        public static Interface GetInstance<Interface>()
            where Interface : class
        {
            return GetInstance(typeof(Interface)) as Interface;
        }

        /// <summary>
        /// Instantiates the an object based on the registered factory for a given interface type.
        /// </summary>
        public static object GetInstance(Type interfaceType)
        {
            Check.ArgumentNotNull(interfaceType);

            // The factory is looked up under the lock but invoked outside it. A factory may
            // therefore resolve other types itself without deadlocking.
            Func<object> constructor = null;
            lock (lockObject)
            {
                if (factories == null || !factories.ContainsKey(interfaceType))
                {
                    // This is thrown both when nothing was ever registered and when this interface
                    // is missing.
                    throw new InvalidOperationException("No registered type");
                }

                constructor = factories[interfaceType];
            }

            return constructor();
        }

        /// <summary>
        /// Returns a resources that must be disposed when finished in order to keep the current factories intact.
        /// </summary>
        public static State CreateState()
        {
            Dictionary<Type, Func<object>> oldState;
            State state;
            lock (lockObject)
            {
                // A copy is taken so that later Add, Remove or Clear calls on the live dictionary
                // do not alter the snapshot.
                oldState = factories == null ? null : new Dictionary<Type, Func<object>>(factories);
                state = new State(oldState);
            }
            return state;
        }

        private static Dictionary<Type, Func<object>> factories;
    }
}
