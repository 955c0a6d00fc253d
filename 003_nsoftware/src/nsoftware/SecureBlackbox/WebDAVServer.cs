using System;
namespace nsoftware.SecureBlackbox {	
/// <summary>
/// Every field here is internal, so only code in this assembly fills in the inputs. A handler sees
/// them through getters only and can change nothing but the properties that have setters.
/// </summary>
public class WebDAVServerHeadersPreparedEventArgs : EventArgs {
		/// <summary>
		/// Charset has no public accessor. A handler cannot read or change it, and it belongs only
		/// to code inside this assembly.
		/// </summary>
		internal String Charset;
		/// <summary>
		/// This class has no outputs, so a handler can only observe which connection the event
		/// refers to.
		/// </summary>
		internal long _ConnectionID;

        /// <summary>
        ///  ID of the connection through which the event was fired.
	///
        /// </summary>
        public long ConnectionID {
            get { return _ConnectionID; }
        }
		
	public WebDAVServerHeadersPreparedEventArgs() {
	}
}
public class WebDAVServerListAttributesEventArgs : EventArgs {
		internal String Charset;
		internal long _ConnectionID;
		internal String _Path;
		/// <summary>
		/// Attributes is both input and output. The handler may replace it, and the replaced value
		/// is what the server receives.
		/// </summary>
		internal String _Attributes;

        /// <summary>
        ///  ID of the connection through which the event was fired.
	///
        /// </summary>
        public long ConnectionID {
            get { return _ConnectionID; }
        }

        /// <summary>
        ///  Full path to the underlying object which customer is requesting  to list.
	///
        /// </summary>
        public String Path {
            get { return _Path; }
        }

        /// <summary>
        ///  List of object's attributes in OData XML format.
	///
        /// </summary>
        public String Attributes {
            get { return _Attributes; }
            set { _Attributes = value; }
        }
		
	public WebDAVServerListAttributesEventArgs() {
	}
}
public class WebDAVServerListSubObjectsEventArgs : EventArgs {
		internal String Charset;
		internal long _ConnectionID;
		internal String _Path;
		/// <summary>
		/// Recursive is an input. The handler should list below Path to the depth it implies and
		/// put the result in Objects.
		/// </summary>
		internal bool _Recursive;
		/// <summary>
		/// Objects is null until the handler fills it. The caller receives whatever string is left
		/// here.
		/// </summary>
		internal String _Objects;
		/// <summary>
		/// OperationStatus is an int, so it starts at 0 unless it is set before the handler runs.
		/// The handler overwrites it to report its result.
		/// </summary>
		internal int _OperationStatus;

        /// <summary>
        ///  ID of the connection through which the event was fired.
	///
        /// </summary>
        public long ConnectionID {
            get { return _ConnectionID; }
        }

        /// <summary>
        ///  Full path to the object which the caller wants to list.
	///
        /// </summary>
        public String Path {
            get { return _Path; }
        }

        /// <summary>
        ///  Whether the caller requested recursive folder listing.
	///
        /// </summary>
        public bool Recursive {
            get { return _Recursive; }
        }

        /// <summary>
        ///  List of objects in OData XML format.
	///
        /// </summary>
        public String Objects {
            get { return _Objects; }
            set { _Objects = value; }
        }

        /// <summary>
        ///  Function's result code.
	/// 
        /// </summary>
        public int OperationStatus {
            get { return _OperationStatus; }
            set { _OperationStatus = value; }
        }
		
	public WebDAVServerListSubObjectsEventArgs() {
	}
}
public class WebDAVServerLockObjectEventArgs : EventArgs {
		internal String Charset;
		internal long _ConnectionID;
		internal String _Path;
		internal String _Owner;
		/// <summary>
		/// Exclusive and Owner are read-only inputs that describe the requested lock.
		/// </summary>
		internal bool _Exclusive;
		internal int _Depth;
		/// <summary>
		/// Timeout is a long count of seconds. Depth is an int, and nothing here limits either one
		/// to a particular range.
		/// </summary>
		internal long _Timeout;
		/// <summary>
		/// Token is the only output here. It stays null unless the handler assigns the token it
		/// issued.
		/// </summary>
		internal String _Token;

        /// <summary>
        ///  ID of the connection through which the event was fired.
	///
        /// </summary>
        public long ConnectionID {
            get { return _ConnectionID; }
        }

