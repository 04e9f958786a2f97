/*
 * Manages the SQL editor documents shown in a WeifenLuo dock panel, working both when the panel
 * uses system MDI and when it hosts documents itself. Each operation first checks the panel's
 * DocumentStyle: in SystemMdi mode it works through the parent form's MDI children, otherwise
 * through the panel's own Documents and ActiveDocument. Documents made by Open or New get their
 * content-changed event forwarded through the manager's own OnContentChanged, so one subscriber
 * hears from every document. Open and New both use FindDocument, matching on a document's
 * FileName, to reuse an open document or pick a free name.
 */
using System.Linq;

namespace Quavovan.CSharp.SQLStudio
{
    internal class DocumentManager
    {
        /// <summary>
        /// The Continer setter rejects null, so a manager can never exist without a dock panel.
        /// </summary>
        public DocumentManager(global::WeifenLuo.WinFormsUI.DockPanel continer)
        {
            this.Continer = continer;
        }

        protected global::WeifenLuo.WinFormsUI.DockPanel Continer
        {
            get
            {
                return this.m_dockPanel;
            }
            set
            {
                if (value == null)
                {
                    throw new global::System.ArgumentNullException();
                }
                this.m_dockPanel = value;
            }
        }

        /// <summary>
        /// The dock panel's parent cast to a Form; it is null when the parent is not a Form, and
        /// every SystemMdi branch dereferences it.
        /// </summary>
        protected global::System.Windows.Forms.Form MdiContiner
        {
            get
            {
                return this.Continer.Parent as global::System.Windows.Forms.Form;
            }
        }

        /// <summary>
        /// The active document as a DummyDoc, or null when nothing is active or the active window
        /// is some other kind of form or content. In SystemMdi mode the MDI parent tracks
        /// activation, not the dock panel, so it is asked instead.
        /// </summary>
        internal global::Quavovan.CSharp.SQLStudio.DummyDoc ActiveDocument
        {
            get
            {
                if (this.Continer.DocumentStyle == global::WeifenLuo.WinFormsUI.DocumentStyles.SystemMdi)
                {
                    return this.MdiContiner.ActiveMdiChild as global::Quavovan.CSharp.SQLStudio.DummyDoc;
                }
                if (this.Continer.ActiveDocument != null)
                {
                    return this.Continer.ActiveDocument as global::Quavovan.CSharp.SQLStudio.DummyDoc;
                }
                return null;
            }
        }

        /// <summary>
        /// Reads and writes the whole editor text of the active document; with no active document
        /// the getter gives an empty string and the setter does nothing.
        /// </summary>
        public string ActiveText
        {
            get
            {
                if (this.ActiveDocument != null)
                {
                    return this.ActiveDocument.TextEditor.Text;
                }
                return string.Empty;
            }
            set
            {
                if (this.ActiveDocument != null)
                {
                    this.ActiveDocument.TextEditor.Text = value;
                    // Repaints the text area at once so the replaced text is shown.
                    this.ActiveDocument.TextEditor.ActiveTextAreaControl.TextArea.Refresh();
                }
            }
        }

        public string ActiveSelection
        {
            get
            {
                if (this.ActiveDocument != null)
                {
                    return this.ActiveDocument.TextEditor.SelectedText;
                }
                return string.Empty;
            }
            set
            {
                if (this.ActiveDocument != null)
                {
                    this.ActiveDocument.TextEditor.SelectedText = value;
                }
            }
        }

        /// <summary>
        /// Raised for a content change in any document opened or created through Open or New;
        /// documents added to the panel some other way are not hooked.
        /// </summary>
        public event dContentChanged OnContentChanged = null;

        public void ClearActiveSelection()
        {
            if (this.ActiveDocument != null)
            {
                this.ActiveDocument.TextEditor.ActiveTextAreaControl.SelectionManager.ClearSelection();
            }
        }

