/*
 * Shows the connected database's tables, views, functions and stored procedures in a dockable tree
 * whose contents are loaded on demand. Each of the four root nodes holds a single placeholder
 * child named "hiden" until it is expanded; AfterExpand then calls TreeUpdateNode, which asks
 * OnQueryConnection subscribers for a connection, fetches that category's elements and replaces
 * the placeholder with them. RefreshView puts the placeholders back and re-expands the roots that
 * were open, which triggers a fresh load. Double-clicking a loaded element raises
 * OnDBElementDoubleClicked.
 */
namespace Quavovan.CSharp.SQLStudio
{
    internal partial class DummyTreeView : global::WeifenLuo.WinFormsUI.DockContent
    {
        public DummyTreeView()
        {
            this.InitializeComponent();
            // Runs after InitializeComponent because it adds nodes to the tree view created there.
            this.InitTreeRoots();
        }

        /// <summary>
        /// Raised each time a category loads; the handler is expected to fill in DbConnection or
        /// ErrorMsg on the event args.
        /// </summary>
        public event dQueryConnection OnQueryConnection = null;

        public event global::System.Windows.Forms.TreeNodeMouseClickEventHandler OnDBElementDoubleClicked = null;

        /// <summary>
        /// Saves each root's expanded state before ClearNodeData collapses it; expanding again
        /// afterwards fires AfterExpand, so open categories are reloaded at once while closed ones
        /// wait until the user opens them.
        /// </summary>
        public void RefreshView()
        {
            bool bTablesExpanded = this.m_rootTables.IsExpanded;
            bool bViewsExpanded = this.m_rootViews.IsExpanded;
            bool bFunsExpanded = this.m_rootFuns.IsExpanded;
            bool bProcsExpanded = this.m_rootProcs.IsExpanded;
            this.ClearNodeData(this.m_rootTables, true);
            this.ClearNodeData(this.m_rootViews, true);
            this.ClearNodeData(this.m_rootFuns, true);
            this.ClearNodeData(this.m_rootProcs, true);
            if (bTablesExpanded)
            {
                this.m_rootTables.Expand();
            }
            if (bViewsExpanded)
            {
                this.m_rootViews.Expand();
            }
            if (bFunsExpanded)
            {
                this.m_rootFuns.Expand();
            }
            if (bProcsExpanded)
            {
                this.m_rootProcs.Expand();
            }
        }

        /// <summary>
        /// Every root gets the Name "root", which ClearNodeData asserts. The chained assignment
        /// gives each root the same image when selected and unselected, using indices 0, 2, 4 and 6
        /// of the designer's image list.
        /// </summary>
        private void InitTreeRoots()
        {
            this.m_treeViewMain.Nodes.Clear();
            this.m_rootTables = this.m_treeViewMain.Nodes.Add("root", "表");
            global::System.Windows.Forms.TreeNode rootTables = this.m_rootTables;
            int selectedImageIndex = (this.m_rootTables.ImageIndex = 0);
            rootTables.SelectedImageIndex = selectedImageIndex;
            this.m_rootViews = this.m_treeViewMain.Nodes.Add("root", "视图");
            global::System.Windows.Forms.TreeNode rootViews = this.m_rootViews;
            selectedImageIndex = (this.m_rootViews.ImageIndex = 2);
            rootViews.SelectedImageIndex = selectedImageIndex;
            this.m_rootFuns = this.m_treeViewMain.Nodes.Add("root", "函数");
            global::System.Windows.Forms.TreeNode rootFuns = this.m_rootFuns;
            selectedImageIndex = (this.m_rootFuns.ImageIndex = 4);
            rootFuns.SelectedImageIndex = selectedImageIndex;
            this.m_rootProcs = this.m_treeViewMain.Nodes.Add("root", "存储过程");
            global::System.Windows.Forms.TreeNode rootProcs = this.m_rootProcs;
            selectedImageIndex = (this.m_rootProcs.ImageIndex = 6);
            rootProcs.SelectedImageIndex = selectedImageIndex;
        }

        /// <summary>
        /// True only while the placeholder is the sole child. After a successful load this is
        /// false, so expanding again keeps the loaded list; after a failed load the placeholder
        /// remains and the next expansion tries again.
        /// </summary>
        private bool IsNeedReLoad(global::System.Windows.Forms.TreeNode node)
        {
            return node != null && node.Nodes.Count == 1 && node.FirstNode.Name == "hiden";
        }

        private void ClearNodeData(global::System.Windows.Forms.TreeNode node, bool bCollapse)
        {
            global::System.Diagnostics.Debug.Assert(node.Name == "root");
            node.Nodes.Clear();
            // The placeholder gives the root an expand button and marks it as not yet loaded;
            // image 8 is its icon.
            node.Nodes.Add("hiden", "Loading...", 8, 8);
            if (bCollapse)
            {
                node.Collapse();
            }
        }

