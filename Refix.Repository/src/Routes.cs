using System.Web.Mvc;
using System.Web.Routing;

namespace Refix.Repository
{
    public partial class MvcApplication
    {
        /// <summary>
        /// The addresses that the refix client calls, the browsing pages, and the rest in the
        /// {controller}.aspx/{action} form; Default.aspx serves the root.
        /// </summary>
        public static void RegisterRoutes(RouteCollection routes)
        {
            routes.IgnoreRoute("{resource}.axd/{*pathInfo}");

            routes.MapRoute("Get", "Get.aspx/{component}/{version}", new { controller = "Component", action = "Get", version = UrlParameter.Optional });
            routes.MapRoute("GetRevision", "GetRevision.aspx/{component}", new { controller = "Component", action = "GetRevision" });
            routes.MapRoute("AcceptUpload", "AcceptUpload.aspx/{component}/{version}", new { controller = "Component", action = "AcceptUpload" });
            routes.MapRoute("Synchronize", "Synchronize.aspx/{component}", new { controller = "Component", action = "Synchronize" });
            routes.MapRoute("Upload", "Upload.aspx/{component}/{version}", new { controller = "Component", action = "Upload" });
            routes.MapRoute("Browse", "Home.aspx/Index/{path}", new { controller = "Home", action = "Index", path = "" });
            routes.MapRoute("Default", "{controller}.aspx/{action}/{id}", new { action = "Index", id = UrlParameter.Optional });
            routes.MapRoute("Root", "", new { controller = "Home", action = "Index", path = "" });
        }
    }
}
