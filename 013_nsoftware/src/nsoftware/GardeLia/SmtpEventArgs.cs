using System;

namespace nsoftware.GardeLia {
	// Event arguments of the Smtp component: the component fills the internal fields, handlers read
	// the properties (and set Accept where the event asks for an answer).
	public class SmtpConnectionStatusEventArgs : EventArgs {
		public string ConnectionEvent { get { return _ConnectionEvent; } }
		public int StatusCode { get { return _StatusCode; } }
		public string Description { get { return _Description; } }
		internal string Charset = null;
		internal string _ConnectionEvent;
		internal int _StatusCode;
		internal string _Description;
	}

	public class SmtpEndTransferEventArgs : EventArgs {
		public int Direction { get { return _Direction; } }
		internal string Charset = null;
		internal int _Direction;
	}

	public class SmtpErrorEventArgs : EventArgs {
		public int ErrorCode { get { return _ErrorCode; } }
		public string Description { get { return _Description; } }
		internal string Charset = null;
		internal int _ErrorCode;
		internal string _Description;
	}

	public class SmtpExpandEventArgs : EventArgs {
		public string Address { get { return _Address; } }
		internal string Charset = null;
		internal string _Address;
	}

	public class SmtpPITrailEventArgs : EventArgs {
		public int Direction { get { return _Direction; } }
		public string Message { get { return _Message; } }
		internal string Charset = null;
		internal int _Direction;
		internal string _Message;
	}

	public class SmtpSSLServerAuthenticationEventArgs : EventArgs {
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

	public class SmtpSSLStatusEventArgs : EventArgs {
		public string Message { get { return _Message; } }
		internal string Charset = null;
		internal string _Message;
	}

	public class SmtpStartTransferEventArgs : EventArgs {
		public int Direction { get { return _Direction; } }
		internal string Charset = null;
		internal int _Direction;
	}

	public class SmtpTransferEventArgs : EventArgs {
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
