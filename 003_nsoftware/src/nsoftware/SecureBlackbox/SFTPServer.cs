/*
 * Wraps a core SFTP server component in a class that can sit on a designer surface. The
 * constructor builds Core.SftpServerComponent, passing this instance (which implements
 * Core.ISftpServerEvents) and a fresh lock object, and applies default settings. Properties
 * forward each read and write to that core object. Public methods forward operations to it after a
 * license check that runs once per instance. The Fire methods raise the public events: each copies
 * values into a new args object, runs the handler, converts handler exceptions into errors
 * reported through OnError and obj.SetError, and copies changed values back into one-element
 * arrays. Start, Stop and Cleanup also have Task-based forms that allow one pending call at a time
 * and report through the matching Completed event.
 */
using System;
using System.ComponentModel;

namespace nsoftware.SecureBlackbox {
	public class SFTPServer : IDisposable, Core.ISftpServerEvents, Core.ISupercoreEvents {
		/// <summary>
		/// The core component behind this wrapper. Every property accessor and public method
		/// forwards to it. Every Fire method reads its GetName() for Charset and passes handler
		/// failures to its SetError, so all of them assume the constructor got far enough to create
		/// it. MyDispose disposes it but leaves the reference in the field.
		/// </summary>
		private Core.SftpServerComponent obj;
		/// <summary>
		/// Lock object created for each instance and handed to the core constructor together with
		/// this instance.
		/// </summary>
		private object syncObj;
		/// <summary>
		/// Key string passed to CheckLicense by the deferred check in the public methods. It is
		/// filled from the constructor argument on the key path, by the RuntimeLicense getter's
		/// lookup, or by its setter. It may still be null when the first method runs.
		/// </summary>
		private string rtk;
		/// <summary>
		/// Becomes true once CheckLicense has returned without throwing, or when the feature-flag
		/// path in the constructor skips the check. After that no public method calls CheckLicense
		/// again. Setting RuntimeLicense later does not clear it, so a new key is not checked
		/// again.
		/// </summary>
		private bool rtk_pass;
		private static readonly object licenseManagerLock = new object();
		/// <summary>
		/// Disposed and set to null by MyDispose when present, so a second dispose skips it.
		/// </summary>
		private System.ComponentModel.License lob;
		private static object httpCtx = null;
		private static object GetHttpContextBase() { return null; }
		/// <summary>
		/// Returns httpCtx when it holds a value; otherwise it returns the result of
		/// GetHttpContextBase, which is null here. The catch turns any exception from either step
		/// into a null result instead of letting it reach the caller.
		/// </summary>
		private static object GetHttpContext() {
			try {
				return httpCtx ?? GetHttpContextBase();
			} catch (Exception) { // @suppress(db2/dontcatchtoplevelexceptions)
				return null;
			}
		}

		/// <summary>
		/// No container and no key. Unless Core.FeatureFlags.IsSupported() returns true, the
		/// license check waits for the first public method call and uses whatever rtk holds at that
		/// moment.
		/// </summary>
		public SFTPServer() : this(null, null)
		{ }

		/// <summary>
		/// Passes the key to the full constructor, which checks it at once when the feature-flag
		/// path does not apply. A failing check throws out of the constructor.
		/// </summary>
		public SFTPServer(string rtk) : this(null, rtk)
		{ }

		/// <summary>
		/// Registers with a designer container but supplies no key, so licensing is settled later,
		/// exactly as with the parameterless constructor.
		/// </summary>
		public SFTPServer(System.ComponentModel.IContainer container) : this(container, null)
		{ }

		/// <summary>
		/// Every public constructor chains here. A handle for the component joins the designer
		/// container before the core object exists, so the container disposes it even if the setup
		/// below fails.
		/// </summary>
		public SFTPServer(System.ComponentModel.IContainer container, string rtk) : base() {
			if(container != null){
				container.Add(new ContainerHandle(this));
			}
			// Runs before the try block, so an exception here leaves the constructor before
			// syncObj or the core object exist.
			Neo.NeoOuterLayerEndpoint.ConnectToSupercore();

			// Only SecureBlackboxErrorBase is caught. If one setter throws, the setters after it
			// are skipped and construction moves on to the license steps with the defaults partly
			// applied. If the core constructor itself throws, obj stays null.
			try {
				syncObj = new object();
				obj = new Core.SftpServerComponent(this, syncObj);
				// These starting values mirror the DefaultValue attributes on AuthTypes, BaseDir,
				// Capabilities, CompressionLevel, FIPSMode, ForceCompression, Host,
				// MaxSFTPVersion, MinSFTPVersion, Port, ReadOnly and UseUTF8. The designer leaves
				// out any property whose value equals its DefaultValue. A change here must
				// therefore be matched in the attribute, or designed forms will silently stop
				// writing the value they rely on.
				obj.SetAuthenticationTypes(30);
				obj.SetSftpBaseDir("");
				obj.SetAllowedModes(1);
				obj.SetCompressionLevel(9);
				// SetDirty is the setter behind the FIPSMode property, so this starts FIPSMode at
				// false.
				obj.SetDirty(false);
				obj.SetForceCompression(false);
				obj.SetHost("");
				obj.SetMaxVersion(6);
				obj.SetMinVersion(0);
				obj.SetPort(22);
				obj.SetReadOnly(false);
				obj.SetUseUtf8(false);
			} catch (Core.SecureBlackboxErrorBase ex0) {
			}
			// When the feature flag reports support, the instance is marked as licensed
			// immediately. On this path a key given to the constructor is neither stored in rtk
			// nor sent to the endpoint.
			if (Core.FeatureFlags.IsSupported()) {
				rtk_pass = true;
				return;
			}
			// Key path. The key is stored before it is checked, so if CheckLicense throws, rtk
			// keeps the key, rtk_pass stays false and the exception leaves the constructor. With a
			// null key nothing happens here, and rtk_pass stays false until a public method runs
			// the check.
			if (rtk != null) {
				this.rtk = rtk;
				Core.RuntimeKeyStore.CheckLicense(800, typeof(SFTPServer), rtk);
				rtk_pass = true;
				// The key reaches the endpoint only after CheckLicense has returned without
				// throwing.
				Neo.NeoOuterLayerEndpoint.SetRtk(rtk);
				return;
			}
		} // SFTPServer

		/// <summary>
		/// Name of the pending Task-based call, or empty when none is pending. CleanupAsync,
		/// StartAsync and StopAsync share this one field, so a pending StartAsync also blocks
		/// StopAsync and CleanupAsync. The task clears it in its finally block before raising the
		/// completion event.
		/// </summary>
		private string asyncMethodName = "";

		/// <summary>
		/// Releases lob first and then the core object. obj is not set to null, so a second Dispose
		/// call reaches obj.Dispose again, while lob is skipped because it is already null.
		/// </summary>
		private void MyDispose() {
			if (lob != null) {
				lob.Dispose();
				lob = null;
			}
			if (obj != null) {
				obj.Dispose();
			}
		}

		/// <summary>
		/// Cleanup happens only when disposing is true. A derived class that overrides this must
		/// call the base method, or the core object is never released.
		/// </summary>
		protected virtual void Dispose(bool disposing) {
			if(disposing) {
				MyDispose();
			}
		} // Dispose(bool disposing)

		/// <summary>
		/// Public entry point of the dispose pattern. It runs the managed cleanup and tells the
		/// garbage collector that no finalizer call is needed for this instance.
		/// </summary>
		public void Dispose() {
			Dispose(true);
			GC.SuppressFinalize(this);
		} // Dispose()

		/// <summary>
		/// Hidden from the property grid. The getter can look up a key by itself, and any key it
		/// ends up with is also pushed to Neo.NeoOuterLayerEndpoint.
		/// </summary>
		[Browsable(false), DefaultValue(""), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Category("SFTPServer"), Description("Runtime license key (derived automatically from the development license).")]
		public string RuntimeLicense {
			get {
				// A non-empty cached key is returned without another lookup or endpoint call.
				if(rtk != null && rtk.Length > 0) {
					return rtk;
				}
				// Any exception from the lookup is ignored, and rtk keeps its previous value. That
				// value is null or empty here, because the early return above did not fire.
				try {
					int status = 0;
					// The lookup result replaces rtk even when it is null. status is passed by
					// reference, but its value is not examined afterwards.
					rtk = Core.RuntimeKeyStore.GetLicense(800, typeof(SFTPServer), ref status);
				} catch(Exception ex0) {
				}
				// Only a non-empty key is forwarded. An empty lookup result is still returned
				// below without touching the endpoint.
				if( !String.IsNullOrEmpty(rtk) ) {
					Neo.NeoOuterLayerEndpoint.SetRtk(rtk);
				}
				// Null becomes "", so callers never receive null. For example, a lookup that
				// returns null yields "", and the next read repeats the lookup.
				if(rtk != null) {
					return rtk;
				}
				return "";
			}
			set {
				// The single dash is a sentinel. It clears the cached key and sends an empty key
				// to the endpoint, and the next read of the property then looks a key up again.
				if(value == "-") {
					rtk = null;
					Neo.NeoOuterLayerEndpoint.SetRtk("");
					return;
				}
				// Null or empty assignments are ignored and the current key is kept. Any other
				// value replaces rtk and goes to the endpoint, but rtk_pass is left unchanged.
				if(value != null && value.Length > 0) {
					rtk = value;
					Neo.NeoOuterLayerEndpoint.SetRtk(rtk);
				}
			}
		}

		#region Events

