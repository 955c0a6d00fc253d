/*
 * Wraps a TftpServer engine as an asynchronous, event-driven TFTP server component with license
 * checks. The constructor builds the engine and an EventCallRunner that shares objLock, sets the
 * defaults (port 69, 3 retries, a timeout of 5), and then validates the license. Properties
 * forward to the engine and rethrow its MailException as IPWorksException. The async methods share
 * one sequence: check disposal and license, enter objLock, give the engine the caller's
 * CancellationToken for the call, then reset it. The hidden Fire* methods build event args, run
 * each handler in turn through InvokeHandler, and turn handler failures into an OnError report
 * plus a pending error on the engine.
 */
using System;
using System.Threading.Tasks;
using System.Threading;
using System.ComponentModel;

using nsoftware.@async.IPWorks;

using TlsHandshake;


namespace nsoftware.@async.IPWorks {
	/// <summary>
	///   The TFTPServer component implements a multithreaded TFTP server.
	/// </summary>
	/// <remarks>
	///   <para>
	/// Invoke StartListening() to start listening for incoming connections. Connections are accepted or rejected in the OnConnectionRequest event, based on the requested file name, transfer mode and operation. Invoke StopListening() to close the socket and stop listening for connections.
	///   </para>
	///   <para>
	/// Once a transfer has completed, the OnDisconnected event will fire.
	///   </para>
	/// </remarks>
	[DefaultEvent("OnTransfer")]
	[LicenseProvider(typeof(TFTPServerExtraValues))]
	public class TFTPServer : Component, IServerHost {
		/// <summary>
		/// Static context object that GetHttpContext returns when it is set; it starts as null.
		/// </summary>
		private static object httpCtx = null;

		/// <summary>
		/// Returns httpCtx when it is non-null, otherwise the result of GetHttpContextBase, and
		/// turns any exception into null. A non-null result is what sends the constructor into its
		/// runtime license-context branch.
		/// </summary>
		private static Object GetHttpContext() {
			try {
				return httpCtx ?? GetHttpContextBase();
			} catch { return null; }
		}

		private static Object GetHttpContextBase() {
			// Returns null, so GetHttpContext yields null whenever httpCtx is null.
			return null;
		}

		/// <summary>
		/// Walks the InnerException chain and rethrows the first TaskCanceledException it finds, so
		/// a cancellation nested inside a MailException reaches the caller as a cancellation and is
		/// not wrapped in IPWorksException. For example, a chain of MailException, then
		/// IOException, then TaskCanceledException rethrows the third. If no link matches, the
		/// method returns and the caller wraps the exception as usual.
		/// </summary>
		private void CheckCancelException(Exception e) {
			while (e != null) {
				if (e is System.Threading.Tasks.TaskCanceledException)
					throw e;
				e = e.InnerException;
			}
		}

		/// <summary>
		/// The delegate to use with asynchronous event handlers.
		/// </summary>
		public delegate Task AsyncEventHandler<TEventArgs>(object sender, TEventArgs e);

		/// <summary>
		/// Creates an instance of TFTPServer.
		/// </summary>
		public TFTPServer()
			: this(null, null)
		{
		}

		/// <summary>
		/// Creates an instance of TFTPServer.
		/// </summary>
		public TFTPServer(string rtk)
			: this(null, rtk)
		{
		}

		/// <summary>
		/// Creates an instance of TFTPServer.
		/// </summary>
		public TFTPServer(System.ComponentModel.IContainer container)
			: this(container, null)
		{
		}

		/// <summary>
		/// Reentrant async lock shared by the public async methods and, through the EventCallRunner
		/// built on it, by the engine. The Fire* methods raise its active count while handlers run.
		/// </summary>
		private readonly AsyncReentrantLock objLock = new AsyncReentrantLock();

