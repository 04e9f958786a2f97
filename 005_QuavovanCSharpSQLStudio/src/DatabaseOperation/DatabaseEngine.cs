/*
 * Runs ad-hoc SQL against a connection supplied by the caller and lists schema objects for SQL
 * Server or MySQL; none of these methods opens or closes that connection. SplitSQLScript cuts a
 * script into statements at "go" lines and at semicolons that end a line, so each piece can be
 * passed to TryExcute. TryExcute strips leading blanks and passes the statement through
 * PreviewCommand, which turns a bare name into a select. It then executes the statement and loads
 * every result set into a DataSet on a result object, reporting errors through its message instead
 * of throwing. GetDatabaseElements picks a query by the connection's runtime type and the
 * requested element kind, and fills a list of named objects that each carry a system flag.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Diagnostics;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

namespace Quavovan.CSharp.SQLStudio.DatabaseOperation
{
    /// <summary>
    /// Kinds of schema object GetDatabaseElements can list; the MySQL branch handles only eTable
    /// and eView.
    /// </summary>
    public enum ElementType
    {
        eTable,
        eView,
        eFunction,
        eProc
    }

    static class DatabaseEngine
    {
        #region 局部方法

        #region 方法：TryExcute 执行SQL语句

        /// <summary>
        /// 尝试执行SQL语句
        /// </summary>
        /// <param name="conn">数据库连接</param>
        /// <param name="sql">SQL语句</param>
        /// <param name="ret">执行结果信息</param>
        public static void TryExcute(DbConnection conn, string sql, out Quavovan.CSharp.SQLStudio.ResultOfSqlCmd ret)
        {
            // Created first so the out parameter is assigned on every path; IsSeccess stays false
            // unless execution reaches the end of the try block.
            ret = new Quavovan.CSharp.SQLStudio.ResultOfSqlCmd();


            // A null connection or an empty statement returns with only a message set, and nothing
            // is thrown.
            if (conn == null)
            {
                ret.Message = "未指定数据库连接。";
            }
            else if (string.IsNullOrEmpty(sql))
            {
                ret.Message = "未指定SQL语句。";
            }
            else
            {
                // Only leading blanks and line breaks are removed; trailing whitespace reaches the
                // server unchanged.
                sql = sql.TrimStart(new char[] { ' ', '\t', '\r', '\n' });

                #region 执行查询
                // Any exception from preprocessing, executing or loading is caught and only its
                // message is kept; tables already loaded before the failure stay in the DataSet.
                try
                {
                    //预处理
                    PreviewCommand(ref sql);

                    // The connection must already be open, otherwise ExecuteReader throws and the
                    // error text ends up in the message.
                    using (DbCommand cmd = conn.CreateCommand())
                    {
                        cmd.CommandText = sql;
                        // Timeout is in seconds, giving long statements six minutes.
                        cmd.CommandTimeout = 360;

                        // GetSchemaTable returns null when the statement produces no result set,
                        // such as a plain UPDATE, so only the affected row count is recorded.
                        using (DbDataReader reader = cmd.ExecuteReader())
                        {
                            //如果Reader有结果数据集
                            if (reader.GetSchemaTable() != null)
                            {
                                //创建返回数据集
                                if (ret.DataSet == null)
                                {
                                    ret.DataSet = new DataSet();
                                    // Invariant culture keeps sorting and formatting inside the
                                    // DataSet independent of the machine's locale.
                                    ret.DataSet.Locale = CultureInfo.InvariantCulture;
                                }

                                //加载数据
                                do
                                {
                                    // DataTable.Load consumes the current result set and moves the
                                    // reader to the next one, closing the reader after the last,
                                    // which ends the loop; "select 1; select 2" yields two tables.
                                    DataTable table = new DataTable();
                                    table.Load(reader, LoadOption.Upsert);
                                    ret.DataSet.Tables.Add(table);
                                }
                                while (!reader.IsClosed);
                            }

                            //设置影响行数
                            ret.InvolvedCount = reader.RecordsAffected;
                        }
                    }

                    // Reached only when execution and loading raised no exception.
                    ret.IsSeccess = true;
                }
                catch (Exception ex)
                {
                    ret.Message = ex.Message;
                }

                #endregion
            }
        }

        #endregion

        /// <summary>
        /// Two separator forms: a line holding only "go" in any case, or a semicolon followed by
        /// optional blanks and a line end. A semicolon inside a line, as in "a; b", does not split.
        /// Both forms are capture groups, so Regex.Split also returns the separators themselves.
        /// </summary>
        private static readonly Regex DEFAULT_SPLIT_REGEX = new Regex(@"(\s*^\s*go\s*(?:\r\n|$|\r|\n))|(;\s*(?:\r\n|$|\r|\n))", RegexOptions.Multiline | RegexOptions.IgnoreCase);

        #region 方法：SplitSQLScript 将SQL脚本分割成SQL语句的集合

        /// <summary>
        /// Returns the trimmed statements in script order, for example "select 1;\nselect 2;" gives
        /// "select 1" and "select 2".
        /// </summary>
        public static List<string> SplitSQLScript(string sqlScript, string param)
        {
            List<string> sqlCmds = new List<string>();

            if (!string.IsNullOrEmpty(sqlScript))
            {
                // The array mixes statement text with captured separators and empty strings.
                string[] cmds = DEFAULT_SPLIT_REGEX.Split(sqlScript);

                foreach (string sqlCmd in cmds)
                {
                    // Empty pieces come from adjacent separators or from groups that did not take
                    // part in a match.
                    if (string.IsNullOrEmpty(sqlCmd))
                    {
                        continue;
                    }

                    // Drops captured separators such as ";\r\n" or "go\r\n", so no semicolon or
                    // "go" is passed to the server.
                    if (DEFAULT_SPLIT_REGEX.IsMatch(sqlCmd))
                    {
                        continue;
                    }

                    // Trims line breaks, spaces and tabs at both ends of each statement.
                    sqlCmds.Add(sqlCmd.Trim(new char[] { '\r', '\n', ' ', '\t' }));
                }
            }

            // A null or empty script gives an empty list.
            return sqlCmds;
        }

        #endregion

        #region 方法：GetDatabaseElements 获取数据库对象集

        /// <summary>
        /// Never throws for query errors: a non-empty sErrorMsg signals failure, and the list may
        /// then be empty or only partly filled.
        /// </summary>
        public static List<DbElement> GetDatabaseElements(DbConnection conn, ElementType eType, out string sErrorMsg)
        {
            sErrorMsg = string.Empty;

            List<DbElement> elements = new List<DbElement>();
            // A null connection returns an empty list together with a message.
            if (conn == null)
            {
                sErrorMsg = "No valid database connection.";

                return elements;
            }

            try
            {
                // Dispatches on the provider's connection type; each helper asserts that it
                // received the matching type.
                if (conn is System.Data.SqlClient.SqlConnection)
                {
                    switch(eType)
                    {
                    case ElementType.eTable:
                        GetSQLServerTables(conn, elements);
                        break;
                    case ElementType.eView:
                        GetSQLServerViews(conn, elements);
                        break;
                    case ElementType.eFunction:
                        GetSQLServerFunctions(conn, elements);
                        break;
                    case ElementType.eProc:
                        GetSQLServerProcs(conn, elements);
                        break;
                    }
                }
                else if (conn is MySql.Data.MySqlClient.MySqlConnection)
                {
                    switch (eType)
                    {
                    case ElementType.eTable:
                        GetMySQLTables(conn, elements);
                        break;
                    case ElementType.eView:
                        GetMySQLViews(conn, elements);
                        break;
                    // MySQL functions and procedures are not listed; the caller receives an empty
                    // list and this message.
                    default:
                        sErrorMsg = "The method or operation is not implemented.";
                        break;
                    }
                }
                else
                {
                    // Any other provider gets an empty list and this message.
                    sErrorMsg = "Unknown database connection type.";
                }

            }
            catch (Exception ex)
            {
                // Elements added before the exception stay in the returned list.
                sErrorMsg = ex.Message;
            }

            return elements;
        }

        #region 【子方法】获取表集合

        /// <summary>
        /// Reads sysobjects rows of type 'U' (user tables) and 'S' (system tables) ordered by name;
        /// the cast makes SysFlag true only for 'S'.
        /// </summary>
        private static void GetSQLServerTables(DbConnection conn, List<DbElement> elements)
        {
            Debug.Assert(elements != null);
            Debug.Assert(conn is System.Data.SqlClient.SqlConnection, "链接必须是SqlConnection！");

            using (DbCommand cmd = conn.CreateCommand())
            {
                cmd.CommandText = @"select [name]
                                        , cast(case type when 'U' then 0 else 1 end as bit)
                                        from  sysobjects 
                                        where type in ('U', 'S') 
                                        order by [name]";
                using (DbDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        DbTable table = new DbTable();
                        table.Name = reader.GetString(0);
                        table.SysFlag = reader.GetBoolean(1);
                        elements.Add(table);
                    }
                }
            }
        }

        #endregion

        #region 【子方法】获取视图集合

        /// <summary>
        /// Views are rows of type 'V'; a non-zero category makes SysFlag true.
        /// </summary>
        private static void GetSQLServerViews(DbConnection conn, List<DbElement> elements)
        {
            Debug.Assert(elements != null);
            Debug.Assert(conn is System.Data.SqlClient.SqlConnection, "链接必须是SqlConnection！");

            using (DbCommand cmd = conn.CreateCommand())
            {
                cmd.CommandText = @"select [name]
                                        , cast(case when category=0 then 0 else 1 end as bit)
                                        from  sysobjects 
                                        where type = 'V' 
                                        order by [name]";
                using (DbDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        DbView view = new DbView();
                        view.Name = reader.GetString(0);
                        view.SysFlag = reader.GetBoolean(1);
                        elements.Add(view);
                    }
                }
            }
        }

        #endregion

        #region 【子方法】获取函数体集合

        /// <summary>
        /// Types 'IF', 'FN' and 'TF' cover inline table-valued, scalar and table-valued functions;
        /// a non-zero category sets SysFlag.
        /// </summary>
        private static void GetSQLServerFunctions(DbConnection conn, List<DbElement> elements)
        {
            Debug.Assert(elements != null);
            Debug.Assert(conn is System.Data.SqlClient.SqlConnection, "链接必须是SqlConnection！");

            using (DbCommand cmd = conn.CreateCommand())
            {
                cmd.CommandText = @"select [name]
                                        , cast(case when category=0 then 0 else 1 end as bit)
                                        from  sysobjects 
                                        where type in ('IF', 'FN', 'TF')
                                        order by [name]";
                using (DbDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        DbFunction f = new DbFunction();
                        f.Name = reader.GetString(0);
                        f.SysFlag = reader.GetBoolean(1);
                        elements.Add(f);
                    }
                }
            }
        }

        #endregion

        #region 【子方法】获取存储过程集合

        /// <summary>
        /// Stored procedures are rows of type 'P'; a non-zero category sets SysFlag.
        /// </summary>
        private static void GetSQLServerProcs(DbConnection conn, List<DbElement> elements)
        {
            Debug.Assert(elements != null);
            Debug.Assert(conn is System.Data.SqlClient.SqlConnection, "链接必须是SqlConnection！");

            using (DbCommand cmd = conn.CreateCommand())
            {
                cmd.CommandText = @"select [name]
                                        , cast(case when category=0 then 0 else 1 end as bit)
                                        from  sysobjects 
                                        where type = 'P' 
                                        order by [name]";
                using (DbDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        DbProc proc = new DbProc();
                        proc.Name = reader.GetString(0);
                        proc.SysFlag = reader.GetBoolean(1);
                        elements.Add(proc);
                    }
                }
            }
        }

        #endregion

        #region MySQL

        #region 【子方法】获取表集合

        /// <summary>
        /// Lists tables of the current database() and of information_schema; only
        /// information_schema rows get a flag of 1, which becomes SysFlag true.
        /// </summary>
        private static void GetMySQLTables(DbConnection conn, List<DbElement> elements)
        {
            Debug.Assert(elements != null);
            Debug.Assert(conn is MySql.Data.MySqlClient.MySqlConnection, "链接必须是MySqlConnection！");

            using (DbCommand cmd = conn.CreateCommand())
            {
                cmd.CommandText = @"select table_name as name
	                                        , case when table_schema=database() then 0 else 1 end as sysFlag
                                        from information_schema.tables
                                        where table_schema=database() or table_schema='information_schema'
                                        order by table_name";
                using (DbDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        DbTable table = new DbTable();
                        table.Name = reader.GetString(0);
                        table.SysFlag = reader.GetBoolean(1);
                        elements.Add(table);
                    }
                }
            }
        }

        #endregion

        #region 【子方法】获取视图集合

        /// <summary>
        /// Same scheme as GetMySQLTables, read from information_schema.views.
        /// </summary>
        private static void GetMySQLViews(DbConnection conn, List<DbElement> elements)
        {
            Debug.Assert(elements != null);
            Debug.Assert(conn is MySql.Data.MySqlClient.MySqlConnection, "链接必须是MySqlConnection！");

            using (DbCommand cmd = conn.CreateCommand())
            {
                cmd.CommandText = @"select table_name as name
	                                        , case when table_schema=database() then 0 else 1 end as sysFlag
                                        from information_schema.views
                                        where table_schema=database() or table_schema='information_schema'
                                        order by table_name";
                using (DbDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        DbView view = new DbView();
                        view.Name = reader.GetString(0);
                        view.SysFlag = reader.GetBoolean(1);
                        elements.Add(view);
                    }
                }
            }
        }

        #endregion

        #endregion
        #endregion 

        #region 方法：PreviewCommand 预处理T-SQL命令

        /// <summary>
        /// A lone identifier made of letters, digits and underscores, optionally prefixed by "#",
        /// becomes "select * from &lt;name&gt;"; "#tmp" becomes "select * from #tmp", while
        /// "dbo.Orders" does not match because of the dot and runs unchanged.
        /// </summary>
        private static void PreviewCommand(ref string sqlCommand)
        {
            Debug.Assert(!string.IsNullOrEmpty(sqlCommand));

            if (Regex.IsMatch(sqlCommand, @"^\s*#*[A-Za-z0-9_]+\s*$"))
            {
                sqlCommand = "select * from " + sqlCommand;
            }
        }
        #endregion

        #endregion
    }
}
