/*
 * Holds a machine name, which XmlSerializer writes as the name attribute of its element.
 */
using System.Xml.Serialization;

namespace Jp.Zendebex.Client.Core.Model
{
    public class OwnerMachine : Model
    {
        private string _name;

        [XmlAttribute("name")]
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }
    }
}
