// Stand-in for the UI framework's visual states, shared by the Windows Runtime and the Silverlight stand-ins.
using System.Collections.Generic;
using System.Linq;

#if SILVERLIGHT
namespace System.Windows
#else
namespace Windows.UI.Xaml
#endif
{
    /// <summary>
    /// Moves a control to a named state of the groups on its root element: the state becomes its
    /// group's current one and its storyboard begins.
    /// </summary>
    public class VisualStateManager : DependencyObject
    {
        public static readonly DependencyProperty VisualStateGroupsProperty = DependencyProperty.RegisterAttached("VisualStateGroups", typeof(IList<VisualStateGroup>), typeof(VisualStateManager), new PropertyMetadata(null));

        public static IList<VisualStateGroup> GetVisualStateGroups(FrameworkElement obj)
        {
            var groups = (IList<VisualStateGroup>)obj.GetValue(VisualStateGroupsProperty);
            if (groups == null)
            {
                groups = new List<VisualStateGroup>();
                obj.SetValue(VisualStateGroupsProperty, groups);
            }
            return groups;
        }

        /// <summary>
        /// Whether the control has the state.
        /// </summary>
        public static bool GoToState(Controls.Control control, string stateName, bool useTransitions)
        {
            var root = control.VisualChildren.OfType<FrameworkElement>().FirstOrDefault();
            if (root == null)
            {
                return false;
            }
            foreach (var group in GetVisualStateGroups(root))
            {
                var state = group.States.FirstOrDefault(s => s.Name == stateName);
                if (state != null)
                {
                    group.CurrentState = state;
                    state.Storyboard?.Begin();
                    return true;
                }
            }
            return false;
        }
    }

    [Markup.ContentProperty(Name = "States")]
    public sealed class VisualStateGroup : DependencyObject
    {
        public string Name { get; set; }

        public IList<VisualState> States { get; } = new List<VisualState>();

        public VisualState CurrentState { get; internal set; }
    }

    [Markup.ContentProperty(Name = "Storyboard")]
    public sealed class VisualState : DependencyObject
    {
        public string Name { get; set; }

        public Media.Animation.Storyboard Storyboard { get; set; }
    }
}
