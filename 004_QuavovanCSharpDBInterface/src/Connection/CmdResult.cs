/*
 * Holds the outcome of one command: a DataSet for returned rows plus the command text, local time
 * stamp, success flag, message and affected count, which callers fill in through the setters.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Quavovan.CSharp.DBInterface.Elements;

namespace Quavovan.CSharp.DBInterface.Connection
{
	public class CmdResult
	{
		private DataSet _dataSet = null;

		public DataSet Data
		{
			get { return _dataSet; }
		}

		private DateTime _timeStamp;
		public DateTime TimeStamp
		{
			get { return _timeStamp; }
			set { _timeStamp = value; }
		}

		private string _command;
		public string Command
		{
			get { return _command; }
			set { _command = value; }
		}

		/// <summary>
		/// Null means no outcome has been recorded yet.
		/// </summary>
		private bool? _isSuccess = null;
		public bool? IsSeccess
		{
			get { return _isSuccess; }
			set { _isSuccess = value; }
		}

		private string _message;
		public string Message
		{
			get { return _message; }
			set { _message = value; }
		}

		/// <summary>
		/// Stays -1 until a caller assigns a count.
		/// </summary>
		private int _involvedCount = -1;
		public int InvolvedCount
		{
			get { return _involvedCount; }
			set { _involvedCount = value; }
		}

		public CmdResult()
		{
			_dataSet = new DataSet();
			// The invariant locale keeps sorting and string comparison in the DataSet independent
			// of the machine culture.
			_dataSet.Locale = System.Globalization.CultureInfo.InvariantCulture;

			TimeStamp = System.DateTime.Now;
			InvolvedCount = -1;
		}
	}
}
