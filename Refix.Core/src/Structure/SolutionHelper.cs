/*
 * Loads a solution file into a Solution tree that is checked against the local repository. Each
 * project first gets a dependency file, and all of them are regenerated if any one is missing. One
 * Project is then built per project file from its dependency file: every non-system assembly must
 * exist in the repository, and every stated version must exist too. Versions are resolved through
 * replacement chains, unversioned references take the highest version used elsewhere in the
 * solution, dependency trees are filled in from the repository, and project references are linked
 * last. Any failure makes GetSolution return null, usually after a message has been printed.
 */
using Refix.Core.IO;
using Refix.Core.Properties;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Refix.Core.Repository;

namespace Refix.Core.Structure
{
    public class SolutionHelper
    {
        private readonly LocalRepository _localRepository;

        public SolutionHelper(LocalRepository localRepository)
        {
            _localRepository = localRepository;
        }

        public Solution GetSolution(string fileName)
        {
            // A missing solution file prints a message and returns null before anything else is
            // read.
            if (!File.Exists(fileName))
            {
                OutputWriter.WriteLine(OutputVerbosity.Quiet, ResourceDispenser.GetString("SOLUTION_FILE_NOT_FOUND"),
                                       fileName);
                return null;
            }

            var solutionFile = new SolutionFile(fileName);

            // This must run before construction, which reads each project's dependency file.
            VerifyDependencyFilesExist(solutionFile);

            Solution solution;
            // A failed build discards the partly built solution, so the caller only ever sees
            // null.
            if (!ConstructSolutionAndVerifyDependenciesAgainstRepository(solutionFile, out solution)) return null;

            return solution;
        }

        /// <summary>
        /// Writes a dependency file for every cached project, including those that already had one,
        /// and logs each generated file name at Verbose level.
        /// </summary>
        private static void ExtractDependencyFiles(SolutionFile solutionFile)
        {
            foreach (ProjectFile projectFile in solutionFile.CachedProjectFiles.Values)
            {
                projectFile.WriteDependencyFile();

                OutputWriter.WriteLine(OutputVerbosity.Verbose,
                                       ResourceDispenser.GetString("EXTRACT_FILE_GENERATED"),
                                       Path.GetFileName(projectFile.FileName) + FileExtensions.DependencyFile);
            }
        }

