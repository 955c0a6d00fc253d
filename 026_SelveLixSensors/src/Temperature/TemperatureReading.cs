/*
 * Holds one sensor sample: its port, raw bytes, Celsius value and time; Fahrenheit is computed on
 * each access.
 */
using System;

namespace SelveLix.Sensors.Temperature
{
    public class TemperatureReading
    {
        public string Port { get; internal set; }
        public byte[] RawBytes { get; internal set; }
        public float Celcius { get; internal set; }
        /// <summary>
        /// For example, 25 °C gives 25 × 1.8 + 32 = 77 °F.
        /// </summary>
        public float Fahrenheit { get { return ((Celcius * 1.8f) + 32); } }
        public DateTime ReadingDate { get; internal set; }
    }
}