        /// <summary>
        ///  Full path to the underlying object which customer wants to lock.
	///
        /// </summary>
        public String Path {
            get { return _Path; }
        }

        /// <summary>
        ///  Name of the object's owner.
	///
        /// </summary>
        public String Owner {
            get { return _Owner; }
        }

        /// <summary>
        ///  Whether the caller wants to get an exclusive lock.
	///
        /// </summary>
        public bool Exclusive {
            get { return _Exclusive; }
        }

        /// <summary>
        ///  Lock depth.
	///
        /// </summary>
        public int Depth {
            get { return _Depth; }
        }

        /// <summary>
        ///  The duration of the lock in seconds.
	///
        /// </summary>
        public long Timeout {
            get { return _Timeout; }
        }

        /// <summary>
        ///  Obtained lock token on success.
	///
        /// </summary>
        public String Token {
            get { return _Token; }
            set { _Token = value; }
        }
		
	public WebDAVServerLockObjectEventArgs() {
	}
}
public class WebDAVServerNotificationEventArgs : EventArgs {
		internal String Charset;
		/// <summary>
		/// This class has no ConnectionID, so it cannot be tied to a single connection. EventID and
		/// EventParam are read-only strings.
		/// </summary>
		internal String _EventID;
		internal String _EventParam;
		
		/// <summary>
		///  EventID of the notification being transferred.
		///
		/// </summary>
		public String EventID {
		    get { return _EventID; }
		}
		
		/// <summary>
		///  EventParam of the notification being transferred.
		///
		/// </summary>
		public String EventParam {
		    get { return _EventParam; }
		}
		
		public WebDAVServerNotificationEventArgs() {
		}
	}
	public class WebDAVServerQueryQuotaEventArgs : EventArgs {
		internal String Charset;
		internal long _ConnectionID;
		/// <summary>
		/// Username identifies whose quota is queried. Only Available and Used are returned.
		/// </summary>
		internal String _Username;
		/// <summary>
		/// Available and Used are plain longs with no range checks. Negative values or values where
		/// Used exceeds Available are stored unchanged.
		/// </summary>
		internal long _Available;
		internal long _Used;

        /// <summary>
        ///  ID of the connection through which the event was fired.
	///
        /// </summary>
        public long ConnectionID {
            get { return _ConnectionID; }
        }

        /// <summary>
        ///  Name of the user whose quota is being evaluated.
	///
        /// </summary>
        public String Username {
            get { return _Username; }
        }

        /// <summary>
        ///  Quota availability indicator.
	///
        /// </summary>
        public long Available {
            get { return _Available; }
            set { _Available = value; }
        }

        /// <summary>
        ///  Quota usage indicator.
	///
        /// </summary>
        public long Used {
            get { return _Used; }
            set { _Used = value; }
        }
		
	public WebDAVServerQueryQuotaEventArgs() {
	}
}
public class WebDAVServerReadAttributeEventArgs : EventArgs {
		internal String Charset;
		internal long _ConnectionID;
		internal String _Path;
		/// <summary>
		/// NS and Name together identify the attribute. Both are read-only.
		/// </summary>
		internal String _NS;
		internal String _Name;
		/// <summary>
		/// Value is the handler's answer and stays null if it is not assigned. Path, NS and Name
		/// are read-only inputs.
		/// </summary>
		internal String _Value;
		internal int _OperationStatus;

        /// <summary>
        ///  ID of the connection through which the event was fired.
	///
        /// </summary>
        public long ConnectionID {
            get { return _ConnectionID; }
        }

        /// <summary>
        ///  Full path to the underlying object which the attribute value is to be returned for.
	///
        /// </summary>
        public String Path {
            get { return _Path; }
        }

        /// <summary>
        ///  Attribute namespace.
	///
        /// </summary>
        public String NS {
            get { return _NS; }
        }

        /// <summary>
        ///  Name of the requested attribute.
	///
        /// </summary>
        public String Name {
            get { return _Name; }
        }

        /// <summary>
        ///  Value of the requested attribute.
	///
        /// </summary>
        public String Value {
            get { return _Value; }
            set { _Value = value; }
        }

        /// <summary>
        ///  Function's result code.
	/// 
        /// </summary>
        public int OperationStatus {
            get { return _OperationStatus; }
            set { _OperationStatus = value; }
        }
		
