using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Quavovan.CSharp.StringEngine.Schema
{
    /// <summary>
    /// A parsed rule list. Each rule is "[pattern]=[replacement]": a .NET regular expression and
    /// its replacement, where "{name}" stands for the group "name" and \n, \t, \r for those
    /// characters. A rule whose pattern is "#" protects what the named group of its replacement
    /// pattern matches.
    /// </summary>
    public class Format
    {
        internal class Rule
        {
            public Regex Pattern;
            public string Replacement;
            public bool IsProtection;
        }

        private List<Rule> m_listRules = new List<Rule>();

        internal List<Rule> Rules
        {
            get { return m_listRules; }
        }

        /// <summary>
        /// An invalid pattern throws the regex's own ArgumentException; a rule without "]=[" is
        /// a FormatException.
        /// </summary>
        public Format(IEnumerable<string> rules, bool ignoreCase)
        {
            RegexOptions options = ignoreCase ? RegexOptions.IgnoreCase : RegexOptions.None;
            foreach (string text in rules)
            {
                int n = text.IndexOf("]=[");
                if (!text.StartsWith("[") || !text.EndsWith("]") || n < 0)
                    throw new FormatException("规则格式应为[pattern]=[replacement]：" + text);

                string pattern = text.Substring(1, n - 1);
                string replacement = text.Substring(n + 3, text.Length - n - 4);
                Rule rule = new Rule();
                rule.IsProtection = pattern == "#";
                rule.Pattern = new Regex(rule.IsProtection ? replacement : pattern, options);
                rule.Replacement = replacement;
                m_listRules.Add(rule);
            }
        }
    }
}
