using System;
using System.Runtime.InteropServices;

namespace nsoftware.SecureBlackbox {



		/*		Shadow class to handle licensing.		*/

        internal sealed class SftpclientExtraValues : System.ComponentModel.LicenseProvider {
            /// <summary>
            /// Hands out the runtime licence for the component. At run time it prefers a key saved
            /// in the licence context. Otherwise it fetches a key and saves it into the context for
            /// later runs.
            /// </summary>
            public override System.ComponentModel.License GetLicense(System.ComponentModel.LicenseContext context, Type type, object instance, bool allowExceptions)
            {
                // A null context gives no licence object at all, unlike every later path.
                if((context == null))    {
                    return null;
                }
                sbx220w.K license = null;
                // A saved key is read only in runtime mode. At design time the code goes straight
                // to the fetch-and-save branch.
                if((context.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime)) {
                    string licenseKey = null;

                    // A SecurityException while reading the saved key is swallowed. The key stays
                    // null and the method carries on as if no key had been saved.
                    try {
                                licenseKey = context.GetSavedLicenseKey(type, null);
                            } catch (System.Security.SecurityException) {
                                /*Ignore*/
                    }
                    if((licenseKey != null)) {
                        // The key is turned into bytes with the system default ANSI code page,
                        // plus one trailing NUL character. For "AB" that gives 3 bytes: 'A', 'B',
                        // 0.
                        license = new sbx220w.K(System.Text.Encoding.Default.GetBytes(licenseKey + "\0"));
                        // The instance must be an Sftpclient, or the cast throws
                        // InvalidCastException. A null instance passes the cast, and the next line
                        // then throws NullReferenceException.
                        Sftpclient f = (Sftpclient)instance;
                        // The same key string is copied to the instance, so the component holds
                        // the key it was licensed with.
                        f.RuntimeLicense = licenseKey;
                    }
                    // Since license was just built with new, this check passes whenever a saved
                    // key was found. A saved key therefore always ends the method here.
                    if((license != null)) {
                        return license;
                    }
                }
                // This branch runs at design time, and at run time when no saved key could be
                // read.
                if((license == null)) {
                    string designKey = null;
                    // errorCode is filled in by the call below, but this method never reads it.
                    int errorCode = 0;
                    // Any exception from the fetch is swallowed. designKey then stays null, and
                    // nothing is saved.
                    try {
                        designKey = sbx220w.f.S(801, type, ref errorCode);
                    } catch (System.Exception) {
                        /*Ignore*/
                    }
                    // Only a non-null key is written back to the context, so a failed fetch leaves
                    // any stored key unchanged.
                    if((designKey != null)) {
                        context.SetSavedLicenseKey(type, designKey);
                    }
                }
                // Whether or not a key was saved, this path returns a licence built from null
                // rather than null itself.
                return new sbx220w.K(null);
            }
        } // Class

		/*** SecureBlackboxSftpserverException: Base exception thrown by the SecureBlackbox module. ***/

    #region Javadoc
	    /// <summary>
	    /// Base exception thrown by the SecureBlackbox module.
	    /// </summary>
	#endregion

	[Serializable]
	public class SecureBlackboxSftpserverException : SecureBlackboxException {
		/// <summary>
		/// Standard exception constructors, all forwarding to SecureBlackboxException.
		/// </summary>
		public SecureBlackboxSftpserverException() : base() {
		}

		public SecureBlackboxSftpserverException(string msg) : base(msg) {
		}

		public SecureBlackboxSftpserverException(string msg, Exception ex) : base(msg, ex) {
		}

		/// <summary>
		/// This deserialization constructor is needed because the type is marked Serializable.
		/// Without it, a serialized instance cannot be rebuilt.
		/// </summary>
		protected SecureBlackboxSftpserverException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base (info, context) {
		}

		/// <summary>
		/// The override adds no fields and only defers to the base. It is marked SecurityCritical
		/// to match the base serialization contract.
		/// </summary>
		[System.Security.SecurityCritical]
		public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) {
			base.GetObjectData(info, context);
		}

	    /// <summary>
	    /// Wraps an exception of type sbx220w.zi, whose details are passed to the base class.
	    /// </summary>
	    internal SecureBlackboxSftpserverException(sbx220w.zi e) : base(e) { }
	}



/*		The SupercoreIntercept event is fired when an unknown (yet unsupported) message is to be sent or received.
		The parameters Id and Obj provide the primary data of the event as hex-dumped strings, or raw bytes. These need to be converted to human-readable values before returning to the event sink.
		The Charset property may be changed to instruct the engine whether to use Unicode or OEM representation of the values. The changes will only be applied if applied at the first arrival of the event within a call chain; the subsequent changes will not take effect.
		The OpID is used to keep track of cascading event calls s that are parts of the same action, e.g. when the module invokes events that invoke the module's methods, etc. OpId can be used to group events by the action, in an efficient way.*/

	#region Javadoc	
	/// <summary>
	/// The SupercoreIntercept event is fired when an unknown (yet unsupported) message is to be sent or
	/// received.
	/// </summary>
	/// <remarks>
	/// The parameters Id and Obj provide the primary data of the event as hex-dumped strings, or raw
	/// bytes. These need to be converted to human-readable values before returning to the event sink.
	/// 
	/// The Charset property may be changed to instruct the engine whether to use Unicode or OEM
	/// representation of the values. The changes will only be applied if applied at the first arrival of the
	/// event within a call chain; the subsequent changes will not take effect.
	/// 
	/// The OpID is used to keep track of cascading event calls s that are parts of the same action, e.g. when the module invokes events that invoke the module's methods, etc. OpId can be used to group events by the action, in an efficient way.
	/// </remarks>
	#endregion
	public class SftpserverSupercoreInterceptEventArgs : EventArgs {
		/// <summary>
		/// Events raised within the same call chain share this value, so handlers can group them by
		/// it.
		/// </summary>
		internal int _opId = 0;
		public int OpId {			 
			get { 
				return _opId;
			}
		}
		internal string _id = null;
		public string Id {			 
			get { 
				return _id;
			}
		}
		/// <summary>
		/// Obj may hold either a hex-dumped string or raw bytes, so handlers must check its runtime
		/// type before use.
		/// </summary>
		internal object _obj = null;
		public object Obj {			 
			get { 
				return _obj;
			}
		}
		/// <summary>
		/// Public and writable here, unlike the internal Charset field in the other argument
		/// classes. A change counts only at the first arrival of the event within a call chain.
		/// </summary>
		internal string _charset = null;

		#region Javadoc		
		/// <summary>
		/// The encoding charset of event valued (reserved).		
		/// </summary>
		#endregion
		public string Charset {			 
			get { 
				return _charset;
			}

			set {
				_charset = value;
			}
		}
	}

/*		AcceptEvent event of the Sftpserver class.

		The AcceptEvent event is called when a new connection has been
		accepted by the module. The RemoteAddress and RemotePort parameters
		provide the IP and port of the remote host. Use the Accept parameter
		to accept or refuse the connection.
		
		The Charset property can be set to instruct the engine about the charset
		to use when working with textual data being passed as the event
		parameters.*/

	#region Javadoc	
	/// <summary>
	/// The AcceptEvent event is called when a new connection has been
	/// accepted by the module. The RemoteAddress and RemotePort parameters
	/// provide the IP and port of the remote host. Use the Accept parameter
	/// to accept or refuse the connection.
	/// 
	/// The Charset property can be set to instruct the engine about the charset
	/// to use when working with textual data being passed as the event
	/// parameters.
	/// </summary>
	#endregion

	public class SftpserverAcceptEventArgs : EventArgs {
		internal string _RemoteAddress = null;

		#region Javadoc		
		/// <summary>
		/// IP address of the remote host. 
		/// </summary>
		#endregion
		public string RemoteAddress {			 
			get { 
				return _RemoteAddress;
			}
		}
		internal int _RemotePort = 0;

		#region Javadoc		
		/// <summary>
		/// Port of the remote host. 
		/// </summary>
		#endregion
		public int RemotePort {			 
			get { 
				return _RemotePort;
			}
		}
		/// <summary>
		/// Defaults to false, so a handler that leaves Accept untouched refuses the connection.
		/// </summary>
		internal bool _Accept = false;

		#region Javadoc		
		/// <summary>
		/// Approve connection establishment. 
		/// </summary>
		#endregion
		public bool Accept {			 
			get { 
				return _Accept;
			}

			set {
				_Accept = value;
			}
		}
		/// <summary>
		/// In this and the classes below, Charset is an internal field, not a public property, so
		/// handlers cannot set it from outside the assembly.
		/// </summary>
		internal string Charset = null;
	}

