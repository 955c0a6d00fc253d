// Written from its callers (absent from the part): the base of the connection classes, the event
// interface the components implement, and small helpers the connection layer calls.
using System;
using System.IO;
using System.Net;
using System.Threading;

namespace App.Transactions {
	internal class ConnectionBase : ISessionCommands {
		/// <summary>The lock object the component shares with the engine.</summary>
		protected internal object xo;
		/// <summary>Timeout of a request in seconds (0: none given).</summary>
		protected internal int k;
		private string charset = "UTF-8";

		public ConnectionBase(object owner) {
			xo = owner;
		}

		public object GetSyncRoot() { return xo; }
		public override void SetSyncRoot(object value) { xo = value; }
		/// <summary>The character set the event texts are in.</summary>
		public override string GetCharset() { return charset; }

		/// <summary>A Config() setting: "name" reads it, "name=value" sets it.</summary>
		public override string Config(string setting) {
			return GetOrSetField(new ConnectorSettings(setting));
		}

		/// <summary>A Config() setting of the Web Connector engine.</summary>
		public string x(string setting) {
			return ResolveRequestValue(new ConnectorSettings(setting));
		}

		/// <summary>Reports an error raised by a component's event handler.</summary>
		public void ReportError(NativeException error) {
			FireError(error.GetCode(), error.GetMessage());
		}

		/// <summary>Releases the engine: it holds nothing of its own (an open QuickBooks connection is ended by CloseConnection).</summary>
		public void Dispose() { }

		public virtual void FireError(int code, string message) { }

		protected internal virtual string GetOrSetField(ConnectorSettings setting) {
			throw new NativeException(202, "Unknown config property name.");
		}

		protected internal virtual string ResolveRequestValue(ConnectorSettings setting) {
			throw new NativeException(202, "Unknown config property name.");
		}

		/// <summary>Waits up to ms milliseconds for the lock object to be pulsed.</summary>
		public void NX(int ms) {
			if (xo == null) {
				Thread.Sleep(ms);
				return;
			}
			lock (xo) {
				Monitor.Wait(xo, ms);
			}
		}

		/// <summary>The integer in s; 0 when s holds none.</summary>
		protected int L(string s) {
			int value;
			return int.TryParse(s, out value) ? value : 0;
		}

		protected int R(string s) {
			return s == null ? 0 : s.Length;
		}

		/// <summary>Compares ignoring case (0: equal).</summary>
		protected static int V(string a, string b) {
			return string.Compare(a, b, StringComparison.OrdinalIgnoreCase);
		}
	}

	/// <summary>Events an engine raises on its component.</summary>
	internal interface IDataReceiver {
		void FireError(int code, string message);
		void FireWarning(int code, string message);
		void FireStatus(string message);
		void FireSSLStatus(string message);
		void FireSSLServerAuthentication(byte[] certificate, string statusCode, string statusDescription, string subject, bool[] accept);
	}

	internal interface IClientManager { }

	/// <summary>
	/// What a component reaches on its engine (character set, lock object, settings), and the
	/// licence state, which is refused: no runtime licence is ever present.
	/// </summary>
	internal abstract class ISessionCommands {
		public static bool HasRuntimeLicense() { return false; }
		public static bool IsLicensed() { return false; }
		public static bool P() { return false; }
		public static bool IsDesignTime() { return false; }
		public static bool IsLicensedAtRuntime() { return false; }
		public static bool IsLicenseBypassed() { return false; }
		public static bool IsRuntimeLicensed() { return false; }
		public static bool IsLicensePreverified() { return false; }
		public static bool IsAlternateRuntime() { return false; }
		public static bool IsLicenseVerified() { return false; }
		/// <summary>Callers skip the key check when this is false, so it is true: the check always runs.</summary>
		public static bool IsMono() { return true; }
		/// <summary>Callers skip the key check when this is false, so it is true: a licence is always required.</summary>
		public static bool IsLicensingRequired() { return true; }
		public static bool IsLicenseRequired() { return true; }
		public abstract string GetCharset();
		public abstract void SetSyncRoot(object value);
		public abstract string Config(string setting);
	}

	/// <summary>Waits and pulses on a lock object.</summary>
	internal static class SyncUtility {
		public static void P(object o) {
			lock (o) {
				Monitor.PulseAll(o);
			}
		}

		public static void WaitOn(object o, int ms) { h(o, ms); }
		public static void Wait(object o, int ms) { h(o, ms); }

		public static void h(object o, int ms) {
			lock (o) {
				Monitor.Wait(o, ms);
			}
		}
	}

	/// <summary>The MIC over an export's text: a 32-bit sum of its characters, each weighted by its position.</summary>
	internal static class Checksum {
		public static int ComputeChecksum(string text) {
			int sum = 0;
			if (text == null) return 0;
			for (int i = 0; i < text.Length; i++) {
				unchecked {
					sum += (i + 1) * text[i];
				}
			}
			return sum & 0x7fffffff;
		}
	}

	/// <summary>Keys or values of a parsed connection string.</summary>
	internal class ConnectionStringPairs {
		private readonly NativeList items = new NativeList();

		public void P(string item) { items.Add(item); }
		public int f() { return items.L(); }
		public int H(string key) { return items.IndexOf(key); }
		public string x(int index) { return (string) items.i(index); }
	}

	/// <summary>Reads a certificate file.</summary>
	internal class CertificateFileReader {
		private readonly byte[] data;

