using System;
using System.Runtime.InteropServices.WindowsRuntime;

namespace Lumia.AppTk.Framework.Core
{
    /// <summary>
    /// Contains methods for checking that method preconditions and postconditions are met. Used only in public methods.
    /// </summary>
    /// <remarks>
    /// For internal code validation there is the normal Contract API.
    /// </remarks>
    public static class Check
    {
        /// <summary>
        /// Checks that an argument is not null.
        /// </summary>
        /// <exception cref="ArgumentNullException">Thrown if the argument is not met.</exception>
        public static void ArgumentNotNull<T>(T argument)
        {
            // The exception's parameter name is the static type name of T, not the caller's
            // parameter name. For a value-type T the comparison is always false, so nothing is
            // thrown.
            if (argument == null) { throw new ArgumentNullException(typeof(T).Name); }
        }

        /// <summary>
        /// Checks that an argument meets a condition.
        /// </summary>
        /// <exception cref="ArgumentException">Thrown if the argument does not meet the required condition.</exception>
        public static void Argument(bool statement, string message)
        {
            // Unlike Precondition, this signals a bad argument value and throws ArgumentException.
            if (!statement) { throw new ArgumentException(message); }
        }

        /// <summary>
        /// Checks that a required condition is met.
        /// </summary>
        /// <exception cref="InvalidOperationException">Thrown if the required condition is not met.</exception>
        public static void Precondition(bool statement, string message)
        {
            // A violated precondition is about object or environment state, so it throws
            // InvalidOperationException rather than an argument exception.
            if (!statement) { throw new InvalidOperationException(message); }
        }

        /// <summary>
        /// Checks that the method produces results that meet an expected condition.
        /// </summary>
        /// <exception cref="InvalidOperationException">Thrown if the required condition is not met.</exception>
        public static void Postcondition(bool statement, string message)
        {
            // This throws the same exception type as Precondition; only the message tells the two
            // apart.
            if (!statement) { throw new InvalidOperationException(message); }
        }
    }
}
