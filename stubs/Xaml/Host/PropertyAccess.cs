// Part of the UI stand-in: reading and writing properties by name, for XAML, bindings and animations.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;

#if SILVERLIGHT
namespace System.Windows.Host
#else
namespace Windows.UI.Xaml.Host
#endif
{
    /// <summary>
    /// One property of one object: a dependency property, an attached one, or a plain one.
    /// </summary>
    internal sealed class PropertyAccess
    {
        private readonly object m_target;
        private readonly DependencyProperty m_dp;
        private readonly PropertyInfo m_property;

        private PropertyAccess(object target, DependencyProperty dp, PropertyInfo property)
        {
            m_target = target;
            m_dp = dp;
            m_property = property;
        }

        public object Target
        {
            get { return m_target; }
        }

        public DependencyProperty DependencyProperty
        {
            get { return m_dp; }
        }

        public string Name
        {
            get { return m_dp != null ? m_dp.Name : m_property.Name; }
        }

        public Type Type
        {
            get { return m_dp != null ? m_dp.PropertyType : m_property.PropertyType; }
        }

        public bool CanWrite
        {
            get { return m_dp != null || m_property.SetMethod != null; }
        }

        public object Get()
        {
            return m_dp != null ? ((DependencyObject)m_target).GetValue(m_dp) : m_property.GetValue(m_target);
        }

        public void Set(object value)
        {
            value = Values.Coerce(value, Type);
            if (m_dp != null)
            {
                ((DependencyObject)m_target).SetValue(m_dp, value);
            }
            else
            {
                m_property.SetValue(m_target, value);
            }
        }

        public static PropertyAccess Of(object target, DependencyProperty dp)
        {
            return new PropertyAccess(target, dp, null);
        }

        /// <summary>
        /// The property "Name" or "Owner.Name" (an attached one when the target is no Owner) of the
        /// target, or null.
        /// </summary>
        public static PropertyAccess Find(object target, string name)
        {
            if (target == null)
            {
                return null;
            }
            name = name.Trim('(', ')', ' ');
            int dot = name.LastIndexOf('.');
            if (dot > 0)
            {
                var owner = Types.FindUiType(name.Substring(0, dot));
                name = name.Substring(dot + 1);
                if (owner != null && !owner.IsInstanceOfType(target))
                {
                    var attached = DependencyProperty.Find(owner, name);
                    return attached != null && target is DependencyObject ? new PropertyAccess(target, attached, null) : null;
                }
            }
            var dp = target is DependencyObject ? DependencyProperty.Find(target.GetType(), name) : null;
            if (dp != null)
            {
                return new PropertyAccess(target, dp, null);
            }
            var property = target.GetType().GetProperties(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)
                .Where(p => p.Name == name && p.GetIndexParameters().Length == 0)
                .OrderBy(p => p.DeclaringType == target.GetType() ? 0 : 1)
                .FirstOrDefault();
            return property != null ? new PropertyAccess(target, null, property) : null;
        }

        /// <summary>
        /// Follows a path such as "(UIElement.RenderTransform).(CompositeTransform.TranslateX)" to its
        /// last property, or null.
        /// </summary>
        public static PropertyAccess FindPath(object target, string path)
        {
            var parts = Split(path);
            for (int i = 0; i < parts.Length - 1 && target != null; i++)
            {
                var step = Find(target, parts[i]);
                target = step != null ? step.Get() : null;
            }
            return target != null ? Find(target, parts[parts.Length - 1]) : null;
        }

        /// <summary>
        /// Sets the property at the end of the path to the value that end gives for its current one.
        /// </summary>
        public static void SetEndValue(object target, string path, Func<object, object> end)
        {
            var access = FindPath(target, path);
            if (access == null)
            {
                return;
            }
            object value = end(access.Get());
            if (value != DependencyProperty.UnsetValue)
            {
                access.Set(value);
            }
        }

        /// <summary>
        /// Splits a path at the dots that are not inside parentheses.
        /// </summary>
        public static string[] Split(string path)
        {
            var parts = new global::System.Collections.Generic.List<string>();
            int depth = 0, start = 0;
            for (int i = 0; i < path.Length; i++)
            {
                if (path[i] == '(')
                {
                    depth++;
                }
                else if (path[i] == ')')
                {
                    depth--;
                }
                else if (path[i] == '.' && depth == 0)
                {
                    parts.Add(path.Substring(start, i - start));
                    start = i + 1;
                }
            }
            parts.Add(path.Substring(start));
            return parts.Where(p => p.Length > 0).ToArray();
        }
    }
}
