using System.Data.Common;
using System.Data.OleDb;
using Quavovan.CSharp.Common;
using Quavovan.CSharp.DBInterface.Elements;

namespace Quavovan.CSharp.DBInterface.Connection
{
}
