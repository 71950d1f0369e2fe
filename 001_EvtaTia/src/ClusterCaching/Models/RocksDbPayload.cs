/*
 * Immutable bundle handed to queued cache work: candles to write, the target database and its
 * directory, the price step and header version for encoding, and a flush-and-compact flag.
 */
using RocksDbSharp;

namespace EvtaTia.ClusterCaching.Models
{
	public readonly struct RocksDbPayload
	{
		/// <summary>
		/// Carries null candles and -1 for step and version, for work that writes nothing.
		/// </summary>
		public RocksDbPayload(string directoryName, RocksDb dbInstance) : this(null, directoryName, dbInstance, -1, -1)
		{
		}

		public RocksDbPayload(TicksCandle[] tfStats, string directoryName, RocksDb dbInstance, double step, 
			int headerVersion, bool flushAndCompact = false)
		{
			this.TfStats = tfStats;
			this.DirectoryName = directoryName;
			this.DbInstance = dbInstance;
			this.Step = step;
			this.HeaderVersion = headerVersion;
			this.FlushAndCompact = flushAndCompact;
		}

		public TicksCandle[] TfStats { get; }
		public string DirectoryName { get; }
		public RocksDb DbInstance { get; }
		public double Step { get; }
		public int HeaderVersion { get; }
		public bool FlushAndCompact { get; }
	}
}