/*		AfterCreateDirectoryEvent event of the Sftpserver class.
		The AfterCreateDirectoryEvent event is triggered when an SFTP client requests creation of a directory. The Path parameter provides the name of the directory to be created, in the format understood by the serving device. The OperationStatus parameter may be updated upon return and will be used by the module to reply to the client.

		ConnectionID is the unique ID of the connection being accepted. The parameter
		remains valid until the end of the connection.
		
		The Charset property can be set to instruct the engine about the charset
		to use when working with textual data being passed as the event
		parameters.*/

    #region Javadoc
	/// <summary>
	/// The AfterCreateDirectoryEvent event is triggered when an SFTP client requests creation of a
	/// directory. The Path parameter provides the name of the directory to be
	/// created, in the format understood by the serving device. The OperationStatus
	/// parameter may be updated upon return and will be used by the module to
	/// reply to the client.
	/// 
	/// ConnectionID is the unique ID of the connection being accepted. The parameter
	/// remains valid until the end of the connection.
	/// 
	/// The Charset property can be set to instruct the engine about the charset
	/// to use when working with textual data being passed as the event
	/// parameters.
	/// </summary>
	#endregion

	public class SftpserverAfterCreateDirectoryEventArgs : EventArgs {
		/// <summary>
		/// Stays the same for every event on one connection until it ends, so it can key
		/// per-connection state.
		/// </summary>
		internal long _ConnectionID = 0L;

		#region Javadoc		
		/// <summary>
		/// A unique identifier of the connection.
		/// 
		/// ConnectionID is the unique ID of the connection being accepted. The parameter
		/// remains valid until the end of the connection. 
		/// </summary>
		#endregion
		public long ConnectionID {			 
			get { 
				return _ConnectionID;
			}
		}
		internal string _Path = null;

		#region Javadoc		
		/// <summary>
		/// Name of the directory to be created, in the format understood by the serving device. 
		/// </summary>
		#endregion
		public string Path {			 
			get { 
				return _Path;
			}
		}
		/// <summary>
		/// Starts at 0 and is sent back to the client as the reply, unless the handler changes it.
		/// </summary>
		internal int _OperationStatus = 0;

		#region Javadoc		
		/// <summary>
		/// Operation status. 
		/// </summary>
		#endregion
		public int OperationStatus {			 
			get { 
				return _OperationStatus;
			}

			set {
				_OperationStatus = value;
			}
		}
		internal string Charset = null;
	}

/*		AfterRemoveEvent event of the Sftpserver class.
		The AfterRemoveEvent event is triggered after a file removal by an SFTP client. The ConnectionID parameter identifies the connection. The Path parameter provides the remote path of the file removed. The OperationStatus parameter informs the Sftpserver class whether the operation has been successful.
		
		The Charset property can be set to instruct the engine about the charset
		to use when working with textual data being passed as the event
		parameters.*/

	#region Javadoc		
	/// <summary>
	/// The AfterRemoveEvent event is triggered after a file removal by an SFTP client. The ConnectionID
	/// parameter identifies the connection. The Path parameter provides the
	/// remote path of the file removed. The OperationStatus parameter informs the
	/// Sftpserver class whether the operation has been successful.
	/// 
	/// The Charset property can be set to instruct the engine about the charset
	/// to use when working with textual data being passed as the event
	/// parameters.
	/// </summary>
	#endregion
	public class SftpserverAfterRemoveEventArgs : EventArgs {
		internal long _ConnectionID = 0L;

		#region Javadoc		
		/// <summary>
		/// A unique identifier of the connection. 
		/// </summary>
		#endregion
		public long ConnectionID {			 
			get { 
				return _ConnectionID;
			}
		}
		internal string _Path = null;

		#region Javadoc		
		/// <summary>
		/// Remote path of the file removed. 
		/// </summary>
		#endregion
		public string Path {			 
			get { 
				return _Path;
			}
		}
		/// <summary>
		/// Reports to the server whether the removal succeeded. 0 is what the server gets if the
		/// handler leaves it alone.
		/// </summary>
		internal int _OperationStatus = 0;

		#region Javadoc		
		/// <summary>
		/// Operation status. 
		/// </summary>
		#endregion
		public int OperationStatus {			 
			get { 
				return _OperationStatus;
			}

			set {
				_OperationStatus = value;
			}
		}
		internal string Charset = null;
	}

/*		 		AfterRenameFileEvent event of the Sftpserver class.
		The AfterRenameFileEvent event is triggered when an SFTP client renames a file. The OldPath parameter provides the original name of the object to be renamed; the NewPath parameter provides the new name of the object. The OperationStatus parameter may be updated upon return and will be used by the module to reply to the client.
		
		The Charset property can be set to instruct the engine about the charset
		to use when working with textual data being passed as the event
		parameters.*/
	
	#region Javadoc	
	/// <summary>
	/// The AfterRenameFileEvent event is triggered when an SFTP client renames a file. The OldPath
	/// parameter provides the original name of the object to be renamed; the NewPath
	/// parameter provides the new name of the object. The OperationStatus parameter may be updated
	/// upon return and will be used by the module to reply to the client.
	/// 
	/// The Charset property can be set to instruct the engine about the charset
	/// to use when working with textual data being passed as the event
	/// parameters.
	/// </summary>
	#endregion
	public class SftpserverAfterRenameFileEventArgs : EventArgs {
		internal long _ConnectionID = 0L;

		#region Javadoc		
		/// <summary>
		/// A unique identifier of the connection. 
		/// </summary>
		#endregion
		public long ConnectionID {			 
			get { 
				return _ConnectionID;
			}
		}
		internal string _OldPath = null;

		#region Javadoc		
		/// <summary>
		/// The original name of the object to be renamed. 
		/// </summary>
		#endregion
		public string OldPath {			 
			get { 
				return _OldPath;
			}
		}
		internal string _NewPath = null;

		#region Javadoc		
		/// <summary>
		/// The new name of the object to be renamed. 
		/// </summary>
		#endregion
		public string NewPath {			 
			get { 
				return _NewPath;
			}
		}
		internal int _OperationStatus = 0;

		#region Javadoc		
		/// <summary>
		/// Operation status. 
		/// </summary>
		#endregion
		public int OperationStatus {			 
			get { 
				return _OperationStatus;
			}

			set {
				_OperationStatus = value;
			}
		}
		internal string Charset = null;
	}

/*		The AfterRequestAttributes event is triggered in the aftermath of an SFTP client querying attributes of a remote object. The ConnectionID parameter helps identify the connection. The Path parameter provides a pathname, in an implementation-specific representation.
		
		The Charset property can be set to instruct the engine about the charset
		to use when working with textual data being passed as the event
		parameters.*/

	#region Javadoc		
	/// <summary>
	/// The AfterRequestAttributes event is triggered in the aftermath of an SFTP client querying attributes of a remote
	/// object. The ConnectionID parameter helps identify the connection. The Path parameter provides a pathname, in an
	/// implementation-specific representation. 
	/// 
	/// The Charset property can be set to instruct the engine about the charset
	/// to use when working with textual data being passed as the event
	/// parameters.
	/// </summary>
	#endregion
	public class SftpserverAfterRequestAttributesEventArgs : EventArgs {
		internal long _ConnectionID = 0L;

		#region Javadoc		
		/// <summary>
		/// A unique identifier of the connection. 
		/// </summary>
		#endregion
		public long ConnectionID {			 
			get { 
				return _ConnectionID;
			}
		}
		internal string _Path = null;

		#region Javadoc		
		/// <summary>
		/// A pathname of the object, explicitly provided by the client that requested the attribute 
		/// (in an implementation-specific encoding). 
		/// </summary>
		#endregion
		public string Path {			 
			get { 
				return _Path;
			}
		}
		/// <summary>
		/// Starts at 0 and is writable, so the handler's value decides what the server replies.
		/// </summary>
		internal int _OperationStatus = 0;

		#region Javadoc		
		/// <summary>
		/// Operation status. 
		/// </summary>
		#endregion
		public int OperationStatus {			 
			get { 
				return _OperationStatus;
			}

			set {
				_OperationStatus = value;
			}
		}
		internal string Charset = null;
	}

/*		AfterSetAttributesEvent event of the Sftpserver class.
		The AfterSetAttributesEvent event is triggered when an SFTP client requests to set attributes of a remote object. The Path parameter contains the pathname of the object, in an implementation-specific representation. The OperationStatus parameter may be updated upon return and will be used by the module to reply to the client.
		
		The Charset property can be set to instruct the engine about the charset
		to use when working with textual data being passed as the event
		parameters.*/

	#region Javadoc	
	/// <summary>
	/// The AfterSetAttributesEvent event is triggered when an SFTP client requests to set attributes of a
	/// remote object. The Path parameter contains the pathname of the object,
	/// in an implementation-specific representation. The OperationStatus parameter may be updated
	/// upon return and will be used by the module to reply to the client.
	/// 
	/// The Charset property can be set to instruct the engine about the charset
	/// to use when working with textual data being passed as the event
	/// parameters.
	/// </summary>
	#endregion
	public class SftpserverAfterSetAttributesEventArgs : EventArgs {
		internal long _ConnectionID = 0L;

		#region Javadoc		
		/// <summary>
		/// A unique identifier of the connection. 
		/// </summary>
		#endregion
		public long ConnectionID {			 
			get { 
				return _ConnectionID;
			}
		}
		internal string _Path = null;

		#region Javadoc		
		/// <summary>
		/// A pathname of the object, explicitly provided by the client that requested setting attributes 
		/// (in an implementation-specific encoding). 
		/// </summary>
		#endregion
		public string Path {			 
			get { 
				return _Path;
			}
		}
		internal int _OperationStatus = 0;

		#region Javadoc		
		/// <summary>
		/// Operation status. 
		/// </summary>
		#endregion
		public int OperationStatus {			 
			get { 
				return _OperationStatus;
			}

			set {
				_OperationStatus = value;
			}
		}
		internal string Charset = null;
	}

