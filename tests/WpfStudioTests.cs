using CmdResult = Quavovan.CSharp.DBInterface.Connection.CmdResult;
using Quavovan.WPF.SQLStudio;
using Xunit;

namespace SQLStudio.Tests
{
    /// <summary>The parts of the WPF studio's Execute job that run without WPF: script splitting, built-in commands.</summary>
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

        [Fact]
        public void ABareUseFailsWithItsMessage()
        {
            CmdResult result = (CmdResult)typeof(CmdRunner).GetMethod("ExecuteCommand", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(new CmdRunner(), new object[] { "_use" });
            Assert.False(result.IsSeccess);
            Assert.Equal("_use 命令要求指定连接字符串", result.Message);
        }
    }
}