		/// <summary>
		/// Each event below has a Fire method in the Event invocation region that builds its args
		/// and raises it. A handler exception never leaves a Fire method as such: it is wrapped,
		/// reported through OnError and handed to the core with SetError.
		/// </summary>
		[Description("Allows to work with underlying SBB component.")]
		public event OnSupercoreInterceptHandler OnSupercoreIntercept;
		public delegate void OnSupercoreInterceptHandler(object sender, SFTPServerSupercoreInterceptEventArgs e);
		[Description("This event is fired when new incoming connection is accepted.")]
		public event OnAcceptHandler OnAccept;
		public delegate void OnAcceptHandler(object sender, SFTPServerAcceptEventArgs e);
		[Description("This event indicates completion of directory creation request.")]
		public event OnAfterCreateDirectoryHandler OnAfterCreateDirectory;
		public delegate void OnAfterCreateDirectoryHandler(object sender, SFTPServerAfterCreateDirectoryEventArgs e);
		[Description("This event indicates completion of file removal request.")]
		public event OnAfterRemoveHandler OnAfterRemove;
		public delegate void OnAfterRemoveHandler(object sender, SFTPServerAfterRemoveEventArgs e);
		[Description("This event indicates completion of a file rename operation.")]
		public event OnAfterRenameFileHandler OnAfterRenameFile;
		public delegate void OnAfterRenameFileHandler(object sender, SFTPServerAfterRenameFileEventArgs e);
		[Description("This event indicates completion of file attributes request.")]
		public event OnAfterRequestAttributesHandler OnAfterRequestAttributes;
		public delegate void OnAfterRequestAttributesHandler(object sender, SFTPServerAfterRequestAttributesEventArgs e);
		[Description("This event indicates completion of a set attributes request.")]
		public event OnAfterSetAttributesHandler OnAfterSetAttributes;
		public delegate void OnAfterSetAttributesHandler(object sender, SFTPServerAfterSetAttributesEventArgs e);
		[Description("Reports a user authentication attempt.")]
		public event OnAuthAttemptHandler OnAuthAttempt;
		public delegate void OnAuthAttemptHandler(object sender, SFTPServerAuthAttemptEventArgs e);
		[Description("Reports user authentication failure.")]
		public event OnAuthFailedHandler OnAuthFailed;
		public delegate void OnAuthFailedHandler(object sender, SFTPServerAuthFailedEventArgs e);
		[Description("This event is fired on password authentication attempt from a client.")]
		public event OnAuthPasswordHandler OnAuthPassword;
		public delegate void OnAuthPasswordHandler(object sender, SFTPServerAuthPasswordEventArgs e);
		[Description("This event is fired on public key authentication attempt from a client.")]
		public event OnAuthPublicKeyHandler OnAuthPublicKey;
		public delegate void OnAuthPublicKeyHandler(object sender, SFTPServerAuthPublicKeyEventArgs e);
		[Description("Reports a successful user authentication.")]
		public event OnAuthSucceededHandler OnAuthSucceeded;
		public delegate void OnAuthSucceededHandler(object sender, SFTPServerAuthSucceededEventArgs e);
		[Description("This event is fired when a client requests to create a directory.")]
		public event OnBeforeCreateDirectoryHandler OnBeforeCreateDirectory;
		public delegate void OnBeforeCreateDirectoryHandler(object sender, SFTPServerBeforeCreateDirectoryEventArgs e);
		[Description("This event is fired when a download file request is received.")]
		public event OnBeforeDownloadFileHandler OnBeforeDownloadFile;
		public delegate void OnBeforeDownloadFileHandler(object sender, SFTPServerBeforeDownloadFileEventArgs e);
		[Description("This event is fired when a client requests to find files and folders in Path.")]
		public event OnBeforeFindHandler OnBeforeFind;
		public delegate void OnBeforeFindHandler(object sender, SFTPServerBeforeFindEventArgs e);
		[Description("This event is fired when a client requests to set up client-side (local) forwarding channel.")]
		public event OnBeforeOpenClientForwardingHandler OnBeforeOpenClientForwarding;
		public delegate void OnBeforeOpenClientForwardingHandler(object sender, SFTPServerBeforeOpenClientForwardingEventArgs e);
		[Description("This event is fired when a client requests a command channel.")]
		public event OnBeforeOpenCommandHandler OnBeforeOpenCommand;
		public delegate void OnBeforeOpenCommandHandler(object sender, SFTPServerBeforeOpenCommandEventArgs e);
		[Description("This event is fired when the server has received an incoming connection and needs to set up server-side (remote) forwarding channel.")]
		public event OnBeforeOpenServerForwardingHandler OnBeforeOpenServerForwarding;
		public delegate void OnBeforeOpenServerForwardingHandler(object sender, SFTPServerBeforeOpenServerForwardingEventArgs e);
		[Description("This event is fired when a client requests a shell channel.")]
		public event OnBeforeOpenShellHandler OnBeforeOpenShell;
		public delegate void OnBeforeOpenShellHandler(object sender, SFTPServerBeforeOpenShellEventArgs e);
		[Description("This event is fired when a client requests to delete a file or directory.")]
		public event OnBeforeRemoveHandler OnBeforeRemove;
		public delegate void OnBeforeRemoveHandler(object sender, SFTPServerBeforeRemoveEventArgs e);
		[Description("This event is fired when a client requests to rename a file.")]
		public event OnBeforeRenameFileHandler OnBeforeRenameFile;
		public delegate void OnBeforeRenameFileHandler(object sender, SFTPServerBeforeRenameFileEventArgs e);
		[Description("This event is fired when a client requests to get file attributes.")]
		public event OnBeforeRequestAttributesHandler OnBeforeRequestAttributes;
		public delegate void OnBeforeRequestAttributesHandler(object sender, SFTPServerBeforeRequestAttributesEventArgs e);
		[Description("This event is fired when a client requests to set file attributes.")]
		public event OnBeforeSetAttributesHandler OnBeforeSetAttributes;
		public delegate void OnBeforeSetAttributesHandler(object sender, SFTPServerBeforeSetAttributesEventArgs e);
		[Description("This event is fired when an upload file request is received.")]
		public event OnBeforeUploadFileHandler OnBeforeUploadFile;
		public delegate void OnBeforeUploadFileHandler(object sender, SFTPServerBeforeUploadFileEventArgs e);
		[Description("This event is fired when a client has closed a previously opened forwarding channel.")]
		public event OnCloseClientForwardingHandler OnCloseClientForwarding;
		public delegate void OnCloseClientForwardingHandler(object sender, SFTPServerCloseClientForwardingEventArgs e);
		[Description("This event is fired when a client has closed a previously opened SSH command channel.")]
		public event OnCloseCommandHandler OnCloseCommand;
		public delegate void OnCloseCommandHandler(object sender, SFTPServerCloseCommandEventArgs e);
		[Description("This event instructs the application to close an opened file.")]
		public event OnCloseFileHandler OnCloseFile;
		public delegate void OnCloseFileHandler(object sender, SFTPServerCloseFileEventArgs e);
		[Description("This event is fired when a client has closed a previously opened forwarding channel.")]
		public event OnCloseServerForwardingHandler OnCloseServerForwarding;
		public delegate void OnCloseServerForwardingHandler(object sender, SFTPServerCloseServerForwardingEventArgs e);
		[Description("This event is fired when a client has closed a previously opened shell channel.")]
		public event OnCloseShellHandler OnCloseShell;
		public delegate void OnCloseShellHandler(object sender, SFTPServerCloseShellEventArgs e);
		[Description("This event is fired when a remote connection has been established.")]
		public event OnConnectHandler OnConnect;
		public delegate void OnConnectHandler(object sender, SFTPServerConnectEventArgs e);
		[Description("This event instructs the application to create a directory.")]
		public event OnCreateDirectoryHandler OnCreateDirectory;
		public delegate void OnCreateDirectoryHandler(object sender, SFTPServerCreateDirectoryEventArgs e);
		[Description("This event is fired when a client has disconnected.")]
		public event OnDisconnectHandler OnDisconnect;
		public delegate void OnDisconnectHandler(object sender, SFTPServerDisconnectEventArgs e);
		/// <summary>
		/// Raised for errors the core reports through FireError. It is also raised for exceptions
		/// thrown by the handlers of the other events; in that case only ErrorCode and Description
		/// are filled.
		/// </summary>
		[Description("Information about errors during data delivery.")]
		public event OnErrorHandler OnError;
		public delegate void OnErrorHandler(object sender, SFTPServerErrorEventArgs e);
		[Description("Handles remote or external signing initiated by the server protocol.")]
		public event OnExternalSignHandler OnExternalSign;
		public delegate void OnExternalSignHandler(object sender, SFTPServerExternalSignEventArgs e);
		[Description("This event signifies the completion of a custom file listing operation.")]
		public event OnFindCloseHandler OnFindClose;
		public delegate void OnFindCloseHandler(object sender, SFTPServerFindCloseEventArgs e);
		[Description("This event signifies the start of the custom file listing retrieval mechanism.")]
		public event OnFindFirstHandler OnFindFirst;
		public delegate void OnFindFirstHandler(object sender, SFTPServerFindFirstEventArgs e);
		[Description("This event retrieves the next entry of a custom file listing.")]
		public event OnFindNextHandler OnFindNext;
		public delegate void OnFindNextHandler(object sender, SFTPServerFindNextEventArgs e);
		[Description("Fires when the server has started accepting connections on a local port.")]
		public event OnListeningStartedHandler OnListeningStarted;
		public delegate void OnListeningStartedHandler(object sender, SFTPServerListeningStartedEventArgs e);
		[Description("Fires when the server has stopped accepting connections on a local port.")]
		public event OnListeningStoppedHandler OnListeningStopped;
		public delegate void OnListeningStoppedHandler(object sender, SFTPServerListeningStoppedEventArgs e);
		[Description("This event notifies the application about an underlying control flow event.")]
		public event OnNotificationHandler OnNotification;
		public delegate void OnNotificationHandler(object sender, SFTPServerNotificationEventArgs e);
		[Description("This event is fired when a client opens a client-side (local) forwarding channel.")]
		public event OnOpenClientForwardingHandler OnOpenClientForwarding;
		public delegate void OnOpenClientForwardingHandler(object sender, SFTPServerOpenClientForwardingEventArgs e);
		[Description("This event is fired when a client has opened an SSH command channel.")]
		public event OnOpenCommandHandler OnOpenCommand;
		public delegate void OnOpenCommandHandler(object sender, SFTPServerOpenCommandEventArgs e);
		[Description("This event instructs the application to handle the file open request.")]
		public event OnOpenFileHandler OnOpenFile;
		public delegate void OnOpenFileHandler(object sender, SFTPServerOpenFileEventArgs e);
		[Description("This event is fired when the server opens a server-side (remote) forwarding channel.")]
		public event OnOpenServerForwardingHandler OnOpenServerForwarding;
		public delegate void OnOpenServerForwardingHandler(object sender, SFTPServerOpenServerForwardingEventArgs e);
		[Description("This event is fired when a client has opened a shell channel.")]
		public event OnOpenShellHandler OnOpenShell;
		public delegate void OnOpenShellHandler(object sender, SFTPServerOpenShellEventArgs e);
		[Description("This event is fired when a file read request is received.")]
		public event OnReadFileHandler OnReadFile;
		public delegate void OnReadFileHandler(object sender, SFTPServerReadFileEventArgs e);
		[Description("This event is fired when a client requests to delete a file or directory.")]
		public event OnRemoveHandler OnRemove;
		public delegate void OnRemoveHandler(object sender, SFTPServerRemoveEventArgs e);
		[Description("This event is fired when a client requests to rename a file.")]
		public event OnRenameFileHandler OnRenameFile;
		public delegate void OnRenameFileHandler(object sender, SFTPServerRenameFileEventArgs e);
		[Description("This event is fired when a get file attributes request is received.")]
		public event OnRequestAttributesHandler OnRequestAttributes;
		public delegate void OnRequestAttributesHandler(object sender, SFTPServerRequestAttributesEventArgs e);
		[Description("This event is fired when the client cancels a previously negotiated server-side (remote) forwarding.")]
		public event OnServerForwardingCancelHandler OnServerForwardingCancel;
		public delegate void OnServerForwardingCancelHandler(object sender, SFTPServerServerForwardingCancelEventArgs e);
		[Description("This event is fired when the client rejects the server request to establish a server forwarding channel.")]
		public event OnServerForwardingOpenFailedHandler OnServerForwardingOpenFailed;
		public delegate void OnServerForwardingOpenFailedHandler(object sender, SFTPServerServerForwardingOpenFailedEventArgs e);
		[Description("This event is fired when the client requests the server to set up  server-side (remote) forwarding.")]
		public event OnServerForwardingRequestHandler OnServerForwardingRequest;
		public delegate void OnServerForwardingRequestHandler(object sender, SFTPServerServerForwardingRequestEventArgs e);
		[Description("Reports session closure.")]
		public event OnSessionClosedHandler OnSessionClosed;
		public delegate void OnSessionClosedHandler(object sender, SFTPServerSessionClosedEventArgs e);
		[Description("This event is fired when a new session is established.")]
		public event OnSessionEstablishedHandler OnSessionEstablished;
		public delegate void OnSessionEstablishedHandler(object sender, SFTPServerSessionEstablishedEventArgs e);
		[Description("This event is fired when an set file attributes request is received.")]
		public event OnSetAttributesHandler OnSetAttributes;
		public delegate void OnSetAttributesHandler(object sender, SFTPServerSetAttributesEventArgs e);
		[Description("This event is fired when a client requests the server to translate a path to its absolute form.")]
		public event OnTranslatePathHandler OnTranslatePath;
		public delegate void OnTranslatePathHandler(object sender, SFTPServerTranslatePathEventArgs e);
		[Description("This event is fired when a file write request is received.")]
		public event OnWriteFileHandler OnWriteFile;
		public delegate void OnWriteFileHandler(object sender, SFTPServerWriteFileEventArgs e);
		/// <summary>
		/// The three Completed events are raised by the Task-based methods from the task's thread,
		/// not the caller's. Whether a handler is attached decides how a core error surfaces. With
		/// a handler, the error goes into the args and the task completes normally. Without one,
		/// the task faults.
		/// </summary>
		public event OnCleanupCompletedHandler CleanupCompleted;
		public delegate void OnCleanupCompletedHandler(object sender, SFTPServerAsyncCompletedEventArgs e);
		public event OnStartCompletedHandler StartCompleted;
		public delegate void OnStartCompletedHandler(object sender, SFTPServerAsyncCompletedEventArgs e);
		public event OnStopCompletedHandler StopCompleted;
		public delegate void OnStopCompletedHandler(object sender, SFTPServerAsyncCompletedEventArgs e);
		#endregion Events

		#region Event invocation

		/// <summary>
		/// Pattern shared by every Fire method: return at once when no handler is attached;
		/// otherwise fill a new args object, call the handler, and on any exception wrap it in
		/// Core.SecureBlackboxErrorBase with code -1 and a message naming the event. This one
		/// passes opId, id and the object through and returns nothing to its caller.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSupercoreIntercept(int opId, string id, object sbbObj) {
			if (OnSupercoreIntercept != null) {
				SFTPServerSupercoreInterceptEventArgs args = new SFTPServerSupercoreInterceptEventArgs();
				// Charset on every args object comes from obj.GetName() at the moment the event
				// fires.
				args.Charset = this.obj.GetName();
				args._opId = opId;
				args._id = id;
				args._obj = sbbObj;
				try {
					OnSupercoreIntercept(this, args);
				} catch (Exception ex1) { // @suppress(db2/dontcatchtoplevelexceptions)
					// The wrapper keeps the handler's exception and prefixes its message. For
					// example, a handler throwing "boom" yields "An unhandled error occurred in
					// the SupercoreIntercept event handler: boom".
					Core.SecureBlackboxErrorBase ex2 = new Core.SecureBlackboxErrorBase(ex1, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + ex1.Message);
					// The OnError args built here carry only ErrorCode and Description.
					// ConnectionID, Fatal and Remote keep their default values, and Charset is not
					// set.
					if (this.OnError != null) {
						SFTPServerErrorEventArgs eargs = new SFTPServerErrorEventArgs();
						eargs._ErrorCode = ex2.GetErrorCode();
						eargs._Description = ex2.GetDescription();
						this.OnError(this, eargs);
					}
					// SetError runs whether or not OnError has a handler, so the core receives the
					// failure either way. An exception thrown by the OnError handler itself is not
					// caught here; it leaves this method and SetError is skipped.
					this.obj.SetError(ex2);
				}
			}
		}

