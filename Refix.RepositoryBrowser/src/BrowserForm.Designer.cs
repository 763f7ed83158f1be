namespace Refix.RepositoryBrowser
{
    partial class BrowserForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.MenuStrip MainMenu;
        private System.Windows.Forms.ToolStripMenuItem FileMenu;
        private System.Windows.Forms.ToolStripMenuItem FileMenuExit;
        private System.Windows.Forms.StatusStrip StatusStrip;
        private System.Windows.Forms.ImageList TreeViewImageList;
        private System.Windows.Forms.ToolStripStatusLabel StatusLabel;
        private System.Windows.Forms.ToolStripProgressBar ProgressBar;
        private System.Windows.Forms.ListView VersionDetailsListView;
        private System.Windows.Forms.ColumnHeader NameColumn;
        private System.Windows.Forms.ColumnHeader SizeColumn;
        private System.Windows.Forms.Panel VersionDetailsPanel;
        private System.Windows.Forms.TextBox ReplacementVersion;
        private System.Windows.Forms.Label ReplacementVersionLabel;
        private System.Windows.Forms.TextBox AlternativeVersion;
        private System.Windows.Forms.Label AlternativeVersionLabel;
        private System.Windows.Forms.TreeView TreeView;
        private System.Windows.Forms.SplitContainer SplitContainer;
        private System.Windows.Forms.SplitContainer ListViewSplitContainer;
        private System.Windows.Forms.ListView DependenciesListView;
        private System.Windows.Forms.ColumnHeader DependencyColumn;
        private System.Windows.Forms.ColumnHeader VersionColumn;
        private System.Windows.Forms.ToolStripMenuItem FileMenuChangeDirectory;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem1;
        private System.Windows.Forms.FolderBrowserDialog FolderBrowserDialog;
        private System.Windows.Forms.ToolStripMenuItem HelpMenu;
        private System.Windows.Forms.ToolStripMenuItem HelpMenuAbout;
        private System.Windows.Forms.ToolStripMenuItem ViewMenu;
        private System.Windows.Forms.ToolStripMenuItem ViewMenuRefresh;
        private System.Windows.Forms.ColumnHeader ModifiedColumn;
        private System.Windows.Forms.ContextMenuStrip FileListViewContextMenu;
        private System.Windows.Forms.ToolStripMenuItem FileListViewContextMenuAdd;
        private System.Windows.Forms.ToolStripMenuItem FileListViewContextMenuRemove;
        private System.Windows.Forms.ToolStripMenuItem FileMenuAdd;
        private System.Windows.Forms.ToolStripMenuItem FileMenuRemove;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem2;
        private System.Windows.Forms.OpenFileDialog OpenFileDialog;
        private System.Windows.Forms.ToolStripMenuItem VersionMenu;
        private System.Windows.Forms.ToolStripMenuItem VersionMenuUnregister;
        private System.Windows.Forms.ContextMenuStrip TreeViewContextMenu;
        private System.Windows.Forms.ToolStripMenuItem TreeViewContextMenuRemove;
        private System.Windows.Forms.ToolStripMenuItem VersionMenuRegister;
        private System.Windows.Forms.Button UploadButton;
        private System.Windows.Forms.Button SaveChangesButton;
        private System.Windows.Forms.ToolStripStatusLabel CurrentActionLabel;
        private System.Windows.Forms.BindingSource RepositoryBindingSource;
        private System.Windows.Forms.Button SynchronizeButton;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BrowserForm));
            this.SplitContainer = new System.Windows.Forms.SplitContainer();
            this.TreeView = new System.Windows.Forms.TreeView();
            this.TreeViewContextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.TreeViewContextMenuRemove = new System.Windows.Forms.ToolStripMenuItem();
            this.TreeViewImageList = new System.Windows.Forms.ImageList(this.components);
            this.ListViewSplitContainer = new System.Windows.Forms.SplitContainer();
            this.VersionDetailsListView = new System.Windows.Forms.ListView();
            this.NameColumn = new System.Windows.Forms.ColumnHeader();
            this.SizeColumn = new System.Windows.Forms.ColumnHeader();
            this.ModifiedColumn = new System.Windows.Forms.ColumnHeader();
            this.FileListViewContextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.FileListViewContextMenuAdd = new System.Windows.Forms.ToolStripMenuItem();
            this.FileListViewContextMenuRemove = new System.Windows.Forms.ToolStripMenuItem();
            this.DependenciesListView = new System.Windows.Forms.ListView();
            this.DependencyColumn = new System.Windows.Forms.ColumnHeader();
            this.VersionColumn = new System.Windows.Forms.ColumnHeader();
            this.VersionDetailsPanel = new System.Windows.Forms.Panel();
            this.SynchronizeButton = new System.Windows.Forms.Button();
            this.UploadButton = new System.Windows.Forms.Button();
            this.SaveChangesButton = new System.Windows.Forms.Button();
            this.ReplacementVersion = new System.Windows.Forms.TextBox();
            this.ReplacementVersionLabel = new System.Windows.Forms.Label();
            this.AlternativeVersion = new System.Windows.Forms.TextBox();
            this.AlternativeVersionLabel = new System.Windows.Forms.Label();
            this.MainMenu = new System.Windows.Forms.MenuStrip();
            this.FileMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.FileMenuChangeDirectory = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
            this.FileMenuAdd = new System.Windows.Forms.ToolStripMenuItem();
            this.FileMenuRemove = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripSeparator();
            this.FileMenuExit = new System.Windows.Forms.ToolStripMenuItem();
            this.VersionMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.VersionMenuRegister = new System.Windows.Forms.ToolStripMenuItem();
            this.VersionMenuUnregister = new System.Windows.Forms.ToolStripMenuItem();
            this.ViewMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.ViewMenuRefresh = new System.Windows.Forms.ToolStripMenuItem();
            this.HelpMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.HelpMenuAbout = new System.Windows.Forms.ToolStripMenuItem();
            this.StatusStrip = new System.Windows.Forms.StatusStrip();
            this.StatusLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.CurrentActionLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.ProgressBar = new System.Windows.Forms.ToolStripProgressBar();
            this.FolderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();
            this.OpenFileDialog = new System.Windows.Forms.OpenFileDialog();
            this.RepositoryBindingSource = new System.Windows.Forms.BindingSource(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.SplitContainer)).BeginInit();
            this.SplitContainer.Panel1.SuspendLayout();
            this.SplitContainer.Panel2.SuspendLayout();
            this.SplitContainer.SuspendLayout();
            this.TreeViewContextMenu.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ListViewSplitContainer)).BeginInit();
            this.ListViewSplitContainer.Panel1.SuspendLayout();
            this.ListViewSplitContainer.Panel2.SuspendLayout();
            this.ListViewSplitContainer.SuspendLayout();
            this.FileListViewContextMenu.SuspendLayout();
            this.VersionDetailsPanel.SuspendLayout();
            this.MainMenu.SuspendLayout();
            this.StatusStrip.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.RepositoryBindingSource)).BeginInit();
            this.SuspendLayout();
            // 
            // SplitContainer
            // 
            resources.ApplyResources(this.SplitContainer, "SplitContainer");
            this.SplitContainer.Name = "SplitContainer";
            // 
            // SplitContainer.Panel1
            // 
            this.SplitContainer.Panel1.Controls.Add(this.TreeView);
            // 
            // SplitContainer.Panel2
            // 
            this.SplitContainer.Panel2.Controls.Add(this.ListViewSplitContainer);
            this.SplitContainer.Panel2.Controls.Add(this.VersionDetailsPanel);
            // 
            // TreeView
            // 
            this.TreeView.ContextMenuStrip = this.TreeViewContextMenu;
            resources.ApplyResources(this.TreeView, "TreeView");
            this.TreeView.ImageList = this.TreeViewImageList;
            this.TreeView.Name = "TreeView";
            this.TreeView.AfterCollapse += new System.Windows.Forms.TreeViewEventHandler(this.TreeView_AfterCollapse);
            this.TreeView.BeforeExpand += new System.Windows.Forms.TreeViewCancelEventHandler(this.TreeView_BeforeExpand);
            this.TreeView.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.TreeView_AfterSelect);
            this.TreeView.MouseUp += new System.Windows.Forms.MouseEventHandler(this.TreeView_MouseUp);
            // 
            // TreeViewContextMenu
            // 
            this.TreeViewContextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.TreeViewContextMenuRemove});
            this.TreeViewContextMenu.Name = "TreeViewContextMenuStrip";
            resources.ApplyResources(this.TreeViewContextMenu, "TreeViewContextMenu");
            // 
            // TreeViewContextMenuRemove
            // 
            this.TreeViewContextMenuRemove.Name = "TreeViewContextMenuRemove";
            resources.ApplyResources(this.TreeViewContextMenuRemove, "TreeViewContextMenuRemove");
            this.TreeViewContextMenuRemove.Click += new System.EventHandler(this.TreeViewContextMenuRemove_Click);
            // 
            // TreeViewImageList
            // 
            this.TreeViewImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("TreeViewImageList.ImageStream")));
            this.TreeViewImageList.TransparentColor = System.Drawing.Color.Transparent;
            this.TreeViewImageList.Images.SetKeyName(0, "component.png");
            this.TreeViewImageList.Images.SetKeyName(1, "folder.png");
            this.TreeViewImageList.Images.SetKeyName(2, "folder_closed.png");
            this.TreeViewImageList.Images.SetKeyName(3, "arrow_right_green.png");
            this.TreeViewImageList.Images.SetKeyName(4, "component_red.png");
            this.TreeViewImageList.Images.SetKeyName(5, "components.png");
            // 
            // ListViewSplitContainer
            // 
            resources.ApplyResources(this.ListViewSplitContainer, "ListViewSplitContainer");
            this.ListViewSplitContainer.Name = "ListViewSplitContainer";
            // 
            // ListViewSplitContainer.Panel1
            // 
            this.ListViewSplitContainer.Panel1.Controls.Add(this.VersionDetailsListView);
            // 
            // ListViewSplitContainer.Panel2
            // 
            this.ListViewSplitContainer.Panel2.Controls.Add(this.DependenciesListView);
            // 
            // VersionDetailsListView
            // 
            this.VersionDetailsListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.NameColumn,
            this.SizeColumn,
            this.ModifiedColumn});
            this.VersionDetailsListView.ContextMenuStrip = this.FileListViewContextMenu;
            resources.ApplyResources(this.VersionDetailsListView, "VersionDetailsListView");
            this.VersionDetailsListView.Name = "VersionDetailsListView";
            this.VersionDetailsListView.UseCompatibleStateImageBehavior = false;
            this.VersionDetailsListView.View = System.Windows.Forms.View.Details;
            this.VersionDetailsListView.SelectedIndexChanged += new System.EventHandler(this.VersionDetailsListView_SelectedIndexChanged);
            // 
            // NameColumn
            // 
            resources.ApplyResources(this.NameColumn, "NameColumn");
            // 
            // SizeColumn
            // 
            resources.ApplyResources(this.SizeColumn, "SizeColumn");
            // 
            // ModifiedColumn
            // 
            resources.ApplyResources(this.ModifiedColumn, "ModifiedColumn");
            // 
            // FileListViewContextMenu
            // 
            this.FileListViewContextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.FileListViewContextMenuAdd,
            this.FileListViewContextMenuRemove});
            this.FileListViewContextMenu.Name = "FileListViewContextMenuStrip";
            resources.ApplyResources(this.FileListViewContextMenu, "FileListViewContextMenu");
            this.FileListViewContextMenu.Opening += new System.ComponentModel.CancelEventHandler(this.FileListViewContextMenuStrip_Opening);
            // 
            // FileListViewContextMenuAdd
            // 
            this.FileListViewContextMenuAdd.Name = "FileListViewContextMenuAdd";
            resources.ApplyResources(this.FileListViewContextMenuAdd, "FileListViewContextMenuAdd");
            this.FileListViewContextMenuAdd.Click += new System.EventHandler(this.FileListViewContextMenuAdd_Click);
            // 
            // FileListViewContextMenuRemove
            // 
            this.FileListViewContextMenuRemove.Name = "FileListViewContextMenuRemove";
            resources.ApplyResources(this.FileListViewContextMenuRemove, "FileListViewContextMenuRemove");
            this.FileListViewContextMenuRemove.Click += new System.EventHandler(this.FileListViewContextMenuRemove_Click);
            // 
            // DependenciesListView
            // 
            this.DependenciesListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.DependencyColumn,
            this.VersionColumn});
            resources.ApplyResources(this.DependenciesListView, "DependenciesListView");
            this.DependenciesListView.Name = "DependenciesListView";
            this.DependenciesListView.UseCompatibleStateImageBehavior = false;
            this.DependenciesListView.View = System.Windows.Forms.View.Details;
            // 
            // DependencyColumn
            // 
            resources.ApplyResources(this.DependencyColumn, "DependencyColumn");
            // 
            // VersionColumn
            // 
            resources.ApplyResources(this.VersionColumn, "VersionColumn");
            // 
            // VersionDetailsPanel
            // 
            this.VersionDetailsPanel.Controls.Add(this.SynchronizeButton);
            this.VersionDetailsPanel.Controls.Add(this.UploadButton);
            this.VersionDetailsPanel.Controls.Add(this.SaveChangesButton);
            this.VersionDetailsPanel.Controls.Add(this.ReplacementVersion);
            this.VersionDetailsPanel.Controls.Add(this.ReplacementVersionLabel);
            this.VersionDetailsPanel.Controls.Add(this.AlternativeVersion);
            this.VersionDetailsPanel.Controls.Add(this.AlternativeVersionLabel);
            resources.ApplyResources(this.VersionDetailsPanel, "VersionDetailsPanel");
            this.VersionDetailsPanel.Name = "VersionDetailsPanel";
            // 
            // SynchronizeButton
            // 
            resources.ApplyResources(this.SynchronizeButton, "SynchronizeButton");
            this.SynchronizeButton.Name = "SynchronizeButton";
            this.SynchronizeButton.UseVisualStyleBackColor = true;
            this.SynchronizeButton.Click += new System.EventHandler(this.SynchronizeButton_Click);
            // 
            // UploadButton
            // 
            resources.ApplyResources(this.UploadButton, "UploadButton");
            this.UploadButton.Name = "UploadButton";
            this.UploadButton.UseVisualStyleBackColor = true;
            this.UploadButton.Click += new System.EventHandler(this.UploadButton_Click);
            // 
            // SaveChangesButton
            // 
            resources.ApplyResources(this.SaveChangesButton, "SaveChangesButton");
            this.SaveChangesButton.Name = "SaveChangesButton";
            this.SaveChangesButton.UseVisualStyleBackColor = true;
            this.SaveChangesButton.Click += new System.EventHandler(this.SaveChangesButton_Click);
            // 
            // ReplacementVersion
            // 
            resources.ApplyResources(this.ReplacementVersion, "ReplacementVersion");
            this.ReplacementVersion.Name = "ReplacementVersion";
            this.ReplacementVersion.TextChanged += new System.EventHandler(this.ReplacementVersion_TextChanged);
            // 
            // ReplacementVersionLabel
            // 
            resources.ApplyResources(this.ReplacementVersionLabel, "ReplacementVersionLabel");
            this.ReplacementVersionLabel.Name = "ReplacementVersionLabel";
            // 
            // AlternativeVersion
            // 
            resources.ApplyResources(this.AlternativeVersion, "AlternativeVersion");
            this.AlternativeVersion.Name = "AlternativeVersion";
            this.AlternativeVersion.TextChanged += new System.EventHandler(this.AlternativeVersion_TextChanged);
            // 
            // AlternativeVersionLabel
            // 
            resources.ApplyResources(this.AlternativeVersionLabel, "AlternativeVersionLabel");
            this.AlternativeVersionLabel.Name = "AlternativeVersionLabel";
            // 
            // MainMenu
            // 
            this.MainMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.FileMenu,
            this.VersionMenu,
            this.ViewMenu,
            this.HelpMenu});
            resources.ApplyResources(this.MainMenu, "MainMenu");
            this.MainMenu.Name = "MainMenu";
            // 
            // FileMenu
            // 
            this.FileMenu.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.FileMenuChangeDirectory,
            this.toolStripMenuItem1,
            this.FileMenuAdd,
            this.FileMenuRemove,
            this.toolStripMenuItem2,
            this.FileMenuExit});
            this.FileMenu.Name = "FileMenu";
            resources.ApplyResources(this.FileMenu, "FileMenu");
            // 
            // FileMenuChangeDirectory
            // 
            this.FileMenuChangeDirectory.Name = "FileMenuChangeDirectory";
            resources.ApplyResources(this.FileMenuChangeDirectory, "FileMenuChangeDirectory");
            this.FileMenuChangeDirectory.Click += new System.EventHandler(this.FileMenuChangeDirectory_Click);
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            resources.ApplyResources(this.toolStripMenuItem1, "toolStripMenuItem1");
            // 
            // FileMenuAdd
            // 
            resources.ApplyResources(this.FileMenuAdd, "FileMenuAdd");
            this.FileMenuAdd.Name = "FileMenuAdd";
            this.FileMenuAdd.Click += new System.EventHandler(this.FileMenuAdd_Click);
            // 
            // FileMenuRemove
            // 
            resources.ApplyResources(this.FileMenuRemove, "FileMenuRemove");
            this.FileMenuRemove.Name = "FileMenuRemove";
            this.FileMenuRemove.Click += new System.EventHandler(this.FileMenuRemove_Click);
            // 
            // toolStripMenuItem2
            // 
            this.toolStripMenuItem2.Name = "toolStripMenuItem2";
            resources.ApplyResources(this.toolStripMenuItem2, "toolStripMenuItem2");
            // 
            // FileMenuExit
            // 
            this.FileMenuExit.Name = "FileMenuExit";
            resources.ApplyResources(this.FileMenuExit, "FileMenuExit");
            this.FileMenuExit.Click += new System.EventHandler(this.FileMenuExit_Click);
            // 
            // VersionMenu
            // 
            this.VersionMenu.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.VersionMenuRegister,
            this.VersionMenuUnregister});
            this.VersionMenu.Name = "VersionMenu";
            resources.ApplyResources(this.VersionMenu, "VersionMenu");
            // 
            // VersionMenuRegister
            // 
            this.VersionMenuRegister.Name = "VersionMenuRegister";
            resources.ApplyResources(this.VersionMenuRegister, "VersionMenuRegister");
            this.VersionMenuRegister.Click += new System.EventHandler(this.VersionMenuRegister_Click);
            // 
            // VersionMenuUnregister
            // 
            this.VersionMenuUnregister.Name = "VersionMenuUnregister";
            resources.ApplyResources(this.VersionMenuUnregister, "VersionMenuUnregister");
            this.VersionMenuUnregister.Click += new System.EventHandler(this.VersionMenuUnregister_Click);
            // 
            // ViewMenu
            // 
            this.ViewMenu.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ViewMenuRefresh});
            this.ViewMenu.Name = "ViewMenu";
            resources.ApplyResources(this.ViewMenu, "ViewMenu");
            // 
            // ViewMenuRefresh
            // 
            this.ViewMenuRefresh.Name = "ViewMenuRefresh";
            resources.ApplyResources(this.ViewMenuRefresh, "ViewMenuRefresh");
            this.ViewMenuRefresh.Click += new System.EventHandler(this.ViewMenuRefresh_Click);
            // 
            // HelpMenu
            // 
            this.HelpMenu.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.HelpMenuAbout});
            this.HelpMenu.Name = "HelpMenu";
            resources.ApplyResources(this.HelpMenu, "HelpMenu");
            // 
            // HelpMenuAbout
            // 
            this.HelpMenuAbout.Name = "HelpMenuAbout";
            resources.ApplyResources(this.HelpMenuAbout, "HelpMenuAbout");
            this.HelpMenuAbout.Click += new System.EventHandler(this.HelpMenuAbout_Click);
            // 
            // StatusStrip
            // 
            this.StatusStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.StatusLabel,
            this.CurrentActionLabel,
            this.ProgressBar});
            resources.ApplyResources(this.StatusStrip, "StatusStrip");
            this.StatusStrip.Name = "StatusStrip";
            // 
            // StatusLabel
            // 
            this.StatusLabel.Name = "StatusLabel";
            resources.ApplyResources(this.StatusLabel, "StatusLabel");
            this.StatusLabel.Spring = true;
            // 
            // CurrentActionLabel
            // 
            this.CurrentActionLabel.Name = "CurrentActionLabel";
            resources.ApplyResources(this.CurrentActionLabel, "CurrentActionLabel");
            // 
            // ProgressBar
            // 
            this.ProgressBar.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.ProgressBar.Name = "ProgressBar";
            resources.ApplyResources(this.ProgressBar, "ProgressBar");
            // 
            // FolderBrowserDialog
            // 
            this.FolderBrowserDialog.ShowNewFolderButton = false;
            // 
            // OpenFileDialog
            // 
            resources.ApplyResources(this.OpenFileDialog, "OpenFileDialog");
            // 
            // BrowserForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.SplitContainer);
            this.Controls.Add(this.StatusStrip);
            this.Controls.Add(this.MainMenu);
            this.MainMenuStrip = this.MainMenu;
            this.Name = "BrowserForm";
            this.SplitContainer.Panel1.ResumeLayout(false);
            this.SplitContainer.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.SplitContainer)).EndInit();
            this.SplitContainer.ResumeLayout(false);
            this.TreeViewContextMenu.ResumeLayout(false);
            this.ListViewSplitContainer.Panel1.ResumeLayout(false);
            this.ListViewSplitContainer.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.ListViewSplitContainer)).EndInit();
            this.ListViewSplitContainer.ResumeLayout(false);
            this.FileListViewContextMenu.ResumeLayout(false);
            this.VersionDetailsPanel.ResumeLayout(false);
            this.VersionDetailsPanel.PerformLayout();
            this.MainMenu.ResumeLayout(false);
            this.MainMenu.PerformLayout();
            this.StatusStrip.ResumeLayout(false);
            this.StatusStrip.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.RepositoryBindingSource)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
