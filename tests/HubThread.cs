using System;
using System.Collections.Concurrent;
using System.Threading;
using Quavovan.CSharp.Common;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace SQLStudio.Tests
{
    /// <summary>
    /// Runs test code on the one thread that first read MessageCenter.Instance: under Mono the
    /// hub cannot marshal a call from another thread (Dispatcher.Invoke is not implemented there).
    /// </summary>
    public static class HubThread
    {
        static readonly BlockingCollection<Action> s_work = new BlockingCollection<Action>();

        static HubThread()
        {
            Thread t = new Thread(() =>
            {
                MessageCenter hub = MessageCenter.Instance;
                foreach (Action a in s_work.GetConsumingEnumerable()) a();
            });
            t.IsBackground = true;
            t.Start();
        }

        public static void Run(Action action)
        {
            Exception error = null;
            using (ManualResetEventSlim done = new ManualResetEventSlim())
            {
                s_work.Add(() => { try { action(); } catch (Exception ex) { error = ex; } finally { done.Set(); } });
                done.Wait();
            }
            if (error != null) System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(error).Throw();
        }
    }
}
