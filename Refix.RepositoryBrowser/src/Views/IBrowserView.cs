using Refix.RepositoryBrowser.Models;
using Refix.RepositoryBrowser.Presenters;

namespace Refix.RepositoryBrowser.Views
{
    /// <summary>
    /// The window: it shows the model and hands what the user does to the presenter.
    /// </summary>
    public interface IBrowserView
    {
        IBrowserPresenter Presenter { get; set; }

        IRepositoryModel Model { get; set; }
    }
}
