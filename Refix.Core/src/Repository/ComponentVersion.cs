using System.Collections.Generic;
using System.Xml.Serialization;

namespace Refix.Core.Repository
{
    /// <summary>
    /// One version of a component: the newer versions it may be replaced by (alternatives), the
    /// version that always replaces it, and the versions of other components it depends on.
    /// </summary>
    public class ComponentVersion
    {
        private List<AlternativeVersion> _alternativeVersions = new List<AlternativeVersion>();
        private List<Dependency> _dependencies = new List<Dependency>();

        [XmlAttribute]
        public string Number { get; set; }

        [XmlAttribute]
        public string Culture { get; set; }

        [XmlAttribute]
        public string PublicKey { get; set; }

        [XmlAttribute]
        public string ReplaceWithVersion { get; set; }

        public List<AlternativeVersion> AlternativeVersions
        {
            get { return _alternativeVersions; }
            set { _alternativeVersions = value; }
        }

        public List<Dependency> Dependencies
        {
            get { return _dependencies; }
            set { _dependencies = value; }
        }
    }
}
