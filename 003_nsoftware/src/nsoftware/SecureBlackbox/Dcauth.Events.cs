/*
 * Holds the data for each event a web server component raises, with one EventArgs subclass per
 * event. Code in the same assembly fills the internal fields, and get-only properties expose them,
 * so a handler can read those values but not change them. Properties with setters are the only
 * members a handler can write into the shared object. These include Accept, Allow, KeySecret,
 * Password, Cancel, Value, Success, SignedData, TimestampResponse, SuppressDefault, Abort, PSK,
 * Ciphersuite and the certificate fields. Every class keeps an internal charset field, but only
 * the intercept class makes it public.
 */
using System;

namespace nsoftware.SecureBlackbox {
	/// <summary>
	/// Unlike the other classes, this one exposes its charset through a public settable property
	/// and names its fields in lower case. Obj is typed as object, so a reader must cast it back to
	/// whatever type was stored in it.
	/// </summary>
	public class DcauthwebserverSupercoreInterceptEventArgs : EventArgs {
		public int OpId {
			get { return _opId; }
		}

		public string Id {
			get {
				return _id;
			}
		}

		public object Obj {
			get {
				return _obj;
			}
		}

		public string Charset {
			get {
			  return _charset;
			}
			set {
			  _charset = value;
			}
		}

		internal string _charset = null;
		internal string _id = null;
		internal object _obj = null;
		/// <summary>
		/// _opId has no initializer, so it holds 0 until assembly code assigns it. That is the same
		/// starting value the other classes set explicitly for their numeric fields.
		/// </summary>
		internal int _opId;
	}

} //end namespace

namespace nsoftware.SecureBlackbox {
	public class DcauthwebserverAcceptEventArgs : EventArgs {
		public string RemoteAddress {
			get {
				return _RemoteAddress;
			}
		}

		public int RemotePort {
			get {
				return _RemotePort;
			}
		}

		public bool Accept {
			get {
				return _Accept;
			}
			set {
				_Accept = value;
			}
		}

		internal string Charset = null;
		internal string _RemoteAddress = null;
		internal int _RemotePort = 0;
		/// <summary>
		/// _Accept starts false, so a handler that never sets Accept leaves the value false for
		/// whoever reads it afterwards.
		/// </summary>
		internal bool _Accept = false;
	}

} //end namespace

namespace nsoftware.SecureBlackbox {
	/// <summary>
	/// Carries one request's credentials together with its connection id, HTTP method, URI and auth
	/// method. Allow is the only writable member.
	/// </summary>
	public class DcauthwebserverAuthAttemptEventArgs : EventArgs {
		public long ConnectionID {
			get {
				return _ConnectionID;
			}
		}

		public string HTTPMethod {
			get {
				return _HTTPMethod;
			}
		}

		public string URI {
			get {
				return _URI;
			}
		}

		public string AuthMethod {
			get {
				return _AuthMethod;
			}
		}

		public string Username {
			get {
				return _Username;
			}
		}

		public string Password {
			get {
				return _Password;
			}
		}

		public bool Allow {
			get {
				return _Allow;
			}
			set {
				_Allow = value;
			}
		}

		internal string Charset = null;
		internal long _ConnectionID = 0;
		internal string _HTTPMethod = null;
		internal string _URI = null;
		internal string _AuthMethod = null;
		internal string _Username = null;
		internal string _Password = null;
		/// <summary>
		/// Allow starts false, so if no handler assigns it the object still reports false.
		/// </summary>
		internal bool _Allow = false;
	}

} //end namespace

namespace nsoftware.SecureBlackbox {
	public class DcauthwebserverConnectEventArgs : EventArgs {
		public long ConnectionID {
			get {
				return _ConnectionID;
			}
		}

		public string RemoteAddress {
			get {
				return _RemoteAddress;
			}
		}

		public int RemotePort {
			get {
				return _RemotePort;
			}
		}

		internal string Charset = null;
		internal long _ConnectionID = 0;
		internal string _RemoteAddress = null;
		internal int _RemotePort = 0;
	}

} //end namespace

namespace nsoftware.SecureBlackbox {
	/// <summary>
	/// The property spelling varies between classes: ConnectionId here and ConnectionID in others.
	/// Code that handles several of these events must use each class's own spelling.
	/// </summary>
	public class DcauthwebserverCustomParametersReceivedEventArgs : EventArgs {
		public long ConnectionId {
			get {
				return _ConnectionId;
			}
		}

		public string Value {
			get {
				return _Value;
			}
		}

		internal string Charset = null;
		internal long _ConnectionId = 0;
		internal string _Value = null;
	}

} //end namespace

