using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.ServiceModel;
using System.Threading;
using SelveLix.Sensors.Temperature;
using Xunit;

namespace SelveLix.Tests
{
    /// <summary>
    /// The service as its host runs it: settings file, stand-in device list, SMTP stand-in on 127.0.0.1,
    /// then OnStart/OnStop (protected, reached by reflection as mono-service reaches them).
    /// </summary>
    public sealed class ServiceFixture : IDisposable
    {
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "slx-" + Guid.NewGuid().ToString("N"));
        public readonly string IpcAddress;
        public readonly List<string> Mails = new List<string>();
        private readonly TcpListener _smtp = new TcpListener(IPAddress.Loopback, 0);
        private TemperatureService _service;

        public ServiceFixture()
        {
            Directory.CreateDirectory(Dir);
            _smtp.Start();
            new Thread(ServeSmtp) { IsBackground = true }.Start();
            IpcAddress = "http://127.0.0.1:" + FreePort() + "/TA.v4/TA/TA.Instance";

            File.WriteAllText(Path.Combine(Dir, "devices.txt"), "TA1234 1A2B COM3 21.5,22,35");
            File.WriteAllText(Path.Combine(Dir, "settings.xml"), $@"<Settings>
  <Monitor><Serial>TA1234</Serial><Units>C</Units><Interval>1</Interval><LowAlarm>10</LowAlarm><HighAlarm>30</HighAlarm></Monitor>
  <Logging><LogDirectory>{Dir}</LogDirectory><EnableFileLog>true</EnableFileLog><EnableGraphLog>true</EnableGraphLog></Logging>
  <Email><EmailFrom>ta@127.0.0.1</EmailFrom><EmailTo>ops@127.0.0.1</EmailTo><SmtpServer>127.0.0.1</SmtpServer><SmtpPort>{((IPEndPoint)_smtp.LocalEndpoint).Port}</SmtpPort><AttachGraph>true</AttachGraph></Email>
  <Shutdown><EnableShutdown>true</EnableShutdown><ShutdownMinutes>0</ShutdownMinutes></Shutdown>
</Settings>");
            Environment.SetEnvironmentVariable("SELVELIX_SETTINGS", Path.Combine(Dir, "settings.xml"));
            Environment.SetEnvironmentVariable("FTDI_DEVICES", Path.Combine(Dir, "devices.txt"));
            Environment.SetEnvironmentVariable("SELVELIX_IPC", IpcAddress);
        }

        public void Start()
        {
            if (_service != null) return;
            _service = new TemperatureService();
            Invoke("OnStart", new object[] { null });
        }

        public void Stop()
        {
            Invoke("OnStop", null);
            _service = null;
        }

        public string[] FileLog()
        {
            string file = Path.Combine(Dir, "TEMPERATURE-" + DateTime.Now.ToString("yyyy-MM-dd") + ".log");
            return File.Exists(file) ? File.ReadAllLines(file) : new string[0];
        }

        public static void WaitFor(Func<bool> condition)
        {
            for (int i = 0; i < 100 && !condition(); i++) Thread.Sleep(100);
            Assert.True(condition());
        }

        private void Invoke(string name, object[] args)
        {
            typeof(TemperatureService).GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(_service, args);
        }

        private static int FreePort()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        private void ServeSmtp()
        {
            try
            {
                while (true)
                {
                    using (TcpClient client = _smtp.AcceptTcpClient())
                    using (StreamReader reader = new StreamReader(client.GetStream()))
                    using (StreamWriter writer = new StreamWriter(client.GetStream()) { AutoFlush = true, NewLine = "\r\n" })
                    {
                        client.ReceiveTimeout = 5000;
                        writer.WriteLine("220 stand-in");
                        string line, mail = null;
                        while ((line = reader.ReadLine()) != null)
                        {
                            if (mail != null)
                            {
                                if (line == ".") { lock (Mails) Mails.Add(mail); mail = null; writer.WriteLine("250 queued"); }
                                else mail += line + "\n";
                            }
                            else if (line.StartsWith("DATA")) { mail = ""; writer.WriteLine("354 go on"); }
                            else if (line.StartsWith("QUIT")) { writer.WriteLine("221 bye"); break; }
                            else writer.WriteLine("250 ok");
                        }
                    }
                }
            }
            catch (Exception) { }
        }

        public void Dispose()
        {
            if (_service != null) Stop();
            _smtp.Stop();
        }
    }

    public class ServiceTests : IClassFixture<ServiceFixture>
    {
        private readonly ServiceFixture _fx;

        public ServiceTests(ServiceFixture fx)
        {
            _fx = fx;
            _fx.Start();
        }

        [Fact]
        public void ReadsTheSensorOnItsInterval()
        {
            ServiceFixture.WaitFor(() => _fx.FileLog().Length >= 3);
            Assert.EndsWith(",21.5", _fx.FileLog()[0]);
            Assert.Equal("COM3", Global.Data.Reading.Port);
        }

        [Fact]
        public void LogsEachReadingToFileDatabaseAndGraph()
        {
            ServiceFixture.WaitFor(() => DatabaseChecker.GetLogCount(_fx.Dir) >= 3);
            Assert.True(File.Exists(Path.Combine(_fx.Dir, "graph.png")));
            Assert.NotEmpty(_fx.FileLog());
        }

        [Fact]
        public void HighAlarmSendsEmailWithGraph()
        {
            ServiceFixture.WaitFor(() => { lock (_fx.Mails) return _fx.Mails.Count > 0; });
            string mail = _fx.Mails[0];
            Assert.Contains("HighAlarm: 35.00C", mail);
            Assert.Contains("graph.png", mail);
        }

        [Fact]
        public void ShutdownAfterAlarmReachesOnlyTheWindowsCall()
        {
            string errors = Path.Combine(_fx.Dir, "error.log");
            ServiceFixture.WaitFor(() => File.Exists(errors) && File.ReadAllText(errors).Contains("advapi32"));
        }

        [Fact]
        public void AnswersHistoryOverTheIpcContract()
        {
            ServiceFixture.WaitFor(() => DatabaseChecker.GetLogCount(_fx.Dir) >= 3);
            ITemperatureIPC ipc = ChannelFactory<ITemperatureIPC>.CreateChannel(new BasicHttpBinding(), new EndpointAddress(_fx.IpcAddress));

            Dictionary<DateTime, decimal> history = ipc.GetReadingsSince(1);
            Assert.Equal(21.5m, history.OrderBy(h => h.Key).First().Value);
            Assert.Equal("Alarm", ipc.GetMostRecent().State);
            ((ICommunicationObject)ipc).Close();
        }

        [Fact]
        public void StopsCleanly()
        {
            ServiceFixture.WaitFor(() => _fx.FileLog().Length >= 1);
            _fx.Stop();
            int lines = _fx.FileLog().Length;
            Thread.Sleep(1500);
            Assert.Equal(lines, _fx.FileLog().Length);
            ITemperatureIPC ipc = ChannelFactory<ITemperatureIPC>.CreateChannel(new BasicHttpBinding(), new EndpointAddress(_fx.IpcAddress));
            Assert.ThrowsAny<CommunicationException>(() => ipc.GetMostRecent());
        }
    }
}
