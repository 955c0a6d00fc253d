/*
 * Stores each temperature reading as a row in a local database file. The constructor makes sure
 * the file exists in the given directory and builds the connection string from that path. The read
 * handler then uses that connection string to add one row per event.
 */
using System;
using System.Data.Linq;
using System.IO;

using SelveLix.Common;

namespace SelveLix.Sensors.Temperature
{
    public class DatabaseLog
    {
        private string _connectionString;

        /// <summary>
        /// The database file must exist before the connection string is used, so creating it comes
        /// first. An existing file is left to the checker.
        /// </summary>
        public DatabaseLog(string logDirectory)
        {
            string databaseLog = Path.Combine(logDirectory, "ta.sdf");
            DatabaseChecker.CreateDatabaseIfNecessary(databaseLog);
            _connectionString = string.Format("Data Source={0};Persist Security Info=False;", databaseLog);
        }

        /// <summary>
        /// Opens a new context and submits one row for each reading. The row holds the raw Celsius
        /// value and the sensor offset unadjusted; LocalAdapter applies the units and offset when
        /// the rows are read back. Any failure, including a wrong event-args type, is written to
        /// ExceptionHandler and not rethrown to the event raiser.
        /// </summary>
        public void Monitor_TemperatureRead(object sender, DeviceEventArgs ea)
        {
            try
            {
                TemperatureData temperature = (ea as TemperatureReadEventArgs).Data;

                Log log = new Log();
                // The row is stamped with local time at the moment it is logged, not a time
                // carried by the reading.
                log.ReadingDate = DateTime.Now;
                log.Temperature = Convert.ToDecimal(temperature.Reading.Celcius);
                log.Raw = new Binary(temperature.Reading.RawBytes);
                log.Offset = temperature.Offset;

                TA context = new TA(_connectionString);
                context.Logs.InsertOnSubmit(log);
                context.SubmitChanges();
            }
            catch (Exception e)
            {
                ExceptionHandler.Write(e.ToString());
            }
        }
    }
}
