/*
 * Wraps a socket channel object in a designer-friendly component whose properties, events and
 * async methods all forward to that one channel. Each public async method follows the same order:
 * a disposal check, a runtime license check, waiting on the shared async lock, handing the
 * caller's cancellation token to the channel, one awaited channel call, then restoring the token
 * and releasing the lock. The channel receives this instance at construction and reports activity
 * back through the Fire methods. Those methods build event arguments, mark a handler as active on
 * the same lock, and await every subscriber in turn, optionally marshalled onto a chosen
 * SynchronizationContext. A failure in a handler is reported to OnError subscribers and then
 * handed to the channel. The constructor sets the channel's starting values and runs the license
 * checks before the component is used.
 */
using System;
using System.ComponentModel;
namespace nsoftware.@async.IPWorks {
	/// <summary>
	/// The designer opens OnSSLStatus as the default event, and LicenseManager validation uses
	/// TCPClientExtraValues as the license provider for this type.
	/// </summary>
	[DefaultEvent("OnSSLStatus")]
	[LicenseProvider(typeof(TCPClientExtraValues))]
	public class TCPClient : System.ComponentModel.Component , TlsHandshake.IRecordSocket, TlsHandshake.ILineEvents, TlsHandshake.ISslEvents {
		#region  Inner_Classes 
		/// <summary>
		/// Handlers return a Task so each Fire method can await subscribers one after another
		/// instead of running them fire-and-forget.
		/// </summary>
		public delegate System.Threading.Tasks.Task AsyncEventHandler<TEventArgs>(object sender, TEventArgs e);
		#endregion Inner_Classes

		#region  Runtime License 
		/// <summary>Runtime license key (derived automatically from the development license).</summary>
		[DefaultValue("")]
		[Category("TCPClient")]
		[Description("Runtime license key (derived automatically from the development license).")]
		[Browsable(false)]
		[DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Content)]
		public string RuntimeLicense
		{
			// When no key is held, a runtime key is fetched from LicenseHelper on first read. Any
			// exception from that lookup is swallowed, so a failed lookup just leaves rtk empty.
			get { 
				// The initCode value set through ref is not used after the call.
				if (this.rtk == null || this.rtk.Length == 0) { try { int initCode = 0; this.rtk = TlsHandshake.LicenseHelper.GetRuntimeLicense(11, typeof(TCPClient), ref initCode); } catch { } }
				// The getter never returns null; a missing key reads as an empty string.
				return this.rtk == null ? "" : this.rtk;
			} 
			set { 
				if (value != null && value.Length > 0) { this.rtk = value; }
				if (value == "-") { this.rtk = null; }
			} 
		}

		/// <summary>
		/// Runtime key, either passed to the constructor, assigned through RuntimeLicense, or
		/// fetched lazily by the getter.
		/// </summary>
		private string rtk = null;
		/// <summary>
		/// Set once a license check has passed, so RTKCheck does nothing on later calls.
		/// </summary>
		private bool rtk_pass = false;
		private static object httpCtx = null;
		/// <summary>
		/// Returns httpCtx when it is set and falls back to GetHttpContextBase otherwise. Any
		/// exception yields null, which makes the constructor skip its HTTP-context branch.
		/// </summary>
		private static object GetHttpContext() {
			try {
				return httpCtx == null ? GetHttpContextBase() : httpCtx;
			} catch { return null; }
		}
		/// <summary>
		/// Always returns null, so GetHttpContext is non-null only when httpCtx holds a value.
		/// </summary>
		private static object GetHttpContextBase() { return null; }

		// Current License instance
		private System.ComponentModel.License licenseInstance = null;

		/// <summary>
		/// Runs before every public async method. If CheckRuntimeLicense throws, rtk_pass stays
		/// false and the exception reaches the caller of that method, so the next call checks
		/// again.
		/// </summary>
		private void RTKCheck() {
			if (rtk_pass) return;
			TlsHandshake.LicenseHelper.CheckRuntimeLicense(11, typeof(TCPClient), rtk);
			rtk_pass = true;
		}

		#endregion Runtime License

		#region  Data Members 
		/// <summary>
		/// The channel that does all the socket work. Every property and method in this class
		/// forwards to it.
		/// </summary>
		private TlsHandshake.SocketChannel obj;
		/// <summary>
		/// Serialises the public async methods through WaitForLockAsync, AcquireKey and
		/// ReleaseCurrentKey. It also counts running event handlers through IncrementActive and
		/// DecrementActive.
		/// </summary>
		private readonly TlsHandshake.AsyncReentrantLock objLock = new TlsHandshake.AsyncReentrantLock();
		/// <summary>
		/// Shares objLock with the methods and has its Context pointed at obj during construction.
		/// </summary>
		private TlsHandshake.EventCallRunner syncObj;
		/// <summary>
		/// Set by Dispose. Methods check it on entry, and their finally blocks check it before
		/// touching the channel's cancellation token.
		/// </summary>
		private bool disposed;
		/// <summary>
		/// Backing field for InvokeThrough. It is read once per handler call by InvokeHandler.
		/// </summary>
		private System.Threading.SynchronizationContext invoker;
		#endregion Data Members

		#region  Exception Handling 
		/// <summary>
		/// Walks the InnerException chain. If any TaskCanceledException is found, that exception
		/// itself is rethrown, so a cancelled call surfaces as a cancellation and not as a wrapped
		/// error. For example, a MailException whose inner exception is a TaskCanceledException
		/// ends with the inner one being thrown. If nothing is found, the method returns and the
		/// caller wraps the original exception.
		/// </summary>
		private void CheckCancelException(Exception e) {
			while (e != null) {
				if (e is System.Threading.Tasks.TaskCanceledException) {
					throw e;
				}
				e = e.InnerException;
			}
		}
		#endregion Exception Handling

		#region  Constructors 
		/// <summary>
		/// Same as passing no container and no runtime key.
		/// </summary>
		public TCPClient()
		  : this(null, null)
		{  }

		/// <summary>
		/// Passes a runtime key that the constructor checks at once through RTKCheck, unless a
		/// machine-wide license is already found.
		/// </summary>
		public TCPClient(string rtk)
		  : this(null, rtk)
		{  }

		/// <summary>
		/// For designer use: the component is added to the container, and no runtime key is passed.
		/// </summary>
		public TCPClient(IContainer container)
		  : this(container, null)
		{  }

		/// <summary>
		/// Builds the channel first and licenses second. If a MailException is thrown while
		/// creating or configuring the channel, it is swallowed, and obj may be null or only partly
		/// set. A null obj makes every async method throw ObjectDisposedException.
		/// </summary>
		public TCPClient(IContainer container, string rtk)
		{
			//required for Windows.Forms Class Composition Designer support
			if (container != null) {
				// Adding the component to the container lets the container dispose it along with
				// its other components.
				container.Add(this);
			}

			try {

// The event runner is given the same lock object that the public methods wait on, so event
// dispatch and method calls share one lock.
syncObj = new TlsHandshake.EventCallRunner(objLock);

obj = new TlsHandshake.SocketChannel(this, syncObj);
syncObj.Context = obj;

obj.SetProductName("IPWorks");
obj.SetBuildNumber("9785");
// An empty delimiter is the EOL and EOLB starting value, matching the empty DefaultValue on EOL.
obj.SetOutboundData(new byte[0]);
// This is the starting value read back by KeepAlive, which matches its DefaultValue of false.
obj.SetEncryption(false);
// This is the starting value read back by Linger, which matches its DefaultValue of true.
obj.SetBlocking(true);
obj.SetLocalPort(0);
obj.SetRemoteHost("");
obj.SetRemotePort(0);
obj.SetSslProvider(0);
// SSLStartMode reads and writes this same channel value, so this is its starting setting.
obj.SetIpVersion(3);
// Timeout reads GetTimeout and writes through SetTimeout8, so this 60 matches the property's
// DefaultValue of 60.
obj.SetTimeout8(60);

			} catch (TlsHandshake.MailException) {
				
			}
			// License sources are tried in order: a machine-wide license first, then a runtime key
			// passed to the constructor, then the HTTP-context path, and finally plain
			// LicenseManager validation. The first one that applies returns.
			if(TlsHandshake.LicenseChecker.IsLicensed()) {
				rtk_pass = true;
				return;
			}if(rtk != null) {
				this.rtk = rtk;
				RTKCheck();
				return;
			} else if (GetHttpContext() != null) {
				// The HTTP-context path is used only at run time. At design time control falls
				// through to the LicenseManager call at the end.
				if (System.ComponentModel.LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
					// Locking on the LicenseManager type serialises the swap of the process-wide
					// CurrentContext with other code that uses the same lock.
					lock(typeof(System.ComponentModel.LicenseManager)) {
						System.ComponentModel.LicenseContext currentContext = System.ComponentModel.LicenseManager.CurrentContext;
						try {
							// A runtime context is installed only for this validation. LockContext
							// keeps others from replacing it while Validate runs, the result of
							// Validate is discarded, and any exception is swallowed. The finally
							// block unlocks and then restores the previous context, in reverse
							// order of setup.
							System.ComponentModel.LicenseManager.CurrentContext = new TlsHandshake.RuntimeLicenseContext();
							System.ComponentModel.LicenseManager.LockContext(licenseManagerLock);
							System.ComponentModel.LicenseManager.Validate(typeof(TCPClient), this);
						} catch(Exception) {
						} finally {
							System.ComponentModel.LicenseManager.UnlockContext(licenseManagerLock);
							System.ComponentModel.LicenseManager.CurrentContext = currentContext;
						}
					}
					// This path returns without storing a License instance, so MyDispose has
					// nothing to release for it.
					return;
				}
			}
			// Obtain the license if applicable.
			this.licenseInstance = System.ComponentModel.LicenseManager.Validate(typeof(TCPClient),this);	
		}
		#endregion Constructors

