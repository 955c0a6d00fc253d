using System;

namespace nsoftware.IPWorks {
	// Event data of DNS, absent from the shipped files. Written from the component's Fire methods:
	// the fields they fill, the public read-only view, and setters where the component reads the value back.
	public class DNSErrorEventArgs : EventArgs {
		internal string Charset;
		internal int _ErrorCode;
		internal string _Description;
		public int ErrorCode { get { return _ErrorCode; } }
		public string Description { get { return _Description; } }
	}

	public class DNSLogEventArgs : EventArgs {
		internal string Charset;
		internal int _LogLevel;
		internal string _Message;
		internal string _LogType;
		public int LogLevel { get { return _LogLevel; } }
		public string Message { get { return _Message; } }
		public string LogType { get { return _LogType; } }
	}

	public class DNSResponseEventArgs : EventArgs {
		internal string Charset;
		internal int _RequestId;
		internal string _Domain;
		internal int _StatusCode;
		internal string _Description;
		internal bool _Authoritative;
		public int RequestId { get { return _RequestId; } }
		public string Domain { get { return _Domain; } }
		public int StatusCode { get { return _StatusCode; } }
		public string Description { get { return _Description; } }
		public bool Authoritative { get { return _Authoritative; } }
	}

	public class DNSSSLServerAuthenticationEventArgs : EventArgs {
		internal string Charset;
		internal string _RemoteAddress;
		internal int _RemotePort;
		internal byte[] _CertEncodedB;
		internal string _CertSubject;
		internal string _CertIssuer;
		internal string _Status;
		internal bool _Accept;
		public string RemoteAddress { get { return _RemoteAddress; } }
		public int RemotePort { get { return _RemotePort; } }
		public byte[] CertEncodedB { get { return _CertEncodedB; } }
		public string CertEncoded { get { return Asn1Support.EncodingHelper.ToText(_CertEncodedB, Charset); } }
		public string CertSubject { get { return _CertSubject; } }
		public string CertIssuer { get { return _CertIssuer; } }
		public string Status { get { return _Status; } }
		public bool Accept { get { return _Accept; } set { _Accept = value; } }
	}
}