		/// <summary>
		/// Creates an instance of TFTPServer.
		/// </summary>
		public TFTPServer(System.ComponentModel.IContainer container, string rtk)
		{
		// Registering with a designer container lets the container dispose this component along
		// with its other members.
		if (container != null) container.Add(this);

			// A MailException thrown while building or configuring the engine is swallowed. If it
			// came from the TftpServer constructor itself, obj stays null and every async method
			// then throws ObjectDisposedException.
			try
			{
				syncObj = new EventCallRunner(objLock);
				obj = new TftpServer(this, syncObj);
				// The runner and the engine point at each other. The runner is built first around
				// objLock, the engine receives it, and then the runner's Context is set back to
				// the engine.
				syncObj.Context = obj;

				obj.SetProductName("IPWorks");
				obj.SetBuildNumber("9785");
				// These values match the DefaultValue attributes on LocalPort (69), MaxRetransmits
				// (3) and RetransmitTimeout (5).
				obj.SetLocalPort(69);
				obj.SetRetryCount(3);
				obj.SetTimeout5(5);
			}
			catch (MailException) { }

			// An already validated license skips the remaining checks and sets rtk_pass, which
			// turns RTKCheck into a no-op.
			if (LicenseChecker.IsLicenseValidated()) {
				rtk_pass = true;
				return;
			}

			// An explicit key is stored and checked at once through RTKCheck.
			if (rtk != null) {
				this.rtk = rtk;
				RTKCheck();
			} else if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
				// Locking on the LicenseManager type serializes this swap of the process-wide
				// CurrentContext with any other code that locks the same way. LockContext prevents
				// further context changes until the finally unlocks and restores the previous
				// context. Validation errors in this branch are discarded.
				lock (typeof(LicenseManager)) {
					LicenseContext oldContext = LicenseManager.CurrentContext;
					try {

						LicenseManager.CurrentContext = new RuntimeLicenseContext();
						LicenseManager.LockContext(licenseManagerLock);
						LicenseManager.Validate(typeof(TFTPServer), this);
					} catch (Exception) { } 
					finally {
						LicenseManager.UnlockContext(licenseManagerLock);
						LicenseManager.CurrentContext = oldContext;
					}
				}
			} else {
				// Otherwise the standard LicenseManager validation runs, which throws on an
				// invalid license. The License it returns is kept in lob and released in
				// MyDispose.
				lob = LicenseManager.Validate(typeof(TFTPServer), this);
			}
		}

		[ParenthesizePropertyName(true), Editor("nsoftware.async.IPWorks.AboutTFTPServerTypeEditor, nsoftware.IPWorks.Design, Version=26.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a"), Description("Information about the component. Click to visit the product web page."), DefaultValue("IPWorks 2026 - www.vendor.example")]
		public string About {
			// Returns a fixed string; the empty setter below discards any assigned value.
			get { return "IPWorks 2026 [Build 9785]"; }
			set {} 
		}

		/// <summary>
		/// Engine behind every property and method; the async methods copy it to a local before
		/// use.
		/// </summary>
		private TftpServer obj;
		private EventCallRunner syncObj;
		/// <summary>
		/// Set by Dispose and checked at the start of each async method and again in their finally
		/// blocks.
		/// </summary>
		private bool disposed;
		private String rtk;
		/// <summary>
		/// Becomes true once a license check passes, after which RTKCheck skips its check.
		/// </summary>
		private bool rtk_pass;

