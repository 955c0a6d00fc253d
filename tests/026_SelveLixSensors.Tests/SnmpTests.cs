using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using SelveLix.Sensors.Temperature;
using Xunit;

namespace SelveLix.Sensors.Tests
{
    public class SnmpTests
    {
        public SnmpTests() { Env.Init(); }

        private static TemperatureData Reading()
        {
            return new TemperatureData { Alarm = new Alarm(), Reading = new TemperatureReading { Port = "COM3", Celcius = 21.5f, ReadingDate = DateTime.Now } };
        }

        [Fact]
        public void SnmpServerAnswersAGetForTheCurrentReading()
        {
            Global.Data = Reading();
            new SnmpReceiver();
            // The agent binds the host's own address by default; the test keeps it on loopback.
            SnmpController.Agent.Active = false;
            SnmpController.Agent.LocalHost = "127.0.0.1";
            SnmpController.Agent.Active = true;
            // SNMPv2c GET, community "public", request id 1, for 1.3.6.1.4.1.27297.1.2 (the temperature).
            byte[] get = { 0x30, 0x28, 0x02, 0x01, 0x01, 0x04, 0x06, (byte)'p', (byte)'u', (byte)'b', (byte)'l', (byte)'i', (byte)'c',
                0xA0, 0x1B, 0x02, 0x01, 0x01, 0x02, 0x01, 0x00, 0x02, 0x01, 0x00, 0x30, 0x10, 0x30, 0x0E,
                0x06, 0x0A, 0x2B, 0x06, 0x01, 0x04, 0x01, 0x81, 0xD5, 0x21, 0x01, 0x02, 0x05, 0x00 };
            using (UdpClient manager = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                manager.Client.ReceiveTimeout = 5000;
                manager.Send(get, get.Length, new IPEndPoint(IPAddress.Loopback, 161));
                IPEndPoint from = null;
                byte[] response = manager.Receive(ref from);
                Assert.Contains("71.20", Encoding.ASCII.GetString(response));
            }
        }

        [Fact]
        public void StatusBeforeTheFirstReadingIsEmpty()
        {
            Global.Data = null;
            Assert.Null(new LocalBridge().GetMostRecent().State);
        }

        [Fact]
        public void SnmpAlertEndsAtTheAgentsLicenceCheck()
        {
            SnmpNotifier notifier = new SnmpNotifier("127.0.0.1", 16200, "public");
            Exception refused = Record.Exception(() => notifier.Notify("HighAlarm", Reading()));
            Assert.Contains("licen", refused.Message.ToLowerInvariant());
        }
    }
}
