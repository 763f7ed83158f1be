/*
 * Unit checks of the version and list helpers and of merging a component's zip from one local
 * repository into another. IsMatchFor, VersionNumberComparer and PositionOf are tested with small
 * literal cases; the zip test sets up a source and a target LocalRepository in a Sample copy and
 * merges twice, first a single version and then the whole component.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Refix.Core;
using Refix.Core.Repository;
using Refix.Core.Structure;
using Xunit;

namespace Refix.Tests.Core
{
    public class RuleTests
    {
        [Fact]
        public void IsMatchForTakesStarAsAnyPart()
        {
            // A trailing star covers all remaining parts, an inner star stands for one part, and
            // without a star every part must be present and equal, so "2.1" does not match
            // 2.1.0.0.
            Assert.True("2.1.0.0".IsMatchFor("2.*"));
            Assert.True("2.1.0.0".IsMatchFor("2.*.0.0"));
            Assert.True("1.0.0.0".IsMatchFor("1.0.0.0"));
            Assert.False("2.1.0.0".IsMatchFor("2.*.1.0"));
            Assert.False("3.0.0.0".IsMatchFor("2.*"));
            Assert.False("2.1.0.0".IsMatchFor("2.1"));
        }

        [Fact]
        public void VersionNumberComparerRanksByNumberAndAShorterVersionBelowALongerOne()
        {
            var comparer = new VersionNumberComparer();
            // Parts compare as numbers, so 2 against 10 ranks 1.2 below 1.10; when one version is
            // a prefix of the other, the shorter ranks lower.
            Assert.True(comparer.Compare("1.2", "1.10") < 0);
            Assert.True(comparer.Compare("1.0", "1.0.1") < 0);
            Assert.True(comparer.Compare("1.0.1", "1.0") > 0);
            Assert.Equal(0, comparer.Compare("1.0.1", "1.0.1"));
        }

        [Fact]
        public void PositionOfMarksTheLastItemEvenWhenAlone()
        {
            var items = new List<string> { "a", "b", "c" };
            Assert.Equal(Position.First, items.PositionOf("a"));
            Assert.Equal(Position.Normal, items.PositionOf("b"));
            Assert.Equal(Position.Last, items.PositionOf("c"));
            // A lone item counts as Last, not First.
            Assert.Equal(Position.Last, new List<string> { "a" }.PositionOf("a"));
        }

        [Fact]
        public void ZipOfAVersionMergesIntoAnotherRepository()
        {
            using (var sample = new Sample())
            {
                var source = new LocalRepository(sample.Path("repository"));
                // A version that is not there gives null instead of a zip.
                Assert.Null(source.GetComponentVersionZipFile("Refix.Test.A", "9.9"));

                var target = new LocalRepository(sample.Path("target"));
                Merge(target, source.GetComponentVersionZipFile("Refix.Test.A", "1.1.0.0"));
                Assert.Equal(new[] { "1.1.0.0" }, target.GetComponent("Refix.Test.A", false).Versions.Select(v => v.Number));
                Assert.True(File.Exists(sample.Path("target", "Refix", "Test", "A", "1.1.0.0", "Refix.Test.A.xml")));

                // A new alternative of a version already there is merged, and the missing versions added.
                var component = source.GetComponent("Refix.Test.A", false);
                component.Versions[1].AlternativeVersions.Add(new AlternativeVersion { Number = "3.*" });
                source.PutComponent(component);
                Merge(target, source.GetComponentVersionZipFile("Refix.Test.A", null));
                var merged = target.GetComponent("Refix.Test.A", false);
                Assert.Equal(3, merged.Versions.Count);
                Assert.Equal(new[] { "2.*", "3.*" }, merged.Versions.Single(v => v.Number == "1.1.0.0").AlternativeVersions.Select(a => a.Number));
                Assert.Equal(2, merged.RemoteRevision);
                Assert.True(File.Exists(sample.Path("target", "Refix", "Test", "A", "2.0.0.0", "Refix.Test.A.xml")));
            }
        }

        private static void Merge(LocalRepository target, byte[] zip)
        {
            // The zip is written as remote.zip inside the target's component folder, which is
            // created first because the target repository starts empty, and then merged as a
            // download.
            var componentPath = PathUtilities.GetComponentPath(target.BaseDirectory, "Refix.Test.A");
            Directory.CreateDirectory(componentPath);
            var zipFile = Path.Combine(componentPath, "remote.zip");
            File.WriteAllBytes(zipFile, zip);
            RepositoryUtilities.MergeZipFile(target.BaseDirectory, componentPath, zipFile, MergeDirection.Download);
        }
    }
}
