/*
 * Database kinds CreateConnection can open: SQL Server, MySQL and Access files.
 */
using System.Data.Common;
using Quavovan.CSharp.Common;
using Quavovan.CSharp.DBInterface.Elements;

namespace Quavovan.CSharp.DBInterface.Connection
{
	public enum DbTypes
	{
		SQLServer,
		MySQL,
		MSAccess
	}
}
