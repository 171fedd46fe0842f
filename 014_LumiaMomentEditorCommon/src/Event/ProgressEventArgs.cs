using System;

namespace Lumia.MomentEditor.Common.Event
{
    /// <summary>
    /// Carries a progress value to event handlers; the value is stored as given, with no range
    /// check.
    /// </summary>
    public class ProgressEventArgs : EventArgs
    {
        public ProgressEventArgs(double progress)
        {
            this.Progress = progress;
        }

        public double Progress { get; private set; }
    }
}
