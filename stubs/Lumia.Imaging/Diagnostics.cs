// Stand-in for the imaging library's diagnostics (Lumia.Imaging.DiagnosticsReport, Lumia.Imaging.Internals.IInternalDiagnostics).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;
using Windows.Foundation;

namespace Lumia.Imaging
{
    /// <summary>
    /// What a probe of a provider found: its size and how long it took to render, and the
    /// library's internal diagnostics under their IID.
    /// </summary>
    public sealed class DiagnosticsReport
    {
        private const string IID_IInternalDiagnostics = "09A82207-D4F8-46BF-952A-AEEAC385AA49";

        private static readonly ConcurrentDictionary<IImageProvider, Task<DiagnosticsReport>> s_probes =
            new ConcurrentDictionary<IImageProvider, Task<DiagnosticsReport>>();

        private DiagnosticsReport()
        {
            Properties = new Dictionary<string, object>();
        }

        public IDictionary<string, object> Properties { get; }

        /// <summary>
        /// Starts rendering the provider once, timed.
        /// </summary>
        public static void BeginProbe(IImageProvider provider)
        {
            s_probes[provider] = ProbeAsync(provider);
        }

        public static IAsyncOperation<DiagnosticsReport> EndProbeAsync(IImageProvider provider)
        {
            Task<DiagnosticsReport> probe;
            s_probes.TryRemove(provider, out probe);
            return probe.AsAsyncOperation();
        }

        private static async Task<DiagnosticsReport> ProbeAsync(IImageProvider provider)
        {
            var watch = Stopwatch.StartNew();
            Size size = await Rendering.GetSizeAsync(provider).ConfigureAwait(false);
            await Rendering.RenderAsync(provider, size).ConfigureAwait(false);
            var report = new DiagnosticsReport();
            report.Properties["ImageSize"] = size;
            report.Properties["RenderMilliseconds"] = watch.Elapsed.TotalMilliseconds;
            report.Properties[IID_IInternalDiagnostics] = new Internals.InternalDiagnostics();
            return report;
        }
    }
}

namespace Lumia.Imaging.Internals
{
    /// <summary>
    /// The library's own diagnostics; no member of it is called.
    /// </summary>
    public interface IInternalDiagnostics
    {
    }

    internal sealed class InternalDiagnostics : IInternalDiagnostics
    {
    }
}
