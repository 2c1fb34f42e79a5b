/*
 * A Json.NET converter that maps enum members to custom strings through JsonEnumValueAttribute,
 * looked up by reflection on each call.
 */
using System;
using System.Reflection;
using Newtonsoft.Json;

namespace Jp.Zendebex.Client.Core.Model
{
    /// <summary>
    /// Writes an enum member as the value of its JsonEnumValue attribute and reads it back.
    /// </summary>
    public class JsonEnumValueConverter<EnumType> : JsonConverter where EnumType : struct
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(EnumType);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // value.ToString() gives the member name. For example, a member Foo marked
            // [JsonEnumValue("foo")] is written as "foo".
            var field = typeof(EnumType).GetField(value.ToString());
            writer.WriteValue(field.GetCustomAttribute<JsonEnumValueAttribute>().Value);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            foreach (var field in typeof(EnumType).GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                // Uses ordinal string equality, so case must match. The first matching member
                // wins, and no match throws.
                if (field.GetCustomAttribute<JsonEnumValueAttribute>().Value == (string) reader.Value) return field.GetValue(null);
            }
            throw new JsonSerializationException("UNKNOWN_ENUM_VALUE: " + reader.Value);
        }
    }
}
