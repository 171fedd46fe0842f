using System.Collections.Generic;

namespace Lumia.CameraApp.Telemetry
{
    public enum TelemetryCounterType
    {
        PostProcessingChanged,
    }

    /// <summary>
    /// The app's usage counters. They are kept in the app; nothing is sent.
    /// </summary>
    public sealed class TelemetryLogger
    {
        private readonly Dictionary<TelemetryCounterType, int> m_counters = new Dictionary<TelemetryCounterType, int>();

        public static TelemetryLogger Current { get; } = new TelemetryLogger();

        public void IncreaseCounter(TelemetryCounterType counter)
        {
            lock (m_counters)
            {
                int count;
                m_counters.TryGetValue(counter, out count);
                m_counters[counter] = count + 1;
            }
        }
    }
}