		/// <summary>
		/// accept is a one-element array used as an in/out slot: element 0 seeds Accept and
		/// receives the handler's decision. With no handler attached, the array is not touched and
		/// the caller's value stands. A null or empty array throws only when a handler is attached.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireAccept(string remoteAddress, int remotePort, bool[] accept) {
			if (OnAccept != null) {
				SFTPServerAcceptEventArgs args = new SFTPServerAcceptEventArgs();
				args.Charset = this.obj.GetName();
				args._RemoteAddress = remoteAddress;
				args._RemotePort = remotePort;
				args._Accept = accept[0];
				try {
					OnAccept(this, args);
				} catch (Exception ex1) { // @suppress(db2/dontcatchtoplevelexceptions)
					Core.SecureBlackboxErrorBase ex2 = new Core.SecureBlackboxErrorBase(ex1, -1, "An unhandled error occurred in the Accept event handler: " + ex1.Message);
					if (this.OnError != null) {
						SFTPServerErrorEventArgs eargs = new SFTPServerErrorEventArgs();
						eargs._ErrorCode = ex2.GetErrorCode();
						eargs._Description = ex2.GetDescription();
						this.OnError(this, eargs);
					}
					this.obj.SetError(ex2);
				}
				// Copied back after the try/catch, so a value the handler set before throwing
				// still reaches the caller. Example: accept[0] is true, the handler sets Accept to
				// false and then throws. The error is reported, and accept[0] ends up false.
				accept[0] = args._Accept;
			}
		}

		/// <summary>
		/// Reports the result of a directory creation for one connection. operationStatus[0] enters
		/// as OperationStatus, and whatever the handler leaves there is written back into the same
		/// element.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireAfterCreateDirectory(long connectionID, string path, int[] operationStatus) {
			if (OnAfterCreateDirectory != null) {
				SFTPServerAfterCreateDirectoryEventArgs args = new SFTPServerAfterCreateDirectoryEventArgs();
				args.Charset = this.obj.GetName();
				args._ConnectionID = connectionID;
				args._Path = path;
				args._OperationStatus = operationStatus[0];
				try {
					OnAfterCreateDirectory(this, args);
				} catch (Exception ex1) { // @suppress(db2/dontcatchtoplevelexceptions)
					Core.SecureBlackboxErrorBase ex2 = new Core.SecureBlackboxErrorBase(ex1, -1, "An unhandled error occurred in the AfterCreateDirectory event handler: " + ex1.Message);
					if (this.OnError != null) {
						SFTPServerErrorEventArgs eargs = new SFTPServerErrorEventArgs();
						eargs._ErrorCode = ex2.GetErrorCode();
						eargs._Description = ex2.GetDescription();
						this.OnError(this, eargs);
					}
					this.obj.SetError(ex2);
				}
				operationStatus[0] = args._OperationStatus;
			}
		}

		/// <summary>
		/// Same status round trip as FireAfterCreateDirectory, for the path of a removal request.
		/// With no handler attached, operationStatus is neither read nor written.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireAfterRemove(long connectionID, string path, int[] operationStatus) {
			if (OnAfterRemove != null) {
				SFTPServerAfterRemoveEventArgs args = new SFTPServerAfterRemoveEventArgs();
				args.Charset = this.obj.GetName();
				args._ConnectionID = connectionID;
				args._Path = path;
				args._OperationStatus = operationStatus[0];
				try {
					OnAfterRemove(this, args);
				} catch (Exception ex1) { // @suppress(db2/dontcatchtoplevelexceptions)
					Core.SecureBlackboxErrorBase ex2 = new Core.SecureBlackboxErrorBase(ex1, -1, "An unhandled error occurred in the AfterRemove event handler: " + ex1.Message);
					if (this.OnError != null) {
						SFTPServerErrorEventArgs eargs = new SFTPServerErrorEventArgs();
						eargs._ErrorCode = ex2.GetErrorCode();
						eargs._Description = ex2.GetDescription();
						this.OnError(this, eargs);
					}
					this.obj.SetError(ex2);
				}
				operationStatus[0] = args._OperationStatus;
			}
		}

		/// <summary>
		/// Both the old and the new path are passed in as input only. Only OperationStatus flows
		/// back, into operationStatus[0].
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireAfterRenameFile(long connectionID, string oldPath, string newPath, int[] operationStatus) {
			if (OnAfterRenameFile != null) {
				SFTPServerAfterRenameFileEventArgs args = new SFTPServerAfterRenameFileEventArgs();
				args.Charset = this.obj.GetName();
				args._ConnectionID = connectionID;
				args._OldPath = oldPath;
				args._NewPath = newPath;
				args._OperationStatus = operationStatus[0];
				try {
					OnAfterRenameFile(this, args);
				} catch (Exception ex1) { // @suppress(db2/dontcatchtoplevelexceptions)
					Core.SecureBlackboxErrorBase ex2 = new Core.SecureBlackboxErrorBase(ex1, -1, "An unhandled error occurred in the AfterRenameFile event handler: " + ex1.Message);
					if (this.OnError != null) {
						SFTPServerErrorEventArgs eargs = new SFTPServerErrorEventArgs();
						eargs._ErrorCode = ex2.GetErrorCode();
						eargs._Description = ex2.GetDescription();
						this.OnError(this, eargs);
					}
					this.obj.SetError(ex2);
				}
				operationStatus[0] = args._OperationStatus;
			}
		}

		/// <summary>
		/// Only the path identifies the target here, while FireRequestAttributes also carries a
		/// handle. The status round trip is the same as in the other After methods.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireAfterRequestAttributes(long connectionID, string path, int[] operationStatus) {
			if (OnAfterRequestAttributes != null) {
				SFTPServerAfterRequestAttributesEventArgs args = new SFTPServerAfterRequestAttributesEventArgs();
				args.Charset = this.obj.GetName();
				args._ConnectionID = connectionID;
				args._Path = path;
				args._OperationStatus = operationStatus[0];
				try {
					OnAfterRequestAttributes(this, args);
				} catch (Exception ex1) { // @suppress(db2/dontcatchtoplevelexceptions)
					Core.SecureBlackboxErrorBase ex2 = new Core.SecureBlackboxErrorBase(ex1, -1, "An unhandled error occurred in the AfterRequestAttributes event handler: " + ex1.Message);
					if (this.OnError != null) {
						SFTPServerErrorEventArgs eargs = new SFTPServerErrorEventArgs();
						eargs._ErrorCode = ex2.GetErrorCode();
						eargs._Description = ex2.GetDescription();
						this.OnError(this, eargs);
					}
					this.obj.SetError(ex2);
				}
				operationStatus[0] = args._OperationStatus;
			}
		}

		/// <summary>
		/// Status round trip for a completed attribute change on path. The handler's
		/// OperationStatus replaces operationStatus[0] even if the handler threw.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireAfterSetAttributes(long connectionID, string path, int[] operationStatus) {
			if (OnAfterSetAttributes != null) {
				SFTPServerAfterSetAttributesEventArgs args = new SFTPServerAfterSetAttributesEventArgs();
				args.Charset = this.obj.GetName();
				args._ConnectionID = connectionID;
				args._Path = path;
				args._OperationStatus = operationStatus[0];
				try {
					OnAfterSetAttributes(this, args);
				} catch (Exception ex1) { // @suppress(db2/dontcatchtoplevelexceptions)
					Core.SecureBlackboxErrorBase ex2 = new Core.SecureBlackboxErrorBase(ex1, -1, "An unhandled error occurred in the AfterSetAttributes event handler: " + ex1.Message);
					if (this.OnError != null) {
						SFTPServerErrorEventArgs eargs = new SFTPServerErrorEventArgs();
						eargs._ErrorCode = ex2.GetErrorCode();
						eargs._Description = ex2.GetDescription();
						this.OnError(this, eargs);
					}
					this.obj.SetError(ex2);
				}
				operationStatus[0] = args._OperationStatus;
			}
		}

		/// <summary>
		/// Lets the handler decide on an authentication attempt. Accept starts from accept[0] and
		/// is copied back, while username and authType are input only. Example: with accept[0]
		/// false and a handler that sets Accept to true, the caller sees accept[0] as true.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireAuthAttempt(long connectionID, string username, int authType, bool[] accept) {
			if (OnAuthAttempt != null) {
				SFTPServerAuthAttemptEventArgs args = new SFTPServerAuthAttemptEventArgs();
				args.Charset = this.obj.GetName();
				args._ConnectionID = connectionID;
				args._Username = username;
				args._AuthType = authType;
				args._Accept = accept[0];
				try {
					OnAuthAttempt(this, args);
				} catch (Exception ex1) { // @suppress(db2/dontcatchtoplevelexceptions)
					Core.SecureBlackboxErrorBase ex2 = new Core.SecureBlackboxErrorBase(ex1, -1, "An unhandled error occurred in the AuthAttempt event handler: " + ex1.Message);
					if (this.OnError != null) {
						SFTPServerErrorEventArgs eargs = new SFTPServerErrorEventArgs();
						eargs._ErrorCode = ex2.GetErrorCode();
						eargs._Description = ex2.GetDescription();
						this.OnError(this, eargs);
					}
					this.obj.SetError(ex2);
				}
				accept[0] = args._Accept;
			}
		}

		/// <summary>
		/// Notification only. There are no array parameters, so nothing the handler sets on the
		/// args reaches the caller.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireAuthFailed(long connectionID, string username, int authType) {
			if (OnAuthFailed != null) {
				SFTPServerAuthFailedEventArgs args = new SFTPServerAuthFailedEventArgs();
				args.Charset = this.obj.GetName();
				args._ConnectionID = connectionID;
				args._Username = username;
				args._AuthType = authType;
				try {
					OnAuthFailed(this, args);
				} catch (Exception ex1) { // @suppress(db2/dontcatchtoplevelexceptions)
					Core.SecureBlackboxErrorBase ex2 = new Core.SecureBlackboxErrorBase(ex1, -1, "An unhandled error occurred in the AuthFailed event handler: " + ex1.Message);
					if (this.OnError != null) {
						SFTPServerErrorEventArgs eargs = new SFTPServerErrorEventArgs();
						eargs._ErrorCode = ex2.GetErrorCode();
						eargs._Description = ex2.GetDescription();
						this.OnError(this, eargs);
					}
					this.obj.SetError(ex2);
				}
			}
		}

		/// <summary>
		/// The password string is placed in the args for the handler to compare. Two slots come
		/// back: accept[0] from Accept and forceChangePassword[0] from ForceChangePassword. Both
		/// arrays need at least one element whenever a handler is attached.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireAuthPassword(long connectionID, string username, string password, bool[] accept, bool[] forceChangePassword) {
			if (OnAuthPassword != null) {
				SFTPServerAuthPasswordEventArgs args = new SFTPServerAuthPasswordEventArgs();
				args.Charset = this.obj.GetName();
				args._ConnectionID = connectionID;
				args._Username = username;
				args._Password = password;
				args._Accept = accept[0];
				args._ForceChangePassword = forceChangePassword[0];
				try {
					OnAuthPassword(this, args);
				} catch (Exception ex1) { // @suppress(db2/dontcatchtoplevelexceptions)
					Core.SecureBlackboxErrorBase ex2 = new Core.SecureBlackboxErrorBase(ex1, -1, "An unhandled error occurred in the AuthPassword event handler: " + ex1.Message);
					if (this.OnError != null) {
						SFTPServerErrorEventArgs eargs = new SFTPServerErrorEventArgs();
						eargs._ErrorCode = ex2.GetErrorCode();
						eargs._Description = ex2.GetDescription();
						this.OnError(this, eargs);
					}
					this.obj.SetError(ex2);
				}
				// Written back in this order after the try/catch. If the handler throws, both
				// slots still receive whatever it had set by then.
				accept[0] = args._Accept;
				forceChangePassword[0] = args._ForceChangePassword;
			}
		}

		/// <summary>
		/// The args carry only the connection and the user name, and Accept is copied back to
		/// accept[0]. The Key property separately reads obj.GetPendingKeyAuth().
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireAuthPublicKey(long connectionID, string username, bool[] accept) {
			if (OnAuthPublicKey != null) {
				SFTPServerAuthPublicKeyEventArgs args = new SFTPServerAuthPublicKeyEventArgs();
				args.Charset = this.obj.GetName();
				args._ConnectionID = connectionID;
				args._Username = username;
				args._Accept = accept[0];
				try {
					OnAuthPublicKey(this, args);
				} catch (Exception ex1) { // @suppress(db2/dontcatchtoplevelexceptions)
					Core.SecureBlackboxErrorBase ex2 = new Core.SecureBlackboxErrorBase(ex1, -1, "An unhandled error occurred in the AuthPublicKey event handler: " + ex1.Message);
					if (this.OnError != null) {
						SFTPServerErrorEventArgs eargs = new SFTPServerErrorEventArgs();
						eargs._ErrorCode = ex2.GetErrorCode();
						eargs._Description = ex2.GetDescription();
						this.OnError(this, eargs);
					}
					this.obj.SetError(ex2);
				}
				accept[0] = args._Accept;
			}
		}

		/// <summary>
		/// Like FireAuthFailed, a one-way notification carrying the connection, the user and the
		/// auth type.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireAuthSucceeded(long connectionID, string username, int authType) {
			if (OnAuthSucceeded != null) {
				SFTPServerAuthSucceededEventArgs args = new SFTPServerAuthSucceededEventArgs();
				args.Charset = this.obj.GetName();
				args._ConnectionID = connectionID;
				args._Username = username;
				args._AuthType = authType;
				try {
					OnAuthSucceeded(this, args);
				} catch (Exception ex1) { // @suppress(db2/dontcatchtoplevelexceptions)
					Core.SecureBlackboxErrorBase ex2 = new Core.SecureBlackboxErrorBase(ex1, -1, "An unhandled error occurred in the AuthSucceeded event handler: " + ex1.Message);
					if (this.OnError != null) {
						SFTPServerErrorEventArgs eargs = new SFTPServerErrorEventArgs();
						eargs._ErrorCode = ex2.GetErrorCode();
						eargs._Description = ex2.GetDescription();
						this.OnError(this, eargs);
					}
					this.obj.SetError(ex2);
				}
			}
		}

		/// <summary>
		/// action[0] is an in/out decision slot that the handler can change through Action. This
		/// class passes the integer through without checking its range. With no handler attached,
		/// action[0] keeps the caller's value.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireBeforeCreateDirectory(long connectionID, string path, int[] action) {
			if (OnBeforeCreateDirectory != null) {
				SFTPServerBeforeCreateDirectoryEventArgs args = new SFTPServerBeforeCreateDirectoryEventArgs();
				args.Charset = this.obj.GetName();
				args._ConnectionID = connectionID;
				args._Path = path;
				args._Action = action[0];
				try {
					OnBeforeCreateDirectory(this, args);
				} catch (Exception ex1) { // @suppress(db2/dontcatchtoplevelexceptions)
					Core.SecureBlackboxErrorBase ex2 = new Core.SecureBlackboxErrorBase(ex1, -1, "An unhandled error occurred in the BeforeCreateDirectory event handler: " + ex1.Message);
					if (this.OnError != null) {
						SFTPServerErrorEventArgs eargs = new SFTPServerErrorEventArgs();
						eargs._ErrorCode = ex2.GetErrorCode();
						eargs._Description = ex2.GetDescription();
						this.OnError(this, eargs);
					}
					this.obj.SetError(ex2);
				}
				action[0] = args._Action;
			}
		}

		/// <summary>
		/// Same action round trip as FireBeforeCreateDirectory, for a download request on path.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireBeforeDownloadFile(long connectionID, string path, int[] action) {
			if (OnBeforeDownloadFile != null) {
				SFTPServerBeforeDownloadFileEventArgs args = new SFTPServerBeforeDownloadFileEventArgs();
				args.Charset = this.obj.GetName();
				args._ConnectionID = connectionID;
				args._Path = path;
				args._Action = action[0];
				try {
					OnBeforeDownloadFile(this, args);
				} catch (Exception ex1) { // @suppress(db2/dontcatchtoplevelexceptions)
					Core.SecureBlackboxErrorBase ex2 = new Core.SecureBlackboxErrorBase(ex1, -1, "An unhandled error occurred in the BeforeDownloadFile event handler: " + ex1.Message);
					if (this.OnError != null) {
						SFTPServerErrorEventArgs eargs = new SFTPServerErrorEventArgs();
						eargs._ErrorCode = ex2.GetErrorCode();
						eargs._Description = ex2.GetDescription();
						this.OnError(this, eargs);
					}
					this.obj.SetError(ex2);
				}
				action[0] = args._Action;
			}
		}

		/// <summary>
		/// Action round trip for a listing request on path. Only action[0] comes back, and the path
		/// is input only.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireBeforeFind(long connectionID, string path, int[] action) {
			if (OnBeforeFind != null) {
				SFTPServerBeforeFindEventArgs args = new SFTPServerBeforeFindEventArgs();
				args.Charset = this.obj.GetName();
				args._ConnectionID = connectionID;
				args._Path = path;
				args._Action = action[0];
				try {
					OnBeforeFind(this, args);
				} catch (Exception ex1) { // @suppress(db2/dontcatchtoplevelexceptions)
					Core.SecureBlackboxErrorBase ex2 = new Core.SecureBlackboxErrorBase(ex1, -1, "An unhandled error occurred in the BeforeFind event handler: " + ex1.Message);
					if (this.OnError != null) {
						SFTPServerErrorEventArgs eargs = new SFTPServerErrorEventArgs();
						eargs._ErrorCode = ex2.GetErrorCode();
						eargs._Description = ex2.GetDescription();
						this.OnError(this, eargs);
					}
					this.obj.SetError(ex2);
				}
				action[0] = args._Action;
			}
		}

		/// <summary>
		/// Three values flow back: destHost[0], destPort[0] and action[0]. A handler can therefore
		/// redirect the forwarding target as well as set the action, while srcHost and srcPort are
		/// input only. Example: destHost[0] is "host-a" and destPort[0] is 5432; a handler that
		/// sets DestPort to 5433 leaves destPort[0] at 5433.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireBeforeOpenClientForwarding(long connectionID, string[] destHost, int[] destPort, string srcHost, int srcPort, int[] action) {
			if (OnBeforeOpenClientForwarding != null) {
				SFTPServerBeforeOpenClientForwardingEventArgs args = new SFTPServerBeforeOpenClientForwardingEventArgs();
				args.Charset = this.obj.GetName();
				args._ConnectionID = connectionID;
				args._DestHost = destHost[0];
				args._DestPort = destPort[0];
				args._SrcHost = srcHost;
				args._SrcPort = srcPort;
				args._Action = action[0];
				try {
					OnBeforeOpenClientForwarding(this, args);
				} catch (Exception ex1) { // @suppress(db2/dontcatchtoplevelexceptions)
					Core.SecureBlackboxErrorBase ex2 = new Core.SecureBlackboxErrorBase(ex1, -1, "An unhandled error occurred in the BeforeOpenClientForwarding event handler: " + ex1.Message);
					if (this.OnError != null) {
						SFTPServerErrorEventArgs eargs = new SFTPServerErrorEventArgs();
						eargs._ErrorCode = ex2.GetErrorCode();
						eargs._Description = ex2.GetDescription();
						this.OnError(this, eargs);
					}
					this.obj.SetError(ex2);
				}
				// All three slots are copied back even if the handler threw partway, so a partial
				// redirect still reaches the caller.
				destHost[0] = args._DestHost;
				destPort[0] = args._DestPort;
				action[0] = args._Action;
			}
		}

		/// <summary>
		/// command is in/out, so a handler can rewrite the command string as well as set Action.
		/// Both are written back after the handler returns or throws.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireBeforeOpenCommand(long connectionID, string[] command, int[] action) {
			if (OnBeforeOpenCommand != null) {
				SFTPServerBeforeOpenCommandEventArgs args = new SFTPServerBeforeOpenCommandEventArgs();
				args.Charset = this.obj.GetName();
				args._ConnectionID = connectionID;
				args._Command = command[0];
				args._Action = action[0];
				try {
					OnBeforeOpenCommand(this, args);
				} catch (Exception ex1) { // @suppress(db2/dontcatchtoplevelexceptions)
					Core.SecureBlackboxErrorBase ex2 = new Core.SecureBlackboxErrorBase(ex1, -1, "An unhandled error occurred in the BeforeOpenCommand event handler: " + ex1.Message);
					if (this.OnError != null) {
						SFTPServerErrorEventArgs eargs = new SFTPServerErrorEventArgs();
						eargs._ErrorCode = ex2.GetErrorCode();
						eargs._Description = ex2.GetDescription();
						this.OnError(this, eargs);
					}
					this.obj.SetError(ex2);
				}
				command[0] = args._Command;
				action[0] = args._Action;
			}
		}

		/// <summary>
		/// Unlike the client-side variant, the local and source endpoints are passed by value here,
		/// so only action[0] can change.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireBeforeOpenServerForwarding(long connectionID, string localHost, int localPort, string srcHost, int srcPort, int[] action) {
			if (OnBeforeOpenServerForwarding != null) {
				SFTPServerBeforeOpenServerForwardingEventArgs args = new SFTPServerBeforeOpenServerForwardingEventArgs();
				args.Charset = this.obj.GetName();
				args._ConnectionID = connectionID;
				args._LocalHost = localHost;
				args._LocalPort = localPort;
				args._SrcHost = srcHost;
				args._SrcPort = srcPort;
				args._Action = action[0];
				try {
					OnBeforeOpenServerForwarding(this, args);
				} catch (Exception ex1) { // @suppress(db2/dontcatchtoplevelexceptions)
					Core.SecureBlackboxErrorBase ex2 = new Core.SecureBlackboxErrorBase(ex1, -1, "An unhandled error occurred in the BeforeOpenServerForwarding event handler: " + ex1.Message);
					if (this.OnError != null) {
						SFTPServerErrorEventArgs eargs = new SFTPServerErrorEventArgs();
						eargs._ErrorCode = ex2.GetErrorCode();
						eargs._Description = ex2.GetDescription();
						this.OnError(this, eargs);
					}
					this.obj.SetError(ex2);
				}
				action[0] = args._Action;
			}
		}

		/// <summary>
		/// Carries just the connection ID and the action slot, and action[0] is the only output.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireBeforeOpenShell(long connectionID, int[] action) {
			if (OnBeforeOpenShell != null) {
				SFTPServerBeforeOpenShellEventArgs args = new SFTPServerBeforeOpenShellEventArgs();
				args.Charset = this.obj.GetName();
				args._ConnectionID = connectionID;
				args._Action = action[0];
				try {
					OnBeforeOpenShell(this, args);
				} catch (Exception ex1) { // @suppress(db2/dontcatchtoplevelexceptions)
					Core.SecureBlackboxErrorBase ex2 = new Core.SecureBlackboxErrorBase(ex1, -1, "An unhandled error occurred in the BeforeOpenShell event handler: " + ex1.Message);
					if (this.OnError != null) {
						SFTPServerErrorEventArgs eargs = new SFTPServerErrorEventArgs();
						eargs._ErrorCode = ex2.GetErrorCode();
						eargs._Description = ex2.GetDescription();
						this.OnError(this, eargs);
					}
					this.obj.SetError(ex2);
				}
				action[0] = args._Action;
			}
		}

		/// <summary>
		/// Action round trip for a delete request on path. The path itself cannot be changed by the
		/// handler.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireBeforeRemove(long connectionID, string path, int[] action) {
			if (OnBeforeRemove != null) {
				SFTPServerBeforeRemoveEventArgs args = new SFTPServerBeforeRemoveEventArgs();
				args.Charset = this.obj.GetName();
				args._ConnectionID = connectionID;
				args._Path = path;
				args._Action = action[0];
				try {
					OnBeforeRemove(this, args);
				} catch (Exception ex1) { // @suppress(db2/dontcatchtoplevelexceptions)
					Core.SecureBlackboxErrorBase ex2 = new Core.SecureBlackboxErrorBase(ex1, -1, "An unhandled error occurred in the BeforeRemove event handler: " + ex1.Message);
					if (this.OnError != null) {
						SFTPServerErrorEventArgs eargs = new SFTPServerErrorEventArgs();
						eargs._ErrorCode = ex2.GetErrorCode();
						eargs._Description = ex2.GetDescription();
						this.OnError(this, eargs);
					}
					this.obj.SetError(ex2);
				}
				action[0] = args._Action;
			}
		}

		/// <summary>
		/// Both paths are input only, and only action[0] returns. A handler cannot alter the rename
		/// target through this method.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireBeforeRenameFile(long connectionID, string oldPath, string newPath, int[] action) {
			if (OnBeforeRenameFile != null) {
				SFTPServerBeforeRenameFileEventArgs args = new SFTPServerBeforeRenameFileEventArgs();
				args.Charset = this.obj.GetName();
				args._ConnectionID = connectionID;
				args._OldPath = oldPath;
				args._NewPath = newPath;
				args._Action = action[0];
				try {
					OnBeforeRenameFile(this, args);
				} catch (Exception ex1) { // @suppress(db2/dontcatchtoplevelexceptions)
					Core.SecureBlackboxErrorBase ex2 = new Core.SecureBlackboxErrorBase(ex1, -1, "An unhandled error occurred in the BeforeRenameFile event handler: " + ex1.Message);
					if (this.OnError != null) {
						SFTPServerErrorEventArgs eargs = new SFTPServerErrorEventArgs();
						eargs._ErrorCode = ex2.GetErrorCode();
						eargs._Description = ex2.GetDescription();
						this.OnError(this, eargs);
					}
					this.obj.SetError(ex2);
				}
				action[0] = args._Action;
			}
		}

		/// <summary>
		/// Action round trip for an attribute query on path. Compare FireRequestAttributes, which
		/// returns a status instead.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireBeforeRequestAttributes(long connectionID, string path, int[] action) {
			if (OnBeforeRequestAttributes != null) {
				SFTPServerBeforeRequestAttributesEventArgs args = new SFTPServerBeforeRequestAttributesEventArgs();
				args.Charset = this.obj.GetName();
				args._ConnectionID = connectionID;
				args._Path = path;
				args._Action = action[0];
				try {
					OnBeforeRequestAttributes(this, args);
				} catch (Exception ex1) { // @suppress(db2/dontcatchtoplevelexceptions)
					Core.SecureBlackboxErrorBase ex2 = new Core.SecureBlackboxErrorBase(ex1, -1, "An unhandled error occurred in the BeforeRequestAttributes event handler: " + ex1.Message);
					if (this.OnError != null) {
						SFTPServerErrorEventArgs eargs = new SFTPServerErrorEventArgs();
						eargs._ErrorCode = ex2.GetErrorCode();
						eargs._Description = ex2.GetDescription();
						this.OnError(this, eargs);
					}
					this.obj.SetError(ex2);
				}
				action[0] = args._Action;
			}
		}

		/// <summary>
		/// Action round trip for an attribute change on path. Compare FireSetAttributes, which also
		/// carries a handle and returns a status.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireBeforeSetAttributes(long connectionID, string path, int[] action) {
			if (OnBeforeSetAttributes != null) {
				SFTPServerBeforeSetAttributesEventArgs args = new SFTPServerBeforeSetAttributesEventArgs();
				args.Charset = this.obj.GetName();
				args._ConnectionID = connectionID;
				args._Path = path;
				args._Action = action[0];
				try {
					OnBeforeSetAttributes(this, args);
				} catch (Exception ex1) { // @suppress(db2/dontcatchtoplevelexceptions)
					Core.SecureBlackboxErrorBase ex2 = new Core.SecureBlackboxErrorBase(ex1, -1, "An unhandled error occurred in the BeforeSetAttributes event handler: " + ex1.Message);
					if (this.OnError != null) {
						SFTPServerErrorEventArgs eargs = new SFTPServerErrorEventArgs();
						eargs._ErrorCode = ex2.GetErrorCode();
						eargs._Description = ex2.GetDescription();
						this.OnError(this, eargs);
					}
					this.obj.SetError(ex2);
				}
				action[0] = args._Action;
			}
		}

		/// <summary>
		/// Same action round trip for an upload request on path. With no handler attached, action
		/// is left untouched.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireBeforeUploadFile(long connectionID, string path, int[] action) {
			if (OnBeforeUploadFile != null) {
				SFTPServerBeforeUploadFileEventArgs args = new SFTPServerBeforeUploadFileEventArgs();
				args.Charset = this.obj.GetName();
				args._ConnectionID = connectionID;
				args._Path = path;
				args._Action = action[0];
				try {
					OnBeforeUploadFile(this, args);
				} catch (Exception ex1) { // @suppress(db2/dontcatchtoplevelexceptions)
					Core.SecureBlackboxErrorBase ex2 = new Core.SecureBlackboxErrorBase(ex1, -1, "An unhandled error occurred in the BeforeUploadFile event handler: " + ex1.Message);
					if (this.OnError != null) {
						SFTPServerErrorEventArgs eargs = new SFTPServerErrorEventArgs();
						eargs._ErrorCode = ex2.GetErrorCode();
						eargs._Description = ex2.GetDescription();
						this.OnError(this, eargs);
					}
					this.obj.SetError(ex2);
				}
				action[0] = args._Action;
			}
		}

		/// <summary>
		/// Pure notification carrying the destination and source of the closed channel. Compare
		/// FireBeforeOpenClientForwarding, where the destination could still be changed.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireCloseClientForwarding(long connectionID, string destHost, int destPort, string srcHost, int srcPort) {
			if (OnCloseClientForwarding != null) {
				SFTPServerCloseClientForwardingEventArgs args = new SFTPServerCloseClientForwardingEventArgs();
				args.Charset = this.obj.GetName();
				args._ConnectionID = connectionID;
				args._DestHost = destHost;
				args._DestPort = destPort;
				args._SrcHost = srcHost;
				args._SrcPort = srcPort;
				try {
					OnCloseClientForwarding(this, args);
				} catch (Exception ex1) { // @suppress(db2/dontcatchtoplevelexceptions)
					Core.SecureBlackboxErrorBase ex2 = new Core.SecureBlackboxErrorBase(ex1, -1, "An unhandled error occurred in the CloseClientForwarding event handler: " + ex1.Message);
					if (this.OnError != null) {
						SFTPServerErrorEventArgs eargs = new SFTPServerErrorEventArgs();
						eargs._ErrorCode = ex2.GetErrorCode();
						eargs._Description = ex2.GetDescription();
						this.OnError(this, eargs);
					}
					this.obj.SetError(ex2);
				}
			}
		}

		/// <summary>
		/// Notification with the command string of the closed channel. The string is input only.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireCloseCommand(long connectionID, string command) {
			if (OnCloseCommand != null) {
				SFTPServerCloseCommandEventArgs args = new SFTPServerCloseCommandEventArgs();
				args.Charset = this.obj.GetName();
				args._ConnectionID = connectionID;
				args._Command = command;
				try {
					OnCloseCommand(this, args);
				} catch (Exception ex1) { // @suppress(db2/dontcatchtoplevelexceptions)
					Core.SecureBlackboxErrorBase ex2 = new Core.SecureBlackboxErrorBase(ex1, -1, "An unhandled error occurred in the CloseCommand event handler: " + ex1.Message);
					if (this.OnError != null) {
						SFTPServerErrorEventArgs eargs = new SFTPServerErrorEventArgs();
						eargs._ErrorCode = ex2.GetErrorCode();
						eargs._Description = ex2.GetDescription();
						this.OnError(this, eargs);
					}
					this.obj.SetError(ex2);
				}
			}
		}

		/// <summary>
		/// Passes the handle string and takes back OperationStatus in operationStatus[0], so a
		/// handler can set a status for closing that handle.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireCloseFile(long connectionID, string handle, int[] operationStatus) {
			if (OnCloseFile != null) {
				SFTPServerCloseFileEventArgs args = new SFTPServerCloseFileEventArgs();
				args.Charset = this.obj.GetName();
				args._ConnectionID = connectionID;
				args._Handle = handle;
				args._OperationStatus = operationStatus[0];
				try {
					OnCloseFile(this, args);
				} catch (Exception ex1) { // @suppress(db2/dontcatchtoplevelexceptions)
					Core.SecureBlackboxErrorBase ex2 = new Core.SecureBlackboxErrorBase(ex1, -1, "An unhandled error occurred in the CloseFile event handler: " + ex1.Message);
					if (this.OnError != null) {
						SFTPServerErrorEventArgs eargs = new SFTPServerErrorEventArgs();
						eargs._ErrorCode = ex2.GetErrorCode();
						eargs._Description = ex2.GetDescription();
						this.OnError(this, eargs);
					}
					this.obj.SetError(ex2);
				}
				operationStatus[0] = args._OperationStatus;
			}
		}

		/// <summary>
		/// Notification carrying the local and source endpoints of the closed server-side channel.
		/// Nothing is returned.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireCloseServerForwarding(long connectionID, string localHost, int localPort, string srcHost, int srcPort) {
			if (OnCloseServerForwarding != null) {
				SFTPServerCloseServerForwardingEventArgs args = new SFTPServerCloseServerForwardingEventArgs();
				args.Charset = this.obj.GetName();
				args._ConnectionID = connectionID;
				args._LocalHost = localHost;
				args._LocalPort = localPort;
				args._SrcHost = srcHost;
				args._SrcPort = srcPort;
				try {
					OnCloseServerForwarding(this, args);
				} catch (Exception ex1) { // @suppress(db2/dontcatchtoplevelexceptions)
					Core.SecureBlackboxErrorBase ex2 = new Core.SecureBlackboxErrorBase(ex1, -1, "An unhandled error occurred in the CloseServerForwarding event handler: " + ex1.Message);
					if (this.OnError != null) {
						SFTPServerErrorEventArgs eargs = new SFTPServerErrorEventArgs();
						eargs._ErrorCode = ex2.GetErrorCode();
						eargs._Description = ex2.GetDescription();
						this.OnError(this, eargs);
					}
					this.obj.SetError(ex2);
				}
			}
		}

		/// <summary>
		/// Notification carrying only the connection ID.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireCloseShell(long connectionID) {
			if (OnCloseShell != null) {
				SFTPServerCloseShellEventArgs args = new SFTPServerCloseShellEventArgs();
				args.Charset = this.obj.GetName();
				args._ConnectionID = connectionID;
				try {
					OnCloseShell(this, args);
				} catch (Exception ex1) { // @suppress(db2/dontcatchtoplevelexceptions)
					Core.SecureBlackboxErrorBase ex2 = new Core.SecureBlackboxErrorBase(ex1, -1, "An unhandled error occurred in the CloseShell event handler: " + ex1.Message);
					if (this.OnError != null) {
						SFTPServerErrorEventArgs eargs = new SFTPServerErrorEventArgs();
						eargs._ErrorCode = ex2.GetErrorCode();
						eargs._Description = ex2.GetDescription();
						this.OnError(this, eargs);
					}
					this.obj.SetError(ex2);
				}
			}
		}

		/// <summary>
		/// Notification with the connection ID and the remote endpoint. Unlike FireAccept, it has
		/// no slot the handler could use to refuse the connection.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireConnect(long connectionID, string remoteAddress, int remotePort) {
			if (OnConnect != null) {
				SFTPServerConnectEventArgs args = new SFTPServerConnectEventArgs();
				args.Charset = this.obj.GetName();
				args._ConnectionID = connectionID;
				args._RemoteAddress = remoteAddress;
				args._RemotePort = remotePort;
				try {
					OnConnect(this, args);
				} catch (Exception ex1) { // @suppress(db2/dontcatchtoplevelexceptions)
					Core.SecureBlackboxErrorBase ex2 = new Core.SecureBlackboxErrorBase(ex1, -1, "An unhandled error occurred in the Connect event handler: " + ex1.Message);
					if (this.OnError != null) {
						SFTPServerErrorEventArgs eargs = new SFTPServerErrorEventArgs();
						eargs._ErrorCode = ex2.GetErrorCode();
						eargs._Description = ex2.GetDescription();
						this.OnError(this, eargs);
					}
					this.obj.SetError(ex2);
				}
			}
		}

		/// <summary>
		/// Status round trip for carrying out a directory creation. Compare
		/// FireBeforeCreateDirectory, which returns an action instead of a status.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireCreateDirectory(long connectionID, string path, int[] operationStatus) {
			if (OnCreateDirectory != null) {
				SFTPServerCreateDirectoryEventArgs args = new SFTPServerCreateDirectoryEventArgs();
				args.Charset = this.obj.GetName();
				args._ConnectionID = connectionID;
				args._Path = path;
				args._OperationStatus = operationStatus[0];
				try {
					OnCreateDirectory(this, args);
				} catch (Exception ex1) { // @suppress(db2/dontcatchtoplevelexceptions)
					Core.SecureBlackboxErrorBase ex2 = new Core.SecureBlackboxErrorBase(ex1, -1, "An unhandled error occurred in the CreateDirectory event handler: " + ex1.Message);
					if (this.OnError != null) {
						SFTPServerErrorEventArgs eargs = new SFTPServerErrorEventArgs();
						eargs._ErrorCode = ex2.GetErrorCode();
						eargs._Description = ex2.GetDescription();
						this.OnError(this, eargs);
					}
					this.obj.SetError(ex2);
				}
				operationStatus[0] = args._OperationStatus;
			}
		}

		/// <summary>
		/// Notification carrying only the connection ID. The args for this event receive no other
		/// fields here.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireDisconnect(long connectionID) {
			if (OnDisconnect != null) {
				SFTPServerDisconnectEventArgs args = new SFTPServerDisconnectEventArgs();
				args.Charset = this.obj.GetName();
				args._ConnectionID = connectionID;
				try {
					OnDisconnect(this, args);
				} catch (Exception ex1) { // @suppress(db2/dontcatchtoplevelexceptions)
					Core.SecureBlackboxErrorBase ex2 = new Core.SecureBlackboxErrorBase(ex1, -1, "An unhandled error occurred in the Disconnect event handler: " + ex1.Message);
					if (this.OnError != null) {
						SFTPServerErrorEventArgs eargs = new SFTPServerErrorEventArgs();
						eargs._ErrorCode = ex2.GetErrorCode();
						eargs._Description = ex2.GetDescription();
						this.OnError(this, eargs);
					}
					this.obj.SetError(ex2);
				}
			}
		}

		/// <summary>
		/// Fills every args field, including Fatal and Remote, unlike the reports that other Fire
		/// methods build from failing handlers.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(long connectionID, int errorCode, bool fatal, bool remote, string description) {
			if (OnError != null) {
				SFTPServerErrorEventArgs args = new SFTPServerErrorEventArgs();
				args.Charset = this.obj.GetName();
				args._ConnectionID = connectionID;
				args._ErrorCode = errorCode;
				args._Fatal = fatal;
				args._Remote = remote;
				args._Description = description;
				try {
					OnError(this, args);
				} catch (Exception ex1) { // @suppress(db2/dontcatchtoplevelexceptions)
					// A failing OnError handler is not reported through OnError again, which would
					// call this same handler once more. The wrapped exception goes only to
					// obj.SetError.
					Core.SecureBlackboxErrorBase ex2 = new Core.SecureBlackboxErrorBase(ex1, -1, "An unhandled error occurred in the Error event handler: " + ex1.Message);
					this.obj.SetError(ex2);
				}
			}
		}

		/// <summary>
		/// Passes the operation ID, hash algorithm, parameters and data as strings, and takes back
		/// signedData[0] from SignedData. With no handler attached, signedData is left untouched.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireExternalSign(long connectionID, string operationId, string hashAlgorithm, string pars, string data, string[] signedData) {
			if (OnExternalSign != null) {
				SFTPServerExternalSignEventArgs args = new SFTPServerExternalSignEventArgs();
				args.Charset = this.obj.GetName();
				args._ConnectionID = connectionID;
				args._OperationId = operationId;
				args._HashAlgorithm = hashAlgorithm;
				args._Pars = pars;
				args._Data = data;
				args._SignedData = signedData[0];
				try {
					OnExternalSign(this, args);
				} catch (Exception ex1) { // @suppress(db2/dontcatchtoplevelexceptions)
					Core.SecureBlackboxErrorBase ex2 = new Core.SecureBlackboxErrorBase(ex1, -1, "An unhandled error occurred in the ExternalSign event handler: " + ex1.Message);
					if (this.OnError != null) {
						SFTPServerErrorEventArgs eargs = new SFTPServerErrorEventArgs();
						eargs._ErrorCode = ex2.GetErrorCode();
						eargs._Description = ex2.GetDescription();
						this.OnError(this, eargs);
					}
					this.obj.SetError(ex2);
				}
				signedData[0] = args._SignedData;
			}
		}

		/// <summary>
		/// Status round trip keyed by the listing handle string. The handle is input only.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireFindClose(long connectionID, string handle, int[] operationStatus) {
			if (OnFindClose != null) {
				SFTPServerFindCloseEventArgs args = new SFTPServerFindCloseEventArgs();
				args.Charset = this.obj.GetName();
				args._ConnectionID = connectionID;
				args._Handle = handle;
				args._OperationStatus = operationStatus[0];
				try {
					OnFindClose(this, args);
				} catch (Exception ex1) { // @suppress(db2/dontcatchtoplevelexceptions)
					Core.SecureBlackboxErrorBase ex2 = new Core.SecureBlackboxErrorBase(ex1, -1, "An unhandled error occurred in the FindClose event handler: " + ex1.Message);
					if (this.OnError != null) {
						SFTPServerErrorEventArgs eargs = new SFTPServerErrorEventArgs();
						eargs._ErrorCode = ex2.GetErrorCode();
						eargs._Description = ex2.GetDescription();
						this.OnError(this, eargs);
					}
					this.obj.SetError(ex2);
				}
				operationStatus[0] = args._OperationStatus;
			}
		}

		/// <summary>
		/// Both slots are in/out: the handler can supply a handle string and a status. They are
		/// written back in that order, status first and then handle, even when the handler throws.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireFindFirst(long connectionID, string path, int[] operationStatus, string[] handle) {
			if (OnFindFirst != null) {
				SFTPServerFindFirstEventArgs args = new SFTPServerFindFirstEventArgs();
				args.Charset = this.obj.GetName();
				args._ConnectionID = connectionID;
				args._Path = path;
				args._OperationStatus = operationStatus[0];
				args._Handle = handle[0];
				try {
					OnFindFirst(this, args);
				} catch (Exception ex1) { // @suppress(db2/dontcatchtoplevelexceptions)
					Core.SecureBlackboxErrorBase ex2 = new Core.SecureBlackboxErrorBase(ex1, -1, "An unhandled error occurred in the FindFirst event handler: " + ex1.Message);
					if (this.OnError != null) {
						SFTPServerErrorEventArgs eargs = new SFTPServerErrorEventArgs();
						eargs._ErrorCode = ex2.GetErrorCode();
						eargs._Description = ex2.GetDescription();
						this.OnError(this, eargs);
					}
					this.obj.SetError(ex2);
				}
				operationStatus[0] = args._OperationStatus;
				handle[0] = args._Handle;
			}
		}

		/// <summary>
		/// Here the handle is input only, and only OperationStatus returns through
		/// operationStatus[0].
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireFindNext(long connectionID, string handle, int[] operationStatus) {
			if (OnFindNext != null) {
				SFTPServerFindNextEventArgs args = new SFTPServerFindNextEventArgs();
				args.Charset = this.obj.GetName();
				args._ConnectionID = connectionID;
				args._Handle = handle;
				args._OperationStatus = operationStatus[0];
				try {
					OnFindNext(this, args);
				} catch (Exception ex1) { // @suppress(db2/dontcatchtoplevelexceptions)
					Core.SecureBlackboxErrorBase ex2 = new Core.SecureBlackboxErrorBase(ex1, -1, "An unhandled error occurred in the FindNext event handler: " + ex1.Message);
					if (this.OnError != null) {
						SFTPServerErrorEventArgs eargs = new SFTPServerErrorEventArgs();
						eargs._ErrorCode = ex2.GetErrorCode();
						eargs._Description = ex2.GetDescription();
						this.OnError(this, eargs);
					}
					this.obj.SetError(ex2);
				}
				operationStatus[0] = args._OperationStatus;
			}
		}

		/// <summary>
		/// No connection ID: the host and port identify the listening endpoint. Nothing is
		/// returned.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireListeningStarted(string host, int port) {
			if (OnListeningStarted != null) {
				SFTPServerListeningStartedEventArgs args = new SFTPServerListeningStartedEventArgs();
				args.Charset = this.obj.GetName();
				args._Host = host;
				args._Port = port;
				try {
					OnListeningStarted(this, args);
				} catch (Exception ex1) { // @suppress(db2/dontcatchtoplevelexceptions)
					Core.SecureBlackboxErrorBase ex2 = new Core.SecureBlackboxErrorBase(ex1, -1, "An unhandled error occurred in the ListeningStarted event handler: " + ex1.Message);
					if (this.OnError != null) {
						SFTPServerErrorEventArgs eargs = new SFTPServerErrorEventArgs();
						eargs._ErrorCode = ex2.GetErrorCode();
						eargs._Description = ex2.GetDescription();
						this.OnError(this, eargs);
					}
					this.obj.SetError(ex2);
				}
			}
		}

		/// <summary>
		/// Counterpart of FireListeningStarted, with the same host and port fields and no output.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireListeningStopped(string host, int port) {
			if (OnListeningStopped != null) {
				SFTPServerListeningStoppedEventArgs args = new SFTPServerListeningStoppedEventArgs();
				args.Charset = this.obj.GetName();
				args._Host = host;
				args._Port = port;
				try {
					OnListeningStopped(this, args);
				} catch (Exception ex1) { // @suppress(db2/dontcatchtoplevelexceptions)
					Core.SecureBlackboxErrorBase ex2 = new Core.SecureBlackboxErrorBase(ex1, -1, "An unhandled error occurred in the ListeningStopped event handler: " + ex1.Message);
					if (this.OnError != null) {
						SFTPServerErrorEventArgs eargs = new SFTPServerErrorEventArgs();
						eargs._ErrorCode = ex2.GetErrorCode();
						eargs._Description = ex2.GetDescription();
						this.OnError(this, eargs);
					}
					this.obj.SetError(ex2);
				}
			}
		}

		/// <summary>
		/// eventID and eventParam are passed exactly as received. Nothing returns to the caller.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireNotification(string eventID, string eventParam) {
			if (OnNotification != null) {
				SFTPServerNotificationEventArgs args = new SFTPServerNotificationEventArgs();
				args.Charset = this.obj.GetName();
				args._EventID = eventID;
				args._EventParam = eventParam;
				try {
					OnNotification(this, args);
				} catch (Exception ex1) { // @suppress(db2/dontcatchtoplevelexceptions)
					Core.SecureBlackboxErrorBase ex2 = new Core.SecureBlackboxErrorBase(ex1, -1, "An unhandled error occurred in the Notification event handler: " + ex1.Message);
					if (this.OnError != null) {
						SFTPServerErrorEventArgs eargs = new SFTPServerErrorEventArgs();
						eargs._ErrorCode = ex2.GetErrorCode();
						eargs._Description = ex2.GetDescription();
						this.OnError(this, eargs);
					}
					this.obj.SetError(ex2);
				}
			}
		}

		/// <summary>
		/// Notification for an opened client-side channel with its destination and source. Compare
		/// the Before variant, whose destination is in/out.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireOpenClientForwarding(long connectionID, string destHost, int destPort, string srcHost, int srcPort) {
			if (OnOpenClientForwarding != null) {
				SFTPServerOpenClientForwardingEventArgs args = new SFTPServerOpenClientForwardingEventArgs();
				args.Charset = this.obj.GetName();
				args._ConnectionID = connectionID;
				args._DestHost = destHost;
				args._DestPort = destPort;
				args._SrcHost = srcHost;
				args._SrcPort = srcPort;
				try {
					OnOpenClientForwarding(this, args);
				} catch (Exception ex1) { // @suppress(db2/dontcatchtoplevelexceptions)
					Core.SecureBlackboxErrorBase ex2 = new Core.SecureBlackboxErrorBase(ex1, -1, "An unhandled error occurred in the OpenClientForwarding event handler: " + ex1.Message);
					if (this.OnError != null) {
						SFTPServerErrorEventArgs eargs = new SFTPServerErrorEventArgs();
						eargs._ErrorCode = ex2.GetErrorCode();
						eargs._Description = ex2.GetDescription();
						this.OnError(this, eargs);
					}
					this.obj.SetError(ex2);
				}
			}
		}

		/// <summary>
		/// Notification with the opened command string. The string cannot be changed here, unlike
		/// in FireBeforeOpenCommand.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireOpenCommand(long connectionID, string command) {
			if (OnOpenCommand != null) {
				SFTPServerOpenCommandEventArgs args = new SFTPServerOpenCommandEventArgs();
				args.Charset = this.obj.GetName();
				args._ConnectionID = connectionID;
				args._Command = command;
				try {
					OnOpenCommand(this, args);
				} catch (Exception ex1) { // @suppress(db2/dontcatchtoplevelexceptions)
					Core.SecureBlackboxErrorBase ex2 = new Core.SecureBlackboxErrorBase(ex1, -1, "An unhandled error occurred in the OpenCommand event handler: " + ex1.Message);
					if (this.OnError != null) {
						SFTPServerErrorEventArgs eargs = new SFTPServerErrorEventArgs();
						eargs._ErrorCode = ex2.GetErrorCode();
						eargs._Description = ex2.GetDescription();
						this.OnError(this, eargs);
					}
					this.obj.SetError(ex2);
				}
			}
		}

		/// <summary>
		/// modes and access are passed through as integers without interpretation here.
		/// operationStatus[0] and handle[0] come back. Example: a handler that sets Handle to "h1"
		/// and OperationStatus to 0 leaves handle[0] at "h1" and operationStatus[0] at 0.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireOpenFile(long connectionID, string path, int modes, int access, int[] operationStatus, string[] handle) {
			if (OnOpenFile != null) {
				SFTPServerOpenFileEventArgs args = new SFTPServerOpenFileEventArgs();
				args.Charset = this.obj.GetName();
				args._ConnectionID = connectionID;
				args._Path = path;
				args._Modes = modes;
				args._Access = access;
				args._OperationStatus = operationStatus[0];
				args._Handle = handle[0];
				try {
					OnOpenFile(this, args);
				} catch (Exception ex1) { // @suppress(db2/dontcatchtoplevelexceptions)
					Core.SecureBlackboxErrorBase ex2 = new Core.SecureBlackboxErrorBase(ex1, -1, "An unhandled error occurred in the OpenFile event handler: " + ex1.Message);
					if (this.OnError != null) {
						SFTPServerErrorEventArgs eargs = new SFTPServerErrorEventArgs();
						eargs._ErrorCode = ex2.GetErrorCode();
						eargs._Description = ex2.GetDescription();
						this.OnError(this, eargs);
					}
					this.obj.SetError(ex2);
				}
				operationStatus[0] = args._OperationStatus;
				handle[0] = args._Handle;
			}
		}

		/// <summary>
		/// Notification for an opened server-side channel with its local and source endpoints.
		/// Nothing returns.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireOpenServerForwarding(long connectionID, string localHost, int localPort, string srcHost, int srcPort) {
			if (OnOpenServerForwarding != null) {
				SFTPServerOpenServerForwardingEventArgs args = new SFTPServerOpenServerForwardingEventArgs();
				args.Charset = this.obj.GetName();
				args._ConnectionID = connectionID;
				args._LocalHost = localHost;
				args._LocalPort = localPort;
				args._SrcHost = srcHost;
				args._SrcPort = srcPort;
				try {
					OnOpenServerForwarding(this, args);
				} catch (Exception ex1) { // @suppress(db2/dontcatchtoplevelexceptions)
					Core.SecureBlackboxErrorBase ex2 = new Core.SecureBlackboxErrorBase(ex1, -1, "An unhandled error occurred in the OpenServerForwarding event handler: " + ex1.Message);
					if (this.OnError != null) {
						SFTPServerErrorEventArgs eargs = new SFTPServerErrorEventArgs();
						eargs._ErrorCode = ex2.GetErrorCode();
						eargs._Description = ex2.GetDescription();
						this.OnError(this, eargs);
					}
					this.obj.SetError(ex2);
				}
			}
		}

		/// <summary>
		/// Notification carrying only the connection ID.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireOpenShell(long connectionID) {
			if (OnOpenShell != null) {
				SFTPServerOpenShellEventArgs args = new SFTPServerOpenShellEventArgs();
				args.Charset = this.obj.GetName();
				args._ConnectionID = connectionID;
				try {
					OnOpenShell(this, args);
				} catch (Exception ex1) { // @suppress(db2/dontcatchtoplevelexceptions)
					Core.SecureBlackboxErrorBase ex2 = new Core.SecureBlackboxErrorBase(ex1, -1, "An unhandled error occurred in the OpenShell event handler: " + ex1.Message);
					if (this.OnError != null) {
						SFTPServerErrorEventArgs eargs = new SFTPServerErrorEventArgs();
						eargs._ErrorCode = ex2.GetErrorCode();
						eargs._Description = ex2.GetDescription();
						this.OnError(this, eargs);
					}
					this.obj.SetError(ex2);
				}
			}
		}

		/// <summary>
		/// handle, offset (a long) and size (an int) are input only. Only OperationStatus is copied
		/// back into operationStatus[0].
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireReadFile(long connectionID, string handle, long offset, int size, int[] operationStatus) {
			if (OnReadFile != null) {
				SFTPServerReadFileEventArgs args = new SFTPServerReadFileEventArgs();
				args.Charset = this.obj.GetName();
				args._ConnectionID = connectionID;
				args._Handle = handle;
				args._Offset = offset;
				args._Size = size;
				args._OperationStatus = operationStatus[0];
				try {
					OnReadFile(this, args);
				} catch (Exception ex1) { // @suppress(db2/dontcatchtoplevelexceptions)
					Core.SecureBlackboxErrorBase ex2 = new Core.SecureBlackboxErrorBase(ex1, -1, "An unhandled error occurred in the ReadFile event handler: " + ex1.Message);
					if (this.OnError != null) {
						SFTPServerErrorEventArgs eargs = new SFTPServerErrorEventArgs();
						eargs._ErrorCode = ex2.GetErrorCode();
						eargs._Description = ex2.GetDescription();
						this.OnError(this, eargs);
					}
					this.obj.SetError(ex2);
				}
				operationStatus[0] = args._OperationStatus;
			}
		}

		/// <summary>
		/// Status round trip for carrying out a removal on path. Compare FireBeforeRemove, which
		/// returns an action.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireRemove(long connectionID, string path, int[] operationStatus) {
			if (OnRemove != null) {
				SFTPServerRemoveEventArgs args = new SFTPServerRemoveEventArgs();
				args.Charset = this.obj.GetName();
				args._ConnectionID = connectionID;
				args._Path = path;
				args._OperationStatus = operationStatus[0];
				try {
					OnRemove(this, args);
				} catch (Exception ex1) { // @suppress(db2/dontcatchtoplevelexceptions)
					Core.SecureBlackboxErrorBase ex2 = new Core.SecureBlackboxErrorBase(ex1, -1, "An unhandled error occurred in the Remove event handler: " + ex1.Message);
					if (this.OnError != null) {
						SFTPServerErrorEventArgs eargs = new SFTPServerErrorEventArgs();
						eargs._ErrorCode = ex2.GetErrorCode();
						eargs._Description = ex2.GetDescription();
						this.OnError(this, eargs);
					}
					this.obj.SetError(ex2);
				}
				operationStatus[0] = args._OperationStatus;
			}
		}

		/// <summary>
		/// Both paths are input only, and the status returns through operationStatus[0].
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireRenameFile(long connectionID, string oldPath, string newPath, int[] operationStatus) {
			if (OnRenameFile != null) {
				SFTPServerRenameFileEventArgs args = new SFTPServerRenameFileEventArgs();
				args.Charset = this.obj.GetName();
				args._ConnectionID = connectionID;
				args._OldPath = oldPath;
				args._NewPath = newPath;
				args._OperationStatus = operationStatus[0];
				try {
					OnRenameFile(this, args);
				} catch (Exception ex1) { // @suppress(db2/dontcatchtoplevelexceptions)
					Core.SecureBlackboxErrorBase ex2 = new Core.SecureBlackboxErrorBase(ex1, -1, "An unhandled error occurred in the RenameFile event handler: " + ex1.Message);
					if (this.OnError != null) {
						SFTPServerErrorEventArgs eargs = new SFTPServerErrorEventArgs();
						eargs._ErrorCode = ex2.GetErrorCode();
						eargs._Description = ex2.GetDescription();
						this.OnError(this, eargs);
					}
					this.obj.SetError(ex2);
				}
				operationStatus[0] = args._OperationStatus;
			}
		}

		/// <summary>
		/// Carries both a path and a handle, either of which may identify the target. Only the
		/// status returns.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireRequestAttributes(long connectionID, string path, string handle, int[] operationStatus) {
			if (OnRequestAttributes != null) {
				SFTPServerRequestAttributesEventArgs args = new SFTPServerRequestAttributesEventArgs();
				args.Charset = this.obj.GetName();
				args._ConnectionID = connectionID;
				args._Path = path;
				args._Handle = handle;
				args._OperationStatus = operationStatus[0];
				try {
					OnRequestAttributes(this, args);
				} catch (Exception ex1) { // @suppress(db2/dontcatchtoplevelexceptions)
					Core.SecureBlackboxErrorBase ex2 = new Core.SecureBlackboxErrorBase(ex1, -1, "An unhandled error occurred in the RequestAttributes event handler: " + ex1.Message);
					if (this.OnError != null) {
						SFTPServerErrorEventArgs eargs = new SFTPServerErrorEventArgs();
						eargs._ErrorCode = ex2.GetErrorCode();
						eargs._Description = ex2.GetDescription();
						this.OnError(this, eargs);
					}
					this.obj.SetError(ex2);
				}
				operationStatus[0] = args._OperationStatus;
			}
		}

		/// <summary>
		/// Notification with the local host and port of the cancelled forwarding. Nothing returns.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireServerForwardingCancel(long connectionID, string localHost, int localPort) {
			if (OnServerForwardingCancel != null) {
				SFTPServerServerForwardingCancelEventArgs args = new SFTPServerServerForwardingCancelEventArgs();
				args.Charset = this.obj.GetName();
				args._ConnectionID = connectionID;
				args._LocalHost = localHost;
				args._LocalPort = localPort;
				try {
					OnServerForwardingCancel(this, args);
				} catch (Exception ex1) { // @suppress(db2/dontcatchtoplevelexceptions)
					Core.SecureBlackboxErrorBase ex2 = new Core.SecureBlackboxErrorBase(ex1, -1, "An unhandled error occurred in the ServerForwardingCancel event handler: " + ex1.Message);
					if (this.OnError != null) {
						SFTPServerErrorEventArgs eargs = new SFTPServerErrorEventArgs();
						eargs._ErrorCode = ex2.GetErrorCode();
						eargs._Description = ex2.GetDescription();
						this.OnError(this, eargs);
					}
					this.obj.SetError(ex2);
				}
			}
		}

		/// <summary>
		/// Notification with local and source endpoints for the rejected channel. Nothing returns.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireServerForwardingOpenFailed(long connectionID, string localHost, int localPort, string srcHost, int srcPort) {
			if (OnServerForwardingOpenFailed != null) {
				SFTPServerServerForwardingOpenFailedEventArgs args = new SFTPServerServerForwardingOpenFailedEventArgs();
				args.Charset = this.obj.GetName();
				args._ConnectionID = connectionID;
				args._LocalHost = localHost;
				args._LocalPort = localPort;
				args._SrcHost = srcHost;
				args._SrcPort = srcPort;
				try {
					OnServerForwardingOpenFailed(this, args);
				} catch (Exception ex1) { // @suppress(db2/dontcatchtoplevelexceptions)
					Core.SecureBlackboxErrorBase ex2 = new Core.SecureBlackboxErrorBase(ex1, -1, "An unhandled error occurred in the ServerForwardingOpenFailed event handler: " + ex1.Message);
					if (this.OnError != null) {
						SFTPServerErrorEventArgs eargs = new SFTPServerErrorEventArgs();
						eargs._ErrorCode = ex2.GetErrorCode();
						eargs._Description = ex2.GetDescription();
						this.OnError(this, eargs);
					}
					this.obj.SetError(ex2);
				}
			}
		}

		/// <summary>
		/// localPort is in/out, so a handler can replace the requested port. For example, a request
		/// for port 0 can come back as 2222. action[0] returns as well.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireServerForwardingRequest(long connectionID, string localHost, int[] localPort, int[] action) {
			if (OnServerForwardingRequest != null) {
				SFTPServerServerForwardingRequestEventArgs args = new SFTPServerServerForwardingRequestEventArgs();
				args.Charset = this.obj.GetName();
				args._ConnectionID = connectionID;
				args._LocalHost = localHost;
				args._LocalPort = localPort[0];
				args._Action = action[0];
				try {
					OnServerForwardingRequest(this, args);
				} catch (Exception ex1) { // @suppress(db2/dontcatchtoplevelexceptions)
					Core.SecureBlackboxErrorBase ex2 = new Core.SecureBlackboxErrorBase(ex1, -1, "An unhandled error occurred in the ServerForwardingRequest event handler: " + ex1.Message);
					if (this.OnError != null) {
						SFTPServerErrorEventArgs eargs = new SFTPServerErrorEventArgs();
						eargs._ErrorCode = ex2.GetErrorCode();
						eargs._Description = ex2.GetDescription();
						this.OnError(this, eargs);
					}
					this.obj.SetError(ex2);
				}
				localPort[0] = args._LocalPort;
				action[0] = args._Action;
			}
		}

		/// <summary>
		/// Notification carrying only the connection ID.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSessionClosed(long connectionID) {
			if (OnSessionClosed != null) {
				SFTPServerSessionClosedEventArgs args = new SFTPServerSessionClosedEventArgs();
				args.Charset = this.obj.GetName();
				args._ConnectionID = connectionID;
				try {
					OnSessionClosed(this, args);
				} catch (Exception ex1) { // @suppress(db2/dontcatchtoplevelexceptions)
					Core.SecureBlackboxErrorBase ex2 = new Core.SecureBlackboxErrorBase(ex1, -1, "An unhandled error occurred in the SessionClosed event handler: " + ex1.Message);
					if (this.OnError != null) {
						SFTPServerErrorEventArgs eargs = new SFTPServerErrorEventArgs();
						eargs._ErrorCode = ex2.GetErrorCode();
						eargs._Description = ex2.GetDescription();
						this.OnError(this, eargs);
					}
					this.obj.SetError(ex2);
				}
			}
		}

		/// <summary>
		/// Notification carrying only the connection ID, raised through the same wrapper pattern.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSessionEstablished(long connectionID) {
			if (OnSessionEstablished != null) {
				SFTPServerSessionEstablishedEventArgs args = new SFTPServerSessionEstablishedEventArgs();
				args.Charset = this.obj.GetName();
				args._ConnectionID = connectionID;
				try {
					OnSessionEstablished(this, args);
				} catch (Exception ex1) { // @suppress(db2/dontcatchtoplevelexceptions)
					Core.SecureBlackboxErrorBase ex2 = new Core.SecureBlackboxErrorBase(ex1, -1, "An unhandled error occurred in the SessionEstablished event handler: " + ex1.Message);
					if (this.OnError != null) {
						SFTPServerErrorEventArgs eargs = new SFTPServerErrorEventArgs();
						eargs._ErrorCode = ex2.GetErrorCode();
						eargs._Description = ex2.GetDescription();
						this.OnError(this, eargs);
					}
					this.obj.SetError(ex2);
				}
			}
		}

		/// <summary>
		/// Carries path and handle, and returns the status through operationStatus[0].
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSetAttributes(long connectionID, string path, string handle, int[] operationStatus) {
			if (OnSetAttributes != null) {
				SFTPServerSetAttributesEventArgs args = new SFTPServerSetAttributesEventArgs();
				args.Charset = this.obj.GetName();
				args._ConnectionID = connectionID;
				args._Path = path;
				args._Handle = handle;
				args._OperationStatus = operationStatus[0];
				try {
					OnSetAttributes(this, args);
				} catch (Exception ex1) { // @suppress(db2/dontcatchtoplevelexceptions)
					Core.SecureBlackboxErrorBase ex2 = new Core.SecureBlackboxErrorBase(ex1, -1, "An unhandled error occurred in the SetAttributes event handler: " + ex1.Message);
					if (this.OnError != null) {
						SFTPServerErrorEventArgs eargs = new SFTPServerErrorEventArgs();
						eargs._ErrorCode = ex2.GetErrorCode();
						eargs._Description = ex2.GetDescription();
						this.OnError(this, eargs);
					}
					this.obj.SetError(ex2);
				}
				operationStatus[0] = args._OperationStatus;
			}
		}

		/// <summary>
		/// absolutePath[0] seeds AbsolutePath and receives the handler's translation of path;
		/// action[0] returns alongside it. Example: for path "docs", a handler that sets
		/// AbsolutePath to "/home/u/docs" leaves absolutePath[0] at that string.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTranslatePath(long connectionID, string path, string[] absolutePath, int[] action) {
			if (OnTranslatePath != null) {
				SFTPServerTranslatePathEventArgs args = new SFTPServerTranslatePathEventArgs();
				args.Charset = this.obj.GetName();
				args._ConnectionID = connectionID;
				args._Path = path;
				args._AbsolutePath = absolutePath[0];
				args._Action = action[0];
				try {
					OnTranslatePath(this, args);
				} catch (Exception ex1) { // @suppress(db2/dontcatchtoplevelexceptions)
					Core.SecureBlackboxErrorBase ex2 = new Core.SecureBlackboxErrorBase(ex1, -1, "An unhandled error occurred in the TranslatePath event handler: " + ex1.Message);
					if (this.OnError != null) {
						SFTPServerErrorEventArgs eargs = new SFTPServerErrorEventArgs();
						eargs._ErrorCode = ex2.GetErrorCode();
						eargs._Description = ex2.GetDescription();
						this.OnError(this, eargs);
					}
					this.obj.SetError(ex2);
				}
				absolutePath[0] = args._AbsolutePath;
				action[0] = args._Action;
			}
		}

		/// <summary>
		/// handle and offset are input only, and only OperationStatus is copied back.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireWriteFile(long connectionID, string handle, long offset, int[] operationStatus) {
			if (OnWriteFile != null) {
				SFTPServerWriteFileEventArgs args = new SFTPServerWriteFileEventArgs();
				args.Charset = this.obj.GetName();
				args._ConnectionID = connectionID;
				args._Handle = handle;
				args._Offset = offset;
				args._OperationStatus = operationStatus[0];
				try {
					OnWriteFile(this, args);
				} catch (Exception ex1) { // @suppress(db2/dontcatchtoplevelexceptions)
					Core.SecureBlackboxErrorBase ex2 = new Core.SecureBlackboxErrorBase(ex1, -1, "An unhandled error occurred in the WriteFile event handler: " + ex1.Message);
					if (this.OnError != null) {
						SFTPServerErrorEventArgs eargs = new SFTPServerErrorEventArgs();
						eargs._ErrorCode = ex2.GetErrorCode();
						eargs._Description = ex2.GetDescription();
						this.OnError(this, eargs);
					}
					this.obj.SetError(ex2);
				}
				operationStatus[0] = args._OperationStatus;
			}
		}

		#endregion Event invocation

		#region Runtime properties 

		/// <summary>
		/// Forwards directly to the core object's context with no try/catch, so core exceptions
		/// surface unwrapped, unlike in the other properties.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Description("Gets or sets an object that can be used to synchronize access to this component.")]
		public object SyncRoot {
			get {
				return obj.GetContext();
			}
			set {
				obj.SetContext(value);
			}
		}

		/// <summary>
		/// Each read wraps the core entry in a new FTPListEntry, so two reads give distinct
		/// objects, and null stays null in both directions. Core errors become
		/// SecureBlackboxSFTPServerException.
		/// </summary>
		[Browsable(false), Category("SFTPServer"), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Description("A container for file entry details.")]
		public FTPListEntry ClientFileEntry {
			get {
				try {
					Core.FtpListEntryData val = this.obj.GetCurrentEntry();
					return (val != null) ? new FTPListEntry(val) : null;
				} catch(Core.SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxSFTPServerException(ex);
				}
			}
			set {
				try {
					// A non-null value is unwrapped before it is handed to the core; null is
					// passed on as null.
					this.obj.SetCurrentEntry( (value != null) ? value.Unwrap() : (null) );
				} catch(Core.SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxSFTPServerException(ex);
				}
			}
		}
		/// <summary>
		/// Designer hook: the entry is serialized only while the getter returns non-null.
		/// Evaluating it runs the getter, which can throw.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeClientFileEntry() {
			return ClientFileEntry != null;
		}

		#pragma warning disable 1591
		/// <summary>
		/// Read-only property with Content serialization, so the designer writes the wrapped
		/// object's own properties instead of assigning this property. Each read builds a new
		/// ExternalCrypto around obj.GetState().
		/// </summary>
		[Browsable(true), Category("SFTPServer"), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Description("Provides access to external signing and DC parameters."), ReadOnly(true)]
		public ExternalCrypto ExternalCrypto {
		#pragma warning restore 1591
			get {
				try {
					Core.ExternalCryptoSettings val = this.obj.GetState();
					return (val != null) ? new ExternalCrypto(val) : null;
				} catch(Core.SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxSFTPServerException(ex);
				}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeExternalCrypto() {
			return false; // make the IDE pay attention to DesignerSerializationVisibility
		}

		#pragma warning disable 1591
		/// <summary>
		/// Wraps obj.GetPendingKeyAuth() in a new SSHKey on every read. It returns null when the
		/// core returns null.
		/// </summary>
		[Browsable(false), Category("SFTPServer"), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Description("Contains client's public key."), ReadOnly(true)]
		public SSHKey Key {
		#pragma warning restore 1591
			get {
				try {
					Core.SshKey val = this.obj.GetPendingKeyAuth();
					return (val != null) ? new SSHKey(val) : null;
				} catch(Core.SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxSFTPServerException(ex);
				}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeKey() {
			return false; // make the IDE pay attention to DesignerSerializationVisibility
		}

		#pragma warning disable 1591
		/// <summary>
		/// Wraps obj.GetPinnedClient() in a new SSHConnectionInfo on every read. There is no
		/// setter.
		/// </summary>
		[Browsable(false), Category("SFTPServer"), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Description("Populates the pinned client details."), ReadOnly(true)]
		public SSHConnectionInfo PinnedClient {
		#pragma warning restore 1591
			get {
				try {
					Core.ConnectionInfoData val = this.obj.GetPinnedClient();
					return (val != null) ? new SSHConnectionInfo(val) : null;
				} catch(Core.SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxSFTPServerException(ex);
				}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializePinnedClient() {
			return false; // make the IDE pay attention to DesignerSerializationVisibility
		}

		#pragma warning disable 1591
		/// <summary>
		/// Unlike most properties here, core errors become SecureBlackboxException rather than
		/// SecureBlackboxSFTPServerException, so catch blocks must handle that type. The getter
		/// wraps the list in a new SSHKeyList on every read.
		/// </summary>
		[Browsable(false), Category("SFTPServer"), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Description("The server's SSH keys.")]
		public SSHKeyList ServerKeys {
		#pragma warning restore 1591
			get {
				try {
					Core.SSHKeyList2 val = this.obj.GetOptions();
					return (val != null) ? new SSHKeyList(val, false, 0) : null;
				} catch(Core.SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxException(ex);
				}
			}
			set {
				try {
					// The setter unwraps value and casts it to Core.SSHKeyList2. An object of
					// another type throws InvalidCastException, which the catch does not convert.
					this.obj.SetOptions( (value != null) ? (Core.SSHKeyList2)value.GetUnderlyingObject() : (null) );
				} catch(Core.SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}

		#pragma warning disable 1591
		/// <summary>
		/// Read-only, Content-serialized wrapper around obj.GetSettings(). A new SocketSettings
		/// object is built on every read.
		/// </summary>
		[Browsable(true), Category("SFTPServer"), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Description("Manages network connection settings."), ReadOnly(true)]
		public SocketSettings SocketSettings {
		#pragma warning restore 1591
			get {
				try {
					Core.SocketSettingsStore val = this.obj.GetSettings();
					return (val != null) ? new SocketSettings(val) : null;
				} catch(Core.SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxSFTPServerException(ex);
				}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSocketSettings() {
			return false; // make the IDE pay attention to DesignerSerializationVisibility
		}

		#pragma warning disable 1591
		/// <summary>
		/// Read-only, Content-serialized wrapper around obj.GetAlgorithms(). A new SSHSettings
		/// object is built on every read.
		/// </summary>
		[Browsable(true), Category("SFTPServer"), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Description("The SSH connection settings."), ReadOnly(true)]
		public SSHSettings SSHSettings {
		#pragma warning restore 1591
			get {
				try {
					Core.SshSettings val = this.obj.GetAlgorithms();
					return (val != null) ? new SSHSettings(val) : null;
				} catch(Core.SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxSFTPServerException(ex);
				}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSHSettings() {
			return false; // make the IDE pay attention to DesignerSerializationVisibility
		}

		#pragma warning disable 1591
		/// <summary>
		/// Uses SecureBlackboxException like ServerKeys. The setter casts the unwrapped object to
		/// Core.UserCollection, and null is passed on as null.
		/// </summary>
		[Browsable(false), Category("SFTPServer"), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Description("A collection of known users.")]
		public UserAccountList Users {
		#pragma warning restore 1591
			get {
				try {
					Core.UserCollection val = this.obj.GetCurrentUsers();
					return (val != null) ? new UserAccountList(val, false, 0) : null;
				} catch(Core.SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxException(ex);
				}
			}
			set {
				try {
					this.obj.SetCurrentUsers( (value != null) ? (Core.UserCollection)value.GetUnderlyingObject() : (null) );
				} catch(Core.SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}

		#pragma warning disable 1591
		/// <summary>
		/// No setter; it reports obj.IsServerActive() at the time of the read.
		/// </summary>
		[Browsable(false), Category("SFTPServer"), DefaultValue(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Description("Specifies whether the SFTP server has started and ready to accept connections."), ReadOnly(true)]
		public bool Active {
		#pragma warning restore 1591
			get {
				try { return this.obj.IsServerActive();
				} catch(Core.SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxSFTPServerException(ex);
				}
			}
		}

		#pragma warning disable 1591
		/// <summary>
		/// The simple properties from here on share one shape: read or write a single core value,
		/// converting SecureBlackboxErrorBase into SecureBlackboxSFTPServerException. None of them
		/// checks a value's range itself.
		/// </summary>
		[Browsable(true), Category("SFTPServer"), DefaultValue(30), Description("Defines allowed authentication types.")]
		public int AuthTypes {
		#pragma warning restore 1591
			get {
				try { return this.obj.GetAuthenticationTypes();
				} catch(Core.SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxSFTPServerException(ex);
				}
			}
			set {
				try { this.obj.SetAuthenticationTypes(value);
				} catch(Core.SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxSFTPServerException(ex);
				}
			}
		}

		#pragma warning disable 1591
		[Browsable(true), Category("SFTPServer"), DefaultValue(""), Description("Specifies the server's base (root) directory.")]
		public string BaseDir {
		#pragma warning restore 1591
			get {
				try { return this.obj.GetSftpBaseDir();
				} catch(Core.SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxSFTPServerException(ex);
				}
			}
			set {
				try { this.obj.SetSftpBaseDir(value);
				} catch(Core.SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxSFTPServerException(ex);
				}
			}
		}

		#pragma warning disable 1591
		/// <summary>
		/// Backed by the core's allowed-modes value, which the constructor sets to 1 to match
		/// DefaultValue(1).
		/// </summary>
		[Browsable(true), Category("SFTPServer"), DefaultValue(1), Description("Specifies which elements of the SSH ecosystem the component must support/enable.")]
		public int Capabilities {
		#pragma warning restore 1591
			get {
				try { return this.obj.GetAllowedModes();
				} catch(Core.SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxSFTPServerException(ex);
				}
			}
			set {
				try { this.obj.SetAllowedModes(value);
				} catch(Core.SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxSFTPServerException(ex);
				}
			}
		}

		#pragma warning disable 1591
		[Browsable(true), Category("SFTPServer"), DefaultValue(9), Description("Specifies the preferable compression level.")]
		public int CompressionLevel {
		#pragma warning restore 1591
			get {
				try { return this.obj.GetCompressionLevel();
				} catch(Core.SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxSFTPServerException(ex);
				}
			}
			set {
				try { this.obj.SetCompressionLevel(value);
				} catch(Core.SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxSFTPServerException(ex);
				}
			}
		}

		#pragma warning disable 1591
		/// <summary>
		/// Reads and writes the core's Dirty flag. The constructor sets it to false, matching
		/// DefaultValue(false).
		/// </summary>
		[Browsable(true), Category("SFTPServer"), DefaultValue(false), Description("Reserved.")]
		public bool FIPSMode {
		#pragma warning restore 1591
			get {
				try { return this.obj.GetDirty();
				} catch(Core.SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxSFTPServerException(ex);
				}
			}
			set {
				try { this.obj.SetDirty(value);
				} catch(Core.SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxSFTPServerException(ex);
				}
			}
		}

		#pragma warning disable 1591
		[Browsable(true), Category("SFTPServer"), DefaultValue(false), Description("This property specifies whether server explicitly requires data compression.")]
		public bool ForceCompression {
		#pragma warning restore 1591
			get {
				try { return this.obj.GetForceCompression();
				} catch(Core.SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxSFTPServerException(ex);
				}
			}
			set {
				try { this.obj.SetForceCompression(value);
				} catch(Core.SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxSFTPServerException(ex);
				}
			}
		}

		#pragma warning disable 1591
		[Browsable(true), Category("SFTPServer"), DefaultValue(""), Description("Specifies server's host name.")]
		public string Host {
		#pragma warning restore 1591
			get {
				try { return this.obj.GetHost();
				} catch(Core.SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxSFTPServerException(ex);
				}
			}
			set {
				try { this.obj.SetHost(value);
				} catch(Core.SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxSFTPServerException(ex);
				}
			}
		}

		#pragma warning disable 1591
		/// <summary>
		/// MaxSFTPVersion and MinSFTPVersion are set separately with no cross-check here. A minimum
		/// above the maximum, for example 7 and 6, is passed to the core as it is.
		/// </summary>
		[Browsable(true), Category("SFTPServer"), DefaultValue(6), Description("Maximum SFTP version supported.")]
		public int MaxSFTPVersion {
		#pragma warning restore 1591
			get {
				try { return this.obj.GetMaxVersion();
				} catch(Core.SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxSFTPServerException(ex);
				}
			}
			set {
				try { this.obj.SetMaxVersion(value);
				} catch(Core.SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxSFTPServerException(ex);
				}
			}
		}

		#pragma warning disable 1591
		[Browsable(true), Category("SFTPServer"), DefaultValue(0), Description("Minimum SFTP version supported.")]
		public int MinSFTPVersion {
		#pragma warning restore 1591
			get {
				try { return this.obj.GetMinVersion();
				} catch(Core.SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxSFTPServerException(ex);
				}
			}
			set {
				try { this.obj.SetMinVersion(value);
				} catch(Core.SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxSFTPServerException(ex);
				}
			}
		}

		#pragma warning disable 1591
		/// <summary>
		/// Defaults to 22 from the constructor. The value goes to the core without any check here,
		/// including 0 or negative numbers.
		/// </summary>
		[Browsable(true), Category("SFTPServer"), DefaultValue(22), Description("Specifies the listening port number.")]
		public int Port {
		#pragma warning restore 1591
			get {
				try { return this.obj.GetPort();
				} catch(Core.SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxSFTPServerException(ex);
				}
			}
			set {
				try { this.obj.SetPort(value);
				} catch(Core.SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxSFTPServerException(ex);
				}
			}
		}

		#pragma warning disable 1591
		[Browsable(true), Category("SFTPServer"), DefaultValue(false), Description("Specifies whether files on the server are read-only.")]
		public bool ReadOnly {
		#pragma warning restore 1591
			get {
				try { return this.obj.GetReadOnly();
				} catch(Core.SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxSFTPServerException(ex);
				}
			}
			set {
				try { this.obj.SetReadOnly(value);
				} catch(Core.SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxSFTPServerException(ex);
				}
			}
		}

		#pragma warning disable 1591
		[Browsable(true), Category("SFTPServer"), DefaultValue(false), Description("Specifies whether UTF8 conversion is to be used when parsing file names.")]
		public bool UseUTF8 {
		#pragma warning restore 1591
			get {
				try { return this.obj.GetUseUtf8();
				} catch(Core.SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxSFTPServerException(ex);
				}
			}
			set {
				try { this.obj.SetUseUtf8(value);
				} catch(Core.SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxSFTPServerException(ex);
				}
			}
		}

		#endregion Runtime properties 

		#region Methods

		#pragma warning disable 1591
		/// <summary>
		/// Every public method starts with the same deferred license step. When rtk_pass is false,
		/// CheckLicense is called with rtk, and rtk_pass becomes true only if that call returns. A
		/// throwing check leaves rtk_pass false, so the next call tries again. Cleanup then calls
		/// obj.NoOp().
		/// </summary>
		public void Cleanup() {
		#pragma warning restore 1591
			if (!rtk_pass) {
				Core.RuntimeKeyStore.CheckLicense(800, typeof(SFTPServer), rtk);
				rtk_pass = true;
			}
			try {
				obj.NoOp();
			}
			catch(Core.SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxSFTPServerException(ex);
			}
		} // Cleanup

		/// <summary>
		/// The license step and the pending-call guard run on the calling thread, so their
		/// exceptions are thrown directly instead of faulting the returned Task.
		/// </summary>
		public System.Threading.Tasks.Task CleanupAsync() {
			if (!rtk_pass) {
				Core.RuntimeKeyStore.CheckLicense(800, typeof(SFTPServer), rtk);
				rtk_pass = true;
			}
			// Example: while StartAsync is still running, CleanupAsync throws
			// InvalidOperationException naming 'StartAsync'.
			if (!string.IsNullOrEmpty(asyncMethodName))
				throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			// Claimed before the task is scheduled. The finally block inside the task releases it.
			asyncMethodName = "CleanupAsync";
			// Only SecureBlackboxErrorBase is caught and reported through the event args, or
			// rethrown when no CleanupCompleted handler is attached. Any other exception faults
			// the returned Task.
			return System.Threading.Tasks.Task.Factory.StartNew(delegate {
				Core.SecureBlackboxErrorBase ex = null;
				try {
					obj.NoOp();
				} catch (Core.SecureBlackboxErrorBase ex_) {
					ex = ex_;
					if (CleanupCompleted == null) throw new SecureBlackboxSFTPServerException(ex_);
				} finally {
					// Cleared before the completion handler runs, so that handler may start
					// another Task-based call.
					asyncMethodName = "";
					// A core error with no handler attached was already rethrown from the catch.
					// With a handler, the args carry the error's code and description, and a
					// successful call leaves them at their defaults.
					var eh = CleanupCompleted;
					if (eh != null) {
						SFTPServerAsyncCompletedEventArgs args = new SFTPServerAsyncCompletedEventArgs();
						if (ex != null) {
							args._ErrorCode = ex.GetErrorCode();
							args._Description = ex.GetDescription();
						}
						// The handler runs on the task's thread. If it throws, the Task faults
						// with that exception.
						eh(this, args);
					}
				}
			});
		} // CleanupAsync

		#pragma warning disable 1591
		/// <summary>
		/// The exact string "NodeID" is answered locally from NodeInfo.NodeIdentity without
		/// reaching the core. Any other string, including a different casing, goes to
		/// obj.HandleConfig.
		/// </summary>
		public string Config(string configurationString) {
		#pragma warning restore 1591
			if (!rtk_pass) {
				Core.RuntimeKeyStore.CheckLicense(800, typeof(SFTPServer), rtk);
				rtk_pass = true;
			}
			if (configurationString == "NodeID")
				return NodeInfo.NodeIdentity.GetNodeId();
			try {
				return obj.HandleConfig(configurationString);
			}
			catch(Core.SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxSFTPServerException(ex);
			}
		} // Config

		#pragma warning disable 1591
		/// <summary>
		/// Both strings are passed to the core unchanged, and its result is returned as it is.
		/// </summary>
		public string DoAction(string actionID, string actionParams) {
		#pragma warning restore 1591
			if (!rtk_pass) {
				Core.RuntimeKeyStore.CheckLicense(800, typeof(SFTPServer), rtk);
				rtk_pass = true;
			}
			try {
				return obj.DoAction(actionID, actionParams);
			}
			catch(Core.SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxSFTPServerException(ex);
			}
		} // DoAction

		#pragma warning disable 1591
		/// <summary>
		/// connectionId and the forced flag go to the core unchanged. Core errors come back as
		/// SecureBlackboxSFTPServerException.
		/// </summary>
		public void DropClient(long connectionId, bool forced) {
		#pragma warning restore 1591
			if (!rtk_pass) {
				Core.RuntimeKeyStore.CheckLicense(800, typeof(SFTPServer), rtk);
				rtk_pass = true;
			}
			try {
				obj.DropClient(connectionId, forced);
			}
			catch(Core.SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxSFTPServerException(ex);
			}
		} // DropClient

		#pragma warning disable 1591
		/// <summary>
		/// Returns the byte array from obj.GetConnBuffer for the connection and handle pair,
		/// without inspecting or copying it here.
		/// </summary>
		public byte[] GetClientBuffer(long connectionID, string handle) {
		#pragma warning restore 1591
			if (!rtk_pass) {
				Core.RuntimeKeyStore.CheckLicense(800, typeof(SFTPServer), rtk);
				rtk_pass = true;
			}
			try {
				return obj.GetConnBuffer(connectionID, handle);
			}
			catch(Core.SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxSFTPServerException(ex);
			}
		} // GetClientBuffer

		#pragma warning disable 1591
		/// <summary>
		/// Returns nothing: it only passes the connection and handle to obj.GetClientFileEntry.
		/// </summary>
		public void GetClientFileEntry(long connectionID, string handle) {
		#pragma warning restore 1591
			if (!rtk_pass) {
				Core.RuntimeKeyStore.CheckLicense(800, typeof(SFTPServer), rtk);
				rtk_pass = true;
			}
			try {
				obj.GetClientFileEntry(connectionID, handle);
			}
			catch(Core.SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxSFTPServerException(ex);
			}
		} // GetClientFileEntry

		#pragma warning disable 1591
		/// <summary>
		/// Returns the core's string as it is.
		/// </summary>
		public string ListClients() {
		#pragma warning restore 1591
			if (!rtk_pass) {
				Core.RuntimeKeyStore.CheckLicense(800, typeof(SFTPServer), rtk);
				rtk_pass = true;
			}
			try {
				return obj.ListClients();
			}
			catch(Core.SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxSFTPServerException(ex);
			}
		} // ListClients

		#pragma warning disable 1591
		/// <summary>
		/// Passes the connection ID to the core, and core errors are converted as in the other
		/// methods.
		/// </summary>
		public void PinClient(long connectionId) {
		#pragma warning restore 1591
			if (!rtk_pass) {
				Core.RuntimeKeyStore.CheckLicense(800, typeof(SFTPServer), rtk);
				rtk_pass = true;
			}
			try {
				obj.PinClient(connectionId);
			}
			catch(Core.SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxSFTPServerException(ex);
			}
		} // PinClient

		#pragma warning disable 1591
		/// <summary>
		/// Forwards to obj.Reset(). This wrapper does not reapply the constructor's defaults
		/// afterwards.
		/// </summary>
		public void Reset() {
		#pragma warning restore 1591
			if (!rtk_pass) {
				Core.RuntimeKeyStore.CheckLicense(800, typeof(SFTPServer), rtk);
				rtk_pass = true;
			}
			try {
				obj.Reset();
			}
			catch(Core.SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxSFTPServerException(ex);
			}
		} // Reset

		#pragma warning disable 1591
		/// <summary>
		/// Hands value to the core as it is, including null or an empty array.
		/// </summary>
		public void SetClientBuffer(long connectionID, string handle, byte[] value) {
		#pragma warning restore 1591
			if (!rtk_pass) {
				Core.RuntimeKeyStore.CheckLicense(800, typeof(SFTPServer), rtk);
				rtk_pass = true;
			}
			try {
				obj.SetConnBuffer(connectionID, handle, value);
			}
			catch(Core.SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxSFTPServerException(ex);
			}
		} // SetClientBuffer

		#pragma warning disable 1591
		/// <summary>
		/// Passes the connection and handle to obj.SetClientFileEntry. No value is taken from the
		/// ClientFileEntry property here.
		/// </summary>
		public void SetClientFileEntry(long connectionID, string handle) {
		#pragma warning restore 1591
			if (!rtk_pass) {
				Core.RuntimeKeyStore.CheckLicense(800, typeof(SFTPServer), rtk);
				rtk_pass = true;
			}
			try {
				obj.SetClientFileEntry(connectionID, handle);
			}
			catch(Core.SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxSFTPServerException(ex);
			}
		} // SetClientFileEntry

		#pragma warning disable 1591
		/// <summary>
		/// Synchronous form: core errors are thrown on the caller's thread as
		/// SecureBlackboxSFTPServerException, and StartCompleted is not raised.
		/// </summary>
		public void Start() {
		#pragma warning restore 1591
			if (!rtk_pass) {
				Core.RuntimeKeyStore.CheckLicense(800, typeof(SFTPServer), rtk);
				rtk_pass = true;
			}
			try {
				obj.Start();
			}
			catch(Core.SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxSFTPServerException(ex);
			}
		} // Start

		/// <summary>
		/// Same guard, thread and error routing as CleanupAsync, running obj.Start() on the task
		/// and reporting through StartCompleted.
		/// </summary>
		public System.Threading.Tasks.Task StartAsync() {
			if (!rtk_pass) {
				Core.RuntimeKeyStore.CheckLicense(800, typeof(SFTPServer), rtk);
				rtk_pass = true;
			}
			if (!string.IsNullOrEmpty(asyncMethodName))
				throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			asyncMethodName = "StartAsync";
			return System.Threading.Tasks.Task.Factory.StartNew(delegate {
				Core.SecureBlackboxErrorBase ex = null;
				try {
					obj.Start();
				} catch (Core.SecureBlackboxErrorBase ex_) {
					ex = ex_;
					// StartCompleted is read here and again in the finally block. With no handler
					// attached, the task faults with SecureBlackboxSFTPServerException and no
					// completion event runs.
					if (StartCompleted == null) throw new SecureBlackboxSFTPServerException(ex_);
				} finally {
					asyncMethodName = "";
					var eh = StartCompleted;
					if (eh != null) {
						SFTPServerAsyncCompletedEventArgs args = new SFTPServerAsyncCompletedEventArgs();
						if (ex != null) {
							args._ErrorCode = ex.GetErrorCode();
							args._Description = ex.GetDescription();
						}
						eh(this, args);
					}
				}
			});
		} // StartAsync

		#pragma warning disable 1591
		/// <summary>
		/// Synchronous form of StopAsync. It never touches asyncMethodName, so it can run while a
		/// Task-based call is pending.
		/// </summary>
		public void Stop() {
		#pragma warning restore 1591
			if (!rtk_pass) {
				Core.RuntimeKeyStore.CheckLicense(800, typeof(SFTPServer), rtk);
				rtk_pass = true;
			}
			try {
				obj.Stop();
			}
			catch(Core.SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxSFTPServerException(ex);
			}
		} // Stop

		/// <summary>
		/// Same guard and error routing as CleanupAsync, running obj.Stop() on the task and
		/// reporting through StopCompleted.
		/// </summary>
		public System.Threading.Tasks.Task StopAsync() {
			if (!rtk_pass) {
				Core.RuntimeKeyStore.CheckLicense(800, typeof(SFTPServer), rtk);
				rtk_pass = true;
			}
			if (!string.IsNullOrEmpty(asyncMethodName))
				throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			asyncMethodName = "StopAsync";
			return System.Threading.Tasks.Task.Factory.StartNew(delegate {
				Core.SecureBlackboxErrorBase ex = null;
				try {
					obj.Stop();
				} catch (Core.SecureBlackboxErrorBase ex_) {
					ex = ex_;
					if (StopCompleted == null) throw new SecureBlackboxSFTPServerException(ex_);
				} finally {
					// Reset even when Stop throws, so a failed StopAsync does not block later
					// Task-based calls.
					asyncMethodName = "";
					var eh = StopCompleted;
					if (eh != null) {
						SFTPServerAsyncCompletedEventArgs args = new SFTPServerAsyncCompletedEventArgs();
						if (ex != null) {
							args._ErrorCode = ex.GetErrorCode();
							args._Description = ex.GetDescription();
						}
						eh(this, args);
					}
				}
			});
		} // StopAsync

		#endregion Methods

	}
}
