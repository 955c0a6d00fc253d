using System;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;
using System.Threading;

// The web family's tests: a component as its engine's listener, and a small HTTP peer on 127.0.0.1.
static class WebWiring {
	public static readonly Encoding Raw = Encoding.GetEncoding(28591);

	// The component's constructor stops at the licence check, so the test takes the component
	// uninitialized and gives it the engine it would create (new Engine(component, syncObj)).
	public static E Wire<T, E>(out T component, Func<T, object, E> create) {
		component = (T)FormatterServices.GetUninitializedObject(typeof(T));
		object sync = new object();
		E engine = create(component, sync);
		BindingFlags f = BindingFlags.NonPublic | BindingFlags.Instance;
		typeof(T).GetField("syncObj", f)?.SetValue(component, sync);
		typeof(T).GetField("obj", f).SetValue(component, engine);
		return engine;
	}

	public static int ClosedPort() {
		var l = new TcpListener(IPAddress.Loopback, 0); l.Start();
		int port = ((IPEndPoint)l.LocalEndpoint).Port; l.Stop(); return port;
	}
}

// Answers each request on its connection with Respond(path, request) (a whole HTTP response).
sealed class WebTestPeer : IDisposable {
	readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
	readonly Func<string, string, string> respond;
	public string LastRequest;
	public string Url => "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port;

	public WebTestPeer(Func<string, string, string> respond) {
		this.respond = respond;
		listener.Start();
		new Thread(() => { try { while (true) { var c = listener.AcceptTcpClient(); new Thread(() => Serve(c)) { IsBackground = true }.Start(); } } catch (SocketException) { } }) { IsBackground = true }.Start();
	}

	public static string Response(string status, string type, string body) =>
		"HTTP/1.1 " + status + "\r\nContent-Type: " + type + "\r\nContent-Length: " + WebWiring.Raw.GetByteCount(body) + "\r\n\r\n" + body;

	void Serve(TcpClient c) {
		using (c) {
			var s = c.GetStream(); s.ReadTimeout = 10000;
			try {
				while (true) {
					var head = new StringBuilder(); int b;
					while ((b = s.ReadByte()) >= 0 && !head.Append((char)b).ToString().EndsWith("\r\n\r\n")) { }
					if (b < 0) return;
					int len = 0;
					foreach (var line in head.ToString().Split('\n'))
						if (line.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase)) len = int.Parse(line.Substring(15).Trim());
					var body = new byte[len]; for (int r = 0; r < len; ) r += s.Read(body, r, len - r);
					LastRequest = head + WebWiring.Raw.GetString(body);
					var bytes = WebWiring.Raw.GetBytes(respond(head.ToString().Split(' ')[1], LastRequest));
					s.Write(bytes, 0, bytes.Length);
				}
			} catch (System.IO.IOException) { }
		}
	}

	public void Dispose() { listener.Stop(); }
}
