/*
 * Runs SQL Server commands over one connection that is opened as soon as the runner is built and
 * released by Dispose. Each execute method creates a command on that connection, attaches any
 * parameters, runs it and then clears the parameters. Bulk copy streams rows from a reader on a
 * source connection into a table on this runner's connection. Destination column names are
 * resolved through a per-runner cache filled from syscolumns.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;

namespace Quavovan.CSharp.DBInterface.Connection
{
	public class CmdRunner : IDisposable
	{
		private int _sqlBulkCopySize = 10000;

		private string _connString = string.Empty;
		private SqlConnection _conn = null;
		/// <summary>
		/// Maps 'table.lowercasecolumn' to the column's real spelling; GetDbColumn fills it for
		/// every column of each table it looks up.
		/// </summary>
		private Dictionary<string, string> _columnToDbColumn = new Dictionary<string, string>();

		/// <summary>
		/// The connection opens immediately, so connection failures are thrown from the
		/// constructor; a null or empty string throws ArgumentNullException.
		/// </summary>
		public CmdRunner(string connectionString)
		{
			if (string.IsNullOrEmpty(connectionString))	throw new ArgumentNullException();

			_connString = connectionString;
			_conn = new SqlConnection(connectionString);

			_conn.Open();
		}

		public SqlConnection Connection { get { return _conn; } }

		public int SqlBulkCopySize
		{
			get { return _sqlBulkCopySize; }
			// Values of 1 or less fall back to 10000, e.g. 0 → 10000, while 500 stays 500.
			set { _sqlBulkCopySize = value > 1 ? value : 10000; }
		}

		public int ExcuteNoQuery(string sql)
		{
			return ExcuteNoQuery(sql, 0, null);
		}

		public int ExcuteNoQuery(string sql, params SqlParameter[] array)
		{
			return ExcuteNoQuery(sql, 0, array);
		}

		/// <summary>
		/// iTimeOut is in seconds and 0 waits without limit; the other overloads pass 0. Returns
		/// the affected row count reported by ExecuteNonQuery.
		/// </summary>
		public int ExcuteNoQuery(string sql, int iTimeOut, params SqlParameter[] array)
		{
			Debug.Assert(_conn != null && _conn.State == ConnectionState.Open);

			
			int r = 0;

			using (SqlCommand cmd = _conn.CreateCommand())
			{
				cmd.CommandText = sql;
				cmd.CommandTimeout = iTimeOut;

				if (array != null && array.Length > 0)
				{
					cmd.Parameters.AddRange(array);
				}

				r = cmd.ExecuteNonQuery();  

				// Detaching the parameters lets the same SqlParameter objects be added to another
				// command, since a parameter can belong to only one collection.
				cmd.Parameters.Clear();
			}
			
			
			return r;
		}

		public object ExecuteScalar(string sql)
		{
			return ExecuteScalar(sql, null);
		}

		/// <summary>
		/// Returns the first column of the first row, or null when the query yields no rows; no
		/// timeout is applied.
		/// </summary>
		public object ExecuteScalar(string sql, params SqlParameter[] array)
		{
			Debug.Assert(_conn != null && _conn.State == ConnectionState.Open);

			object r = null;

			using (SqlCommand cmd = _conn.CreateCommand())
			{
				cmd.CommandText = sql;
				cmd.CommandTimeout = 0;

				if (array != null && array.Length > 0)
				{
					cmd.Parameters.AddRange(array);
				}

				r = cmd.ExecuteScalar();
				cmd.Parameters.Clear();
			}

			return r;
		}

		public DataTable ExcuteDataTable(string sql)
		{
			return ExcuteDataTable(sql, null);
		}

		/// <summary>
		/// Loads the query's rows into a new DataTable through a data adapter, with no time limit.
		/// </summary>
		public DataTable ExcuteDataTable(string sql, params SqlParameter[] array)
		{
			Debug.Assert(_conn != null && _conn.State == ConnectionState.Open);
			
			DataTable dt = new DataTable();

			using (SqlCommand cmd = _conn.CreateCommand())
			{
				cmd.CommandText = sql;
				cmd.CommandTimeout = 0;

				if (array != null && array.Length > 0)
				{
					cmd.Parameters.AddRange(array);
				}
				
				using (SqlDataAdapter da = new SqlDataAdapter(cmd))
				{
					da.Fill(dt);
				}

				cmd.Parameters.Clear();
			}

			return dt;
		}

		/// <summary>
		/// Reads sourceSql on sourceConn and writes the rows into desTable on this runner's
		/// connection. desColumns lists destination columns in source column order, so 'ID, Name'
		/// maps source ordinal 0 to ID and 1 to Name, each resolved to the table's own spelling.
		/// </summary>
		public void ExcuteSqlBulkCopy(SqlConnection sourceConn, string sourceSql, string desTable, string desColumns)
		{
			if (string.IsNullOrEmpty(desTable)) throw new ArgumentNullException("desTable");
			if (string.IsNullOrEmpty(sourceSql)) throw new ArgumentNullException("sourceSql");
			if (string.IsNullOrEmpty(desColumns)) throw new ArgumentNullException("desColumns");

			using (SqlBulkCopy bcp = new SqlBulkCopy(_conn))
			{
				// Timeouts are in seconds: 1200 for the bulk write and 90000 for the source query.
				bcp.BulkCopyTimeout = 1200;
				bcp.BatchSize = SqlBulkCopySize;
				bcp.DestinationTableName = desTable;

				string[] dcs = desColumns.Split(',');
				for (int n = 0; n < dcs.Length; n++)
				{
					string dbDC = GetDbColumn(desTable, dcs[n].Trim());
					bcp.ColumnMappings.Add(n, dbDC);
				}

				using (SqlCommand cmd = sourceConn.CreateCommand())
				{
					cmd.CommandText = sourceSql;
					cmd.CommandTimeout = 90000;
					using (SqlDataReader dr = cmd.ExecuteReader())
					{
						bcp.WriteToServer(dr);
					}
				}
			}
		}

		/// <summary>
		/// A second runner on the same connection string supplies the source reader, so reading and
		/// bulk writing use separate connections; it is disposed when the copy ends.
		/// </summary>
		public void ExcuteSqlBulkCopy(string sourceSql, string desTable, string desColumns)
		{
			using (CmdRunner cr = new CmdRunner(_connString))
			{
				ExcuteSqlBulkCopy(cr.Connection, sourceSql, desTable, desColumns);
			}
		}

		/// <summary>
		/// Returns the table's real spelling of a column, matched ignoring case, and throws when no
		/// columns are listed for the table or the column is absent. For table 'dbo.Orders' and
		/// column 'orderid' the key is 'dbo.Orders.orderid'; on a miss the query returns 'OrderID',
		/// which is cached and returned. The table part of the key is not lowercased, so 'Orders'
		/// and 'orders' are cached separately.
		/// </summary>
		private string GetDbColumn(string tableName, string writeColumnName)
		{
			if (string.IsNullOrEmpty(tableName) || string.IsNullOrEmpty(writeColumnName))
			{
				throw new InvalidOperationException();
			}

			string key = tableName + "." + writeColumnName.ToLower();
			if (_columnToDbColumn.ContainsKey(key))	return _columnToDbColumn[key];

			/*
			 * 若表时数据库名.表名，需要在sql语句里添加".."服务器默认架构。如：
			 * select name from master..syscolumns where id=object_id('table')
			 * select name from master..syscolumns where id=object_id('大学.大.表')
			 */
			string dbName = string.Empty;
			
			// Only a name with at least two dots whose first dot is not at the start is treated as
			// having a database part.
			int n1 = tableName.IndexOf('.');
			if (n1 > 0 && n1 != tableName.LastIndexOf('.'))
			{
				// "sales.dbo.orders" gives dbName "[sales].." and object_id gets the whole name, so
				// it resolves in that database; "dbo.orders" has no database part. Any "]" in the
				// database name is doubled.
				dbName = "[" + tableName.Substring(0, n1).Trim('[', ']').Replace("]", "]]") + "]..";
			}

			//不使用"如果对象存在"语句。SQL SERVER 2000不支持，可能没有Information_Schema库/架构。
			string sql = string.Format("select name from {0}syscolumns where id=object_id(@tableName)", dbName);

			DataTable dt2 =  ExcuteDataTable(sql, new SqlParameter("@tableName", tableName));
			if (dt2.Rows.Count == 0) throw new Exception("不存在表'" + tableName + "'！");

			string dbColumnName = string.Empty;
			foreach (DataRow row in dt2.Rows)
			{
				string t = Convert.ToString(row[0]);
				_columnToDbColumn[tableName + "." + t.ToLower()] = t;

				if (dbColumnName.Length == 0 && t.Equals(writeColumnName, StringComparison.InvariantCultureIgnoreCase))
					dbColumnName = t;
			}

			if (dbColumnName.Length == 0) 
				throw new Exception("表'" + tableName + "'不存在列'" + writeColumnName + "'！");
			
			return dbColumnName;
		}

		#region IDisposable Implementation

		/// <summary>
		/// Setting _conn to null makes a second Dispose do nothing.
		/// </summary>
		public void Dispose()
		{
			if (_conn != null)
			{
				_conn.Dispose();
				_conn = null;
			}
		}

		#endregion
	}
}
