using System;

namespace nsoftware.IPWorks {
	// Event data of OData, absent from the shipped files. Written from the component's Fire methods:
	// the fields they fill, the public read-only view, and setters where the component reads the value back.
	public class ODataConnectedEventArgs : EventArgs {
		internal string Charset;
		internal int _StatusCode;
		internal string _Description;
		public int StatusCode { get { return _StatusCode; } }
		public string Description { get { return _Description; } }
	}

	public class ODataDisconnectedEventArgs : EventArgs {
		internal string Charset;
		internal int _StatusCode;
		internal string _Description;
		public int StatusCode { get { return _StatusCode; } }
		public string Description { get { return _Description; } }
	}

	public class ODataEndTransferEventArgs : EventArgs {
		internal string Charset;
		internal int _Direction;
		public int Direction { get { return _Direction; } }
	}

	public class ODataEntityEventArgs : EventArgs {
		internal string Charset;
		internal string _Name;
		public string Name { get { return _Name; } }
	}

	public class ODataEntryEventArgs : EventArgs {
		internal string Charset;
		internal string _Id;
		internal string _Title;
		internal string _Summary;
		internal string _ETag;
		public string Id { get { return _Id; } }
		public string Title { get { return _Title; } }
		public string Summary { get { return _Summary; } }
		public string ETag { get { return _ETag; } }
	}

	public class ODataErrorEventArgs : EventArgs {
		internal string Charset;
		internal int _ErrorCode;
		internal string _Description;
		public int ErrorCode { get { return _ErrorCode; } }
		public string Description { get { return _Description; } }
	}

	public class ODataHeaderEventArgs : EventArgs {
		internal string Charset;
		internal string _Field;
		internal string _Value;
		public string Field { get { return _Field; } }
		public string Value { get { return _Value; } }
	}

	public class ODataLogEventArgs : EventArgs {
		internal string Charset;
		internal int _LogLevel;
		internal string _Message;
		internal string _LogType;
		public int LogLevel { get { return _LogLevel; } }
		public string Message { get { return _Message; } }
		public string LogType { get { return _LogType; } }
	}

	public class ODataPropertyEventArgs : EventArgs {
		internal string Charset;
		internal string _Name;
		internal string _TypeName;
		internal bool _Nullable;
		public string Name { get { return _Name; } }
		public string TypeName { get { return _TypeName; } }
		public bool Nullable { get { return _Nullable; } }
	}

	public class ODataSSLServerAuthenticationEventArgs : EventArgs {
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

	public class ODataSSLStatusEventArgs : EventArgs {
		internal string Charset;
		internal string _Message;
		public string Message { get { return _Message; } }
	}

	public class ODataSetCookieEventArgs : EventArgs {
		internal string Charset;
		internal string _Name;
		internal string _Value;
		internal string _Expires;
		internal string _Domain;
		internal string _Path;
		internal bool _Secure;
		public string Name { get { return _Name; } }
		public string Value { get { return _Value; } }
		public string Expires { get { return _Expires; } }
		public string Domain { get { return _Domain; } }
		public string Path { get { return _Path; } }
		public bool Secure { get { return _Secure; } }
	}

	public class ODataStartTransferEventArgs : EventArgs {
		internal string Charset;
		internal int _Direction;
		public int Direction { get { return _Direction; } }
	}

	public class ODataStatusEventArgs : EventArgs {
		internal string Charset;
		internal string _HTTPVersion;
		internal int _StatusCode;
		internal string _Description;
		public string HTTPVersion { get { return _HTTPVersion; } }
		public int StatusCode { get { return _StatusCode; } }
		public string Description { get { return _Description; } }
	}

	public class ODataTransferEventArgs : EventArgs {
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
