using System;
using System.Diagnostics;

namespace Lumia.CreativeStudio.Views
{
    /// <summary>
    /// Traces how long the work inside its using block took.
    /// </summary>
    internal sealed class StopWatchTracer : IDisposable
    {
        private readonly string _name;
        private readonly Stopwatch _stopwatch = Stopwatch.StartNew();

        public StopWatchTracer(string name)
        {
            _name = name;
        }

        public void Dispose()
        {
            Debug.WriteLine(_name + " took " + _stopwatch.ElapsedMilliseconds + " ms");
        }
    }
}
