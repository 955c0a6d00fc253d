using System.Collections.Generic;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using TlsHandshake;
using Xunit;

// The asynchronous SysLog component's engine (SyslogClient, created in the component's constructor behind the
// licence check): a message over UDP on 127.0.0.1 to a receiving engine, then a packet that is no syslog message;
// and a line-framed message to the engine listening in TCP mode.
public class AsyncSysLogTests {
	class Sink : ISyslogEvents {
		public readonly List<string> Got = new List<string>();
		public readonly List<string> Stamps = new List<string>();
		public readonly SemaphoreSlim Arrived = new SemaphoreSlim(0);
		public Task FirePacketIn(int facilityCode, string facility, int severityCode, string severity, string timestamp, string hostname, string message, bool conforms, byte[] packet, string sourceAddress, int sourcePort, CancellationToken t) {
			lock (Got) { Got.Add(facilityCode + "/" + severityCode + " " + message + " " + conforms); Stamps.Add(timestamp); }
			Arrived.Release();
			return Task.CompletedTask;
		}
		public Task FireError(int errorCode, string description, CancellationToken t) { return Task.CompletedTask; }
		public Task FireConnected(string a, int p, int s, string d, CancellationToken t) { return Task.CompletedTask; }
		public Task FireDisconnected(string a, int p, int s, string d, CancellationToken t) { return Task.CompletedTask; }
		public Task FireConnectionStatus(string e, int s, string d, CancellationToken t) { return Task.CompletedTask; }
		public Task FireSSLServerAuthentication(string a, int p, byte[] c, string s, string i, string st, bool[] acc, CancellationToken t) { return Task.CompletedTask; }
		public Task FireSSLClientAuthentication(string a, int p, byte[] c, string s, string i, string st, bool[] acc, CancellationToken t) { return Task.CompletedTask; }
		public Task FireSSLStatus(string a, int p, string m, CancellationToken t) { return Task.CompletedTask; }
	}

	[Fact]
	public async Task SendsAndParsesMessageAndFlagsForeignPacket() {
		Sink sink = new Sink();
		SyslogClient r = new SyslogClient(sink, null);
		r.SetLocalHost("127.0.0.1"); r.SetLocalPort(0);
		await r.SetActiveAsync(true);
		SyslogClient w = new SyslogClient(new Sink(), null);
		try {
			w.SetLocalHost("127.0.0.1"); w.SetLocalPort(0); w.SetRemoteHost("127.0.0.1"); w.SetRemotePort(r.GetLocalPort());
			await w.SendMessageAsync(1, 5, "disk ok");
			Assert.True(await sink.Arrived.WaitAsync(5000));
			using (UdpClient raw = new UdpClient("127.0.0.1", r.GetLocalPort())) raw.Send(new byte[] { 120, 121 }, 2);
			Assert.True(await sink.Arrived.WaitAsync(5000));
			Assert.Equal(new[] { "1/5 disk ok True", "0/0  False" }, sink.Got);
		} finally { await w.SetActiveAsync(false); await r.SetActiveAsync(false); }
	}

	// Version 1 with UseLocalTime: the timestamp carries the local offset as +hh:mm, not a Z, and a
	// receiving engine still takes the packet (fractional seconds followed by an offset) as conforming.
	[Fact]
	public async Task LocalTimeVersion1StampCarriesOffsetAndConforms() {
		Sink sink = new Sink();
		SyslogClient r = new SyslogClient(sink, null);
		r.SetLocalHost("127.0.0.1"); r.SetLocalPort(0);
		await r.SetActiveAsync(true);
		SyslogClient w = new SyslogClient(new Sink(), null);
		try {
			await w.ConfigAsync("Version=1"); await w.ConfigAsync("UseLocalTime=true");
			w.SetLocalHost("127.0.0.1"); w.SetLocalPort(0); w.SetRemoteHost("127.0.0.1"); w.SetRemotePort(r.GetLocalPort());
			await w.SendMessageAsync(1, 5, "disk ok");
			Assert.True(await sink.Arrived.WaitAsync(5000));
			Assert.EndsWith(" True", sink.Got[0]);
			Assert.Matches(@"^\d{4}-\d\d-\d\dT\d\d:\d\d:\d\d\.\d{3}[+-]\d\d:\d\d$", sink.Stamps[0]);
		} finally { await w.SetActiveAsync(false); await r.SetActiveAsync(false); }
	}

	[Fact]
	public async Task TcpListenerParsesLineFramedMessage() {
		Sink sink = new Sink();
		SyslogClient r = new SyslogClient(sink, null);
		r.SetUseTcp(true);
		r.SetLocalHost("127.0.0.1"); r.SetLocalPort(0);
		await r.SetActiveAsync(true);
		try {
			using (TcpClient c = new TcpClient("127.0.0.1", r.GetLocalPort())) {
				byte[] b = Encoding.ASCII.GetBytes("<13>Oct 11 22:14:15 host app: disk ok\n");
				c.GetStream().Write(b, 0, b.Length);
				Assert.True(await sink.Arrived.WaitAsync(5000));
			}
			Assert.Equal(new[] { "1/5 app: disk ok True" }, sink.Got);
		} finally { await r.SetActiveAsync(false); }
	}

	// A received RFC-3164 message leaves the configured outgoing Version as it was.
	[Fact]
	public async Task ReceiveKeepsConfiguredVersion() {
		Sink sink = new Sink();
		SyslogClient r = new SyslogClient(sink, null);
		await r.ConfigAsync("Version=1");
		r.SetLocalHost("127.0.0.1"); r.SetLocalPort(0);
		await r.SetActiveAsync(true);
		try {
			using (UdpClient raw = new UdpClient("127.0.0.1", r.GetLocalPort())) { byte[] m = Encoding.ASCII.GetBytes("<13>Oct 11 22:14:15 host app: ok"); raw.Send(m, m.Length); }
			Assert.True(await sink.Arrived.WaitAsync(5000));
			Assert.Equal("1", await r.ConfigAsync("Version"));
		} finally { await r.SetActiveAsync(false); }
	}
}
