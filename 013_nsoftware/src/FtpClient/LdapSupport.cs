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
	internal sealed class ElementReader {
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
	internal static class EncodingReaders {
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

	/// <summary>What a TLS server needs of its engine: the certificate it presents.</summary>
	internal interface ClientBase {
		CertificateHandle Y();
		/// <summary>The product name the engine was given (EU).</summary>
		string h();
	}
}