        /// <summary>
        /// Returns early unless the root still holds only its placeholder. On failure the
        /// placeholder's text shows the message; LastNode is the placeholder because it is the only
        /// child.
        /// </summary>
        private void TreeUpdateNode(global::System.Windows.Forms.TreeNode root, global::Quavovan.CSharp.SQLStudio.DatabaseOperation.ElementType eType, int nElementImageIndex, int nSysElementImageIndex)
        {
            if (!this.IsNeedReLoad(root))
            {
                return;
            }
            string text = string.Empty;
            global::System.Data.Common.DbConnection dbConnection = null;
            if (this.OnQueryConnection != null)
            {
                global::Quavovan.CSharp.SQLStudio.QueryConnectionEventArgs queryConnectionEventArgs = new global::Quavovan.CSharp.SQLStudio.QueryConnectionEventArgs();
                this.OnQueryConnection(this, queryConnectionEventArgs);
                dbConnection = queryConnectionEventArgs.DbConnection;
                text = queryConnectionEventArgs.ErrorMsg;
            }
            // With no subscriber the connection stays null and the message stays empty, so the
            // placeholder's text becomes an empty string.
            if (dbConnection == null)
            {
                root.LastNode.Text = text;
                return;
            }
            global::System.Collections.Generic.List<global::Quavovan.CSharp.SQLStudio.DatabaseOperation.DbElement> databaseElements = global::Quavovan.CSharp.SQLStudio.DatabaseOperation.DatabaseEngine.GetDatabaseElements(dbConnection, eType, out text);
            if (databaseElements.Count == 0)
            {
                root.LastNode.Text = (string.IsNullOrEmpty(text) ? "No elements." : text);
                return;
            }
            // The placeholder is removed only once there is at least one element to show.
            root.Nodes.Clear();
            global::System.Windows.Forms.TreeNode treeNode = null;
            foreach (global::Quavovan.CSharp.SQLStudio.DatabaseOperation.DbElement dbElement in databaseElements)
            {
                if (dbElement.SysFlag)
                {
                    // System elements go under one group node inserted at index 0, so it sits
                    // above the ordinary elements. It is named "root" like the category nodes, so
                    // double-clicking it raises nothing.
                    if (treeNode == null)
                    {
                        treeNode = root.Nodes.Insert(0, "root", "[系统" + root.Text + "]", root.ImageIndex, root.SelectedImageIndex);
                    }
                    treeNode.Nodes.Add("dbitem", dbElement.Name, nSysElementImageIndex, nSysElementImageIndex);
                }
                else
                {
                    root.Nodes.Add("dbitem", dbElement.Name, nElementImageIndex, nElementImageIndex);
                }
            }
        }

        private void m_treeViewMain_BeforeExpand(object sender, global::System.Windows.Forms.TreeViewCancelEventArgs e)
        {
        }

        /// <summary>
        /// Matches the expanded node by reference against the four roots; the element image indices
        /// are 1, 3, 5 and 7. Expansions of other nodes, such as a system group, load nothing.
        /// </summary>
        private void m_treeViewMain_AfterExpand(object sender, global::System.Windows.Forms.TreeViewEventArgs e)
        {
            global::System.Windows.Forms.TreeNode node = e.Node;
            if (node == this.m_rootTables)
            {
                this.TreeUpdateNode(this.m_rootTables, global::Quavovan.CSharp.SQLStudio.DatabaseOperation.ElementType.eTable, 1, 1);
                return;
            }
            if (node == this.m_rootViews)
            {
                this.TreeUpdateNode(this.m_rootViews, global::Quavovan.CSharp.SQLStudio.DatabaseOperation.ElementType.eView, 3, 3);
                return;
            }
            if (node == this.m_rootFuns)
            {
                this.TreeUpdateNode(this.m_rootFuns, global::Quavovan.CSharp.SQLStudio.DatabaseOperation.ElementType.eFunction, 5, 5);
                return;
            }
            if (node == this.m_rootProcs)
            {
                this.TreeUpdateNode(this.m_rootProcs, global::Quavovan.CSharp.SQLStudio.DatabaseOperation.ElementType.eProc, 7, 7);
            }
        }

        private void m_tSBtnRefresh_Click(object sender, global::System.EventArgs e)
        {
            this.RefreshView();
        }

        private void m_tSBtnExpandAll_Click(object sender, global::System.EventArgs e)
        {
            // Expanding every root fires AfterExpand for each, so all four categories are loaded.
            this.m_treeViewMain.ExpandAll();
        }

        private void m_tSBtnCollapseAll_Click(object sender, global::System.EventArgs e)
        {
            this.m_treeViewMain.CollapseAll();
        }

        private void DummyTreeView_Load(object sender, global::System.EventArgs e)
        {
            // The roots have no children until this first refresh adds their placeholders.
            this.RefreshView();
        }

        /// <summary>
        /// Node Name values act as type tags: "root" for category and system-group nodes, "hiden"
        /// for the placeholder and "dbitem" for an element.
        /// </summary>
        private const string node_type_root = "root";

        private const string node_type_hiden = "hiden";

        private const string node_type_dbitem = "dbitem";

        private const string node_title_hiden = "Loading...";

        private global::System.Windows.Forms.TreeNode m_rootTables = null;

        private global::System.Windows.Forms.TreeNode m_rootViews = null;

        private global::System.Windows.Forms.TreeNode m_rootFuns = null;

        private global::System.Windows.Forms.TreeNode m_rootProcs = null;

        private void m_treeViewMain_MouseDoubleClick(object sender, global::System.Windows.Forms.MouseEventArgs e)
        {
            // Hit-tests the mouse position, since the double-click arrives for the whole tree.
            // Only nodes named "dbitem" raise the event; the tree view stays the sender.
            global::System.Windows.Forms.TreeNode node = this.m_treeViewMain.GetNodeAt(e.Location);
            if (node != null && node.Name == "dbitem" &&
                this.OnDBElementDoubleClicked != null)
            {
                this.OnDBElementDoubleClicked(sender, new System.Windows.Forms.TreeNodeMouseClickEventArgs(node, e.Button, e.Clicks, e.X, e.Y));
            }
        }
    }
}
