/*
 * Presents a server engine, held in obj, as a component that accepts incoming SSL connections:
 * settings become properties, operations become Task-returning methods, and engine callbacks
 * become .NET events. The constructor builds the engine, applies defaults and settles licensing,
 * and each async method that reaches the engine runs RTKCheck first. Calls to one method name are
 * serialized by that name's SemaphoreSlim. Most methods lend the caller's token to the engine
 * through StartCancel, and an EngineException is rewrapped as GardeLiaSslserverException unless a
 * cancellation is found inside it. The Fire methods run handlers directly or through
 * InvokeThrough, and copy changed values back through one-element arrays.
 */
namespace nsoftware.@async.GardeLia {
	using System;
	using System.ComponentModel;
	using System.IO;
	using System.Threading;
 	using System.Threading.Tasks;
 	using System.Runtime.CompilerServices;
	
	using FtpClient;

	/// <summary>
	///   <para>The component accepts incoming Secure Sockets Layer (SSL) connections.</para>
	/// </summary>
	[LicenseProvider(typeof(SslserverExtraValues))]
	[DefaultEvent("OnSSLStatus")]
	public class Sslserver : Component, IGardeLiaServer, ISslClientEvents, ISslAuthEvents {
		#region Private Properties
		/// <summary>
		/// The engine that does the socket and SSL work. Each property forwards to it, and each
		/// async method awaits the Task it returns. An EngineException raised while the constructor
		/// configures it is swallowed, so the defaults set after the failing call may not be
		/// applied.
		/// </summary>
		private GardeLiaServerObj obj;
		/// <summary>
		/// Lock object created in the constructor and handed to the engine. InvokeEvent locks on
		/// it, so only one marshalled event per component is in flight at a time.
		/// </summary>
		object syncObj = null;
		/// <summary>
		/// Runtime key from the constructor or the RuntimeLicense setter, or fetched lazily from
		/// LicenseHelper by the RuntimeLicense getter. Null means no key is known yet.
		/// </summary>
		private string rtk;
		/// <summary>
		/// Set once by Dispose(bool). After that, the async methods skip both WaitAsync and
		/// Release, because the semaphores have been disposed and a disposed SemaphoreSlim throws
		/// ObjectDisposedException.
		/// </summary>
		private bool disposed = false;
		/// <summary>
		/// License returned by LicenseManager.Validate in the constructor's last branch. MyDispose
		/// disposes it and then clears the field, so it is disposed only once.
		/// </summary>
		License lob;
		/// <summary>
		/// Key for LicenseManager.LockContext and UnlockContext, which must receive the same
		/// object. It is static, so every instance locks and unlocks with one shared key.
		/// </summary>
		private readonly static object licenseManagerLock = new object();
		/// <summary>
		/// Latches true once licensing is settled, either by ILicenseGate.Verify in the constructor
		/// or by the first RTKCheck. As a result, LicenseHelper.SetRuntimeLicense runs at most once
		/// per instance.
		/// </summary>
		private bool rtk_pass = false;


		static object httpCtx = null;

		/// <summary>
		/// Returns httpCtx when it is set and otherwise the result of GetHttpContextBase. Any
		/// exception from either becomes null, so the constructor's web-context test cannot throw.
		/// </summary>
		static object GetHttpContext()
 {
			try { return httpCtx ?? GetHttpContextBase(); } catch { return null; }
		}

		static object GetHttpContextBase() {
			return null;
		}

		/// <summary>
		/// Walks the InnerException chain and rethrows the first TaskCanceledException found.
		/// Callers then see the cancellation itself rather than an GardeLiaSslserverException
		/// wrapping it. When none is found it returns and the caller wraps the exception as usual.
		/// </summary>
		private void CheckCancelException(Exception e) 
		{
			// Starts at the outermost exception and follows InnerException until the chain ends. A
			// null argument returns at once, and the caller then wraps the exception as usual.
			for (; e != null; e = e.InnerException)
			{
				if (e is System.Threading.Tasks.TaskCanceledException)
				{
					throw e;
				}
			}
		}
		#endregion

		#region Constructors
		/// <summary>
		/// The parameterless, key-only and container-only overloads all delegate to the
		/// two-argument constructor, passing null for whatever was omitted.
		/// </summary>
		public Sslserver () : this(null, null) {}
		public Sslserver (string rtk) : this(null, rtk) {}
		public Sslserver (IContainer container) : this(container, null) {}

		/// <summary>
		/// Works in three stages: register with an optional container, build and set defaults on
		/// the engine, then settle licensing through the first branch that applies. Those branches
		/// are a passing ILicenseGate.Verify, an explicit key, a runtime check inside a web
		/// context, or a plain LicenseManager.Validate whose exceptions leave the constructor.
		/// </summary>
		public Sslserver (IContainer container, string rtk)
		{
			if (container != null) container.Add(this);

			// Any EngineException from creating the engine or setting its defaults is caught and
			// dropped, so construction still continues to licensing.
			try {
				syncObj = new object();
				obj = new GardeLiaServerObj(this, syncObj);
				obj.SetJavaVM("GardeLia");
				((ILicenseGate)obj).SetRuntimeLicense("8648");
				//   NO USER METHOD CALLS or EXCEPTION THROWS in c'tor.
				
				obj.SetDefaultEOL(new byte[0]);
				// These values match the DefaultValue attributes declared on DefaultIdleTimeout,
				// DefaultMaxLineLength, DefaultSingleLineMode, DefaultTimeout, KeepAlive, Linger,
				// LocalPort and SSLAuthenticateClients. A fresh instance therefore reads as
				// unchanged in the designer, and those properties are not serialized.
				obj.SetDefaultIdleTimeout(0);
				obj.SetDefaultMaxLineLength(2048);
				obj.SetDefaultSingleLineMode(false);
				obj.SetDefaultTimeout(0);
				obj.SetKeepAlive(false);
				obj.SetLinger(true);
				obj.SetLocalPort(0);
				obj.SetSSLAuthenticateClients(false);
				obj.SetSSLProvider(0);
			} catch (EngineException) {
			}

			// A passing gate check marks licensing as settled, so later RTKCheck calls never hand
			// a key to LicenseHelper. The remaining branches, including the final Validate into
			// lob, are skipped.
			if (ILicenseGate.Verify()) {
				this.rtk_pass = true;
			}
			else if (rtk != null) {
				// An explicit key is stored and pushed to LicenseHelper at once through RTKCheck,
				// which also latches rtk_pass.
				this.rtk = rtk;
				RTKCheck();
			}
			else if ((GetHttpContext() != null)&&(System.ComponentModel.LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime))
			{
				// Taken only when GetHttpContext reports a context and LicenseManager is in
				// runtime mode. Locking the LicenseManager type keeps other code that locks the
				// same type from interleaving while CurrentContext is swapped and restored. Unlike
				// in the final else branch, a Validate failure here is swallowed and no License is
				// kept.
				lock (typeof(System.ComponentModel.LicenseManager))
				{
					// Saved so the finally block can restore the original context whether Validate
					// succeeds or throws.
					LicenseContext prevContext = System.ComponentModel.LicenseManager.CurrentContext;
					try
					{
						System.ComponentModel.LicenseManager.CurrentContext = new RuntimeLicenseContext2();
						// While locked, LicenseManager rejects any change to CurrentContext made
						// without this same key, until UnlockContext is called.
						System.ComponentModel.LicenseManager.LockContext(Sslserver.licenseManagerLock);
						// The License this returns is not stored, so on this path MyDispose has no
						// license to dispose.
						System.ComponentModel.LicenseManager.Validate(typeof(Sslserver), this);
					}
					catch (Exception)
					{
						// To catch an unlicensed component being called in a web app
					}
					finally 
					{
						// Unlocking must come before the restore, because LicenseManager refuses
						// to change CurrentContext while the context is locked.
						System.ComponentModel.LicenseManager.UnlockContext(Sslserver.licenseManagerLock);
						System.ComponentModel.LicenseManager.CurrentContext = prevContext;
					}
				}
			}
			else lob = System.ComponentModel.LicenseManager.Validate(typeof(Sslserver), this);
		}
		#endregion