/*		AuthAttemptEvent event of the Sftpserver class.
		The AuthAttemptEvent event is fired when a client tries to authenticate with the server. The ConnectionID parameter identifies the connection. The Username and AuthType parameters contain the user name and authentication method being attempted, respectively. Use the Accept parameter to indicate whether the authentication attempt should be successful. Please note that further events may well follow after the attempt succeeds, e.g. the authentication may need to be done in two steps (such as password & smartcard).
		
		The Charset property can be set to instruct the engine about the charset
		to use when working with textual data being passed as the event
		parameters.*/

	#region Javadoc	
	/// <summary>
	/// The AuthAttemptEvent event is fired when a client tries to authenticate with the server. The
	/// ConnectionID parameter identifies the connection. The Username and AuthType parameters contain the user name and authentication method being attempted, respectively.
	/// Use the Accept parameter to indicate whether the authentication attempt
	/// should be successful. Please note that further events may well follow after
	/// the attempt succeeds, e.g. the authentication may need to be done in two
	/// steps (such as password & smartcard).
	/// 
	/// The Charset property can be set to instruct the engine about the charset
	/// to use when working with textual data being passed as the event
	/// parameters.
	/// </summary>
	#endregion
	public class SftpserverAuthAttemptEventArgs : EventArgs {
		internal long _ConnectionID = 0L;

		#region Javadoc		
		/// <summary>
		/// A unique identifier of the connection. 
		/// </summary>
		#endregion
		public long ConnectionID {			 
			get { 
				return _ConnectionID;
			}
		}
		internal string _Username = null;

		#region Javadoc		
		/// <summary>
		/// User name being authenticated. 
		/// </summary>
		#endregion
		public string Username {			 
			get { 
				return _Username;
			}
		}
		/// <summary>
		/// Read-only integer code for the method being attempted. Which values occur is set by the
		/// engine.
		/// </summary>
		internal int _AuthType = 0;

		#region Javadoc		
		/// <summary>
		/// Authentication method being attempted. 
		/// </summary>
		#endregion
		public int AuthType {			 
			get { 
				return _AuthType;
			}
		}
		/// <summary>
		/// Defaults to false, so an unhandled attempt fails. Even a true value may be followed by
		/// further authentication events.
		/// </summary>
		internal bool _Accept = false;

		#region Javadoc		
		/// <summary>
		/// Authentication result. 
		/// </summary> 
		/// <remarks>	
		/// Use the Accept parameter to indicate whether the authentication attempt
		/// should be successful.
		/// </remarks>
		#endregion
		public bool Accept {			 
			get { 
				return _Accept;
			}

			set {
				_Accept = value;
			}
		}
		internal string Charset = null;
	}

/*		AuthFailedEvent event of the Sftpserver class.
		The AuthFailedEvent event is thrown in the case when the client authentication 
		procedure was not successful. The security part (username, authentication type) 
		describes the details.
		The ConnectionID parameter allows to identify the connection the event is fired for.
		
		The Charset property can be set to instruct the engine about the charset
		to use when working with textual data being passed as the event
		parameters.*/

	#region Javadoc	
	/// <summary>
	/// The AuthFailedEvent event is thrown in the case when the client authentication 
	/// procedure was not successful. The security part (username, authentication type) 
	/// describes the details.
	/// The ConnectionID parameter allows to identify the connection the event is fired for.
	/// 
	/// The Charset property can be set to instruct the engine about the charset
	/// to use when working with textual data being passed as the event
	/// parameters.
	/// </summary>
	#endregion
	public class SftpserverAuthFailedEventArgs : EventArgs {
		internal long _ConnectionID = 0L;

		#region Javadoc		
		/// <summary>
		/// A unique identifier of the connection. 
		/// </summary>
		#endregion
		public long ConnectionID {			 
			get { 
				return _ConnectionID;
			}
		}
		internal string _Username = null;

		#region Javadoc		
		/// <summary>
		/// Contains the username the client attempted to authenticate under. 
		/// </summary>
		#endregion
		public string Username {			 
			get { 
				return _Username;
			}
		}
		internal int _AuthType = 0;

		#region Javadoc		
		/// <summary>
		/// Contains the authentication type used. 
		/// </summary>
		#endregion
		public int AuthType {			 
			get { 
				return _AuthType;
			}
		}
		internal string Charset = null;
	}

/*		The AuthPassword event is fired when the client passes en existing username and their 
		respective password to authenticate with the server. The ConnectionID parameter identifies 
		the connection. The Username and Password parameters contain the user name and password
		being attempted, respectively. Use the Accept parameter to indicate whether the authentication attempt
		should be successful. Please note that further events may well follow after
		the attempt succeeds, e.g. the authentication may need to be done in two
		steps (such as password & smartcard).
		If the ForceChangePassword parameter is set to true, the client will be asked to change
		his or her password upon the authentication procedure.
		
		The Charset property can be set to instruct the engine about the charset
		to use when working with textual data being passed as the event
		parameters.*/

	#region Javadoc	
	/// <summary>
	/// The AuthPassword event is fired when the client passes en existing username and their 
	/// respective password to authenticate with the server. The ConnectionID parameter identifies 
	/// the connection. The Username and Password parameters contain the user name and password
	/// being attempted, respectively. Use the Accept parameter to indicate whether the authentication attempt
	/// should be successful. Please note that further events may well follow after
	/// the attempt succeeds, e.g. the authentication may need to be done in two
	/// steps (such as password & smartcard).
	/// If the ForceChangePassword parameter is set to true, the client will be asked to change
	/// his or her password upon the authentication procedure.
	/// 
	/// The Charset property can be set to instruct the engine about the charset
	/// to use when working with textual data being passed as the event
	/// parameters.
	/// </summary>
	#endregion
	public class SftpserverAuthPasswordEventArgs : EventArgs {
		internal long _ConnectionID = 0L;

		#region Javadoc		
		/// <summary>
		/// A unique identifier of the connection. 
		/// </summary>
		#endregion
		public long ConnectionID {			 
			get { 
				return _ConnectionID;
			}
		}
		internal string _Username = null;

		#region Javadoc		
		/// <summary>
		/// User name being authenticated. 
		/// </summary>
		#endregion
		public string Username {			 
			get { 
				return _Username;
			}
		}
		/// <summary>
		/// Holds the password as given by the client, in a plain string, for the handler to check.
		/// </summary>
		internal string _Password = null;

		#region Javadoc		
		/// <summary>
		/// Password the user attempts to authenticate with. 
		/// </summary>
		#endregion
		public string Password {			 
			get { 
				return _Password;
			}
		}
		internal bool _Accept = false;

		#region Javadoc		
		/// <summary>
		/// Authentication result. 
		/// 
		/// Use the Accept parameter to indicate whether the authentication attempt
		/// should be successful.
		/// </summary>
		#endregion
		public bool Accept {			 
			get { 
				return _Accept;
			}

			set {
				_Accept = value;
			}
		}
		/// <summary>
		/// Defaults to false. Setting it true makes the client change its password as part of the
		/// authentication.
		/// </summary>
		internal bool _ForceChangePassword = false;

		#region Javadoc		
		/// <summary>
		/// Password change requirement flag. 
		/// </summary>
		#endregion
		public bool ForceChangePassword {			 
			get { 
				return _ForceChangePassword;
			}

			set {
				_ForceChangePassword = value;
			}
		}
		internal string Charset = null;
	}

/*		AuthPublicKeyEvent event of the Sftpserver class.
		The AuthPublicKeyEvent event is thrown when a previously registered
    	user attempts to authenticate with the key pair. The ConnectionID parameter
    	allows to pinpoint the connection the event is fired for. The
    	Username parameter describes the submitted authentication attempt.
    	The Accept parameter controls whether the connection is successfully authenticated.
		
		The Charset property can be set to instruct the engine about the charset
		to use when working with textual data being passed as the event
		parameters.*/

	#region Javadoc		
	/// <summary>
	/// The AuthPublicKeyEvent event is thrown when a previously registered
    /// user attempts to authenticate with the key pair. The ConnectionID parameter
    /// allows to pinpoint the connection the event is fired for. The
    /// Username parameter describes the submitted authentication attempt.
    /// The Accept parameter controls whether the connection is successfully authenticated.
	/// 
	/// The Charset property can be set to instruct the engine about the charset
	/// to use when working with textual data being passed as the event
	/// parameters.
	/// </summary>
	#endregion
	public class SftpserverAuthPublicKeyEventArgs : EventArgs {
		internal long _ConnectionID = 0L;

		#region Javadoc		
		/// <summary>
		/// A unique identifier of the connection. 
		/// </summary>
		#endregion
		public long ConnectionID {			 
			get { 
				return _ConnectionID;
			}
		}
		internal string _Username = null;

		#region Javadoc		
		/// <summary>
		/// User name the client is authenticated with. 
		/// </summary>
		#endregion
		public string Username {			 
			get { 
				return _Username;
			}
		}
		/// <summary>
		/// Defaults to false, so the key attempt is rejected unless a handler sets Accept to true.
		/// </summary>
		internal bool _Accept = false;

		#region Javadoc		
		/// <summary>
		/// An approval or rejection of authentication. 
		/// 
		/// Use the Accept parameter to indicate whether the authentication attempt
		/// should be successful.
		/// </summary>
		#endregion
		public bool Accept {			 
			get { 
				return _Accept;
			}

			set {
				_Accept = value;
			}
		}
		internal string Charset = null;
	}

/*		AuthSucceededEvent event of the Sftpserver class.
		The AuthSucceededEvent event is thrown in the case when a client has successfully 
		authenticated with the server. The security parameters (username and authentication type)
		provide the description of the authentication process and methods used.
		ConnectionID allows to identify the connection the event is related to.
		
		The Charset property can be set to instruct the engine about the charset
		to use when working with textual data being passed as the event
		parameters.*/

	#region Javadoc	
	/// <summary>
	/// The AuthSucceededEvent event is thrown in the case when a client has successfully 
	/// authenticated with the server. The security parameters (username and authentication type)
	/// provide the description of the authentication process and methods used.
	/// ConnectionID allows to identify the connection the event is related to.
	/// 
	/// The Charset property can be set to instruct the engine about the charset
	/// to use when working with textual data being passed as the event
	/// parameters.
	/// </summary>
	#endregion
	public class SftpserverAuthSucceededEventArgs : EventArgs {
		internal long _ConnectionID = 0L;

		#region Javadoc		
		/// <summary>
		/// A unique identifier of the connection. 
		/// </summary>
		#endregion
		public long ConnectionID {			 
			get { 
				return _ConnectionID;
			}
		}
		internal string _Username = null;

		#region Javadoc		
		/// <summary>
		/// Contains the username the client was authenticated under. 
		/// </summary>
		#endregion
		public string Username {			 
			get { 
				return _Username;
			}
		}
		internal int _AuthType = 0;

		#region Javadoc		
		/// <summary>
		/// Contains the authentication type used. 
		/// </summary>
		#endregion
		public int AuthType {			 
			get { 
				return _AuthType;
			}
		}
		internal string Charset = null;
	}

