/*
 * Holds the state of one pass of a format over a source string: the format, the source text, a
 * settable start index and a stack of frames. The stack is a list whose end is its top: AddFrame
 * pushes, RemoveLast pops and CurrentFrame peeks. Both reads return null on an empty stack instead
 * of throwing.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Quavovan.CSharp.StringEngine.Schema;

namespace Quavovan.CSharp.StringEngine
{
    public class Context
    {
        private int m_nFormatStart = 0;

        private string m_strSource = String.Empty;
        private Format m_format = null;

        /// <summary>
        /// Format must be non-null, checked only in debug builds; source is stored as given, so a
        /// null source replaces the empty-string default.
        /// </summary>
        internal Context(Format format, string source)
        {
            Debug.Assert(format != null);
            m_format = format;
            m_strSource = source;
            m_frameStack = new List<Frame>();
        }

        /// <summary>
        /// Only internal code can move the start index; outside callers read it through
        /// FormatStart.
        /// </summary>
        internal void SetFormatStart(int nIndex)
        {
            m_nFormatStart = nIndex;
        }

        
        public int FormatStart
        {
            get
            {
                return m_nFormatStart;
            }
        }

        public string Source
        {
            get
            {
                return m_strSource;
            }
        }

        public Format Format
        {
            get
            {
                return m_format;
            }
        }

        #region 栈帧管理
        private List<Frame> m_frameStack = null;
        public Frame CurrentFrame
        {
            get
            {
                if (m_frameStack.Count > 0)
                {
                    return m_frameStack[m_frameStack.Count - 1];
                }
                else
                {
                    return null;
                }
            }
        }
        public void AddFrame(Frame frame)
        {
            // A null frame, or one already anywhere in the stack by equality, is silently ignored,
            // so one frame is never stacked twice.
            if (frame != null && !FrameStack.Contains(frame))
                FrameStack.Add(frame);
        }

        public Frame RemoveLast()
        {
            Frame last = null;
            if (FrameStack.Count > 0)
            {
                last = FrameStack[FrameStack.Count - 1];
                FrameStack.RemoveAt(FrameStack.Count - 1);
            }
            return last;
        }
        protected List<Frame> FrameStack
        {
            get
            {
                return m_frameStack;
            }
        }
        #endregion
    }
}
