using System.Collections.Generic;
using Refix.Core.Repository;

namespace Refix.RepositoryBrowser.Models
{
    /// <summary>
    /// A node of the repository tree: the repository itself, a folder, a component or a version.
    /// </summary>
    public class RepositoryItem
    {
        private readonly List<RepositoryItem> _children = new List<RepositoryItem>();

        public string Name { get; set; }

        public RepositoryItemState State { get; set; }

        public List<RepositoryItem> Children
        {
            get { return _children; }
        }

        public RepositoryItem Parent { get; set; }

        /// <summary>The component of a component node.</summary>
        public Component Component { get; set; }

        /// <summary>The version of a version node, one of its parent's Component.Versions.</summary>
        public ComponentVersion ComponentVersion { get; set; }

        /// <summary>The folder that the item stands for.</summary>
        public string Directory { get; set; }

        /// <summary>The repository's folder.</summary>
        public string RootDirectory { get; set; }
    }
}
