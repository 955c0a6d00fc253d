using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;

namespace FtpClient {
	/// <summary>
	/// Base of a server engine over SocketServer's listen loop: each accepted socket becomes a
	/// connection (bQ), kept under an id ("1", "2" …) in las, and started on its own event
	/// thread (mR). The component addresses connections by id (aF).
	/// </summary>
	internal abstract class ServerBase : SocketServer, IShutdownable {
		/// <summary>Open connections by id.</summary>
		protected internal Dictionary<string, ConnectionBase> las = new Dictionary<string, ConnectionBase>();
		/// <summary>Ids of the connections whose session is established.</summary>
		protected internal ConnectionIds D = new ConnectionIds();
		/// <summary>The settings handed to each new connection.</summary>
		protected internal object x;
		private int nextId;
		private int serverTimeout = 60;
		private bool authenticateClients;

		protected ServerBase(object owner, object syncRoot) : base(owner, syncRoot) {
			x = this;
		}

		protected internal abstract ConnectionBase bQ(Socket socket, string host);
		protected internal virtual void mR(object connection) { }
		protected internal virtual void Qv(string host, int port, bool[] accept) { }
		protected internal virtual void Qc(string host, int errorCode, string description) { }
		public virtual void my(string host) { }
		public virtual int sE() { return 0; }
		public virtual void nR(int level) { }
		public virtual void DoSendText(object id, string text) { }
		public virtual void DoSendFile(object id, string file) { }
		public virtual void DoDisconnect(object id) { }
		protected internal virtual string ny(SettingAccessor setting) { return base.ReadOption(setting); }
		protected internal override string ReadOption(SettingAccessor setting) { return ny(setting); }
		public virtual new void EU(string productName) { SetProductName(productName); }

		public void SetServerTimeout(int seconds) { serverTimeout = seconds; }
		public int GetServerTimeout() { return serverTimeout; }
		public bool GetAuthenticateClients() { return authenticateClients; }
		public void SetAuthenticateClients(bool value) { authenticateClients = value; }
		public IDictionary UU() { lock (mpn) return new Dictionary<string, ConnectionBase>(las); }

		/// <summary>The connection with this id, or null.</summary>
		public ConnectionBase aF(object id) {
			ConnectionBase connection;
			lock (mpn) return id != null && las.TryGetValue(id.ToString(), out connection) ? connection : null;
		}

		protected internal override bool HasFreeSlot() { return true; }

		// The component's calls on a connection, by id.
		public string ReadOption(string configurationString) { return Config(configurationString); }
		public void DoSend(object id, byte[] data) { ((HttpEngine) aF(id)).SendData(data, 0, data.Length); }
		public void DoSendBytes(object id, byte[] data) { ((HttpEngine) aF(id)).SendBinary(data); }
		public void DoSetUploadStream(object id, MessageStream stream) { ((HttpEngine) aF(id)).SendStream(stream, true); }
		public void DoInterrupt(object id) { aF(id).Interrupt(); }
		/// <summary>Stops listening; open connections stay.</summary>
		public void h() { SetActive(false); }

		/// <summary>Stops listening and closes every connection.</summary>
		void IShutdownable.T() {
			h();
			foreach (ConnectionBase connection in new List<ConnectionBase>(las.Values)) connection.i(false, false);
		}

		protected internal override bool HandleAccepted(Socket socket) {
			IPEndPoint peer = (IPEndPoint) socket.RemoteEndPoint;
			string host = peer.Address.ToString();
			bool[] accept = { true };
			Qv(host, peer.Port, accept);
			if (!accept[0]) return false;
			ConnectionBase connection = bQ(socket, host);
			connection.SetTimeout(serverTimeout);
			string id;
			lock (mpn) {
				id = (++nextId).ToString();
				las[id] = connection;
			}
			if (connection is IPeerInfo) ((IPeerInfo) connection).F(id);
			mR(connection);
			return true;
		}

		// The settings each new connection starts with (Sslserver's Default* properties). The idle
		// timeout and single-line mode are held: no connection reads them.
		private byte[] defaultEol = ISyncRootProvider.EmptyBytes;
		private int defaultIdleTimeout, defaultMaxLineLength;
		private bool defaultSingleLineMode;
		public byte[] GetDefaultEOL() { return defaultEol; }
		public void SetDefaultEOL(byte[] value) { defaultEol = value ?? ISyncRootProvider.EmptyBytes; }
		public int GetDefaultIdleTimeout() { return defaultIdleTimeout; }
		public void SetDefaultIdleTimeout(int seconds) { defaultIdleTimeout = seconds; }
		public int GetDefaultMaxLineLength() { return defaultMaxLineLength; }
		public void SetDefaultMaxLineLength(int length) { defaultMaxLineLength = length; }
		public bool GetDefaultSingleLineMode() { return defaultSingleLineMode; }
		public void SetDefaultSingleLineMode(bool value) { defaultSingleLineMode = value; }
		public int GetDefaultTimeout() { return GetServerTimeout(); }
		public void SetDefaultTimeout(int seconds) { SetServerTimeout(seconds); }
		public bool GetSSLAuthenticateClients() { return GetAuthenticateClients(); }
		public void SetSSLAuthenticateClients(bool value) { SetAuthenticateClients(value); }
		public IDictionary GetConnections() { return UU(); }
		public string GetConfig(string configurationString) { return Config(configurationString); }
		public void SetExtErr(EngineException2 error) { SetEventError(error); }
		public void SetSyncObject(object value) { SetSyncRoot(value); }
		public void StartListening() { SetActive(true); }
		public void StopListening() { h(); }
		public void Shutdown() { ((IShutdownable) this).T(); }

		/// <summary>A new connection takes the server's defaults.</summary>
		protected internal void ApplyDefaults(ConnectionBase connection) {
			connection.SetEol(defaultEol);
			connection.SetMaxLineLength(defaultMaxLineLength);
			connection.SetSingleLineMode(defaultSingleLineMode);
		}

		// The component's calls on a connection, by id (ConnectionBase.Socket.cs does the work).
		public void ChangeRecordLength(string connectionId, int length) { Connection(connectionId).ChangeRecordLength(length); }
		public void Disconnect(string connectionId) { Connection(connectionId).i(false, false); }
		public void Interrupt(string connectionId) { Connection(connectionId).Interrupt(); }
		public void PauseData(string connectionId) { Connection(connectionId).DoPauseData(); }
		public void ProcessData(string connectionId) { Connection(connectionId).DoProcessData(); }
		public void Send(string connectionId, byte[] data) { Connection(connectionId).DoSend(data); }
		public void SendBytes(string connectionId, byte[] data) { Connection(connectionId).SendBytes(data); }
		public void SendText(string connectionId, string text) { Connection(connectionId).DoSendText(text); }
		public new void SendLine(string connectionId, string text) { Connection(connectionId).DoSendLine(text); }
		public void SendFile(string connectionId, string file) { Connection(connectionId).DoSendFile(file); }
		public void SetUploadStream(string connectionId, MessageStream stream) { Connection(connectionId).SetSendStream(stream); }

		private ConnectionBase Connection(string connectionId) {
			ConnectionBase connection = aF(connectionId);
			if (connection == null) throw new EngineException2(10000, "No connection with the id " + connectionId + ".");
			return connection;
		}

		internal sealed class ConnectionIds : List<string> {
			public void M(string id) { Remove(id); }
		}
	}

	internal interface IShutdownable {
		void T();
	}

	/// <summary>A server connection's id.</summary>
	internal interface IPeerInfo {
		string F();
		void F(string id);
	}
}
