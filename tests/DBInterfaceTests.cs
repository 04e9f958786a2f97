/*
 * Drives the shared DBServiceManager singleton and MessageCenter against a live MariaDB, always
 * inside HubThread.Run so every call lands on the hub's own thread. Connection commands are texts
 * of the form kind, host; database; user; password. The manager matches them regardless of case
 * and spacing, so a text and its variants share one service. Tests that add services close them
 * again, because the singleton outlives each test and the later counts and GetAllDBService checks
 * assume it starts empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Quavovan.CSharp.Common;
using Quavovan.CSharp.DBInterface.Connection;
using Quavovan.CSharp.DBInterface.Elements;
using Xunit;

namespace SQLStudio.Tests
{
    /// <summary>Against the MariaDB that .ci/run starts (tests/demo.sql).</summary>
    public class DBInterfaceTests
    {
        /// <summary>
        /// WpfStudioTests reuses this text behind _use; the parser accepts the spaces after its
        /// commas and semicolons.
        /// </summary>
        public const string Use = "mysql, 127.0.0.1; demo; studio; studio_pw";

        public class InfoSink
        {
            public List<string> Messages = new List<string>();
            /// <summary>
            /// Although private, it is reached: UseCommandReportsThroughInfoMessage registers it on
            /// the hub by its name.
            /// </summary>
            void OnInfo(string m) { Messages.Add(m); }
        }

        [Fact]
        public void AddByCommandGivesAWorkingMySqlServiceKeptOncePerKey()
        {
            HubThread.Run(() =>
            {
                DBServiceManager m = DBServiceManager.Instance;
                // Emptied first so the added and closed counters count only this test's service.
                m.CloseAll();
                int added = 0, closed = 0;
                EventHandler<DBServiceEventArgs> onAdd = (s, e) => added++, onClose = (s, e) => closed++;
                m.DBServiceAdded += onAdd;
                m.DBServiceClosed += onClose;
                try
                {
                    DBService service = m.AddByCommand(Use);
                    Assert.IsType<DBServiceOfMySQL>(service);
                    // A differently cased text without spaces still hits the cached service, so
                    // Same passes and the added event fires only once.
                    Assert.Same(service, m.AddByCommand("MySQL,127.0.0.1;demo;studio;studio_pw"));
                    Assert.Equal(1, added);

                    CmdResult rows = service.TryExecute("select name from items order by id");
                    Assert.True(rows.IsSeccess);
                    Assert.Equal("apple", rows.Data.Tables[0].Rows[0][0]);
                    CmdResult insert = service.TryExecute("insert into items (name) values ('plum')");
                    Assert.Equal(1, insert.InvolvedCount);
                    CmdResult bad = service.TryExecute("select * from no_such_table");
                    Assert.False(bad.IsSeccess);
                    Assert.Contains("no_such_table", bad.Message);
                    // A text of only line breaks gives a result whose IsSeccess is null, meaning
                    // neither success nor failure.
                    Assert.Null(service.TryExecute("\r\n\r\n").IsSeccess);
                    // Switching to a missing database throws and leaves ActiveDatabase at demo.
                    Assert.ThrowsAny<Exception>(() => service.ActiveDatabase = "no_such_db");
                    Assert.Equal("demo", service.ActiveDatabase);

                    Database db = (Database)Element.CreateInstance(ElementTypes.eDatabase, service, null);
                    db.Name = "demo";
                    List<Element> tables = service.GetDBElements(db, ElementTypes.eTable);
                    Assert.False(tables.Single(t => t.Name == "items").IsSystemObject);
                    // System tables come back in the same eTable list, told apart only by
                    // IsSystemObject.
                    Assert.True(tables.First(t => t.Name.Equals("TABLES", StringComparison.OrdinalIgnoreCase)).IsSystemObject);
                    Element view = service.GetDBElements(db, ElementTypes.eView).Single(v => v.Name == "item_names");
                    Assert.Equal(ElementTypes.eView, view.ElementType);
                    Assert.False(view.IsSystemObject);

                    m.Close(service);
                    Assert.Equal(1, closed);
                    Assert.Empty(m.GetAllDBService());
                }
                finally
                {
                    // Unhooked in finally so the counting lambdas do not stay attached to the
                    // singleton when an assertion fails.
                    m.DBServiceAdded -= onAdd;
                    m.DBServiceClosed -= onClose;
                }
            });
        }

        [Fact]
        public void BadCommandsAndServersGiveTheirErrors()
        {
            HubThread.Run(() =>
            {
                DBServiceManager m = DBServiceManager.Instance;
                // An unknown database kind fails at parsing, with a syntax-error message, before
                // any server is tried.
                Assert.Contains("语法不正确", Assert.ThrowsAny<Exception>(() => m.AddByCommand("oracle, host")).Message);
                Assert.ThrowsAny<Exception>(() => m.AddByCommand("mysql, no-such-host.invalid; demo; studio; studio_pw"));
                Assert.Contains("studio", Assert.ThrowsAny<Exception>(() => m.AddByCommand("mysql, 127.0.0.1; demo; studio; wrong")).Message);
                Assert.True(DBServiceManager.Ping(@".\SQLEXPRESS"));
                Assert.True(DBServiceManager.Ping("(local)"));
            });
        }

        [Fact]
        public void PasswordsKeepTheirCaseAndMayHoldADash()
        {
            HubThread.Run(() =>
            {
                DBServiceManager m = DBServiceManager.Instance;
                // Only the exact-case password logs in, so the parser must neither lower-case it
                // nor split it at the dash.
                Assert.Contains("mixed", Assert.ThrowsAny<Exception>(() => m.AddByCommand("mysql, 127.0.0.1; demo; mixed; mixed-pw")).Message);
                Assert.IsType<DBServiceOfMySQL>(m.AddByCommand("mysql, 127.0.0.1; demo; mixed; Mixed-Pw"));
                m.CloseAll();
            });
        }

        [Fact]
        public void UseCommandReportsThroughInfoMessage()
        {
            HubThread.Run(() =>
            {
                DBServiceManager m = DBServiceManager.Instance;
                InfoSink sink = new InfoSink();
                MessageCenter.Instance.Register("global.infomessage", sink, "OnInfo");
                // The hub delivers one info message per invocation, so index 0 is the good
                // command's report and index 1 is the nonsense command's failure.
                MessageCenter.Instance.Invoke("global.command._use", Use);
                MessageCenter.Instance.Invoke("global.command._use", "nonsense");
                Assert.Equal("创建连接成功。", sink.Messages[0]);
                Assert.StartsWith("创建连接失败：", sink.Messages[1]);
                m.CloseAll();
            });
        }
    }
}
