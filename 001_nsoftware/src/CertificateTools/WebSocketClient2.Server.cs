using System;
using System.Collections;

namespace CertificateTools {
	// The WebSocket server engine's members the WSServer component calls (written from its calls), over SocketServer.
	partial class WebSocketClient2 {
		internal sealed class IdList : ArrayList { public void RemoveItem(object id) { Remove(id); } }
		protected internal IdList ConnectedIds = new IdList();
		private string buildNumber = "";
		private int defaultTimeout;
		private bool authenticateClients;
		private int sslProvider;

		public void SetBuildNumber(string value) { buildNumber = value; }
		public int GetDefaultTimeout() { return defaultTimeout; }
		public void SetDefaultTimeout(int value) { defaultTimeout = value; }
		public bool GetSSLAuthenticateClients() { return authenticateClients; }
		public void SetSSLAuthenticateClients(bool value) { authenticateClients = value; }
		public int GetSSLProvider() { return sslProvider; }
		public void SetSSLProvider(int value) { sslProvider = value; }
		public Certificate2 GetSSLCert() { return GetCertificate(); }
		public void SetSSLCert(Certificate2 value) { SetCertificate(value); }
		public int GetConnectionBacklog() { return GetBacklog(); }
		public void SetConnectionBacklog(int value) { SetBacklog(value); }
		public IDictionary GetConnections() { return Connections; }
		public void DoEvents() { Poll(); }
		public void Interrupt(string connectionId) { GetConnection(connectionId).Interrupt(); }

		public void StartListening() {
			SetAcceptEnabled(true);
			SetListening(true);
		}

		// Stops listening and closes every connection.
		public void Shutdown() {
			StopListening();
			ArrayList ids;
			lock (SyncRoot) ids = new ArrayList(Connections.Keys);
			foreach (object id in ids) {
				try { CloseConnection(id); } catch (NativeException) { }
			}
		}

		// Send takes the connection's DataFormat (text when set to text, else binary); SendBytes is always binary.
		public new void Send(String connectionId, byte[] data) {
			NativeWSConnection connection = GetWSConnection(connectionId);
			connection.SendMessage(connection.getDataFormat() == 1 ? WebSocketFrame.OpcodeText : WebSocketFrame.OpcodeBinary, data);
		}
		public void SendBytes(String connectionId, byte[] data) { GetWSConnection(connectionId).SendMessage(WebSocketFrame.OpcodeBinary, data); }

		// The stream's content goes out as one binary message.
		public void SetUploadStream(String connectionId, Asn1Support.ByteStream stream) {
			System.IO.MemoryStream content = new System.IO.MemoryStream();
			Asn1Support.ByteStream.ToStream(stream).CopyTo(content);
			SendBytes(connectionId, content.ToArray());
		}

		protected internal override void ValidateConnection(String host, int port, bool[] accept) { OnConnectionRequest(host, port, accept); }
	}
}