/*		BeforeCreateDirectoryEvent event of the Sftpserver class.
		The BeforeCreateDirectoryEvent event is triggered when an SFTP client requests creation of a directory. The Path parameter provides the name of the directory to be created, in the format understood by the serving device. The Action parameter controls whether to proceed with the creation of directory. 
		
		The Charset property can be set to instruct the engine about the charset
		to use when working with textual data being passed as the event
		parameters.*/

	#region Javadoc		
	/// <summary>
	/// The BeforeCreateDirectoryEvent event is triggered when an SFTP client requests creation of a
	/// directory. The Path parameter provides the name of the directory to be
	/// created, in the format understood by the serving device. The Action parameter controls whether
	/// to proceed with the creation of directory. 
	/// 
	/// The Charset property can be set to instruct the engine about the charset
	/// to use when working with textual data being passed as the event
	/// parameters.
	/// </summary>
	#endregion
	public class SftpserverBeforeCreateDirectoryEventArgs : EventArgs {
		internal long _ConnectionID = 0L;

		#region Javadoc		
		/// <summary>
		/// A unique identifier of the connection. 
		/// </summary>
		#endregion
		public long ConnectionID {			 
			get { 
				return _ConnectionID;
			}
		}
		internal string _Path = null;

		#region Javadoc		
		/// <summary>
		/// Name of the directory to be created, in the format understood by the serving device. 
		/// </summary>
		#endregion
		public string Path {			 
			get { 
				return _Path;
			}
		}
		/// <summary>
		/// Starts at 0. The handler's value decides whether the engine carries on with creating the
		/// directory.
		/// </summary>
		internal int _Action = 0;

		#region Javadoc		
		/// <summary>
		/// Defines the action handler should take in response to the client operation. 
		/// </summary>
		#endregion
		public int Action {			 
			get { 
				return _Action;
			}

			set {
				_Action = value;
			}
		}
		internal string Charset = null;
	}

/*		BeforeDownloadFileEvent event of the Sftpserver class.
		The BeforeDownloadFileEvent event is triggered when an SFTP client requests downloading a file. The Path parameter provides the name of the file to be downloaded, in the format understood by the serving device. The Action parameter controls whether to proceed with the download. 
		
		The Charset property can be set to instruct the engine about the charset
		to use when working with textual data being passed as the event
		parameters.*/

	#region Javadoc		
	/// <summary>
	/// The BeforeDownloadFileEvent event is triggered when an SFTP client requests downloading a
	/// file. The Path parameter provides the name of the file to be
	/// downloaded, in the format understood by the serving device. The Action parameter controls whether
	/// to proceed with the download.
	/// 
	/// The Charset property can be set to instruct the engine about the charset
	/// to use when working with textual data being passed as the event
	/// parameters.
	/// </summary>
	#endregion
	public class SftpserverBeforeDownloadFileEventArgs : EventArgs {
		internal long _ConnectionID = 0L;

		#region Javadoc		
		/// <summary>
		/// A unique identifier of the connection. 
		/// </summary>
		#endregion
		public long ConnectionID {			 
			get { 
				return _ConnectionID;
			}
		}
		internal string _Path = null;

		#region Javadoc		
		/// <summary>
		/// Name of the file to be downloaded, in the format understood by the serving device. 
		/// </summary>
		#endregion
		public string Path {			 
			get { 
				return _Path;
			}
		}
		/// <summary>
		/// Starts at 0. The handler's value decides whether the download goes ahead.
		/// </summary>
		internal int _Action = 0;

		#region Javadoc		
		/// <summary>
		/// Defines the action handler should take in response to the client operation. 
		/// </summary>
		#endregion
		public int Action {			 
			get { 
				return _Action;
			}

			set {
				_Action = value;
			}
		}
		internal string Charset = null;
	}

/*		The BeforeFind event is triggered when an SFTP client requests considering a directory. The Action parameter controls whether to proceed with the requested action.
		
		The Charset property can be set to instruct the engine about the charset
		to use when working with textual data being passed as the event
		parameters.*/

	#region Javadoc		
	/// <summary>
	/// The BeforeFind event is triggered when an SFTP client requests considering a directory. The
	/// Action parameter controls whether to proceed with the requested action. 
	/// 
	/// The Charset property can be set to instruct the engine about the charset
	/// to use when working with textual data being passed as the event
	/// parameters.
	/// </summary>
	#endregion
	public class SftpserverBeforeFindEventArgs : EventArgs {
		internal long _ConnectionID = 0L;

		#region Javadoc		
		/// <summary>
		/// A unique identifier of the connection. 
		/// </summary>
		#endregion
		public long ConnectionID {			 
			get { 
				return _ConnectionID;
			}
		}
		internal string _Path = null;

		#region Javadoc		
		/// <summary>
		/// Path of the object evaluated, in the format understood by the serving device. 
		/// </summary>
		#endregion
		public string Path {			 
			get { 
				return _Path;
			}
		}
		/// <summary>
		/// Starts at 0. The handler's value decides whether the directory listing goes ahead.
		/// </summary>
		internal int _Action = 0;

		#region Javadoc		
		/// <summary>
		/// Defines the action handler should take in response to the client operation. 
		/// </summary>
		#endregion
		public int Action {			 
			get { 
				return _Action;
			}

			set {
				_Action = value;
			}
		}
		internal string Charset = null;
	}

/*		BeforeRemoveEvent event of the Sftpserver class.
		The BeforeRemoveEvent event is triggered before an SFTP client removes an object. The Path parameter provides the name of the object to be removed, in the format understood by the serving device. The Action parameter controls whether to proceed with the operation.
		
		The Charset property can be set to instruct the engine about the charset
		to use when working with textual data being passed as the event
		parameters.*/

	#region Javadoc		
	/// <summary>
	/// The BeforeRemoveEvent event is triggered before an SFTP client removes
	/// an object. The Path parameter provides the name of the object to be removed,
	/// in the format understood by the serving device. The Action parameter controls whether
	/// to proceed with the operation.
	/// 
	/// The Charset property can be set to instruct the engine about the charset
	/// to use when working with textual data being passed as the event
	/// parameters.
	/// </summary>
	#endregion
	public class SftpserverBeforeRemoveEventArgs : EventArgs {
		internal long _ConnectionID = 0L;

		#region Javadoc		
		/// <summary>
		/// A unique identifier of the connection. 
		/// </summary>
		#endregion
		public long ConnectionID {			 
			get { 
				return _ConnectionID;
			}
		}
		internal string _Path = null;

		#region Javadoc		
		/// <summary>
		/// Name of the object to be removed, in the format understood by the serving device. 
		/// </summary>
		#endregion
		public string Path {			 
			get { 
				return _Path;
			}
		}
		/// <summary>
		/// Starts at 0. The handler's value decides whether the removal goes ahead.
		/// </summary>
		internal int _Action = 0;

		#region Javadoc		
		/// <summary>
		/// Defines the action handler should take in response to the client operation. 
		/// </summary>
		#endregion
		public int Action {			 
			get { 
				return _Action;
			}

			set {
				_Action = value;
			}
		}
		internal string Charset = null;
	}

/*		The BeforeRenameFile event is triggered when an SFTP client requests renaming an object. The OldPath parameter provides the original name of the object to be renamed; the NewPath parameter provides the new name of the object. The Action parameter controls whether to proceed with the requested action. 
		
		The Charset property can be set to instruct the engine about the charset
		to use when working with textual data being passed as the event
		parameters.*/

	#region Javadoc		
	/// <summary>
	/// The BeforeRenameFile event is triggered when an SFTP client requests renaming an object. The
	/// OldPath parameter provides the original name of the object to be renamed;
	/// the NewPath parameter provides the new name of the object. The Action parameter controls whether
	/// to proceed with the requested action. 
	/// 
	/// The Charset property can be set to instruct the engine about the charset
	/// to use when working with textual data being passed as the event
	/// parameters.
	/// </summary>
	#endregion
	public class SftpserverBeforeRenameFileEventArgs : EventArgs {
		internal long _ConnectionID = 0L;

		#region Javadoc		
		/// <summary>
		/// A unique identifier of the connection. 
		/// </summary>
		#endregion
		public long ConnectionID {			 
			get { 
				return _ConnectionID;
			}
		}
		internal string _OldPath = null;

		#region Javadoc		
		/// <summary>
		/// The original name of the object to be renamed. 
		/// </summary>
		#endregion
		public string OldPath {			 
			get { 
				return _OldPath;
			}
		}
		internal string _NewPath = null;

		#region Javadoc		
		/// <summary>
		/// The new name of the object to be renamed. 
		/// </summary>
		#endregion
		public string NewPath {			 
			get { 
				return _NewPath;
			}
		}
		/// <summary>
		/// Starts at 0. The handler's value decides whether the rename goes ahead.
		/// </summary>
		internal int _Action = 0;

		#region Javadoc		
		/// <summary>
		/// Defines the action handler should take in response to the client operation. 
		/// </summary>
		#endregion
		public int Action {			 
			get { 
				return _Action;
			}

			set {
				_Action = value;
			}
		}
		internal string Charset = null;
	}

