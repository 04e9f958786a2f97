/*
 * Event arguments carrying a single DBService, which both raiser and handlers can set.
 */
namespace Quavovan.WPF.SQLStudio
{
    #region namespaces

    using System;

    #endregion namespaces

    /// <summary>
    /// 连接DBServiceNeed更改事件的参数
    /// </summary>
    public class DBServiceNeedArgs : EventArgs
    {
        public CSharp.DBInterface.Connection.DBService Service { get; set; }
    }
}
