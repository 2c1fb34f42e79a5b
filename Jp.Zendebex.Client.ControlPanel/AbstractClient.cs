/*
 * Base for the COM-visible helper clients: it keeps the owning Client and forwards JSON conversion
 * and background invocation to it. Every derived client therefore uses the same serializer
 * settings and the same token-and-callback reply path.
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
    public abstract class AbstractClient
    {
        private Client _client;

        public AbstractClient(Client client)
        {
            _client = client;
        }

        public Client Client
        {
            get { return _client; }
        }

        public string Serialize(object model)
        {
            return Client.Serialize(model);
        }

        public ModelType Deserialize<ModelType>(string json)
        {
            return Client.Deserialize<ModelType>(json);
        }

        /// <summary>
        /// Both overloads return a token at once; the outcome arrives later through the Client's
        /// callback script, tagged with that token.
        /// </summary>
        public string InvokeClientMethod(ClientMethodInvoker @delegate)
        {
            return Client.InvokeClientMethod(@delegate);
        }

        public string InvokeClientMethod(MethodInvoker @delegate)
        {
            return Client.InvokeClientMethod(@delegate);
        }
    }
}
