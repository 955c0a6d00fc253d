using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using CertificateTools;
using nsoftware.IPWorks;
using Xunit;

// GRPC: its engine GrpcConnection (HTTP/2 with prior knowledge over HttpClient2) with the component as
// listener, against a minimal h2c peer on 127.0.0.1 answering one unary call.
public class GrpcTests {
	// Takes one connection: reads the preface and the request frames up to END_STREAM, keeps the
	// request HEADERS block and DATA bytes, writes the reply frames, then drains until the client closes.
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

	[Fact]
	public void UnaryCallSendsMessageAndReadsReply() {
		using (var peer = new H2Peer(Frame(1, 4, Fields("content-type", "application/grpc")),
				Frame(0, 0, new byte[] { 0, 0, 0, 0, 4, 0x0A, 2, (byte)'o', (byte)'k' }),
				Frame(1, 5, Fields("grpc-status", "0").Skip(1).ToArray()))) {
			GrpcConnection engine = WebWiring.Wire(out GRPC grpc, (c, sync) => new GrpcConnection(c, sync));
			int status = 0, messages = 0;
			grpc.OnStatus += (s, e) => status = e.StatusCode;
			grpc.OnMessageIn += (s, e) => messages++;
			engine.BeginWriteMessage(); engine.WriteFieldNumber(1); engine.WriteString("hi"); engine.EndWriteMessage();
			engine.Post(peer.Url + "/test.Echo/Say");
			engine.Disconnect();
			Assert.Equal(new byte[] { 0, 0, 0, 0, 4, 0x0A, 2, (byte)'h', (byte)'i' }, peer.RequestData);
			string head = WebWiring.Raw.GetString(peer.RequestHeaders);
			Assert.Contains("/test.Echo/Say", head);
			Assert.Contains("application/grpc+proto", head);
			Assert.Contains("trailers", head);
			engine.SetXPath("/1");
			Assert.Equal("ok", engine.ReadString());
			Assert.Equal("0", engine.GetGrpcStatus());
			Assert.Equal(new[] { 200, 1 }, new[] { status, messages });
		}
	}

	[Fact]
	public void ErrorStatusTrailerAndRefusedConnection() {
		using (var peer = new H2Peer(Frame(1, 5, Fields("grpc-status", "5", "grpc-message", "missing")))) {
			GrpcConnection engine = WebWiring.Wire(out GRPC grpc, (c, sync) => new GrpcConnection(c, sync));
			engine.BeginWriteMessage(); engine.EndWriteMessage();
			engine.Post(peer.Url + "/test.Echo/Say");
			engine.Disconnect();
			Assert.Equal("5", engine.GetGrpcStatus());
			Assert.Equal("missing", engine.GetGrpcMessage());
			Assert.Throws<NativeException>(() => engine.Post("http://127.0.0.1:" + WebWiring.ClosedPort() + "/test.Echo/Say"));
		}
	}
}
