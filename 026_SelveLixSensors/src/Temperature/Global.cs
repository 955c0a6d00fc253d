/*
 * Keeps the most recent temperature data in a static field, overwritten by the read-event handler
 * on every reading.
 */
using SelveLix.Common;

namespace SelveLix.Sensors.Temperature
{
    public static class Global
    {
        public static TemperatureData Data;

        public static void Device_TemperatureRead(object sender, DeviceEventArgs ea)
        {
            Data = (ea as TemperatureReadEventArgs).Data;
        }
    }
}
