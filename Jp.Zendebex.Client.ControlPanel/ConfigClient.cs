/*
 * Exposes configuration values, account registration and the task list to COM callers. Each is
 * offered as a direct method plus an Invoke* twin that runs it on a pool thread and returns a
 * callback token. The managers are taken from Program.Instance.Core once at construction, while
 * values are read from them on every call.
 */
using Jp.Zendebex.Client.ControlPanel.Properties;
using System.Collections.Generic;
using System.Windows.Forms;
using Jp.Zendebex.Client.Core;
using System.Runtime.InteropServices;
using Jp.Zendebex.Client.Core.Model;
using At.Pkgs.Logging;
using Newtonsoft.Json;
using System.Security;
using Ionic.Zip;

namespace Jp.Zendebex.Client.ControlPanel
{
    [ComVisible(true)]
    public class ConfigClient : AbstractClient
    {
        private InstanceManager _core;
        private ConfigManager _config;
        private OperationManager _operation;

        public ConfigClient(Client client) : base(client)
        {
            _core = Program.Instance.Core;
            _config = Program.Instance.Core.Config;
            _operation = Program.Instance.Core.Operation;
        }

        public InstanceManager Core
        {
            get { return _core; }
        }

        public ConfigManager Config
        {
            get { return _config; }
        }

        public OperationManager Operation
        {
            get { return _operation; }
        }

        public string Mode
        {
            get { return Config.Mode; }
        }

        public string BackendDocumentRoot
        {
            // Built by plain concatenation: for example, Backend "B", major 1 and minor 2 give
            // "B1/2/html/". No separator is added after Backend.
            get { return Config.Backend + Core.MajorVersion + "/" + Core.MinorVersion + "/html/"; }
        }

        public string GetOwnerId()
        {
            return Config.OwnerId;
        }

        public string InvokeGetOwnerId()
        {
            return InvokeClientMethod(() => GetOwnerId());
        }

        public Account GetAccount()
        {
            return Config.Account;
        }

        public string InvokeGetAccount()
        {
            return InvokeClientMethod(() => GetAccount());
        }

        /// <summary>
        /// The credential goes straight to the operation manager. When called through
        /// InvokeRegisterAccount, any Error it throws reaches the callback through the error code
        /// and detail fields.
        /// </summary>
        public void RegisterAccount(string credential)
        {
            Operation.RegisterAccount(credential);
        }

        public string InvokeRegisterAccount(string credential)
        {
            return InvokeClientMethod(() => RegisterAccount(credential));
        }

        public string GetRepositoryId()
        {
            return Config.RepositoryId;
        }

        public string InvokeGetRepositoryId()
        {
            return InvokeClientMethod(() => GetRepositoryId());
        }

        public string GetRepositoryName()
        {
            return Config.RepositoryName;
        }

        public string InvokeGetRepositoryName()
        {
            return InvokeClientMethod(() => GetRepositoryName());
        }

        public void SetRepositoryName(string value)
        {
            // Assigns straight into the config manager; InvokeSetRepositoryName replies with a
            // null result.
            Config.RepositoryName = value;
        }

        public string InvokeSetRepositoryName(string value)
        {
            return InvokeClientMethod(() => SetRepositoryName(value));
        }

        public IList<Task> GetTasks()
        {
            // Loads the client config on every call rather than caching the task list.
            return Config.LoadClientConfig().Tasks;
        }
        public string InvokeGetTasks()
        {
            return InvokeClientMethod(() => GetTasks());
        }
    }
}
