using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using TlsHandshake;
using Xunit;

// The asynchronous WSClient component's engine (AsyncWebSocketClient, created in the component's constructor
// behind the licence check) against a one-connection WebSocket echo peer on 127.0.0.1; a refused connection.
public class AsyncWsClientTests {
	class Sink : ConnectionEventSink {
		public string Text = ""; public int Connected = -1;
		public Task FireConnected(int s, string d, CancellationToken t) { Connected = s; return Task.CompletedTask; }
		public Task FireConnectionStatus(string e, int s, string d, CancellationToken t) { return Task.CompletedTask; }
		public Task FireDataIn(int f, byte[] text, bool eom, bool eol, CancellationToken t) { Text += Encoding.UTF8.GetString(text); return Task.CompletedTask; }
		public Task FirePing(byte[] p, bool r, CancellationToken t) { return Task.CompletedTask; }
		public Task FireDisconnected(int s, string d, CancellationToken t) { return Task.CompletedTask; }
		public Task FireError(int e, string d, CancellationToken t) { return Task.CompletedTask; }
		public Task FireHeader(string f, string v, CancellationToken t) { return Task.CompletedTask; }
		public Task FireReadyToSend(CancellationToken t) { return Task.CompletedTask; }
		public Task FireRedirect(string l, bool[] a, CancellationToken t) { return Task.CompletedTask; }
		public Task FireSetCookie(string n, string v, string e, string d, string p, bool s, CancellationToken t) { return Task.CompletedTask; }
		public Task FireLog(int l, string m, string k, CancellationToken t) { return Task.CompletedTask; }
		public Task FireSSLStatus(string m, CancellationToken t) { return Task.CompletedTask; }
		public Task FireSSLServerAuthentication(byte[] c, string s, string i, string st, bool[] a, CancellationToken t) { return Task.CompletedTask; }
	}

	// Answers the opening handshake, then echoes each frame (unmasked) until a close frame.
	static int EchoPeer() {
		TcpListener l = new TcpListener(IPAddress.Loopback, 0); l.Start();
		new Thread(() => {
			try {
				using (TcpClient c = l.AcceptTcpClient()) {
					NetworkStream s = c.GetStream(); c.ReceiveTimeout = 10000;
					string head = "";
					while (!head.EndsWith("\r\n\r\n")) head += (char)s.ReadByte();
					string key = head.Split(new[] { "Sec-WebSocket-Key: " }, StringSplitOptions.None)[1].Split('\r')[0];
					string accept = Convert.ToBase64String(SHA1.Create().ComputeHash(Encoding.ASCII.GetBytes(key + "258EAFA5-E914-47DA-95CA-C5AB0DC85B11")));
					byte[] r = Encoding.ASCII.GetBytes("HTTP/1.1 101 Switching Protocols\r\nUpgrade: websocket\r\nConnection: Upgrade\r\nSec-WebSocket-Accept: " + accept + "\r\n\r\n");
					s.Write(r, 0, r.Length);
					while (true) {
						int b0 = s.ReadByte(), len = s.ReadByte() & 127;
						byte[] mask = new byte[4], p = new byte[len];
						s.Read(mask, 0, 4);
						for (int n = 0; n < len; ) n += s.Read(p, n, len - n);
						for (int i = 0; i < len; i++) p[i] ^= mask[i % 4];
						s.WriteByte((byte)b0); s.WriteByte((byte)len); s.Write(p, 0, len);
						if ((b0 & 15) == 8) break;
					}
				}
			} catch (IOException) { } finally { l.Stop(); }
		}) { IsBackground = true }.Start();
		return ((IPEndPoint)l.LocalEndpoint).Port;
	}

	[Fact]
	public async Task EchoesTextThroughPeer() {
		Sink sink = new Sink();
		AsyncWebSocketClient ws = new AsyncWebSocketClient(sink, new object());
		ws.SetTimeout(10);
		await ws.ConnectToAsync("ws://127.0.0.1:" + EchoPeer() + "/chat");
		Assert.Contains(ws.GetHeaders().ToArray(), h => ((Directive)h).GetName11() == "Upgrade" && ((Directive)h).GetValue() == "websocket");
		await ws.SendTextAsync("hello");
		for (int i = 0; i < 100 && sink.Text == ""; i++) await ws.DoEventsAsync();
		await ws.CloseAsync();
		Assert.Equal(0, sink.Connected);
		Assert.Equal("hello", sink.Text);
	}

	[Fact]
	public async Task RefusedConnectionFails() {
		AsyncWebSocketClient ws = new AsyncWebSocketClient(new Sink(), new object());
		ws.SetTimeout(5);
		await Assert.ThrowsAsync<MailException>(() => ws.ConnectToAsync("ws://127.0.0.1:1/"));
	}
}
