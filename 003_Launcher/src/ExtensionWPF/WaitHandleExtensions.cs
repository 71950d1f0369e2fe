/*
 * Turns a WaitHandle into a Task through a thread-pool registered wait, so callers can await a
 * signal without blocking a thread. The public overload waits with no timeout. The private one
 * completes the task when the handle is signalled and cancels it on timeout.
 */
using System.Threading;
using System.Threading.Tasks;

namespace ExtensionWPF
{
    static class WaitHandleExtensions
    {
        public static Task AsTask(this WaitHandle handle)
        {
            return handle.AsTask(Timeout.InfiniteTimeSpan);
        } // AsTask

        static Task AsTask(this WaitHandle handle, System.TimeSpan timeout)
        {
            var tcs = new TaskCompletionSource<object>();

            // The final true makes the callback fire at most once, and tcs travels in as the state
            // argument.
            var rwh = ThreadPool.RegisterWaitForSingleObject(handle,
                delegate (object state, bool timedOut) {
                    var localTcs = (TaskCompletionSource<object>)state;
                    if (timedOut) localTcs.SetCanceled();
                    else localTcs.SetResult(null);
                }, tcs, timeout, true);

            // The registration is released once the task ends by any path.
            tcs.Task.ContinueWith(_ => rwh.Unregister(null), TaskScheduler.Default);

            return tcs.Task;
        } // AsTask
    } // WaitHandleExtensions
}
