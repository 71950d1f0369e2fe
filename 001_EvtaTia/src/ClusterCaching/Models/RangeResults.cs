using System;
using System.Collections.Generic;
using System.Linq;

namespace EvtaTia.Service.ClusterCaching.Models
{
    /// <summary>
    /// Candles read for a time range, kept in time order.
    /// </summary>
    public class RangeRequestResult
    {
        public RangeRequestResult()
        {
        }

        public RangeRequestResult(DateTime from, DateTime to)
        {
            RangeFrom = from;
            RangeTo = to;
        }

        public DateTime RangeFrom { get; }
        public DateTime RangeTo { get; }
        public List<CachedTfStats> Entries { get; } = new();

        /// <param name="newestFirst">True when the entries come newest first; they are then reversed into time order.</param>
        public void AddEntries(IEnumerable<CachedTfStats> entries, bool newestFirst)
        {
            Entries.AddRange(newestFirst ? entries.Reverse() : entries);
        }
    }

    /// <summary>
    /// Outcome of removing entries older than a threshold.
    /// </summary>
    public class RangeRemoveResult
    {
        public RangeRemoveResult(DateTime threshold, TimeSpan range, int count, int failed)
        {
            Threshold = threshold;
            Range = range;
            Count = count;
            Failed = failed;
        }

        public DateTime Threshold { get; }
        public TimeSpan Range { get; }
        /// <summary>Entries removed; unknown (0) when the removal was queued.</summary>
        public int Count { get; }
        public int Failed { get; }
        public bool RunAsynchronously { get; private init; }

        public static RangeRemoveResult HasRunAsynchronously(DateTime threshold, TimeSpan range)
            => new(threshold, range, 0, 0) { RunAsynchronously = true };
    }

    /// <summary>
    /// A local-time range; the server offset (hours) is added after converting to UTC.
    /// </summary>
    public class RangeTimeArguments
    {
        public DateTime? From { get; set; }
        public DateTime? To { get; set; }
        public int ServerTimeOffset { get; set; }
    }
}
