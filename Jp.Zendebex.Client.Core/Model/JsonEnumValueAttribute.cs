using System;

namespace Jp.Zendebex.Client.Core.Model
{
    /// <summary>
    /// The JSON name of an enum member, read by JsonEnumValueConverter.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class JsonEnumValueAttribute : Attribute
    {
        private string _value;

        public JsonEnumValueAttribute(string value)
        {
            _value = value;
        }

        public string Value
        {
            get { return _value; }
        }
    }
}
