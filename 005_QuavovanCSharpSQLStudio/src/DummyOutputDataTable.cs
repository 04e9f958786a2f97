/*
 * Shows a DataTable from a query as strings in a read-only grid inside a dockable panel. SetOutput
 * sets the tab title from a result number, then ShowDataTable rebuilds the columns, fills the
 * cells and sizes each column with a ColumnWidthManager. Locking is toggled from the tab's context
 * menu and marks the tab title with square brackets. ClearOutput resets the caption and title but
 * leaves the lock state as it is.
 */
using System;
using System.Data;
using System.Text;
using System.Drawing;
using System.Windows.Forms;
using WeifenLuo.WinFormsUI;
using System.Diagnostics;

namespace Quavovan.CSharp.SQLStudio
{
	/// <summary>
	/// 用以显示SQL查询输出的简单面板
	/// </summary>
	public class DummyOutputDataTable : DockContent
	{
		private System.Windows.Forms.DataGridView dataGridView1;
		private System.Windows.Forms.ContextMenuStrip m_contextMenuForPage;
		private System.Windows.Forms.ToolStripMenuItem m_tSMItemLockOrNot;

		[System.ComponentModel.Description("是否锁定本页。被锁定的页执行新查询时将被保留。")]
		public bool Locked
		{
			get { return m_bLocked;	}
			set
			{
				// Only a real change of state edits the title, so setting the current value again
				// does nothing and brackets are never doubled.
				if (m_bLocked == true && value == false)
				{  //表示要解除锁定
					base.TabText = base.TabText.Trim(new char[]{'[',']'});
					m_bLocked = value;
				}
				else if (m_bLocked == false && value == true)
				{  //表示要锁定
					base.TabText = "[" + base.TabText + "]";
					m_bLocked = value;
				}
			}
		}
		private bool m_bLocked = false;

		/// <summary>
		/// 用于显示空值的颜色
		/// </summary>
		private readonly Color COLOR_OF_NULL = Color.FromArgb(255,250,230);  //nearly white and yellow

		private System.ComponentModel.IContainer components = null;

		#region 构造函数
		public DummyOutputDataTable()
		{
			InitializeComponent();
		}
		#endregion

		#region 通用函数
		/// <summary>
		/// 显示文本执行命令后的输出
		/// </summary>
		/// <param name="nNum">用以确定此搜索结果的序号</param>
		/// <param name="cmd">执行的命令</param>
		/// <param name="dt">搜索结果的表格</param>
		public void SetOutput(int nNum, string cmd, DataTable dt)
		{
			//1.设置Title
			try
			{
				// The number is split into tens and units: 23 gives "输出2-3", 20 gives "输出2", 5
				// gives "输出0-5" and 0 leaves "输出".
				int nA = nNum / 10;
				int nB = nNum % 10;
				string strTitle = "输出";
				if (nB > 0)
					strTitle = strTitle + nA + "-" + nB;
				else if (nA > 0)
					strTitle += nA;
				base.TabText = strTitle;			
			
			//2.显示表格
				int nRow = ShowDataTable(dt);
                // ShowDataTable returns -1 for a null table, so the caption then reads "-1
                // records". Newlines are removed from the command so the caption stays on one
                // line.
                this.Text = nRow + " records = " + (cmd??string.Empty).Replace("\n", "");
			}
			catch (Exception ex)
			{
				// Any exception is swallowed here, so the title may already be changed while the
				// grid is not.
				Debug.Fail(ex.ToString());
			}
		}

		/// <summary>
		/// 清空输出的内容，恢复到初始化状态。注意此操作与Close()函数不同。
		/// </summary>
		public void ClearOutput()
		{
			dataGridView1.DataSource = null;
			this.Text = string.Empty;
			base.TabText = "输出";
		}

