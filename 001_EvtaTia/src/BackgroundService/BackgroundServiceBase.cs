using Microsoft.Extensions.Logging;
using System;
using System.Threading.Channels;
using System.Threading.Tasks;

namespace EvtaTia.BackgroundService
{
    /// <summary>
    /// Runs queued <see cref="WorkLoadRequest{T}"/> items one after another on a single worker.
    /// Stopping lets the worker finish what is already queued.
    /// </summary>
    public abstract class BackgroundServiceBase<T, TService> : IBackgroundService<T>, IDisposable
        where TService : IBackgroundService<T>
    {
        #region Fields

        protected readonly ILogger _logger;
        /// <summary>
        /// SingleReader is set because only the one worker started in Start reads the queue. The
        /// channel is unbounded, so writes fail only after the writer is completed.
        /// </summary>
        private readonly Channel<WorkLoadRequest<T>> _queue = Channel.CreateUnbounded<WorkLoadRequest<T>>(
            new UnboundedChannelOptions { SingleReader = true });
        private Task _worker;

        #endregion

        protected BackgroundServiceBase(ILogger logger)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        }

        public event EventHandler<WorkloadStartedEventArgs> WorkloadStarted;

        protected string ServiceTypeName => typeof(TService).Name;

        #region Start / Stop

        public void Start()
        {
            // A second Start is ignored. After Stop the worker stays set and the queue stays
            // completed, so a stopped service never runs again.
            if (_worker != null)
                return;
            OnBeforeStart();
            _worker = Task.Run(RunWorkloadsAsync);
        }

        protected virtual void OnBeforeStart()
        {
        }

        public async Task<bool> Stop()
        {
            // Completing the writer ends ReadAllAsync once the queued items are drained, so the
            // await below waits for them. If Start never ran, those items are never run.
            _queue.Writer.TryComplete();
            if (_worker == null)
                return true;
            try
            {
                await _worker.ConfigureAwait(false);
                return true;
            }
            catch (Exception e)
            {
                _logger.LogError(e, "{Prefix} {Message}", "[" + ServiceTypeName + "]:", "Worker stopped with an error");
                return false;
            }
        }

        #endregion

        #region Workloads

        protected abstract Func<Task> CreateWorkload(WorkLoadRequest<T> request);

        public void Enqueue(WorkLoadRequest<T> request)
        {
            // TryWrite on an unbounded channel fails only after Stop has completed the writer.
            if (!_queue.Writer.TryWrite(request))
                _logger.LogWarning("{Prefix} {Message}", "[" + ServiceTypeName + "]:", "Service stopped - workload dropped: " + request.Name);
        }

        private async Task RunWorkloadsAsync()
        {
            await foreach (var request in _queue.Reader.ReadAllAsync().ConfigureAwait(false))
            {
                try
                {
                    // This runs on the worker thread. A handler that throws skips this workload,
                    // and it is logged as its failure.
                    WorkloadStarted?.Invoke(this, new WorkloadStartedEventArgs(request.Name));
                    await (request.CustomWorkload ?? CreateWorkload(request))().ConfigureAwait(false);
                }
                catch (Exception e)
                {
                    // A failed workload is only logged, and the loop moves on to the next one.
                    _logger.LogError(e, "{Prefix} {Message}", "[" + ServiceTypeName + "]:", "Workload failed - " + request.Name);
                }
            }
        }

        #endregion

        #region IDisposable

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool dispose = true)
        {
            // This blocks the caller until every queued workload has finished.
            Stop().GetAwaiter().GetResult();
        }

        #endregion
    }
}
