/*
 * Checks the Windows Forms studio's building blocks without its window. These are DatabaseEngine's
 * script splitting and lone-name preview, reached by reflection, and the ConnectionManager's
 * parsing and cache against MariaDB. It also checks the titles and cell texts of a result page.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Quavovan.CSharp.SQLStudio;
using Quavovan.CSharp.SQLStudio.Connection;
using Xunit;

namespace SQLStudio.Tests
{
    /// <summary>The rules the Windows Forms studio's jobs rest on.</summary>
    public class StudioRulesTests
    {
        /// <summary>
        /// Looked up by full name; if the type is renamed, this is null and every reflection call
        /// here throws.
        /// </summary>
        static readonly Type s_engine = typeof(SQLRunnerControl).Assembly.GetType("Quavovan.CSharp.SQLStudio.DatabaseOperation.DatabaseEngine");

        static string Preview(string sql)
        {
            // PreviewCommand takes its text by reference, so the rewritten SQL is read back from
            // args after Invoke.
            object[] args = { sql };
            s_engine.GetMethod("PreviewCommand", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, args);
            return (string)args[0];
        }

        [Fact]
        public void ScriptsSplitAtLineEndSemicolonsAndGoLines()
        {
            // Splits where a semicolon ends a line or a line holds only GO, and each part loses
            // its closing semicolon. The semicolon in 'a;b' and the one before select 3 sit
            // mid-line, so they do not split.
            List<string> cmds = (List<string>)s_engine.GetMethod("SplitSQLScript").Invoke(null, new object[] { "select 1;\r\nselect 2\r\nGO\r\n\r\nselect 'a;b'; select 3\nselect 4;", null });
            Assert.Equal(new[] { "select 1", "select 2", "select 'a;b'; select 3\nselect 4" }, cmds);
            // go must be the whole line: cargo and ago stay inside their commands, and a trailing
            // go leaves no empty part.
            Assert.Equal(new[] { "select name as cargo\nfrom items", "select 2 as ago" }, (List<string>)s_engine.GetMethod("SplitSQLScript").Invoke(null, new object[] { "select name as cargo\nfrom items\ngo\nselect 2 as ago\ngo\n", null }));
            Assert.Equal(new[] { "select 1", "select 2" }, (List<string>)s_engine.GetMethod("SplitSQLScript").Invoke(null, new object[] { "select 1;\r\nGO\r\nselect 2;\r\n  go\r\n", null }));
            Assert.Equal(new[] { "select 1", "select 2" }, (List<string>)s_engine.GetMethod("SplitSQLScript").Invoke(null, new object[] { "select 1;\rselect 2;\r", null }));
            Assert.Empty((List<string>)s_engine.GetMethod("SplitSQLScript").Invoke(null, new object[] { "", null }));
        }

        [Fact]
        public void ALoneNameBecomesASelect()
        {
            // A single bare word becomes a select of all rows, with its spaces kept; a dotted name
            // is left as it is.
            Assert.Equal("select * from Orders", Preview("Orders"));
            Assert.Equal("select * from #tmp ", Preview("#tmp "));
            Assert.Equal("dbo.Orders", Preview("dbo.Orders"));
        }

        [Fact]
        public void ConnectionTextsParseWithDefaultsAndAreCached()
        {
            ConnectionManager manager = new ConnectionManager();
            string key, message;
            // The key is trimmed, lower-cased and stripped of spaces.
            DbConnection first = manager.GetConnection(" MySQL, 127.0.0.1; demo; studio;studio_pw", out key, out message);
            Assert.Equal("mysql,127.0.0.1;demo;studio;studio_pw", key);
            Assert.True(first != null, message);
            Assert.Equal(ConnectionState.Open, first.State);
            Assert.Same(first, manager.GetConnection("MYSQL,127.0.0.1;demo;studio;studio_pw", out message));
            Assert.Equal(new[] { key }, manager.GetConnections());

            // A missing user and password default to root, so the key shows them and the login
            // error names root.
            Assert.Null(manager.GetConnection("mysql,127.0.0.1;demo", out key, out message));
            Assert.Equal("mysql,127.0.0.1;demo;root;root", key);
            Assert.Contains("root", message);
            Assert.Null(manager.GetConnection("oracle,host;db", out message));
            Assert.Equal("解析连接[oracle,host;db]失败！", message);
            Assert.Null(manager.GetConnection("", out message));
            Assert.Equal("未指定数据库连接", message);

            // Dispose closes every cached connection and empties the cache.
            manager.Dispose();
            Assert.Equal(ConnectionState.Closed, first.State);
            Assert.Empty(manager.GetConnections());
        }

        [Fact]
        public void ResultPagesAreTitledByRunNumberAndShowNullAndBytes()
        {
            DataTable table = new DataTable();
            table.Columns.Add("a", typeof(string));
            table.Columns.Add("b", typeof(byte[]));
            table.Rows.Add(DBNull.Value, new byte[] { 10, 255 });
            using (Form form = new Form())
            using (DummyOutputDataTable page = new DummyOutputDataTable())
            {
                page.TopLevel = false;
                form.Controls.Add(page);
                form.Show();
                // The run number splits into tens and units: 23 shows as 2-3, 20 as 2 and 5 as
                // 0-5, while 0 gives no number at all. The page text drops the command's line
                // break.
                page.SetOutput(23, "select\n1", table);
                Assert.Equal("输出2-3", page.TabText);
                Assert.Equal("1 records = select1", page.Text);
                DataGridView grid = Studio.All(page).OfType<DataGridView>().Single();
                Assert.Equal("NULL", grid.Rows[0].Cells[0].Value);
                // DBNull shows as NULL, and bytes show as lower-case hex with a 0x prefix, so 10
                // and 255 give 0x0aff.
                Assert.Equal("0x0aff", grid.Rows[0].Cells[1].Value);
                page.SetOutput(20, null, table);
                Assert.Equal("输出2", page.TabText);
                page.SetOutput(5, "", table);
                Assert.Equal("输出0-5", page.TabText);
                page.SetOutput(0, "", table);
                Assert.Equal("输出", page.TabText);
                page.Show();
                page.SetOutput(30, "update t", new DataTable());
                Assert.Equal("0 records = update t", page.Text);
                Assert.True(grid.Visible);
            }
        }
    }
}
