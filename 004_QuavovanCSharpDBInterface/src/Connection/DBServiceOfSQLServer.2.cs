using System.Data.Common;
using System.Data.SqlClient;
using Quavovan.CSharp.DBInterface.Elements;

namespace Quavovan.CSharp.DBInterface.Connection
{
}
