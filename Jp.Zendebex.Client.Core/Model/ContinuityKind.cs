/*
 * The closed set of task continuity values, written to JSON as "one_shot" or "multiple" through
 * KindJsonConverter.
 */
using Newtonsoft.Json;

namespace Jp.Zendebex.Client.Core.Model
{
    [JsonConverter(typeof(KindJsonConverter<ContinuityKind>))]
    public class ContinuityKind : Kind<ContinuityKind>
    {
        private ContinuityKind(string name)
            : base(name)
        {
        }

        public static readonly ContinuityKind OneShot = new ContinuityKind("one_shot");
        public static readonly ContinuityKind Multiple = new ContinuityKind("multiple");
    }
}
