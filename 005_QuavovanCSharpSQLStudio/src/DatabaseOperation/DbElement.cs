namespace Quavovan.CSharp.SQLStudio.DatabaseOperation
{
    /// <summary>
    /// Holds a database object's name and a flag that marks it as a system object.
    /// </summary>
    public class DbElement
    {
        public string Name
        {
            get { return m_strName; }
            set { m_strName = value; }
        }
        public bool SysFlag
        {
            get { return m_bSysFlag; }
            set { m_bSysFlag = value; }
        }

        private bool m_bSysFlag = false;
        private string m_strName = string.Empty;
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
