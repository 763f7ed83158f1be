/*
 * At startup, turns the local repository setting into an absolute path before routes are
 * registered. An empty setting becomes a ".testremoterefixrepo" folder beside the application
 * folder. A setting starting with "~" is mapped through Server.MapPath. Refresh follows each
 * change so Refix.Core.Configuration reflects the new setting.
 */
using System;
using System.Web.Routing;
using System.Configuration;
using Refix.Core;
using IO = System.IO;

namespace Refix.Repository
{
    public partial class MvcApplication : System.Web.HttpApplication
    {
        #region Methods

        protected void Application_Start()
        {
            string localRepository = Refix.Core.Configuration.LocalRepository;
            if (string.IsNullOrEmpty(localRepository))
            {
                ConfigurationManager.AppSettings.Set("Refix.Repository.Local", IO.Path.Combine(Server.MapPath("~/"), @"..\.testremoterefixrepo"));
                Refix.Core.Configuration.Refresh();
            }
            else if (localRepository.StartsWith("~"))
            {
                ConfigurationManager.AppSettings.Set("Refix.Repository.Local", Server.MapPath(localRepository));
                Refix.Core.Configuration.Refresh();
            }
            RegisterRoutes(RouteTable.Routes);
        }

        #endregion Methods
    }
}
