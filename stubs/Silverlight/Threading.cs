// Stand-in for the Silverlight runtime, which does not run here: the per-thread dispatcher.
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace System.Windows.Threading
{
    /// <summary>
    /// One per thread, with no message loop: on its own thread BeginInvoke runs the action at once;
    /// from another thread the action is posted to the synchronization context captured when the
    /// dispatcher was made, or else queued until the owner thread next calls BeginInvoke.
    /// </summary>
    public sealed class Dispatcher
    {
        [ThreadStatic]
        private static Dispatcher current;

        private readonly Thread thread = Thread.CurrentThread;
        private readonly SynchronizationContext context = SynchronizationContext.Current;
        private readonly ConcurrentQueue<Action> pending = new ConcurrentQueue<Action>();

        private Dispatcher()
        {
        }

        internal static Dispatcher ForCurrentThread()
        {
            return current ?? (current = new Dispatcher());
        }

        public bool CheckAccess()
        {
            return Thread.CurrentThread == thread;
        }

        public void BeginInvoke(Action a)
        {
            if (CheckAccess())
            {
                while (pending.TryDequeue(out Action queued))
                {
                    queued();
                }
                a();
            }
            else if (context != null)
            {
                context.Post(state => a(), null);
            }
            else
            {
                pending.Enqueue(a);
            }
        }
    }
}