        /// <summary>
        /// Only the file name part of the path is matched, so a second path ending in the same file
        /// name activates the document already open instead of opening another.
        /// </summary>
        public void Open(string path)
        {
            string fileName = global::System.IO.Path.GetFileName(path);
            global::WeifenLuo.WinFormsUI.IDockContent iDockContent = this.FindDocument(fileName);
            if (iDockContent != null)
            {
                if (this.Continer.DocumentStyle == global::WeifenLuo.WinFormsUI.DocumentStyles.SystemMdi)
                {
                    (iDockContent as global::System.Windows.Forms.Form).Activate();
                    return;
                }
                iDockContent.DockHandler.Activate();
                return;
            }
            else
            {
                global::Quavovan.CSharp.SQLStudio.DummyDoc dummyDoc = new global::Quavovan.CSharp.SQLStudio.DummyDoc(path);
                // Hooked before showing so no content change from the new document is missed by
                // OnContentChanged subscribers.
                dummyDoc.OnContentChanged += this.dummyDoc_OnContentChanged;
                if (this.Continer.DocumentStyle == global::WeifenLuo.WinFormsUI.DocumentStyles.SystemMdi)
                {
                    dummyDoc.MdiParent = this.MdiContiner;
                    dummyDoc.Show();
                    return;
                }
                dummyDoc.Show(this.Continer);
                return;
            }
        }

        /// <summary>
        /// Creates an untitled document under the first free numbered name (see CreateNewDocument)
        /// and shows it in the same way Open does.
        /// </summary>
        public void New()
        {
            global::Quavovan.CSharp.SQLStudio.DummyDoc dummyDoc = this.CreateNewDocument();
            dummyDoc.OnContentChanged += this.dummyDoc_OnContentChanged;
            if (this.Continer.DocumentStyle == global::WeifenLuo.WinFormsUI.DocumentStyles.SystemMdi)
            {
                dummyDoc.MdiParent = this.MdiContiner;
                dummyDoc.Show();
                return;
            }
            dummyDoc.Show(this.Continer);
        }

        /// <summary>
        /// Passes the original sender through, so subscribers see the document that changed rather
        /// than the manager.
        /// </summary>
        private void dummyDoc_OnContentChanged(object sender, global::Quavovan.CSharp.SQLStudio.ContentChangedEventArgs e)
        {
            if (this.OnContentChanged != null)
            {
                this.OnContentChanged(sender, e);
            }
        }

        /// <summary>
        /// Sets AskSaveWhenClosing on every open DummyDoc; other forms or contents in the panel are
        /// skipped.
        /// </summary>
        public void SetAskSave(bool bAskSave)
        {
            if (this.Continer.DocumentStyle == global::WeifenLuo.WinFormsUI.DocumentStyles.SystemMdi)
            {
                using (global::System.Collections.Generic.IEnumerator<global::System.Windows.Forms.Form> enumerator = this.MdiContiner.MdiChildren.ToList<global::System.Windows.Forms.Form>().GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        global::System.Windows.Forms.Form form = enumerator.Current;
                        if (form is global::Quavovan.CSharp.SQLStudio.DummyDoc)
                        {
                            (form as global::Quavovan.CSharp.SQLStudio.DummyDoc).AskSaveWhenClosing = bAskSave;
                        }
                    }
                    return;
                }
            }
            foreach (global::WeifenLuo.WinFormsUI.IDockContent dockContent in this.Continer.Documents)
            {
                if (dockContent is global::Quavovan.CSharp.SQLStudio.DummyDoc)
                {
                    (dockContent as global::Quavovan.CSharp.SQLStudio.DummyDoc).AskSaveWhenClosing = bAskSave;
                }
            }
        }

        /// <summary>
        /// Closes only the active document and does nothing when none is active.
        /// </summary>
        public void Close()
        {
            if (this.Continer.DocumentStyle == global::WeifenLuo.WinFormsUI.DocumentStyles.SystemMdi)
            {
                if (this.MdiContiner.ActiveMdiChild != null)
                {
                    this.MdiContiner.ActiveMdiChild.Close();
                }
                return;
            }
            if (this.Continer.ActiveDocument != null)
            {
                this.Continer.ActiveDocument.DockHandler.Close();
            }
        }

        public void CloseAll()
        {
            // Passing null excludes no document, because the comparison in CloseAllBut is by
            // reference and no open document is null.
            this.CloseAllBut(null);
        }

