/*
 * Declares one EventArgs class per AuthenticodeSigner event. Each class keeps its data in internal
 * fields, which are filled from inside the assembly, and exposes them through public properties.
 * Read-only properties carry input to the handler. The settable ones (Action, SignedData, Cancel,
 * TimestampResponse, SuppressDefault, Accept, Abort) are the only values a handler can change. Any
 * field left unassigned keeps its language default: null for strings and arrays, 0 for ints and
 * false for bools.
 */
using System;

namespace nsoftware.SecureBlackbox {
	/// <summary>
	/// Differs from the other classes: Charset is a public settable property, not a bare internal
	/// field, and the object payload is passed through untyped.
	/// </summary>
	public class AuthenticodeSignerSupercoreInterceptEventArgs : EventArgs {
		
		internal string _charset; 
		
		internal int _opId; 
		
		internal string _id; 
		
		internal object _obj; 
		
		public int OpId { get { return _opId; } }
		
		public string Id { get { return _id; } }
		
		public object Obj { get { return _obj; } }
		
		public string Charset { get { return _charset; } set { _charset = value; } }

	}
	
	/// <summary>
	/// Holds the same data as ChainElementNeeded plus Location and a writable Action, which stays 0
	/// unless set.
	/// </summary>
	public class AuthenticodeSignerChainElementDownloadEventArgs : EventArgs {
		
		internal string Charset; 
		
		internal int _Kind; 
		
		internal string _CertRDN; 
		
		internal string _CACertRDN; 
		
		internal string _Location; 
		
		internal int _Action; 
		
		public int Kind { get { return _Kind; } }
		
		public string CertRDN { get { return _CertRDN; } }
		
		public string CACertRDN { get { return _CACertRDN; } }
		
		public string Location { get { return _Location; } }
		
		public int Action { get { return _Action; } set { _Action = value; } }

	}
	
	/// <summary>
	/// Read-only throughout, so a handler can only observe the certificate pair.
	/// </summary>
	public class AuthenticodeSignerChainElementNeededEventArgs : EventArgs {
		
		internal string Charset; 
		
		internal int _Kind; 
		
		internal string _CertRDN; 
		
		internal string _CACertRDN; 
		
		public int Kind { get { return _Kind; } }
		
		public string CertRDN { get { return _CertRDN; } }
		
		public string CACertRDN { get { return _CACertRDN; } }

	}
	
	/// <summary>
	/// EventKind arrives as a string, while Action is an int the handler may overwrite.
	/// </summary>
	public class AuthenticodeSignerChainValidationProgressEventArgs : EventArgs {
		
		internal string Charset; 
		
		internal string _EventKind; 
		
		internal string _CertRDN; 
		
		internal string _CACertRDN; 
		
		internal int _Action; 
		
		public string EventKind { get { return _EventKind; } }
		
		public string CertRDN { get { return _CertRDN; } }
		
		public string CACertRDN { get { return _CACertRDN; } }
		
		public int Action { get { return _Action; } set { _Action = value; } }

	}
	
	/// <summary>
	/// Both properties are read-only, so a handler can inspect the error but not change the code or
	/// text.
	/// </summary>
	public class AuthenticodeSignerErrorEventArgs : EventArgs {
		
		internal string Charset; 
		
		internal int _ErrorCode; 
		
		internal string _Description; 
		
		public int ErrorCode { get { return _ErrorCode; } }
		
		public string Description { get { return _Description; } }

	}
	
	/// <summary>
	/// HashAlgorithm, Pars and Data are inputs only. SignedData is the single settable value and
	/// stays null unless the handler assigns it.
	/// </summary>
	public class AuthenticodeSignerExternalSignEventArgs : EventArgs {
		
		internal string Charset; 
		
		internal string _OperationId; 
		
		internal string _HashAlgorithm; 
		
		internal string _Pars; 
		
		internal string _Data; 
		
		internal string _SignedData; 
		
		public string OperationId { get { return _OperationId; } }
		
		public string HashAlgorithm { get { return _HashAlgorithm; } }
		
		public string Pars { get { return _Pars; } }
		
		public string Data { get { return _Data; } }
		
		public string SignedData { get { return _SignedData; } set { _SignedData = value; } }

	}
	
	/// <summary>
	/// Carries an event id and its parameter as plain strings, both read-only.
	/// </summary>
	public class AuthenticodeSignerNotificationEventArgs : EventArgs {
		
		internal string Charset; 
		
		internal string _EventID; 
		