namespace nsoftware.SecureBlackbox {
	public class DcauthwebserverDisconnectEventArgs : EventArgs {
		public long ConnectionID {
			get {
				return _ConnectionID;
			}
		}

		internal string Charset = null;
		internal long _ConnectionID = 0;
	}

} //end namespace

namespace nsoftware.SecureBlackbox {
	/// <summary>
	/// ErrorCode stays 0 and Description stays null until assembly code fills them in.
	/// </summary>
	public class DcauthwebserverErrorEventArgs : EventArgs {
		public long ConnectionID {
			get {
				return _ConnectionID;
			}
		}

		public int ErrorCode {
			get {
				return _ErrorCode;
			}
		}

		public string Description {
			get {
				return _Description;
			}
		}

		internal string Charset = null;
		internal long _ConnectionID = 0;
		internal int _ErrorCode = 0;
		internal string _Description = null;
	}

} //end namespace

namespace nsoftware.SecureBlackbox {
	/// <summary>
	/// Data, Pars and HashAlgorithm are read-only inputs. SignedData is the one writable field, and
	/// it starts null.
	/// </summary>
	public class DcauthwebserverExternalSignEventArgs : EventArgs {
		public long ConnectionID {
			get {
				return _ConnectionID;
			}
		}

		public string OperationId {
			get {
				return _OperationId;
			}
		}

		public string HashAlgorithm {
			get {
				return _HashAlgorithm;
			}
		}

		public string Pars {
			get {
				return _Pars;
			}
		}

		public string Data {
			get {
				return _Data;
			}
		}

		public string SignedData {
			get {
				return _SignedData;
			}
			set {
				_SignedData = value;
			}
		}

		internal string Charset = null;
		internal long _ConnectionID = 0;
		internal string _OperationId = null;
		internal string _HashAlgorithm = null;
		internal string _Pars = null;
		internal string _Data = null;
		internal string _SignedData = null;
	}

} //end namespace

namespace nsoftware.SecureBlackbox {
	public class DcauthwebserverKeySecretNeededEventArgs : EventArgs {
		public long ConnectionId {
			get {
				return _ConnectionId;
			}
		}

		public string KeyId {
			get {
				return _KeyId;
			}
		}

		public string KeySecret {
			get {
				return _KeySecret;
			}
			set {
				_KeySecret = value;
			}
		}

		internal string Charset = null;
		internal long _ConnectionId = 0;
		internal string _KeyId = null;
		/// <summary>
		/// KeySecret starts null and stays null unless a handler assigns a value for the given
		/// KeyId.
		/// </summary>
		internal string _KeySecret = null;
	}

} //end namespace

namespace nsoftware.SecureBlackbox {
	/// <summary>
	/// LogType is a plain int, so any mapping of its values to kinds of log entry lives outside
	/// this class.
	/// </summary>
	public class DcauthwebserverLogEventArgs : EventArgs {
		public long ConnectionId {
			get {
				return _ConnectionId;
			}
		}

		public int LogType {
			get {
				return _LogType;
			}
		}

		public string Details {
			get {
				return _Details;
			}
		}

		internal string Charset = null;
		internal long _ConnectionId = 0;
		internal int _LogType = 0;
		internal string _Details = null;
	}

} //end namespace

namespace nsoftware.SecureBlackbox {
	/// <summary>
	/// Unlike most classes here, this one carries no connection id, only an event id and a
	/// parameter string.
	/// </summary>
	public class DcauthwebserverNotificationEventArgs : EventArgs {
		public string EventID {
			get {
				return _EventID;
			}
		}

		public string EventParam {
			get {
				return _EventParam;
			}
		}

		internal string Charset = null;
		internal string _EventID = null;
		internal string _EventParam = null;
	}

} //end namespace

namespace nsoftware.SecureBlackbox {
	public class DcauthwebserverParameterReceivedEventArgs : EventArgs {
		public long ConnectionId {
			get {
				return _ConnectionId;
			}
		}

		public string Name {
			get {
				return _Name;
			}
		}

		public string Value {
			get {
				return _Value;
			}
		}

		internal string Charset = null;
		internal long _ConnectionId = 0;
		internal string _Name = null;
		internal string _Value = null;
	}

} //end namespace

namespace nsoftware.SecureBlackbox {
	/// <summary>
	/// Has no connection id. Password and Cancel are both writable and start as null and false, so
	/// a handler may set either, both or neither.
	/// </summary>
	public class DcauthwebserverPasswordNeededEventArgs : EventArgs {
		public string NeededFor {
			get {
				return _NeededFor;
			}
		}

		public string Id {
			get {
				return _Id;
			}
		}

		public string Password {
			get {
				return _Password;
			}
			set {
				_Password = value;
			}
		}