		/// <summary>
		/// 以数据表格形式显示此DataTable对象
		/// </summary>
		/// <param name="dt"></param>
		/// <returns>DataTable的行数</returns>
		private int ShowDataTable(DataTable dt) 
		{
			// Columns are cleared before the null check, so a null table leaves an empty grid.
			dataGridView1.Columns.Clear();           //首先清空各个列

			if (dt == null)
				return -1;

			int nCol = dt.Columns.Count;
			int nRow = dt.Rows.Count;

			// The grid is hidden while it is rebuilt and shown again only at the end. An exception
			// in between skips the Show call.
			dataGridView1.Hide();								//首先隐藏
			// The manager takes the Graphics from CreateGraphics and disposes it in its own
			// Dispose.
			using (ColumnWidthManager cwm = 
					   new ColumnWidthManager(dataGridView1.CreateGraphics(), dataGridView1.Font, nCol))
			{
				//添加所有列
				for (int nC = 0; nC < nCol; nC++)
				{
					DataGridViewTextBoxColumn col = new DataGridViewTextBoxColumn();
					col.SortMode = DataGridViewColumnSortMode.NotSortable;
					col.HeaderText = dt.Columns[nC].Caption ?? "(无列名" + nC + ")";
					//设置ToolTip，指示类型或其他约束
					StringBuilder sb = new StringBuilder();
					sb.AppendLine(col.HeaderText);
					// The tooltip holds the header, the type name, and then a line for unique and
					// a line for auto-increment. When a column is both, the auto-increment colour
					// overrides the unique one.
					sb.Append(dt.Columns[nC].DataType.Name);     
					if (dt.Columns[nC].Unique)
					{
						col.DefaultCellStyle.BackColor = SystemColors.Info;
						sb.AppendLine().Append("唯一");    //Unique
					}
					if (dt.Columns[nC].AutoIncrement)
					{
						col.DefaultCellStyle.BackColor = Color.AliceBlue;
						sb.AppendLine().Append("自增[+").Append(
							dt.Columns[nC].AutoIncrementStep.ToString()).Append("]");
					}
					col.ToolTipText = sb.ToString();

					dataGridView1.Columns.Add(col);

					//将列名写入表格宽度管理器
					cwm.Join(nC, col.HeaderText);
				}

				//如有数据行则填入数据
				if (nRow > 0)
				{
					// All rows are added in one call and then filled by index, in the same order
					// as the DataTable rows.
					dataGridView1.Rows.Add(nRow);
					for (int nR = 0; nR < nRow; nR++)
					{
						DataRow dr = dt.Rows[nR];
						DataGridViewRow viewRow = dataGridView1.Rows[nR];

						for (int nC = 0; nC < nCol; nC++)
						{
							object obj = dr[nC];   //取得此对象
							string strValue;       //为DataGridView显示的值而准备
							// DBNull shows as the text "NULL" with a tinted background, which sets
							// it apart from a real "NULL" string.
							if (obj is DBNull)   //若为空，则特殊处理
							{
								strValue = "NULL";
								viewRow.Cells[nC].Style.BackColor = COLOR_OF_NULL;
							}
							else if (obj is byte[])   //若是byte[]表示是image的二进制值，则特殊处理
							{
								// A byte array becomes hex text, so {0x0A, 0xFF} shows as
								// "0x0aff".
								strValue = ToString((byte[])obj);     
							}
							else
							{
								strValue = Convert.ToString(obj);
							}
							viewRow.Cells[nC].Value = strValue;
						
							//某些列内容过多时不要加入到字符宽度估算，否则会导致某列有大量空格
							if (nC < 1024) cwm.Join(nC, strValue);              
						}
					}
				}

				// Measured widths are applied here, and any width over 220 is cut to 220.
				cwm.Applay(dataGridView1.Columns);
			}

			dataGridView1.Show();   //完成数据设置后重新显示
			return nRow;
		}

		private string ToString(byte[] array)
		{
			if (array == null)
				return string.Empty;

			//生成类似这样的字符串：0x0ade01ceff
			StringBuilder sb = new StringBuilder("0x");
			foreach (byte b in array)
			{
				sb.Append(b.ToString("x2"));
			}
			return sb.ToString();
		}
		#endregion

