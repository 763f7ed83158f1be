using Refix.RepositoryBrowser.Models;

namespace Refix.RepositoryBrowser.Presenters
{
    /// <summary>
    /// What the browser's menus and buttons do to the repository it shows.
    /// </summary>
    public interface IBrowserPresenter
    {
        /// <summary>
        /// Must be set before any other call, since every action reports through it.
        /// </summary>
        IRepositoryModel Model { get; set; }

        RepositoryModelFactory RepositoryModelFactory { get; set; }

        void SetDirectory(string directory);

        void SelectRepositoryItem(RepositoryItem item);

        void SaveRepositoryItem(RepositoryItem item);

        void RemoveRepositoryItem(RepositoryItem item);

        /// <summary>
        /// Returns the upload outcome for the caller to show. BrowserPresenter reports no error
        /// through the model here.
        /// </summary>
        bool UploadRepositoryItem(RepositoryItem item);

        void AddFileToRepository(RepositoryItem item, string fileName);

        void RemoveFileFromRepository(RepositoryItem item, string fileName);

        bool RegisterRepositoryAssembly(string assemblyPath);

        void SynchronizeRepositoryItem(RepositoryItem item);
    }
}
