/*
 * A Windows Forms find-and-replace dialog that holds no text of its own: each action asks the host
 * for the content and a start index through OnAskFindContent, builds a Regex from the find box and
 * the options in FindAndRepalceConfig.Default, and reports results back through OnFindNext and
 * OnReplace. The last match handed out is remembered in m_nLastStart and m_nLastLength, so Find
 * Next can step past it and Replace can check that the host still has it. Start resets that memory
 * and shows the dialog, and a user close only hides it. The buttons run their actions through Run,
 * so an invalid pattern shows its message in the status line.
 */
using System;
using System.Drawing;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace Quavovan.CSharp.CommonUI
{
    /// <summary>
    /// 请求查找内容，宿主填写Content和StartIndex
    /// </summary>
    public delegate void dOnAskContent(object sender, AskFindContentEventArgs e);
    /// <summary>
    /// 找到下一个，宿主选中Start、Length
    /// </summary>
    public delegate void dOnFindNext(object sender, FindAndReplaceEventArgs e);
    /// <summary>
    /// 替换，宿主把Start、Length处的内容换成Text
    /// </summary>
    public delegate void dOnReplae(object sender, FindAndReplaceEventArgs e);

    /// <summary>
    /// Non-modal find and replace dialog. It searches the content its host gives through
    /// OnAskFindContent with the options in FindAndRepalceConfig.Default, and hands each match
    /// (OnFindNext) and each replacement (OnReplace) back to the host.
    /// </summary>
    public class FindAndReplaceDlg : Form
    {
        /// <summary>
        /// Every raise checks for null, so each event is optional; with no OnAskFindContent
        /// handler, every search runs on empty content.
        /// </summary>
        public event dOnAskContent OnAskFindContent = null;
        public event dOnFindNext OnFindNext = null;
        public event dOnReplae OnReplace = null;

        /// <summary>
        /// The match handed out last; a Find Next from its start moves on past it.
        /// </summary>
        private int m_nLastStart = -1;
        /// <summary>
        /// Length of that match; FindNext steps at least one character past it, so a zero-length
        /// match is not found again.
        /// </summary>
        private int m_nLastLength = 0;

        public FindAndReplaceDlg()
        {
            InitializeComponent();

            FindAndRepalceConfig config = FindAndRepalceConfig.Default;
            this.Opacity = config.FormOpacity;
            m_chkCase.Checked = config.CaseSensitivity;
            m_chkWholeWord.Checked = config.WholeWord;
            m_chkRegex.Checked = config.UseRegex;
            m_chkUp.Checked = config.UpDirection;
            // Each preset must contain the full-width colon, and the list shows only the caption
            // before it; list positions match StandardReplaceEx indices, which SelectedPreset
            // relies on.
            foreach (string preset in config.StandardReplaceEx)
                m_cBoxPresets.Items.Add(preset.Substring(0, preset.IndexOf('：')));
            FillHistory();
        }

        /// <summary>
        /// The dialog belongs to the owner's window and stays above it.
        /// </summary>
        public FindAndReplaceDlg(Control owner)
            : this()
        {
            // The `as` cast gives null for a control that is not a Form, and the dialog is then
            // left without an owner.
            this.Owner = owner as Form;
        }

        public void StartFind()
        {
            Start(false, null);
        }

        public void StartFind(string text)
        {
            Start(false, text);
        }

        public void StartReplace(string text)
        {
            Start(true, text);
        }

        public void SetLocation(int x, int y)
        {
            this.Location = new Point(x, y);
        }

        private void Start(bool bReplace, string text)
        {
            // In find mode the replace box, the presets and both replace buttons are hidden.
            m_labelReplace.Visible = m_cBoxReplace.Visible = bReplace;
            m_labelPresets.Visible = m_cBoxPresets.Visible = bReplace;
            m_btnReplace.Visible = m_btnReplaceAll.Visible = bReplace;
            this.Text = bReplace ? "替换" : "查找";
            if (!string.IsNullOrEmpty(text))
                m_cBoxFind.Text = text;
            m_labelStatus.Text = string.Empty;
            // Forgetting the last match means the first Find Next searches from the host's own
            // index and skips nothing.
            m_nLastStart = -1;

            if (!this.Visible)
                this.Show();
            this.Activate();
            m_cBoxFind.Focus();
        }

        /// <summary>
        /// Closing only hides the dialog, so its host can start it again.
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            base.OnFormClosing(e);
            // Only a user close is turned into a hide; other close reasons, such as the owner
            // closing, still close the dialog.
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                this.Hide();
            }
        }

        #region 查找与替换

        /// <summary>
        /// The search text as a regex: escaped unless UseRegex, between word boundaries when
        /// WholeWord, right to left when searching up.
        /// </summary>
        private Regex BuildRegex(bool bSearch)
        {
            FindAndRepalceConfig config = FindAndRepalceConfig.Default;
            string pattern = config.UseRegex ? m_cBoxFind.Text : Regex.Escape(m_cBoxFind.Text);
            if (config.WholeWord)
                pattern = @"\b(?:" + pattern + @")\b";
            RegexOptions options = config.CaseSensitivity ? RegexOptions.None : RegexOptions.IgnoreCase;
            // Right to left is used only for searching; Replace and ReplaceAll always match
            // forward, so a match can be tested at a fixed index.
            if (bSearch && config.UpDirection)
                options |= RegexOptions.RightToLeft;
            return new Regex(pattern, options);
        }

        private AskFindContentEventArgs AskContent()
        {
            AskFindContentEventArgs e = new AskFindContentEventArgs();
            if (OnAskFindContent != null)
                OnAskFindContent(this, e);
            // A null Content becomes empty, so the Length checks below never meet null.
            if (e.Content == null)
                e.Content = string.Empty;
            return e;
        }

        private string Replacement(Match match, Regex regex)
        {
            // In regex mode the replace text goes through StringEngine.Expand, which turns \n, \t
            // and \r into those characters and {name} into the text of group "name"; otherwise the
            // text is used as typed.
            return FindAndRepalceConfig.Default.UseRegex
                ? Quavovan.CSharp.StringEngine.Core.StringEngine.Expand(match, regex, m_cBoxReplace.Text)
                : m_cBoxReplace.Text;
        }

        /// <summary>
        /// Finds the next match from the host's start index, past the match found last, and
        /// hands it to the host; says so when none is left.
        /// </summary>
        private bool FindNext()
        {
            m_labelStatus.Text = string.Empty;
            if (string.IsNullOrEmpty(m_cBoxFind.Text))
            {
                m_labelStatus.Text = "请输入查找内容。";
                return false;
            }
            // The drop-down lists are rebuilt only when AddFindHistory returns true.
            if (FindAndRepalceConfig.Default.AddFindHistory(m_cBoxFind.Text))
                FillHistory();

            AskFindContentEventArgs ask = AskContent();
            // The host's index is clamped into 0..Length, because Regex.Match throws for a start
            // past the end: index 50 on 20 characters becomes 20.
            int nFrom = Math.Max(0, Math.Min(ask.StartIndex, ask.Content.Length));
            bool bUp = FindAndRepalceConfig.Default.UpDirection;
            // Searching down from the last match's start would find it again, so the search moves
            // past it: a match at 10 with length 3 moves the start to 13, and a zero-length match
            // at 10 moves it to 11.
            if (nFrom == m_nLastStart && !bUp)
                nFrom = Math.Min(ask.Content.Length, nFrom + Math.Max(1, m_nLastLength));

            // Right to left, the search takes the nearest match that ends at or before nFrom.
            Match match = BuildRegex(true).Match(ask.Content, nFrom);
            if (!match.Success)
            {
                // With -1 stored, the next call never equals a clamped index of zero or more, so
                // it skips nothing.
                m_nLastStart = -1;
                m_labelStatus.Text = "找不到更多的“" + m_cBoxFind.Text + "”。";
                return false;
            }

            m_nLastStart = match.Index;
            m_nLastLength = match.Length;
            FindAndReplaceEventArgs e = new FindAndReplaceEventArgs();
            e.Start = match.Index;
            e.Length = match.Length;
            if (OnFindNext != null)
                OnFindNext(this, e);
            return true;
        }

        /// <summary>
        /// Replaces the match found last when the host still has it selected, then finds the
        /// next one.
        /// </summary>
        private void Replace()
        {
            if (m_nLastStart >= 0 && !string.IsNullOrEmpty(m_cBoxFind.Text))
            {
                AskFindContentEventArgs ask = AskContent();
                Regex regex = BuildRegex(false);
                // The host's start must still equal the last match, and the check against Length
                // keeps Match from throwing when the content has shrunk.
                Match match = ask.StartIndex == m_nLastStart && m_nLastStart <= ask.Content.Length
                    ? regex.Match(ask.Content, m_nLastStart) : Match.Empty;
                // The match must start exactly there with the same length; otherwise the text has
                // changed and nothing is replaced.
                if (match.Success && match.Index == m_nLastStart && match.Length == m_nLastLength)
                {
                    FindAndRepalceConfig.Default.AddReplaceHistory(m_cBoxReplace.Text);
                    FindAndReplaceEventArgs e = new FindAndReplaceEventArgs();
                    e.Start = match.Index;
                    e.Length = match.Length;
                    e.Text = Replacement(match, regex);
                    if (OnReplace != null)
                        OnReplace(this, e);
                    FillHistory();
                    // Cleared so the following FindNext searches from the host's new position
                    // without stepping past it.
                    m_nLastStart = -1;
                }
            }
            // This runs in every case, so a click with no valid pending match acts as Find Next
            // and selects the match that the next click replaces.
            FindNext();
        }

        /// <summary>
        /// Replaces every match in one go. With a "clear" preset in use, only what the
        /// replacements produce is kept and the text between the matches is dropped.
        /// </summary>
        private void ReplaceAll()
        {
            m_labelStatus.Text = string.Empty;
            if (string.IsNullOrEmpty(m_cBoxFind.Text))
            {
                m_labelStatus.Text = "请输入查找内容。";
                return;
            }
            FindAndRepalceConfig.Default.AddFindHistory(m_cBoxFind.Text);
            FindAndRepalceConfig.Default.AddReplaceHistory(m_cBoxReplace.Text);
            FillHistory();

            string content = AskContent().Content;
            Regex regex = BuildRegex(false);
            // All matches are taken left to right, whatever the direction option.
            MatchCollection matches = regex.Matches(content);
            if (matches.Count == 0)
            {
                m_labelStatus.Text = "找不到“" + m_cBoxFind.Text + "”。";
                return;
            }

            string text;
            if (IsClearPresetInUse())
            {
                StringBuilder sb = new StringBuilder();
                foreach (Match match in matches)
                    sb.Append(Replacement(match, regex));
                text = sb.ToString();
            }
            else
            {
                // The evaluator expands each match on its own, so group references take that
                // match's values.
                text = regex.Replace(content, m => Replacement(m, regex));
            }

            FindAndReplaceEventArgs e = new FindAndReplaceEventArgs();
            // The host is told to replace its whole content, from 0 to its full length, with the
            // new text.
            e.Start = 0;
            e.Length = content.Length;
            e.Text = text;
            if (OnReplace != null)
                OnReplace(this, e);
            m_nLastStart = -1;
            // The count is the number of matches, including any whose replacement left the text
            // unchanged.
            m_labelStatus.Text = "已替换" + matches.Count + "处。";
        }

        /// <summary>
        /// A preset is "caption：clear~pattern~replacement"; it counts as in use while the find
        /// box still holds its pattern.
        /// </summary>
        private string[] SelectedPreset()
        {
            if (m_cBoxPresets.SelectedIndex < 0)
                return null;
            string preset = FindAndRepalceConfig.Default.StandardReplaceEx[m_cBoxPresets.SelectedIndex];
            // At most three parts are split off, so a replacement may itself contain '~':
            // "clear~a~b~c" gives "clear", "a" and "b~c".
            return preset.Substring(preset.IndexOf('：') + 1).Split(new char[] { '~' }, 3);
        }

        private bool IsClearPresetInUse()
        {
            string[] preset = SelectedPreset();
            // A clear preset stops counting once the user edits the find box away from its
            // pattern.
            return preset != null && preset[0] == "clear" && preset[1] == m_cBoxFind.Text;
        }

        private void FillHistory()
        {
            // The typed texts are saved and written back after the lists are refilled, so the
            // refill keeps them.
            string find = m_cBoxFind.Text, replace = m_cBoxReplace.Text;
            m_cBoxFind.Items.Clear();
            m_cBoxFind.Items.AddRange(FindAndRepalceConfig.Default.FindHistory.ToArray());
            m_cBoxReplace.Items.Clear();
            m_cBoxReplace.Items.AddRange(FindAndRepalceConfig.Default.ReplaceHistory.ToArray());
            m_cBoxFind.Text = find;
            m_cBoxReplace.Text = replace;
        }

        #endregion

        #region 控件事件

        private void m_cBoxPresets_SelectedIndexChanged(object sender, EventArgs e)
        {
            string[] preset = SelectedPreset();
            // Only a preset with all three parts is applied; it switches regex mode on, which
            // updates the config through the checkbox handler.
            if (preset != null && preset.Length == 3)
            {
                m_chkRegex.Checked = true;
                m_cBoxFind.Text = preset[1];
                m_cBoxReplace.Text = preset[2];
            }
        }

        private void m_chk_CheckedChanged(object sender, EventArgs e)
        {
            // All four boxes share this handler and each change writes all four, so after a user
            // toggle the config matches every box.
            FindAndRepalceConfig config = FindAndRepalceConfig.Default;
            config.CaseSensitivity = m_chkCase.Checked;
            config.WholeWord = m_chkWholeWord.Checked;
            config.UseRegex = m_chkRegex.Checked;
            config.UpDirection = m_chkUp.Checked;
        }

        private void m_btnFindNext_Click(object sender, EventArgs e)
        {
            // FindNext returns a bool, so it is wrapped in an anonymous method to fit
            // MethodInvoker.
            Run(delegate { FindNext(); });
        }

        private void m_btnReplace_Click(object sender, EventArgs e)
        {
            Run(Replace);
        }

        private void m_btnReplaceAll_Click(object sender, EventArgs e)
        {
            Run(ReplaceAll);
        }

        private void m_btnClose_Click(object sender, EventArgs e)
        {
            // Hides like a user close, so Start can show the same instance again.
            this.Hide();
        }

        /// <summary>
        /// A bad regular expression is shown in the status line.
        /// </summary>
        private void Run(MethodInvoker action)
        {
            try
            {
                action();
            }
            catch (ArgumentException ex)
            {
                m_labelStatus.Text = ex.Message;
            }
        }

        #endregion

        #region 窗体设计器生成的代码

        private Label m_labelFind;
        private ComboBox m_cBoxFind;
        private Label m_labelReplace;
        private ComboBox m_cBoxReplace;
        private Label m_labelPresets;
        private ComboBox m_cBoxPresets;
        private CheckBox m_chkCase;
        private CheckBox m_chkWholeWord;
        private CheckBox m_chkRegex;
        private CheckBox m_chkUp;
        private Button m_btnFindNext;
        private Button m_btnReplace;
        private Button m_btnReplaceAll;
        private Button m_btnClose;
        private Label m_labelStatus;

        /// <summary>
        /// AcceptButton makes Enter run Find Next, and CancelButton makes Esc click Close, which
        /// hides the dialog.
        /// </summary>
        private void InitializeComponent()
        {
            this.m_labelFind = new Label();
            this.m_cBoxFind = new ComboBox();
            this.m_labelReplace = new Label();
            this.m_cBoxReplace = new ComboBox();
            this.m_labelPresets = new Label();
            this.m_cBoxPresets = new ComboBox();
            this.m_chkCase = new CheckBox();
            this.m_chkWholeWord = new CheckBox();
            this.m_chkRegex = new CheckBox();
            this.m_chkUp = new CheckBox();
            this.m_btnFindNext = new Button();
            this.m_btnReplace = new Button();
            this.m_btnReplaceAll = new Button();
            this.m_btnClose = new Button();
            this.m_labelStatus = new Label();
            this.SuspendLayout();
            // 
            // labels and boxes
            // 
            this.m_labelFind.Location = new Point(12, 15);
            this.m_labelFind.Size = new Size(70, 20);
            this.m_labelFind.Text = "查找内容：";
            this.m_cBoxFind.Location = new Point(85, 12);
            this.m_cBoxFind.Name = "m_cBoxFind";
            this.m_cBoxFind.Size = new Size(230, 20);
            this.m_labelReplace.Location = new Point(12, 43);
            this.m_labelReplace.Size = new Size(70, 20);
            this.m_labelReplace.Text = "替换为：";
            this.m_cBoxReplace.Location = new Point(85, 40);
            this.m_cBoxReplace.Name = "m_cBoxReplace";
            this.m_cBoxReplace.Size = new Size(230, 20);
            this.m_labelPresets.Location = new Point(12, 71);
            this.m_labelPresets.Size = new Size(70, 20);
            this.m_labelPresets.Text = "预设替换：";
            this.m_cBoxPresets.DropDownStyle = ComboBoxStyle.DropDownList;
            this.m_cBoxPresets.Location = new Point(85, 68);
            this.m_cBoxPresets.Name = "m_cBoxPresets";
            this.m_cBoxPresets.Size = new Size(230, 20);
            this.m_cBoxPresets.SelectedIndexChanged += new EventHandler(this.m_cBoxPresets_SelectedIndexChanged);
            // 
            // options
            // 
            this.m_chkCase.Location = new Point(12, 98);
            this.m_chkCase.Name = "m_chkCase";
            this.m_chkCase.Size = new Size(150, 20);
            this.m_chkCase.Text = "区分大小写";
            this.m_chkCase.CheckedChanged += new EventHandler(this.m_chk_CheckedChanged);
            this.m_chkWholeWord.Location = new Point(165, 98);
            this.m_chkWholeWord.Name = "m_chkWholeWord";
            this.m_chkWholeWord.Size = new Size(150, 20);
            this.m_chkWholeWord.Text = "全字匹配";
            this.m_chkWholeWord.CheckedChanged += new EventHandler(this.m_chk_CheckedChanged);
            this.m_chkRegex.Location = new Point(12, 122);
            this.m_chkRegex.Name = "m_chkRegex";
            this.m_chkRegex.Size = new Size(150, 20);
            this.m_chkRegex.Text = "使用正则表达式";
            this.m_chkRegex.CheckedChanged += new EventHandler(this.m_chk_CheckedChanged);
            this.m_chkUp.Location = new Point(165, 122);
            this.m_chkUp.Name = "m_chkUp";
            this.m_chkUp.Size = new Size(150, 20);
            this.m_chkUp.Text = "向上查找";
            this.m_chkUp.CheckedChanged += new EventHandler(this.m_chk_CheckedChanged);
            // 
            // buttons
            // 
            this.m_btnFindNext.Location = new Point(325, 10);
            this.m_btnFindNext.Name = "m_btnFindNext";
            this.m_btnFindNext.Size = new Size(90, 24);
            this.m_btnFindNext.Text = "查找下一个(&F)";
            this.m_btnFindNext.Click += new EventHandler(this.m_btnFindNext_Click);
            this.m_btnReplace.Location = new Point(325, 38);
            this.m_btnReplace.Name = "m_btnReplace";
            this.m_btnReplace.Size = new Size(90, 24);
            this.m_btnReplace.Text = "替换(&R)";
            this.m_btnReplace.Click += new EventHandler(this.m_btnReplace_Click);
            this.m_btnReplaceAll.Location = new Point(325, 66);
            this.m_btnReplaceAll.Name = "m_btnReplaceAll";
            this.m_btnReplaceAll.Size = new Size(90, 24);
            this.m_btnReplaceAll.Text = "全部替换(&A)";
            this.m_btnReplaceAll.Click += new EventHandler(this.m_btnReplaceAll_Click);
            this.m_btnClose.Location = new Point(325, 118);
            this.m_btnClose.Name = "m_btnClose";
            this.m_btnClose.Size = new Size(90, 24);
            this.m_btnClose.Text = "关闭";
            this.m_btnClose.Click += new EventHandler(this.m_btnClose_Click);
            // 
            // m_labelStatus
            // 
            this.m_labelStatus.Location = new Point(12, 150);
            this.m_labelStatus.Name = "m_labelStatus";
            this.m_labelStatus.Size = new Size(403, 20);
            // 
            // FindAndReplaceDlg
            // 
            this.AcceptButton = this.m_btnFindNext;
            this.CancelButton = this.m_btnClose;
            this.ClientSize = new Size(427, 178);
            this.Controls.AddRange(new Control[] {
                this.m_labelFind, this.m_cBoxFind, this.m_labelReplace, this.m_cBoxReplace,
                this.m_labelPresets, this.m_cBoxPresets, this.m_chkCase, this.m_chkWholeWord,
                this.m_chkRegex, this.m_chkUp, this.m_btnFindNext, this.m_btnReplace,
                this.m_btnReplaceAll, this.m_btnClose, this.m_labelStatus });
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FindAndReplaceDlg";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "查找";
            this.ResumeLayout(false);
        }

        #endregion
    }
}
