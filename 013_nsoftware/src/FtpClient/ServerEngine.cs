using System;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Threading;

namespace FtpClient {
	// The Sslserver component's Fire methods ServerEngine and its connections call.
	internal interface IServerComponent {
		void FireConnected(string connectionId, int statusCode, string description);
		void FireConnectionRequest(string address, int port, bool[] accept);
		void FireDataIn(string connectionId, byte[] text, bool EOL);
		void FireDisconnected(string connectionId, int statusCode, string description);
		void FireError(string connectionId, int errorCode, string description);
		void FireReadyToSend(string connectionId);
		void FireSSLClientAuthentication(string connectionId, byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept);
		void FireSSLConnectionRequest(string connectionId, string supportedCipherSuites, string supportedSignatureAlgs, int[] certStoreType, string[] certStore, string[] certPassword, string[] certSubject);
		void FireSSLStatus(string connectionId, string message);
	}

	// Named by Sslserver (it has Config); nothing calls through it.
	internal interface IConfigurable { }

	/// <summary>
	/// The Sslserver component's engine: ServerBase's listener (a certificate with its private key
	/// is needed to listen, SSL start mode implicit), each accepted client a ServerConnection that
	/// takes TLS as the server on its own event thread and then reports its data by connection id.
	/// </summary>
	internal sealed class ServerEngine : ServerBase {
		internal IServerComponent events;

		public ServerEngine(object owner, object syncRoot) : base(owner, syncRoot) {
			events = owner as IServerComponent;
			SetSSLStartMode(1);
		}

		/// <summary>The connections' events run on their own threads: DoEvents only gives them a moment.</summary>
		public override void DoEvents() { Thread.Sleep(10); }
		public override void Reset() { Shutdown(); }

		protected internal override ConnectionBase bQ(Socket socket, string host) {
			if (GetKeepAlive()) socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.KeepAlive, true);
			ServerConnection connection = new ServerConnection(this, socket, host);
			ApplyDefaults(connection);
			return connection;
		}

		protected internal override void mR(object connection) { ((ServerConnection) connection).StartEvents(); }

		protected internal override void Qv(string host, int port, bool[] accept) {
			if (events != null) events.FireConnectionRequest(host, port, accept);
		}
		protected internal override void Qc(string connectionId, int errorCode, string description) {
			if (events != null) events.FireError(connectionId, errorCode, description);
		}
		public override void my(string connectionId) {
			if (events != null) events.FireReadyToSend(connectionId);
		}

		/// <summary>The connection's TLS is up.</summary>
		internal void OnConnected(string connectionId) {
			lock (mpn) D.Add(connectionId);
			if (events != null) events.FireConnected(connectionId, 0, "OK");
			my(connectionId);
		}

		/// <summary>The connection has ended: it leaves the list (Disconnected when it was still there).</summary>
		internal void OnClosed(string connectionId, int statusCode, string description, bool report) {
			bool known;
			lock (mpn) {
				known = las.Remove(connectionId);
				D.M(connectionId);
			}
			if (known && report && events != null) events.FireDisconnected(connectionId, statusCode, description);
		}
	}

	/// <summary>
	/// One client of the Sslserver: the accepted socket, secured by TLS as the server when its
	/// events start (the certificate from SSLConnectionRequest, else the server's; a client
	/// certificate asked for when SSLAuthenticateClients, and judged by SSLClientAuthentication),
	/// then its data by EOL, RecordLength or MaxLineLength as DataIn under its id.
	/// </summary>
	internal sealed class ServerConnection : ConnectionBase, IPeerInfo {
		private ServerEngine server;
		private string connectionId = "";

		public ServerConnection(ServerEngine server, Socket socket, string host) : base(server, server.mpn) {
			this.server = server;
			SetRemoteHost(host);
			bT(socket);
			XT(true);
			SetAcceptsData(true);
		}

		string IPeerInfo.F() { return connectionId; }
		void IPeerInfo.F(string id) { connectionId = id; }

		public override void DoEvents() { Thread.Sleep(10); }

		/// <summary>The TLS handshake as the server, first of the connection's events.</summary>
		public override void ReadSourceData(int code, string description) {
			int[] storeType = { 0 };
			string[] store = { "" }, password = { "" }, subject = { "" };
			if (server.events != null) server.events.FireSSLConnectionRequest(connectionId, "", "", storeType, store, password, subject);
			CertificateHandle certificate = store[0].Length > 0 ? LoadCertificate(storeType[0], store[0], password[0], subject[0]) : server.GetSSLCert();
			socket.Stream.ReadTimeout = GetTimeout() == 0 ? -1 : GetTimeout() * 1000;
			StartSslServerHandshake(certificate, server.GetSSLAuthenticateClients());
			server.OnConnected(connectionId);
		}

		public override void OnSSLClientAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
			if (server.events != null) server.events.FireSSLClientAuthentication(connectionId, certEncoded, certSubject, certIssuer, status, accept);
		}

		/// <summary>The certificate SSLConnectionRequest names: one with its private key from a PFX file (store type 2).</summary>
		private static CertificateHandle LoadCertificate(int storeType, string store, string password, string subject) {
			if (storeType != 2) throw new EngineException2(10000, "Certificate store type " + storeType + " is not supported.");
			X509Certificate2Collection certificates = new X509Certificate2Collection();
			try {
				certificates.Import(store, password, X509KeyStorageFlags.Exportable);
			} catch (Exception ex) {
				throw new EngineException2(ex, 280, "Cannot load the certificate: " + ex.Message);
			}
			foreach (X509Certificate2 cert in certificates)
				if (cert.HasPrivateKey && (subject.Length == 0 || subject == "*" || cert.Subject.IndexOf(subject, StringComparison.OrdinalIgnoreCase) >= 0)) return new CertificateHandle(cert);
			throw new EngineException2(280, "No certificate with a private key matches " + subject + ".");
		}

		public override void OnDataReceived(byte[] data, bool eol) {
			if (server.events != null) server.events.FireDataIn(connectionId, data, eol);
		}
		public override void OnError(int errorCode, string description) { server.Qc(connectionId, errorCode, description); }
		internal override void OnEventsFailed(Exception error) { HandleError(error as EngineException2 ?? new EngineException2(error)); }
		public override void FireSSLStatus(string message) {
			if (server.events != null) server.events.FireSSLStatus(connectionId, message);
		}
		public override void OnDisconnected(int statusCode, string description) { server.OnClosed(connectionId, statusCode, description, true); }
		/// <summary>The events have ended (after Disconnected, or after Interrupt closed the socket without it): it leaves the list.</summary>
		public override void OnFinished(int code, string description) { server.OnClosed(connectionId, code, description, false); }
	}
}
