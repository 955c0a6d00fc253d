using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Xml;
using SelveLix.Console;
using System.Threading.Tasks;
using SelveLix.Console.Utility;
using SelveLix.Console.Utility.Mock;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class ConsoleTests
{
    internal static int FreePort()
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return port;
    }

    [Fact]
    public void StatusAndChartComeFromTheServiceOverIpc()
    {
        // The service side is 025's own MockReceiver (IPCReceiver over MockBridge), served at SELVELIX_IPC as under Mono.
        Environment.SetEnvironmentVariable("SELVELIX_IPC", "http://127.0.0.1:" + FreePort() + "/TA.v4/TA/TA.Instance");
        var receiver = new MockReceiver();
        receiver.Start();
        try
        {
            var wrapper = new IPCWrapper();
            var status = wrapper.GetMostRecent();
            Assert.True(wrapper.IsInitialized);
            Assert.Equal("COM1", status.Port);
            Assert.EndsWith("° F", status.Temperature);
            var points = ChartAdapter.Adapt(wrapper.GetReadingsSince(1));
            Assert.Single(points);
            Assert.InRange(points[0].Y, 50m, 99.99m);
            var unordered = new System.Collections.Generic.Dictionary<DateTime, decimal> { { DateTime.Today, 2m }, { DateTime.Today.AddDays(-1), 1m } };
            Assert.Equal(1m, ChartAdapter.Adapt(unordered)[0].Y);
        }
        finally
        {
            receiver.Stop();
            Environment.SetEnvironmentVariable("SELVELIX_IPC", null);
        }
    }

    [Fact]
    public void NoServiceGivesNoReadingAndDropsTheProxy()
    {
        Environment.SetEnvironmentVariable("SELVELIX_IPC", "http://127.0.0.1:" + FreePort() + "/TA.v4/TA/TA.Instance");
        try
        {
            var wrapper = new IPCWrapper();
            Assert.Null(wrapper.GetMostRecent());
            Assert.False(wrapper.IsInitialized);
        }
        finally
        {
            Environment.SetEnvironmentVariable("SELVELIX_IPC", null);
        }
    }

    [Fact]
    public async Task TestEmailIsFormattedAndSent()
    {
        var smtp = new TcpListener(IPAddress.Loopback, 0);
        smtp.Start();
        Task<string> served = Task.Run(() =>
        {
            using (TcpClient client = smtp.AcceptTcpClient())
            using (var reader = new StreamReader(client.GetStream()))
            using (var writer = new StreamWriter(client.GetStream()) { AutoFlush = true, NewLine = "\r\n" })
            {
                client.ReceiveTimeout = 5000;
                writer.WriteLine("220 stand-in");
                string line, mail = null, all = "";
                while ((line = reader.ReadLine()) != null)
                {
                    if (mail != null)
                    {
                        if (line == ".") { all += mail; mail = null; writer.WriteLine("250 queued"); }
                        else mail += line + "\n";
                    }
                    else if (line.StartsWith("DATA")) { mail = ""; writer.WriteLine("354 go on"); }
                    else if (line.StartsWith("QUIT")) { writer.WriteLine("221 bye"); break; }
                    else { all += line + "\n"; writer.WriteLine("250 ok"); }
                }
                return all;
            }
        });
        try
        {
            var notifier = new TestEmailNotifier
            {
                From = "ta@127.0.0.1", AlertTo = "ops@127.0.0.1", SMTP = "127.0.0.1",
                Port = ((IPEndPoint)smtp.LocalEndpoint).Port, SMTPUsername = "", SMTPPassword = "", IsSecure = false
            };
            notifier.SendTest("Now {Current} (low {Low}, high {High})", "Test {Current}", 70.5f, 50, 90);
            Assert.Same(served, await Task.WhenAny(served, Task.Delay(10000)));
            string all = await served;
            Assert.Contains("RCPT TO:<ops@127.0.0.1>", all);
            Assert.Contains("Subject: Test 70.5", all);
            Assert.Contains("Now 70.5 (low 50, high 90)", all);
        }
        finally { smtp.Stop(); }
    }

    [Fact]
    public void TestEmailToAClosedServerThrowsToTheDialog()
    {
        var notifier = new TestEmailNotifier { From = "ta@127.0.0.1", AlertTo = "ops@127.0.0.1", SMTP = "127.0.0.1", Port = FreePort() };
        // MainWindow's worker catches this and shows "Message failed...".
        Assert.ThrowsAny<Exception>(() => notifier.SendTest("m", "s", 70, 50, 90));
    }

    [Fact]
    public void ServiceControllerWithoutTheServiceReportsNotFound()
    {
        var service = new ServiceWrapper();
        // null is the "NotFound" state MainWindow shows; Restart then does nothing.
        Assert.Null(service.IsRunning);
        service.Restart();
    }

    [Fact]
    public void UpdateCheckAnnouncesOnlyANewerVersion()
    {
        // App.OnStartup's check: the reply of the versioning URL goes through ProcessUpdates.
        var tracker = new VersionTracker();
        NewVersionEventArguments announced = null;
        tracker.NewVersionAvailable += (sender, nvea) => announced = nvea;
        MethodInfo process = typeof(VersionTracker).GetMethod("ProcessUpdates", BindingFlags.NonPublic | BindingFlags.Instance);
        var reply = new XmlDocument();
        reply.LoadXml("<TELLAVEL><Version>4.5.0</Version><URL>http://127.0.0.1/same</URL></TELLAVEL>");
        process.Invoke(tracker, new object[] { reply });
        Assert.Null(announced);
        reply.LoadXml("<TELLAVEL><Version>4.6.1</Version><URL>http://127.0.0.1/new</URL></TELLAVEL>");
        process.Invoke(tracker, new object[] { reply });
        Assert.Equal("4.6.1", announced.NewVersion);
        Assert.Equal("http://127.0.0.1/new", announced.NewLocation);
    }
}