		[DefaultValue(""), Category("TFTPServer"), Description("Runtime license key (derived automatically from the development license)."), Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public string RuntimeLicense {
			// Returns the stored key when it is non-empty. Otherwise it asks LicenseHelper for
			// one, caches the result in rtk, and returns an empty string if that call throws or
			// yields null.
			get {
				if (rtk != null && rtk.Length > 0)
					return rtk;

				try {
					int _ = 0;
					rtk = LicenseHelper.GetRuntimeLicense(50, typeof(TFTPServer), ref _);
				} catch (Exception) { }

				return rtk ?? "";
			}
			// Null or empty values are ignored, so the only way to clear the key is "-". That
			// value is first stored, because it is non-empty, and is then replaced with null by
			// the check below.
			set {
				if (value != null && value.Length > 0)
					rtk = value;

				// Allow explicit reset by setting the value to "-"
				if (value == "-")
					rtk = null;
			}
		}

		/// <summary>
		/// Runs the key check at most once per instance. rtk_pass is set only if
		/// CheckRuntimeLicense returns normally, so a check that throws is repeated on the next
		/// call.
		/// </summary>
		private void RTKCheck() {
			if (!rtk_pass) {
				LicenseHelper.CheckRuntimeLicense(50, typeof(TFTPServer), rtk);
				rtk_pass = true;
			}
		}

		/// <summary>
		/// Nulls lob after disposing it so a later call does not dispose it again. obj is disposed
		/// on each call but stays referenced.
		/// </summary>
		private void MyDispose() {
			if (lob != null) {
				lob.Dispose();
				lob = null;
			}
			if (obj != null) obj.Dispose();
		}

		private static readonly object licenseManagerLock = new object();

		private System.ComponentModel.License lob = null;

		/// <summary>
		/// Calls MyDispose whether or not disposing is true. The finally makes base.Dispose run
		/// even if MyDispose throws, but in that case disposed remains false.
		/// </summary>
		protected override void Dispose(bool disposing) {
			try {
				MyDispose();
				if (!disposed)
					disposed = true;
			}
			finally {
				base.Dispose(disposing);
			}
		}

		#region Events

		/// <summary>
		/// This event fires immediately after a connection completes (or fails).
		/// </summary>
		[Description("This event fires immediately after a connection completes (or fails).")]
		public event AsyncEventHandler<TFTPServerConnectedEventArgs> OnConnected;
		/// <summary>
		/// Does nothing when there are no subscribers. Otherwise the args carry the engine's
		/// charset and the given values, and the handlers run one after another, each awaited. The
		/// first exception, including a cancellation raised by the token check, stops the remaining
		/// handlers. It is reported to OnError and stored as the engine's pending error. The active
		/// count on objLock brackets the whole run and is always decremented.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public async Task FireConnected(string connectionId, int statusCode, string description, CancellationToken cancellationToken) {
			if (OnConnected != null) {
				TFTPServerConnectedEventArgs e = new TFTPServerConnectedEventArgs(cancellationToken);
				e.Charset = obj.GetCharset();
				e._ConnectionId = connectionId; e._StatusCode = statusCode; e._Description = description;
				objLock.IncrementActive();

				try {
					Delegate[] delegates = OnConnected.GetInvocationList();
					foreach (TFTPServer.AsyncEventHandler<TFTPServerConnectedEventArgs> handler in delegates) {
						// A cancellation thrown here is caught by the catch below and handled like
						// a handler failure, not propagated.
						e.CancellationToken.ThrowIfCancellationRequested();
						await InvokeHandler(() => handler(this, e));
					}
				} catch (Exception ex) {
					MailException ipwex = new MailException(ex, -1, "An unhandled error occurred in the Connected event handler: " + ex.Message);
					await ReportEventError(ipwex, cancellationToken);
					obj.SetPendingError(ipwex);
				}
				finally {
					objLock.DecrementActive();
				}
			}
		}

