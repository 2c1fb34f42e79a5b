/*
 * Lists the client's executables as named kinds. The name is both the process name that
 * ProcessManager searches for running instances and, with .exe appended, the file it starts.
 */
using Newtonsoft.Json;

namespace Jp.Zendebex.Client.Core.Model
{
    [JsonConverter(typeof(KindJsonConverter<ProcessKind>))]
    public class ProcessKind : Kind<ProcessKind>
    {
        private ProcessKind(string name)
            : base(name)
        {
        }

        public string BinaryName
        {
            // Launcher gives Jp.Zendebex.Client.Launcher.exe, resolved under Core.BinaryPath.
            get { return Name + ".exe"; }
        }

        public static readonly ProcessKind Launcher = new ProcessKind("Jp.Zendebex.Client.Launcher");
        public static readonly ProcessKind ControlPanel = new ProcessKind("Jp.Zendebex.Client.ControlPanel");
        public static readonly ProcessKind TransferAgent = new ProcessKind("Jp.Zendebex.Client.TransferAgent");
        public static readonly ProcessKind Updater = new ProcessKind("Jp.Zendebex.Client.Updater");
    }
}
