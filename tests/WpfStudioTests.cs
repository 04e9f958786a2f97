using Quavovan.WPF.SQLStudio;
using Xunit;

namespace SQLStudio.Tests
{
    /// <summary>The WPF studio's script splitting, the part of its Execute job that runs without WPF.</summary>
    public class WpfStudioTests
    {
        [Fact]
        public void ScriptsSplitAtGoLinesDroppingCommentsAndBlankLines()
        {
            string nl = System.Environment.NewLine;
            Assert.Equal(
                new[] { "select 1" + nl + "from t" + nl, "", "select 2" + nl },
                CmdRunner.SplitSQLScript("select 1\r\n  from t\n-- note\n\nGO\ngo\r\nselect 2\n"));
            Assert.Equal(new[] { "_use mysql, h; db" + nl }, CmdRunner.SplitSQLScript("_use mysql, h; db"));
            Assert.Null(CmdRunner.SplitSQLScript(""));
        }
    }
}
