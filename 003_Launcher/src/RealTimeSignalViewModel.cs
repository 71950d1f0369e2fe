/*
 * Holds one real-time signal for display: symbol, link, direction and creation time.
 */
using System;

namespace Launcher
{
    public class RealTimeSignalViewModel
    {
        public string Symbol { get; set; }
        public Uri Uri { get; set; }
        public bool IsUpSide { get; set; }
        public DateTime Created { get; set; }
    }
}
