using System.Xml.Serialization;

namespace Refix.Core.Repository
{
    public class Dependency
    {
        [XmlAttribute]
        public string Name { get; set; }

        /// <summary>
        /// The four-part version as referenced; SaveFiles uses a matching binding redirect's
        /// version instead.
        /// </summary>
        [XmlAttribute]
        public string Version { get; set; }
    }
}
