/*
 * Starts and stops the client's own executables. Launch builds a quoted command line from the
 * arguments. Terminate asks the same-session instances of a kind to close through their windows,
 * then waits for them to exit.
 */
using System;
using System.Linq;
using System.Text;
using System.Diagnostics;
using System.Text.RegularExpressions;
using Jp.Zendebex.Client.Core.Model;

namespace Jp.Zendebex.Client.Core
{
    public class ProcessManager : AbstractManager
    {
        /// <summary>
        /// Matches a run of backslashes followed by a quote or the end of the string. The
        /// replacement doubles the run and adds one more backslash before a quote. For example, a"b
        /// becomes "a\"b" and C:\dir\ becomes "C:\dir\\", so the closing quote is not escaped.
        /// </summary>
        private static Regex _launchArgumentRegex = new Regex(@"\\*(?:""|$)");

        public string GetBinaryPath(ProcessKind kind)
        {
            return System.IO.Path.Combine(Core.BinaryPath, kind.BinaryName);
        }

        public Process Launch(ProcessKind kind, params string[] arguments)
        {
            var startInfo = new ProcessStartInfo(GetBinaryPath(kind));
            var argumentsBuffer = new StringBuilder();
            foreach (var argument in arguments)
            {
                argumentsBuffer.Append('"');
                argumentsBuffer.Append(_launchArgumentRegex.Replace(argument, match =>
                    {
                        return new String('\\', match.Value.Length) + match.Value;
                    }));
                argumentsBuffer.Append('"');
                argumentsBuffer.Append(' ');
            }
            // Drops the trailing space. With no arguments, the command line is empty.
            if (argumentsBuffer.Length > 0) argumentsBuffer.Length--;
            startInfo.Arguments = argumentsBuffer.ToString();
            return Process.Start(startInfo);
        }

        /// <summary>
        /// Sends window message 16 to every top-level window owned by each matching process in this
        /// session other than the current one, then waits up to the timeout, in milliseconds, for
        /// that process to exit. The timeout applies per process. The first process that fails to
        /// exit returns false and leaves the rest untouched. A process with no windows is still
        /// waited on.
        /// </summary>
        public Boolean Terminate(ProcessKind kind, int timeout)
        {
            var current = Process.GetCurrentProcess();
            var processes = Process.GetProcessesByName(kind.Name);
            foreach (var process in processes)
            {
                if (process.SessionId == current.SessionId && process.Id != current.Id)
                {
                    User32.EnumWindowsCallback callback = (handle, parameter) =>
                        {
                            var ownerProcessId = 0;
                            User32.GetWindowThreadProcessId(handle, ref ownerProcessId);
                            if (ownerProcessId != process.Id) return true;
                            User32.SendMessage(handle, 16, 0, 0);
                            return true;
                        };
                    User32.EnumWindows(callback, 0);
                    if (!process.WaitForExit(timeout)) return false;
                }
            }
            return true;
        }
    }
}
