/*
 * Turns a dictionary of timestamped readings into a list of chart points in time order.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SelveLix.Console.Utility
{
    public class TemperatureDataPoint 
    {
        public DateTime X 
        {
            get;
            set;
        }

        public decimal Y
        {
            get;
            set;
        }
    }

    static class ChartAdapter
    {
        public static List<TemperatureDataPoint> Adapt(Dictionary<DateTime, decimal> points)
        {
            // Each entry becomes one point, with X from the key and Y from the value. orderby
            // sorts by timestamp, and an empty dictionary gives an empty list.
            return (from p in points
                    orderby p.Key
                    select new TemperatureDataPoint { X = p.Key, Y = p.Value }).ToList<TemperatureDataPoint>();
        }
    }
}