		/// <summary>
		/// This event fires anytime a connected client attempts a connection to the server.
		/// </summary>
		[Description("This event fires anytime a connected client attempts a connection to the server.")]
		public event AsyncEventHandler<TFTPServerConnectionRequestEventArgs> OnConnectionRequest;
		/// <summary>
		/// accept is a one-element array used as an in/out flag. accept[0] seeds e.Accept, and the
		/// final value is written back for the engine to read. For example, if accept[0] is true
		/// and one handler sets Accept to false, the engine sees false. With no subscribers,
		/// accept[0] is left as it was.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public async Task FireConnectionRequest(string remoteHost, int remotePort, string fileName, string transferMode, int operation, bool[] accept, CancellationToken cancellationToken) {
			if (OnConnectionRequest != null) {
				TFTPServerConnectionRequestEventArgs e = new TFTPServerConnectionRequestEventArgs(cancellationToken);
				e.Charset = obj.GetCharset();
				e._RemoteHost = remoteHost; e._RemotePort = remotePort; e._FileName = fileName; e._TransferMode = transferMode; e._Operation = operation; e._Accept = accept[0];
				objLock.IncrementActive();

				try {
					Delegate[] delegates = OnConnectionRequest.GetInvocationList();
					foreach (TFTPServer.AsyncEventHandler<TFTPServerConnectionRequestEventArgs> handler in delegates) {
						e.CancellationToken.ThrowIfCancellationRequested();
						await InvokeHandler(() => handler(this, e));
					}
				} catch (Exception ex) {
					MailException ipwex = new MailException(ex, -1, "An unhandled error occurred in the ConnectionRequest event handler: " + ex.Message);
					await ReportEventError(ipwex, cancellationToken);
					obj.SetPendingError(ipwex);
				}
				finally {
					objLock.DecrementActive();
				}
				// Runs after the finally, so even when a handler threw, whatever Accept value was
				// set before the failure is returned.
				accept[0] = e._Accept;
			}
		}

		/// <summary>
		/// This event fires after a transfer is completed.
		/// </summary>
		[Description("This event fires after a transfer is completed.")]
		public event AsyncEventHandler<TFTPServerDisconnectedEventArgs> OnDisconnected;
		/// <summary>
		/// Follows the FireConnected sequence, with the connection's closing status code and
		/// description.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public async Task FireDisconnected(string connectionId, int statusCode, string description, CancellationToken cancellationToken) {
			if (OnDisconnected != null) {
				TFTPServerDisconnectedEventArgs e = new TFTPServerDisconnectedEventArgs(cancellationToken);
				e.Charset = obj.GetCharset();
				e._ConnectionId = connectionId; e._StatusCode = statusCode; e._Description = description;
				objLock.IncrementActive();

				try {
					Delegate[] delegates = OnDisconnected.GetInvocationList();
					foreach (TFTPServer.AsyncEventHandler<TFTPServerDisconnectedEventArgs> handler in delegates) {
						e.CancellationToken.ThrowIfCancellationRequested();
						await InvokeHandler(() => handler(this, e));
					}
				} catch (Exception ex) {
					MailException ipwex = new MailException(ex, -1, "An unhandled error occurred in the Disconnected event handler: " + ex.Message);
					await ReportEventError(ipwex, cancellationToken);
					obj.SetPendingError(ipwex);
				}
				finally {
					objLock.DecrementActive();
				}
			}
		}

		/// <summary>
		/// This event fires once a transfer is completed.
		/// </summary>
		[Description("This event fires once a transfer is completed.")]
		public event AsyncEventHandler<TFTPServerEndTransferEventArgs> OnEndTransfer;
		/// <summary>
		/// Follows the FireConnected sequence; direction tells the handlers which way the finished
		/// transfer went.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public async Task FireEndTransfer(string connectionId, int direction, CancellationToken cancellationToken) {
			if (OnEndTransfer != null) {
				TFTPServerEndTransferEventArgs e = new TFTPServerEndTransferEventArgs(cancellationToken);
				e.Charset = obj.GetCharset();
				e._ConnectionId = connectionId; e._Direction = direction;
				objLock.IncrementActive();

				try {
					Delegate[] delegates = OnEndTransfer.GetInvocationList();
					foreach (TFTPServer.AsyncEventHandler<TFTPServerEndTransferEventArgs> handler in delegates) {
						e.CancellationToken.ThrowIfCancellationRequested();
						await InvokeHandler(() => handler(this, e));
					}
				} catch (Exception ex) {
					MailException ipwex = new MailException(ex, -1, "An unhandled error occurred in the EndTransfer event handler: " + ex.Message);
					await ReportEventError(ipwex, cancellationToken);
					obj.SetPendingError(ipwex);
				}
				finally {
					objLock.DecrementActive();
				}
			}
		}

		/// <summary>
		/// Fired when information is available about errors during data delivery.
		/// </summary>
		[Description("Fired when information is available about errors during data delivery.")]
		public event AsyncEventHandler<TFTPServerErrorEventArgs> OnError;
		/// <summary>
		/// Unlike the other Fire methods, a failing OnError handler is not passed to
		/// ReportEventError, which would call the same OnError handlers again. The failure only
		/// becomes the engine's pending error.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public async Task FireError(int errorCode, string description, CancellationToken cancellationToken) {
			if (OnError != null) {
				TFTPServerErrorEventArgs e = new TFTPServerErrorEventArgs(cancellationToken);
				e.Charset = obj.GetCharset();
				e._ErrorCode = errorCode; e._Description = description;
				objLock.IncrementActive();

				try {
					Delegate[] delegates = OnError.GetInvocationList();
					foreach (TFTPServer.AsyncEventHandler<TFTPServerErrorEventArgs> handler in delegates) {
						e.CancellationToken.ThrowIfCancellationRequested();
						await InvokeHandler(() => handler(this, e));
					}
				} catch (Exception ex) {
					MailException ipwex = new MailException(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
					obj.SetPendingError(ipwex);
				}
				finally {
					objLock.DecrementActive();
				}
			}
		}

		/// <summary>
		/// This event fires once for each log message.
		/// </summary>
		[Description("This event fires once for each log message.")]
		public event AsyncEventHandler<TFTPServerLogEventArgs> OnLog;
		/// <summary>
		/// Follows the FireConnected sequence for each log message, passing its level, text and
		/// type.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public async Task FireLog(string connectionId, int logLevel, string message, string logType, CancellationToken cancellationToken) {
			if (OnLog != null) {
				TFTPServerLogEventArgs e = new TFTPServerLogEventArgs(cancellationToken);
				e.Charset = obj.GetCharset();
				e._ConnectionId = connectionId; e._LogLevel = logLevel; e._Message = message; e._LogType = logType;
				objLock.IncrementActive();

				try {
					Delegate[] delegates = OnLog.GetInvocationList();
					foreach (TFTPServer.AsyncEventHandler<TFTPServerLogEventArgs> handler in delegates) {
						e.CancellationToken.ThrowIfCancellationRequested();
						await InvokeHandler(() => handler(this, e));
					}
				} catch (Exception ex) {
					MailException ipwex = new MailException(ex, -1, "An unhandled error occurred in the Log event handler: " + ex.Message);
					await ReportEventError(ipwex, cancellationToken);
					obj.SetPendingError(ipwex);
				}
				finally {
					objLock.DecrementActive();
				}
			}
		}

		/// <summary>
		/// This event fires immediately after a client initiates a file transfer.
		/// </summary>
		[Description("This event fires immediately after a client initiates a file transfer.")]
		public event AsyncEventHandler<TFTPServerStartTransferEventArgs> OnStartTransfer;
		/// <summary>
		/// Follows the FireConnected sequence when a transfer begins, passing its direction.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public async Task FireStartTransfer(string connectionId, int direction, CancellationToken cancellationToken) {
			if (OnStartTransfer != null) {
				TFTPServerStartTransferEventArgs e = new TFTPServerStartTransferEventArgs(cancellationToken);
				e.Charset = obj.GetCharset();
				e._ConnectionId = connectionId; e._Direction = direction;
				objLock.IncrementActive();

				try {
					Delegate[] delegates = OnStartTransfer.GetInvocationList();
					foreach (TFTPServer.AsyncEventHandler<TFTPServerStartTransferEventArgs> handler in delegates) {
						e.CancellationToken.ThrowIfCancellationRequested();
						await InvokeHandler(() => handler(this, e));
					}
				} catch (Exception ex) {
					MailException ipwex = new MailException(ex, -1, "An unhandled error occurred in the StartTransfer event handler: " + ex.Message);
					await ReportEventError(ipwex, cancellationToken);
					obj.SetPendingError(ipwex);
				}
				finally {
					objLock.DecrementActive();
				}
			}
		}

		/// <summary>
		/// This event fires repeatedly while data are being transferred. A transfer is marked as complete once a packet that is less than 512 bytes is received.
		/// </summary>
		[Description("This event fires repeatedly while data are being transferred. A transfer is marked as complete once a packet that is less than 512 bytes is received.")]
		public event AsyncEventHandler<TFTPServerTransferEventArgs> OnTransfer;
		/// <summary>
		/// Follows the FireConnected sequence for each transferred block. The args carry the
		/// running byte count, the percentage and the block's bytes alongside the engine's charset.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public async Task FireTransfer(string connectionId, int direction, long bytesTransferred, int percentDone, byte[] text, CancellationToken cancellationToken) {
			if (OnTransfer != null) {
				TFTPServerTransferEventArgs e = new TFTPServerTransferEventArgs(cancellationToken);
				e.Charset = obj.GetCharset();
				e._ConnectionId = connectionId; e._Direction = direction; e._BytesTransferred = bytesTransferred; e._PercentDone = percentDone; e._TextB = text;
				objLock.IncrementActive();

				try {
					Delegate[] delegates = OnTransfer.GetInvocationList();
					foreach (TFTPServer.AsyncEventHandler<TFTPServerTransferEventArgs> handler in delegates) {
						e.CancellationToken.ThrowIfCancellationRequested();
						await InvokeHandler(() => handler(this, e));
					}
				} catch (Exception ex) {
					MailException ipwex = new MailException(ex, -1, "An unhandled error occurred in the Transfer event handler: " + ex.Message);
					await ReportEventError(ipwex, cancellationToken);
					obj.SetPendingError(ipwex);
				}
				finally {
					objLock.DecrementActive();
				}
			}
		}
		#endregion 
	
		/// <summary>
		/// Delivers a wrapped handler failure to OnError, using the code and message from the
		/// MailException. It sets no Charset, checks no cancellation and leaves the active count
		/// alone. Any exception from these handlers is swallowed and stops the remaining ones, so
		/// reporting can never fail the Fire call that triggered it.
		/// </summary>
		private async Task ReportEventError(MailException ce, CancellationToken cancellationToken) {
			if (OnError != null) {
				TFTPServerErrorEventArgs args = new TFTPServerErrorEventArgs(cancellationToken);
				args._ErrorCode = ce.GetErrorCode();
				args._Description = ce.GetErrorMessage();
				try {
					Delegate[] delegates = OnError.GetInvocationList();
					foreach (TFTPServer.AsyncEventHandler<TFTPServerErrorEventArgs> handler in delegates)
						await InvokeHandler(() => handler(this, args));
				} catch (Exception) { }
			}
		}

		/// <summary>
		///   If set to a valid Control, all event calls are synchronized through it. 
		/// </summary>
		[Description("If set to a valid Control, all event calls are synchronized through it.")]
		[DefaultValue(null), Browsable(true)]
		public System.Threading.SynchronizationContext InvokeThrough { 
			// A null value, the default, makes InvokeHandler run handlers on the calling thread.
			get { return invoker; }
			set { invoker = value;}
		}
		private System.Threading.SynchronizationContext invoker;

		/// <summary>
		/// When InvokeThrough is set and is not the current context, the handler is posted there.
		/// The caller then awaits twice: first for the Task the handler returns once it runs on
		/// that context, then for that Task to finish. Otherwise the handler is awaited inline.
		/// Copying the field into a local keeps one call on one context even if InvokeThrough
		/// changes in between. RunContinuationsAsynchronously keeps the caller's continuation from
		/// running inline on the posting context.
		/// </summary>
		private async Task InvokeHandler(Func<Task> invoke) {
			System.Threading.SynchronizationContext invoker = this.invoker;
			if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
				var posted = new System.Threading.Tasks.TaskCompletionSource<Task>(System.Threading.Tasks.TaskCreationOptions.RunContinuationsAsynchronously);
				invoker.Post((state) => {
					try {
						posted.TrySetResult(invoke());
					} catch (Exception ex) {
						// A synchronous throw from the handler, before it returns a Task, faults
						// the completion source, so the outer await rethrows it into the calling
						// Fire method's catch.
						posted.TrySetException(ex);
					}
				}, null);
				await await posted.Task;
			} else {
				await invoke();
			}
		}

		/// <summary>
		///   An object that can be used to synchronize access to this component.
		/// </summary>
		[Description("Gets or sets an object that can be used to synchronize access to this component."), Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public object SyncRoot { 
			// Reads and writes pass straight through to the engine.
			get { return obj.GetSyncRoot(); }
			set { obj.SetSyncRoot(value); }
		}

#region Properties

/// <summary>
///   This property is a collection of currently connected clients.
/// </summary>
/// <remarks>
///   This is a collection of [B]TFTPConnection[/B] objects, holding information about each client currently connected to the server.
/// </remarks>
[Category("TFTPServer")]
[Description("This property is a collection of currently connected clients.")]
[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), Browsable(false)]
public TFTPConnectionMap Connections { 
	get {
		try {
			// Each read wraps the engine's current connections in a new TFTPConnectionMap. As in
			// every property here, an engine MailException is rethrown as IPWorksException tagged
			// "TFTPServer".
			return new TFTPConnectionMap(obj.GetConnections());
		} catch (MailException e) {
			throw new IPWorksException(e, "TFTPServer");
		}
	}
}

