/*
 * Feeds StringEngine.Format an input and a list of [pattern]=[replacement] rules, and checks the
 * result.
 */
using System;
using Quavovan.CSharp.StringEngine.Core;
using Xunit;

namespace SQLStudio.Tests
{
    public class StringEngineTests
    {
        static string Run(bool ignoreCase, string input, params string[] rules)
        {
            return new StringEngine().Format(input, rules, ignoreCase);
        }

        [Fact]
        public void RulesRunInOrderWithGroupsEscapesAndCase()
        {
            // Rules apply in list order: a becomes b and then c, while the reversed list rewrites
            // b before any b exists.
            Assert.Equal("c", Run(true, "a", "[a]=[b]", "[b]=[c]"));
            Assert.Equal("b", Run(true, "a", "[b]=[c]", "[a]=[b]"));
            // Named groups fill {r} and {l}, escapes become real characters, an unmatched group
            // gives empty text and an unknown name stays literal.
            Assert.Equal("y=x;\n\t\r|{other}", Run(false, "x = y", @"[(?<l>\w+)\s*=\s*(?<r>\w+)(?<none>!)?]=[{r}={l};\n\t\r|{none}{other}]"));
            Assert.Equal("SELECT", Run(false, "SELECT", "[select]=[x]"));
            Assert.Equal("x", Run(true, "SELECT", "[select]=[x]"));
        }

        [Fact]
        public void ProtectedTextComesBackUntouchedLastTakenFirst()
        {
            // Each [#] rule lifts its matches out of reach of later rules; the parenthesis rule
            // appears twice so the outer pair is taken after the inner one.
            string[] rules =
            {
                @"[#]=[(?<c>--.*?\n)]",
                @"[#]=[(?<p>\((.(?!\())*?\))]",
                @"[#]=[(?<p>\((.(?!\())*?\))]",
                @"[a]=[A]",
            };
            Assert.Equal("A -- a\nA (a (a) a) A", Run(true, "a -- a\na (a (a) a) a", rules));
        }

        [Fact]
        public void AnInvalidPatternThrowsTheRegexError()
        {
            Assert.Throws<ArgumentException>(() => Run(true, "a", "[(]=[b]"));
        }
    }
}
