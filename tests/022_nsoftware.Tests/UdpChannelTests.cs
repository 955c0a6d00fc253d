using System.Threading;
using MibParsing;
using Xunit;

public class UdpChannelTests
{
    class Sink : ILogSink
    {
        public readonly ManualResetEvent Got = new ManualResetEvent(false);
        public byte[] Data; public string Host;
        public void ReportInfo(int code, string text) { }
        public void ReportError() { }
        public void ReportErrorDetail(byte[] data, string host, int port) { Data = data; Host = host; Got.Set(); }
    }

    [Fact]
    public void DatagramGoesBetweenTwoChannelsOnLoopback()
    {
        var sink = new Sink();
        var receiver = new ProxyTransport(sink, new object());
        var sender = new ProxyTransport(null, new object());
        receiver.SetLocalHost("127.0.0.1");
        receiver.SetActive(true);
        sender.SetLocalHost("127.0.0.1");
        sender.SetActive(true);
        try
        {
            sender.SetRemoteHost("127.0.0.1");
            sender.SetRemotePort(receiver.GetLocalPort());
            sender.SendAll(new byte[] { 1, 2, 3 });
            Assert.True(sink.Got.WaitOne(5000));
            Assert.Equal(new byte[] { 1, 2, 3 }, sink.Data);
            Assert.Equal("127.0.0.1", sink.Host);
        }
        finally { sender.SetActive(false); receiver.SetActive(false); }
    }
}
