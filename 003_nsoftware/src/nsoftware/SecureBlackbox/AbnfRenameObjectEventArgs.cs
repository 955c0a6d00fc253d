/*
 * Holds the data passed to a WebDAV server's event handlers, one class per event, each keyed by a
 * connection ID. Every value sits in an internal field that only code in the same assembly can
 * set, and a getter reads it back. Some properties also have setters, which let a handler hand a
 * value back through the same object after it returns. Any value the assembly does not set keeps
 * its field default: null, 0 or false.
 */
using System;

namespace nsoftware.SecureBlackbox {
	/// <summary>
	/// Arguments for a rename, with the path the item is leaving and the path it is going to.
	/// </summary>
	public class WebdavserverRenameObjectEventArgs : EventArgs {

		internal String Charset = null;

		internal long _ConnectionID = 0;
		internal String _OldPath = null;
		internal String _NewPath = null;
		/// <summary>
		/// Overwrite is read-only, so the handler can see the request's choice but cannot change
		/// it.
		/// </summary>
		internal bool _Overwrite = false;
		internal int _OperationStatus = 0;
		public long ConnectionID { get { return _ConnectionID; } }

		public String OldPath { get { return _OldPath; } }

		public String NewPath { get { return _NewPath; } }

		public bool Overwrite { get { return _Overwrite; } }

		/// <summary>
		/// OperationStatus starts at 0, so a handler that never sets it passes 0 back.
		/// </summary>
		public int OperationStatus { get { return _OperationStatus; } set { _OperationStatus = value; } }
	}

	/// <summary>
	/// Arguments for checking access to a URI with a given HTTP method.
	/// </summary>
	public class WebdavserverResourceAccessEventArgs : EventArgs {

		internal String Charset = null;

		internal long _ConnectionID = 0;
		internal String _HTTPMethod = null;
		internal String _URI = null;
		internal bool _Allow = false;
		internal String _RedirectURI = null;
		public long ConnectionID { get { return _ConnectionID; } }

		public String HTTPMethod { get { return _HTTPMethod; } }

		public String URI { get { return _URI; } }

		/// <summary>
		/// Allow defaults to false, so a handler that leaves it alone passes back false.
		/// </summary>
		public bool Allow { get { return _Allow; } set { _Allow = value; } }

		/// <summary>
		/// RedirectURI stays null unless a handler assigns it.
		/// </summary>
		public String RedirectURI { get { return _RedirectURI; } set { _RedirectURI = value; } }
	}

	/// <summary>
	/// Arguments for setting one named value on the item at Path, together with NS.
	/// </summary>
	public class WebdavserverSetAttributeEventArgs : EventArgs {

		internal String Charset = null;

		internal long _ConnectionID = 0;
		internal String _Path = null;
		internal String _NS = null;
		internal String _Name = null;
		internal String _Value = null;
		internal int _OperationStatus = 0;
		public long ConnectionID { get { return _ConnectionID; } }

		public String Path { get { return _Path; } }

		public String NS { get { return _NS; } }

		public String Name { get { return _Name; } }

		public String Value { get { return _Value; } }

		public int OperationStatus { get { return _OperationStatus; } set { _OperationStatus = value; } }
	}

	/// <summary>
	/// Arguments for checking a TLS certificate on one connection.
	/// </summary>
	public class WebdavserverTLSCertValidateEventArgs : EventArgs {

		internal String Charset = null;

		internal long _ConnectionID = 0;
		/// <summary>
		/// Accept is false unless the assembly or the handler sets it to true.
		/// </summary>
		internal bool _Accept = false;
		public long ConnectionID { get { return _ConnectionID; } }

		public bool Accept { get { return _Accept; } set { _Accept = value; } }
	}

	public class WebdavserverTLSEstablishedEventArgs : EventArgs {

		internal String Charset = null;

		internal long _ConnectionID = 0;
		public long ConnectionID { get { return _ConnectionID; } }

	}

