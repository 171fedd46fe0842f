using System;
using System.Diagnostics.Tracing;
using System.Linq;
using System.Threading;
using Lumia.TracingLib;
using Xunit;

namespace Lumia.Tests.TracingLib
{
    /// <summary>
    /// Shares a collection with the other UI tests, so they do not run alongside it.
    /// </summary>
    [Collection("UI")]
    public class TracingTests
    {
        [Fact]
        public void TracerCallsArriveAsEventsWithTheirLevels()
        {
            using (var recorder = new TraceRecorder())
            {
                Tracer.Enter("TracingTests.Enter");
                Tracer.Print("TracingTests.Print", 2);
                Tracer.Exit("TracingTests.Exit");
                Tracer.CriticalPrint("TracingTests.Critical");
                Tracer.Error(new InvalidOperationException("TracingTests.Error"));

                var events = recorder.Events;
                Assert.Equal(EventLevel.Informational, events.Single(e => e.EventName == "TracingTests.Enter").Level);
                // Print appends its number to the text, so "TracingTests.Print" with 2 arrives as
                // "TracingTests.Print2".
                Assert.Equal(EventLevel.Informational, events.Single(e => e.EventName == "TracingTests.Print2").Level);
                Assert.Equal(EventLevel.Informational, events.Single(e => e.EventName == "TracingTests.Exit").Level);
                Assert.Equal(EventLevel.LogAlways, events.Single(e => e.EventName == "TracingTests.Critical").Level);
                // Errors arrive under the name "Error", with the exception text in the first
                // payload item.
                var error = events.Single(e => e.EventName == "Error" && ((string)e.Payload[0]).Contains("TracingTests.Error"));
                Assert.Equal(EventLevel.Error, error.Level);
            }
        }

        [Fact]
        public void TimingMarksCountFromTheFirstMark_AndAMarkAtStartLengthensOnlyTheNextDelta()
        {
            // Enabled and the collected marks are static, so they are reset first and collection
            // is turned off at the end.
            TimestampCollector.Enabled = true;
            TimestampCollector.Reset();
            long before = Environment.TickCount;
            TimestampCollector.Add("a");
            Thread.Sleep(30);
            TimestampCollector.Add("b");

            var lines = TimestampCollector.TimestampsAsString().Split('\n', StringSplitOptions.RemoveEmptyEntries);
            Assert.Equal("0 ms - a", lines[0]);
            // The first mark is zero; each later line adds its gap to the previous mark in
            // brackets.
            Assert.Matches(@"^\d+ ms \(\+\d+ ms\) - b$", lines[1]);
            Assert.InRange(long.Parse(lines[1].Split(' ')[0]), 20, 999);

            // A mark about 1000 ms before "a" goes first and becomes zero, so "a" now reads about
            // 1000 ms. The gap between "a" and "b" is unchanged.
            TimestampCollector.AddAtStart(before - 1000, "boot");
            lines = TimestampCollector.TimestampsAsString().Split('\n', StringSplitOptions.RemoveEmptyEntries);
            Assert.Equal(3, lines.Length);
            Assert.EndsWith(" - a", lines[1]);
            Assert.StartsWith("100", lines[1]);
            long bSincePrev = long.Parse(lines[2].Split('+')[1].Split(' ')[0]);
            Assert.InRange(bSincePrev, 20, 999);
            TimestampCollector.Enabled = false;
        }
    }
}
