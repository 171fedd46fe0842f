// Stand-in for the phone's photo chooser result (Microsoft.Phone.Tasks.PhotoResult): the chosen picture.
using System;
using System.IO;

namespace Microsoft.Phone.Tasks
{
    public sealed class PhotoResult : EventArgs
    {
        internal PhotoResult(TaskResult taskResult, string originalFileName, Stream chosenPhoto)
        {
            TaskResult = taskResult;
            OriginalFileName = originalFileName;
            ChosenPhoto = chosenPhoto;
        }

        public TaskResult TaskResult { get; }

        /// <summary>
        /// The full path of the chosen file; null when nothing was chosen.
        /// </summary>
        public string OriginalFileName { get; }

        /// <summary>
        /// The chosen file's bytes, at position 0; null when nothing was chosen.
        /// </summary>
        public Stream ChosenPhoto { get; }
    }
}
