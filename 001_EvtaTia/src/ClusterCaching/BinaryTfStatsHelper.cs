/*
 * Serializes one timeframe's TicksCandle statistics into a flat binary payload, reads it back, and
 * builds the time-based binary keys for those payloads. CreatePayload and FromBinary must use the
 * same field order: header version, price step, start time, eight price and volume totals, four
 * cluster dictionaries, then the max cluster. FromBinary checks the version and price step first,
 * so it turns down a payload written under other settings. GenerateRocksDbKeys steps through a
 * range one timeframe at a time and turns each start into a key through GetRocksBinaryKey.
 */
using System;
using System.Collections.Generic;
using System.IO;
using EvtaTia.Extensions;
using EvtaTia.Service.ClusterCaching;
using EvtaTia.Service.ClusterCaching.Models;

namespace EvtaTia.ClusterCaching;

/// <summary>
/// Provides helpers to persist timeframe statistics inside <see cref="TicksCandle"/> instances.
/// </summary>
static internal class BinaryTfStatsHelper
{
    /// <summary>
    /// Creates the persisted tfStats binary payload.
    /// </summary>
    public static byte[] CreatePayload(TicksCandle tfStats, double priceStep, int headerVersion)
    {
        ArgumentNullException.ThrowIfNull(tfStats, nameof(tfStats));

        using var stream = new MemoryStream();
        using var writer = new BinaryWriter(stream);

        // BinaryWriter writes in little-endian order, which the LittleEndian readers in FromBinary
        // expect. The version and price step come first so a reader can reject the payload before
        // parsing the rest.
        writer.Write(headerVersion);
        writer.Write(priceStep);
        writer.Write(tfStats.StartTime.Ticks);
        writer.Write(tfStats.OpenPrice);
        writer.Write(tfStats.ClosePrice);
        writer.Write(tfStats.HighPrice);
        writer.Write(tfStats.LowPrice);
        writer.Write(tfStats.BuyTotal);
        writer.Write(tfStats.SellTotal);
        writer.Write(tfStats.BuyTotalDP);
        writer.Write(tfStats.SellTotalDP);

        // Each dictionary is written as its count followed by its key/value pairs, in the fixed
        // order buy, sell, buy DP, sell DP. FromBinary maps that order back to dictionaries[0]
        // through [3]. An empty dictionary takes only its count.
        foreach (var dictionary in new[] { tfStats.BuyClusters, tfStats.SellClusters, tfStats.BuyClustersDP, tfStats.SellClustersDP })
        {
            writer.Write(dictionary.Count);
            foreach (var pair in dictionary)
            {
                writer.Write(pair.Key);
                writer.Write(pair.Value);
            }
        }

        writer.Write(tfStats.MaxCluster.Key);
        writer.Write(tfStats.MaxCluster.Value);

        return stream.ToArray();
    }

    /// <summary>
    /// Attempts to restore <see cref="TicksCandle"/> statistics from a serialized payload.
    /// </summary>
    public static (bool Success, TicksCandle TimeStats) FromBinary(ReadOnlySpan<byte> buffer, int targetHeaderVersion,
        double targetPriceStep,
        out double priceStep, out int headerVersion)
    {
        var offset = 0;
        headerVersion = buffer.ReadInt32LittleEndian(ref offset);
        priceStep = buffer.ReadDoubleLittleEndian(ref offset);

        // The price step comparison is exact. On a mismatch the out values still report what the
        // payload holds, and the candle is null.
        if (headerVersion != targetHeaderVersion || priceStep != targetPriceStep)
            return (false, null);

        var startTime = DateTime.FromBinary(buffer.ReadInt64LittleEndian(ref offset));
        var open = buffer.ReadDoubleLittleEndian(ref offset);
        var close = buffer.ReadDoubleLittleEndian(ref offset);
        var high = buffer.ReadDoubleLittleEndian(ref offset);
        var low = buffer.ReadDoubleLittleEndian(ref offset);
        var buyTotal = buffer.ReadDoubleLittleEndian(ref offset);
        var sellTotal = buffer.ReadDoubleLittleEndian(ref offset);
        var buyDp = buffer.ReadDoubleLittleEndian(ref offset);
        var sellDp = buffer.ReadDoubleLittleEndian(ref offset);

        var dictionaries = new[]
        {
            new Dictionary<double, double>(),
            new Dictionary<double, double>(),
            new Dictionary<double, double>(),
            new Dictionary<double, double>()
        };

        foreach (var dictionary in dictionaries)
        {
            // A count of zero or less skips the loop, and a repeated key keeps its last value
            // instead of throwing. With all four dictionaries empty, the payload read here is 4 +
            // 8 + 8 + 8×8 + 4×4 + 16 = 116 bytes.
            var count = buffer.ReadInt32LittleEndian(ref offset);
            for (int i = 0; i < count; i++)
            {
                var key = buffer.ReadDoubleLittleEndian(ref offset);
                var value = buffer.ReadDoubleLittleEndian(ref offset);
                dictionary[key] = value;
            }
        }

        var maxKey = buffer.ReadDoubleLittleEndian(ref offset);
        var maxValue = buffer.ReadDoubleLittleEndian(ref offset);

        var maxCluster = new KeyValuePair<double, double>(maxKey, maxValue);
        var tfStats = new TicksCandle(startTime);
        tfStats.Initialize(open, close, high, low, buyTotal, sellTotal, buyDp, sellDp,
            dictionaries[0], dictionaries[1], dictionaries[2], dictionaries[3], maxCluster);

        return (true, tfStats);
    }

    public static byte[] GetRocksBinaryKey(this DateTime timeTrace, bool bigEndian = true)
    {
        return timeTrace.TicksAsBinary(bigEndian);
    }

    /// <summary>
    /// Generates the Rocksdb Keys for the given timeframe range.
    /// Since the keys are always the start of the timeframe (ticks), and their diff is constant,
    /// the stored values at the start of IChartInterval.RangeStart and IChartInterval.RangeEnd does not matters
    /// since this method will truncate the value by timeframe start.
    /// </summary>
    internal static byte[][] GenerateRocksDbKeys(this RangeRequestResult result, int tfSize)
    {
        var current = result.RangeFrom.GetTimeFrameStart(tfSize);
        var end = result.RangeTo.GetTimeFrameStart(tfSize);

        // The capacity is the span in minutes plus one. If RangeTo's start lies two or more
        // minutes before RangeFrom's, the capacity goes negative and the List constructor throws.
        var keys = new List<byte[]>((int)((end - current).TotalMinutes + 1));

        // Both ends are included. With starts 10:00 and 10:03 and tfSize 1, this yields four keys,
        // 10:00 through 10:03.
        while (current <= end)
        {
            keys.Add(current.GetRocksBinaryKey());
            current = current.AddMinutes(tfSize);
        }

        return keys.ToArray();
    }
}
