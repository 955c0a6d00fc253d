using System;

namespace nsoftware.IPWorks {
	// Event data of HTMLMailer, absent from the shipped files. Written from the component's Fire methods:
	// the fields they fill, the public read-only view, and setters where the component reads the value back.
	public class HTMLMailerConnectionStatusEventArgs : EventArgs {
		internal string Charset;
		internal string _ConnectionEvent;
		internal int _StatusCode;
		internal string _Description;
		public string ConnectionEvent { get { return _ConnectionEvent; } }
		public int StatusCode { get { return _StatusCode; } }
		public string Description { get { return _Description; } }
	}

	public class HTMLMailerEndTransferEventArgs : EventArgs {
		internal string Charset;
		internal int _Direction;
		public int Direction { get { return _Direction; } }
	}

	public class HTMLMailerErrorEventArgs : EventArgs {
		internal string Charset;
		internal int _ErrorCode;
		internal string _Description;
		public int ErrorCode { get { return _ErrorCode; } }
		public string Description { get { return _Description; } }
	}

	public class HTMLMailerLaunchBrowserEventArgs : EventArgs {
		internal string Charset;
		internal string _URL;
		internal string _Command;
		public string URL { get { return _URL; } set { _URL = value; } }
		public string Command { get { return _Command; } set { _Command = value; } }
	}

	public class HTMLMailerLogEventArgs : EventArgs {
		internal string Charset;
		internal int _LogLevel;
		internal string _Message;
		internal string _LogType;
		public int LogLevel { get { return _LogLevel; } }
		public string Message { get { return _Message; } }
		public string LogType { get { return _LogType; } }
	}

	public class HTMLMailerPITrailEventArgs : EventArgs {
		internal string Charset;
		internal int _Direction;
		internal string _Message;
		public int Direction { get { return _Direction; } }
		public string Message { get { return _Message; } }
	}

	public class HTMLMailerSSLServerAuthenticationEventArgs : EventArgs {
		internal string Charset;
		internal byte[] _CertEncodedB;
		internal string _CertSubject;
		internal string _CertIssuer;
		internal string _Status;
		internal bool _Accept;
		public byte[] CertEncodedB { get { return _CertEncodedB; } }
		public string CertEncoded { get { return Asn1Support.EncodingHelper.ToText(_CertEncodedB, Charset); } }
		public string CertSubject { get { return _CertSubject; } }
		public string CertIssuer { get { return _CertIssuer; } }
		public string Status { get { return _Status; } }
		public bool Accept { get { return _Accept; } set { _Accept = value; } }
	}

	public class HTMLMailerSSLStatusEventArgs : EventArgs {
		internal string Charset;
		internal string _Message;
		public string Message { get { return _Message; } }
	}

	public class HTMLMailerStartTransferEventArgs : EventArgs {
		internal string Charset;
		internal int _Direction;
		public int Direction { get { return _Direction; } }
	}

	public class HTMLMailerTransferEventArgs : EventArgs {
		internal string Charset;
		internal int _Direction;
		internal long _BytesTransferred;
		internal int _PercentDone;
		internal byte[] _TextB;
		public int Direction { get { return _Direction; } }
		public long BytesTransferred { get { return _BytesTransferred; } }
		public int PercentDone { get { return _PercentDone; } }
		public byte[] TextB { get { return _TextB; } }
		public string Text { get { return Asn1Support.EncodingHelper.ToText(_TextB, Charset); } }
	}
}
