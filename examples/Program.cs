using System;
using System.Windows.Forms;
using Quavovan.CSharp.CommonUI;
using Quavovan.CSharp.SQLStudio;

namespace SQLStudioExample
{
    /// <summary>
    /// The shortest host of the Windows Forms studio: SQLRunnerControl on one tab, the type
    /// converter on another; closing the window asks the studio to save changed documents.
    /// </summary>
    public class MainForm : Form
    {
        public MainForm()
        {
            SQLRunnerControl studio = new SQLRunnerControl();
            studio.Dock = DockStyle.Fill;
            TypeConvertControl converter = new TypeConvertControl();
            converter.Dock = DockStyle.Fill;

            TabControl tabs = new TabControl();
            tabs.Dock = DockStyle.Fill;
            tabs.TabPages.Add("SQL Studio");
            tabs.TabPages[0].Controls.Add(studio);
            tabs.TabPages.Add("类型转换");
            tabs.TabPages[1].Controls.Add(converter);
            Controls.Add(tabs);

            Text = "SQL Studio";
            Width = 1000;
            Height = 700;
            FormClosing += (sender, e) => studio.OnWindowClosing(e);
        }

        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.Run(new MainForm());
        }
    }
}
