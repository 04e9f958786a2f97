/*
 * Result records for running commands: each command's index, success, text and message, with a SQL
 * row count and data set or an affected connection key, plus a summary of the whole run.
 */
using System;
using System.Data;
using System.Data.SqlClient;


namespace Quavovan.CSharp.SQLStudio
{
	// 输出基本类
	internal class ResultOfCmd
	{
        public int Index = 0;
		public bool IsSeccess = false;
		public string Command = string.Empty;
		public string Message = string.Empty;
	}

	// SQL 输出
	internal class ResultOfSqlCmd : ResultOfCmd
	{
		public int InvolvedCount = 0;
		public DataSet DataSet = null;
	}

	// USE 命令输出
	internal class ResultOfCmd_Use : ResultOfCmd
	{
		public string ConnectionKey = string.Empty;	// 所影响的链接
	}

	internal class ResultOfRun
	{
		public int TotalCommand = 0;
		public int SeccessCount = 0;
		public double TotalTime = 0.0;

		public override string ToString()
		{
			// Failures are total minus successes; with a total of 5, 3 successes and a time of
			// 1.23456, the text shows 2 failures and 1.235 seconds.
			return string.Format( "(总计：{0}，成功：{1}，失败：{2}。用时：{3,1:0.###}秒。)",
				this.TotalCommand,
				this.SeccessCount,
				this.TotalCommand - this.SeccessCount,
				this.TotalTime );
		}
	}
}
