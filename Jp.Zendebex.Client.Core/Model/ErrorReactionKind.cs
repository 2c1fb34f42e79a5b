/*
 * Models the reactions to an error as a closed set of four named Kind instances: retry, skip,
 * break and suspend. The private constructor allows no others, and KindJsonConverter writes each
 * one to JSON by its name.
 */
using Newtonsoft.Json;

namespace Jp.Zendebex.Client.Core.Model
{
    [JsonConverter(typeof(KindJsonConverter<ErrorReactionKind>))]
    public class ErrorReactionKind : Kind<ErrorReactionKind>
    {
        private ErrorReactionKind(string name)
            : base(name)
        {
        }

        public static readonly ErrorReactionKind Retry = new ErrorReactionKind("retry");
        public static readonly ErrorReactionKind Skip = new ErrorReactionKind("skip");
        public static readonly ErrorReactionKind Break = new ErrorReactionKind("break");
        public static readonly ErrorReactionKind Suspend = new ErrorReactionKind("suspend");
    }
}
