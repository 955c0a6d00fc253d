using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using sbx220w;

namespace nsoftware.SecureBlackbox {
	/// <summary>
	/// The SecureBlackboxException class represents a SecureBlackbox exception that is thrown by SecureBlackbox components.
	/// </summary>
	[Serializable]
	public class SecureBlackboxWebdavserverException : SecureBlackboxException {
		public SecureBlackboxWebdavserverException() : base() { }

		public SecureBlackboxWebdavserverException(string msg) : base(msg) { }

		public SecureBlackboxWebdavserverException(string msg, Exception e) : base(msg, e) { }

		/// <summary>
		/// Deserialization constructor required for [Serializable] exceptions; it must keep this
		/// exact signature so the runtime can rebuild the exception.
		/// </summary>
		protected SecureBlackboxWebdavserverException(
			System.Runtime.Serialization.SerializationInfo info,
			System.Runtime.Serialization.StreamingContext context
			) : base (info, context) { }

		/// <summary>
		/// The override adds no fields of its own, so serialized data is exactly what the base
		/// class writes. Any state added to this class later must be written here as well as read
		/// back in the protected constructor.
		/// </summary>
		[System.Security.SecurityCritical]
		override public void GetObjectData(System.Runtime.Serialization.SerializationInfo info, 
			System.Runtime.Serialization.StreamingContext context) {
			base.GetObjectData(info, context);
		}

		/// <summary>
		/// Wraps an internal zi error so callers can catch a component-specific type.
		/// </summary>
		internal SecureBlackboxWebdavserverException(zi ziException) : base (ziException) { }
	}

