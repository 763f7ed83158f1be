/*
 * Drives the repository web app end to end over HTTP, against the three servers that the Servers
 * fixture starts once and xUnit shares across every test in the class. Tests send raw requests
 * through Servers.Request and check the status codes, content types, redirect locations and page
 * text. Some tests instead run the refix client in a Sample copy against Main and read the local
 * and server repositories directly with LocalRepository. Entries lists the names in a zip, Link
 * cuts a moderation action address out of a page row, and NewVersionZip builds an upload body.
 * Because the servers are shared, uploads and synchronizations in one test change the repositories
 * that the other tests see.
 */
using System.IO;
using System.Linq;
using System.Text;
using ICSharpCode.SharpZipLib.Zip;
using Refix.Core;
using Refix.Core.Repository;
using Refix.Tests.Core;
using Xunit;

namespace Refix.Tests.Repository
{
    /// <summary>
    /// The web app's jobs, over HTTP as curl and refix use them.
    /// </summary>
    public class ServerTests : IClassFixture<Servers>
    {
        /// <summary>
        /// Given by xUnit through IClassFixture; one instance serves the whole class and is
        /// disposed after its last test.
        /// </summary>
        private readonly Servers _servers;

        public ServerTests(Servers servers)
        {
            _servers = servers;
        }

        [Fact]
        public void PagesBrowseTheRepositoryAndSummarizeIt()
        {
            // The root address and Home.aspx both list the top folder, linking to it by its
            // '~'-joined path.
            Assert.Contains("href=\"/Home.aspx/Index/Refix\">Refix</a>", Servers.Request("GET", Servers.Main + "/").Text);
            Assert.Contains("href=\"/Home.aspx/Index/Refix\">Refix</a>", Servers.Request("GET", Servers.Main + "/Home.aspx").Text);
            // Only folders inside the repository are shown.
            Assert.Equal(404, Servers.Request("GET", Servers.Main + "/Home.aspx/Index/Refix~..~..").Status);
            // A component's page links up to its parent folder and gives each version a download
            // link and an upload link.
            var component = Servers.Request("GET", Servers.Main + "/Home.aspx/Index/Refix~Test~A").Text;
            Assert.Contains("href=\"/Home.aspx/Index/Refix~Test\">..</a>", component);
            Assert.Contains("<a href=\"/Get.aspx/Refix.Test.A/2.0.0.0\">2.0.0.0</a>", component);
            Assert.Contains("<a href=\"/Upload.aspx/Refix.Test.A/2.0.0.0\">upload</a>", component);
            // The summary row is matched as adjacent cells, so every column of the row must line
            // up exactly.
            Assert.Contains("<td>Refix.Test.A</td><td>3</td><td>2.0.0.0</td>", Servers.Request("GET", Servers.Main + "/Home.aspx/Summary").Text);
        }

        [Fact]
        public void GetReturnsZipsOfVersionsAndGetRevisionTheRevision()
        {
            var version = Servers.Request("GET", Servers.Main + "/Get.aspx/Refix.Test.A/1.1.0.0");
            // A single version comes back as a zip holding that version's folder plus
            // _versions.xml; Entries sorts the names ordinally so the order inside the archive
            // does not matter.
            Assert.Equal("application/zip", version.ContentType);
            Assert.Equal(new[] { "1.1.0.0/Refix.Test.A.xml", "_versions.xml" }, Entries(version.Body));
            Assert.Contains("2.0.0.0/Refix.Test.A.xml", Entries(Servers.Request("GET", Servers.Main + "/Get.aspx/Refix.Test.A").Body));
            // Both an unknown version and an unknown component give 404 rather than an empty zip.
            Assert.Equal(404, Servers.Request("GET", Servers.Main + "/Get.aspx/Refix.Test.A/9.9").Status);
            Assert.Equal(404, Servers.Request("GET", Servers.Main + "/Get.aspx/Refix.Test.Z").Status);
            // GetRevision answers with the bare revision number as text.
            Assert.Equal("1", Servers.Request("GET", Servers.Main + "/GetRevision.aspx/Refix.Test.C").Text);
        }

