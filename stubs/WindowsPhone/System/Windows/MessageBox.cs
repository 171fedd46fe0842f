// Stand-in for the Silverlight message box (System.Windows.MessageBox): the headless host prints a box when it is shown, and the box holds the code that showed it, as a modal one does, until the host's tap picks its button.
using System.Collections.Generic;
using System.Windows.Host;

namespace System.Windows
{
    public enum MessageBoxResult
    {
        None = 0,
        OK = 1,
    }

    public static class MessageBox
    {
        private const string OkButton = "OK";

        /// <summary>
        /// The texts of the boxes shown and not yet answered, the last shown on top.
        /// </summary>
        private static readonly List<string> s_open = new List<string>();

        /// <summary>
        /// Shows the text with an OK button until the button is picked; the UI thread's work goes on
        /// meanwhile. None when the app ends first.
        /// </summary>
        public static MessageBoxResult Show(string messageBoxText)
        {
            s_open.Add(messageBoxText);
            int depth = s_open.Count;
            HeadlessHost.Print("message box shown: " + Describe(messageBoxText));
            HeadlessHost.RunModal(() => s_open.Count < depth);
            if (s_open.Count < depth)
            {
                return MessageBoxResult.OK;
            }
            s_open.RemoveAt(depth - 1);
            return MessageBoxResult.None;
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
            return "message box: " + Describe(s_open[s_open.Count - 1]) + under;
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
            string text = s_open[s_open.Count - 1];
            if (!string.Equals(label, OkButton, StringComparison.OrdinalIgnoreCase))
            {
                return "the open message box has no button " + label + ": " + Describe(text);
            }
            s_open.RemoveAt(s_open.Count - 1);
            return "picked " + OkButton + " on the message box \"" + text + "\"";
        }

        private static string Describe(string text)
        {
            return "\"" + text + "\", buttons [" + OkButton + "]";
        }
    }
}
