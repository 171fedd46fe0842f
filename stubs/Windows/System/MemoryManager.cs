// Stand-in for the app memory figures (Windows.System): the process's own, from .NET.
using System;
using System.Diagnostics;

namespace Windows.System
{
    public static class MemoryManager
    {
        /// <summary>
        /// The memory the process may use, in bytes: what the garbage collector sees as available.
        /// </summary>
        public static ulong AppMemoryUsageLimit
        {
            get { return (ulong)GC.GetGCMemoryInfo().TotalAvailableMemoryBytes; }
        }

        /// <summary>
        /// The memory the process uses, in bytes: its private bytes.
        /// </summary>
        public static ulong AppMemoryUsage
        {
            get
            {
                using (var process = Process.GetCurrentProcess())
                {
                    return (ulong)process.PrivateMemorySize64;
                }
            }
        }
    }
}