        [Fact]
        public void RefixDownloadsWhatItLacksAndSynchronizesBothWays()
        {
            using (var sample = new Sample())
            {
                // Removing the sample's local repository leaves refix nothing cached, so
                // everything the commands need must come from Main.
                Directory.Delete(sample.Path("repository"), true);
                // Zero is the exit code of a successful run; the check that Refix.Test.A.xml lands
                // in out shows that get fetched more than the component it was named.
                Assert.Equal(0, sample.Run("get", "out", "Refix.Test.C", "1.0.1.0"));
                Assert.True(File.Exists(sample.Path("out", "Refix.Test.A.xml")));
                Assert.Equal(0, sample.Run("resolve"));
                Assert.Contains("No conflicting versions remain after 1 round.", sample.Output);

                // A newer revision on the server comes down.
                var server = new LocalRepository(Path.Combine(_servers.MainApp, "App_Data", "Repository"));
                var component = server.GetComponent("Refix.Test.B", false);
                // The added "1.1.*" alternative is the change that synchronize must bring down to
                // the local copy.
                component.Versions[0].AlternativeVersions.Add(new AlternativeVersion { Number = "1.1.*" });
                server.PutComponent(component);
                Assert.Equal(0, sample.Run("synchronize", "Refix.Test.B"));
                var local = new LocalRepository(sample.Path("repository"));
                Assert.Equal("1.1.*", local.GetComponent("Refix.Test.B", false).Versions[0].AlternativeVersions.Single().Number);

                // A change made here goes up.
                component = local.GetComponent("Refix.Test.B", false);
                // The local edit goes up, and it is read back through the same server
                // LocalRepository that wrote the earlier change.
                component.Versions[0].ReplaceWithVersion = "1.0.0.0";
                local.PutComponent(component);
                Assert.Equal(0, sample.Run("synchronize", "Refix.Test.B"));
                Assert.Equal("1.0.0.0", server.GetComponent("Refix.Test.B", false).Versions[0].ReplaceWithVersion);
            }
        }

        [Fact]
        public void UploadsAreMergedQueuedForModerationOrRefusedByMode()
        {
            using (var sample = new Sample())
            {
                // Direct: merged at once; a version that is there already conflicts.
                var zip = NewVersionZip(sample, "5.0.0.0");
                // Main runs in Direct mode, so the first upload is merged and answers 200; the
                // email query value names the uploader.
                Assert.Equal(200, Servers.Request("PUT", Servers.Main + "/AcceptUpload.aspx/Refix.Test.A/5.0.0.0?email=me@example.com", zip).Status);
                // Repeating the upload of a version Main now holds answers 409.
                Assert.Equal(409, Servers.Request("PUT", Servers.Main + "/AcceptUpload.aspx/Refix.Test.A/5.0.0.0", zip).Status);
                Assert.Contains("5.0.0.0", Servers.Request("GET", Servers.Main + "/Home.aspx/Index/Refix~Test~A").Text);

                // Moderated: queued, then approved, downloaded or rejected.
                Assert.Equal(200, Servers.Request("PUT", Servers.Upstream + "/AcceptUpload.aspx/Refix.Test.A/5.0.0.0?email=me@example.com", zip).Status);
                Assert.Equal(200, Servers.Request("PUT", Servers.Upstream + "/AcceptUpload.aspx/Refix.Test.A/6.0.0.0?email=me@example.com", NewVersionZip(sample, "6.0.0.0")).Status);
                var pending = Servers.Request("GET", Servers.Upstream + "/Moderation.aspx").Text;
                // Each substring starts at a version's cell, so Link finds the first matching
                // action link after it, the one in that same row.
                var five = pending.Substring(pending.IndexOf("<td>5.0.0.0</td>"));
                var six = pending.Substring(pending.IndexOf("<td>6.0.0.0</td>"));
                Assert.Equal("application/zip", Servers.Request("GET", Servers.Upstream + Link(five, "Download")).ContentType);
                // Approve and Reject answer with 302 redirects, which Request reports as they are
                // instead of following them.
                Assert.Equal(302, Servers.Request("GET", Servers.Upstream + Link(five, "Approve")).Status);
                Assert.Equal(302, Servers.Request("GET", Servers.Upstream + Link(six, "Reject")).Status);
                // Once both entries are handled, no Refix.Test.A row remains in the queue.
                Assert.DoesNotContain("<td>Refix.Test.A</td>", Servers.Request("GET", Servers.Upstream + "/Moderation.aspx").Text);
                var versions = Servers.Request("GET", Servers.Upstream + "/Home.aspx/Index/Refix~Test~A").Text;
                Assert.Contains(">5.0.0.0</a>", versions);
                Assert.DoesNotContain(">6.0.0.0</a>", versions);
                // The uploader is told of both.
                Assert.Contains(_servers.Mails.Messages, m => m.Contains("To: me@example.com") && m.Contains("The moderator has approved your uploaded component, version 5.0.0.0 of Refix.Test.A."));
                Assert.Contains(_servers.Mails.Messages, m => m.Contains("The moderator has rejected your uploaded component, version 6.0.0.0 of Refix.Test.A."));

                // Upstream answers 401 to a synchronize PUT, and Denying, in Deny mode, answers
                // 401 to any upload.
                Assert.Equal(401, Servers.Request("PUT", Servers.Upstream + "/Synchronize.aspx/Refix.Test.A", zip).Status);
                Assert.Equal(401, Servers.Request("PUT", Servers.Denying + "/AcceptUpload.aspx/Refix.Test.A/7.0.0.0", zip).Status);
            }
        }

