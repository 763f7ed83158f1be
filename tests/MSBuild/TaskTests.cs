/*
 * Runs Refix's MSBuild tasks as MSBuild would, setting their properties and then calling Execute,
 * on a Sample copy with a BuildEngine that collects logged errors. Each test checks Execute's
 * result, the files the task writes and the error text. Built is the test output folder, whose
 * real assemblies are copied into the sample where a task needs a binary.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Build.Utilities;
using Refix.MSBuild;
using Refix.Tests.Core;
using Xunit;

namespace Refix.Tests.MSBuild
{
    /// <summary>
    /// The tasks as MSBuild runs them: parameters set, then Execute, on a copy of samples/.
    /// </summary>
    public class TaskTests
    {
        private static readonly string Built = AppDomain.CurrentDomain.BaseDirectory;

        [Fact]
        public void GetTaskSavesTheVersionsIntoTheFolderOrFailsTheBuild()
        {
            using (var sample = new Sample())
            {
                var engine = new BuildEngine();
                // The item spec names the component and its Versions metadata the version to
                // fetch.
                var binary = new TaskItem("Refix.Test.C", new Dictionary<string, string> { { "Versions", "1.0.1.0" } });
                Assert.True(new GetTask { BuildEngine = engine, Folder = sample.Path("out"), Binaries = new[] { binary } }.Execute());
                Assert.True(File.Exists(sample.Path("out", "Refix.Test.A.xml")));

                // The same item is reused with a missing version; the same engine then holds
                // exactly one error, so the first Execute logged none.
                binary.SetMetadata("Versions", "9.9");
                Assert.False(new GetTask { BuildEngine = engine, Folder = sample.Path("out"), Binaries = new[] { binary } }.Execute());
                Assert.Equal(new[] { "Refix get failed." }, engine.Errors);
            }
        }

        [Fact]
        public void PrebuildTaskPointsTheProjectsAtTheResolvedCopies()
        {
            using (var sample = new Sample())
            {
                // A real B assembly is put into the repository so that prebuild has a binary to
                // copy into .refix.
                File.Copy(Path.Combine(Built, "Refix.Test.B.dll"), sample.Path("repository", "Refix", "Test", "B", "1.0.0.0", "Refix.Test.B.dll"));
                // Prebuild copies the resolved assembly into .refix, keeps a .refixbackup of each
                // project, points its HintPath at the copy and writes the binding redirect into
                // app.config.
                Assert.True(new PrebuildTask { BuildEngine = new BuildEngine(), SolutionFile = sample.Path("Sample.sln") }.Execute());
                Assert.True(File.Exists(sample.Path(".refix", "Refix.Test.B.dll")));
                Assert.True(File.Exists(sample.Path("Lib", "Lib.csproj.refixbackup")));
                Assert.Contains(@"<HintPath>..\.refix\Refix.Test.B.dll</HintPath>", sample.Read("Lib", "Lib.csproj"));
                Assert.Contains("<bindingRedirect oldVersion=\"1.0.0.0\" newVersion=\"1.1.0.0\" />", sample.Read("App", "app.config"));

                File.Delete(sample.Path("App", "app.config"));
                // SuppressConfig and SuppressGraph take "true" as text; with them the deleted
                // app.config is not written again.
                Assert.True(new PrebuildTask { BuildEngine = new BuildEngine(), SolutionFile = sample.Path("Sample.sln"), SuppressConfig = "true", SuppressGraph = "true" }.Execute());
                Assert.False(File.Exists(sample.Path("App", "app.config")));

                // Pointing Lib's dependency file at an unknown assembly makes prebuild fail, and
                // the single logged error starts with a fixed line followed by the detail.
                sample.Edit("Lib/Lib.csproj.refix", "\"Refix.Test.C\"", "\"Refix.Test.Z\"");
                var engine = new BuildEngine();
                Assert.False(new PrebuildTask { BuildEngine = engine, SolutionFile = sample.Path("Sample.sln") }.Execute());
                Assert.StartsWith("Refix prebuild failed.\n", engine.Errors[0]);
                Assert.Contains("Assembly Refix.Test.Z is not in the repository.", engine.Errors[0]);
            }
        }

        [Fact]
        public void PostbuildTaskRegistersTheBuiltAssemblies()
        {
            using (var sample = new Sample())
            {
                Directory.CreateDirectory(sample.Path("Core", "bin", "Release"));
                // A one-project solution whose project builds Refix.Core, with its output present
                // only under bin\Release.
                File.WriteAllText(sample.Path("Components.sln"), "Project(\"{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}\") = \"Core\", \"Core\\Core.csproj\", \"{1}\"\nEndProject\n");
                File.WriteAllText(sample.Path("Core", "Core.csproj"), "<Project><PropertyGroup><AssemblyName>Refix.Core</AssemblyName></PropertyGroup></Project>");
                File.Copy(Path.Combine(Built, "Refix.Core.dll"), sample.Path("Core", "bin", "Release", "Refix.Core.dll"));

                var engine = new BuildEngine();
                // The Debug configuration has no output folder, so postbuild fails and says so.
                Assert.False(new PostbuildTask { BuildEngine = engine, SolutionFile = sample.Path("Components.sln"), BuildConfiguration = "Debug" }.Execute());
                Assert.Contains("Refix postbuild failed.\n", engine.Errors[0]);
                Assert.Contains("The output of Refix.Core is not in", engine.Errors[0]);

                Assert.True(new PostbuildTask { BuildEngine = new BuildEngine(), SolutionFile = sample.Path("Components.sln"), BuildConfiguration = "Release" }.Execute());
                // The registered version lists ICSharpCode.SharpZipLib among its dependencies, and
                // the get command can then fetch that version with its assembly.
                Assert.Contains("<Dependency Name=\"ICSharpCode.SharpZipLib\"", sample.Read("repository", "Refix", "Core", "versions.xml"));
                Assert.Equal(0, sample.Run("get", "out", "Refix.Core", "1.0.0.0", "/offline"));
                Assert.True(File.Exists(sample.Path("out", "Refix.Core.dll")));
            }
        }

        [Fact]
        public void VerbosityChangesHowMuchIsWrittenAndRejectsAnUnknownName()
        {
            // The Verbosity setter throws on a name it does not know, before any Execute.
            Assert.Throws<ArgumentException>(() => new GetTask().Verbosity = "Loud");
            using (var sample = new Sample())
            {
                // The tasks write to Console, so Console.Out is redirected into the two buffers
                // and restored in finally, which keeps later tests from writing into them.
                var console = Console.Out;
                var quiet = new StringWriter();
                var verbose = new StringWriter();
                try
                {
                    Console.SetOut(quiet);
                    new PrebuildTask { BuildEngine = new BuildEngine(), SolutionFile = sample.Path("Sample.sln"), Verbosity = "Quiet" }.Execute();
                    Console.SetOut(verbose);
                    new PrebuildTask { BuildEngine = new BuildEngine(), SolutionFile = sample.Path("Sample.sln"), Verbosity = "Verbose" }.Execute();
                }
                finally
                {
                    Console.SetOut(console);
                }
                // Quiet leaves out the summary that Verbose prints, along with each component's
                // from => to line.
                Assert.DoesNotContain("No conflicting versions", quiet.ToString());
                Assert.Contains("No conflicting versions", verbose.ToString());
                Assert.Contains("Refix.Test.A: 1.0.0.0 => 1.1.0.0", verbose.ToString());
            }
        }
    }
}
