using System;
using System.Collections.Generic;

namespace Lumia.TracingLib
{
    public static class TimestampCollector
    {
        static List<Timestamp> timestamps = new List<Timestamp>();
        static long m_startTicks = 0;
        static long m_prevTicks = 0;

        /// <summary>
        /// Occurs when collector is being reset
        /// </summary>
        public static event EventHandler<EventArgs> Resetting;

        /// <summary>
        /// Add timestamp
        /// </summary>
        public static void Add(string label)
        {
            // Zero means no start yet, so the first mark starts the clock and gets 0 for both
            // deltas.
            if (m_startTicks == 0)
            {
                m_startTicks = Environment.TickCount;
                m_prevTicks = m_startTicks;
            }

            long currentTicks = Environment.TickCount;

            Timestamp timestamp = new Timestamp();
            timestamp.TicksSinceStart = (currentTicks - m_startTicks);
            timestamp.TicksSincePrev = (currentTicks - m_prevTicks);
            timestamp.Label = label;
            timestamps.Add(timestamp);

            m_prevTicks = currentTicks;
        }

        /// <summary>
        /// Adds timestamp at 'global start'. If this event happens before currently global start,
        /// all other elements will get their time-deltas updated.
        /// </summary>
        public static void AddAtStart(long ticks, string label)
        {
            // Only an earlier or equal tick can become the new start; later ticks are dropped
            // silently.
            if (ticks <= m_startTicks)
            {
                long delta = m_startTicks - ticks;

                m_startTicks = ticks;

                Timestamp timestamp = new Timestamp();
                timestamp.TicksSinceStart = 0;
                timestamp.TicksSincePrev = 0;
                timestamp.Label = label;
                timestamps.Insert(0, timestamp);

                // Shifting every later mark by the delta keeps them relative to the new start;
                // e.g. start 1000 moved to 900 turns 50 into 150.
                for (int i = 1; i < timestamps.Count; i++)
                {
                    timestamps[i].TicksSinceStart += delta;
                    if (i == 1) timestamps[i].TicksSincePrev += delta;
                }
            }
        }

        /// <summary>
        /// Resets collector after raising the Resetting-event (if set)
        /// </summary>
        public static void Reset()
        {
            if (Resetting != null)
            {
                Resetting(null, EventArgs.Empty);
            }

            // Listeners run before clearing, so they can still read the marks; m_prevTicks is left
            // as is and the next Add resets it.
            timestamps = new List<Timestamp>();
            m_startTicks = 0;
        }

        /// <summary>
        /// Returns timestamps as a string
        /// </summary>
        public static string TimestampsAsString()
        {
            // Throws when no mark has been added, because index 0 must exist.
            string timestampsStr = "Start timestamp: " + m_startTicks + "\n0 ms - " + timestamps[0].Label + "\n";

            for (int i = 1; i < timestamps.Count; i++)
            {
                timestampsStr += timestamps[i].TicksSinceStart + " ms (+" +
                    timestamps[i].TicksSincePrev + " ms) - " +
                    timestamps[i].Label + "\n";
            }

            return timestampsStr;
        }
    }
}
