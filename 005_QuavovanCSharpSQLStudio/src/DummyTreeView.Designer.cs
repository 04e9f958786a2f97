namespace Quavovan.CSharp.SQLStudio
{
    internal partial class DummyTreeView : global::WeifenLuo.WinFormsUI.DockContent
    {
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new global::System.ComponentModel.Container();
            global::System.ComponentModel.ComponentResourceManager componentResourceManager = new global::System.ComponentModel.ComponentResourceManager(typeof(global::Quavovan.CSharp.SQLStudio.DummyTreeView));
            this.toolStrip1 = new global::System.Windows.Forms.ToolStrip();
            this.m_tSBtnRefresh = new global::System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new global::System.Windows.Forms.ToolStripSeparator();
            this.m_tSBtnExpandAll = new global::System.Windows.Forms.ToolStripButton();
            this.m_tSBtnCollapseAll = new global::System.Windows.Forms.ToolStripButton();
            this.m_treeViewMain = new global::System.Windows.Forms.TreeView();
            this.imageList1 = new global::System.Windows.Forms.ImageList(this.components);
            this.toolStrip1.SuspendLayout();
            base.SuspendLayout();
            this.toolStrip1.Items.AddRange(new global::System.Windows.Forms.ToolStripItem[]
            {
        this.m_tSBtnRefresh,
        this.toolStripSeparator1,
        this.m_tSBtnExpandAll,
        this.m_tSBtnCollapseAll
            });
            this.toolStrip1.Location = new global::System.Drawing.Point(0, 0);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new global::System.Drawing.Size(233, 25);
            this.toolStrip1.TabIndex = 0;
            this.toolStrip1.Text = "toolStrip1";
            this.m_tSBtnRefresh.DisplayStyle = global::System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.m_tSBtnRefresh.Image = (global::System.Drawing.Image)componentResourceManager.GetObject("m_tSBtnRefresh.Image");
            this.m_tSBtnRefresh.ImageTransparentColor = global::System.Drawing.Color.Magenta;
            this.m_tSBtnRefresh.Name = "m_tSBtnRefresh";
            this.m_tSBtnRefresh.Size = new global::System.Drawing.Size(23, 22);
            this.m_tSBtnRefresh.Text = "刷新";
            this.m_tSBtnRefresh.Click += new global::System.EventHandler(this.m_tSBtnRefresh_Click);
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new global::System.Drawing.Size(6, 25);
            this.m_tSBtnExpandAll.DisplayStyle = global::System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.m_tSBtnExpandAll.Image = (global::System.Drawing.Image)componentResourceManager.GetObject("m_tSBtnExpandAll.Image");
            this.m_tSBtnExpandAll.ImageTransparentColor = global::System.Drawing.Color.Magenta;
            this.m_tSBtnExpandAll.Name = "m_tSBtnExpandAll";
            this.m_tSBtnExpandAll.Size = new global::System.Drawing.Size(23, 22);
            this.m_tSBtnExpandAll.Text = "全部展开";
            this.m_tSBtnExpandAll.Click += new global::System.EventHandler(this.m_tSBtnExpandAll_Click);
            this.m_tSBtnCollapseAll.DisplayStyle = global::System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.m_tSBtnCollapseAll.Image = (global::System.Drawing.Image)componentResourceManager.GetObject("m_tSBtnCollapseAll.Image");
            this.m_tSBtnCollapseAll.ImageTransparentColor = global::System.Drawing.Color.Magenta;
            this.m_tSBtnCollapseAll.Name = "m_tSBtnCollapseAll";
            this.m_tSBtnCollapseAll.Size = new global::System.Drawing.Size(23, 22);
            this.m_tSBtnCollapseAll.Text = "全部折叠";
            this.m_tSBtnCollapseAll.Click += new global::System.EventHandler(this.m_tSBtnCollapseAll_Click);
            this.m_treeViewMain.Dock = global::System.Windows.Forms.DockStyle.Fill;
            this.m_treeViewMain.ImageIndex = 0;
            this.m_treeViewMain.ImageList = this.imageList1;
            this.m_treeViewMain.Location = new global::System.Drawing.Point(0, 25);
            this.m_treeViewMain.Name = "m_treeViewMain";
            this.m_treeViewMain.SelectedImageIndex = 0;
            this.m_treeViewMain.Size = new global::System.Drawing.Size(233, 330);
            this.m_treeViewMain.TabIndex = 1;
            this.m_treeViewMain.MouseDoubleClick += new global::System.Windows.Forms.MouseEventHandler(this.m_treeViewMain_MouseDoubleClick);
            this.m_treeViewMain.BeforeExpand += new global::System.Windows.Forms.TreeViewCancelEventHandler(this.m_treeViewMain_BeforeExpand);
            this.m_treeViewMain.AfterExpand += new global::System.Windows.Forms.TreeViewEventHandler(this.m_treeViewMain_AfterExpand);
            this.imageList1.ImageStream = (global::System.Windows.Forms.ImageListStreamer)componentResourceManager.GetObject("imageList1.ImageStream");
            this.imageList1.TransparentColor = global::System.Drawing.Color.Transparent;
            this.imageList1.Images.SetKeyName(0, "table.png");
            this.imageList1.Images.SetKeyName(1, "application-table.png");
            this.imageList1.Images.SetKeyName(2, "database_table.png");
            this.imageList1.Images.SetKeyName(3, "document-table.png");
            this.imageList1.Images.SetKeyName(4, "function.gif");
            this.imageList1.Images.SetKeyName(5, "function.png");
            this.imageList1.Images.SetKeyName(6, "css_propertyvalue_function.gif");
            this.imageList1.Images.SetKeyName(7, "proc1.gif");
            this.imageList1.Images.SetKeyName(8, "warning.ico");
            this.imageList1.Images.SetKeyName(9, "PushMsgInfo.ico");
            base.AutoScaleDimensions = new global::System.Drawing.SizeF(6f, 12f);
            base.AutoScaleMode = global::System.Windows.Forms.AutoScaleMode.Font;
            base.ClientSize = new global::System.Drawing.Size(233, 355);
            base.CloseButton = false;
            base.Controls.Add(this.m_treeViewMain);
            base.Controls.Add(this.toolStrip1);
            base.DockableAreas = global::WeifenLuo.WinFormsUI.DockAreas.DockLeft | global::WeifenLuo.WinFormsUI.DockAreas.DockRight | global::WeifenLuo.WinFormsUI.DockAreas.Document;
            base.Icon = (global::System.Drawing.Icon)componentResourceManager.GetObject("$this.Icon");
            base.Name = "DummyTreeView";
            base.ShowHint = global::WeifenLuo.WinFormsUI.DockState.DockRightAutoHide;
            base.TabText = "数据库元素";
            this.Text = "数据库元素";
            this.Load += new global::System.EventHandler(this.DummyTreeView_Load);
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            base.ResumeLayout(false);
            base.PerformLayout();
        }

        private global::System.ComponentModel.IContainer components = null;

        private global::System.Windows.Forms.ToolStrip toolStrip1;

        private global::System.Windows.Forms.ToolStripButton m_tSBtnRefresh;

        private global::System.Windows.Forms.TreeView m_treeViewMain;

        private global::System.Windows.Forms.ToolStripSeparator toolStripSeparator1;

        private global::System.Windows.Forms.ToolStripButton m_tSBtnExpandAll;

        private global::System.Windows.Forms.ToolStripButton m_tSBtnCollapseAll;

        private global::System.Windows.Forms.ImageList imageList1;
    }
}
