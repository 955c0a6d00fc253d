/*
 * Defines the argument objects that the asynchronous CardDAV component hands to its event
 * handlers, one class per event. Each class passes a CancellationToken to the AsyncEventArgs base
 * and keeps its data in internal fields. Code in the same assembly fills those fields, while
 * handlers read them through get-only properties. Two classes, Redirect and
 * SSLServerAuthentication, add a settable Accept, so a handler's decision travels back in the same
 * object. Text that arrives as bytes is stored raw and turned into a string on demand with
 * TextCodec and the object's Charset.
 */
using System.Threading;
using Common;

#pragma warning disable 1591

namespace nsoftware.async.IPWorks {
	#region CardDAVConnectedEventArgs
	public class CardDAVConnectedEventArgs : AsyncEventArgs {
		/// <summary>
		/// Character set for any text-decoding property of this object; it is set like the other
		/// internal fields, and no property of this class reads it.
		/// </summary>
		internal string Charset;
		internal int _StatusCode;
		public int StatusCode {
			get { return _StatusCode; }
		}
		internal string _Description;
		public string Description {
			get { return _Description; }
		}
		/// <summary>
		/// The token goes straight to AsyncEventArgs and nothing else is initialised, so every
		/// field keeps its default (null or 0) until the component assigns it.
		/// </summary>
		public CardDAVConnectedEventArgs(CancellationToken cancellationToken) : base (cancellationToken) { }
	}
	#endregion
	#region CardDAVConnectionStatusEventArgs
	public class CardDAVConnectionStatusEventArgs : AsyncEventArgs {
		internal string Charset;
		internal string _ConnectionEvent;
		public string ConnectionEvent {
			get { return _ConnectionEvent; }
		}
		internal int _StatusCode;
		public int StatusCode {
			get { return _StatusCode; }
		}
		internal string _Description;
		public string Description {
			get { return _Description; }
		}
		public CardDAVConnectionStatusEventArgs(CancellationToken cancellationToken) : base (cancellationToken) { }
	}
	#endregion
	#region CardDAVContactDetailsEventArgs
	public class CardDAVContactDetailsEventArgs : AsyncEventArgs {
		internal string Charset;
		internal string _ResourceURI;
		public string ResourceURI {
			get { return _ResourceURI; }
		}
		internal string _ResponseStatus;
		public string ResponseStatus {
			get { return _ResponseStatus; }
		}
		internal string _ETag;
		public string ETag {
			get { return _ETag; }
		}
		internal string _ContactData;
		public string ContactData {
			get { return _ContactData; }
		}
		public CardDAVContactDetailsEventArgs(CancellationToken cancellationToken) : base (cancellationToken) { }
	}
	#endregion
	#region CardDAVDisconnectedEventArgs
	public class CardDAVDisconnectedEventArgs : AsyncEventArgs {
		internal string Charset;
		internal int _StatusCode;
		public int StatusCode {
			get { return _StatusCode; }
		}
		internal string _Description;
		public string Description {
			get { return _Description; }
		}
		public CardDAVDisconnectedEventArgs(CancellationToken cancellationToken) : base (cancellationToken) { }
	}
	#endregion
	#region CardDAVEndTransferEventArgs
	public class CardDAVEndTransferEventArgs : AsyncEventArgs {
		internal string Charset;
		/// <summary>
		/// Direction is a plain int code; the same field appears in the StartTransfer, EndTransfer
		/// and Transfer args.
		/// </summary>
		internal int _Direction;
		public int Direction {
			get { return _Direction; }
		}
		public CardDAVEndTransferEventArgs(CancellationToken cancellationToken) : base (cancellationToken) { }
	}
	#endregion
	#region CardDAVErrorEventArgs
	public class CardDAVErrorEventArgs : AsyncEventArgs {
		internal string Charset;
		internal int _ErrorCode;
		public int ErrorCode {
			get { return _ErrorCode; }
		}
		internal string _Description;
		public string Description {
			get { return _Description; }
		}
		public CardDAVErrorEventArgs(CancellationToken cancellationToken) : base (cancellationToken) { }
	}
	#endregion
	#region CardDAVHeaderEventArgs
	public class CardDAVHeaderEventArgs : AsyncEventArgs {
		internal string Charset;
		internal string _Field;
		public string Field {
			get { return _Field; }
		}
		internal string _Value;
		public string Value {
			get { return _Value; }
		}
		public CardDAVHeaderEventArgs(CancellationToken cancellationToken) : base (cancellationToken) { }
	}
	#endregion
	#region CardDAVLogEventArgs
	public class CardDAVLogEventArgs : AsyncEventArgs {
		internal string Charset;
		internal int _LogLevel;
		public int LogLevel {
			get { return _LogLevel; }
		}
		internal string _Message;
		public string Message {
			get { return _Message; }
		}
		internal string _LogType;
		public string LogType {
			get { return _LogType; }
		}
		public CardDAVLogEventArgs(CancellationToken cancellationToken) : base (cancellationToken) { }
	}
	#endregion
	#region CardDAVRedirectEventArgs
	public class CardDAVRedirectEventArgs : AsyncEventArgs {
		internal string Charset;
		internal string _Location;
		public string Location {
			get { return _Location; }
		}
		/// <summary>
		/// Unlike the other fields here, this one has a public setter, so it is the only value in
		/// this object a handler can change. The handler writes its choice into the args object
		/// itself rather than returning it.
		/// </summary>
		internal bool _Accept;
		public bool Accept {
			get { return _Accept; }
			set { _Accept = value; }
		}
		public CardDAVRedirectEventArgs(CancellationToken cancellationToken) : base (cancellationToken) { }
	}
	#endregion
	#region CardDAVSetCookieEventArgs
	public class CardDAVSetCookieEventArgs : AsyncEventArgs {
		internal string Charset;
		internal string _Name;
		public string Name {
			get { return _Name; }
		}
		internal string _Value;
		public string Value {
			get { return _Value; }
		}
		internal string _Expires;
		public string Expires {
			get { return _Expires; }
		}
		internal string _Domain;
		public string Domain {
			get { return _Domain; }
		}
		internal string _Path;
		public string Path {
			get { return _Path; }
		}
		internal bool _Secure;
		public bool Secure {
			get { return _Secure; }
		}
		public CardDAVSetCookieEventArgs(CancellationToken cancellationToken) : base (cancellationToken) { }
	}
	#endregion
	#region CardDAVSSLServerAuthenticationEventArgs
	public class CardDAVSSLServerAuthenticationEventArgs : AsyncEventArgs {
		internal string Charset;
		/// <summary>
		/// Built on every read by decoding CertEncodedB with Charset, so no string is cached and
		/// each access decodes the bytes again; a handler that needs the text repeatedly can keep
		/// the result.
		/// </summary>
		public string CertEncoded {
			get { return TextCodec.DecodeText(CertEncodedB, Charset); }
		}
		/// <summary>
		/// Raw certificate bytes as supplied by the component; CertEncoded is only a decoded view
		/// of them.
		/// </summary>
		internal byte[] _CertEncodedB;
		public byte[] CertEncodedB {
			get { return _CertEncodedB; }
		}
		internal string _CertSubject;
		public string CertSubject {
			get { return _CertSubject; }
		}
		internal string _CertIssuer;
		public string CertIssuer {
			get { return _CertIssuer; }
		}
		internal string _Status;
		public string Status {
			get { return _Status; }
		}
		/// <summary>
		/// Settable so the handler can record whether to accept the server certificate described by
		/// CertSubject, CertIssuer and Status; its starting value is whatever the component placed
		/// in _Accept before raising the event.
		/// </summary>
		internal bool _Accept;
		public bool Accept {
			get { return _Accept; }
			set { _Accept = value; }
		}
		public CardDAVSSLServerAuthenticationEventArgs(CancellationToken cancellationToken) : base (cancellationToken) { }
	}
	#endregion
	#region CardDAVSSLStatusEventArgs
	public class CardDAVSSLStatusEventArgs : AsyncEventArgs {
		internal string Charset;
		internal string _Message;
		public string Message {
			get { return _Message; }
		}
		public CardDAVSSLStatusEventArgs(CancellationToken cancellationToken) : base (cancellationToken) { }
	}
	#endregion
	#region CardDAVStartTransferEventArgs
	public class CardDAVStartTransferEventArgs : AsyncEventArgs {
		internal string Charset;
		internal int _Direction;
		public int Direction {
			get { return _Direction; }
		}
		public CardDAVStartTransferEventArgs(CancellationToken cancellationToken) : base (cancellationToken) { }
	}
	#endregion
	#region CardDAVStatusEventArgs
	public class CardDAVStatusEventArgs : AsyncEventArgs {
		internal string Charset;
		internal string _HTTPVersion;
		public string HTTPVersion {
			get { return _HTTPVersion; }
		}
		internal int _StatusCode;
		public int StatusCode {
			get { return _StatusCode; }
		}
		internal string _Description;
		public string Description {
			get { return _Description; }
		}
		public CardDAVStatusEventArgs(CancellationToken cancellationToken) : base (cancellationToken) { }
	}
	#endregion
	#region CardDAVTransferEventArgs
	public class CardDAVTransferEventArgs : AsyncEventArgs {
		internal string Charset;
		internal int _Direction;
		public int Direction {
			get { return _Direction; }
		}
		/// <summary>
		/// Held as a long so counts beyond int range (about 2 GB) can be represented, while
		/// PercentDone stays an int.
		/// </summary>
		internal long _BytesTransferred;
		public long BytesTransferred {
			get { return _BytesTransferred; }
		}
		internal int _PercentDone;
		public int PercentDone {
			get { return _PercentDone; }
		}
		/// <summary>
		/// Same pattern as CertEncoded: decoded from TextB with Charset on each access, so Text and
		/// TextB always describe the same bytes.
		/// </summary>
		public string Text {
			get { return TextCodec.DecodeText(TextB, Charset); }
		}
		internal byte[] _TextB;
		public byte[] TextB {
			get { return _TextB; }
		}
		public CardDAVTransferEventArgs(CancellationToken cancellationToken) : base (cancellationToken) { }
	}
	#endregion
}

#pragma warning restore 1591
