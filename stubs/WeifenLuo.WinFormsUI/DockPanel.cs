// Stand-in for the WeifenLuo.WinFormsUI docking panel, written for SQL Studio from the members its
// Windows Forms studio (005) calls. Plain Windows Forms: three tab controls (documents, the bottom
// area, the right area), each content shown as a non-top-level form on its own tab.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Forms;

namespace WeifenLuo.WinFormsUI
{
    public enum DocumentStyles
    {
        DockingWindow,
        SystemMdi,
    }

    /// <summary>Where a content goes when shown; anything else is a document.</summary>
    public enum DockState
    {
        Unknown,
        DockBottom,
        DockRightAutoHide,
    }

    [Flags]
    public enum DockAreas
    {
        DockLeft = 2,
        DockRight = 4,
        DockTop = 8,
        DockBottom = 16,
        Document = 32,
    }

    public interface IDockContent
    {
        DockContentHandler DockHandler { get; }
    }

    public class DockPanel : Panel
    {
        private TabControl m_documents = new TabControl();
        private TabControl m_bottom = new TabControl();
        private TabControl m_right = new TabControl();
        private Splitter m_bottomSplitter = new Splitter { Dock = DockStyle.Bottom };
        private Splitter m_rightSplitter = new Splitter { Dock = DockStyle.Right };
        private List<IDockContent> m_contents = new List<IDockContent>();
        private IDockContent m_activeDocument = null;

        public DockPanel()
        {
            m_documents.Dock = DockStyle.Fill;
            m_bottom.Dock = DockStyle.Bottom;
            m_bottom.Height = 150;
            m_right.Dock = DockStyle.Right;
            m_right.Width = 220;
            // Docked last to first: the right area takes the full height, the bottom area the
            // width left of it, the documents the rest.
            Controls.Add(m_documents);
            Controls.Add(m_bottomSplitter);
            Controls.Add(m_bottom);
            Controls.Add(m_rightSplitter);
            Controls.Add(m_right);
            foreach (TabControl tabs in new[] { m_documents, m_bottom, m_right })
            {
                tabs.MouseUp += Tabs_MouseUp;
                tabs.SelectedIndexChanged += delegate { UpdateActiveDocument(); };
            }
            UpdateAreas();
        }

        public event EventHandler ActiveDocumentChanged;

        public DocumentStyles DocumentStyle { get; set; }

        public IDockContent ActiveAutoHideContent { get; set; }

        /// <summary>Every content shown, hidden ones too, in the order shown.</summary>
        public ReadOnlyCollection<IDockContent> Contents
        {
            get { return m_contents.AsReadOnly(); }
        }

        /// <summary>A copy, so callers may close documents while they walk it.</summary>
        public IDockContent[] Documents
        {
            get
            {
                List<IDockContent> docs = new List<IDockContent>();
                foreach (TabPage page in m_documents.TabPages) docs.Add((IDockContent)page.Tag);
                return docs.ToArray();
            }
        }

        public IDockContent ActiveDocument
        {
            get { return m_documents.SelectedTab == null ? null : (IDockContent)m_documents.SelectedTab.Tag; }
        }

        internal void Show(DockContent content)
        {
            if (!m_contents.Contains(content)) m_contents.Add(content);
            TabPage page = content.Page;
            if (page == null)
            {
                page = new TabPage(content.TabText);
                page.Tag = content;
                content.Page = page;
                content.TopLevel = false;
                content.FormBorderStyle = FormBorderStyle.None;
                content.Dock = DockStyle.Fill;
                page.Controls.Add(content);
            }
            TabControl tabs = content.ShowHint == DockState.DockBottom ? m_bottom
                : content.ShowHint == DockState.DockRightAutoHide ? m_right : m_documents;
            if (!tabs.TabPages.Contains(page)) tabs.TabPages.Add(page);
            UpdateAreas();
            content.Visible = true;
            Activate(content);
        }

        internal void Activate(DockContent content)
        {
            if (content.Page != null && content.Page.Parent is TabControl)
                ((TabControl)content.Page.Parent).SelectedTab = content.Page;
            UpdateActiveDocument();
        }

