using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using TlsHandshake;
using Xunit;

// The asynchronous MX component's engine, with a listener in the component's place (the component refuses its licence);
// a DNS stand-in on 127.0.0.1 echoes the question with the given rcode, and one MX record when rcode is 0.
public class AsyncMxTests {
	class Listener : IDnsResponseListener {
		public readonly List<string> Got = new List<string>();
		public int Delay;
		public Task FireError(int errorCode, string description, CancellationToken token) { Got.Add("error " + errorCode); return Task.CompletedTask; }
		public Task FireResponse(int requestId, string domain, string mailServer, int precedence, int timeToLive, int statusCode, string description, bool authoritative, CancellationToken token) {
			Got.Add(domain + " " + mailServer + " " + precedence + " " + statusCode + " " + description);
			return Task.Delay(Delay);
		}
	}

	static async Task<DnsMxClient> Lookup(Listener listener, string domain, int rcode) {
		using (UdpClient server = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0))) {
			Task answer = Task.Run(async () => {
				UdpReceiveResult q = await server.ReceiveAsync();
				List<byte> r = new List<byte>(q.Buffer);
				r[2] = 0x81; r[3] = (byte)(0x80 | rcode);
				if (rcode == 0) { r[7] = 1; r.AddRange(new byte[] { 0xC0, 12, 0, 15, 0, 1, 0, 0, 0, 60, 0, 9, 0, 10, 4, (byte)'m', (byte)'a', (byte)'i', (byte)'l', 0xC0, 12 }); }
				await server.SendAsync(r.ToArray(), r.Count, q.RemoteEndPoint);
			});
			DnsMxClient mx = new DnsMxClient(listener, null);
			mx.SetServer("127.0.0.1");
			mx.SetPort(((IPEndPoint)server.Client.LocalEndPoint).Port);
			mx.SetTimeout8(5);
			try { await mx.LookupAsync(domain); } finally { await mx.SetActiveAsync(false); }
			await answer;
			return mx;
		}
	}

	[Fact]
	public async Task LookupReportsTheMailServer() {
		Listener l = new Listener();
		DnsMxClient mx = await Lookup(l, "host.test", 0);
		Assert.Equal(new[] { "host.test mail.host.test 10 0 OK" }, l.Got);
		Assert.Equal("mail.host.test", mx.GetResultHost());
	}

	[Fact]
	public async Task MailServerIsStoredBeforeTheLookupReturns() {
		Listener l = new Listener { Delay = 500 };
		DnsMxClient mx = await Lookup(l, "host.test", 0);
		Assert.Equal("mail.host.test", mx.GetResultHost());
	}

	[Fact]
	public async Task NameErrorIsReported() {
		Listener l = new Listener();
		DnsMxClient mx = await Lookup(l, "missing.test", 3);
		Assert.Equal(new[] { "missing.test  0 3 Name error" }, l.Got);
		Assert.Equal("", mx.GetResultHost());
	}
}
