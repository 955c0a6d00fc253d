/*
 * Reduces logged readings to at most MaxCount time-keyed points. Adapt tries groupings from finest
 * to coarsest (none, minute, five minutes, hour, day, month) and returns the first that fits.
 * Month grouping has no limit, so it is the fallback. Each value passes through Convert, so units
 * and offset are applied before any averaging. Units and MaxCount should be set before Adapt is
 * called.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SelveLix.Sensors.Temperature
{
    internal class LocalAdapter
    {
        /// <summary>
        /// Only the exact value "F" converts to Fahrenheit. Any other value keeps Celsius.
        /// </summary>
        public string Units { get; set; }
        public int MaxCount { get; set; }

        /// <summary>
        /// Each grouping returns null when it would produce more than MaxCount points. For example,
        /// with MaxCount 400, 1000 readings spread over the minutes of three hours fail the raw
        /// pass and give at most 180 minute points, so minute grouping is returned.
        /// </summary>
        public Dictionary<DateTime, decimal> Adapt(List<Log> data)
        {
            Dictionary<DateTime, decimal> result = NoLimitGrouping(data);
            if (result == null) result = MinuteGrouping(data);
            if (result == null) result = FiveMinuteGrouping(data);
            if (result == null) result = HourGrouping(data);
            if (result == null) result = DayGrouping(data);
            if (result == null) result = MonthGrouping(data);
            return result;
        }

        private Dictionary<DateTime, decimal> NoLimitGrouping(List<Log> data)
        {
            // With empty data and MaxCount 0 this still succeeds and gives an empty dictionary.
            // Two rows with the same ReadingDate make ToDictionary throw.
            if (data.Count <= MaxCount)
            {
                return data.Select(l => new { l.ReadingDate, l.Temperature, l.Offset })
                    .ToDictionary(k => k.ReadingDate, v => Convert(v.Temperature, v.Offset));
            }
            return null;
        }

        private Dictionary<DateTime, decimal> MinuteGrouping(List<Log> data)
        {
            // Buckets by calendar minute and averages the converted values in each bucket. The key
            // becomes that minute with seconds set to zero.
            var temperatures = data
                .GroupBy(l => new {
                    l.ReadingDate.Year,
                    l.ReadingDate.Month,
                    l.ReadingDate.Day,
                    l.ReadingDate.Hour,
                    l.ReadingDate.Minute
                })
                .Select(dt => new { dt, AverageTemperature = dt.Average(t => Convert(t.Temperature, t.Offset)) })
                .Select(temp => new { temp.dt.Key, temp.AverageTemperature });

            // Count() runs the grouping, and ToDictionary runs it again on success.
            if (temperatures.Count() <= MaxCount)
            {
                return temperatures
                .ToDictionary(k => new DateTime(k.Key.Year, k.Key.Month, k.Key.Day, k.Key.Hour, k.Key.Minute, 0),
                              v => v.AverageTemperature);
            }
            return null;
        }

        private Dictionary<DateTime, decimal> FiveMinuteGrouping(List<Log> data)
        {
            // Each reading goes to the first bound at or above its minute. Minutes 0–5 give 5,
            // 6–10 give 10, and 56–59 give 60.
            int[] intervals = { 5, 10, 15, 20, 25, 30, 35, 40, 45, 50, 55, 60 };

            var temperatures = data
                .GroupBy(l => new {
                    l.ReadingDate.Year,
                    l.ReadingDate.Month,
                    l.ReadingDate.Day,
                    l.ReadingDate.Hour,
                    Minute = intervals.First(item => item >= l.ReadingDate.Minute)
                })
                .Select(dt => new { dt, AverageTemperature = dt.Average(t => Convert(t.Temperature, t.Offset)) })
                .Select(temp => new { temp.dt.Key, temp.AverageTemperature });

            if (temperatures.Count() <= MaxCount)
            {
                return temperatures
                .ToDictionary(k => new DateTime(k.Key.Year, k.Key.Month, k.Key.Day, k.Key.Hour, 0, 0).AddMinutes(k.Key.Minute),
                              v => v.AverageTemperature);
            }
            return null;
        }

        /// <summary>
        /// Averages per clock hour, keyed at minute zero.
        /// </summary>
        private Dictionary<DateTime, decimal> HourGrouping(List<Log> data)
        {
            var temperatures = data
                .GroupBy(l => new { l.ReadingDate.Year, l.ReadingDate.Month, l.ReadingDate.Day, l.ReadingDate.Hour })
                .Select(dt => new { dt, AverageTemperature = dt.Average(t => Convert(t.Temperature, t.Offset)) })
                .Select(temp => new { temp.dt.Key, temp.AverageTemperature });

            if (temperatures.Count() <= MaxCount)
            {
                return temperatures
                .ToDictionary(k => new DateTime(k.Key.Year, k.Key.Month, k.Key.Day, k.Key.Hour, 0, 0),
                              v => v.AverageTemperature);
            }
            return null;
        }

        /// <summary>
        /// Averages per calendar day, keyed at midnight.
        /// </summary>
        private Dictionary<DateTime, decimal> DayGrouping(List<Log> data)
        {
            var temperatures = data
                .GroupBy(l => new { l.ReadingDate.Year, l.ReadingDate.Month, l.ReadingDate.Day })
                .Select(dt => new { dt, AverageTemperature = dt.Average(t => Convert(t.Temperature, t.Offset)) })
                .Select(temp => new { temp.dt.Key, temp.AverageTemperature });

            if (temperatures.Count() <= MaxCount)
            {
                return temperatures
                .ToDictionary(k => new DateTime(k.Key.Year, k.Key.Month, k.Key.Day),
                              v => v.AverageTemperature);
            }
            return null;
        }

        /// <summary>
        /// Averages per calendar month, keyed on the first day.
        /// </summary>
        private Dictionary<DateTime, decimal> MonthGrouping(List<Log> data)
        {
            var temperatures = data
                .GroupBy(l => new { l.ReadingDate.Year, l.ReadingDate.Month })
                .Select(dt => new { dt, AverageTemperature = dt.Average(t => Convert(t.Temperature, t.Offset)) })
                .Select(temp => new { temp.dt.Key, temp.AverageTemperature });

            // This step has no MaxCount check, so Adapt always gets a dictionary from here.
            return temperatures
                .ToDictionary(k => new DateTime(k.Key.Year, k.Key.Month, 1),
                              v => v.AverageTemperature);
        }

        /// <summary>
        /// The offset is added after conversion, so it is in the output units. Rounding to two
        /// places happens only on the Fahrenheit path. Example: 20 °C with offset 0.5 and Units "F"
        /// gives 20 × 1.8 + 32 = 68.00, then 68.5.
        /// </summary>
        private decimal Convert(decimal temperature, decimal offset)
        {
            decimal result = temperature;

            if (Units == "F")
            {
                result = (result * 1.8m) + 32;
                result = Math.Round(result, 2);
            }

            return result + offset;
        }
    }
}