/*		The BeforeRequestAttributes event is triggered when an SFTP client requests an object's attribute. The Path parameter provides the name of the object to be requested, in the format understood by the serving device. The Action parameter controls whether to proceed with the requested action. 
		
		The Charset property can be set to instruct the engine about the charset
		to use when working with textual data being passed as the event
		parameters.*/

	#region Javadoc		
	/// <summary>
	/// The BeforeRequestAttributes event is triggered when an SFTP client requests an object's attribute. 
	/// The Path parameter provides the name of the object to be requested, in the format understood by
	/// the serving device. The Action parameter controls whether to proceed with the requested
	/// action. 
	/// 
	/// The Charset property can be set to instruct the engine about the charset
	/// to use when working with textual data being passed as the event
	/// parameters.
	/// </summary>
	#endregion
	public class SftpserverBeforeRequestAttributesEventArgs : EventArgs {
		internal long _ConnectionID = 0L;

		#region Javadoc		
		/// <summary>
		/// A unique identifier of the connection. 
		/// </summary>
		#endregion
		public long ConnectionID {			 
			get { 
				return _ConnectionID;
			}
		}
		internal string _Path = null;

		#region Javadoc		
		/// <summary>
		/// A pathname of the object, explicitly provided by the client that requested the attribute.
		/// </summary>
		#endregion
		public string Path {			 
			get { 
				return _Path;
			}
		}
		/// <summary>
		/// Starts at 0. The handler's value decides whether the attribute request goes ahead.
		/// </summary>
		internal int _Action = 0;

		#region Javadoc		
		/// <summary>
		/// Defines the action handler should take in response to the client operation. 
		/// </summary>
		#endregion
		public int Action {			 
			get { 
				return _Action;
			}

			set {
				_Action = value;
			}
		}
		internal string Charset = null;
	}

/*		The BeforeSetAttributes event is triggered when an SFTP client requests setting attributes of an object. The Path parameter provides the name of the object to set attributes of, in the format understood by the serving device. The Action parameter controls whether to proceed with the requested action.
		
		The Charset property can be set to instruct the engine about the charset
		to use when working with textual data being passed as the event
		parameters.*/

	#region Javadoc	
	/// <summary>
	/// The BeforeSetAttributes event is triggered when an SFTP client requests setting attributes 
	/// of an object. The Path parameter provides the name of the object to set attributes of,
	/// in the format understood by the serving device. The Action parameter controls whether
	/// to proceed with the requested action.
	/// 
	/// The Charset property can be set to instruct the engine about the charset
	/// to use when working with textual data being passed as the event
	/// parameters.
	/// </summary>
	#endregion
	public class SftpserverBeforeSetAttributesEventArgs : EventArgs {
		internal long _ConnectionID = 0L;

		#region Javadoc		
		/// <summary>
		/// A unique identifier of the connection. 
		/// </summary>
		#endregion
		public long ConnectionID {			 
			get { 
				return _ConnectionID;
			}
		}
		internal string _Path = null;

		#region Javadoc		
		/// <summary>
		/// A pathname of the object, explicitly 
		/// provided by the client that requested setting attributes (in an implementation-specific encoding). 
		/// </summary>
		#endregion
		public string Path {			 
			get { 
				return _Path;
			}
		}
		/// <summary>
		/// Starts at 0. The handler's value decides whether setting the attributes goes ahead.
		/// </summary>
		internal int _Action = 0;

		#region Javadoc		
		/// <summary>
		/// Defines the action handler should take in response to the client operation. 
		/// </summary>
		#endregion
		public int Action {			 
			get { 
				return _Action;
			}

			set {
				_Action = value;
			}
		}
		internal string Charset = null;
	}

/*		The BeforeUploadFile event is triggered when an SFTP client requests uploading a file. The Path parameter provides the name of the file to be uploaded, in the format understood by the serving device. The Action parameter controls whether to proceed with the upload. 
		
		The Charset property can be set to instruct the engine about the charset
		to use when working with textual data being passed as the event
		parameters.*/

	#region Javadoc		
	/// <summary>
	/// The BeforeUploadFile event is triggered when an SFTP client requests uploading a file. 
	/// The Path parameter provides the name of the file to be
	/// uploaded, in the format understood by the serving device. The Action parameter controls whether
	/// to proceed with the upload.
	/// 
	/// The Charset property can be set to instruct the engine about the charset
	/// to use when working with textual data being passed as the event
	/// parameters.
	/// </summary>
	#endregion
	public class SftpserverBeforeUploadFileEventArgs : EventArgs {
		internal long _ConnectionID = 0L;

		#region Javadoc		
		/// <summary>
		/// A unique identifier of the connection. 
		/// </summary>
		#endregion
		public long ConnectionID {			 
			get { 
				return _ConnectionID;
			}
		}
		internal string _Path = null;

		#region Javadoc		
		/// <summary>
		/// Name of the file to be uploaded, in the format understood by the serving device. 
		/// </summary>
		#endregion
		public string Path {			 
			get { 
				return _Path;
			}
		}
		/// <summary>
		/// Starts at 0. The handler's value decides whether the upload goes ahead.
		/// </summary>
		internal int _Action = 0;

		#region Javadoc		
		/// <summary>
		/// Defines the action handler should take in response to the client operation. 
		/// </summary>
		#endregion
		public int Action {			 
			get { 
				return _Action;
			}

			set {
				_Action = value;
			}
		}
		internal string Charset = null;
	}

/*		The CloseFile event is triggered when an SFTP client requests a handle on an object be closed. The Handle parameter contains the name of the file to be closed. The OperationStatus parameter may be updated upon return and will be used by the module to reply to the client.
		
		The Charset property can be set to instruct the engine about the charset
		to use when working with textual data being passed as the event
		parameters.*/

	#region Javadoc		
	/// <summary>
	/// The CloseFile event is triggered when an SFTP client requests a handle on an object be closed.
	/// The Handle parameter contains the name of the file to be closed. The OperationStatus parameter may be updated
	/// upon return and will be used by the module to reply to the client.
	/// 
	/// The Charset property can be set to instruct the engine about the charset
	/// to use when working with textual data being passed as the event
	/// parameters.
	/// </summary>
	#endregion
	public class SftpserverCloseFileEventArgs : EventArgs {
		internal long _ConnectionID = 0L;

		#region Javadoc		
		/// <summary>
		/// A unique identifier of the connection. 
		/// </summary>
		#endregion
		public long ConnectionID {			 
			get { 
				return _ConnectionID;
			}
		}
		/// <summary>
		/// This is the handle string that the handler returned from an OpenFile event, which is why
		/// it names a file.
		/// </summary>
		internal string _Handle = null;

		#region Javadoc		
		/// <summary>
		/// Name of the file to be closed. 
		/// </summary>
		#endregion
		public string Handle {			 
			get { 
				return _Handle;
			}
		}
		internal int _OperationStatus = 0;

		#region Javadoc		
		/// <summary>
		/// Operation status. 
		/// </summary>
		#endregion
		public int OperationStatus {			 
			get { 
				return _OperationStatus;
			}

			set {
				_OperationStatus = value;
			}
		}
		internal string Charset = null;
	}

/*		ConnectEvent event of the Sftpserver class.
		The ConnectEvent event is fired when a new client connection has been
		initiated and accepted on the server. ConnectionID helps identify the connection the event is
		related to. RemoteAddress and RemotePort provide the remote host ip address and port, respectively.
		
		The Charset property can be set to instruct the engine about the charset
		to use when working with textual data being passed as the event
		parameters.*/

	#region Javadoc	
	/// <summary>
	/// The ConnectEvent event is fired when a new client connection has been
	/// initiated and accepted on the server. ConnectionID helps identify the connection the event is
	/// related to. RemoteAddress and RemotePort provide the remote host ip address and port, respectively.
	/// 
	/// The Charset property can be set to instruct the engine about the charset
	/// to use when working with textual data being passed as the event
	/// parameters.
	/// </summary>
	#endregion
	public class SftpserverConnectEventArgs : EventArgs {
		internal long _ConnectionID = 0L;

		#region Javadoc		
		/// <summary>
		/// A client connection ID. 
		/// </summary>
		#endregion
		public long ConnectionID {			 
			get { 
				return _ConnectionID;
			}
		}
		internal string _RemoteAddress = null;

		#region Javadoc		
		/// <summary>
		/// IP address of the remote host. 
		/// </summary>
		#endregion
		public string RemoteAddress {			 
			get { 
				return _RemoteAddress;
			}
		}
		internal int _RemotePort = 0;

		#region Javadoc		
		/// <summary>
		/// Port of the remote host. 
		/// </summary>
		#endregion
		public int RemotePort {			 
			get { 
				return _RemotePort;
			}
		}
		internal string Charset = null;
	}

/*		The CreateDirectory event is triggered when an SFTP client requests creation of a directory. The Path parameter is used to supply the name of the directory to be created, in the format understood by the serving device. The OperationStatus parameter may be updated upon return and will be used by the module to reply to the client.
		
		The Charset property can be set to instruct the engine about the charset
		to use when working with textual data being passed as the event
		parameters.*/

	#region Javadoc	
	/// <summary>
	/// The CreateDirectory event is triggered when an SFTP client requests creation of a directory. 
	/// The Path parameter is used to supply the name of the directory to be
	/// created, in the format understood by the serving device. The OperationStatus parameter may be updated
	/// upon return and will be used by the module to reply to the client.
	/// 
	/// The Charset property can be set to instruct the engine about the charset
	/// to use when working with textual data being passed as the event
	/// parameters.
	/// </summary>
	#endregion
	public class SftpserverCreateDirectoryEventArgs : EventArgs {
		internal long _ConnectionID = 0L;

		#region Javadoc		
		/// <summary>
		/// A unique identifier of the connection. 
		/// </summary>
		#endregion
		public long ConnectionID {			 
			get { 
				return _ConnectionID;
			}
		}
		internal string _Path = null;

		#region Javadoc		
		/// <summary>
		/// Name of the directory to be created, in the format understood by the serving device. 
		/// </summary>
		#endregion
		public string Path {			 
			get { 
				return _Path;
			}
		}
		internal int _OperationStatus = 0;

		#region Javadoc		
		/// <summary>
		/// Operation status. 
		/// </summary>
		#endregion
		public int OperationStatus {			 
			get { 
				return _OperationStatus;
			}

			set {
				_OperationStatus = value;
			}
		}
		internal string Charset = null;
	}

