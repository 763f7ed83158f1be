using System.Xml.Serialization;

namespace Refix.Core.Repository
{
    /// <summary>
    /// A version number, or a pattern such as 2.*, that can stand in for the version listing it.
    /// </summary>
    public class AlternativeVersion
    {
        [XmlAttribute]
        public string Number { get; set; }
    }
}