	internal sealed class WebdavclientExtraValues : LicenseProvider {
		/// <summary>
		/// Returns null when there is no licence context; otherwise it always returns a K instance
		/// and never throws a licence exception of its own, whatever allowExceptions says.
		/// </summary>
		public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
			int ecResult = 0;
			K k = null;
			// With no context there is nowhere to read or store a key, so the provider reports no
			// licence at all.
			if (null == context) {
				return null;
			}
			// At runtime only the key saved in the context is consulted; the lookup through f.S
			// further down is reached when that key is missing or outside runtime.
			if (context.UsageMode == LicenseUsageMode.Runtime) {
				string licenseKey = null;
				try {
					// A security exception from reading the saved key is swallowed, so that case
					// is handled like a missing key and falls through to the lookup below.
					licenseKey = context.GetSavedLicenseKey(type, null);
				} catch (System.Security.SecurityException) {
				}
				if (null != licenseKey) {
					// The key text gets a single zero character appended before it is turned into
					// bytes in the system's default ANSI code page, so K receives a
					// zero-terminated byte string. Changing the encoding or dropping the
					// terminator changes the bytes K sees.
					k = new K(Encoding.Default.GetBytes(licenseKey + "\x0"));
					// The instance must be a Webdavclient; any other type, or null, makes this
					// cast or the next assignment throw before a licence is returned.
					Webdavclient ctl = (Webdavclient)instance;
					// The same key text, without the terminator, is copied onto the control so it
					// can be read back from RuntimeLicense later.
					ctl.RuntimeLicense = licenseKey;
				}
				// A key found in the saved context ends the search here, and nothing is written
				// back to the context.
				if (null != k) {
					return k;
				}
			}
			// This is reached outside runtime, or at runtime when no saved key could be read.
			if (null == k) {
				string key = null;
				try {
					// Any exception from this lookup is swallowed and leaves the key null, so a
					// failed lookup only skips storing a key. ecResult receives a code from the
					// call, but it is never read afterwards.
					key = f.S(704, type, ref ecResult);
				} catch (Exception) {
				}
				// A key is stored in the context only when the lookup produced one, so later
				// runtime reads through GetSavedLicenseKey can find it.
				if (null != key) {
					context.SetSavedLicenseKey(type, key);
				}
			}
			// Every path that gets past the null-context check and finds no saved runtime key ends
			// here, with a K built from null.
			return new K(null);
		}
	}

	/// <summary>
	/// Arguments for intercepting a call. Only Charset can be changed by the handler; OpId, Id and
	/// Obj are filled in by the component.
	/// </summary>
	public class WebdavserverSupercoreInterceptEventArgs : EventArgs {
		internal int _opId;

		/// <summary>
		/// Operation identifier of the superseded call.
		/// </summary>
		public int OpId {
			get { return _opId; }
		}

		/// <summary>
		/// Unlike the other argument classes, here Charset is public and can be written, so a
		/// handler can change how str and char* arguments are decoded.
		/// </summary>
		internal string _charset = null;
		/// <summary>
		/// Controls the character encoding used to interpret str and char* arguments.
		/// </summary>
		public string Charset {
			get { return _charset; }
			set { _charset = value; }
		}

		internal string _id = null;
		/// <summary>
		/// Inspects the operation identifier of the call.
		/// </summary>
		/// <remarks>
		/// This parameter accepts the operation identifier of the
		/// call about to happen. You can inspect it to vary the callback behavior
		/// depending on the operation type.
		/// </remarks>
		public string Id {
			get { return _id; }
		}

		internal Object _obj = null;
		/// <summary>
		/// Provides access to the component instance that invoked the callback.
		/// </summary>
		public Object Obj {
			get { return _obj; }
		}
		public WebdavserverSupercoreInterceptEventArgs() { }
	}
	/// <summary>
	/// Raised before a connection is used. Accept starts as false, so a handler that does not set
	/// it leaves the client unaccepted.
	/// </summary>
	public class WebdavserverAcceptEventArgs : EventArgs {
		/// <summary>
		/// Internal Charset fields in these argument classes are never exposed to handlers; they
		/// start null and are set only by the component.
		/// </summary>
		internal string Charset = null;

		internal string _RemoteAddress = null;
		/// <summary>
		/// Contains the address of the client that connected.
		/// </summary>
		public string RemoteAddress {
			get { return _RemoteAddress; }
		}

		internal int _RemotePort = 0;
		/// <summary>
		/// Contains the port number of the client that connected.
		/// </summary>
		public int RemotePort {
			get { return _RemotePort; }
		}

		internal bool _Accept = false;
		/// <summary>
		/// Indicates whether this client should be accepted or not.
		/// </summary>
		/// <remarks>
		/// The <b>Accept</b> indicates whether this client should be accepted or not.
		/// This is the only parameter that should be studied and set.
		/// </remarks>
		public bool Accept {
			get { return _Accept; }
			set { _Accept = value; }
		}
		public WebdavserverAcceptEventArgs() { }
	}
	/// <summary>
	/// Raised after a browse request; OperationStatus starts at 0 and is the only value the handler
	/// can change.
	/// </summary>
	public class WebdavserverAfterBrowseEventArgs : EventArgs {
		internal string Charset = null;

		internal long _ConnectionID = 0;
		/// <summary>
		/// Identifies the client who issued the request.
		/// </summary>
		public long ConnectionID {
			get { return _ConnectionID; }
		}

		internal string _Path = null;
		/// <summary>
		/// Specifies the name of the file or directory that is being browsed.
		/// </summary>
		public string Path {
			get { return _Path; }
		}

		/// <summary>
		/// OperationStatus in the After and operation events starts at 0, and a handler that leaves
		/// it alone keeps that value.
		/// </summary>
		internal int _OperationStatus = 0;
		/// <summary>
		/// Describes the status of this call.
		/// </summary>
		public int OperationStatus {
			get { return _OperationStatus; }
			set { _OperationStatus = value; }
		}
		public WebdavserverAfterBrowseEventArgs() { }
	}
	/// <summary>
	/// Copy reuses the rename wording in its path comments: OldPath is the source and NewPath the
	/// destination.
	/// </summary>
	public class WebdavserverAfterCopyObjectEventArgs : EventArgs {
		internal string Charset = null;

		internal long _ConnectionID = 0;
		/// <summary>
		/// Identifies the client who issued the request.
		/// </summary>
		public long ConnectionID {
			get { return _ConnectionID; }
		}

		internal string _OldPath = null;
		/// <summary>
		/// Specifies the old name of the object that is being renamed.
		/// </summary>
		public string OldPath {
			get { return _OldPath; }
		}

		internal string _NewPath = null;
		/// <summary>
		/// Specifies the new name of the object that is being renamed.
		/// </summary>
		public string NewPath {
			get { return _NewPath; }
		}

		internal int _OperationStatus = 0;
		/// <summary>
		/// Describes the status of this call.
		/// </summary>
		public int OperationStatus {
			get { return _OperationStatus; }
			set { _OperationStatus = value; }
		}
		public WebdavserverAfterCopyObjectEventArgs() { }
	}
	public class WebdavserverAfterCreateCalendarEventArgs : EventArgs {
		internal string Charset = null;

		internal long _ConnectionID = 0;
		/// <summary>
		/// Identifies the client who issued the request.
		/// </summary>
		public long ConnectionID {
			get { return _ConnectionID; }
		}

		internal string _Path = null;
		/// <summary>
		/// Specifies the name of the collection to create.
		/// </summary>
		public string Path {
			get { return _Path; }
		}

		internal int _OperationStatus = 0;
		/// <summary>
		/// Describes the status of this call.
		/// </summary>
		public int OperationStatus {
			get { return _OperationStatus; }
			set { _OperationStatus = value; }
		}
		public WebdavserverAfterCreateCalendarEventArgs() { }
	}
	public class WebdavserverAfterCreateCollectionEventArgs : EventArgs {
		internal string Charset = null;

		internal long _ConnectionID = 0;
		/// <summary>
		/// Identifies the client who issued the request.
		/// </summary>
		public long ConnectionID {
			get { return _ConnectionID; }
		}

		internal string _Path = null;
		/// <summary>
		/// Specifies the name of the collection to create.
		/// </summary>
		public string Path {
			get { return _Path; }
		}

		internal int _OperationStatus = 0;
		/// <summary>
		/// Describes the status of this call.
		/// </summary>
		public int OperationStatus {
			get { return _OperationStatus; }
			set { _OperationStatus = value; }
		}
		public WebdavserverAfterCreateCollectionEventArgs() { }
	}
	public class WebdavserverAfterCustomRequestEventArgs : EventArgs {
		internal string Charset = null;

		internal long _ConnectionID = 0;
		/// <summary>
		/// Identifies the client who issued the request.
		/// </summary>
		public long ConnectionID {
			get { return _ConnectionID; }
		}

		internal string _RequestMethod = null;
		/// <summary>
		/// Returns the original request method name, as issued by the client.
		/// </summary>
		public string RequestMethod {
			get { return _RequestMethod; }
		}

		internal string _Path = null;
		/// <summary>
		/// Specifies the client-requested file or directory.
		/// </summary>
		public string Path {
			get { return _Path; }
		}

		internal int _OperationStatus = 0;
		/// <summary>
		/// Describes the status of this call.
		/// </summary>
		public int OperationStatus {
			get { return _OperationStatus; }
			set { _OperationStatus = value; }
		}
		public WebdavserverAfterCustomRequestEventArgs() { }
	}
	public class WebdavserverAfterLockObjectEventArgs : EventArgs {
		internal string Charset = null;

		internal long _ConnectionID = 0;
		/// <summary>
		/// Identifies the client who issued the request.
		/// </summary>
		public long ConnectionID {
			get { return _ConnectionID; }
		}

		internal string _Path = null;
		/// <summary>
		/// Specifies the object that is being locked.
		/// </summary>
		public string Path {
			get { return _Path; }
		}

		internal int _OperationStatus = 0;
		/// <summary>
		/// Describes the status of this call.
		/// </summary>
		public int OperationStatus {
			get { return _OperationStatus; }
			set { _OperationStatus = value; }
		}
		public WebdavserverAfterLockObjectEventArgs() { }
	}
	public class WebdavserverAfterRefreshLockEventArgs : EventArgs {
		internal string Charset = null;

		internal long _ConnectionID = 0;
		/// <summary>
		/// Identifies the client who issued the request.
		/// </summary>
		public long ConnectionID {
			get { return _ConnectionID; }
		}

		internal string _Path = null;
		/// <summary>
		/// Specifies the name of the locked object.
		/// </summary>
		public string Path {
			get { return _Path; }
		}

		internal int _OperationStatus = 0;
		/// <summary>
		/// Describes the status of this call.
		/// </summary>
		public int OperationStatus {
			get { return _OperationStatus; }
			set { _OperationStatus = value; }
		}
		public WebdavserverAfterRefreshLockEventArgs() { }
	}
	public class WebdavserverAfterRemoveObjectEventArgs : EventArgs {
		internal string Charset = null;

		internal long _ConnectionID = 0;
		/// <summary>
		/// Identifies the client who issued the request.
		/// </summary>
		public long ConnectionID {
			get { return _ConnectionID; }
		}

		internal string _Path = null;
		/// <summary>
		/// Specifies the name of the file or directory to remove.
		/// </summary>
		public string Path {
			get { return _Path; }
		}

		internal int _OperationStatus = 0;
		/// <summary>
		/// Describes the status of this call.
		/// </summary>
		public int OperationStatus {
			get { return _OperationStatus; }
			set { _OperationStatus = value; }
		}
		public WebdavserverAfterRemoveObjectEventArgs() { }
	}
	public class WebdavserverAfterRenameObjectEventArgs : EventArgs {
		internal string Charset = null;

		internal long _ConnectionID = 0;
		/// <summary>
		/// Identifies the client who issued the request.
		/// </summary>
		public long ConnectionID {
			get { return _ConnectionID; }
		}

		internal string _OldPath = null;
		/// <summary>
		/// Specifies the old name of the object that is being renamed.
		/// </summary>
		public string OldPath {
			get { return _OldPath; }
		}

		internal string _NewPath = null;
		/// <summary>
		/// Specifies the new name of the object that is being renamed.
		/// </summary>
		public string NewPath {
			get { return _NewPath; }
		}

		internal int _OperationStatus = 0;
		/// <summary>
		/// Describes the status of this call.
		/// </summary>
		public int OperationStatus {
			get { return _OperationStatus; }
			set { _OperationStatus = value; }
		}
		public WebdavserverAfterRenameObjectEventArgs() { }
	}
	public class WebdavserverAfterSetAttributesEventArgs : EventArgs {
		internal string Charset = null;

		internal long _ConnectionID = 0;
		/// <summary>
		/// Identifies the client who issued the request.
		/// </summary>
		public long ConnectionID {
			get { return _ConnectionID; }
		}

		internal string _Path = null;
		/// <summary>
		/// Specifies the name of the object or a collection which attribute needs to be set.
		/// </summary>
		public string Path {
			get { return _Path; }
		}

		internal int _OperationStatus = 0;
		/// <summary>
		/// Describes the status of this call.
		/// </summary>
		public int OperationStatus {
			get { return _OperationStatus; }
			set { _OperationStatus = value; }
		}
		public WebdavserverAfterSetAttributesEventArgs() { }
	}
	public class WebdavserverAfterUnlockObjectEventArgs : EventArgs {
		internal string Charset = null;

		internal long _ConnectionID = 0;
		/// <summary>
		/// Identifies the client who issued the request.
		/// </summary>
		public long ConnectionID {
			get { return _ConnectionID; }
		}

		internal string _Path = null;
		/// <summary>
		/// Specifies the name of the locked object.
		/// </summary>
		public string Path {
			get { return _Path; }
		}

		internal int _OperationStatus = 0;
		/// <summary>
		/// Describes the status of this call.
		/// </summary>
		public int OperationStatus {
			get { return _OperationStatus; }
			set { _OperationStatus = value; }
		}
		public WebdavserverAfterUnlockObjectEventArgs() { }
	}
	/// <summary>
	/// Authentication check. Allow defaults to false, so an attempt is refused unless the handler
	/// sets it to true.
	/// </summary>
	public class WebdavserverAuthAttemptEventArgs : EventArgs {
		internal string Charset = null;

		internal long _ConnectionID = 0;
		/// <summary>
		/// Identifies the client who issued the request.
		/// </summary>
		public long ConnectionID {
			get { return _ConnectionID; }
		}

		internal string _HTTPMethod = null;
		/// <summary>
		/// Returns the standard HTTP method name, as issued by the client.
		/// </summary>
		public string HTTPMethod {
			get { return _HTTPMethod; }
		}

		internal string _URI = null;
		/// <summary>
		/// Requested URI.
		/// </summary>
		public string URI {
			get { return _URI; }
		}

		internal string _AuthMethod = null;
		/// <summary>
		/// Contains authentication method name, as supplied by the client.
		/// </summary>
		public string AuthMethod {
			get { return _AuthMethod; }
		}

		internal string _Username = null;
		/// <summary>
		/// Contains username claimed by the client.
		/// </summary>
		public string Username {
			get { return _Username; }
		}

		/// <summary>
		/// The password arrives as plain text taken from the client's request; keep it out of logs.
		/// </summary>
		internal string _Password = null;
		/// <summary>
		/// Contains password supplied by the client.
		/// </summary>
		public string Password {
			get { return _Password; }
		}

		internal bool _Allow = false;
		/// <summary>
		/// This parameter must be set to indicate whether authenticator will allow access.
		/// </summary>
		public bool Allow {
			get { return _Allow; }
			set { _Allow = value; }
		}
		public WebdavserverAuthAttemptEventArgs() { }
	}
	/// <summary>
	/// Before events carry an Action code that starts at 0; the handler can change it to decide
	/// whether the request runs.
	/// </summary>
	public class WebdavserverBeforeBrowseEventArgs : EventArgs {
		internal string Charset = null;

		internal long _ConnectionID = 0;
		/// <summary>
		/// Identifies the client who issued the request.
		/// </summary>
		public long ConnectionID {
			get { return _ConnectionID; }
		}

		internal string _Path = null;
		/// <summary>
		/// Specifies the name of the file or directory that is being browsed.
		/// </summary>
		public string Path {
			get { return _Path; }
		}

		internal int _Action = 0;
		/// <summary>
		/// Indicates whether the request should now be executed, delayed, or cancelled.
		/// </summary>
		/// <remarks>
		/// This parameter indicates the state of this request. Initially the
		/// state is set to <b>vaPendingExecution</b>, meaning the request is
		/// awaiting execution. When this event is invoked, you can set this
		/// parameter to a different value to control the fate of this request.
		/// You can set this parameter to <b>vaExecuting</b> to indicate that the
		/// request has been accepted for execution, or to <b>vaCancelling</b> to
		/// cancel execution of this request.
		/// </remarks>
		public int Action {
			get { return _Action; }
			set { _Action = value; }
		}
		public WebdavserverBeforeBrowseEventArgs() { }
	}
	public class WebdavserverBeforeCopyObjectEventArgs : EventArgs {
		internal string Charset = null;

		internal long _ConnectionID = 0;
		/// <summary>
		/// Identifies the client who issued the request.
		/// </summary>
		public long ConnectionID {
			get { return _ConnectionID; }
		}

		internal string _OldPath = null;
		/// <summary>
		/// Specifies the old name of the object that is being renamed.
		/// </summary>
		public string OldPath {
			get { return _OldPath; }
		}

		internal string _NewPath = null;
		/// <summary>
		/// Specifies the new name of the object that is being renamed.
		/// </summary>
		public string NewPath {
			get { return _NewPath; }
		}

		internal int _Action = 0;
		/// <summary>
		/// Indicates whether the request should now be executed, delayed, or cancelled.
		/// </summary>
		/// <remarks>
		/// This parameter indicates the state of this request. Initially the
		/// state is set to <b>vaPendingExecution</b>, meaning the request is
		/// awaiting execution. When this event is invoked, you can set this
		/// parameter to a different value to control the fate of this request.
		/// You can set this parameter to <b>vaExecuting</b> to indicate that the
		/// request has been accepted for execution, or to <b>vaCancelling</b> to
		/// cancel execution of this request.
		/// </remarks>
		public int Action {
			get { return _Action; }
			set { _Action = value; }
		}
		public WebdavserverBeforeCopyObjectEventArgs() { }
	}
	public class WebdavserverBeforeCreateCalendarEventArgs : EventArgs {
		internal string Charset = null;

		internal long _ConnectionID = 0;
		/// <summary>
		/// Identifies the client who issued the request.
		/// </summary>
		public long ConnectionID {
			get { return _ConnectionID; }
		}

		internal string _Path = null;
		/// <summary>
		/// Specifies the name of the collection to create.
		/// </summary>
		public string Path {
			get { return _Path; }
		}

		internal int _Action = 0;
		/// <summary>
		/// Indicates whether the request should now be executed, delayed, or cancelled.
		/// </summary>
		/// <remarks>
		/// This parameter indicates the state of this request. Initially the
		/// state is set to <b>vaPendingExecution</b>, meaning the request is
		/// awaiting execution. When this event is invoked, you can set this
		/// parameter to a different value to control the fate of this request.
		/// You can set this parameter to <b>vaExecuting</b> to indicate that the
		/// request has been accepted for execution, or to <b>vaCancelling</b> to
		/// cancel execution of this request.
		/// </remarks>
		public int Action {
			get { return _Action; }
			set { _Action = value; }
		}
		public WebdavserverBeforeCreateCalendarEventArgs() { }
	}
	public class WebdavserverBeforeCreateCollectionEventArgs : EventArgs {
		internal string Charset = null;

		internal long _ConnectionID = 0;
		/// <summary>
		/// Identifies the client who issued the request.
		/// </summary>
		public long ConnectionID {
			get { return _ConnectionID; }
		}

		internal string _Path = null;
		/// <summary>
		/// Specifies the name of the collection to create.
		/// </summary>
		public string Path {
			get { return _Path; }
		}

		internal int _Action = 0;
		/// <summary>
		/// Indicates whether the request should now be executed, delayed, or cancelled.
		/// </summary>
		/// <remarks>
		/// This parameter indicates the state of this request. Initially the
		/// state is set to <b>vaPendingExecution</b>, meaning the request is
		/// awaiting execution. When this event is invoked, you can set this
		/// parameter to a different value to control the fate of this request.
		/// You can set this parameter to <b>vaExecuting</b> to indicate that the
		/// request has been accepted for execution, or to <b>vaCancelling</b> to
		/// cancel execution of this request.
		/// </remarks>
		public int Action {
			get { return _Action; }
			set { _Action = value; }
		}
		public WebdavserverBeforeCreateCollectionEventArgs() { }
	}
	public class WebdavserverBeforeCustomRequestEventArgs : EventArgs {
		internal string Charset = null;

		internal long _ConnectionID = 0;
		/// <summary>
		/// Identifies the client who issued the request.
		/// </summary>
		public long ConnectionID {
			get { return _ConnectionID; }
		}

		internal string _RequestMethod = null;
		/// <summary>
		/// Returns the original request method name (verb), as issued by the client.
		/// </summary>
		public string RequestMethod {
			get { return _RequestMethod; }
		}

		internal string _Path = null;
		/// <summary>
		/// Specifies the client-requested file or directory.
		/// </summary>
		public string Path {
			get { return _Path; }
		}

		internal int _Action = 0;
		/// <summary>
		/// Indicates whether the request should now be executed, delayed, or cancelled.
		/// </summary>
		/// <remarks>
		/// This parameter indicates the state of this request. Initially the
		/// state is set to <b>vaPendingExecution</b>, meaning the request is
		/// awaiting execution. When this event is invoked, you can set this
		/// parameter to a different value to control the fate of this request.
		/// You can set this parameter to <b>vaExecuting</b> to indicate that the
		/// request has been accepted for execution, or to <b>vaCancelling</b> to
		/// cancel execution of this request.
		/// </remarks>
		public int Action {
			get { return _Action; }
			set { _Action = value; }
		}
		public WebdavserverBeforeCustomRequestEventArgs() { }
	}
	public class WebdavserverBeforeDownloadObjectEventArgs : EventArgs {
		internal string Charset = null;

		internal long _ConnectionID = 0;
		/// <summary>
		/// Identifies the client who issued the request.
		/// </summary>
		public long ConnectionID {
			get { return _ConnectionID; }
		}

		internal string _Path = null;
		/// <summary>
		/// Specifies the name of the file or directory that is being downloaded.
		/// </summary>
		public string Path {
			get { return _Path; }
		}

		internal int _Action = 0;
		/// <summary>
		/// Indicates whether the request should now be executed, delayed, or cancelled.
		/// </summary>
		/// <remarks>
		/// This parameter indicates the state of this request. Initially the
		/// state is set to <b>vaPendingExecution</b>, meaning the request is
		/// awaiting execution. When this event is invoked, you can set this
		/// parameter to a different value to control the fate of this request.
		/// You can set this parameter to <b>vaExecuting</b> to indicate that the
		/// request has been accepted for execution, or to <b>vaCancelling</b> to
		/// cancel execution of this request.
		/// </remarks>
		public int Action {
			get { return _Action; }
			set { _Action = value; }
		}
		public WebdavserverBeforeDownloadObjectEventArgs() { }
	}
	public class WebdavserverBeforeLockObjectEventArgs : EventArgs {
		internal string Charset = null;

		internal long _ConnectionID = 0;
		/// <summary>
		/// Identifies the client who issued the request.
		/// </summary>
		public long ConnectionID {
			get { return _ConnectionID; }
		}

		internal string _Path = null;
		/// <summary>
		/// Specifies the object that is being locked.
		/// </summary>
		public string Path {
			get { return _Path; }
		}

		internal int _Action = 0;
		/// <summary>
		/// Indicates whether the request should now be executed, delayed, or cancelled.
		/// </summary>
		/// <remarks>
		/// This parameter indicates the state of this request. Initially the
		/// state is set to <b>vaPendingExecution</b>, meaning the request is
		/// awaiting execution. When this event is invoked, you can set this
		/// parameter to a different value to control the fate of this request.
		/// You can set this parameter to <b>vaExecuting</b> to indicate that the
		/// request has been accepted for execution, or to <b>vaCancelling</b> to
		/// cancel execution of this request.
		/// </remarks>
		public int Action {
			get { return _Action; }
			set { _Action = value; }
		}
		public WebdavserverBeforeLockObjectEventArgs() { }
	}
	public class WebdavserverBeforeRefreshLockEventArgs : EventArgs {
		internal string Charset = null;

		internal long _ConnectionID = 0;
		/// <summary>
		/// Identifies the client who issued the request.
		/// </summary>
		public long ConnectionID {
			get { return _ConnectionID; }
		}

		internal string _Path = null;
		/// <summary>
		/// Specifies the name of the locked object.
		/// </summary>
		public string Path {
			get { return _Path; }
		}

		internal int _Action = 0;
		/// <summary>
		/// Indicates whether the request should now be executed, delayed, or cancelled.
		/// </summary>
		/// <remarks>
		/// This parameter indicates the state of this request. Initially the
		/// state is set to <b>vaPendingExecution</b>, meaning the request is
		/// awaiting execution. When this event is invoked, you can set this
		/// parameter to a different value to control the fate of this request.
		/// You can set this parameter to <b>vaExecuting</b> to indicate that the
		/// request has been accepted for execution, or to <b>vaCancelling</b> to
		/// cancel execution of this request.
		/// </remarks>
		public int Action {
			get { return _Action; }
			set { _Action = value; }
		}
		public WebdavserverBeforeRefreshLockEventArgs() { }
	}
	public class WebdavserverBeforeRemoveObjectEventArgs : EventArgs {
		internal string Charset = null;

		internal long _ConnectionID = 0;
		/// <summary>
		/// Identifies the client who issued the request.
		/// </summary>
		public long ConnectionID {
			get { return _ConnectionID; }
		}

		internal string _Path = null;
		/// <summary>
		/// Specifies the name of the file or directory to remove.
		/// </summary>
		public string Path {
			get { return _Path; }
		}

		internal int _Action = 0;
		/// <summary>
		/// Indicates whether the request should now be executed, delayed, or cancelled.
		/// </summary>
		/// <remarks>
		/// This parameter indicates the state of this request. Initially the
		/// state is set to <b>vaPendingExecution</b>, meaning the request is
		/// awaiting execution. When this event is invoked, you can set this
		/// parameter to a different value to control the fate of this request.
		/// You can set this parameter to <b>vaExecuting</b> to indicate that the
		/// request has been accepted for execution, or to <b>vaCancelling</b> to
		/// cancel execution of this request.
		/// </remarks>
		public int Action {
			get { return _Action; }
			set { _Action = value; }
		}
		public WebdavserverBeforeRemoveObjectEventArgs() { }
	}
	public class WebdavserverBeforeRenameObjectEventArgs : EventArgs {
		internal string Charset = null;

		internal long _ConnectionID = 0;
		/// <summary>
		/// Identifies the client who issued the request.
		/// </summary>
		public long ConnectionID {
			get { return _ConnectionID; }
		}

		internal string _OldPath = null;
		/// <summary>
		/// Specifies the old name of the object that is being renamed.
		/// </summary>
		public string OldPath {
			get { return _OldPath; }
		}

		internal string _NewPath = null;
		/// <summary>
		/// Specifies the new name of the object that is being renamed.
		/// </summary>
		public string NewPath {
			get { return _NewPath; }
		}

		internal int _Action = 0;
		/// <summary>
		/// Indicates whether the request should now be executed, delayed, or cancelled.
		/// </summary>
		/// <remarks>
		/// This parameter indicates the state of this request. Initially the
		/// state is set to <b>vaPendingExecution</b>, meaning the request is
		/// awaiting execution. When this event is invoked, you can set this
		/// parameter to a different value to control the fate of this request.
		/// You can set this parameter to <b>vaExecuting</b> to indicate that the
		/// request has been accepted for execution, or to <b>vaCancelling</b> to
		/// cancel execution of this request.
		/// </remarks>
		public int Action {
			get { return _Action; }
			set { _Action = value; }
		}
		public WebdavserverBeforeRenameObjectEventArgs() { }
	}
	/// <summary>
	/// Request filter raised before processing; Accept starts as false, so an unhandled event
	/// leaves the request unaccepted.
	/// </summary>
	public class WebdavserverBeforeRequestEventArgs : EventArgs {
		internal string Charset = null;

		internal long _ConnectionID = 0;
		/// <summary>
		/// Identifies the client who issued the request.
		/// </summary>
		public long ConnectionID {
			get { return _ConnectionID; }
		}

		internal string _HTTPMethod = null;
		/// <summary>
		/// Returns the standard HTTP method name, as issued by the client.
		/// </summary>
		public string HTTPMethod {
			get { return _HTTPMethod; }
		}

		internal string _URL = null;
		/// <summary>
		/// Returns the URL, as issued by the client.
		/// </summary>
		public string URL {
			get { return _URL; }
		}

		internal bool _Accept = false;
		/// <summary>
		/// This parameter must be studied and set.
		/// </summary>
		public bool Accept {
			get { return _Accept; }
			set { _Accept = value; }
		}
		public WebdavserverBeforeRequestEventArgs() { }
	}
	public class WebdavserverBeforeSetAttributesEventArgs : EventArgs {
		internal string Charset = null;

		internal long _ConnectionID = 0;
		/// <summary>
		/// Identifies the client who issued the request.
		/// </summary>
		public long ConnectionID {
			get { return _ConnectionID; }
		}

		internal string _Path = null;
		/// <summary>
		/// Specifies the name of the object or a collection which attribute needs to be set.
		/// </summary>
		public string Path {
			get { return _Path; }
		}

		internal int _Action = 0;
		/// <summary>
		/// Indicates whether the request should now be executed, delayed, or cancelled.
		/// </summary>
		/// <remarks>
		/// This parameter indicates the state of this request. Initially the
		/// state is set to <b>vaPendingExecution</b>, meaning the request is
		/// awaiting execution. When this event is invoked, you can set this
		/// parameter to a different value to control the fate of this request.
		/// You can set this parameter to <b>vaExecuting</b> to indicate that the
		/// request has been accepted for execution, or to <b>vaCancelling</b> to
		/// cancel execution of this request.
		/// </remarks>
		public int Action {
			get { return _Action; }
			set { _Action = value; }
		}
		public WebdavserverBeforeSetAttributesEventArgs() { }
	}
	public class WebdavserverBeforeUnlockObjectEventArgs : EventArgs {
		internal string Charset = null;

		internal long _ConnectionID = 0;
		/// <summary>
		/// Identifies the client who issued the request.
		/// </summary>
		public long ConnectionID {
			get { return _ConnectionID; }
		}

		internal string _Path = null;
		/// <summary>
		/// Specifies the name of the locked object.
		/// </summary>
		public string Path {
			get { return _Path; }
		}

		internal int _Action = 0;
		/// <summary>
		/// Indicates whether the request should now be executed, delayed, or cancelled.
		/// </summary>
		/// <remarks>
		/// This parameter indicates the state of this request. Initially the
		/// state is set to <b>vaPendingExecution</b>, meaning the request is
		/// awaiting execution. When this event is invoked, you can set this
		/// parameter to a different value to control the fate of this request.
		/// You can set this parameter to <b>vaExecuting</b> to indicate that the
		/// request has been accepted for execution, or to <b>vaCancelling</b> to
		/// cancel execution of this request.
		/// </remarks>
		public int Action {
			get { return _Action; }
			set { _Action = value; }
		}
		public WebdavserverBeforeUnlockObjectEventArgs() { }
	}
	public class WebdavserverBeforeUploadObjectEventArgs : EventArgs {
		internal string Charset = null;

		internal long _ConnectionID = 0;
		/// <summary>
		/// Identifies the client who issued the request.
		/// </summary>
		public long ConnectionID {
			get { return _ConnectionID; }
		}

		internal string _Path = null;
		/// <summary>
		/// Specifies the name of the file or directory that is being uploaded.
		/// </summary>
		public string Path {
			get { return _Path; }
		}

		internal int _Action = 0;
		/// <summary>
		/// Indicates whether the request should now be executed, delayed, or cancelled.
		/// </summary>
		/// <remarks>
		/// This parameter indicates the state of this request. Initially the
		/// state is set to <b>vaPendingExecution</b>, meaning the request is
		/// awaiting execution. When this event is invoked, you can set this
		/// parameter to a different value to control the fate of this request.
		/// You can set this parameter to <b>vaExecuting</b> to indicate that the
		/// request has been accepted for execution, or to <b>vaCancelling</b> to
		/// cancel execution of this request.
		/// </remarks>
		public int Action {
			get { return _Action; }
			set { _Action = value; }
		}
		public WebdavserverBeforeUploadObjectEventArgs() { }
	}
	public class WebdavserverClearAttributeEventArgs : EventArgs {
		internal string Charset = null;

		internal long _ConnectionID = 0;
		/// <summary>
		/// Identifies the client who issued the request.
		/// </summary>
		public long ConnectionID {
			get { return _ConnectionID; }
		}

		internal string _Path = null;
		/// <summary>
		/// Specifies the name of the object or a collection which attribute value needs to be cleared.
		/// </summary>
		public string Path {
			get { return _Path; }
		}

		internal string _NS = null;
		/// <summary>
		/// Specifies the namespace of attribute that needs to be cleared.
		/// </summary>
		public string NS {
			get { return _NS; }
		}

		internal string _Name = null;
		/// <summary>
		/// Specifies the name of attribute that needs to be cleared.
		/// </summary>
		public string Name {
			get { return _Name; }
		}

		internal int _OperationStatus = 0;
		/// <summary>
		/// Describes the status of this call.
		/// </summary>
		public int OperationStatus {
			get { return _OperationStatus; }
			set { _OperationStatus = value; }
		}
		public WebdavserverClearAttributeEventArgs() { }
	}
	public class WebdavserverConnectEventArgs : EventArgs {
		internal string Charset = null;

		internal long _ConnectionID = 0;
		/// <summary>
		/// Identifies the newly established connection.
		/// </summary>
		/// <remarks>
		/// The <i>ConnectionID</i> parameter uniquely identifies the new client that has connected to the server.	
		/// </remarks>
		public long ConnectionID {
			get { return _ConnectionID; }
		}

		internal string _RemoteAddress = null;
		/// <summary>
		/// Contains the address of the client that connected.
		/// </summary>
		public string RemoteAddress {
			get { return _RemoteAddress; }
		}

		internal int _RemotePort = 0;
		/// <summary>
		/// Contains the port number of the client that connected.
		/// </summary>
		public int RemotePort {
			get { return _RemotePort; }
		}
		public WebdavserverConnectEventArgs() { }
	}
	/// <summary>
	/// Performs the copy itself. Overwrite and Depth come from the client request and cannot be
	/// changed here; only OperationStatus can be set.
	/// </summary>
	public class WebdavserverCopyObjectEventArgs : EventArgs {
		internal string Charset = null;

		internal long _ConnectionID = 0;
		/// <summary>
		/// Identifies the client who issued the request.
		/// </summary>
		public long ConnectionID {
			get { return _ConnectionID; }
		}

		internal string _OldPath = null;
		/// <summary>
		/// Specifies the old name of the object that is being renamed.
		/// </summary>
		public string OldPath {
			get { return _OldPath; }
		}

		internal string _NewPath = null;
		/// <summary>
		/// Specifies the new name of the object that is being renamed.
		/// </summary>
		public string NewPath {
			get { return _NewPath; }
		}

		internal bool _Overwrite = false;
		/// <summary>
		/// Indicates whether destination object can be overwritten.
		/// </summary>
		public bool Overwrite {
			get { return _Overwrite; }
		}

		/// <summary>
		/// Depth only matters when the source is a collection.
		/// </summary>
		internal int _Depth = 0;
		/// <summary>
		/// Indicates desired recursion depth for the copy operation (applicable only for collections).
		/// </summary>
		public int Depth {
			get { return _Depth; }
		}

		internal int _OperationStatus = 0;
		/// <summary>
		/// Describes the status of this call.
		/// </summary>
		public int OperationStatus {
			get { return _OperationStatus; }
			set { _OperationStatus = value; }
		}
		public WebdavserverCopyObjectEventArgs() { }
	}
	public class WebdavserverCreateCalendarEventArgs : EventArgs {
		internal string Charset = null;

		internal long _ConnectionID = 0;
		/// <summary>
		/// Identifies the client who issued the request.
		/// </summary>
		public long ConnectionID {
			get { return _ConnectionID; }
		}

		internal string _Path = null;
		/// <summary>
		/// Specifies the name of the collection to create.
		/// </summary>
		public string Path {
			get { return _Path; }
		}

		internal int _OperationStatus = 0;
		/// <summary>
		/// Describes the status of this call.
		/// </summary>
		public int OperationStatus {
			get { return _OperationStatus; }
			set { _OperationStatus = value; }
		}
		public WebdavserverCreateCalendarEventArgs() { }
	}
	public class WebdavserverCreateCollectionEventArgs : EventArgs {
		internal string Charset = null;

		internal long _ConnectionID = 0;
		/// <summary>
		/// Identifies the client who issued the request.
		/// </summary>
		public long ConnectionID {
			get { return _ConnectionID; }
		}

		internal string _Path = null;
		/// <summary>
		/// Specifies the name of the collection to create.
		/// </summary>
		public string Path {
			get { return _Path; }
		}

		internal int _OperationStatus = 0;
		/// <summary>
		/// Describes the status of this call.
		/// </summary>
		public int OperationStatus {
			get { return _OperationStatus; }
			set { _OperationStatus = value; }
		}
		public WebdavserverCreateCollectionEventArgs() { }
	}
	public class WebdavserverCustomRequestEventArgs : EventArgs {
		internal string Charset = null;

		internal long _ConnectionID = 0;
		/// <summary>
		/// Identifies the client who issued the request.
		/// </summary>
		public long ConnectionID {
			get { return _ConnectionID; }
		}

		internal string _RequestMethod = null;
		/// <summary>
		/// Returns the original request method name (verb), as issued by the client.
		/// </summary>
		public string RequestMethod {
			get { return _RequestMethod; }
		}

		internal string _Path = null;
		/// <summary>
		/// Specifies the client-requested file or directory.
		/// </summary>
		public string Path {
			get { return _Path; }
		}

		internal int _OperationStatus = 0;
		/// <summary>
		/// Describes the status of this call.
		/// </summary>
		public int OperationStatus {
			get { return _OperationStatus; }
			set { _OperationStatus = value; }
		}
		public WebdavserverCustomRequestEventArgs() { }
	}
	/// <summary>
	/// Carries raw request bytes. Buffer may be null if the component sets nothing, so handlers
	/// should check it before use.
	/// </summary>
	public class WebdavserverDataEventArgs : EventArgs {
		internal string Charset = null;

		internal long _ConnectionID = 0;
		/// <summary>
		/// Parameter identifies the client that is receiving the alert.
		/// </summary>
		/// <remarks>
		/// This parameter provides you with a unique identifier for the client
		/// that this alert applies to. You will detect the event for a particular client
		/// because you know the circumstances of the <b>DataIn</b> event, such as
		/// when a new connection is established for this client.
		/// </remarks>
		public long ConnectionID {
			get { return _ConnectionID; }
		}

		internal byte[] _Buffer = null;
		/// <summary>
		/// A buffer that contains incoming WebDAV data.
		/// </summary>
		/// <remarks>
		/// This parameter contains really only the raw HTTP stream issued by the client.
		/// The component parses this automatically - the application will not need access
		/// to the raw data in anything but exceptional circumstances.
		/// </remarks>
		public byte[] Buffer {
			get { return _Buffer; }
		}
		public WebdavserverDataEventArgs() { }
	}
	public class WebdavserverDisconnectEventArgs : EventArgs {
		internal string Charset = null;

		internal long _ConnectionID = 0;
		/// <summary>
		/// Identifies the client who disconnected.
		/// </summary>
		public long ConnectionID {
			get { return _ConnectionID; }
		}
		public WebdavserverDisconnectEventArgs() { }
	}
	public class WebdavserverDownloadObjectEventArgs : EventArgs {
		internal string Charset = null;

		internal long _ConnectionID = 0;
		/// <summary>
		/// Identifies the client who issued the request.
		/// </summary>
		public long ConnectionID {
			get { return _ConnectionID; }
		}

		internal string _Path = null;
		/// <summary>
		/// Specifies the name of the file or directory being downloaded.
		/// </summary>
		public string Path {
			get { return _Path; }
		}

		/// <summary>
		/// RestartAt is the byte offset to resume from; 0 means the download starts at the
		/// beginning.
		/// </summary>
		internal long _RestartAt = 0;
		/// <summary>
		/// This parameter specifies the position in the stream that the download is coming from.
		/// </summary>
		public long RestartAt {
			get { return _RestartAt; }
		}

		internal int _OperationStatus = 0;
		/// <summary>
		/// Describes the status of this call.
		/// </summary>
		public int OperationStatus {
			get { return _OperationStatus; }
			set { _OperationStatus = value; }
		}
		public WebdavserverDownloadObjectEventArgs() { }
	}
	public class WebdavserverDownloadObjectCompletedEventArgs : EventArgs {
		internal string Charset = null;

		internal long _ConnectionID = 0;
		/// <summary>
		/// Identifies the client who issued the request.
		/// </summary>
		public long ConnectionID {
			get { return _ConnectionID; }
		}

		internal string _Path = null;
		/// <summary>
		/// Specifies the path of the file being downloaded.
		/// </summary>
		public string Path {
			get { return _Path; }
		}

		internal int _OperationStatus = 0;
		/// <summary>
		/// Describes the status or error that occured with the download.
		/// </summary>
		public int OperationStatus {
			get { return _OperationStatus; }
			set { _OperationStatus = value; }
		}
		public WebdavserverDownloadObjectCompletedEventArgs() { }
	}
	public class WebdavserverErrorEventArgs : EventArgs {
		internal string Charset = null;

		internal long _ConnectionID = 0;
		/// <summary>
		/// Identifies the client who disconnected.
		/// </summary>
		public long ConnectionID {
			get { return _ConnectionID; }
		}

		/// <summary>
		/// ErrorCode holds a socket error code and defaults to 0 if nothing is set.
		/// </summary>
		internal int _ErrorCode = 0;
		/// <summary>
		/// is the standard Windows socket error code (please refer to Windows Socket documentation for more information).
		/// </summary>
		/// <remarks>
		/// <b>ErrorCode</b> is the standard Windows socket error code (please refer
		/// to Windows Socket documentation for more information). Use the <b>Description</b>
		/// parameter for a textual description of the problem.
		/// </remarks>
		public int ErrorCode {
			get { return _ErrorCode; }
		}

		internal string _Description = null;
		/// <summary>
		/// is a textual description of the error, as was recognized by the component.
		/// </summary>
		/// <remarks>
		/// <b>Description</b> returns a textual description of the error, as was
		/// recognized by the component. You can use this textual information to inquire
		/// about the error but generally you should not show this information to the
		/// end-user, and instead rely on your own error descriptions.
		/// </remarks>
		public string Description {
			get { return _Description; }
		}
		public WebdavserverErrorEventArgs() { }
	}
	/// <summary>
	/// External signing hook. The handler has to assign SignedData; it starts null, and null is
	/// what the component gets back if the handler does nothing.
	/// </summary>
	public class WebdavserverExternalSignEventArgs : EventArgs {
		internal string Charset = null;

		internal long _ConnectionID = 0;
		/// <summary>
		/// A unique number corresponding to the operation.
		/// </summary>
		public long ConnectionID {
			get { return _ConnectionID; }
		}

		internal string _OperationId = null;
		/// <summary>
		/// Identifies this signing operation in a unique way.
		/// </summary>
		/// <remarks>
		/// This parameter identifies this signing operation in a unique way. Use
		/// this parameter whenever you need to differentiate different signing
		/// operations, for example, when batch-processing signing requests.
		/// </remarks>
		public string OperationId {
			get { return _OperationId; }
		}

		internal string _HashAlgorithm = null;
		/// <summary>
		/// Returns the identifier of the hash algorithm that the data should be signed with.
		/// </summary>
		public string HashAlgorithm {
			get { return _HashAlgorithm; }
		}

		internal string _Pars = null;
		/// <summary>
		/// Returns the cryptographic transformation parameters that apply to this type of signing operation.
		/// </summary>
		public string Pars {
			get { return _Pars; }
		}

		/// <summary>
		/// Data and SignedData are strings rather than byte arrays, so binary values must be in a
		/// text encoding both sides agree on.
		/// </summary>
		internal string _Data = null;
		/// <summary>
		/// DER-encoded message that needs to be cryptographically signed.
		/// </summary>
		/// <remarks>
		/// This parameter contains the DER-encoded message that needs to be cryptographically signed.
		/// You can access the message's digested form as <b>HashAlgorithm</b> specifies.
		/// </remarks>
		public string Data {
			get { return _Data; }
		}

		internal string _SignedData = null;
		/// <summary>
		/// Assign this parameter the message signature value.
		/// </summary>
		public string SignedData {
			get { return _SignedData; }
			set { _SignedData = value; }
		}
		public WebdavserverExternalSignEventArgs() { }
	}
	public class WebdavserverFileErrorEventArgs : EventArgs {
		internal string Charset = null;

		internal long _ConnectionID = 0;
		/// <summary>
		/// Specifies the client who caused the event.
		/// </summary>
		public long ConnectionID {
			get { return _ConnectionID; }
		}

		internal string _FileName = null;
		/// <summary>
		/// The name of the file that the error in question occurred with.
		/// </summary>
		public string FileName {
			get { return _FileName; }
		}

		internal int _ErrorCode = 0;
		/// <summary>
		/// Returns the error code describing what went wrong.
		/// </summary>
		public int ErrorCode {
			get { return _ErrorCode; }
		}
		public WebdavserverFileErrorEventArgs() { }
	}
	public class WebdavserverHeadersPreparedEventArgs : EventArgs {
		internal string Charset = null;

		internal long _ConnectionID = 0;
		/// <summary>
		/// Identifies the client this event applies to.
		/// </summary>
		public long ConnectionID {
			get { return _ConnectionID; }
		}
		public WebdavserverHeadersPreparedEventArgs() { }
	}
	public class WebdavserverListAttributesEventArgs : EventArgs {
		internal string Charset = null;

		internal long _ConnectionID = 0;
		/// <summary>
		/// Identifies the client who issued the request.
		/// </summary>
		public long ConnectionID {
			get { return _ConnectionID; }
		}

		internal string _Path = null;
		/// <summary>
		/// Specifies the name of the object or a collection which special attributes are being listed.
		/// </summary>
		public string Path {
			get { return _Path; }
		}

		internal string _Attributes = null;
		/// <summary>
		/// Provides access to the list of attributes for that object.
		/// </summary>
		/// <remarks>
		/// This parameter provides access to the list of attributes for that object. Specify the
		/// attributes as a comma- separated list of single-space-separated attribute descriptors.
		/// The component will send these attributes to the client.
		/// </remarks>
		public string Attributes {
			// Attributes starts null; the handler supplies a comma-separated list whose entries
			// are single-space-separated attribute descriptors.
			get { return _Attributes; }
			set { _Attributes = value; }
		}
		public WebdavserverListAttributesEventArgs() { }
	}
	public class WebdavserverListSubObjectsEventArgs : EventArgs {
		internal string Charset = null;

		internal long _ConnectionID = 0;
		/// <summary>
		/// Identifies the client who issued the request.
		/// </summary>
		public long ConnectionID {
			get { return _ConnectionID; }
		}

		internal string _Path = null;
		/// <summary>
		/// Specifies the name of the collection which contents the Webdavserver is inspecting.
		/// </summary>
		public string Path {
			get { return _Path; }
		}

		internal bool _Recursive = false;
		/// <summary>
		/// Indicates whether to issue a full disk scan or retrieve just the top folder contents.
		/// </summary>
		public bool Recursive {
			get { return _Recursive; }
		}

		/// <summary>
		/// Objects is a CrLf-separated list. Folder names end with a slash and file names do not,
		/// and an empty collection is given as an empty string.
		/// </summary>
		internal string _Objects = null;
		/// <summary>
		/// Provides access to the list of file information about all files in that folder.
		/// </summary>
		/// <remarks>
		/// This parameter provides access to the list of file information about all files in that
		/// folder. Specify all file and folder names in this parameter. Each name must be separated
		/// from others with CrLf pair. Folder names must end with a slash, and file names must not.
		/// This parameter can be empty if Path specifies an empty collection.
		/// </remarks>
		public string Objects {
			get { return _Objects; }
			set { _Objects = value; }
		}

		internal int _OperationStatus = 0;
		/// <summary>
		/// Describes the status of this call.
		/// </summary>
		public int OperationStatus {
			get { return _OperationStatus; }
			set { _OperationStatus = value; }
		}
		public WebdavserverListSubObjectsEventArgs() { }
	}
	public class WebdavserverLockObjectEventArgs : EventArgs {
		internal string Charset = null;

		internal long _ConnectionID = 0;
		/// <summary>
		/// Identifies the client who issued the request.
		/// </summary>
		public long ConnectionID {
			get { return _ConnectionID; }
		}

		internal string _Path = null;
		/// <summary>
		/// Specifies the object that is being locked.
		/// </summary>
		public string Path {
			get { return _Path; }
		}

		internal string _Owner = null;
		/// <summary>
		/// Specifies the owner name from <key> element, or an empty string if it was not supplied by the client.
		/// </summary>
		public string Owner {
			get { return _Owner; }
		}

		internal bool _Exclusive = false;
		/// <summary>
		/// Indicates whether client requested to establish an exclusive or a shared lock.
		/// </summary>
		public bool Exclusive {
			get { return _Exclusive; }
		}

		internal int _Depth = 0;
		/// <summary>
		/// Indicates requested traversal depth (applicable only for collections).
		/// </summary>
		public int Depth {
			get { return _Depth; }
		}

		/// <summary>
		/// Timeout semantics: -1 means an infinite lock, 0 means the client gave no preference, and
		/// any positive value is the time requested.
		/// </summary>
		internal long _Timeout = 0;
		/// <summary>
		/// Informs the server about the timeout requested by the client.
		/// </summary>
		/// <remarks>
		/// This parameter informs the server about the timeout requested by
		/// the client. The supported values are the following:
		/// <ul>
		/// <li> -1: the client requested an infinite lock (a lock that never
		/// expires). In this case the application should not set the <b>Timeout</b>
		/// parameter (see below);
		/// <li> 0: the client did not supply any timeout preference.
		/// In this case the application should set the <b>Timeout</b>
		/// parameter (see below) to an arbitrary value - most likely the default.
		/// <li> A positive value sets a specific timeout value. It is possible
		/// that you will not be able to grant this exact amount of time, e.g.
		/// if the client requested an unreasonably large time span. In this case
		/// you may pick the nearest timeout value you can grant.
		/// </ul>
		/// </remarks>
		public long Timeout {
			get { return _Timeout; }
		}

		/// <summary>
		/// Token starts null and is the only value the lock handler can set.
		/// </summary>
		internal string _Token = null;
		/// <summary>
		/// Returns the opaque lock token (LOCK URI) that was assigned to this lock.
		/// </summary>
		/// <remarks>
		/// This parameter returns the opaque lock token (LOCK URI) that was assigned to
		/// this lock. The component will send this token to the client (as a part of
		/// general response that must be crafted by your application as described above),
		/// and the client will then issue this token with further LOCK REFRESH and UNLOCK
		/// requests. The token is usually an absolute URI. The parameter can only be set
		/// if the lock request was successful, i.e. <b>LockFound</b> is True.
		/// </remarks>
		public string Token {
			get { return _Token; }
			set { _Token = value; }
		}
		public WebdavserverLockObjectEventArgs() { }
	}
	public class WebdavserverNotificationEventArgs : EventArgs {
		internal string Charset = null;

		internal string _EventID = null;
		/// <summary>
		/// Event identifier.
		/// </summary>
		public string EventID {
			get { return _EventID; }
		}

		internal string _EventParam = null;
		/// <summary>
		/// Event parameter.
		/// </summary>
		public string EventParam {
			get { return _EventParam; }
		}
		public WebdavserverNotificationEventArgs() { }
	}
	/// <summary>
	/// Quota lookup. Available and Used both start at 0 and are set by the handler for the named
	/// user.
	/// </summary>
	public class WebdavserverQueryQuotaEventArgs : EventArgs {
		internal string Charset = null;

		internal long _ConnectionID = 0;
		/// <summary>
		/// Identifies the client who issued the request.
		/// </summary>
		public long ConnectionID {
			get { return _ConnectionID; }
		}

		internal string _Username = null;
		/// <summary>
		/// Contains the name of the client whose quota information is desired.
		/// </summary>
		public string Username {
			get { return _Username; }
		}

		internal long _Available = 0;
		/// <summary>
		/// Contains the quota of this client, if any.
		/// </summary>
		public long Available {
			get { return _Available; }
			set { _Available = value; }
		}

		internal long _Used = 0;
		/// <summary>
		/// Contains the space already used by that client, if anything has been used at all.
		/// </summary>
		public long Used {
			get { return _Used; }
			set { _Used = value; }
		}
		public WebdavserverQueryQuotaEventArgs() { }
	}
	public class WebdavserverReadAttributeEventArgs : EventArgs {
		internal string Charset = null;

		internal long _ConnectionID = 0;
		/// <summary>
		/// Identifies the client who issued the request.
		/// </summary>
		public long ConnectionID {
			get { return _ConnectionID; }
		}

		internal string _Path = null;
		/// <summary>
		/// Specifies the name of the object or a collection which attribute value needs to be supplied.
		/// </summary>
		public string Path {
			get { return _Path; }
		}

		internal string _NS = null;
		/// <summary>
		/// Specifies the namespace of attribute which value is being supplied.
		/// </summary>
		public string NS {
			get { return _NS; }
		}

		internal string _Name = null;
		/// <summary>
		/// Specifies the name of attribute which value is being supplied.
		/// </summary>
		public string Name {
			get { return _Name; }
		}

		internal string _Value = null;
		/// <summary>
		/// Provides access to the attribute value that must be returned to client.
		/// </summary>
		public string Value {
			get { return _Value; }
			set { _Value = value; }
		}

		internal int _OperationStatus = 0;
		/// <summary>
		/// Describes the status of this call.
		/// </summary>
		public int OperationStatus {
			get { return _OperationStatus; }
			set { _OperationStatus = value; }
		}
		public WebdavserverReadAttributeEventArgs() { }
	}
	public class WebdavserverReadObjectEventArgs : EventArgs {
		internal string Charset = null;

		internal long _ConnectionID = 0;
		/// <summary>
		/// Identifies the client who issued the request.
		/// </summary>
		public long ConnectionID {
			get { return _ConnectionID; }
		}

		/// <summary>
		/// Size is an int, so a single read reports at most int.MaxValue bytes.
		/// </summary>
		internal int _Size = 0;
		/// <summary>
		/// Size of the data pointed to by Buffer.
		/// </summary>
		public int Size {
			get { return _Size; }
		}

		internal int _OperationStatus = 0;
		/// <summary>
		/// Describes the status of this call.
		/// </summary>
		public int OperationStatus {
			get { return _OperationStatus; }
			set { _OperationStatus = value; }
		}
		public WebdavserverReadObjectEventArgs() { }
	}
	public class WebdavserverRefreshLockEventArgs : EventArgs {
		internal string Charset = null;

		internal long _ConnectionID = 0;
		/// <summary>
		/// Identifies the client who issued the request.
		/// </summary>
		public long ConnectionID {
			get { return _ConnectionID; }
		}

		internal string _Path = null;
		/// <summary>
		/// Specifies the name of the locked object.
		/// </summary>
		public string Path {
			get { return _Path; }
		}

		internal string _Token = null;
		/// <summary>
		/// Specifies the opaque lock token (LOCK URI) that has been assigned to this lock.
		/// </summary>
		public string Token {
			get { return _Token; }
		}

		internal long _Timeout = 0;
		/// <summary>
		/// Contains the timeout preference supplied by the client.
		/// </summary>
		/// <remarks>
		/// This parameter contains the timeout preference supplied by the
		/// client with this particular lock refresh request.
		/// </remarks>
		public long Timeout {
			get { return _Timeout; }
		}

		/// <summary>
		/// LockFound defaults to false, so a refresh counts as unknown unless the handler confirms
		/// that the lock exists and belongs to this client.
		/// </summary>
		internal bool _LockFound = false;
		/// <summary>
		/// This parameter must be set to True if the application found this lock for this particular client.
		/// </summary>
		/// <remarks>
		/// This parameter must be set to True if the application found this lock for
		/// this particular client, belonging to this particular client, and valid. If
		/// the lock is not found or it does not belong to this client, set the parameter
		/// to False.
		/// </remarks>
		public bool LockFound {
			get { return _LockFound; }
			set { _LockFound = value; }
		}
		public WebdavserverRefreshLockEventArgs() { }
	}
	public class WebdavserverRemoveObjectEventArgs : EventArgs {
		internal string Charset = null;

		internal long _ConnectionID = 0;
		/// <summary>
		/// Identifies the client who issued the request.
		/// </summary>
		public long ConnectionID {
			get { return _ConnectionID; }
		}

		internal string _Path = null;
		/// <summary>
		/// Specifies the name of the file or directory to remove.
		/// </summary>
		public string Path {
			get { return _Path; }
		}

		internal int _OperationStatus = 0;
		/// <summary>
		/// Describes the status of this call.
		/// </summary>
		public int OperationStatus {
			get { return _OperationStatus; }
			set { _OperationStatus = value; }
		}
		public WebdavserverRemoveObjectEventArgs() { }
	}
}
