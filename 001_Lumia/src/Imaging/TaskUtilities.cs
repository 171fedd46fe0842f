using System;
using System.Threading;
using System.Threading.Tasks;
using System.Runtime.ExceptionServices;
using Windows.ApplicationModel.Core;
using Windows.UI.Core;

namespace Lumia.Imaging
{
    /// <summary>
    /// Contains helper methods for Task execution.
    /// </summary>
    internal static class TaskUtilities
    {
       public static void RunOnDispatcherThreadSync(Action func, CancellationToken cancellationToken = default(CancellationToken), CoreDispatcher dispatcher = null)
       {
           // The action is wrapped as a Func returning a dummy value so both overloads share one
           // path.
           RunOnDispatcherThreadSync(() => { func(); return true; }, cancellationToken, dispatcher);
       }

        /// <summary>
        /// Synchronously (blocking) executes the provided function (<paramref name="func"/>) on
        /// the main-thread. If user specifies a Dispatcher, uses preferentially that involving
        /// using multiple threads could cause crashes -> mitigation user should provide so that
        /// we execute the functions always on same thread.
        /// </summary>
        /// <typeparam name="T">Function return type.</typeparam>
        /// <param name="func">The lambda function to execute.</param>
        /// <param name="cancellationToken">Optionally specify a cancellation token for the operation.</param>
        /// <param name="dispatcher">Optionally specify a CoreDispatcher for execution</param>
        /// <returns>The function return value.</returns>
        public static T RunOnDispatcherThreadSync<T>(Func<T> func,
            CancellationToken cancellationToken = default(CancellationToken), CoreDispatcher dispatcher = null)
        {
            if (dispatcher == null)
            {
                // With no dispatcher given, the main view's dispatcher is used, which requires a
                // main window to exist.
                dispatcher = CoreApplication.MainView.CoreWindow.Dispatcher;
            }

            // Running inline when already on the dispatcher thread avoids a deadlock from waiting
            // on itself.
            if (dispatcher.HasThreadAccess)
            {
                return func();
            }
            else
            {
                ExceptionDispatchInfo ex = null;

                T result = default(T);
                // This blocks the caller until the dispatcher runs the function. cancellationToken
                // is not passed, so the wait cannot be cancelled.
                dispatcher.RunAsync(CoreDispatcherPriority.Normal, () =>
                {
                    try
                    {
                        result = func();
                    }
                    catch (Exception e)
                    {
                        // The exception is captured so it can be rethrown on the calling thread
                        // with its original stack trace.
                        ex = ExceptionDispatchInfo.Capture(e);
                    }
                }).AsTask().Wait();

                if (ex != null)
                {
                    ex.Throw();
                }

                return result;
            }
        }


        /// <summary>
        /// Execute asynchronously on the CoreDispatcher thread, and don't block the current thread
        /// (unline RunOnMainThreadSync). NOTE: This function doesn't exactly act as new main-thread
        /// task scheduler, by default uses the CoreDispatcherPriority.Normal, with higher priority
        /// tasks (i.e. screen updates, touch handling) will execute before.
        ///
        /// The callback Task when returned Faulted or Canceled re-reports the exception back, and thus
        /// is not silent.
        /// </summary>
        /// <param name="action">Returns a task that user wants to execute.</param>
        /// <param name="cancellationToken">Optionally specify a cancellation token for the dispatch.</param>
        public async static Task RunOnDispatcherThreadAsync(Func<Task> action, CancellationToken cancellationToken = new CancellationToken())
        {
            // RunAsync completes once the handler returns, not when the returned task does, so
            // completion is tracked separately.
            Task temp = null; // NOTE: we must store because CoreDispatcher doesn't unwrap the immediate returned Task.

            // TaskCompletionSource fires RunAsync task when the returned Task from the user function
            // is complete (either SetResult, SetCancel or SetException)
            TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();

            // We need to complete this wrapping Task as soon as possible, we don't care about the 
            // status of it, because we report the complete Task there anyway.
            await CoreApplication.MainView.CoreWindow.Dispatcher.RunAsync(CoreDispatcherPriority.Normal, () =>
            {
                try
                {
                    temp = action(); // The user provided action will be called when the CoreDispatcher starts running
                }
                catch (Exception e)
                {
                    tcs.TrySetException(e);
                    return;
                }
                if (temp == null)
                {
                    tcs.TrySetException(new InvalidOperationException("The action returned no task."));
                    return;
                }
                // The three exclusive continuations forward exactly one outcome of the user task
                // to tcs.
                temp.ContinueWith((_)=>                                //  Note: the return value unused
                {
                    tcs.TrySetResult(true);
                }, TaskContinuationOptions.OnlyOnRanToCompletion);
                temp.ContinueWith((task) =>
                {
                    tcs.TrySetCanceled();
                }, TaskContinuationOptions.OnlyOnCanceled);
                temp.ContinueWith((task) =>
                {
                    tcs.TrySetException(task.Exception);
                }, TaskContinuationOptions.OnlyOnFaulted);
            }).AsTask(cancellationToken).ConfigureAwait(false);

            // The TaskCompletionSource might actually throw AggregateException, pass forward the inner Task exceptions.
            try { await tcs.Task.ConfigureAwait(false); } catch (AggregateException ex) { throw ex.InnerException; }
        }
    }
}
