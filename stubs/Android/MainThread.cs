// Stand-in only: the phone's main (UI) thread, a queue that one thread drains, with the
// SynchronizationContext Android gives that thread. The phone program and the tests run it.
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace Android.Stubs
{
    public static class MainThread
    {
        private static readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();

        private class Context : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => MainThread.Post(() => d(state));

            public override void Send(SendOrPostCallback d, object state)
            {
                if (IsMainThread)
                {
                    d(state);
                }
                else
                {
                    Invoke(() => d(state));
                }
            }

            public override SynchronizationContext CreateCopy() => this;
        }

        public static Thread Thread { get; private set; }

        public static bool IsMainThread => Thread.CurrentThread == Thread;

        /// <summary>Raised on the main thread whenever its queue has run empty, as Android lays out the screen then.</summary>
        public static event Action Idle;

        /// <summary>Exceptions thrown by queued work; the phone program shows them.</summary>
        public static event Action<Exception> Crashed;

        public static void Post(Action action) => queue.Add(action);

        /// <summary>Runs the action on the main thread and waits for it.</summary>
        public static void Invoke(Action action)
        {
            if (IsMainThread)
            {
                action();
                return;
            }
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                Post(() =>
                {
                    try { action(); } catch (Exception e) { error = e; }
                    finally { done.Set(); }
                });
                done.Wait();
            }
            if (error != null)
            {
                throw new AggregateException(error);
            }
        }

        /// <summary>Makes the calling thread the main thread and drains the queue until the token is cancelled.</summary>
        public static void Run(CancellationToken token)
        {
            Thread = Thread.CurrentThread;
            SynchronizationContext.SetSynchronizationContext(new Context());
            try
            {
                while (!token.IsCancellationRequested)
                {
                    Action action;
                    try { action = queue.Take(token); } catch (OperationCanceledException) { break; }
                    try
                    {
                        action();
                        if (queue.Count == 0)
                        {
                            Idle?.Invoke();
                        }
                    }
                    catch (Exception e)
                    {
                        if (Crashed == null)
                        {
                            throw;
                        }
                        Crashed(e);
                    }
                }
            }
            finally
            {
                Thread = null;
            }
        }

        /// <summary>Starts a main thread in the background (for the tests).</summary>
        public static void Start(CancellationToken token)
        {
            using (var started = new ManualResetEventSlim())
            {
                var thread = new Thread(() => { Post(started.Set); Run(token); }) { IsBackground = true, Name = "main" };
                thread.Start();
                started.Wait();
            }
        }

        /// <summary>Waits until everything queued so far (and what it queued in turn) has run.</summary>
        public static void Drain()
        {
            for (int round = 0; round < 3; round++)
            {
                Invoke(() => { });
            }
        }
    }
}
