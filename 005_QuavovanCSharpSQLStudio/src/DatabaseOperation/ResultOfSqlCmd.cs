/*
 * Holds the outcome of one executed statement: a success flag, a message, an affected-row count
 * and any returned tables. The defaults are false, an empty string, zero and null.
 */
using System.Data;
using System.Runtime.InteropServices;

namespace Quavovan.CSharp.SQLStudio.DatabaseOperation
{
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    internal class ResultOfSqlCmd
    {
        #region 属性：IsSeccess

        /// <summary>
        /// 获取/设置执行成功标志
        /// </summary>
        public bool IsSeccess
        {
            get { return mIsSeccess; }
            set { mIsSeccess = value; }
        }
        bool mIsSeccess = false;

        #endregion

        #region 属性：Message

        /// <summary>
        /// 获取/设置消息
        /// </summary>
        public string Message
        {
            get { return mMessage; }
            // Null is stored as an empty string, so readers never get null from Message.
            set { mMessage = value ?? string.Empty; }
        }
        string mMessage = string.Empty;

        #endregion

        #region 属性：InvolvedCount

        /// <summary>
        /// 获取/设置影响行数
        /// </summary>
        public long InvolvedCount
        {
            get { return mInvolvedCount; }
            set { mInvolvedCount = value; }
        }
        long mInvolvedCount = 0;

        #endregion

        #region 属性：DataSet

        /// <summary>
        /// 获取/设置数据集合
        /// </summary>
        public DataSet DataSet
        {
            get { return mDataSet; }
            set { mDataSet = value; }
        }
        /// <summary>
        /// Stays null until a statement returns at least one result set.
        /// </summary>
        DataSet mDataSet = null;

        #endregion
    }
}
