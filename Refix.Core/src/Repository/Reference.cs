using System.Xml.Serialization;

namespace Refix.Core.Repository
{
    /// <summary>
    /// An assembly reference of a project, or a binding redirect from its specified version to the
    /// resolved one.
    /// </summary>
    public class Reference
    {
        [XmlAttribute]
        public string AssemblyName { get; set; }

        [XmlAttribute]
        public string SpecifiedVersion { get; set; }

        [XmlAttribute]
        public string ResolvedVersion { get; set; }

        [XmlAttribute]
        public string Culture { get; set; }

        [XmlAttribute]
        public string PublicKeyToken { get; set; }
    }
}
