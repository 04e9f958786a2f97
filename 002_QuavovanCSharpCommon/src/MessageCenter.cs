/*
 * Routes string-keyed messages to methods that were registered by name on target objects, and
 * calls them through reflection. Register finds the method on the target's runtime type and adds a
 * handler to a list stored under the lowercased key. Invoke and InvokeAnsync pass a key and its
 * arguments to InvokeCore, first moving the call onto the owning dispatcher thread when they are
 * called from another thread. InvokeCore looks up the lowercased key and calls that key's handlers
 * in registration order. The single shared instance holds the key-to-handler table for the whole
 * process.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Threading;

namespace Quavovan.CSharp.Common
{
    /// <summary>
    /// 消息转发代理
    /// </summary>
    /// <param name="message"></param>
    /// <param name="args"></param>
    public delegate void dMessageInvoker(string message, params object[] args);

    /// <summary>
    /// Inheriting DispatcherObject ties the instance to the dispatcher of the thread that
    /// constructs it, which is the thread that first reads Instance; CheckAccess and Dispatcher
    /// below refer to that thread.
    /// </summary>
    public class MessageCenter : DispatcherObject
    {
        #region 一个线程安全的单例

        private static object _locker = new object();
        private static MessageCenter _instance = null;

        public static MessageCenter Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_locker)
                    {
                        // Checked again inside the lock because another thread may have created
                        // the instance while this one waited.
                        if (_instance == null)
                        {
                            _instance = new MessageCenter();
                        }
                    }
                }

                return _instance;
            }
        }


        #endregion

        #region 私有属性和私有方法

        /// <summary>
        /// 消息与消息处理器的对应关系
        /// </summary>
        private Dictionary<string, List<Handler>> _dicMsgToHandler = null;

        /// <summary>
        /// 单例模式的构造方法
        /// </summary>
        private MessageCenter()
        {
            _dicMsgToHandler = new Dictionary<string, List<Handler>>();
        }

        /// <summary>
        /// 一个消息处理器的定义
        /// 其包含关键字，处理方法绑定到的对象，以及处理方法对象
        /// </summary>
        private class Handler
        {
            /// <summary>
            /// 通道关键字
            /// </summary>
            public string MsgKey { get; set; }
            /// <summary>
            /// 处理此消息的对象
            /// </summary>
            public object Target { get; set; }
            /// <summary>
            /// 处理此消息的对象的方法
            /// </summary>
            public MethodInfo Method { get; set; }
            /// <summary>
            /// 显示当前通道的调用者
            /// </summary>
            public string WhoRegistThisHandler { get; set; }
        }

        #endregion

        #region 方法

        /// <summary>
        /// 注册消息处理器
        /// </summary>
        /// <param name="message">消息关键字</param>
        /// <param name="target">由处理器注册所在的对象</param>
        /// <param name="method">消息处理器的名称</param>
        public void Register(string message, object target, string method)
        {

            if (string.IsNullOrEmpty(message))
                throw new ArgumentNullException("message");
            if (string.IsNullOrEmpty(method))
                throw new ArgumentNullException("method");
            if (target == null)
                throw new ArgumentNullException("target");

            //获得目标对象的类型，再从此类型中获取相应方法
            Type t = target.GetType();
            // Public and non-public, instance and static methods are all searched; a name that is
            // not found leads to the exception below.
            MethodInfo mi = t.GetMethod(
                method,
                BindingFlags.Instance
                | BindingFlags.Static
                | BindingFlags.Public
                | BindingFlags.NonPublic

                );

            if (mi == null)
                throw new Exception("类型" + t.FullName + "中找不到名为" + method + "的方法！");

            // Lowercasing here and in InvokeCore makes "Refresh" and "refresh" the same key.
            message = message.ToLower();

            //建立消息关键字与方法在对象上的绑定
            Handler newHandler = new Handler();
            newHandler.MsgKey = message;
            newHandler.Target = target;
            newHandler.Method = mi;

            List<Handler> handlers = null;
            //如果消息关键字已注册方法，则将新的方法绑定到其所对应的关系中
            if (_dicMsgToHandler.ContainsKey(message))
            {
                handlers = _dicMsgToHandler[message];
            }
            else
            {
                //否则，建立新的消息到处理器的关系
                handlers = new List<Handler>();
                _dicMsgToHandler[message] = handlers;
            }
            // Nothing checks for duplicates, so registering the same target and method twice makes
            // it run twice for each message.
            handlers.Add(newHandler);

            // Frame 1 is the method that called Register; its text is stored only to show who
            // registered the handler.
            System.Diagnostics.StackFrame sf = new System.Diagnostics.StackFrame(1, false);
            newHandler.WhoRegistThisHandler = sf.ToString();
        }

        #region 非UI线程类型
        /// <summary>
        /// 发送消息
        /// </summary>
        /// <param name="message">关键字</param>
        /// <param name="args">发送的参数</param>
        public void Invoke(string message, params object[] args)
        {
            if (this.CheckAccess())
            {
                this.InvokeCore(message, args);
            }
            else
            {
                object[] objs = new object[] { message, args};
                // Blocks until the dispatcher thread has run the handlers; objs supplies message
                // and args as the delegate's two parameters.
                this.Dispatcher.Invoke(new dMessageInvoker(this.InvokeCore), objs);
            }
        }

        /// <summary>
        /// 异步发送消息
        /// </summary>
        /// <param name="message"></param>
        /// <param name="args"></param>
        public void InvokeAnsync(string message, params object[] args)
        {
            if (this.CheckAccess())
                this.InvokeCore(message, args);
            else
            {
                object[] objs = new object[] { message, args };
                // Queues the call and returns at once; on the dispatcher thread itself the call
                // above runs synchronously, just as with Invoke.
                this.Dispatcher.BeginInvoke(new dMessageInvoker(this.InvokeCore), objs);
            }
        }


        private void InvokeCore(string message, object[] args)
        {
            // A null or empty message, or a key that was never registered, does nothing.
            if (!string.IsNullOrEmpty(message))
            {
                List<Handler> handlers = null;
                if (_dicMsgToHandler.TryGetValue(message.ToLower(), out handlers))
                {
                    // A copy is walked, so a handler may register another handler for this message.
                    foreach (var it in handlers.ToArray())
                    {
                        try
                        {
                            // args must match the method's parameter list; for a static method the
                            // target is ignored.
                            it.Method.Invoke(it.Target, args);
                        }
                        catch (Exception ex)
                        {
                            // A failing handler is reported through Debug.Fail, and the remaining
                            // handlers still run.
                            System.Diagnostics.Debug.Fail(ex.Message, ex.ToString());
                        }
                    }

                }
            }
        }
        #endregion

        #endregion

    }
}
