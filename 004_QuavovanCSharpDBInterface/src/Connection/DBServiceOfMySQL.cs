/*
 * Adapts an open MySQL connection to the DBService base. It relays errors and warnings raised on
 * the connection as info messages and identifies itself by a key built from the server and user.
 * It also supplies the information_schema queries for listing tables and views. Dispose detaches
 * the message handler before handing cleanup to the base.
 */
using System;
using System.Data.Common;
using System.Data.SqlClient;
using MySql;
using MySql.Data;
using MySql.Data.MySqlClient;
using Quavovan.CSharp.Common;
using Quavovan.CSharp.DBInterface.Elements;

namespace Quavovan.CSharp.DBInterface.Connection
{
    public class DBServiceOfMySQL : DBService
    {
        private string _key = string.Empty;
        private MySqlConnection _conn = null;


        public DBServiceOfMySQL(MySqlConnection conn)
            :base(conn)
        {
            _conn = conn;
            _conn.InfoMessage += new MySqlInfoMessageEventHandler(_conn_InfoMessage);
            MySqlConnectionStringBuilder connStrBud = new MySqlConnectionStringBuilder(_conn.ConnectionString);
            // Lowercasing makes the manager treat 'DB01' with 'Root' and 'db01' with 'root' as the
            // same service, e.g. key 'db01 - MySQL root'.
            _key = string.Format("{0} - MySQL {1}", connStrBud.Server.ToLower(), connStrBud.UserID.ToLower());
        }

        void _conn_InfoMessage(object sender, MySqlInfoMessageEventArgs args)
        {
            if (args != null && args.errors != null && args.errors.Length > 0)
            {
                foreach (MySqlError err in args.errors)
                {
                    MessageCenter.Instance.Invoke("global.infomessage", err.Message);
                }
            }
        }

        public override DbTypes DBType
        {
            get { return DbTypes.MySQL; }
        }

        public override string Key
        {
            get { return _key; }
        }

        /// <summary>
        /// Lists tables or views of the current database plus information_schema, with sysFlag 0
        /// for the current database and 1 otherwise; every other element type gets an empty string.
        /// </summary>
        protected override string GetElementListSQLOfDBType(ElementTypes eType)
        {
            string sql = string.Empty;

            switch (eType)
            {
                case ElementTypes.eTable:
                    sql = @"select table_name as name
        , case when table_schema=database() then 0 else 1 end as sysFlag
    from information_schema.tables
    where table_schema=database() or table_schema='information_schema'
    order by table_name";

                    break;

                case ElementTypes.eView:
                    sql = @"select table_name as name
        , case when table_schema=database() then 0 else 1 end as sysFlag
    from information_schema.views
    where table_schema=database() or table_schema='information_schema'
    order by table_name";                    
                    break;

                case ElementTypes.eProc:
                    break;

                case ElementTypes.eFunction:
                    break;

                // eDatabase | eTable is the combined flag value 3.
                case ElementTypes.eDatabase | ElementTypes.eTable:
                    break;
            }

            return sql;
        }

        public override void Dispose()
        {
            // The handler is removed before the reference is dropped, so the connection no longer
            // calls into this disposed service.
            _conn.InfoMessage -= _conn_InfoMessage;
            _conn = null;
            base.Dispose();
        }


    }
}
