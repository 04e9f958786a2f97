/*
 * Hosts a SQL editing workspace made of tabbed script documents, two combo boxes that choose the
 * active DBService and database, and an output pane for messages and result tables. Setup runs
 * once on Loaded. It wires the button, key and selection handlers, subscribes to DBServiceManager
 * events, opens a first blank query and registers handlers with MessageCenter by name, so other
 * parts of the program can create documents, switch connections or post messages. Scripts run
 * through one lazily created CmdRunner, which asks this control for the active connection. The
 * runner's progress reports lock the connection controls while a task is busy and send each
 * CmdResult to Output. The fields _curDBService and _curDocument hold the active connection and
 * script tab, and _bDoingConnectionSetting stops the combo box handlers from feeding changes back
 * while SetActiveDbService updates them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Shapes;

using Quavovan.CSharp.DBInterface.Connection;
using Quavovan.WPF.SQLStudio.Pages;
using Quavovan.CSharp.Common;
using AvalonDock;
using System.Data;
using System.IO;

using Point = System.Windows.Point;

using Quavovan.CSharp.CommonUI;
using Quavovan.CSharp.StringEngine.Core;

namespace Quavovan.WPF.SQLStudio
{
    /// <summary>
    /// Interaction logic for SQLStudioControl.xaml
    /// </summary>
    public partial class SQLStudioControl : UserControl
    {
        public SQLStudioControl()
        {
            InitializeComponent();

            this.Loaded += new RoutedEventHandler(SQLStudioControl_Loaded);
        }

        void SQLStudioControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The handler detaches itself on its first run, so a later Loaded (for example after
            // the control is moved within a docking layout) does not attach every handler twice or
            // open another blank query.
            this.Loaded -= new RoutedEventHandler(SQLStudioControl_Loaded);

            //按键事件
            this.PreviewKeyUp += new KeyEventHandler(SQLStudioControl_PreviewKeyUp);

            //------添加事件
            DBServiceManager.Instance.DBServiceAdded += new EventHandler<DBServiceEventArgs>(Instance_DBServiceAdded);

            // The manager is a shared instance, so connections opened or closed elsewhere reach
            // this control through these two events: an added service becomes the active one, and
            // a closed one is dropped from the connection list.
            DBServiceManager.Instance.DBServiceClosed += new EventHandler<DBServiceEventArgs>(Instance_DBServiceClosed);

            // Both combo box handlers return early while _bDoingConnectionSetting is set, so
            // changes made in code inside SetActiveDbService are not treated as the user's choice.
            this._cBoxDatabases.SelectionChanged += new SelectionChangedEventHandler(_cBoxDatabases_SelectionChanged);
            
            this._cBoxConnections.SelectionChanged += new SelectionChangedEventHandler(_cBoxConnections_SelectionChanged);

            this._paneOfDocument.SelectionChanged += new SelectionChangedEventHandler(_paneOfDocument_SelectionChanged);

            this._btnClearOutput.Click += new RoutedEventHandler(_btnClearOutput_Click);

            this._btnExcute.Click += new RoutedEventHandler(_btnExcute_Click);

            this._btnSave.Click += new RoutedEventHandler(_btnSave_Click);

            this._btnOpen.Click += new RoutedEventHandler(_btnOpen_Click);

            this._btnNew.Click += new RoutedEventHandler(_btnNew_Click);

            this._btnPaste.Click += new RoutedEventHandler(_btnPaste_Click);

            this._btnFormat.Click += new RoutedEventHandler(_btnFormat_Click);

            //新建查询
            this.NewDocument();

            //注册消息
            this.globalHander_Register();
        }

        /// <summary>
        /// 是否正在执行连接设置
        /// </summary>
        private bool _bDoingConnectionSetting = false;
        /// <summary>
        /// 当前连接
        /// </summary>
        private DBService _curDBService = null;
        /// <summary>
        /// 当前连接
        /// </summary>
        public DBService ActiveDbService { get { return _curDBService; } }
        /// <summary>
        /// 激活连接层
        /// </summary>
        /// <param name="service"></param>
        public void SetActiveDbService(DBService service, string dbName = null)
        {
            // Any call made while another is in progress returns without effect, including calls
            // triggered by the SelectionChanged events that this method raises itself.
            if (_bDoingConnectionSetting) return;

            try
            {
                _bDoingConnectionSetting = true;
                // A null service clears the database list and the connection selection, and the
                // shared step below then sets _curDBService to null.
                if (service == null)
                {
                    this._cBoxDatabases.Items.Clear();
                    this._cBoxConnections.SelectedItem = null;
                }
                else
                {
                    //当前连接
                    if (service != this._curDBService)
                    {
                        //添加连接
                        if (!this._cBoxConnections.Items.Contains(service))
                            this._cBoxConnections.Items.Add(service);
                        // The combo box holds the DBService objects themselves, and the Contains
                        // check keeps the same instance from being added twice.
                        this._cBoxConnections.SelectedItem = service;


                        //添加连接的数据库对象
                        _cBoxDatabases.Items.Clear();

                        //枚举数据库
                        IList<Quavovan.CSharp.DBInterface.Elements.Element> eles = service.GetDBElements((Quavovan.CSharp.DBInterface.Elements.Database)null, Quavovan.CSharp.DBInterface.Elements.ElementTypes.eDatabase);
                        // Database names are read from the server and stored in lower case. The
                        // list is rebuilt only when the connection actually changes, so choosing
                        // the current service again keeps the existing list.
                        foreach (Quavovan.CSharp.DBInterface.Elements.Element ele in eles)
                        {
                            _cBoxDatabases.Items.Add(ele.Name.ToLower());
                        }
                    }

                    //添加数据库
                    if (string.IsNullOrEmpty(dbName))
                        dbName = service.ActiveDatabase;
                    else
                        service.ActiveDatabase = dbName;
                    // Example: with service A already current and dbName "Sales", the list is left
                    // as it is, A.ActiveDatabase becomes "Sales", and "sales" is added if missing
                    // and then selected. With dbName null, the service's own ActiveDatabase is
                    // shown instead. Lower-casing makes "Master" and "master" one entry.
                    string sdb = dbName.ToLower();
                    if (!_cBoxDatabases.Items.Contains(sdb))
                        _cBoxDatabases.Items.Add(sdb);
                    _cBoxDatabases.SelectedItem = sdb;
                }
                // This is assigned last, after the combo boxes are filled, so the service !=
                // _curDBService test above compares against the previous connection for the whole
                // call.
                _curDBService = service;
            }
            finally
            {
                // The flag is cleared in finally so that an exception from GetDBElements or from
                // setting ActiveDatabase does not leave both combo box handlers switched off for
                // good.
                _bDoingConnectionSetting = false;
            }
        }

        /// <summary>
        /// 移除连接
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Instance_DBServiceClosed(object sender, DBServiceEventArgs e)
        {
            // If the removed service was the selected one, the combo box loses its selection and
            // raises SelectionChanged. That passes null to SetActiveDbService, which empties the
            // database list.
            _cBoxConnections.Items.Remove(e.Service);
        }

        /// <summary>
        /// 切换当前连接
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Instance_DBServiceAdded(object sender, DBServiceEventArgs e)
        {
            // Every newly added service becomes the active one and replaces whatever was selected.
            SetActiveDbService(e.Service);
        }

        /// <summary>
        /// 连接改变
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void _cBoxConnections_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_bDoingConnectionSetting) return;

            // Errors from switching, such as a failed database enumeration, are shown as a warning
            // instead of escaping the event handler.
            try
            {
                //触发节点
                SetActiveDbService(this._cBoxConnections.SelectedItem as DBService);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "操作失败", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
        }

        /// <summary>
        /// 数据库改变
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void _cBoxDatabases_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_bDoingConnectionSetting) return;

            try
            {
                // The choice is pushed to the current service only, and the list is not rebuilt,
                // so ActiveDatabase receives the lower-cased name held in the combo box.
                if (ActiveDbService != null)
                {
                    string db = this._cBoxDatabases.SelectedItem as string;
                    if (!string.IsNullOrEmpty(db))
                        ActiveDbService.ActiveDatabase = db;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "操作失败", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

        }


        /// <summary>
        /// 当前脚本文件对象
        /// </summary>
        private PageOfDocument _curDocument = null;
        /// <summary>
        /// 当前脚本文件对象
        /// </summary>
        public PageOfDocument ActiveDocument { get { return _curDocument; } }

        /// <summary>
        /// 当前脚本面板
        /// </summary>
        public void BrowseToCurrentDocument()
        {
            // Brings the active tab back to the front, for example after text from a global
            // command was inserted while another tab was showing.
            if (_curDocument != null && _paneOfDocument.SelectedItem != this.ActiveDocument)
            {
                _paneOfDocument.SelectedItem = this.ActiveDocument;
            }
        }

        /// <summary>
        /// 新建文档数目
        /// </summary>
        private int _iDocumentCount = 0;
        /// <summary>
        /// 新建查询
        /// </summary>
        public void NewDocument(string fileName = null)
        {
            // Unnamed queries take their number from a counter that only grows, giving 查询1.sql,
            // 查询2.sql and so on. Numbers of closed tabs are not reused, and a supplied name does
            // not move the counter.
            if (string.IsNullOrEmpty(fileName))
                fileName = string.Format("查询{0}.sql", ++_iDocumentCount);

            PageOfDocument doc = new PageOfDocument(fileName);
            // These three subscriptions are undone in document_Closed, so a closed page keeps no
            // handler pointing back at this control.
            doc.Closing += new EventHandler<System.ComponentModel.CancelEventArgs>(document_Closing);
            doc.SavePathNeed += new EventHandler<PathNeedEventArgs>(document_SavePathNeed);
            doc.Closed += new EventHandler(document_Closed);

            this._paneOfDocument.Items.Add(doc);
            // Selecting the new tab raises the pane's SelectionChanged, which makes it
            // _curDocument.
            this._paneOfDocument.SelectedItem = doc;
        }

        /// <summary>
        /// 保存脚本文件
        /// </summary>
        private System.Windows.Forms.SaveFileDialog _dlgSaveFile = null;
        /// <summary>
        /// 打开脚本文件
        /// </summary>
        private System.Windows.Forms.OpenFileDialog _openFileDialog = null;
        /// <summary>
        /// 打开脚本文件
        /// </summary>
        public void Open()
        {
            // The dialog is created on first use and then kept, so it remembers its last folder
            // between calls.
            if (_openFileDialog == null)
            {
                _openFileDialog = new System.Windows.Forms.OpenFileDialog();
                _openFileDialog.Filter = "SQL文件(*.sql)|*.sql|所有文件(*.*)|*.*";
            }

            System.Windows.Forms.DialogResult result = _openFileDialog.ShowDialog();
            // Only a confirmed choice opens a tab, and the chosen path is passed on as the
            // document's name.
            if (result == System.Windows.Forms.DialogResult.OK)
                NewDocument(_openFileDialog.FileName);
        }

        /// <summary>
        /// 文件选择
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void document_SavePathNeed(object sender, PathNeedEventArgs e)
        {
            if (_dlgSaveFile == null)
            {
                _dlgSaveFile = new System.Windows.Forms.SaveFileDialog();
                _dlgSaveFile.Filter = "SQL文件(*.sql)|*.sql|所有文件(*.*)|*.*";
            }

            // When the document already has a path, the dialog opens in that folder with the file
            // name filled in.
            if (!string.IsNullOrEmpty(e.FilePath))
            {
                _dlgSaveFile.InitialDirectory = System.IO.Path.GetDirectoryName(e.FilePath);

                _dlgSaveFile.FileName = System.IO.Path.GetFileName(e.FilePath);
            }

            System.Windows.Forms.DialogResult result = _dlgSaveFile.ShowDialog();
            // An empty FilePath is how a cancelled choice is reported back to the document.
            if (result == System.Windows.Forms.DialogResult.OK)
                e.FilePath = _dlgSaveFile.FileName;
            else
                e.FilePath = string.Empty;
        }

        /// <summary>
        /// 关闭gui
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void document_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            PageOfDocument p = sender as PageOfDocument;
            // Only modified pages ask the user. Yes saves and lets the close go ahead, No closes
            // without saving, and Cancel sets e.Cancel so the page stays open.
            if (p != null && p.IsModifyed)
            {
                MessageBoxResult result = MessageBox.Show("文件" + p.Title + "已修改，保存修改吗？", "警告", MessageBoxButton.YesNoCancel, MessageBoxImage.Warning);

                if (result == MessageBoxResult.Yes)
                {
                    //保存
                    p.Save(false);
                }
                else if (result == MessageBoxResult.Cancel)
                {
                    e.Cancel = true;
                }
            }
        }
        /// <summary>
        /// 关闭gui
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void document_Closed(object sender, EventArgs e)
        {
            PageOfDocument p = sender as PageOfDocument;
            if (p != null)
            {
                // Removing with a new delegate works because delegates compare equal by target and
                // method, so these lines undo the subscriptions made in NewDocument.
                p.Closing -= new EventHandler<System.ComponentModel.CancelEventArgs>(document_Closing);
                p.SavePathNeed -= new EventHandler<PathNeedEventArgs>(document_SavePathNeed);
                p.Closed -= new EventHandler(document_Closed);

                // The active document reference is cleared only if it pointed to the closed page;
                // the pane's next selection sets a new one.
                if (_curDocument == p)
                    _curDocument = null;
            }
        }

        /// <summary>
        /// 当前脚本选择
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _paneOfDocument_SelectionChanged
            (object sender, SelectionChangedEventArgs e)
        {
            // A selection that is not a PageOfDocument, including an empty selection, leaves
            // _curDocument as it was.
            PageOfDocument p = this._paneOfDocument.SelectedItem as PageOfDocument;

            if (p != null)
            {
                _curDocument = p;
            }
        }

        /// <summary>
        /// 注册全局消息
        /// </summary>
        private void globalHander_Register()
        {
            // Handlers are registered by method name given as a string, so renaming any of these
            // methods, ClearLog and ClearDataset included, needs the matching string changed here.
            MessageCenter.Instance.Register("global.newdocument", this, "globalHander_newDocument");
            MessageCenter.Instance.Register("global.setconnection", this, "globalHander_setConnection");
            MessageCenter.Instance.Register("global.textcommand", this, "globalHander_globalCommand");
            MessageCenter.Instance.Register("global.infomessage", this, "globalHander_infomessage");
            MessageCenter.Instance.Register("global.currentDbChanged", this, "globalHander_currentDbChanged");

            MessageCenter.Instance.Register("global.command._clear.log", this, "ClearLog");
            MessageCenter.Instance.Register("global.command._clear.dataset", this, "ClearDataset");
        }

        /// <summary>
        /// 新建脚本文件
        /// </summary>
        /// <param name="file"></param>
        private void globalHander_newDocument(string file)
        {
            this.NewDocument(file);
        }

        /// <summary>
        /// 设置连接
        /// </summary>
        /// <param name="service"></param>
        /// <param name="dbName"></param>
        private void globalHander_setConnection(DBService service, string dbName = null)
        {
            SetActiveDbService(service, dbName);
        }

        /// <summary>
        /// 全局命令
        /// </summary>
        /// <param name="cmd"></param>
        private void globalHander_globalCommand(string cmd)
        {
            // Empty commands are ignored. Otherwise the text goes into the active document, with a
            // blank query created first if none is open, and that tab is brought to the front.
            if (string.IsNullOrEmpty(cmd)) return;

            // NewDocument selects its new page, which sets _curDocument through the pane's
            // SelectionChanged, so ActiveDocument has a value on the next line.
            if (ActiveDocument == null) NewDocument();
            ActiveDocument.InsertText(cmd);

            BrowseToCurrentDocument();
        }

        /// <summary>
        /// 信息提示
        /// </summary>
        /// <param name="message"></param>
        private void globalHander_infomessage(string message)
        {
            // The PageOfMessage property creates the message page on first use, so a message can
            // be shown before any script has run.
            if (!string.IsNullOrEmpty(message))
                this.PageOfMessage.OutputMessage(null, message);
        }

        /// <summary>
        /// 当前数据库切换
        /// </summary>
        /// <param name="service"></param>
        private void globalHander_currentDbChanged(DBService service)
        {
            SetActiveDbService(service);
        }


        #region 窗体事件
        /// <summary>
        /// 清理输出
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _btnClearOutput_Click(object sender, RoutedEventArgs e)
        {
            // Removes all result table pages and the message log, then sends the text "_clear mem"
            // through Excute. It is therefore subject to the same checks as a script and only
            // leaves a status tip while another task is running.
            ClearDataset();
            ClearLog();
            this.Excute("_clear mem");
        }

        /// <summary>
        /// 执行
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _btnExcute_Click(object sender, RoutedEventArgs e)
        {
            Excute();            
        }

        /// <summary>
        /// 美化脚本
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void _btnFormat_Click(object sender, RoutedEventArgs e)
        {
            // The formatted text replaces ActiveText, the same text Excute would run. Empty text
            // is left alone and FormatSql is not called.
            if (ActiveDocument != null)
            {
                string text = ActiveDocument.ActiveText;
                if (!string.IsNullOrEmpty(text))
                    ActiveDocument.ActiveText = FormatSql(text);
            }
        }

        /// <summary>
        /// 粘贴脚本
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _btnPaste_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string text = string.Empty;
                // Formats are tried in a fixed order: Unicode text, then ANSI, then any text.
                // Clipboard access can throw, so failures are shown rather than passed on.
                if (System.Windows.Clipboard.ContainsText(TextDataFormat.UnicodeText))
                {
                    text = System.Windows.Clipboard.GetText(TextDataFormat.UnicodeText);
                }
                else if (System.Windows.Clipboard.ContainsText(TextDataFormat.Text))
                {
                    text = System.Windows.Clipboard.GetText(TextDataFormat.Text);
                }
                else if (System.Windows.Clipboard.ContainsText())
                {
                    text = System.Windows.Clipboard.GetText();
                }

                // Nothing is inserted when no document is open or the clipboard holds no text.
                if (!string.IsNullOrEmpty(text) && ActiveDocument != null)
                {
                    ActiveDocument.InsertText(text);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "异常", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        /// <summary>
        /// 关闭文件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _btnClose_Click(object sender, RoutedEventArgs e)
        {
            if (ActiveDocument != null)
                ActiveDocument.Close();
        }

        /// <summary>
        /// 保存脚本
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _btnSave_Click(object sender, RoutedEventArgs e)
        {
            // Saving is skipped when the active page has no unsaved changes, whereas Ctrl+S in the
            // key listener saves without this check.
            if (ActiveDocument != null && ActiveDocument.IsModifyed)
                ActiveDocument.Save(false);
        }

        /// <summary>
        /// 打开脚本
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _btnOpen_Click(object sender, RoutedEventArgs e)
        {
            this.Open();
        }

        /// <summary>
        /// 新建脚本
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _btnNew_Click(object sender, RoutedEventArgs e)
        {
            NewDocument();
        }


        /// <summary>
        /// 查找替换对话框
        /// </summary>
        private FindAndReplaceDlg _dlgFindAndReplace = null;

        /// <summary>
        /// 执行查找
        /// </summary>
        public void DoFind()
        {
            // Find and replace start only with an open document and fill the dialog with the
            // current selection; F3 starts a search without this.
            if (ActiveDocument != null)
            {
                InstanceDlgFindAndReplace();

                _dlgFindAndReplace.StartFind(ActiveDocument.SelectedText);
            }
        }

        /// <summary>
        /// 执行替换
        /// </summary>
        public void DoReplace()
        {
            if (ActiveDocument != null)
            {
                InstanceDlgFindAndReplace();

                _dlgFindAndReplace.StartReplace(ActiveDocument.SelectedText);
            }
        }

        /// <summary>
        /// 实例化替换查找对话框
        /// </summary>
        private void InstanceDlgFindAndReplace()
        {
            // The dialog is created once and reused, so its three handlers are attached once and
            // its position is set only at creation.
            if (_dlgFindAndReplace == null)
            {
                _dlgFindAndReplace = new FindAndReplaceDlg();
                _dlgFindAndReplace.OnAskFindContent += new dOnAskContent(_dlgFindAndReplace_OnAskFindContent);
                _dlgFindAndReplace.OnFindNext += new dOnFindNext(_dlgFindAndReplace_OnFindNext);
                _dlgFindAndReplace.OnReplace += new dOnReplae(_dlgFindAndReplace_OnReplace);
                if (Application.Current.MainWindow != null)
                {
                    Window mainWin = Application.Current.MainWindow;
                    // The dialog is placed relative to the main window's top-left corner on
                    // screen. With that corner at (100, 50) and a window 800 wide and 600 high, it
                    // goes to (700, 200), three quarters across and a quarter down.
                    Point p = mainWin.PointToScreen(new Point(0, 0));
                    _dlgFindAndReplace.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
                    _dlgFindAndReplace.SetLocation((int)(p.X + mainWin.Width * 3 / 4), (int)(p.Y + mainWin.Height / 4));
                }
            }
        }

        /// <summary>
        /// 替换响应
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void _dlgFindAndReplace_OnReplace(object sender, FindAndReplaceEventArgs e)
        {
            if (ActiveDocument != null)
            {
                // The match is selected first so that the ActiveText assignment that follows puts
                // the replacement over it.
                ActiveDocument.SetSelection(e.Start, e.Length);
                ActiveDocument.ActiveText = e.Text;
            }
        }

        /// <summary>
        /// 查找下一个
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void _dlgFindAndReplace_OnFindNext(object sender, FindAndReplaceEventArgs e)
        {
            if (ActiveDocument != null)
            {
                // A found match is shown to the user by selecting its range in the document.
                ActiveDocument.SetSelection(e.Start, e.Length);
            }
        }

        /// <summary>
        /// 请求对话数据
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void _dlgFindAndReplace_OnAskFindContent(object sender, AskFindContentEventArgs e)
        {
            if (ActiveDocument != null)
            {
                // The dialog receives both the full text and the place where the current selection
                // begins, which it uses as the point to search from.
                e.StartIndex = ActiveDocument.SelectionStart;
                e.Content = ActiveDocument.AllText;
            }
        }
        #endregion


        #region 美化脚本

        /// <summary>
        /// sql脚本美化引擎
        /// </summary>
        private List<string> m_listFormatExp = null;
        /// <summary>
        /// sql脚本美化引擎
        /// </summary>
        private StringEngine m_sqlFormatEngine = null;
        /// <summary>
        /// sql脚本美化引擎
        /// </summary>
        protected StringEngine SqlFormatEngine
        {
            get
            {
                // The engine and its expression list are built together on first access. FormatSql
                // reads this property before m_listFormatExp in the same call, and C# evaluates
                // the receiver before the arguments, so the list is filled by then.
                if (m_sqlFormatEngine == null)
                {
                    m_sqlFormatEngine = new StringEngine();
                    // Each entry has the form [pattern]=[replacement], and entries are handed to
                    // the engine in the order added. The line-comment entry needs the line break
                    // that ends a -- comment, which the \s{2,} entry after it would turn into a
                    // single space, so it comes first.
                    m_listFormatExp = new List<string>();
                    //行去空  
                    m_listFormatExp.Add(@"[#]=[ *\r?\n *(?<rn>(\r?\n *)+)]");
                    //转义行先压
                    m_listFormatExp.Add(@"[#]=[(?<zsh>--.*?\r?\n)]");
                    //压缩空格
                    m_listFormatExp.Add(@"[\s{2,}]=[ ]");
                    //花括弧内解套
                    m_listFormatExp.Add(@"[#]=[(?<xkh>\((.(?!\())*?\))]");
                    // This entry and the two after it repeat the bracket entry above, so the
                    // engine receives the same pattern four times in a row.
                    m_listFormatExp.Add(@"[#]=[(?<xkh>\((.(?!\())*?\))]");
                    m_listFormatExp.Add(@"[#]=[(?<xkh>\((.(?!\())*?\))]");
                    m_listFormatExp.Add(@"[#]=[(?<xkh>\((.(?!\())*?\))]");

                    #region 回车归位
                    // A comma becomes a line break, tab and comma, so each list item starts its
                    // own line with its separator. Clause keywords move to a new line indented by
                    // one tab, and on and and are indented by two. \b keeps words that only
                    // contain a keyword, such as fromdate, from matching.
                    m_listFormatExp.Add(@"[,(\s*\n?)?]=[\n\t,]");
                    m_listFormatExp.Add(@"[\binto\b]=[\n\tinto]");
                    m_listFormatExp.Add(@"[\bfrom\b]=[\n\tfrom]");
                    m_listFormatExp.Add(@"[\bwhere\b]=[\n\twhere]");
                    m_listFormatExp.Add(@"[\bgroup\s+by\b]=[\n\tgroup by]");
                    m_listFormatExp.Add(@"[\bhaving\s*]=[\n\thaving ]");
                    m_listFormatExp.Add(@"[\border\s+by\b]=[\n\torder by]");
                    m_listFormatExp.Add(@"[\bleft\s+(out\s+)?join\b]=[\n\tleft join]");
                    m_listFormatExp.Add(@"[\bright\s+join\b]=[\n\tright join]");
                    m_listFormatExp.Add(@"[\binner\s+join\b]=[\n\tinner join]");
                    m_listFormatExp.Add(@"[\bon\b]=[\n\t\ton]");
                    m_listFormatExp.Add(@"[\band\b]=[\n\t\tand]");
                    // union followed by select is split over lines, and the named group all is
                    // written back through {all}, so union all select keeps its all.
                    m_listFormatExp.Add(@"[\bunion\s+(?<all>all\s+)?select\b]=[\nunion {all}\nselect]");
                    #endregion

                    #region 无级换行


                    // The _use line keeps its argument through the {useage} group and is placed on
                    // a line of its own.
                    m_listFormatExp.Add(@"[\s+_use\s+(?<useage>.+?)\n]=[\n_use {useage}\n]");
                    // From here on, statement keywords start at column zero: any line breaks and
                    // whitespace before them are replaced by one line break.
                    m_listFormatExp.Add(@"[(\r?\n)*(\s*)\bcreate\b]=[\ncreate]");
                    m_listFormatExp.Add(@"[(\r?\n)*(\s*)\bdrop\b]=[\ndrop]");
                    m_listFormatExp.Add(@"[(\r?\n)*(\s*)\balter\b]=[\nalter]");
                    m_listFormatExp.Add(@"[(\r?\n)*(\s*)\bdeclare\b]=[\ndeclare]");
                    m_listFormatExp.Add(@"[(\r?\n)*(\s*)\bset\b]=[\nset]");
                    m_listFormatExp.Add(@"[(\r?\n)*(\s*)\bprint\b]=[\nprint]");
                    m_listFormatExp.Add(@"[(\r?\n)*(\s*)\bselect\b]=[\nselect]");
                    m_listFormatExp.Add(@"[(\r?\n)*(\s*)\binsert\b]=[\ninsert]");
                    m_listFormatExp.Add(@"[(\r?\n)*(\s*)\bdelete\b]=[\ndelete]");
                    m_listFormatExp.Add(@"[(\r?\n)*(\s*)\btruncate\b]=[\ntruncate]");
                    // Spaces and tabs at the end of a line are removed.
                    m_listFormatExp.Add(@"[( |\t)+\n]=[\n]");
                    // Each go batch separator ends up alone on its line, followed by a blank line.
                    m_listFormatExp.Add(@"[(\r?\n)*\s*\bgo\b\s*(\r?\n)*]=[\ngo\n\n]");

                    #endregion

                }
                return m_sqlFormatEngine;
            }
        }
        /// <summary>
        /// 格式化Sql脚本
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        protected string FormatSql(string input)
        {
            try
            {
                return SqlFormatEngine.Format(input, m_listFormatExp, true);
            }
            catch (Exception ex)
            {
                // On failure the error is shown and the script is returned unchanged.
                MessageBox.Show(ex.Message, "格式化", MessageBoxButton.OK, MessageBoxImage.Warning);
                // The caller then writes back the same text, so a failed format leaves the
                // document unchanged.
                return input;
            }
        }
        #endregion


        #region 控件事件处理

        private DragDropEffects GetEffect(IDataObject data)
        {
            try
            {
                // Returns Link as soon as one dropped path is an existing file. Folders fail
                // File.Exists, so dropping only folders gives None. A COMException while reading
                // the data object is swallowed and also gives None.
                if (data != null && data.GetDataPresent(System.Windows.DataFormats.FileDrop))
                {
                    string[] files = (string[])data.GetData(System.Windows.DataFormats.FileDrop);
                    if (files != null)
                    {
                        foreach (string file in files)
                        {
                            if (File.Exists(file))
                            {
                                return DragDropEffects.Link;
                            }
                        }
                    }
                }
            }
            catch (System.Runtime.InteropServices.COMException)
            { }
            return DragDropEffects.None;
        }

        protected override void OnDragEnter(System.Windows.DragEventArgs e)
        {
            try
            {
                base.OnDragEnter(e);
                // Base handling runs first. Only if nothing else handled the event does this
                // control set the effect, which decides the cursor shown during the drag.
                if (!e.Handled)
                {
                    e.Effects = GetEffect(e.Data);
                    e.Handled = true;
                }
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message, "拖放", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        protected override void OnDragOver(System.Windows.DragEventArgs e)
        {
            try
            {
                // The check is repeated on every move because each DragOver event carries its own
                // Effects value.
                base.OnDragOver(e);
                if (!e.Handled)
                {
                    e.Effects = GetEffect(e.Data);
                    e.Handled = true;
                }
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message, "拖放", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        protected override void OnDrop(System.Windows.DragEventArgs e)
        {
            try
            {
                base.OnDrop(e);
                // Each dropped path that exists as a file opens in its own tab, and other paths
                // are skipped. The event is marked handled before the file list is read.
                if (!e.Handled && e.Data != null && e.Data.GetDataPresent(System.Windows.DataFormats.FileDrop))
                {
                    e.Handled = true;
                    string[] files = (string[])e.Data.GetData(System.Windows.DataFormats.FileDrop);
                    if (files == null)
                        return;
                    foreach (string file in files)
                    {
                        if (File.Exists(file))
                        {
                            NewDocument(file);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "操作失败", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        #endregion


        /// <summary>
        /// 是否按下ctrl健
        /// </summary>
        /// <returns></returns>
        private bool IsCtrlDown()
        {
            // This is a bit test, so Ctrl held together with Shift or Alt still counts.
            return (Keyboard.Modifiers & ModifierKeys.Control) != 0;
        }


        /// <summary>
        /// 监听按键事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SQLStudioControl_PreviewKeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            try
            {
                // Shortcuts act on key release. Function keys work with or without modifiers,
                // while the letter keys act only with Ctrl held.
                switch (e.Key)
                {
                    #region f1-f8
                    case Key.F2://新建查询

                        this.NewDocument();
                        break;

                    case Key.F3://查找

                        InstanceDlgFindAndReplace();

                        _dlgFindAndReplace.StartFind();

                        break;

                    case Key.F4://脚本

                        this.Open();

                        break;

                    case Key.F5://执行

                        this.Excute();

                        break;

                    case Key.F9:

                        // The format handler ignores its arguments, so null sender and event data
                        // are enough.
                        _btnFormat_Click(null, null);



                        break;

                    #endregion

                    #region ctrl+
                    case Key.N:

                        // Ctrl+N also waits until no task is running, then asks another part of
                        // the program through MessageCenter to open the connection dialog.
                        if (IsCtrlDown() && !this.IsBusy)
                        {
                            MessageCenter.Instance.Invoke("global.openconnectiondlg");
                        }
                        break;

                    case Key.F:
                        if (IsCtrlDown())
                        {
                            DoFind();
                        }
                        break;

                    case Key.H:
                        if (IsCtrlDown())
                        {
                            DoReplace();
                        }
                        break;

                    case Key.S:
                        // Unlike the Save button, Ctrl+S saves even when the page reports no
                        // changes.
                        if (this.ActiveDocument != null && IsCtrlDown())
                        {
                            ActiveDocument.Save(false);
                        }
                        break;

                    case Key.P:
                        if (IsCtrlDown())
                        {
                            this._btnPaste_Click(null, null);
                            e.Handled = true;
                        }
                        break;

                    case Key.T:

                        if (IsCtrlDown())
                        {
                            DoTest();
                        }

                        break;

                    case Key.G:
                        break;
                    case Key.O:
                        break;
                    case Key.Q:
                        break;
                    case Key.R:
                        break;

                        #endregion

                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "操作失败", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
        }


        #region 执行任务

        /// <summary>
        /// 任务执行器
        /// </summary>
        private CmdRunner _runner = null;

        /// <summary>
        /// 执行脚本
        /// </summary>
        protected void Excute()
        {
            // Runs the ActiveText of the active document. With no document open, nothing happens
            // and no status tip is shown.
            if (ActiveDocument != null)
                Excute(ActiveDocument.ActiveText);
        }

        /// <summary>
        /// 执行脚本
        /// </summary>
        /// <param name="script">脚本</param>
        public void Excute(string script)
        {
            string tip = string.Empty;
            // The status tip comes from the first check that fails: an empty script, then a
            // running task, then an exception from starting the run. Example: F5 on an empty
            // document sets the status to 无执行内容 and starts nothing.
            if (string.IsNullOrEmpty(script))
            {
                tip = "无执行内容";
            }
            else if (_runner != null && _runner.IsBusy)
            {
                tip = "有任务正在进行中";
            }
            else
            {
                // The runner is created on first use and kept, so its two handlers are attached
                // once and IsBusy can hold runs to one at a time.
                if (_runner == null)
                {
                    _runner = new CmdRunner();
                    _runner.ProgressChanged += new EventHandler<ProgressChangedEventArgs>(_runner_ProgressChanged);
                    _runner.DBServiceNeed += new EventHandler<DBServiceNeedArgs>(_runner_DBServiceNeed);
                }

                try
                {
                    _runner.RunAsync(script);
                }
                catch (Exception ex)
                {
                    tip = ex.Message;
                }
            }

            // After a successful start the status text is left to _runner_ProgressChanged.
            if (!string.IsNullOrEmpty(tip))
            {
                this._statusText.Text = tip;
            }
        }

        /// <summary>
        /// 目前是否有任务正在进行
        /// 每次只能执行一个任务
        /// </summary>
        public bool IsBusy
        {
            get { return _runner != null && _runner.IsBusy; }
        }

        /// <summary>
        /// 请求连接
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void _runner_DBServiceNeed(object sender, DBServiceNeedArgs e)
        {
            // The connection is read at the moment the runner asks for it, so the current combo
            // box choice is used. The progress handler disables those combo boxes while a run is
            // active.
            e.Service = this.ActiveDbService;
        }

        /// <summary>
        /// 任务执行事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void _runner_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // Each progress report passes its result to Output, which ignores results whose
            // IsSeccess has no value.
            this.Output(e.Result);

            // A progress of 0 or below marks the start: the bar appears at 0 and the connection,
            // database and model tree controls are locked. A value of 100 or above unlocks them
            // and hides the bar. Values in between, such as 40, only move the bar.
            if (e.Progress <= 0)
            {
                this._statusText.Text = "正在执行，请稍后...";
                this._statusProgress.Visibility = System.Windows.Visibility.Visible;
                this._statusProgress.Value = 0;
                this._cBoxDatabases.IsEnabled = false;
                this._cBoxConnections.IsEnabled = false;
                this._pageOfModelTree.IsEnabled = false;
            }
            else if (e.Progress >= 100)
            {
                this._cBoxDatabases.IsEnabled = true;
                this._cBoxConnections.IsEnabled = true;
                this._pageOfModelTree.IsEnabled = true;

                this._btnExcute.IsEnabled = true;
                this._statusProgress.Value = 100;
                this._statusProgress.Visibility = System.Windows.Visibility.Collapsed;
                _statusText.Text = "执行完毕";
            }
            else if (e.Progress < 0)
            {
                this._statusText.Text = "任务因异常而终止";
            }
            else
            {
                this._statusProgress.Value = e.Progress;
            }
        }
        #endregion

        #region 输出

        /// <summary>
        /// 消息提示
        /// </summary>
        private PageOfTextMessage _pageOfMessage = null;
        /// <summary>
        /// 消息提示
        /// </summary>
        public PageOfTextMessage PageOfMessage
        {
            get
            {
                // The page is created on first use and added to the output pane as its selected
                // tab. ClearLog uses the field instead, so clearing never creates the page.
                if (_pageOfMessage == null)
                {
                    _pageOfMessage = new PageOfTextMessage();
                    this._paneOfOutput.Items.Add(_pageOfMessage);
                    this._paneOfOutput.SelectedItem = _pageOfMessage;
                }
                return _pageOfMessage;
            }
        }

        /// <summary>
        /// 输出
        /// </summary>
        /// <param name="result"></param>
        public void Output(CmdResult result)
        {
            if (result == null || !result.IsSeccess.HasValue)
                return;

            //输出
            StringBuilder sb = new StringBuilder();
            // Example: a success with no message, 1.234 seconds since TimeStamp and 5 affected
            // rows gives 执行成功 (用时：1.23 影响行数：5). A negative InvolvedCount leaves the row count out.
            // The time is measured up to the moment of output.
            sb.Append(result.Message ?? (result.IsSeccess.Value ? "执行成功" : "执行失败"));
            sb.Append(" (用时：");
            sb.Append((DateTime.Now - result.TimeStamp).TotalSeconds.ToString("0.00"));
            if (result.InvolvedCount >= 0)
            {
                sb.Append(" 影响行数：");
                sb.Append(result.InvolvedCount);
            }
            sb.Append(")");

            AvalonDock.DockableContent content = null;
            if (result.IsSeccess.Value)
            {
                PageOfMessage.OutputInformation(result.Command, sb.ToString());

                content = PageOfMessage;

                //输出表格
                if (result.Data.Tables.Count > 0)
                {
                    PageOfDataTable dt = new PageOfDataTable();
                    dt.ShowDataSet(result.Data, result.Command);

                    // The title counts the table pages now open, so with two open the new one is
                    // 输出3. After pages are closed, a number can appear again.
                    int i = GetDataTablePageCount();
                    dt.Title = "输出" + (++i);
                    this._paneOfOutput.Items.Add(dt);
                    content = dt;

                    // The tables are removed from the result's DataSet once ShowDataSet has been
                    // given it.
                    result.Data.Tables.Clear();//清空内存
                }
            }
            else
            {
                PageOfMessage.OutputError(result.Command, sb.ToString());

                content = PageOfMessage;
            }

            // The pane ends on the new table page when one was added, and otherwise on the message
            // page.
            if (content != null)
                _paneOfOutput.SelectedItem = content;
        }


        /// <summary>
        /// 删除日记
        /// </summary>
        public void ClearLog()
        {
            if (_pageOfMessage != null)
                _pageOfMessage.Clear();
        }
        /// <summary>
        /// 删除视图
        /// </summary>
        public void ClearDataset()
        {
            if (_paneOfOutput != null)
            {
                // The index advances only past other items. Each Close(true) is relied on to
                // remove its page from Items, which moves the next item into slot i.
                for (int i = 0; i < _paneOfOutput.Items.Count; )
                {
                    if (_paneOfOutput.Items[i] is PageOfDataTable)
                        (_paneOfOutput.Items[i] as PageOfDataTable).Close(true);
                    else
                        i++;
                }
            }
        }

        /// <summary>
        /// 获取记录集表格数
        /// </summary>
        /// <returns></returns>
        private int GetDataTablePageCount()
        {
            int i = 0;
            foreach (object option in _paneOfOutput.Items)
            {
                // Only result table pages are counted, not the message page.
                if (option is PageOfDataTable)
                    i++;
            }
            return i;
        }
        #endregion


        /// <summary>
        /// 测试
        /// </summary>
        private void DoTest()
        {
        }


        #region 控件释放

        public void OnClosing()
        {
            try
            {
                // Closes every connection held by the shared manager; a failure is shown as a
                // warning instead of reaching the caller.
                DBServiceManager.Instance.CloseAll();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "操作失败", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
        }

        #endregion
    }
}
