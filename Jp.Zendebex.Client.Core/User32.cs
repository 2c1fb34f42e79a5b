/*
 * Declares P/Invoke entry points in user32.dll. The runtime binds each one on its first call, and
 * windows are passed and returned as raw IntPtr handles.
 */
using System;
using System.Runtime.InteropServices;

namespace Jp.Zendebex.Client.Core
{
    /// <summary>
    /// Native entry points from user32, used to raise, find and close the program's windows.
    /// </summary>
    public static class User32
    {
        /// <summary>
        /// EnumWindows calls this once per top-level window, passing the lParam it was given;
        /// returning false ends the walk early.
        /// </summary>
        public delegate bool EnumWindowsCallback(IntPtr handle, int parameter);

        [DllImport("user32.dll")]
        public static extern bool SetForegroundWindow(IntPtr hWnd);

        [DllImport("user32.dll")]
        public static extern IntPtr GetDesktopWindow();

        [DllImport("user32.dll")]
        public static extern IntPtr GetForegroundWindow();

        [DllImport("user32.dll")]
        public static extern bool IsIconic(IntPtr hWnd);

        [DllImport("user32.dll")]
        public static extern bool ShowWindowAsync(IntPtr hWnd, int nCmdShow);

        [DllImport("user32.dll")]
        public static extern bool EnumWindows(EnumWindowsCallback lpEnumFunc, int lParam);

        /// <summary>
        /// Writes the owning process id into lpdwProcessId and returns the id of the thread that
        /// created the window.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern int GetWindowThreadProcessId(IntPtr hWnd, ref int lpdwProcessId);

        [DllImport("user32.dll")]
        public static extern IntPtr SendMessage(IntPtr hWnd, int Msg, int wParam, int lParam);
    }
}
