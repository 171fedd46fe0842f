using System;
using System.Threading.Tasks;
using Lumia.InteropServices.WindowsRuntime;
using Windows.Foundation.Diagnostics;
using Windows.UI;

namespace Lumia.Imaging.Internals
{
    internal class PrivateApi
    {
        public static IInternalDiagnostics InternalDiagnostics { get; private set; }

        public static Task CreateAsync()
        {
            // The Lazy makes every caller share one initialization task, so the probe runs only
            // once per process.
            return InitializationTask.Value;
        }
        private static readonly Lazy<Task> InitializationTask = new Lazy<Task>(async () =>
        {
            // A 1x1 transparent color source is the cheapest image that can be probed.
            var source = new ColorImageSource(new Windows.Foundation.Size(1, 1), Color.FromArgb(0, 0, 0, 0));
            DiagnosticsReport.BeginProbe(source);
            // ConfigureAwait(false) lets the continuation run off the caller's context.
            var report = await DiagnosticsReport.EndProbeAsync(source).AsTask().ConfigureAwait(false);
            InternalDiagnostics = (IInternalDiagnostics)report.Properties[IID_IInternalDiagnostics];
            report.Properties[IID_IInternalDiagnostics] = null;
        });

        private const string IID_IInternalDiagnostics = "09A82207-D4F8-46BF-952A-AEEAC385AA49";
    }
}
