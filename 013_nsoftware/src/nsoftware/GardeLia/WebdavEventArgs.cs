using System;

namespace nsoftware.GardeLia {
	// Event arguments of the Webdav component: the component fills the internal fields, handlers read
	// the properties (and set Accept where the event asks for an answer).
	public class WebdavConnectedEventArgs : EventArgs {
		public int StatusCode { get { return _StatusCode; } }
		public string Description { get { return _Description; } }
		internal string Charset = null;
		internal int _StatusCode;
		internal string _Description;
	}

	public class WebdavConnectionStatusEventArgs : EventArgs {
		public string ConnectionEvent { get { return _ConnectionEvent; } }
		public int StatusCode { get { return _StatusCode; } }
		public string Description { get { return _Description; } }
		internal string Charset = null;
		internal string _ConnectionEvent;
		internal int _StatusCode;
		internal string _Description;
	}

	public class WebdavDirListEventArgs : EventArgs {
		public string ResourceURI { get { return _ResourceURI; } }
		public string DisplayName { get { return _DisplayName; } }
		public string ContentLanguage { get { return _ContentLanguage; } }
		public string ContentLength { get { return _ContentLength; } }
		public string ContentType { get { return _ContentType; } }
		public string LastModified { get { return _LastModified; } }
		internal string Charset = null;
		internal string _ResourceURI;
		internal string _DisplayName;
		internal string _ContentLanguage;
		internal string _ContentLength;
		internal string _ContentType;
		internal string _LastModified;
	}

	public class WebdavDisconnectedEventArgs : EventArgs {
		public int StatusCode { get { return _StatusCode; } }
		public string Description { get { return _Description; } }
		internal string Charset = null;
		internal int _StatusCode;
		internal string _Description;
	}

	public class WebdavEndTransferEventArgs : EventArgs {
		public int Direction { get { return _Direction; } }
		internal string Charset = null;
		internal int _Direction;
	}

	public class WebdavErrorEventArgs : EventArgs {
		public int ErrorCode { get { return _ErrorCode; } }
		public string Description { get { return _Description; } }
		internal string Charset = null;
		internal int _ErrorCode;
		internal string _Description;
	}

	public class WebdavHeaderEventArgs : EventArgs {
		public string Field { get { return _Field; } }
		public string Value { get { return _Value; } }
		internal string Charset = null;
		internal string _Field;
		internal string _Value;
	}

	public class WebdavLogEventArgs : EventArgs {
		public int LogLevel { get { return _LogLevel; } }
		public string Message { get { return _Message; } }
		public string LogType { get { return _LogType; } }
		internal string Charset = null;
		internal int _LogLevel;
		internal string _Message;
		internal string _LogType;
	}

	public class WebdavRedirectEventArgs : EventArgs {
		public string Location { get { return _Location; } }
		public bool Accept { get { return _Accept; } set { _Accept = value; } }
		internal string Charset = null;
		internal string _Location;
		internal bool _Accept;
	}

	public class WebdavResourcePropertiesEventArgs : EventArgs {
		public string ResourceURI { get { return _ResourceURI; } }
		public string ResourceProperties { get { return _ResourceProperties; } }
		internal string Charset = null;
		internal string _ResourceURI;
		internal string _ResourceProperties;
	}

	public class WebdavSetCookieEventArgs : EventArgs {
		public string Name { get { return _Name; } }
		public string Value { get { return _Value; } }
		public string Expires { get { return _Expires; } }
		public string Domain { get { return _Domain; } }
		public string Path { get { return _Path; } }
		public bool Secure { get { return _Secure; } }
		internal string Charset = null;
		internal string _Name;
		internal string _Value;
		internal string _Expires;
		internal string _Domain;
		internal string _Path;
		internal bool _Secure;
	}

	public class WebdavSSLServerAuthenticationEventArgs : EventArgs {
		public string CertEncoded { get { return FtpClient.StringConverter.fromBytes(_CertEncodedB, Charset); } }
		public byte[] CertEncodedB { get { return _CertEncodedB; } }
		public string CertSubject { get { return _CertSubject; } }
		public string CertIssuer { get { return _CertIssuer; } }
		public string Status { get { return _Status; } }
		public bool Accept { get { return _Accept; } set { _Accept = value; } }
		internal string Charset = null;
		internal byte[] _CertEncodedB;
		internal string _CertSubject;
		internal string _CertIssuer;
		internal string _Status;
		internal bool _Accept;
	}

	public class WebdavSSLStatusEventArgs : EventArgs {
		public string Message { get { return _Message; } }
		internal string Charset = null;
		internal string _Message;
	}

	public class WebdavStartTransferEventArgs : EventArgs {
		public int Direction { get { return _Direction; } }
		internal string Charset = null;
		internal int _Direction;
	}

	public class WebdavStatusEventArgs : EventArgs {
		public string HTTPVersion { get { return _HTTPVersion; } }
		public int StatusCode { get { return _StatusCode; } }
		public string Description { get { return _Description; } }
		internal string Charset = null;
		internal string _HTTPVersion;
		internal int _StatusCode;
		internal string _Description;
	}

	public class WebdavTransferEventArgs : EventArgs {
		public int Direction { get { return _Direction; } }
		public long BytesTransferred { get { return _BytesTransferred; } }
		public int PercentDone { get { return _PercentDone; } }
		public string Text { get { return FtpClient.StringConverter.fromBytes(_TextB, Charset); } }
		public byte[] TextB { get { return _TextB; } }
		internal string Charset = null;
		internal int _Direction;
		internal long _BytesTransferred;
		internal int _PercentDone;
		internal byte[] _TextB;
	}
}
