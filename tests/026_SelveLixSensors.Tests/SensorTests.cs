using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SelveLix.Common;
using SelveLix.Sensors.Temperature;
using Xunit;

namespace SelveLix.Sensors.Tests
{
    public class SensorTests
    {
        public SensorTests() { Env.Init(); }

        [Fact]
        public void SensorReadsTheDeviceFoundByItsSerial()
        {
            Assert.Equal("COM4", Devices.GetAvailablePorts()["TB5678"]);
            Assert.Equal(11555000000000000255UL, Devices.GetUniqueID("TB5678"));
            using (TemperatureSensor sensor = new TemperatureSensor("COM4", "TB5678"))
            {
                TemperatureReading reading = (TemperatureReading)sensor.Read();
                Assert.Equal(21.5f, reading.Celcius);
                Assert.Equal(new byte[] { 0x01, 0x58 }, reading.RawBytes);
                TemperatureData data = new TemperatureData { Reading = reading, Alarm = new Alarm() };
                Assert.Equal(71.2f, data.TemperatureInConfiguredUnits, 3);
            }
        }

        [Fact]
        public void UnknownDeviceIsReported()
        {
            Assert.Null(Devices.GetUniqueID("NOPE"));
            Assert.Throws<InvalidOperationException>(() => new TemperatureSensor(null, "NOPE").Read());
        }

        [Fact]
        public void XmlLogHoldsTheLatestReading()
        {
            TemperatureReading reading = new TemperatureReading { Port = "COM3", Celcius = 30f, ReadingDate = DateTime.Now };
            new XmlLog(Env.Dir, "v4").Monitor_TemperatureRead(this, new TemperatureReadEventArgs { Data = new TemperatureData { Reading = reading, Alarm = new Alarm() } });
            string xml = File.ReadAllText(Env.Dir + "index.xml");
            Assert.Contains("val=\"86.5F\"", xml);
            Assert.Contains("<alarm tripped=\"False\">", xml);
        }

        [Fact]
        public void LocalAdapterThinsToMinutesInDisplayUnits()
        {
            DateTime start = new DateTime(2026, 1, 1, 8, 0, 0);
            List<Log> logs = Enumerable.Range(0, 120).Select(i => new Log { ReadingDate = start.AddSeconds(i * 10), Temperature = i < 6 ? 20m : 25m, Offset = 0.5m }).ToList();

            Dictionary<DateTime, decimal> points = new LocalAdapter { MaxCount = 50, Units = "F" }.Adapt(logs);

            Assert.Equal(20, points.Count);
            Assert.Equal(68.5m, points[start]);
            Assert.Equal(77.5m, points[start.AddMinutes(19)]);
        }

        [Fact]
        public void FiveMinuteGroupingPutsTheLastMinutesInTheNextHour()
        {
            DateTime start = new DateTime(2026, 1, 1, 8, 56, 0);
            List<Log> logs = Enumerable.Range(0, 3).Select(i => new Log { ReadingDate = start.AddMinutes(i), Temperature = 20m }).ToList();

            Dictionary<DateTime, decimal> points = new LocalAdapter { MaxCount = 2, Units = "C" }.Adapt(logs);

            Assert.Equal(new[] { new DateTime(2026, 1, 1, 9, 0, 0) }, points.Keys);
        }

        [Fact]
        public void ScriptRunsWithTheReadingAsAlert()
        {
            string script = Env.Dir + "alert.ps1";
            File.WriteAllText(script, "throw $Alert.Reading.Port");
            TemperatureReading reading = new TemperatureReading { Port = "COM-SCRIPT", Celcius = 30f };

            new ScriptEngine { ScriptFile = script }.Monitor_TemperatureRead(this, new TemperatureReadEventArgs { Data = new TemperatureData { Reading = reading, Alarm = new Alarm() } });

            Assert.Contains("COM-SCRIPT", File.ReadAllText(Env.Dir + "error.log"));
        }
    }
}
