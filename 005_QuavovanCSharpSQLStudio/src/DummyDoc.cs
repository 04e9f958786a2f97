/*
 * A dockable document tab that edits one SQL file in a TextEditorForTSQL. The constructor records
 * the path and marks the document new when no file exists there; the Load handler then fills the
 * editor from disk, or with a single newline for a new document. Editor text changes set
 * IsChanged, which raises OnContentChanged and adds ' *' to the tab text only when the state
 * flips. Save asks for a path on the first save of a new document, and closing the tab offers to
 * save unsaved changes.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;

using WeifenLuo.WinFormsUI;

namespace Quavovan.CSharp.SQLStudio
{
	#region ContentChangedEventHandler 工作表内容改变事件处理

	/// <summary>
	/// Passed to OnContentChanged subscribers with the document and its new changed state.
	/// </summary>
	internal class ContentChangedEventArgs : EventArgs
	{
		#region 属性

		/// <summary>
		/// 内容是否改变
		/// </summary>
		public bool IsChanged
		{
			get { return m_bChanged; }
			set { m_bChanged = value; }
		}

		/// <summary>
		/// 工作表
		/// </summary>
		public DummyDoc Doc
		{
			get { return m_doc; }
			set { m_doc = value; }
		}

		#endregion 属性

		#region Property Member	

		private bool m_bChanged = false;
		private DummyDoc m_doc = null;

		#endregion Property Member

	}

	#endregion ContentChangedEventHandler 工作表内容改变事件处理

	/// <summary>
	/// Summary description for DummyDoc.
	/// </summary>
	internal class DummyDoc : DockContent
	{
		#region Event

		public event dContentChanged OnContentChanged = null;	// 内容改变事件
		#endregion Event

		#region Property Member

		private bool m_bChanged = false;
		/// <summary>
		/// True only while DummyDoc_Load fills the editor, so that loading does not mark the
		/// document changed.
		/// </summary>
		private bool m_bIsLoading = false;

		private bool m_bAskSaveWhenClosing = false;
		private string m_strPath = string.Empty;
		private bool IsNewFile
		{
			get { return m_bIsNewFile; }
		}
		private bool m_bIsNewFile = false;
		private SaveFileDialog m_saveFileDlg;
		private TextEditorForTSQL m_textEditor;

		#endregion Property Member

		#region 属性

		/// <summary>
		/// 文件全路径
		/// </summary>
		[Browsable( false )]
		public string FilePath
		{
			get { return m_strPath; }
			// Re-checked on every assignment: a path with no file on disk makes the document new,
			// which sends the next Save through the save dialog.
			set
			{
				// 设置同时判断文件是否存在
				m_bIsNewFile = !( System.IO.File.Exists( value ) );
				m_strPath = value;
			}
		}

		/// <summary>
		/// 文件名称
		/// </summary>
		[Browsable( false )]
		public string FileName
		{
			get { return System.IO.Path.GetFileName( this.FilePath ); }
		}

		/// <summary>
		/// 关闭文档时是否提示保存
		/// </summary>
		[Description("关闭文档时是否提示保存")]
		public bool AskSaveWhenClosing
		{
			get { return m_bAskSaveWhenClosing; }
			set { m_bAskSaveWhenClosing = value; }
		}

		/// <summary>
		/// 文档内容是否改变
		/// </summary>
		[Browsable( false )]
		public bool IsChanged
		{
			get { return m_bChanged; }
			protected set
			{
				// Acts only when the value flips; for example, going from false to true for a.sql
				// raises OnContentChanged once and sets the tab to 'a.sql *', while the repeated
				// true assignments from each keystroke do nothing.
				if( ( value && !m_bChanged ) || ( !value && m_bChanged ) )
				{
					// 工作表改变事件
					if( OnContentChanged != null )
					{
						ContentChangedEventArgs arg = new ContentChangedEventArgs();
						arg.Doc = this;
						arg.IsChanged = value;
						OnContentChanged( this, arg );
					}
						
					// 修改 Tab 文本
					this.TabText = this.FileName + ( value ? " *" : string.Empty );


				}
				m_bChanged = value;
			}
		}

		[Browsable( false ) ]
		[Description("获取或设置编辑窗口的右键菜单")]
		public override System.Windows.Forms.ContextMenuStrip ContextMenuStrip
		{
			// Forwards to the editor so the menu appears when right-clicking the text; the editor
			// exists once InitializeComponent has run in the constructor.
			get{ return m_textEditor.ContextMenuStrip; }
			set{ m_textEditor.ContextMenuStrip = value; }
		}

		/// <summary>
		/// 文本编辑器
		/// </summary>
		[Browsable( false )]
		public TextEditorForTSQL TextEditor
		{
			get { return m_textEditor; }
		}

		#endregion 属性

		#region 构建

		private System.ComponentModel.IContainer components = null;

		public DummyDoc( string strPath )
		{
			InitializeComponent();

			this.FilePath = strPath;
		}

		#endregion 构建

		#region 成员函数

		/// <summary>
		/// 保存文件
		/// </summary>
		public void Save()
		{
			try
			{
				// 如果此文档是新建文档，那么我们需要首先获取它所保存的
				// 文件名，而这里仅仅是首次保存时触发，保存后，IsNewFile
				// 标记被修改为 false
				if( IsNewFile )
				{
					m_saveFileDlg.FileName = FileName;
					System.Windows.Forms.DialogResult result = m_saveFileDlg.ShowDialog( this );
					// Cancelling the dialog returns before anything is written, leaving IsChanged
					// true.
					if( result != System.Windows.Forms.DialogResult.OK ) return;
					FilePath = m_saveFileDlg.FileName;
				}

				m_textEditor.SaveFile( FilePath );
				// Cleared after a successful write so later saves go straight to FilePath; a
				// failed write jumps to the catch and leaves both flags as they were.
				m_bIsNewFile = false;
				IsChanged = false;
			}
			catch( System.Exception exp )
			{
				System.Windows.Forms.MessageBox.Show(
					this,
					"保存失败，信息：" + exp.Message,
					"保存" + this.FileName,
					System.Windows.Forms.MessageBoxButtons.OK,
					System.Windows.Forms.MessageBoxIcon.Hand );
			}
		}

		public void OnWindowClosing( System.Windows.Forms.FormClosingEventArgs e )
		{
			// Prompts only for a user-initiated close that nothing has cancelled yet, when there
			// are unsaved changes and AskSaveWhenClosing is on; answering No closes without
			// saving.
			if( ( e.CloseReason == System.Windows.Forms.CloseReason.UserClosing
				&& !(e.Cancel) && m_bChanged && this.AskSaveWhenClosing ) )
			{
				System.Windows.Forms.DialogResult result
					= System.Windows.Forms.MessageBox.Show(
					this,
					"文件 " + this.FileName + " 已被修改。\n\n保存修改吗？",
					"警告",
					System.Windows.Forms.MessageBoxButtons.YesNoCancel,
					System.Windows.Forms.MessageBoxIcon.Warning );

				if( result == System.Windows.Forms.DialogResult.Yes )
				{
					// A failed or cancelled save leaves the document changed and cancels the close.
					Save();
					if( m_bChanged ) e.Cancel = true;
				}
				else if( result == System.Windows.Forms.DialogResult.Cancel )
				{
					e.Cancel = true;
				}
			}
		}

		#endregion 成员函数

		#region 其它方法

		/// <summary>
		/// Saved by the docking layout as the type name, file name and window text, joined by
		/// commas.
		/// </summary>
		protected override string GetPersistString()
		{
			// Add extra information into the persist string for this document
			// so that it is available when deserialized.
			return this.GetType().ToString() + "," + this.FileName + "," + this.Text;
		}

		#endregion 其它方法

		#region 内部事件处理

		private void DummyDoc_Load(object sender, System.EventArgs e)
		{
			m_bIsLoading = true;
			try
			{
				if( !IsNewFile )
				{
					m_textEditor.LoadFile( this.FilePath );
				}
				else
				{
					// A new document starts with one newline; setting it while m_bIsLoading is
					// true keeps it from counting as a change.
					m_textEditor.Text = "\n";
				}
				this.TabText = this.FileName;
			}
			finally
			{
				m_bIsLoading = false;
			}
		}

		private void DummyDoc_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
		{
			OnWindowClosing( e );
		}

		private void m_textEditor_OnSelectionChanged(object sender, System.EventArgs e)
		{
		}

		private void m_textEditor_OnTextChanged(object sender, System.EventArgs e)
		{
			if( !m_bIsLoading )
			{
				this.IsChanged = true;
			}
		}

		#endregion 内部事件处理

		#region 自动生成的窗口设计器代码
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows 窗体设计器生成的代码
		/// <summary>
		/// 设计器支持所需的方法 - 不要使用代码编辑器修改
		/// 此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DummyDoc));
            this.m_saveFileDlg = new System.Windows.Forms.SaveFileDialog();
            this.m_textEditor = new Quavovan.CSharp.SQLStudio.TextEditorForTSQL();
            this.SuspendLayout();
            // 
            // m_saveFileDlg
            // 
            this.m_saveFileDlg.Filter = "SQL文件(*.sql)|*.sql|所有文件(*.*)|*.*";
            // 
            // m_textEditor
            // 
            this.m_textEditor.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.m_textEditor.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_textEditor.IsIconBarVisible = false;
            this.m_textEditor.Location = new System.Drawing.Point(0, 0);
            this.m_textEditor.Name = "m_textEditor";
            this.m_textEditor.SelectedText = "";
            this.m_textEditor.ShowInvalidLines = false;
            this.m_textEditor.Size = new System.Drawing.Size(507, 295);
            this.m_textEditor.TabIndex = 0;
            this.m_textEditor.OnTextChanged += new System.EventHandler(this.m_textEditor_OnTextChanged);
            this.m_textEditor.OnSelectionChanged += new System.EventHandler(this.m_textEditor_OnSelectionChanged);
            // 
            // DummyDoc
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(507, 295);
            this.CloseButton = false;
            this.Controls.Add(this.m_textEditor);
            this.DockableAreas = WeifenLuo.WinFormsUI.DockAreas.Document;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "DummyDoc";
            this.TabText = "DummyDoc";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.DummyDoc_FormClosing);
            this.Load += new System.EventHandler(this.DummyDoc_Load);
            this.ResumeLayout(false);

		}
		#endregion

		#endregion 自动生成的窗口设计器代码
	}
}
