/*
 * Walks through the studio's jobs in the example window using the Studio helper. It covers query
 * tabs and their numbering, opening and saving files, close prompts, and running scripts against
 * MariaDB. It also covers formatting, pasting, find and replace, the element tree, and the message
 * and result panes. Each test builds a fresh window and disposes of it, and file tests write their
 * own names under the temp folder.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Quavovan.CSharp.CommonUI;
using WeifenLuo.WinFormsUI;
using Xunit;

namespace SQLStudio.Tests
{
    /// <summary>The jobs of the Windows Forms studio, through the example window (Xvfb, MariaDB).</summary>
    public class StudioTests
    {
        [Fact]
        public void StartsWithAQueryTheMessagesAndTheElementTree()
        {
            using (Studio s = new Studio())
            {
                // The panes come in order: messages, the element tree, then the first query
                // document.
                Assert.Equal(new[] { "信息", "数据库元素", "查询1" }, s.Tabs);
                Assert.Equal("查询1", ((DockContent)s.ActiveDocument).TabText);
            }
        }

        [Fact]
        public void NewQueryTakesTheNextFreeNumber()
        {
            using (Studio s = new Studio())
            {
                s.Click("m_tSBtnNew");
                s.Click("m_tSBtnNew");
                // New queries take the lowest free number: with 1 to 3 open, closing 2 makes the
                // next new query 2 again.
                Assert.Equal("查询3", ((DockContent)s.ActiveDocument).TabText);
                s.Panel.Documents.Cast<DockContent>().Single(d => d.TabText == "查询2").DockHandler.Close();
                s.Click("m_tSBtnNew");
                Assert.Equal("查询2", ((DockContent)s.ActiveDocument).TabText);

                s.Editor.Focus();
                // Closing the active document moves activation and focus into the next document's
                // editor.
                s.Click("m_tSBtnClose");
                Assert.Equal("查询3", ((DockContent)s.ActiveDocument).TabText);
                Assert.True(s.Editor.Focused);
            }
        }

        [Fact]
        public void OpenEditAndSaveMarksTheTabUntilSaved()
        {
            string path = Path.Combine(Path.GetTempPath(), "studio-open.sql");
            File.WriteAllText(path, "select 1");
            using (Studio s = new Studio())
            {
                // Open is called on the non-public DocumentManager that StudioExtensions fetches.
                Studio.Call(s.Control.DocumentManager(), "Open", path);
                DockContent doc = (DockContent)s.ActiveDocument;
                Assert.Equal("select 1", s.Editor.Text);
                Assert.False(s.Item<ToolStripButton>("m_tSBtnSave").Enabled);
                s.Editor.AppendText(" + 1");
                // A change appends ' *' to the tab and enables Save; saving removes both.
                Assert.Equal("studio-open.sql *", doc.TabText);
                Assert.True(s.Item<ToolStripButton>("m_tSBtnSave").Enabled);
                // A document that has a file saves straight to it, with no dialog.
                s.Click("保存ToolStripMenuItem");
                Assert.Equal("select 1 + 1", File.ReadAllText(path));
                Assert.Equal("studio-open.sql", doc.TabText);
                Assert.False(s.Item<ToolStripButton>("m_tSBtnSave").Enabled);

                string newPath = Path.Combine(Path.GetTempPath(), "studio-new.sql");
                File.Delete(newPath);
                s.Click("m_tSBtnNew");
                s.Editor.Text = "select 2";
                // An untitled document opens the save dialog. Once it is saved to newPath, the
                // next save goes to that file without a dialog, so SaveAs sees none and returns
                // false.
                Assert.True(Studio.SaveAs(newPath, () => s.Click("保存ToolStripMenuItem")));
                s.Editor.AppendText(" + 2");
                Assert.False(Studio.SaveAs(null, () => s.Click("保存ToolStripMenuItem")));
                Assert.Equal("select 2 + 2", File.ReadAllText(newPath));
            }
        }

        [Fact]
        public void ClosingAChangedDocumentAsksToSave()
        {
            string path = Path.Combine(Path.GetTempPath(), "studio-close.sql");
            File.WriteAllText(path, "a");
            using (Studio s = new Studio())
            {
                Studio.Call(s.Control.DocumentManager(), "Open", path);
                s.Editor.Text = "b";
                // Cancel on the prompt keeps the document open and still marked.
                Assert.Equal("警告", Studio.Answer(DialogResult.Cancel, () => s.Click("m_tSBtnClose")));
                Assert.Contains("studio-close.sql *", s.Tabs);
                // Yes saves the new text to the file before closing.
                Studio.Answer(DialogResult.Yes, () => s.Click("m_tSBtnClose"));
                Assert.DoesNotContain("studio-close.sql", s.Tabs);
                Assert.Equal("b", File.ReadAllText(path));

                s.Editor.Text = "changed";
                // This menu item turns the close prompt off, so Close All empties the panel
                // without any box; the second click turns it back on.
                s.Click("m_tSMenuItemCloseAskSave");
                s.Click("m_tSMenuItemCloseAll");
                Assert.Empty(s.Panel.Documents);

                s.Click("m_tSMenuItemCloseAskSave");
                s.Click("m_tSBtnNew");
                s.Editor.Text = "x";
                FormClosingEventArgs closing = new FormClosingEventArgs(CloseReason.UserClosing, false);
                // Closing the window with a changed document asks first, and Cancel sets the
                // event's Cancel flag.
                Studio.Answer(DialogResult.Cancel, () => s.Control.OnWindowClosing(closing));
                Assert.True(closing.Cancel);
                // Yes leads on to the save dialog; cancelling that keeps the untitled document
                // open and marked.
                Studio.Answer(DialogResult.Yes, () => Studio.SaveAs(null, () => s.Click("m_tSBtnClose")));
                Assert.Equal(new[] { "查询1 *" }, s.Panel.Documents.Cast<DockContent>().Select(d => d.TabText));
            }
        }

        [Fact]
        public void ExecuteRunsEachCommandOnTheConnectionAndShowsEveryResult()
        {
            using (Studio s = new Studio())
            {
                // The script holds nine commands: _use, two selects, an insert, the lone name
                // items, the built-ins _about, _delete and _what, and a failing select. The second
                // select holds two statements on one line, which stay one command. Commands 7, 8
                // and 9 fail, giving 6 successes out of 9.
                s.Run(Studio.Use + "\nselect name from items order by id;\nselect 1 a; select 2 b;\ninsert into items (name) values ('fig');\nitems;\n_about;\n_delete x;\n_what;\nselect * from nowhere");
                string[] m = s.Messages;
                Assert.Equal("1|更改连接为：mysql,127.0.0.1;demo;studio;studio_pw", m[0]);
                Assert.Contains(m, x => x.StartsWith("2|执行成功"));
                Assert.Contains(m, x => x.StartsWith("4|执行成功 1行受影响"));
                Assert.Contains("|关于SQL Studio", m);
                // _about's message carries no command number and comes after command 5's messages.
                Assert.True(Array.FindIndex(m, x => x.StartsWith("5|")) < Array.IndexOf(m, "|关于SQL Studio"));
                Assert.Contains("7|(尚未实现)", m);
                Assert.Contains("8|未能识别的命令：_what", m);
                Assert.Contains(m, x => x.StartsWith("9|") && x.Contains("nowhere"));
                Assert.StartsWith("|(总计：9，成功：6，失败：3。", m.Last());
                // Result pages are titled by command: command 3's two result sets give 3 and 3-1,
                // and items, command 5, gets its own page.
                Assert.Equal(new[] { "输出2", "输出3", "输出3-1", "输出5" }, s.Tabs.Where(t => t.StartsWith("输出")));
                Assert.Equal("mysql,127.0.0.1;demo;studio;studio_pw", s.Item<ToolStripComboBox>("m_tSCBoxConnections").Text);

                // A failed _use reports the login error, which names the user, as the first
                // message.
                s.Run("_use mysql,127.0.0.1;demo;studio;wrong;\nselect 1");
                Assert.Contains("studio", s.Messages[0]);
                s.Item<ToolStripComboBox>("m_tSCBoxConnections").SelectedIndex = -1;
                s.Run("select 1");
                // With no connection chosen and no _use, command 1 fails with the no-connection
                // message.
                Assert.StartsWith("1|未指定数据库连接; ", s.Messages[0]);

                s.Editor.Text = Studio.Use + "\nselect sleep(1);";
                s.Click("m_tSMItemRun");
                // Closes all documents while the sleep is still running, and No declines the save
                // prompt.
                Studio.Answer(DialogResult.No, () => s.Click("m_tSMenuItemCloseAll"));
                Assert.Empty(s.Panel.Documents);
                // The run outlives its document; the next run waits for the run button to come
                // back.
                Studio.Pump(() => s.Item<ToolStripButton>("m_tSBtnRunSQL").Enabled, 20000);
                s.Click("m_tSBtnNew");
                s.Run("select 1;");
                Assert.StartsWith("1|执行成功", s.Messages[0]);
            }
        }
        [Fact]
        public void FormatAndPasteWorkOnTheActiveDocument()
        {
            using (Studio s = new Studio())
            {
                s.Editor.Text = "select a,b from t where x=1 and y=2";
                s.Click("m_tSBtnFormat");
                // Each comma, from and where starts a new line indented one tab, and is one tab
                // deeper; a line break is added before select.
                Assert.Equal("\nselect a\n\t,b\n\tfrom t\n\twhere x=1\n\t\tand y=2", s.Editor.Text);
                s.Editor.Text = "select a -- first column\n     , b from t\n";
                s.Click("m_tSBtnFormat");
                // The comment stays on its line, and the comma's leading spaces become a fresh
                // tab-indented line.
                Assert.Equal("\nselect a -- first column\n\n\t, b\n\tfrom t\n", s.Editor.Text);

                s.Editor.Text = "-- a,b\n";
                s.Editor.Select(s.Editor.TextLength, 0);
                Clipboard.SetText("items");
                // Paste-as-select turns the clipboard name into select * from items at the caret,
                // and the other button then inserts select 1 right after it.
                s.Click("m_tSMItemPastAsSelect");
                Clipboard.SetText("select 1");
                s.Click("toolStripButton1");
                Assert.Equal("-- a,b\nselect * from itemsselect 1", s.Editor.Text);
            }
        }

        [Fact]
        public void FindAndReplaceWorkOnTheActiveDocument()
        {
            using (Studio s = new Studio())
            {
                s.Editor.Text = "select x from t; select x from u";
                // Selecting the x at index 7 fills the find box. The first search lands on it, and
                // the next lands on the x at index 24, which is the 17 characters of 'select x
                // from t; ' plus the 7 of 'select '.
                s.Editor.Select(7, 1);
                s.Click("查找ToolStripMenuItem");
                FindAndReplaceDlg dlg = s.Item<FindAndReplaceDlg>("m_dlgFindAndReplace");
                Assert.True(dlg.Visible);
                Assert.Equal("x", CommonUITests.Find<ComboBox>(dlg, "m_cBoxFind").Text);
                CommonUITests.Find<Button>(dlg, "m_btnFindNext").PerformClick();
                Assert.Equal(7, s.Editor.SelectionStart);
                CommonUITests.Find<Button>(dlg, "m_btnFindNext").PerformClick();
                Assert.Equal(24, s.Editor.SelectionStart);
                Assert.Equal(1, s.Editor.SelectionLength);

                s.Click("替换ToolStripMenuItem");
                CommonUITests.Find<ComboBox>(dlg, "m_cBoxReplace").Text = "y";
                // Replace all rewrites every match in the editor.
                CommonUITests.Find<Button>(dlg, "m_btnReplaceAll").PerformClick();
                Assert.Equal("select y from t; select y from u", s.Editor.Text);
                dlg.Hide();
            }
        }

        [Fact]
        public void ElementTreeListsTheConnectionsObjectsAndInsertsTheirNames()
        {
            using (Studio s = new Studio())
            {
                s.Run(Studio.Use);
                DockContent pane = s.Contents.Single(c => c.TabText == "数据库元素");
                TreeView tree = Studio.All(pane).OfType<TreeView>().Single();
                // The tree's top nodes are tables, views and functions, in that order.
                TreeNode tables = tree.Nodes[0], views = tree.Nodes[1], funs = tree.Nodes[2];
                tables.Expand();
                // System tables sit in a group node ahead of the user tables, and the view
                // item_names is also listed among the tables.
                Assert.Equal(new[] { "[系统表]", "items", "item_names" }, tables.Nodes.Cast<TreeNode>().Select(n => n.Text));
                Assert.Contains("TABLES", tables.Nodes[0].Nodes.Cast<TreeNode>().Select(n => n.Text));
                views.Expand();
                Assert.Equal(new[] { "item_names" }, views.Nodes.Cast<TreeNode>().Select(n => n.Text));
                funs.Expand();
                // Expanding functions shows the exception text as a child node.
                Assert.Equal("The method or operation is not implemented.", funs.Nodes[0].Text);

                Studio.Get<ToolStripButton>(pane, "m_tSBtnCollapseAll").PerformClick();
                Assert.False(tables.IsExpanded);
                Studio.Get<ToolStripButton>(pane, "m_tSBtnExpandAll").PerformClick();
                Assert.True(views.IsExpanded);
                Studio.Get<ToolStripButton>(pane, "m_tSBtnRefresh").PerformClick();
                // Refresh rebuilds the tables node with the same three children.
                Assert.Equal(3, tables.Nodes.Count);

                s.Editor.Text = "select * from ";
                s.Editor.Select(s.Editor.TextLength, 0);
                TreeNode items = tables.Nodes[1];
                // The handler is invoked directly with a point inside the items node's bounds, and
                // the name is inserted at the caret.
                Studio.Call(pane, "m_treeViewMain_MouseDoubleClick", tree, new MouseEventArgs(MouseButtons.Left, 2, items.Bounds.X + 2, items.Bounds.Y + 2, 0));
                Assert.Equal("select * from items", s.Editor.Text);
            }
        }

        [Fact]
        public void MessagesCopyAndALockedResultPageOutlivesTheNextRun()
        {
            using (Studio s = new Studio())
            {
                s.Run(Studio.Use + "\nselect 1 a;");
                ListView list = Studio.All(s.Contents.Single(c => c.TabText == "信息")).OfType<ListView>().Single();
                list.Items[0].Selected = true;
                // Ctrl+C copies each selected row as number, command and message joined by tabs,
                // ending with a line break. The command is the _use line without its final
                // semicolon.
                Studio.Call(list.Parent, "m_listViewMain_KeyDown", list, new KeyEventArgs(Keys.Control | Keys.C));
                Assert.Equal("1\t" + Studio.Use.TrimEnd(';') + "\t更改连接为：mysql,127.0.0.1;demo;studio;studio_pw\r\n", Clipboard.GetText().Replace(Environment.NewLine, "\r\n"));

                DockContent page = s.Contents.Single(c => c.TabText == "输出2");
                // Locking a page brackets its tab title, and the next run leaves that page in
                // place while adding its own pages numbered from 1.
                Studio.Get<ToolStripMenuItem>(page, "m_tSMItemLockOrNot").PerformClick();
                Assert.Equal("[输出2]", page.TabText);
                s.Run("select 2 b;\nselect 3 c;");
                Assert.Equal(new[] { "[输出2]", "输出1", "输出2" }, s.Tabs.Where(t => t.Contains("输出")));
            }
        }
    }

    static class StudioExtensions
    {
        /// <summary>
        /// DocumentManager is a non-public instance property, so it is read by reflection.
        /// </summary>
        public static object DocumentManager(this Quavovan.CSharp.SQLStudio.SQLRunnerControl control)
        {
            return control.GetType().GetProperty("DocumentManager", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(control);
        }
    }
}
