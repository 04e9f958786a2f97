/*
 * Serves SQL Server over SqlClient. It supplies catalog queries for listing databases, tables,
 * views, procedures and functions, builds definition scripts, and rewrites a bare table name into
 * a capped preview query. Info messages from the server are relayed to the global message center
 * with the service key prefixed. A database-context change message also broadcasts this service so
 * that listeners can refresh. Table scripts are assembled on the server from syscolumns and
 * systypes; views, procedures and functions are fetched through sp_helptext after the target
 * database is made active.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Data;
using Quavovan.CSharp.DBInterface.Elements;
using System.Data.SqlClient;
using Quavovan.CSharp.Common;

namespace Quavovan.CSharp.DBInterface.Connection
{
    /// <summary>
    /// SQLServer数据库服务器
    /// </summary>
    public class DBServiceOfSQLServer : DBService
    {
        /// <summary>
        /// 服务器类型
        /// </summary>
        public override DbTypes DBType
        {
            get { return DbTypes.SQLServer; }
        }

        string _key = string.Empty;
        /// <summary>
        /// 获取数据库服务器的关键字
        /// </summary>
        public override string Key
        {
            get
            {
                return _key;
            }
        }

        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="conn"></param>
        public DBServiceOfSQLServer(SqlConnection conn)
            : base(conn)
        {
            _conn = conn;
            _conn.InfoMessage += new SqlInfoMessageEventHandler(_conn_InfoMessage);
            SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder(_conn.ConnectionString);
            // The key joins the server name and the login, both lowercased. For example, Data
            // Source=DBHOST;User ID=Sa gives 'dbhost - SQLServer sa', so connections to the same
            // server and login share it even when other settings differ.
            _key = string.Format("{0} - SQLServer {1}", builder.DataSource.ToLower(), builder.UserID.ToLower());
        }

        /// <summary>
        /// 以获指定的数据库对象列表
        /// </summary>
        /// <param name="eType">元素类型</param>
        /// <returns>获取元素的脚本语句</returns>
        protected override string GetElementListSQLOfDBType(ElementTypes eType)
        {
            // Every query returns the name first and a system flag second, the column order that
            // GetDBElements reads. An unlisted type gives an empty string and therefore an empty
            // list.
            string sql = string.Empty;
            switch (eType)
            {
                case ElementTypes.eDatabase:
                    // The version text picks the catalog: a server whose @@Version contains 2000
                    // uses master..sysdatabases, and any other uses sys.databases. Ids 1 to 4 are
                    // flagged as system databases.
                    sql = "if @@Version like '%2000%'\r\n"
                        + "    select name, case when dbid<=4 then 1 else 0 end isSystem from master..sysdatabases order by dbid, name\r\n"
                        + "    else\r\n"
                        + "    select name, case when database_id<=4 then 1 else 0 end isSystem from sys.databases order by database_id, name";
                    break;
                case ElementTypes.eTable:
                    // Type U rows are user tables flagged 0, and type S rows are system tables
                    // flagged 1.
                    sql = "select [name]\r\n"
                        + "    , cast(case type when 'U' then 0 else 1 end as bit) bSysObject\r\n"
                        + "    from  sysobjects \r\n"
                        + "    where type in ('U', 'S') \r\n"
                        + "    order by [name]";
                    break;
                case ElementTypes.eView:
                    // For views, procedures and functions, a nonzero category marks a system
                    // object.
                    sql = "select [name]\r\n"
                        + "    , cast(case when category=0 then 0 else 1 end as bit)\r\n"
                        + "    from  sysobjects \r\n"
                        + "    where type = 'V' \r\n"
                        + "    order by [name]";
                    break;
                case ElementTypes.eProc:
                    sql = "select [name]\r\n"
                        + "    , cast(case when category=0 then 0 else 1 end as bit)\r\n"
                        + "    from  sysobjects \r\n"
                        + "    where type = 'P' \r\n"
                        + "    order by [name]";
                    break;
                case ElementTypes.eFunction:
                    // IF, FN and TF cover inline table-valued, scalar and multi-statement
                    // table-valued functions.
                    sql = "select [name]\r\n"
                        + "    , cast(case when category=0 then 0 else 1 end as bit)\r\n"
                        + "    from  sysobjects \r\n"
                        + "    where type in ('IF', 'FN', 'TF')\r\n"
                        + "    order by [name]";
                    break;
                default:
                    break;
            }
            return sql;
        }

        /// <summary>
        /// 语句转换
        /// </summary>
        /// <param name="cmd"></param>
        /// <returns></returns>
        protected override string TransalatCommand(string cmd)
        {
            // 判断是否是简单的标识符
            if (Regex.IsMatch(cmd, @"^\s*#*[A-Za-z0-9_]+\s*$"))
            {
                // A lone identifier, optionally with leading #, surrounded only by white space, is
                // treated as a table to preview. For Orders the batch returns at most 100 rows and
                // then counts every row. With 250 rows a second result set holds a note giving the
                // total of 250 and the 100 returned; with 80 rows no note is produced.
                return String.Format("select top 100* from {0};\r\n"
                + "    declare @TotalCount int;\r\n"
                + "    select @TotalCount=count(*) from {0};\r\n"
                + "    if @TotalCount > 100 select ('总共' + cast(@TotalCount as nvarchar(12))+'条记录，本次返回前' + cast((case when @TotalCount <100 then @TotalCount else 100 end) as nvarchar(12))+'条记录') as 备注", cmd);
            }
            // Anything else, including a schema-qualified name such as dbo.Orders, is sent
            // unchanged.
            return cmd;
        }

        #region IDisposable 成员

        public override void Dispose()
        {
            // Removes the relay handler while _conn still refers to the connection; base.Dispose
            // then disposes it.
            _conn.InfoMessage -= new SqlInfoMessageEventHandler(_conn_InfoMessage);
            _conn = null;
            base.Dispose();

        }
        #endregion

        /// <summary>
        /// 获取表脚本
        /// </summary> 
        protected override string GetScriptOfTable(string db, string name)
        {
            // A missing database or name gives an empty script without any query.
            if (string.IsNullOrEmpty(db) || string.IsNullOrEmpty(name))
                return string.Empty;

            // The name goes into a string literal with single quotes doubled. Each column line
            // holds the bracketed name padded toward 20 characters, then the type. The n-types
            // halve the byte length, so nvarchar(50), stored as 100, shows 50. A length of -1
            // becomes max; for nvarchar it halves to 0 and nullif turns that into max. If any
            // piece is null, such as a column with no systypes match, the body is null and the
            // placeholder text is returned.
            string cmd = "declare @TableName nvarchar(64)\r\n"
                + "declare @ScriptFrame nvarchar(1024)\r\n"
                + "declare @ScriptBody nvarchar(4000)\r\n"
                + "declare @NewLine nvarchar(1)\r\n\r\n"
                + "set @NewLine = char(10)\r\n"
                + "set @TableName='" + name.Replace("'", "''") + "'\r\n\r\n"
                + "set @ScriptFrame = '-- ' \r\n"
	            + "\t+ @NewLine\r\n"
	            + "\t+ '-- if object_id(''' + @TableName + ''') is not null' + @NewLine\r\n"
	            + "\t+ '--     drop table ' + @TableName+@NewLine\r\n"
	            + "\t+ '--' + @NewLine\r\n"
	            + "\t+ 'create table ' + @TableName + '('\r\n\r\n"
                + "set @ScriptBody = ''\r\n"
                + "select @ScriptBody = @ScriptBody  \r\n"
                + "\t+ '    ['\r\n"
                + "\t+ c.name\r\n"
                + "\t+ '] '\r\n"
                + "\t+ isnull(space(20-len(c.name)),'')\r\n"
                + "\t+ case t.name\r\n"
                + "\t\twhen 'nvarchar' then t.name + '('+isnull(nullif(cast(c.length/2 as nvarchar(8)),'0'),'max')+')'\r\n"
                + "\t\twhen 'nchar' then t.name + '('+cast(c.length/2 as nvarchar(8))+')'\r\n"
                + "\t\twhen 'varchar' then t.name + '('+replace(cast(c.length as nvarchar(8)),'-1','max')+')'\r\n"
                + "\t\twhen 'char' then t.name + '('+cast(c.length as nvarchar(8))+')'\r\n"
                + "\t\twhen 'varbinary' then t.name + '('+replace(cast(c.length as nvarchar(8)),'-1','max')+')'\r\n"
                + "\t\twhen 'binary' then t.name + '('+cast(c.length as nvarchar(8))+')'\r\n"
                + "\t\twhen 'decimal' then t.name+'('+cast(c.xprec as nvarchar(8))+','+cast(c.xscale as nvarchar(8))+')'\r\n"
                + "\t\telse t.name end\r\n"
                + "\t+ case c.isnullable\r\n"
                + "\t\twhen 0 then ' not null'\r\n"
                + "\t\telse '' end\r\n"
                + "\t+ ','\r\n"
                + "\t+ @NewLine\r\n"
                + "from syscolumns c\r\n"
                + "left join systypes t\r\n"
                + "\ton c.xusertype = t.xusertype\r\n"
                + "where c.id = object_id(@TableName)\r\n\r\n"
                + "select @ScriptFrame + @NewLine + isnull(@ScriptBody,'[!]获取定义失败！') + ')'";
            // object_id in the script resolves the name in the current database, so the owner
            // database is made active first.
            ActiveDatabase = db;
            object execResult = ExecuteScale(cmd);
            return Convert.ToString(execResult);
        }
        /// <summary>
        /// 获取存储过程脚本
        /// </summary>
        protected override string GetScriptOfProc(string db, string name)
        {
            if (string.IsNullOrEmpty(db) || string.IsNullOrEmpty(name))
                return string.Empty;

            ActiveDatabase = db;
            DataSet resultSet = new DataSet();
            // sp_helptext is called as a stored procedure with the name passed as a parameter, so
            // the name needs no quoting. It runs on the connection that was switched just above.
            using (SqlCommand cmd = _conn.CreateCommand())
            {
                cmd.CommandText = "sp_helptext";
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.AddWithValue("@objname", name);
                using (SqlDataAdapter adapter = new SqlDataAdapter(cmd))
                {
                    adapter.Fill(resultSet);
                }
            }

            StringBuilder scriptBuilder = new StringBuilder();
            // The definition comes back as rows of text in the first table, and they are appended
            // in row order with nothing added between them.
            if (resultSet.Tables.Count > 0)
            {
                foreach (DataRow rw in resultSet.Tables[0].Rows)
                    scriptBuilder.Append(Convert.ToString(rw[0]));
            }
            return scriptBuilder.ToString();
        }
        /// <summary>
        /// 获取视图脚本
        /// </summary>
        protected override string GetScriptOfView(string db, string name)
        {
            // sp_helptext also returns view definitions, so the procedure path is reused.
            return GetScriptOfProc(db, name);
        }
        /// <summary>
        /// 获取函数脚本
        /// </summary>
        protected override string GetScriptOfFunc(string db, string name)
        {
            // Functions are read the same way through sp_helptext.
            return GetScriptOfProc(db, name);
        }

        void _conn_InfoMessage(object sender, SqlInfoMessageEventArgs e)
        {
            // A null message is treated as empty so that the regex match and the concatenation
            // below do not fail.
            string str = e.Message ?? string.Empty;

            // Matches the server's database-context-changed notice and broadcasts this service so
            // that listeners can reread the current database. The notice is still relayed below
            // like any other message.
            if (_regexDatabaseChanged.IsMatch(str))
                MessageCenter.Instance.Invoke("global.currentDbChanged", new object[] { this });
            str = Key + "，" + str;
            MessageCenter.Instance.Invoke("global.infomessage", new object[] { str });
        }

        /// <summary>
        /// The pattern is anchored to the whole message and allows only word characters in the
        /// name, so a database name containing spaces or dots does not match.
        /// </summary>
        static readonly Regex _regexDatabaseChanged = new Regex(@"^\w+数据库上下文更改为\s*'(?<dbName>\w+)'\s*。$");
        /// <summary>
        /// Typed copy of the base connection, used for InfoMessage and SqlCommand; it is set to
        /// null on Dispose.
        /// </summary>
        SqlConnection _conn = null;
    }
}
