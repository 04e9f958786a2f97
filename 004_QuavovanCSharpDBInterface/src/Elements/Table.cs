/*
 * Element subtype whose type reports as eTable; all other behaviour comes from Element.
 */
using System.Data.SqlClient;
using Quavovan.CSharp.DBInterface.Connection;

namespace Quavovan.CSharp.DBInterface.Elements
{
	public class Table : Element
	{
		public override ElementTypes ElementType
		{
			get { return ElementTypes.eTable; }
		}

		public Table() : base() { }
	}
}
