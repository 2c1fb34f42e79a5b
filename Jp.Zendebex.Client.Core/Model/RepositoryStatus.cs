/*
 * Holds three long counters for a repository: quota, used and size. Each maps to an XML attribute
 * and a JSON property of the same lowercase name, so both formats share one shape.
 */
using System.Xml.Serialization;
using Newtonsoft.Json;

namespace Jp.Zendebex.Client.Core.Model
{
    public class RepositoryStatus : Model
    {
        private long _quota;
        private long _used;
        private long _size;

        [XmlAttribute("quota")]
        [JsonProperty("quota")]
        public long Quota
        {
            get { return _quota; }
            set { _quota = value; }
        }

        [JsonProperty("used")]
        [XmlAttribute("used")]
        public long Used
        {
            get { return _used; }
            set { _used = value; }
        }

        [XmlAttribute("size")]
        [JsonProperty("size")]
        public long Size
        {
            get { return _size; }
            set { _size = value; }
        }
    }
}
