using System;

namespace nsoftware.GardeLia {
	// Event arguments of the Sslserver component: the component fills the internal fields, handlers read
	// the properties (and set the values the event asks for: Accept, the certificate choice).
	public class SslserverConnectedEventArgs : EventArgs {
		public string ConnectionId { get { return _ConnectionId; } }
		public int StatusCode { get { return _StatusCode; } }
		public string Description { get { return _Description; } }
		internal string Charset = null;
		internal string _ConnectionId;
		internal int _StatusCode;
		internal string _Description;
	}

	public class SslserverConnectionRequestEventArgs : EventArgs {
		public string Address { get { return _Address; } }
		public int Port { get { return _Port; } }
		public bool Accept { get { return _Accept; } set { _Accept = value; } }
		internal string Charset = null;
		internal string _Address;
		internal int _Port;
		internal bool _Accept;
	}

	public class SslserverDataInEventArgs : EventArgs {
		public string ConnectionId { get { return _ConnectionId; } }
		public string Text { get { return FtpClient.StringConverter.fromBytes(_TextB, Charset); } }
		public byte[] TextB { get { return _TextB; } }
		public bool EOL { get { return _EOL; } }
		internal string Charset = null;
		internal string _ConnectionId;
		internal byte[] _TextB;
		internal bool _EOL;
	}

	public class SslserverDisconnectedEventArgs : EventArgs {
		public string ConnectionId { get { return _ConnectionId; } }
		public int StatusCode { get { return _StatusCode; } }
		public string Description { get { return _Description; } }
		internal string Charset = null;
		internal string _ConnectionId;
		internal int _StatusCode;
		internal string _Description;
	}

	public class SslserverErrorEventArgs : EventArgs {
		public string ConnectionId { get { return _ConnectionId; } }
		public int ErrorCode { get { return _ErrorCode; } }
		public string Description { get { return _Description; } }
		internal string Charset = null;
		internal string _ConnectionId;
		internal int _ErrorCode;
		internal string _Description;
	}

	public class SslserverReadyToSendEventArgs : EventArgs {
		public string ConnectionId { get { return _ConnectionId; } }
		internal string Charset = null;
		internal string _ConnectionId;
	}

	public class SslserverSSLClientAuthenticationEventArgs : EventArgs {
		public string ConnectionId { get { return _ConnectionId; } }
		public string CertEncoded { get { return FtpClient.StringConverter.fromBytes(_CertEncodedB, Charset); } }
		public byte[] CertEncodedB { get { return _CertEncodedB; } }
		public string CertSubject { get { return _CertSubject; } }
		public string CertIssuer { get { return _CertIssuer; } }
		public string Status { get { return _Status; } }
		public bool Accept { get { return _Accept; } set { _Accept = value; } }
		internal string Charset = null;
		internal string _ConnectionId;
		internal byte[] _CertEncodedB;
		internal string _CertSubject;
		internal string _CertIssuer;
		internal string _Status;
		internal bool _Accept;
	}

	public class SslserverSSLConnectionRequestEventArgs : EventArgs {
		public string ConnectionId { get { return _ConnectionId; } }
		public string SupportedCipherSuites { get { return _SupportedCipherSuites; } }
		public string SupportedSignatureAlgs { get { return _SupportedSignatureAlgs; } }
		public int CertStoreType { get { return _CertStoreType; } set { _CertStoreType = value; } }
		public string CertStore { get { return _CertStore; } set { _CertStore = value; } }
		public string CertPassword { get { return _CertPassword; } set { _CertPassword = value; } }
		public string CertSubject { get { return _CertSubject; } set { _CertSubject = value; } }
		internal string Charset = null;
		internal string _ConnectionId;
		internal string _SupportedCipherSuites;
		internal string _SupportedSignatureAlgs;
		internal int _CertStoreType;
		internal string _CertStore;
		internal string _CertPassword;
		internal string _CertSubject;
	}

	public class SslserverSSLStatusEventArgs : EventArgs {
		public string ConnectionId { get { return _ConnectionId; } }
		public string Message { get { return _Message; } }
		internal string Charset = null;
		internal string _ConnectionId;
		internal string _Message;
	}
}
