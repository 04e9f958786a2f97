/*
 * A dockable message panel that appends rows to a three-column list of index, command and message.
 * The Output overloads colour rows by InfoType and Clear empties the list. Resizing fixes the
 * column widths, and Ctrl+C copies the selected rows to the clipboard, reporting a copy failure as
 * a new row.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using WeifenLuo.WinFormsUI;

namespace Quavovan.CSharp.SQLStudio
{
	/// <summary>
	/// Summary description for DummyOutputText.
	/// </summary>

	#region 输出

	public class DummyOutputText : DockContent
	{
		#region InfoType 输出信息类型

		public enum InfoType
		{
			eMessage	= 0,
			eCommon		= 1,
			eError		= 2,
		}

		#endregion 输出

		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.ListView m_listViewMain;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.ColumnHeader columnHeader2;
		private System.Windows.Forms.ColumnHeader columnHeader3;

		#region 构建、销毁

		public DummyOutputText()
		{
			InitializeComponent();
		}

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


		#endregion 构建、销毁

		#region Windows 窗体设计器生成的代码

		/// <summary>
		/// 设计器支持所需的方法 - 不要使用代码编辑器修改
		/// 此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DummyOutputText));
            this.m_listViewMain = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
            this.SuspendLayout();
            // 
            // m_listViewMain
            // 
            this.m_listViewMain.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2,
            this.columnHeader3});
            this.m_listViewMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_listViewMain.FullRowSelect = true;
            this.m_listViewMain.Location = new System.Drawing.Point(0, 0);
            this.m_listViewMain.Name = "m_listViewMain";
            this.m_listViewMain.Size = new System.Drawing.Size(510, 312);
            this.m_listViewMain.TabIndex = 0;
            this.m_listViewMain.UseCompatibleStateImageBehavior = false;
            this.m_listViewMain.View = System.Windows.Forms.View.Details;
            this.m_listViewMain.KeyDown += new System.Windows.Forms.KeyEventHandler(this.m_listViewMain_KeyDown);
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "序号";
            // 
            // columnHeader2
            // 
            this.columnHeader2.Text = "命令";
            // 
            // columnHeader3
            // 
            this.columnHeader3.Text = "信息";
            // 
            // DummyOutputText
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(510, 312);
            this.CloseButton = false;
            this.Controls.Add(this.m_listViewMain);
            this.DockableAreas = ((WeifenLuo.WinFormsUI.DockAreas)((((WeifenLuo.WinFormsUI.DockAreas.DockLeft | WeifenLuo.WinFormsUI.DockAreas.DockRight) 
            | WeifenLuo.WinFormsUI.DockAreas.DockTop) 
            | WeifenLuo.WinFormsUI.DockAreas.DockBottom) 
            | WeifenLuo.WinFormsUI.DockAreas.Document));
            this.HideOnClose = true;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "DummyOutputText";
            this.ShowHint = WeifenLuo.WinFormsUI.DockState.DockBottom;
            this.TabText = "信息";
            this.Text = "信息";
            this.SizeChanged += new System.EventHandler(this.DummyOutputText_SizeChanged);
            this.ResumeLayout(false);

		}
		#endregion

		public void Output()
		{
			this.Output( 0, null, null, InfoType.eCommon );
		}

		public void Output( int nIndex, string cmd, string message )
		{
			this.Output( nIndex, cmd, message, InfoType.eCommon );
		}

		/// <summary>
		/// The index cell is blank for values of 0 or less, as with the parameterless overload;
		/// eCommon keeps the default colour, eMessage is blue and eError is red. An empty cmd or
		/// message leaves its cell empty.
		/// </summary>
		public void Output( int nIndex, string cmd, string message, InfoType eType )
		{
			System.Windows.Forms.ListViewItem item = new System.Windows.Forms.ListViewItem(
				nIndex > 0 ? nIndex.ToString(): string.Empty );

			item.SubItems.Add( string.Empty );
			item.SubItems.Add( string.Empty );

			switch( eType )
			{
				case InfoType.eMessage	:	item.ForeColor = Color.Blue;	break;
				case InfoType.eError	:	item.ForeColor = Color.Red;		break;
			}

			if( !( string.IsNullOrEmpty( cmd ) ) ) item.SubItems[1].Text = cmd;
			if( !( string.IsNullOrEmpty( message ) ) ) item.SubItems[2].Text = message;

			m_listViewMain.Items.Add( item );
		}

		public void Clear()
		{
			m_listViewMain.Items.Clear();
		}

		private void DummyOutputText_SizeChanged(object sender, EventArgs e)
		{
			// The index column gets 50 pixels, the command column is hidden with width 0, and the
			// message column takes the rest; for example, a 510-pixel list leaves 454 pixels for
			// messages.
			m_listViewMain.Columns[ 0 ].Width = 50;
			m_listViewMain.Columns[ 1 ].Width = 0;
			m_listViewMain.Columns[ 2 ].Width = m_listViewMain.Width - 56;
		}

		private void m_listViewMain_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			if( e.Control && e.KeyCode == System.Windows.Forms.Keys.C )
			{
				try
				{
					System.Text.StringBuilder strBuilder = new System.Text.StringBuilder();
					foreach( System.Windows.Forms.ListViewItem item in m_listViewMain.SelectedItems )
					{
						// The hidden command text is still copied: each row becomes its index,
						// command and message separated by tabs, one row per line.
						strBuilder.Append( item.SubItems[0].Text );
						strBuilder.Append( "\t" );
						strBuilder.Append( item.SubItems[1].Text );
						strBuilder.Append( "\t" );
						strBuilder.AppendLine( item.SubItems[2].Text );
					}
					System.Windows.Forms.Clipboard.SetText( strBuilder.ToString() );
				}
				catch( System.Exception exp )
				{
					// An index of -1 shows an empty index cell.
					this.Output( -1, "复制输出选中项", exp.Message );
				}
			}
		}
	}

	#endregion 输出

}
