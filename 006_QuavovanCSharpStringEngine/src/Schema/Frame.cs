namespace Quavovan.CSharp.StringEngine.Schema
{
    /// <summary>
    /// One protected piece: the text a "#" rule took out of reach of the later rules, and the
    /// key that stands in its place until the format puts it back.
    /// </summary>
    public class Frame
    {
        internal Frame(string key, string text)
        {
            m_strKey = key;
            m_strText = text;
        }

        public string Key
        {
            get { return m_strKey; }
        }
        private string m_strKey;

        public string Text
        {
            get { return m_strText; }
        }
        private string m_strText;
    }
}