        /// <summary>
        /// Binary references for every project are built first, then missing versions are filled
        /// in and the references given them built, and only after that are project references
        /// linked, because linking looks up projects that have already been added.
        /// </summary>
        private bool ConstructSolutionAndVerifyDependenciesAgainstRepository(SolutionFile solutionFile,
                                                                             out Solution solution)
        {
            solution = new Solution {FileName = solutionFile.FileName};
            foreach (ProjectFile projectFile in solutionFile.CachedProjectFiles.Values)
            {
                var project = new Project
                                  {
                                      Name = projectFile.FileName
                                  };
                // The references come from the dependency file, not from the project file itself.
                ProjectFile dependencyFile = projectFile.GetDependencyFile();
                // The order matters. The existence check fills project.References, the version
                // check may move ResolvedVersion one replacement step, and AddBinaryReferences
                // then builds dependency trees from ResolvedVersion. The first project that fails
                // ends the whole build.
                if (!VerifyAssembliesExist(dependencyFile, project.References) ||
                    !VerifyAssemblyVersionsExist(project.References) ||
                    !AddBinaryReferences(project.References))
                    return false;

                solution.Projects.Add(project);
            }

            // This runs only after every project has been loaded, because the highest version is
            // taken across all projects.
            AssignHighestVersionNumbersToUnversionedReferences(solutionFile, solution);

            // References that have only now been given a version get their dependencies too.
            if (!AddBinaryReferences(solution.Projects.SelectMany(p => p.References).Where(r => r.OriginalVersion.IsNullOrEmpty())))
                return false;

            foreach (ProjectFile projectFile in solutionFile.CachedProjectFiles.Values)
            {
                // Single matches the project that the first loop created for this file by its file
                // name.
                Project project = solution.Projects.Single(p => p.Name == projectFile.FileName);

                ProjectFile dependencyFile = projectFile.GetDependencyFile();
                if (!AddProjectReferences(dependencyFile, solution, project.ProjectReferences))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// For each assembly name that has at least one versioned reference anywhere in the
        /// solution, collects its distinct versions sorted highest first by VersionNumberComparer.
        /// It then gives that top version to every reference of that name that still has no
        /// ResolvedVersion, both in the Solution and in the project files' Reference objects. Names
        /// that are never versioned anywhere stay unversioned.
        /// </summary>
        private static void AssignHighestVersionNumbersToUnversionedReferences(SolutionFile solutionFile,
                                                                               Solution solution)
        {
            Dictionary<string, List<string>> highestVersionReferenceByName =
                solution.Projects.SelectMany(project => project.References)
                    .Where(reference => !reference.OriginalVersion.IsNullOrEmpty())
                    .Select(reference => reference.Name)
                    .Distinct().ToDictionary(name => name, name => new List<string>());

            // The keys are copied so the loop can assign into the dictionary without enumerating
            // it at the same time.
            List<string> names = highestVersionReferenceByName.Keys.ToList();
            foreach (var name in names)
            {
                // Distinct compares strings exactly, so "1.0" and "1.0.0" stay separate entries.
                // Each list holds at least one entry because its key came from a versioned
                // reference, so First() below always finds one.
                highestVersionReferenceByName[name] =
                    solution.Projects.SelectMany(project => project.References)
                        .Where(reference => !reference.OriginalVersion.IsNullOrEmpty())
                        .Where(reference => reference.Name == name)
                        .Select(reference => reference.OriginalVersion)
                        .Distinct()
                        .OrderByDescending(version => version, new VersionNumberComparer()).ToList();
            }

            foreach (Project project in solution.Projects)
            {
                foreach (BinaryReference reference in project.References)
                {
                    // Names match exactly and are case-sensitive. Example: one project uses Foo
                    // 2.0, another uses Foo 1.0 and a third uses Foo with no version; the third
                    // gets whichever of 1.0 and 2.0 VersionNumberComparer ranks higher.
                    if (reference.ResolvedVersion.IsNullOrEmpty() && highestVersionReferenceByName.ContainsKey(reference.Name))
                    {
                        reference.ResolvedVersion = highestVersionReferenceByName[reference.Name].First();
                    }
                }
            }

            foreach (ProjectFile projectFile in solutionFile.CachedProjectFiles.Values)
            {
                foreach (Reference reference in projectFile.References)
                {
                    // Applies the same choice to the project file's own Reference objects, matched
                    // by AssemblyName.
                    if (reference.ResolvedVersion.IsNullOrEmpty() && highestVersionReferenceByName.ContainsKey(reference.AssemblyName))
                    {
                        reference.ResolvedVersion = highestVersionReferenceByName[reference.AssemblyName].First();
                    }
                }
            }
        }

        /// <summary>
        /// Links each project reference in the dependency file to the Project with the same file
        /// name once directory and extension are removed, so a reference to Lib.csproj in another
        /// folder matches a project named Lib.csproj. A reference with no match prints a message
        /// and stops at once, leaving earlier links in place. If two projects share a base name,
        /// SingleOrDefault throws.
        /// </summary>
        private static bool AddProjectReferences(ProjectFile dependencyFile, Solution solution,
                                                 List<Project> projectReferences)
        {
            foreach (ProjectReference reference in dependencyFile.ProjectReferences)
            {
                Project project =
                    solution.Projects.SingleOrDefault(
                        p => Path.GetFileNameWithoutExtension(p.Name) == Path.GetFileNameWithoutExtension(reference.Path));
                if (project == null)
                {
                    OutputWriter.WriteLine(OutputVerbosity.Quiet, ResourceDispenser.GetString("PROJECT_REFERENCE_NOT_FOUND"),
                                           Path.GetFileNameWithoutExtension(reference.Path));
                    return false;
                }
                projectReferences.Add(project);
            }
            return true;
        }

        private bool AddBinaryReferences(IEnumerable<BinaryReference> references)
        {
            // All stops at the first false, so later references are left without dependencies; a
            // lazy query that is passed in is evaluated here.
            return references.All(AddBinaryReferences);
        }

        /// <summary>
        /// Returns true and adds nothing for system assemblies and for unversioned references. It
        /// returns false only when the top-level version, or a replacement for it, is missing from the
        /// repository.
        /// </summary>
        public bool AddBinaryReferences(BinaryReference reference)
        {
            if (reference.Name.IsSystemAssemblyName())
                return true;

            if (reference.ResolvedVersion.IsNullOrEmpty())
                return true;

            // The lookup uses ResolvedVersion, which VerifyAssemblyVersionsExist may already have
            // moved one replacement step.
            ComponentVersion componentVersion = _localRepository.GetComponentVersion(reference.Name,
                                                                                     reference.ResolvedVersion);
            if (componentVersion == null)
                return false;

            // Replacements are followed until a version has none; a missing replacement version
            // returns false like a missing version, and a replacement cycle never ends.
            while (!componentVersion.ReplaceWithVersion.IsNullOrEmpty())
            {
                // Example: 1.0 is replaced by 1.1, and 1.1 by 1.2, which has no replacement.
                // ResolvedVersion ends as 1.2, OriginalVersion stays 1.0, and the dependencies of
                // 1.2 are used.
                reference.ResolvedVersion = componentVersion.ReplaceWithVersion;
                componentVersion = _localRepository.GetComponentVersion(reference.Name,
                                                                        reference.ResolvedVersion);
                if (componentVersion == null)
                    return false;
            }

            foreach (Dependency dependency in componentVersion.Dependencies)
            {
                // Each dependency becomes a non-project reference pinned to the dependency's
                // version. It is appended to any children already present, and the recursive call
                // then builds its subtree depth first.
                var binaryReference = new BinaryReference
                                          {
                                              IsProjectReference = false,
                                              Name = dependency.Name,
                                              OriginalVersion = dependency.Version,
                                              ResolvedVersion = dependency.Version
                                          };
                reference.References.Add(binaryReference);
                AddBinaryReferences(binaryReference);
            }
            return true;
        }

        /// <summary>
        /// Adds one direct reference (IsProjectReference true) for each non-system assembly in the
        /// dependency file, with both versions set to the specified version, which may be empty.
        /// System assemblies never enter the list. The first assembly the repository does not
        /// contain prints a message and returns false, leaving the list partly filled.
        /// </summary>
        private bool VerifyAssembliesExist(ProjectFile dependencyFile, IList<BinaryReference> references)
        {
            foreach (Repository.Reference reference in dependencyFile.References)
            {
                string assemblyName = reference.AssemblyName;
                if (assemblyName.IsSystemAssemblyName()) continue;

                if (!_localRepository.Contains(assemblyName))
                {
                    OutputWriter.WriteLine(OutputVerbosity.Quiet, ResourceDispenser.GetString("RESOLVE_ASSEMBLY_NOT_FOUND"),
                                           assemblyName);
                    return false;
                }
                references.Add(new BinaryReference
                {
                    IsProjectReference = true,
                    Name = assemblyName,
                    OriginalVersion = reference.SpecifiedVersion,
                    ResolvedVersion = reference.SpecifiedVersion
                });
            }
            return true;
        }

        /// <summary>
        /// Only versioned, non-system references are checked, and they are looked up by
        /// OriginalVersion. A version that is not in the repository prints a message and fails. A
        /// version that has a replacement moves ResolvedVersion one step only, and
        /// AddBinaryReferences follows the rest of the chain.
        /// </summary>
        private bool VerifyAssemblyVersionsExist(IEnumerable<BinaryReference> references)
        {
            foreach (BinaryReference reference in references)
            {
                if (reference.Name.IsSystemAssemblyName() || reference.OriginalVersion.IsNullOrEmpty()) continue;

                ComponentVersion componentVersion = _localRepository.GetComponentVersion(reference.Name,
                                                                                         reference.OriginalVersion);
                if (componentVersion == null)
                {
                    OutputWriter.WriteLine(OutputVerbosity.Quiet, ResourceDispenser.GetString("RESOLVE_ASSEMBLY_VERSION_NOT_FOUND"),
                                           reference.Name, reference.OriginalVersion);
                    return false;
                }

                if (!string.IsNullOrEmpty(componentVersion.ReplaceWithVersion))
                {
                    reference.ResolvedVersion = componentVersion.ReplaceWithVersion;
                }
            }
            return true;
        }

        /// <summary>
        /// A single missing dependency file, named as the project file name plus the dependency
        /// extension, causes the files for every project to be regenerated.
        /// </summary>
        private static void VerifyDependencyFilesExist(SolutionFile solutionFile)
        {
            if (solutionFile.CachedProjectFiles.Values
                .Any(projectFile => !File.Exists(projectFile.FileName + FileExtensions.DependencyFile)))
            {
                ExtractDependencyFiles(solutionFile);
            }
        }
    }
}