		#region Properties
		/// <summary>
		///   Information about the component.  Click to visit the product web page.
		/// </summary>
		[DefaultValue("GardeLia 2022 - www.vendor.example")]
		[ParenthesizePropertyName(true)]
		[Description("Information about the component. Click to visit the product web page.")]
		[Editor("nsoftware.async.GardeLia.AboutSslserverTypeEditor, nsoftware.GardeLia.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		public string About 
		{
			get
			{
				// Fixed text. The empty setter below lets the designer assign the property without
				// effect, so the value never changes.
				return "GardeLia 2022 [Build 8648]";
			}
			set{}
		}

		/// <summary>
		///   Runtime license key (derived automatically from the development license).
		/// </summary>
		[Description("Runtime license key (derived automatically from the development license).")]
		[Browsable(false)]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("SSLServer")]
		public string RuntimeLicense
		{
			get 
			{
				// A non-empty cached key returns at once. An empty string counts as missing and
				// triggers another lookup.
				if (rtk != null && rtk.Length > 0) return this.rtk;

				// Any exception from the lookup is dropped and leaves rtk as it was.
				try {
					int flags = 0;
					rtk = LicenseHelper.GetRuntimeLicense(12, typeof(Sslserver), ref flags);
				} catch (Exception) {}
				// Callers never get null: a missing key reads back as the empty string.
				return rtk ?? "";
			}
			set 
			{ 
				// Null and the empty string leave the stored key unchanged.
				if (value != null && !value.Equals("")) rtk = value;
				// "-" is the only value that clears the key. It passes the non-empty test above
				// first, so it is stored briefly and then replaced by null. For example, setting
				// "K1" stores it, setting "" keeps "K1", and setting "-" leaves null.
				if (value == "-") rtk = null;
			}
		}

		/// <summary>
		/// Runs at the start of each engine-backed async method. Only the first call on an instance
		/// not cleared by the gate passes rtk, which may still be null, to LicenseHelper; every
		/// later call returns at once. A key assigned through RuntimeLicense after that first call
		/// is therefore not passed on.
		/// </summary>
		private void RTKCheck() 
		{
			if (rtk_pass == false) {
				LicenseHelper.SetRuntimeLicense(12, typeof(Sslserver), rtk);
				rtk_pass = true;
			}
		}

		/// <summary>
		/// Runs on every Dispose call. lob is disposed and then cleared, so it is disposed only
		/// once; obj keeps its reference after obj.Dispose.
		/// </summary>
		private void MyDispose() {
			if (lob != null) { lob.Dispose();  lob = null; }
			if (obj != null) { obj.Dispose(); }
		}

		/// <summary>
		/// Disposes the engine and license on every call, but the semaphores only on the first.
		/// base.Dispose always runs through finally, even if any of these steps throws.
		/// </summary>
		protected override void Dispose (bool disposing) 
		{
			try
			{
				MyDispose();
				// disposed is set before the semaphores are disposed. A method that reaches its
				// finally block after this point therefore skips Release instead of touching a
				// disposed semaphore.
				if (!disposed)
				{
					disposed = true;
					ChangeRecordLengthGuard.Dispose();
					ConfigGuard.Dispose();
					DisconnectGuard.Dispose();
					DoEventsGuard.Dispose();
					InterruptGuard.Dispose();
					PauseDataGuard.Dispose();
					ProcessDataGuard.Dispose();
					ResetGuard.Dispose();
					SendGuard.Dispose();
					SendBytesGuard.Dispose();
					SendFileGuard.Dispose();
					SendLineGuard.Dispose();
					SendTextGuard.Dispose();
					SetUploadStreamGuard.Dispose();
					ShutdownGuard.Dispose();
					StartListeningGuard.Dispose();
					StopListeningGuard.Dispose();
				}
			}
			finally
			{
				// Running in finally ensures the Component base still removes itself from its
				// container and raises Disposed when engine disposal throws.
				base.Dispose(disposing);
			}
		}

		#endregion

		#region Events
		/// <summary>
		///   This event is fired immediately after a connection completes (or fails).
		/// </summary>
		[Description("This event is fired immediately after a connection completes (or fails).")]
		public event EventHandler<SslserverConnectedEventArgs> OnConnected;
		/// <summary>
		/// Every Fire method follows this shape. It does nothing when no handler is attached,
		/// copies the engine's values and current charset into fresh args, and runs the handler. A
		/// handler exception becomes an EngineException that is reported and stored with
		/// SetLastError instead of propagating back to the engine's caller.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireConnected(string connectionId, int statusCode, string description) {
			
			if (OnConnected != null) {
				SslserverConnectedEventArgs e = new SslserverConnectedEventArgs();
				e.Charset = obj.GetCharset();
				e._ConnectionId = connectionId;
				e._StatusCode = statusCode;
				e._Description = description;
				try
				{
					// Marshals through InvokeThrough only when one is set and this thread is not
					// already running under that same context. Otherwise the handler runs inline,
					// because posting to a single-threaded context from its own thread and then
					// waiting would never finish.
					if (invoker != null && invoker != SynchronizationContext.Current) {
						InvokeEvent(OnConnected, e);
					}
					else {
						OnConnected(this, e);
					}
				}
				catch (Exception ex) 
				{
					// A handler failure gets code -1 and a message that names the event; the
					// original exception is passed along with it.
					EngineException iex = new EngineException(ex, -1, "An unhandled error occurred in the Connected event handler: " + ex.Message); 
					ReportEventError(iex);
					// Stored rather than thrown, so a failing handler is visible only through
					// OnError and the engine's last error.
					obj.SetLastError(iex);
				}
			}
		} //Connected

		/// <summary>
		///   This event is fired when a request for connection comes from a remote host.
		/// </summary>
		[Description("This event is fired when a request for connection comes from a remote host.")]
		public event EventHandler<SslserverConnectionRequestEventArgs> OnConnectionRequest;
		/// <summary>
		/// accept is a one-element array used as an in/out flag. Its value seeds e.Accept, and
		/// whatever the handler leaves there is written back for the engine.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireConnectionRequest(string address, int port, bool[] accept) {
			
			if (OnConnectionRequest != null) {
				SslserverConnectionRequestEventArgs e = new SslserverConnectionRequestEventArgs();
				e.Charset = obj.GetCharset();
				e._Address = address;
				e._Port = port;
				e._Accept = accept[0];
				try
				{
					if (invoker != null && invoker != SynchronizationContext.Current) {
						InvokeEvent(OnConnectionRequest, e);
					}
					else {
						OnConnectionRequest(this, e);
					}
				}
				catch (Exception ex) 
				{
					EngineException iex = new EngineException(ex, -1, "An unhandled error occurred in the ConnectionRequest event handler: " + ex.Message); 
					ReportEventError(iex);
					obj.SetLastError(iex);
				}
				// Written back after the try, so a value is returned even when the handler throws.
				// If it threw before changing Accept, the engine gets back its original value.
				accept[0] = e._Accept;
			}
		} //ConnectionRequest

