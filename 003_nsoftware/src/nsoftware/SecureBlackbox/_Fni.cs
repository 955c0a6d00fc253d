/*
 * Defines the argument classes for TSP server events. Each class holds values in internal fields
 * that code inside the assembly fills before raising an event, and exposes them through read-only
 * properties. A few properties also have setters, so a handler can write a decision or data back
 * into the same field the getter reads. That value stays in the object after the handler returns.
 * Every class except the intercept and async-completed ones has an internal Charset field with no
 * public accessor.
 */
using System;
using System.ComponentModel;
using System.Security.Permissions;
using Core;

namespace nsoftware.SecureBlackbox {
	/// <summary>
	/// Unlike the other classes, Charset is a public read-write property here. OpId, Id and Obj are
	/// read-only to handlers. Obj is typed object, so a handler must cast it itself.
	/// </summary>
	public class TSPServerSupercoreInterceptEventArgs : EventArgs {
		internal string _charset;
		public string Charset { get { return _charset; } set { _charset = value; } }
		internal int _opId;
		public int OpId { get { return _opId; } }
		internal string _id;
		public string Id { get { return _id; } }
		internal object _obj;
		public object Obj { get { return _obj; } }

		public TSPServerSupercoreInterceptEventArgs() { }
	}

	//TSPServerAcceptEventArgs
	public class TSPServerAcceptEventArgs : EventArgs {
		/// <summary>
		/// Charset has no public accessor, so only code inside the assembly can read or set it. The
		/// same holds in every class below that declares it.
		/// </summary>
		internal string Charset;
		internal string _RemoteAddress;
		public string RemoteAddress { get { return _RemoteAddress; } }

		internal int _RemotePort;
		public int RemotePort { get { return _RemotePort; } }

		/// <summary>
		/// Accept is the only member a handler can change. If internal code never sets it, it keeps
		/// the bool default, false.
		/// </summary>
		internal bool _Accept;
		public bool Accept { get { return _Accept; } set { _Accept = value; } }
		
		public TSPServerAcceptEventArgs() { }
	}

	//TSPServerAuthAttemptEventArgs
	public class TSPServerAuthAttemptEventArgs : EventArgs {
		internal string Charset;
		/// <summary>
		/// A long ConnectionID with this exact name appears in most of the classes in this file.
		/// </summary>
		internal long _ConnectionID;
		public long ConnectionID { get { return _ConnectionID; } }

		internal string _HTTPMethod;
		public string HTTPMethod { get { return _HTTPMethod; } }

		internal string _URI;
		public string URI { get { return _URI; } }

		internal string _AuthMethod;
		public string AuthMethod { get { return _AuthMethod; } }

		internal string _Username;
		public string Username { get { return _Username; } }

		/// <summary>
		/// The password is held and returned as a plain string. Handlers cannot change it.
		/// </summary>
		internal string _Password;
		public string Password { get { return _Password; } }

		/// <summary>
		/// Allow is the only writable member. A handler sets it to record its decision on the
		/// authentication attempt.
		/// </summary>
		internal bool _Allow;
		public bool Allow { get { return _Allow; } set { _Allow = value; } }
		
		public TSPServerAuthAttemptEventArgs() { }
	}

	//TSPServerConnectEventArgs
	public class TSPServerConnectEventArgs : EventArgs {
		internal string Charset;
		internal long _ConnectionID;
		public long ConnectionID { get { return _ConnectionID; } }

		internal string _RemoteAddress;
		public string RemoteAddress { get { return _RemoteAddress; } }

		internal int _RemotePort;
		public int RemotePort { get { return _RemotePort; } }
		
		public TSPServerConnectEventArgs() { }
	}

	//TSPServerDisconnectEventArgs
	public class TSPServerDisconnectEventArgs : EventArgs {
		internal string Charset;
		internal long _ConnectionID;
		public long ConnectionID { get { return _ConnectionID; } }
		
		public TSPServerDisconnectEventArgs() { }
	}

	//TSPServerErrorEventArgs
	public class TSPServerErrorEventArgs : EventArgs {
		internal string Charset;
		internal long _ConnectionID;
		public long ConnectionID { get { return _ConnectionID; } }

		internal int _ErrorCode;
		public int ErrorCode { get { return _ErrorCode; } }

		/// <summary>
		/// Fatal and Remote are independent flags, so any of the four combinations can be reported.
		/// </summary>
		internal bool _Fatal;
		public bool Fatal { get { return _Fatal; } }

		internal bool _Remote;
		public bool Remote { get { return _Remote; } }

		internal string _Description;
		public string Description { get { return _Description; } }
		
		public TSPServerErrorEventArgs() { }
	}

	//TSPServerExternalSignEventArgs
	public class TSPServerExternalSignEventArgs : EventArgs {
		internal string Charset;
		internal long _ConnectionID;
		public long ConnectionID { get { return _ConnectionID; } }

		/// <summary>
		/// OperationId, HashAlgorithm, Pars and Data are all strings that handlers can only read.
		/// </summary>
		internal string _OperationId;
		public string OperationId { get { return _OperationId; } }

		internal string _HashAlgorithm;
		public string HashAlgorithm { get { return _HashAlgorithm; } }

