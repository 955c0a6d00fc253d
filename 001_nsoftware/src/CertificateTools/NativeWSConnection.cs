using System;

namespace CertificateTools {
	// One WebSocket server connection as the WSConnection wrapper (ItemLists.cs) reads it: the state the server
	// engine (WebSocketClient2) keeps per connection. Written from the wrapper's calls; partial, so the engine side
	// (Prepare, ConnectInternal, Release, message/line lengths) can join it in its own file.
	internal partial class NativeWSConnection : ICloneable {
		internal bool acceptData = true;
		internal int bytesSent;
		internal bool connected;
		internal int dataFormat;
		internal string host = "";
		internal bool lineMode;
		internal string localAddress = "";
		internal string origin = "";
		internal bool readyToSend;
		internal string remoteHost = "";
		internal int remotePort;
		internal string requestHeaders = "";
		internal string requestURI = "";
		internal string subProtocols = "";
		internal int timeout;

		public bool getAcceptData() { return acceptData; }
		public int getBytesSent() { return bytesSent; }
		public bool getConnected() { return connected; }
		public string getConnectionId() { return connectionId; }
		public int getDataFormat() { return dataFormat; }
		public void setDataFormat(int value) { dataFormat = value; }
		public string getHost() { return host; }
		public bool getLineMode() { return lineMode; }
		public string getLocalAddress() { return localAddress; }
		public string getOrigin() { return origin; }
		public bool getReadyToSend() { return readyToSend; }
		public string getRemoteHost() { return remoteHost; }
		public int getRemotePort() { return remotePort; }
		public string getRequestHeaders() { return requestHeaders; }
		public string getRequestURI() { return requestURI; }
		public string getSubProtocols() { return subProtocols; }
		public int getTimeout() { return timeout; }
		public void setTimeout(int value) { timeout = value; }

		public override object Clone() { return MemberwiseClone(); }
	}
}
