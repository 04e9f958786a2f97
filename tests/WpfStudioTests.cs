/*
 * Exercises the WPF studio's CmdRunner directly: its static script splitter and, through
 * reflection on the non-public ExecuteCommand, the _use built-in against the shared
 * DBServiceManager on the hub thread.
 */
using System.Reflection;
using CmdResult = Quavovan.CSharp.DBInterface.Connection.CmdResult;
using DBServiceManager = Quavovan.CSharp.DBInterface.Connection.DBServiceManager;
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
            // Lines are trimmed at the start and end with Environment.NewLine, and comment and
            // blank lines are dropped. GO in either case splits, and two GO lines in a row leave
            // an empty part.
            Assert.Equal(
                new[] { "select 1" + nl + "from t" + nl, "", "select 2" + nl },
                CmdRunner.SplitSQLScript("select 1\r\n  from t\n-- note\n\nGO\ngo\r\nselect 2\n"));
            Assert.Equal(new[] { "_use mysql, h; db" + nl }, CmdRunner.SplitSQLScript("_use mysql, h; db"));
            Assert.Equal(new[] { "select 1" + nl }, CmdRunner.SplitSQLScript("select 1\r\n  \t\r\ngo\r\n   \r\n"));
            // Empty input gives null, not an empty array.
            Assert.Null(CmdRunner.SplitSQLScript(""));
        }

        [Fact]
        public void UseCommandsReportTheirOutcome()
        {
            HubThread.Run(() =>
            {
                MethodInfo execute = typeof(CmdRunner).GetMethod("ExecuteCommand", BindingFlags.Instance | BindingFlags.NonPublic);
                CmdResult result = (CmdResult)execute.Invoke(new CmdRunner(), new object[] { "_use" });
                Assert.False(result.IsSeccess);
                Assert.Equal("_use 命令要求指定连接字符串", result.Message);

                DBServiceManager m = DBServiceManager.Instance;
                m.CloseAll();
                // A good _use adds exactly one service to the manager.
                Assert.True(((CmdResult)execute.Invoke(new CmdRunner(), new object[] { "_use " + DBInterfaceTests.Use })).IsSeccess);
                Assert.Single(m.GetAllDBService());
                m.CloseAll();
            });
        }
    }
}
