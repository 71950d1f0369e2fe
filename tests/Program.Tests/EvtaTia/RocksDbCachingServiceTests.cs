/*
 * Writes candles for contracts into a RocksDB-backed cache whose root is a per-test temp folder,
 * then reads them back. The constructor points the static root at that folder, builds the service
 * and starts it; Dispose releases the service and then deletes the folder. Each test first accepts
 * candles, then stops the service, and only then reads. The reads return the newest entries, a
 * time range, or what is left after old history is removed. Times passed to the service as
 * arguments are converted to local time, while candle start times are UTC.
 */
using EvtaTia.ClusterCaching;
using EvtaTia.Service.ClusterCaching;
using EvtaTia.Service.ClusterCaching.Models;
using Microsoft.Extensions.Logging.Abstractions;
using Xunit;

namespace Program.Tests.EvtaTia
{
    public class RocksDbCachingServiceTests : IDisposable
    {
        /// <summary>
        /// Id is what GetDispatcherSecurityID returns. Step is the price step, and candles stored
        /// under one step are not returned when the same Id is asked for with another step.
        /// </summary>
        private record Contract(string Id, double Step) : IContractInfo
        {
            public string GetDispatcherSecurityID() => Id;
        }

        private static readonly DateTime Start = new(2024, 1, 2, 10, 0, 0, DateTimeKind.Utc);
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own store folder.
        /// </summary>
        private readonly string _root = Directory.CreateTempSubdirectory("rocks").FullName;
        private readonly RocksDbCachingService _service;

        public RocksDbCachingServiceTests()
        {
            // The static root is set before the service is built and started, so the store lands
            // in this test's folder.
            DefaultClusterCacheSettings.RootDirectory = _root;
            _service = new RocksDbCachingService(new RocksDbSettings(), NullLogger.Instance);
            _service.Start();
        }

        public void Dispose()
        {
            // The service is disposed before its folder is deleted.
            _service.Dispose();
            Directory.Delete(_root, true);
        }

        /// <summary>
        /// Candle i starts at Start plus i minutes and opens at basePrice plus i, with buy volume
        /// 10 plus i at that price. For example, Candles(5, 100) yields minutes 4, 3, 2, 1, 0, and
        /// the minute 4 candle opens at 104 with buy volume 14.
        /// </summary>
        private static TicksCandle[] Candles(int count, double basePrice)
        {
            // Newest first, so the order read back comes from the keys.
            return Enumerable.Range(0, count).Reverse().Select(i =>
            {
                var candle = new TicksCandle(Start.AddMinutes(i));
                var price = basePrice + i;
                candle.Initialize(price, price + 1, price + 2, price - 1, 10 + i, 5, 1, 2,
                    new() { [price] = 10 + i }, new() { [price] = 5 }, new(), new(), new(price, 10 + i));
                return candle;
            }).ToArray();
        }

        /// <summary>
        /// Checks that the entries, in their returned order, are exactly the given minutes: start
        /// time, open price, and buy volume at the open price.
        /// </summary>
        private static void AssertCandles(RangeRequestResult result, double basePrice, params int[] minutes)
        {
            Assert.Equal(minutes.Select(m => Start.AddMinutes(m)), result.Entries.Select(e => e.TfStats.StartTime));
            Assert.Equal(minutes.Select(m => basePrice + m), result.Entries.Select(e => e.TfStats.OpenPrice));
            Assert.Equal(minutes.Select(m => 10.0 + m), result.Entries.Select(e => e.TfStats.BuyClusters[e.TfStats.OpenPrice]));
        }

        [Fact]
        public void AcceptedCandlesOfTwoInstruments_ReadBackInTimeOrder()
        {
            var es = new Contract("ES/Z4", 0.25);
            var nq = new Contract("NQ/Z4", 0.25);
            _service.AcceptTfStats(es, Candles(5, 100), true);
            _service.AcceptTfStats(nq, Candles(3, 200), true);
            // Reads come only after the service has stopped; the test fails if stopping takes
            // longer than 30 s.
            Assert.True(_service.StopWithSpinningWait(TimeSpan.FromSeconds(30)));

            AssertCandles(_service.GetLatestTimeframes(es), 100, 0, 1, 2, 3, 4);
            AssertCandles(_service.GetLatestTimeframes(nq), 200, 0, 1, 2);
            // Asking for the latest 2 gives minutes 3 and 4, still oldest first.
            AssertCandles(_service.GetLatestTimeframes(es, 2), 100, 3, 4);
            // The end is exclusive: 10:01 to 10:04 yields the candles of minutes 1 to 3.
            var range = new RangeTimeArguments { From = Start.AddMinutes(1).ToLocalTime(), To = Start.AddMinutes(4).ToLocalTime() };
            AssertCandles(_service.GetRangeTimeframes(es, range), 100, 1, 2, 3);
        }

        [Fact]
        public void RemoveOldHistory_RemovesOlderThanThresholdAndCounts()
        {
            var es = new Contract("ES", 0.25);
            _service.AcceptTfStats(es, Candles(5, 100), true);
            Assert.True(_service.StopWithSpinningWait(TimeSpan.FromSeconds(30)));

            // The threshold is minute 2: minutes 0 and 1 are removed, giving a count of 2 with no
            // failures, and minute 2 itself stays. With runAsync false, the counts are available
            // when the call returns.
            var removed = _service.RemoveOldHistory(es, Start.AddMinutes(2).ToLocalTime(), runAsync: false);

            Assert.Equal((2, 0), (removed.Count, removed.Failed));
            AssertCandles(_service.GetLatestTimeframes(es), 100, 2, 3, 4);
        }

        [Fact]
        public void CandleStoredUnderAnotherPriceStep_IsRejected()
        {
            _service.AcceptTfStats(new Contract("ES", 0.25), Candles(2, 100), true);
            Assert.True(_service.StopWithSpinningWait(TimeSpan.FromSeconds(30)));

            // Same Id but a 0.5 step: the candles written under 0.25 are not returned.
            Assert.Empty(_service.GetLatestTimeframes(new Contract("ES", 0.5)).Entries);
            Assert.Equal(2, _service.GetLatestTimeframes(new Contract("ES", 0.25)).Entries.Count);
        }
    }
}
