/*
 * Makes each project of a solution build against repository copies of its references. Execute
 * first runs the base resolve step. Then, for each project, it reads the dependency file kept
 * beside the project and copies every resolved non-framework reference into the .refix folder. It
 * then backs up the project file, rewrites its Reference elements and merges the binding redirects
 * into app.config. PointReferencesAt looks for the copied files in that folder, so it has to run
 * after the copies are saved.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Refix.Core.IO;
using Refix.Core.Properties;
using Refix.Core.Repository;

namespace Refix.Core.Commands
{
    /// <summary>
    /// Resolves the solution, then copies each project's resolved references into the .refix folder
    /// beside the solution, points the project's references at the copies (keeping a backup of the
    /// project file) and writes its binding redirects into its app.config.
    /// </summary>
    public class Prebuild : Resolve
    {
        /// <summary>
        /// The runtime's assemblyBinding namespace; every element created under assemblyBinding
        /// carries it as well.
        /// </summary>
        private static readonly XNamespace AssemblyBinding = "urn:schemas-microsoft-com:asm.v1";

        protected override string HelpText
        {
            get
            {
                return ResourceDispenser.GetString("PREBUILD_HELP");
            }
        }

        public override bool Execute()
        {
            // A failed resolve stops the run here, before any file is copied or rewritten.
            if (!base.Execute()) return false;

            var localRepository = GetLocalRepository();
            localRepository.Offline = Options.Options.Any(o => o is Options.Offline);
            // The full path is taken first, so a bare solution name still gives a folder: x.sln in
            // C:\src gives C:\src\.refix.
            var folder = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(FileName)), ".refix");
            foreach (var projectFile in new SolutionFile(FileName).CachedProjectFiles.Values)
            {
                var dependencyFile = projectFile.GetDependencyFile();
                // Framework assemblies and references without a resolved version are neither
                // copied nor repointed. This list is also what PointReferencesAt matches against.
                var references = dependencyFile.References
                    .Where(r => !r.AssemblyName.IsSystemAssemblyName() && !r.ResolvedVersion.IsNullOrEmpty()).ToList();
                foreach (var reference in references)
                {
                    // count is the number of files saved for this reference, and it is shown only
                    // at Verbose.
                    var count = localRepository.SaveFiles(dependencyFile.AssemblyBindingRedirects, reference.AssemblyName, reference.ResolvedVersion, null, folder);
                    OutputWriter.WriteLine(OutputVerbosity.Verbose, ResourceDispenser.GetString("PREBUILD_SAVED"), count, reference.AssemblyName, reference.ResolvedVersion);
                }

                // Any earlier backup is overwritten, so after a second run the backup holds the
                // project as the first run left it.
                File.Copy(projectFile.FileName, projectFile.FileName + FileExtensions.BackupFile, true);
                PointReferencesAt(projectFile.FileName, references, folder);

                // Skipped under /SuppressConfig and when there are no redirects, so a project that
                // needs no redirects gets no app.config created.
                if (!Options.Options.Any(o => o is Options.SuppressConfig) && dependencyFile.AssemblyBindingRedirects.Count > 0)
                    WriteBindingRedirects(projectFile.FileName, dependencyFile);
            }
            return true;
        }

        private static void PointReferencesAt(string projectFileName, List<Reference> references, string folder)
        {
            var project = XDocument.Load(projectFileName, LoadOptions.PreserveWhitespace);
            foreach (var element in project.Descendants().Where(e => e.Name.LocalName == "Reference").ToList())
            {
                var name = ((string)element.Attribute("Include") ?? string.Empty).Split(',')[0].Trim();
                var reference = references.FirstOrDefault(r => r.AssemblyName == name);
                // Only references with a copied file in the folder are changed; project references
                // and framework references are left as they were.
                var file = reference == null ? null : FindAssemblyFile(folder, name);
                if (file == null) continue;

                if (!reference.SpecifiedVersion.IsNullOrEmpty())
                    element.SetAttributeValue("Include", ((string)element.Attribute("Include")).Replace("Version=" + reference.SpecifiedVersion, "Version=" + reference.ResolvedVersion));
                // HintPath is added or replaced in the project's own namespace. For a project one
                // folder below the solution it becomes ..\.refix\Foo.dll.
                element.SetElementValue(element.Name.Namespace + "HintPath", PathUtilities.MakeRelativePath(projectFileName, file));
            }
            project.Save(projectFileName);
        }

        private static void WriteBindingRedirects(string projectFileName, ProjectFile dependencyFile)
        {
            var directory = Path.GetDirectoryName(projectFileName);
            // The existing config file is matched without regard to case, so App.config is edited
            // instead of a second file being created beside it.
            var configFile = Directory.GetFiles(directory).FirstOrDefault(f => string.Equals(Path.GetFileName(f), "app.config", StringComparison.OrdinalIgnoreCase))
                             ?? Path.Combine(directory, "app.config");
            var config = File.Exists(configFile) ? XDocument.Load(configFile) : new XDocument(new XElement("configuration"));
            var runtime = config.Root.Element("runtime");
            if (runtime == null)
                config.Root.Add(runtime = new XElement("runtime"));
            var binding = runtime.Element(AssemblyBinding + "assemblyBinding");
            if (binding == null)
                runtime.Add(binding = new XElement(AssemblyBinding + "assemblyBinding"));

            foreach (var redirect in dependencyFile.AssemblyBindingRedirects)
            {
                var name = redirect.AssemblyName;
                // Earlier entries for the same assembly are removed first, so repeated runs leave
                // one redirect per assembly.
                binding.Elements(AssemblyBinding + "dependentAssembly")
                    .Where(d => d.Elements(AssemblyBinding + "assemblyIdentity").Any(i => (string)i.Attribute("name") == name))
                    .Remove();
                // A missing token or culture is written as null or neutral. oldVersion is the
                // version the project asked for, and newVersion is the resolved one.
                binding.Add(new XElement(AssemblyBinding + "dependentAssembly",
                    new XElement(AssemblyBinding + "assemblyIdentity",
                        new XAttribute("name", name),
                        new XAttribute("publicKeyToken", redirect.PublicKeyToken ?? "null"),
                        new XAttribute("culture", redirect.Culture ?? "neutral")),
                    new XElement(AssemblyBinding + "bindingRedirect",
                        new XAttribute("oldVersion", redirect.SpecifiedVersion),
                        new XAttribute("newVersion", redirect.ResolvedVersion))));
            }
            config.Save(configFile);
        }
    }
}
