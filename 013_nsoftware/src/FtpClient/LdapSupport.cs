using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace FtpClient {
	/// <summary>A request a blocking call waits for: its message id, done once its response came.</summary>
	internal sealed class HrF {
		private readonly int id;
		private bool done;

		public HrF(int id) {
			this.id = id;
		}

		public int j() {
			return id;
		}

		public bool o() {
			return done;
		}

		public void o(bool value) {
			done = value;
		}
	}

	/// <summary>Splits a control list at white space.</summary>
	internal sealed partial class ElementReader {
		private readonly string[] tokens;
		private int next;

		public ElementReader(string text) {
			tokens = text.Split(new[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
		}

		/// <summary>The text's tokens between any of the given delimiter characters.</summary>
		public ElementReader(string text, string delimiters) {
			tokens = text.Split(delimiters.ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
		}

		public bool X() {
			return next < tokens.Length;
		}

		public string A() {
			return tokens[next++];
		}
	}

	/// <summary>Collects the bytes of a filter value.</summary>
	internal sealed class MemoryBuffer {
		private readonly MemoryStream data = new MemoryStream();

		public void IQ(byte value) {
			data.WriteByte(value);
		}

		public byte[] EE() {
			return data.ToArray();
		}
	}

	/// <summary>The empty byte value (an LDAP attribute named without a value gets it; an empty WebSocket payload).</summary>
	internal static class Constants2 {
		public static readonly byte[] g = new byte[0];
	}

	/// <summary>The domain controller of this machine's logon (Windows sets LOGONSERVER), or "".</summary>
	internal static class HZZ {
		public static string h(string[] candidates) {
			string server = Environment.GetEnvironmentVariable("LOGONSERVER") ?? "";
			return server.TrimStart('\\');
		}
	}

	/// <summary>Socket and wait helpers of the listening server.</summary>
	internal static partial class EncodingReaders {
		public static int K(Socket socket) {
			return ((IPEndPoint) socket.LocalEndPoint).Port;
		}

		public static string d(Socket socket) {
			return ((IPEndPoint) socket.LocalEndPoint).Address.ToString();
		}

		/// <summary>This machine's name, the host a server listens on by default.</summary>
		public static string e() {
			return Dns.GetHostName();
		}

		public static void j(object syncRoot) {
			lock (syncRoot) Monitor.PulseAll(syncRoot);
		}

		public static void by(object syncRoot, int milliseconds) {
			Monitor.Wait(syncRoot, milliseconds);
		}
	}

	/// <summary>The address a server falls back to when it cannot bind the wildcard address.</summary>
	internal static class LoopbackResolver {
		public static IPAddress T() {
			return IPAddress.Loopback;
		}
	}

	/// <summary>
	/// The root of the engines and of the XML parser: the certificate a TLS server presents, the product name, the
	/// error an event handler left, and the setting/error/release steps a parser overrides.
	/// </summary>
	internal abstract class ClientBase {
		/// <summary>The object the owner of a parser locks on.</summary>
		protected internal object ownerLock;
		protected ClientBase() { }
		protected ClientBase(object owner) { ownerLock = owner; }
		public CertificateHandle Y() { ConnectionBase connection = this as ConnectionBase; return connection == null ? null : connection.GetSSLCert(); }
		/// <summary>The product name the engine was given (EU).</summary>
		public virtual string h() { return ""; }
		/// <summary>An error of an event handler, raised when the action resumes.</summary>
		internal EngineException2 v;
		/// <summary>Raises (and forgets) the error an event handler left, once the action has ended.</summary>
		internal void i() {
			EngineException2 error = v;
			v = null;
			if (error != null) throw error;
		}
		public void CheckPendingException() { i(); }
		public void SetPendingException(EngineException2 error) { v = error; }
		/// <summary>An error met while a reply is handled: kept and raised when the action has ended.</summary>
		public void ReportException(EngineException2 error) { v = error; }
		public void ReportError(EngineException2 error) { v = error; }
		/// <summary>A new MIME boundary.</summary>
		public string e() { return MimePart.NewBoundary(); }
		private string charset = "utf-8";
		/// <summary>The charset a parser reads its input in.</summary>
		public string GetEncoding() { return charset; }
		public void SetEncoding(string value) { charset = value; }
		/// <summary>A parser's setting by configuration string ("Name=value" sets it, "Name" reads it).</summary>
		public string ny(string configurationString) { return GetSetting(new SettingAccessor(configurationString)); }
		public void vW(string value) { SetEncoding(value); }
		public virtual void ReleaseBuffers(bool disposing) { }
		public void Dispose() { ReleaseBuffers(true); }
		protected internal virtual string GetSetting(SettingAccessor setting) {
			throw new EngineException2(10000, "Unknown configuration setting: " + setting.GetName() + ".");
		}
		public virtual void ReportError(int code, string description) { }
	}
}
