/*
 * Wraps an open ADO.NET connection in one service that runs SQL text, tracks the current database,
 * and lists or scripts database objects by element type. The constructor opens the connection and
 * caches its database name. ActiveDatabase keeps that cache in step through ChangeDatabase, and
 * GetDBElements and the script path switch it before they query. TryExecute trims the text, passes
 * it through TransalatCommand and then Execute, and turns any exception into a failed CmdResult;
 * ExecuteNoQuery, ExecuteScale and ExecuteReader let errors propagate instead. Subclasses supply
 * the listing SQL, the script builders and the command rewriting for each server type.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.OleDb;
using System.Data.Odbc;
using System.Data.SqlClient;

using Quavovan.CSharp.DBInterface.Elements;
using Quavovan.CSharp.Common;

namespace Quavovan.CSharp.DBInterface.Connection
{
    /// <summary>
    /// 连接服务体
    /// </summary>
    public abstract class DBService : IDisposable
    {
        /// <summary>
        /// 所的有数据库服务器类型
        /// </summary>
        public abstract DbTypes DBType { get; }

        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="conn"></param>
        public DBService(DbConnection conn)
        {
            // A null connection is rejected before anything else runs. An already open connection
            // is reused as it is; otherwise it is opened here so that the database name can be
            // read just below.
            if (conn == null)
                throw new ArgumentNullException();

            _connection = conn;
            if (_connection.State != ConnectionState.Open)
                _connection.Open();
            // Seeds the cache that the ActiveDatabase setter compares against, so setting the same
            // database again does not cause a needless switch.
            _activeDatabase = _connection.Database;
        }

        /// <summary>
        /// 尝试执行SQL
        /// </summary>
        /// <param name="cmd">执行语句</param>
        /// <returns></returns>
        public CmdResult TryExecute(string cmd)
        {
            // Empty or blank input returns this result without Execute ever being called, so
            // nothing on it is filled in.
            CmdResult result = new CmdResult();

            // 清除空白
            if (string.IsNullOrEmpty(cmd))
                return result;
            // Spaces, tabs, carriage returns and line feeds are trimmed; other white space stays.
            cmd = cmd.Trim(new char[] { ' ', '\t', '\r', '\n' });

            // 清除空语句
            if (string.IsNullOrEmpty(cmd))
                return result;
            // 语句转换
            cmd = TransalatCommand(cmd);

            // 清除空语句
            if (string.IsNullOrEmpty(cmd))
                return result;
            // Execute fills this same result object, so tables loaded before a failure stay in
            // result.Data while IsSeccess is set to false and the exception text becomes the
            // message.
            try
            {
                Execute(cmd, result);
            }
            catch (Exception error)
            {
                result.IsSeccess = false;
                result.Message = error.Message;
            }
            return result;
        }

        /// <summary>
        /// 执行没有返回的SQL指令，如果执行过程出错，异常将向上传递。
        /// </summary>
        /// <param name="cmd">执行语句</param>
        public void ExecuteNoQuery(string cmd)
        {
            // The command is created through Connection, which reopens a closed link first; any
            // database error reaches the caller unchanged.
            using (DbCommand dbCmd = this.Connection.CreateCommand())
            {
                dbCmd.CommandText = cmd;
                dbCmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// 执行有且仅有1行1列返回的SQL指令，如果执行过程出错，异常将向上传递。
        /// </summary>
        /// <param name="cmd"></param>
        /// <returns></returns>
        public object ExecuteScale(string cmd)
        {
            using (DbCommand dbCmd = this.Connection.CreateCommand())
            {
                dbCmd.CommandText = cmd;
                // ExecuteScalar returns the first column of the first row, so for a query such as
                // select count(*) the result is the count itself.
                return dbCmd.ExecuteScalar();
            }
        }

        /// <summary>
        /// 执行有返回的SQL指令
        /// </summary>
        /// <param name="cmd">指令</param>
        /// <returns></returns>
        public DbDataReader ExecuteReader(string cmd)
        {
            using (DbCommand dbCmd = this.Connection.CreateCommand())
            {
                dbCmd.CommandText = cmd;
                // The reader is handed to the caller, who must read and close it; GetDBElements
                // does this with a using block.
                return dbCmd.ExecuteReader();
            }
        }

        /// <summary>
        /// 获取或设置活动数据库
        /// </summary>
        public string ActiveDatabase
        {
            get
            {
                return _activeDatabase;
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                    throw new ArgumentNullException();
                // The comparison ignores case, so setting 'Master' while 'master' is active does
                // nothing and sends no switch to the server.
                if (!_activeDatabase.Equals(value, StringComparison.InvariantCultureIgnoreCase))
                {
                    // The cached name is updated before the switch, so handlers of the server's
                    // database-changed message see it; if ChangeDatabase throws, the old name is
                    // put back.
                    string oldDatabase = _activeDatabase;
                    _activeDatabase = value;
                    try
                    {
                        ChangeDatabase(value);
                    }
                    catch
                    {
                        _activeDatabase = oldDatabase;
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// 服务器数据源
        /// </summary>
        public virtual string DataSource
        {
            get
            {
                return _connection.DataSource;
            }
        }

        /// <summary>
        /// 关键字，根据关键字可以判定那些项目是同一个服务器的实例
        /// </summary>
        public virtual string Key
        {
            get
            {
                // Lowercasing gives the same key to two services whose connection strings differ
                // only in letter case; ToString returns this same value.
                return _connection.ConnectionString.ToLower();
            }
        }

        #region 释放接口
        /// <summary>
        /// 释放数据库服务
        /// </summary>
        public virtual void Dispose()
        {
            // The null check makes a second call do nothing here; after it, Connection returns
            // null.
            if (_connection != null)
            {
                _connection.Dispose();
                _connection = null;
            }
        }
        #endregion

        /// <summary>
        /// 获取指定的数据库元素
        /// </summary>
        /// <param name="ownerDatabase">给定的元素所属的数据库。获取的元素类型本身是数据库时可以为空否则不能为空。</param>
        /// <param name="eType">元素类型。</param>
        public virtual List<Element> GetDBElements(Database ownerDatabase, ElementTypes eType)
        {
            // 如果元素类型是数据库对象，但是所属数据库为空
            if (((eType & ElementTypes.eDbElement) == eType) && ownerDatabase == null)
                throw new Exception("获取'" + eType + "'类型对象的时候，ownerDatabase不能为空.");

            // 构造返回值
            List<Element> listResult = new List<Element>();
            // 根据类型获取查询列表的SQL语句
            string sql = GetElementListSQLOfDBType(eType);
            // A null or empty SQL string, returned for a type the subclass does not list, yields
            // an empty list without touching the connection.
            if (!string.IsNullOrEmpty(sql))
            {
                // The listing SQL reads from the current database, so the owner database is made
                // active first. When listing databases the owner is null and no switch happens.
                if (ownerDatabase != null)
                    this.ActiveDatabase = ownerDatabase.Name;

                using (DbDataReader reader = ExecuteReader(sql))
                {
                    while (reader.Read())
                    {
                        Element element = Element.CreateInstance(eType, this, ownerDatabase);
                        // Each listing query must return the name in column 0 and a value
                        // convertible to bool in column 1, so that 1 becomes true and 0 becomes
                        // false.
                        element.Name = Convert.ToString(reader[0]);
                        element.IsSystemObject = Convert.ToBoolean(reader[1]);
                        listResult.Add(element);
                    }
                }
            }
            return listResult;
        }

        public string GetDefinitionScript(Element element)
        {
            if (element == null)
                throw new ArgumentNullException();
            // Scripts are built on this service's own connection, so an element that belongs to
            // another service instance is refused.
            if (element.OwnerDBServer != this)
                throw new ArgumentException("给定的数据库对象不属于当前数据库连接！");

            // An element whose type shares no bit with eDbElement, such as a database, has no
            // script and gives an empty string.
            if (!element.IsDbElement)
                return string.Empty;

            if (element.OwnerDatabase == null)
                throw new ArgumentException("给定对象的所属数据库不能为空！");

            // Each supported type maps to one overridable builder. The base builders return empty
            // strings, so a subclass that overrides none of them always yields an empty script.
            switch (element.ElementType)
            {
                case ElementTypes.eTable:
                    return GetScriptOfTable(element.OwnerDatabase.Name, element.Name);
                case ElementTypes.eView:
                    return GetScriptOfView(element.OwnerDatabase.Name, element.Name);
                case ElementTypes.eProc:
                    return GetScriptOfProc(element.OwnerDatabase.Name, element.Name);
                case ElementTypes.eFunction:
                    return GetScriptOfFunc(element.OwnerDatabase.Name, element.Name);
                default:
                    break;
            }

            return string.Empty;
        }

        /// <summary>
        /// 获取表定义脚本
        /// </summary>
        protected virtual string GetScriptOfTable(string db, string name)
        {
            return string.Empty;
        }
        /// <summary>
        /// 获取视图定义脚本
        /// </summary>
        protected virtual string GetScriptOfView(string db, string name)
        {
            return string.Empty;
        }
        /// <summary>
        /// 获取存储过程定义脚本
        /// </summary>
        protected virtual string GetScriptOfProc(string db, string name)
        {
            return string.Empty;
        }
        /// <summary>
        /// 获取函数定义脚本
        /// </summary>
        protected virtual string GetScriptOfFunc(string db, string name)
        {
            return string.Empty;
        }

        /// <summary>
        /// 获取指定类型的BBElement列表，的SQL语句。
        /// </summary>
        protected abstract string GetElementListSQLOfDBType(ElementTypes eType);
        /// <summary>
        /// 执行语句
        /// </summary>
        /// <param name="cmd">语句</param>
        /// <param name="result">执行的结果</param>
        protected virtual void Execute(string cmd, CmdResult result)
        {
            if (string.IsNullOrEmpty(cmd))
                throw new ArgumentException();
            if (result == null)
                throw new ArgumentNullException();

            // The link may have been closed since construction, so it is reopened before the
            // command runs.
            if (_connection.State != ConnectionState.Open)
                _connection.Open();

            using (DbCommand dbCmd = this.Connection.CreateCommand())
            {
                dbCmd.CommandText = cmd;
                // CommandTimeout is given in seconds, so 3600 lets a long batch run for up to an
                // hour.
                dbCmd.CommandTimeout = 3600; // 执行超时设为1小时
                using (DbDataReader reader = dbCmd.ExecuteReader())
                {
                    // A null schema table means the first result has no columns, as with an update
                    // or DDL statement. In that case no table is added and only the affected count
                    // is recorded.
                    if (reader.GetSchemaTable() != null)
                    {
                        // 写入
                        DataTable newTable = new DataTable();
                        newTable.Load(reader, LoadOption.Upsert);
                        result.Data.Tables.Add(newTable);
                        // DataTable.Load moves the reader to the next result set and closes it
                        // after the last one. This loop therefore stores each further result set
                        // of a batch, so three selects give three tables.
                        while (!reader.IsClosed)
                        {
                            newTable = new DataTable();
                            newTable.Load(reader, LoadOption.Upsert);
                            result.Data.Tables.Add(newTable);
                        }
                    }
                    // Read only after every result set has been consumed, when the provider's
                    // affected-row total for the batch is available.
                    result.InvolvedCount = reader.RecordsAffected;
                }
                result.IsSeccess = true;
            }
        }

        /// <summary>
        /// 语句转换
        /// </summary>
        /// <param name="cmd"></param>
        /// <returns></returns>
        protected virtual string TransalatCommand(string cmd)
        {
            // The base rewrite returns the text unchanged; subclasses override it to alter what
            // TryExecute sends.
            return cmd;
        }

        /// <summary>
        /// 内部切换数据库，子类在实现该方法时调用基类的方法
        /// </summary>
        /// <param name="db"></param>
        protected virtual void ChangeDatabase(string db)
        {
            // Subclasses that override this call it to perform the actual switch on the
            // connection.
            this.Connection.ChangeDatabase(db);
        }

        /// <summary>
        /// 服务连接
        /// </summary>
        protected DbConnection Connection
        {
            get
            {
                // Each access reopens a closed connection; after Dispose the field is null and
                // null is returned.
                if (_connection != null && _connection.State != ConnectionState.Open)
                    _connection.Open();
                return _connection;
            }
        }

        public override string ToString()
        {
            return Key;
        }

        /// <summary>
        /// Owned by this service and disposed with it; subclasses reach it only through Connection.
        /// </summary>
        DbConnection _connection = null;
        /// <summary>
        /// Starts empty and is overwritten in the constructor with the connection's database name.
        /// </summary>
        string _activeDatabase = string.Empty;
    }
}
