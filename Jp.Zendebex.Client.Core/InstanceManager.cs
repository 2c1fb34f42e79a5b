/*
 * Builds the one core object of the process during type initialization: debug logging, the data
 * and program folders, and every manager. All managers are constructed first. Each is then handed
 * this instance through Initialize in a fixed order, and only after that is the transfer schema
 * prepared. The other members expose the folders, the version numbers taken from this assembly,
 * and the managers.
 */
using System;
using System.IO;
using System.Reflection;
using At.Pkgs.Logging;
using At.Pkgs.Logging.Rule;
using At.Pkgs.Logging.Sink;
using Jp.Zendebex.Client.Core.Model;

namespace Jp.Zendebex.Client.Core
{
    /// <summary>
    /// One per process. The Core.Proxy makes its own through the single non-public constructor.
    /// </summary>
    public class InstanceManager
    {
        /// <summary>
        /// A static readonly initializer, so all the construction below runs the first time the
        /// type is touched. An exception there surfaces as TypeInitializationException.
        /// </summary>
        private static readonly InstanceManager _instance = new InstanceManager();

        private LogManager _logging;
        private Version _version;
        private string _basePath;
        private string _binaryPath;
        private ConfigManager _config;
        private OperationManager _operation;
        private BackendManager _backend;
        private TransferManager _transfer;
        private ProcessManager _process;
        private EnvironmentManager _environment;

        private InstanceManager()
        {
            _logging = new LogManager();
            _logging.Appender = new AutoFlush(new Synchronized(new DiagnosticsDebugAppender()));
            _logging.LogProcessId = true;
            _logging.LogManagedThreadId = true;
            // The "*" pattern matches every logger name, so all logs are written from Debug level
            // up.
            _logging.Update(new LogLevelResolver[] {
                LogLevelResolvers.LogMatches(LogMatchers.NameMatchesPattern("*"), LogLevel.Debug)});
            var assembly = typeof(InstanceManager).Assembly;
            _version = assembly.GetName().Version;
            // For example, %LOCALAPPDATA%\Zendebex\Client. ConfigManager keeps config.json and
            // config.lock here.
            _basePath = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), "Zendebex", "Client");
            // Taken from where this assembly's file was loaded, not from the working directory.
            _binaryPath = Path.GetDirectoryName(assembly.Location);
            _config = new ConfigManager();
            _operation = new OperationManager();
            _backend = new BackendManager();
            _process = new ProcessManager();
            _environment = new EnvironmentManager();
            // The transfer manager's assembly references this one, so it is found by name.
            _transfer = (TransferManager) Activator.CreateInstance(Assembly.Load("Jp.Zendebex.Client.Core.Transfer")
                .GetType("Jp.Zendebex.Client.Core.Transfer.Manager"));
            // Every manager already exists before any is initialized, so Initialize can reach any
            // sibling through this instance. The order in the array is the initialization order.
            foreach (var manager in new AbstractManager[] { _config, _operation, _backend, _transfer, _process, _environment })
            {
                manager.Initialize(this);
            }
            // Runs only after every manager has been initialized, so schema preparation can rely
            // on all of them being ready.
            _transfer.PrepareSchema();
        }

        public static InstanceManager Instance
        {
            get { return _instance; }
        }

        public Log LogFor(string name)
        {
            return _logging.LogFor(name);
        }

        public Log LogFor(object sender)
        {
            return _logging.LogFor(sender);
        }

        /// <summary>
        /// The data folder: settings and databases.
        /// </summary>
        public string BasePath
        {
            get { return _basePath; }
        }

        /// <summary>
        /// The folder holding the programs and libraries.
        /// </summary>
        public string BinaryPath
        {
            get { return _binaryPath; }
        }

        public string CurrentDatabasePath
        {
            get { return Path.Combine(BasePath, "Database"); }
        }

        public long CurrentDatabaseVersion
        {
            get { return 1L; }
        }

        public int MajorVersion
        {
            get { return _version.Major; }
        }

        public int MinorVersion
        {
            get { return _version.Minor; }
        }

        public string Version
        {
            get { return _version.ToString(3); }
        }

        public string VersionCode
        {
            get { return _version.ToString(); }
        }

        public ProductKind Product
        {
            get { return ProductKind.ZendebexClientForWindows; }
        }

        public ConfigManager Config
        {
            get { return _config; }
        }

        public OperationManager Operation
        {
            get { return _operation; }
        }

        public BackendManager Backend
        {
            get { return _backend; }
        }

        public TransferManager Transfer
        {
            get { return _transfer; }
        }

        public ProcessManager Process
        {
            get { return _process; }
        }

        public EnvironmentManager Environment
        {
            get { return _environment; }
        }
    }
}
