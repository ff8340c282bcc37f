// The phone's main (UI) thread: one thread running a SynchronizationContext loop, as Android's
// main looper does. Every call into the app goes through it; awaits in the app come back to it.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;

namespace SellOutApp.Device
{
    public sealed class UiThread : SynchronizationContext, IDisposable
    {
        private readonly BlockingCollection<(SendOrPostCallback Callback, object State)> queue = new();
        private readonly Thread thread;
        private long lastWork = Stopwatch.GetTimestamp();
        private int running;

        /// <summary>Errors the app threw on this thread (an async void that failed, ...).</summary>
        public ConcurrentQueue<Exception> Errors { get; } = new();

        public UiThread()
        {
            thread = new Thread(Loop) { Name = "main", IsBackground = true };
            thread.Start();
        }

        public bool IsCurrent => Thread.CurrentThread == thread;

        public override void Post(SendOrPostCallback d, object state)
        {
            Interlocked.Exchange(ref lastWork, Stopwatch.GetTimestamp());
            if (!queue.IsAddingCompleted)
                queue.Add((d, state));
        }

        public override void Send(SendOrPostCallback d, object state)
        {
            if (IsCurrent) { d(state); return; }
            Invoke(() => d(state));
        }

        public override SynchronizationContext CreateCopy() => this;

        /// <summary>Runs the action on the UI thread and waits for it (its exception is rethrown).</summary>
        public void Invoke(Action action)
        {
            if (IsCurrent) { action(); return; }
            var done = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            Post(_ =>
            {
                try { action(); done.SetResult(true); }
                catch (Exception e) { done.SetException(e); }
            }, null);
            done.Task.GetAwaiter().GetResult();
        }

        public T Invoke<T>(Func<T> func)
        {
            T result = default;
            Invoke(() => { result = func(); });
            return result;
        }

        /// <summary>
        /// Waits until the UI thread has had nothing to do for quietMs (the app's awaits, network
        /// calls and dialogs have settled), at most maxMs.
        /// </summary>
        public void WaitIdle(int quietMs = 400, int maxMs = 20000)
        {
            var start = Stopwatch.GetTimestamp();
            while (true)
            {
                var idle = queue.Count == 0 && Volatile.Read(ref running) == 0
                    && Stopwatch.GetElapsedTime(Interlocked.Read(ref lastWork)).TotalMilliseconds >= quietMs;
                if (idle || Stopwatch.GetElapsedTime(start).TotalMilliseconds >= maxMs)
                    return;
                Thread.Sleep(20);
            }
        }

        private void Loop()
        {
            SetSynchronizationContext(this);
            foreach (var (callback, state) in queue.GetConsumingEnumerable())
            {
                Volatile.Write(ref running, 1);
                try { callback(state); }
                catch (Exception e)
                {
                    Errors.Enqueue(e);
                    Console.Error.WriteLine("[device] the app threw on the main thread: " + e);
                }
                finally
                {
                    Interlocked.Exchange(ref lastWork, Stopwatch.GetTimestamp());
                    Volatile.Write(ref running, 0);
                }
            }
        }

        public void Dispose()
        {
            queue.CompleteAdding();
        }
    }
}