	public WebDAVServerReadAttributeEventArgs() {
	}
}
public class WebDAVServerReadObjectEventArgs : EventArgs {
		internal String Charset;
		internal long _ConnectionID;
		/// <summary>
		/// Size is an int, so one request can ask for at most int.MaxValue bytes.
		/// </summary>
		internal int _Size;
		/// <summary>
		/// The handler sets OperationStatus to report how the read went. Until it does, the value
		/// stays at 0 or at whatever the assembly set before the event fired.
		/// </summary>
		internal int _OperationStatus;

        /// <summary>
        ///  ID of the connection through which the event was fired.
	///
        /// </summary>
        public long ConnectionID {
            get { return _ConnectionID; }
        }

        /// <summary>
        ///  The maximum number of bytes to be read in the current request. This implies
	/// that connection buffer should contain at least 'Size' bytes of object data.
	///
        /// </summary>
        public int Size {
            get { return _Size; }
        }

        /// <summary>
        ///  Function's result code.
	/// 
        /// </summary>
        public int OperationStatus {
            get { return _OperationStatus; }
            set { _OperationStatus = value; }
        }
		
	public WebDAVServerReadObjectEventArgs() {
	}
}
public class WebDAVServerRefreshLockEventArgs : EventArgs {
		internal String Charset;
		internal long _ConnectionID;
		internal String _Path;
		/// <summary>
		/// Token names the existing lock. A refresh cannot replace it, because the property has no
		/// setter.
		/// </summary>
		internal String _Token;
		/// <summary>
		/// Timeout is the new duration requested for the existing lock. It cannot be written from
		/// the handler.
		/// </summary>
		internal long _Timeout;
		/// <summary>
		/// LockFound starts as false, so a handler that never sets it reports the lock as not
		/// found.
		/// </summary>
		internal bool _LockFound;

        /// <summary>
        ///  ID of the connection through which the event was fired.
	///
        /// </summary>
        public long ConnectionID {
            get { return _ConnectionID; }
        }

        /// <summary>
        ///  Full path to the object whose lock is to be refreshed.
	///
        /// </summary>
        public String Path {
            get { return _Path; }
        }

        /// <summary>
        ///  Token of the lock that is to be refreshed.
	///
        /// </summary>
        public String Token {
            get { return _Token; }
        }

        /// <summary>
        ///  New timeout.
	///
        /// </summary>
        public long Timeout {
            get { return _Timeout; }
        }

        /// <summary>
        ///  Whether the lock was found.
	///
        /// </summary>
        public bool LockFound {
            get { return _LockFound; }
            set { _LockFound = value; }
        }
		
	public WebDAVServerRefreshLockEventArgs() {
	}
}
public class WebDAVServerRemoveObjectEventArgs : EventArgs {
		internal String Charset;
		internal long _ConnectionID;
		/// <summary>
		/// Path is read-only. The result of the removal comes back through OperationStatus alone.
		/// </summary>
		internal String _Path;
		internal int _OperationStatus;

        /// <summary>
        ///  ID of the connection through which the event was fired.
	///
        /// </summary>
        public long ConnectionID {
            get { return _ConnectionID; }
        }

        /// <summary>
        ///  Full path to the object which the caller wants to remove.
	///
        /// </summary>
        public String Path {
            get { return _Path; }
        }

        /// <summary>
        ///  Function's result code.
	/// 
        /// </summary>
        public int OperationStatus {
            get { return _OperationStatus; }
            set { _OperationStatus = value; }
        }
		
	public WebDAVServerRemoveObjectEventArgs() {
	}
}
public class WebDAVServerRenameObjectEventArgs : EventArgs {
		internal String Charset;
		internal long _ConnectionID;
		/// <summary>
		/// OldPath and NewPath are both read-only, so the handler cannot redirect the rename to a
		/// different target.
		/// </summary>
		internal String _OldPath;
		internal String _NewPath;
		/// <summary>
		/// Overwrite is an input only. The handler decides what to do when NewPath already exists
		/// and reports the outcome through OperationStatus.
		/// </summary>
		internal bool _Overwrite;
		internal int _OperationStatus;

        /// <summary>
        ///  ID of the connection through which the event was fired.
	///
        /// </summary>
        public long ConnectionID {
            get { return _ConnectionID; }
        }

        /// <summary>
        ///  Current path to the object which the caller wants to rename.
	///
        /// </summary>
        public String OldPath {
            get { return _OldPath; }
        }

