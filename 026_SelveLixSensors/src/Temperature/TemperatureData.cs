using SelveLix.Common;

namespace SelveLix.Sensors.Temperature
{
    /// <summary>
    /// A reading with the alarm state and the configured units, offset and limits.
    /// </summary>
    public class TemperatureData
    {
        public TemperatureReading Reading { get; set; }
        public Alarm Alarm { get; set; }

        public string Units { get { return SettingsWrapper.Monitor.Units; } }
        public decimal Offset { get { return SettingsWrapper.Monitor.Offset; } }
        public double LowAlarm { get { return SettingsWrapper.Monitor.LowAlarm; } }
        public double HighAlarm { get { return SettingsWrapper.Monitor.HighAlarm; } }

        public float TemperatureInConfiguredUnits
        {
            get { return ((Units == "F") ? Reading.Fahrenheit : Reading.Celcius) + (float)Offset; }
        }
    }

    public class TemperatureReadEventArgs : DeviceEventArgs
    {
        public TemperatureData Data { get; set; }
    }

    public class TemperatureNotificationEventArgs : DeviceEventArgs
    {
        public string Type { get; set; }
        public TemperatureData Data { get; set; }
    }
}