		/// <summary>
		///   This event is fired when data come in.
		/// </summary>
		[Description("This event is fired when data come in.")]
		public event EventHandler<SslserverDataInEventArgs> OnDataIn;
		/// <summary>
		/// The args hold the same byte array instance the engine passed in, together with the EOL
		/// flag as received.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireDataIn(string connectionId, byte[] text, bool EOL) {
			
			if (OnDataIn != null) {
				SslserverDataInEventArgs e = new SslserverDataInEventArgs();
				e.Charset = obj.GetCharset();
				e._ConnectionId = connectionId;
				e._TextB = text;
				e._EOL = EOL;
				try
				{
					if (invoker != null && invoker != SynchronizationContext.Current) {
						InvokeEvent(OnDataIn, e);
					}
					else {
						OnDataIn(this, e);
					}
				}
				catch (Exception ex) 
				{
					EngineException iex = new EngineException(ex, -1, "An unhandled error occurred in the DataIn event handler: " + ex.Message); 
					ReportEventError(iex);
					obj.SetLastError(iex);
				}
			}
		} //DataIn

		/// <summary>
		///   This event is fired when a connection is closed.
		/// </summary>
		[Description("This event is fired when a connection is closed.")]
		public event EventHandler<SslserverDisconnectedEventArgs> OnDisconnected;
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireDisconnected(string connectionId, int statusCode, string description) {
			
			if (OnDisconnected != null) {
				SslserverDisconnectedEventArgs e = new SslserverDisconnectedEventArgs();
				e.Charset = obj.GetCharset();
				e._ConnectionId = connectionId;
				e._StatusCode = statusCode;
				e._Description = description;
				try
				{
					if (invoker != null && invoker != SynchronizationContext.Current) {
						InvokeEvent(OnDisconnected, e);
					}
					else {
						OnDisconnected(this, e);
					}
				}
				catch (Exception ex) 
				{
					EngineException iex = new EngineException(ex, -1, "An unhandled error occurred in the Disconnected event handler: " + ex.Message); 
					ReportEventError(iex);
					obj.SetLastError(iex);
				}
			}
		} //Disconnected

		/// <summary>
		///   This event fires information about errors during data delivery.
		/// </summary>
		[Description("This event fires information about errors during data delivery.")]
		public event EventHandler<SslserverErrorEventArgs> OnError;
		/// <summary>
		/// Raised by the engine for delivery errors on a connection, and also reused by
		/// ReportEventError for failures in other handlers.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(string connectionId, int errorCode, string description) {
			
			if (OnError != null) {
				SslserverErrorEventArgs e = new SslserverErrorEventArgs();
				e.Charset = obj.GetCharset();
				e._ConnectionId = connectionId;
				e._ErrorCode = errorCode;
				e._Description = description;
				try
				{
					if (invoker != null && invoker != SynchronizationContext.Current) {
						InvokeEvent(OnError, e);
					}
					else {
						OnError(this, e);
					}
				}
				catch (Exception ex) 
				{
					// This catch does not call ReportEventError, which would raise OnError again
					// from within the handler that just failed. The failure only goes to
					// SetLastError.
					EngineException iex = new EngineException(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
					obj.SetLastError(iex);
				}
			}
		} //Error

		/// <summary>
		///   This event is fired when the component is ready to send data.
		/// </summary>
		[Description("This event is fired when the component is ready to send data.")]
		public event EventHandler<SslserverReadyToSendEventArgs> OnReadyToSend;
		/// <summary>
		/// Carries only the connection id, and nothing is written back to the engine.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireReadyToSend(string connectionId) {
			
			if (OnReadyToSend != null) {
				SslserverReadyToSendEventArgs e = new SslserverReadyToSendEventArgs();
				e.Charset = obj.GetCharset();
				e._ConnectionId = connectionId;
				try
				{
					if (invoker != null && invoker != SynchronizationContext.Current) {
						InvokeEvent(OnReadyToSend, e);
					}
					else {
						OnReadyToSend(this, e);
					}
				}
				catch (Exception ex) 
				{
					EngineException iex = new EngineException(ex, -1, "An unhandled error occurred in the ReadyToSend event handler: " + ex.Message); 
					ReportEventError(iex);
					obj.SetLastError(iex);
				}
			}
		} //ReadyToSend

		/// <summary>
		///   This event is fired when the client presents its credentials to the server.
		/// </summary>
		[Description("This event is fired when the client presents its credentials to the server.")]
		public event EventHandler<SslserverSSLClientAuthenticationEventArgs> OnSSLClientAuthentication;
		/// <summary>
		/// The handler sees the client certificate bytes, its subject and issuer, and the engine's
		/// status text. It decides acceptance through accept[0], which is copied back after the
		/// handler even if the handler throws.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSLClientAuthentication(string connectionId, byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
			
			if (OnSSLClientAuthentication != null) {
				SslserverSSLClientAuthenticationEventArgs e = new SslserverSSLClientAuthenticationEventArgs();
				e.Charset = obj.GetCharset();
				e._ConnectionId = connectionId;
				e._CertEncodedB = certEncoded;
				e._CertSubject = certSubject;
				e._CertIssuer = certIssuer;
				e._Status = status;
				e._Accept = accept[0];
				try
				{
					if (invoker != null && invoker != SynchronizationContext.Current) {
						InvokeEvent(OnSSLClientAuthentication, e);
					}
					else {
						OnSSLClientAuthentication(this, e);
					}
				}
				catch (Exception ex) 
				{
					EngineException iex = new EngineException(ex, -1, "An unhandled error occurred in the SSLClientAuthentication event handler: " + ex.Message); 
					ReportEventError(iex);
					obj.SetLastError(iex);
				}
				accept[0] = e._Accept;
			}
		} //SSLClientAuthentication

		/// <summary>
		///   This event fires when a Secure Sockets Layer (SSL) connection is requested.
		/// </summary>
		[Description("This event fires when a Secure Sockets Layer (SSL) connection is requested.")]
		public event EventHandler<SslserverSSLConnectionRequestEventArgs> OnSSLConnectionRequest;
		/// <summary>
		/// Four one-element arrays let the handler choose the server certificate for this
		/// connection. The store type, store, password and subject are read from slot 0 into the
		/// args and written back afterwards, so fields the handler leaves alone return their
		/// original values.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSLConnectionRequest(string connectionId, string supportedCipherSuites, string supportedSignatureAlgs, int[] certStoreType, string[] certStore, string[] certPassword, string[] certSubject) {
			
			if (OnSSLConnectionRequest != null) {
				SslserverSSLConnectionRequestEventArgs e = new SslserverSSLConnectionRequestEventArgs();
				e.Charset = obj.GetCharset();
				e._ConnectionId = connectionId;
				e._SupportedCipherSuites = supportedCipherSuites;
				e._SupportedSignatureAlgs = supportedSignatureAlgs;
				e._CertStoreType = certStoreType[0];
				e._CertStore = certStore[0];
				e._CertPassword = certPassword[0];
				e._CertSubject = certSubject[0];
				try
				{
					if (invoker != null && invoker != SynchronizationContext.Current) {
						InvokeEvent(OnSSLConnectionRequest, e);
					}
					else {
						OnSSLConnectionRequest(this, e);
					}
				}
				catch (Exception ex) 
				{
					EngineException iex = new EngineException(ex, -1, "An unhandled error occurred in the SSLConnectionRequest event handler: " + ex.Message); 
					ReportEventError(iex);
					obj.SetLastError(iex);
				}
				certStoreType[0] = e._CertStoreType;
				certStore[0] = e._CertStore;
				certPassword[0] = e._CertPassword;
				certSubject[0] = e._CertSubject;
			}
		} //SSLConnectionRequest

		/// <summary>
		///   This event is fired to show the progress of the secure connection.
		/// </summary>
		[Description("This event is fired to show the progress of the secure connection.")]
		public event EventHandler<SslserverSSLStatusEventArgs> OnSSLStatus;
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSLStatus(string connectionId, string message) {
			
			if (OnSSLStatus != null) {
				SslserverSSLStatusEventArgs e = new SslserverSSLStatusEventArgs();
				e.Charset = obj.GetCharset();
				e._ConnectionId = connectionId;
				e._Message = message;
				try
				{
					if (invoker != null && invoker != SynchronizationContext.Current) {
						InvokeEvent(OnSSLStatus, e);
					}
					else {
						OnSSLStatus(this, e);
					}
				}
				catch (Exception ex) 
				{
					EngineException iex = new EngineException(ex, -1, "An unhandled error occurred in the SSLStatus event handler: " + ex.Message); 
					ReportEventError(iex);
					obj.SetLastError(iex);
				}
			}
		} //SSLStatus

		/// <summary>
		/// Raises OnError on the current thread, bypassing InvokeThrough, with only ErrorCode and
		/// Description set. An exception thrown by that handler escapes the calling Fire method's
		/// catch block, and SetLastError is then skipped.
		/// </summary>
		private void ReportEventError(EngineException ce) 
		{
			if (OnError != null) 
			{
				SslserverErrorEventArgs e = new SslserverErrorEventArgs();
				e._ErrorCode = ce.GetCode();
				e._Description = ce.GetMessage();
				OnError(this, e);
			}
		}
		#endregion

		/// <summary>
		///   If set to a valid Control, all event calls are synchronized through it.
		/// </summary>
		[Browsable(true)]
		[DefaultValue(null)]
		[Description("If set to a valid Control, all event calls are synchronized through it.")]
		public System.Threading.SynchronizationContext InvokeThrough
		{
			// Setting a context makes the Fire methods marshal handlers to it through InvokeEvent;
			// null restores inline invocation.
			get { return invoker; }
			set { invoker = value; }
		}
 
		private System.Threading.SynchronizationContext invoker = null;
 
		#region Invoke Support
		/// <summary>
		/// Posts the handler to invoker and blocks the calling thread until it finishes. Handlers
		/// thus run on the context's thread while the caller still waits for values such as Accept.
		/// </summary>
		private void InvokeEvent(Delegate onEventDelegate, object onEventArgs)
		{
			lock(syncObj)
			{
				bool finished = false;
				System.Exception handlerError = null;
				// Post returns immediately, so completion is tracked with the finished flag. The
				// handler's exception is captured in handlerError instead of being lost on the
				// other thread.
				invoker.Post(delegate(object obj) 
				{
					try
					{
						// DynamicInvoke wraps handler exceptions in a TargetInvocationException,
						// so the catch keeps the InnerException in order to rethrow what the
						// handler actually threw.
						onEventDelegate.DynamicInvoke(new object[] { this, onEventArgs });
					}
					catch (System.Exception ex) { handlerError = ex.InnerException ?? ex; }
					finally
					{
						// Set in finally so the waiting loop exits even when the handler throws.
						// Such an exception is kept and rethrown to the
						// caller of InvokeEvent.
						finished = true;
					}
				} , null);
				while (!finished) ThreadWaiter.WaitOneNative(syncObj, 10);
				// Rethrown on the waiting thread, where the calling Fire method's catch turns it
				// into an EngineException, just like an inline handler failure.
				if (handlerError != null) throw handlerError;
			}	
		}
	
		#endregion

		#region Public Properties
		/// <summary>
		///   Gets or sets an object that can be used to synchronize access to this component.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		public Object SyncRoot
		{
			// Both accessors go straight to the engine. Unlike the other properties, engine errors
			// are not rewrapped here.
			set { obj.SetSyncObject(value); }
			get { return obj.GetSyncObject(); }
		}
		/// <summary>
		///   This property includes the maximum number of pending connections maintained by the Transmission Control Protocol (TCP)/IP subsystem.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("This property includes the maximum number of pending connections maintained by the Transmission Control Protocol (TCP)/IP subsystem.")]
		[Category("SSLServer")]
		[DefaultValue(5)]
		public int ConnectionBacklog {
		// Every engine-backed property below repeats this pattern: call the engine, and turn an
		// EngineException into a GardeLiaSslserverException built from it.
		get {
			try {
				return obj.GetConnectionBacklog();
			}
			catch(EngineException e) {
			throw new GardeLiaSslserverException(e);}

		}
		set {
			try {
				obj.SetConnectionBacklog(value);
			}
			catch(EngineException e) {
			throw new GardeLiaSslserverException(e);}

		}
	}

		/// <summary>
		///   This property includes a collection of currently connected clients.
		/// </summary>
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("This property includes a collection of currently connected clients.")]
		[Category("SSLServer")]
		public ConnectionMap Connections {
		get {
			try {
				// A new ConnectionMap is built around the engine's connections on each read, so
				// two reads return different wrapper instances.
				return new ConnectionMap(obj.GetConnections());
			}
			catch(EngineException e) {
			throw new GardeLiaSslserverException(e);}

		}
	}

		/// <summary>
		///   This property includes a default end-of-line (EOL) value to be used by incoming connections.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("SSLServer")]
		[Description("This property includes a default end-of-line (EOL) value to be used by incoming connections.")]
		public byte[] DefaultEOLB {
		get {
			try {
				return obj.GetDefaultEOL();
			}
			catch(EngineException e) {
			throw new GardeLiaSslserverException(e);}

		}
		set {
			try {
				// A copy of the array goes to the engine, so later changes to the caller's array
				// do not reach it. Null is passed on as null.
				obj.SetDefaultEOL(value==null?null:(byte[])value.Clone());
			}
			catch(EngineException e) {
			throw new GardeLiaSslserverException(e);}

		}
	}

		/// <summary>
		///   This property includes a default end-of-line (EOL) value to be used by incoming connections.
		/// </summary>
		[Browsable(true)]
		[DefaultValue("")]
		[Description("This property includes a default end-of-line (EOL) value to be used by incoming connections.")]
		[Category("SSLServer")]
		public string DefaultEOL {
		get {
			try {
				// The text form depends on obj.GetCharset() at the time of each call. DefaultEOLB
				// reads and writes the same stored bytes without any conversion.
				return TextCodec.FromBytes(obj.GetDefaultEOL(), obj.GetCharset());
			}
			catch(EngineException e) {
			throw new GardeLiaSslserverException(e);}

		}
		set {
			try {
				obj.SetDefaultEOL(TextCodec.ToBytes(value, obj.GetCharset()));
			}
			catch(EngineException e) {
			throw new GardeLiaSslserverException(e);}

		}
	}

		public void SetDefaultEOL(byte[] value, int offset, int length)
		{
			try {
				// Stores the result of ByteSlicer.Mid over value, offset and length, so the EOL
				// can be taken from part of a larger buffer.
				obj.SetDefaultEOL(ByteSlicer.Mid(value, offset, length));
			}
			catch(EngineException e) {
			throw new GardeLiaSslserverException(e);}

		}

		/// <summary>
		///   This property includes the default idle timeout for inactive clients.
		/// </summary>
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DefaultValue(0)]
		[Description("This property includes the default idle timeout for inactive clients.")]
		[Category("SSLServer")]
		public int DefaultIdleTimeout {
		get {
			try {
				return obj.GetDefaultIdleTimeout();
			}
			catch(EngineException e) {
			throw new GardeLiaSslserverException(e);}

		}
		set {
			try {
				obj.SetDefaultIdleTimeout(value);
			}
			catch(EngineException e) {
			throw new GardeLiaSslserverException(e);}

		}
	}

		/// <summary>
		///   The property includes the default maximum line length value for inbound connections.
		/// </summary>
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DefaultValue(2048)]
		[Description("The property includes the default maximum line length value for inbound connections.")]
		[Category("SSLServer")]
		public int DefaultMaxLineLength {
		get {
			try {
				return obj.GetDefaultMaxLineLength();
			}
			catch(EngineException e) {
			throw new GardeLiaSslserverException(e);}

		}
		set {
			try {
				obj.SetDefaultMaxLineLength(value);
			}
			catch(EngineException e) {
			throw new GardeLiaSslserverException(e);}

		}
	}

		/// <summary>
		///   This property tells the component whether or not to treat new connections as line oriented.
		/// </summary>
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DefaultValue(false)]
		[Description("This property tells the component whether or not to treat new connections as line oriented.")]
		[Category("SSLServer")]
		public bool DefaultSingleLineMode {
		get {
			try {
				return obj.GetDefaultSingleLineMode();
			}
			catch(EngineException e) {
			throw new GardeLiaSslserverException(e);}

		}
		set {
			try {
				obj.SetDefaultSingleLineMode(value);
			}
			catch(EngineException e) {
			throw new GardeLiaSslserverException(e);}

		}
	}

		/// <summary>
		///   This property includes an initial timeout value to be used by incoming connections.
		/// </summary>
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DefaultValue(0)]
		[Description("This property includes an initial timeout value to be used by incoming connections.")]
		[Category("SSLServer")]
		public int DefaultTimeout {
		get {
			try {
				return obj.GetDefaultTimeout();
			}
			catch(EngineException e) {
			throw new GardeLiaSslserverException(e);}

		}
		set {
			try {
				obj.SetDefaultTimeout(value);
			}
			catch(EngineException e) {
			throw new GardeLiaSslserverException(e);}

		}
	}

		/// <summary>
		///   When True, KEEPALIVE packets are enabled (for long connections).
		/// </summary>
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DefaultValue(false)]
		[Description("When True, KEEPALIVE packets are enabled (for long connections).")]
		[Category("SSLServer")]
		public bool KeepAlive {
		get {
			try {
				return obj.GetKeepAlive();
			}
			catch(EngineException e) {
			throw new GardeLiaSslserverException(e);}

		}
		set {
			try {
				obj.SetKeepAlive(value);
			}
			catch(EngineException e) {
			throw new GardeLiaSslserverException(e);}

		}
	}

		/// <summary>
		///   When set to True, connections are terminated gracefully.
		/// </summary>
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DefaultValue(true)]
		[Description("When set to True, connections are terminated gracefully.")]
		[Category("SSLServer")]
		public bool Linger {
		get {
			try {
				return obj.GetLinger();
			}
			catch(EngineException e) {
			throw new GardeLiaSslserverException(e);}

		}
		set {
			try {
				obj.SetLinger(value);
			}
			catch(EngineException e) {
			throw new GardeLiaSslserverException(e);}

		}
	}

		/// <summary>
		///   If set to True, the component accepts incoming connections on LocalPort.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue(false)]
		[Description("If set to True, the component accepts incoming connections on LocalPort.")]
		[Category("SSLServer")]
		public bool Listening {
		get {
			try {
				// Reports whether the engine's thread is running rather than reading a stored
				// flag. There is no setter.
				return ((IListeningState)obj).IsThreadRunning();
			}
			catch(EngineException e) {
			throw new GardeLiaSslserverException(e);}

		}
	}

		/// <summary>
		///   The name of the local host or user-assigned IP interface through which connections are initiated or accepted.
		/// </summary>
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue("")]
		[Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")]
		[Category("SSLServer")]
		public string LocalHost {
		get {
			try {
				return obj.GetLocalHost();
			}
			catch(EngineException e) {
			throw new GardeLiaSslserverException(e);}

		}
		set {
			try {
				obj.SetLocalHost(value);
			}
			catch(EngineException e) {
			throw new GardeLiaSslserverException(e);}

		}
	}

		/// <summary>
		///   This property includes the Transmission Control Protocol (TCP) port in the local host where the component listens.
		/// </summary>
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DefaultValue(0)]
		[Description("This property includes the Transmission Control Protocol (TCP) port in the local host where the component listens.")]
		[Category("SSLServer")]
		public int LocalPort {
		get {
			try {
				return obj.GetLocalPort();
			}
			catch(EngineException e) {
			throw new GardeLiaSslserverException(e);}

		}
		set {
			try {
				obj.SetLocalPort(value);
			}
			catch(EngineException e) {
			throw new GardeLiaSslserverException(e);}

		}
	}

		/// <summary>
		///   If set to True, the server asks the client(s) for a certificate.
		/// </summary>
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DefaultValue(false)]
		[Description("If set to True, the server asks the client(s) for a certificate.")]
		[Category("SSLServer")]
		public bool SSLAuthenticateClients {
		get {
			try {
				return obj.GetSSLAuthenticateClients();
			}
			catch(EngineException e) {
			throw new GardeLiaSslserverException(e);}

		}
		set {
			try {
				obj.SetSSLAuthenticateClients(value);
			}
			catch(EngineException e) {
			throw new GardeLiaSslserverException(e);}

		}
	}

		/// <summary>
		///   The certificate to be used during SSL negotiation.
		/// </summary>
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Editor("nsoftware.async.GardeLia.CertificateUITypeEditor, nsoftware.GardeLia.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		[Category("SSLServer")]
		[Description("The certificate to be used during SSL negotiation.")]
		public Certificate SSLCert {
		get {
			try {
				CertificateHandle2 mycert = obj.GetSSLCert();
				// A new Certificate wrapper is built on each read, and a null handle stays null.
				return mycert == null ? null : new Certificate(mycert);
			}
			catch(EngineException e) {
			throw new GardeLiaSslserverException(e);}

		}
		set {
			try {
				// Only the handle from Unwrap reaches the engine, and null is passed on unchanged.
				obj.SetSSLCert(value==null? null : value.Unwrap());
			}
			catch(EngineException e) {
			throw new GardeLiaSslserverException(e);}

		}
	}
		/// <summary>
		/// Follows the designer's ShouldSerialize convention, so SSLCert is written to designer
		/// code only when a certificate is present. Reading the property calls the engine.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLCert() { return SSLCert != null; }
	
		/// <summary>
		///   This specifies the SSL/TLS implementation to use.
		/// </summary>
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DefaultValue(SslserverSSLProviders.sslpAutomatic)]
		[Category("SSLServer")]
		[Description("This specifies the SSL/TLS implementation to use.")]
		public SslserverSSLProviders SSLProvider {
		get {
			try {
				// The engine holds the provider as an int, and the value is cast to and from the
				// enum without a range check.
				return (SslserverSSLProviders) obj.GetSSLProvider();
			}
			catch(EngineException e) {
			throw new GardeLiaSslserverException(e);}

		}
		set {
			try {
				obj.SetSSLProvider((int)value);
			}
			catch(EngineException e) {
			throw new GardeLiaSslserverException(e);}

		}
	}
		#endregion

		#region Public Methods
		/// <summary>
		///   This method changes the max record length, which is an SSL-level size restriction for TLS records.
		/// </summary>
		public System.Threading.Tasks.Task ChangeRecordLength(string connectionId, int recordLength) {
			// The token-less overloads pass CancellationToken.None, so the call waits on its guard
			// and runs without a cancellation option.
			return ChangeRecordLength(connectionId, recordLength, System.Threading.CancellationToken.None);
		}

		/// <summary>
		/// Template for the other async methods: settle the license, take this method's semaphore,
		/// lend the token to the engine, and await the engine task. Finally always resets the token
		/// and releases the semaphore. Two ChangeRecordLength calls run one after the other, but
		/// calls to other methods are not held back by this guard.
		/// </summary>
		public async System.Threading.Tasks.Task ChangeRecordLength(string connectionId, int recordLength, System.Threading.CancellationToken cancellationToken) {
			RTKCheck();
			bool acquired = false;
			try {
				// After disposal the wait is skipped, since the semaphore is disposed, and the
				// call goes straight to the engine.
				if (disposed == false)
					await ChangeRecordLengthGuard.WaitAsync(cancellationToken);
					// Reached only when the wait returns without throwing. A cancelled wait throws
					// OperationCanceledException, which the catch below does not handle, and
					// leaves acquired false so finally does not release a slot it never took.
					acquired = true;
				// Hands the caller's token to the engine for the duration of this call.
				obj.StartCancel(cancellationToken);
				System.Threading.Tasks.Task __task = obj.ChangeRecordLength(connectionId, recordLength);
				await __task;
			}
			catch(EngineException e) {
				// A TaskCanceledException anywhere in the chain is rethrown as is; any other
				// engine failure is wrapped.
				CheckCancelException(e);
				throw new GardeLiaSslserverException(e); 
			}
			finally {
				// Resetting to None keeps the finished call's token from applying to whatever the
				// engine does next.
				obj.StartCancel(System.Threading.CancellationToken.None);
				if (disposed == false)
					if (acquired) ChangeRecordLengthGuard.Release();
			}
		}



		/// <summary>
		///   Queries or sets control information in the component.
		/// </summary>
		public System.Threading.Tasks.Task<string> Config(string configurationString) {
			return Config(configurationString, System.Threading.CancellationToken.None);
		}

		public async System.Threading.Tasks.Task<string> Config(string configurationString, System.Threading.CancellationToken cancellationToken) {
			// These four keys are answered locally, without the guard, the engine or RTKCheck. The
			// comparison is exact and case-sensitive, so "nodeid" goes on to the engine instead.
			if (configurationString == "NodeID") return NodeIdentity2.GetNodeID(); 
			if (configurationString == "BuildInfo") return "22.0.8648";
			if (configurationString == "MajorVersion") return "22";
			if (configurationString == "LicenseInfo") return LicenseHelper.GetLicenseInfo(12, typeof(Sslserver), rtk, "");
			// A setting of UseFIPSCompliantAPI first passes rtk to CheckFipsLicense. The match
			// ignores leading spaces and case and needs an '=' after the first character. For
			// example, " usefipscompliantapi=true" is checked, while "UseFIPSCompliantAPI" alone,
			// a query, is not.
			if (configurationString != null && configurationString.TrimStart().StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0)
			{
				LicenseHelper.CheckFipsLicense(rtk);
			}
			// Every other string, including a FIPS setting once checked, follows the guarded
			// pattern of ChangeRecordLength and returns the engine's reply.
			RTKCheck();
			bool acquired = false;
			try {
				if (disposed == false)
					await ConfigGuard.WaitAsync(cancellationToken);
					acquired = true;
				obj.StartCancel(cancellationToken);
				System.Threading.Tasks.Task<string> __task = obj.Config(configurationString);
				string __ret = await __task;
				
				return __ret;
			}
			catch(EngineException e) {
				CheckCancelException(e);
				throw new GardeLiaSslserverException(e); }
			finally {
				obj.StartCancel(System.Threading.CancellationToken.None);
				if (disposed == false)
					if (acquired) ConfigGuard.Release();
			}
		}



		/// <summary>
		///   This method gracefully terminates a client connection with the Sslserver.
		/// </summary>
		public System.Threading.Tasks.Task Disconnect(string connectionId) {
			return Disconnect(connectionId, System.Threading.CancellationToken.None);
		}

		/// <summary>
		/// Same guarded pattern as ChangeRecordLength, keyed to DisconnectGuard, so only Disconnect
		/// calls wait on each other.
		/// </summary>
		public async System.Threading.Tasks.Task Disconnect(string  connectionId, System.Threading.CancellationToken cancellationToken) {
			RTKCheck();
			bool acquired = false;
			try {
				if (disposed == false)
					await DisconnectGuard.WaitAsync(cancellationToken);
					acquired = true;
				obj.StartCancel(cancellationToken);
				System.Threading.Tasks.Task __task = obj.Disconnect(connectionId);
				await __task;
			}
			catch(EngineException e) {
				CheckCancelException(e);
				throw new GardeLiaSslserverException(e); 
			}
			finally {
				obj.StartCancel(System.Threading.CancellationToken.None);
				if (disposed == false)
					if (acquired) DisconnectGuard.Release();
			}
		}



		/// <summary>
		///   This method processes events from the queue.
		/// </summary>
		public System.Threading.Tasks.Task DoEvents() {
			return DoEvents(System.Threading.CancellationToken.None);
		}

		/// <summary>
		/// Same guarded pattern with DoEventsGuard; it takes no connection id.
		/// </summary>
		public async System.Threading.Tasks.Task DoEvents(System.Threading.CancellationToken cancellationToken) {
			RTKCheck();
			bool acquired = false;
			try {
				if (disposed == false)
					await DoEventsGuard.WaitAsync(cancellationToken);
					acquired = true;
				obj.StartCancel(cancellationToken);
				System.Threading.Tasks.Task __task = obj.DoEvents();
				await __task;
			}
			catch(EngineException e) {
				CheckCancelException(e);
				throw new GardeLiaSslserverException(e); 
			}
			finally {
				obj.StartCancel(System.Threading.CancellationToken.None);
				if (disposed == false)
					if (acquired) DoEventsGuard.Release();
			}
		}



		public System.Threading.Tasks.Task Interrupt(string connectionId) {
			return Interrupt(connectionId, System.Threading.CancellationToken.None);
		}

		/// <summary>
		/// Same guarded pattern with InterruptGuard, for the connection named by connectionId.
		/// </summary>
		public async System.Threading.Tasks.Task Interrupt(string connectionId, System.Threading.CancellationToken cancellationToken) {
			RTKCheck();
			bool acquired = false;
			try {
				if (disposed == false)
					await InterruptGuard.WaitAsync(cancellationToken);
					acquired = true;
				obj.StartCancel(cancellationToken);
				System.Threading.Tasks.Task __task = obj.Interrupt(connectionId);
				await __task;
			}
			catch(EngineException e) {
				CheckCancelException(e);
				throw new GardeLiaSslserverException(e); 
			}
			finally {
				obj.StartCancel(System.Threading.CancellationToken.None);
				if (disposed == false)
					if (acquired) InterruptGuard.Release();
			}
		}



		/// <summary>
		///   This method suspends the continuous firing of the DataIn event.
		/// </summary>
		public System.Threading.Tasks.Task PauseData(string connectionId) {
			return PauseData(connectionId, System.Threading.CancellationToken.None);
		}

		/// <summary>
		/// Same guarded pattern with PauseDataGuard. The id is cast to object before it reaches the
		/// engine.
		/// </summary>
		public async System.Threading.Tasks.Task PauseData(string connectionId, System.Threading.CancellationToken cancellationToken) {
			RTKCheck();
			bool acquired = false;
			try {
				if (disposed == false)
					await PauseDataGuard.WaitAsync(cancellationToken);
					acquired = true;
				obj.StartCancel(cancellationToken);
				System.Threading.Tasks.Task __task = obj.PauseData((object)(connectionId));
				await __task;
			}
			catch(EngineException e) {
				CheckCancelException(e);
				throw new GardeLiaSslserverException(e); 
			}
			finally {
				obj.StartCancel(System.Threading.CancellationToken.None);
				if (disposed == false)
					if (acquired) PauseDataGuard.Release();
			}
		}



		/// <summary>
		///   This method causes the component to process any available data from the client connection remote port.
		/// </summary>
		public System.Threading.Tasks.Task ProcessData(string connectionId) {
			return ProcessData(connectionId, System.Threading.CancellationToken.None);
		}

		/// <summary>
		/// Same guarded pattern with ProcessDataGuard, which is separate from PauseDataGuard, so a
		/// pause and a process call can run at the same time.
		/// </summary>
		public async System.Threading.Tasks.Task ProcessData(string connectionId, System.Threading.CancellationToken cancellationToken) {
			RTKCheck();
			bool acquired = false;
			try {
				if (disposed == false)
					await ProcessDataGuard.WaitAsync(cancellationToken);
					acquired = true;
				obj.StartCancel(cancellationToken);
				System.Threading.Tasks.Task __task = obj.ProcessData(connectionId);
				await __task;
			}
			catch(EngineException e) {
				CheckCancelException(e);
				throw new GardeLiaSslserverException(e); 
			}
			finally {
				obj.StartCancel(System.Threading.CancellationToken.None);
				if (disposed == false)
					if (acquired) ProcessDataGuard.Release();
			}
		}



		public System.Threading.Tasks.Task Reset() {
			return Reset(System.Threading.CancellationToken.None);
		}

		/// <summary>
		/// Same guarded pattern with ResetGuard; it takes no connection id.
		/// </summary>
		public async System.Threading.Tasks.Task Reset(System.Threading.CancellationToken cancellationToken) {
			RTKCheck();
			bool acquired = false;
			try {
				if (disposed == false)
					await ResetGuard.WaitAsync(cancellationToken);
					acquired = true;
				obj.StartCancel(cancellationToken);
				System.Threading.Tasks.Task __task = obj.Reset();
				await __task;
			}
			catch(EngineException e) {
				CheckCancelException(e);
				throw new GardeLiaSslserverException(e); 
			}
			finally {
				obj.StartCancel(System.Threading.CancellationToken.None);
				if (disposed == false)
					if (acquired) ResetGuard.Release();
			}
		}



		/// <summary>
		///   This method sends text to the connected Client.
		/// </summary>
		public System.Threading.Tasks.Task Send(string connectionId, byte[] text) {
			return Send(connectionId, text, System.Threading.CancellationToken.None);
		}

		/// <summary>
		/// Same guarded pattern with SendGuard. Send and SendBytes use separate guards, so both can
		/// run at once on one connection.
		/// </summary>
		public async System.Threading.Tasks.Task Send(string connectionId, byte[] text, System.Threading.CancellationToken cancellationToken) {
			RTKCheck();
			bool acquired = false;
			try {
				if (disposed == false)
					await SendGuard.WaitAsync(cancellationToken);
					acquired = true;
				obj.StartCancel(cancellationToken);
				System.Threading.Tasks.Task __task = obj.Send((object)(connectionId), text);
				await __task;
			}
			catch(EngineException e) {
				CheckCancelException(e);
				throw new GardeLiaSslserverException(e); 
			}
			finally {
				obj.StartCancel(System.Threading.CancellationToken.None);
				if (disposed == false)
					if (acquired) SendGuard.Release();
			}
		}



		/// <summary>
		///   This method sends bytes to the connected Client.
		/// </summary>
		public System.Threading.Tasks.Task SendBytes(string connectionId, byte[] data) {
			return SendBytes(connectionId, data, System.Threading.CancellationToken.None);
		}

		/// <summary>
		/// Shares SendBytesGuard with the offset overload below, so the two SendBytes forms never
		/// run at the same time.
		/// </summary>
		public async System.Threading.Tasks.Task SendBytes(string connectionId, byte[] data, System.Threading.CancellationToken cancellationToken) {
			RTKCheck();
			bool acquired = false;
			try {
				if (disposed == false)
					await SendBytesGuard.WaitAsync(cancellationToken);
					acquired = true;
				obj.StartCancel(cancellationToken);
				System.Threading.Tasks.Task __task = obj.SendBytes((object)(connectionId), data);
				await __task;
			}
			catch(EngineException e) {
				CheckCancelException(e);
				throw new GardeLiaSslserverException(e); 
			}
			finally {
				obj.StartCancel(System.Threading.CancellationToken.None);
				if (disposed == false)
					if (acquired) SendBytesGuard.Release();
			}
		}



		/// <summary>
		///   This method sends the data in <i>data</i> starting at <i>offset</i> and for <i>lenData</i> length.
		/// </summary>
		public async System.Threading.Tasks.Task SendBytes(string connectionId, byte[] data, int offset, int lenData) {
			// Unlike the other methods, this overload takes no token, waits without a cancellation
			// option and never calls StartCancel. It leaves the engine's cancellation setting as
			// it finds it.
			RTKCheck();
			try {
				if (disposed == false)
					await SendBytesGuard.WaitAsync();
				System.Threading.Tasks.Task __task = obj.SendBytes((object)(connectionId), data, offset, lenData);
				await __task;
			}
			catch(EngineException e) {
				CheckCancelException(e);
				throw new GardeLiaSslserverException(e); 
			}
			finally {
				// Releases without an acquired flag. The WaitAsync above has no token and is not
				// cancelled, so on this path the slot is held whenever the semaphore is live.
				if (disposed == false)
					SendBytesGuard.Release();
			}
		}



		/// <summary>
		///   This method sends a file to the connected Client Host.
		/// </summary>
		public System.Threading.Tasks.Task SendFile(string connectionId, string fileName) {
			return SendFile(connectionId, fileName, System.Threading.CancellationToken.None);
		}

		/// <summary>
		/// Same guarded pattern with SendFileGuard; the file name goes to the engine as given.
		/// </summary>
		public async System.Threading.Tasks.Task SendFile(string connectionId, string fileName, System.Threading.CancellationToken cancellationToken) {
			RTKCheck();
			bool acquired = false;
			try {
				if (disposed == false)
					await SendFileGuard.WaitAsync(cancellationToken);
					acquired = true;
				obj.StartCancel(cancellationToken);
				System.Threading.Tasks.Task __task = obj.SendFile(connectionId, fileName);
				await __task;
			}
			catch(EngineException e) {
				CheckCancelException(e);
				throw new GardeLiaSslserverException(e); 
			}
			finally {
				obj.StartCancel(System.Threading.CancellationToken.None);
				if (disposed == false)
					if (acquired) SendFileGuard.Release();
			}
		}



		/// <summary>
		///   This method sends a line of text to the client.
		/// </summary>
		public System.Threading.Tasks.Task SendLine(string connectionId, string text) {
			return SendLine(connectionId, text, System.Threading.CancellationToken.None);
		}

		/// <summary>
		/// Same guarded pattern with SendLineGuard. SendLine and SendText have separate guards, so
		/// calls of the two can run at once.
		/// </summary>
		public async System.Threading.Tasks.Task SendLine(string connectionId, string text, System.Threading.CancellationToken cancellationToken) {
			RTKCheck();
			bool acquired = false;
			try {
				if (disposed == false)
					await SendLineGuard.WaitAsync(cancellationToken);
					acquired = true;
				obj.StartCancel(cancellationToken);
				System.Threading.Tasks.Task __task = obj.SendLine((object)(connectionId), text);
				await __task;
			}
			catch(EngineException e) {
				CheckCancelException(e);
				throw new GardeLiaSslserverException(e); 
			}
			finally {
				obj.StartCancel(System.Threading.CancellationToken.None);
				if (disposed == false)
					if (acquired) SendLineGuard.Release();
			}
		}



		/// <summary>
		///   This method sends text to the connected Client.
		/// </summary>
		public System.Threading.Tasks.Task SendText(string connectionId, string text) {
			return SendText(connectionId, text, System.Threading.CancellationToken.None);
		}

		/// <summary>
		/// Same guarded pattern with SendTextGuard; the text string is handed to the engine
		/// unchanged.
		/// </summary>
		public async System.Threading.Tasks.Task SendText(string connectionId, string text, System.Threading.CancellationToken cancellationToken) {
			RTKCheck();
			bool acquired = false;
			try {
				if (disposed == false)
					await SendTextGuard.WaitAsync(cancellationToken);
					acquired = true;
				obj.StartCancel(cancellationToken);
				System.Threading.Tasks.Task __task = obj.SendText(connectionId, text);
				await __task;
			}
			catch(EngineException e) {
				CheckCancelException(e);
				throw new GardeLiaSslserverException(e); 
			}
			finally {
				obj.StartCancel(System.Threading.CancellationToken.None);
				if (disposed == false)
					if (acquired) SendTextGuard.Release();
			}
		}



		/// <summary>
		///   This method sends data to the connected Client from a stream.
		/// </summary>
		public System.Threading.Tasks.Task SetUploadStream(string connectionId, System.IO.Stream stream) {
			return SetUploadStream(connectionId, stream, System.Threading.CancellationToken.None);
		}

		/// <summary>
		/// Same guarded pattern with SetUploadStreamGuard.
		/// </summary>
		public async System.Threading.Tasks.Task SetUploadStream(string connectionId, System.IO.Stream stream, System.Threading.CancellationToken cancellationToken) {
			RTKCheck();
			bool acquired = false;
			try {
				if (disposed == false)
					await SetUploadStreamGuard.WaitAsync(cancellationToken);
					acquired = true;
				obj.StartCancel(cancellationToken);
				// The cast to StreamAdapter sits inside the try, but only EngineException is
				// caught, so a failure from the cast reaches the caller unwrapped.
				System.Threading.Tasks.Task __task = obj.SetUploadStream((object)(connectionId), (StreamAdapter)stream);
				await __task;
			}
			catch(EngineException e) {
				CheckCancelException(e);
				throw new GardeLiaSslserverException(e); 
			}
			finally {
				obj.StartCancel(System.Threading.CancellationToken.None);
				if (disposed == false)
					if (acquired) SetUploadStreamGuard.Release();
			}
		}



		/// <summary>
		///   This method shuts down the server.
		/// </summary>
		public System.Threading.Tasks.Task Shutdown() {
			return Shutdown(System.Threading.CancellationToken.None);
		}

		/// <summary>
		/// Same guarded pattern with ShutdownGuard; it takes no connection id.
		/// </summary>
		public async System.Threading.Tasks.Task Shutdown(System.Threading.CancellationToken cancellationToken) {
			RTKCheck();
			bool acquired = false;
			try {
				if (disposed == false)
					await ShutdownGuard.WaitAsync(cancellationToken);
					acquired = true;
				obj.StartCancel(cancellationToken);
				System.Threading.Tasks.Task __task = obj.Shutdown();
				await __task;
			}
			catch(EngineException e) {
				CheckCancelException(e);
				throw new GardeLiaSslserverException(e); 
			}
			finally {
				obj.StartCancel(System.Threading.CancellationToken.None);
				if (disposed == false)
					if (acquired) ShutdownGuard.Release();
			}
		}



		/// <summary>
		///   This method tells the component to start listening on the port and interface specified in LocalPort and LocalHost.
		/// </summary>
		public System.Threading.Tasks.Task StartListening() {
			return StartListening(System.Threading.CancellationToken.None);
		}

		/// <summary>
		/// Same guarded pattern with StartListeningGuard. StartListening and StopListening have
		/// separate guards, so the two calls can overlap.
		/// </summary>
		public async System.Threading.Tasks.Task StartListening(System.Threading.CancellationToken cancellationToken) {
			RTKCheck();
			bool acquired = false;
			try {
				if (disposed == false)
					await StartListeningGuard.WaitAsync(cancellationToken);
					acquired = true;
				obj.StartCancel(cancellationToken);
				System.Threading.Tasks.Task __task = obj.StartListening();
				await __task;
			}
			catch(EngineException e) {
				CheckCancelException(e);
				throw new GardeLiaSslserverException(e); 
			}
			finally {
				obj.StartCancel(System.Threading.CancellationToken.None);
				if (disposed == false)
					if (acquired) StartListeningGuard.Release();
			}
		}



		public System.Threading.Tasks.Task StopListening() {
			return StopListening(System.Threading.CancellationToken.None);
		}

		/// <summary>
		/// Same guarded pattern with StopListeningGuard.
		/// </summary>
		public async System.Threading.Tasks.Task StopListening(System.Threading.CancellationToken cancellationToken) {
			RTKCheck();
			bool acquired = false;
			try {
				if (disposed == false)
					await StopListeningGuard.WaitAsync(cancellationToken);
					acquired = true;
				obj.StartCancel(cancellationToken);
				System.Threading.Tasks.Task __task = obj.StopListening();
				await __task;
			}
			catch(EngineException e) {
				CheckCancelException(e);
				throw new GardeLiaSslserverException(e); 
			}
			finally {
				obj.StartCancel(System.Threading.CancellationToken.None);
				if (disposed == false)
					if (acquired) StopListeningGuard.Release();
			}
		}


