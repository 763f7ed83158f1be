using System.Xml.Serialization;

namespace Refix.Core.IO
{
    public class ProjectReference
    {
        /// <summary>The referenced project file, as the project file gives it.</summary>
        [XmlAttribute]
        public string Path { get; set; }
    }
}
