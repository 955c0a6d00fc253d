using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using SelveLix.Sensors.Fenvovan;

namespace SelveLix.Sensors.Temperature
{
    /// <summary>
    /// Thins the online history to at most MaxCount points by keeping every n-th reading.
    /// </summary>
    internal class OnlineAdapter
    {
        public int MaxCount { get; set; }

        public Dictionary<DateTime, decimal> Adapt(Dictionary<DateTime, DeviceStatus> readings)
        {
            var ordered = readings.OrderBy(r => r.Key).ToList();
            int step = Math.Max(1, (ordered.Count + MaxCount - 1) / MaxCount);
            return ordered.Where((r, i) => i % step == 0)
                .ToDictionary(r => r.Key, r => decimal.Parse(r.Value.Value, CultureInfo.InvariantCulture));
        }
    }
}
