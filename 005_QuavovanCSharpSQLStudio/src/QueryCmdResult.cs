/*
 * Namespace-level event argument types with the same members as those nested in ConnectionManager;
 * a handler can return a list of connection names, or, for a requested connection name, a
 * connection together with an error message and a success flag.
 */
using System;

namespace Quavovan.CSharp.SQLStudio
{
   #region Event

    /// <summary>
    /// The list is created with the object and has no setter, so handlers add to it rather than
    /// replace it.
    /// </summary>
    public class QueryConnectionNameListEventArgs : EventArgs
    {
        public System.Collections.Generic.List<string> ConnStringList { get { return m_listConns; } }
        private System.Collections.Generic.List<string> m_listConns = new System.Collections.Generic.List<string>();
    }

    public class QueryConnectionEventArgs : EventArgs
    {
        public System.Data.Common.DbConnection DbConnection
        {
            get { return this.conn; }
            set { this.conn = value; }
        }

        public string ConnName
        {
            get { return this.m_connName; }
            set { this.m_connName = value; }
        }

        public bool IsSucceed
        {
            get { return this.m_bIsSucceed; }
            set { this.m_bIsSucceed = value; }
        }

        public string ErrorMsg
        {
            get { return this.m_errorMsg; }
            set { this.m_errorMsg = value; }
        }
        private bool m_bIsSucceed = false;
        private string m_errorMsg = string.Empty;
        private string m_connName = string.Empty;
        private System.Data.Common.DbConnection conn = null;
    }

    #endregion Event
}
