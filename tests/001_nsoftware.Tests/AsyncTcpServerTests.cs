using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using TlsHandshake;
using Xunit;

// The asynchronous TCPServer's engine (StreamChannel over TcpServer/ServerBase, which the component creates behind
// the licence check), set up as the component's constructor sets it, with a TcpClient from the test on 127.0.0.1.
public class AsyncTcpServerTests {
	class Sink : ITcpServerEvents {
		public StreamChannel Server;
		public readonly StringBuilder Log = new StringBuilder();
		public async Task FireDataIn(string id, byte[] text, bool eol, CancellationToken t) {
			string line = Encoding.ASCII.GetString(text);
			lock (Log) Log.Append("data:" + line + ";");
			await Server.SendLineAsync(id, "echo " + line); // TCPServer.SendLine from the DataIn handler
		}
		public Task FireConnected(string id, int code, string d, CancellationToken t) { lock (Log) Log.Append("connected:" + code + ";"); return Task.CompletedTask; }
		public Task FireConnectionRequest(string address, int port, bool[] accept, CancellationToken t) { lock (Log) Log.Append("request:" + address + ";"); return Task.CompletedTask; }
		public Task FireDisconnected(string id, int code, string d, CancellationToken t) { lock (Log) Log.Append("disconnected;"); return Task.CompletedTask; }
		public Task FireError(string id, int code, string d, CancellationToken t) { return Task.CompletedTask; }
		public Task FireReadyToSend(string id, CancellationToken t) { return Task.CompletedTask; }
		public Task FireSSLClientAuthentication(string id, byte[] c, string s, string i, string st, bool[] a, CancellationToken t) { return Task.CompletedTask; }
		public Task FireSSLStatus(string id, string m, CancellationToken t) { return Task.CompletedTask; }
		public Task FireSSLConnectionRequest(string id, string cs, string sa, int[] st, string[] s, string[] p, string[] su, CancellationToken t) { return Task.CompletedTask; }
	}

	static StreamChannel Server(Sink sink) {
		StreamChannel s = new StreamChannel(sink, null);
		sink.Server = s;
		s.SetCertificate(new byte[] { 13, 10 }); // DefaultEOL: DataIn per line
		s.SetLocalHost("127.0.0.1"); s.SetLocalPort(0);
		s.SetIpVersion(3);                        // SSLStartMode: none
		return s;
	}

	[Fact]
	public async Task EchoesLineToClient() {
		Sink sink = new Sink();
		StreamChannel s = Server(sink);
		await s.StartAsync(); // TCPServer.StartListening
		try {
			Assert.True(s.IsListening());
			using (TcpClient c = new TcpClient()) {
				c.ReceiveTimeout = 10000;
				c.Connect(IPAddress.Loopback, s.GetLocalPort());
				NetworkStream n = c.GetStream();
				byte[] hello = Encoding.ASCII.GetBytes("hello\r\n");
				n.Write(hello, 0, hello.Length);
				Assert.Equal("echo hello", new StreamReader(n, Encoding.ASCII).ReadLine());
			}
			for (int i = 0; i < 100 && !sink.Log.ToString().Contains("disconnected;"); i++) await Task.Delay(50);
			Assert.Equal("request:127.0.0.1;connected:0;data:hello;disconnected;", sink.Log.ToString());
		} finally { await s.StopAsync(); } // TCPServer.Shutdown
		Assert.False(s.IsListening());
	}

	[Fact]
	public async Task PortInUseFailsToListen() {
		TcpListener taken = new TcpListener(IPAddress.Loopback, 0); taken.Start();
		try {
			StreamChannel s = Server(new Sink());
			s.SetLocalPort(((IPEndPoint)taken.LocalEndpoint).Port);
			MailException e = await Assert.ThrowsAsync<MailException>(() => s.StartAsync());
			Assert.StartsWith("Could not bind server socket", e.Message);
			Assert.False(s.IsListening());
		} finally { taken.Stop(); }
	}
}
