using System;
using System.Collections.Generic;

namespace EvtaTia.ClusterCaching
{
    /// <summary>
    /// One timeframe of trades: prices, buy/sell totals and volume per price level (clusters).
    /// </summary>
    public class TicksCandle
    {
        /// <summary>
        /// Only StartTime is fixed here. Prices and totals stay 0 and the clusters stay empty until
        /// Initialize.
        /// </summary>
        public TicksCandle(DateTime startTime)
        {
            StartTime = startTime;
        }

        public DateTime StartTime { get; }
        public double OpenPrice { get; private set; }
        public double ClosePrice { get; private set; }
        public double HighPrice { get; private set; }
        public double LowPrice { get; private set; }
        public double BuyTotal { get; private set; }
        public double SellTotal { get; private set; }
        public double BuyTotalDP { get; private set; }
        public double SellTotalDP { get; private set; }
        /// <summary>
        /// Keys are prices held as doubles, so a lookup must use the exact stored value, not a
        /// recomputed one.
        /// </summary>
        public Dictionary<double, double> BuyClusters { get; private set; } = new();
        public Dictionary<double, double> SellClusters { get; private set; } = new();
        public Dictionary<double, double> BuyClustersDP { get; private set; } = new();
        public Dictionary<double, double> SellClustersDP { get; private set; } = new();
        /// <summary>
        /// Stays (0, 0) until Initialize sets it.
        /// </summary>
        public KeyValuePair<double, double> MaxCluster { get; private set; }

        /// <summary>
        /// The dictionaries are stored by reference, not copied, so later changes by the caller
        /// show in the candle. A null argument replaces the empty default with null.
        /// </summary>
        public void Initialize(double open, double close, double high, double low, double buyTotal, double sellTotal,
            double buyTotalDP, double sellTotalDP, Dictionary<double, double> buyClusters, Dictionary<double, double> sellClusters,
            Dictionary<double, double> buyClustersDP, Dictionary<double, double> sellClustersDP, KeyValuePair<double, double> maxCluster)
        {
            OpenPrice = open;
            ClosePrice = close;
            HighPrice = high;
            LowPrice = low;
            BuyTotal = buyTotal;
            SellTotal = sellTotal;
            BuyTotalDP = buyTotalDP;
            SellTotalDP = sellTotalDP;
            BuyClusters = buyClusters;
            SellClusters = sellClusters;
            BuyClustersDP = buyClustersDP;
            SellClustersDP = sellClustersDP;
            MaxCluster = maxCluster;
        }
    }
}
