/*
 * Declares three kernel32 functions through P/Invoke: getting a loaded module's handle, finding an
 * exported procedure within it, and asking whether a process runs under WOW64.
 */
using System;
using System.Runtime.InteropServices;

namespace Jp.Zendebex.Client.Core
{
    public static class Kernel32
    {
        [DllImport("kernel32.dll")]
        public static extern IntPtr GetModuleHandle(string lpModuleName);

        [DllImport("kernel32.dll")]
        public static extern IntPtr GetProcAddress(IntPtr hModule, string lpProcName);

        [DllImport("kernel32.dll")]
        public static extern bool IsWow64Process(IntPtr hProcess, out bool Wow64Process);
    }
}
