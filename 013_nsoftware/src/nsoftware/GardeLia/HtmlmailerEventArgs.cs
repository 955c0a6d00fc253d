using System;

namespace nsoftware.GardeLia {
	// Event arguments of the Htmlmailer component: the component fills the internal fields, handlers read
	// the properties (and set Accept where the event asks for an answer).
	public class HtmlmailerConnectionStatusEventArgs : EventArgs {
		public string ConnectionEvent { get { return _ConnectionEvent; } }
		public int StatusCode { get { return _StatusCode; } }
		public string Description { get { return _Description; } }
		internal string Charset = null;
		internal string _ConnectionEvent;
		internal int _StatusCode;
		internal string _Description;
	}

	public class HtmlmailerEndTransferEventArgs : EventArgs {
		public int Direction { get { return _Direction; } }
		internal string Charset = null;
		internal int _Direction;
	}

	public class HtmlmailerErrorEventArgs : EventArgs {
		public int ErrorCode { get { return _ErrorCode; } }
		public string Description { get { return _Description; } }
		internal string Charset = null;
		internal int _ErrorCode;
		internal string _Description;
	}

	public class HtmlmailerPITrailEventArgs : EventArgs {
		public int Direction { get { return _Direction; } }
		public string Message { get { return _Message; } }
		internal string Charset = null;
		internal int _Direction;
		internal string _Message;
	}

	public class HtmlmailerSSLServerAuthenticationEventArgs : EventArgs {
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

	public class HtmlmailerSSLStatusEventArgs : EventArgs {
		public string Message { get { return _Message; } }
		internal string Charset = null;
		internal string _Message;
	}

	public class HtmlmailerStartTransferEventArgs : EventArgs {
		public int Direction { get { return _Direction; } }
		internal string Charset = null;
		internal int _Direction;
	}

	public class HtmlmailerTransferEventArgs : EventArgs {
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
