/*
 * Reads a project file's Reference and ProjectReference elements, and writes or reloads the same
 * data as XML in the dependency file beside the project. The constructor that takes a path parses
 * the project. XmlSerializer uses the parameterless one when GetDependencyFile loads the stored
 * copy. FileName is not serialized, so GetDependencyFile sets it again on the loaded copy.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Serialization;
using Refix.Core.Repository;

namespace Refix.Core.IO
{
    /// <summary>
    /// The references of a project file, and the dependency file that is kept beside it
    /// (FileName + FileExtensions.DependencyFile): the same references with their resolved versions
    /// and the binding redirects they need.
    /// </summary>
    [XmlRoot("Dependencies")]
    public class ProjectFile
    {
        private List<Reference> _references = new List<Reference>();
        private List<ProjectReference> _projectReferences = new List<ProjectReference>();
        private List<Reference> _assemblyBindingRedirects = new List<Reference>();

        public ProjectFile()
        {
        }

        public ProjectFile(string fileName)
        {
            FileName = fileName;
            var project = XDocument.Load(fileName);
            // Elements are matched on their local name only, so the MSBuild namespace does not
            // need to be known.
            foreach (var element in project.Descendants().Where(e => e.Name.LocalName == "Reference"))
            {
                var parts = ((string)element.Attribute("Include") ?? string.Empty).Split(',').Select(p => p.Trim()).ToList();
                // Parts without exactly one = are dropped. Get returns null for an absent key, so
                // a bare 'Foo' gives null version, culture and token.
                var properties = parts.Skip(1).Select(p => p.Split('=')).Where(p => p.Length == 2)
                    .ToDictionary(p => p[0].Trim(), p => p[1].Trim());
                _references.Add(new Reference
                {
                    AssemblyName = parts[0],
                    SpecifiedVersion = Get(properties, "Version"),
                    Culture = Get(properties, "Culture"),
                    PublicKeyToken = Get(properties, "PublicKeyToken")
                });
            }
            foreach (var element in project.Descendants().Where(e => e.Name.LocalName == "ProjectReference"))
            {
                // Backslashes become the platform's separator so the path can be combined on any
                // system.
                _projectReferences.Add(new ProjectReference { Path = ((string)element.Attribute("Include")).Replace('\\', Path.DirectorySeparatorChar) });
            }
        }

        [XmlIgnore]
        public string FileName { get; set; }

        [XmlArrayItem("Reference")]
        public List<Reference> References
        {
            get { return _references; }
            set { _references = value; }
        }

        [XmlArrayItem("ProjectReference")]
        public List<ProjectReference> ProjectReferences
        {
            get { return _projectReferences; }
            set { _projectReferences = value; }
        }

        [XmlArrayItem("BindingRedirect")]
        public List<Reference> AssemblyBindingRedirects
        {
            get { return _assemblyBindingRedirects; }
            set { _assemblyBindingRedirects = value; }
        }

        public ProjectFile GetDependencyFile()
        {
            // File.OpenRead throws when no dependency file exists beside the project yet.
            using (var stream = File.OpenRead(FileName + FileExtensions.DependencyFile))
            {
                var dependencyFile = (ProjectFile)new XmlSerializer(typeof(ProjectFile)).Deserialize(stream);
                dependencyFile.FileName = FileName;
                return dependencyFile;
            }
        }

        public void WriteDependencyFile()
        {
            // File.Create truncates an existing dependency file, so each write replaces it whole.
            using (var stream = File.Create(FileName + FileExtensions.DependencyFile))
            {
                new XmlSerializer(typeof(ProjectFile)).Serialize(stream, this);
            }
        }

        private static string Get(IDictionary<string, string> properties, string key)
        {
            string value;
            return properties.TryGetValue(key, out value) ? value : null;
        }
    }
}
