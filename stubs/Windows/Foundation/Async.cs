// Stand-in for the Windows Runtime asynchronous operations (Windows.Foundation), each backed by a Task.
using System.Threading.Tasks;

namespace Windows.Foundation
{
    public interface IAsyncAction
    {
    }

    public interface IAsyncOperation<TResult>
    {
    }

    internal sealed class TaskAsyncInfo<TResult> : IAsyncAction, IAsyncOperation<TResult>
    {
        public TaskAsyncInfo(Task<TResult> task)
        {
            Task = task;
        }

        public Task<TResult> Task { get; }
    }
}
