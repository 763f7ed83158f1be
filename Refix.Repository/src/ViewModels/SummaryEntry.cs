/*
 * Holds one component's row in the repository summary built by RepositoryModel.GetSummary: its
 * dotted name, version count, highest version by version order, and its local and remote
 * revisions.
 */
using System.Web;

namespace Refix.Repository.ViewModels
{
    public class SummaryEntry
    {
        #region Properties

        public string Component
        {
            get;
            set;
        }

        public int VersionCount
        {
            get;
            set;
        }

        public string MaximumVersion
        {
            get;
            set;
        }

        public int LocalRevision
        {
            get;
            set;
        }

        public int RemoteRevision
        {
            get;
            set;
        }

        #endregion Properties
    }
}
