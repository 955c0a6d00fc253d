using System;

namespace nsoftware.GardeLia {
	// Event arguments of the Pop component: the component fills the internal fields, handlers read
	// the properties (and set Accept where the event asks for an answer).
	public class PopConnectionStatusEventArgs : EventArgs {
		public string ConnectionEvent { get { return _ConnectionEvent; } }
		public int StatusCode { get { return _StatusCode; } }
		public string Description { get { return _Description; } }
		internal string Charset = null;
		internal string _ConnectionEvent;
		internal int _StatusCode;
		internal string _Description;
	}

	public class PopEndTransferEventArgs : EventArgs {
		public int Direction { get { return _Direction; } }
		internal string Charset = null;
		internal int _Direction;
	}

	public class PopErrorEventArgs : EventArgs {
		public int ErrorCode { get { return _ErrorCode; } }
		public string Description { get { return _Description; } }
		internal string Charset = null;
		internal int _ErrorCode;
		internal string _Description;
	}

	public class PopHeaderEventArgs : EventArgs {
		public string Field { get { return _Field; } }
		public string Value { get { return _Value; } }
		internal string Charset = null;
		internal string _Field;
		internal string _Value;
	}

	public class PopMessageListEventArgs : EventArgs {
		public int MessageNumber { get { return _MessageNumber; } }
		public string MessageUID { get { return _MessageUID; } }
		public int MessageSize { get { return _MessageSize; } }
		internal string Charset = null;
		internal int _MessageNumber;
		internal string _MessageUID;
		internal int _MessageSize;
	}

	public class PopPITrailEventArgs : EventArgs {
		public int Direction { get { return _Direction; } }
		public string Message { get { return _Message; } }
		internal string Charset = null;
		internal int _Direction;
		internal string _Message;
	}

	public class PopSSLServerAuthenticationEventArgs : EventArgs {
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

	public class PopSSLStatusEventArgs : EventArgs {
		public string Message { get { return _Message; } }
		internal string Charset = null;
		internal string _Message;
	}

	public class PopStartTransferEventArgs : EventArgs {
		public int Direction { get { return _Direction; } }
		internal string Charset = null;
		internal int _Direction;
	}

	public class PopTransferEventArgs : EventArgs {
		public int Direction { get { return _Direction; } }
		public long BytesTransferred { get { return _BytesTransferred; } }
		public int PercentDone { get { return _PercentDone; } }
		public string Text { get { return FtpClient.StringConverter.fromBytes(_TextB, Charset); } }
		public byte[] TextB { get { return _TextB; } }
		public bool EOL { get { return _EOL; } }
		internal string Charset = null;
		internal int _Direction;
		internal long _BytesTransferred;
		internal int _PercentDone;
		internal byte[] _TextB;
		internal bool _EOL;
	}

}
