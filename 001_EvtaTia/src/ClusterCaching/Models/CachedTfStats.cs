using EvtaTia.ClusterCaching;

namespace EvtaTia.Service.ClusterCaching.Models
{
    /// <summary>
    /// A candle read from the cache, or the reason it could not be used.
    /// </summary>
    public class CachedTfStats
    {
        public CachedTfStats(TicksCandle tfStats, int formatVersion, double priceStep, int timeFrameSize)
        {
            TfStats = tfStats;
            FormatVersion = formatVersion;
            PriceStep = priceStep;
        }

        private CachedTfStats(string error)
        {
            Error = error;
        }

        public TicksCandle TfStats { get; }
        public int FormatVersion { get; }
        public double PriceStep { get; }
        /// <summary>Why the entry is incorrect; null when it is correct.</summary>
        public string Error { get; }
        public bool IsCorrect => Error == null && TfStats != null;

        public static CachedTfStats FromIncorrectFormatVersion() => new("Incorrect format version");

        public static CachedTfStats FromIncorrectPriceStep() => new("Incorrect price step");

        public static CachedTfStats FromBadlyDeserialization() => new("Deserialization failed");
    }
}
