/*
 * Log severities from Debug (0) to Fatal (5), read and written in JSON as the lowercase strings
 * given by JsonEnumValue.
 */
using Newtonsoft.Json;

namespace Jp.Zendebex.Client.Core.Model
{
    [JsonConverter(typeof(JsonEnumValueConverter<TransferLogLevel>))]
    public enum TransferLogLevel
    {
        [JsonEnumValue("debug")] Debug,
        [JsonEnumValue("information")] Information,
        [JsonEnumValue("notice")] Notice,
        [JsonEnumValue("warning")] Warning,
        [JsonEnumValue("error")] Error,
        [JsonEnumValue("fatal")] Fatal,
    }
}
