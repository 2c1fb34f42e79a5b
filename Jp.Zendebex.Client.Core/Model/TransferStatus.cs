/*
 * Holds one transfer status as JSON: a phase kind carried by name, a completion flag and two long
 * counters. Absent keys leave the flag false and the counters 0.
 */
using Newtonsoft.Json;

namespace Jp.Zendebex.Client.Core.Model
{
    public class TransferStatus : Model
    {
        private TransferStatusKind _kind;
        private bool _completed;
        private long _prepared;
        private long _transfered;

        [JsonProperty("kind")]
        public TransferStatusKind Kind
        {
            get { return _kind; }
            set { _kind = value; }
        }

        [JsonProperty("completed")]
        public bool Completed
        {
            get { return _completed; }
            set { _completed = value; }
        }

        [JsonProperty("prepared")]
        public long Prepared
        {
            get { return _prepared; }
            set { _prepared = value; }
        }

        /// <summary>
        /// The key is spelled transfered; renaming the property does no harm, but editing this
        /// string changes the JSON key.
        /// </summary>
        [JsonProperty("transfered")]
        public long Transfered
        {
            get { return _transfered; }
            set { _transfered = value; }
        }
    }
}
