/*
 * Keeps one RocksDB database per contract under the cluster cache directory and serves candle
 * statistics from it. Before start it creates the cache directory, schedules deletion of an old
 * cache folder and deletes database folders not written within the retention. Writes,
 * flush-and-compact and asynchronous history removal become queued workload requests, while range
 * and latest queries read the database directly on the caller's thread. Every entry point resolves
 * its database through GetCacheInstance and gives up when that returns null. Query and removal
 * times are converted from local time to UTC plus a server hour offset before being turned into
 * keys, and values are written and read with header version 9.
 */
using EvtaTia.BackgroundService;
using EvtaTia.ClusterCaching.Models;
using EvtaTia.Extensions;
using EvtaTia.Service.ClusterCaching;
using EvtaTia.Service.ClusterCaching.Models;
using Microsoft.Extensions.Logging;
using RocksDbSharp;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace EvtaTia.ClusterCaching
{
	public class RocksDbCachingService : ClusterCachingServiceBase<RocksDbPayload, RocksDbCachingService>, EvtaTia.Service.ClusterCaching.IClusterCachingService
	{
        /// <summary>
        /// Settings is required, and the database options built here are reused for every database
        /// opened later. The handler subscribed at the end is removed again in Dispose.
        /// </summary>
        public RocksDbCachingService(RocksDbSettings settings, ILogger logger) : base(logger)
        {
            Settings = settings ?? throw new ArgumentNullException(nameof(settings));

            DefaultCreateDbOptions = new DbOptions()
				.SetCreateIfMissing(true)
				.SetLogFileTimeToRoll(Settings.LogFileTimeToRoll)
				.SetMaxLogFileSize(Settings.MaxLogFileSize)
				.SetDeleteObsoleteFilesPeriodMicros(Settings.CheckObsoleteFilesPeriodMicros)
				.SetKeepLogFileNum(Settings.KeepLogFileNumbers);

			DefaultCreateDbOptions
				.SetWriteBufferSize(unchecked((ulong)Settings.WriteBufferSize))
				.SetMaxBytesForLevelBase(Settings.MaxBytesForLevelBase)
				.SetTargetFileSizeBase(Settings.TargetFileSizeBase);

			_logPrefix = "[" + ServiceTypeName + "]:";
			WorkloadStarted += OnWorkloadStarted;
        }

		public RocksDbSettings Settings { get; }

        protected override void OnBeforeStart()
        {
            // The directory must exist before RemoveUnusedDatabaseDirectories enumerates it.
            var cacheDirectory = DefaultClusterCacheSettings.GetClustersCacheDirectory();
            if (!System.IO.Directory.Exists(cacheDirectory))
			{
                System.IO.Directory.CreateDirectory(cacheDirectory);
			}

			// Old-cache deletion runs later in the background, while unused-database cleanup runs
			// synchronously before the service starts.
			StartOldCacheCleanup();
			RemoveUnusedDatabaseDirectories(cacheDirectory, Settings.UnusedDatabaseRetention);
        }

		/// <summary>
		/// Fires and forgets a task that waits OldCacheCleanupDelay (30 seconds) and then deletes
		/// the old cache folder recursively. Any failure is only logged, because nothing awaits the
		/// task.
		/// </summary>
		private void StartOldCacheCleanup()
		{
			var oldDirectory = DefaultClusterCacheSettings.GetOldClustersCacheDirectory();
			if (!System.IO.Directory.Exists(oldDirectory))
				return;

			_logger.LogInformation("{Prefix} {Message}",
				_logPrefix,
				$"Old cluster cache cleanup scheduled in {OldCacheCleanupDelay.TotalSeconds} seconds: '{oldDirectory}'");

			_ = System.Threading.Tasks.Task.Run(async () =>
			{
				try
				{
					await System.Threading.Tasks.Task.Delay(OldCacheCleanupDelay).ConfigureAwait(false);
					// Checked again because the folder may have gone during the delay.
					if (!System.IO.Directory.Exists(oldDirectory))
						return;

					var directoryInfo = new System.IO.DirectoryInfo(oldDirectory);
					// A reparse point is left in place rather than deleted recursively.
					if ((directoryInfo.Attributes & System.IO.FileAttributes.ReparsePoint) != 0)
					{
						_logger.LogWarning("{Prefix} {Message}",
							_logPrefix,
							"Old cluster cache cleanup skipped reparse point: '" + oldDirectory + "'");
						return;
					}

					System.IO.Directory.Delete(oldDirectory, true);
					_logger.LogInformation("{Prefix} {Message}",
						_logPrefix,
						"Removed old cluster cache directory '" + oldDirectory + "'");
				}
				catch (Exception e)
				{
					_logger.LogWarning(e, "{Prefix} {Message}",
						_logPrefix,
						"Failed to remove old cluster cache directory '" + oldDirectory + "'");
				}
			});
		}

		/// <summary>
		/// Deletes each top-level folder of the cache directory whose last write time is older than
		/// now minus retention. With 5 days of retention and a run at noon UTC on day 10, the
		/// cutoff is noon on day 5, so a folder last written on day 4 is removed and one written on
		/// day 6 is kept. Only IO and access errors are caught per folder; other exceptions leave
		/// the method.
		/// </summary>
		private void RemoveUnusedDatabaseDirectories(string cacheDirectory, TimeSpan retention)
		{
			// Zero or negative retention would put the cutoff at or after now and remove every
			// folder, so it is refused.
			if (retention <= TimeSpan.Zero)
			{
				_logger.LogWarning("{Prefix} {Message}",
					_logPrefix,
					$"Unused database cleanup skipped: invalid retention {retention}");
				return;
			}

			var cutoff = DateTime.UtcNow.Subtract(retention);
			var removed = 0;
			foreach (var directoryPath in System.IO.Directory.EnumerateDirectories(cacheDirectory, "*",
				System.IO.SearchOption.TopDirectoryOnly))
			{
				try
				{
					var directoryInfo = new System.IO.DirectoryInfo(directoryPath);
					if ((directoryInfo.Attributes & System.IO.FileAttributes.ReparsePoint) != 0)
					{
						_logger.LogWarning("{Prefix} {Message}",
							_logPrefix,
							"Unused database cleanup skipped reparse point: " + directoryInfo.FullName);
						continue;
					}

					var timestamp = directoryInfo.LastWriteTimeUtc;
					if (timestamp >= cutoff)
						continue;

					System.IO.Directory.Delete(directoryInfo.FullName, true);
					removed++;
					_logger.LogInformation("{Prefix} {Message}",
						_logPrefix,
						$"Removed unused cluster database '{directoryInfo.Name}'; last write UTC: {timestamp:O}");
				}
				catch (Exception e) when (e is System.IO.IOException ||
					e is UnauthorizedAccessException)
				{
					_logger.LogWarning(e, "{Prefix} {Message}",
						_logPrefix,
						"Failed to remove unused cluster database '" + directoryPath + "'");
				}
			}

			_logger.LogInformation("{Prefix} {Message}",
				_logPrefix,
				$"Unused database cleanup completed; retention: {retention.TotalDays} days, removed: {removed}");
		}

		/// <summary>
		/// Default action for a queued write. Each candle is stored under a key from its start
		/// time, so a candle whose start time is already stored replaces the earlier value. Errors
		/// are logged and returned as a faulted task instead of thrown, and the optional flush and
		/// compaction run only after all candles were put.
		/// </summary>
		protected override Func<Task> CreateWorkload(WorkLoadRequest<RocksDbPayload> request)
		{
			return () =>
			{
				try
				{
					RocksDbPayload payload = request.Payload;
					RocksDb dbInstance = payload.DbInstance;
					foreach (var tfStat in payload.TfStats)
					{
						var key = BinaryTfStatsHelper.GetRocksBinaryKey(tfStat.StartTime, true);

						var buffer = BinaryTfStatsHelper.CreatePayload(tfStat, payload.Step, payload.HeaderVersion);

						dbInstance.Put(key, buffer);
					}
					if (payload.FlushAndCompact)
						FlushAndCompactEntireDb(dbInstance);
					return Task.CompletedTask;
				}
				catch (Exception e)
				{
					_logger.LogError(e, "{Prefix} {Message}", _logPrefix, "Unexpected error - writing TF-stats collection interrupted");
					return Task.FromException(e);
				}
			};
		}

		/// <summary>
		/// Unsubscribes the constructor's handler after base disposal.
		/// </summary>
		protected override void Dispose(bool dispose = true)
		{
			base.Dispose(dispose);
			WorkloadStarted -= OnWorkloadStarted;
		}

		/// <summary>
		/// Looks up the database for an instance name in ManagedCaches, opening it with
		/// DefaultCreateDbOptions in the relative data directory when GetOrAdd needs a new value.
		/// After opening, the three sizing values are also applied as runtime options and file
		/// deletions are enabled. Any exception is logged and turns into null, which every caller
		/// checks before going on.
		/// </summary>
		protected override RocksDb GetCacheInstance(string instanceName)
		{
			try
			{
				return (RocksDb)ManagedCaches.GetOrAdd(instanceName, (dirName) =>
				{
					var dbInstance = RocksDb.Open(DefaultCreateDbOptions, DefaultClusterCacheSettings.GetRelativeClusterDbDataDir(dirName));

					dbInstance.SetOptions(new[] {
						new KeyValuePair<string, string>("write_buffer_size", Settings.WriteBufferSize.ToString()),
						new KeyValuePair<string, string>("max_bytes_for_level_base", Settings.MaxBytesForLevelBase.ToString()),
						new KeyValuePair<string, string>("target_file_size_base", Settings.TargetFileSizeBase.ToString()),
					});

					dbInstance.EnableFileDeletions();

					_logger.LogDebug("{Prefix} {Message}", _logPrefix, "workload progress - created in-memory 1st-level cache (backed by " + dirName + ")");
					return dbInstance;
				});
			}
			catch (Exception e)
			{
				_logger.LogError(e, "{Prefix} {Message}", _logPrefix, "Unexpected error during creation RocksDb instance");
			}
			return null;
		}

		private void OnWorkloadStarted(object sender, WorkloadStartedEventArgs e)
		{
			_logger.LogDebug("{Prefix} {Message}", _logPrefix, "workload started - " + e.PayloadName);
		}

		/// <summary>
		/// Validates input and queues the candles for writing, so nothing is written on this
		/// thread. An empty array is logged and dropped; a database that cannot be opened drops the
		/// request, with the cause logged by GetCacheInstance.
		/// </summary>
		public void AcceptTfStats(IContractInfo contractInfo, TicksCandle[] ticksCandles, bool flushAndCompact = false)
		{
			ArgumentNullException.ThrowIfNull(ticksCandles);
			ArgumentNullException.ThrowIfNull(contractInfo);

			if (ticksCandles.Length == 0)
			{
				_logger.LogWarning("{Prefix} {Message}", _logPrefix, "Empty set ticksCandles passed");
				return;
			}

			var directoryName = GetCacheInstanceName(contractInfo);
			var dbInstance = GetCacheInstance(directoryName);
			if (dbInstance == null)
				return;

			// Header version 9 matches the version DeserializeTicksCandle demands when reading, so
			// entries written here pass that check.
			var payload = new RocksDbPayload(ticksCandles, directoryName, dbInstance, contractInfo.Step, 9, flushAndCompact);

			var work = new WorkLoadRequest<RocksDbPayload>(payload, GetPayloadName(ticksCandles, directoryName));
			Enqueue(work);
		}

		/// <summary>
		/// Queues a flush plus full compaction of the contract's database, or returns without
		/// queuing when the database cannot be opened.
		/// </summary>
		public void FlushAndCompact(IContractInfo contractInfo)
		{
			ArgumentNullException.ThrowIfNull(contractInfo);
			string directoryName = GetCacheInstanceName(contractInfo);
			RocksDb instance = GetCacheInstance(directoryName);
			if (instance == null)
			{
				return;
			}

			var payload = new RocksDbPayload(directoryName, instance);
			var work = new WorkLoadRequest<RocksDbPayload>(payload, "FLUSH+COMPACT " + directoryName);
			// The payload has null TfStats; this action flushes and compacts instead of writing
			// candles and reports errors through a faulted task.
			work.SetCustomWorkload(() =>
			{
				try
				{
					FlushAndCompactEntireDb(instance);
					return Task.CompletedTask;
				}
				catch (Exception e)
				{
					_logger.LogError(e, "{Prefix} {Message}", _logPrefix, directoryName + " - Unexpected error during flush/compact");
					return Task.FromException(e);
				}
			});
			Enqueue(work);
		}

		/// <summary>
		/// Flushes memtables, then compacts the whole key range (null start and end keys) with the
		/// bottommost-level compaction set to BottommostLevelCompactionForce. The native options
		/// handle is destroyed in finally, so it is released even when compaction throws. Runs
		/// synchronously on the calling thread.
		/// </summary>
		private static void FlushAndCompactEntireDb(RocksDb instance)
		{
			instance.Flush(new FlushOptions());

			IntPtr options = Native.Instance.rocksdb_compactoptions_create();
			try
			{
				Native.Instance.rocksdb_compactoptions_set_bottommost_level_compaction(options,
					(byte)BottommostLevelCompactionForce);
				Native.Instance.rocksdb_compact_range_opt(instance.Handle, options, (byte[])null, UIntPtr.Zero, (byte[])null,
					UIntPtr.Zero);
			}
			finally
			{
				Native.Instance.rocksdb_compactoptions_destroy(options);
			}
		}

		/// <summary>
		/// Removes entries older than a local threshold, by default today's local midnight;
		/// DateTime.Now.Date keeps Local kind, so the default passes the check. The threshold is
		/// converted to UTC and shifted by serverTimeOffset hours: local midnight at UTC+2 becomes
		/// 22:00 UTC of the previous day, and an offset of 3 makes it 01:00 UTC.
		/// </summary>
		public RangeRemoveResult RemoveOldHistory(IContractInfo contractInfo, DateTime? threshold = null, TimeSpan? range = null, int serverTimeOffset = 0, bool runAsync = true)
		{
            ArgumentNullException.ThrowIfNull(contractInfo);
            if (threshold is null)
				threshold = DateTime.Now.Date;
			if (threshold.Value.Kind != DateTimeKind.Local)
            {
                throw new ArgumentException("Only local dates are supported");
            }
			threshold = threshold.Value.ToUniversalTime().AddHours(serverTimeOffset);

			return RemoveOldHistoryInternal(contractInfo, threshold.Value, range, runAsync);
		}

		/// <summary>
		/// With runAsync the removal is queued and an asynchronous result is returned at once;
		/// otherwise it runs on the caller's thread and returns actual counts. A database that
		/// cannot be opened gives zero removed and 1 in the last argument.
		/// </summary>
		private RangeRemoveResult RemoveOldHistoryInternal(IContractInfo contractInfo, DateTime threshold, TimeSpan? range, bool runAsync)
		{
			var directoryName = GetCacheInstanceName(contractInfo);
			RocksDb dbInstance = GetCacheInstance(directoryName);
			TimeSpan timeRange = range ?? TimeSpan.Zero;
            if (dbInstance == null)
			{
				return new RangeRemoveResult(threshold, timeRange, 0, 1);
			}
			var payload = new RocksDbPayload(directoryName, dbInstance);
			{
				if (runAsync)
				{
					var work = new WorkLoadRequest<RocksDbPayload>(payload, GetRemovePayloadName(contractInfo, threshold, timeRange));
					work.SetCustomWorkload(CreateRemoveWorkload(work, threshold, range));
					Enqueue(work);
					return RangeRemoveResult.HasRunAsynchronously(threshold, timeRange);
				}
                
                return RemoveDbEntries(payload, threshold, range);
            }
		}

		/// <summary>
		/// Wraps RemoveDbEntries for queued execution; its result is discarded and exceptions
		/// become a faulted task.
		/// </summary>
		private Func<Task> CreateRemoveWorkload(WorkLoadRequest<RocksDbPayload> request, DateTime threshold, TimeSpan? range)
		{
			return () =>
			{
				try
				{
					RemoveDbEntries(request.Payload, threshold, range);
					return Task.CompletedTask;
				}
				catch (Exception e)
				{
					_logger.LogError(e, "{Prefix} {Message}", _logPrefix, "Unexpected error during removing TFs");
					return Task.FromException(e);
				}
			};
		}



		/// <summary>
		/// Deletes keys from threshold minus range up to, but not including, threshold; with no
		/// range the lower bound is the key of DateTime.MinValue, covering all older history. The
		/// first pass only counts entries below threshold for the result, and deletion is a single
		/// DeleteRange (end key excluded) followed by a full flush and compaction. A 2-hour range
		/// with threshold 01:00 removes keys from 23:00 the day before up to just before 01:00.
		/// </summary>
		private RangeRemoveResult RemoveDbEntries(RocksDbPayload payload, DateTime threshold, TimeSpan? range)
        {
			RocksDb dbInstance = payload.DbInstance;
			var binaryFrom = BinaryTfStatsHelper.GetRocksBinaryKey(range.HasValue ? threshold.Subtract(range.Value) : DateTime.MinValue, true);
			var binaryTo = BinaryTfStatsHelper.GetRocksBinaryKey(threshold, true);
			int removalCounter = default;
			// DefaultReadOptions returns a new object on each access, so these bounds apply only
			// to this iterator.
			var options = DefaultReadOptions.SetIterateLowerBound(binaryFrom).SetIterateUpperBound(binaryTo);
			using (var iterator = dbInstance.NewIterator(readOptions: options))
			{
				iterator.Seek(binaryFrom);
				while (iterator.Valid() && iterator.GetKeySpan().GetDateTime(true) < threshold)
				{
					removalCounter++;
					iterator.Next();
				}
			}

			// The last argument is 0 on success and 1 if the delete, write or compaction threw;
			// removalCounter is the pre-counted value either way.
			try
			{
				using (WriteBatch writeBatch = new WriteBatch())
				{
					writeBatch.DeleteRange(binaryFrom, (ulong)binaryFrom.LongLength, binaryTo, (ulong)binaryTo.LongLength);
					dbInstance.Write(writeBatch, DefaultWriteOptions);
				}
				FlushAndCompactEntireDb(dbInstance);

				return new RangeRemoveResult(threshold, range ?? TimeSpan.Zero, removalCounter, 0);
			}
			catch (Exception e)
			{
				_logger.LogError(e, "{Prefix} {Message}", _logPrefix, $"{payload.DirectoryName} - Unexpected error during range-remove/compact older than {threshold}");
				return new RangeRemoveResult(threshold, range ?? TimeSpan.Zero, removalCounter, 1);
			}
		}

		/// <summary>
		/// Reads every key in a time window with one MultiGet. A missing 'to' defaults to now and a
		/// missing 'from' to 1440 minutes (24 hours) before 'to'; both must be Local and are
		/// shifted to server time as in RemoveOldHistory. The result's end is one minute before
		/// 'to', so a 'to' of 10:00 ends at 09:59.
		/// </summary>
		public RangeRequestResult GetRangeTimeframes(IContractInfo contractInfo, RangeTimeArguments timeArguments)
		{
            ArgumentNullException.ThrowIfNull(contractInfo);

            DateTime? fromNullable = timeArguments.From;
            DateTime? toNullable = timeArguments.To;
            int serverTimeOffset = timeArguments.ServerTimeOffset;

            // NOTE: API call should have filled following 'from' and 'to' arguments, but let's make sure
            var to = toNullable ?? DateTime.Now;
			var from = fromNullable ?? to.Subtract(TimeSpan.FromMinutes(1440));

			if ((from.Kind != DateTimeKind.Local || to.Kind != DateTimeKind.Local))
				throw new InvalidOperationException("Only DateTimeKind.Local date time values supported.");

			// NOTE: adding as it is sent by server
			from = from.ToUniversalTime().AddHours(serverTimeOffset);
			to = to.ToUniversalTime().AddHours(serverTimeOffset);

            var requestResult = new RangeRequestResult(from, to.Subtract(TimeSpan.FromMinutes(1)));

            var dbInstance = GetCacheInstance(GetCacheInstanceName(contractInfo));
            if (dbInstance == null)
			{
				return requestResult;
            }

			var keys = BinaryTfStatsHelper.GenerateRocksDbKeys(requestResult, 1);

			// Absent keys come back with null values and are dropped; entries failing the header
			// or step checks are filtered out by IsCorrect.
			var results = dbInstance.MultiGet(keys)
				.Where(kv => kv.Value != null)
				.Select(kv => (DeserializeTicksCandle(kv.Value, contractInfo)));
            requestResult.AddEntries(results.Where(x => x.IsCorrect), false);
			return requestResult;
		}

		/// <summary>
		/// Walks backward from the last key in descending key order, taking up to
		/// numberOfTimeframes entries; 0 means TIME_FRAME_DEFAULT_RANGE and negatives throw. The
		/// counter increments in finally, and entries that fail the checks still count toward the
		/// limit, so the result can hold fewer entries than requested.
		/// </summary>
		public RangeRequestResult GetLatestTimeframes(IContractInfo contractInfo, int numberOfTimeframes = 0)
		{
           ArgumentNullException.ThrowIfNull(contractInfo);
            if (numberOfTimeframes < 0)
				throw new ArgumentException("Parameter numberOfTimeframes must be greater than or equal to zero.", nameof(numberOfTimeframes));
			if (numberOfTimeframes == 0)
				numberOfTimeframes = TIME_FRAME_DEFAULT_RANGE;
            _logger.LogDebug("{Prefix} {Message}", _logPrefix, $"query latest {numberOfTimeframes} cluster timeframes - {contractInfo.GetDispatcherSecurityID()}");

			var directoryName = GetCacheInstanceName(contractInfo);
			var dbInstance = GetCacheInstance(directoryName);
			if (dbInstance == null)
            {
				return new RangeRequestResult();
			}
			var options = DefaultReadOptions;
			var iterator = dbInstance.NewIterator(readOptions: options);
			int counter = 0;
			iterator.SeekToLast();
			List<CachedTfStats> lastTf = new List<CachedTfStats>();
			try
			{
				while (iterator.Valid() && counter < numberOfTimeframes)
				{
                    try
					{
                        var timestamp = iterator.GetKeySpan().GetDateTime(true);
						var tfStats = DeserializeTicksCandle(iterator.GetValueSpan(), contractInfo);
						lastTf.Add(tfStats);
					}
					finally
					{
						iterator.Prev();
                        counter++;
					}
				}
				var result = new RangeRequestResult();
				result.AddEntries(lastTf.Where(x => x.IsCorrect), true);
				return result;
			}
			finally
			{
				iterator.Dispose();
			}
		}

        /// <summary>
        /// Built once in the constructor and shared by every database opened in GetCacheInstance.
        /// </summary>
        private RocksDbSharp.DbOptions DefaultCreateDbOptions { get; }

        /// <summary>
        /// Sync makes each write wait until it is synced to disk; the range delete in
        /// RemoveDbEntries writes with these options.
        /// </summary>
        private RocksDbSharp.WriteOptions DefaultWriteOptions { get; } = new WriteOptions().SetSync(true);

        /// <summary>
        /// A fresh ReadOptions per access, with total-order seek so Seek and SeekToLast do not
        /// depend on any prefix extractor.
        /// </summary>
        private ReadOptions DefaultReadOptions
        {
            get
            {
                return new ReadOptions().SetAsyncIO(true).SetTotalOrderSeek(true);
            }
        }

        /// <summary>
        /// Decodes a stored value and checks it against header version 9 and the contract's exact
        /// price step, returning a marked-incorrect entry when either differs. The checks run only
        /// when decoding did not report failure, and any exception yields a badly-deserialized
        /// marker instead of propagating.
        /// </summary>
        private CachedTfStats DeserializeTicksCandle(ReadOnlySpan<byte> rawValue, IContractInfo contractInfo)
        {
            try
            {
                (bool failed, TicksCandle ticksCandle) = BinaryTfStatsHelper.FromBinary(rawValue, 9, contractInfo.Step, out double priceStep, out int formatHeader);
                if (failed == false)
                {
                    if (formatHeader != 9)
                    {
                        _logger.LogWarning("{Prefix} {Message}", _logPrefix, $"Incorrect header format version - {formatHeader} (expected - {9})");
                        return CachedTfStats.FromIncorrectFormatVersion();
                    }
                    if (priceStep != contractInfo.Step)
                    {
                        _logger.LogWarning("{Prefix} {Message}", _logPrefix, $"Incorrect price step value - {priceStep} (expected {contractInfo.Step})");
                        return CachedTfStats.FromIncorrectPriceStep();
                    }
                }
                return new CachedTfStats(ticksCandle, formatHeader, priceStep, 1);
            }
            catch (Exception e)
            {
                _logger.LogError(e, "{Prefix} {Message}", _logPrefix, "Unexpected error during stats deserialization");
                return CachedTfStats.FromBadlyDeserialization();
            }
        }

        /// <summary>
        /// Passed as the bottommost-level compaction value in FlushAndCompactEntireDb.
        /// </summary>
        private const int BottommostLevelCompactionForce = 2;
        private static readonly TimeSpan OldCacheCleanupDelay = TimeSpan.FromSeconds(30);
        private readonly string _logPrefix;
    }
}
