using System.Xml.Serialization;
using Newtonsoft.Json;

namespace Jp.Zendebex.Client.Core.Model
{
    /// <summary>
    /// Credential is the value of the credential header, such as "Basic " and base64 of
    /// user:password; Node is the URL of the storage node, without a trailing slash.
    /// </summary>
    public class Account : Model
    {
        private string _credential;
        private string _node;

        [XmlAttribute("credential")]
        [JsonProperty("credential")]
        public string Credential
        {
            get { return _credential; }
            set { _credential = value; }
        }

        [XmlAttribute("node")]
        [JsonProperty("node")]
        public string Node
        {
            get { return _node; }
            set { _node = value; }
        }
    }
}
