using System.Collections.Generic;
using System.Diagnostics.Tracing;

namespace Lumia.Tests.TracingLib
{
    /// <summary>
    /// Records the events of the program's trace source while it is alive.
    /// </summary>
    public sealed class TraceRecorder : EventListener
    {
        /// <summary>
        /// Events can be written from any thread, hence the lock. Events returns a copy, so callers
        /// can enumerate while more arrive.
        /// </summary>
        private readonly List<EventWrittenEventArgs> m_events = new List<EventWrittenEventArgs>();

        public List<EventWrittenEventArgs> Events
        {
            get { lock (m_events) { return new List<EventWrittenEventArgs>(m_events); } }
        }

        protected override void OnEventSourceCreated(EventSource eventSource)
        {
            // Only the program's own source is enabled, at every level.
            if (eventSource.Name == "LumiaCameraEventLogger")
            {
                EnableEvents(eventSource, EventLevel.LogAlways);
            }
        }

        protected override void OnEventWritten(EventWrittenEventArgs eventData)
        {
            lock (m_events) { m_events.Add(eventData); }
        }
    }
}
