using System;
using Newtonsoft.Json;

namespace Jp.Zendebex.Client.Core.Model
{
    /// <summary>
    /// Writes a kind as its name and reads it back with FromName, so an unknown name reads as null.
    /// </summary>
    public class KindJsonConverter<KindType> : JsonConverter where KindType : Kind<KindType>
    {
        public override bool CanConvert(Type objectType)
        {
            return typeof(KindType).IsAssignableFrom(objectType);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            writer.WriteValue(((KindType) value).Name);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            return Kind<KindType>.FromName(reader.Value as string);
        }
    }
}
