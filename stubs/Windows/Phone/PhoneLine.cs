// Part of the phone stand-in: the phone's line, which the headless host's call command rings. It is no Windows Runtime type: the camera app's native call handler listens to it.
using System;
using System.Collections.Generic;

namespace Windows.Phone
{
    internal static class PhoneLine
    {
        private static readonly List<Action> s_listeners = new List<Action>();

        /// <summary>
        /// Whether a call has come in and not yet ended.
        /// </summary>
        public static bool IsCallActive { get; private set; }

        /// <summary>
        /// The alert runs on each incoming call, until StopListening.
        /// </summary>
        public static void Listen(Action alert)
        {
            lock (s_listeners)
            {
                s_listeners.Add(alert);
            }
        }

        public static void StopListening(Action alert)
        {
            lock (s_listeners)
            {
                s_listeners.Remove(alert);
            }
        }

        /// <summary>
        /// A new run of the app starts with no listener and no call.
        /// </summary>
        public static void Reset()
        {
            lock (s_listeners)
            {
                s_listeners.Clear();
            }
            IsCallActive = false;
        }

        /// <summary>
        /// A call comes in: it is active from now on, and each listener is alerted.
        /// </summary>
        public static string Ring()
        {
            if (IsCallActive)
            {
                return "call: a call is already active";
            }
            IsCallActive = true;
            Action[] listeners;
            lock (s_listeners)
            {
                listeners = s_listeners.ToArray();
            }
            foreach (var alert in listeners)
            {
                alert();
            }
            return "call: incoming call, alerted " + listeners.Length + (listeners.Length == 1 ? " call handler" : " call handlers");
        }

        public static string End()
        {
            if (!IsCallActive)
            {
                return "call end: no call is active";
            }
            IsCallActive = false;
            return "call ended";
        }
    }
}
