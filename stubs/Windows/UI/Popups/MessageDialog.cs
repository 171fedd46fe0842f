// Stand-in for the phone's message dialogs (Windows.UI.Popups): the headless host prints a dialog when it is shown, and its tap picks a command by its label.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Windows.Foundation;

namespace Windows.UI.Popups
{
    public delegate void UICommandInvokedHandler(UICommand command);

    public sealed class UICommand
    {
        public UICommand(string label, UICommandInvokedHandler action)
        {
            Label = label;
            Action = action;
        }

        internal string Label { get; }

        internal UICommandInvokedHandler Action { get; }
    }

    public sealed class MessageDialog
    {
        /// <summary>
        /// The dialogs shown and not yet closed, the last shown on top.
        /// </summary>
        private static readonly List<MessageDialog> s_open = new List<MessageDialog>();

        private readonly string m_content;
        private readonly string m_title;
        private TaskCompletionSource<UICommand> m_closed;

        public MessageDialog(string content, string title)
        {
            m_content = content;
            m_title = title;
        }

        public IList<UICommand> Commands { get; } = new List<UICommand>();

        /// <summary>
        /// Shows the dialog over the page until one of its commands is picked; the operation gives
        /// that command.
        /// </summary>
        public IAsyncOperation<UICommand> ShowAsync()
        {
            m_closed = new TaskCompletionSource<UICommand>();
            lock (s_open)
            {
                s_open.Add(this);
            }
            Xaml.Host.HeadlessHost.Print("dialog shown: " + Describe());
            return m_closed.Task.AsAsyncOperation();
        }

        /// <summary>
        /// A new run of the app starts with no dialog open.
        /// </summary>
        internal static void Reset()
        {
            lock (s_open)
            {
                s_open.Clear();
            }
        }

        /// <summary>
        /// The top dialog as a line of the host's show, or null when none is open.
        /// </summary>
        internal static string DescribeOpen()
        {
            lock (s_open)
            {
                if (s_open.Count == 0)
                {
                    return null;
                }
                string under = s_open.Count > 1 ? " (" + (s_open.Count - 1) + " more under it)" : string.Empty;
                return "dialog: " + s_open[s_open.Count - 1].Describe() + under;
            }
        }

        /// <summary>
        /// Picks the top dialog's command with the label (its case ignored where no label matches
        /// exactly): closes the dialog, runs the command's handler and completes ShowAsync with it.
        /// Null when no dialog is open.
        /// </summary>
        internal static string Pick(string label)
        {
            MessageDialog dialog;
            lock (s_open)
            {
                if (s_open.Count == 0)
                {
                    return null;
                }
                dialog = s_open[s_open.Count - 1];
            }
            var command = dialog.Commands.FirstOrDefault(c => c.Label == label)
                ?? dialog.Commands.FirstOrDefault(c => string.Equals(c.Label, label, StringComparison.OrdinalIgnoreCase));
            if (command == null)
            {
                return "the open dialog \"" + dialog.m_title + "\" has no command " + label + ": " + dialog.Describe();
            }
            lock (s_open)
            {
                s_open.Remove(dialog);
            }
            command.Action?.Invoke(command);
            dialog.m_closed.SetResult(command);
            return "picked " + command.Label + " on the dialog \"" + dialog.m_title + "\"";
        }

        private string Describe()
        {
            return "\"" + m_title + "\" \"" + m_content + "\", commands " + string.Join(" ", Commands.Select(c => "[" + c.Label + "]"));
        }
    }
}
