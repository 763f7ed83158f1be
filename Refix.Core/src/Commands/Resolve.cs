/*
 * Resolves conflicting assembly versions across a solution's references and records the result in
 * each project's dependency file. Execute loads the solution through SolutionHelper, groups its
 * references by name, and calls TryToResolve, which runs rounds that pick, for each conflicting
 * name, the one referenced version every other referenced version accepts as an alternative, and
 * rebuild the reference tree until nothing changes. On success the dependency files are rewritten
 * with resolved versions and binding redirects; after a first failure the components are refreshed
 * with the Synchronize command and resolution is tried once more. Components named by Upgrade
 * options are then moved to newer versions, each attempt undone if the solution no longer
 * resolves. Execute must run first, since it sets the fields every other method uses.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Refix.Core.IO;
using Refix.Core.Options;
using Refix.Core.Properties;
using Refix.Core.Repository;
using Refix.Core.Structure;
using Component = Refix.Core.Repository.Component;

namespace Refix.Core.Commands
{
    public class Resolve : SingleSolutionCommand
    {
        /// <summary>
        /// Set in Execute and used by the resolution, rewrite and upgrade steps, so none of them
        /// work before Execute has run.
        /// </summary>
        private LocalRepository _localRepository;
        /// <summary>
        /// Loads the solution and, in FixBinaryReferenceAndRecurse, is handed a reference whose
        /// children were cleared after its version changed.
        /// </summary>
        private SolutionHelper _solutionHelper;
        /// <summary>
        /// Assembly names from the Upgrade options, in option order; when there are none, the
        /// upgrade phase is skipped.
        /// </summary>
        private IEnumerable<string> _componentsToUpgrade;
        /// <summary>
        /// Orders and compares version strings for the upgrade search; ResolveProjectVersions
        /// creates its own instance.
        /// </summary>
        private readonly VersionNumberComparer _versionNumberComparer;

        public Resolve()
        {
            _versionNumberComparer = new VersionNumberComparer();
        }

        protected override string HelpText
        {
            get
            {
                return ResourceDispenser.GetString("RESOLVE_HELP");
            }
        }

        public override bool Execute()
        {
            _localRepository = GetLocalRepository();
            // Stored on the repository so the synchronization step can skip remote look-ups when
            // Offline was given.
            _localRepository.Offline = Options.Options.Any(o => o is Offline);
            _solutionHelper = new SolutionHelper(_localRepository);
            
            _componentsToUpgrade = Options.Options
                .Where(o => o is Upgrade)
                .ToList()
                .ConvertAll(u => ((Upgrade) u).AssemblyName);
            
            // The SolutionFile supplies the cached project files rewritten on success; the
            // Solution holds the reference tree that resolution changes.
            var solutionFile = new SolutionFile(FileName);
            var solution = _solutionHelper.GetSolution(FileName);
            if (solution == null)
            {
                return false;
            }
            // GetComponents returns a deferred query, so every later enumeration of components
            // groups the solution's references again and builds new ReferenceVersion objects.
            var components = GetComponents(solution);

            ReportAnalysis(components, ResourceDispenser.GetString("RESOLVE_INITIAL_ANALYSIS"));

            // Success means every component has exactly one version and the dependency files have
            // already been rewritten.
            var success = TryToResolveTwiceWithSyncIfNecessary(solution, components, solutionFile);

            // Upgrades run only after a successful resolution, so each attempt starts from a
            // resolved tree it can roll back to.
            if (success && _componentsToUpgrade.Count() > 0)
            {
                foreach (var componentToUpgrade in _componentsToUpgrade)
                {
                    WriteUpgradeHeader(componentToUpgrade);
                 
                    var improved = true;
                    // Repeats while the last pass moved the component to a newer version. Example:
                    // if 1.0 lists an alternative matched by 1.1, and 1.1 one matched by 1.2, the
                    // first pass reaches 1.1, the second 1.2, and a third with nothing newer ends
                    // the loop.
                    while (improved)
                    {
                        improved = false;

                        // The first entry of the group stands for the whole component. This relies
                        // on the solution having resolved to one version per component; a name that
                        // is not among the components has nothing to upgrade.
                        var group = components.FirstOrDefault(c => c.Key == componentToUpgrade);
                        if (group == null) break;
                        var reference = group.First();
                        var oldReferenceVersion = reference.Version;
                        
                        // A name missing from the store leaves the version unchanged, which ends
                        // the loop.
                        var component = _localRepository.GetComponent(componentToUpgrade);
                        if (component != null)
                        {
                            // Ascending order means a successful attempt raises reference.Version,
                            // so later candidates are compared against the new, higher version.
                            var orderedVersions = component.Versions.OrderBy(v => v.Number, _versionNumberComparer);
                            // thisVersion stays fixed for the whole pass and its alternatives
                            // decide which newer versions are tried; First throws if the store has
                            // no version with the reference's number.
                            var thisVersion = component.Versions.First(v => v.Number == reference.Version);
                            
                            foreach (var version in orderedVersions)
                            {
                                // Only versions newer than the current one are tried, and a
                                // version matching several alternatives is attempted once per
                                // match.
                                if (_versionNumberComparer.Compare(reference.Version, version.Number) < 0)
                                {
                                    foreach (var alternativeVersion in thisVersion.AlternativeVersions)
                                    {
                                        if (version.Number.IsMatchFor(alternativeVersion.Number))
                                        {
                                            WriteUpgradeVersionAttempt(componentToUpgrade, version, thisVersion);
                                            // A successful attempt leaves the files as
                                            // TryToResolve wrote them for that version; a failed
                                            // one restores the tree and writes nothing.
                                            TryUpgrade(solution, components, solutionFile, componentToUpgrade, reference, version);
                                        }
                                    }
                                }
                            }
                        }

                        // The version differs here only when at least one TryUpgrade call in this
                        // pass succeeded.
                        if (reference.Version != oldReferenceVersion)
                        {
                            WriteUpgradedVersion(componentToUpgrade, reference, oldReferenceVersion);
                            improved = true;
                        }
                    }
                }
            }

            if (success)
            {
                return true;
            }

            // Reached only after both resolution attempts have failed.
            WriteConflictingVersionsIfVerbose(components);

            OutputWriter.WriteLine(ResourceDispenser.GetString("RESOLVE_CONFLICTING_VERSIONS"));
            
            // With the Graph option the reference tree is drawn to show where conflicts remain.
            if (Options.Options.Any(o => o is Graph))
            {
                new ConsoleResolutionVisualizationStructureVisitor {
                    ResolvedComponents = components,
                    IsPlain = Options.Options.Any(o => o is Plain)
                }.Visit(solution);
            }

            return false;
        }

        /// <summary>
        /// Sets one component to a given version and resolves the rest of the solution around it,
        /// keeping the change only if resolution succeeds.
        /// </summary>
        private void TryUpgrade(Solution solution, IEnumerable<IGrouping<string, ReferenceVersion>> components, SolutionFile solutionFile, string componentToUpgrade, ReferenceVersion reference, ComponentVersion version)
        {
            var oldVersion = reference.Version;
            // Snapshots each reference of the solution with its resolved version and a copy of its
            // child list, so a failed attempt can be undone.
            var saved = solution.ToList().ConvertAll(r => new { Reference = r, r.ResolvedVersion, References = r.References.ToList() });
            reference.Version = version.Number;
            // Only project-level references with that name are set directly; references deeper in
            // the tree must be brought in line by the resolution rounds, or the attempt fails.
            solution.Projects
                .ForEach(p=>p.References.Where(r=>r.Name == componentToUpgrade)
                .ForEach(r => r.ResolvedVersion = version.Number));
            var result = TryToResolve(solution, solutionFile, components);
            
            // On failure the grouped reference goes back to the old version and every reference in
            // the tree to the version and dependencies it had, leaving the solution as it was before
            // the attempt.
            if (!result)
            {
                reference.Version = oldVersion;
                saved.ForEach(s => { s.Reference.ResolvedVersion = s.ResolvedVersion; s.Reference.References.Clear(); s.Reference.References.AddRange(s.References); });
            }
        }

        /// <summary>
        /// Written without a verbosity argument, unlike the attempt and header messages, which are
        /// verbose-only.
        /// </summary>
        private static void WriteUpgradedVersion(string componentToUpgrade, ReferenceVersion reference, string oldReferenceVersion)
        {
            using (OutputWriter.Highlight(ConsoleColor.White))
            {
                OutputWriter.WriteLine(ResourceDispenser.GetString("RESOLVE_UPGRADE_UPGRADED"), componentToUpgrade, oldReferenceVersion, reference.Version);
            }
        }

        private static void WriteUpgradeVersionAttempt(string componentToUpgrade, ComponentVersion version, ComponentVersion thisVersion)
        {
            using (OutputWriter.Highlight(ConsoleColor.White))
            {
                OutputWriter.WriteLine(OutputVerbosity.Verbose, ResourceDispenser.GetString("RESOLVE_UPGRADE_TRYING_VERSION"), componentToUpgrade, thisVersion.Number, version.Number);
            }
        }

        private static void WriteUpgradeHeader(string componentToUpgrade)
        {
            using (OutputWriter.Highlight(ConsoleColor.White))
            {
                var heading = string.Format(ResourceDispenser.GetString("RESOLVE_UPGRADE_ATTEMPTING"), componentToUpgrade);
                OutputWriter.WriteLine(OutputVerbosity.Verbose, heading);
                // Underlines the heading with '=' characters of the same length.
                OutputWriter.WriteLine(OutputVerbosity.Verbose, new string('=', heading.Length));
            }
        }

        /// <summary>
        /// Resolves once; if that fails, refreshes components with the Synchronize command and
        /// resolves a second and final time.
        /// </summary>
        private bool TryToResolveTwiceWithSyncIfNecessary(Solution solution, IEnumerable<IGrouping<string, ReferenceVersion>> components, SolutionFile solutionFile)
        {
            if (TryToResolve(solution, solutionFile, components))
            {
                return true;
            }

            //If the package cache contains stale data, the resolution will fail.  
            //We'll attempt to use the sync command again in case that was the issue,
            //then try once more to resolve the solution.
            var synchronize = new Synchronize();
            // The nested command gets its own option set, and only Verbose and Quiet are carried
            // over so its output matches this command's.
            synchronize.Options = new CommandWithOptions(synchronize);
            
            if (this.Options.Options.Any(o => o is Verbose))
            {
                synchronize.Options.Options.Add(new Verbose());
            }

            if (this.Options.Options.Any(o => o is Quiet))
            {
                synchronize.Options.Options.Add(new Quiet());
            }
            
            // Only components that still conflict or have a blank first version are synchronized,
            // and none when the Offline option forbids remote look-ups. Each run reuses the same
            // command with its arguments replaced by that single component name.
            foreach (var c in components.Where(c => !_localRepository.Offline && (c.Select(v=>v.Version).Distinct().Count() > 1 || String.IsNullOrEmpty(c.Select(v=>v.Version).First()))))
            {
                synchronize.Options.Arguments.Clear();
                synchronize.Options.Arguments.Add(c.Key);
                synchronize.Execute();
            }

            return TryToResolve(solution, solutionFile, components);
        }

        /// <summary>
        /// Succeeds only when every component has exactly one distinct version. Unlike the round
        /// loop, this check counts an empty version: a group with 1.0 and an empty version ends the
        /// rounds but fails here, while a group whose versions are all empty passes.
        /// </summary>
        private bool TryToResolve(Solution solution, SolutionFile solutionFile, IEnumerable<IGrouping<string, ReferenceVersion>> components)
        {
            // The ref only updates this method's copy, so the check below uses the last round's
            // regrouping and the caller's variable is untouched.
            var rounds = ResolveConflictingVersions(solution, ref components);

            if (components.All(g => g.Select(v => v.Version).Distinct().Count() == 1))
            {
                // Files are written on every successful call, including each successful upgrade
                // attempt.
                WriteSuccessfullyResolvedVersions(solutionFile, solution, rounds);
                if (Options.Options.Any(o => o is Graph))
                {
                    OutputWriter.WriteLine();
                    new ConsoleResolutionVisualizationStructureVisitor { ResolvedComponents = components, IsPlain = Options.Options.Any(o => o is Plain) }.Visit(solution);
                }

                return true;
            }

            return false;
        }

        private static void WriteConflictingVersionsIfVerbose(IEnumerable<IGrouping<string, ReferenceVersion>> components)
        {
            if (OutputWriter.Verbosity == OutputVerbosity.Verbose)
            {
                // Lists each still-conflicting component with every version entry it has,
                // duplicates included.
                foreach (var conflictingComponents in components.Where(c => c.Select(v => v.Version).Distinct().Count() > 1))
                {
                    OutputWriter.WriteLine(ResourceDispenser.GetString("RESOLVE_COMPONENT_WITH_CONFLICT"), conflictingComponents.Key);
                    foreach (var version in conflictingComponents)
                    {
                        OutputWriter.WriteLine(ResourceDispenser.GetString("RESOLVE_VERSION"), version.Version);
                    }
                }
            }
        }

        private void WriteSuccessfullyResolvedVersions(SolutionFile solutionFile, Solution solution, int rounds)
        {
            // The singular word is used only when rounds is exactly 1; zero rounds, meaning
            // nothing conflicted, takes the plural.
            OutputWriter.WriteLine(ResourceDispenser.GetString("RESOLVE_NO_CONFLICTING_VERSIONS"), rounds, rounds == 1 ? ResourceDispenser.GetString("RESOLVE_ROUND") : ResourceDispenser.GetString("RESOLVE_ROUNDS"));
            var versions = new List<BinaryReference>();
            // Collects every reference at any depth whose resolved version differs from its
            // original; these mappings drive the file rewrites.
            AddModifiedVersions(versions, solution.Projects.SelectMany(p => p.References));
            foreach (var version in versions)
            {
                OutputWriter.WriteLine(OutputVerbosity.Verbose, ResourceDispenser.GetString("RESOLVE_MAPPING_APPLIED"), version.Name, version.OriginalVersion, version.ResolvedVersion);
            }

            // Every cached project file is rewritten, whether or not its references changed.
            foreach (var projectFile in solutionFile.CachedProjectFiles.Values)
            {
                RewriteProjectFile(versions, projectFile);
            }
        }

        /// <summary>
        /// Runs rounds until each component has one distinct non-empty version or a round changes
        /// nothing, and returns the count of rounds, zero when nothing conflicted. A group whose
        /// versions are all empty counts zero here, so it keeps the loop going until a round fixes
        /// nothing.
        /// </summary>
        private int ResolveConflictingVersions(Solution solution, ref IEnumerable<IGrouping<string, ReferenceVersion>> components)
        {
            // Starts at 1 so the first round can run; afterwards it holds how many references the
            // last round changed.
            var fixCount = 1;
            var rounds = 0;
            
            while (!components.All(g=>g.Select(v => v.Version).Where(n => !n.IsNullOrEmpty()).Distinct().Count() == 1) && fixCount > 0)
            {
                rounds++;
                fixCount = 0;

                var projects = ResolveProjectVersions(components);

                // A component is settled this round only when its candidate entries reduce to one
                // version under ReferenceVersionComparer; with none or several it is left for a
                // later round.
                var unambiguousVersionMap = projects
                    .Where(v => v.Value.Where(r => r.IsCandidate).Distinct(new ReferenceVersionComparer()).Count() == 1)
                    .ToDictionary(p => p.Key, p => p.Value.Where(r => r.IsCandidate).First().Version);

                if (unambiguousVersionMap.Count > 0)
                {
                    // Applies the map to references at every depth and counts the changes.
                    fixCount += solution.Projects.SelectMany(p => p.References).Sum(r =>FixBinaryReferenceAndRecurse(unambiguousVersionMap, r));
                }

                // Regroups from the changed tree, since changed references may have brought in
                // different child references.
                components = GetComponents(solution);
                
                ReportAnalysis(
                    components, 
                    String.Format(CultureInfo.InvariantCulture, ResourceDispenser.GetString("RESOLVE_ANALYSIS_HEADER"), rounds));
            }

            return rounds;
        }

        private void RewriteProjectFile(IEnumerable<BinaryReference> versions, ProjectFile projectFile)
        {
            var xmlFile = projectFile.GetDependencyFile();
            // The redirects of an earlier resolution are dropped; only the current one's are written.
            xmlFile.AssemblyBindingRedirects.Clear();

            foreach (var reference in xmlFile.References)
            {
                // Each reference starts from the version its project specifies, so a mapping that
                // no longer applies undoes an earlier rewrite.
                reference.ResolvedVersion = reference.SpecifiedVersion;
                // A mapping applies only when its original version equals the specified one;
                // SingleOrDefault expects at most one such mapping per name and version.
                var version = versions.SingleOrDefault(v => v.Name == reference.AssemblyName && v.OriginalVersion == reference.SpecifiedVersion);
                if (version != null && version.ResolvedVersion != null)
                {
                    reference.ResolvedVersion = version.ResolvedVersion;
                }

                // Redirects come from the dependency tree of the version the reference now
                // resolves to; a version missing from the store adds none.
                var target = _localRepository.GetComponentVersion(reference.AssemblyName, reference.ResolvedVersion);
                if (target != null)
                {
                    AddAssemblyBindings(versions, xmlFile, target.Dependencies);
                }
            }

            xmlFile.FileName = projectFile.FileName;
            xmlFile.WriteDependencyFile();
        }

        private void AddAssemblyBindings(IEnumerable<BinaryReference> versions, ProjectFile projectFile, IEnumerable<Dependency> dependencies)
        {
            foreach (var dependency in dependencies)
            {
                // Only a dependency whose declared version was remapped gets a redirect. Example:
                // dependency Foo 1.0 with a mapping Foo 1.0 to 1.2 yields a redirect from 1.0 to
                // 1.2; Foo 1.1 with the same mapping yields none.
                var version = versions.SingleOrDefault(v => v.Name == dependency.Name && v.OriginalVersion == dependency.Version);
                // The store is looked up by the dependency's own version, the original one of a
                // changed version, so the redirect carries the culture and public key of the
                // version being redirected from. A missing entry there would throw on target.
                var target = _localRepository.GetComponentVersion(dependency.Name, dependency.Version);
                // At most one redirect is added per assembly name, and the first one wins. The
                // recursion continues regardless, through changed and unchanged dependencies
                // alike, so transitive dependencies still get redirects.
                if (version != null && !projectFile.AssemblyBindingRedirects.Any(r => r.AssemblyName == version.Name))
                {
                    var reference = new Reference
                                        {
                                            AssemblyName = version.Name,
                                            Culture = target.Culture,
                                            PublicKeyToken = target.PublicKey,
                                            SpecifiedVersion = version.OriginalVersion,
                                            ResolvedVersion = version.ResolvedVersion
                                        };
                    projectFile.AssemblyBindingRedirects.Add(reference);
                }
                if (target != null)
                {
                    AddAssemblyBindings(versions, projectFile, target.Dependencies);
                }
            }
        }

        /// <summary>
        /// Walks the whole reference tree depth first; a changed reference is added once,
        /// duplicates judged by BinaryReferenceComparer, and the first one found is kept.
        /// </summary>
        private static void AddModifiedVersions(ICollection<BinaryReference> versions, IEnumerable<BinaryReference> binaryReferences)
        {
            foreach (var reference in binaryReferences)
            {
                if (reference.OriginalVersion != reference.ResolvedVersion && !versions.Contains(reference, new BinaryReferenceComparer()))
                {
                    versions.Add(reference);
                }

                // Children are walked even when their parent was unchanged, since a change can sit
                // at any depth.
                AddModifiedVersions(versions, reference.References);
            }
        }

        /// <summary>
        /// Sets each reference named in versionMap to its mapped version and returns how many
        /// references changed, nested ones included.
        /// </summary>
        private int FixBinaryReferenceAndRecurse(Dictionary<string, string> versionMap, BinaryReference binaryReference)
        {
            var fixCount = 0;

            if (versionMap.ContainsKey(binaryReference.Name) && binaryReference.ResolvedVersion != versionMap[binaryReference.Name])
            {
                fixCount++;
                binaryReference.ResolvedVersion = versionMap[binaryReference.Name];
                // The old children belong to the previous version, so they are cleared before
                // SolutionHelper is called on the reference; the recursion below then visits the
                // new children, which can be fixed in the same pass.
                binaryReference.References.Clear();
                _solutionHelper.AddBinaryReferences(binaryReference);
            }

            binaryReference.References.ForEach(r => fixCount += FixBinaryReferenceAndRecurse(versionMap, r));
            return fixCount;
        }

        /// <summary>
        /// Each group element is a new ReferenceVersion carrying a reference's resolved version;
        /// Distinct runs first, so equal references count once. The query is deferred, so values
        /// set on these objects do not carry over to a later enumeration.
        /// </summary>
        private static IEnumerable<IGrouping<string, ReferenceVersion>> GetComponents(IEnumerable<BinaryReference> solution)
        {
            return solution
                .Distinct()
                .GroupBy(
                    r => r.Name, 
                    r => new ReferenceVersion { Version = r.ResolvedVersion });
        }

        /// <summary>
        /// Returns the components that still need work, each with a copied list of its version
        /// entries flagged as candidates or not, so the flags never touch the caller's groups.
        /// </summary>
        private IEnumerable<KeyValuePair<string, List<ReferenceVersion>>> ResolveProjectVersions(IEnumerable<IGrouping<string, ReferenceVersion>> components)
        {
            // Kept are names with more than one entry, even when all agree, and non-system names
            // whose first entry has no version; system assemblies without a version are left
            // alone.
            var unresolved = components
                .ToDictionary(
                    g => g.Key, 
                    g => g.Select(r => new ReferenceVersion { Version = r.Version, IsCandidate = false }).ToList())
                .Where(d => d.Value.Count > 1 || (!d.Key.IsSystemAssemblyName() && d.Value[0].Version.IsNullOrEmpty()))
                .ToList();

            var versionNumberComparer = new VersionNumberComparer();

            foreach (var unresolvedComponent in unresolved)
            {
                var component = _localRepository.GetComponent(unresolvedComponent.Key);

                // References with no version at all are pinned to the highest version in the local
                // store and marked as candidates. The later loop recomputes IsCandidate; the entries
                // then all agree, so the flag stays true. The component is assumed present in the
                // store with at least one version, or this throws.
                if (unresolvedComponent.Value.All(v => v.Version.IsNullOrEmpty()))
                {
                    var lastVersion = component.Versions.OrderBy(v => v.Number, versionNumberComparer).Last().Number;
                    unresolvedComponent.Value.ForEach(v => { v.Version = lastVersion; v.IsCandidate = true; });
                } 

                foreach (var version in unresolvedComponent.Value)
                {
                    // SingleOrDefault expects at most one store version per number; an entry whose
                    // version is not in the store can only accept entries of the same version.
                    var matchingVersions = unresolvedComponent.Value
                        .Select(v => new
                                         {
                                             referenced = v,
                                             componentVersion = component.Versions.Where(d => d.Number == v.Version).SingleOrDefault()
                                         });

                    // An entry is a candidate when every entry either has the same version or has
                    // a store version listing an alternative it matches. Example: entries 1.0 and
                    // 1.1 where 1.0 lists an alternative matched by 1.1 make 1.1 a candidate; 1.0
                    // is one only if 1.1 lists an alternative matched by 1.0.
                    version.IsCandidate = matchingVersions
                        .Select(a => a.referenced.Version == version.Version ||
                            (a.componentVersion != null && a.componentVersion.AlternativeVersions.Any(c => version.Version.IsMatchFor(c.Number))))
                        .All(matched => matched);
                }
            }

            return unresolved;
        }

        /// <summary>
        /// Verbose only: prints the title underlined, then components with several distinct
        /// versions and their count, then components whose only version is empty.
        /// </summary>
        private static void ReportAnalysis(IEnumerable<IGrouping<string, ReferenceVersion>> components, string title)
        {
            if (OutputWriter.Verbosity == OutputVerbosity.Verbose)
            {
                OutputWriter.WriteLine(title);
                OutputWriter.WriteLine(String.Empty.PadRight(title.Length, '='));

                foreach (var conflictingVersion in components.Where(c => c.Select(v => v.Version).Distinct().Count() > 1))
                {
                    OutputWriter.WriteLine(ResourceDispenser.GetString("RESOLVE_COMPONENT_VERSION_COUNT"), conflictingVersion.Key, conflictingVersion.Select(v => v.Version).Distinct().Count());
                }

                foreach (var componentWithNoVersion in components.Where(c => c.Select(v => v.Version).Distinct().Count() == 1 && c.Select(v => v.Version).First().IsNullOrEmpty()))
                {
                    OutputWriter.WriteLine(ResourceDispenser.GetString("RESOLVE_COMPONENT_NO_VERSION"), componentWithNoVersion.Key);
                }
            }
        }
    }
}