		public bool Cancel {
			get {
				return _Cancel;
			}
			set {
				_Cancel = value;
			}
		}

		internal string Charset = null;
		internal string _NeededFor = null;
		internal string _Id = null;
		internal string _Password = null;
		internal bool _Cancel = false;
	}

} //end namespace

namespace nsoftware.SecureBlackbox {
	/// <summary>
	/// Both Value and Success are writable. Success starts false, so a handler that sets Value but
	/// never sets Success leaves Success false.
	/// </summary>
	public class DcauthwebserverReadOptionEventArgs : EventArgs {
		public long ConnectionId {
			get {
				return _ConnectionId;
			}
		}

		public string Name {
			get {
				return _Name;
			}
		}

		public string Value {
			get {
				return _Value;
			}
			set {
				_Value = value;
			}
		}

		public bool Success {
			get {
				return _Success;
			}
			set {
				_Success = value;
			}
		}

		internal string Charset = null;
		internal long _ConnectionId = 0;
		internal string _Name = null;
		internal string _Value = null;
		internal bool _Success = false;
	}

} //end namespace

namespace nsoftware.SecureBlackbox {
	/// <summary>
	/// Every descriptive certificate field here is writable, and only ConnectionId is fixed. All of
	/// them start null until filled in.
	/// </summary>
	public class DcauthwebserverSelectCertEventArgs : EventArgs {
		public long ConnectionId {
			get {
				return _ConnectionId;
			}
		}

		public string CommonName {
			get {
				return _CommonName;
			}
			set {
				_CommonName = value;
			}
		}

		public string KeyID {
			get {
				return _KeyID;
			}
			set {
				_KeyID = value;
			}
		}

		public string KeyUsage {
			get {
				return _KeyUsage;
			}
			set {
				_KeyUsage = value;
			}
		}

		public string Fingerprint {
			get {
				return _Fingerprint;
			}
			set {
				_Fingerprint = value;
			}
		}

		public string StoreType {
			get {
				return _StoreType;
			}
			set {
				_StoreType = value;
			}
		}

		internal string Charset = null;
		internal long _ConnectionId = 0;
		internal string _CommonName = null;
		internal string _KeyID = null;
		internal string _KeyUsage = null;
		internal string _Fingerprint = null;
		internal string _StoreType = null;
	}

} //end namespace

namespace nsoftware.SecureBlackbox {
	/// <summary>
	/// Describes a signing request: the method, hash algorithm, hash bytes, key id and parameters.
	/// Allow is the only writable member and starts false.
	/// </summary>
	public class DcauthwebserverSignRequestEventArgs : EventArgs {
		public long ConnectionId {
			get {
				return _ConnectionId;
			}
		}

		public int Method {
			get {
				return _Method;
			}
		}

		public string HashAlgorithm {
			get {
				return _HashAlgorithm;
			}
		}

		public byte[] Hash {
			get {
				// Returns the stored array itself, not a copy, so a handler that writes into it
				// changes the bytes this object holds.
				return _Hash;
			}
		}

		public string KeyID {
			get {
				return _KeyID;
			}
		}

		public string Pars {
			get {
				return _Pars;
			}
		}

		public string MethodPars {
			get {
				return _MethodPars;
			}
		}

		public bool Allow {
			get {
				return _Allow;
			}
			set {
				_Allow = value;
			}
		}

		internal string Charset = null;
		internal long _ConnectionId = 0;
		internal int _Method = 0;
		internal string _HashAlgorithm = null;
		internal byte[] _Hash = null;
		internal string _KeyID = null;
		internal string _Pars = null;
		internal string _MethodPars = null;
		internal bool _Allow = false;
	}

} //end namespace

namespace nsoftware.SecureBlackbox {
	/// <summary>
	/// Holds the same fields as the request class plus Signature, but has no Allow, so every member
	/// is read-only.
	/// </summary>
	public class DcauthwebserverSignRequestCompletedEventArgs : EventArgs {
		public long ConnectionId {
			get {
				return _ConnectionId;
			}
		}

		public int Method {
			get {
				return _Method;
			}
		}

		public string HashAlgorithm {
			get {
				return _HashAlgorithm;
			}
		}

		public byte[] Hash {
			get {
				return _Hash;
			}
		}

		public string KeyID {
			get {
				return _KeyID;
			}
		}

		public string Pars {
			get {
				return _Pars;
			}
		}

		public string MethodPars {
			get {
				return _MethodPars;
			}
		}

		/// <summary>
		/// Like Hash, Signature hands out the stored array reference, so changes made through it
		/// are visible to anyone else holding this object.
		/// </summary>
		public byte[] Signature {
			get {
				return _Signature;
			}
		}

