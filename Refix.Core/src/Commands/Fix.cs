/*
 * Deletes backup files, and with the All option also dependency files and the ".refix" folder, for
 * the solution named by the inherited FileName. Projects come from SolutionFile's cached project
 * files. Files and folders that don't exist are skipped. Any IO failure propagates, because
 * nothing is caught.
 */
using System.IO;
using System.Linq;
using Refix.Core.IO;

namespace Refix.Core.Commands
{
    public class Fix : SingleSolutionCommand
    {
        private bool All
        {
            get
            {
                return Options.Options.Any(o => o is Options.All);
            }
        }

        protected override string HelpText
        {
            get
            {
                return Properties.ResourceDispenser.GetString("FIX_HELP");
            }
        }

        public override bool Execute()
        {
            var solution = new SolutionFile(FileName);
            var all = All;

            // The solution's own backup is removed before the project directories are swept.
            if(File.Exists(FileName + FileExtensions.BackupFile))
                    File.Delete(FileName + FileExtensions.BackupFile);
            

            foreach (var project in solution.CachedProjectFiles.Values)
            {

                // Removes every file in the project's directory that has the backup extension, not
                // only this project's own. Projects that share a directory re-list it, so a file
                // deleted earlier is not deleted twice.
                foreach (var file in Directory.GetFiles(Path.GetDirectoryName(project.FileName), "*" + FileExtensions.BackupFile))
                    File.Delete(file);
                // The nested if has no braces, so dependency files are removed only when All is
                // set and the file exists.
                if (all)
                    if (File.Exists(project.FileName + FileExtensions.DependencyFile))
                    {
                        OutputWriter.WriteLine(Properties.ResourceDispenser.GetString("CLEAN_DELETING_FILE"), Path.GetFileName(project.FileName) + FileExtensions.DependencyFile);
                        File.Delete(project.FileName + FileExtensions.DependencyFile);
                    }
            }

            // The ".refix" folder is looked for beside the solution file.
            var refixFolder = Path.Combine(Path.GetDirectoryName(solution.FileName), ".refix");

            

            if (all)
                if (Directory.Exists(refixFolder))
                {
                    OutputWriter.WriteLine(Properties.ResourceDispenser.GetString("CLEAN_DELETING_FOLDER"), ".refix");
                    // The recursive delete removes the folder with all its contents.
                    Directory.Delete(refixFolder, true);
                }
            return true;
        }
    }

}
