namespace Refix.RepositoryBrowser.Models
{
    /// <summary>
    /// How an item is drawn: each value is the index of its image in the tree's image list.
    /// </summary>
    public enum RepositoryItemState
    {
        Component,
        Folder,
        FolderClosed,
        Version,
        ChangedComponent,
        Repository
    }
}
