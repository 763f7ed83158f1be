/*
 * Checks that the repository web app's route table sends each address the client and the pages use
 * to the expected controller, action and route values. The test registers the app's routes into a
 * fresh RouteCollection. Map then asks the collection for route data through a fake
 * HttpContextBase whose request exposes only an app-relative path. It joins the controller, the
 * action and the named values into one space-separated string that each assertion compares.
 */
using System.Web;
using System.Web.Routing;
using Refix.Repository;
using Xunit;

namespace Refix.Tests.Repository
{
    public class RouteTests
    {
        [Fact]
        public void RoutesMapTheAddressesThatTheClientCalls()
        {
            // Routing a request under Mono moves ConfigurationManager onto the (absent) web
            // configuration; the client's settings are read before, as in refix, for the other tests.
            Assert.Equal("repository", Refix.Core.Configuration.LocalRepository);
            var routes = new RouteCollection();
            MvcApplication.RegisterRoutes(routes);

            Assert.Equal("Component Get Refix.Test.A 1.0.0.0", Map(routes, "Get.aspx/Refix.Test.A/1.0.0.0", "component", "version"));
            // Without a version segment the Get route still matches, and the absent version value
            // adds nothing after its space, hence the trailing blank.
            Assert.Equal("Component Get Refix.Test.A ", Map(routes, "Get.aspx/Refix.Test.A", "component", "version"));
            Assert.Equal("Component GetRevision Refix.Test.A", Map(routes, "GetRevision.aspx/Refix.Test.A", "component"));
            Assert.Equal("Component AcceptUpload Refix.Test.A 1.0.0.0", Map(routes, "AcceptUpload.aspx/Refix.Test.A/1.0.0.0", "component", "version"));
            Assert.Equal("Component Synchronize Refix.Test.A", Map(routes, "Synchronize.aspx/Refix.Test.A", "component"));
            Assert.Equal("Component Upload Refix.Test.A 1.0.0.0", Map(routes, "Upload.aspx/Refix.Test.A/1.0.0.0", "component", "version"));
            // Folder levels travel in one segment joined by '~', so "Refix~Test" arrives whole as
            // the path value.
            Assert.Equal("Home Index Refix~Test", Map(routes, "Home.aspx/Index/Refix~Test", "path"));
            // An empty address, seen by routing as "~/", falls to Home Index with an empty path.
            Assert.Equal("Home Index ", Map(routes, "", "path"));
            Assert.Equal("Home Summary", Map(routes, "Home.aspx/Summary"));
            Assert.Equal("Moderation Approve", Map(routes, "Moderation.aspx/Approve"));
        }

        private static string Map(RouteCollection routes, string path, params string[] keys)
        {
            // GetRouteData returns null when no route matches, so an unmapped address ends the
            // test with a NullReferenceException on the next line rather than a failed Equal.
            var data = routes.GetRouteData(new Context(path));
            var text = data.Values["controller"] + " " + data.Values["action"];
            foreach (var key in keys)
                text += " " + data.Values[key];
            return text;
        }

        /// <summary>
        /// Supplies only Request, the one member the routing code reads here from the context.
        /// </summary>
        private class Context : HttpContextBase
        {
            private readonly HttpRequestBase _request;

            public Context(string path)
            {
                _request = new Request(path);
            }

            public override HttpRequestBase Request
            {
                get { return _request; }
            }
        }

        private class Request : HttpRequestBase
        {
            private readonly string _path;

            public Request(string path)
            {
                _path = path;
            }

            public override string AppRelativeCurrentExecutionFilePath
            {
                // Routing matches on this value plus PathInfo, so "Get.aspx/Refix.Test.A" is seen
                // as "~/Get.aspx/Refix.Test.A", the app-relative form it expects.
                get { return "~/" + _path; }
            }

            public override string PathInfo
            {
                // Empty PathInfo keeps the whole address in the file path that the routes are
                // matched against.
                get { return string.Empty; }
            }
        }
    }
}
