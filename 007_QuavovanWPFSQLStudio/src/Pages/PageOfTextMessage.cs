/*
 * A docked message log that adds one colored TextBlock to a ListBox per output, black, blue or red
 * by method, and scrolls each new entry into view.
 */
using System.Windows.Controls;
using System.Windows.Media;
using AvalonDock;

namespace Quavovan.WPF.SQLStudio.Pages
{
    /// <summary>
    /// 输出日志：消息（黑）、执行信息（蓝）、错误（红），每条带执行的命令
    /// </summary>
    public class PageOfTextMessage : DockableContent
    {
        private ListBox _list = new ListBox();

        public PageOfTextMessage()
        {
            Title = "消息";
            Content = _list;
        }

        public void OutputMessage(string command, string text)
        {
            Output(command, text, Brushes.Black);
        }

        public void OutputInformation(string command, string text)
        {
            Output(command, text, Brushes.Blue);
        }

        public void OutputError(string command, string text)
        {
            Output(command, text, Brushes.Red);
        }

        public void Clear()
        {
            _list.Items.Clear();
        }

        private void Output(string command, string text, Brush brush)
        {
            TextBlock line = new TextBlock();
            line.Foreground = brush;
            // With a command, it is trimmed and shown on the first line, with the text indented on
            // the next line; without one only the text is shown.
            line.Text = string.IsNullOrEmpty(command) ? text : command.Trim() + "\n    " + text;
            _list.Items.Add(line);
            // Scrolling to the line just added keeps the newest output in view.
            _list.ScrollIntoView(line);
        }
    }
}
