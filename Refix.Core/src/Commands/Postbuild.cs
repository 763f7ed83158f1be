using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Refix.Core.IO;
using Refix.Core.Properties;

namespace Refix.Core.Commands
{
    /// <summary>
    /// Registers the assembly that each project of the solution built into bin/Configuration/ in the
    /// local repository; from the command line, the configuration follows the solution (Debug when
    /// it is not given).
    /// </summary>
    public class Postbuild : SingleSolutionCommand
    {
        public string Configuration { get; set; }

        protected override string HelpText
        {
            get
            {
                return ResourceDispenser.GetString("POSTBUILD_HELP");
            }
        }

        public override bool Execute()
        {
            var configuration = Configuration ?? (Options.Arguments.Count > 1 ? Options.Arguments[1] : "Debug");
            var localRepository = GetLocalRepository();
            foreach (var projectFile in new SolutionFile(FileName).CachedProjectFiles.Values)
            {
                var assemblyName = XDocument.Load(projectFile.FileName).Descendants().Where(e => e.Name.LocalName == "AssemblyName").Select(e => e.Value).FirstOrDefault()
                                   ?? Path.GetFileNameWithoutExtension(projectFile.FileName);
                var output = Path.Combine(Path.GetDirectoryName(projectFile.FileName), Path.Combine("bin", configuration));
                var file = FindAssemblyFile(output, assemblyName);
                if (file == null)
                {
                    OutputWriter.WriteLine(OutputVerbosity.Quiet, ResourceDispenser.GetString("POSTBUILD_OUTPUT_NOT_FOUND"), assemblyName, output);
                    return false;
                }

                // A version that is registered already gets the newly built file.
                var assembly = Assembly.LoadFrom(file);
                var registered = localRepository.RegisterAssembly(assembly, null);
                if (!registered)
                    localRepository.PutAssembly(assembly, null);
                OutputWriter.WriteLine(ResourceDispenser.GetString(registered ? "POSTBUILD_REGISTERED" : "POSTBUILD_ALREADY_REGISTERED"),
                                       assemblyName, assembly.GetName().Version);
            }
            return true;
        }
    }
}
