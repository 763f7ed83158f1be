/*
 * Hands a request for the default page to MVC. The path is rewritten to the application root so
 * routing sees the site root. MvcHttpHandler then processes the request, and the original path is
 * put back afterward.
 */
using System;
using System.Web;
using System.Web.Mvc;

namespace Refix.Repository
{
    public class DefaultPage : System.Web.UI.Page
    {
        #region Methods

        protected void Page_Load(object sender, EventArgs e)
        {
            string aspNetPath = Request.Path;
            System.Web.HttpContext.Current.RewritePath(Request.ApplicationPath, false);

            IHttpHandler mvcHandler = new MvcHttpHandler();
            mvcHandler.ProcessRequest(System.Web.HttpContext.Current);

            // resets the path so that any absolute URLs can be calculated correctly.
            System.Web.HttpContext.Current.RewritePath(aspNetPath, false);
        }

        #endregion Methods
    }
}
