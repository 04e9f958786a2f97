/*
 * Drives FindAndReplaceDlg and TypeConvertControl through their named child controls, as a user
 * would. Host stands in for an editor: it answers the dialog's request for text and start index,
 * records each found span and splices in each replacement, so the tests can assert on plain
 * fields. The shared FindAndRepalceConfig.Default history is checked after searches and replaces,
 * while the history rules themselves are tested on a fresh instance.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Quavovan.CSharp.CommonUI;
using Xunit;

namespace SQLStudio.Tests
{
    /// <summary>FindAndReplaceDlg and TypeConvertControl driven through their controls (Xvfb).</summary>
    public class CommonUITests
    {
        /// <summary>
        /// Searches all descendants, and Single makes the test fail when no control, or more than
        /// one, has the name.
        /// </summary>
        internal static T Find<T>(Control parent, string name) where T : Control
        {
            return (T)parent.Controls.Find(name, true).Single();
        }

        /// <summary>A host editor: its text and selection, wired to the dialog's events.</summary>
        class Host
        {
            public string Text;
            public int Start, Length;

            public FindAndReplaceDlg Open(string text, bool wholeWord = false, bool caseSensitive = false, bool regex = false)
            {
                Text = text;
                FindAndReplaceDlg dlg = new FindAndReplaceDlg();
                // The dialog reads the text and the current Start on each request, so a search
                // goes on from the last found or replaced position.
                dlg.OnAskFindContent += (s, e) => { e.Content = Text; e.StartIndex = Start; };
                dlg.OnFindNext += (s, e) => { Start = e.Start; Length = e.Length; };
                dlg.OnReplace += (s, e) =>
                {
                    // Splices e.Text over the found span and puts the caret right after it with
                    // nothing selected. For example, replacing 0..3 of "a=1; b=2;" with "1=a"
                    // leaves Start at 3.
                    Text = Text.Substring(0, e.Start) + e.Text + Text.Substring(e.Start + e.Length);
                    Start = e.Start + e.Text.Length;
                    Length = 0;
                };
                Find<CheckBox>(dlg, "m_chkWholeWord").Checked = wholeWord;
                Find<CheckBox>(dlg, "m_chkCase").Checked = caseSensitive;
                Find<CheckBox>(dlg, "m_chkRegex").Checked = regex;
                Find<CheckBox>(dlg, "m_chkUp").Checked = false;
                return dlg;
            }
        }

        static void Click(Form dlg, string button)
        {
            Find<Button>(dlg, button).PerformClick();
        }

        [Fact]
        public void FindNextWalksEveryMatchThenSaysNoneIsLeft()
        {
            Host host = new Host();
            using (FindAndReplaceDlg dlg = host.Open("ab xab ab"))
            {
                dlg.StartFind("ab");
                // Matches of "ab" in "ab xab ab" sit at 0, at 4 (inside "xab") and at 7. A fourth
                // click finds none and leaves the last span in place.
                Click(dlg, "m_btnFindNext");
                Assert.Equal(0, host.Start);
                Click(dlg, "m_btnFindNext");
                Assert.Equal(4, host.Start);
                Click(dlg, "m_btnFindNext");
                Assert.Equal(7, host.Start);
                Click(dlg, "m_btnFindNext");
                Assert.Equal(7, host.Start);
                Assert.Contains("找不到", Find<Label>(dlg, "m_labelStatus").Text);
                Assert.Equal("ab", FindAndRepalceConfig.Default.FindHistory[0]);
            }
        }

        [Fact]
        public void WholeWordAndCaseOptionsNarrowTheSearch()
        {
            Host host = new Host();
            using (FindAndReplaceDlg dlg = host.Open("xab Ab ab", wholeWord: true, caseSensitive: true))
            {
                dlg.StartFind("ab");
                Click(dlg, "m_btnFindNext");
                // Whole word rules out "xab" and case rules out "Ab", so the first hit is at 7.
                Assert.Equal(7, host.Start);
            }
        }

        [Fact]
        public void ReplaceTakesTheFoundMatchAndRegexGroupsByName()
        {
            Host host = new Host();
            using (FindAndReplaceDlg dlg = host.Open("a=1; b=2;", regex: true))
            {
                dlg.StartReplace(@"(?<k>\w)=(?<v>\d)");
                Find<ComboBox>(dlg, "m_cBoxReplace").Text = "{v}={k}";
                // The first click only finds "a=1" at 0 and changes nothing. The second replaces
                // it with "1=a" through the named groups and then lands on the next match, "b=2"
                // at 5.
                Click(dlg, "m_btnReplace");
                Assert.Equal("a=1; b=2;", host.Text);
                Click(dlg, "m_btnReplace");
                Assert.Equal("1=a; b=2;", host.Text);
                Assert.Equal(5, host.Start);
                Click(dlg, "m_btnReplaceAll");
                Assert.Equal("1=a; 2=b;", host.Text);
                Assert.Equal("{v}={k}", FindAndRepalceConfig.Default.ReplaceHistory[0]);
            }
        }

        [Fact]
        public void ReplaceAllWithAPresetKeepsOnlyWhatItProduces()
        {
            Host host = new Host();
            using (FindAndReplaceDlg dlg = host.Open("  a = b;\r\nprivate string m_strName = string.Empty;\r\n"))
            {
                dlg.StartReplace(null);
                ComboBox presets = Find<ComboBox>(dlg, "m_cBoxPresets");
                // With this preset the text ends up holding only the property built from
                // m_strName, and the "  a = b;" line is not kept.
                presets.SelectedIndex = presets.Items.IndexOf("字段定义转属性");
                Click(dlg, "m_btnReplaceAll");
                Assert.Equal("\r\npublic string Name\r\n{\r\n    get { return m_strName; }\r\n    set { m_strName = value; }\r\n}", host.Text);

                host.Text = "  a = b;";
                presets.SelectedIndex = presets.Items.IndexOf("赋值语句两边互换");
                // This preset swaps the two sides of the assignment.
                Click(dlg, "m_btnReplaceAll");
                Assert.Equal("  b = a;", host.Text);
            }
        }

        [Fact]
        public void HistoryKeepsTenDistinctEntriesNewestFirst()
        {
            FindAndRepalceConfig config = new FindAndRepalceConfig();
            // Empty text is refused and a repeat of the newest entry returns false. An older entry
            // added again moves to the front and returns true.
            Assert.False(config.AddFindHistory(""));
            Assert.True(config.AddFindHistory("a"));
            Assert.False(config.AddFindHistory("a"));
            config.AddFindHistory("b");
            Assert.True(config.AddFindHistory("a"));
            Assert.Equal(new[] { "a", "b" }, config.FindHistory);
            // Twelve entries leave ten, newest first, so r0 and r1 are dropped.
            for (int i = 0; i < 12; i++) config.AddReplaceHistory("r" + i);
            Assert.Equal(10, config.ReplaceHistory.Count);
            Assert.Equal("r11", config.ReplaceHistory[0]);
        }

        [Fact]
        public void TypeConvertControlConvertsEitherWayAndShowsErrors()
        {
            using (Form form = new Form())
            {
                TypeConvertControl control = new TypeConvertControl();
                form.Controls.Add(control);
                form.Show();
                // Sets the input, the format and the method, clicks convert and reads the output
                // box.
                Func<string, string, int, string> convert = (input, format, method) =>
                {
                    Find<TextBox>(control, "m_tBoxInput").Text = input;
                    Find<TextBox>(control, "m_tBoxFormat").Text = format;
                    Find<ComboBox>(control, "m_comboBoxType").SelectedIndex = method;
                    Find<Button>(control, "m_btnConvert").PerformClick();
                    return Find<TextBox>(control, "m_tBoxOutput").Text;
                };
                Assert.Equal(0, Find<ComboBox>(control, "m_comboBoxType").SelectedIndex);
                // Method 0 parses a number and formats it, and the expected value is built with
                // the current culture, as the input is. Method 1 puts the text into a composite
                // format, giving "[x]".
                Assert.Equal(2.5.ToString("0.00"), convert(2.5.ToString(), "0.00", 0));
                Assert.Equal("[x]", convert("x", "[{0}]", 1));
                // A failed parse shows the exception's message in the output box instead of
                // throwing.
                string expected = Assert.ThrowsAny<FormatException>(() => double.Parse("abc")).Message;
                Assert.Equal(expected, convert("abc", "0", 0));
            }
        }
    }
}
