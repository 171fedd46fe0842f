// Stand-in for the UI framework's resources, automation and markup types, shared by the Windows Runtime and the Silverlight stand-ins.
using System;
using System.Collections.Generic;

#if SILVERLIGHT
namespace System.Windows
#else
namespace Windows.UI.Xaml
#endif
{
    public class ResourceDictionary : Dictionary<object, object>
    {
    }

    /// <summary>
    /// Property values that an element takes when the style is set on it.
    /// </summary>
    [Markup.ContentProperty(Name = "Setters")]
    public sealed class Style : DependencyObject
    {
        public Type TargetType { get; set; }

        public List<Setter> Setters { get; } = new List<Setter>();
    }

    public sealed class Setter : DependencyObject
    {
        /// <summary>
        /// The name of the property that the setter sets.
        /// </summary>
        public string Property { get; set; }

        public object Value { get; set; }
    }
}

#if SILVERLIGHT
namespace System.Windows.Markup
#else
namespace Windows.UI.Xaml.Markup
#endif
{
    public interface IComponentConnector
    {
        void Connect(int connectionId, object target);
    }

    /// <summary>
    /// Names the property that an element's XAML content goes to.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    internal sealed class ContentPropertyAttribute : Attribute
    {
        public string Name { get; set; }
    }
}

#if SILVERLIGHT
namespace System.Windows.Automation
#else
namespace Windows.UI.Xaml.Automation
#endif
{
    public static class AutomationProperties
    {
        public static readonly DependencyProperty AutomationIdProperty = DependencyProperty.RegisterAttached("AutomationId", typeof(string), typeof(AutomationProperties), new PropertyMetadata(string.Empty));
    }
}

#if SILVERLIGHT
namespace System.Windows.Automation.Peers
#else
namespace Windows.UI.Xaml.Automation.Peers
#endif
{
    public abstract class AutomationPeer : DependencyObject
    {
        protected virtual string GetClassNameCore()
        {
            return string.Empty;
        }
    }

    public class FrameworkElementAutomationPeer : AutomationPeer
    {
        public FrameworkElementAutomationPeer(FrameworkElement owner)
        {
            Owner = owner;
        }

        public UIElement Owner { get; }
    }
}