        public void CloseAllBut(object doc)
        {
            if (this.Continer.DocumentStyle == global::WeifenLuo.WinFormsUI.DocumentStyles.SystemMdi)
            {
                // ToList takes a copy of the children first, so forms closing during the loop do
                // not change the set being walked.
                using (global::System.Collections.Generic.IEnumerator<global::System.Windows.Forms.Form> enumerator = this.MdiContiner.MdiChildren.ToList<global::System.Windows.Forms.Form>().GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        global::System.Windows.Forms.Form form = enumerator.Current;
                        // Reference comparison: only the exact object passed in stays open.
                        if (form != doc)
                        {
                            form.Close();
                        }
                    }
                    return;
                }
            }
            foreach (global::WeifenLuo.WinFormsUI.IDockContent dockContent in this.Continer.Documents)
            {
                if (dockContent != doc)
                {
                    dockContent.DockHandler.Close();
                }
            }
        }

        /// <summary>
        /// Every DummyDoc receives the same FormClosingEventArgs instance, so any change one
        /// document makes to it, such as setting Cancel, is seen by the documents after it and by
        /// the caller.
        /// </summary>
        public void OnWindowClosing(global::System.Windows.Forms.FormClosingEventArgs e)
        {
            if (this.Continer.DocumentStyle == global::WeifenLuo.WinFormsUI.DocumentStyles.SystemMdi)
            {
                using (global::System.Collections.Generic.IEnumerator<global::System.Windows.Forms.Form> enumerator = this.MdiContiner.MdiChildren.ToList<global::System.Windows.Forms.Form>().GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        global::System.Windows.Forms.Form form = enumerator.Current;
                        if (form is global::Quavovan.CSharp.SQLStudio.DummyDoc)
                        {
                            (form as global::Quavovan.CSharp.SQLStudio.DummyDoc).OnWindowClosing(e);
                        }
                    }
                    return;
                }
            }
            foreach (global::WeifenLuo.WinFormsUI.IDockContent dockContent in this.Continer.Documents)
            {
                if (dockContent is global::Quavovan.CSharp.SQLStudio.DummyDoc)
                {
                    (dockContent as global::Quavovan.CSharp.SQLStudio.DummyDoc).OnWindowClosing(e);
                }
            }
        }

        /// <summary>
        /// Returns the first DummyDoc whose FileName equals the given text exactly, or null; the
        /// comparison is ordinal and case-sensitive.
        /// </summary>
        private global::WeifenLuo.WinFormsUI.IDockContent FindDocument(string text)
        {
            if (this.Continer.DocumentStyle == global::WeifenLuo.WinFormsUI.DocumentStyles.SystemMdi)
            {
                foreach (global::System.Windows.Forms.Form form in this.MdiContiner.MdiChildren)
                {
                    if (form is global::Quavovan.CSharp.SQLStudio.DummyDoc && (form as global::Quavovan.CSharp.SQLStudio.DummyDoc).FileName == text)
                    {
                        return form as global::WeifenLuo.WinFormsUI.IDockContent;
                    }
                }
                return null;
            }
            foreach (global::WeifenLuo.WinFormsUI.IDockContent dockContent in this.Continer.Documents)
            {
                if (dockContent is global::Quavovan.CSharp.SQLStudio.DummyDoc && (dockContent as global::Quavovan.CSharp.SQLStudio.DummyDoc).FileName == text)
                {
                    return dockContent;
                }
            }
            return null;
        }

        /// <summary>
        /// Tries the fixed prefix with 1, 2, 3 and so on until no open document has that name; for
        /// example, if names ending in 1 and 2 are open, the loop stops at 3.
        /// </summary>
        private global::Quavovan.CSharp.SQLStudio.DummyDoc CreateNewDocument()
        {
            int i = 1;
            string text = "查询" + i.ToString();
            while (this.FindDocument(text) != null)
            {
                i++;
                text = "查询" + i.ToString();
            }
            return new global::Quavovan.CSharp.SQLStudio.DummyDoc(text);
        }

        private global::Quavovan.CSharp.SQLStudio.DummyDoc CreateNewDocument(string text)
        {
            return new global::Quavovan.CSharp.SQLStudio.DummyDoc(text);
        }

        /// <summary>
        /// Backing field for Continer, set once by the constructor.
        /// </summary>
        private global::WeifenLuo.WinFormsUI.DockPanel m_dockPanel = null;
    }
}
