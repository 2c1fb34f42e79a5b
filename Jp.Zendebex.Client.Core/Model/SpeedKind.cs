/*
 * Four speed levels exist only as these instances, since the constructor is private; JSON carries
 * each by name, for example VerySlow as very_slow.
 */
using Newtonsoft.Json;

namespace Jp.Zendebex.Client.Core.Model
{
    [JsonConverter(typeof(KindJsonConverter<SpeedKind>))]
    public class SpeedKind : Kind<SpeedKind>
    {
        private SpeedKind(string name)
            : base(name)
        {
        }

        public static readonly SpeedKind Fast = new SpeedKind("fast");
        public static readonly SpeedKind Middle = new SpeedKind("middle");
        public static readonly SpeedKind Slow = new SpeedKind("slow");
        public static readonly SpeedKind VerySlow = new SpeedKind("very_slow");
    }
}