		internal string Charset = null;
		internal long _ConnectionId = 0;
		internal int _Method = 0;
		internal string _HashAlgorithm = null;
		internal byte[] _Hash = null;
		internal string _KeyID = null;
		internal string _Pars = null;
		internal string _MethodPars = null;
		internal byte[] _Signature = null;
	}

} //end namespace

namespace nsoftware.SecureBlackbox {
	/// <summary>
	/// Has no connection id. TimestampResponse and SuppressDefault are writable and start as null
	/// and false.
	/// </summary>
	public class DcauthwebserverTimestampRequestEventArgs : EventArgs {
		public string TSA {
			get {
				return _TSA;
			}
		}

		public string TimestampRequest {
			get {
				return _TimestampRequest;
			}
		}

		public string TimestampResponse {
			get {
				return _TimestampResponse;
			}
			set {
				_TimestampResponse = value;
			}
		}

		public bool SuppressDefault {
			get {
				return _SuppressDefault;
			}
			set {
				_SuppressDefault = value;
			}
		}

		internal string Charset = null;
		internal string _TSA = null;
		internal string _TimestampRequest = null;
		internal string _TimestampResponse = null;
		internal bool _SuppressDefault = false;
	}

} //end namespace

namespace nsoftware.SecureBlackbox {
	public class DcauthwebserverTLSCertValidateEventArgs : EventArgs {
		public long ConnectionID {
			get {
				return _ConnectionID;
			}
		}

		/// <summary>
		/// Accept starts false, matching the default in the other accept-style classes.
		/// </summary>
		public bool Accept {
			get {
				return _Accept;
			}
			set {
				_Accept = value;
			}
		}

		internal string Charset = null;
		internal long _ConnectionID = 0;
		internal bool _Accept = false;
	}

} //end namespace

namespace nsoftware.SecureBlackbox {
	public class DcauthwebserverTLSEstablishedEventArgs : EventArgs {
		public long ConnectionID {
			get {
				return _ConnectionID;
			}
		}

		internal string Charset = null;
		internal long _ConnectionID = 0;
	}

} //end namespace

namespace nsoftware.SecureBlackbox {
	public class DcauthwebserverTLSHandshakeEventArgs : EventArgs {
		public long ConnectionID {
			get {
				return _ConnectionID;
			}
		}

		public string ServerName {
			get {
				return _ServerName;
			}
		}

		/// <summary>
		/// Abort starts false, so the value stays false unless a handler assigns true.
		/// </summary>
		public bool Abort {
			get {
				return _Abort;
			}
			set {
				_Abort = value;
			}
		}

		internal string Charset = null;
		internal long _ConnectionID = 0;
		internal string _ServerName = null;
		internal bool _Abort = false;
	}

} //end namespace

namespace nsoftware.SecureBlackbox {
	/// <summary>
	/// PSK and Ciphersuite are both writable and start null, while Identity and ConnectionID stay
	/// read-only.
	/// </summary>
	public class DcauthwebserverTLSPSKEventArgs : EventArgs {
		public long ConnectionID {
			get {
				return _ConnectionID;
			}
		}

		public string Identity {
			get {
				return _Identity;
			}
		}

		public string PSK {
			get {
				return _PSK;
			}
			set {
				_PSK = value;
			}
		}

		public string Ciphersuite {
			get {
				return _Ciphersuite;
			}
			set {
				_Ciphersuite = value;
			}
		}

		internal string Charset = null;
		internal long _ConnectionID = 0;
		internal string _Identity = null;
		internal string _PSK = null;
		internal string _Ciphersuite = null;
	}

} //end namespace

namespace nsoftware.SecureBlackbox {
	/// <summary>
	/// Carries nothing but the connection id, the same shape as the established and disconnect
	/// classes.
	/// </summary>
	public class DcauthwebserverTLSShutdownEventArgs : EventArgs {
		public long ConnectionID {
			get {
				return _ConnectionID;
			}
		}

		internal string Charset = null;
		internal long _ConnectionID = 0;
	}

} //end namespace

namespace nsoftware.SecureBlackbox {
	/// <summary>
	/// Mirrors the read-option class, but here Value is read-only and there is no Success flag.
	/// </summary>
	public class DcauthwebserverWriteOptionEventArgs : EventArgs {
		public long ConnectionId {
			get {
				return _ConnectionId;
			}
		}

		public string Name {
			get {
				return _Name;
			}
		}

		public string Value {
			get {
				return _Value;
			}
		}

		internal string Charset = null;
		internal long _ConnectionId = 0;
		internal string _Name = null;
		internal string _Value = null;
	}

} //end namespace
