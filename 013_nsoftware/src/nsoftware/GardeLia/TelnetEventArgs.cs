using System;

namespace nsoftware.GardeLia {
	// Event arguments of the Telnet component: the component fills the internal fields, handlers read
	// the properties (and set Accept where the event asks for an answer).
	public class TelnetCommandEventArgs : EventArgs {
		public int CommandCode { get { return _CommandCode; } }
		internal string Charset = null;
		internal int _CommandCode;
	}

	public class TelnetConnectedEventArgs : EventArgs {
		public int StatusCode { get { return _StatusCode; } }
		public string Description { get { return _Description; } }
		internal string Charset = null;
		internal int _StatusCode;
		internal string _Description;
	}

	public class TelnetConnectionStatusEventArgs : EventArgs {
		public string ConnectionEvent { get { return _ConnectionEvent; } }
		public int StatusCode { get { return _StatusCode; } }
		public string Description { get { return _Description; } }
		internal string Charset = null;
		internal string _ConnectionEvent;
		internal int _StatusCode;
		internal string _Description;
	}

	public class TelnetDataInEventArgs : EventArgs {
		public string Text { get { return FtpClient.StringConverter.fromBytes(_TextB, Charset); } }
		public byte[] TextB { get { return _TextB; } }
		internal string Charset = null;
		internal byte[] _TextB;
	}

	public class TelnetDisconnectedEventArgs : EventArgs {
		public int StatusCode { get { return _StatusCode; } }
		public string Description { get { return _Description; } }
		internal string Charset = null;
		internal int _StatusCode;
		internal string _Description;
	}

	public class TelnetDoEventArgs : EventArgs {
		public int OptionCode { get { return _OptionCode; } }
		internal string Charset = null;
		internal int _OptionCode;
	}

	public class TelnetDontEventArgs : EventArgs {
		public int OptionCode { get { return _OptionCode; } }
		internal string Charset = null;
		internal int _OptionCode;
	}

	public class TelnetErrorEventArgs : EventArgs {
		public int ErrorCode { get { return _ErrorCode; } }
		public string Description { get { return _Description; } }
		internal string Charset = null;
		internal int _ErrorCode;
		internal string _Description;
	}

	public class TelnetReadyToSendEventArgs : EventArgs {
		internal string Charset = null;
	}

	public class TelnetSSLServerAuthenticationEventArgs : EventArgs {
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

	public class TelnetSSLStatusEventArgs : EventArgs {
		public string Message { get { return _Message; } }
		internal string Charset = null;
		internal string _Message;
	}

	public class TelnetSubOptionEventArgs : EventArgs {
		public string SubOption { get { return FtpClient.StringConverter.fromBytes(_SubOptionB, Charset); } }
		public byte[] SubOptionB { get { return _SubOptionB; } }
		internal string Charset = null;
		internal byte[] _SubOptionB;
	}

	public class TelnetWillEventArgs : EventArgs {
		public int OptionCode { get { return _OptionCode; } }
		internal string Charset = null;
		internal int _OptionCode;
	}

	public class TelnetWontEventArgs : EventArgs {
		public int OptionCode { get { return _OptionCode; } }
		internal string Charset = null;
		internal int _OptionCode;
	}
}
