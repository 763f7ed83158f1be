/*
 * Drives refix end to end through Program.Main on a throwaway copy of the sample solution and
 * repository, checking exit codes, the captured output and the dependency files each command
 * writes. Each test opens a Sample, which makes that copy the current folder and routes
 * OutputWriter into a buffer, then runs commands and edits sample files between runs to set up the
 * next case. Because the current folder and OutputWriter are shared by the whole process, the
 * assembly attribute turns off parallel test runs so two Samples never overlap.
 */
using System.IO;
using System.Linq;
using Refix.Core.Repository;
using Refix.Test.C;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Refix.Tests.Core
{
    /// <summary>
    /// Each command as refix runs it, on a copy of samples/.
    /// </summary>
    public class CommandTests
    {
        /// <summary>
        /// Help is chosen both when no command is given and when the first argument names no
        /// command, and in both cases it still exits with 0; "help resolve" shows the help of that
        /// one command instead of the list.
        /// </summary>
        [Fact]
        public void HelpListsTheCommandsAndShowsTheHelpOfOne()
        {
            using (var sample = new Sample())
            {
                // Output is replaced on every Run, so each Contains below checks only the text of
                // the command just run.
                Assert.Equal(0, sample.Run());
                Assert.Contains("synchronize Name", sample.Output);
                Assert.Equal(0, sample.Run("nosuchcommand"));
                Assert.Contains("Usage: refix <command>", sample.Output);
                Assert.Equal(0, sample.Run("help", "resolve"));
                Assert.Contains("Usage: refix resolve", sample.Output);
            }
        }

        [Fact]
        public void ResolveSettlesConflictsThroughAlternativesAndWritesDependencyFiles()
        {
            using (var sample = new Sample())
            {
                // In each graph line the pair in brackets shows the version a project asks for and
                // the one it resolves to, and an empty left side means no version was given.
                Assert.Equal(0, sample.Run("resolve", "/graph", "/plain"));
                Assert.Contains("No conflicting versions remain after 1 round.", sample.Output);
                Assert.Contains("|  |  |  \\--Refix.Test.A (1.0.0.0 => 1.1.0.0)", sample.Output);
                // App's unversioned B has the dependencies of the version it is given.
                Assert.Contains("|  \\--Refix.Test.B ( => 1.0.0.0)" + System.Environment.NewLine + "|     \\--Refix.Test.A (1.0.0.0 => 1.1.0.0)", sample.Output);
                // The .refix file beside each project is the dependency file that resolve writes;
                // its Reference and BindingRedirect entries are checked as text.
                var app = sample.Read("App", "App.csproj.refix");
                // B, unversioned in App, takes the highest version in use; C 1.0.0.0 is replaced.
                Assert.Contains("<Reference AssemblyName=\"Refix.Test.B\" ResolvedVersion=\"1.0.0.0\" />", app);
                Assert.Contains("<BindingRedirect AssemblyName=\"Refix.Test.A\" SpecifiedVersion=\"1.0.0.0\" ResolvedVersion=\"1.1.0.0\"", app);
                Assert.Contains("AssemblyName=\"Refix.Test.C\" SpecifiedVersion=\"1.0.0.0\" ResolvedVersion=\"1.0.1.0\"", sample.Read("Lib", "Lib.csproj.refix"));

                // Lib reaching A only through C (changed) and B (unchanged) still gets A's redirect.
                sample.Edit("Lib/Lib.csproj", "Refix.Test.B, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", "System.Xml");
                // Deleting Lib's dependency file means the next resolve must write it anew, so the
                // redirect checked below comes from this run and not from the first one.
                sample.Edit("App/App.csproj", "<Reference Include=\"Refix.Test.B\" />", "");
                File.Delete(sample.Path("Lib", "Lib.csproj.refix"));
                Assert.Equal(0, sample.Run("resolve", "/offline"));
                Assert.Contains("<BindingRedirect AssemblyName=\"Refix.Test.A\" SpecifiedVersion=\"1.0.0.0\" ResolvedVersion=\"1.1.0.0\"", sample.Read("Lib", "Lib.csproj.refix"));
            }
        }

        [Fact]
        public void ResolvePinsAComponentThatNoProjectGivesAVersionToTheHighestInTheRepository()
        {
            using (var sample = new Sample())
            {
                sample.Edit("Lib/Lib.csproj", "Refix.Test.B, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", "Refix.Test.B");
                sample.Edit("Lib/Lib.csproj", "<Reference Include=\"Refix.Test.C, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null\" />", "");
                Assert.Equal(0, sample.Run("resolve", "/offline"));
                Assert.Contains("<Reference AssemblyName=\"Refix.Test.B\" ResolvedVersion=\"1.0.0.0\" />", sample.Read("App", "App.csproj.refix"));
                Assert.Contains("<Reference AssemblyName=\"Refix.Test.B\" ResolvedVersion=\"1.0.0.0\" />", sample.Read("Lib", "Lib.csproj.refix"));
            }
        }

        [Fact]
        public void ResolveUpgradesToANewerCompatibleVersion()
        {
            using (var sample = new Sample())
            {
                Assert.Equal(0, sample.Run("resolve", "/upgrade:Refix.Test.A", "/offline"));
                Assert.Contains("Upgraded Refix.Test.A from 1.1.0.0 to 2.0.0.0.", sample.Output);
                var app = sample.Read("App", "App.csproj.refix");
                Assert.Contains("SpecifiedVersion=\"1.1.0.0\" ResolvedVersion=\"2.0.0.0\"", app);
                // The redirect follows the upgrade, not the resolution before it.
                Assert.Contains("<BindingRedirect AssemblyName=\"Refix.Test.A\" SpecifiedVersion=\"1.0.0.0\" ResolvedVersion=\"2.0.0.0\"", app);
                // A component that the solution does not use has nothing to upgrade.
                Assert.Equal(0, sample.Run("resolve", "/upgrade:Refix.Test.Z", "/offline"));
            }
        }

        [Fact]
        public void ResolveUpgradeTriesTheNextVersionOnTheSolutionAsItWasBeforeAFailedOne()
        {
            using (var sample = new Sample())
            {
                // B 2.0.0.0 needs A 2.0.0.0, which A 1.1.0.0 no longer allows; B 2.1.0.0 needs nothing.
                sample.Edit("repository/Refix/Test/A/versions.xml", "<AlternativeVersions><AlternativeVersion Number=\"2.*\" /></AlternativeVersions>", "");
                var repository = new LocalRepository(sample.Path("repository"));
                var component = repository.GetComponent("Refix.Test.B", false);
                component.Versions[0].Dependencies.Clear();
                component.Versions[0].AlternativeVersions.Add(new AlternativeVersion { Number = "2.*" });
                component.Versions.Add(new ComponentVersion { Number = "2.0.0.0", Dependencies = { new Dependency { Name = "Refix.Test.A", Version = "2.0.0.0" } } });
                component.Versions.Add(new ComponentVersion { Number = "2.1.0.0" });
                repository.PutComponent(component);

                Assert.Equal(0, sample.Run("resolve", "/upgrade:Refix.Test.B", "/offline"));
                Assert.Contains("Upgraded Refix.Test.B from 1.0.0.0 to 2.1.0.0.", sample.Output);
            }
        }

        [Fact]
        public void ResolveFailsOnAConflictItCannotSettle()
        {
            using (var sample = new Sample())
            {
                // Removing A's 1.1.* alternative leaves the A conflict with nothing to settle it,
                // so resolve exits with 1 and the graph marks the unresolved version with ????.
                sample.Edit("repository/Refix/Test/A/versions.xml", "<AlternativeVersion Number=\"1.1.*\" />", "");
                Assert.Equal(1, sample.Run("resolve", "Sample.sln", "/offline", "/graph", "/plain"));
                Assert.Contains("The conflicting versions could not be resolved.", sample.Output);
                Assert.Contains("Refix.Test.A (1.1.0.0 => ????)", sample.Output);
                // The failure text in this offline run carries no remote URL.
                Assert.DoesNotContain("http://", sample.Output);
            }
        }

        [Fact]
        public void ResolveReportsAnAssemblyOrVersionMissingFromTheRepository()
        {
            using (var sample = new Sample())
            {
                sample.Edit("App/App.csproj", "Refix.Test.A, Version=1.1.0.0", "Refix.Test.A, Version=3.0.0.0");
                Assert.Equal(1, sample.Run("resolve", "/offline"));
                Assert.Contains("Version 3.0.0.0 of Refix.Test.A is not in the repository.", sample.Output);
                File.Delete(sample.Path("App", "App.csproj.refix"));
                sample.Edit("App/App.csproj", "Refix.Test.A, Version=3.0.0.0", "Refix.Test.Z, Version=1.0.0.0");
                Assert.Equal(1, sample.Run("resolve", "/offline"));
                Assert.Contains("Assembly Refix.Test.Z is not in the repository.", sample.Output);

                // A replacement version that is not there fails it too.
                File.Delete(sample.Path("App", "App.csproj.refix"));
                sample.Edit("App/App.csproj", "Refix.Test.Z", "Refix.Test.A");
                sample.Edit("repository/Refix/Test/C/versions.xml", "Number=\"1.0.1.0\"", "Number=\"1.0.1.0\" ReplaceWithVersion=\"1.0.2.0\"");
                Assert.Equal(1, sample.Run("resolve", "/offline"));
            }
        }

        [Fact]
        public void FindDrawsTheProjectsThatUseAVersion()
        {
            using (var sample = new Sample())
            {
                Assert.Equal(0, sample.Run("find", "Refix.Test.C", "1.0.0.0", "/plain"));
                Assert.Contains("\\--Lib.csproj", sample.Output);
                Assert.DoesNotContain("App.csproj", sample.Output);
                Assert.Equal(0, sample.Run("find", "Sample.sln", "Refix.Test.C", "1.0.0.0", "/all", "/plain"));
                Assert.Contains("+--App.csproj", sample.Output);
                Assert.Equal(1, sample.Run("find", "Refix.Test.C"));
                Assert.Contains("Wrong number of arguments.", sample.Output);
            }
        }

        [Fact]
        public void GetCopiesAVersionAndItsDependencies()
        {
            using (var sample = new Sample())
            {
                Assert.Equal(0, sample.Run("get", "out", "Refix.Test.C", "1.0.1.0"));
                Assert.Equal(new[] { "Refix.Test.A.xml", "Refix.Test.B.xml", "Refix.Test.C.xml" },
                             Directory.GetFiles(sample.Path("out")).Select(Path.GetFileName).OrderBy(f => f));
                // With two arguments the name and version are read without a folder, so the
                // failure reported is the missing version 9.9, while a lone name only gets the
                // usage text.
                Assert.Equal(1, sample.Run("get", "Refix.Test.C", "9.9", "/offline"));
                Assert.Contains("Version 9.9 of Refix.Test.C is not in the repository.", sample.Output);
                Assert.Equal(1, sample.Run("get", "Refix.Test.C"));
                Assert.Contains("Usage: refix get", sample.Output);
            }
        }

        [Fact]
        public void FixDeletesBackupsAndWithAllTheDependencyFiles()
        {
            using (var sample = new Sample())
            {
                // Resolve runs first so that a .refix dependency file exists for fix to keep or
                // remove.
                Assert.Equal(0, sample.Run("resolve"));
                File.WriteAllText(sample.Path("App", "App.csproj.refixbackup"), "");
                Directory.CreateDirectory(sample.Path(".refix"));
                // Plain fix deletes the .refixbackup file but keeps the dependency file; /all also
                // deletes the dependency file and the .refix folder.
                Assert.Equal(0, sample.Run("fix"));
                Assert.False(File.Exists(sample.Path("App", "App.csproj.refixbackup")));
                Assert.True(File.Exists(sample.Path("App", "App.csproj.refix")));
                Assert.Equal(0, sample.Run("fix", "/all"));
                Assert.False(File.Exists(sample.Path("App", "App.csproj.refix")));
                Assert.False(Directory.Exists(sample.Path(".refix")));
            }
        }

        [Fact]
        public void SynchronizeSaysWhenTheRemoteRepositoryCannotBeReached()
        {
            using (var sample = new Sample())
            {
                // Without /offline, synchronize contacts the remote repository, which nothing
                // answers during the test, so it exits with 1 and the message names the address it
                // tried.
                Assert.Equal(1, sample.Run("synchronize", "Refix.Test.A"));
                Assert.Contains("The remote repository cannot be reached: http://127.0.0.1:18431/GetRevision.aspx/Refix.Test.A", sample.Output);
            }
        }

        [Fact]
        public void TestClassCReportsItsVersionThenBsAndAs()
        {
            // The expected string lists C, then B, then A, each at version 1.0.0.0.
            Assert.Equal("C(1.0.0.0),B(1.0.0.0),A(1.0.0.0)", new TestClassC().Test());
        }
    }
}
