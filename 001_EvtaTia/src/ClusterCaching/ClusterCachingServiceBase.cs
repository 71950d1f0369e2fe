using EvtaTia.BackgroundService;
using EvtaTia.Extensions;
using EvtaTia.Service.ClusterCaching;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Concurrent;
using System.Linq;

namespace EvtaTia.ClusterCaching;

/// <summary>
/// Base class for background services that expose cluster caching capabilities.
/// </summary>
public abstract class ClusterCachingServiceBase<T, TService> : BackgroundServiceBase<T, TService>
    where TService : IBackgroundService<T>
{
    protected internal const int TIME_FRAME_DEFAULT_RANGE = 1440;
    protected const int TIME_FRAME_SIZE = 1;
    /// <summary>Managed cache instances indexed by contract identifier.</summary>
    public ConcurrentDictionary<string, IDisposable> ManagedCaches { get; } = new();

    /// <summary>
    /// Gets the underlying cache instance for a logical segment name.
    /// </summary>
    protected abstract IDisposable GetCacheInstance(string instanceName);

    protected ClusterCachingServiceBase(ILogger logger) : base(logger)
    {
    }

    /// <summary>
    /// Returns a deterministic cache instance name based on the contract identifier.
    /// </summary>
    /// <param name="contractInfo">Contract context.</param>
    protected virtual string GetCacheInstanceName(IContractInfo contractInfo)
        => contractInfo.GetDispatcherSecurityID().ReplaceInvalidFileNameChars();

    /// <summary>
    /// Produces a human-readable payload descriptor for diagnostics.
    /// </summary>
    protected virtual string GetPayloadName(TicksCandle[] ticksCandles, string instanceName)
    {
        // Min and Max throw on an empty array, so this needs at least one candle.
        var start = ticksCandles.Min(x => x.StartTime);
        var end = ticksCandles.Max(x => x.StartTime);
        return $"WRITE TF collection ({ticksCandles.Length} candles) [{start:HH:mm:ss}-{end:HH:mm:ss}] to {instanceName}";
    }

    protected virtual string GetRemovePayloadName(IContractInfo contractInfo, DateTime threshold, TimeSpan range)
        => $"REMOVE 1M TFs cache entries older than {threshold} - {contractInfo.GetDispatcherSecurityID().ReplaceInvalidFileNameChars()}";

    /// <summary>
    /// Stops the service while spinning until it completes or the timeout elapses.
    /// </summary>
    /// <param name="timeout">Maximum time to wait for shutdown; defaults to 60 seconds.</param>
    /// <returns>True when the service stops gracefully; otherwise false.</returns>
    public bool StopWithSpinningWait(TimeSpan? timeout = null)
    {
        // A null timeout means 60 seconds.
        timeout ??= TimeSpan.FromSeconds(60);
        try
        {
            var stopTask = Stop();
            // On timeout this returns false, and the stop task is left running; it is not
            // cancelled.
            if (!stopTask.Wait(timeout.Value))
                return false;

            // GetResult rethrows the task's own exception instead of an AggregateException. Either
            // way, the catch below logs it.
            return stopTask.GetAwaiter().GetResult();
        }
        catch (Exception ex)
        {
            // Any failure, including a faulted Stop, is logged and reported as false rather than
            // thrown.
            _logger.LogError(ex, "{Prefix} {Message}", "[" + ServiceTypeName + "]:", "Unexpected error while stopping service");
            return false;
        }
    }

    protected override void Dispose(bool dispose = true)
    {
        // The base is disposed first and the caches after it. Each cache is disposed once and then
        // the dictionary is emptied.
        base.Dispose(dispose);
        foreach (var cache in ManagedCaches.Values)
        {
            // The empty using block only disposes the cache; a null value is skipped.
            using (cache)
            {
            }
        }

        ManagedCaches.Clear();
    }
}