        /// <summary>
        ///  New path to the object being renamed.
	///
        /// </summary>
        public String NewPath {
            get { return _NewPath; }
        }

        /// <summary>
        ///  Whether to overwrite the existing object.
	///
        /// </summary>
        public bool Overwrite {
            get { return _Overwrite; }
        }

        /// <summary>
        ///  Function's result code.
	/// 
        /// </summary>
        public int OperationStatus {
            get { return _OperationStatus; }
            set { _OperationStatus = value; }
        }
		
	public WebDAVServerRenameObjectEventArgs() {
	}
}
public class WebDAVServerResourceAccessEventArgs : EventArgs {
		internal String Charset;
		internal long _ConnectionID;
		/// <summary>
		/// HTTPMethod and URI describe the request being checked. The handler returns its decision
		/// through Allow and RedirectURI.
		/// </summary>
		internal String _HTTPMethod;
		internal String _URI;
		/// <summary>
		/// Allow is a bool field, so it starts as false until something inside the assembly sets
		/// it. A handler that never assigns Allow leaves the value false.
		/// </summary>
		internal bool _Allow;
		/// <summary>
		/// RedirectURI starts as null unless it is assigned. A handler that leaves it alone returns
		/// null, not an empty string.
		/// </summary>
		internal String _RedirectURI;

        /// <summary>
        ///  ID of the connection through which the event was fired.
	///
        /// </summary>
        public long ConnectionID {
            get { return _ConnectionID; }
        }

        /// <summary>
        ///  HTTP verb in use for the current request.
	///
        /// </summary>
        public String HTTPMethod {
            get { return _HTTPMethod; }
        }

        /// <summary>
        ///  URI of the resource being accessed.
	///
        /// </summary>
        public String URI {
            get { return _URI; }
        }

        /// <summary>
        ///  Whether to allow access to the resource.
	///
        /// </summary>
        public bool Allow {
            get { return _Allow; }
            set { _Allow = value; }
        }

        /// <summary>
        ///  URI to redirect the user to.
	///
        /// </summary>
        public String RedirectURI {
            get { return _RedirectURI; }
            set { _RedirectURI = value; }
        }
		
	public WebDAVServerResourceAccessEventArgs() {
	}
}
public class WebDAVServerSetAttributeEventArgs : EventArgs {
		internal String Charset;
		internal long _ConnectionID;
		internal String _Path;
		/// <summary>
		/// NS, Name and Path select the attribute to store, and none of them can be changed by the
		/// handler.
		/// </summary>
		internal String _NS;
		internal String _Name;
		/// <summary>
		/// Unlike ReadAttribute, Value here is read-only. The handler stores it and reports success
		/// or failure only through OperationStatus.
		/// </summary>
		internal String _Value;
		internal int _OperationStatus;

        /// <summary>
        ///  ID of the connection through which the event was fired.
	///
        /// </summary>
        public long ConnectionID {
            get { return _ConnectionID; }
        }

        /// <summary>
        ///  Full path to the underlying object which the attribute is to be set for.
	///
        /// </summary>
        public String Path {
            get { return _Path; }
        }

        /// <summary>
        ///  Attribute namespace.
	///
        /// </summary>
        public String NS {
            get { return _NS; }
        }

        /// <summary>
        ///  Name of the attribute to set.
	///
        /// </summary>
        public String Name {
            get { return _Name; }
        }

        /// <summary>
        ///  Attribute value to set.
	///
        /// </summary>
        public String Value {
            get { return _Value; }
        }

        /// <summary>
        ///  Function's result code.
	/// 
        /// </summary>
        public int OperationStatus {
            get { return _OperationStatus; }
            set { _OperationStatus = value; }
        }
		
	public WebDAVServerSetAttributeEventArgs() {
	}
}
public class WebDAVServerTLSCertValidateEventArgs : EventArgs {
		internal String Charset;
		internal long _ConnectionID;
		/// <summary>
		/// Accept starts as false unless code in this assembly sets it before the event fires.
		/// Whatever the handler leaves in it is the value passed back.
		/// </summary>
		internal bool _Accept;

        /// <summary>
        ///  ID of the connection through which the event was fired.
	///
        /// </summary>
        public long ConnectionID {
            get { return _ConnectionID; }
        }

