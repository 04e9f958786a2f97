namespace Quavovan.CSharp.SQLStudio
{
    #region 命名空间枚举等

    /// <summary>
    /// 查询连接事件类型
    /// </summary>
    public delegate void dQueryConnection(object sender, QueryConnectionEventArgs e);
    /// <summary>
    /// 查询连接名列表事件类型
    /// </summary>
    public delegate void dQueryConnectionNameList(object sender, QueryConnectionNameListEventArgs e);

    #endregion
}