		#region Windows窗体设计器生成的代码
		/// <summary> 
		/// 清理所有正在使用的资源。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		/// <summary> 
		/// 设计器支持所需的方法 - 不要使用代码编辑器 
		/// 修改此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DummyOutputDataTable));
			this.dataGridView1 = new System.Windows.Forms.DataGridView();
			this.m_contextMenuForPage = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.m_tSMItemLockOrNot = new System.Windows.Forms.ToolStripMenuItem();
			((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
			this.m_contextMenuForPage.SuspendLayout();
			this.SuspendLayout();
			// 
			// dataGridView1
			// 
			this.dataGridView1.AllowUserToAddRows = false;
			this.dataGridView1.AllowUserToDeleteRows = false;
			this.dataGridView1.AllowUserToOrderColumns = true;
			this.dataGridView1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.dataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.dataGridView1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.dataGridView1.Location = new System.Drawing.Point(0, 0);
			this.dataGridView1.Name = "dataGridView1";
			this.dataGridView1.ReadOnly = true;
			this.dataGridView1.RowTemplate.Height = 23;
			this.dataGridView1.Size = new System.Drawing.Size(497, 304);
			this.dataGridView1.TabIndex = 0;
			this.dataGridView1.RowPostPaint += new System.Windows.Forms.DataGridViewRowPostPaintEventHandler(this.dataGridView1_RowPostPaint);
			//
			//m_contextMenuForPage
			//
			this.m_contextMenuForPage.Font = new System.Drawing.Font("SimSun", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(134)));
			this.m_contextMenuForPage.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
																							this.m_tSMItemLockOrNot});
			this.m_contextMenuForPage.Name = "m_contextMenuForPage";
			this.m_contextMenuForPage.Size = new System.Drawing.Size(113, 26);
			this.m_contextMenuForPage.Opening += new System.ComponentModel.CancelEventHandler(this.m_contextMenuForPage_Opening);
			//
			//m_tSMItemLockOrNot
			//
			this.m_tSMItemLockOrNot.Font = new System.Drawing.Font("SimSun", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(134)));
			this.m_tSMItemLockOrNot.Image = ((System.Drawing.Image)(resources.GetObject("m_tSMItemLockOrNot.Image")));
			this.m_tSMItemLockOrNot.Name = "m_tSMItemLockOrNot";
			this.m_tSMItemLockOrNot.Size = new System.Drawing.Size(112, 22);
			this.m_tSMItemLockOrNot.Text = "锁定(&L)";
			this.m_tSMItemLockOrNot.Click += new System.EventHandler(this.m_tSMItemLockOrNot_Click);
			// 
			// DummyOutputDataTable
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(497, 304);
			this.Controls.Add(this.dataGridView1);
			this.DockableAreas = ((WeifenLuo.WinFormsUI.DockAreas)((((WeifenLuo.WinFormsUI.DockAreas.Document | WeifenLuo.WinFormsUI.DockAreas.DockLeft) 
			| WeifenLuo.WinFormsUI.DockAreas.DockRight) 
			| WeifenLuo.WinFormsUI.DockAreas.DockTop) 
			| WeifenLuo.WinFormsUI.DockAreas.DockBottom));
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "DummyOutputDataTable";
			this.ShowHint = WeifenLuo.WinFormsUI.DockState.DockBottom;
			this.TabPageContextMenuStrip = this.m_contextMenuForPage;
			this.TabText = "DummyOutputDataSet";
			this.Text = "DummyOutputDataSet";
			((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
			this.m_contextMenuForPage.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		#region 显示技巧
		
		/// <summary>
		/// 动态计算列宽
		/// </summary>
		private class ColumnWidthManager : IDisposable
		{
			private Font m_f = null;
			private Graphics m_g = null;
			/// <summary>
			/// Holds one width per column, and each stored width includes 5 pixels of padding.
			/// </summary>
			private int[] m_widths = null;

			/// <summary>
			/// 构造函数。每次显示表格之前可使用其计算列宽。
			/// （注意：需要注意字体的名称和大小）
			/// </summary>
			/// <param name="g"></param>
			/// <param name="f"></param>
			/// <param name="nCount"></param>
			public ColumnWidthManager(Graphics g, Font f, int nCount)
			{
				if ((g==null) || (f==null))
					throw new ArgumentNullException();
				if (nCount < 0)
					throw new ArgumentException();

				m_f = f;
				m_g = g;
				m_widths = new int[nCount];
			}

			/// <summary>
			/// 将一个字符串加入字符串域
			/// </summary>
			/// <param name="nIndex"></param>
			/// <param name="s"></param>
			public void Join(int nIndex, string s)
			{
				if ((nIndex < 0) || (nIndex > m_widths.Length))
					throw new ArgumentOutOfRangeException();

				//add a few pixels to account for a little space around text
				SizeF sf = m_g.MeasureString(s??string.Empty, m_f);
				// The measured width is compared with the stored width, which already includes
				// padding. For example, a header of 40 stores 45. A later cell of 43 leaves it at
				// 45, while a cell of 50 stores 55.
				if ((int)sf.Width > m_widths[nIndex])
					m_widths[nIndex] = (int)sf.Width + 5;
			}

			/// <summary>
			/// 应用到表格各列上
			/// </summary>
			/// <param name="columns"></param>
			public void Applay(DataGridViewColumnCollection columns)
			{
				if (columns == null)
					throw new ArgumentNullException();

				// The loop indexes m_widths by column position, so the manager must be built with
				// the grid's column count.
				for (int i = 0; i < columns.Count; i++)
				{
					//限制各列最大宽度，以保证可视比例
					columns[i].Width = m_widths[i]<220 ? m_widths[i] : 220;
				}
			}

			#region IDisposable Members
			public void Dispose()
			{
				// Only the Graphics is disposed. The Font belongs to the grid and is just
				// released.
				m_g.Dispose();
				m_widths = null;
				m_g = null;
				m_f = null;
			}
			#endregion
		}
		#endregion

		private void dataGridView1_RowPostPaint(object sender, 
											DataGridViewRowPostPaintEventArgs e)
		{
			// The box is the row header, 4 pixels narrower, so the right-aligned number keeps a
			// small margin. The row number shown is RowIndex plus one.
			Rectangle rect = new Rectangle(e.RowBounds.Location.X,
										   e.RowBounds.Location.Y,
										   dataGridView1.RowHeadersWidth - 4,
										   e.RowBounds.Height);
			TextRenderer.DrawText(e.Graphics, (e.RowIndex + 1).ToString(), 
					dataGridView1.RowHeadersDefaultCellStyle.Font,
					rect, dataGridView1.RowHeadersDefaultCellStyle.ForeColor,
					TextFormatFlags.Right | TextFormatFlags.VerticalCenter);
		}

		//页上下文菜单显示前设置Locked属性的显示文本
		private void m_contextMenuForPage_Opening(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// The menu text is set each time the menu opens, so it always offers the opposite of
			// the current lock state.
			m_tSMItemLockOrNot.Text = this.Locked ? "解锁(&U)" : "锁定(&L)";
		}

		//页上下文菜单->锁定/解除锁定
		private void m_tSMItemLockOrNot_Click(object sender, System.EventArgs e)
		{
			this.Locked = !this.Locked;
		}
	}
}
