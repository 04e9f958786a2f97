/*
 * Bit flags for database element kinds. Leading zeros are plain decimal, so 08 is 8, and
 * eDbElement 30 = 2+4+8+16 leaves out eDatabase.
 */
using System;
using System.Data.Common;
using System.Data.SqlClient;
using System.Data.OleDb;
using Quavovan.CSharp.Common;
using Quavovan.CSharp.DBInterface.Connection;
using MySql.Data.MySqlClient;

namespace Quavovan.CSharp.DBInterface.Elements
{
	[Flags ]
	public enum ElementTypes
	{
		eUnkonw = 0,

		#region DB Element

		eDatabase = 01,
		eTable = 02,
		eView = 04,
		eProc = 08,
		eFunction = 16,

		eDbElement = 30, //所有表、视图、存储过程、函数

		#endregion

	}
}
