using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using TlsHandshake;
using Xunit;

// The asynchronous GRPC's engine (AsyncGrpcEngine over the built GrpcConnection), set up as the component's
// constructor sets it, against a minimal h2c peer on 127.0.0.1 answering one unary call.
public class AsyncGrpcTests {
	class Sink : CallListener {
		public int Status, Messages;
		public Task FireConnected(int code, string d, CancellationToken t) { return Task.CompletedTask; }
		public Task FireConnectionStatus(string e, int code, string d, CancellationToken t) { return Task.CompletedTask; }
		public Task FireDisconnected(int code, string d, CancellationToken t) { return Task.CompletedTask; }
		public Task FireEndTransfer(int direction, CancellationToken t) { return Task.CompletedTask; }
		public Task FireError(int code, string d, CancellationToken t) { return Task.CompletedTask; }
		public Task FireLog(int level, string message, string type, CancellationToken t) { return Task.CompletedTask; }
		public Task FireRedirect(string location, bool[] accept, CancellationToken t) { return Task.CompletedTask; }
		public Task FireStatus(string version, int code, string d, CancellationToken t) { Status = code; return Task.CompletedTask; }
		public Task FireStartTransfer(int direction, CancellationToken t) { return Task.CompletedTask; }
		public Task FireTransfer(int direction, long bytes, int percent, byte[] text, CancellationToken t) { return Task.CompletedTask; }
		public Task FireMessageIn(bool compressed, int length, CancellationToken t) { Messages++; return Task.CompletedTask; }
		public Task FireSSLStatus(string message, CancellationToken t) { return Task.CompletedTask; }
		public Task FireSSLServerAuthentication(byte[] c, string s, string i, string st, bool[] a, CancellationToken t) { return Task.CompletedTask; }
	}

	// Takes one connection: reads the preface and the request frames up to END_STREAM, keeps the request DATA bytes,
	// writes the reply frames, then drains until the client closes (as GrpcTests' peer).
	sealed class H2Peer : IDisposable {
		readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
		public byte[] RequestHeaders, RequestData;
		public string Url => "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port;
		public H2Peer(params byte[][] reply) {
			listener.Start();
			new Thread(() => {
				try {
					using (var c = listener.AcceptTcpClient()) {
						var s = c.GetStream(); s.ReadTimeout = 10000;
						Read(s, 24);
						s.Write(Frame(4, 0, new byte[0]), 0, 9);
						MemoryStream head = new MemoryStream(), data = new MemoryStream();
						for (bool end = false; !end; ) {
							byte[] h = Read(s, 9), p = Read(s, h[0] << 16 | h[1] << 8 | h[2]);
							if (h[3] <= 1) (h[3] == 1 ? head : data).Write(p, 0, p.Length);
							end = h[3] <= 1 && (h[4] & 1) != 0;
						}
						RequestHeaders = head.ToArray(); RequestData = data.ToArray();
						foreach (var f in reply) s.Write(f, 0, f.Length);
						while (s.Read(new byte[512], 0, 512) > 0) { }
					}
				} catch (Exception) { }
			}) { IsBackground = true }.Start();
		}
		static byte[] Read(Stream s, int n) {
			var b = new byte[n];
			for (int r = 0; r < n; ) { int k = s.Read(b, r, n - r); if (k <= 0) throw new IOException(); r += k; }
			return b;
		}
		public void Dispose() { listener.Stop(); }
	}

	static byte[] Frame(int type, int flags, byte[] payload) =>
		new byte[] { 0, (byte)(payload.Length >> 8), (byte)payload.Length, (byte)type, (byte)flags, 0, 0, 0, (byte)(type == 4 ? 0 : 1) }.Concat(payload).ToArray();
	// HPACK: :status 200 indexed (0x88), other fields as literals without indexing.
	static byte[] Fields(params string[] nv) {
		var b = new MemoryStream(); b.WriteByte(0x88);
		for (int i = 0; i < nv.Length; i += 2) {
			b.WriteByte(0);
			foreach (var t in new[] { nv[i], nv[i + 1] }) { b.WriteByte((byte)t.Length); b.Write(WebWiring.Raw.GetBytes(t), 0, t.Length); }
		}
		return b.ToArray();
	}

	static AsyncGrpcEngine Engine(Sink sink) {
		AsyncGrpcEngine e = new AsyncGrpcEngine(sink, null);
		e.SetTimeout(10);                                                   // Timeout
		return e;
	}

	[Fact]
	public async Task UnaryCallSendsMessageAndReadsReply() {
		using (var peer = new H2Peer(Frame(1, 4, Fields("content-type", "application/grpc")),
				Frame(0, 0, new byte[] { 0, 0, 0, 0, 4, 0x0A, 2, (byte)'o', (byte)'k' }),
				Frame(1, 5, Fields("grpc-status", "0").Skip(1).ToArray()))) {
			Sink sink = new Sink();
			AsyncGrpcEngine e = Engine(sink);
			await e.BeginWriteMessageAsync(); await e.WriteFieldNumberAsync(1); await e.WriteStringAsync("hi"); await e.EndWriteMessageAsync();
			await e.PutAsync(peer.Url + "/test.Echo/Say");                   // Post
			Assert.Equal(new byte[] { 0, 0, 0, 0, 4, 0x0A, 2, (byte)'h', (byte)'i' }, peer.RequestData);
			Assert.Contains("/test.Echo/Say", WebWiring.Raw.GetString(peer.RequestHeaders));
			e.SetXPath("/1");
			Assert.Equal("ok", await e.ReadStringAsync());
			Assert.Equal("0", e.GetGrpcStatus());
			Assert.Equal(new[] { 200, 1 }, new[] { sink.Status, sink.Messages });
			e.Dispose(true);
		}
	}

	[Fact]
	public async Task ErrorStatusTrailerAndRefusedConnection() {
		using (var peer = new H2Peer(Frame(1, 5, Fields("grpc-status", "5", "grpc-message", "missing")))) {
			AsyncGrpcEngine e = Engine(new Sink());
			await e.BeginWriteMessageAsync(); await e.EndWriteMessageAsync();
			await e.PutAsync(peer.Url + "/test.Echo/Say");
			Assert.Equal("5", e.GetGrpcStatus());
			Assert.Equal("missing", e.GetGrpcMessage());
			e.Dispose(true);
			await Assert.ThrowsAsync<MailException>(() => Engine(new Sink()).PutAsync("http://127.0.0.1:" + WebWiring.ClosedPort() + "/test.Echo/Say"));
		}
	}
}
