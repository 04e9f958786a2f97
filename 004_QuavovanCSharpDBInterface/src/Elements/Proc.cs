/*
 * Scripts a stored procedure by running sp_helptext through the owning service's TryExecute and
 * wrapping the text in a drop-and-create script that can be rerun. Without a service or an owner
 * database it returns an empty string. On failure it returns a comment line carrying the error
 * message instead of throwing.
 */
using System;
using System.Text;

using Quavovan.CSharp.DBInterface.Connection;

namespace Quavovan.CSharp.DBInterface.Elements
{
    /// <summary>
    /// 存储过程
    /// </summary>
    public class Proc : Element
    {
        public override ElementTypes ElementType
        {
            get { return ElementTypes.eProc; }
        }

        public override string GetDefinetionScript()
        {
            if (this.OwnerDBServer == null || this.OwnerDatabase == null)
                return string.Empty;

            // 设置当前数据库
            OwnerDatabase.SetAsCurrent();
            StringBuilder scriptBuilder = new StringBuilder();

            // Single quotes in the name are doubled for the N'...' literal, so O'Neil becomes
            // N'O''Neil'. TryExecute turns any error into a failed result rather than an
            // exception.
            CmdResult result = OwnerDBServer.TryExecute("sp_helptext N'" + (this.Name ?? string.Empty).Replace("'", "''") + "'");
            if (result.IsSeccess.HasValue
                && result.IsSeccess.Value)
            {
                // The drop guard runs before the body so the script can be rerun; each batch ends
                // with go. The name is bracketed, and quoted again inside the object_id literal.
                string quotedName = "[" + (this.Name ?? string.Empty).Replace("]", "]]") + "]";
                scriptBuilder.AppendFormat("\r\nif exists (select 1\r\n"
                    + "          from sysobjects\r\n"
                    + "          where  id = object_id(N'{0}')\r\n"
                    + "          and type in ('P','PC'))\r\n"
                    + "   drop procedure {1}\r\ngo", quotedName.Replace("'", "''"), quotedName);
                scriptBuilder.AppendLine();
                // 合成脚本
                System.Data.DataTable table = result.Data.Tables[0];
                // The first table holds the definition rows in order; they are appended with
                // nothing between them, and a go line ends the batch.
                foreach (System.Data.DataRow rw in table.Rows)
                    scriptBuilder.Append(rw[0]);
                scriptBuilder.AppendLine();
                scriptBuilder.AppendLine("go");
            }
            else
            {
                scriptBuilder.Append("-- 获取" + this.Name + "的脚本失败，信息：");
                scriptBuilder.AppendLine(result.Message);
            }

            return scriptBuilder.ToString();
        }
    }
}
