using System;
using System.Diagnostics;
using Lumia.TracingLib.Native;
using Lumia.TracingLib;

namespace Lumia.TracingLib
{
    public static class Tracer
    {
        /// <summary>
        /// The log file goes into the public Pictures folder on the device.
        /// </summary>
        private static readonly string PATH = "C:\\Data\\Users\\Public\\Pictures\\";
        /// <summary>
        /// One event source instance serves all of Tracer's calls.
        /// </summary>
        private static readonly CustomizedEventSource m_etwLogger = new CustomizedEventSource();

        private static TextFileWriter m_file;

        public static string AppName
        {
            get;
            set;
        }


        private enum LogType { Message, FunctionEnter, FunctionExit }



        public static int UiThreadId
        {
            get;
            set;
        }

        /// <summary>
        /// The single-string overloads call the source without checking IsEnabled, since no text
        /// has to be built first.
        /// </summary>
        public static void Enter(string str)
        {
            m_etwLogger.Enter(str);
        }

        public static void Enter(params Object[] args)
        {
            // IsEnabled is checked first, so the args are joined only when some listener is
            // attached.
            if (m_etwLogger.IsEnabled())
            {
                // The args are joined with no separator; null items become empty text.
                string mes = string.Join("", args);
                m_etwLogger.Enter(mes);
            }
        }

        public static void Exit(string str)
        {
            m_etwLogger.Exit(str);
        }

        public static void Exit(params Object[] args)
        {
            if (m_etwLogger.IsEnabled())
            {
                string mes = string.Join("", args);
                m_etwLogger.Exit(mes);
            }
        }

        public static void Print(string str)
        {
            m_etwLogger.Print(str);
        }

        public static void Print(params Object[] args)
        {
            if (m_etwLogger.IsEnabled())
            {
                string mes = string.Join("", args);
                m_etwLogger.Print(mes);
            }
        }

        public static void Error(Exception ex)
        {
            if (m_etwLogger.IsEnabled())
            {
                // This fails with an exception if ex is null.
                m_etwLogger.Error(ex.Source + "\n" + ex.Message + "\n" + ex.StackTrace);
            }
        }

        public static void CriticalEnter(string str)
        {
            m_etwLogger.CriticalEnter(str);
        }

        public static void CriticalEnter(params Object[] args)
        {
            if (m_etwLogger.IsEnabled())
            {
                string mes = string.Join("", args);
                m_etwLogger.CriticalEnter(mes);
            }
        }

        public static void CriticalExit(string str)
        {
            m_etwLogger.CriticalExit(str);
        }

        public static void CriticalExit(params Object[] args)
        {
            if (m_etwLogger.IsEnabled())
            {
                string mes = string.Join("", args);
                m_etwLogger.CriticalExit(mes);
            }
        }

        public static void CriticalError(Exception ex)
        {
            if (m_etwLogger.IsEnabled())
            {
                m_etwLogger.CriticalError(ex.Source + "\n" + ex.Message + "\n" + ex.StackTrace);
            }
        }

        public static void CriticalPrint(string str)
        {
            m_etwLogger.CriticalPrint(str);
        }

        public static void CriticalPrint(params Object[] args)
        {
            if (m_etwLogger.IsEnabled())
            {
                string mes = string.Join("", args);
                m_etwLogger.CriticalPrint(mes);
            }
        }

        private static string BuildDebugLogEntry(string str, LogType type)
        {
            string funcMarker;
            if (type == LogType.FunctionEnter)
            {
                // A doubled marker shows the UI thread and a dashed one shows other threads, so
                // the two can be told apart in a log line.
                funcMarker = (IsUiThread() ? "==" : "--") + ">";
            }
            else if (type == LogType.FunctionExit)
            {
                funcMarker = "<" + (IsUiThread() ? "==" : "--");
            }
            else
            {
                funcMarker = (IsUiThread() ? "===" : "---");
            }

            // Example line: "14:03:07.125  |  05 ==> Foo" for an enter on thread 5 when that is
            // the UI thread.
            return
                DateTime.Now.ToString("HH:mm:ss.fff") +
                "  |  " +
                string.Format("{0:00}", Environment.CurrentManagedThreadId) +
                " " + funcMarker +
                " " + str;
        }

        private static void WriteLine(string text)
        {
             // Nothing is written while a debugger is attached, and the file is not even created.
             if (Debugger.IsAttached) { return; }


            // The file is created lazily on the first write, and its name uses AppName and the
            // time of that write.
            if (m_file == null) // first time
            {
                string TextLogFilePath = PATH;
                string TextLogFileName = AppName + "_Logs_" + DateTime.Now.ToString("yyyy_MM_dd_HH_mm_ss") + ".txt";

                m_file = new TextFileWriter();
                m_file.Load(TextLogFilePath + TextLogFileName);
            }
            m_file.Append(text + "\n");
        }

        private static bool IsUiThread()
        {
            // UiThreadId defaults to 0 until it is set.
            return Environment.CurrentManagedThreadId == UiThreadId;
        }



    }

}
