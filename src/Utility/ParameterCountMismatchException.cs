/*
 * Provides a static check that throws when the expected parameter count differs from the supplied
 * argument count, plus a cached reflection handle to that check.
 */
using System;
using System.Reflection;

namespace RALNOLIO.Multitouch.Utility
{
    /// <summary>
    /// An exception used by WPF/SL for event handler casting when the
    /// handler does not have the same parameter count as the calling
    /// event.
    /// </summary>
    public class ParameterCountMismatchException : ArgumentException
    {
        /// <summary>
        /// Formats as, for example, "Method Foo.Bar takes 2 arguments, passed 3."
        /// </summary>
        private const string ErrorFormat = "Method {0}.{1} takes {2} arguments, passed {3}.";

        public static void CheckAndThrow(Type type, string methodName, int expectedParameterCount, int actualArgumentCount)
        {
            // Equal counts return without effect.
            if (expectedParameterCount != actualArgumentCount)
            {
                throw new ParameterCountMismatchException(type, methodName, expectedParameterCount, actualArgumentCount);
            }
        }

        public ParameterCountMismatchException(Type type, string methodName, int expectedParameterCount, int actualArgumentCount)
            : base(string.Format(ErrorFormat, type, methodName, expectedParameterCount, actualArgumentCount))
        {
                
        }

        internal static MethodInfo CheckAndThrowMethodInfo
        {
            // Looks up the public static CheckAndThrow on first access and caches it in
            // s_CheckAndThrow for later calls.
            get { return s_CheckAndThrow ?? (s_CheckAndThrow = typeof(ParameterCountMismatchException).GetMethod("CheckAndThrow", BindingFlags.Static | BindingFlags.Public)); }
        }

        private static MethodInfo s_CheckAndThrow;
    }
}
