// Part of the UI stand-in: builds an element tree from a component's embedded XAML by reflection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

#if SILVERLIGHT
namespace System.Windows.Host
#else
namespace Windows.UI.Xaml.Host
#endif
{
    internal sealed class XamlLoader
    {
        private const string XamlNamespace = "http://schemas.microsoft.com/winfx/2006/xaml";
        private const string PresentationNamespace = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";

        private readonly object m_component;
        private readonly Assembly m_assembly;
        private readonly Dictionary<string, object> m_names = new Dictionary<string, object>();
        private readonly List<object> m_ancestors = new List<object>();
        private readonly List<Data.BindingExpression> m_bindings = new List<Data.BindingExpression>();

        private XamlLoader(object component)
        {
            m_component = component;
            m_assembly = component.GetType().Assembly;
        }

        /// <summary>
        /// Applies the XAML resource that the address names (its path under the project's src/) to the
        /// component.
        /// </summary>
        public static void LoadComponent(object component, Uri resourceLocator)
        {
            string path = resourceLocator.OriginalString;
            int component_ = path.IndexOf(";component/", StringComparison.Ordinal);
            path = component_ >= 0 ? path.Substring(component_ + ";component/".Length) : path.Replace("ms-appx:///", string.Empty).TrimStart('/');
            var assembly = component.GetType().Assembly;
            using (var stream = assembly.GetManifestResourceStream(path))
            {
                if (stream == null)
                {
                    throw new ArgumentException("No XAML resource " + path + " in " + assembly.GetName().Name + ".");
                }
                var loader = new XamlLoader(component);
                var root = XDocument.Load(stream).Root;
                loader.Apply(component, root);
                var element = component as FrameworkElement;
                if (element != null)
                {
                    element.NameScope = loader.m_names;
                }
                // Element names are known now, and each element is in its place.
                foreach (var binding in loader.m_bindings)
                {
                    binding.Refresh();
                }
            }
        }

        private FrameworkElement RootElement
        {
            get { return m_component as FrameworkElement; }
        }

        private FrameworkElement Context
        {
            get { return m_ancestors.OfType<FrameworkElement>().LastOrDefault() ?? RootElement; }
        }

        private object Create(XElement element)
        {
            if (element.Name.NamespaceName == XamlNamespace)
            {
                var primitive = element.Name.LocalName == "Double" ? typeof(double)
                    : element.Name.LocalName == "Int32" ? typeof(int)
                    : element.Name.LocalName == "Boolean" ? typeof(bool)
                    : typeof(string);
                return Values.Convert(element.Value, primitive);
            }
            var type = ResolveType(element.Name);
            if (type.IsValueType && !element.HasElements)
            {
                // A value written as text, such as <Thickness>0</Thickness>.
                return Values.Convert(element.Value, type);
            }
            var instance = Activator.CreateInstance(type, true);
            Apply(instance, element);
            return instance;
        }

        private Type ResolveType(XName name)
        {
            Type type;
            string ns = name.NamespaceName;
            if (ns == PresentationNamespace || ns.Length == 0)
            {
                type = Types.FindUiType(name.LocalName);
            }
            else if (ns.StartsWith("using:"))
            {
                type = Types.FindType(ns.Substring("using:".Length), name.LocalName, null, m_assembly);
            }
            else if (ns.StartsWith("clr-namespace:"))
            {
                var parts = ns.Substring("clr-namespace:".Length).Split(';');
                string assembly = parts.Length > 1 ? parts[1].Replace("assembly=", string.Empty) : null;
                type = Types.FindType(parts[0], name.LocalName, string.IsNullOrEmpty(assembly) ? null : assembly, m_assembly);
            }
            else
            {
                type = null;
            }
            if (type == null)
            {
                throw new ArgumentException("Unknown XAML element " + name + ".");
            }
            return type;
        }

        private void Apply(object target, XElement element)
        {
            m_ancestors.Add(target);
            var timeline = target as Media.Animation.Timeline;
            if (timeline != null)
            {
                timeline.NameScopeOwner = RootElement;
            }
            foreach (var attribute in element.Attributes())
            {
                ApplyAttribute(target, attribute);
            }
            var children = element.Elements().ToList();
            foreach (var child in children.Where(c => IsPropertyElement(c)))
            {
                string propertyName = child.Name.LocalName.Substring(child.Name.LocalName.IndexOf('.') + 1);
                var owner = ResolveType(XName.Get(child.Name.LocalName.Substring(0, child.Name.LocalName.IndexOf('.')), child.Name.NamespaceName));
                if (owner.IsInstanceOfType(target))
                {
                    Fill(target, PropertyAccess.Find(target, propertyName), child.Elements().ToList());
                }
                else
                {
                    // An attached collection, such as the visual state groups.
                    var getter = owner.GetMethod("Get" + propertyName, BindingFlags.Public | BindingFlags.Static);
                    var collection = (IList)getter.Invoke(null, new object[] { target });
                    foreach (var item in child.Elements())
                    {
                        collection.Add(Create(item));
                    }
                }
            }
            var content = children.Where(c => !IsPropertyElement(c)).ToList();
            if (content.Count > 0)
            {
                Fill(target, ContentProperty(target), content);
            }
            else if (!element.HasElements && !string.IsNullOrWhiteSpace(element.Value) && element.Name.NamespaceName != XamlNamespace)
            {
                var text = PropertyAccess.Find(target, "Text") ?? ContentProperty(target);
                text.Set(element.Value);
            }
            m_ancestors.RemoveAt(m_ancestors.Count - 1);
        }

        private static bool IsPropertyElement(XElement element)
        {
            return element.Name.LocalName.Contains(".");
        }

        private static PropertyAccess ContentProperty(object target)
        {
            var attribute = target.GetType().GetCustomAttribute<Markup.ContentPropertyAttribute>(true);
            return attribute != null ? PropertyAccess.Find(target, attribute.Name) : null;
        }

        /// <summary>
        /// Adds the children to the property's collection, or sets the property to the only child.
        /// </summary>
        private void Fill(object target, PropertyAccess property, List<XElement> children)
        {
            object current = property != null ? property.Get() : target;
            var dictionary = current as IDictionary;
            if (dictionary != null)
            {
                foreach (var child in children)
                {
                    var key = child.Attributes().FirstOrDefault(a => a.Name.NamespaceName == XamlNamespace && (a.Name.LocalName == "Key" || a.Name.LocalName == "Name"));
                    dictionary[key != null ? key.Value : (object)ResolveType(child.Name)] = Create(child);
                }
                return;
            }
            var list = current as IList;
            if (list != null && !(current is string) && (property == null || !property.CanWrite || children.Count > 1 || !property.Type.IsAssignableFrom(ResolveType(children[0].Name))))
            {
                foreach (var child in children)
                {
                    list.Add(Create(child));
                }
                return;
            }
            if (property == null)
            {
                throw new ArgumentException(target.GetType().Name + " takes no content.");
            }
            property.Set(Create(children[0]));
        }

        private void ApplyAttribute(object target, XAttribute attribute)
        {
            var name = attribute.Name;
            if (attribute.IsNamespaceDeclaration)
            {
                return;
            }
            if (name.NamespaceName == XamlNamespace)
            {
                if (name.LocalName == "Name")
                {
                    RegisterName(target, attribute.Value);
                }
                return;
            }
            if (name.NamespaceName.Length > 0 && !name.NamespaceName.StartsWith("using:") && !name.NamespaceName.StartsWith("clr-namespace:"))
            {
                // Designer-only attributes.
                return;
            }
            string local = name.LocalName;
            if (local == "Name")
            {
                RegisterName(target, attribute.Value);
                return;
            }
            PropertyAccess property;
            int dot = local.IndexOf('.');
            if (dot > 0)
            {
                var owner = ResolveType(XName.Get(local.Substring(0, dot), name.NamespaceName));
                var dp = DependencyProperty.Find(owner, local.Substring(dot + 1));
                property = dp != null ? PropertyAccess.Of(target, dp) : null;
            }
            else
            {
                var evt = target.GetType().GetEvent(local);
                if (evt != null)
                {
                    HookEvent(target, evt, attribute.Value);
                    return;
                }
                property = PropertyAccess.Find(target, local);
            }
            if (property == null)
            {
                throw new ArgumentException(target.GetType().Name + " has no property " + local + ".");
            }
            SetValue(target, property, attribute.Value);
        }

        private void RegisterName(object target, string name)
        {
            m_names[name] = target;
            var property = target.GetType().GetProperty("Name", BindingFlags.Public | BindingFlags.Instance);
            if (property != null && property.CanWrite && property.PropertyType == typeof(string))
            {
                property.SetValue(target, name);
            }
        }

        private void HookEvent(object target, EventInfo evt, string methodName)
        {
            MethodInfo method = null;
            for (var type = m_component.GetType(); type != null && method == null; type = type.BaseType)
            {
                method = type.GetMethod(methodName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
            }
            if (method == null)
            {
                throw new ArgumentException(m_component.GetType().Name + " has no handler " + methodName + ".");
            }
            evt.AddEventHandler(target, Delegate.CreateDelegate(evt.EventHandlerType, m_component, method));
        }

        private void SetValue(object target, PropertyAccess property, string text)
        {
            if (text.StartsWith("{") && !text.StartsWith("{}"))
            {
                object value = Extension(text);
                var binding = value as Data.Binding;
                if (binding != null && !typeof(Data.BindingBase).IsAssignableFrom(property.Type))
                {
                    m_bindings.Add(Data.BindingExpression.Attach((DependencyObject)target, property, binding, Context));
                    return;
                }
                property.Set(value);
                return;
            }
            property.Set(Values.Convert(text.StartsWith("{}") ? text.Substring(2) : text, property.Type));
        }

        /// <summary>
        /// The value of a markup extension: a resource, a binding or null.
        /// </summary>
        private object Extension(string text)
        {
            text = text.Trim();
            text = text.Substring(1, text.Length - 2).Trim();
            int space = text.IndexOf(' ');
            string kind = space > 0 ? text.Substring(0, space) : text;
            var arguments = SplitArguments(space > 0 ? text.Substring(space + 1) : string.Empty);
            switch (kind)
            {
                case "StaticResource":
                case "ThemeResource":
                    return FindResource(arguments[0]);
                case "x:Null":
                    return null;
                case "Binding":
                    var binding = new Data.Binding();
                    foreach (var argument in arguments)
                    {
                        int eq = argument.IndexOf('=');
                        string key = eq > 0 ? argument.Substring(0, eq).Trim() : "Path";
                        string value = eq > 0 ? argument.Substring(eq + 1).Trim() : argument;
                        switch (key)
                        {
                            case "Path":
                                binding.Path = new PropertyPath(value);
                                break;
                            case "Mode":
                                binding.Mode = (Data.BindingMode)Enum.Parse(typeof(Data.BindingMode), value);
                                break;
                            case "Converter":
                                binding.Converter = (Data.IValueConverter)Extension(value);
                                break;
                            case "ConverterParameter":
                                binding.ConverterParameter = value.StartsWith("{") ? Extension(value) : value;
                                break;
                            case "ElementName":
                                binding.ElementName = value;
                                break;
                        }
                    }
                    return binding;
                default:
                    throw new ArgumentException("Unknown markup extension " + kind + ".");
            }
        }

        private static List<string> SplitArguments(string text)
        {
            var result = new List<string>();
            int depth = 0, start = 0;
            for (int i = 0; i < text.Length; i++)
            {
                if (text[i] == '{')
                {
                    depth++;
                }
                else if (text[i] == '}')
                {
                    depth--;
                }
                else if (text[i] == ',' && depth == 0)
                {
                    result.Add(text.Substring(start, i - start).Trim());
                    start = i + 1;
                }
            }
            if (text.Trim().Length > 0)
            {
                result.Add(text.Substring(start).Trim());
            }
            return result;
        }

        private object FindResource(string key)
        {
            for (int i = m_ancestors.Count - 1; i >= 0; i--)
            {
                var element = m_ancestors[i] as FrameworkElement;
                object value;
                if (element != null && element.Resources.TryGetValue(key, out value))
                {
                    return value;
                }
            }
            for (UIElement element = RootElement; element != null; element = element.VisualParent)
            {
                object value;
                if (element is FrameworkElement && ((FrameworkElement)element).Resources.TryGetValue(key, out value))
                {
                    return value;
                }
            }
            object appValue;
            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out appValue))
            {
                return appValue;
            }
            if (Application.ThemeResources.TryGetValue(key, out appValue))
            {
                return appValue;
            }
            throw new ArgumentException("No resource " + key + ".");
        }
    }
}
