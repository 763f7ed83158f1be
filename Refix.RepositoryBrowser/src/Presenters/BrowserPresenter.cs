using System;
using System.IO;
using System.Reflection;
using Refix.Core.Commands;
using Refix.Core.Repository;
using Refix.RepositoryBrowser.Models;

namespace Refix.RepositoryBrowser.Presenters
{
    /// <summary>
    /// Works on the shown repository folder through LocalRepository, and reports what happened
    /// through the model: a changed tree, the selected item, the status and errors.
    /// </summary>
    public class BrowserPresenter : IBrowserPresenter
    {
        public IRepositoryModel Model { get; set; }

        public RepositoryModelFactory RepositoryModelFactory { get; set; }

        /// <summary>
        /// Shows the repository in the folder, or in the default local repository folder when none
        /// is configured.
        /// </summary>
        public void SetDirectory(string directory)
        {
            directory = directory ?? new LocalRepository().BaseDirectory;
            Model.Repository = RepositoryModelFactory.CreateRepository(directory);
            Model.ReportStatus(directory);
        }

        public void SelectRepositoryItem(RepositoryItem item)
        {
            Model.SelectRepositoryItem(item);
        }

        /// <summary>
        /// Stores the edited version in its component's versions.xml.
        /// </summary>
        public void SaveRepositoryItem(RepositoryItem item)
        {
            Run(() =>
            {
                Repository(item).PutComponent(item.Parent.Component);
                Model.ReportStatus(string.Format("Saved {0} {1}.", item.Parent.Component.Name, item.ComponentVersion.Number));
            });
        }

        public void RemoveRepositoryItem(RepositoryItem item)
        {
            Run(() =>
            {
                Repository(item).RemoveAssembly(item.Parent.Component, item.ComponentVersion.Number);
                SetDirectory(item.RootDirectory);
            });
        }

        public bool UploadRepositoryItem(RepositoryItem item)
        {
            return Repository(item).UploadToRemoteRepository(item.Parent.Component.Name, item.ComponentVersion.Number);
        }

        public void AddFileToRepository(RepositoryItem item, string fileName)
        {
            Run(() =>
            {
                Directory.CreateDirectory(item.Directory);
                File.Copy(fileName, Path.Combine(item.Directory, Path.GetFileName(fileName)), true);
                Model.SelectRepositoryItem(item);
            });
        }

        public void RemoveFileFromRepository(RepositoryItem item, string fileName)
        {
            Run(() =>
            {
                File.Delete(Path.Combine(item.Directory, fileName));
                Model.SelectRepositoryItem(item);
            });
        }

        /// <summary>
        /// Adds the assembly as a new version of its component; false, with the reason reported,
        /// when it cannot be.
        /// </summary>
        public bool RegisterRepositoryAssembly(string assemblyPath)
        {
            var registered = false;
            Run(() =>
            {
                var assembly = Assembly.LoadFrom(assemblyPath);
                registered = new LocalRepository(Model.Repository.RootDirectory).RegisterAssembly(assembly, null);
                if (!registered)
                    Model.ReportError(string.Format("{0} is in the repository already.", assembly.GetName()));
            });
            return registered;
        }

        /// <summary>
        /// Runs the Synchronize command on the selected version's component in the shown repository,
        /// then shows the repository again.
        /// </summary>
        public void SynchronizeRepositoryItem(RepositoryItem item)
        {
            Run(() =>
            {
                var synchronize = new Synchronize { RepositoryDirectory = item.RootDirectory };
                new CommandWithOptions(synchronize).Arguments.Add((item.Component ?? item.Parent.Component).Name);
                if (!synchronize.Execute())
                    Model.ReportError(string.Format("{0} could not be synchronized with the remote repository.", synchronize.Options.Arguments[0]));
                SetDirectory(item.RootDirectory);
            });
        }

        private static LocalRepository Repository(RepositoryItem item)
        {
            return new LocalRepository(item.RootDirectory);
        }

        private void Run(Action action)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                Model.ReportError(ex.Message);
            }
        }
    }
}
