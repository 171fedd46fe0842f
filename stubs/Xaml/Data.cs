// Stand-in for the UI framework's data binding, shared by the Windows Runtime and the Silverlight stand-ins.
using System;
using System.ComponentModel;
using System.Collections.Generic;

#if SILVERLIGHT
namespace System.Windows
#else
namespace Windows.UI.Xaml
#endif
{
    public class PropertyPath : DependencyObject
    {
        public PropertyPath(string path)
        {
            Path = path;
        }

#if SILVERLIGHT
        public PropertyPath(DependencyProperty dependencyProperty) : this(dependencyProperty.Name)
        {
        }
#endif

        public string Path { get; }
    }

    public partial class FrameworkElement
    {
        public void SetBinding(DependencyProperty dp, Data.BindingBase binding)
        {
            Data.BindingExpression.Attach(this, Host.PropertyAccess.FindPath(this, dp.Name) ?? throw new ArgumentException(dp.Name), (Data.Binding)binding, this);
        }
    }
}

#if SILVERLIGHT
namespace System.Windows.Data
#else
namespace Windows.UI.Xaml.Data
#endif
{
    public enum BindingMode
    {
        OneWay = 1,
        OneTime = 2,
        TwoWay = 3,
    }

    public class BindingBase : DependencyObject
    {
    }

    public class Binding : BindingBase
    {
        public Binding()
        {
        }

        public Binding(string path)
        {
            Path = new PropertyPath(path);
        }

        public PropertyPath Path { get; set; }

        public BindingMode Mode { get; set; } = BindingMode.OneWay;

        public IValueConverter Converter { get; set; }

        public object ConverterParameter { get; set; }

        public string ElementName { get; set; }

        public object Source { get; set; }
    }

    /// <summary>
    /// Keeps one target property in step with its binding's source, both ways for TwoWay.
    /// </summary>
    public sealed class BindingExpression
    {
        private readonly Host.PropertyAccess m_target;
        private readonly Binding m_binding;
        private readonly FrameworkElement m_context;
        private readonly List<object> m_watched = new List<object>();
        private bool m_updating;

        private BindingExpression(Host.PropertyAccess target, Binding binding, FrameworkElement context)
        {
            m_target = target;
            m_binding = binding;
            m_context = context;
        }

        /// <summary>
        /// Binds the property of the target; the context element supplies the data context and the
        /// names.
        /// </summary>
        internal static BindingExpression Attach(DependencyObject target, Host.PropertyAccess property, Binding binding, FrameworkElement context)
        {
            var expression = new BindingExpression(property, binding, context);
            target.Bindings.RemoveAll(b => b.m_target.Target == property.Target && b.m_target.Name == property.Name);
            target.Bindings.Add(expression);
            if (context != null && context != target)
            {
                context.Bindings.Add(expression);
            }
            expression.Refresh();
            return expression;
        }

        private string Path
        {
            get { return m_binding.Path != null ? m_binding.Path.Path : string.Empty; }
        }

        private object Source
        {
            get
            {
                if (m_binding.Source != null)
                {
                    return m_binding.Source;
                }
                if (m_binding.ElementName != null)
                {
                    return m_context != null ? m_context.FindName(m_binding.ElementName) : null;
                }
                return m_context != null ? m_context.DataContext : null;
            }
        }

        internal void OnDataContextChanged()
        {
            if (m_binding.Source == null && m_binding.ElementName == null)
            {
                Refresh();
            }
        }

        internal void OnTargetChanged(DependencyProperty dp, object value)
        {
            if (m_updating || m_binding.Mode != BindingMode.TwoWay || dp != m_target.DependencyProperty)
            {
                return;
            }
            var source = Host.PropertyAccess.FindPath(Source, Path);
            if (source == null || !source.CanWrite)
            {
                return;
            }
            if (m_binding.Converter != null)
            {
                value = m_binding.Converter.ConvertBack(value, source.Type, m_binding.ConverterParameter, Language);
            }
            source.Set(value);
        }

        /// <summary>
        /// Reads the source again and writes it to the target.
        /// </summary>
        internal void Refresh()
        {
            foreach (var watched in m_watched)
            {
                if (watched is INotifyPropertyChanged)
                {
                    ((INotifyPropertyChanged)watched).PropertyChanged -= OnSourceChanged;
                }
                else
                {
                    ((DependencyObject)watched).ValueChanged -= OnSourceValueChanged;
                }
            }
            m_watched.Clear();

            object value = Source;
            bool found = value != null;
            foreach (var part in Host.PropertyAccess.Split(Path))
            {
                if (value is INotifyPropertyChanged)
                {
                    ((INotifyPropertyChanged)value).PropertyChanged += OnSourceChanged;
                    m_watched.Add(value);
                }
                else if (value is DependencyObject)
                {
                    ((DependencyObject)value).ValueChanged += OnSourceValueChanged;
                    m_watched.Add(value);
                }
                var step = Host.PropertyAccess.Find(value, part);
                found = step != null;
                try
                {
                    value = found ? step.Get() : null;
                }
                catch (global::System.Reflection.TargetInvocationException)
                {
                    // A source whose getter throws gives no value, as with the frameworks' bindings.
                    return;
                }
            }
            if (!found)
            {
                return;
            }
            if (m_binding.Converter != null)
            {
                value = m_binding.Converter.Convert(value, m_target.Type, m_binding.ConverterParameter, Language);
            }
            m_updating = true;
            try
            {
                m_target.Set(value);
            }
            finally
            {
                m_updating = false;
            }
        }

        private void OnSourceValueChanged(DependencyProperty dp)
        {
            OnSourceChanged(null, null);
        }

        private void OnSourceChanged(object sender, PropertyChangedEventArgs e)
        {
            if (m_binding.Mode == BindingMode.OneTime)
            {
                return;
            }
            Host.UiLoop.Current.Invoke(Refresh);
        }

#if SILVERLIGHT
        private static System.Globalization.CultureInfo Language
        {
            get { return System.Globalization.CultureInfo.CurrentCulture; }
        }
#else
        private static string Language
        {
            get { return global::System.Globalization.CultureInfo.CurrentCulture.Name; }
        }
#endif
    }

#if SILVERLIGHT
    public interface IValueConverter
    {
        object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture);

        object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture);
    }
#else
    public interface IValueConverter
    {
        object Convert(object value, Type targetType, object parameter, string language);

        object ConvertBack(object value, Type targetType, object parameter, string language);
    }
#endif
}
