// Stand-in for MvvmCross's main-thread dispatcher (MvvmCross.Base): runs work on the UI
// SynchronizationContext when one is known and the caller is elsewhere; otherwise inline.
using System;
using System.Threading;
using System.Threading.Tasks;

namespace MvvmCross.Base
{
    public static class MvxMainThread
    {
        /// <summary>The UI thread's context; set by the platform (MvxSetup captures the current one if unset).</summary>
        public static SynchronizationContext Context { get; set; }

        public static bool IsOnMainThread => Context == null || SynchronizationContext.Current == Context;

        public static Task RunAsync(Action action)
            => RunAsync<bool>(() => { action(); return Task.FromResult(true); });

        public static Task<T> RunAsync<T>(Func<Task<T>> action)
        {
            if (IsOnMainThread)
                return action();

            var done = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            Context.Post(async _ =>
            {
                try
                {
                    done.SetResult(await action());
                }
                catch (Exception e)
                {
                    done.SetException(e);
                }
            }, null);
            return done.Task;
        }
    }
}
