using System;

namespace FtpClient {
	/// <summary>
	/// The base of every engine: what it offers its component: the object it locks on, and the proxy tunnel of the
	/// current connection (null when the connection is direct). Also holds the shared constants.
	/// </summary>
	internal abstract class ISyncRootProvider : ClientBase {
		public abstract object GetSyncRoot();

		public abstract ProxyConnection Proxy { get; }

		public abstract void ResetProxy();

		public static readonly byte[] Crlf = new byte[] { 13, 10 };

		public static readonly byte[] EmptyBytes = new byte[0];

		public static readonly byte[] o = EmptyBytes, f = Crlf;

		/// <summary>The extra request headers an engine starts with (none).</summary>
		public static readonly string DefaultHeaders = "";


		/// <summary>The error an event handler left (not cleared).</summary>
		internal EngineException2 V() {
			return v;
		}

		/// <summary>The text encoding of the engine.</summary>
		public virtual TextEncodingState K() {
			return null;
		}

		public string GetCharset() {
			return K().GetCharset();
		}

		public object u() {
			return GetSyncRoot();
		}

		public static bool A() {
			return IsWindows();
		}

		public static bool IsWindows() {
			return Environment.OSVersion.Platform == PlatformID.Win32NT;
		}
	}

	/// <summary>A tunnel opened through a proxy; state 201 means the tunnel is open.</summary>
	internal sealed class ProxyConnection {
		private int state;

		public ProxyConnection(int state) {
			this.state = state;
		}

		public int GetState() {
			return state;
		}
	}
}
