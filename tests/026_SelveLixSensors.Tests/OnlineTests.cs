using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceModel;
using SelveLix.Common;
using SelveLix.Sensors.Temperature;
using SelveLixCloud;
using Xunit;

namespace SelveLix.Sensors.Tests
{
    public class OnlineTests
    {
        public OnlineTests() { Env.Init(); }

        [Fact]
        public void OnlineHandlerSubmitsAndBridgeReadsTheCloudHistory()
        {
            ServiceHost host = new CloudService(new Dictionary<string, string> { { "ops@example.org", "secret" } }, 10, 30).Open(Program.BaseAddress);
            try
            {
                ulong uid = Devices.GetUniqueID("TA1234").Value;
                string apiKey = Registration.RetrieveAPIKey("ops@example.org", "secret", uid);
                Assert.True(Registration.IsRegistered("ops@example.org", "secret", uid));
                Assert.False(Registration.IsRegistered("ops@example.org", "secret", Devices.GetUniqueID("TB5678").Value));
                OnlineHandler handler = new OnlineHandler(uid, apiKey, new TemperatureSensor("COM3", "TA1234"));
                TemperatureMonitor monitor = new TemperatureMonitor(handler);
                List<string> notified = new List<string>();
                monitor.Notify += (s, e) => notified.Add(((TemperatureNotificationEventArgs)e).Type);

                monitor.Start();
                handler.GetType().GetMethod("InternalRead", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(handler, null);
                monitor.Stop();

                Assert.Equal(new[] { "HighAlarm" }, notified);
                OnlineBridge bridge = new OnlineBridge { DeviceID = uid, APIKey = apiKey };
                Assert.Equal("HighAlarm", bridge.GetMostRecent().State);
                Assert.Equal(new[] { 21.5m, 35m }, bridge.GetReadingsSince(1).OrderBy(r => r.Key).Select(r => r.Value));

                // A key the cloud never issued: the reading is refused, logged, and raises no Read.
                TemperatureMonitor stranger = new TemperatureMonitor(new OnlineHandler(uid, "NOT-ISSUED", new TemperatureSensor("COM3", "TA1234")));
                int reads = 0;
                stranger.Read += (s, e) => reads++;
                stranger.Start();
                stranger.Stop();
                Assert.Equal(0, reads);
                Assert.Contains("not registered under this API key", File.ReadAllText(Env.Dir + "error.log"));
                Assert.Equal(2, bridge.GetReadingsSince(1).Count);
            }
            finally
            {
                host.Close();
            }
        }
    }
}