		internal string _EventParam; 
		
		public string EventID { get { return _EventID; } }
		
		public string EventParam { get { return _EventParam; } }

	}
	
	/// <summary>
	/// Gives both checksums and IsSigned for comparison. Cancel starts false, so processing is not
	/// cancelled unless the handler sets it.
	/// </summary>
	public class AuthenticodeSignerStartEventArgs : EventArgs {
		
		internal string Charset; 
		
		internal int _SpecifiedChecksum; 
		
		internal int _ActualChecksum; 
		
		internal bool _IsSigned; 
		
		internal bool _Cancel; 
		
		public int SpecifiedChecksum { get { return _SpecifiedChecksum; } }
		
		public int ActualChecksum { get { return _ActualChecksum; } }
		
		public bool IsSigned { get { return _IsSigned; } }
		
		public bool Cancel { get { return _Cancel; } set { _Cancel = value; } }

	}
	
	/// <summary>
	/// A handler can fill TimestampResponse and set SuppressDefault. Both start empty or false.
	/// </summary>
	public class AuthenticodeSignerTimestampRequestEventArgs : EventArgs {
		
		internal string Charset; 
		
		internal string _TSA; 
		
		internal string _TimestampRequest; 
		
		internal string _TimestampResponse; 
		
		internal bool _SuppressDefault; 
		
		public string TSA { get { return _TSA; } }
		
		public string TimestampRequest { get { return _TimestampRequest; } }
		
		public string TimestampResponse { get { return _TimestampResponse; } set { _TimestampResponse = value; } }
		
		public bool SuppressDefault { get { return _SuppressDefault; } set { _SuppressDefault = value; } }

	}
	
	/// <summary>
	/// Host and CANames are read-only strings.
	/// </summary>
	public class AuthenticodeSignerTLSCertNeededEventArgs : EventArgs {
		
		internal string Charset; 
		
		internal string _Host; 
		
		internal string _CANames; 
		
		public string Host { get { return _Host; } }
		
		public string CANames { get { return _CANames; } }

	}
	
	/// <summary>
	/// Accept defaults to false, so unless the handler sets it to true the value read back is a
	/// rejection.
	/// </summary>
	public class AuthenticodeSignerTLSCertValidateEventArgs : EventArgs {
		
		internal string Charset; 
		
		internal string _ServerHost; 
		
		internal string _ServerIP; 
		
		internal bool _Accept; 
		
		public string ServerHost { get { return _ServerHost; } }
		
		public string ServerIP { get { return _ServerIP; } }
		
		public bool Accept { get { return _Accept; } set { _Accept = value; } }

	}
	
	/// <summary>
	/// ConnectionId is exposed as the stored array itself, so changes to its contents are visible
	/// to anything else holding that array.
	/// </summary>
	public class AuthenticodeSignerTLSEstablishedEventArgs : EventArgs {
		
		internal string Charset; 
		
		internal string _Host; 
		
		internal string _Version; 
		
		internal string _Ciphersuite; 
		
		internal byte[] _ConnectionId; 
		
		internal bool _Abort; 
		
		public string Host { get { return _Host; } }
		
		public string Version { get { return _Version; } }
		
		public string Ciphersuite { get { return _Ciphersuite; } }
		
		public byte[] ConnectionId { get { return _ConnectionId; } }
		
		public bool Abort { get { return _Abort; } set { _Abort = value; } }

	}
	
	/// <summary>
	/// Abort is the only settable value and starts false.
	/// </summary>
	public class AuthenticodeSignerTLSHandshakeEventArgs : EventArgs {
		
		internal string Charset; 
		
		internal string _Host; 
		
		internal bool _Abort; 
		
		public string Host { get { return _Host; } }
		
		public bool Abort { get { return _Abort; } set { _Abort = value; } }

	}
	
	/// <summary>
	/// Carries the host only, with nothing for the handler to set.
	/// </summary>
	public class AuthenticodeSignerTLSShutdownEventArgs : EventArgs {
		
		internal string Charset; 
		
		internal string _Host; 
		
		public string Host { get { return _Host; } }

	}
	
	/// <summary>
	/// Carries no Charset field, unlike every other class here.
	/// </summary>
	public class AuthenticodeSignerAsyncCompletedEventArgs : EventArgs {
		
		internal int _ErrorCode; 
		
		internal string _Description; 
		
		public int ErrorCode { get { return _ErrorCode; } }
		
		public string Description { get { return _Description; } }

	}
}