        /// <summary>
        ///  An indicator that the custom validation was successful.
	///
        /// </summary>
        public bool Accept {
            get { return _Accept; }
            set { _Accept = value; }
        }
		
	public WebDAVServerTLSCertValidateEventArgs() {
	}
}
public class WebDAVServerTLSEstablishedEventArgs : EventArgs {
		internal String Charset;
		/// <summary>
		/// This class only signals that the handshake on ConnectionID has finished. It has no
		/// outputs.
		/// </summary>
		internal long _ConnectionID;

        /// <summary>
        ///  ID of the connection through which the event was fired.
	///
        /// </summary>
        public long ConnectionID {
            get { return _ConnectionID; }
        }
		
	public WebDAVServerTLSEstablishedEventArgs() {
	}
}
public class WebDAVServerTLSHandshakeEventArgs : EventArgs {
		internal String Charset;
		internal long _ConnectionID;
		/// <summary>
		/// ServerName is the name indicated by the client and cannot be changed from the handler.
		/// </summary>
		internal String _ServerName;
		/// <summary>
		/// Abort starts as false. The handler writes true to ask for the handshake to stop. Leaving
		/// it unset keeps whatever value it already held.
		/// </summary>
		internal bool _Abort;

        /// <summary>
        ///  ID of the connection through which the event was fired.
	///
        /// </summary>
        public long ConnectionID {
            get { return _ConnectionID; }
        }

        /// <summary>
        ///  Name of the server, as indicated by the client.
	///
        /// </summary>
        public String ServerName {
            get { return _ServerName; }
        }

        /// <summary>
        ///  Whether the handshake should be aborted.
	///
        /// </summary>
        public bool Abort {
            get { return _Abort; }
            set { _Abort = value; }
        }
		
	public WebDAVServerTLSHandshakeEventArgs() {
	}
}
public class WebDAVServerTLSPSKEventArgs : EventArgs {
		internal String Charset;
		internal long _ConnectionID;
		/// <summary>
		/// Identity is an input only. A handler cannot change which identity the client offered.
		/// </summary>
		internal String _Identity;
		/// <summary>
		/// PSK and Ciphersuite are the handler's outputs for this handshake. Both stay null unless
		/// they are assigned, here or earlier inside the assembly.
		/// </summary>
		internal String _PSK;
		internal String _Ciphersuite;

        /// <summary>
        ///  ID of the connection through which the event was fired.
	///
        /// </summary>
        public long ConnectionID {
            get { return _ConnectionID; }
        }

        /// <summary>
        ///  PSK identity hint provided by the client.
	///
        /// </summary>
        public String Identity {
            get { return _Identity; }
        }

        /// <summary>
        ///  The value of the PSK to be used during the handshake.
	///
        /// </summary>
        public String PSK {
            get { return _PSK; }
            set { _PSK = value; }
        }

        /// <summary>
        ///  The suite to use with the PSK key.
	///
        /// </summary>
        public String Ciphersuite {
            get { return _Ciphersuite; }
            set { _Ciphersuite = value; }
        }
		
	public WebDAVServerTLSPSKEventArgs() {
	}
}
public class WebDAVServerTLSShutdownEventArgs : EventArgs {
		internal String Charset;
		/// <summary>
		/// This class has no outputs. It identifies by ConnectionID the connection whose TLS
		/// session is closing.
		/// </summary>
		internal long _ConnectionID;

        /// <summary>
        ///  ID of the connection through which the event was fired.
	///
        /// </summary>
        public long ConnectionID {
            get { return _ConnectionID; }
        }
		
	public WebDAVServerTLSShutdownEventArgs() {
	}
}
public class WebDAVServerUnlockObjectEventArgs : EventArgs {
		internal String Charset;
		internal long _ConnectionID;
		internal String _Path;
		/// <summary>
		/// Token is read-only and identifies the lock to remove.
		/// </summary>
		internal String _Token;
		/// <summary>
		/// As with refresh, LockFound defaults to false, so a handler that skips it reports the
		/// lock as missing.
		/// </summary>
		internal bool _LockFound;

        /// <summary>
        ///  ID of the connection through which the event was fired.
	///
        /// </summary>
        public long ConnectionID {
            get { return _ConnectionID; }
        }

        /// <summary>
        ///  Full path to the object which customer wants to unlock.
	///
        /// </summary>
        public String Path {
            get { return _Path; }
        }

