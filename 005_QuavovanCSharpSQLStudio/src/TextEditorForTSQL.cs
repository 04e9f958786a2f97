/*
 * A TextEditorControl set up for T-SQL editing, with line numbers, bracket matching, TSQL
 * highlighting and a fixed font. It exposes TextBox-like SelectedText, SelectionStart and
 * SelectionLength properties, mapped onto the active text area's caret and selection manager.
 * Document changes and selection changes are re-raised through its own OnTextChanged and
 * OnSelectionChanged events. The constructor runs InitializeComponent first and Initialize second,
 * so the layout exists before settings and event subscriptions are applied.
 */
using System;
using System.ComponentModel;
using System.Drawing;

namespace Quavovan.CSharp.SQLStudio
{
    /// <summary>
    /// TSQL文本源代码编辑器类
    /// </summary>
    public class TextEditorForTSQL : ICSharpCode.TextEditor.TextEditorControl
    {
        /// <summary> 
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 构造函数
        /// </summary>
        public TextEditorForTSQL()
        {
            // 该调用是设计器所必需的。
            InitializeComponent();

            //初始化本编辑器
            this.Initialize();
        }

        /// <summary> 
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            // Only the designer container is disposed here; the base control releases its own
            // resources.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region 属性
        [Browsable(false)]
        public string SelectedText
        {
            get
            {
                // Returns an empty string rather than null when nothing is selected.
                return this.ActiveTextAreaControl.SelectionManager.HasSomethingSelected ?
                    this.ActiveTextAreaControl.SelectionManager.SelectedText : string.Empty;
            }
            set
            {
                // Replaces the selection with the new text at the caret; a null value inserts
                // nothing.
                this.ActiveTextAreaControl.SelectionManager.RemoveSelectedText();
                this.ActiveTextAreaControl.TextArea.InsertString(value ?? string.Empty);
            }
        }
        [Browsable(false)]
        public int SelectionLength
        {
            get
            {
                return this.ActiveTextAreaControl.SelectionManager.HasSomethingSelected ?
                    this.ActiveTextAreaControl.SelectionManager.SelectedText.Length : 0;
            }
            set
            {
                // Uses the current caret offset as the start, so SelectionStart must be set first,
                // as SetSelection does.
                this.ActiveTextAreaControl.SelectionManager.SetSelection(SelectionStart, value);
            }
        }
        [Browsable(false)]
        //设置编辑器选区开始点
        public int SelectionStart
        {
            // The start is the caret offset, so moving it moves the caret.
            get { return this.ActiveTextAreaControl.TextArea.Caret.Offset; }
            set { this.ActiveTextAreaControl.TextArea.Caret.Offset = value; }
        }
        #endregion

        #region 设置编辑器选区开始点和选区长度
        /// <summary>
        /// Order matters: the length setter takes its start from the caret that the first
        /// assignment places.
        /// </summary>
        public void SetSelection(int nSelectionStart, int nSelectionLength)
        {
            this.SelectionStart = nSelectionStart;
            this.SelectionLength = nSelectionLength;
        }
        #endregion

        #region 事件

        /// <summary>
        /// TextChanged事件
        /// </summary>
        public event EventHandler OnTextChanged;
        /// <summary>
        /// SelectionChanged选区改变事件
        /// </summary>
        public event EventHandler OnSelectionChanged;

        #endregion

        #region 私有成员

        /// <summary>
        /// 初始化本编辑器
        /// </summary>
        private void Initialize()
        {
            // Encoding.Default is the system's default code page, so files are read and written
            // according to the machine's settings.
            this.Encoding                       = System.Text.Encoding.Default;

            this.ShowEOLMarkers                 = false;
            this.ShowHRuler                     = false;  
            this.ShowInvalidLines               = false;         
            this.ShowLineNumbers                = true;            
            this.ShowMatchingBracket            = true;
            this.ShowSpaces                     = false;
            this.ShowTabs                       = false;
            this.ShowVRuler                     = false;

            this.IsIconBarVisible               = false;
            this.BorderStyle                    = System.Windows.Forms.BorderStyle.Fixed3D;

            this.SetHighlighting("TSQL");
            // A 12-point regular font with an explicit GDI character set.
            this.Font = new Font("幼圆", 12F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));

            // Subscribed once at construction, on the document and on the selection manager that
            // is active at that moment.
            this.Document.DocumentChanged       += new ICSharpCode.TextEditor.Document.DocumentEventHandler(Document_DocumentChanged);
            this.ActiveTextAreaControl.SelectionManager.SelectionChanged += new EventHandler(SelectionManager_SelectionChanged);
        }

        private void SelectionManager_SelectionChanged(object sender, EventArgs e)
        {
            // Forwards the event only when subscribers exist; the sender is the selection manager,
            // not this control.
            if (OnSelectionChanged != null)
                OnSelectionChanged(sender, e);
        }

        /// <summary>
        /// ICSharpCode.TextEditor.Document.Document文档事件转发
        /// </summary>
        private void Document_DocumentChanged(object sender, ICSharpCode.TextEditor.Document.DocumentEventArgs e)
        {
            // The sender is the document, and the DocumentEventArgs is passed on as plain
            // EventArgs.
            if (OnTextChanged != null)
                OnTextChanged(sender, e);
        }
        #endregion

        #region 窗体组件代码

        /// <summary> 
        /// 设计器支持所需的方法 - 不要使用代码编辑器修改
        /// 此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // textAreaPanel
            // 
            this.textAreaPanel.Size = new System.Drawing.Size(373, 219);
            // 
            // TextEditor
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "TextEditor";
            this.Size = new System.Drawing.Size(373, 219);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
