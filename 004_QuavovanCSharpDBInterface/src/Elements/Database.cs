/*
 * A database element; SetAsCurrent makes its name the owning server's active database and does
 * nothing when there is no owner.
 */
using System.Data.SqlClient;
using Quavovan.CSharp.Common;
using Quavovan.CSharp.DBInterface.Connection;

namespace Quavovan.CSharp.DBInterface.Elements
{
	public class Database : Element
	{
		public override ElementTypes ElementType
		{
			get { return ElementTypes.eDatabase; }
		}

		public void SetAsCurrent()
		{
			if (OwnerDBServer != null) OwnerDBServer.ActiveDatabase = Name;
		}

		public Database() : base() { }
	}
}
