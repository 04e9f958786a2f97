/*
 * Opens the example main window and reaches into its SQLRunnerControl the way a user would. It
 * reads private designer fields by reflection, clicks tool items, and pumps Application.DoEvents
 * until a condition holds. Modal message boxes and save dialogs are answered by a timer that fires
 * inside their own message loop while the click that opened them is still blocked. Each Answer or
 * SaveAs call must therefore wrap that click.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Quavovan.CSharp.SQLStudio;
using WeifenLuo.WinFormsUI;

namespace SQLStudio.Tests
{
    /// <summary>
    /// The example's window with its SQLRunnerControl, shown under Xvfb, and the few ways a test
    /// reaches what a user clicks: the control's own fields, a message pump, modal box answers.
    /// </summary>
    class Studio : IDisposable
    {
        public const string Use = "_use mysql,127.0.0.1;demo;studio;studio_pw;";

        public readonly Form Window = new SQLStudioExample.MainForm();
        public readonly SQLRunnerControl Control;

        public Studio()
        {
            Window.Show();
            Control = Window.Controls.Find("SQLRunnerControl", true).Cast<SQLRunnerControl>().Single();
            // done never holds here, so this pumps the full 200 ms to let the window finish
            // showing.
            Pump(() => false, 200);
        }

        public static T Get<T>(object target, string name)
        {
            // Finds only non-public instance fields visible on the target's runtime type; a wrong
            // name gives a null field and then a NullReferenceException.
            FieldInfo field = target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic);
            return (T)field.GetValue(target);
        }

        public static object Call(object target, string name, params object[] args)
        {
            return target.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(target, args);
        }

        public T Item<T>(string name) { return Get<T>(Control, name); }

        public void Click(string item)
        {
            ToolStripItem toolItem = Item<ToolStripItem>(item);
            // Split buttons are triggered through PerformButtonClick, the click of their button
            // part.
            if (toolItem is ToolStripSplitButton) ((ToolStripSplitButton)toolItem).PerformButtonClick();
            else toolItem.PerformClick();
        }

        public DockPanel Panel { get { return Item<DockPanel>("dockPanel1"); } }

        public DockContent[] Contents { get { return Panel.Contents.Cast<DockContent>().ToArray(); } }

        public string[] Tabs { get { return Contents.Select(c => c.TabText).ToArray(); } }

        public Form ActiveDocument { get { return (Form)Panel.ActiveDocument; } }

        public TextBox Editor { get { return All(ActiveDocument).OfType<TextBox>().Single(); } }

        /// <summary>
        /// Depth-first over the whole subtree, each parent yielded before its children.
        /// </summary>
        public static IEnumerable<Control> All(Control parent)
        {
            foreach (Control c in parent.Controls)
            {
                yield return c;
                foreach (Control d in All(c)) yield return d;
            }
        }

        public string[] Messages
        {
            get
            {
                ListView list = Contents.Single(c => c.TabText == "信息").Controls.OfType<ListView>().Single();
                // Each row becomes its first and third columns joined by a bar, such as 1|text,
                // which the tests match by prefix.
                return list.Items.Cast<ListViewItem>().Select(i => i.SubItems[0].Text + "|" + i.SubItems[2].Text).ToArray();
            }
        }

        /// <summary>Runs the editor's text (F5's menu item) and waits for the run to end.</summary>
        public void Run(string script)
        {
            Editor.Text = script;
            Click("m_tSMItemRun");
            // Waits until the run button is enabled again, giving up after 20 s.
            Pump(() => Item<ToolStripButton>("m_tSBtnRunSQL").Enabled, 20000);
        }

        public static void Pump(Func<bool> done, int ms)
        {
            DateTime end = DateTime.Now.AddMilliseconds(ms);
            // A do-while loop, so messages are pumped at least once even when done already holds.
            do Application.DoEvents(); while (!done() && DateTime.Now < end);
        }

        /// <summary>
        /// Answers the next message box as its given button would and returns its caption, once the
        /// action that opens it returns.
        /// </summary>
        public static string Answer(DialogResult button, Action action)
        {
            return Reply("MessageBox", box => box.DialogResult = button, action);
        }

        /// <summary>Answers a save dialog that the action opens with the path (Cancel when null); says whether one opened.</summary>
        public static bool SaveAs(string path, Action action)
        {
            return null != Reply("DialogForm", box =>
            {
                if (path == null) { box.DialogResult = DialogResult.Cancel; return; }
                // Fills the first plain ComboBox whose text has no '*' and then presses the
                // dialog's accept button.
                All(box).First(c => c.GetType() == typeof(ComboBox) && !c.Text.Contains("*")).Text = path;
                ((Button)box.AcceptButton).PerformClick();
            }, action);
        }

        static string Reply(string formType, Action<Form> reply, Action action)
        {
            string text = null;
            Timer timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                // Matches on part of the type name, so any open form whose class name contains
                // formType counts.
                Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name.Contains(formType));
                if (box == null) return;
                // The timer stops before replying, so a box is answered only once even if its
                // closing takes more ticks.
                timer.Stop();
                text = box.Text;
                reply(box);
            };
            timer.Start();
            action();
            // If no box ever appeared, text is still null here.
            timer.Dispose();
            return text;
        }

        public void Dispose()
        {
            Window.Dispose();
        }
    }
}
