using Lumia.TracingLib.Native;
using System;
using System.Diagnostics;

namespace Lumia.TracingLib
{
    public static class Tracer
    {
        /// <summary>
        /// Logs go to a fixed public folder on the phone.
        /// </summary>
        private static readonly string PATH = "C:\\Data\\Users\\Public\\Pictures\\";

        private static TextFileWriter m_file = null;
        private static int m_uiThreadId = 1;

        public static string AppName { get; set; }

        private enum LogType
        {
            Message = 0,
            FunctionEnter = 1,
            FunctionReturn = 2,
        }

        /// <summary>
        /// Calls to these methods are removed from non-DEBUG builds, so their arguments are not
        /// evaluated there.
        /// </summary>
        [Conditional("DEBUG")]
        public static void Enter(string str, bool mark = false)
        {
            if (mark)
                WriteLine("");
            WriteLine(BuildLogEntry(str, LogType.FunctionEnter));
        }

        [Conditional("DEBUG")]
        public static void Exit(string str)
        {
            WriteLine(BuildLogEntry(str, LogType.FunctionReturn));
        }

        [Conditional("DEBUG")]
        public static void Print(string str)
        {
            WriteLine(BuildLogEntry(str, LogType.Message));
        }

        [Conditional("DEBUG")]
        public static void Error(Exception ex)
        {
            WriteLine(ex.Source);
            WriteLine(ex.Message);
            WriteLine(ex.StackTrace);
        }

        [Conditional("DEBUG")]
        public static void SetUiThreadId(int id)
        {
            m_uiThreadId = id;
        }

        static string BuildLogEntry(string str, LogType type)
        {
            string mark;

            if (type == LogType.Message)
            {
                mark = "   ";
            }
            else
            {
                // Enter and exit lines use "==" on the UI thread and "--" on others; a message
                // gets three spaces instead.
                if (Environment.CurrentManagedThreadId == m_uiThreadId)
                {
                    mark = "==";
                }
                else
                {
                    mark = "--";
                }

                if (type == LogType.FunctionEnter)
                {
                    mark += ">";
                }
                else
                {
                    // Exit puts the arrow in front, e.g. "<==", while enter gives "==>".
                    mark = "<" + mark;
                }
            }

            // Thread id is padded to two digits, e.g. 3 becomes "03".
            return DateTime.Now.ToString("HH:mm:ss.f") + "  |  " + string.Format("{0:00}", Environment.CurrentManagedThreadId) + " " + mark + " " + str;
        }

        static void WriteLine(string text)
        {
            // No file output while a debugger is attached.
            if (Debugger.IsAttached)
            {
                return;
            }

            // The file is created on the first write and reused; its name carries the time of that
            // write, so AppName must be set first.
            if (m_file == null)
            {
                var file = AppName + "_Logs_" + DateTime.Now.ToString("yyyy_MM_dd_HH_mm_ss") + ".txt";

                m_file = new TextFileWriter();
                m_file.Load(PATH + file);
            }

            m_file.Append(text + "\n");
        }
    }
}
