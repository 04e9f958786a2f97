/*
 * Plain data holders for database objects: a name that never holds null, because the setter turns
 * null into an empty string, plus a system flag; the four subclasses add nothing and only
 * distinguish object kinds by type.
 */
namespace Quavovan.CSharp.SQLStudio.DatabaseOperation
{
    /// <summary>
    /// 数据库对象
    /// </summary>
    public class DbElement
    {
        /// <summary>
        /// 对象名称
        /// </summary>
        public string Name
        {
            get { return mName; }
            set { mName = value ?? string.Empty; }
        }
        string mName = string.Empty;

        /// <summary>
        /// 系统标志
        /// </summary>
        public bool SysFlag
        {
            get { return mSysFlag; }
            set { mSysFlag = value; }
        }
        bool mSysFlag = false;
    }

    public class DbTable : DbElement
    {

    }

    public class DbView : DbElement
    {

    }

    public class DbProc : DbElement
    {

    }

    public class DbFunction : DbElement
    {

    }
}