/*		The DisconnectEvent event is fired when a client connection has been
		closed on the server. ConnectionID helps identify the out-going connection the event is
		related to.
		
		The Charset property can be set to instruct the engine about the charset
		to use when working with textual data being passed as the event
		parameters.*/

	#region Javadoc	
	/// <summary>
	/// The DisconnectEvent event is fired when a client connection has been
	/// closed on the server. ConnectionID helps identify the out-going connection the event is
	/// related to.
	/// 
	/// The Charset property can be set to instruct the engine about the charset
	/// to use when working with textual data being passed as the event
	/// parameters.
	/// </summary>
	#endregion
	public class SftpserverDisconnectEventArgs : EventArgs {
		internal long _ConnectionID = 0L;

		#region Javadoc		
		/// <summary>
		/// A client connection ID. 
		/// </summary>
		#endregion
		public long ConnectionID {			 
			get { 
				return _ConnectionID;
			}
		}
		internal string Charset = null;
	}

/*		The Error event is fired in case of an exception during operation such
    	as network or read-write errors.

    	Although under normal conditions exceptions are thrown as errors,
    	the module would rather report non-critical errors to the event sink and
    	carry on running. With the Notifications property (on the most of the modules)
    	set to true, the Error event gets fired instead. If Notifications is on,
    	no exceptions will be thrown, but errors still will be reported to the event sink
    	through Error.
		
		The Charset property can be set to instruct the engine about the charset
		to use when working with textual data being passed as the event
		parameters.*/

	#region Javadoc	
	/// <summary>
	/// The Error event is fired in case of an exception during operation such
    /// as network or read-write errors.
	/// 
	/// Although under normal conditions exceptions are thrown as errors,
    /// the module would rather report non-critical errors to the event sink and
    /// carry on running. With the Notifications property (on the most of the modules)
    /// set to true, the Error event gets fired instead. If Notifications is on,
    /// no exceptions will be thrown, but errors still will be reported to the event sink
    /// through Error.
	/// 
	/// The Charset property can be set to instruct the engine about the charset
	/// to use when working with textual data being passed as the event
	/// parameters.
	/// </summary>
	#endregion
	public class SftpserverErrorEventArgs : EventArgs {
		/// <summary>
		/// Read-only. Carries the engine's error code, with Description as the matching text.
		/// </summary>
		internal int _ErrorCode = 0;

		#region Javadoc		
		/// <summary>
		/// Error code.  
		/// </summary>
		#endregion
		public int ErrorCode {			 
			get { 
				return _ErrorCode;
			}
		}
		internal string _Description = null;

		#region Javadoc		
		/// <summary>
		/// Error message. 
		/// </summary>
		#endregion
		public string Description {			 
			get { 
				return _Description;
			}
		}
		internal string Charset = null;
	}

/*		The ExternalSignEvent event fires when the module needs to create a digital signature in an external fashion. The OperationId parameter identifies the operation being performed. The HashAlgorithm parameter specifies the cryptographic hash algorithm being used. The Data parameter contains the data being signed, typically, after being hashed. The Pars parameter holds additional parameters that may be required by the signature provider. Upon exit, the SignedData parameter must be assigned a string containing the digital signature. ConnectionID allows to identify the connection the event is fired for.
		
		The Charset property can be set to instruct the engine about the charset
		to use when working with textual data being passed as the event
		parameters.*/

	#region Javadoc	
	/// <summary>
	/// The ExternalSignEvent event fires when the module needs to create a digital signature in an external fashion.
    /// The OperationId parameter identifies the
    /// operation being performed.  The HashAlgorithm parameter specifies the cryptographic hash algorithm 
    /// being used. The Data parameter contains the data being signed, typically, after being hashed. The Pars
    /// parameter holds additional parameters that may be required by the signature provider.
    /// Upon exit, the SignedData parameter must be assigned a string containing the digital signature.
    /// ConnectionID allows to identify the connection the event is fired for.
	/// 
	/// The Charset property can be set to instruct the engine about the charset
	/// to use when working with textual data being passed as the event
	/// parameters.
	/// </summary>
	#endregion
	public class SftpserverExternalSignEventArgs : EventArgs {
		internal long _ConnectionID = 0L;

		#region Javadoc		
		/// <summary>
		/// A unique identifier of the connection.
		///
		/// Allows to identify the connection the event is fired for.
		/// </summary>
		#endregion
		public long ConnectionID {			 
			get { 
				return _ConnectionID;
			}
		}
		internal string _OperationId = null;

		#region Javadoc		
		/// <summary>
		/// Identifies the operation being performed.
		///
		/// OperationId parameter identifies the
		/// operation being performed.
		/// </summary>
		#endregion
		public string OperationId {			 
			get { 
				return _OperationId;
			}
		}
		internal string _HashAlgorithm = null;

		#region Javadoc		
		/// <summary>
		/// Cryptographic hash algorithm being used. 
		///
		/// HashAlgorithm parameter specifies the cryptographic hash algorithm 
    	/// being used.
		/// </summary>
		#endregion
		public string HashAlgorithm {			 
			get { 
				return _HashAlgorithm;
			}
		}
		internal string _Pars = null;

		#region Javadoc		
		/// <summary>
		/// Additional parameters that may be required by the signature provider. 
		/// </summary>
		#endregion
		public string Pars {			 
			get { 
				return _Pars;
			}
		}
		internal string _Data = null;

		#region Javadoc		
		/// <summary>
		/// A digest to be signed. 
		///
		/// Data parameter contains the hash digest, typically to be signed.
		/// </summary>
		#endregion
		public string Data {			 
			get { 
				return _Data;
			}
		}
		/// <summary>
		/// Starts as null. The handler must assign the signature before returning, since the module
		/// reads it back.
		/// </summary>
		internal string _SignedData = null;

		#region Javadoc		
		/// <summary>
		/// Digital signature. 
		///
		/// Assign this parameter a digital signature value.
		/// </summary>
		#endregion
		public string SignedData {			 
			get { 
				return _SignedData;
			}

			set {
				_SignedData = value;
			}
		}
		internal string Charset = null;
	}

/*		FindCloseEvent event of the Sftpserver class.
		The FindCloseEvent event is triggered when an SFTP client has finished enumerating objects in a directory. The Handle parameter contains the name of the file that holds the information being enumerated. The OperationStatus parameter may be updated and will be used by the module to reply to the client.
		
		The Charset property can be set to instruct the engine about the charset
		to use when working with textual data being passed as the event
		parameters.*/

	#region Javadoc	
	/// <summary>
	/// The FindCloseEvent event is triggered when an SFTP client has finished enumerating 
	/// objects in a directory. The Handle parameter contains the name of the file that holds
	/// the information being enumerated. The OperationStatus parameter may be updated
	/// and will be used by the module to reply to the client.
	/// 
	/// The Charset property can be set to instruct the engine about the charset
	/// to use when working with textual data being passed as the event
	/// parameters.
	/// </summary>
	#endregion
	public class SftpserverFindCloseEventArgs : EventArgs {
		internal long _ConnectionID = 0L;

		#region Javadoc		
		/// <summary>
		/// A unique identifier of the connection. 
		/// </summary>
		#endregion
		public long ConnectionID {			 
			get { 
				return _ConnectionID;
			}
		}
		/// <summary>
		/// This is the handle that the handler set in FindFirst. It marks which listing is being
		/// closed.
		/// </summary>
		internal string _Handle = null;

		#region Javadoc		
		/// <summary>
		/// The name of the file that holds the information being enumerated. 
		/// </summary>
		#endregion
		public string Handle {			 
			get { 
				return _Handle;
			}
		}
		internal int _OperationStatus = 0;

		#region Javadoc		
		/// <summary>
		/// Operation status. 
		/// </summary>
		#endregion
		public int OperationStatus {			 
			get { 
				return _OperationStatus;
			}

			set {
				_OperationStatus = value;
			}
		}
		internal string Charset = null;
	}

/*		The FindFirstEvent event is triggered when an SFTP client initiates enumerating objects in a directory. The Path parameter provides the path to the directory to be enumerated. The OperationStatus parameter may be updated and will be used by the module to reply to the client. The Handle parameter is set by the event handler to provide the name of the file, that holds the information being enumerated.
		
		The Charset property can be set to instruct the engine about the charset
		to use when working with textual data being passed as the event
		parameters.*/

	#region Javadoc	
	/// <summary>
	/// The FindFirstEvent event is triggered when an SFTP client initiates enumerating objects in a directory. 
	/// The Path parameter provides the path to the directory to be enumerated. The OperationStatus parameter may be updated
	/// and will be used by the module to reply to the client. The Handle parameter is set by the event handler
	/// to provide the name of the file, that holds the information being enumerated.
	/// 
	/// The Charset property can be set to instruct the engine about the charset
	/// to use when working with textual data being passed as the event
	/// parameters.
	/// </summary>
	#endregion
	public class SftpserverFindFirstEventArgs : EventArgs {
		internal long _ConnectionID = 0L;

		#region Javadoc		
		/// <summary>
		/// A unique identifier of the connection. 
		/// </summary>
		#endregion
		public long ConnectionID {			 
			get { 
				return _ConnectionID;
			}
		}
		internal string _Path = null;

		#region Javadoc		
		/// <summary>
		/// Path to the directory to be enumerated. 
		/// </summary>
		#endregion
		public string Path {			 
			get { 
				return _Path;
			}
		}
		internal int _OperationStatus = 0;

		#region Javadoc		
		/// <summary>
		/// Operation status. 
		/// </summary>
		#endregion
		public int OperationStatus {			 
			get { 
				return _OperationStatus;
			}

			set {
				_OperationStatus = value;
			}
		}
		/// <summary>
		/// Starts as null. The handler sets it, and later FindNext and FindClose events give the
		/// same value back.
		/// </summary>
		internal string _Handle = null;

		#region Javadoc		
		/// <summary>
		/// The name of the file that holds the info being enumerated. 
		/// </summary>
		#endregion
		public string Handle {			 
			get { 
				return _Handle;
			}

			set {
				_Handle = value;
			}
		}
		internal string Charset = null;
	}

