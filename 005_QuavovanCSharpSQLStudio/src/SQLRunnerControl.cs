/*
 * Runs SQL scripts typed into docked editor documents and shows their messages and result tables
 * in docked output panes. Excute takes the active selection, or the whole text if nothing is
 * selected, and hands it to a BackgroundWorker. DoWork splits the script, runs each piece through
 * Run, and reports each result with a percentage. The UI-thread ProgressChanged handler writes
 * those results out and keeps the connection combo box in step with any `_use` command. m_bkWorker
 * doubles as the "a run is in progress" flag, so it must stay set until RunWorkerCompleted clears
 * it.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Quavovan.CSharp.SQLStudio.Connection;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using WeifenLuo.WinFormsUI;
using Quavovan.CSharp.StringEngine.Core;
using Quavovan.CSharp.SQLStudio.DatabaseOperation;
using Quavovan.CSharp.CommonUI;

namespace Quavovan.CSharp.SQLStudio
{ 
    public partial class SQLRunnerControl : UserControl
    {
        /// <summary>
        /// Exposes the manager created in the constructor; it wraps dockPanel1 and owns the editor
        /// documents, their text and their selection.
        /// </summary>
        internal DocumentManager DocumentManager
        {
            get { return m_docManager; }
        }

        #region 内置变量
        /// <summary>
        /// Message pane. It is created in the Load handler, so every OutputText overload needs Load
        /// to have run first.
        /// </summary>
        private DummyOutputText m_pageText = null;
        /// <summary>
        /// Database tree pane, also created in Load. It asks this control for a connection through
        /// OnQueryConnection.
        /// </summary>
        private DummyTreeView m_dbElementsView = null;
        private DocumentManager m_docManager = null;
        /// <summary>
        /// Created in Load with the top-level control as owner; its events read and change the
        /// active document.
        /// </summary>
        private FindAndReplaceDlg m_dlgFindAndReplace = null;

        /// <summary>
        /// Connection key used by the current run. Excute copies it from the combo box, and a
        /// `_use` command can change it partway through a script.
        /// </summary>
        private string m_curConnectionString = string.Empty;
        /// <summary>
        /// Set to true by Excute; OutputDataSet clears it the first time it is called in a run,
        /// which is when it closes the old unlocked result panes.
        /// </summary>
        private bool m_bFristDataSetOutputInTask = true;
        /// <summary>
        /// Holds one command's numbered output for ShowResult: the command text, its message and an
        /// optional table.
        /// </summary>
        private class CmdResult
        {
            public int Index = 0;
            public string Command = string.Empty;
            public string Message = string.Empty;
            public DataTable DataTable = null;

            public CmdResult() { }
            public CmdResult(int nIndex, string cmd, string msg)
                : this(nIndex, cmd, msg, null)
            { }
            public CmdResult(int nIndex, string cmd, string msg, DataTable dt)
            { DataTable = dt; Index = nIndex; Command = cmd; Message = msg; }
        }
        /// <summary>
        /// Emptied by Excute and read by ShowResult; nothing in this class adds entries to it.
        /// </summary>
        private List<CmdResult> m_cmdResults = new List<CmdResult>();

        /// <summary>
        /// Run summary: DoWork fills in the total command count, success count and time, and
        /// RunWorkerCompleted prints it with ToString.
        /// </summary>
        private ResultOfRun m_resultOfRun = null;
        /// <summary>
        /// Non-null only while a run is in progress. Excute returns early while it is set, and
        /// RunWorkerCompleted disposes it and sets it back to null.
        /// </summary>
        private BackgroundWorker m_bkWorker = null;
        #endregion

        #region 构造
        /// <summary>
        /// DocumentManager has to be built after InitializeComponent, because it needs dockPanel1
        /// to exist.
        /// </summary>
        public SQLRunnerControl()
        {
            InitializeComponent();

            m_docManager = new DocumentManager(dockPanel1);
            m_docManager.OnContentChanged += new dContentChanged(m_docManager_OnContentChanged);

            // Server info messages can arrive on the worker thread during a run.
            // Instance_OnSQLInfoMessage sends them to OutputText, which passes them to the UI
            // thread.
            ConnectionManager.Instance.OnSQLInfoMessage += new System.Data.SqlClient.SqlInfoMessageEventHandler(Instance_OnSQLInfoMessage);

            // 跨线程操作，很烦！
            // InvalidOperationException:线程间操作无效: 从不是创建控件“”的线程访问它。
            Control.CheckForIllegalCrossThreadCalls = false;
        }

        /// <summary>
        /// Prints the message unnumbered and with an empty command, as a normal message rather than
        /// an error.
        /// </summary>
        void Instance_OnSQLInfoMessage(object sender, System.Data.SqlClient.SqlInfoMessageEventArgs e)
        {
            OutputText(0, string.Empty, e.Message, DummyOutputText.InfoType.eMessage);
        }
        #endregion

        #region 关闭窗口前对所有未保存文档提示保存
        /// <summary>
        /// 关闭窗口前对所有未保存文档提示保存
        /// </summary>
        /// <param name="e"></param>
        public void OnWindowClosing(FormClosingEventArgs e)
        {
            // The "prompt to save" menu check is pushed into the manager before every close, so
            // the current toggle state is the one that applies.
            m_docManager.SetAskSave(m_tSMenuItemCloseAskSave.Checked);
            m_docManager.OnWindowClosing(e);
        }
        #endregion

        #region 执行操作

        /// <summary>
        /// 当前执行内容
        /// </summary>
        public string CurrentContent
        {
            get
            {
                // A non-empty selection wins. For example, selecting only "select 1" out of a
                // longer script runs just that line.
                return DocumentManager.ActiveSelection.Length > 0
                    ? DocumentManager.ActiveSelection
                    : DocumentManager.ActiveText;
            }
        }

        /// <summary>
        /// 执行脚本
        /// </summary>
        public  void Excute()
        {
            // Refuses to start a second run while the worker from the previous one is still alive.
            if (m_bkWorker != null)
                return;

            // An empty document and no selection means nothing runs and the status strip stays as
            // it was.
            if (string.IsNullOrEmpty(CurrentContent))
                return;

            m_tSBtnRunSQL.Enabled = false;
            m_tSSLabelInfo.Text = "启动执行..";

            // The message pane is cleared at the start of each run. Result tables are left alone
            // until the first data set arrives, in OutputDataSet.
            m_pageText.Clear();
            m_pageText.Invalidate();

            m_cmdResults.Clear();

            m_tSProgressBar.Value = 0;
            m_tSProgressBar.Visible = true;
            m_tSSLabelPros.Text = "0%";
            m_tSSLabelPros.Visible = true;
            m_statusStrip.Visible = true;

            // The combo box text is captured once, before the worker starts, so the worker never
            // reads the combo box directly.
            m_curConnectionString = m_tSCBoxConnections.Text;

            m_bFristDataSetOutputInTask = true;

            // A fresh summary for each run, so counts never carry over from the previous one.
            m_resultOfRun = new ResultOfRun();

            m_bkWorker = new BackgroundWorker();
            m_bkWorker.WorkerReportsProgress = true;
            m_bkWorker.WorkerSupportsCancellation = true;
            m_bkWorker.DoWork += new DoWorkEventHandler(m_bkWorker_DoWork);
            m_bkWorker.ProgressChanged += new ProgressChangedEventHandler(m_bkWorker_ProgressChanged);
            m_bkWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(m_bkWorker_RunWorkerCompleted);
            // CurrentContent is read again here and passed as e.Argument. DoWork then splits that
            // string rather than touching the document.
            m_bkWorker.RunWorkerAsync(CurrentContent);

            m_tSSLabelInfo.Text = "正在执行..";
        }

        /// <summary>
        /// 执行命令
        /// </summary>
        /// <param name="cmd"></param>
        /// <returns></returns>
        private ResultOfCmd Run(String cmd)
        {
            ResultOfCmd ret = null;

            // A leading underscore marks a built-in command such as `_use` or `_about`; everything
            // else is sent to the database.
            if (cmd.StartsWith("_"))
            {
                ret = RunCommand(cmd);
            }
            else
            {
                ret = RunDatabaseCommand(cmd);
            }

            // Results without a command text get the raw command filled in. A null result, which
            // `_about` returns, is passed through unchanged.
            if (ret != null
                && string.IsNullOrEmpty(ret.Command))
            {
                ret.Command = cmd;
            }
            return ret;
        }

        /// <summary>
        /// 执行系统命令
        /// </summary>
        /// <param name="commandLine"></param>
        private ResultOfCmd RunCommand(string commandLine)
        {
            // The prefixes are matched without regard to case, so `_USE` and `_About` are
            // recognised too.
            if (commandLine.StartsWith("_use", System.StringComparison.InvariantCultureIgnoreCase))
            {
                return RunCmd_Use(commandLine);
            }
            else if (commandLine.StartsWith("_about", System.StringComparison.InvariantCultureIgnoreCase))
            {
                return RunCmd_Abount();
            }
            else
            {
                // The remaining built-in commands produce only a message. IsSeccess is never set
                // here, so ProgressChanged shows them as errors.
                ResultOfCmd ret = new ResultOfCmd();
                if (commandLine.StartsWith("_delete", System.StringComparison.InvariantCultureIgnoreCase))
                {
                    ret.Message = "(尚未实现)";
                }
                else
                {
                    ret.Message = "未能识别的命令：" + commandLine;
                }
                return ret;
            }
        }

        /// <summary>
        /// 执行 _use ***连接命令
        /// </summary>
        /// <param name="commandLine"></param>
        /// <returns></returns>
        private ResultOfCmd_Use RunCmd_Use(string commandLine)
        {
            ResultOfCmd_Use ret = new ResultOfCmd_Use();

            // Removes the four-character `_use` prefix and trims what is left. For example, "_use
            // main " becomes "main".
            commandLine = commandLine.Substring(4).Trim();
            if (string.IsNullOrEmpty(commandLine))
            {
                ret.Message = "_use命令要求指定连接字符串";
            }
            else
            {
                string connectionKey = string.Empty;
                string sErrorMsg = string.Empty;
                // ConnectionManager resolves the text to a connection and hands back the key it is
                // known by. That key is what goes into the message, the run state and the combo
                // box.
                DbConnection con = ConnectionManager.Instance.GetConnection(commandLine, out connectionKey, out sErrorMsg);
                if (con != null)
                {
                    ret.IsSeccess = true;
                    ret.ConnectionKey = connectionKey;
                    ret.Message = "更改连接为：" + connectionKey;
                    // Later commands in the same script run against the new key, because
                    // RunDatabaseCommand reads this field for every command.
                    m_curConnectionString = connectionKey;
                }
                else
                {
                    ret.Message = "更改连接为：" + commandLine + "失败，信息：" + sErrorMsg;
                }
            }          
            return ret;
        }

        /// <summary>
        /// 输出版本信息
        /// </summary>
        private ResultOfCmd RunCmd_Abount()
        {
            // Runs on the worker thread. OutputText passes these lines to the UI thread.
            OutputText("关于SQL Studio");
            OutputText("--作者：Sample Author (C)2010-2011 1.0版");
            OutputText("--联系方式：author@mail.example");

            // Returning null tells DoWork that the output has already been written. DoWork counts
            // it as a success and reports no progress for it.
            return null;
        }

        /// <summary>
        /// 执行数据库命令
        /// </summary>
        /// <param name="sql"></param>
        /// <returns></returns>
        private ResultOfSqlCmd RunDatabaseCommand(String sql)
        {
            ResultOfSqlCmd result = new ResultOfSqlCmd();

            string curConnectionKey = string.Empty;
            string sErrorMsg = string.Empty;
            // The start tick is held as a double, so the division below gives fractional seconds.
            double dStat = Environment.TickCount;

            DbConnection con = GetCurDbConn(m_curConnectionString,out sErrorMsg);
            if (con == null)
            {
                result.Message = sErrorMsg;
            }
            else
            {
                // The whole result object, including IsSeccess, InvolvedCount and DataSet, comes
                // from DatabaseEngine.TryExcute.
                DatabaseEngine.TryExcute(con, sql, out result);
                if (result.IsSeccess)
                {
                    result.IsSeccess = true;
                    result.Message 
                        = "执行成功 ";

                    // A negative count means there is no row count to show. For example, a count
                    // of 3 gives "执行成功 3行受影响 ".
                    if (result.InvolvedCount >= 0)
                    {
                        result.Message 
                            += result.InvolvedCount
                                + "行受影响 ";
                    }
                }
            }

            // Elapsed milliseconds become seconds. For example, 1500 ms gives 1.5, so the message
            // ends in "; 1.5s". The time is appended even when no connection could be found.
            dStat = Math.Abs((Environment.TickCount - dStat) / 1000);

            result.Message 
                = result.Message 
                    + "; " + dStat + "s";

            return result;
        }


        /// <summary>
        /// execute sql scripts in thread
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void m_bkWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            int nIdx = 0;
            string cmd = e.Argument as string;
            if (string.IsNullOrEmpty(cmd))
                return;

            // The script is split into separate commands. Each one is run and reported on its own,
            // numbered from 1.
            List<string> m_cmdArray
                = DatabaseEngine.SplitSQLScript(cmd, null);

            // The total is recorded before the loop, so the summary still shows the full count if
            // the run is cancelled.
            this.m_resultOfRun.TotalCommand = m_cmdArray.Count;

            foreach (string cm in m_cmdArray)
            {
                ++nIdx;

                // On cancellation, 100 is reported with no user state. ProgressChanged treats that
                // as the cancel notice, and the loop stops.
                if (m_bkWorker.CancellationPending)
                {
                    m_bkWorker.ReportProgress(100);
                    break;
                }
                
                double dStat = Environment.TickCount;


                // Each command's time is measured here and added to TotalTime. RunDatabaseCommand
                // also times itself for its own message.
                ResultOfCmd ret = Run(cm);
               

                if (ret != null)
                {
                    ret.Index = nIdx;
                    this.m_resultOfRun.TotalTime += Math.Abs((Environment.TickCount - dStat) / 1000);
                    this.m_resultOfRun.SeccessCount += (ret.IsSeccess ? 1 : 0);

                    // Integer percent of commands done. For example, the 3rd of 4 commands reports
                    // 75, and the last one always reports 100.
                    m_bkWorker.ReportProgress(nIdx * 100 / m_cmdArray.Count, ret);
                }
                else
                {
                    // A null result, as from `_about`, still counts toward the success total.
                    ++this.m_resultOfRun.SeccessCount;
                }
            }
        }

        /// <summary>
        /// report progress on ui thread
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void m_bkWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // Every result carries user state. A report without it can only come from the
            // cancellation branch in DoWork.
            if (e.UserState is ResultOfCmd)
            {
                ResultOfCmd ret = (ResultOfCmd)e.UserState;
                OutputText(ret.Index, ret.Command, ret.Message, ret.IsSeccess 
                    ? DummyOutputText.InfoType.eMessage
                    : DummyOutputText.InfoType.eError);
                
                // SQL results also pass their DataSet on, which may be null. OutputDataSet still
                // closes the old result panes on the first call of a run, even for a null set.
                if(ret is ResultOfSqlCmd)
                {
                    OutputDataSet(ret.Index, ret.Command, ((ResultOfSqlCmd)ret).DataSet);
                }
                else if(ret is ResultOfCmd_Use)
                {
                    ResultOfCmd_Use csRet = (ResultOfCmd_Use)ret;
                    // Selects the key the `_use` command switched to. If the key is not in the
                    // list yet, it is inserted at the top and selected.
                    int nIndexInCon = m_tSCBoxConnections.Items.IndexOf(csRet.ConnectionKey);
                    if (nIndexInCon < 0)
                    {
                        nIndexInCon = 0;
                        m_tSCBoxConnections.Items.Insert(0, csRet.ConnectionKey);
                    }
                    m_tSCBoxConnections.SelectedIndex = nIndexInCon;
                }
            }
            else
            {
                OutputText(0, string.Empty, "任务已被取消", DummyOutputText.InfoType.eError);
            }
            // Runs for cancellation reports too, so the bar ends at 100 either way.
            m_tSProgressBar.Value = e.ProgressPercentage;
            m_tSSLabelPros.Text = e.ProgressPercentage + "%";
        }

        /// <summary>
        /// IsSeccessCompleted event lisenter
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void m_bkWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Re-enabling the run button is also what lets m_timer_Tick hide the status strip.
            m_tSBtnRunSQL.Enabled = true;
            // All documents may have been closed while the script ran.
            if (this.DocumentManager.ActiveDocument != null)
                this.DocumentManager.ActiveDocument.Focus();
            // The timer interval is set in the designer to 3000 ms. Its tick hides the status
            // strip about three seconds after the run ends.
            m_timer.Start();
            m_tSSLabelInfo.Text = "执行完毕。";

            // An exception that ended the work early is shown before the summary.
            if (e.Error != null)
                OutputText(0, string.Empty, e.Error.Message, DummyOutputText.InfoType.eError);
            OutputText();
            OutputText(m_resultOfRun.ToString());

            // Clearing the field reopens Excute for the next run.
            m_bkWorker.Dispose();
            m_bkWorker = null;
        }
        #endregion

        #region 获取当前连接
        /// <summary>
        /// 获取当前连接
        /// </summary>
        /// <returns></returns>
        private DbConnection GetCurDbConn(string connString,out string sErrorMsg)
        {
            // Looks up the connection by key or text. On failure it returns null and fills
            // sErrorMsg, which callers show to the user.
            return ConnectionManager.Instance.GetConnection(connString,out sErrorMsg);
        }
        #endregion

        #region 展示结果
        /// <summary>
        /// Writes each stored result in order. Tables go into unlocked table panes, reused in dock
        /// order, and a new pane is made when none is free.
        /// </summary>
        protected void ShowResult()
        {
            int nIndex = 0;
            foreach(CmdResult r in m_cmdResults)
            {
                m_pageText.Output(r.Index,r.Command,r.Message);

                if (r.DataTable == null)
                    continue;

                // The search starts from nIndex, so a pane filled by one result is not overwritten
                // by a later one.
                bool isOut = false;
                for (int i = nIndex; i < dockPanel1.Contents.Count; ++i)
                {
                    DummyOutputDataTable dtPanel
                        = dockPanel1.Contents[i] as DummyOutputDataTable;
                    if (dtPanel == null)
                        continue;

                    // Moves past every table pane that is examined, locked or not. Locked panes
                    // are therefore skipped for good.
                    nIndex = i+1;
                    if (!dtPanel.Locked)
                    {
                        isOut = true;
                        ((DummyOutputDataTable)(dockPanel1.Contents[i])).SetOutput(r.Index, r.Command, r.DataTable);
                        break;
                    }
                }

                // The new pane is appended at the end of Contents, so nIndex moves to the end.
                if (!isOut)
                {
                    DummyOutputDataTable dtCreateNew = new DummyOutputDataTable();
                    dtCreateNew.SetOutput(r.Index, r.Command, r.DataTable);
                    dtCreateNew.Show(dockPanel1);
                    nIndex = dockPanel1.Contents.Count;
                }
            }

            // Unlocked table panes left over past the last one used are closed. The loop runs
            // backwards because closing removes entries from Contents.
            for (int i = dockPanel1.Contents.Count - 1; i >= nIndex; --i)
            {
                if ((dockPanel1.Contents[i] is DummyOutputDataTable) && (!((DummyOutputDataTable)dockPanel1.Contents[i]).Locked))
                    ((DummyOutputDataTable)dockPanel1.Contents[i]).DockHandler.Close();
            }
        }
        #endregion


        #region 文本输出
        /// <summary>
        /// 输出简单段落信息
        /// </summary>
        public void OutputText()
        {
            m_pageText.Output(0, string.Empty, string.Empty);
        }

        /// <summary>
        /// 输出简单段落信息
        /// </summary>
        /// <param name="msg"></param>
        public void OutputText(string msg)
        {
            OutputText(0, string.Empty, msg);
        }
        /// <summary>
        /// Can be called from the worker thread. Invoke is synchronous, so the caller waits until
        /// the text has been written.
        /// </summary>
        public void OutputText(int nIndex, string cmd, string msg, DummyOutputText.InfoType eType)
        {
            // Calls from the worker thread (server info messages, _about) are handed to the UI
            // thread.
            if (InvokeRequired)
            {
                Invoke(new Action<int, string, string, DummyOutputText.InfoType>(OutputText), nIndex, cmd, msg, eType);
                return;
            }
            m_pageText.Output(nIndex, cmd, msg, eType);
        }
        public void OutputText(int nIndex, string cmd, string msg)
        {
            if (InvokeRequired)
            {
                Invoke(new Action<int, string, string>(OutputText), nIndex, cmd, msg);
                return;
            }
            m_pageText.Output(nIndex, cmd, msg);
        }
        #endregion

        #region 输出数据集合
        public void OutputDataSet(int nIndex, string cmd, DataSet ds)
        {
            // Only the first call in a run clears the old results. Later data sets in the same run
            // are added next to the earlier ones.
            if (m_bFristDataSetOutputInTask)
            {
                m_bFristDataSetOutputInTask = false;
                // Locked panes survive. The loop walks backwards because each Close removes an
                // entry from Contents.
                for (int i = dockPanel1.Contents.Count - 1; i >= 0; --i)
                {
                    if ((dockPanel1.Contents[i] is DummyOutputDataTable) && (!((DummyOutputDataTable)dockPanel1.Contents[i]).Locked))
                        ((DummyOutputDataTable)dockPanel1.Contents[i]).DockHandler.Close();
                }
            }

            if (ds == null)
                return;

            for (int i = 0; i < ds.Tables.Count; ++i)
            {
                DummyOutputDataTable dt = new DummyOutputDataTable();
                // Each table gets the number command × 10 + table position. For example, the
                // second table of command 3 is numbered 31.
                dt.SetOutput(nIndex * 10 + i, cmd, ds.Tables[i]);
                dt.Show(this.dockPanel1);
            }
        }

        #endregion

        #region 文本格式化
        private void contextMenuStrip1_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Cancelling stops the menu from ever appearing on right-click. It is still attached
            // to each document, and its items carry the F5, F9, F8 and Ctrl shortcut keys.
            e.Cancel = true;
        }

        private void m_tSMItemRun_Click(object sender, EventArgs e)
        {
            Excute();
        }

        private void striptDbBackupToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Clears the current selection first, so the template is inserted at the caret rather
            // than overwriting selected text.
            this.DocumentManager.ClearActiveSelection();
            this.DocumentManager.ActiveSelection = "\n--覆盖方式完整备份db-name\nBACKUP DATABASE [db-name] TO  DISK = N'[db-machine-path\\db-name.bak]' WITH NOFORMAT, INIT,  NAME = N'olap-完整 数据库 备份', SKIP, NOREWIND, NOUNLOAD,  STATS = 10\ngo";
        }

        private void striptDBRestoreToolStripMenuItem_Click(object sender, EventArgs e)
        {

        }

        private void striptSQLServerConnectionToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.DocumentManager.ClearActiveSelection();
            this.DocumentManager.ActiveSelection = "\n--切换到SQL Server连接\n#use sqlserver, server; db-name; user; pass\ngo";
        }

        /// <summary>
        /// The formatter and its rule list are built together on first use and reused for every
        /// later format request.
        /// </summary>
        protected Quavovan.CSharp.StringEngine.Core.StringEngine SqlFormatEngine
        {
            get
            {
                // m_listFormatExp is filled only here. The rules are added in a fixed order, and
                // the parenthesis rule appears four times.
                if (m_sqlFormatEngine == null)
                {
                    m_sqlFormatEngine = new Quavovan.CSharp.StringEngine.Core.StringEngine();

                    m_listFormatExp = new List<string>();
                    m_listFormatExp.Add("[#]=[ *\\r?\\n *(?<rn>(\\r?\\n *)+)]");
                    m_listFormatExp.Add("[#]=[(?<zsh>--.*?\\r?\\n)]");
                    m_listFormatExp.Add(@"[\s{2,}]=[ ]"); 
                    m_listFormatExp.Add("[#]=[(?<xkh>\\((.(?!\\())*?\\))]");
                    m_listFormatExp.Add("[#]=[(?<xkh>\\((.(?!\\())*?\\))]");
                    m_listFormatExp.Add("[#]=[(?<xkh>\\((.(?!\\())*?\\))]");
                    m_listFormatExp.Add("[#]=[(?<xkh>\\((.(?!\\())*?\\))]");
                    m_listFormatExp.Add("[,(\\s*\\n)?]=[\\n\\t,]");
                    m_listFormatExp.Add("[\\bfrom\\b]=[\\n\\tfrom]");
                    m_listFormatExp.Add("[\\bwhere\\b]=[\\n\\twhere]");
                    m_listFormatExp.Add("[\\bgroup\\s+by\\b]=[\\n\\tgroup by]");
                    m_listFormatExp.Add("[\\bhaving\\s*]=[\\n\\thaving ]");
                    m_listFormatExp.Add("[\\border\\s+by\\b]=[\\n\\torder by]");
                    m_listFormatExp.Add("[\\bleft\\s+join\\b]=[\\n\\tleft join]");
                    m_listFormatExp.Add("[\\bright\\s+join\\b]=[\\n\\tright join]");
                    m_listFormatExp.Add("[\\binner\\s+join\\b]=[\\n\\tinner join]");
                    m_listFormatExp.Add("[\\bon\\b]=[\\n\\t\\ton]");
                    m_listFormatExp.Add("[\\band\\b]=[\\n\\t\\tand]");
                    m_listFormatExp.Add("[\\bunion\\s+(?<all>all\\s+)?select\\b]=[\\nunion {all}\\nselect]");
                    m_listFormatExp.Add(@"[\s+_use\s+(?<useage>.+?)\n]=[\n_use {useage}\n]");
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
                    m_listFormatExp.Add(@"[( |\t)+\n]=[\n]"); 
                    m_listFormatExp.Add("[(\\r?\\n)*\\s*\\bgo\\b\\s*(\\r?\\n)*]=[\\ngo\\n\\n]");
                }
                return m_sqlFormatEngine;
            }
        }
        private Quavovan.CSharp.StringEngine.Core.StringEngine m_sqlFormatEngine = null;

        /// <summary>
        /// 格式化字符串为SQL格式
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        protected string FormatSql(string input)
        {
            // SqlFormatEngine is evaluated before the argument list, so m_listFormatExp has been
            // filled by the time it is passed.
            return SqlFormatEngine.Format(
                input,
                m_listFormatExp,
                true);
        }
        private List<string> m_listFormatExp = null;

        private void 格式化ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Formats only the selection when there is one, and otherwise the whole document. If
            // both are empty, nothing changes.
            string sIf = this.DocumentManager.ActiveSelection;
            if (!string.IsNullOrEmpty(sIf))
            {
                this.DocumentManager.ActiveSelection = FormatSql(sIf);
            }
            else
            {
                sIf = this.DocumentManager.ActiveText;
                if (!string.IsNullOrEmpty(sIf))
                {
                    this.DocumentManager.ActiveText = FormatSql(sIf);
                }
            }
        }

        /// <summary>
        /// The toolbar paste button and the F8 menu item both call this.
        /// </summary>
        private void m_tSMItemPastAsSelect_Click(object sender, EventArgs e)
        {
            string text = Clipboard.GetText();
            if (!string.IsNullOrEmpty(text))
            {
                // Text without a space is treated as a table name. For example, "Orders" becomes
                // "select * from Orders"; anything with a space is pasted as it is.
                if (text.Contains(" "))
                    m_docManager.ActiveSelection = text;
                else
                    m_docManager.ActiveSelection = "select * from " + text;
            }
        }
        #endregion

        #region 绑定到控件的事件
        private void SQLRunnerPanel_Load(object sender, EventArgs e)
        {
            // The message pane and the tree pane are shown before the first document, so they
            // exist before any run or output.
            m_pageText = new DummyOutputText();
            m_pageText.Show(dockPanel1);

            m_dbElementsView = new DummyTreeView();
            m_dbElementsView.Show(dockPanel1);
            m_dbElementsView.OnQueryConnection += new dQueryConnection(m_dbElementsView_OnQueryConnection);
            m_dbElementsView.OnDBElementDoubleClicked += new TreeNodeMouseClickEventHandler(m_dbElementsView_OnDBElementDoubleClicked);

            this.DocumentManager.New();
            // Fills the connection list from ConnectionManager. Nothing is selected, so the combo
            // box text starts out empty.
            m_tSCBoxConnections.Items.AddRange(ConnectionManager.Instance.GetConnections().ToArray());
            m_tSSLabelInfo.Text = string.Empty;
            m_tSProgressBar.Visible = false;
            m_tSSLabelPros.Visible = false;

            // The dialog does not search text itself. It asks for the content through
            // OnAskFindContent and reports matches back as start and length.
            m_dlgFindAndReplace = new FindAndReplaceDlg(TopLevelControl);
            m_dlgFindAndReplace.OnAskFindContent += new dOnAskContent(m_dlgFindAndReplace_OnAskFindContent);
            m_dlgFindAndReplace.OnFindNext += new dOnFindNext(m_dlgFindAndReplace_OnFindNext);
            m_dlgFindAndReplace.OnReplace += new dOnReplae(m_dlgFindAndReplace_OnReplace);
        }

        void m_dlgFindAndReplace_OnReplace(object sender, FindAndReplaceEventArgs e)
        {
            // Selects the match first and then overwrites the selection with the replacement text.
            this.DocumentManager.ActiveDocument.TextEditor.SetSelection(e.Start, e.Length);
            this.DocumentManager.ActiveSelection = e.Text;
        }

        void m_dlgFindAndReplace_OnFindNext(object sender, FindAndReplaceEventArgs e)
        {
            this.DocumentManager.ActiveDocument.TextEditor.SetSelection(e.Start, e.Length);
        }

        void m_dlgFindAndReplace_OnAskFindContent(object sender, AskFindContentEventArgs e)
        {
            // The dialog receives the whole document text and the caret position, so the search
            // starts from where the user is.
            e.Content = m_docManager.ActiveText;
            e.StartIndex = m_docManager.ActiveDocument.TextEditor.SelectionStart;            
        }


        void m_dbElementsView_OnDBElementDoubleClicked(object sender, TreeNodeMouseClickEventArgs e)
        {
            if (m_docManager.ActiveDocument != null)
            {
                // Setting the length to zero makes the node name get inserted at the caret instead
                // of replacing selected text.
                m_docManager.ActiveDocument.TextEditor.SelectionLength = 0;
                m_docManager.ActiveDocument.TextEditor.SelectedText = e.Node.Text;
            }
        }

        void m_dbElementsView_OnQueryConnection(object sender, QueryConnectionEventArgs e)
        {
            string sErrorMsg = string.Empty;
            // The tree uses the connection currently shown in the combo box, not
            // m_curConnectionString from a run.
            e.DbConnection = GetCurDbConn(m_tSCBoxConnections.Text,out sErrorMsg);
            e.ErrorMsg = sErrorMsg;
        }

        private void m_tSBtnOpen_Click(object sender, EventArgs e)
        {
            DialogResult result = this.m_openFileDlg.ShowDialog(this);
            if (result == DialogResult.OK)
            {
                m_docManager.Open(m_openFileDlg.FileName);
            }
        }

        private void m_tSBtnNew_Click(object sender, EventArgs e)
        {
            m_docManager.New();
        }

        private void m_tSBtnClose_ButtonClick(object sender, EventArgs e)
        {
            // Sends the current prompt-to-save choice to the manager before closing the active
            // document.
            m_docManager.SetAskSave(m_tSMenuItemCloseAskSave.Checked);
            m_docManager.Close();
        }

        private void m_tSMenuItemCloseAll_Click(object sender, EventArgs e)
        {
            m_docManager.SetAskSave(m_tSMenuItemCloseAskSave.Checked);
            m_docManager.CloseAll();
        }

        private void m_tSMenuItemCloseAllButActive_Click(object sender, EventArgs e)
        {

        }

        private void m_tSBtnRunSQL_Click(object sender, EventArgs e)
        {
            Excute();
        }

        private void m_tSMenuItemCloseAskSave_Click(object sender, EventArgs e)
        {
            // The designer does not turn on CheckOnClick, so the check is toggled here by hand.
            m_tSMenuItemCloseAskSave.Checked = !m_tSMenuItemCloseAskSave.Checked;
        }

        private void m_tSBtnSave_Click(object sender, EventArgs e)
        {
            DummyDoc doc = m_docManager.ActiveDocument;
            if (doc != null)
                doc.Save();
        }

        /// <summary>
        /// The save button follows the active document's modified state.
        /// </summary>
        private void m_docManager_OnContentChanged(object sender, ContentChangedEventArgs e)
        {
            m_tSBtnSave.Enabled = e.IsChanged;
        }

        private void dockPanel1_ActiveDocumentChanged(object sender, EventArgs e)
        {
            DummyDoc doc = m_docManager.ActiveDocument;
            if (doc != null)
            {
                m_tSBtnSave.Enabled = doc.IsChanged;
                // The editor menu is attached to whichever document becomes active, so its
                // shortcuts work in every document.
                doc.ContextMenuStrip = m_contextMenuForEditor;
            }
        }

        private void m_tSCBoxConnections_SelectedIndexChanged(object sender, EventArgs e)
        {

        }

        private void 查找ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            m_dlgFindAndReplace.StartFind(DocumentManager.ActiveSelection);
        }

        private void 替换ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            m_dlgFindAndReplace.StartReplace(DocumentManager.ActiveSelection);
        }

        private void m_timer_Tick(object sender, EventArgs e)
        {
            // Stopping the timer makes it fire only once. If a new run has started by then, the
            // run button is disabled and the strip stays visible.
            m_timer.Stop();
            if(m_tSBtnRunSQL.Enabled)
                m_statusStrip.Visible = false;
        }

        #endregion

    }
}
