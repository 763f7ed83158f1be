using System.IO;
using System.Linq;

namespace Refix.Core.Commands
{
    /// <summary>
    /// A command on one solution: the one named by FileName or the first argument, else the only
    /// solution file in the current folder.
    /// </summary>
    public abstract class SingleSolutionCommand : Command
    {
        public string FileName { get; set; }

        public override bool Validate()
        {
            if (!base.Validate()) return false;
            if (FileName != null) return true;

            if (Options.Arguments.Count > 0)
            {
                if (!File.Exists(Options.Arguments[0]))
                {
                    OutputWriter.WriteLine(OutputVerbosity.Quiet, Properties.ResourceDispenser.GetString("SINGLE_SOLUTION_FILE_DOESNT_EXIST"));
                    return false;
                }
                FileName = Path.GetFullPath(Options.Arguments[0]);
                return true;
            }

            var solutionFiles = new DirectoryInfo(Directory.GetCurrentDirectory()).GetFiles("*" + FileExtensions.Solution);
            if (solutionFiles.Length != 1)
            {
                OutputWriter.WriteLine(OutputVerbosity.Quiet, Properties.ResourceDispenser.GetString("SINGLE_SOLUTION_MULTIPLE_SOLUTION_FILES"));
                return false;
            }
            FileName = solutionFiles[0].FullName;
            return true;
        }

        /// <summary>
        /// The assembly's file in the folder, a library or else an executable; null when neither is there.
        /// </summary>
        protected static string FindAssemblyFile(string folder, string assemblyName)
        {
            return new[] { ".dll", ".exe" }.Select(e => Path.Combine(folder, assemblyName + e)).FirstOrDefault(File.Exists);
        }
    }
}