/// <summary>
///   This property indicates whether the component is listening for incoming connections on LocalPort.
/// </summary>
/// <remarks>
///   To start the component listening for incoming connections, call [B]StartListening[/B]. When a connection attempt is made, the component will fire [B]OnConnectionRequest[/B]. 
///   
///   To stop the component from listening for incoming connections, call [B]StopListening[/B].
/// </remarks>
[Category("TFTPServer")]
[Description("This property indicates whether the component is listening for incoming connections on LocalPort.")]
[DefaultValue(false), ReadOnly(true), Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
public bool Listening { 
	get {
		try {
			// Reports the engine's IsSenderActive state.
			return obj.IsSenderActive();
		} catch (MailException e) {
			throw new IPWorksException(e, "TFTPServer");
		}
	}
}

/// <summary>
///   This property defines the local file directory for the server.
/// </summary>
[Category("TFTPServer")]
[Description("This property defines the local file directory for the server.")]
[DefaultValue(""), Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
public string LocalDir { 
	get {
		try {
			return obj.GetRootDirectory();
		} catch (MailException e) {
			throw new IPWorksException(e, "TFTPServer");
		}
	}
	set {
		try {
			obj.SetRootDirectory(value);
		} catch (MailException e) {
			throw new IPWorksException(e, "TFTPServer");
		}
	}
}

/// <summary>
///   The name of the local host or user-assigned IP interface through which connections are initiated or accepted.
/// </summary>
[Category("TFTPServer")]
[Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")]
[DefaultValue(""), Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
public string LocalHost { 
	get {
		try {
			return obj.GetLocalHost();
		} catch (MailException e) {
			throw new IPWorksException(e, "TFTPServer");
		}
	}
	set {
		try {
			obj.SetLocalHost(value);
		} catch (MailException e) {
			throw new IPWorksException(e, "TFTPServer");
		}
	}
}

/// <summary>
///   This property includes the port that the server will listen on.
/// </summary>
/// <remarks>
///   This property includes the port that the server will listen on when [B]StartListening[/B] is called.
/// </remarks>
[Category("TFTPServer")]
[Description("This property includes the port that the server will listen on.")]
[DefaultValue(69), Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
public int LocalPort { 
	get {
		try {
			return obj.GetLocalPort();
		} catch (MailException e) {
			throw new IPWorksException(e, "TFTPServer");
		}
	}
	set {
		try {
			obj.SetLocalPort(value);
		} catch (MailException e) {
			throw new IPWorksException(e, "TFTPServer");
		}
	}
}

/// <summary>
///   This property specifies the number of times to retry sending a failed packet before disconnecting.
/// </summary>
[Category("TFTPServer")]
[Description("This property specifies the number of times to retry sending a failed packet before disconnecting.")]
[DefaultValue(3), Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
public int MaxRetransmits { 
	get {
		try {
			return obj.GetRetryCount();
		} catch (MailException e) {
			throw new IPWorksException(e, "TFTPServer");
		}
	}
	set {
		try {
			obj.SetRetryCount(value);
		} catch (MailException e) {
			throw new IPWorksException(e, "TFTPServer");
		}
	}
}

/// <summary>
///   This property includes the maximum time in seconds to wait for a reply packet before retransmitting the last packet.
/// </summary>
[Category("TFTPServer")]
[Description("This property includes the maximum time in seconds to wait for a reply packet from the server before retransmitting the last packet.")]
[DefaultValue(5), Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
public int RetransmitTimeout { 
	get {
		try {
			// Reads through GetTimeout4, while both the setter and the constructor's default of 5
			// go through SetTimeout5.
			return obj.GetTimeout4();
		} catch (MailException e) {
			throw new IPWorksException(e, "TFTPServer");
		}
	}
	set {
		try {
			obj.SetTimeout5(value);
		} catch (MailException e) {
			throw new IPWorksException(e, "TFTPServer");
		}
	}
}

#endregion

#region Methods
	

	/// <summary>
	/// Overload without a token; it passes CancellationToken.None.
	/// </summary>
	public Task<string> Config(string configurationString) {
		return Config(configurationString, CancellationToken.None);
	}

	/// <summary>
	/// The four keys below are answered locally, without the license check or the lock. They match
	/// only exactly and case-sensitively, so " BuildInfo" or "buildinfo" falls through to the
	/// engine.
	/// </summary>
	public async Task<string> Config(string configurationString, CancellationToken cancellationToken) {
		if (disposed)
			throw new ObjectDisposedException("TFTPServer");

		// The local copy keeps one engine reference for the whole call, including across awaits.
		TftpServer localObj = obj;
		if (localObj == null)
			throw new ObjectDisposedException("TFTPServer");

		if (configurationString == "NodeID") {
			return NodeIdProvider.GetNodeId();
		}
		if (configurationString == "BuildInfo") {
			return "26.0.9785";
		}
		if (configurationString == "MajorVersion") {
			return "26";
		}
		if (configurationString == "LicenseInfo") {
			return LicenseHelper.GetLicenseInfo(50, typeof(TFTPServer), rtk, "");
		}

		// A string that starts with UseFIPSCompliantAPI once trimmed (case-insensitive) and has
		// '=' after its first character enables FIPS through LicenseHelper, then still goes to the
		// engine. " usefipscompliantapi=true" qualifies; "UseFIPSCompliantAPI" without '=' does
		// not.
		if (configurationString !=null && configurationString.Trim().StartsWith("UseFIPSCompliantAPI",StringComparison.OrdinalIgnoreCase) && configurationString.IndexOf('=')>0) {
			LicenseHelper.EnableFips(rtk);
		}

		RTKCheck();
		// If WaitForLockAsync returns false, no key is acquired and no token is installed, but the
		// engine call still runs, and ReleaseCurrentKey receives false.
		bool entered = await objLock.WaitForLockAsync(cancellationToken);
		if (entered)
			objLock.AcquireKey();
		try {
			if (entered) localObj.SetCancellationToken(cancellationToken);
			return await localObj.ConfigAsync(configurationString);
		} catch (MailException e) {
			// Cancellations escape unwrapped; any other engine error becomes an IPWorksException.
			CheckCancelException(e);
			throw new IPWorksException(e, "TFTPServer");
		}
		finally {
			// Resetting the token to None stops this caller's token from affecting later engine
			// work. The reset is skipped if the component was disposed during the call.
			if (entered && !disposed) localObj.SetCancellationToken(CancellationToken.None);
			objLock.ReleaseCurrentKey(entered);
		}
	}
		

	/// <summary>
	/// Overload without a token; it passes CancellationToken.None.
	/// </summary>
	public Task DoEvents() {
		return DoEvents(CancellationToken.None);
	}

	/// <summary>
	/// Uses the same lock and token sequence as Config, with the engine's StopAsync as its work.
	/// </summary>
	public async Task DoEvents(CancellationToken cancellationToken) {
		if (disposed)
			throw new ObjectDisposedException("TFTPServer");

		TftpServer localObj = obj;
		if (localObj == null)
			throw new ObjectDisposedException("TFTPServer");

		RTKCheck();
		bool entered = await objLock.WaitForLockAsync(cancellationToken);
		if (entered)
			objLock.AcquireKey();
		try {
			if (entered) localObj.SetCancellationToken(cancellationToken);
			await localObj.StopAsync();
		} catch (MailException e) {
			CheckCancelException(e);
			throw new IPWorksException(e, "TFTPServer");
		}
		finally {
			if (entered && !disposed) localObj.SetCancellationToken(CancellationToken.None);
			objLock.ReleaseCurrentKey(entered);
		}
	}
		

	/// <summary>
	/// Overload without a token; it passes CancellationToken.None.
	/// </summary>
	public Task StartListening() {
		return StartListening(CancellationToken.None);
	}

	/// <summary>
	/// Uses the same lock and token sequence as Config; the work is the engine's StartAsync2, whose
	/// MailException surfaces as IPWorksException.
	/// </summary>
	public async Task StartListening(CancellationToken cancellationToken) {
		if (disposed)
			throw new ObjectDisposedException("TFTPServer");

		TftpServer localObj = obj;
		if (localObj == null)
			throw new ObjectDisposedException("TFTPServer");

		RTKCheck();
		bool entered = await objLock.WaitForLockAsync(cancellationToken);
		if (entered)
			objLock.AcquireKey();
		try {
			if (entered) localObj.SetCancellationToken(cancellationToken);
			await localObj.StartAsync2();
		} catch (MailException e) {
			CheckCancelException(e);
			throw new IPWorksException(e, "TFTPServer");
		}
		finally {
			if (entered && !disposed) localObj.SetCancellationToken(CancellationToken.None);
			objLock.ReleaseCurrentKey(entered);
		}
	}
		

	/// <summary>
	/// Overload without a token; it passes CancellationToken.None.
	/// </summary>
	public Task StopListening() {
		return StopListening(CancellationToken.None);
	}

	/// <summary>
	/// Uses the same lock and token sequence as Config; the work is the engine's StopAsync2.
	/// </summary>
	public async Task StopListening(CancellationToken cancellationToken) {
		if (disposed)
			throw new ObjectDisposedException("TFTPServer");

		TftpServer localObj = obj;
		if (localObj == null)
			throw new ObjectDisposedException("TFTPServer");

		RTKCheck();
		bool entered = await objLock.WaitForLockAsync(cancellationToken);
		if (entered)
			objLock.AcquireKey();
		try {
			if (entered) localObj.SetCancellationToken(cancellationToken);
			await localObj.StopAsync2();
		} catch (MailException e) {
			CheckCancelException(e);
			throw new IPWorksException(e, "TFTPServer");
		}
		finally {
			if (entered && !disposed) localObj.SetCancellationToken(CancellationToken.None);
			objLock.ReleaseCurrentKey(entered);
		}
	}
		
#endregion
	}
}