	/// <summary>
	/// Abort is the only value the handler can write here, and it starts as false.
	/// </summary>
	public class WebdavserverTLSHandshakeEventArgs : EventArgs {

		internal String Charset = null;

		internal long _ConnectionID = 0;
		internal String _ServerName = null;
		internal bool _Abort = false;
		public long ConnectionID { get { return _ConnectionID; } }

		public String ServerName { get { return _ServerName; } }

		public bool Abort { get { return _Abort; } set { _Abort = value; } }
	}

	/// <summary>
	/// Arguments for a pre-shared-key lookup; Identity is read-only, while PSK and Ciphersuite are
	/// the handler's answer.
	/// </summary>
	public class WebdavserverTLSPSKEventArgs : EventArgs {

		internal String Charset = null;

		internal long _ConnectionID = 0;
		internal String _Identity = null;
		internal String _PSK = null;
		internal String _Ciphersuite = null;
		public long ConnectionID { get { return _ConnectionID; } }

		public String Identity { get { return _Identity; } }

		/// <summary>
		/// Both writable strings start as null until the assembly or a handler fills them.
		/// </summary>
		public String PSK { get { return _PSK; } set { _PSK = value; } }

		public String Ciphersuite { get { return _Ciphersuite; } set { _Ciphersuite = value; } }
	}

	public class WebdavserverTLSShutdownEventArgs : EventArgs {

		internal String Charset = null;

		internal long _ConnectionID = 0;
		public long ConnectionID { get { return _ConnectionID; } }

	}

	/// <summary>
	/// Arguments for releasing a lock, given by Path and Token.
	/// </summary>
	public class WebdavserverUnlockObjectEventArgs : EventArgs {

		internal String Charset = null;

		internal long _ConnectionID = 0;
		internal String _Path = null;
		internal String _Token = null;
		internal bool _LockFound = false;
		public long ConnectionID { get { return _ConnectionID; } }

		public String Path { get { return _Path; } }

		public String Token { get { return _Token; } }

		/// <summary>
		/// LockFound is writable so the handler can report whether it matched the token, and it
		/// starts as false.
		/// </summary>
		public bool LockFound { get { return _LockFound; } set { _LockFound = value; } }
	}

	/// <summary>
	/// Arguments for an upload, with RestartAt as a long offset and an Append flag, both read-only.
	/// </summary>
	public class WebdavserverUploadObjectEventArgs : EventArgs {

		internal String Charset = null;

		internal long _ConnectionID = 0;
		internal String _Path = null;
		internal long _RestartAt = 0;
		internal bool _Append = false;
		internal int _OperationStatus = 0;
		public long ConnectionID { get { return _ConnectionID; } }

		public String Path { get { return _Path; } }

		public long RestartAt { get { return _RestartAt; } }

		public bool Append { get { return _Append; } }

		public int OperationStatus { get { return _OperationStatus; } set { _OperationStatus = value; } }
	}

	/// <summary>
	/// Arguments sent when an upload finishes, carrying only the path and a writable status.
	/// </summary>
	public class WebdavserverUploadObjectCompletedEventArgs : EventArgs {

		internal String Charset = null;

		internal long _ConnectionID = 0;
		internal String _Path = null;
		internal int _OperationStatus = 0;
		public long ConnectionID { get { return _ConnectionID; } }

		public String Path { get { return _Path; } }

		public int OperationStatus { get { return _OperationStatus; } set { _OperationStatus = value; } }
	}

	/// <summary>
	/// The smallest of these classes, carrying only the connection ID and a writable status with no
	/// path.
	/// </summary>
	public class WebdavserverWriteObjectEventArgs : EventArgs {

		internal String Charset = null;

		internal long _ConnectionID = 0;
		internal int _OperationStatus = 0;
		public long ConnectionID { get { return _ConnectionID; } }

		public int OperationStatus { get { return _OperationStatus; } set { _OperationStatus = value; } }
	}
}