		internal string _Pars;
		public string Pars { get { return _Pars; } }

		internal string _Data;
		public string Data { get { return _Data; } }

		/// <summary>
		/// SignedData is the one writable member here. It stays null unless internal code or a
		/// handler assigns it.
		/// </summary>
		internal string _SignedData;
		public string SignedData { get { return _SignedData; } set { _SignedData = value; } }
		
		public TSPServerExternalSignEventArgs() { }
	}

	//TSPServerNotificationEventArgs
	public class TSPServerNotificationEventArgs : EventArgs {
		internal string Charset;
		internal string _EventID;
		public string EventID { get { return _EventID; } }

		internal string _EventParam;
		public string EventParam { get { return _EventParam; } }
		
		public TSPServerNotificationEventArgs() { }
	}

	//TSPServerTimestampRequestEventArgs
	public class TSPServerTimestampRequestEventArgs : EventArgs {
		internal string Charset;
		/// <summary>
		/// Here the property is spelled ConnectionId with a lowercase d, unlike ConnectionID
		/// elsewhere. Code that matches members by name must use this casing.
		/// </summary>
		internal long _ConnectionId;
		public long ConnectionId { get { return _ConnectionId; } }

		internal string _HashAlgorithm;
		public string HashAlgorithm { get { return _HashAlgorithm; } }

		internal byte[] _MessageImprint;
		/// <summary>
		/// The getter returns the stored array reference itself, so changing its elements changes
		/// the data held in _MessageImprint.
		/// </summary>
		public byte[] MessageImprint { get { return _MessageImprint; } }

		internal string _Time;
		/// <summary>
		/// Time is a settable string, so a handler can replace the value with any text. Nothing in
		/// this class parses or checks it.
		/// </summary>
		public string Time { get { return _Time; } set { _Time = value; } }

		internal bool _Accept;
		public bool Accept { get { return _Accept; } set { _Accept = value; } }
		
		public TSPServerTimestampRequestEventArgs() { }
	}

	//TSPServerTLSCertValidateEventArgs
	public class TSPServerTLSCertValidateEventArgs : EventArgs {
		internal string Charset;
		internal long _ConnectionID;
		public long ConnectionID { get { return _ConnectionID; } }

		/// <summary>
		/// Accept is the handler's verdict on the TLS certificate. It defaults to false if never
		/// assigned.
		/// </summary>
		internal bool _Accept;
		public bool Accept { get { return _Accept; } set { _Accept = value; } }
		
		public TSPServerTLSCertValidateEventArgs() { }
	}

	//TSPServerTLSEstablishedEventArgs
	public class TSPServerTLSEstablishedEventArgs : EventArgs {
		internal string Charset;
		internal long _ConnectionID;
		public long ConnectionID { get { return _ConnectionID; } }
		
		public TSPServerTLSEstablishedEventArgs() { }
	}

	//TSPServerTLSHandshakeEventArgs
	public class TSPServerTLSHandshakeEventArgs : EventArgs {
		internal string Charset;
		internal long _ConnectionID;
		public long ConnectionID { get { return _ConnectionID; } }

		internal string _ServerName;
		public string ServerName { get { return _ServerName; } }

		internal bool _Abort;
		/// <summary>
		/// Setting Abort to true is the handler's only way to record a decision in this class.
		/// </summary>
		public bool Abort { get { return _Abort; } set { _Abort = value; } }
		
		public TSPServerTLSHandshakeEventArgs() { }
	}

	//TSPServerTLSPSKEventArgs
	public class TSPServerTLSPSKEventArgs : EventArgs {
		internal string Charset;
		internal long _ConnectionID;
		public long ConnectionID { get { return _ConnectionID; } }

		internal string _Identity;
		public string Identity { get { return _Identity; } }

		internal string _PSK;
		/// <summary>
		/// PSK and Ciphersuite are both writable, so a handler can supply a key and a suite for the
		/// Identity it is given.
		/// </summary>
		public string PSK { get { return _PSK; } set { _PSK = value; } }

		internal string _Ciphersuite;
		public string Ciphersuite { get { return _Ciphersuite; } set { _Ciphersuite = value; } }
		
		public TSPServerTLSPSKEventArgs() { }
	}

	//TSPServerTLSShutdownEventArgs
	public class TSPServerTLSShutdownEventArgs : EventArgs {
		internal string Charset;
		/// <summary>
		/// Carries only the connection identifier and Charset, with nothing for a handler to set.
		/// </summary>
		internal long _ConnectionID;
		public long ConnectionID { get { return _ConnectionID; } }
		
		public TSPServerTLSShutdownEventArgs() { }
	}

	//TSPServerAsyncCompletedEventArgs
	public class TSPServerAsyncCompletedEventArgs : EventArgs {
		/// <summary>
		/// This class has no Charset and no connection identifier. It carries only ErrorCode and
		/// Description.
		/// </summary>
		internal int _ErrorCode;
		public int ErrorCode { get { return _ErrorCode; } }

		internal string _Description;
		public string Description { get { return _Description; } }
		
		public TSPServerAsyncCompletedEventArgs() { }
	}
}
