using Lumia.TracingLib.Native;

namespace Lumia.TracingLib
{
    /// <summary>
    /// One recorded mark; both tick values are milliseconds from Environment.TickCount.
    /// </summary>
    class Timestamp
    {
        public string Label { get; set; }
        public long TicksSinceStart { get; set; }
        public long TicksSincePrev { get; set; }
    }
}
