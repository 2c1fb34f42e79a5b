/*
 * Base for an application entry point that can refuse to run twice. Start can claim a mutex named
 * after the process. If another process already holds it, the program reacts by doing nothing or
 * by bringing that process's window forward, and Run is skipped; otherwise Run is called. A
 * claimed mutex is kept in a field until Dispose releases it, so the lock lasts as long as the
 * program object.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Threading;

using Jp.Zendebex.Client.Core.Model;
using At.Pkgs.Logging;

namespace Jp.Zendebex.Client.Core
{
    public abstract class AbstractProgram : IDisposable
    {
        public enum MultipleLaunchedReaction
        {
            None,
            Exit,
            Popup
        }

        private InstanceManager _core;
        private Log _log;
        private Assembly _assembly;
        private Process _process;
        private Mutex _mutex;

        protected AbstractProgram()
        {
            _core = InstanceManager.Instance;
            _log = _core.LogFor(this);
            _assembly = Assembly.GetEntryAssembly();
            _process = Process.GetCurrentProcess();
            _mutex = null;
        }

        public InstanceManager Core {
            get { return _core; }
        }

        public Log Log {
            get { return _log; }
        }

        public string BasePath {
            get { return _core.BasePath; }
        }

        public string BinaryPath {
            get { return _core.BinaryPath; }
        }

        public Assembly Assembly {
            get { return _assembly; }
        }

        public Process Process {
            get { return _process; }
        }

        private void Popup()
        {
            var processList = Process.GetProcessesByName(_process.ProcessName);
            foreach (var process in processList) {
                // Only other instances in the same logon session are touched.
                if (process.SessionId != _process.SessionId) continue;
                if (process.Id == _process.Id) continue;
                IntPtr handle;
                try {
                    // Waits up to ten seconds for the other instance to be ready for input; a
                    // process that has no message loop or has exited throws
                    // InvalidOperationException and is skipped.
                    if (!process.WaitForInputIdle(10000)) continue;
                    handle = process.MainWindowHandle;
                    if (handle == IntPtr.Zero) continue;
                } catch (InvalidOperationException) {
                    continue;
                }
                if (User32.IsIconic(handle)) User32.ShowWindowAsync(handle, 0x09);
                User32.SetForegroundWindow(handle);
            }
        }

        protected virtual void MultipleLaunched(MultipleLaunchedReaction reaction)
        {
            switch (reaction) {
            // Exit does nothing extra, and Start still returns without calling Run.
            case MultipleLaunchedReaction.Exit: break;
            case MultipleLaunchedReaction.Popup: Popup(); break;
            }
        }

        private bool IsMultipleLaunched()
        {
            // Named after the process name, so instances started under the same name share this
            // mutex.
            var mutex = new Mutex(false, Process.ProcessName);
            var acquired = false;
            try {
                // A zero timeout makes this a non-blocking check.
                acquired = mutex.WaitOne(0, false);
            } catch (AbandonedMutexException) {
                acquired = true; // 異常終了したプロセスが mutex を解放せずに終了した場合
            }
            if (!acquired) {
                mutex.Close();
                return true;
            }
            // Kept open so the mutex stays owned until Dispose.
            _mutex = mutex;
            return false;
        }

        protected void Start(MultipleLaunchedReaction reaction)
        {
            // With None no mutex is created, so any number of instances may run.
            if (reaction != MultipleLaunchedReaction.None) {
                if (IsMultipleLaunched()) {
                    MultipleLaunched(reaction);
                    return;
                }
            }
            Run();
        }

        protected abstract void Run();

        public virtual void Dispose()
        {
            if (_mutex != null) {
                _mutex.ReleaseMutex();
                _mutex.Close();
                _mutex = null;
            }
        }
    }
}
