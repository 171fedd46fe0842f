// Stand-in for the phone's task results (Microsoft.Phone.Tasks.TaskResult): how a chooser ended.
namespace Microsoft.Phone.Tasks
{
    public enum TaskResult
    {
        /// <summary>
        /// The user chose something.
        /// </summary>
        OK,

        /// <summary>
        /// The user left the chooser without choosing.
        /// </summary>
        Cancel
    }
}
