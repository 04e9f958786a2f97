/*
 * Represents a view; it only reports eView as its element type.
 */
namespace Quavovan.CSharp.DBInterface.Elements
{
    /// <summary>
    /// 视图
    /// </summary>
    public class View : Element
    {
        public override ElementTypes ElementType
        {
            get { return ElementTypes.eView; }
        }
    }
}
