/*
 * Three phases, stop, prepare and transfer, exist only as these instances, since the constructor
 * is private; the converter writes and reads each by that name.
 */
using Newtonsoft.Json;

namespace Jp.Zendebex.Client.Core.Model
{
    [JsonConverter(typeof(KindJsonConverter<TransferStatusKind>))]
    public class TransferStatusKind : Kind<TransferStatusKind>
    {
        private TransferStatusKind(string name)
            : base(name)
        {
        }

        public static readonly TransferStatusKind Stop = new TransferStatusKind("stop");
        public static readonly TransferStatusKind Prepare = new TransferStatusKind("prepare");
        public static readonly TransferStatusKind Transfer = new TransferStatusKind("transfer");
    }
}
