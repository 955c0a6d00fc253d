/*
 * Answers status and history queries from local data. The latest status comes from Global.Data,
 * which is filled in by the read event, and history is queried from ta.sdf in LogDirectory and
 * shaped by a LocalAdapter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.Linq;
using System.Linq.Expressions;

namespace SelveLix.Sensors.Temperature
{
    public class LocalBridge : ITemperatureBridge
    {
        public string LogDirectory { get; set; }
        public string Units { get; set; }

        public TemperatureStatus GetMostRecent()
        {
            // Global.Data is null until the first reading arrives.
            if (Global.Data == null)
                return new TemperatureStatus();
            // N2 gives two decimals, e.g. 21.456 becomes "21.46"; State depends only on the alarm
            // flag.
            return new TemperatureStatus()
            {
                Port = Global.Data.Reading.Port,
                Temperature = Global.Data.TemperatureInConfiguredUnits.ToString("N2"),
                DateChecked = Global.Data.Reading.ReadingDate.ToString(),
                State = (Global.Data.Alarm.On) ? "Alarm" : "Normal",
                Units = Global.Data.Units
            };
        }


        public Dictionary<DateTime, decimal> GetReadingsSince(int days)
        {
            string connection = string.Format("Data Source={0}\\{1};Persist Security Info=False;", LogDirectory, "ta.sdf");

            TA context = new TA(connection);
            // Keeps rows newer than now minus days × 24 hours, e.g. days = 7 keeps the past week;
            // they are then sorted oldest first.
            var resultSet = context.Logs.Where(l => l.ReadingDate >= DateTime.Now.Subtract(new TimeSpan(days, 0, 0, 0)));
            var resultList = resultSet.OrderBy(l => l.ReadingDate).ToList();

            // The adapter gets a MaxCount of 400 and the configured Units, and it builds the
            // returned date-to-value dictionary.
            var adapter = new LocalAdapter() { MaxCount = 400, Units = Units };
            return adapter.Adapt(resultList);
        }

        public Dictionary<DateTime, decimal> GetReadingsInRange(DateTime start, DateTime end)
        {
            return null;
        }
    }
}
