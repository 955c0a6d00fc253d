using System;
using System.Threading;

namespace FtpClient {
	// The Sslclient component's faces to its engine: the Fire methods SslEngine calls (ISocketEvents)
	// and its TLS events.
	internal interface IComponentCore : ISocketEvents { }
	internal interface IEventSource : ISslEvents { }

	/// <summary>
	/// The Sslclient component's engine: a TCP connection secured by TLS as soon as it is made
	/// (implicit; StartSSL does it later on a connection that is not), whose events run on a
	/// thread of their own (ConnectionBase.Socket.cs): Connected once TLS is up, ReadyToSend, DataIn
	/// with what comes (by EOL or RecordLength) while AcceptData is on, Disconnected when it ends.
	/// </summary>
	internal sealed class SslEngine : ConnectionBase {
		private ISocketEvents events;

		public SslEngine(object owner, object syncRoot) : base(owner, syncRoot) {
			events = owner as ISocketEvents;
			SetSSLStartMode(1);
			SetAcceptsData(true);
		}

		public bool GetAcceptData() { return AcceptsData(); }
		/// <summary>Connected: true connects, false disconnects.</summary>
		public new void pn(bool connect) { SetConnected(connect); }
		public override void Connect() { DoConnect(); }
		public override void Disconnect() { i(false, false); }
		public override void ResetSession() { Disconnect(); }
		/// <summary>The events run on their own thread: DoEvents only gives them a moment.</summary>
		public override void DoEvents() { Thread.Sleep(10); }

		public void ConnectTo(string host, int port) {
			SetRemoteHost(host);
			SetRemotePort(port);
			DoConnect();
		}

		public override void OnConnected(int statusCode, string description) {
			if (connecting && statusCode == 0) return;
			if (events != null) events.FireConnected(statusCode, description);
		}
		public override void OnConnectionStatus(string connectionEvent, int statusCode, string description, string extra) {
			if (events != null) events.FireConnectionStatus(connectionEvent, statusCode, description);
		}
		public override void OnDisconnected(int statusCode, string description) {
			if (events != null) events.FireDisconnected(statusCode, description);
		}
		public override void OnError(int errorCode, string description) {
			if (events != null) events.FireError(errorCode, description);
		}
		public override void FireSSLStatus(string message) {
			if (events != null) events.FireSSLStatus(message);
		}
		public override void OnSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
			if (events != null) events.FireSSLServerAuthentication(certEncoded, certSubject, certIssuer, status, accept);
		}
		public override void ReadSourceData(int code, string description) {
			if (events != null) events.FireReadyToSend();
		}
		public override void OnDataReceived(byte[] data, bool eol) {
			if (localStream != null) WriteLocalFile(data, ISyncRootProvider.EmptyBytes);
			else if (events != null) events.FireDataIn(data, eol);
		}
		internal override void OnEventsFailed(Exception error) { HandleError(error as EngineException2 ?? new EngineException2(error)); }
	}
}