        [Fact]
        public void UploadSendsAVersionOnToTheUpstreamServer()
        {
            // Main forwards its stored version to Upstream, its configured remote, which queues it
            // under the upload email set for Main.
            Assert.Equal("Upload successful.", Servers.Request("GET", Servers.Main + "/Upload.aspx/Refix.Test.C/1.0.1.0").Text);
            Assert.Contains("<td>Refix.Test.C</td><td>1.0.1.0</td><td>me@example.com</td>", Servers.Request("GET", Servers.Upstream + "/Moderation.aspx").Text);
            // The Upload address answers 404 on Upstream for this version.
            Assert.Equal(404, Servers.Request("GET", Servers.Upstream + "/Upload.aspx/Refix.Test.C/1.0.1.0").Status);
        }

        [Fact]
        public void LogOnSignsInAListedUserAndShowsTheFormAgainOtherwise()
        {
            Assert.Contains("<input type=\"submit\" value=\"Log on\" />", Servers.Request("GET", Servers.Main + "/Account.aspx/LogOn").Text);
            // Request sends a POST body as form data; valid credentials redirect with 302.
            var signedIn = Servers.Request("POST", Servers.Main + "/Account.aspx/LogOn", Encoding.ASCII.GetBytes("UserName=admin&Password=admin"));
            Assert.Equal(302, signedIn.Status);
            // With no returnUrl, the sign-in redirects to Home.aspx/Index.
            Assert.EndsWith("/Home.aspx/Index", signedIn.Location);
            // A local returnUrl, here "/Home.aspx/Summary", is where the redirect goes.
            Assert.EndsWith("/Home.aspx/Summary", Servers.Request("POST", Servers.Main + "/Account.aspx/LogOn", Encoding.ASCII.GetBytes("UserName=admin&Password=admin&returnUrl=%2FHome.aspx%2FSummary")).Location);
            // A return address on another site is not followed.
            Assert.EndsWith("/Home.aspx/Index", Servers.Request("POST", Servers.Main + "/Account.aspx/LogOn", Encoding.ASCII.GetBytes("UserName=admin&Password=admin&returnUrl=http%3A%2F%2Fexample.com%2F")).Location);
            // Wrong credentials give the form page again with an error message, not a redirect.
            Assert.Contains("The user name or password provided is incorrect.", Servers.Request("POST", Servers.Main + "/Account.aspx/LogOn", Encoding.ASCII.GetBytes("UserName=admin&Password=wrong")).Text);
            // An empty password fails field validation before any credential check is reported.
            Assert.Contains("The Password field is required.", Servers.Request("POST", Servers.Main + "/Account.aspx/LogOn", Encoding.ASCII.GetBytes("UserName=admin&Password=")).Text);
            // LogOff also ends in a redirect.
            Assert.Equal(302, Servers.Request("GET", Servers.Main + "/Account.aspx/LogOff").Status);
        }

        private static string[] Entries(byte[] zip)
        {
            // Reads the zip straight from the response bytes, with no temporary file.
            using (var file = new ZipFile(new MemoryStream(zip)))
                return file.Cast<ZipEntry>().Select(e => e.Name).OrderBy(n => n, System.StringComparer.Ordinal).ToArray();
        }

        private static string Link(string row, string action)
        {
            // Returns the text from "/Moderation.aspx/<action>" up to the next double quote, that
            // is, the href value; for example `href="/Moderation.aspx/Approve/x"` gives
            // "/Moderation.aspx/Approve/x".
            var start = row.IndexOf("/Moderation.aspx/" + action);
            return row.Substring(start, row.IndexOf('"', start) - start);
        }

        /// <summary>
        /// A new version of Refix.Test.A in the sample's repository, zipped as the client uploads it.
        /// </summary>
        private static byte[] NewVersionZip(Sample sample, string number)
        {
            // Works on the sample's repository, which the calling test disposes, so the added
            // versions never reach the samples folder.
            var repository = new LocalRepository(sample.Path("repository"));
            var component = repository.GetComponent("Refix.Test.A", false);
            // The version is written into the component record before its folder exists, and
            // GetComponentVersionZipFile then packs both.
            component.Versions.Add(new ComponentVersion { Number = number });
            repository.PutComponent(component);
            var folder = Path.Combine(PathUtilities.GetComponentPath(repository.BaseDirectory, "Refix.Test.A"), number);
            Directory.CreateDirectory(folder);
            // The version number serves as the file's whole content, which is enough to tell the
            // zips apart.
            File.WriteAllText(Path.Combine(folder, "Refix.Test.A.xml"), number);
            return repository.GetComponentVersionZipFile("Refix.Test.A", number);
        }
    }
}
