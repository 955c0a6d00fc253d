/*
 * Stands in for a temperature bridge by inventing a random reading on each GetMostRecent call. The
 * reading is recorded under the current time and returned as a Fahrenheit status with a randomly
 * chosen Alarm or Normal state. Both history queries ignore their arguments and return the whole
 * recorded dictionary.
 */
using System.Collections.Generic;
using SelveLix.Sensors.Temperature;
using System;

namespace SelveLix.Console.Utility.Mock
{
	public class MockBridge : ITemperatureBridge
	{
		private Dictionary<System.DateTime, decimal> _readings;

		public MockBridge()
		{
			_readings = new Dictionary<System.DateTime, decimal>();
		}

		public TemperatureStatus GetMostRecent()
		{
			double reading = GetMockReading();
			_readings.Add(System.DateTime.Now, Convert.ToDecimal(reading));

			string[] stateStrings = new string[] { "Alarm", "Normal" };

			return new TemperatureStatus()
			{
				Port = "COM1",
				Temperature = string.Format("{0}° F", reading.ToString()),
				DateChecked = System.DateTime.Now.ToString(),
				State = stateStrings[new System.Random((int)DateTime.Now.Ticks).Next(2)]
			};
		}

		public Dictionary<System.DateTime, decimal> GetReadingsSince(int days)
		{
			return _readings;
		}

		public Dictionary<System.DateTime, decimal> GetReadingsInRange(System.DateTime start, System.DateTime end)
		{
			return _readings;
		}

		private double GetMockReading()
		{
			// Next(5000, 10000) gives 5000 to 9999, so readings run from 50.00 to 99.99.
			int reading = new System.Random((int)System.DateTime.Now.Ticks).Next(5000, 10000);
			return (double)reading / 100;
		}
	}
}