        /// <summary>
        ///  Token of the lock being removed.
	///
        /// </summary>
        public String Token {
            get { return _Token; }
        }

        /// <summary>
        ///  Whether the lock was found.
	///
        /// </summary>
        public bool LockFound {
            get { return _LockFound; }
            set { _LockFound = value; }
        }
		
	public WebDAVServerUnlockObjectEventArgs() {
	}
}
public class WebDAVServerUploadObjectEventArgs : EventArgs {
		internal String Charset;
		internal long _ConnectionID;
		internal String _Path;
		/// <summary>
		/// RestartAt is a long byte offset, and Append is a separate flag. This class does not
		/// check them against each other.
		/// </summary>
		internal long _RestartAt;
		internal bool _Append;
		/// <summary>
		/// OperationStatus is the only value the handler returns for this upload. The path and
		/// offset are fixed inputs.
		/// </summary>
		internal int _OperationStatus;

        /// <summary>
        ///  ID of the connection through which the event was fired.
	///
        /// </summary>
        public long ConnectionID {
            get { return _ConnectionID; }
        }

        /// <summary>
        ///  Full path to the object which the caller wants to upload.
	///
        /// </summary>
        public String Path {
            get { return _Path; }
        }

        /// <summary>
        ///  Offset at which to restart a failed upload.
	///
        /// </summary>
        public long RestartAt {
            get { return _RestartAt; }
        }

        /// <summary>
        ///  Whether the caller wants to append data to the resource.
	///
        /// </summary>
        public bool Append {
            get { return _Append; }
        }

        /// <summary>
        ///  Function's result code.
	/// 
        /// </summary>
        public int OperationStatus {
            get { return _OperationStatus; }
            set { _OperationStatus = value; }
        }
		
	public WebDAVServerUploadObjectEventArgs() {
	}
}
public class WebDAVServerUploadObjectCompletedEventArgs : EventArgs {
		internal String Charset;
		internal long _ConnectionID;
		/// <summary>
		/// Path is the object that was uploaded and is read-only.
		/// </summary>
		internal String _Path;
		/// <summary>
		/// OperationStatus is settable even though the upload has finished, so the handler can
		/// still change the result that gets reported.
		/// </summary>
		internal int _OperationStatus;

        /// <summary>
        ///  ID of the connection through which the event was fired.
	///
        /// </summary>
        public long ConnectionID {
            get { return _ConnectionID; }
        }

        /// <summary>
        ///  Full path to the object which the caller uploaded.
	///
        /// </summary>
        public String Path {
            get { return _Path; }
        }

        /// <summary>
        ///  Function's result code.
	/// 
        /// </summary>
        public int OperationStatus {
            get { return _OperationStatus; }
            set { _OperationStatus = value; }
        }
		
	public WebDAVServerUploadObjectCompletedEventArgs() {
	}
}
public class WebDAVServerWriteObjectEventArgs : EventArgs {
		internal String Charset;
		internal long _ConnectionID;
		/// <summary>
		/// This event carries no path or buffer. The handler works out what it is writing from
		/// ConnectionID alone and answers through OperationStatus.
		/// </summary>
		internal int _OperationStatus;

        /// <summary>
        ///  ID of the connection through which the event was fired.
	///
        /// </summary>
        public long ConnectionID {
            get { return _ConnectionID; }
        }

        /// <summary>
        ///  Function's result code.
	/// 
        /// </summary>
        public int OperationStatus {
            get { return _OperationStatus; }
            set { _OperationStatus = value; }
        }
		
	public WebDAVServerWriteObjectEventArgs() {
	}
}
public class WebDAVServerAsyncCompletedEventArgs : EventArgs {
		/// <summary>
		/// This class has no Charset field and no ConnectionID. ErrorCode and Description are
		/// read-only results of an asynchronous call.
		/// </summary>
		internal int _ErrorCode;
		/// <summary>
		/// Description holds the text that goes with ErrorCode.
		/// </summary>
		internal String _Description;
		
		/// <summary>
		///  contains any error code reported by the method.
		///
		/// </summary>
		public int ErrorCode {
		    get { return _ErrorCode; }
		}
		
		/// <summary>
		///  contains the error message associated with ErrorCode.
		///
		/// </summary>
		public String Description {
		    get { return _Description; }
		}
		
		public WebDAVServerAsyncCompletedEventArgs() {
		}
	}
	
}
