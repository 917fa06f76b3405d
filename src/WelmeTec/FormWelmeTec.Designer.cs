namespace WelmeTec
{
    partial class FormWelmeTec
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormWelmeTec));
            this.menuStripMain = new System.Windows.Forms.MenuStrip();
            this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.connectToAssembleSiteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.recentSiteProjectViewToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.specifyParametersFileLocationToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.refreshToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.projectsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.viewsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.statusStripMain = new System.Windows.Forms.StatusStrip();
            this.toolStripStatusLabelProject = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripStatusLabelView = new System.Windows.Forms.ToolStripStatusLabel();
            this.splitContainerMain = new System.Windows.Forms.SplitContainer();
            this.splitContainerViewer = new System.Windows.Forms.SplitContainer();
            this.treeListViewData = new BrightIdeasSoftware.TreeListView();
            this.contextMenuStripTreeListView = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.toolStripMenuItemCopyToeTakeoffBridgeSelected = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemCopyToeTakeoffBridgeChecked = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripMenuItemZoomToSelectedItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemHiliteItemsSelected = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemHiliteItemsChecked = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripMenuItemCheckSelected = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemUnCheckSelected = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripMenuItemHideSelected = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemShowSelected = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemHideAll = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemShowAll = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemHideChecked = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemShowChecked = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemHideAssignedToSage = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemShowAssignedToSage = new System.Windows.Forms.ToolStripMenuItem();
            this.treeListViewProperties = new BrightIdeasSoftware.TreeListView();
            this.olvColumnPropertyName = new BrightIdeasSoftware.OLVColumn();
            this.olvColumnPropertyValue = new BrightIdeasSoftware.OLVColumn();
            this.contextMenuStripProperties = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.toolStripMenuItemShowProperties = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemSaveeTakeoffMappings = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripMenuItemShowUserPropertiesOnly = new System.Windows.Forms.ToolStripMenuItem();
            this.timerTreeListviewDataChecked = new System.Windows.Forms.Timer(this.components);
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.menuStripMain.SuspendLayout();
            this.statusStripMain.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerMain)).BeginInit();
            this.splitContainerMain.Panel1.SuspendLayout();
            this.splitContainerMain.Panel2.SuspendLayout();
            this.splitContainerMain.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerViewer)).BeginInit();
            this.splitContainerViewer.Panel1.SuspendLayout();
            this.splitContainerViewer.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.treeListViewData)).BeginInit();
            this.contextMenuStripTreeListView.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.treeListViewProperties)).BeginInit();
            this.contextMenuStripProperties.SuspendLayout();
            this.SuspendLayout();
            // 
            // menuStripMain
            // 
            this.menuStripMain.GripMargin = new System.Windows.Forms.Padding(2, 2, 0, 2);
            this.menuStripMain.GripStyle = System.Windows.Forms.ToolStripGripStyle.Visible;
            this.menuStripMain.ImageScalingSize = new System.Drawing.Size(32, 32);
            this.menuStripMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileToolStripMenuItem,
            this.projectsToolStripMenuItem,
            this.viewsToolStripMenuItem});
            this.menuStripMain.Location = new System.Drawing.Point(0, 0);
            this.menuStripMain.Name = "menuStripMain";
            this.menuStripMain.Size = new System.Drawing.Size(2292, 42);
            this.menuStripMain.TabIndex = 0;
            // 
            // fileToolStripMenuItem
            // 
            this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.connectToAssembleSiteToolStripMenuItem,
            this.recentSiteProjectViewToolStripMenuItem,
            this.specifyParametersFileLocationToolStripMenuItem,
            this.refreshToolStripMenuItem});
            this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
            this.fileToolStripMenuItem.Size = new System.Drawing.Size(72, 38);
            this.fileToolStripMenuItem.Text = "File";
            this.fileToolStripMenuItem.DropDownOpening += new System.EventHandler(this.fileToolStripMenuItem_DropDownOpening);
            // 
            // connectToAssembleSiteToolStripMenuItem
            // 
            this.connectToAssembleSiteToolStripMenuItem.Name = "connectToAssembleSiteToolStripMenuItem";
            this.connectToAssembleSiteToolStripMenuItem.Size = new System.Drawing.Size(426, 44);
            this.connectToAssembleSiteToolStripMenuItem.Text = "Connect To Assemble Site";
            this.connectToAssembleSiteToolStripMenuItem.Click += new System.EventHandler(this.connectToAssembleSiteToolStripMenuItem_Click);
            // 
            // recentSiteProjectViewToolStripMenuItem
            // 
            this.recentSiteProjectViewToolStripMenuItem.Name = "recentSiteProjectViewToolStripMenuItem";
            this.recentSiteProjectViewToolStripMenuItem.Size = new System.Drawing.Size(426, 44);
            this.recentSiteProjectViewToolStripMenuItem.Text = "Recent Site\\Project\\View";
            // 
            // specifyParametersFileLocationToolStripMenuItem
            // 
            this.specifyParametersFileLocationToolStripMenuItem.Name = "specifyParametersFileLocationToolStripMenuItem";
            this.specifyParametersFileLocationToolStripMenuItem.Size = new System.Drawing.Size(426, 44);
            this.specifyParametersFileLocationToolStripMenuItem.Text = "Specify Settings Location";
            this.specifyParametersFileLocationToolStripMenuItem.Click += new System.EventHandler(this.specifyParametersFileLocationToolStripMenuItem_Click);
            // 
            // refreshToolStripMenuItem
            // 
            this.refreshToolStripMenuItem.Enabled = false;
            this.refreshToolStripMenuItem.Name = "refreshToolStripMenuItem";
            this.refreshToolStripMenuItem.Size = new System.Drawing.Size(426, 44);
            this.refreshToolStripMenuItem.Text = "Refresh";
            this.refreshToolStripMenuItem.Click += new System.EventHandler(this.refreshToolStripMenuItem_Click);
            // 
            // projectsToolStripMenuItem
            // 
            this.projectsToolStripMenuItem.Enabled = false;
            this.projectsToolStripMenuItem.Name = "projectsToolStripMenuItem";
            this.projectsToolStripMenuItem.Size = new System.Drawing.Size(118, 38);
            this.projectsToolStripMenuItem.Text = "Projects";
            this.projectsToolStripMenuItem.DropDownItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.projectsToolStripMenuItem_DropDownItemClicked);
            // 
            // viewsToolStripMenuItem
            // 
            this.viewsToolStripMenuItem.Enabled = false;
            this.viewsToolStripMenuItem.Name = "viewsToolStripMenuItem";
            this.viewsToolStripMenuItem.Size = new System.Drawing.Size(96, 38);
            this.viewsToolStripMenuItem.Text = "Views";
            this.viewsToolStripMenuItem.DropDownItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.viewsToolStripMenuItem_DropDownItemClicked);
            // 
            // statusStripMain
            // 
            this.statusStripMain.ImageScalingSize = new System.Drawing.Size(32, 32);
            this.statusStripMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripStatusLabelProject,
            this.toolStripStatusLabelView});
            this.statusStripMain.Location = new System.Drawing.Point(0, 975);
            this.statusStripMain.Name = "statusStripMain";
            this.statusStripMain.Padding = new System.Windows.Forms.Padding(2, 0, 28, 0);
            this.statusStripMain.Size = new System.Drawing.Size(2292, 42);
            this.statusStripMain.TabIndex = 1;
            this.statusStripMain.Text = "statusStripWelmeTec";
            // 
            // toolStripStatusLabelProject
            // 
            this.toolStripStatusLabelProject.Name = "toolStripStatusLabelProject";
            this.toolStripStatusLabelProject.Size = new System.Drawing.Size(93, 32);
            this.toolStripStatusLabelProject.Text = "Project:";
            // 
            // toolStripStatusLabelView
            // 
            this.toolStripStatusLabelView.Name = "toolStripStatusLabelView";
            this.toolStripStatusLabelView.Size = new System.Drawing.Size(71, 32);
            this.toolStripStatusLabelView.Text = "View:";
            // 
            // splitContainerMain
            // 
            this.splitContainerMain.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.splitContainerMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainerMain.Location = new System.Drawing.Point(0, 42);
            this.splitContainerMain.Margin = new System.Windows.Forms.Padding(6);
            this.splitContainerMain.Name = "splitContainerMain";
            // 
            // splitContainerMain.Panel1
            // 
            this.splitContainerMain.Panel1.Controls.Add(this.splitContainerViewer);
            // 
            // splitContainerMain.Panel2
            // 
            this.splitContainerMain.Panel2.Controls.Add(this.treeListViewProperties);
            this.splitContainerMain.Size = new System.Drawing.Size(2292, 933);
            this.splitContainerMain.SplitterDistance = 1662;
            this.splitContainerMain.SplitterWidth = 8;
            this.splitContainerMain.TabIndex = 2;
            // 
            // splitContainerViewer
            // 
            this.splitContainerViewer.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.splitContainerViewer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainerViewer.Location = new System.Drawing.Point(0, 0);
            this.splitContainerViewer.Margin = new System.Windows.Forms.Padding(6);
            this.splitContainerViewer.Name = "splitContainerViewer";
            this.splitContainerViewer.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitContainerViewer.Panel1
            // 
            this.splitContainerViewer.Panel1.Controls.Add(this.treeListViewData);
            this.splitContainerViewer.Size = new System.Drawing.Size(1662, 933);
            this.splitContainerViewer.SplitterDistance = 222;
            this.splitContainerViewer.SplitterWidth = 8;
            this.splitContainerViewer.TabIndex = 0;
            // 
            // treeListViewData
            // 
            this.treeListViewData.CellEditUseWholeCell = false;
            this.treeListViewData.CheckBoxes = true;
            this.treeListViewData.CheckedAspectName = "Chckd";
            this.treeListViewData.ContextMenuStrip = this.contextMenuStripTreeListView;
            this.treeListViewData.Cursor = System.Windows.Forms.Cursors.Default;
            this.treeListViewData.Dock = System.Windows.Forms.DockStyle.Fill;
            this.treeListViewData.FullRowSelect = true;
            this.treeListViewData.HideSelection = false;
            this.treeListViewData.HierarchicalCheckboxes = true;
            this.treeListViewData.Location = new System.Drawing.Point(0, 0);
            this.treeListViewData.Margin = new System.Windows.Forms.Padding(6);
            this.treeListViewData.Name = "treeListViewData";
            this.treeListViewData.ShowGroups = false;
            this.treeListViewData.ShowImagesOnSubItems = true;
            this.treeListViewData.Size = new System.Drawing.Size(1660, 220);
            this.treeListViewData.TabIndex = 0;
            this.treeListViewData.UnfocusedSelectedBackColor = System.Drawing.Color.LightBlue;
            this.treeListViewData.UseCompatibleStateImageBehavior = false;
            this.treeListViewData.UseFilterIndicator = true;
            this.treeListViewData.UseFiltering = true;
            this.treeListViewData.View = System.Windows.Forms.View.Details;
            this.treeListViewData.VirtualMode = true;
            this.treeListViewData.FormatRow += new System.EventHandler<BrightIdeasSoftware.FormatRowEventArgs>(this.treeListViewData_FormatRow);
            this.treeListViewData.SelectionChanged += new System.EventHandler(this.treeListViewData_SelectionChanged);
            this.treeListViewData.ItemChecked += new System.Windows.Forms.ItemCheckedEventHandler(this.treeListViewData_ItemChecked);
            this.treeListViewData.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.treeListViewData_ItemDrag);
            this.treeListViewData.Click += new System.EventHandler(this.treeListViewData_Click);
            // 
            // contextMenuStripTreeListView
            // 
            this.contextMenuStripTreeListView.ImageScalingSize = new System.Drawing.Size(32, 32);
            this.contextMenuStripTreeListView.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItemCopyToeTakeoffBridgeSelected,
            this.toolStripMenuItemCopyToeTakeoffBridgeChecked,
            this.toolStripSeparator2,
            this.toolStripMenuItemZoomToSelectedItem,
            this.toolStripMenuItemHiliteItemsSelected,
            this.toolStripMenuItemHiliteItemsChecked,
            this.toolStripSeparator3,
            this.toolStripMenuItemCheckSelected,
            this.toolStripMenuItemUnCheckSelected,
            this.toolStripSeparator4,
            this.toolStripMenuItemHideSelected,
            this.toolStripMenuItemShowSelected,
            this.toolStripMenuItemHideAll,
            this.toolStripMenuItemShowAll,
            this.toolStripMenuItemHideChecked,
            this.toolStripMenuItemShowChecked,
            this.toolStripMenuItemHideAssignedToSage,
            this.toolStripMenuItemShowAssignedToSage});
            this.contextMenuStripTreeListView.Name = "contextMenuStripTreeListView";
            this.contextMenuStripTreeListView.ShowCheckMargin = true;
            this.contextMenuStripTreeListView.ShowImageMargin = false;
            this.contextMenuStripTreeListView.Size = new System.Drawing.Size(461, 622);
            this.contextMenuStripTreeListView.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStripTreeListView_Opening);
            // 
            // toolStripMenuItemCopyToeTakeoffBridgeSelected
            // 
            this.toolStripMenuItemCopyToeTakeoffBridgeSelected.Name = "toolStripMenuItemCopyToeTakeoffBridgeSelected";
            this.toolStripMenuItemCopyToeTakeoffBridgeSelected.Size = new System.Drawing.Size(460, 40);
            this.toolStripMenuItemCopyToeTakeoffBridgeSelected.Text = "Copy to eTakeoff Bridge (Selected)";
            this.toolStripMenuItemCopyToeTakeoffBridgeSelected.Click += new System.EventHandler(this.toolStripMenuItemCopyToeTakeoffBridgeSelected_Click);
            // 
            // toolStripMenuItemCopyToeTakeoffBridgeChecked
            // 
            this.toolStripMenuItemCopyToeTakeoffBridgeChecked.Name = "toolStripMenuItemCopyToeTakeoffBridgeChecked";
            this.toolStripMenuItemCopyToeTakeoffBridgeChecked.Size = new System.Drawing.Size(460, 40);
            this.toolStripMenuItemCopyToeTakeoffBridgeChecked.Text = "Copy to eTakeoff Bridge (Checked)";
            this.toolStripMenuItemCopyToeTakeoffBridgeChecked.Click += new System.EventHandler(this.toolStripMenuItemCopyToeTakeoffBridgeChecked_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(457, 6);
            // 
            // toolStripMenuItemZoomToSelectedItem
            // 
            this.toolStripMenuItemZoomToSelectedItem.Checked = true;
            this.toolStripMenuItemZoomToSelectedItem.CheckState = System.Windows.Forms.CheckState.Checked;
            this.toolStripMenuItemZoomToSelectedItem.Name = "toolStripMenuItemZoomToSelectedItem";
            this.toolStripMenuItemZoomToSelectedItem.Size = new System.Drawing.Size(460, 40);
            this.toolStripMenuItemZoomToSelectedItem.Text = "Zoom To Selected Item";
            this.toolStripMenuItemZoomToSelectedItem.Click += new System.EventHandler(this.toolStripMenuItemZoomToSelectedItem_Click);
            // 
            // toolStripMenuItemHiliteItemsSelected
            // 
            this.toolStripMenuItemHiliteItemsSelected.Name = "toolStripMenuItemHiliteItemsSelected";
            this.toolStripMenuItemHiliteItemsSelected.Size = new System.Drawing.Size(460, 40);
            this.toolStripMenuItemHiliteItemsSelected.Text = "Hilite Items (Selected)";
            this.toolStripMenuItemHiliteItemsSelected.Click += new System.EventHandler(this.toolStripMenuItemHiliteItemsSelected_Click);
            // 
            // toolStripMenuItemHiliteItemsChecked
            // 
            this.toolStripMenuItemHiliteItemsChecked.Name = "toolStripMenuItemHiliteItemsChecked";
            this.toolStripMenuItemHiliteItemsChecked.Size = new System.Drawing.Size(460, 40);
            this.toolStripMenuItemHiliteItemsChecked.Text = "Hilite Items (Checked)";
            this.toolStripMenuItemHiliteItemsChecked.Click += new System.EventHandler(this.toolStripMenuItemHiliteItemsChecked_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(457, 6);
            // 
            // toolStripMenuItemCheckSelected
            // 
            this.toolStripMenuItemCheckSelected.Name = "toolStripMenuItemCheckSelected";
            this.toolStripMenuItemCheckSelected.Size = new System.Drawing.Size(460, 40);
            this.toolStripMenuItemCheckSelected.Text = "Check Selected";
            this.toolStripMenuItemCheckSelected.Click += new System.EventHandler(this.toolStripMenuItemCheckSelected_Click);
            // 
            // toolStripMenuItemUnCheckSelected
            // 
            this.toolStripMenuItemUnCheckSelected.Name = "toolStripMenuItemUnCheckSelected";
            this.toolStripMenuItemUnCheckSelected.Size = new System.Drawing.Size(460, 40);
            this.toolStripMenuItemUnCheckSelected.Text = "Uncheck Selected";
            this.toolStripMenuItemUnCheckSelected.Click += new System.EventHandler(this.toolStripMenuItemUnCheckSelected_Click);
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            this.toolStripSeparator4.Size = new System.Drawing.Size(457, 6);
            // 
            // toolStripMenuItemHideSelected
            // 
            this.toolStripMenuItemHideSelected.Name = "toolStripMenuItemHideSelected";
            this.toolStripMenuItemHideSelected.Size = new System.Drawing.Size(460, 40);
            this.toolStripMenuItemHideSelected.Text = "Hide Selected";
            this.toolStripMenuItemHideSelected.Click += new System.EventHandler(this.toolStripMenuItemHideSelected_Click);
            // 
            // toolStripMenuItemShowSelected
            // 
            this.toolStripMenuItemShowSelected.Name = "toolStripMenuItemShowSelected";
            this.toolStripMenuItemShowSelected.Size = new System.Drawing.Size(460, 40);
            this.toolStripMenuItemShowSelected.Text = "Show Selected";
            this.toolStripMenuItemShowSelected.Click += new System.EventHandler(this.toolStripMenuItemShowSelected_Click);
            // 
            // toolStripMenuItemHideAll
            // 
            this.toolStripMenuItemHideAll.Name = "toolStripMenuItemHideAll";
            this.toolStripMenuItemHideAll.Size = new System.Drawing.Size(460, 40);
            this.toolStripMenuItemHideAll.Text = "Hide All";
            this.toolStripMenuItemHideAll.Click += new System.EventHandler(this.toolStripMenuItemHideAll_Click);
            // 
            // toolStripMenuItemShowAll
            // 
            this.toolStripMenuItemShowAll.Name = "toolStripMenuItemShowAll";
            this.toolStripMenuItemShowAll.Size = new System.Drawing.Size(460, 40);
            this.toolStripMenuItemShowAll.Text = "Show All";
            this.toolStripMenuItemShowAll.Click += new System.EventHandler(this.toolStripMenuItemShowAll_Click);
            // 
            // toolStripMenuItemHideChecked
            // 
            this.toolStripMenuItemHideChecked.Name = "toolStripMenuItemHideChecked";
            this.toolStripMenuItemHideChecked.Size = new System.Drawing.Size(460, 40);
            this.toolStripMenuItemHideChecked.Text = "Hide Checked";
            this.toolStripMenuItemHideChecked.Click += new System.EventHandler(this.toolStripMenuItemHideChecked_Click);
            // 
            // toolStripMenuItemShowChecked
            // 
            this.toolStripMenuItemShowChecked.Name = "toolStripMenuItemShowChecked";
            this.toolStripMenuItemShowChecked.Size = new System.Drawing.Size(460, 40);
            this.toolStripMenuItemShowChecked.Text = "Show Checked";
            this.toolStripMenuItemShowChecked.Click += new System.EventHandler(this.toolStripMenuItemShowChecked_Click);
            // 
            // toolStripMenuItemHideAssignedToSage
            // 
            this.toolStripMenuItemHideAssignedToSage.Name = "toolStripMenuItemHideAssignedToSage";
            this.toolStripMenuItemHideAssignedToSage.Size = new System.Drawing.Size(460, 40);
            this.toolStripMenuItemHideAssignedToSage.Text = "Hide Assigned To Sage";
            this.toolStripMenuItemHideAssignedToSage.Click += new System.EventHandler(this.toolStripMenuItemHideAssignedToSage_Click);
            // 
            // toolStripMenuItemShowAssignedToSage
            // 
            this.toolStripMenuItemShowAssignedToSage.Name = "toolStripMenuItemShowAssignedToSage";
            this.toolStripMenuItemShowAssignedToSage.Size = new System.Drawing.Size(460, 40);
            this.toolStripMenuItemShowAssignedToSage.Text = "Show Assigned To Sage";
            this.toolStripMenuItemShowAssignedToSage.Click += new System.EventHandler(this.toolStripMenuItemShowAssignedToSage_Click);
            // 
            // treeListViewProperties
            // 
            this.treeListViewProperties.AllColumns.Add(this.olvColumnPropertyName);
            this.treeListViewProperties.AllColumns.Add(this.olvColumnPropertyValue);
            this.treeListViewProperties.CellEditUseWholeCell = false;
            this.treeListViewProperties.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.olvColumnPropertyName,
            this.olvColumnPropertyValue});
            this.treeListViewProperties.ContextMenuStrip = this.contextMenuStripProperties;
            this.treeListViewProperties.Cursor = System.Windows.Forms.Cursors.Default;
            this.treeListViewProperties.Dock = System.Windows.Forms.DockStyle.Fill;
            this.treeListViewProperties.FullRowSelect = true;
            this.treeListViewProperties.HideSelection = false;
            this.treeListViewProperties.Location = new System.Drawing.Point(0, 0);
            this.treeListViewProperties.Margin = new System.Windows.Forms.Padding(6);
            this.treeListViewProperties.Name = "treeListViewProperties";
            this.treeListViewProperties.ShowGroups = false;
            this.treeListViewProperties.Size = new System.Drawing.Size(620, 931);
            this.treeListViewProperties.TabIndex = 0;
            this.treeListViewProperties.UnfocusedSelectedBackColor = System.Drawing.Color.LightBlue;
            this.treeListViewProperties.UseCompatibleStateImageBehavior = false;
            this.treeListViewProperties.UseFiltering = true;
            this.treeListViewProperties.View = System.Windows.Forms.View.Details;
            this.treeListViewProperties.VirtualMode = true;
            this.treeListViewProperties.FormatRow += new System.EventHandler<BrightIdeasSoftware.FormatRowEventArgs>(this.treeListViewProperties_FormatRow);
            // 
            // olvColumnPropertyName
            // 
            this.olvColumnPropertyName.AspectName = "PropertyName";
            this.olvColumnPropertyName.Text = "Property Name";
            this.olvColumnPropertyName.Width = 97;
            // 
            // olvColumnPropertyValue
            // 
            this.olvColumnPropertyValue.AspectName = "PropertyValue";
            this.olvColumnPropertyValue.Text = "Property Value";
            this.olvColumnPropertyValue.Width = 90;
            // 
            // contextMenuStripProperties
            // 
            this.contextMenuStripProperties.ImageScalingSize = new System.Drawing.Size(32, 32);
            this.contextMenuStripProperties.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItemShowProperties,
            this.toolStripMenuItemSaveeTakeoffMappings,
            this.toolStripSeparator1,
            this.toolStripMenuItemShowUserPropertiesOnly});
            this.contextMenuStripProperties.Name = "contextMenuStripProperties";
            this.contextMenuStripProperties.ShowCheckMargin = true;
            this.contextMenuStripProperties.ShowImageMargin = false;
            this.contextMenuStripProperties.Size = new System.Drawing.Size(380, 130);
            this.contextMenuStripProperties.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStripProperties_Opening);
            // 
            // toolStripMenuItemShowProperties
            // 
            this.toolStripMenuItemShowProperties.Name = "toolStripMenuItemShowProperties";
            this.toolStripMenuItemShowProperties.Size = new System.Drawing.Size(379, 40);
            this.toolStripMenuItemShowProperties.Text = "Show Properties (Selected)";
            this.toolStripMenuItemShowProperties.Click += new System.EventHandler(this.toolStripMenuItemShowProperties_Click);
            // 
            // toolStripMenuItemSaveeTakeoffMappings
            // 
            this.toolStripMenuItemSaveeTakeoffMappings.Enabled = false;
            this.toolStripMenuItemSaveeTakeoffMappings.Name = "toolStripMenuItemSaveeTakeoffMappings";
            this.toolStripMenuItemSaveeTakeoffMappings.Size = new System.Drawing.Size(379, 40);
            this.toolStripMenuItemSaveeTakeoffMappings.Text = "Save eTakeoff Mappings";
            this.toolStripMenuItemSaveeTakeoffMappings.Click += new System.EventHandler(this.toolStripMenuItemSaveeTakeoffMappings_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(376, 6);
            // 
            // toolStripMenuItemShowUserPropertiesOnly
            // 
            this.toolStripMenuItemShowUserPropertiesOnly.Checked = true;
            this.toolStripMenuItemShowUserPropertiesOnly.CheckState = System.Windows.Forms.CheckState.Checked;
            this.toolStripMenuItemShowUserPropertiesOnly.Name = "toolStripMenuItemShowUserPropertiesOnly";
            this.toolStripMenuItemShowUserPropertiesOnly.Size = new System.Drawing.Size(379, 40);
            this.toolStripMenuItemShowUserPropertiesOnly.Text = "Show Used Properties Only";
            this.toolStripMenuItemShowUserPropertiesOnly.Click += new System.EventHandler(this.toolStripMenuItemShowUserPropertiesOnly_Click);
            // 
            // timerTreeListviewDataChecked
            // 
            this.timerTreeListviewDataChecked.Tick += new System.EventHandler(this.timerTreeListviewDataChecked_Tick);
            // 
            // imageList1
            // 
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList1.Images.SetKeyName(0, "assigned");
            // 
            // FormWelmeTec
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(12F, 25F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(2292, 1017);
            this.Controls.Add(this.splitContainerMain);
            this.Controls.Add(this.statusStripMain);
            this.Controls.Add(this.menuStripMain);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MainMenuStrip = this.menuStripMain;
            this.Margin = new System.Windows.Forms.Padding(6);
            this.Name = "FormWelmeTec";
            this.Text = "Assemble eTakeOff Bridge";
            this.menuStripMain.ResumeLayout(false);
            this.menuStripMain.PerformLayout();
            this.statusStripMain.ResumeLayout(false);
            this.statusStripMain.PerformLayout();
            this.splitContainerMain.Panel1.ResumeLayout(false);
            this.splitContainerMain.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerMain)).EndInit();
            this.splitContainerMain.ResumeLayout(false);
            this.splitContainerViewer.Panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerViewer)).EndInit();
            this.splitContainerViewer.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.treeListViewData)).EndInit();
            this.contextMenuStripTreeListView.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.treeListViewProperties)).EndInit();
            this.contextMenuStripProperties.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.MenuStrip menuStripMain;
        private System.Windows.Forms.ToolStripMenuItem fileToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem connectToAssembleSiteToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem viewsToolStripMenuItem;
        private System.Windows.Forms.StatusStrip statusStripMain;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabelView;
        private System.Windows.Forms.SplitContainer splitContainerMain;
        private System.Windows.Forms.SplitContainer splitContainerViewer;
        private BrightIdeasSoftware.TreeListView treeListViewData;
        private BrightIdeasSoftware.TreeListView treeListViewProperties;
        private BrightIdeasSoftware.OLVColumn olvColumnPropertyName;
        private BrightIdeasSoftware.OLVColumn olvColumnPropertyValue;
        private System.Windows.Forms.ContextMenuStrip contextMenuStripProperties;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemShowProperties;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabelProject;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemShowUserPropertiesOnly;
        private System.Windows.Forms.ContextMenuStrip contextMenuStripTreeListView;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemZoomToSelectedItem;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemSaveeTakeoffMappings;
        private System.Windows.Forms.ToolStripMenuItem projectsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemCopyToeTakeoffBridgeSelected;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripMenuItem recentSiteProjectViewToolStripMenuItem;
        private System.Windows.Forms.Timer timerTreeListviewDataChecked;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemHiliteItemsSelected;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemHiliteItemsChecked;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemCheckSelected;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemUnCheckSelected;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemCopyToeTakeoffBridgeChecked;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemHideSelected;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemShowSelected;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemHideAll;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemShowAll;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemHideChecked;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemShowChecked;
        private System.Windows.Forms.ImageList imageList1;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemHideAssignedToSage;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemShowAssignedToSage;
        private System.Windows.Forms.ToolStripMenuItem refreshToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem specifyParametersFileLocationToolStripMenuItem;
    }
}
