using System;
using System.IO;
using System.Text;
using System.Windows.Controls;
using System.Windows.Media;
using AvalonDock;

namespace Quavovan.WPF.SQLStudio.Pages
{
    /// <summary>
    /// 路径请求事件的参数：传入当前路径，返回选定的路径（为空表示放弃）
    /// </summary>
    public class PathNeedEventArgs : EventArgs
    {
        public string FilePath { get; set; }
    }

    /// <summary>
    /// 脚本文档：一个文本框编辑的脚本文件
    /// </summary>
    public class PageOfDocument : DocumentContent
    {
        private TextBox _text = new TextBox();
        private string _filePath = null;

        /// <summary>
        /// An existing file is loaded; any other name starts an empty, unsaved document.
        /// </summary>
        public PageOfDocument(string fileName)
        {
            _text.AcceptsReturn = true;
            _text.AcceptsTab = true;
            _text.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
            _text.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
            _text.FontFamily = new FontFamily("Consolas, SimSun");
            _text.FontSize = 14;
            // Matches the find dialog selects stay visible while the dialog has the focus.
            _text.IsInactiveSelectionHighlightEnabled = true;
            if (File.Exists(fileName))
            {
                _filePath = fileName;
                _text.Text = File.ReadAllText(fileName, Encoding.Default);
            }
            _text.TextChanged += delegate { IsModifyed = true; };
            Content = _text;
            Title = Path.GetFileName(fileName);
        }

        /// <summary>
        /// 保存时请求路径
        /// </summary>
        public event EventHandler<PathNeedEventArgs> SavePathNeed;

        /// <summary>
        /// 内容是否已修改
        /// </summary>
        public bool IsModifyed { get; private set; }

        /// <summary>
        /// The selection when there is one, else the whole text; setting replaces the same and
        /// leaves the caret after the new text.
        /// </summary>
        public string ActiveText
        {
            get { return _text.SelectionLength > 0 ? _text.SelectedText : _text.Text; }
            set
            {
                if (_text.SelectionLength > 0)
                    InsertText(value);
                else
                    _text.Text = value;
            }
        }

        public string AllText
        {
            get { return _text.Text; }
        }

        public string SelectedText
        {
            get { return _text.SelectedText; }
        }

        public int SelectionStart
        {
            get { return _text.SelectionStart; }
        }

        public void SetSelection(int start, int length)
        {
            _text.Select(start, length);
        }

        /// <summary>
        /// Replaces the selection (or inserts at the caret) and puts the caret after the text.
        /// </summary>
        public void InsertText(string text)
        {
            int start = _text.SelectionStart;
            _text.SelectedText = text ?? string.Empty;
            _text.Select(start + _text.SelectionLength, 0);
            _text.Focus();
        }

        /// <summary>
        /// Saves to the file's path; a new document, or saveAs, asks for one through SavePathNeed
        /// first. False when no path was given.
        /// </summary>
        public bool Save(bool saveAs)
        {
            string path = _filePath;
            if (saveAs || string.IsNullOrEmpty(path))
            {
                PathNeedEventArgs e = new PathNeedEventArgs { FilePath = path ?? Title };
                if (SavePathNeed != null)
                    SavePathNeed(this, e);
                if (string.IsNullOrEmpty(e.FilePath))
                    return false;
                path = e.FilePath;
            }

            File.WriteAllText(path, _text.Text, Encoding.Default);
            _filePath = path;
            Title = Path.GetFileName(path);
            IsModifyed = false;
            return true;
        }
    }
}
