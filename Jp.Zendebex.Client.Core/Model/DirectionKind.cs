/*
 * Whether a task uploads or downloads. JSON carries "upload" or "download" through
 * KindJsonConverter.
 */
using Newtonsoft.Json;

namespace Jp.Zendebex.Client.Core.Model
{
    [JsonConverter(typeof(KindJsonConverter<DirectionKind>))]
    public class DirectionKind : Kind<DirectionKind>
    {
        private DirectionKind(string name)
            : base(name)
        {
        }

        public static readonly DirectionKind Upload = new DirectionKind("upload");
        public static readonly DirectionKind Download = new DirectionKind("download");
    }
}
