/*
 * Keeps one process-wide registry of open database services, keyed by each service's Key, and
 * builds those services from connection settings. A request flows either from a text command or
 * from explicit settings through CreateConnection, which checks reachability and opens the
 * connection. It then goes into Add, which wraps the connection in a service of the matching kind
 * and stores it unless the Key is already taken. On creation the singleton subscribes to the
 * '_use' command message and reports outcomes on the info message channel. The Added and Closed
 * events tell listeners when the registry changes, and one lock guards both singleton creation and
 * registry updates.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.IO;
using System.Net.NetworkInformation;
using System.Text.RegularExpressions;
using Quavovan.CSharp.Common;
using MySql.Data;
using MySql.Data.MySqlClient;

namespace Quavovan.CSharp.DBInterface.Connection
{
	public class DBServiceManager
	{
		/// <summary>
		/// Shared by Instance, Add and Close, so creating the singleton and changing the registry
		/// are serialized on one lock.
		/// </summary>
		private static object _locker = new object();
		private static DBServiceManager _instance = null;

		/// <summary>
		/// Maps a service's Key to that service; at most one service per Key is kept.
		/// </summary>
		private Dictionary<string, DBService> _dicServerToDBService = new Dictionary<string, DBService>();

		/// <summary>
		/// Ping指令的超时时间，单位s
		/// </summary>
		public static uint PING_TIME = 2;
		/// <summary>
		/// 连接指令的超时时间，单位s
		/// </summary>
		public static uint CONN_TIME = 5;

		/// <summary>
		/// Being private makes Instance the only way to obtain the manager; creation also registers
		/// TryAddByCommand by name for the '_use' command message.
		/// </summary>
		private DBServiceManager()
		{
			MessageCenter.Instance.Register("global.command._use", this, "TryAddByCommand");
		}

		public static DBServiceManager Instance
		{
			get 
			{
				// Double-checked: the outer test skips the lock once the instance exists, and the
				// inner test keeps two racing first callers from both constructing it.
				if (_instance == null)
				{
					lock (_locker)
					{
						if (_instance == null)
						{
							_instance = new DBServiceManager();
						}
					}
				}

				return _instance;
			}
		}

		public event EventHandler<DBServiceEventArgs> DBServiceAdded = null;

		public event EventHandler<DBServiceEventArgs> DBServiceClosed = null;
        
        /// <summary>
        /// Builds and opens a connection, throwing instead of returning null for an unreachable
        /// server, a missing Access file or an unknown type. For SQL Server and MySQL, server is
        /// the host string given to Ping, and initDb is set only when non-empty.
        /// </summary>
        public static DbConnection CreateConnection(DbTypes dbType, string server, string user, string password, string initDb)
        {
            DbConnection conn = null;

            switch (dbType)
            {
                case DbTypes.SQLServer:
                    if (Ping(server))
                    {
                        SqlConnectionStringBuilder connStrBud = new SqlConnectionStringBuilder();
                        connStrBud.DataSource = server;
                        connStrBud.UserID = user;
                        connStrBud.Password = password;
                        // CONN_TIME is in seconds, so 5 gives a 5-second connect timeout.
                        connStrBud.ConnectTimeout = (int)CONN_TIME;
                        if (!string.IsNullOrEmpty(initDb)) connStrBud.InitialCatalog = initDb;
                        conn = new SqlConnection(connStrBud.ToString());
                    }
                    else
                    {
                        throw new Exception("链接服务器'" + server + "'超时(1.5s)。");
                    }
                break;

                case DbTypes.MySQL:
                    if (Ping(server))
                    {
                        MySqlConnectionStringBuilder connStrBud = new MySqlConnectionStringBuilder();
                        connStrBud.ConnectionTimeout = CONN_TIME;
                        connStrBud.Server = server;
                        connStrBud.UserID = user;
                        connStrBud.Password = password;
                        if (!string.IsNullOrEmpty(initDb)) connStrBud.Database = initDb;
                        conn = new MySqlConnection(connStrBud.ToString());
                    }
                    else
                    {
                        throw new Exception(String.Format("不能连接数据库服务器'{0}'。", server));
                    }
                break;

                case DbTypes.MSAccess:
                    // For Access, server is the path of the database file, so the file's existence
                    // is checked instead of pinging.
                    if (File.Exists(server))
                    {
                        OleDbConnectionStringBuilder connStrBud = new OleDbConnectionStringBuilder();

                        connStrBud.Provider = "Microsoft.ACE.OLEDB.12.0";
                        connStrBud.DataSource = server;
                        
                        // Opens the file exclusively, so other processes can't open it while this
                        // connection is open.
                        connStrBud.Add("Mode", "Share Exclusive");

                        if (!string.IsNullOrEmpty(password))
                        {
                            connStrBud.Add("Jet OLEDB:Database Password", password);
                        }

                        conn = new OleDbConnection(connStrBud.ToString());
                    }
                    else
                    {
                        throw new FileNotFoundException("File not found.", server);
                    }
                break;

                default:
                    throw new Exception("(DBServiceManager.CreateConnection) unknow dbtype: " + dbType);
            }

            // Opening here hands callers a live connection, and open failures surface as
            // exceptions from this call.
            if (conn != null) conn.Open();

            return conn;
        }

        /// <summary>
        /// Returns true only when an ICMP echo gets a reply within PING_TIME seconds; empty input
        /// returns false without sending anything.
        /// </summary>
        public static bool Ping(string server)
        {
            if (string.IsNullOrEmpty(server)) return false;

            //将"\"和"/"都转为"\"。如果server字符串里有"\"，取第一个"\"前面的部分
            server = server.Trim();
            server = server.Replace('/', '\\');
            // Strips an instance name: 'db01/sql2008' becomes 'db01\sql2008' and then 'db01'. A
            // name starting with a separator (n == 0) is left whole.
            int n = server.IndexOf('\\');
            if (n>0) server = server.Substring(0, n);
            // "." and "(local)" are SQL Server's names for this machine.
            if (server == "." || server.Equals("(local)", StringComparison.OrdinalIgnoreCase)) server = "localhost";

            using (Ping ping = new Ping())
            {
                // A PING_TIME of 2 gives a 2000 ms timeout.
                PingReply reply = ping.Send(server, (int)PING_TIME * 1000); //s -> ms

                return (reply.Status == IPStatus.Success);
            }
        }

        /// <summary>
        /// 根据Server属性，检查Manager里是否有已经存在的对应DBService；如果不存在，则创建新的DBService对象并加入Manager；返回创建的DBService对象
        /// </summary>
        /// <param name="connCommand"></param>
        /// <returns></returns>
        public DBService AddByCommand(string connCommand)
        {
            // The expected form is 'type, server' followed by up to three ';'-separated fields,
            // where type is sqlserver, mysql or msaccess in any case, e.g. 'mysql, db01; shop;
            // root; pw1'.
            if (string.IsNullOrEmpty(connCommand)) throw new ArgumentNullException();

            // Built on first use and reused by later calls.
            if (_regexOfCommandConnection == null)
            {
                _regexOfCommandConnection = new Regex(
                    @"^\s*(?<dbType>((sqlserver)|(mysql)|(msaccess)))\s*,\s*(?<server>[\w\d-:@#%\\/. _]+)\s*(;\s*(?<initDb>[\w\d_]+)\s*)?(;\s*(?<user>[\w\d_]+)\s*)?(;\s*(?<password>[\w\d_~!@#$%^&*()\-+]+)\s*)?$",
                    RegexOptions.ExplicitCapture | RegexOptions.IgnoreCase);
            }

            Match match = _regexOfCommandConnection.Match(connCommand);
            if (!match.Success) throw new Exception("\"_use\"命令，语法不正确。");

            // With ExplicitCapture only named groups capture, and they are numbered in order of
            // appearance: 1 dbType, 2 server, 3 initDb, 4 user, 5 password.
            string typeString = match.Groups[1].Value.ToLower();
            string server = match.Groups[2].Value.ToLower();
            string user = match.Groups[3].Value.ToLower();
            string password = match.Groups[4].Value.ToLower();
            string initDb = match.Groups[5].Value;

            switch (typeString)
            {
                case "sqlserver":
                    return Add(DbTypes.SQLServer, server, password, initDb, user);
                case "mysql":
                    return Add(DbTypes.MySQL, server, password, initDb, user);
                case "msaccess":
                    // For msaccess, the text of group 3 (the first field after the path) goes into
                    // the password position of Add and becomes the Access database password; user
                    // and initDb are empty.
                    return Add(DbTypes.MSAccess, server, string.Empty, match.Groups[3].Value, string.Empty);
            }

            throw new Exception("未能识别的连接类型：" + typeString);
        }

        /// <summary>
        /// Handler for the '_use' command: reports success, or the exception text on failure, as an
        /// info message instead of letting the error escape.
        /// </summary>
        protected void TryAddByCommand(string connCommand)
        {
            try
            {
                AddByCommand(connCommand);
                MessageCenter.Instance.Invoke("global.infomessage", "创建连接成功。");
            }
            catch (Exception exp)
            {
                MessageCenter.Instance.Invoke("global.infomessage", "创建连接失败：" + exp.Message);
            }
        }


        private Regex _regexOfCommandConnection = null;

        /// <summary>
        /// 根据Server属性，检查Manager里是否有已经存在的对应DBService；如果不存在，则创建新的DBService对象并加入Manager；返回创建的DBService对象
        /// </summary>
        /// <param name="dbType"></param>
        /// <param name="server"></param>
        /// <param name="user"></param>
        /// <param name="password"></param>
        /// <param name="initDb"></param>
        /// <returns></returns>
        public DBService Add(DbTypes dbType, string server, string user, string password, string initDb)
        {
            // The connection is opened before the registry is consulted, so a repeated request
            // still creates a new service, which Add then disposes.
            DbConnection conn = CreateConnection(dbType, server, user, password, initDb);
            DBService service = Add(conn);

            return service;
        }

        /// <summary>
        /// Picks the service class from the runtime connection type; any other DbConnection yields
        /// null and is not registered.
        /// </summary>
        public DBService Add(DbConnection connection)
        {
            DBService service = null;

            if (connection is SqlConnection)
            {
                service = new DBServiceOfSQLServer((SqlConnection)connection);
            }
            else if (connection is MySqlConnection)
            {
                service = new DBServiceOfMySQL((MySqlConnection)connection);
            }
            else if (connection is OleDbConnection)
            {
                service = new DBServiceOfMSAccess((OleDbConnection)connection);
            }

            // Passing the local by ref lets Add replace it with the already registered service
            // when the Key is taken, so the caller receives the stored one.
            if (service != null) Add(ref service);

            return service;
        }

        /// <summary>
        /// The first registration for a Key wins: a new Key is stored and DBServiceAdded fires
        /// inside the lock, while a repeated Key disposes the incoming service and hands back the
        /// existing one through the ref parameter.
        /// </summary>
        protected void Add(ref DBService service)
        {
            if (service != null)
            {
                lock (_locker)
                {
                    if (!_dicServerToDBService.ContainsKey(service.Key))
                    {
                        _dicServerToDBService[service.Key] = service;
                        if (DBServiceAdded != null) DBServiceAdded(this, new DBServiceEventArgs(service));
                    }
                    else
                    {
                        service.Dispose();
                        service = _dicServerToDBService[service.Key];
                    }
                }
            }
        }

        /// <summary>
        /// Returns a copy of the current services, so callers can close or remove entries while
        /// walking it.
        /// </summary>
        public DBService[] GetAllDBService()
        {
            DBService[] tmp = new DBService[_dicServerToDBService.Count];
            _dicServerToDBService.Values.CopyTo(tmp, 0);
            return tmp;
        }

        /// <summary>
        /// A null or unregistered service is ignored. DBServiceClosed fires after the service is
        /// removed and disposed, so handlers receive a disposed object.
        /// </summary>
        public void Close(DBService service)
        {
            lock (_locker)
            {
                if (service != null && _dicServerToDBService.ContainsKey(service.Key))
                {
                    _dicServerToDBService.Remove(service.Key);
                    service.Dispose();
                    if (DBServiceClosed != null) DBServiceClosed(this, new DBServiceEventArgs(service));
                }
            }
        }

        /// <summary>
        /// Iterates a snapshot because Close removes entries, and changing a Dictionary while
        /// enumerating it throws.
        /// </summary>
        public void CloseAll()
        {
            if (_dicServerToDBService.Count > 0)
            {
                DBService[] services = GetAllDBService();
                foreach (DBService service in services)
                {
                    Close(service);
                }
            }
        }
	}

	/// <summary>
	/// Carries the service that an Added or Closed event refers to.
	/// </summary>
	public class DBServiceEventArgs : EventArgs
	{
		private DBService _dbService = null;
		public DBService Service
		{
			get { return _dbService; }
		}

		public DBServiceEventArgs(DBService service)
		{
			_dbService = service;
		}
	}

	/// <summary>
	/// Adds a message text to the service event data.
	/// </summary>
	public class DBServiceMessageEventArgs : DBServiceEventArgs
	{
		private string _message = string.Empty;
		public string Message
		{
			get { return _message; }
		}

		public DBServiceMessageEventArgs(DBService service, string message)
			:base(service)
		{
			_message = message;
		}
	}
}
