/*
 * Tunable sizes, log rolling and retention values for the cluster RocksDB databases, plus
 * option-name strings matching the literals the service passes to SetOptions.
 */
using System;

namespace EvtaTia.ClusterCaching
{
	public class RocksDbSettings
	{
		/// <summary>
		/// Age limit for unused database folders removed at start; zero or negative disables that
		/// cleanup.
		/// </summary>
		public TimeSpan UnusedDatabaseRetention { get; set; } = TimeSpan.FromDays(5);

		public long WriteBufferSize { get; set; } = 4L << 20; // 4194304

		public ulong MaxBytesForLevelBase { get; set; } = 4ul << 20; //4194304

		public ulong TargetFileSizeBase { get; set; } = 2ul << 20; //2097152

		public ulong LogFileTimeToRoll { get; set; } = 3600;// 3600 seconds (1 hour)

		public ulong MaxLogFileSize { get; set; } = 512000;

		public ulong CheckObsoleteFilesPeriodMicros { get; set; } = 120000000;

		public ulong KeepLogFileNumbers { get; set; } = 1;

	}

	public class RocksDbSettingsKeys
	{
		public const string WRITE_BUFFER_SIZE = "write_buffer_size";
		public const string MAX_BYTES_FOR_LEVEL_BASE = "max_bytes_for_level_base";
		public const string TARGET_FILE_SIZE_BASE = "target_file_size_base";
		public const string ESTIMATED_NUMBER_OF_KEYS = "rocksdb.estimate-num-keys";
	}
}
