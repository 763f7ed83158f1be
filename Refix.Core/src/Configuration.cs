using System.Configuration;

namespace Refix.Core
{
    /// <summary>
    /// The repository settings of the running program's configuration file; null when unset.
    /// </summary>
    public static class Configuration
    {
        static Configuration()
        {
            Refresh();
        }

        public static string LocalRepository { get; private set; }

        public static string RemoteRepository { get; private set; }

        public static void Refresh()
        {
            LocalRepository = ConfigurationManager.AppSettings["Refix.Repository.Local"];
            RemoteRepository = ConfigurationManager.AppSettings["Refix.Repository.Remote"];
        }
    }
}
