using System;
using System.Diagnostics.Tracing;

namespace Lumia.TracingLib
{
    /// <summary>
    /// The Name and Guid identify this provider to trace listeners; changing either means listeners
    /// configured for the old values stop receiving events.
    /// </summary>
    [EventSource(Name = "LumiaCameraEventLogger", Guid = "{E647B5BF-99A4-41FE-8789-56C6BB3FA9C8}")]
    public sealed class CustomizedEventSource : EventSource
    {
        /// <summary>
        /// Each keyword is a distinct bit, so listeners can combine them as a mask; a new keyword
        /// needs the next unused power of two.
        /// </summary>
        public class Keywords
        {
            public const EventKeywords Enter = (EventKeywords)1;
            public const EventKeywords Exit = (EventKeywords)2;
            public const EventKeywords Print = (EventKeywords)4;
            public const EventKeywords Error = (EventKeywords)8;
        }

        /// <summary>
        /// The Critical options use LogAlways, so these events pass any level filter a listener
        /// sets.
        /// </summary>
        private static readonly EventSourceOptions CriticalEnterOptions = new EventSourceOptions() { Level = EventLevel.LogAlways, Keywords = Keywords.Enter, Opcode = EventOpcode.Info };
        private static readonly EventSourceOptions CriticalExitOptions = new EventSourceOptions() { Level = EventLevel.LogAlways, Keywords = Keywords.Exit, Opcode = EventOpcode.Info };
        private static readonly EventSourceOptions CriticalPrintOptions = new EventSourceOptions() { Level = EventLevel.LogAlways, Keywords = Keywords.Print, Opcode = EventOpcode.Info };
        private static readonly EventSourceOptions CriticalErrorOptions = new EventSourceOptions() { Level = EventLevel.LogAlways, Keywords = Keywords.Error, Opcode = EventOpcode.Info };

        private static readonly EventSourceOptions EnterOptions = new EventSourceOptions() { Level = EventLevel.Informational, Keywords = Keywords.Enter, Opcode = EventOpcode.Info };
        private static readonly EventSourceOptions ExitOptions = new EventSourceOptions() { Level = EventLevel.Informational, Keywords = Keywords.Exit, Opcode = EventOpcode.Info };
        private static readonly EventSourceOptions PrintOptions = new EventSourceOptions() { Level = EventLevel.Informational, Keywords = Keywords.Print, Opcode = EventOpcode.Info };
        /// <summary>
        /// Error events use the Error level rather than Informational, so a listener filtering at
        /// Error still sees them.
        /// </summary>
        private static readonly EventSourceOptions ErrorOptions = new EventSourceOptions() { Level = EventLevel.Error, Keywords = Keywords.Error, Opcode = EventOpcode.Info };



        /// <summary>
        /// Each attribute's Keywords and Level match the options passed to Write in the same
        /// method; keep the two in step when editing.
        /// </summary>
        [Event(1, Keywords = Keywords.Enter, Channel = EventChannel.Analytic, Level = EventLevel.LogAlways)]
        public void CriticalEnter(string message) { Write(message, CriticalEnterOptions, new { Arg = string.Empty }); }

        [Event(2, Keywords = Keywords.Exit, Channel = EventChannel.Analytic, Level = EventLevel.LogAlways)]
        public void CriticalExit(string message) { Write(message, CriticalExitOptions, new { Arg = string.Empty }); }

        [Event(3, Keywords = Keywords.Print, Channel = EventChannel.Analytic, Level = EventLevel.LogAlways)]
        public void CriticalPrint(string message) { Write(message, CriticalPrintOptions, new { Arg = string.Empty }); }

        [Event(4, Keywords = Keywords.Error, Channel = EventChannel.Analytic, Level = EventLevel.LogAlways)]
        public void CriticalError(string message)
        {
            // Error events use a fixed name and carry the text as the Message field, unlike the
            // other events, which use the text as the event name.
            var data = new { Message = message };
            Write("Error", CriticalErrorOptions, data);
        }

        [Event(5, Keywords =  Keywords.Enter, Channel = EventChannel.Analytic, Level = EventLevel.Informational)]
        public void Enter(string message) { Write(message, EnterOptions, new { Arg = string.Empty }); }

        [Event(6, Keywords= Keywords.Exit, Channel = EventChannel.Analytic, Level = EventLevel.Informational)]
        public void Exit(string message) { Write(message, ExitOptions, new { Arg = string.Empty }); }

        [Event(7, Keywords=Keywords.Print, Channel = EventChannel.Analytic, Level = EventLevel.Informational)]
        public void Print(string message) { Write(message, PrintOptions, new { Arg = string.Empty }); }

        [Event(8, Keywords = Keywords.Error, Channel = EventChannel.Analytic, Level = EventLevel.Error)]
        public void Error(string message)
        {
            var data = new { Message = message };
            Write("Error", ErrorOptions, data);
        }
    }
}