        /// <summary>Takes the content's tab away; unless hidden, the content leaves Contents.</summary>
        internal void Remove(DockContent content, bool hide)
        {
            TabControl tabs = content.Page == null ? null : content.Page.Parent as TabControl;
            if (tabs != null)
            {
                // Mono keeps the selected index of a removed rightmost tab and reads it when the
                // focus moves on: select the tab to its left first.
                int index = tabs.TabPages.IndexOf(content.Page);
                if (index == tabs.SelectedIndex && index == tabs.TabCount - 1) tabs.SelectedIndex = index - 1;
                tabs.TabPages.Remove(content.Page);
                // Mono selects the next tab without showing its page, and leaves the focus of the
                // removed page on the tab strip: hand it on to the page shown.
                if (tabs.SelectedTab != null)
                {
                    tabs.SelectedTab.Show();
                    if (tabs.Focused) tabs.SelectedTab.SelectNextControl(null, true, true, true, false);
                }
            }
            if (!hide)
            {
                m_contents.Remove(content);
                if (content.Page != null) content.Page.Dispose();
                content.Page = null;
            }
            UpdateAreas();
            UpdateActiveDocument();
        }

        private void UpdateAreas()
        {
            m_bottom.Visible = m_bottomSplitter.Visible = m_bottom.TabCount > 0;
            m_right.Visible = m_rightSplitter.Visible = m_right.TabCount > 0;
        }

        private void UpdateActiveDocument()
        {
            if (ActiveDocument != m_activeDocument)
            {
                m_activeDocument = ActiveDocument;
                if (ActiveDocumentChanged != null) ActiveDocumentChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>A right click on a tab shows its content's TabPageContextMenuStrip.</summary>
        private void Tabs_MouseUp(object sender, MouseEventArgs e)
        {
            TabControl tabs = (TabControl)sender;
            if (e.Button != MouseButtons.Right) return;
            for (int i = 0; i < tabs.TabCount; i++)
            {
                DockContent content = tabs.TabPages[i].Tag as DockContent;
                if (tabs.GetTabRect(i).Contains(e.Location) && content != null && content.TabPageContextMenuStrip != null)
                    content.TabPageContextMenuStrip.Show(tabs, e.Location);
            }
        }
    }

    public class DockContent : Form, IDockContent
    {
        private DockContentHandler m_handler;
        private string m_tabText = null;

        public DockContent()
        {
            m_handler = new DockContentHandler(this);
            CloseButton = true;
        }

        internal TabPage Page { get; set; }

        internal DockPanel DockPanel { get; set; }

        public DockContentHandler DockHandler
        {
            get { return m_handler; }
        }

        public string TabText
        {
            get { return m_tabText ?? Text; }
            set
            {
                m_tabText = value;
                if (Page != null) Page.Text = TabText;
            }
        }

        public bool CloseButton { get; set; }

        public bool HideOnClose { get; set; }

        public DockAreas DockableAreas { get; set; }

        public DockState ShowHint { get; set; }

        public ContextMenuStrip TabPageContextMenuStrip { get; set; }

        public void Show(DockPanel dockPanel)
        {
            DockPanel = dockPanel;
            dockPanel.Show(this);
        }

        protected virtual string GetPersistString()
        {
            return GetType().ToString();
        }

        /// <summary>
        /// A child form laid out at zero size makes Mono's forms map and unmap it until the stack
        /// overflows (a tab area that is not laid out yet), so it keeps a few pixels.
        /// </summary>
        protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
        {
            base.SetBoundsCore(x, y, Math.Max(width, 8), Math.Max(height, 8), specified);
        }

        /// <summary>
        /// When the window is active again (after a modal box), Mono focuses the child form itself:
        /// hand the focus on to its first control, as Windows does.
        /// </summary>
        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            SelectNextControl(null, true, true, true, false);
        }

        internal void RaiseFormClosing(FormClosingEventArgs e)
        {
            OnFormClosing(e);
        }

        internal void RaiseFormClosed(FormClosedEventArgs e)
        {
            OnFormClosed(e);
        }
    }

    public class DockContentHandler
    {
        private DockContent m_content;

        internal DockContentHandler(DockContent content)
        {
            m_content = content;
        }

        /// <summary>Selects the content's tab.</summary>
        public void Activate()
        {
            if (m_content.DockPanel != null) m_content.DockPanel.Activate(m_content);
        }

        /// <summary>
        /// Raises FormClosing (closed by the user) and stops when it is cancelled; then hides the
        /// content when HideOnClose, else removes and disposes it.
        /// </summary>
        public void Close()
        {
            FormClosingEventArgs e = new FormClosingEventArgs(CloseReason.UserClosing, false);
            m_content.RaiseFormClosing(e);
            if (e.Cancel) return;
            if (m_content.DockPanel != null) m_content.DockPanel.Remove(m_content, m_content.HideOnClose);
            if (!m_content.HideOnClose)
            {
                m_content.RaiseFormClosed(new FormClosedEventArgs(CloseReason.UserClosing));
                m_content.Dispose();
            }
        }
    }
}
