using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace FtpClient {
	/// <summary>What a component and the FTP session ask of a connection through this face.</summary>
	internal interface IConnectionControl {
		bool nm();
		string pa();
		string L();
		bool h();
		bool IsConnected();
		string GetLocalHost();
		void CloseConnection();
	}

	internal abstract partial class ConnectionBase : IConnectionControl {
		bool IConnectionControl.nm() { return IsConnected(); }
		string IConnectionControl.pa() { return GetLocalHost(); }
		/// <summary>The TLS cipher list handed on to a data connection.</summary>
		string IConnectionControl.L() { return cipherList; }
		/// <summary>Whether TLS is ended (close_notify) before the socket is closed.</summary>
		bool IConnectionControl.h() { return sslShutdownFirst; }
		void IConnectionControl.CloseConnection() { CloseConnection(false); }
		/// <summary>The name of the file the data of a connection is logged to ("" none).</summary>
		string ITimeoutControl.L() { return logFile; }
		/// <summary>Milliseconds in a timeout unit.</summary>
		int ITimeoutControl.g { get { return 1000; } }
		public override TextEncodingState K() { return TextEncoding; }

		/// <summary>The timeout in seconds.</summary>
		protected internal int I { get { return GetTimeout(); } }
		/// <summary>The firewall in force.</summary>
		protected internal FirewallSettings lcb { get { return GetFirewall(); } }
		/// <summary>Whether streams the component gave are closed after a transfer.</summary>
		protected internal bool lcp;

		private string cipherList = "", logFile = "", sslHostName = "";
		private bool ownEventThread, sslShutdownFirst, lineMode, reuseSslSession, urgent, linger;
		private int lingerTime;
		private long maxTransferRate;
		private object sslSession;
		private ConnectionBase controlConnection;
		// TLS settings a data connection takes over from the control connection.
		private string sslProtocols = "", sslCurves = "", sslSignatures = "", sslCertPath = "", sslCertPassword = "", sslCertStoreType = "", sslKeyLog = "", sslServerName = "", sslCipherStrength = "", sslExtensions = "";
		private CertificateHandle sslCaCert;

		public void K(string value) { cipherList = value ?? ""; }
		public void L(bool value) { sslShutdownFirst = value; }
		public void h(string file) { logFile = file ?? ""; }
		/// <summary>Line mode: received data goes to the engine a line (eol) at a time.</summary>
		public void SetSingleLineMode(bool value) { lineMode = value; }
		public void XH(bool value) { reuseSslSession = value; }
		/// <summary>Whether the connection's events run on a thread of their own once it is connected.</summary>
		public void XT(bool value) { ownEventThread = value; }
		/// <summary>The TLS session of this connection (one a data connection may take up).</summary>
		public object B() { return sslSession; }
		public void N(object session) { if (reuseSslSession) sslSession = session; }
		public void XN(ConnectionBase control) { controlConnection = control; }
		/// <summary>The host name TLS checks the certificate against ("" the remote host).</summary>
		public void bz(string host) { sslHostName = host ?? ""; }
		public bool cg() { return GetSslStartMode() != 3; }
		public void Gd(int length) { pt(length); }
		public bool NP() { return linger; }
		public void GW(bool value) { linger = value; }
		public int NK() { return lingerTime; }
		public void Gf(int seconds) { lingerTime = seconds; }
		public long NL() { return maxTransferRate; }
		public void GT(long bytesPerSecond) { maxTransferRate = bytesPerSecond; }
		/// <summary>TCP keep-alive packets on the connection (KeepAlive).</summary>
		public void pO(bool value) { SetKeepAlive(value); }
		public bool np() { return GetKeepAlive(); }
		public void GN(bool value) { urgent = value; }
		/// <summary>Sends bytes at once (urgent, as TCP out-of-band data, when GN(true) was set).</summary>
		public void Gy(byte[] data) {
			socket.Client.Client.Send(data, urgent ? SocketFlags.OutOfBand : SocketFlags.None);
			urgent = false;
		}
		/// <summary>Ends TLS on the connection and goes on in the clear (CCC).</summary>
		public void cZ() {
			SslStreamOf().ShutdownAsync().Wait();
			socket.Stream = socket.Client.GetStream();
		}
		private System.Net.Security.SslStream SslStreamOf() {
			System.Net.Security.SslStream ssl = socket.Stream as System.Net.Security.SslStream;
			if (ssl == null) throw new EngineException2(10000, "SSL is not in use.");
			return ssl;
		}
		/// <summary>Starts TLS on the connection now.</summary>
		public void XC(int code) { StartSslHandshake(); }
		/// <summary>The address the connection is connected to.</summary>
		public string qg() {
			return IsConnected() ? ((IPEndPoint) socket.Client.Client.RemoteEndPoint).Address.ToString() : "";
		}
		/// <summary>Takes an accepted socket as this connection's.</summary>
		public void bT(Socket accepted) {
			TcpClient client = new TcpClient();
			client.Client = accepted;
			socket.Attach(client, GetTimeout());
		}
		/// <summary>Whether the connection and its events have ended.</summary>
		public bool qE() { return !IsConnected() && (eventLoop == null || !eventLoop.IsAlive || eventLoop == Thread.CurrentThread); }
		/// <summary>Whether received data is still waiting to be taken.</summary>
		public bool qf() { return IsConnected() && socket.DataAvailable(); }

		public string qT() { return sslProtocols; }
		public void Xz(string value) { sslProtocols = value; }
		public string qK() { return sslCurves; }
		public void be(string value) { sslCurves = value; }
		public string qU() { return sslSignatures; }
		public void bL(string value) { sslSignatures = value; }
		public string j() { return sslCertPath; }
		public void T(string value) { sslCertPath = value; }
		public string cm() { return sslCertPassword; }
		public void z(string value) { sslCertPassword = value; }
		public string cc() { return sslCertStoreType; }
		public void XP(string value) { sslCertStoreType = value; }
		public string cq() { return sslKeyLog; }
		public void XX(string value) { sslKeyLog = value; }
		public string T() { return sslServerName; }
		public void e(string value) { sslServerName = value; }
		public string cP() { return sslCipherStrength; }
		public void Xe(string value) { sslCipherStrength = value; }
		public string cK() { return sslExtensions; }
		public void Xd(string value) { sslExtensions = value; }

		/// <summary>An event handler's error, raised when the engine's action resumes.</summary>
		public void RaiseError(EngineException2 error) { SetEventError(error); }
	}
}
