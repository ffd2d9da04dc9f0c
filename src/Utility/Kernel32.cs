/*
 * Declares Win32 GetCurrentThreadId from Kernel32 for direct P/Invoke calls.
 */
using System;
using System.Runtime.InteropServices;

namespace RALNOLIO.Multitouch.Utility
{
    internal class Kernel32
    {
        [DllImport("Kernel32", EntryPoint = "GetCurrentThreadId")]
        public static extern UInt32 GetCurrentThreadId();
    }
}
