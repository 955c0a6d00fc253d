/*
 * Builds a receiver whose container holds a MockBridge, so readings come from random mock data.
 */
using System;
using SelveLix.Sensors.Temperature;

namespace SelveLix.Console.Utility.Mock
{
	public class MockReceiver : IPCReceiver
	{
		public MockReceiver()
			: base()
		{
			this.Container = new IPCContainer()
				{
					Bridge = new MockBridge()
				};
		}
	}
}
