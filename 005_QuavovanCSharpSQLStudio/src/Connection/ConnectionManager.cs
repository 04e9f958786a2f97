/*
 * Parses comma/semicolon connection strings for SQL Server, MySQL or Access, opens a matching
 * ADO.NET connection, and caches it under a normalized key so that later requests with the same
 * settings reuse it. GetConnection is the entry point: it fills in default credentials, builds the
 * key with CreateConnKey, and then either returns a cached connection or calls one of the three
 * Create methods, opening whatever it returns if that connection is closed. Types it cannot build
 * a key for are handed to subscribers of OnQueryUserConnection, and GetConnections merges the
 * cached keys with names supplied through OnQueryUserConnectionNameList. SQL Server info messages
 * from cached SqlConnections are relayed through OnSQLInfoMessage, and Dispose disposes and
 * forgets all cached connections.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Data;
using System.Data.Common;
using System.Data.OleDb;

using MySql.Data.MySqlClient;

namespace Quavovan.CSharp.SQLStudio.Connection
{
    public class ConnectionManager : IDisposable
    {
        #region Event 事件

        /// <summary>
        /// Filled by subscribers of OnQueryUserConnectionNameList; GetConnections appends every
        /// entry in ConnStringList after the cached keys.
        /// </summary>
        public class QueryConnectionNameListEventArgs : EventArgs
        {
            public List<string> ConnStringList { get { return m_listConns; } }
            private List<string> m_listConns = new List<string>();
        }

        public delegate void dQueryConnectionNameList( object sender, QueryConnectionNameListEventArgs e );

        /// <summary>
        /// Carries a request for a connection type that CreateConnKey cannot build a key for:
        /// GetConnection sets ConnName to the lowercased type, then reads back DbConnection and
        /// ErrorMsg; IsSucceed is not read by the code here.
        /// </summary>
        public class QueryConnectionEventArgs : EventArgs
        {
            public DbConnection DbConnection
            {
                get { return conn; }
                set { conn = value; }
            }

            public string ConnName
            {
                get { return m_connName; }
                set { m_connName = value; }
            }

            public bool IsSucceed
            {
                get { return m_bIsSucceed; }
                set { m_bIsSucceed = value; }
            }

            public string ErrorMsg
            {
                get { return m_errorMsg; }
                set { m_errorMsg = value; }
            }
            private bool m_bIsSucceed = false;
            private string m_errorMsg = string.Empty;
            private string m_connName = string.Empty;
            private DbConnection conn = null;
        }

        public delegate void dQueryConnection( object sender, QueryConnectionEventArgs e );

        #endregion Event 事件

        #region Singleton 单件模式实现

        private static object s_locker = new object();
        private static ConnectionManager s_instance = null;

        /// <summary>
        /// Lazily created shared instance; the second null check inside the lock stops two threads
        /// that both saw null from each creating a manager.
        /// </summary>
        public static ConnectionManager Instance
        {
            get
            {
                if( s_instance == null )
                {
                    lock( s_locker )
                    {
                        if( s_instance == null ) s_instance = new ConnectionManager();
                    }
                }
                return s_instance;
            }
        }

        #endregion Singleton 单件模式实现

        #region 构建~IDisposable & Dispose

        public ConnectionManager()
        {
        }

        /// <summary>
        /// Disposes every cached connection and empties the cache; later GetConnection calls build
        /// and cache new connections.
        /// </summary>
        public void Dispose()
        {
            foreach( KeyValuePair<string, DbConnection> pair in m_dicConnections )
            {
                if( pair.Value != null ) pair.Value.Dispose();
            }
            m_dicConnections.Clear();
        }

        #endregion 构建~IDisposable & Dispose

        #region 函数文件

        private void Save()
        {
            // 目前保存到记录，我们不需要这个功能
        }

        private void Load()
        {
            // 并不做任何操作
        }

        #endregion 函数文件

        #region 成员变量

        /// <summary>
        /// Cache of connections keyed by the output of CreateConnKey, so requests with equal
        /// settings share one DbConnection.
        /// </summary>
        private Dictionary<string, DbConnection> m_dicConnections = new Dictionary<string, DbConnection>();

        #endregion 成员变量

        #region 预定义变量

        #region | 数据库类型

        // sqlserver
        // msaccess
        // mysql

        // Unsupported:
        // oracle
        // sybase

        private const string CONN_TYPE_SQLSERVER    = "sqlserver";
        private const string CONN_TYPE_MSACCESS     = "msaccess";
        private const string CONN_TYPE_MYSQL        = "mysql";

        #endregion | 数据库类型

        #region | 连接串说明

        // 格式说明参看：
        // http://www.codeproject.com/KB/IP/ConnectionStrings.aspx
        // http://www.connectionstrings.com/

        private const string LINK_MSACCESS  = "msaccess,mdb-path[;password]"                        ;
        private const string LINK_SQLSERVER  = "sqlserver,server;database[;user][;password]"        ;
        private const string LINK_MYSQL     = "mysql,server;database[;user][;password]"             ;

        #endregion | 连接串说明

        #endregion 预定义变量

        #region 数据库链接操作

        /// <summary>
        /// Returns the cached keys first, then any names a subscriber added; the list is built
        /// fresh on each call and duplicates are kept.
        /// </summary>
        public List<string> GetConnections()
        {
            List<string> listConns = new List<string>();

            listConns.AddRange( m_dicConnections.Keys );
            if( this.onQueryConnectionNameList != null )
            {
                QueryConnectionNameListEventArgs e = new QueryConnectionNameListEventArgs();
                this.onQueryConnectionNameList( this, e );
                if( e.ConnStringList.Count > 0 )
                {
                    listConns.AddRange( e.ConnStringList );
                }
            }
            return listConns;
        }

        /// <summary>
        /// Convenience overload that discards the cache key.
        /// </summary>
        public DbConnection GetConnection( string connString, out string message )
        {
            string key;
            return GetConnection( connString, out key, out message );
        }

        // connName:
        // 1. sqlserver, server; db[; usr][; pwd]
        // 2. msaccess, filepath[; pwd]
        // 3. mysql, host; db[; usr][; pwd]
        //
        // 若缺省usr, pwd，则db为默认
        public DbConnection GetConnection( string connString, out string key, out string message )
        {
            // 初始化
            key     = string.Empty;
            // Both outputs start empty so that every return path leaves them set; message stays
            // empty on success.
            message = string.Empty;
            DbConnection dbConn = null;

            if( !(string.IsNullOrEmpty( connString )) )
            {
                // 解析 connName
                string[] arrString = connString.Trim().Split( new char[]{ ',' , ';' } );
                // Fields are split on both ',' and ';', so 'sqlserver,.;master' gives sqlserver, .
                // and master; the type field is lowercased but not trimmed, and the password field
                // is the only other field left untrimmed.
                string dbType = arrString[ 0 ].ToLower();
                string server = arrString.Length > 1 ? arrString[ 1 ].Trim() : string.Empty;
                string db     = arrString.Length > 2 ? arrString[ 2 ].Trim() : string.Empty;
                string user   = arrString.Length > 3 ? arrString[ 3 ].Trim() : null;
                string pass   = arrString.Length > 4 ? arrString[ 4 ]        : null;
                // A missing user and password default per type: 'sqlserver,.;master' gets user sa
                // and password sa, and its key becomes 'sqlserver,.;master;sa;sa'. Access and
                // unknown types keep null here.
                if( dbType == CONN_TYPE_SQLSERVER )
                {
                    user = user == null ? "sa" : user;
                    pass = pass == null ? "sa" : pass;
                }
                else if( dbType == CONN_TYPE_MYSQL )
                {
                    user = user == null ? "root" : user;
                    pass = pass == null ? "root" : pass;
                }

                // An empty key means the type is none of the three known names; such strings go to
                // the OnQueryUserConnection handler instead of the cache.
                key = CreateConnKey( dbType, server, db, user, pass );
                if( string.IsNullOrEmpty( key ) )
                {
                    if( this.onQueryConnection != null )
                    {
                        // 默认先尝试去寻找用户定义的
                        QueryConnectionEventArgs e = new QueryConnectionEventArgs();
                        e.ConnName = dbType;
                        this.onQueryConnection( this, e );
                        dbConn  = e.DbConnection;
                        message = e.ErrorMsg;
                    }
                    else
                    {
                        message = "解析连接[" + connString + "]失败！";
                    }
                }
                else
                {
                    // 判断是否已存在
                    if( m_dicConnections.ContainsKey( key ) )
                    {
                        // A cached connection is returned as is and reopened below if it was
                        // closed.
                        dbConn = m_dicConnections[ key ];
                    }
                    else
                    {
                        // 如果不存在，新创建一个
                        if(      dbType == CONN_TYPE_SQLSERVER ) dbConn = CreateSQLServerConnection( server, db, user, pass, out message );
                        else if( dbType == CONN_TYPE_MYSQL     ) dbConn = CreateMySQLConnection(     server, db, user, pass, out message );
                        else if( dbType == CONN_TYPE_MSACCESS  ) dbConn = CreateAccessConnection(    server, db,             out message );
                        else
                        {
                            message = "不能识别的数据库类型：" + dbType;
                        }

                        // Only successful connections are cached; a failed Create leaves dbConn
                        // null with its error in message, so the next call with the same string
                        // tries again.
                        if( dbConn != null )
                        {
                            // The ContainsKey check above means the key is absent here; the
                            // info-message handler is attached once, when the connection enters
                            // the cache, so cache hits add no further subscriptions.
                            m_dicConnections.Add( key, dbConn );
                            // 为数据库连接加入输出信息事件
                            if( dbConn is SqlConnection )
                            {
                                ( ( SqlConnection )dbConn ).InfoMessage += new SqlInfoMessageEventHandler( sqlConnection_InfoMessage );
                            }
                        }
                    }

                }
            }
            else
            {
                message = "未指定数据库连接";
            }

            // Covers cache hits whose connection was closed and connections supplied by a handler;
            // newly created connections are already open. An exception thrown by Open here is not
            // caught and reaches the caller.
            if( dbConn != null && dbConn.State == ConnectionState.Closed ) dbConn.Open();

            return dbConn;
        }

        /// <summary>
        /// Normalizes settings into a cache key: server and database are lowercased while user and
        /// password keep their case. Access keys hold only the lowercased file path, so the same
        /// file given with a different password maps to the same cached connection. Unknown types
        /// yield an empty string.
        /// </summary>
        private string CreateConnKey( string dbType, string server, string db, string user, string pass )
        {
            if( dbType == CONN_TYPE_SQLSERVER )
            {
                return dbType + "," + server.ToLower() + ";" + db.ToLower() + ";" + user + ";" + pass;
            }
            else if( dbType == CONN_TYPE_MYSQL )
            {
                return dbType + "," + server.ToLower() + ";" + db.ToLower() + ";" + user + ";" + pass;
            }
            else if( dbType == CONN_TYPE_MSACCESS )
            {
                return dbType + "," + server.ToLower();
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Builds a SQL authentication connection string with a 3-second connect timeout and opens
        /// the connection; on any exception the connection is disposed, message gets the exception
        /// text, and null is returned.
        /// </summary>
        private DbConnection CreateSQLServerConnection( string server, string db, string user, string pass, out string message )
        {
            DbConnection dbConn = null;
            try
            {
                message = string.Empty;
                SqlConnectionStringBuilder strBuilder = new SqlConnectionStringBuilder();
                strBuilder.DataSource       = server;
                strBuilder.InitialCatalog   = db;
                strBuilder.UserID           = user;
                strBuilder.Password         = pass;
                strBuilder.ConnectTimeout   = 3;

                SqlConnection conn = new SqlConnection( strBuilder.ConnectionString );
                // Assigned before Open, so a failed Open is disposed in the catch block.
                dbConn = conn;
                conn.Open();
            }
            catch( Exception exp )
            {
                message = exp.Message;
                if( dbConn != null ) dbConn.Dispose();
                dbConn = null;
            }
            return dbConn;
        }

        /// <summary>
        /// Same pattern for MySQL using the MySql.Data builder: a 3-second timeout, an immediate
        /// open, and on failure the connection is disposed and null returned with the message.
        /// </summary>
        private DbConnection CreateMySQLConnection( string server, string db, string user, string pass, out string message )
        {
            message = string.Empty;
            DbConnection dbConn = null;
            try
            {
                MySqlConnectionStringBuilder strBuilder = new MySqlConnectionStringBuilder();
                strBuilder.ConnectionTimeout = 3;
                strBuilder.Server           = server;
                strBuilder.UserID           = user;
                strBuilder.Password         = pass;
                strBuilder.Database         = db;
                dbConn = new MySqlConnection( strBuilder.ToString() );
                dbConn.Open();
            }
            catch( Exception exp )
            {
                message = exp.Message;
                if( dbConn != null ) dbConn.Dispose();
                dbConn = null;
            }
            return dbConn;
        }

        /// <summary>
        /// Opens the Access file through the ACE OLE DB 12.0 provider in exclusive share mode;
        /// GetConnection passes the field after the path as pass, and the database password key is
        /// added only when pass is non-empty.
        /// </summary>
        private DbConnection CreateAccessConnection( string filePath, string pass, out string message )
        {
            DbConnection dbConn = null;
            try
            {
                message = string.Empty;
                OleDbConnectionStringBuilder strBuilder = new OleDbConnectionStringBuilder();
                strBuilder.Provider     = "Microsoft.ACE.OLEDB.12.0";  
                strBuilder.DataSource   = filePath;  
                strBuilder.Add( "Mode", "Share Exclusive");  
                
                if( !( string.IsNullOrEmpty( pass ) ) )
                {
                    strBuilder.Add( "Jet OLEDB:Database Password", pass );	
                }

                dbConn = new OleDbConnection( strBuilder.ConnectionString );
                dbConn.Open();
            }
            catch( Exception exp )
            {
                message = exp.Message;
                if( dbConn != null ) dbConn.Dispose();
                dbConn = null;
            }
            return dbConn;
        }

        #endregion 数据库链接操作

        #region SQLServer 输出事件
        
        /// <summary>
        /// Explicit add/remove over a private delegate; sqlConnection_InfoMessage reads the field
        /// on each message, so subscribers added after a connection was cached still receive that
        /// connection's messages.
        /// </summary>
        public event SqlInfoMessageEventHandler OnSQLInfoMessage
        {
            add { sqlInfoMessage += value; }
            remove { sqlInfoMessage -= value; } 
        }

        private SqlInfoMessageEventHandler sqlInfoMessage = null;

        private void sqlConnection_InfoMessage( object sender, SqlInfoMessageEventArgs e )
        {
            if( sqlInfoMessage != null ) sqlInfoMessage( sender, e );
        }

        #endregion SQLServer 输出事件

        #region 用户外部连接界面

        /// <summary>
        /// Subscribers resolve connection strings whose type CreateConnKey does not know; with no
        /// subscriber, GetConnection reports a parse failure instead.
        /// </summary>
        public event dQueryConnection OnQueryUserConnection
        {
            add { onQueryConnection += value; }
            remove { onQueryConnection -= value; } 
        }
        private dQueryConnection onQueryConnection = null;

        /// <summary>
        /// Subscribers contribute extra names to GetConnections.
        /// </summary>
        public event dQueryConnectionNameList OnQueryUserConnectionNameList
        {
            add { onQueryConnectionNameList += value; }
            remove { onQueryConnectionNameList -= value; } 
        }
        private dQueryConnectionNameList onQueryConnectionNameList = null;
        #endregion 用户外部连接界面

    }
}
