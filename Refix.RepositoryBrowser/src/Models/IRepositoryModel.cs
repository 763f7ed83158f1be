using System;

namespace Refix.RepositoryBrowser.Models
{
    /// <summary>
    /// What the browser shows: the repository tree and the selected item, with the status and
    /// errors that the presenter reports. Its events may be raised on a worker thread.
    /// </summary>
    public interface IRepositoryModel
    {
        RepositoryItem Repository { get; set; }

        event EventHandler RepositoryChanged;

        event EventHandler<RepositoryItemEventArgs> RepositoryItemSelected;

        event EventHandler<ValueEventArgs<string>> StatusReported;

        event EventHandler<ValueEventArgs<string>> ErrorReported;

        void SelectRepositoryItem(RepositoryItem item);

        void ReportStatus(string status);

        void ReportError(string error);
    }
}
