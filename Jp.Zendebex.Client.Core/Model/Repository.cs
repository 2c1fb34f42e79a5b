/*
 * Binds a repository's id and name to XML attributes and its Owner to a child Owner element; a
 * null Owner or a null attribute string is left out of the written XML.
 */
using System.Xml.Serialization;

namespace Jp.Zendebex.Client.Core.Model
{
    public class Repository : Model
    {
        private string _repositoryId;
        private string _name;
        private Owner _owner;

        [XmlAttribute("repository_id")]
        public string RepositoryId
        {
            get { return _repositoryId; }
            set { _repositoryId = value; }
        }

        [XmlAttribute("name")]
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        [XmlElement("Owner")]
        public Owner Owner
        {
            get { return _owner; }
            set { _owner = value; }
        }
    }
}
