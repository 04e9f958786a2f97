/*
 * Holds the settings and shared lists for a find-and-replace feature, plus two event-argument
 * types that carry search data. The config stores flags, a form opacity, and lists of find
 * history, replace history, locations and preset expressions. AddFindHistory and AddReplaceHistory
 * keep their lists most-recent-first and capped at ten. Default lazily builds one shared instance
 * and seeds its preset replace list. AskFindContentEventArgs is filled in by the handler, while
 * FindAndReplaceEventArgs can only be filled in by code in this assembly.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Quavovan.CSharp.StringEngine;

namespace Quavovan.CSharp.CommonUI
{
    [Serializable]
    public class FindAndRepalceConfig
    {

        /// <summary>
        /// The setter stores any value without a range check, and the default is 0.9.
        /// </summary>
        public double FormOpacity
        {
            get { return m_dFormOpacity; }
            set { m_dFormOpacity = value; }
        }
        private double m_dFormOpacity = 0.9;

        /// <summary>
        /// 大小写敏感?
        /// </summary>
        public bool CaseSensitivity
        {
            get { return m_bCaseSensitivity; }
            set { m_bCaseSensitivity = value; }
        }
        private bool m_bCaseSensitivity = false;

        public bool WholeWord
        {
            get { return m_bWholeWord; }
            set { m_bWholeWord = value; }
        }
        private bool m_bWholeWord = false;

        public bool UpDirection
        {
            get { return m_bUpDirection; }
            set { m_bUpDirection = value; }
        }
        private bool m_bUpDirection = false;

        public bool UseRegex
        {
            get { return m_bUseRegex; }
            set { m_bUseRegex = value; }
        }
        private bool m_bUseRegex = false;

        /// <summary>
        /// 找过的内容
        /// </summary>
        public List<string> FindHistory
        {
            // There is only a getter, so callers change the list itself; AddFindHistory is the
            // path that enforces ordering and the size cap.
            get { return _findHistory; }
        }
        private List<string> _findHistory = new List<string>();

        /// <summary>
        /// 替换过的内容
        /// </summary>
        public List<string> ReplaceHistory
        {
            get { return _replaceHistory; }
        }
        private List<string> _replaceHistory = new List<string>();

        public List<string> FindLocations
        {
            get { return _findLocations; }
        }
        private List<string> _findLocations = new List<string>();

        public List<string> StandardFindEx
        {
            // Default does not seed this list; it starts empty.
            get { return _standardFindEx; }
        }
        private List<string> _standardFindEx = new List<string>();

        public List<string> StandardReplaceEx
        {
            get { return _standardReplaceEx; }
        }
        private List<string> _standardReplaceEx = new List<string>();

        /// <summary>
        /// 是否要显示地址信息
        /// </summary>
        public bool ShowFindLocation
        {
            get { return m_bShowFindLocation; }
            set { m_bShowFindLocation = value; }
        }
        bool m_bShowFindLocation = false;

        /// <summary>
        /// Returns false, with no change, for null or empty text or when the text is already first.
        /// Otherwise it moves or inserts the text at the front. For example, [a,b,c] plus "b"
        /// becomes [b,a,c] and returns true, and adding "b" again then returns false.
        /// </summary>
        public bool AddFindHistory(string txt)
        {
            if (string.IsNullOrEmpty(txt))
                return false;
            if (_findHistory.Count > 0 && _findHistory[0] == txt)
                return false;
            // Removing the earlier copy before inserting keeps the entries free of duplicates when
            // the list grows only through this method.
            if (_findHistory.Contains(txt))
                _findHistory.Remove(txt);
            _findHistory.Insert(0, txt);
            // Each call adds at most one item, so one trim brings an eleventh entry back down to
            // ten.
            if (_findHistory.Count > 10)
                _findHistory.RemoveAt(_findHistory.Count - 1);
            return true;
        }

        /// <summary>
        /// Applies the same rules as AddFindHistory to the replace list: it skips empty text or a
        /// repeat of the front entry, moves any existing copy to the front, and caps the list at
        /// ten.
        /// </summary>
        public bool AddReplaceHistory(string txt)
        {
            if (string.IsNullOrEmpty(txt))
                return false;
            if (_replaceHistory.Count > 0 && _replaceHistory[0] == txt)
                return false;
            if (_replaceHistory.Contains(txt))
                _replaceHistory.Remove(txt);
            _replaceHistory.Insert(0, txt);
            if (_replaceHistory.Count > 10)
                _replaceHistory.RemoveAt(_replaceHistory.Count - 1);
            return true;
        }

        /// <summary>
        /// Stays null until Default is first read. After that, every reader shares this one
        /// instance, so changes made through it last for the whole process.
        /// </summary>
        static FindAndRepalceConfig _default = null;
        public static FindAndRepalceConfig Default
        {
            get
            {
                // The preset entries are added only when the instance is created, so later reads
                // do not add them again.
                if (_default == null)
                {
                    _default = new FindAndRepalceConfig();
#region 字段定义转属性：“clear~\s*(public|private|protected|internal)?\s*(?<type>(\w|\.|\<|\>)+)\s+(?<feild>m?_?(str|s|i|n|dt|d|b|tBox|rect|pt|list)?(?<name>\w+))(\s*=\s*.+?)?\s*;\s*?((\r?\n)|$)~\r\npublic {type} {name}\r\n{\r\n    get { return {feild}; }\r\n    set { {feild} = value; }\r\n}”
                    // Each entry is a label, a full-width colon, then the expression. The region
                    // title above shows the same text unescaped.
                    _default.StandardReplaceEx.Add("字段定义转属性：" + "clear~\\s*(public|private|protected|internal)?\\s*(?<type>(\\w|\\.|\\<|\\>)+)\\s+(?<feild>m?_?(str|s|i|n|dt|d|b|tBox|rect|pt|list)?(?<name>\\w+))(\\s*=\\s*.+?)?\\s*;\\s*?((\\r?\\n)|$)~\\r\\npublic {type} {name}\\r\\n{\\r\\n    get { return {feild}; }\\r\\n    set { {feild} = value; }\\r\\n}");
#endregion
#region 赋值语句两边互换：clear~(?<p0>\s*)(?<p1>.+?)(?<p2>\s*)=(?<p3>\s*)(?<p4>.+?)(?<p5>\s*);~{p0}{p4}{p2}={p3}{p1}{p5};
                    // The groups p0 to p5 capture the spacing around each side. The replacement
                    // reorders them so that "a = b;" becomes "b = a;" with the spacing kept.
                    _default.StandardReplaceEx.Add("赋值语句两边互换：" + "clear~(?<p0>\\s*)(?<p1>.+?)(?<p2>\\s*)=(?<p3>\\s*)(?<p4>.+?)(?<p5>\\s*);~{p0}{p4}{p2}={p3}{p1}{p5};");
#endregion
                }
                return _default;
            }
        }

    }

    /// <summary>
    /// The handler fills in Content and StartIndex. If it does not, the defaults are an empty
    /// string and 0.
    /// </summary>
    public class AskFindContentEventArgs : EventArgs
    {
        /// <summary>
        /// 要查找的内容，由子程序填写
        /// </summary>
        public string Content
        {
            get { return m_sContent; }
            set { m_sContent = value; }
        }
        private string m_sContent = string.Empty;

        /// <summary>
        /// 从什么地方开始查找，由子程序填写
        /// </summary>
        public int StartIndex
        {
            get { return m_nStartIndex; }
            set { m_nStartIndex = value; }
        }
        private int m_nStartIndex = 0;
    }

    /// <summary>
    /// The setters are internal, so only code in this assembly sets Start, Length and Text; outside
    /// subscribers can only read them.
    /// </summary>
    public class FindAndReplaceEventArgs : EventArgs
    {
        public int Start
        {
            get { return _start; }
            internal set { _start = value; }
        }
        private int _start = 0;

        public int Length
        {
            get { return _length; }
            internal set { _length = value; }
        }
        private int _length = 0;

        public string Text
        {
            get { return _text; }
            internal set { _text = value; }
        }
        private string _text = string.Empty;

    }
}
