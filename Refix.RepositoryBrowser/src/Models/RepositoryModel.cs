using System;

namespace Refix.RepositoryBrowser.Models
{
    public class RepositoryModel : IRepositoryModel
    {
        private RepositoryItem _repository;

        public RepositoryItem Repository
        {
            get { return _repository; }
            set
            {
                _repository = value;
                // Raised even when the same tree is set again, so every SetDirectory call leads to
                // a redraw.
                Raise(RepositoryChanged, EventArgs.Empty);
            }
        }

        public event EventHandler RepositoryChanged;

        public event EventHandler<RepositoryItemEventArgs> RepositoryItemSelected;

        public event EventHandler<ValueEventArgs<string>> StatusReported;

        public event EventHandler<ValueEventArgs<string>> ErrorReported;

        public void SelectRepositoryItem(RepositoryItem item)
        {
            Raise(RepositoryItemSelected, new RepositoryItemEventArgs(item));
        }

        public void ReportStatus(string status)
        {
            Raise(StatusReported, new ValueEventArgs<string>(status));
        }

        public void ReportError(string error)
        {
            Raise(ErrorReported, new ValueEventArgs<string>(error));
        }

        /// <summary>
        /// Handlers run on the caller's thread, which may be a worker thread. The delegate is
        /// passed in as a value, so an unsubscribe after the null check cannot null it.
        /// </summary>
        private void Raise<T>(EventHandler<T> handler, T args) where T : EventArgs
        {
            // With no subscriber, the report is dropped without any error.
            if (handler != null)
                handler(this, args);
        }

        private void Raise(EventHandler handler, EventArgs args)
        {
            if (handler != null)
                handler(this, args);
        }
    }
}