		#region  Internal Fields 
		/// <summary>
		/// The same static key must be passed to LockContext and UnlockContext, so one shared
		/// object is used by every instance.
		/// </summary>
		static readonly object licenseManagerLock = new object();
		#endregion Internal Fields

		#region  Class Destructor 
		/// <summary>
		/// Releases the License and disposes the channel. obj is not set to null here, so later
		/// calls are blocked by the disposed flag and not by the null checks.
		/// </summary>
		private void MyDispose() {
			if (licenseInstance != null) {
				licenseInstance.Dispose();
				licenseInstance = null;
			}
			if (obj != null) {
				
obj.Dispose();

			}
		}

		/// <summary>
		/// MyDispose runs on every call to Dispose, including repeated ones. base.Dispose always
		/// runs because it sits in finally. If MyDispose throws, disposed stays false.
		/// </summary>
		protected override void Dispose(bool disposing) {
			try {
				MyDispose();
				if (!disposed)	{
					disposed = true;
				}
			} finally {
				base.Dispose(disposing);
			}
		}
		#endregion Class Destructor

		#region  About 
		/// <summary>
		/// Read-only text for the property grid. The setter discards whatever is assigned.
		/// </summary>
		[DefaultValue("IPWorks 2026 - www.componentvendor.example")]
		[Editor("nsoftware.async.IPWorks.AboutTCPClientTypeEditor, nsoftware.IPWorks.Design, Version=26.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        [ParenthesizePropertyName(true)]
        [Description("Information about the component. Click to visit the product web page.")]
		public string About {
			get {
				return @"IPWorks 2026 [Build 9785]";
			}
			set {  }
		}
		#endregion About

		#region  Events 

		/// <summary>Fired immediately after a connection completes (or fails).</summary>
		[Description("Fired immediately after a connection completes (or fails).")]
		public event TCPClient.AsyncEventHandler<TCPClientConnectedEventArgs> OnConnected;
		/// <summary>
		/// Pattern shared by every Fire method: with no subscribers it returns before building
		/// arguments. Otherwise the arguments carry the caller's token and the channel's charset,
		/// and the call is counted as active on objLock. Each subscriber from GetInvocationList is
		/// awaited in order, and the token is checked before each one. The first exception,
		/// including the OperationCanceledException from a cancelled token, stops the remaining
		/// handlers. It is wrapped with code -1, reported to OnError subscribers, and then passed
		/// to obj.OnError instead of being thrown to the caller.
		/// </summary>
		[EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public async System.Threading.Tasks.Task FireConnected(int statusCode, string description, System.Threading.CancellationToken cancellationToken) {
			if (OnConnected == null) return;
			TCPClientConnectedEventArgs args = new TCPClientConnectedEventArgs(cancellationToken);
			
// The charset lets the event arguments convert their values between bytes and text.
args.Charset = obj.GetCharset();
args._StatusCode = statusCode;
args._Description = description;
			// DecrementActive sits in finally, so the active count is restored even when a handler
			// throws.
			objLock.IncrementActive();
			try {
				// Walking the invocation list lets each handler's Task be awaited. Invoking the
				// multicast delegate directly would return only the last handler's Task.
				foreach (TCPClient.AsyncEventHandler<TCPClientConnectedEventArgs> handler in OnConnected.GetInvocationList()) {
					args.CancellationToken.ThrowIfCancellationRequested();
					// The lambda captures the current handler, and InvokeHandler decides whether
					// it runs inline or on the InvokeThrough context.
					await InvokeHandler(() => handler(this, args));
				}
			} catch (Exception innerE) {
				TlsHandshake.MailException traceE = new TlsHandshake.MailException(innerE, -1, "An unhandled error occurred in the " + "Connected" + " event handler: " + innerE.Message);
				await ReportEventError(traceE, cancellationToken);
				obj.OnError(traceE);
			} finally {
				objLock.DecrementActive();
			}
		}

		/// <summary>Fired to indicate changes in the connection state.</summary>
		[Description("Fired to indicate changes in the connection state.")]
		public event TCPClient.AsyncEventHandler<TCPClientConnectionStatusEventArgs> OnConnectionStatus;
		/// <summary>
		/// Same dispatch as FireConnected, with an additional connection event string copied into
		/// the arguments along with the status code and description.
		/// </summary>
		[EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public async System.Threading.Tasks.Task FireConnectionStatus(string connectionEvent, int statusCode, string description, System.Threading.CancellationToken cancellationToken) {
			if (OnConnectionStatus == null) return;
			TCPClientConnectionStatusEventArgs args = new TCPClientConnectionStatusEventArgs(cancellationToken);
			
args.Charset = obj.GetCharset();
args._ConnectionEvent = connectionEvent;
args._StatusCode = statusCode;
args._Description = description;
			objLock.IncrementActive();
			try {
				foreach (TCPClient.AsyncEventHandler<TCPClientConnectionStatusEventArgs> handler in OnConnectionStatus.GetInvocationList()) {
					args.CancellationToken.ThrowIfCancellationRequested();
					await InvokeHandler(() => handler(this, args));
				}
			} catch (Exception innerE) {
				TlsHandshake.MailException traceE = new TlsHandshake.MailException(innerE, -1, "An unhandled error occurred in the " + "ConnectionStatus" + " event handler: " + innerE.Message);
				await ReportEventError(traceE, cancellationToken);
				obj.OnError(traceE);
			} finally {
				objLock.DecrementActive();
			}
		}

		/// <summary>This event is fired when data (complete lines) come in.</summary>
		[Description("This event is fired when data (complete lines) come in.")]
		public event TCPClient.AsyncEventHandler<TCPClientDataInEventArgs> OnDataIn;
		/// <summary>
		/// The received bytes are stored in the arguments as the same array, not a copy. The EOL
		/// flag passed in is copied as given.
		/// </summary>
		[EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public async System.Threading.Tasks.Task FireDataIn(byte[] text, bool EOL, System.Threading.CancellationToken cancellationToken) {
			if (OnDataIn == null) return;
			TCPClientDataInEventArgs args = new TCPClientDataInEventArgs(cancellationToken);
			
args.Charset = obj.GetCharset();
args._TextB = text;
args._EOL = EOL;
			objLock.IncrementActive();
			try {
				foreach (TCPClient.AsyncEventHandler<TCPClientDataInEventArgs> handler in OnDataIn.GetInvocationList()) {
					args.CancellationToken.ThrowIfCancellationRequested();
					await InvokeHandler(() => handler(this, args));
				}
			} catch (Exception innerE) {
				TlsHandshake.MailException traceE = new TlsHandshake.MailException(innerE, -1, "An unhandled error occurred in the " + "DataIn" + " event handler: " + innerE.Message);
				await ReportEventError(traceE, cancellationToken);
				obj.OnError(traceE);
			} finally {
				objLock.DecrementActive();
			}
		}

		/// <summary>Fired when a connection is closed.</summary>
		[Description("Fired when a connection is closed.")]
		public event TCPClient.AsyncEventHandler<TCPClientDisconnectedEventArgs> OnDisconnected;
		/// <summary>
		/// Same dispatch as FireConnected, using the status code and description of the closed
		/// connection.
		/// </summary>
		[EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public async System.Threading.Tasks.Task FireDisconnected(int statusCode, string description, System.Threading.CancellationToken cancellationToken) {
			if (OnDisconnected == null) return;
			TCPClientDisconnectedEventArgs args = new TCPClientDisconnectedEventArgs(cancellationToken);
			
args.Charset = obj.GetCharset();
args._StatusCode = statusCode;
args._Description = description;
			objLock.IncrementActive();
			try {
				foreach (TCPClient.AsyncEventHandler<TCPClientDisconnectedEventArgs> handler in OnDisconnected.GetInvocationList()) {
					args.CancellationToken.ThrowIfCancellationRequested();
					await InvokeHandler(() => handler(this, args));
				}
			} catch (Exception innerE) {
				TlsHandshake.MailException traceE = new TlsHandshake.MailException(innerE, -1, "An unhandled error occurred in the " + "Disconnected" + " event handler: " + innerE.Message);
				await ReportEventError(traceE, cancellationToken);
				obj.OnError(traceE);
			} finally {
				objLock.DecrementActive();
			}
		}

		/// <summary>Fired when information is available about errors during data delivery.</summary>
		[Description("Fired when information is available about errors during data delivery.")]
		public event TCPClient.AsyncEventHandler<TCPClientErrorEventArgs> OnError;
		/// <summary>
		/// Unlike the other Fire methods, a failing OnError handler is not sent through
		/// ReportEventError, which would call the same OnError handlers again. The wrapped
		/// exception goes straight to obj.OnError.
		/// </summary>
		[EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public async System.Threading.Tasks.Task FireError(int errorCode, string description, System.Threading.CancellationToken cancellationToken) {
			if (OnError == null) return;
			TCPClientErrorEventArgs args = new TCPClientErrorEventArgs(cancellationToken);
			
args.Charset = obj.GetCharset();
args._ErrorCode = errorCode;
args._Description = description;
			objLock.IncrementActive();
			try {
				foreach (TCPClient.AsyncEventHandler<TCPClientErrorEventArgs> handler in OnError.GetInvocationList()) {
					args.CancellationToken.ThrowIfCancellationRequested();
					await InvokeHandler(() => handler(this, args));
				}
			} catch (Exception innerE) {
				TlsHandshake.MailException traceE = new TlsHandshake.MailException(innerE, -1, "An unhandled error occurred in the " + "Error" + " event handler: " + innerE.Message);
				obj.OnError(traceE);
			} finally {
				objLock.DecrementActive();
			}
		}

		/// <summary>This event is fired when the component is ready to send data.</summary>
		[Description("This event is fired when the component is ready to send data.")]
		public event TCPClient.AsyncEventHandler<TCPClientReadyToSendEventArgs> OnReadyToSend;
		/// <summary>
		/// Carries no data beyond the charset and cancellation token, so handlers learn only that
		/// the event fired.
		/// </summary>
		[EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public async System.Threading.Tasks.Task FireReadyToSend(System.Threading.CancellationToken cancellationToken) {
			if (OnReadyToSend == null) return;
			TCPClientReadyToSendEventArgs args = new TCPClientReadyToSendEventArgs(cancellationToken);
			
args.Charset = obj.GetCharset();
			objLock.IncrementActive();
			try {
				foreach (TCPClient.AsyncEventHandler<TCPClientReadyToSendEventArgs> handler in OnReadyToSend.GetInvocationList()) {
					args.CancellationToken.ThrowIfCancellationRequested();
					await InvokeHandler(() => handler(this, args));
				}
			} catch (Exception innerE) {
				TlsHandshake.MailException traceE = new TlsHandshake.MailException(innerE, -1, "An unhandled error occurred in the " + "ReadyToSend" + " event handler: " + innerE.Message);
				await ReportEventError(traceE, cancellationToken);
				obj.OnError(traceE);
			} finally {
				objLock.DecrementActive();
			}
		}

		/// <summary>Fired after the server presents its certificate to the client.</summary>
		[Description("Fired after the server presents its certificate to the client.")]
		public event TCPClient.AsyncEventHandler<TCPClientSSLServerAuthenticationEventArgs> OnSSLServerAuthentication;
		[EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public async System.Threading.Tasks.Task FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept, System.Threading.CancellationToken cancellationToken) {
			if (OnSSLServerAuthentication == null) return;
			TCPClientSSLServerAuthenticationEventArgs args = new TCPClientSSLServerAuthenticationEventArgs(cancellationToken);
			
args.Charset = obj.GetCharset();
args._CertEncodedB = certEncoded;
args._CertSubject = certSubject;
args._CertIssuer = certIssuer;
args._Status = status;
args._Accept = accept[0];
			objLock.IncrementActive();
			try {
				foreach (TCPClient.AsyncEventHandler<TCPClientSSLServerAuthenticationEventArgs> handler in OnSSLServerAuthentication.GetInvocationList()) {
					args.CancellationToken.ThrowIfCancellationRequested();
					await InvokeHandler(() => handler(this, args));
				}
			} catch (Exception innerE) {
				TlsHandshake.MailException traceE = new TlsHandshake.MailException(innerE, -1, "An unhandled error occurred in the " + "SSLServerAuthentication" + " event handler: " + innerE.Message);
				await ReportEventError(traceE, cancellationToken);
				obj.OnError(traceE);
			} finally {
				objLock.DecrementActive();
			}
			accept[0] = args._Accept;

		}

		/// <summary>Fired when secure connection progress messages are available.</summary>
		[Description("Fired when secure connection progress messages are available.")]
		public event TCPClient.AsyncEventHandler<TCPClientSSLStatusEventArgs> OnSSLStatus;
		/// <summary>
		/// Same dispatch as FireConnected with a single message string.
		/// </summary>
		[EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public async System.Threading.Tasks.Task FireSSLStatus(string message, System.Threading.CancellationToken cancellationToken) {
			if (OnSSLStatus == null) return;
			TCPClientSSLStatusEventArgs args = new TCPClientSSLStatusEventArgs(cancellationToken);
			
args.Charset = obj.GetCharset();
args._Message = message;
			objLock.IncrementActive();
			try {
				foreach (TCPClient.AsyncEventHandler<TCPClientSSLStatusEventArgs> handler in OnSSLStatus.GetInvocationList()) {
					args.CancellationToken.ThrowIfCancellationRequested();
					await InvokeHandler(() => handler(this, args));
				}
			} catch (Exception innerE) {
				TlsHandshake.MailException traceE = new TlsHandshake.MailException(innerE, -1, "An unhandled error occurred in the " + "SSLStatus" + " event handler: " + innerE.Message);
				await ReportEventError(traceE, cancellationToken);
				obj.OnError(traceE);
			} finally {
				objLock.DecrementActive();
			}
		}
        /// <summary>
        /// Forwards an error from a failed handler to the OnError subscribers, using the wrapped
        /// exception's code and message. No charset is set and no active count or cancellation
        /// check is taken here. Exceptions from these handlers are swallowed so that reporting one
        /// failure cannot raise another.
        /// </summary>
        private async System.Threading.Tasks.Task ReportEventError(TlsHandshake.MailException ce, System.Threading.CancellationToken cancellationToken) {
            if (OnError == null) return;
            TCPClientErrorEventArgs args = new TCPClientErrorEventArgs(cancellationToken);
            args._ErrorCode = ce.GetErrorCode();
            args._Description = ce.GetErrorMessage();

            try
            {
                foreach (TCPClient.AsyncEventHandler<TCPClientErrorEventArgs> handler in OnError.GetInvocationList()) {
                    await InvokeHandler(() => handler(this, args));
                }
            }
            catch (Exception)
            {
            }
        }
		/// <summary>If set to a valid Control, all event calls are synchronized through it.</summary>
		[DefaultValue(null)]
		[Description("If set to a valid Control, all event calls are synchronized through it.")]
		[Browsable(true)]
		public System.Threading.SynchronizationContext InvokeThrough {
			// When set, each handler is posted to this context unless the calling code is already
			// running on it.
			get { return this.invoker;}
			set { this.invoker = value;}
		}
		/// <summary>
		/// The invoker is copied once, so a change to InvokeThrough during dispatch does not affect
		/// this call. When posting, the TaskCompletionSource receives the handler's Task, or the
		/// exception if invoke throws synchronously. RunContinuationsAsynchronously keeps the
		/// awaiting code from resuming inline inside the posted callback.
		/// </summary>
		private async System.Threading.Tasks.Task InvokeHandler(Func<System.Threading.Tasks.Task> invoke) {
		
			System.Threading.SynchronizationContext _invoker = invoker;
		
			if (_invoker != null && _invoker != System.Threading.SynchronizationContext.Current) {
				var posted = new System.Threading.Tasks.TaskCompletionSource<System.Threading.Tasks.Task>(System.Threading.Tasks.TaskCreationOptions.RunContinuationsAsynchronously);
				_invoker.Post(state => {
					try { posted.TrySetResult(invoke()); }
					catch (Exception e) { posted.TrySetException(e); }
				}, null);
				// The outer await waits until the context has run the posted callback. The inner
				// await waits for the Task that the handler returned.
				await await posted.Task;
			} else {
				await invoke();
			}
		}
		#endregion Events

		#region  Properties 
		/// <summary>Gets or sets an object that can be used to synchronize access to this component.</summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		public object SyncRoot { get { return obj.GetLockRoot(); } set { obj.OnStateChanged2(value); } }

		/// <summary>
		/// Read-only channel state: this and the other properties below make no disposal check, no
		/// license check and take no lock. Channel MailExceptions are rethrown wrapped and tagged
		/// "TCPClient".
		/// </summary>
		[Category("TCPClient")]
		[DefaultValue(true)]
		[Description("This property indicates whether data reception is currently enabled.")]
		[ReadOnly(true)]
		[Browsable(false)]
		[DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
		public bool AcceptData {
			get {
				try {
					return obj.IsNoDelay();
				} catch (TlsHandshake.MailException e) {
					throw new IPWorksException(e, "TCPClient");
				}
			}
		}

		/// <summary>
		/// Reads GetAvailableBytes from the channel, which is the count left by the last SendBytes
		/// call according to the description.
		/// </summary>
		[Category("TCPClient")]
		[DefaultValue(0)]
		[Description("This property includes the number of bytes actually sent after a call to the SendBytes method.")]
		[ReadOnly(true)]
		[Browsable(false)]
		[DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
		public int BytesSent {
			get {
				try {
					return obj.GetAvailableBytes();
				} catch (TlsHandshake.MailException e) {
					throw new IPWorksException(e, "TCPClient");
				}
			}
		}

		/// <summary>
		/// Read from the channel's IsConnected3 on each access, with no caching here.
		/// </summary>
		[Category("TCPClient")]
		[DefaultValue(false)]
		[Description("This property indicates whether the component is connected.")]
		[ReadOnly(true)]
		[Browsable(false)]
		[DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
		public bool Connected {
			get {
				try {
					return obj.IsConnected3();
				} catch (TlsHandshake.MailException e) {
					throw new IPWorksException(e, "TCPClient");
				}
			}
		}

		/// <summary>
		/// The byte view of the line delimiter. The getter returns the channel's array itself,
		/// while the setter stores a clone, so later changes to the caller's array do not alter the
		/// delimiter. A null value is passed on as null.
		/// </summary>
		[Category("TCPClient")]
		[Description("This property is used to break the incoming data stream into chunks separated by EOL .")]
		[Browsable(false)]
		[DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
		public byte[] EOLB {
			get {
				try {
					return obj.GetOutboundData();
				} catch (TlsHandshake.MailException e) {
					throw new IPWorksException(e, "TCPClient");
				}
			}
			set {
				try {
					obj.SetOutboundData(value == null ? null : (byte[]) value.Clone());
				} catch (TlsHandshake.MailException e) {
					throw new IPWorksException(e, "TCPClient");
				}
			}
		}

		/// <summary>
		/// The text view of the same stored bytes as EOLB, converted with the channel's current
		/// charset, so setting either property changes both.
		/// </summary>
		[Category("TCPClient")]
		[DefaultValue("")]
		[Description("This property is used to break the incoming data stream into chunks separated by EOL .")]
		[Browsable(true)]
		public string EOL {
			get {
				try {
					return Common.TextCodec.DecodeText(obj.GetOutboundData(), obj.GetCharset());
				} catch (TlsHandshake.MailException e) {
					throw new IPWorksException(e, "TCPClient");
				}
			}
			set {
				try {
					obj.SetOutboundData(Common.TextCodec.EncodeText(value, obj.GetCharset()));
				} catch (TlsHandshake.MailException e) {
					throw new IPWorksException(e, "TCPClient");
				}
			}
		}

		/// <summary>
		/// Stores a copy of length bytes starting at offset. Range checking is left to CopyRange.
		/// </summary>
		public void SetEOL(byte[] value, int offset, int length) {
			try {
				obj.SetOutboundData(TlsHandshake.StringUtil.CopyRange(value, offset, length));
			} catch (TlsHandshake.MailException e) {
				throw new IPWorksException(e, "TCPClient");
			}		
		}

		/// <summary>
		/// Each read builds a new Firewall wrapper around the channel's settings, or returns null
		/// when none are set. Assigning null passes null to the channel.
		/// </summary>
		[Category("TCPClient")]
		[Description("A set of properties related to firewall access.")]
		[DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Content)]
		[Browsable(true)]
		public Firewall Firewall {
			get {
				try {
					CertificateTools.FirewallSettings ret = obj.GetProxy();
					return ret == null ? null : new Firewall(ret);
				} catch (TlsHandshake.MailException e) {
					throw new IPWorksException(e, "TCPClient");
				}
			}
			set {
				try {
					obj.SetProxy(value == null ? null : value.Unwrap());
				} catch (TlsHandshake.MailException e) {
					throw new IPWorksException(e, "TCPClient");	
				}
			}
		}
		/// <summary>
		/// The designer writes Firewall only when it is non-null. Because this reads the property,
		/// a channel error would be thrown here as well.
		/// </summary>
		[EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		private bool ShouldSerializeFirewall() { return Firewall == null ? false : true; }

		/// <summary>
		/// Stored through the channel's encryption flag (SetEncryption and IsEncryptionEnabled).
		/// The constructor sets it to false, matching the DefaultValue.
		/// </summary>
		[Category("TCPClient")]
		[DefaultValue(false)]
		[Description("When True, KEEPALIVE packets are enabled (for long connections).")]
		[Browsable(true)]
		[DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible)]
		public bool KeepAlive {
			get {
				try {
					return obj.IsEncryptionEnabled();
				} catch (TlsHandshake.MailException e) {
					throw new IPWorksException(e, "TCPClient");
				}
			}
			set {
				try {
					obj.SetEncryption(value);
				} catch (TlsHandshake.MailException e) {
					throw new IPWorksException(e, "TCPClient");
				}
			}
		}

		/// <summary>
		/// Stored through the channel's blocking flag. The constructor sets it to true, matching
		/// the DefaultValue.
		/// </summary>
		[Category("TCPClient")]
		[DefaultValue(true)]
		[Description("When set to True, this property ensures that connections are terminated gracefully.")]
		[Browsable(true)]
		[DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible)]
		public bool Linger {
			get {
				try {
					return obj.IsBlocking();
				} catch (TlsHandshake.MailException e) {
					throw new IPWorksException(e, "TCPClient");
				}
			}
			set {
				try {
					obj.SetBlocking(value);
				} catch (TlsHandshake.MailException e) {
					throw new IPWorksException(e, "TCPClient");
				}
			}
		}

		[Category("TCPClient")]
		[DefaultValue("")]
		[Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")]
		[Browsable(true)]
		[DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
		public string LocalHost {
			get {
				try {
					return obj.GetLocalHost();
				} catch (TlsHandshake.MailException e) {
					throw new IPWorksException(e, "TCPClient");
				}
			}
			set {
				try {
					obj.SetLocalHost(value);
				} catch (TlsHandshake.MailException e) {
					throw new IPWorksException(e, "TCPClient");
				}
			}
		}

		/// <summary>
		/// The constructor sets 0, matching the DefaultValue.
		/// </summary>
		[Category("TCPClient")]
		[DefaultValue(0)]
		[Description("The TCP port in the local host where the component binds.")]
		[Browsable(true)]
		[DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible)]
		public int LocalPort {
			get {
				try {
					return obj.GetLocalPort();
				} catch (TlsHandshake.MailException e) {
					throw new IPWorksException(e, "TCPClient");
				}
			}
			set {
				try {
					obj.SetLocalPort(value);
				} catch (TlsHandshake.MailException e) {
					throw new IPWorksException(e, "TCPClient");
				}
			}
		}

		/// <summary>
		/// Read-only state, from the channel's IsSecure.
		/// </summary>
		[Category("TCPClient")]
		[DefaultValue(false)]
		[Description("This property indicates whether the component is ready to send data.")]
		[ReadOnly(true)]
		[Browsable(false)]
		[DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
		public bool ReadyToSend {
			get {
				try {
					return obj.IsSecure();
				} catch (TlsHandshake.MailException e) {
					throw new IPWorksException(e, "TCPClient");
				}
			}
		}

		/// <summary>
		/// Read-only here. It is read through GetTimeout3, while ChangeRecordLength is the method
		/// that acts on record length.
		/// </summary>
		[Category("TCPClient")]
		[DefaultValue(0)]
		[Description("This property indicates the length of received data records.")]
		[ReadOnly(true)]
		[Browsable(false)]
		[DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
		public int RecordLength {
			get {
				try {
					return obj.GetTimeout3();
				} catch (TlsHandshake.MailException e) {
					throw new IPWorksException(e, "TCPClient");
				}
			}
		}

		/// <summary>
		/// The constructor sets an empty host. ConnectTo takes its host and port as arguments
		/// rather than reading these properties.
		/// </summary>
		[Category("TCPClient")]
		[DefaultValue("")]
		[Description("This property includes the address of the remote host. Domain names are resolved to IP addresses.")]
		[Browsable(true)]
		[DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible)]
		public string RemoteHost {
			get {
				try {
					return obj.GetRemoteHost();
				} catch (TlsHandshake.MailException e) {
					throw new IPWorksException(e, "TCPClient");
				}
			}
			set {
				try {
					obj.SetRemoteHost(value);
				} catch (TlsHandshake.MailException e) {
					throw new IPWorksException(e, "TCPClient");
				}
			}
		}

		[Category("TCPClient")]
		[DefaultValue(0)]
		[Description("This property includes the Transmission Control Protocol (TCP) port in the remote host.")]
		[Browsable(true)]
		[DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible)]
		public int RemotePort {
			get {
				try {
					return obj.GetRemotePort();
				} catch (TlsHandshake.MailException e) {
					throw new IPWorksException(e, "TCPClient");
				}
			}
			set {
				try {
					obj.SetRemotePort(value);
				} catch (TlsHandshake.MailException e) {
					throw new IPWorksException(e, "TCPClient");
				}
			}
		}

		/// <summary>
		/// Stored in the channel's verified flag.
		/// </summary>
		[Category("TCPClient")]
		[DefaultValue(false)]
		[Description("This property includes a special mode for line-oriented protocols.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
		public bool SingleLineMode {
			get {
				try {
					return obj.IsVerified();
				} catch (TlsHandshake.MailException e) {
					throw new IPWorksException(e, "TCPClient");
				}
			}
			set {
				try {
					obj.SetVerified(value);
				} catch (TlsHandshake.MailException e) {
					throw new IPWorksException(e, "TCPClient");
				}
			}
		}

		/// <summary>
		/// Each read wraps the channel's certificate in a new Certificate, or returns null. The
		/// setter unwraps the given Certificate, or passes null.
		/// </summary>
		[Category("TCPClient")]
		[DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Content)]
		[Description("Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.")]
		[Browsable(true)]
		[Editor("nsoftware.async.IPWorks.CertificateUITypeEditor, nsoftware.IPWorks.Design, Version=26.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		public Certificate SSLAcceptServerCert {
			get {
				try {
					CertificateTools.Certificate2 ret = obj.GetServerCertificate();
					return ret == null ? null : new Certificate(ret);
				} catch (TlsHandshake.MailException e) {
					throw new IPWorksException(e, "TCPClient");
				}
			}
			set {
				try {
					obj.SetServerCertificate(value == null ? null : value.Unwrap());
				} catch (TlsHandshake.MailException e) {
					throw new IPWorksException(e, "TCPClient");	
				}
			}
		}
		/// <summary>
		/// The designer serialises the property only when a certificate is present.
		/// </summary>
		[EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLAcceptServerCert() { return SSLAcceptServerCert == null ? false : true; }

		/// <summary>
		/// Same read and write pattern as SSLAcceptServerCert, backed by the channel's client
		/// certificate.
		/// </summary>
		[Category("TCPClient")]
		[DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Content)]
		[Description("The certificate to be used during Secure Sockets Layer (SSL) negotiation.")]
		[Browsable(true)]
		[Editor("nsoftware.async.IPWorks.CertificateUITypeEditor, nsoftware.IPWorks.Design, Version=26.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		public Certificate SSLCert {
			get {
				try {
					CertificateTools.Certificate2 ret = obj.GetClientCertificateBase();
					return ret == null ? null : new Certificate(ret);
				} catch (TlsHandshake.MailException e) {
					throw new IPWorksException(e, "TCPClient");
				}
			}
			set {
				try {
					obj.SetClientCertificate(value == null ? null : value.Unwrap());
				} catch (TlsHandshake.MailException e) {
					throw new IPWorksException(e, "TCPClient");	
				}
			}
		}
		[EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLCert() { return SSLCert == null ? false : true; }

		/// <summary>
		/// Stored in the channel's Ipv6Enabled flag.
		/// </summary>
		[Category("TCPClient")]
		[DefaultValue(false)]
		[Description("This property indicates whether Transport Layer Security/Secure Sockets Layer (TLS/SSL) is enabled.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
		public bool SSLEnabled {
			get {
				try {
					return obj.IsIpv6Enabled();
				} catch (TlsHandshake.MailException e) {
					throw new IPWorksException(e, "TCPClient");
				}
			}
			set {
				try {
					obj.SetIpv6Enabled(value);
				} catch (TlsHandshake.MailException e) {
					throw new IPWorksException(e, "TCPClient");
				}
			}
		}

		/// <summary>
		/// The enum is cast to and from the channel's int without validation, so an int with no
		/// named member is returned as an unnamed enum value.
		/// </summary>
		[Category("TCPClient")]
		[DefaultValue(TCPClientSSLProviders.sslpAutomatic)]
		[Description("The Secure Sockets Layer/Transport Layer Security (SSL/TLS) implementation to use.")]
		[Browsable(true)]
		[DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible)]
		public TCPClientSSLProviders SSLProvider {
			get {
				try {
					return (TCPClientSSLProviders) obj.GetSslProvider();
				} catch (TlsHandshake.MailException e) {
					throw new IPWorksException(e, "TCPClient");
				}
			}
			set {
				try {
					obj.SetSslProvider((int) value);
				} catch (TlsHandshake.MailException e) {
					throw new IPWorksException(e, "TCPClient");
				}
			}
		}

		/// <summary>
		/// Read-only, and each read wraps the channel's current certificate anew.
		/// </summary>
		[Category("TCPClient")]
		[Description("The server certificate for the last established connection.")]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Content)]
		[Browsable(true)]
		public Certificate SSLServerCert {
			get {
				try {
					CertificateTools.Certificate2 ret = obj.GetDefaultCertificate();
					return ret == null ? null : new Certificate(ret);
				} catch (TlsHandshake.MailException e) {
					throw new IPWorksException(e, "TCPClient");
				}
			}
		}
		/// <summary>
		/// Always false, so the designer never writes this value.
		/// </summary>
		[EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLServerCert() { return false; }

		/// <summary>
		/// Same unchecked int and enum casting as SSLProvider, stored in the channel's IpVersion
		/// value.
		/// </summary>
		[Category("TCPClient")]
		[DefaultValue(TCPClientSSLStartModes.sslNone)]
		[Description("This property determines how the component starts the Secure Sockets Layer (SSL) negotiation.")]
		[Browsable(true)]
		[DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible)]
		public TCPClientSSLStartModes SSLStartMode {
			get {
				try {
					return (TCPClientSSLStartModes) obj.GetIpVersion();
				} catch (TlsHandshake.MailException e) {
					throw new IPWorksException(e, "TCPClient");
				}
			}
			set {
				try {
					obj.SetIpVersion((int) value);
				} catch (TlsHandshake.MailException e) {
					throw new IPWorksException(e, "TCPClient");
				}
			}
		}

		/// <summary>
		/// The getter and the setter reach the channel through different accessors, GetTimeout and
		/// SetTimeout8.
		/// </summary>
		[Category("TCPClient")]
		[DefaultValue(60)]
		[Description("This property includes the timeout for the component.")]
		[Browsable(true)]
		[DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible)]
		public int Timeout {
			get {
				try {
					return obj.GetTimeout();
				} catch (TlsHandshake.MailException e) {
					throw new IPWorksException(e, "TCPClient");
				}
			}
			set {
				try {
					obj.SetTimeout8(value);
				} catch (TlsHandshake.MailException e) {
					throw new IPWorksException(e, "TCPClient");
				}
			}
		}
		#endregion Properties

		#region  Methods 
		/// <summary>
		/// Every parameterless overload in this region forwards with CancellationToken.None, so the
		/// call cannot be cancelled.
		/// </summary>
		public System.Threading.Tasks.Task ChangeRecordLength(int recordLength)
		{
			return ChangeRecordLength(recordLength, System.Threading.CancellationToken.None);
		}

		/// <summary>
		/// Template for every async method below. The disposal and null checks run first, then the
		/// license check, both before any lock is taken. obj is captured in a local so the whole
		/// call uses one channel reference.
		/// </summary>
		public async System.Threading.Tasks.Task ChangeRecordLength(int recordLength, System.Threading.CancellationToken cancellationToken)
		{
			if (disposed) {
				throw new ObjectDisposedException("TCPClient");
			}
			TlsHandshake.SocketChannel lockedObj = obj;
			if (lockedObj == null) {
				throw new ObjectDisposedException("TCPClient");
			}
			RTKCheck();
			// When WaitForLockAsync returns false, no key is acquired and the channel's token is
			// left untouched, but the channel call still runs. ReleaseCurrentKey is given the same
			// flag in finally.
			var entered = await objLock.WaitForLockAsync(cancellationToken);
			if (entered) objLock.AcquireKey();
			try
			{
				// Handing the token to the channel is what lets the awaited channel call observe
				// cancellation.
				if (entered) lockedObj.SetCancellationToken(cancellationToken);

				await lockedObj.DelayAsync2(recordLength);
				return;
			} catch (TlsHandshake.MailException e) {
				CheckCancelException(e);
				throw new IPWorksException(e, "TCPClient");
			} finally {
				// The channel's token is reset to None only when a key was taken and the component
				// has not been disposed meanwhile, so a disposed channel is not touched.
				if (entered && !disposed) lockedObj.SetCancellationToken(System.Threading.CancellationToken.None);
				objLock.ReleaseCurrentKey(entered);
			}
		}

		/// <summary>
		/// Returns the channel's answer to a configuration string, without cancellation.
		/// </summary>
		public System.Threading.Tasks.Task<string> Config(string configurationString)
		{
			return Config(configurationString, System.Threading.CancellationToken.None);
		}

		/// <summary>
		/// Four exact, case-sensitive names are answered locally, before the license check and
		/// without the lock: the node id, a fixed build string, a fixed major version and license
		/// information. Every other string, including null, goes to the channel under the lock.
		/// </summary>
		public async System.Threading.Tasks.Task<string> Config(string configurationString, System.Threading.CancellationToken cancellationToken)
		{
			if (disposed) {
				throw new ObjectDisposedException("TCPClient");
			}
			TlsHandshake.SocketChannel lockedObj = obj;
			if (lockedObj == null) {
				throw new ObjectDisposedException("TCPClient");
			}
			if(configurationString == @"NodeID") { 
			return TlsHandshake.NodeIdProvider.GetNodeId(); 
			}
			if(configurationString == @"BuildInfo") { 
			return @"26.0.9785"; 
			}
			if(configurationString == @"MajorVersion") { 
			return @"26"; 
			}
			if(configurationString == @"LicenseInfo") {
				return TlsHandshake.LicenseHelper.GetLicenseInfo(11, typeof(TCPClient), rtk, "");
			}
			// A string that, once trimmed, starts with UseFIPSCompliantAPI in any letter case and
			// contains '=' after its first character also calls EnableFips with the runtime key.
			// The string is still sent on to the channel. For example, " usefipscompliantapi=true"
			// qualifies, since '=' is found at position 20.
			if (configurationString != null && configurationString.Trim().StartsWith("UseFIPSCompliantAPI", StringComparison.OrdinalIgnoreCase) && configurationString.IndexOf('=') > 0) { TlsHandshake.LicenseHelper.EnableFips(rtk); }
			RTKCheck();
			var entered = await objLock.WaitForLockAsync(cancellationToken);
			if (entered) objLock.AcquireKey();
			try
			{
				if (entered) lockedObj.SetCancellationToken(cancellationToken);

				return await lockedObj.ConfigAsync(configurationString);
			} catch (TlsHandshake.MailException e) {
				CheckCancelException(e);
				throw new IPWorksException(e, "TCPClient");
			} finally {
				if (entered && !disposed) lockedObj.SetCancellationToken(System.Threading.CancellationToken.None);
				objLock.ReleaseCurrentKey(entered);
			}
		}

		/// <summary>
		/// Connects using the channel's stored settings, without cancellation.
		/// </summary>
		public System.Threading.Tasks.Task Connect()
		{
			return Connect(System.Threading.CancellationToken.None);
		}

		/// <summary>
		/// Same template as ChangeRecordLength. The channel work is ShutdownAsync2, which takes no
		/// host or port.
		/// </summary>
		public async System.Threading.Tasks.Task Connect(System.Threading.CancellationToken cancellationToken)
		{
			if (disposed) {
				throw new ObjectDisposedException("TCPClient");
			}
			TlsHandshake.SocketChannel lockedObj = obj;
			if (lockedObj == null) {
				throw new ObjectDisposedException("TCPClient");
			}
			RTKCheck();
			var entered = await objLock.WaitForLockAsync(cancellationToken);
			if (entered) objLock.AcquireKey();
			try
			{
				if (entered) lockedObj.SetCancellationToken(cancellationToken);

				await lockedObj.ShutdownAsync2();
				return;
			} catch (TlsHandshake.MailException e) {
				CheckCancelException(e);
				throw new IPWorksException(e, "TCPClient");
			} finally {
				if (entered && !disposed) lockedObj.SetCancellationToken(System.Threading.CancellationToken.None);
				objLock.ReleaseCurrentKey(entered);
			}
		}

		/// <summary>
		/// Connects to the given host and port, without cancellation.
		/// </summary>
		public System.Threading.Tasks.Task ConnectTo(string host, int port)
		{
			return ConnectTo(host, port, System.Threading.CancellationToken.None);
		}

		/// <summary>
		/// Same template, with host and port passed straight to the channel's SetValueAsync and no
		/// validation here.
		/// </summary>
		public async System.Threading.Tasks.Task ConnectTo(string host, int port, System.Threading.CancellationToken cancellationToken)
		{
			if (disposed) {
				throw new ObjectDisposedException("TCPClient");
			}
			TlsHandshake.SocketChannel lockedObj = obj;
			if (lockedObj == null) {
				throw new ObjectDisposedException("TCPClient");
			}
			RTKCheck();
			var entered = await objLock.WaitForLockAsync(cancellationToken);
			if (entered) objLock.AcquireKey();
			try
			{
				if (entered) lockedObj.SetCancellationToken(cancellationToken);

				await lockedObj.SetValueAsync(host, port);
				return;
			} catch (TlsHandshake.MailException e) {
				CheckCancelException(e);
				throw new IPWorksException(e, "TCPClient");
			} finally {
				if (entered && !disposed) lockedObj.SetCancellationToken(System.Threading.CancellationToken.None);
				objLock.ReleaseCurrentKey(entered);
			}
		}

		/// <summary>
		/// Closes the connection without cancellation.
		/// </summary>
		public System.Threading.Tasks.Task Disconnect()
		{
			return Disconnect(System.Threading.CancellationToken.None);
		}

		/// <summary>
		/// Same template, and the channel work is CloseAsync4.
		/// </summary>
		public async System.Threading.Tasks.Task Disconnect(System.Threading.CancellationToken cancellationToken)
		{
			if (disposed) {
				throw new ObjectDisposedException("TCPClient");
			}
			TlsHandshake.SocketChannel lockedObj = obj;
			if (lockedObj == null) {
				throw new ObjectDisposedException("TCPClient");
			}
			RTKCheck();
			var entered = await objLock.WaitForLockAsync(cancellationToken);
			if (entered) objLock.AcquireKey();
			try
			{
				if (entered) lockedObj.SetCancellationToken(cancellationToken);

				await lockedObj.CloseAsync4();
				return;
			} catch (TlsHandshake.MailException e) {
				CheckCancelException(e);
				throw new IPWorksException(e, "TCPClient");
			} finally {
				if (entered && !disposed) lockedObj.SetCancellationToken(System.Threading.CancellationToken.None);
				objLock.ReleaseCurrentKey(entered);
			}
		}

		/// <summary>
		/// Processes pending events without cancellation.
		/// </summary>
		public System.Threading.Tasks.Task DoEvents()
		{
			return DoEvents(System.Threading.CancellationToken.None);
		}

		/// <summary>
		/// Same template, and the channel work is StopAsync.
		/// </summary>
		public async System.Threading.Tasks.Task DoEvents(System.Threading.CancellationToken cancellationToken)
		{
			if (disposed) {
				throw new ObjectDisposedException("TCPClient");
			}
			TlsHandshake.SocketChannel lockedObj = obj;
			if (lockedObj == null) {
				throw new ObjectDisposedException("TCPClient");
			}
			RTKCheck();
			var entered = await objLock.WaitForLockAsync(cancellationToken);
			if (entered) objLock.AcquireKey();
			try
			{
				if (entered) lockedObj.SetCancellationToken(cancellationToken);

				await lockedObj.StopAsync();
				return;
			} catch (TlsHandshake.MailException e) {
				CheckCancelException(e);
				throw new IPWorksException(e, "TCPClient");
			} finally {
				if (entered && !disposed) lockedObj.SetCancellationToken(System.Threading.CancellationToken.None);
				objLock.ReleaseCurrentKey(entered);
			}
		}

		/// <summary>
		/// Reads one line of text without cancellation.
		/// </summary>
		public System.Threading.Tasks.Task<string> GetLine()
		{
			return GetLine(System.Threading.CancellationToken.None);
		}

		/// <summary>
		/// Same template, and the returned string is the channel's ReadStringAsync result, passed
		/// back unchanged.
		/// </summary>
		public async System.Threading.Tasks.Task<string> GetLine(System.Threading.CancellationToken cancellationToken)
		{
			if (disposed) {
				throw new ObjectDisposedException("TCPClient");
			}
			TlsHandshake.SocketChannel lockedObj = obj;
			if (lockedObj == null) {
				throw new ObjectDisposedException("TCPClient");
			}
			RTKCheck();
			var entered = await objLock.WaitForLockAsync(cancellationToken);
			if (entered) objLock.AcquireKey();
			try
			{
				if (entered) lockedObj.SetCancellationToken(cancellationToken);

				return await lockedObj.ReadStringAsync();
			} catch (TlsHandshake.MailException e) {
				CheckCancelException(e);
				throw new IPWorksException(e, "TCPClient");
			} finally {
				if (entered && !disposed) lockedObj.SetCancellationToken(System.Threading.CancellationToken.None);
				objLock.ReleaseCurrentKey(entered);
			}
		}

		/// <summary>
		/// Interrupts the current operation, without cancellation.
		/// </summary>
		public System.Threading.Tasks.Task Interrupt()
		{
			return Interrupt(System.Threading.CancellationToken.None);
		}

		/// <summary>
		/// Same template, so Interrupt also waits on objLock like every other method before
		/// InterruptAsync runs.
		/// </summary>
		public async System.Threading.Tasks.Task Interrupt(System.Threading.CancellationToken cancellationToken)
		{
			if (disposed) {
				throw new ObjectDisposedException("TCPClient");
			}
			TlsHandshake.SocketChannel lockedObj = obj;
			if (lockedObj == null) {
				throw new ObjectDisposedException("TCPClient");
			}
			RTKCheck();
			var entered = await objLock.WaitForLockAsync(cancellationToken);
			if (entered) objLock.AcquireKey();
			try
			{
				if (entered) lockedObj.SetCancellationToken(cancellationToken);

				await lockedObj.InterruptAsync();
				return;
			} catch (TlsHandshake.MailException e) {
				CheckCancelException(e);
				throw new IPWorksException(e, "TCPClient");
			} finally {
				if (entered && !disposed) lockedObj.SetCancellationToken(System.Threading.CancellationToken.None);
				objLock.ReleaseCurrentKey(entered);
			}
		}

		/// <summary>
		/// Pauses incoming data without cancellation.
		/// </summary>
		public System.Threading.Tasks.Task PauseData()
		{
			return PauseData(System.Threading.CancellationToken.None);
		}

		/// <summary>
		/// Same template, and the channel work is DisconnectAsync.
		/// </summary>
		public async System.Threading.Tasks.Task PauseData(System.Threading.CancellationToken cancellationToken)
		{
			if (disposed) {
				throw new ObjectDisposedException("TCPClient");
			}
			TlsHandshake.SocketChannel lockedObj = obj;
			if (lockedObj == null) {
				throw new ObjectDisposedException("TCPClient");
			}
			RTKCheck();
			var entered = await objLock.WaitForLockAsync(cancellationToken);
			if (entered) objLock.AcquireKey();
			try
			{
				if (entered) lockedObj.SetCancellationToken(cancellationToken);

				await lockedObj.DisconnectAsync();
				return;
			} catch (TlsHandshake.MailException e) {
				CheckCancelException(e);
				throw new IPWorksException(e, "TCPClient");
			} finally {
				if (entered && !disposed) lockedObj.SetCancellationToken(System.Threading.CancellationToken.None);
				objLock.ReleaseCurrentKey(entered);
			}
		}

		/// <summary>
		/// Resumes processing of received data without cancellation.
		/// </summary>
		public System.Threading.Tasks.Task ProcessData()
		{
			return ProcessData(System.Threading.CancellationToken.None);
		}

		/// <summary>
		/// Same template, and the channel work is FlushAsync.
		/// </summary>
		public async System.Threading.Tasks.Task ProcessData(System.Threading.CancellationToken cancellationToken)
		{
			if (disposed) {
				throw new ObjectDisposedException("TCPClient");
			}
			TlsHandshake.SocketChannel lockedObj = obj;
			if (lockedObj == null) {
				throw new ObjectDisposedException("TCPClient");
			}
			RTKCheck();
			var entered = await objLock.WaitForLockAsync(cancellationToken);
			if (entered) objLock.AcquireKey();
			try
			{
				if (entered) lockedObj.SetCancellationToken(cancellationToken);

				await lockedObj.FlushAsync();
				return;
			} catch (TlsHandshake.MailException e) {
				CheckCancelException(e);
				throw new IPWorksException(e, "TCPClient");
			} finally {
				if (entered && !disposed) lockedObj.SetCancellationToken(System.Threading.CancellationToken.None);
				objLock.ReleaseCurrentKey(entered);
			}
		}

		/// <summary>
		/// Resets the component without cancellation.
		/// </summary>
		public System.Threading.Tasks.Task Reset()
		{
			return Reset(System.Threading.CancellationToken.None);
		}

		/// <summary>
		/// Same template, and the channel work is ConnectAsync.
		/// </summary>
		public async System.Threading.Tasks.Task Reset(System.Threading.CancellationToken cancellationToken)
		{
			if (disposed) {
				throw new ObjectDisposedException("TCPClient");
			}
			TlsHandshake.SocketChannel lockedObj = obj;
			if (lockedObj == null) {
				throw new ObjectDisposedException("TCPClient");
			}
			RTKCheck();
			var entered = await objLock.WaitForLockAsync(cancellationToken);
			if (entered) objLock.AcquireKey();
			try
			{
				if (entered) lockedObj.SetCancellationToken(cancellationToken);

				await lockedObj.ConnectAsync();
				return;
			} catch (TlsHandshake.MailException e) {
				CheckCancelException(e);
				throw new IPWorksException(e, "TCPClient");
			} finally {
				if (entered && !disposed) lockedObj.SetCancellationToken(System.Threading.CancellationToken.None);
				objLock.ReleaseCurrentKey(entered);
			}
		}

		/// <summary>
		/// Sends raw bytes without cancellation.
		/// </summary>
		public System.Threading.Tasks.Task Send(byte[] text)
		{
			return Send(text, System.Threading.CancellationToken.None);
		}

		/// <summary>
		/// Same template, and the array is handed to WriteBytesAsync as is, with no copy or null
		/// check here.
		/// </summary>
		public async System.Threading.Tasks.Task Send(byte[] text, System.Threading.CancellationToken cancellationToken)
		{
			if (disposed) {
				throw new ObjectDisposedException("TCPClient");
			}
			TlsHandshake.SocketChannel lockedObj = obj;
			if (lockedObj == null) {
				throw new ObjectDisposedException("TCPClient");
			}
			RTKCheck();
			var entered = await objLock.WaitForLockAsync(cancellationToken);
			if (entered) objLock.AcquireKey();
			try
			{
				if (entered) lockedObj.SetCancellationToken(cancellationToken);

				await lockedObj.WriteBytesAsync(text);
				return;
			} catch (TlsHandshake.MailException e) {
				CheckCancelException(e);
				throw new IPWorksException(e, "TCPClient");
			} finally {
				if (entered && !disposed) lockedObj.SetCancellationToken(System.Threading.CancellationToken.None);
				objLock.ReleaseCurrentKey(entered);
			}
		}

		/// <summary>
		/// Sends a whole byte array without cancellation.
		/// </summary>
		public System.Threading.Tasks.Task SendBytes(byte[] data)
		{
			return SendBytes(data, System.Threading.CancellationToken.None);
		}

		/// <summary>
		/// Same template using SendBytesAsync. The BytesSent property reads the channel's count
		/// afterwards.
		/// </summary>
		public async System.Threading.Tasks.Task SendBytes(byte[] data, System.Threading.CancellationToken cancellationToken)
		{
			if (disposed) {
				throw new ObjectDisposedException("TCPClient");
			}
			TlsHandshake.SocketChannel lockedObj = obj;
			if (lockedObj == null) {
				throw new ObjectDisposedException("TCPClient");
			}
			RTKCheck();
			var entered = await objLock.WaitForLockAsync(cancellationToken);
			if (entered) objLock.AcquireKey();
			try
			{
				if (entered) lockedObj.SetCancellationToken(cancellationToken);

				await lockedObj.SendBytesAsync(data);
				return;
			} catch (TlsHandshake.MailException e) {
				CheckCancelException(e);
				throw new IPWorksException(e, "TCPClient");
			} finally {
				if (entered && !disposed) lockedObj.SetCancellationToken(System.Threading.CancellationToken.None);
				objLock.ReleaseCurrentKey(entered);
			}
		}

		/// <summary>
		/// Sends part of an array, given by offset and length, without cancellation.
		/// </summary>
		public System.Threading.Tasks.Task SendBytes(byte[] data, int offset, int lenData)
		{
			return SendBytes(data, offset, lenData, System.Threading.CancellationToken.None);
		}

		/// <summary>
		/// Same template. The offset and length are passed to SendBufferAsync unchecked, so range
		/// errors come from the channel.
		/// </summary>
		public async System.Threading.Tasks.Task SendBytes(byte[] data, int offset, int lenData, System.Threading.CancellationToken cancellationToken)
		{
			if (disposed) {
				throw new ObjectDisposedException("TCPClient");
			}
			TlsHandshake.SocketChannel lockedObj = obj;
			if (lockedObj == null) {
				throw new ObjectDisposedException("TCPClient");
			}
			RTKCheck();
			var entered = await objLock.WaitForLockAsync(cancellationToken);
			if (entered) objLock.AcquireKey();
			try
			{
				if (entered) lockedObj.SetCancellationToken(cancellationToken);

				await lockedObj.SendBufferAsync(data, offset, lenData);
				return;
			} catch (TlsHandshake.MailException e) {
				CheckCancelException(e);
				throw new IPWorksException(e, "TCPClient");
			} finally {
				if (entered && !disposed) lockedObj.SetCancellationToken(System.Threading.CancellationToken.None);
				objLock.ReleaseCurrentKey(entered);
			}
		}

		/// <summary>
		/// Sends a file by name without cancellation.
		/// </summary>
		public System.Threading.Tasks.Task SendFile(string fileName)
		{
			return SendFile(fileName, System.Threading.CancellationToken.None);
		}

		/// <summary>
		/// Same template, and the file name is handed to AuthenticateAsync.
		/// </summary>
		public async System.Threading.Tasks.Task SendFile(string fileName, System.Threading.CancellationToken cancellationToken)
		{
			if (disposed) {
				throw new ObjectDisposedException("TCPClient");
			}
			TlsHandshake.SocketChannel lockedObj = obj;
			if (lockedObj == null) {
				throw new ObjectDisposedException("TCPClient");
			}
			RTKCheck();
			var entered = await objLock.WaitForLockAsync(cancellationToken);
			if (entered) objLock.AcquireKey();
			try
			{
				if (entered) lockedObj.SetCancellationToken(cancellationToken);

				await lockedObj.AuthenticateAsync(fileName);
				return;
			} catch (TlsHandshake.MailException e) {
				CheckCancelException(e);
				throw new IPWorksException(e, "TCPClient");
			} finally {
				if (entered && !disposed) lockedObj.SetCancellationToken(System.Threading.CancellationToken.None);
				objLock.ReleaseCurrentKey(entered);
			}
		}

		/// <summary>
		/// Sends a line of text without cancellation.
		/// </summary>
		public System.Threading.Tasks.Task SendLine(string text)
		{
			return SendLine(text, System.Threading.CancellationToken.None);
		}

		/// <summary>
		/// Same template, and the channel work is SendLineAsync.
		/// </summary>
		public async System.Threading.Tasks.Task SendLine(string text, System.Threading.CancellationToken cancellationToken)
		{
			if (disposed) {
				throw new ObjectDisposedException("TCPClient");
			}
			TlsHandshake.SocketChannel lockedObj = obj;
			if (lockedObj == null) {
				throw new ObjectDisposedException("TCPClient");
			}
			RTKCheck();
			var entered = await objLock.WaitForLockAsync(cancellationToken);
			if (entered) objLock.AcquireKey();
			try
			{
				if (entered) lockedObj.SetCancellationToken(cancellationToken);

				await lockedObj.SendLineAsync(text);
				return;
			} catch (TlsHandshake.MailException e) {
				CheckCancelException(e);
				throw new IPWorksException(e, "TCPClient");
			} finally {
				if (entered && !disposed) lockedObj.SetCancellationToken(System.Threading.CancellationToken.None);
				objLock.ReleaseCurrentKey(entered);
			}
		}

		/// <summary>
		/// Sends text without cancellation.
		/// </summary>
		public System.Threading.Tasks.Task SendText(string text)
		{
			return SendText(text, System.Threading.CancellationToken.None);
		}

		/// <summary>
		/// Same template, and the channel work is SendStringAsync.
		/// </summary>
		public async System.Threading.Tasks.Task SendText(string text, System.Threading.CancellationToken cancellationToken)
		{
			if (disposed) {
				throw new ObjectDisposedException("TCPClient");
			}
			TlsHandshake.SocketChannel lockedObj = obj;
			if (lockedObj == null) {
				throw new ObjectDisposedException("TCPClient");
			}
			RTKCheck();
			var entered = await objLock.WaitForLockAsync(cancellationToken);
			if (entered) objLock.AcquireKey();
			try
			{
				if (entered) lockedObj.SetCancellationToken(cancellationToken);

				await lockedObj.SendStringAsync(text);
				return;
			} catch (TlsHandshake.MailException e) {
				CheckCancelException(e);
				throw new IPWorksException(e, "TCPClient");
			} finally {
				if (entered && !disposed) lockedObj.SetCancellationToken(System.Threading.CancellationToken.None);
				objLock.ReleaseCurrentKey(entered);
			}
		}

		/// <summary>
		/// Sets where received data is written, without cancellation.
		/// </summary>
		public System.Threading.Tasks.Task SetReceiveStream(System.IO.Stream receiveStream)
		{
			return SetReceiveStream(receiveStream, System.Threading.CancellationToken.None);
		}

		/// <summary>
		/// Same template. The Stream is wrapped by StreamAdapter before being passed to
		/// SetCredentialsAsync.
		/// </summary>
		public async System.Threading.Tasks.Task SetReceiveStream(System.IO.Stream receiveStream, System.Threading.CancellationToken cancellationToken)
		{
			if (disposed) {
				throw new ObjectDisposedException("TCPClient");
			}
			TlsHandshake.SocketChannel lockedObj = obj;
			if (lockedObj == null) {
				throw new ObjectDisposedException("TCPClient");
			}
			RTKCheck();
			var entered = await objLock.WaitForLockAsync(cancellationToken);
			if (entered) objLock.AcquireKey();
			try
			{
				if (entered) lockedObj.SetCancellationToken(cancellationToken);

				await lockedObj.SetCredentialsAsync(Common.StreamAdapter.Wrap(receiveStream));
				return;
			} catch (TlsHandshake.MailException e) {
				CheckCancelException(e);
				throw new IPWorksException(e, "TCPClient");
			} finally {
				if (entered && !disposed) lockedObj.SetCancellationToken(System.Threading.CancellationToken.None);
				objLock.ReleaseCurrentKey(entered);
			}
		}

		/// <summary>
		/// Sets the stream that data is sent from, without cancellation.
		/// </summary>
		public System.Threading.Tasks.Task SetSendStream(System.IO.Stream sendStream)
		{
			return SetSendStream(sendStream, System.Threading.CancellationToken.None);
		}

		/// <summary>
		/// Same template. The Stream is wrapped by StreamAdapter before being passed to LoginAsync.
		/// </summary>
		public async System.Threading.Tasks.Task SetSendStream(System.IO.Stream sendStream, System.Threading.CancellationToken cancellationToken)
		{
			if (disposed) {
				throw new ObjectDisposedException("TCPClient");
			}
			TlsHandshake.SocketChannel lockedObj = obj;
			if (lockedObj == null) {
				throw new ObjectDisposedException("TCPClient");
			}
			RTKCheck();
			var entered = await objLock.WaitForLockAsync(cancellationToken);
			if (entered) objLock.AcquireKey();
			try
			{
				if (entered) lockedObj.SetCancellationToken(cancellationToken);

				await lockedObj.LoginAsync(Common.StreamAdapter.Wrap(sendStream));
				return;
			} catch (TlsHandshake.MailException e) {
				CheckCancelException(e);
				throw new IPWorksException(e, "TCPClient");
			} finally {
				if (entered && !disposed) lockedObj.SetCancellationToken(System.Threading.CancellationToken.None);
				objLock.ReleaseCurrentKey(entered);
			}
		}

		/// <summary>
		/// Starts TLS negotiation without cancellation.
		/// </summary>
		public System.Threading.Tasks.Task StartSSL()
		{
			return StartSSL(System.Threading.CancellationToken.None);
		}

		/// <summary>
		/// Same template, and the channel work is ResetAsync.
		/// </summary>
		public async System.Threading.Tasks.Task StartSSL(System.Threading.CancellationToken cancellationToken)
		{
			if (disposed) {
				throw new ObjectDisposedException("TCPClient");
			}
			TlsHandshake.SocketChannel lockedObj = obj;
			if (lockedObj == null) {
				throw new ObjectDisposedException("TCPClient");
			}
			RTKCheck();
			var entered = await objLock.WaitForLockAsync(cancellationToken);
			if (entered) objLock.AcquireKey();
			try
			{
				if (entered) lockedObj.SetCancellationToken(cancellationToken);

				await lockedObj.ResetAsync();
				return;
			} catch (TlsHandshake.MailException e) {
				CheckCancelException(e);
				throw new IPWorksException(e, "TCPClient");
			} finally {
				if (entered && !disposed) lockedObj.SetCancellationToken(System.Threading.CancellationToken.None);
				objLock.ReleaseCurrentKey(entered);
			}
		}

		#endregion Methods
	}
}