		public CertificateFileReader(string fileName) {
			try {
				data = File.ReadAllBytes(fileName);
			}
			catch (Exception ex) {
				throw new NativeException(181, "Cannot open certificate file " + fileName + ": " + ex.Message);
			}
		}

		public int p() { return data.Length; }

		public void g() { }

		public void T(byte[] buffer, int offset, int count) {
			Array.Copy(data, 0, buffer, offset, Math.Min(count, data.Length));
		}
	}

	/// <summary>A certificate named by store type, store, password and subject; mW gives its encoded bytes.</summary>
	internal class ConnectionSettings {
		private readonly int storeType;
		private readonly string store, password, subject;

		public ConnectionSettings(int storeType, string store, string password, string subject) {
			this.storeType = storeType;
			this.store = store;
			this.password = password;
			this.subject = subject;
		}

		public byte[] mW() {
			System.Security.Cryptography.X509Certificates.X509Certificate2 certificate;
			try {
				certificate = storeType == 0
					? Find()
					: new System.Security.Cryptography.X509Certificates.X509Certificate2(store, password);
			}
			catch (Exception ex) {
				throw new NativeException(181, "Cannot load certificate: " + ex.Message);
			}
			if (certificate == null) throw new NativeException(181, "Certificate not found: " + subject);
			return certificate.RawData;
		}

		private System.Security.Cryptography.X509Certificates.X509Certificate2 Find() {
			var x509 = new System.Security.Cryptography.X509Certificates.X509Store(store, System.Security.Cryptography.X509Certificates.StoreLocation.CurrentUser);
			x509.Open(System.Security.Cryptography.X509Certificates.OpenFlags.ReadOnly);
			try {
				foreach (var c in x509.Certificates) {
					if (subject == "*" || c.Subject.IndexOf(subject, StringComparison.OrdinalIgnoreCase) != -1) return c;
				}
				return null;
			}
			finally {
				x509.Close();
			}
		}
	}

	/// <summary>HTTP client of the remote-connector and online-edition paths.</summary>
	internal class HttpRequest2 {
		internal sealed class FirewallOptions {
			internal string Host = "", Password = "", User = "";
			internal int Port, Type;
			public void M(string v) { Host = v; }
			public void e(string v) { Password = v; }
			public void Y(int v) { Port = v; }
			public void h(int v) { Type = v; }
			public void o(string v) { User = v; }
		}

		internal sealed class ProxyOptions {
			internal string Authorization = "", Password = "", Server = "", User = "";
			internal int Port, Ssl;
			public void f(string v) { Authorization = v; }
			public void j(string v) { Password = v; }
			public void t(int v) { Port = v; }
			public void W(int v) { Ssl = v; }
			public void P(string v) { Server = v; }
			public void M(string v) { User = v; }
		}

		private readonly FirewallOptions firewall = new FirewallOptions();
		private readonly ProxyOptions proxy = new ProxyOptions();
		private string user = "", password = "", userAgent = "", headers = "", contentType = "", accept = "";
		private int timeout = 60;
		private byte[] body;
		private byte[] response = new byte[0];

		public HttpRequest2(object events, object context) { }

		public FirewallOptions TT() { return firewall; }
		public ProxyOptions cT() { return proxy; }
		public void NI(string v) { accept = v; }
		public void iS(string v) { user = v; }
		public void iz(string v) { password = v; }
		public void Nq(int seconds) { timeout = seconds; }
		public void tt(string v) { userAgent = v; }
		public void tn(string v) { headers = v; }
		public void ib(string v) { contentType = v; }
		public void io(byte[] data) { body = data; }
		public void tC(long v) { }
		public void x(string config) { }
		public void Nd(string v) { }
		public void NC(int v) { }
		public byte[] cN() { return response; }

		/// <summary>Posts the body to the URL.</summary>
		public void a(string url) { Send("POST", url); }
		/// <summary>Gets the URL.</summary>
		public void D(string url) { Send("GET", url); }

		private void Send(string method, string url) {
			HttpWebRequest request = (HttpWebRequest) WebRequest.Create(url);
			request.Method = method;
			request.Timeout = timeout > 0 ? timeout * 1000 : Timeout.Infinite;
			if (user.Length > 0) request.Credentials = new NetworkCredential(user, password);
			if (userAgent.Length > 0) request.UserAgent = userAgent;
			if (accept.Length > 0) request.Accept = accept;
			if (proxy.Server.Length > 0) request.Proxy = new WebProxy(proxy.Server, proxy.Port);
			foreach (string line in headers.Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries)) {
				int colon = line.IndexOf(':');
				if (colon > 0) request.Headers[line.Substring(0, colon).Trim()] = line.Substring(colon + 1).Trim();
			}
			if (method == "POST") {
				request.ContentType = contentType.Length > 0 ? contentType : "application/xml";
				byte[] data = body ?? new byte[0];
				using (Stream s = request.GetRequestStream()) s.Write(data, 0, data.Length);
			}
			try {
				using (WebResponse r = request.GetResponse())
				using (Stream s = r.GetResponseStream())
				using (MemoryStream m = new MemoryStream()) {
					s.CopyTo(m);
					response = m.ToArray();
				}
			}
			catch (WebException ex) {
				throw new NativeException(-4, "HTTP error: " + ex.Message);
			}
		}
	}
}
