/*
 * Exposes the status of the configured repository through COM, both as a direct call and as a
 * background call that returns a callback token. The config and backend managers are read from
 * Program.Instance.Core once, at construction.
 */
using Jp.Zendebex.Client.ControlPanel.Properties;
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
    public class BackendClient : AbstractClient
    {
        private ConfigManager _config;
        private BackendManager _backend;

        public BackendClient(Client client) : base(client)
        {
            _config = Program.Instance.Core.Config;
            _backend = Program.Instance.Core.Backend;
        }

        public ConfigManager Config
        {
            get { return _config; }
        }

        public BackendManager Backend
        {
            get { return _backend; }
        }

        public RepositoryStatus GetRepositoryStatus()
        {
            // The repository id is read from the config on each call, so a changed id takes effect
            // without rebuilding this object.
            return Backend.RepositoryStatus(Config.RepositoryId);
        }

        public string InvokeGetRepositoryStatus()
        {
            return InvokeClientMethod(() => GetRepositoryStatus());
        }
    }
}
