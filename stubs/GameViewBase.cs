// Stand-in for the GameViewBase that OpenTK's phone builds give the canvas as its base class; the
// desktop OpenTK has none. It is a real window with a GL context: Size is the drawable size and
// Location the view's place in its window, (0,0). It adds what the phone view offers and the
// library calls: InvokeRequired and Invoke, which run a delegate on the thread that owns the
// view, and the context being made again (as a phone does after the app was in the background).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.ExceptionServices;
using System.Threading;
using OpenTK.Graphics;

namespace OpenTK
{
    public class GameViewBase : GameWindow
    {
        private readonly Thread thread = Thread.CurrentThread;
        private readonly Queue<PendingInvoke> pending = new Queue<PendingInvoke>();
        private GraphicsContext recreatedContext;

        public GameViewBase(int width, int height, string title) : base(width, height, GraphicsMode.Default, title)
        {
        }

        /// <summary>
        /// The drawable size.
        /// </summary>
        public new Size Size
        {
            get { return ClientSize; }
        }

        /// <summary>
        /// The view's place in its window.
        /// </summary>
        public new Point Location
        {
            get { return Point.Empty; }
        }

        /// <summary>
        /// True when called from a thread other than the one that owns the view.
        /// </summary>
        public bool InvokeRequired
        {
            get { return Thread.CurrentThread != thread; }
        }

        /// <summary>
        /// Runs the delegate on the thread that owns the view: at once when called there, otherwise
        /// queued for the frame loop and waited for. Its exception is thrown to the caller.
        /// </summary>
        public object Invoke(Delegate method, params object[] args)
        {
            var item = new PendingInvoke { Method = method, Args = args };
            if (InvokeRequired)
            {
                lock (pending) pending.Enqueue(item);
                item.Done.Wait();
            }
            else
            {
                item.Run();
            }
            if (item.Error != null) ExceptionDispatchInfo.Capture(item.Error).Throw();
            return item.Result;
        }

        /// <summary>
        /// Runs the delegates queued by other threads; called by the frame loop.
        /// </summary>
        protected void RunPendingInvokes()
        {
            while (true)
            {
                PendingInvoke item;
                lock (pending)
                {
                    if (pending.Count == 0) return;
                    item = pending.Dequeue();
                }
                item.Run();
                item.Done.Set();
            }
        }

        /// <summary>
        /// Makes the GL context again, sharing nothing with the old one, and tells the view
        /// through OnContextSet.
        /// </summary>
        public void RecreateContext()
        {
            var share = GraphicsContext.ShareContexts;
            GraphicsContext.ShareContexts = false;
            try
            {
                var context = new GraphicsContext(GraphicsMode.Default, WindowInfo);
                context.MakeCurrent(WindowInfo);
                context.LoadAll();
                recreatedContext?.Dispose();
                recreatedContext = context;
            }
            finally
            {
                GraphicsContext.ShareContexts = share;
            }
            OnContextSet(EventArgs.Empty);
        }

        /// <summary>
        /// Called after the GL context has been made again.
        /// </summary>
        protected virtual void OnContextSet(EventArgs e)
        {
        }

        private class PendingInvoke
        {
            public Delegate Method;
            public object[] Args;
            public object Result;
            public Exception Error;
            public readonly ManualResetEventSlim Done = new ManualResetEventSlim();

            public void Run()
            {
                try
                {
                    Result = Method.DynamicInvoke(Args);
                }
                catch (System.Reflection.TargetInvocationException ex)
                {
                    Error = ex.InnerException;
                }
            }
        }
    }
}
