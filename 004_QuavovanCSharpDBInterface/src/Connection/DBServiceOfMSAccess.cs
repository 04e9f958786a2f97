/*
 * Serves a Microsoft Access file over OLE DB and lists its objects from the provider's schema
 * tables instead of from SQL queries, bypassing the base listing path and its SQL hook. The
 * constructor subscribes to the connection's info messages and forwards them to the global message
 * center; Dispose removes that handler before the base disposes the connection. The key and the
 * data source are derived from the file path. Switching databases does nothing, because the file
 * holds a single database.
 */
using System;
using System.Collections.Generic;
using Quavovan.CSharp.DBInterface.Elements;
using System.Data.OleDb;
using System.Data;
using Quavovan.CSharp.Common;

namespace Quavovan.CSharp.DBInterface.Connection
{
    /// <summary>
    /// MSAccess 2000-2003
    /// </summary>
    public class DBServiceOfMSAccess : DBService
    {
        string _key = string.Empty;
        /// <summary>
        /// The same object as the base connection, kept under its OLE DB type so that schema calls
        /// and the InfoMessage event can be reached; it is set to null on Dispose.
        /// </summary>
        OleDbConnection _conn = null;
        /// <summary>
        /// 数据库服务器类型
        /// </summary>
        public override DbTypes DBType
        {
            get { return DbTypes.MSAccess; }
        }

        /// <summary>
        /// 服务器数据源
        /// </summary>
        public override string DataSource
        {
            get
            {
                // Only the file name is shown, so D:\db\shop.mdb gives shop.mdb.
                return System.IO.Path.GetFileName(_conn.DataSource);
            }
        }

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
        public DBServiceOfMSAccess(OleDbConnection conn)
            : base(conn)
        {
            _conn = conn;
            _conn.InfoMessage += new OleDbInfoMessageEventHandler(this._conn_InfoMessage);
            string dataSource = _conn.DataSource;
            // The key is the file name followed by the folder, both lowercased. For example,
            // D:\Db\Shop.mdb gives 'shop.mdb - d:\db\', so two services on the same file share a
            // key whatever the case of the path.
            _key = string.Format("{0} - {1}\\", System.IO.Path.GetFileName(dataSource).ToLower(), System.IO.Path.GetDirectoryName(dataSource).ToLower()); 
        }

        void _conn_InfoMessage(object sender, OleDbInfoMessageEventArgs e)
        {
            MessageCenter.Instance.Invoke("global.infomessage", new object[] { e.Message });
        }

        #region IDisposable 成员

        public override void Dispose()
        {
            // A new delegate over the same method and target compares equal, so this removes the
            // handler added in the constructor; base.Dispose then releases the connection itself.
            _conn.InfoMessage -= new OleDbInfoMessageEventHandler(_conn_InfoMessage);
            _conn = null;
            base.Dispose();

        }

        #endregion

        /// <summary>
        /// 获取指定的数据库元素
        /// </summary>
        /// <param name="ownerDatabase">给定的元素所属的数据库。获取的元素类型本身是数据库时可以为空否则不能为空。</param>
        /// <param name="eType">元素类型。</param>
        public override List<Element> GetDBElements(Database ownerDatabase, ElementTypes eType)
        {
            // 构造返回值
            List<Element> listResult = new List<Element>();

            // 数据库类
            Element ele = null;
            switch (eType)
            {
                // The file holds one database, so a single fixed element stands for it.
                case ElementTypes.eDatabase:
                    // 数据库类
                    ele = Element.CreateInstance(eType, this, ownerDatabase);
                    ele.IsSystemObject = false;
                    ele.Name = "ACCESS数据库";
                    listResult.Add(ele);
                    break;
                case ElementTypes.eTable:
                    // 表类型
                    DataTable tableTable = _conn.GetOleDbSchemaTable(OleDbSchemaGuid.Tables, null);
                    // DataTable.Select compares strings without regard to case by default, so this
                    // picks up rows typed TABLE and SYSTEM TABLE. Only the SYSTEM TABLE rows are
                    // marked as system objects.
                    DataRow[] arr = tableTable.Select("TABLE_TYPE like '%Table%'");
                    foreach (DataRow rw in arr)
                    {
                        // 数据库类
                        ele = Element.CreateInstance(eType, this, ownerDatabase);
                        ele.IsSystemObject = Convert.ToString(rw["TABLE_TYPE"]) == "SYSTEM TABLE";
                        ele.Name = Convert.ToString(rw["TABLE_NAME"]);
                        listResult.Add(ele);
                    }
                    break;
                case ElementTypes.eView:
                    // 视图类型
                    DataTable viewTable = _conn.GetOleDbSchemaTable(OleDbSchemaGuid.Tables, null);
                    // Rows whose TABLE_TYPE contains VIEW become views, and all of them are
                    // treated as user objects.
                    arr = viewTable.Select("TABLE_TYPE like '%View%'");
                    foreach (DataRow rw in arr)
                    {
                        // 数据库类
                        ele = Element.CreateInstance(eType, this, ownerDatabase);
                        ele.IsSystemObject = false;
                        ele.Name = Convert.ToString(rw["TABLE_NAME"]);
                        listResult.Add(ele);
                    }
                    break;
                case ElementTypes.eProc:
                    // 存储过程
                    DataTable procTable = _conn.GetOleDbSchemaTable(OleDbSchemaGuid.Procedures, null);
                    // Every row of the procedures schema becomes a procedure, with no filtering.
                    foreach (DataRow rw in procTable.Rows)
                    {
                        // 数据库类
                        ele = Element.CreateInstance(eType, this, ownerDatabase);
                        ele.IsSystemObject = false;
                        ele.Name = Convert.ToString(rw["PROCEDURE_NAME"]);
                        listResult.Add(ele);
                    }
                    break;
                // Functions and any other type give an empty list.
                default:
                    break;
            }
            return listResult;
        }

        /// <summary>
        /// 获取指定类型的BBElement列表，的SQL语句。（注：此处不需要实现，Access的查询用OleDb的静态方法来完成）
        /// </summary>
        protected override string GetElementListSQLOfDBType(ElementTypes eType)
        {
            // Only the base GetDBElements calls this, and this class overrides that method, so the
            // SQL hook is not reached from here.
            throw new NotSupportedException();
        }

        /// <summary>
        /// There is nothing to switch. Because this does not throw, the ActiveDatabase setter keeps
        /// the new cached name.
        /// </summary>
        protected override void ChangeDatabase(string db)
        {
            // ignore
        }
    }
}