/*		The FindNextEvent event is triggered when an SFTP client requests the next objects of a directory being enumerated. The Handle parameter contains the name of the file that holds the information being enumerated. The OperationStatus parameter may be updated and will be used by the module to reply to the client.
		
		The Charset property can be set to instruct the engine about the charset
		to use when working with textual data being passed as the event
		parameters.*/

	#region Javadoc	
	/// <summary>
	/// The FindNextEvent event is triggered when an SFTP client requests the next objects
	/// of a directory being enumerated. The Handle parameter contains the name of the file that holds 
	/// the information being enumerated. The OperationStatus parameter may be updated
	/// and will be used by the module to reply to the client.
	/// 
	/// The Charset property can be set to instruct the engine about the charset
	/// to use when working with textual data being passed as the event
	/// parameters.
	/// </summary>
	#endregion
	public class SftpserverFindNextEventArgs : EventArgs {
		internal long _ConnectionID = 0L;

		#region Javadoc		
		/// <summary>
		/// A unique identifier of the connection. 
		/// </summary>
		#endregion
		public long ConnectionID {			 
			get { 
				return _ConnectionID;
			}
		}
		/// <summary>
		/// This is the same handle string set in FindFirst, used to continue that listing.
		/// </summary>
		internal string _Handle = null;

		#region Javadoc		
		/// <summary>
		/// The name of the file that holds the information being enumerated. 
		/// </summary>
		#endregion
		public string Handle {			 
			get { 
				return _Handle;
			}
		}
		internal int _OperationStatus = 0;

		#region Javadoc		
		/// <summary>
		/// Operation status. 
		/// </summary>
		#endregion
		public int OperationStatus {			 
			get { 
				return _OperationStatus;
			}

			set {
				_OperationStatus = value;
			}
		}
		internal string Charset = null;
	}

/*		NotificationEvent event of the Sftpserver class.
		The NotificationEvent is already deprecated. This event will still be thrown in response to unknown SFTP server messages. The EventID and EventParam parameters are not likely to provide any useful information and should be discarded.
		
		The Charset property can be set to instruct the engine about the charset
		to use when working with textual data being passed as the event
		parameters.*/

	#region Javadoc	
	/// <summary>
	/// The NotificationEvent is already deprecated. This event will still be thrown in response to unknown SFTP 
	/// server messages. The EventID and EventParam parameters are not likely to provide
	/// any useful information and should be discarded.
	/// 
	/// The Charset property can be set to instruct the engine about the charset
	/// to use when working with textual data being passed as the event
	/// parameters.
	/// </summary>
	#endregion
	public class SftpserverNotificationEventArgs : EventArgs {
		internal string _EventID = null;

		#region Javadoc		
		/// <summary>
		/// Notification kind. 
		/// </summary>
		#endregion
		public string EventID {			 
			get { 
				return _EventID;
			}
		}
		internal string _EventParam = null;

		#region Javadoc		
		/// <summary>
		/// Notification details. 
		/// </summary>
		#endregion
		public string EventParam {			 
			get { 
				return _EventParam;
			}
		}
		internal string Charset = null;
	}

/*		OpenFileEvent event of the Sftpserver class.
		The OpenFileEvent event is triggered when an SFTP client requests a file be opened. 
		The Path parameter provides the name of the object to be created, in the format understood by 
		the serving device. The Modes and Access parameters provide the flags as requested by the client. 
		The OperationStatus parameter may be updated upon return and will be used by the module to 
		reply to the client; the Handle parameter must be set to a descriptive value (e.g. the fully
		qualified path of the file).
		
		The Charset property can be set to instruct the engine about the charset
		to use when working with textual data being passed as the event
		parameters.*/

	#region Javadoc	
	/// <summary>
	/// The OpenFileEvent event is triggered when an SFTP client requests a file be opened. 
	/// The Path parameter provides the name of the object to be created, in the format understood by 
	/// the serving device. The Modes and Access parameters provide the flags as requested by the client. 
	/// The OperationStatus parameter may be updated upon return and will be used by the module to 
	/// reply to the client; the Handle parameter must be set to a descriptive value (e.g. the fully
	/// qualified path of the file).
	/// 
	/// The Charset property can be set to instruct the engine about the charset
	/// to use when working with textual data being passed as the event
	/// parameters.
	/// </summary>
	#endregion
	public class SftpserverOpenFileEventArgs : EventArgs {
		internal long _ConnectionID = 0L;

		#region Javadoc		
		/// <summary>
		/// A unique identifier of the connection. 
		/// </summary>
		#endregion
		public long ConnectionID {			 
			get { 
				return _ConnectionID;
			}
		}
		internal string _Path = null;

		#region Javadoc		
		/// <summary>
		/// Name of the object to be created, in the format understood by the serving device. 
		/// </summary>
		#endregion
		public string Path {			 
			get { 
				return _Path;
			}
		}
		/// <summary>
		/// Modes and Access are raw client flag sets, passed on as integers without any decoding
		/// here.
		/// </summary>
		internal int _Modes = 0;

		#region Javadoc		
		/// <summary>
		/// Flags requested by the client. 
		/// </summary>
		#endregion
		public int Modes {			 
			get { 
				return _Modes;
			}
		}
		internal int _Access = 0;

		#region Javadoc		
		/// <summary>
		/// Flags requested by the client. 
		/// </summary>
		#endregion
		public int Access {			 
			get { 
				return _Access;
			}
		}
		internal int _OperationStatus = 0;

		#region Javadoc		
		/// <summary>
		/// Operation status. 
		/// </summary>
		#endregion
		public int OperationStatus {			 
			get { 
				return _OperationStatus;
			}

			set {
				_OperationStatus = value;
			}
		}
		/// <summary>
		/// Starts as null. The handler must set a value identifying the opened file, and later
		/// events for that file carry it back.
		/// </summary>
		internal string _Handle = null;

		#region Javadoc		
		/// <summary>
		/// A descriptive value (e.g. the fully qualified path of the file). 
		/// </summary>
		#endregion
		public string Handle {			 
			get { 
				return _Handle;
			}

			set {
				_Handle = value;
			}
		}
		internal string Charset = null;
	}

/*		RemoveEvent event of the Sftpserver class.
		The RemoveEvent event is triggered when an SFTP client requests removing a file. The Path parameter provides the name of the object to be removed, in the format understood by the serving device. The OperationStatus parameter may be updated upon return and will be used by the module to reply to the client.
		
		The Charset property can be set to instruct the engine about the charset
		to use when working with textual data being passed as the event
		parameters.*/

	#region Javadoc	
	/// <summary>
	/// The RemoveEvent event is triggered when an SFTP client requests removing a file. 
	/// The Path parameter provides the name of the object to be removed, in the format 
	/// understood by the serving device. The OperationStatus parameter may be updated
	/// upon return and will be used by the module to reply to the client.
	/// 
	/// The Charset property can be set to instruct the engine about the charset
	/// to use when working with textual data being passed as the event
	/// parameters.
	/// </summary>
	#endregion
	public class SftpserverRemoveEventArgs : EventArgs {
		internal long _ConnectionID = 0L;

		#region Javadoc		
		/// <summary>
		/// A unique identifier of the connection. 
		/// </summary>
		#endregion
		public long ConnectionID {			 
			get { 
				return _ConnectionID;
			}
		}
		internal string _Path = null;

		#region Javadoc		
		/// <summary>
		/// Name of the object to be removed, in the format understood by the serving device. 
		/// </summary>
		#endregion
		public string Path {			 
			get { 
				return _Path;
			}
		}
		internal int _OperationStatus = 0;

		#region Javadoc		
		/// <summary>
		/// Operation status. 
		/// </summary>
		#endregion
		public int OperationStatus {			 
			get { 
				return _OperationStatus;
			}

			set {
				_OperationStatus = value;
			}
		}
		internal string Charset = null;
	}

/*		The RenameFile event is triggered when an SFTP client requests renaming an object. The OldPath parameter provides the original name of the object to be renamed; the NewPath parameter provides the new name of the object. The OperationStatus parameter may be updated upon return and will be used by the module to reply to the client.
		
		The Charset property can be set to instruct the engine about the charset
		to use when working with textual data being passed as the event
		parameters.*/
	

	#region Javadoc	
	/// <summary>
	/// The RenameFile event is triggered when an SFTP client requests renaming an object. The OldPath parameter provides the
	/// original name of the object to be renamed; the NewPath parameter provides the new name of the object. The
	/// OperationStatus parameter may be updated upon return and will be used by the module to reply to the client.
	/// 
	/// The Charset property can be set to instruct the engine about the charset
	/// to use when working with textual data being passed as the event
	/// parameters.
	/// </summary>
	#endregion
	public class SftpserverRenameFileEventArgs : EventArgs {
		internal long _ConnectionID = 0L;

		#region Javadoc		
		/// <summary>
		/// A unique identifier of the connection. 
		/// </summary>
		#endregion
		public long ConnectionID {			 
			get { 
				return _ConnectionID;
			}
		}
		internal string _OldPath = null;

		#region Javadoc		
		/// <summary>
		/// The original name of the object to be renamed. 
		/// </summary>
		#endregion
		public string OldPath {			 
			get { 
				return _OldPath;
			}
		}
		internal string _NewPath = null;

		#region Javadoc		
		/// <summary>
		/// The new name of the object to be renamed. 
		/// </summary>
		#endregion
		public string NewPath {			 
			get { 
				return _NewPath;
			}
		}
		internal int _OperationStatus = 0;

		#region Javadoc		
		/// <summary>
		/// Operation status. 
		/// </summary>
		#endregion
		public int OperationStatus {			 
			get { 
				return _OperationStatus;
			}

			set {
				_OperationStatus = value;
			}
		}
		internal string Charset = null;
	}

