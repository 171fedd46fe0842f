// Stand-in for the UI framework's property system, shared by the Windows Runtime and the Silverlight stand-ins.
using System;
using System.Collections.Generic;
using System.Reflection;

#if SILVERLIGHT
namespace System.Windows
#else
namespace Windows.UI.Xaml
#endif
{
    public delegate void PropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e);

    public sealed class DependencyPropertyChangedEventArgs
    {
        internal DependencyPropertyChangedEventArgs(DependencyProperty property, object oldValue, object newValue)
        {
            Property = property;
            OldValue = oldValue;
            NewValue = newValue;
        }

        public DependencyProperty Property { get; }

        public object OldValue { get; }

        public object NewValue { get; }
    }

    public class PropertyMetadata
    {
        public PropertyMetadata(object defaultValue) : this(defaultValue, null)
        {
        }

        public PropertyMetadata(object defaultValue, PropertyChangedCallback propertyChangedCallback)
        {
            DefaultValue = defaultValue;
            PropertyChangedCallback = propertyChangedCallback;
        }

        public PropertyMetadata(PropertyChangedCallback propertyChangedCallback) : this(null, propertyChangedCallback)
        {
        }

        public object DefaultValue { get; }

        public PropertyChangedCallback PropertyChangedCallback { get; }
    }

    public sealed class DependencyProperty
    {
        private static readonly List<DependencyProperty> s_registered = new List<DependencyProperty>();

        public static readonly object UnsetValue = new object();

        private DependencyProperty(string name, Type propertyType, Type ownerType, PropertyMetadata metadata)
        {
            Name = name;
            PropertyType = propertyType;
            OwnerType = ownerType;
            Metadata = metadata;
        }

        internal string Name { get; }

        internal Type PropertyType { get; }

        internal Type OwnerType { get; }

        internal PropertyMetadata Metadata { get; }

        internal object DefaultValue
        {
            get
            {
                object value = Metadata != null ? Metadata.DefaultValue : null;
                if (value == null && PropertyType.IsValueType)
                {
                    return Activator.CreateInstance(PropertyType);
                }
                return value;
            }
        }

        public static DependencyProperty Register(string name, Type propertyType, Type ownerType, PropertyMetadata typeMetadata)
        {
            var property = new DependencyProperty(name, propertyType, ownerType, typeMetadata);
            lock (s_registered)
            {
                s_registered.Add(property);
            }
            return property;
        }

        public static DependencyProperty RegisterAttached(string name, Type propertyType, Type ownerType, PropertyMetadata defaultMetadata)
        {
            return Register(name, propertyType, ownerType, defaultMetadata);
        }

        /// <summary>
        /// The property of that name registered by the type or one of its bases, or null.
        /// </summary>
        internal static DependencyProperty Find(Type type, string name)
        {
            for (; type != null; type = type.BaseType)
            {
                // Reading a static field runs the type's static constructor, which registers it.
                var field = type.GetField(name + "Property", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.DeclaredOnly);
                if (field != null && field.FieldType == typeof(DependencyProperty))
                {
                    return (DependencyProperty)field.GetValue(null);
                }
                var prop = type.GetProperty(name + "Property", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.DeclaredOnly);
                if (prop != null && prop.PropertyType == typeof(DependencyProperty))
                {
                    return (DependencyProperty)prop.GetValue(null);
                }
            }
            return null;
        }
    }

    public class DependencyObject
    {
        private readonly Dictionary<DependencyProperty, object> m_values = new Dictionary<DependencyProperty, object>();

        internal List<Data.BindingExpression> Bindings { get; } = new List<Data.BindingExpression>();

        /// <summary>
        /// Raised after any property of this object changed, for bindings whose source it is.
        /// </summary>
        internal event Action<DependencyProperty> ValueChanged;

        public object GetValue(DependencyProperty dp)
        {
            object value;
            if (m_values.TryGetValue(dp, out value))
            {
                return value;
            }
            return GetDefaultValue(dp);
        }

        public object ReadLocalValue(DependencyProperty dp)
        {
            object value;
            return m_values.TryGetValue(dp, out value) ? value : DependencyProperty.UnsetValue;
        }

        public void SetValue(DependencyProperty dp, object value)
        {
            object old = GetValue(dp);
            m_values[dp] = value;
            if (!Equals(old, value))
            {
                OnValueChanged(dp, old, value);
            }
        }

        internal virtual object GetDefaultValue(DependencyProperty dp)
        {
            return dp.DefaultValue;
        }

        internal virtual void OnValueChanged(DependencyProperty dp, object oldValue, object newValue)
        {
            if (dp.Metadata != null && dp.Metadata.PropertyChangedCallback != null)
            {
                dp.Metadata.PropertyChangedCallback(this, new DependencyPropertyChangedEventArgs(dp, oldValue, newValue));
            }
            foreach (var binding in Bindings.ToArray())
            {
                binding.OnTargetChanged(dp, newValue);
            }
            ValueChanged?.Invoke(dp);
            Host.Layout.Invalidate();
        }

#if SILVERLIGHT
        public System.Windows.Threading.Dispatcher Dispatcher
        {
            get { return System.Windows.Threading.Dispatcher.Current; }
        }
#else
        public Windows.UI.Core.CoreDispatcher Dispatcher
        {
            get { return Windows.UI.Core.CoreDispatcher.Current; }
        }
#endif
    }
}
