using System;
using System.Diagnostics;
using SelveLix.Common;

namespace SelveLix.Sensors.Temperature
{
    /// <summary>
    /// Writes each notification to the event log.
    /// </summary>
    public class EventViewerNotifier : INotifier
    {
        public void Notify(string type, object data)
        {
            TemperatureData temperature = data as TemperatureData;
            try
            {
                string message = string.Format("{0}: {1}{2}", type, temperature.TemperatureInConfiguredUnits, temperature.Units);
                EventLog.WriteEntry("Temperature@lert", message, type == "Normal" ? EventLogEntryType.Information : EventLogEntryType.Warning);
            }
            catch (Exception e)
            {
                ExceptionHandler.Write(e.ToString());
            }
        }

        public void Monitor_TemperatureNotify(object sender, DeviceEventArgs ea)
        {
            TemperatureNotificationEventArgs e = ea as TemperatureNotificationEventArgs;
            Notify(e.Type, e.Data);
        }
    }
}
