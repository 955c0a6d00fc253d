/*
 * A source of the latest temperature status and of time-keyed readings, either for a span of days
 * or for a date range.
 */
using System;
using System.Collections.Generic;

namespace SelveLix.Sensors.Temperature
{
    public interface ITemperatureBridge
    {
        TemperatureStatus GetMostRecent();
        Dictionary<DateTime, decimal> GetReadingsSince(int days);
        Dictionary<DateTime, decimal> GetReadingsInRange(DateTime start, DateTime end);
    }
}
