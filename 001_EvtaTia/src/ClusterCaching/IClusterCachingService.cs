using EvtaTia.ClusterCaching;
using EvtaTia.Service.ClusterCaching.Models;
using System;

namespace EvtaTia.Service.ClusterCaching
{
    /// <summary>
    /// Caches 1-minute candles per instrument and reads them back.
    /// </summary>
    public interface IClusterCachingService
    {
        void AcceptTfStats(IContractInfo contractInfo, TicksCandle[] ticksCandles, bool flushAndCompact = false);

        void FlushAndCompact(IContractInfo contractInfo);

        RangeRemoveResult RemoveOldHistory(IContractInfo contractInfo, DateTime? threshold = null, TimeSpan? range = null,
            int serverTimeOffset = 0, bool runAsync = true);

        RangeRequestResult GetRangeTimeframes(IContractInfo contractInfo, RangeTimeArguments timeArguments);

        RangeRequestResult GetLatestTimeframes(IContractInfo contractInfo, int numberOfTimeframes = 0);
    }

    /// <summary>
    /// The instrument a cache belongs to; handed in by the caller.
    /// </summary>
    public interface IContractInfo
    {
        /// <summary>Price step; candles stored under another step are rejected on read.</summary>
        double Step { get; }

        /// <summary>Instrument id; names the instrument's database folder.</summary>
        string GetDispatcherSecurityID();
    }
}
