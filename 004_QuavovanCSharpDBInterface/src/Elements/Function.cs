/*
 * Element subtype whose type reports as eFunction; all other behaviour comes from Element.
 */
using Quavovan.CSharp.Common;
using Quavovan.CSharp.DBInterface.Connection;

namespace Quavovan.CSharp.DBInterface.Elements
{
	public class Function : Element
	{
		public override ElementTypes ElementType
		{
			get { return ElementTypes.eFunction; }
		}

		public Function() : base() { }
	}
}
