/*
 * Describes the installation that owns a repository as an XML-serializable model: its id, product,
 * version code, machine, user and environments. The ProductKind and the environment list are
 * marked XmlIgnore. They are serialized instead through twin properties that convert on every get
 * and set, so the XML shape stays plain strings and arrays.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Jp.Zendebex.Client.Core.Model
{
    public class Owner : Model
    {
        private string _ownerId;
        private ProductKind _product;
        private string _versionCode;
        private OwnerMachine _machine;
        private OwnerUser _user;
        private IList<OwnerEnvironment> _environments;

        /// <summary>
        /// Child objects start non-null, so callers can fill Machine, User and Environments without
        /// creating them first.
        /// </summary>
        public Owner()
        {
            _machine = new OwnerMachine();
            _user = new OwnerUser();
            _environments = new List<OwnerEnvironment>();
        }

        [XmlAttribute("owner_id")]
        public string OwnerId
        {
            get { return _ownerId; }
            set { _ownerId = value; }
        }

        [XmlIgnore]
        public ProductKind Product
        {
            get { return _product; }
            set { _product = value; }
        }

        /// <summary>
        /// The product is written to XML as its name string, and reading passes the attribute text
        /// to ProductKind.FromName to get the Kind back.
        /// </summary>
        [XmlAttribute("product")]
        public string ProductXmlValue
        {
            get { return ProductKind.NameOf(Product); }
            set { Product = ProductKind.FromName(value); }
        }

        [XmlAttribute("version_code")]
        public string VersionCode
        {
            get { return _versionCode; }
            set { _versionCode = value; }
        }

        [XmlElement("Machine")]
        public OwnerMachine Machine
        {
            get { return _machine; }
            set { _machine = value; }
        }

        [XmlElement("User")]
        public OwnerUser User
        {
            get { return _user; }
            set { _user = value; }
        }

        [XmlIgnore]
        public IList<OwnerEnvironment> Environments
        {
            get { return _environments; }
            set { _environments = value; }
        }

        /// <summary>
        /// XmlSerializer cannot serialize an interface-typed IList, so the list goes out through an
        /// array and is rebuilt into a list when the array is set during deserialization.
        /// </summary>
        [XmlArray("Environments")]
        [XmlArrayItem("Environment")]
        public OwnerEnvironment[] EnvironmentsXmlValue
        {
            get { return ArrayFromList(Environments); }
            set { Environments = ListFromArray(value); }
        }
    }
}
