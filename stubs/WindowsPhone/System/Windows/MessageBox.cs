// Stand-in for the Silverlight message box (System.Windows.MessageBox): the headless host prints a box when it is shown, and the box holds the code that showed it, as a modal one does, until the host's tap picks its button.
using System.Collections.Generic;
using System.Linq;
using System.Windows.Host;

namespace System.Windows
{
    public enum MessageBoxResult
    {
        None = 0,
        OK = 1,
        Cancel = 2,
    }

    public enum MessageBoxButton
    {
        OK = 0,
        OKCancel = 1,
    }

    public static class MessageBox
    {
        /// <summary>
        /// The boxes shown and not yet answered, the last shown on top.
        /// </summary>
        private static readonly List<Box> s_open = new List<Box>();

        /// <summary>
        /// Shows the text with an OK button until the button is picked; the UI thread's work goes on
        /// meanwhile. None when the app ends first.
        /// </summary>
        public static MessageBoxResult Show(string messageBoxText)
        {
            return Show(messageBoxText, string.Empty, MessageBoxButton.OK);
        }

        /// <summary>
        /// Shows the caption and text with its buttons until one is picked.
        /// </summary>
        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button)
        {
            var box = new Box
            {
                Text = string.IsNullOrEmpty(caption) ? messageBoxText : caption + ": " + messageBoxText,
                Buttons = button == MessageBoxButton.OKCancel ? new[] { MessageBoxResult.OK, MessageBoxResult.Cancel } : new[] { MessageBoxResult.OK },
            };
            s_open.Add(box);
            HeadlessHost.Print("message box shown: " + box);
            HeadlessHost.RunModal(() => box.Result != MessageBoxResult.None);
            s_open.Remove(box);
            return box.Result;
        }

        /// <summary>
        /// The top box as a line of the host's show, or null when none is open.
        /// </summary>
        internal static string DescribeOpen()
        {
            if (s_open.Count == 0)
            {
                return null;
            }
            string under = s_open.Count > 1 ? " (" + (s_open.Count - 1) + " more under it)" : string.Empty;
            return "message box: " + s_open[s_open.Count - 1] + under;
        }

        /// <summary>
        /// Picks the top box's button with the label (its case ignored): the box closes and its Show
        /// returns. Null when no box is open.
        /// </summary>
        internal static string Pick(string label)
        {
            if (s_open.Count == 0)
            {
                return null;
            }
            Box box = s_open[s_open.Count - 1];
            var picked = box.Buttons.Where(b => string.Equals(label, b.ToString(), StringComparison.OrdinalIgnoreCase)).ToList();
            if (picked.Count == 0)
            {
                return "the open message box has no button " + label + ": " + box;
            }
            box.Result = picked[0];
            return "picked " + box.Result + " on the message box \"" + box.Text + "\"";
        }

        private sealed class Box
        {
            public string Text;
            public MessageBoxResult[] Buttons;
            public MessageBoxResult Result;

            public override string ToString()
            {
                return "\"" + Text + "\", buttons [" + string.Join(", ", Buttons) + "]";
            }
        }
    }
}
