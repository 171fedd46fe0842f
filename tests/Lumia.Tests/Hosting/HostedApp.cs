using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Host;
using Xunit;

namespace Lumia.Tests.Hosting
{
    /// <summary>
    /// An app started as a Program starts it, on a thread of its own, with the host's commands sent by
    /// the test instead of typed.
    /// </summary>
    public sealed class HostedApp : IDisposable
    {
        private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(20);

        private readonly HeldInput m_input = new HeldInput();
        private readonly StringWriter m_output = new StringWriter();
        private readonly TextWriter m_printed;
        private readonly Thread m_thread;

        public HostedApp(Func<Application> create)
        {
            // The synchronized writer locks itself around each write.
            m_printed = TextWriter.Synchronized(m_output);
            m_thread = new Thread(() => Application.Run(p => create(), m_input, m_printed));
            m_thread.Start();
            while (UiLoop.Current.Thread != m_thread)
            {
                Thread.Sleep(1);
            }
            OnUi(() => 0);
        }

        /// <summary>
        /// All that the host has printed so far.
        /// </summary>
        public string Printed
        {
            get
            {
                lock (m_printed)
                {
                    return m_output.ToString();
                }
            }
        }

        /// <summary>
        /// Runs a host command and gives what it printed.
        /// </summary>
        public string Send(string command)
        {
            var result = HeadlessHost.Submit(command);
            Assert.True(result.Wait(Timeout), "The host did not answer: " + command);
            return result.Result;
        }

        public T OnUi<T>(Func<T> func)
        {
            var done = new TaskCompletionSource<T>();
            UiLoop.Current.Post(() =>
            {
                try
                {
                    done.SetResult(func());
                }
                catch (Exception e)
                {
                    done.SetException(e);
                }
            });
            Assert.True(((IAsyncResult)done.Task).AsyncWaitHandle.WaitOne(Timeout), "The UI thread did not answer.");
            return done.Task.GetAwaiter().GetResult();
        }

        public void Dispose()
        {
            m_input.Close();
            m_thread.Join(Timeout);
        }

        /// <summary>
        /// Input that gives no line until it is closed.
        /// </summary>
        private sealed class HeldInput : TextReader
        {
            private readonly ManualResetEventSlim m_closed = new ManualResetEventSlim();

            public override string ReadLine()
            {
                m_closed.Wait();
                return null;
            }

            public override void Close()
            {
                m_closed.Set();
            }
        }
    }

    /// <summary>
    /// Tests that share the process's static state run one at a time: the UI host and its window,
    /// the camera, and the timing marks the camera code adds.
    /// </summary>
    [CollectionDefinition("UI", DisableParallelization = true)]
    public sealed class UiCollection
    {
    }
}
