/*
 * Acts as the view in a model-view-presenter setup for browsing a component repository: user
 * actions such as tree selection, menu items and buttons go to the presenter, and the form redraws
 * itself only when the shared model raises events. Directory loads run Presenter.SetDirectory on a
 * new thread, so model events can arrive off the UI thread; for this reason most helpers that
 * touch controls check InvokeRequired and call themselves again through Invoke. Each tree node's
 * Tag holds its RepositoryItem, and handlers cast it back before passing it to the presenter.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Refix.Core;
using Refix.Core.Repository;
using Refix.RepositoryBrowser.Models;
using Refix.RepositoryBrowser.Presenters;
using Refix.RepositoryBrowser.Properties;
using Refix.RepositoryBrowser.Views;

namespace Refix.RepositoryBrowser
{
    public partial class BrowserForm : Form, IBrowserView
    {
        /// <summary>
        /// Backing field for Model; the constructor assigns it before the presenter is built, and
        /// the presenter is given the same instance.
        /// </summary>
        private IRepositoryModel _model;
        public IBrowserPresenter Presenter { get; set; }
        public IRepositoryModel Model
        {
            get { return _model; }
            // The model's events are the only route by which the tree and details are refreshed:
            // the tree is rebuilt only on RepositoryChanged, and details change only on
            // RepositoryItemSelected. A null value throws at the first subscription.
            set
            {
                _model = value;
                _model.RepositoryChanged += (o, e) => BindTreeViewToRepositoryModel();
                _model.RepositoryItemSelected += (o, e) => ShowVersionDetails(e.Item);
                _model.StatusReported += (o, e) => SetStatus(e.Value);
                _model.ErrorReported += ModelErrorReported;
            }
        }

        /// <summary>
        /// Static because it uses no form state; the model's error text becomes the message body
        /// under a fixed caption.
        /// </summary>
        private static void ModelErrorReported(object sender, ValueEventArgs<string> e)
        {
            MessageBox.Show(e.Value, Resources.ERROR_ENCOUNTERED, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        /// <summary>
        /// Ends a load started by SetDirectory: the form stays disabled with a wait cursor until
        /// the model raises RepositoryChanged and this method restores both after rebuilding the
        /// tree.
        /// </summary>
        private void BindTreeViewToRepositoryModel()
        {
            if (InvokeRequired)
            {
                Invoke(new Action(BindTreeViewToRepositoryModel));
                return;
            }
            ClearTreeView();
            // Starting from a null parent puts the root item's children at the top level; the root
            // itself gets no node.
            AddTreeViewNodesRecursive(null, Model.Repository);
            UseWaitCursor = false;
            Enabled = true;
        }

        /// <summary>
        /// Depth-first copy of the item tree. The item's State, cast to int, is used for both the
        /// normal and the selected image index, so state values must match positions in
        /// TreeViewImageList; for example, a state whose value is 1 shows the image at index 1,
        /// keyed folder.png.
        /// </summary>
        private void AddTreeViewNodesRecursive(TreeNode parent, RepositoryItem repository)
        {
            if (InvokeRequired)
            {
                Invoke(new Action<TreeNode, RepositoryItem>(AddTreeViewNodesRecursive), parent, repository);
                return;
            }
            var treeViewNodes = parent == null ? TreeView.Nodes : parent.Nodes;
            foreach (var item in repository.Children)
            {
                var node = new TreeNode(item.Name, (int)item.State, (int)item.State) { Tag = item };
                treeViewNodes.Add(node);
                AddTreeViewNodesRecursive(node, item);
            }
        }

        /// <summary>
        /// InitializeComponent must run first so that the controls exist before the model's
        /// handlers can touch them.
        /// </summary>
        public BrowserForm()
        {
            InitializeComponent();
            Model = new RepositoryModel();
            Presenter = new BrowserPresenter
            {
                Model = Model,
                RepositoryModelFactory = new RepositoryModelFactory()
            };
            // The initial load of the configured local repository runs on a background thread,
            // once the window is shown: Mono leaves the controls of a form that was disabled before
            // it was shown deaf to the mouse after it is enabled again.
            Shown += (o, e) => SetDirectory(Configuration.LocalRepository);
        }

        /// <summary>
        /// Disables the form before the worker thread starts, so that no click can reach a
        /// half-built tree while the load runs.
        /// </summary>
        private void SetDirectory(string directory)
        {
            Enabled = false;
            UseWaitCursor = true;
            new Thread(() => Presenter.SetDirectory(directory)).Start();
        }

        /// <summary>
        /// Hides or shows the details panel and both lists together, and enables the menu actions
        /// that need a selected version.
        /// </summary>
        private void SetVersionDetailsVisibility(bool visible)
        {
            if (InvokeRequired)
            {
                Invoke(new Action<bool>(SetVersionDetailsVisibility), visible);
                return;
            }
            VersionDetailsPanel.Visible = visible;
            VersionDetailsListView.Visible = visible;
            DependenciesListView.Visible = visible;
            FileMenuAdd.Enabled = visible;
            if (!visible)
            {
                FileMenuRemove.Enabled = false;
            }

            TreeViewContextMenuRemove.Enabled = visible;
            // File removal also needs exactly one selected file, the same rule that
            // SetRemoveMenuItemAvailability applies.
            FileMenuRemove.Enabled = visible && VersionDetailsListView.SelectedIndices.Count == 1;
        }

        private void ClearTreeView()
        {
            if (InvokeRequired)
            {
                Invoke(new Action(ClearTreeView));
                return;
            }
            TreeView.Nodes.Clear();
        }

        private void ClearListViews()
        {
            if (InvokeRequired)
            {
                Invoke(new Action(ClearListViews));
                return;
            }
            VersionDetailsListView.Items.Clear();
            DependenciesListView.Items.Clear();
        }

        /// <summary>
        /// Fills the editors from the version. Assigning Text raises TextChanged whenever the value
        /// differs, which enables SaveChangesButton even though nothing was edited.
        /// </summary>
        private void SetComponentVersion(ComponentVersion componentVersion)
        {
            if (InvokeRequired)
            {
                Invoke(new Action<ComponentVersion>(SetComponentVersion), componentVersion);
                return;
            }
            // Only the first alternative version is shown. With none, the text comes from a
            // freshly constructed AlternativeVersion.
            AlternativeVersion.Text = (componentVersion.AlternativeVersions.FirstOrDefault() ?? new AlternativeVersion()).Number;
            ReplacementVersion.Text = componentVersion.ReplaceWithVersion;
        }

        private void TreeViewContextMenuRemove_Click(object sender, EventArgs e)
        {
            RemoveVersionFromComponent();
        }

        /// <summary>
        /// Shared by the tree's context menu and Version &gt; Unregister; the presenter removes the
        /// item only after a Yes answer.
        /// </summary>
        private void RemoveVersionFromComponent()
        {
            // Nothing happens without a selected node, as after a right click on empty space.
            if (TreeView.SelectedNode == null) return;
            var dialogResult = MessageBox.Show(Resources.REMOVE_VERSION_CONFIRMATION_PROMPT, Resources.REMOVE_CONFIRMATION_CAPTION, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
            if (dialogResult == DialogResult.Yes)
            {
                Presenter.RemoveRepositoryItem((RepositoryItem)TreeView.SelectedNode.Tag);
            }
        }

        private void VersionMenuUnregister_Click(object sender, EventArgs e)
        {
            RemoveVersionFromComponent();
        }

        /// <summary>
        /// Reached only while version details are visible, so the selected item has a
        /// ComponentVersion; the message uses the parent's component name and this version's
        /// number.
        /// </summary>
        private void UploadButton_Click(object sender, EventArgs e)
        {
            var item = (RepositoryItem)TreeView.SelectedNode.Tag;
            if (Presenter.UploadRepositoryItem(item))
            {
                var message = string.Format(Resources.COMPONENT_SUCCESSFULLY_UPLOADED,
                                            item.Parent.Component.Name, item.ComponentVersion.Number,
                                            Configuration.RemoteRepository);
                MessageBox.Show(message, Resources.UPLOAD_SUCCESSFUL, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            else
            {
                var message = string.Format(Resources.COMPONENT_COULD_NOT_BE_UPLOADED,
                                            item.Parent.Component.Name, item.ComponentVersion.Number,
                                            Configuration.RemoteRepository);
                MessageBox.Show(message, Resources.UPLOAD_UNSUCCESSFUL, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// Adds a row with the name as its first column; the sub-item is created with the text
        /// "Version" and then overwritten with the dependency's version.
        /// </summary>
        private void AddListItem(Dependency dependency)
        {
            if (InvokeRequired)
            {
                Invoke(new Action<Dependency>(AddListItem), dependency);
                return;
            }
            var subItem = DependenciesListView.Items.Add(dependency.Name).SubItems.Add("Version");
            subItem.Text = dependency.Version;
        }

        /// <summary>
        /// Size uses "n0", which groups digits with no decimals (1234567 becomes "1,234,567" in an
        /// en-US culture); Modified uses the culture's general short date and time.
        /// </summary>
        private void AddListItem(System.IO.FileInfo file)
        {
            if (InvokeRequired)
            {
                Invoke(new Action<System.IO.FileInfo>(AddListItem), file);
                return;
            }
            var newItem = VersionDetailsListView.Items.Add(file.Name);
            newItem.SubItems.Add("Size").Text = file.Length.ToString("n0");
            newItem.SubItems.Add("Modified").Text = file.LastWriteTime.ToString("g");
        }

        /// <summary>
        /// The open folder image is set before the node expands, and AfterCollapse sets the closed
        /// image back.
        /// </summary>
        private void TreeView_BeforeExpand(object sender, TreeViewCancelEventArgs e)
        {
            ToggleFolderIcon(e.Node, true);
        }

        private void TreeView_AfterCollapse(object sender, TreeViewEventArgs e)
        {
            ToggleFolderIcon(e.Node, false);
        }

        private void ToggleFolderIcon(TreeNode node, bool open)
        {
            if (InvokeRequired)
            {
                Invoke(new Action<TreeNode, bool>(ToggleFolderIcon), node, open);
                return;
            }
            // Only nodes showing a folder image are switched between open and closed.
            // Nodes with any other icon keep it.
            if (open && node.ImageIndex == (int)RepositoryItemState.FolderClosed)
                node.ImageIndex = (int)RepositoryItemState.Folder;
            if (!open && node.ImageIndex == (int)RepositoryItemState.Folder)
                node.ImageIndex = (int)RepositoryItemState.FolderClosed;
        }

        private void FileMenuExit_Click(object sender, EventArgs e)
        {
            Application.Exit();
        }

        /// <summary>
        /// Items without a ComponentVersion hide the details. For versions, both lists are cleared
        /// first, so a missing directory leaves them empty, and dependencies are listed only when
        /// the directory exists.
        /// </summary>
        private void ShowVersionDetails(RepositoryItem item)
        {
            if (item.ComponentVersion == null)
            {
                SetVersionDetailsVisibility(false);
                return;
            }
            ClearListViews();
            SetComponentVersion(item.ComponentVersion);
            SetVersionDetailsVisibility(true);
            if (System.IO.Directory.Exists(item.Directory))
            {
                var directoryInfo = new System.IO.DirectoryInfo(item.Directory);
                // GetFiles and the dependency loop run on the calling thread; only each row's
                // insertion is marshalled.
                foreach (var file in directoryInfo.GetFiles())
                {
                    AddListItem(file);
                }
                foreach (var dependency in item.ComponentVersion.Dependencies)
                {
                    AddListItem(dependency);
                }
            }
        }

        /// <summary>
        /// Replaces, rather than merges, the version's settings: both are reset, then refilled from
        /// non-empty boxes. For example, Alternative "1.2" with Replacement empty saves one
        /// alternative, 1.2, and a null ReplaceWithVersion.
        /// </summary>
        private void SaveChangesButton_Click(object sender, EventArgs e)
        {
            var item = (RepositoryItem)TreeView.SelectedNode.Tag;
            item.ComponentVersion.AlternativeVersions.Clear();
            item.ComponentVersion.ReplaceWithVersion = null;
            if (!AlternativeVersion.Text.IsNullOrEmpty())
            {
                item.ComponentVersion.AlternativeVersions.Add(new AlternativeVersion { Number = AlternativeVersion.Text });
            }
            if (!ReplacementVersion.Text.IsNullOrEmpty())
            {
                item.ComponentVersion.ReplaceWithVersion = ReplacementVersion.Text;
            }
            Presenter.SaveRepositoryItem(item);
        }

        /// <summary>
        /// The presenter is told of the selection; the details arrive back through the model's
        /// RepositoryItemSelected event.
        /// </summary>
        private void TreeView_AfterSelect(object sender, TreeViewEventArgs e)
        {
            Presenter.SelectRepositoryItem((RepositoryItem)e.Node.Tag);
        }

        /// <summary>
        /// Only a confirmed choice starts a reload; Cancel keeps the current repository.
        /// </summary>
        private void FileMenuChangeDirectory_Click(object sender, EventArgs e)
        {
            var dialogResult = FolderBrowserDialog.ShowDialog();
            if (dialogResult == DialogResult.OK)
            {
                SetDirectory(FolderBrowserDialog.SelectedPath);
            }
        }

        private void HelpMenuAbout_Click(object sender, EventArgs e)
        {
            new AboutBox().ShowDialog();
        }

        /// <summary>
        /// Reloads the current root through the same disabled, background path as the first load.
        /// </summary>
        private void ViewMenuRefresh_Click(object sender, EventArgs e)
        {
            SetDirectory(Model.Repository.RootDirectory);
        }

        private void TreeView_MouseUp(object sender, MouseEventArgs e)
        {
            // A right click selects the node under the cursor, so the context menu Remove acts on
            // that node. Over empty space GetNodeAt returns null and SelectedNode becomes null, so
            // the details and actions of the version selected before go too.
            if (e.Button == MouseButtons.Right)
            {
                TreeView.SelectedNode = TreeView.GetNodeAt(e.X, e.Y);
                if (TreeView.SelectedNode == null)
                    SetVersionDetailsVisibility(false);
            }
        }

        /// <summary>
        /// Any edit, including one made by SetComponentVersion, enables saving.
        /// </summary>
        private void AlternativeVersion_TextChanged(object sender, EventArgs e)
        {
            SaveChangesButton.Enabled = true;
        }

        private void ReplacementVersion_TextChanged(object sender, EventArgs e)
        {
            SaveChangesButton.Enabled = true;
        }

        /// <summary>
        /// An empty status falls back to the repository root directory. The recursive call ends
        /// because the root is non-empty, and if both are empty an empty label is shown. This check
        /// reads Model before marshalling, on whichever thread raised the event.
        /// </summary>
        private void SetStatus(string status)
        {
            if (status.IsNullOrEmpty() && !Model.Repository.RootDirectory.IsNullOrEmpty())
            {
                SetStatus(Model.Repository.RootDirectory);
                return;
            }
            if (InvokeRequired)
            {
                Invoke(new Action<string>(SetStatus), status);
                return;
            }
            StatusLabel.Text = status;
            // Forces an immediate repaint so the new text shows while the UI thread is busy.
            StatusStrip.Refresh();
        }

        private void FileListViewContextMenuAdd_Click(object sender, EventArgs e)
        {
            AddFileToVersion();
        }

        private void FileMenuAdd_Click(object sender, EventArgs e)
        {
            AddFileToVersion();
        }

        /// <summary>
        /// The filter is reset on each call because OpenFileDialog is shared with
        /// VersionMenuRegister_Click, which sets a different filter.
        /// </summary>
        private void AddFileToVersion()
        {
            OpenFileDialog.Filter = Resources.FILTER_ALL_FILES;
            var dialogResult = OpenFileDialog.ShowDialog();
            if (dialogResult == DialogResult.OK)
            {
                Presenter.AddFileToRepository((RepositoryItem)TreeView.SelectedNode.Tag, OpenFileDialog.FileName);
            }
        }

        private void FileListViewContextMenuRemove_Click(object sender, EventArgs e)
        {
            RemoveFileFromVersion();
        }

        private void FileMenuRemove_Click(object sender, EventArgs e)
        {
            RemoveFileFromVersion();
        }

        /// <summary>
        /// Removes the file named by the first selected row; the Remove items are enabled only when
        /// exactly one row is selected.
        /// </summary>
        private void RemoveFileFromVersion()
        {
            if (VersionDetailsListView.SelectedIndices.Count == 0) return;
            var dialogResult = MessageBox.Show(Resources.REMOVE_FILE_CONFIRMATION_PROMPT,
                Resources.REMOVE_CONFIRMATION_CAPTION, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
            if (dialogResult == DialogResult.Yes)
            {
                Presenter.RemoveFileFromRepository((RepositoryItem)TreeView.SelectedNode.Tag,
                                                   VersionDetailsListView.SelectedItems[0].Text);
            }
        }

        private void FileListViewContextMenuStrip_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            SetRemoveMenuItemAvailability();
        }

        private void VersionDetailsListView_SelectedIndexChanged(object sender, EventArgs e)
        {
            SetRemoveMenuItemAvailability();
        }

        /// <summary>
        /// Runs when the context menu opens and whenever the file selection changes, so the menu
        /// items track the current selection.
        /// </summary>
        private void SetRemoveMenuItemAvailability()
        {
            if (InvokeRequired)
            {
                Invoke(new Action(SetRemoveMenuItemAvailability));
                return;
            }
            var available = VersionDetailsListView.SelectedIndices.Count == 1;
            FileListViewContextMenuRemove.Enabled = available;
            FileMenuRemove.Enabled = available;
        }

        /// <summary>
        /// A successful registration reloads the whole tree from the current root, so the new entry
        /// appears; a failure leaves the view unchanged.
        /// </summary>
        private void VersionMenuRegister_Click(object sender, EventArgs e)
        {
            OpenFileDialog.Filter = Resources.FILTER_LIBRARIES_EXECUTABLES;
            var dialogResult = OpenFileDialog.ShowDialog();
            if (dialogResult == DialogResult.OK)
            {
                var assemblyPath = OpenFileDialog.FileName;
                if (Presenter.RegisterRepositoryAssembly(assemblyPath))
                {
                    SetDirectory(Model.Repository.RootDirectory);
                }
            }
        }

        /// <summary>
        /// Passes the selected version item to the presenter; the button is shown only while a
        /// version is selected.
        /// </summary>
        private void SynchronizeButton_Click(object sender, EventArgs e)
        {
            var item = (RepositoryItem)TreeView.SelectedNode.Tag;
            Presenter.SynchronizeRepositoryItem(item);
        }
    }
}
