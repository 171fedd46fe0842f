using System;
using System.Collections.Generic;

namespace Lumia.TracingLib
{
    internal class Timestamp
    {
        public string Label { get; set; }
        public long TicksSinceStart { get; set; }
        public long TicksSincePrev { get; set; }
    }

    /// <summary>
    /// All state is static and unsynchronised, so every call shares one list across threads.
    /// </summary>
    public static class TimestampCollector
    {
        // Data.
        private static List<Timestamp> m_timestamps;

        private static long m_startTicks;
        private static long m_prevTicks;

        public static bool Enabled 
        { 
            get;
            set;
        }

        public static void Add(string label)
        {
            // When disabled, Add records nothing and does not start the clock.
            if (Enabled)
            {
                // Zero marks "not started", so the first Add after Reset becomes the origin.
                // Example: first Add at tick 5000 gives 0/0, a later Add at 5120 gives 120/120.
                if (m_startTicks == 0)
                {
                    m_startTicks = Environment.TickCount;
                    m_prevTicks= m_startTicks;
                }
                // Environment.TickCount is in milliseconds, so every stored value is a millisecond
                // count.
                long ticks = Environment.TickCount;
                
                Timestamp t = new Timestamp();
                t.TicksSinceStart = ticks - m_startTicks;
                t.TicksSincePrev = ticks - m_prevTicks;
                t.Label = label;

                if(m_timestamps == null)
                {
                    m_timestamps = new List<Timestamp>();
                }
                m_timestamps.Add(t);
                m_prevTicks = ticks;
            }
        }

        public static void AddAtStart(long ticks, string label)
        {
            // Only an earlier or equal tick can move the origin back.
            if (Enabled && ticks <= m_startTicks)
            {
                // Example: origin 5000 and ticks 4800 give a diff of 200; every existing entry
                // shifts by 200.
                long ticksDiff = m_startTicks - ticks;
                m_startTicks = ticks;

                Timestamp t = new Timestamp();
                t.TicksSinceStart = 0;
                t.TicksSincePrev = 0;
                t.Label = label;

                if (m_timestamps == null)
                {
                    m_timestamps = new List<Timestamp>();
                }
                m_timestamps.Insert(0, t);

                // Only the first old entry, whose predecessor is now the new start, gets a longer
                // delta.
                for (int i = 1; i < m_timestamps.Count; i++)
                {
                    m_timestamps[i].TicksSinceStart += ticksDiff;
                }
                if (m_timestamps.Count > 1)
                {
                    m_timestamps[1].TicksSincePrev += ticksDiff;
                }
            }
        }

        public static void Reset()
        {
            if (Enabled)
            {
                m_timestamps = new List<Timestamp>();    
                // m_prevTicks is left as it is, but the next Add resets it together with the
                // origin.
                m_startTicks = 0;
            }
        }

        public static string TimestampsAsString()
        {
            string str = "";
            if (Enabled && m_timestamps != null && m_timestamps.Count > 0)
            {
                // The first entry is always printed as 0 ms, whatever value it stores.
                str = "0 ms - " + m_timestamps[0].Label + "\n";

                for (int i = 1; i < m_timestamps.Count; i ++)
                {
                    str += m_timestamps[i].TicksSinceStart + " ms (+" + m_timestamps[i].TicksSincePrev + " ms) - " + m_timestamps[i].Label + "\n";
                }
            }

            return str;
        }
    }
}