/// <summary>
/// One single-slot semaphore per method name, each starting free (1 of 1). They serialize repeated
/// calls to the same method only, and Dispose disposes all seventeen on its first run.
/// </summary>
private System.Threading.SemaphoreSlim ChangeRecordLengthGuard = new System.Threading.SemaphoreSlim(1, 1);
private System.Threading.SemaphoreSlim ConfigGuard = new System.Threading.SemaphoreSlim(1, 1);
private System.Threading.SemaphoreSlim DisconnectGuard = new System.Threading.SemaphoreSlim(1, 1);
private System.Threading.SemaphoreSlim DoEventsGuard = new System.Threading.SemaphoreSlim(1, 1);
private System.Threading.SemaphoreSlim InterruptGuard = new System.Threading.SemaphoreSlim(1, 1);
private System.Threading.SemaphoreSlim PauseDataGuard = new System.Threading.SemaphoreSlim(1, 1);
private System.Threading.SemaphoreSlim ProcessDataGuard = new System.Threading.SemaphoreSlim(1, 1);
private System.Threading.SemaphoreSlim ResetGuard = new System.Threading.SemaphoreSlim(1, 1);
private System.Threading.SemaphoreSlim SendGuard = new System.Threading.SemaphoreSlim(1, 1);
private System.Threading.SemaphoreSlim SendBytesGuard = new System.Threading.SemaphoreSlim(1, 1);
private System.Threading.SemaphoreSlim SendFileGuard = new System.Threading.SemaphoreSlim(1, 1);
private System.Threading.SemaphoreSlim SendLineGuard = new System.Threading.SemaphoreSlim(1, 1);
private System.Threading.SemaphoreSlim SendTextGuard = new System.Threading.SemaphoreSlim(1, 1);
private System.Threading.SemaphoreSlim SetUploadStreamGuard = new System.Threading.SemaphoreSlim(1, 1);
private System.Threading.SemaphoreSlim ShutdownGuard = new System.Threading.SemaphoreSlim(1, 1);
private System.Threading.SemaphoreSlim StartListeningGuard = new System.Threading.SemaphoreSlim(1, 1);
private System.Threading.SemaphoreSlim StopListeningGuard = new System.Threading.SemaphoreSlim(1, 1);

		#endregion
	}

}
