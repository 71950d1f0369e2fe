/*
 * Converts web signal records into stored entities, replacing the whole Signals list on each
 * CreateFromWeb call.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Launcher.Models;

namespace Launcher
{
    public class RealTimeSignalEntity
    {
        public string Url { get; set; }
        public string Symbol { get; set; }
        public SignalSide Side { get; set; }
        [StringLength(50)]
        public string Culture { get; set; }
        public DateTime Created { get; set; }
    }

    public class RealTimeSignalsContent
    {
        private readonly string _name = "RealTimeSignalsContent";
        public string Name => _name;

        /// <summary>
        /// Null until CreateFromWeb has run.
        /// </summary>
        public List<RealTimeSignalEntity> Signals { get; set; }

        public void CreateFromWeb(List<RealTimeSignal> web)
        {
            var result = new List<RealTimeSignalEntity>();
            foreach (var s in web)
            {

                // Enum.Parse is case-sensitive here and throws on a side name that SignalSide
                // lacks. Since Signals is only assigned after the loop, a failure leaves the
                // previous list in place.
                var entity = new RealTimeSignalEntity()
                {
                    Url = s.url,
                    Symbol = s.symbol,
                    Side = (SignalSide)Enum.Parse(typeof(SignalSide), s.side),
                    Culture = s.culture,
                    Created = s.created,
                };
                result.Add(entity);
            }
            Signals = result;
        }
    }
}
