/*
 * Tests MessageCenter's key matching and its handling of a throwing handler, run inside
 * HubThread.Run.
 */
using System.Collections.Generic;
using Quavovan.CSharp.Common;
using Xunit;

namespace SQLStudio.Tests
{
    public class CommonTests
    {
        public class Listener
        {
            public List<string> Got = new List<string>();
            void Throws(string a, int b) { throw new System.InvalidOperationException(); }
            void Takes(string a, int b) { Got.Add(a + b); }
        }

        [Fact]
        public void HandlerGetsInvokeArgumentsWhateverTheCaseAndAThrowingOneDoesNotStopTheNext()
        {
            HubThread.Run(() =>
            {
                Listener l = new Listener();
                MessageCenter.Instance.Register("Test.Hub.Key", l, "Throws");
                MessageCenter.Instance.Register("test.hub.KEY", l, "Takes");
                // Both keys differ from this one only in case, so both handlers are reached.
                // Throws throws, yet Takes still records "x" + 7 as "x7".
                MessageCenter.Instance.Invoke("TEST.HUB.key", "x", 7);
                Assert.Equal(new[] { "x7" }, l.Got);
            });
        }
    }
}
