/*
 * Lists the projects in a solution that lead to one assembly name and version, and prints them as
 * a tree. Validate allows two or three arguments, and Execute reads them by position. Execute
 * finds the solution file, loads it through SolutionHelper with the local repository, and prunes
 * it in three passes: projects first, then each survivor's project and binary references, then
 * projects left with nothing. ConsoleVisualizationStructureVisitor prints what remains. Without
 * the All option, every project reference is removed. With it, project references that pass the
 * Contains check are kept.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Refix.Core.Structure;

namespace Refix.Core.Commands
{
    public class Find : Command
    {
        /// <summary>
        /// True when any parsed option is an All option. RemoveProjects reads it for every project
        /// reference list.
        /// </summary>
        bool FindAll
        {
            get { return Options.Options.Any(o => o is Options.All); }
        }

        protected override string HelpText
        {
            get
            {
                return Properties.ResourceDispenser.GetString("FIND_HELP");
            }
        }

        public override bool Validate()
        {
            if (!base.Validate()) return false;

            // The accepted forms are "[file] assemblyName version". Execute indexes Arguments
            // directly, so any other count would make it read past the end or misplace the
            // version.
            if (Options.Arguments.Count < 2 || Options.Arguments.Count > 3)
            {
                OutputWriter.WriteLine(OutputVerbosity.Quiet, Properties.ResourceDispenser.GetString("WRONG_NUMBER_OF_ARGUMENTS"));
                ShowHelp();
                return false;
            }

            return true;
        }

        public override bool Execute()
        {
            int i = 0;
            string fileName;
            // With three arguments the first is a search pattern matched in the current directory.
            // It must match exactly one file, so a wildcard that hits two solutions fails here.
            if (Options.Arguments.Count == 3)
            {
                fileName = Options.Arguments[i++];

                var solutionFiles = new DirectoryInfo(Directory.GetCurrentDirectory()).GetFiles(fileName);
                if (solutionFiles.Length != 1)
                {
                    OutputWriter.WriteLine(OutputVerbosity.Quiet, Properties.ResourceDispenser.GetString("SINGLE_SOLUTION_FILE_DOESNT_EXIST"));
                    return false;
                }

                fileName = solutionFiles[0].FullName;
            }
            else
            {
                // With two arguments, exactly one file with the solution extension must exist in
                // the current directory. Finding zero files and finding several both end the
                // command.
                var solutionFiles = new DirectoryInfo(Directory.GetCurrentDirectory()).GetFiles("*" + FileExtensions.Solution);
                if(solutionFiles.Length != 1)
                {
                    OutputWriter.WriteLine(OutputVerbosity.Quiet, Properties.ResourceDispenser.GetString("SINGLE_SOLUTION_MULTIPLE_SOLUTION_FILES"));
                    return false;
                }
                    

                fileName = solutionFiles[0].FullName;
            }

            // i is 1 if a file argument was consumed and 0 if not. For "App.sln Foo 1.0" the name
            // is "Foo" and the version is "1.0".
            var assemblyName = Options.Arguments[i++];
            var version = Options.Arguments[i];

            var localRepository = GetLocalRepository();            
            var helper = new SolutionHelper(localRepository);
            var solution = helper.GetSolution(fileName);

            if (solution == null) return false;

            //Filter...
            solution.Projects.RemoveAll(p => !p.Contains(assemblyName, version));

            // This runs after the project-level filter, so only projects that passed Contains have
            // their children pruned.
            foreach (var project in solution.Projects)
            {
                RemoveProjects(assemblyName, version, project.ProjectReferences);
                RemoveReferences(assemblyName, version, project.References);
            }
            
            
            //Remove invalid projects..
            solution.Projects.RemoveAll(p => p.References.Count == 0 && p.ProjectReferences.Count == 0);

            // The Plain option switches the tree to ASCII connectors.
            var visitor = new ConsoleVisualizationStructureVisitor
            {
                IsPlain = this.Options.Options.Any(o => o is Options.Plain)
            };

            visitor.Visit(solution);

            return true;
        }

        private static void RemoveReferences(string assemblyName, string version, List<BinaryReference> references)
        {
            references.ForEach(r => RemoveReferences(assemblyName, version, r.References));
            references.RemoveAll(r => (!string.Equals(r.Name, assemblyName, StringComparison.OrdinalIgnoreCase)
                || r.OriginalVersion != version) && !r.References.Contains(assemblyName, version));
        }

        /// <summary>
        /// Because of the leading !FindAll, this removes every project reference when All is
        /// absent.
        /// </summary>
        private void RemoveProjects(string assemblyName, string version, List<Project> projectReferences)
        {
            projectReferences.RemoveAll(p => !FindAll || !p.Contains(assemblyName, version));
        }
    }
}
