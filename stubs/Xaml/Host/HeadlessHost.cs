// Part of the UI stand-in: the headless host. It runs the dispatcher loop on the main thread and reads
// commands from standard input, one a line, until quit or the end of input; each command prints what
// it did.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;

#if SILVERLIGHT
namespace System.Windows.Host
#else
namespace Windows.UI.Xaml.Host
#endif
{
    /// <summary>
    /// What differs between the two UI frameworks: the window's content, the page shown, the keys and
    /// the input events.
    /// </summary>
    internal abstract class HostPlatform
    {
        public abstract UIElement Root { get; }

        public abstract object CurrentPage { get; }

        /// <summary>
        /// Whether the element has handlers for the events of the gesture (tap, hold or drag).
        /// </summary>
        public abstract bool Handles(UIElement element, string gesture);

        public abstract void Press(UIElement target, Point point);

        public abstract void Move(UIElement target, Point point, Point start);

        public abstract void Release(UIElement target, Point point, Point start);

        public abstract void Tap(UIElement target, Point point);

        public abstract void Hold(UIElement target, Point point);

        public abstract string Key(string key);

        /// <summary>
        /// What shows over the page besides its elements (an open dialog, the page's application
        /// bar), as lines, or null when nothing does.
        /// </summary>
        public abstract string Overlay { get; }

        /// <summary>
        /// A tap on what shows over the page, by its text: the command of the open dialog with that
        /// label, or an application bar item; what it did, or null when nothing of that text
        /// shows.
        /// </summary>
        public abstract string TapText(string text);

        /// <summary>
        /// The phone's line: an incoming call (no argument) or its end ("end").
        /// </summary>
        public abstract string Call(string argument);

        /// <summary>
        /// The user leaves the app: it is told, then the loop stops.
        /// </summary>
        public abstract void Quit();

        /// <summary>
        /// The open photo chooser picks the file, or is cancelled for null; what it did.
        /// </summary>
        public virtual string Pick(string path)
        {
            return "there is no photo chooser here";
        }

        /// <summary>
        /// What a renderer draws on the element, for show; null for most elements.
        /// </summary>
        public virtual string Drawn(FrameworkElement element)
        {
            return null;
        }
    }

    internal static class HeadlessHost
    {
        private const int HoldMilliseconds = 1000;
        private const int DragSteps = 10;

        private static HostPlatform s_platform;
        private static TextWriter s_output;
        private static int s_modalsShown;

        public static UIElement Root
        {
            get { return s_platform != null ? s_platform.Root : null; }
        }

        /// <summary>
        /// Starts the loop on this thread, runs start on it, and reads commands from the input until
        /// quit, the end of input or the application's exit.
        /// </summary>
        public static void Run(HostPlatform platform, Action start, TextReader input, TextWriter output)
        {
            var loop = UiLoop.Begin();
            s_platform = platform;
            s_output = output;
            Layout.Invalidate();
            loop.Post(start);
            var reader = new Thread(() =>
            {
                string line;
                while ((line = input.ReadLine()) != null)
                {
                    if (line.Trim().Length == 0)
                    {
                        continue;
                    }
                    // A modal dialog that opens meanwhile holds the command until a later one
                    // answers it: the host reads on, and the command's line comes when it ends.
                    int modalsShown = Volatile.Read(ref s_modalsShown);
                    var result = Submit(line);
                    while (!result.Wait(50) && modalsShown == Volatile.Read(ref s_modalsShown))
                    {
                    }
                    if (result.IsCompleted)
                    {
                        Print(result.Result);
                    }
                    else
                    {
                        result.ContinueWith(done => Print(done.Result));
                    }
                    if (line.Trim() == "quit")
                    {
                        return;
                    }
                }
                Submit("quit").Wait();
            });
            reader.IsBackground = true;
            reader.Start();
            loop.Run(() => Layout.Update(platform.Root));
        }

        /// <summary>
        /// Prints a line on the host's output (standard output, where no host runs): what a command
        /// did, or what a stand-in did for the app, such as opening another app.
        /// </summary>
        public static void Print(string line)
        {
            var output = s_output ?? Console.Out;
            lock (output)
            {
                output.WriteLine(line);
                output.Flush();
            }
        }

        /// <summary>
        /// Runs the loop's work on its thread until answered holds, or the loop stops: a modal
        /// dialog waits so for its answer, which the host's commands give.
        /// </summary>
        public static void RunModal(Func<bool> answered)
        {
            Interlocked.Increment(ref s_modalsShown);
            UiLoop.Current.Run(() => Layout.Update(Root), answered);
        }

        /// <summary>
        /// Runs one command on the loop's thread; the task gives what it printed.
        /// </summary>
        public static Task<string> Submit(string command)
        {
            var done = new TaskCompletionSource<string>();
            UiLoop.Current.Post(async () =>
            {
                string result;
                try
                {
                    result = await Execute(command.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries));
                }
                catch (Exception e)
                {
                    result = "error: " + e.GetType().Name + ": " + e.Message;
                }
                done.SetResult(result);
            });
            return done.Task;
        }

        private static Task<string> Execute(string[] words)
        {
            string verb = words.Length > 0 ? words[0] : string.Empty;
            switch (verb)
            {
                case "quit":
                    s_platform.Quit();
                    return Task.FromResult("quit");
                case "wait":
                    var waited = new TaskCompletionSource<string>();
                    UiLoop.Current.AddTimer(int.Parse(words[1], CultureInfo.InvariantCulture), () => waited.SetResult("waited " + words[1] + " ms"));
                    return waited.Task;
                case "show":
                    return Task.FromResult(Show());
                case "key":
                    return Task.FromResult(s_platform.Key(words[1]));
                case "call":
                    return Task.FromResult(s_platform.Call(words.Length > 1 ? string.Join(" ", words.Skip(1)) : null));
                case "pick":
                    return Task.FromResult(s_platform.Pick(words.Length > 1 ? string.Join(" ", words.Skip(1)) : null));
                case "tap":
                    // An open dialog takes the taps: they pick its commands by their labels.
                    string picked = words.Length > 1 ? s_platform.TapText(string.Join(" ", words.Skip(1))) : null;
                    if (picked != null)
                    {
                        return Task.FromResult(picked);
                    }
                    break;
            }
            if (words.Length < 2)
            {
                return Task.FromResult("unknown command: " + string.Join(" ", words));
            }
            Layout.Update(s_platform.Root);
            // Where several elements bear the name, the one a finger can touch is reached.
            var named = AllNamed(s_platform.Root, words[1]).ToList();
            var element = named.FirstOrDefault(CanTouch) ?? named.FirstOrDefault();
            if (element == null)
            {
                return Task.FromResult("no element named " + words[1]);
            }
            switch (verb)
            {
                case "tap":
                case "hold":
                case "drag":
                    return Gesture(verb, element, words);
                case "set":
                    var property = PropertyAccess.FindPath(element, words[2]);
                    if (property == null)
                    {
                        return Task.FromResult(words[1] + " has no property " + words[2]);
                    }
                    string value = string.Join(" ", words.Skip(3));
                    property.Set(Values.Convert(value, property.Type));
                    return Task.FromResult("set " + words[1] + "." + words[2] + " to " + value);
                case "select":
                    // A list selects its item; a slider of items moves to it.
                    var selected = PropertyAccess.Find(element, "SelectedIndex") ?? PropertyAccess.Find(element, "Value");
                    if (selected == null)
                    {
                        return Task.FromResult(words[1] + " has no selection");
                    }
                    selected.Set(int.Parse(words[2], CultureInfo.InvariantCulture));
                    return Task.FromResult("selected item " + words[2] + " of " + words[1]);
            }
            return Task.FromResult("unknown command: " + string.Join(" ", words));
        }

        private static Task<string> Gesture(string gesture, UIElement element, string[] words)
        {
            if (!CanTouch(element))
            {
                return Task.FromResult(words[1] + " can't be touched: it is hidden or lets touches through");
            }
            // The finger lands in the middle of the parts that answer the gesture, as far as they lie
            // on the screen, on the topmost of them.
            var parts = Touchable(element).Where(e => s_platform.Handles(e, gesture) || (gesture != "hold" && e is Controls.Primitives.Thumb)).ToList();
            var bounds = (parts.Count > 0 ? parts : new List<UIElement> { element }).Select(Layout.BoundsOf).ToList();
            double left = bounds.Min(b => b.Left), top = bounds.Min(b => b.Top), right = bounds.Max(b => b.Right), bottom = bounds.Max(b => b.Bottom);
            if (left < Layout.WindowWidth && right > 0 && top < Layout.WindowHeight && bottom > 0)
            {
                left = Math.Max(0, left);
                top = Math.Max(0, top);
                right = Math.Min(Layout.WindowWidth, right);
                bottom = Math.Min(Layout.WindowHeight, bottom);
            }
            var point = new Point((left + right) / 2, (top + bottom) / 2);
            if (gesture != "drag" && words.Length >= 4)
            {
                // tap or hold NAME DX DY: that far from the middle.
                point = new Point(point.X + double.Parse(words[2], CultureInfo.InvariantCulture), point.Y + double.Parse(words[3], CultureInfo.InvariantCulture));
            }
            var target = parts.LastOrDefault(e => Layout.Contains(e, point)) ?? parts.FirstOrDefault() ?? element;
            // A layer above the element, over the whole of it, that answers the gesture takes the
            // finger, as a transparent layer over a picture does.
            var whole = Layout.BoundsOf(element);
            var over = Touchable(s_platform.Root).SkipWhile(e => e != element).Where(e => !Ancestors(e).Contains(element))
                .LastOrDefault(e => s_platform.Handles(e, gesture) && Layout.Contains(e, point) && Covers(Layout.BoundsOf(e), whole));
            if (over != null)
            {
                target = over;
            }
            string done = gesture + " " + words[1] + " at " + point + " on " + Describe(target);
            var thumb = Ancestors(target).OfType<Controls.Primitives.Thumb>().FirstOrDefault();
            switch (gesture)
            {
                case "tap":
                    s_platform.Press(target, point);
                    thumb?.OnDragStarted();
                    s_platform.Release(target, point, point);
                    thumb?.OnDragCompleted();
                    s_platform.Tap(target, point);
                    return Task.FromResult(done);
                case "hold":
                    s_platform.Press(target, point);
                    var held = new TaskCompletionSource<string>();
                    UiLoop.Current.AddTimer(HoldMilliseconds, () =>
                    {
                        s_platform.Hold(target, point);
                        // The hold ends once what the app does on the release is done.
                        UiLoop.Current.RunTracked(() => s_platform.Release(target, point, point), () => held.TrySetResult(done));
                    });
                    return held.Task;
                default:
                    double dx = double.Parse(words[2], CultureInfo.InvariantCulture);
                    double dy = double.Parse(words[3], CultureInfo.InvariantCulture);
                    s_platform.Press(target, point);
                    thumb?.OnDragStarted();
                    for (int i = 1; i <= DragSteps; i++)
                    {
                        s_platform.Move(target, new Point(point.X + dx * i / DragSteps, point.Y + dy * i / DragSteps), point);
                        thumb?.OnDragDelta(dx / DragSteps, dy / DragSteps);
                    }
                    s_platform.Release(target, new Point(point.X + dx, point.Y + dy), point);
                    thumb?.OnDragCompleted();
                    return Task.FromResult(done + " by " + words[2] + "," + words[3]);
            }
        }

        private static bool Covers(Rect outer, Rect inner)
        {
            return outer.Left <= inner.Left && outer.Top <= inner.Top && outer.Right >= inner.Right && outer.Bottom >= inner.Bottom;
        }

        private static IEnumerable<UIElement> Ancestors(UIElement element)
        {
            for (; element != null; element = element.VisualParent)
            {
                yield return element;
            }
        }

        /// <summary>
        /// The element and what a finger can reach under it, parents before their children.
        /// </summary>
        private static IEnumerable<UIElement> Touchable(UIElement element)
        {
            if (element.Visibility != Visibility.Visible || !element.IsHitTestVisible)
            {
                yield break;
            }
            yield return element;
            foreach (var child in element.VisualChildren)
            {
                foreach (var e in Touchable(child))
                {
                    yield return e;
                }
            }
        }

        private static string Describe(UIElement element)
        {
            var name = (element as FrameworkElement)?.Name;
            return string.IsNullOrEmpty(name) ? element.GetType().Name : name + " (" + element.GetType().Name + ")";
        }

        public static FrameworkElement FindInTree(UIElement root, string name)
        {
            return AllNamed(root, name).FirstOrDefault();
        }

        /// <summary>
        /// The elements of that name under root, in the tree's order.
        /// </summary>
        private static IEnumerable<FrameworkElement> AllNamed(UIElement root, string name)
        {
            if (root == null)
            {
                return Enumerable.Empty<FrameworkElement>();
            }
            // NAME/N is the named element's unnamed child N, as show lists it.
            int slash = name.LastIndexOf('/');
            if (slash > 0)
            {
                int index;
                return int.TryParse(name.Substring(slash + 1), NumberStyles.None, CultureInfo.InvariantCulture, out index)
                    ? AllNamed(root, name.Substring(0, slash)).Select(parent => parent.VisualChildren.ElementAtOrDefault(index) as FrameworkElement).Where(child => child != null)
                    : Enumerable.Empty<FrameworkElement>();
            }
            var element = root as FrameworkElement;
            var own = element != null && element.Name == name ? new[] { element } : Enumerable.Empty<FrameworkElement>();
            return own.Concat(root.VisualChildren.SelectMany(child => AllNamed(child, name)));
        }

        private static bool CanTouch(UIElement element)
        {
            return !Ancestors(element).Any(e => e.Visibility != Visibility.Visible || !e.IsHitTestVisible);
        }

        private static string Show()
        {
            var page = s_platform.CurrentPage;
            var lines = new List<string> { page != null ? page.GetType().Name : "(no page)" };
            if (page is UIElement)
            {
                foreach (var child in ((UIElement)page).VisualChildren)
                {
                    ShowNamed(child, 1, lines);
                }
            }
            string overlay = s_platform.Overlay;
            if (overlay != null)
            {
                lines.Add(overlay);
            }
            return string.Join(Environment.NewLine, lines);
        }

        private static void ShowNamed(UIElement element, int depth, List<string> lines, string name = null)
        {
            var fe = element as FrameworkElement;
            name = name ?? fe?.Name;
            if (fe != null && !string.IsNullOrEmpty(name))
            {
                var line = new string(' ', depth * 2) + name + ": " + fe.GetType().Name;
                foreach (var property in new[] { "Text", "Content", "Value", "IsChecked", "Source", "Tag" })
                {
                    var info = fe.GetType().GetProperty(property, BindingFlags.Public | BindingFlags.Instance);
                    object value = info != null && info.GetIndexParameters().Length == 0 ? info.GetValue(fe) : null;
                    if (value != null && !(value is UIElement) && value.ToString().Length > 0)
                    {
                        line += " " + property.ToLowerInvariant() + "=\"" + Convert.ToString(value, CultureInfo.InvariantCulture) + "\"";
                    }
                }
                if (fe is Shapes.Shape)
                {
                    // An outline's place is what it shows.
                    var bounds = Layout.BoundsOf(fe);
                    line += string.Format(CultureInfo.InvariantCulture, " at {0},{1} {2}x{3}", bounds.X, bounds.Y, bounds.Width, bounds.Height);
                }
                string drawn = s_platform.Drawn(fe);
                if (drawn != null)
                {
                    line += " drawing " + drawn;
                }
                if (fe.Visibility == Visibility.Collapsed)
                {
                    line += " collapsed";
                }
                lines.Add(line);
                depth++;
            }
            int index = 0;
            foreach (var child in element.VisualChildren)
            {
                // An unnamed child that answers a tap is shown as NAME/N.
                bool listed = !string.IsNullOrEmpty(name) && string.IsNullOrEmpty((child as FrameworkElement)?.Name) && s_platform.Handles(child, "tap");
                ShowNamed(child, depth, lines, listed ? name + "/" + index : null);
                index++;
            }
        }

        /// <summary>
        /// Marks the element and what it holds as in the window, and raises Loaded on each.
        /// </summary>
        public static void RaiseLoaded(UIElement element)
        {
            if (element.IsLoaded)
            {
                return;
            }
            element.IsLoaded = true;
            (element as FrameworkElement)?.RaiseLoaded();
            foreach (var child in element.VisualChildren.ToList())
            {
                RaiseLoaded(child);
            }
        }

        public static void RaiseUnloaded(UIElement element)
        {
            if (!element.IsLoaded)
            {
                return;
            }
            element.IsLoaded = false;
            foreach (var child in element.VisualChildren.ToList())
            {
                RaiseUnloaded(child);
            }
            (element as FrameworkElement)?.RaiseUnloaded();
        }

        /// <summary>
        /// Raises the event on the element, then on each parent in turn until a handler marks it
        /// handled.
        /// </summary>
        public static void RaiseRouted(UIElement element, string eventName, RoutedEventArgs args)
        {
            args.OriginalSource = element;
            var handled = args.GetType().GetProperty("Handled");
            for (; element != null; element = element.VisualParent)
            {
                var handler = EventField(element.GetType(), eventName)?.GetValue(element) as Delegate;
                if (handler != null)
                {
                    try
                    {
                        handler.DynamicInvoke(element, args);
                    }
                    catch (TargetInvocationException e)
                    {
                        ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                    }
                }
                if (handled != null && (bool)handled.GetValue(args))
                {
                    return;
                }
            }
        }

        public static bool HasHandler(UIElement element, string eventName)
        {
            return EventField(element.GetType(), eventName)?.GetValue(element) != null;
        }

        private static FieldInfo EventField(Type type, string eventName)
        {
            for (; type != null; type = type.BaseType)
            {
                var field = type.GetField(eventName, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (field != null && typeof(Delegate).IsAssignableFrom(field.FieldType))
                {
                    return field;
                }
            }
            return null;
        }
    }
}