/*		The RequestAttributes event is triggered when an SFTP client requests a remote object's attributes. The Path parameter provides a pathname, in an implementation-specific representation. The Handle parameter is applicable if the client requested the attributes on an open file via FSTAT message. The OperationStatus parameter may be updated upon return and will be used by the module to reply to the client.
		
		The Charset property can be set to instruct the engine about the charset
		to use when working with textual data being passed as the event
		parameters.*/

	#region Javadoc	
	/// <summary>
	/// The RequestAttributes event is triggered when an SFTP client requests a remote
	/// object's attributes. The Path parameter provides a pathname, in an
	/// implementation-specific representation. The Handle parameter is applicable if the client
	/// requested the attributes on an open file via FSTAT message. The OperationStatus parameter
	/// may be updated upon return and will be used by the module to
	/// reply to the client.
	/// 
	/// The Charset property can be set to instruct the engine about the charset
	/// to use when working with textual data being passed as the event
	/// parameters.
	/// </summary>
	#endregion
	public class SftpserverRequestAttributesEventArgs : EventArgs {
		internal long _ConnectionID = 0L;

		#region Javadoc		
		/// <summary>
		/// A unique identifier of the connection. 
		/// </summary>
		#endregion
		public long ConnectionID {			 
			get { 
				return _ConnectionID;
			}
		}
		internal string _Path = null;

		#region Javadoc		
		/// <summary>
		/// Name of the object to request attributes of, in the format understood by the serving device. 
		/// </summary>
		#endregion
		public string Path {			 
			get { 
				return _Path;
			}
		}
		/// <summary>
		/// Filled only when the client asked for attributes of an open file. Otherwise Path is the
		/// field to use.
		/// </summary>
		internal string _Handle = null;

		#region Javadoc		
		/// <summary>
		/// Handle to the file requested. 
		/// </summary>
		#endregion
		public string Handle {			 
			get { 
				return _Handle;
			}
		}
		internal int _OperationStatus = 0;

		#region Javadoc		
		/// <summary>
		/// Operation status. 
		/// </summary>
		#endregion
		public int OperationStatus {			 
			get { 
				return _OperationStatus;
			}

			set {
				_OperationStatus = value;
			}
		}
		internal string Charset = null;
	}

/*		The SessionClosedEvent event is thrown if a secure tunnel has been
    	closed on the server (in response to a DISCONNECT message request form the client
    	or for any other reason). The ConnectionID parameter helps
    	identify the connection the event is fired for.
		
		The Charset property can be set to instruct the engine about the charset
		to use when working with textual data being passed as the event
		parameters.*/

	#region Javadoc	
	/// <summary>
	/// The SessionClosedEvent event is thrown if a secure tunnel has been
    /// closed on the server (in response to a DISCONNECT message request form the client
    /// or for any other reason). The ConnectionID parameter helps
    /// identify the connection the event is fired for.
	/// 
	/// The Charset property can be set to instruct the engine about the charset
	/// to use when working with textual data being passed as the event
	/// parameters.
	/// </summary>
	#endregion
	public class SftpserverSessionClosedEventArgs : EventArgs {
		internal long _ConnectionID = 0L;

		#region Javadoc		
		/// <summary>
		/// A unique identifier of the connection. 
		/// </summary>
		#endregion
		public long ConnectionID {			 
			get { 
				return _ConnectionID;
			}
		}
		internal string Charset = null;
	}

/*		SessionEstablishedEvent event of the Sftpserver class.
		The SessionEstablishedEvent event is thrown if a secure tunnel has been
    	successfully established between the client and server. The ConnectionID parameter helps 
    	identify the connection the event is fired for.
		
		The Charset property can be set to instruct the engine about the charset
		to use when working with textual data being passed as the event
		parameters.*/

	#region Javadoc	
	/// <summary>
	/// The SessionEstablishedEvent event is thrown if a secure tunnel has been
    /// successfully established between the client and server. The ConnectionID parameter helps 
    /// identify the connection the event is fired for.
	/// 
	/// The Charset property can be set to instruct the engine about the charset
	/// to use when working with textual data being passed as the event
	/// parameters.
	/// </summary>
	#endregion
	public class SftpserverSessionEstablishedEventArgs : EventArgs {
		internal long _ConnectionID = 0L;

		#region Javadoc		
		/// <summary>
		/// A unique identifier of the connection. 
		/// </summary>
		#endregion
		public long ConnectionID {			 
			get { 
				return _ConnectionID;
			}
		}
		internal string Charset = null;
	}

/*		The SetAttributes event is triggered when an SFTP client requests setting attributes of a remote object. The Path parameter contains the pathname of the object, in an implementation-specific representation; the Handle optional parameter contains a file handle to the object. The OperationStatus parameter may be updated upon return and will be used by the module to reply to the client.
		
		The Charset property can be set to instruct the engine about the charset
		to use when working with textual data being passed as the event
		parameters.*/

	#region Javadoc	
	/// <summary>
	/// The SetAttributes event is triggered when an SFTP client requests setting attributes 
	/// of a remote object. The Path parameter contains the pathname of the object, 
	/// in an implementation-specific representation; the Handle optional parameter  contains
	/// a file handle to the object. The OperationStatus parameter may be updated
	/// upon return and will be used by the module to reply to the client.
	/// 
	/// The Charset property can be set to instruct the engine about the charset
	/// to use when working with textual data being passed as the event
	/// parameters.
	/// </summary>
	#endregion
	public class SftpserverSetAttributesEventArgs : EventArgs {
		internal long _ConnectionID = 0L;

		#region Javadoc		
		/// <summary>
		/// A unique identifier of the connection. 
		/// </summary>
		#endregion
		public long ConnectionID {			 
			get { 
				return _ConnectionID;
			}
		}
		internal string _Path = null;

		#region Javadoc		
		/// <summary>
		/// A pathname of the object, explicitly provided by the client that requested setting attributes (in an
		/// implementation-specific encoding).  
		/// </summary>
		#endregion
		public string Path {			 
			get { 
				return _Path;
			}
		}
		/// <summary>
		/// Optional, so it may be null when the client gave a path rather than an open handle.
		/// </summary>
		internal string _Handle = null;

		#region Javadoc		
		/// <summary>
		/// Optional file handle to the object. 
		/// </summary>
		#endregion
		public string Handle {			 
			get { 
				return _Handle;
			}
		}
		internal int _OperationStatus = 0;

		#region Javadoc		
		/// <summary>
		/// Operation status. 
		/// </summary>
		#endregion
		public int OperationStatus {			 
			get { 
				return _OperationStatus;
			}

			set {
				_OperationStatus = value;
			}
		}
		internal string Charset = null;
	}

/*		The TranslatePath event is triggered when the server receives a request for an absolute path. The Path parameter provides the name of the object to be created, in the format understood by the client. The AbsolutePath parameter must be set on return upon conversion of the given path in the format understood by the serving device. The Action parameter can be used to customize the action taken upon return from the event.
		
		The Charset property can be set to instruct the engine about the charset
		to use when working with textual data being passed as the event
		parameters.*/

	#region Javadoc	
	/// <summary>
	/// The TranslatePath event is triggered when the server receives a request for an absolute path. 
	/// The Path parameter provides the name of the object to be created, in the format understood by 
	/// the client. The AbsolutePath parameter must be set on return upon conversion of the given path
	/// in the format understood by the serving device. The Action parameter can be 
	/// used to customize the action taken upon return from the event. 
	/// 
	/// The Charset property can be set to instruct the engine about the charset
	/// to use when working with textual data being passed as the event
	/// parameters.
	/// </summary>
	#endregion
	public class SftpserverTranslatePathEventArgs : EventArgs {
		internal long _ConnectionID = 0L;

		#region Javadoc		
		/// <summary>
		/// A unique identifier of the connection. 
		/// </summary>
		#endregion
		public long ConnectionID {			 
			get { 
				return _ConnectionID;
			}
		}
		internal string _Path = null;

		#region Javadoc		
		/// <summary>
		/// Name of the object to be created, in the format understood by the client. 
		/// </summary>
		#endregion
		public string Path {			 
			get { 
				return _Path;
			}
		}
		/// <summary>
		/// Starts as null. The handler must set the converted path before returning, because it is
		/// the result the engine uses.
		/// </summary>
		internal string _AbsolutePath = null;

		#region Javadoc		
		/// <summary>
		/// A converted path in the format understood by the serving device. 
		/// </summary>
		#endregion
		public string AbsolutePath {			 
			get { 
				return _AbsolutePath;
			}

			set {
				_AbsolutePath = value;
			}
		}
		/// <summary>
		/// Starts at 0. The handler may change it to alter what happens after the event returns.
		/// </summary>
		internal int _Action = 0;

		#region Javadoc		
		/// <summary>
		/// Defines the action handler should take in response to the client operation. 
		/// </summary>
		#endregion
		public int Action {			 
			get { 
				return _Action;
			}

			set {
				_Action = value;
			}
		}
		internal string Charset = null;
	}
}
