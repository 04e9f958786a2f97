namespace Quavovan.CSharp.SQLStudio
{
    partial class SQLRunnerControl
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

        #region 组件设计器生成的代码
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SQLRunnerControl));
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            this.toolStrip2 = new System.Windows.Forms.ToolStrip();
            this.m_tSBtnOpen = new System.Windows.Forms.ToolStripButton();
            this.m_tSBtnNew = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.m_tSBtnSave = new System.Windows.Forms.ToolStripButton();
            this.m_tSBtnClose = new System.Windows.Forms.ToolStripSplitButton();
            this.m_tSMenuItemCloseAskSave = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
            this.m_tSMenuItemCloseAll = new System.Windows.Forms.ToolStripMenuItem();
            this.m_tSMenuItemCloseAllButActive = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripButton1 = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.m_tSBtnFormat = new System.Windows.Forms.ToolStripButton();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.toolStripLabel1 = new System.Windows.Forms.ToolStripLabel();
            this.m_tSCBoxConnections = new System.Windows.Forms.ToolStripComboBox();
            this.m_tSBtnRunSQL = new System.Windows.Forms.ToolStripButton();
            this.dockPanel1 = new WeifenLuo.WinFormsUI.DockPanel();
            this.m_openFileDlg = new System.Windows.Forms.OpenFileDialog();
            this.m_contextMenuForEditor = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.m_tSMItemRun = new System.Windows.Forms.ToolStripMenuItem();
            this.m_tSMItemFormat = new System.Windows.Forms.ToolStripMenuItem();
            this.插入ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.striptSQLServerConnectionToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.striptDbBackupToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.striptDBRestoreToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.保存ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripSeparator();
            this.m_tSMItemPastAsSelect = new System.Windows.Forms.ToolStripMenuItem();
            this.查找ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.替换ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.m_statusStrip = new System.Windows.Forms.StatusStrip();
            this.m_tSSLabelInfo = new System.Windows.Forms.ToolStripStatusLabel();
            this.m_tSProgressBar = new System.Windows.Forms.ToolStripProgressBar();
            this.m_tSSLabelPros = new System.Windows.Forms.ToolStripStatusLabel();
            this.m_timer = new System.Windows.Forms.Timer(this.components);
            this.flowLayoutPanel1.SuspendLayout();
            this.toolStrip2.SuspendLayout();
            this.toolStrip1.SuspendLayout();
            this.m_contextMenuForEditor.SuspendLayout();
            this.m_statusStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // flowLayoutPanel1
            // 
            this.flowLayoutPanel1.AutoSize = true;
            this.flowLayoutPanel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.flowLayoutPanel1.Controls.Add(this.toolStrip2);
            this.flowLayoutPanel1.Controls.Add(this.toolStrip1);
            this.flowLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.flowLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            this.flowLayoutPanel1.Size = new System.Drawing.Size(622, 31);
            this.flowLayoutPanel1.TabIndex = 0;
            // 
            // toolStrip2
            // 
            this.toolStrip2.Dock = System.Windows.Forms.DockStyle.None;
            this.toolStrip2.ImageScalingSize = new System.Drawing.Size(24, 24);
            this.toolStrip2.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_tSBtnOpen,
            this.m_tSBtnNew,
            this.toolStripSeparator1,
            this.m_tSBtnSave,
            this.m_tSBtnClose,
            this.toolStripSeparator2,
            this.toolStripButton1,
            this.toolStripSeparator3,
            this.m_tSBtnFormat});
            this.toolStrip2.Location = new System.Drawing.Point(0, 0);
            this.toolStrip2.Name = "toolStrip2";
            this.toolStrip2.Size = new System.Drawing.Size(208, 31);
            this.toolStrip2.TabIndex = 4;
            this.toolStrip2.Text = "toolStrip2";
            // 
            // m_tSBtnOpen
            // 
            this.m_tSBtnOpen.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.m_tSBtnOpen.Image = ((System.Drawing.Image)(resources.GetObject("m_tSBtnOpen.Image")));
            this.m_tSBtnOpen.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.m_tSBtnOpen.Name = "m_tSBtnOpen";
            this.m_tSBtnOpen.Size = new System.Drawing.Size(28, 28);
            this.m_tSBtnOpen.Text = "打开";
            this.m_tSBtnOpen.Click += new System.EventHandler(this.m_tSBtnOpen_Click);
            // 
            // m_tSBtnNew
            // 
            this.m_tSBtnNew.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.m_tSBtnNew.Image = ((System.Drawing.Image)(resources.GetObject("m_tSBtnNew.Image")));
            this.m_tSBtnNew.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.m_tSBtnNew.Name = "m_tSBtnNew";
            this.m_tSBtnNew.Size = new System.Drawing.Size(32, 32);
            this.m_tSBtnNew.Text = "新建查询";
            this.m_tSBtnNew.Click += new System.EventHandler(this.m_tSBtnNew_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 35);
            // 
            // m_tSBtnSave
            // 
            this.m_tSBtnSave.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.m_tSBtnSave.Image = ((System.Drawing.Image)(resources.GetObject("m_tSBtnSave.Image")));
            this.m_tSBtnSave.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.m_tSBtnSave.Name = "m_tSBtnSave";
            this.m_tSBtnSave.Size = new System.Drawing.Size(32, 32);
            this.m_tSBtnSave.Text = "保存(&S)";
            this.m_tSBtnSave.ToolTipText = "保存(Ctrl+S)";
            this.m_tSBtnSave.Click += new System.EventHandler(this.m_tSBtnSave_Click);
            // 
            // m_tSBtnClose
            // 
            this.m_tSBtnClose.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.m_tSBtnClose.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_tSMenuItemCloseAskSave,
            this.toolStripMenuItem1,
            this.m_tSMenuItemCloseAll,
            this.m_tSMenuItemCloseAllButActive});
            this.m_tSBtnClose.Image = ((System.Drawing.Image)(resources.GetObject("m_tSBtnClose.Image")));
            this.m_tSBtnClose.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.m_tSBtnClose.Name = "m_tSBtnClose";
            this.m_tSBtnClose.Size = new System.Drawing.Size(44, 32);
            this.m_tSBtnClose.Text = "关闭";
            this.m_tSBtnClose.ToolTipText = "关闭";
            this.m_tSBtnClose.ButtonClick += new System.EventHandler(this.m_tSBtnClose_ButtonClick);
            // 
            // m_tSMenuItemCloseAskSave
            // 
            this.m_tSMenuItemCloseAskSave.Checked = true;
            this.m_tSMenuItemCloseAskSave.CheckState = System.Windows.Forms.CheckState.Checked;
            this.m_tSMenuItemCloseAskSave.Name = "m_tSMenuItemCloseAskSave";
            this.m_tSMenuItemCloseAskSave.Size = new System.Drawing.Size(188, 22);
            this.m_tSMenuItemCloseAskSave.Text = "提示保存(&Q)";
            this.m_tSMenuItemCloseAskSave.ToolTipText = "关闭或退出时，被修改的文档是否提示保存";
            this.m_tSMenuItemCloseAskSave.Click += new System.EventHandler(this.m_tSMenuItemCloseAskSave_Click);
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            this.toolStripMenuItem1.Size = new System.Drawing.Size(185, 6);
            // 
            // m_tSMenuItemCloseAll
            // 
            this.m_tSMenuItemCloseAll.Name = "m_tSMenuItemCloseAll";
            this.m_tSMenuItemCloseAll.Size = new System.Drawing.Size(188, 22);
            this.m_tSMenuItemCloseAll.Text = "关闭所有(&A)";
            this.m_tSMenuItemCloseAll.Click += new System.EventHandler(this.m_tSMenuItemCloseAll_Click);
            // 
            // m_tSMenuItemCloseAllButActive
            // 
            this.m_tSMenuItemCloseAllButActive.Name = "m_tSMenuItemCloseAllButActive";
            this.m_tSMenuItemCloseAllButActive.Size = new System.Drawing.Size(188, 22);
            this.m_tSMenuItemCloseAllButActive.Text = "关闭所有除了当前(&B)";
            this.m_tSMenuItemCloseAllButActive.Visible = false;
            this.m_tSMenuItemCloseAllButActive.Click += new System.EventHandler(this.m_tSMenuItemCloseAllButActive_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(6, 35);
            // 
            // toolStripButton1
            // 
            this.toolStripButton1.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButton1.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButton1.Image")));
            this.toolStripButton1.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButton1.Name = "toolStripButton1";
            this.toolStripButton1.Size = new System.Drawing.Size(32, 32);
            this.toolStripButton1.Text = "粘贴";
            this.toolStripButton1.Click += new System.EventHandler(this.m_tSMItemPastAsSelect_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(6, 35);
            // 
            // m_tSBtnFormat
            // 
            this.m_tSBtnFormat.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.m_tSBtnFormat.Image = ((System.Drawing.Image)(resources.GetObject("m_tSBtnFormat.Image")));
            this.m_tSBtnFormat.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.m_tSBtnFormat.Name = "m_tSBtnFormat";
            this.m_tSBtnFormat.Size = new System.Drawing.Size(32, 32);
            this.m_tSBtnFormat.Text = "格式化";
            this.m_tSBtnFormat.ToolTipText = "格式化\r\n按SQL格式格式化选定或全部内容(F9)";
            this.m_tSBtnFormat.Click += new System.EventHandler(this.格式化ToolStripMenuItem_Click);
            // 
            // toolStrip1
            // 
            this.toolStrip1.Dock = System.Windows.Forms.DockStyle.None;
            this.toolStrip1.ImageScalingSize = new System.Drawing.Size(24, 24);
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripLabel1,
            this.m_tSCBoxConnections,
            this.m_tSBtnRunSQL});
            this.toolStrip1.Location = new System.Drawing.Point(208, 0);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new System.Drawing.Size(380, 31);
            this.toolStrip1.TabIndex = 3;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // toolStripLabel1
            // 
            this.toolStripLabel1.Name = "toolStripLabel1";
            this.toolStripLabel1.Size = new System.Drawing.Size(68, 32);
            this.toolStripLabel1.Text = "数据库连接";
            // 
            // m_tSCBoxConnections
            // 
            this.m_tSCBoxConnections.BackColor = System.Drawing.SystemColors.Info;
            this.m_tSCBoxConnections.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_tSCBoxConnections.DropDownWidth = 320;
            this.m_tSCBoxConnections.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.m_tSCBoxConnections.Font = new System.Drawing.Font("YouYuan", 10.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.m_tSCBoxConnections.Name = "m_tSCBoxConnections";
            this.m_tSCBoxConnections.Size = new System.Drawing.Size(240, 35);
            this.m_tSCBoxConnections.SelectedIndexChanged += new System.EventHandler(this.m_tSCBoxConnections_SelectedIndexChanged);
            // 
            // m_tSBtnRunSQL
            // 
            this.m_tSBtnRunSQL.Image = ((System.Drawing.Image)(resources.GetObject("m_tSBtnRunSQL.Image")));
            this.m_tSBtnRunSQL.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.m_tSBtnRunSQL.Name = "m_tSBtnRunSQL";
            this.m_tSBtnRunSQL.Size = new System.Drawing.Size(64, 32);
            this.m_tSBtnRunSQL.Text = "执行";
            this.m_tSBtnRunSQL.ToolTipText = "执行当前文档中选定或全部SQL\r\n快捷键：F5";
            this.m_tSBtnRunSQL.Click += new System.EventHandler(this.m_tSBtnRunSQL_Click);
            // 
            // dockPanel1
            // 
            this.dockPanel1.ActiveAutoHideContent = null;
            this.dockPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dockPanel1.DocumentStyle = WeifenLuo.WinFormsUI.DocumentStyles.DockingWindow;
            this.dockPanel1.Font = new System.Drawing.Font("SimSun", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.World);
            this.dockPanel1.Location = new System.Drawing.Point(0, 31);
            this.dockPanel1.Name = "dockPanel1";
            this.dockPanel1.Size = new System.Drawing.Size(622, 341);
            this.dockPanel1.TabIndex = 0;
            this.dockPanel1.ActiveDocumentChanged += new System.EventHandler(this.dockPanel1_ActiveDocumentChanged);
            // 
            // m_openFileDlg
            // 
            this.m_openFileDlg.Filter = "SQL文件(*.sql)|*.sql|所有文件(*.*)|*.*";
            // 
            // m_contextMenuForEditor
            // 
            this.m_contextMenuForEditor.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_tSMItemRun,
            this.m_tSMItemFormat,
            this.插入ToolStripMenuItem,
            this.保存ToolStripMenuItem,
            this.toolStripMenuItem2,
            this.m_tSMItemPastAsSelect,
            this.查找ToolStripMenuItem,
            this.替换ToolStripMenuItem});
            this.m_contextMenuForEditor.Name = "m_contextMenuForEditor";
            this.m_contextMenuForEditor.Size = new System.Drawing.Size(158, 164);
            this.m_contextMenuForEditor.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStrip1_Opening);
            // 
            // m_tSMItemRun
            // 
            this.m_tSMItemRun.Name = "m_tSMItemRun";
            this.m_tSMItemRun.ShortcutKeys = System.Windows.Forms.Keys.F5;
            this.m_tSMItemRun.Size = new System.Drawing.Size(157, 22);
            this.m_tSMItemRun.Text = "执行";
            this.m_tSMItemRun.Click += new System.EventHandler(this.m_tSMItemRun_Click);
            // 
            // m_tSMItemFormat
            // 
            this.m_tSMItemFormat.Name = "m_tSMItemFormat";
            this.m_tSMItemFormat.ShortcutKeys = System.Windows.Forms.Keys.F9;
            this.m_tSMItemFormat.Size = new System.Drawing.Size(157, 22);
            this.m_tSMItemFormat.Text = "格式化";
            this.m_tSMItemFormat.Click += new System.EventHandler(this.格式化ToolStripMenuItem_Click);
            // 
            // 插入ToolStripMenuItem
            // 
            this.插入ToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.striptSQLServerConnectionToolStripMenuItem,
            this.striptDbBackupToolStripMenuItem,
            this.striptDBRestoreToolStripMenuItem});
            this.插入ToolStripMenuItem.Enabled = false;
            this.插入ToolStripMenuItem.Name = "插入ToolStripMenuItem";
            this.插入ToolStripMenuItem.Size = new System.Drawing.Size(157, 22);
            this.插入ToolStripMenuItem.Text = "插入";
            // 
            // striptSQLServerConnectionToolStripMenuItem
            // 
            this.striptSQLServerConnectionToolStripMenuItem.Name = "striptSQLServerConnectionToolStripMenuItem";
            this.striptSQLServerConnectionToolStripMenuItem.Size = new System.Drawing.Size(241, 22);
            this.striptSQLServerConnectionToolStripMenuItem.Text = "Stript-SQL ServerConnection";
            this.striptSQLServerConnectionToolStripMenuItem.Click += new System.EventHandler(this.striptSQLServerConnectionToolStripMenuItem_Click);
            // 
            // striptDbBackupToolStripMenuItem
            // 
            this.striptDbBackupToolStripMenuItem.Name = "striptDbBackupToolStripMenuItem";
            this.striptDbBackupToolStripMenuItem.Size = new System.Drawing.Size(241, 22);
            this.striptDbBackupToolStripMenuItem.Text = "Stript-Db Backup";
            this.striptDbBackupToolStripMenuItem.Click += new System.EventHandler(this.striptDbBackupToolStripMenuItem_Click);
            // 
            // striptDBRestoreToolStripMenuItem
            // 
            this.striptDBRestoreToolStripMenuItem.Name = "striptDBRestoreToolStripMenuItem";
            this.striptDBRestoreToolStripMenuItem.Size = new System.Drawing.Size(241, 22);
            this.striptDBRestoreToolStripMenuItem.Text = "Stript-DB Restore";
            this.striptDBRestoreToolStripMenuItem.Click += new System.EventHandler(this.striptDBRestoreToolStripMenuItem_Click);
            // 
            // 保存ToolStripMenuItem
            // 
            this.保存ToolStripMenuItem.Name = "保存ToolStripMenuItem";
            this.保存ToolStripMenuItem.ShortcutKeys = System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.S;
            this.保存ToolStripMenuItem.Size = new System.Drawing.Size(157, 22);
            this.保存ToolStripMenuItem.Text = "保存";
            this.保存ToolStripMenuItem.Click += new System.EventHandler(this.m_tSBtnSave_Click);
            // 
            // toolStripMenuItem2
            // 
            this.toolStripMenuItem2.Name = "toolStripMenuItem2";
            this.toolStripMenuItem2.Size = new System.Drawing.Size(154, 6);
            // 
            // m_tSMItemPastAsSelect
            // 
            this.m_tSMItemPastAsSelect.Name = "m_tSMItemPastAsSelect";
            this.m_tSMItemPastAsSelect.ShortcutKeys = System.Windows.Forms.Keys.F8;
            this.m_tSMItemPastAsSelect.Size = new System.Drawing.Size(157, 22);
            this.m_tSMItemPastAsSelect.Text = "粘贴为查询";
            this.m_tSMItemPastAsSelect.Click += new System.EventHandler(this.m_tSMItemPastAsSelect_Click);
            // 
            // 查找ToolStripMenuItem
            // 
            this.查找ToolStripMenuItem.Name = "查找ToolStripMenuItem";
            this.查找ToolStripMenuItem.ShortcutKeys = System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.F;
            this.查找ToolStripMenuItem.Size = new System.Drawing.Size(157, 22);
            this.查找ToolStripMenuItem.Text = "查找";
            this.查找ToolStripMenuItem.Click += new System.EventHandler(this.查找ToolStripMenuItem_Click);
            // 
            // 替换ToolStripMenuItem
            // 
            this.替换ToolStripMenuItem.Name = "替换ToolStripMenuItem";
            this.替换ToolStripMenuItem.ShortcutKeys = System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.H;
            this.替换ToolStripMenuItem.Size = new System.Drawing.Size(157, 22);
            this.替换ToolStripMenuItem.Text = "替换";
            this.替换ToolStripMenuItem.Click += new System.EventHandler(this.替换ToolStripMenuItem_Click);
            // 
            // m_statusStrip
            // 
            this.m_statusStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_tSSLabelInfo,
            this.m_tSProgressBar,
            this.m_tSSLabelPros});
            this.m_statusStrip.Location = new System.Drawing.Point(0, 350);
            this.m_statusStrip.Name = "m_statusStrip";
            this.m_statusStrip.Size = new System.Drawing.Size(643, 22);
            this.m_statusStrip.TabIndex = 2;
            this.m_statusStrip.Text = "statusStrip1";
            this.m_statusStrip.Visible = false;
            // 
            // m_tSSLabelInfo
            // 
            this.m_tSSLabelInfo.Name = "m_tSSLabelInfo";
            this.m_tSSLabelInfo.Size = new System.Drawing.Size(96, 17);
            this.m_tSSLabelInfo.Text = "m_tSSLabelInfo";
            // 
            // m_tSProgressBar
            // 
            this.m_tSProgressBar.Name = "m_tSProgressBar";
            this.m_tSProgressBar.Size = new System.Drawing.Size(180, 16);
            // 
            // m_tSSLabelPros
            // 
            this.m_tSSLabelPros.Name = "m_tSSLabelPros";
            this.m_tSSLabelPros.Size = new System.Drawing.Size(26, 17);
            this.m_tSSLabelPros.Text = "0%";
            // 
            // m_timer
            // 
            this.m_timer.Interval = 3000;
            this.m_timer.Tick += new System.EventHandler(this.m_timer_Tick);
            // 
            // SQLRunnerControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.dockPanel1);
            this.Controls.Add(this.m_statusStrip);
            this.Controls.Add(this.flowLayoutPanel1);
            this.Name = "SQLRunnerControl";
            this.Size = new System.Drawing.Size(622, 372);
            this.Load += new System.EventHandler(this.SQLRunnerPanel_Load);
            this.flowLayoutPanel1.ResumeLayout(false);
            this.flowLayoutPanel1.PerformLayout();
            this.toolStrip2.ResumeLayout(false);
            this.toolStrip2.PerformLayout();
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.m_contextMenuForEditor.ResumeLayout(false);
            this.m_statusStrip.ResumeLayout(false);
            this.m_statusStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;
        private WeifenLuo.WinFormsUI.DockPanel dockPanel1;
        private System.Windows.Forms.ToolStrip toolStrip2;
        private System.Windows.Forms.ToolStripButton m_tSBtnOpen;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripLabel toolStripLabel1;
        private System.Windows.Forms.ToolStripComboBox m_tSCBoxConnections;
        private System.Windows.Forms.ToolStripButton m_tSBtnRunSQL;
        private System.Windows.Forms.ToolStripSplitButton m_tSBtnClose;
        private System.Windows.Forms.ToolStripMenuItem m_tSMenuItemCloseAskSave;
        private System.Windows.Forms.ToolStripButton m_tSBtnNew;
        private System.Windows.Forms.OpenFileDialog m_openFileDlg;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem m_tSMenuItemCloseAll;
        private System.Windows.Forms.ToolStripMenuItem m_tSMenuItemCloseAllButActive;
        private System.Windows.Forms.ToolStripButton m_tSBtnSave;
        private System.Windows.Forms.ContextMenuStrip m_contextMenuForEditor;
        private System.Windows.Forms.ToolStripMenuItem m_tSMItemRun;
        private System.Windows.Forms.ToolStripMenuItem m_tSMItemFormat;
        private System.Windows.Forms.ToolStripMenuItem 插入ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem striptSQLServerConnectionToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem striptDbBackupToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem striptDBRestoreToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripButton m_tSBtnFormat;
        private System.Windows.Forms.ToolStripMenuItem 保存ToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem2;
        private System.Windows.Forms.ToolStripMenuItem m_tSMItemPastAsSelect;
        private System.Windows.Forms.StatusStrip m_statusStrip;
        private System.Windows.Forms.ToolStripStatusLabel m_tSSLabelInfo;
        private System.Windows.Forms.ToolStripProgressBar m_tSProgressBar;
        private System.Windows.Forms.ToolStripStatusLabel m_tSSLabelPros;
        private System.Windows.Forms.ToolStripMenuItem 查找ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 替换ToolStripMenuItem;
        private System.Windows.Forms.Timer m_timer;
        private System.Windows.Forms.ToolStripButton toolStripButton1;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
    }
}
