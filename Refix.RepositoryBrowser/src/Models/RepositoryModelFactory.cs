using System.IO;
using System.Linq;
using Refix.Core.Repository;

namespace Refix.RepositoryBrowser.Models
{
    /// <summary>
    /// Builds the tree of a repository folder: its folders, the components (folders holding
    /// versions.xml) and their versions.
    /// </summary>
    public class RepositoryModelFactory
    {
        private readonly VersionNumberComparer _versionNumberComparer = new VersionNumberComparer();

        public RepositoryItem CreateRepository(string rootDirectory)
        {
            var root = new RepositoryItem { Name = rootDirectory, State = RepositoryItemState.Repository, Directory = rootDirectory, RootDirectory = rootDirectory };
            // A missing folder gives just the root node with no children, not an exception.
            if (System.IO.Directory.Exists(rootDirectory))
                AddChildren(root, new LocalRepository(rootDirectory));
            return root;
        }

        private void AddChildren(RepositoryItem parent, LocalRepository repository)
        {
            // Sorted so the tree order does not depend on the file system's listing order.
            foreach (var directory in System.IO.Directory.GetDirectories(parent.Directory).OrderBy(d => d))
            {
                var item = new RepositoryItem { Name = Path.GetFileName(directory), Parent = parent, Directory = directory, RootDirectory = repository.BaseDirectory };
                parent.Children.Add(item);
                // Only folders without versions.xml are descended into. A component's version
                // folders therefore never become folder nodes.
                if (!File.Exists(Path.Combine(directory, "versions.xml")))
                {
                    item.State = RepositoryItemState.FolderClosed;
                    AddChildren(item, repository);
                    continue;
                }

                // The component name is the folder path below the repository with dots between the
                // parts. For example, Refix\Test\A gives Refix.Test.A.
                var name = Refix.Core.PathUtilities.MakeRelativePath(Path.Combine(repository.BaseDirectory, "versions.xml"), directory).Replace('\\', '.');
                item.Component = repository.GetComponent(name, false);
                // Differing local and remote revisions mark the component as changed.
                item.State = item.Component.LocalRevision == item.Component.RemoteRevision ? RepositoryItemState.Component : RepositoryItemState.ChangedComponent;
                foreach (var version in item.Component.Versions.OrderBy(v => v.Number, _versionNumberComparer))
                {
                    // A version node's Directory is named by its number below the component
                    // folder. It may not exist yet, and AddFileToRepository creates it.
                    item.Children.Add(new RepositoryItem
                    {
                        Name = version.Number,
                        State = RepositoryItemState.Version,
                        Parent = item,
                        ComponentVersion = version,
                        Directory = Path.Combine(directory, version.Number),
                        RootDirectory = repository.BaseDirectory
                    });
                }
            }
        }
    }
}
