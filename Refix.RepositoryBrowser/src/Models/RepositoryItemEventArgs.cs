using System;

namespace Refix.RepositoryBrowser.Models
{
    /// <summary>
    /// Carries the item given to SelectRepositoryItem. It is set only at construction.
    /// </summary>
    public class RepositoryItemEventArgs : EventArgs
    {
        public RepositoryItemEventArgs(RepositoryItem item)
        {
            Item = item;
        }

        public RepositoryItem Item { get; private set; }
    }
}
