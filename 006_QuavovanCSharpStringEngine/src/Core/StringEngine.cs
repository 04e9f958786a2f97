using System.Collections.Generic;
using System.Text.RegularExpressions;
using Quavovan.CSharp.StringEngine.Schema;

namespace Quavovan.CSharp.StringEngine.Core
{
    /// <summary>
    /// Runs a rule list over a whole text, rule by rule in list order.
    /// </summary>
    public class StringEngine
    {
        private static readonly Regex s_regexGroupRef = new Regex(@"\{(?<name>\w+)\}");

        /// <summary>
        /// Formats input with the rules ("[pattern]=[replacement]", see Schema.Format); ignoreCase
        /// makes every pattern case-insensitive. Text taken by "#" rules is put back after the last
        /// rule, the last taken first, so a protection that holds an earlier one restores it too.
        /// </summary>
        public string Format(string input, IEnumerable<string> rules, bool ignoreCase)
        {
            if (string.IsNullOrEmpty(input))
                return input;

            Context context = new Context(new Schema.Format(rules, ignoreCase), input);
            string text = input;
            for (int i = 0; i < context.Format.Rules.Count; i++)
            {
                Schema.Format.Rule rule = context.Format.Rules[i];
                context.SetFormatStart(i);
                text = rule.IsProtection
                    ? rule.Pattern.Replace(text, m => Protect(m, rule.Pattern, context))
                    : rule.Pattern.Replace(text, m => Expand(m, rule.Pattern, rule.Replacement));
            }

            for (Frame frame = context.RemoveLast(); frame != null; frame = context.RemoveLast())
                text = text.Replace(frame.Key, frame.Text);
            return text;
        }

        /// <summary>
        /// The replacement for one match: the escapes \n, \t and \r become those characters, then
        /// "{name}" becomes what group "name" matched (empty when it took no part); braces that
        /// name no group stay as written.
        /// </summary>
        public static string Expand(Match match, Regex pattern, string replacement)
        {
            replacement = replacement.Replace("\\n", "\n").Replace("\\t", "\t").Replace("\\r", "\r");
            return s_regexGroupRef.Replace(replacement, g =>
            {
                string name = g.Groups["name"].Value;
                return pattern.GroupNumberFromName(name) < 0 ? g.Value : match.Groups[name].Value;
            });
        }

        /// <summary>
        /// Swaps the text of the pattern's first named group (the whole match when it has none)
        /// for a key that no later rule matches, and keeps the text in a frame.
        /// </summary>
        private static string Protect(Match match, Regex pattern, Context context)
        {
            Group group = match.Groups[0];
            foreach (string name in pattern.GetGroupNames())
            {
                int number;
                if (!int.TryParse(name, out number))
                {
                    group = match.Groups[name];
                    break;
                }
            }
            if (!group.Success)
                return match.Value;

            // The rule's index and the match's position make the key unique.
            Frame frame = new Frame("\u0002" + context.FormatStart + ":" + match.Index + "\u0003", group.Value);
            context.AddFrame(frame);
            return match.Value.Substring(0, group.Index - match.Index)
                + frame.Key
                + match.Value.Substring(group.Index - match.Index + group.Length);
        }
    }
}
