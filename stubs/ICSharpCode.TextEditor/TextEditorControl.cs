// Stand-in for ICSharpCode.TextEditor, written for SQL Studio from the members its Windows Forms
// studio (005) calls: a plain multi-line text box with no highlighting. The display settings are
// kept as settings; the editor's context menu shortcuts work while the text box has the focus.
using System;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace ICSharpCode.TextEditor.Document
{
    /// <summary>
    /// Imitates the editor with one multi-line Windows Forms TextBox. The control, its text area,
    /// selection manager and caret all wrap that same box, and every TextChanged of the box is
    /// passed on as Document.DocumentChanged.
    /// </summary>
    public delegate void DocumentEventHandler(object sender, DocumentEventArgs e);

    /// <summary>
    /// These arguments carry nothing in this stub, whereas the library's document event arguments
    /// give the change's offset, length and text.
    /// </summary>
    public class DocumentEventArgs : EventArgs
    {
    }

    /// <summary>Raises DocumentChanged on every change of the text.</summary>
    public class Document
    {
        public event DocumentEventHandler DocumentChanged;

        internal void OnChanged()
        {
            if (DocumentChanged != null) DocumentChanged(this, new DocumentEventArgs());
        }
    }
}

namespace ICSharpCode.TextEditor
{
    public class TextEditorControl : UserControl
    {
        protected Panel textAreaPanel = new Panel();
        private TextBox m_textBox = new TextBox();
        private Document.Document m_document = new Document.Document();
        private TextAreaControl m_textAreaControl;
        private string m_highlighting = string.Empty;

        public TextEditorControl()
        {
            m_textBox.Multiline = true;
            m_textBox.WordWrap = false;
            m_textBox.AcceptsTab = true;
            m_textBox.AcceptsReturn = true;
            m_textBox.ScrollBars = ScrollBars.Both;
            m_textBox.HideSelection = false;
            m_textBox.Dock = DockStyle.Fill;
            m_textBox.TextChanged += delegate { m_document.OnChanged(); };
            textAreaPanel.Dock = DockStyle.Fill;
            textAreaPanel.Controls.Add(m_textBox);
            Controls.Add(textAreaPanel);
            m_textAreaControl = new TextAreaControl(m_textBox);
            Encoding = Encoding.UTF8;
        }

        public override string Text
        {
            get { return m_textBox.Text; }
            set { m_textBox.Text = value; }
        }

        public Encoding Encoding { get; set; }

        public Document.Document Document
        {
            get { return m_document; }
        }

        public TextAreaControl ActiveTextAreaControl
        {
            get { return m_textAreaControl; }
        }

        public void LoadFile(string fileName)
        {
            Text = File.ReadAllText(fileName, Encoding);
        }

        public void SaveFile(string fileName)
        {
            File.WriteAllText(fileName, Text, Encoding);
        }

        /// <summary>A text box shows no highlighting; the name is kept.</summary>
        public void SetHighlighting(string name)
        {
            m_highlighting = name;
        }

        /// <summary>
        /// These display flags are only stored here, whereas the library's editor draws end-of-line
        /// markers, rulers, line numbers and the like from them.
        /// </summary>
        public bool ShowEOLMarkers { get; set; }
        public bool ShowHRuler { get; set; }
        public bool ShowInvalidLines { get; set; }
        public bool ShowLineNumbers { get; set; }
        public bool ShowMatchingBracket { get; set; }
        public bool ShowSpaces { get; set; }
        public bool ShowTabs { get; set; }
        public bool ShowVRuler { get; set; }
        public bool IsIconBarVisible { get; set; }

        /// <summary>
        /// The shortcut keys of the editor's context menu items run their items, also while the
        /// menu itself is never shown.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (ContextMenuStrip != null)
            {
                foreach (ToolStripItem item in ContextMenuStrip.Items)
                {
                    ToolStripMenuItem menuItem = item as ToolStripMenuItem;
                    if (menuItem != null && menuItem.Enabled && menuItem.ShortcutKeys == keyData)
                    {
                        menuItem.PerformClick();
                        return true;
                    }
                }
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        protected override void OnContextMenuStripChanged(EventArgs e)
        {
            base.OnContextMenuStripChanged(e);
            m_textBox.ContextMenuStrip = ContextMenuStrip;
        }
    }

    public class TextAreaControl
    {
        private SelectionManager m_selectionManager;
        private TextArea m_textArea;

        internal TextAreaControl(TextBox textBox)
        {
            m_selectionManager = new SelectionManager(textBox);
            m_textArea = new TextArea(textBox);
        }

        public SelectionManager SelectionManager
        {
            get { return m_selectionManager; }
        }

        public TextArea TextArea
        {
            get { return m_textArea; }
        }
    }

    public class SelectionManager
    {
        private TextBox m_textBox;

        internal SelectionManager(TextBox textBox)
        {
            m_textBox = textBox;
            m_textBox.KeyUp += delegate { OnSelectionChanged(); };
            m_textBox.MouseUp += delegate { OnSelectionChanged(); };
        }

        public event EventHandler SelectionChanged;

        public bool HasSomethingSelected
        {
            get { return m_textBox.SelectionLength > 0; }
        }

        public string SelectedText
        {
            get { return m_textBox.SelectedText; }
        }

        public void RemoveSelectedText()
        {
            if (HasSomethingSelected) m_textBox.SelectedText = string.Empty;
        }

        public void ClearSelection()
        {
            m_textBox.Select(m_textBox.SelectionStart, 0);
            OnSelectionChanged();
        }

        public void SetSelection(int offset, int length)
        {
            m_textBox.Select(offset, length);
            OnSelectionChanged();
        }

        private void OnSelectionChanged()
        {
            if (SelectionChanged != null) SelectionChanged(this, EventArgs.Empty);
        }
    }

    public class TextArea
    {
        private TextBox m_textBox;
        private Caret m_caret;

        internal TextArea(TextBox textBox)
        {
            m_textBox = textBox;
            m_caret = new Caret(textBox);
        }

        public Caret Caret
        {
            get { return m_caret; }
        }

        /// <summary>Inserts at the caret and leaves the caret after the inserted text.</summary>
        public void InsertString(string text)
        {
            m_textBox.SelectedText = text;
        }

        public void Refresh()
        {
            m_textBox.Refresh();
        }
    }

    public class Caret
    {
        private TextBox m_textBox;

        internal Caret(TextBox textBox)
        {
            m_textBox = textBox;
        }

        /// <summary>Moving the caret drops the selection.</summary>
        public int Offset
        {
            get { return m_textBox.SelectionStart; }
            set { m_textBox.Select(value, 0); }
        }
    }
}
