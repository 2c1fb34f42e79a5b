/*
 * Holds one name and value pair, which XmlSerializer writes as the name and value attributes of
 * its element, leaving out either one when it is null.
 */
using System.Xml.Serialization;

namespace Jp.Zendebex.Client.Core.Model
{
    public class OwnerEnvironment : Model
    {
        private string _name;
        private string _value;

        [XmlAttribute("name")]
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        [XmlAttribute("value")]
        public string Value
        {
            get { return _value; }
            set { _value = value; }
        }
    }
}
