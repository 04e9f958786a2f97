/*
 * Runs a SQL script on a background worker. The script is cut into batches at lines that read
 * "go". Each batch goes to a built-in command handler if it starts with an underscore, and
 * otherwise to a database service obtained through the DBServiceNeed event. Every outcome is
 * reported as a CmdResult through ProgressChanged on the object's dispatcher. Only one run at a
 * time is allowed: RunAsync refuses to start while the previous run's worker still exists, and the
 * completion handler tears that worker down.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.ComponentModel;
using System.Windows.Threading;
using System.Diagnostics;
using System.Text.RegularExpressions;

using Quavovan.CSharp.DBInterface;
using Quavovan.CSharp.StringEngine;
using Quavovan.CSharp.Common;
using Quavovan.CSharp.DBInterface.Connection;


namespace Quavovan.WPF.SQLStudio
{
    public class CmdRunner : DependencyObject
    {
        static readonly Regex DEFAULT_SPLIT_REGEX = new Regex(
            @"(\s*go\s*(\r\n|$|\r|\n))|(;\s*(\r\n|$|\r|\n))"
            , RegexOptions.Multiline | RegexOptions.IgnoreCase);

        /// <summary>
        /// Splits on CR and LF, trims each line, drops blank lines and "--" comment lines, and ends
        /// a batch at any line that is just "go" in any case; semicolons do not split. Each kept
        /// line ends with a newline. Example: "select 1\r\nGO\r\n-- x\r\nselect 2" yields two
        /// batches, "select 1" and "select 2". A "go" with nothing before it yields an empty batch,
        /// and a null or empty script yields null.
        /// </summary>
        public static List<string> SplitSQLScript(string script)
        {
            if (string.IsNullOrEmpty(script)) return null;

            List<string> rev = new List<string>();
            StringBuilder buffer = new StringBuilder();
            string[] lines = script.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            foreach(string l in lines)
            {
                string line = l.Trim();
                if (line.Length == 0 || line.StartsWith("--"))
                {
                    continue;
                }
                if (line.ToLower() == "go")
                {
                    rev.Add(buffer.ToString());
                    buffer.Clear();
                }
                else
                {
                    buffer.AppendLine(line);
                }
            }

            // Text after the last "go" becomes a final batch without needing a trailing separator.
            if (buffer.Length > 0) rev.Add(buffer.ToString());

            return rev;
        }


        /// <summary>
        /// Per-run state: the script, the service cached by GetDBService, and the worker whose
        /// presence is what IsBusy reports.
        /// </summary>
        string _script = null;
        DBService _dbService = null;
        BackgroundWorker _worker = null;

        #region ctor
        public CmdRunner()
            : base()
        {
        }

        #region Run
        /// <summary>
        /// Throws while a previous run's worker still exists, and an empty script returns without
        /// starting anything. Handlers are attached before RunWorkerAsync so no progress report is
        /// missed.
        /// </summary>
        public void RunAsync(string script)
        {
            if (IsBusy) throw new InvalidOperationException("CmdRunner忙...！");
            if (string.IsNullOrEmpty(script)) return;

            _script = script;
            // Cleared so that each run asks DBServiceNeed afresh for its service.
            _dbService = null;

            _worker = new BackgroundWorker();
            _worker.WorkerReportsProgress = true;
            _worker.DoWork += new DoWorkEventHandler(_worker_DoWork);
            _worker.ProgressChanged += new ProgressChangedEventHandler(_worker_ProgressChanged);
            _worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(_worker_RunWorkerCompleted);
            _worker.RunWorkerAsync();
        }

        public void Cancel()
        {
        }

        /// <summary>
        /// True from RunAsync until the completion handler clears the worker, not merely while
        /// DoWork runs.
        /// </summary>
        public bool IsBusy
        {
            get { return _worker != null; }
        }


        #endregion
        #endregion


        #region Events & Callbacks
        public event EventHandler<ProgressChangedEventArgs> ProgressChanged;
        public event EventHandler<DBServiceNeedArgs> DBServiceNeed;
        #endregion



        #region Backgroud worker
        private void _worker_DoWork(object sender, DoWorkEventArgs e)
        {
            _worker.ReportProgress(0);

            int current = 0;
            List<string> cmds = SplitSQLScript(_script);
            // Cannot be null here because RunAsync rejects empty scripts. An all-comment script
            // gives an empty list, so the loop is skipped and no division below happens.
            foreach (string cmd in cmds)
            {
                CmdResult result = null;
                try
                {
                    if (cmd.StartsWith("_"))
                        result = ExecuteCommand(cmd);
                    else
                        result = ExecuteDatabaseCommand(cmd);
                }
                catch (Exception ex)
                {
                    // An exception from a command is turned into a failed result so the remaining
                    // batches still run.
                    result = new CmdResult();
                    result.IsSeccess = false;
                    result.Message = ex.Message;
                }

                if (result != null)
                {
                    result.Command = cmd;
                    // Percent after each batch: with 3 batches the reports are 33, 66 and 100
                    // (integer division), followed by the closing 100 below.
                    _worker.ReportProgress(++current * 100 / cmds.Count, result);
                }
            }

            _worker.ReportProgress(100);
        }

        private void _worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Unhooks and disposes the worker, then clears the field so IsBusy turns false and a
            // new run can start.
            _worker.DoWork -= new DoWorkEventHandler(_worker_DoWork);
            _worker.ProgressChanged -= new ProgressChangedEventHandler(_worker_ProgressChanged);
            _worker.RunWorkerCompleted -= new RunWorkerCompletedEventHandler(_worker_RunWorkerCompleted);
            _worker.Dispose();
            _worker = null;
        }

        private void _worker_ProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs e)
        {
            if (ProgressChanged != null)
            {
                // Re-raises the report asynchronously on this object's Dispatcher, wrapped in the
                // event's own argument type with the percentage and the CmdResult, which is null
                // for the bare 0 and 100 reports.
                this.Dispatcher.BeginInvoke(ProgressChanged, this, new ProgressChangedEventArgs
                {
                    Progress = e.ProgressPercentage,
                    Result = e.UserState as CmdResult
                });
            }
        }
        #endregion


        #region Execute Command And Database Command
        private CmdResult ExecuteCommand(string cmd)
        {
            Debug.Assert(!string.IsNullOrEmpty(cmd));
            Debug.Assert(cmd[0] == '_');

            // Prefixes are matched case-insensitively, but the handlers get the original text so a
            // connection string keeps its case. Any other underscore command gives a failed
            // result.
            string lower_cmd = cmd.ToLower();
            if (lower_cmd.StartsWith("_use")) return Command_Use(cmd);
            if (lower_cmd.StartsWith("_clear")) return Command_Clear(cmd);
            return new CmdResult
            {
                Command = cmd,
                IsSeccess = false,
                Message = "未能识别的命令",
            };

        }

        private CmdResult ExecuteDatabaseCommand(string sql)
        {
            // With no subscriber or no service supplied, the batch fails with a no-connection
            // result instead of throwing.
            DBService srv = GetDBService();
            if (srv != null)
            {
                return _dbService.TryExecute(sql);
            }

            return new CmdResult
            {
                Command = sql,
                InvolvedCount = 0,
                IsSeccess = false,
                Message = "无数据库连接",
            };
        }

        #endregion


        #region Custom Commands
        private CmdResult Command_Use(string cmd)
        {
            CmdResult rev = new CmdResult
            {
                Command = cmd,
            };

            // Drops the four-character "_use" prefix; the rest is passed on as the connection
            // string.
            cmd = cmd.Substring(4).Trim();
            if (string.IsNullOrEmpty(cmd))
            {
                rev.IsSeccess = false;
                rev.Message = "_use 命令要求指定连接字符串";
            }
            else
            {
                try
                {
                    // The switch itself happens in the message handler, which reports how the
                    // connection went. The cached service in this run stays unchanged.
                    MessageCenter.Instance.Invoke("global.command._use", cmd);
                    rev.IsSeccess = true;
                }
                catch (Exception ex)
                {
                    rev.IsSeccess = false;
                    rev.Message = ex.Message;
                }
            }

            return rev;
        }


        private CmdResult Command_Clear(string cmd)
        {
            CmdResult rev = new CmdResult
            {
                Command = cmd,
                IsSeccess = false,
            };

            // Drops the six-character "_clear" prefix; the remaining word, lowercased, picks the
            // target.
            string key = cmd.Substring(6).Trim().ToLower();
            switch (key)
            {
                case "mem":
                case "memery":
                    {
                        try
                        {
                            // Memory before and after a forced collection, in megabytes; for
                            // example, 50.5 before and 40.25 after reports 10.25.
                            double pre = System.GC.GetTotalMemory(false) / (1024.0 * 1024.0);
                            double post = System.GC.GetTotalMemory(true) / (1024.0 * 1024.0);
                            rev.IsSeccess = true;
                            rev.Message = "执行成功。释放内存" + ((double)(pre - post)).ToString("0.##") + "M。";
                        }
                        catch (Exception ex)
                        {
                            rev.Message = ex.Message;
                        }
                    }
                    break;

                case "log":
                    {
                        MessageCenter.Instance.Invoke("global.command._clear.log");
                        rev.IsSeccess = true;
                    }
                    break;

                case "dataset":
                case "tables":
                    {
                        MessageCenter.Instance.Invoke("global.command._clear.dataset");
                        rev.IsSeccess = true;
                    }
                    break;

                // IsSeccess stays false from the initializer, and the message quotes the whole
                // command.
                default:
                    rev.Message = "unknow command:" + cmd;
                    break;
            }

            return rev;
        }

        #endregion

        #region other
        private DBService GetDBService()
        {
            // Asks subscribers only while nothing is cached, so one answer serves every later
            // batch of the run. Until a service arrives, each database batch asks again.
            if (_dbService == null && DBServiceNeed != null)
            {
                DBServiceNeedArgs args = new DBServiceNeedArgs();
                DBServiceNeed(this, args);
                if (args.Service != null)
                {
                    _dbService = args.Service;
                    args.Service = null;
                }
            }

            return _dbService;
        }
        #endregion
    }
}
