namespace Quavovan.WPF.SQLStudio
{
    #region namespaces

    using System;

    #endregion namespaces

    /// <summary>
    /// ProgressChanged事件的参数
    /// </summary>
    public class ProgressChangedEventArgs : EventArgs
    {
        /// <summary>
        /// 进度
        /// </summary>
        public int Progress { get; set; }

        /// <summary>
        /// 执行SQL脚本返回的结果
        /// </summary>
        public CSharp.DBInterface.Connection.CmdResult Result { get; set; }
    }
}
