using System.Collections.Generic;
using System.Xml.Serialization;

namespace Refix.Core.Repository
{
    /// <summary>
    /// The versions.xml of a component's folder. LocalRevision counts the changes made here and
    /// RemoteRevision is the remote repository's revision last seen.
    /// </summary>
    [XmlRoot("Component")]
    public class Component
    {
        private List<ComponentVersion> _versions = new List<ComponentVersion>();

        [XmlAttribute]
        public string Name { get; set; }

        [XmlAttribute]
        public int LocalRevision { get; set; }

        [XmlAttribute]
        public int RemoteRevision { get; set; }

        [XmlArrayItem("Version")]
        public List<ComponentVersion> Versions
        {
            get { return _versions; }
            set { _versions = value; }
        }
    }
}
