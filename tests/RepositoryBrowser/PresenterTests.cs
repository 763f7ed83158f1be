/*
 * Tests the repository browser's BrowserPresenter joined to a RepositoryModel the way its window
 * joins them, on a copy of the sample repository. xUnit builds a new instance for each test, so
 * each test gets its own Sample, which Dispose removes. The constructor records the model's
 * status, error and selection events in fields and points the presenter at the sample repository.
 * Tests then call presenter methods and check the model's tree, the recorded events and the files
 * on disk. Version walks the tree to one version item by component and number.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Refix.Core.Repository;
using Refix.RepositoryBrowser.Models;
using Refix.RepositoryBrowser.Presenters;
using Refix.Tests.Core;
using Refix.Tests.Repository;
using Xunit;

namespace Refix.Tests.RepositoryBrowser
{
    /// <summary>
    /// The browser's presenter and model as its window joins them, on a copy of the sample repository.
    /// </summary>
    public class PresenterTests : IDisposable
    {
        private readonly Sample _sample = new Sample();
        private readonly RepositoryModel _model = new RepositoryModel();
        private readonly BrowserPresenter _presenter;
        private readonly List<string> _status = new List<string>();
        /// <summary>
        /// Error messages in the order the model reports them; several tests assert how many
        /// arrived.
        /// </summary>
        private readonly List<string> _errors = new List<string>();
        private RepositoryItem _selected;

        public PresenterTests()
        {
            _model.StatusReported += (o, e) => _status.Add(e.Value);
            _model.ErrorReported += (o, e) => _errors.Add(e.Value);
            _model.RepositoryItemSelected += (o, e) => _selected = e.Item;
            _presenter = new BrowserPresenter { Model = _model, RepositoryModelFactory = new RepositoryModelFactory() };
            // This first SetDirectory raises its events before any test subscribes to
            // RepositoryChanged, so a test's own count starts at zero.
            _presenter.SetDirectory(_sample.Path("repository"));
        }

        public void Dispose()
        {
            _sample.Dispose();
        }

        [Fact]
        public void SetDirectoryShowsFoldersComponentsAndVersionsAndSelectShowsOne()
        {
            var changed = 0;
            _model.RepositoryChanged += (o, e) => changed++;
            _presenter.SetDirectory(_sample.Path("repository"));
            // One SetDirectory raises exactly one RepositoryChanged, and the last status reported
            // is the directory shown.
            Assert.Equal(1, changed);
            Assert.Equal(_sample.Path("repository"), _status.Last());

            // Each Single also asserts that exactly one folder sits at that level: the root,
            // Refix, then Test.
            var test = _model.Repository.Children.Single().Children.Single();
            Assert.Equal(RepositoryItemState.FolderClosed, test.State);
            Assert.Equal(new[] { "A", "B", "C" }, test.Children.Select(c => c.Name));
            var a = test.Children[0];
            Assert.Equal(RepositoryItemState.Component, a.State);
            Assert.Equal(new[] { "1.0.0.0", "1.1.0.0", "2.0.0.0" }, a.Children.Select(v => v.Name));
            // A version item's Directory is its folder on disk, e.g.
            // repository/Refix/Test/A/2.0.0.0.
            Assert.Equal(_sample.Path("repository", "Refix", "Test", "A", "2.0.0.0"), a.Children[2].Directory);

            _presenter.SelectRepositoryItem(a.Children[1]);
            Assert.Same(a.Children[1], _selected);
        }

        [Fact]
        public void SaveStoresTheEditedVersionAndFilesAreAddedAndRemoved()
        {
            var version = Version("A", "1.1.0.0");
            version.ComponentVersion.AlternativeVersions.Clear();
            version.ComponentVersion.ReplaceWithVersion = "2.0.0.0";
            _presenter.SaveRepositoryItem(version);
            var stored = new LocalRepository(_sample.Path("repository")).GetComponent("Refix.Test.A", false);
            // Reading the component back from disk shows that one save left LocalRevision at 2
            // along with the edited fields.
            Assert.Equal(2, stored.LocalRevision);
            Assert.Empty(stored.Versions[1].AlternativeVersions);
            Assert.Equal("2.0.0.0", stored.Versions[1].ReplaceWithVersion);

            var file = _sample.Path("App", "App.csproj");
            // Adding a file copies it into the version's folder and selects the version again.
            _presenter.AddFileToRepository(version, file);
            Assert.True(File.Exists(Path.Combine(version.Directory, "App.csproj")));
            Assert.Same(version, _selected);
            _presenter.RemoveFileFromRepository(version, "App.csproj");
            Assert.False(File.Exists(Path.Combine(version.Directory, "App.csproj")));
        }

        [Fact]
        public void RegisterAddsAnAssemblyAsAVersionAndRemoveTakesItAway()
        {
            var assembly = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Refix.Core.dll");
            Assert.True(_presenter.RegisterRepositoryAssembly(assembly));
            // A second registration of the same assembly returns false and reports exactly one
            // error.
            Assert.False(_presenter.RegisterRepositoryAssembly(assembly));
            Assert.Contains("in the repository already", _errors.Single());

            // The tree is rebuilt before looking for the newly registered Core component.
            _presenter.SetDirectory(_sample.Path("repository"));
            var core = _model.Repository.Children.Single().Children.Single(c => c.Name == "Core");
            Assert.True(File.Exists(Path.Combine(core.Children.Single().Directory, "Refix.Core.dll")));

            // The old item is still held after removal, so its Directory can be checked once its
            // folder is deleted.
            _presenter.RemoveRepositoryItem(core.Children.Single());
            Assert.Empty(new LocalRepository(_sample.Path("repository")).GetComponent("Refix.Core", false).Versions);
            Assert.False(Directory.Exists(core.Children.Single().Directory));
        }

        [Fact]
        public void UploadAndSynchronizeReportAnUnreachableRemoteRepositoryAndSynchronizeTheShownOne()
        {
            // No servers are running yet, so upload returns false and synchronize reports one
            // error.
            Assert.False(_presenter.UploadRepositoryItem(Version("A", "1.0.0.0")));
            _presenter.SynchronizeRepositoryItem(Version("B", "1.0.0.0"));
            Assert.Equal("Refix.Test.B could not be synchronized with the remote repository.", _errors.Single());

            // Another folder is shown, whose B has a local change that the configured folder lacks.
            Sample.Copy(_sample.Path("repository"), _sample.Path("shown"));
            Directory.Delete(_sample.Path("repository", "Refix", "Test", "B"), true);
            _presenter.SetDirectory(_sample.Path("shown"));
            var version = Version("B", "1.0.0.0");
            version.ComponentVersion.ReplaceWithVersion = "1.0.0.0";
            _presenter.SaveRepositoryItem(version);
            // The servers run only inside this block; disposing them kills the processes and
            // deletes their app folders.
            using (var servers = new Servers())
            {
                _presenter.SynchronizeRepositoryItem(Version("B", "1.0.0.0"));
                var server = new LocalRepository(Path.Combine(servers.MainApp, "App_Data", "Repository"));
                Assert.Equal("1.0.0.0", server.GetComponent("Refix.Test.B", false).Versions[0].ReplaceWithVersion);
            }
            // The configured repository still lacks B, and the error count stays at one, so
            // synchronize wrote nothing there and reported no new error.
            Assert.False(Directory.Exists(_sample.Path("repository", "Refix", "Test", "B")));
            Assert.Single(_errors);
        }

        private RepositoryItem Version(string component, string number)
        {
            // Navigates root, the single folder below it and the single folder below that, then
            // picks the component and version by name.
            return _model.Repository.Children.Single().Children.Single().Children.Single(c => c.Name == component)
                .Children.Single(v => v.Name == number);
        }
    }
}
