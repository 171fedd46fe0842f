// Stand-in for the UI framework's animations, shared by the Windows Runtime and the Silverlight stand-ins.
// Nothing is drawn, so a storyboard completes at once: Begin sets each animated property to its end
// value, and Completed is raised through the dispatcher.
using System;
using System.Collections.Generic;
using System.Linq;

#if SILVERLIGHT
namespace System.Windows.Media.Animation
#else
namespace Windows.UI.Xaml.Media.Animation
#endif
{
    public abstract class Timeline : DependencyObject
    {
        public static readonly DependencyProperty TargetNameProperty = DependencyProperty.RegisterAttached("TargetName", typeof(string), typeof(Storyboard), new PropertyMetadata(null));

        public static readonly DependencyProperty TargetPropertyProperty = DependencyProperty.RegisterAttached("TargetProperty", typeof(string), typeof(Storyboard), new PropertyMetadata(null));

#if SILVERLIGHT
        public event EventHandler Completed;
#else
        public event EventHandler<object> Completed;
#endif

        public Duration Duration { get; set; }

        public TimeSpan? BeginTime { get; set; }

        internal DependencyObject Target { get; set; }

        /// <summary>
        /// The element in whose names the target name is looked up.
        /// </summary>
        internal FrameworkElement NameScopeOwner { get; set; }

        internal void RaiseCompleted()
        {
#if SILVERLIGHT
            Completed?.Invoke(this, EventArgs.Empty);
#else
            Completed?.Invoke(this, null);
#endif
        }

        /// <summary>
        /// The value the animated property holds at the end, or UnsetValue to leave it.
        /// </summary>
        internal virtual object GetEndValue(object current)
        {
            return DependencyProperty.UnsetValue;
        }
    }

    public enum EasingMode
    {
        EaseOut,
        EaseIn,
        EaseInOut,
    }

    public abstract class EasingFunctionBase : DependencyObject
    {
        public EasingMode EasingMode { get; set; }
    }

    public sealed class ExponentialEase : EasingFunctionBase
    {
        public double Exponent { get; set; } = 2;
    }

    public sealed class DoubleAnimation : Timeline
    {
        public double? From { get; set; }

        public double? To { get; set; }

        public double? By { get; set; }

        public EasingFunctionBase EasingFunction { get; set; }

        public bool EnableDependentAnimation { get; set; }

        internal override object GetEndValue(object current)
        {
            if (To.HasValue)
            {
                return To.Value;
            }
            if (By.HasValue)
            {
                return (From ?? (current is double ? (double)current : 0.0)) + By.Value;
            }
            return DependencyProperty.UnsetValue;
        }
    }

    public struct KeyTime
    {
        public TimeSpan TimeSpan { get; set; }

        public static KeyTime FromTimeSpan(TimeSpan timeSpan)
        {
            return new KeyTime { TimeSpan = timeSpan };
        }
    }

    public abstract class ObjectKeyFrame : DependencyObject
    {
        public KeyTime KeyTime { get; set; }

        public object Value { get; set; }
    }

    public sealed class DiscreteObjectKeyFrame : ObjectKeyFrame
    {
    }

    [Markup.ContentProperty(Name = "KeyFrames")]
    public sealed class ObjectAnimationUsingKeyFrames : Timeline
    {
        public List<ObjectKeyFrame> KeyFrames { get; } = new List<ObjectKeyFrame>();

        internal override object GetEndValue(object current)
        {
            var last = KeyFrames.OrderBy(frame => frame.KeyTime.TimeSpan).LastOrDefault();
            return last != null ? last.Value : DependencyProperty.UnsetValue;
        }
    }

    public abstract class DoubleKeyFrame : DependencyObject
    {
        public KeyTime KeyTime { get; set; }

        public double Value { get; set; }
    }

    public sealed class DiscreteDoubleKeyFrame : DoubleKeyFrame
    {
    }

    public sealed class EasingDoubleKeyFrame : DoubleKeyFrame
    {
        public EasingFunctionBase EasingFunction { get; set; }
    }

    [Markup.ContentProperty(Name = "KeyFrames")]
    public sealed class DoubleAnimationUsingKeyFrames : Timeline
    {
        public List<DoubleKeyFrame> KeyFrames { get; } = new List<DoubleKeyFrame>();

        internal override object GetEndValue(object current)
        {
            var last = KeyFrames.OrderBy(frame => frame.KeyTime.TimeSpan).LastOrDefault();
            return last != null ? last.Value : DependencyProperty.UnsetValue;
        }
    }

    [Markup.ContentProperty(Name = "Children")]
    public sealed class Storyboard : Timeline
    {
        private bool m_active;
        private int m_run;
        private bool m_paused;
        private bool m_completionPending;

        public List<Timeline> Children { get; } = new List<Timeline>();

        public static void SetTarget(Timeline timeline, DependencyObject target)
        {
            timeline.Target = target;
        }

        public static void SetTargetName(Timeline element, string name)
        {
            element.SetValue(TargetNameProperty, name);
        }

        public static string GetTargetName(Timeline element)
        {
            return (string)element.GetValue(TargetNameProperty);
        }

#if SILVERLIGHT
        public static void SetTargetProperty(Timeline element, PropertyPath path)
        {
            element.SetValue(TargetPropertyProperty, path.Path);
        }
#else
        public static void SetTargetProperty(Timeline element, string path)
        {
            element.SetValue(TargetPropertyProperty, path);
        }
#endif

        public static string GetTargetProperty(Timeline element)
        {
            return (string)element.GetValue(TargetPropertyProperty);
        }

        public void Begin()
        {
            foreach (var child in Children)
            {
                Apply(child);
            }
            m_active = true;
            m_paused = false;
            m_completionPending = false;
            int run = ++m_run;
            Host.UiLoop.Current.Post(() =>
            {
                if (run != m_run)
                {
                    return;
                }
                if (m_paused)
                {
                    m_completionPending = true;
                    return;
                }
                Complete();
            });
        }

        public void Pause()
        {
            m_paused = m_active;
        }

        public void Resume()
        {
            if (m_paused)
            {
                m_paused = false;
                if (m_completionPending)
                {
                    Complete();
                }
            }
        }

        public void Stop()
        {
            ++m_run;
            m_paused = false;
            m_completionPending = false;
            m_active = false;
        }

        public void SkipToFill()
        {
            if (m_active)
            {
                Complete();
            }
        }

        private void Complete()
        {
            ++m_run;
            m_active = false;
            m_paused = false;
            m_completionPending = false;
            foreach (var child in Children)
            {
                child.RaiseCompleted();
            }
            RaiseCompleted();
        }

        private void Apply(Timeline timeline)
        {
            var target = timeline.Target;
            string name = GetTargetName(timeline) ?? GetTargetName(this);
            if (target == null && name != null)
            {
                var owner = timeline.NameScopeOwner ?? NameScopeOwner;
                target = owner != null ? owner.FindName(name) as DependencyObject : null;
            }
            string path = GetTargetProperty(timeline) ?? GetTargetProperty(this);
            if (target == null || path == null)
            {
                return;
            }
            Host.PropertyAccess.SetEndValue(target, path, timeline.GetEndValue);
        }
    }
}
