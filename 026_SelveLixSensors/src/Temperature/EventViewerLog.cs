/*
 * Writes each temperature reading, in the configured units, as an information entry in the Windows
 * event log.
 */
using System;
using System.Diagnostics;

using SelveLix.Common;

namespace SelveLix.Sensors.Temperature
{
    public class EventViewerLog
    {
        /// <summary>
        /// The args cast sits outside the try. If ea is not a TemperatureReadEventArgs, the null
        /// dereference reaches the caller instead of ExceptionHandler.
        /// </summary>
        public void Monitor_TemperatureRead(object sender, DeviceEventArgs ea)
        {
            TemperatureData temperature = (ea as TemperatureReadEventArgs).Data;

            try
            {
                string message = string.Format("Temperature reading: {0}{1}", temperature.TemperatureInConfiguredUnits, temperature.Units);

                EventLog eventLog = new EventLog();
                eventLog.Source = "Bralazo";
                // Every entry uses event id 1100.
                eventLog.WriteEntry(message, EventLogEntryType.Information, 1100);
            }
            catch (Exception e)
            {
                ExceptionHandler.Write(e.ToString());
            }
        }
    }
}
