/*
 * Exposes an HTTP client engine as a designer-visible component. Its properties, events and
 * task-returning methods all forward to one HttpClientConnection held in obj. The constructor
 * seeds that engine with default values and settles licensing. Each async operation then rechecks
 * the runtime key, takes its own one-slot semaphore, hands its cancellation token to the engine,
 * awaits the engine call, and resets the token to None in finally. The engine calls back through
 * the public Fire methods, which build event args and run handlers directly or marshal them
 * through the InvokeThrough context. Engine errors reach callers as GardeLiaHttpException, except
 * cancellations found in the exception chain.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Security.Permissions;
using System.Threading;
using FtpClient;

namespace nsoftware.async.GardeLia {
	/// <summary>
	///   The Http component acts as an HTTP client, supporting all standard HTTP functionality.
	/// </summary>
	[DefaultEvent("OnTransfer")]
	[LicenseProvider(typeof(nsoftware.async.GardeLia.HttpExtraValues))]
	public class Http : System.ComponentModel.Component, IHttpEvents, ISslEvents {
		/// <summary>
		/// Every property, every event's Charset and every async method goes through this engine.
		/// It is assigned before the default-setting calls in the constructor, so an
		/// EngineException thrown by one of those calls still leaves obj in place. Only a failure
		/// inside the HttpClientConnection constructor itself leaves it null, which is why
		/// MyDispose tests it before disposing.
		/// </summary>
		private HttpClientConnection obj; // instantiated in constructor
		/// <summary>
		/// The same instance is passed to the engine at construction and locked by InvokeEvent
		/// around each marshalled event. Replacing it after construction would leave the engine and
		/// InvokeEvent holding different objects.
		/// </summary>
		private object syncObj;
		/// <summary>
		/// Key object passed to both LicenseManager.LockContext and UnlockContext. The two calls
		/// must pass the same object, or UnlockContext rejects the unlock. It is static, so every
		/// instance uses the one key.
		/// </summary>
		private static readonly object licenseManagerLock = new object();
		/// <summary>
		/// Runtime key. It is filled from the constructor argument, from the RuntimeLicense setter,
		/// or lazily by the RuntimeLicense getter. RTKCheck, the LicenseInfo branch of Config and
		/// the UseFIPSCompliantAPI branch all read it.
		/// </summary>
		private string rtk;
		/// <summary>
		/// Set only by the last licensing branch of the constructor. MyDispose disposes it and
		/// nulls it, so a second Dispose call does not dispose the same License twice.
		/// </summary>
		private System.ComponentModel.License licenseObject;

		/// <summary>
		/// Private backing delegates for the public events. The public add and remove accessors
		/// write here, and each Fire method tests its field for null so no event args are built
		/// when nothing is subscribed.
		/// </summary>
		private event EventHandler<HttpConnectedEventArgs> _OnConnected;
		private event EventHandler<HttpConnectionStatusEventArgs> _OnConnectionStatus;
		private event EventHandler<HttpDisconnectedEventArgs> _OnDisconnected;
		private event EventHandler<HttpEndTransferEventArgs> _OnEndTransfer;
		private event EventHandler<HttpErrorEventArgs> _OnError;
		private event EventHandler<HttpHeaderEventArgs> _OnHeader;
		private event EventHandler<HttpLogEventArgs> _OnLog;
		private event EventHandler<HttpRedirectEventArgs> _OnRedirect;
		private event EventHandler<HttpSetCookieEventArgs> _OnSetCookie;
		private event EventHandler<HttpSSLServerAuthenticationEventArgs> _OnSSLServerAuthentication;
		private event EventHandler<HttpSSLStatusEventArgs> _OnSSLStatus;
		private event EventHandler<HttpStartTransferEventArgs> _OnStartTransfer;
		private event EventHandler<HttpStatusEventArgs> _OnStatus;
		private event EventHandler<HttpTransferEventArgs> _OnTransfer;
		/// <summary>
		/// Null means handlers run on whatever thread calls the Fire method. When set, it is shared
		/// by all fourteen events through the Fire methods' check.
		/// </summary>
		private System.Threading.SynchronizationContext invoker = null;
		static object httpCtx = null;
		/// <summary>
		/// Set once by Dispose. The async methods read it to skip WaitAsync and Release on their
		/// guards after disposal. A disposed SemaphoreSlim throws ObjectDisposedException, so those
		/// calls must be skipped.
		/// </summary>
		bool disposed = false;
		/// <summary>
		/// Latch for the runtime key check. Once true, RTKCheck does nothing, so the check costs
		/// one call per instance after it first succeeds.
		/// </summary>
		bool rtk_pass = false;

		/// <summary>
		/// Returns httpCtx when it is non-null; otherwise it returns the result of
		/// GetHttpContextBase. Any exception from either becomes null. A null result makes the
		/// constructor skip the runtime-context branch and fall through to plain
		/// LicenseManager.Validate.
		/// </summary>
		private static object GetHttpContext() {
			try { 
				return httpCtx ?? GetHttpContextBase();
			} catch { return null; }
		}

		private static object GetHttpContextBase() {
			return null;
		}

		/// <summary>
		/// Walks the InnerException chain and rethrows the first TaskCanceledException it finds.
		/// Callers then see a plain cancellation instead of an GardeLiaHttpException wrapper. If
		/// none is found, it returns and the caller wraps the original exception.
		/// </summary>
		private void CheckCancelException(Exception e) {
			while (e != null)
			{
				if (e is System.Threading.Tasks.TaskCanceledException)
					throw e;
				e = e.InnerException;
			};
		}

		#region SemaphoreSlim
		/// <summary>
		/// One SemaphoreSlim(1, 1) per public async operation. A second call of the same operation
		/// waits until the first releases. Different operations have separate guards and can run at
		/// the same time; for example, Interrupt takes InterruptGuard, not GetGuard, so it can be
		/// awaited while a Get is still pending. Overlapping operations each call obj.c with their
		/// own token and then with None, in whatever order they interleave. All sixteen guards are
		/// disposed together in Dispose.
		/// </summary>
		private SemaphoreSlim AddCookieGuard = new SemaphoreSlim(1, 1);
		private SemaphoreSlim CalcAuthorizationGuard = new SemaphoreSlim(1, 1);
		private SemaphoreSlim ConfigGuard = new SemaphoreSlim(1, 1);
		private SemaphoreSlim ConnectGuard = new SemaphoreSlim(1, 1);
		private SemaphoreSlim DeleteGuard = new SemaphoreSlim(1, 1);
		private SemaphoreSlim DisconnectGuard = new SemaphoreSlim(1, 1);
		private SemaphoreSlim DoEventsGuard = new SemaphoreSlim(1, 1);
		private SemaphoreSlim GetGuard = new SemaphoreSlim(1, 1);
		private SemaphoreSlim HeadGuard = new SemaphoreSlim(1, 1);
		private SemaphoreSlim InterruptGuard = new SemaphoreSlim(1, 1);
		private SemaphoreSlim PostGuard = new SemaphoreSlim(1, 1);
		private SemaphoreSlim PutGuard = new SemaphoreSlim(1, 1);
		private SemaphoreSlim ResetGuard = new SemaphoreSlim(1, 1);
		private SemaphoreSlim ResetHeadersGuard = new SemaphoreSlim(1, 1);
		private SemaphoreSlim SetDownloadStreamGuard = new SemaphoreSlim(1, 1);
		private SemaphoreSlim SetUploadStreamGuard = new SemaphoreSlim(1, 1);
		#endregion

		/// <summary>
		/// Http constructor.
		/// </summary>
		public Http() : this(null, null) {
		}

		/// <summary>
		/// Http constructor.
		/// </summary>
		/// <param name="rtk">runtime license key.</param>
		public Http(string rtk) : this(null, rtk) {
		}

		/// <summary>
		/// Http constructor.
		/// </summary>
		/// <param name="container">container class.</param>
		public Http(System.ComponentModel.IContainer  container) : this (container, null) {
		}

		/// <summary>
		/// Http constructor.
		/// </summary>
		/// <param name="container">container class.</param>
		/// <param name="rtk">runtime license key.</param>
		public Http(System.ComponentModel.IContainer container, string rtk) {
			// Adding first sites the component in the container, so the container disposes it
			// along with its other components. This happens even if engine setup below fails.
			if (container != null) container.Add(this);

			// The setter calls after the engine's creation are the same ones that the Accept,
			// AllowHTTPCompression, Authorization, AuthScheme, FollowRedirects, LocalFile,
			// Password, Range, SSLProvider, Timeout, TransferredDataLimit, URL and User setters
			// make. They seed "" for the strings, true for compression, 60 for Timeout, and 0 for
			// TransferredDataLimit and the three enum properties. The string, bool and Timeout
			// values match the DefaultValue attributes, so a changed default must be changed in
			// both places. An EngineException here is swallowed, and construction goes on to
			// licensing with whatever values were already applied.
			try {
				syncObj = new Object();
				obj = new HttpClientConnection(this, syncObj);
				obj.n("GardeLia");
				((ILicenseGate)obj).T("8648");
				obj.tD("");
				obj.KZ(true);
				obj.tH("");
				obj.ts(0);
				obj.tO(0);
				obj.Jy("");
				obj.bW("");
				obj.j("");
				obj.js(0);
				obj.U(60);
				obj.tB(0);
				obj.KO("");
				obj.bv("");
			}
			catch(EngineException) { }
			
			// Licensing takes the first branch that applies. When ILicenseGate.T() returns true,
			// rtk_pass latches and no later check runs, here or in RTKCheck. With no key and no
			// HTTP context, LicenseManager.Validate runs under the current context. That call
			// throws LicenseException when no valid license is found, which fails construction. On
			// success, the returned License is kept in licenseObject for disposal.
			if (ILicenseGate.T()) rtk_pass = true;
			else if (rtk != null) {
				// The key is stored before RTKCheck runs, because the check reads the field. If
				// the check throws, the exception leaves the constructor and rtk_pass stays false.
				this.rtk = rtk;
				RTKCheck();
			}
			else if (GetHttpContext() != null && System.ComponentModel.LicenseManager.CurrentContext.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime) {
				// CurrentContext is process-wide. The previous context is captured, a
				// RuntimeLicenseContext2 is installed, and LockContext keeps other code from
				// replacing it while Validate runs. A validation failure is swallowed here, and
				// this branch never sets licenseObject.
				lock (typeof(System.ComponentModel.LicenseManager)) {
					LicenseContext currentContext = System.ComponentModel.LicenseManager.CurrentContext;
					try {
						System.ComponentModel.LicenseManager.CurrentContext = new RuntimeLicenseContext2();
						System.ComponentModel.LicenseManager.LockContext(licenseManagerLock);
	 					System.ComponentModel.LicenseManager.Validate(typeof(Http), this);
					}
					catch (Exception) {}
					finally {
						// Unlocking has to come before the restore, because assigning
						// CurrentContext while it is locked throws InvalidOperationException. With
						// this order, the finally puts back the caller's context even when
						// Validate threw.
						System.ComponentModel.LicenseManager.UnlockContext(licenseManagerLock);
						System.ComponentModel.LicenseManager.CurrentContext = currentContext;
					}
				}
			}
			else this.licenseObject = System.ComponentModel.LicenseManager.Validate(typeof(Http), this);
		}

		/// <summary>
		/// Information about the component.
		/// </summary>
		[ParenthesizePropertyName(true)]
		[DefaultValue("GardeLia 2022 - www.nsoftware.example")]
		[Description("Information about the component. Click to visit the product web page.")]
		[Editor("nsoftware.async.GardeLia.AboutHttpTypeEditor, nsoftware.GardeLia.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		public string About { 
			// Fixed text. The setter discards any assignment, so designers can write the property
			// without changing it.
			get { return "GardeLia 2022 [Build 8648]"; }
			set {}
		}

		/// <summary>
		/// Runtime license key (derived automatically from the development license).
		/// </summary>
		[DefaultValue("")]
		[Description("Runtime license key (derived automatically from the development license).")]
		[Category("HTTP")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(false)]
		public string RuntimeLicense  {
			// A cached non-empty key is returned at once. Otherwise the key is derived through
			// LicenseHelper.t and cached in rtk, and a failure there is swallowed. Either way the
			// getter returns "" rather than null. A later read after a failed derivation tries
			// again, because rtk is still null or empty.
			get {
				if (rtk != null && rtk.Length > 0) return rtk;
				try {
					int ic = 0;
					rtk = LicenseHelper.t(18, typeof(Http), ref ic);
				}
				catch (Exception) { }
				return (rtk == null ? "" : rtk);
			}
			// Null and "" are ignored, so they never clear an existing key. The value "-" is first
			// stored and then replaced by null, which clears it. For example, setting "-" leaves
			// rtk null, and the next getter read attempts derivation again.
			set {
				if (value != null && value.Length > 0) rtk = value;
				if (value == "-") rtk = null;
			}
		}

		/// <summary>
		/// Every async method calls this before awaiting its guard. A failing check therefore
		/// throws without holding a semaphore slot. rtk_pass is set only after LicenseHelper.j
		/// returns, so a check that throws is repeated on the next call.
		/// </summary>
		private void RTKCheck() {
			if (!rtk_pass) {
				LicenseHelper.j(18, typeof(Http), rtk);
				rtk_pass = true;
			}
		}

		/// <summary>
		/// Runs on every Dispose call, not just the first. Nulling licenseObject makes that part
		/// run once, while obj.Dispose is called each time Dispose is called.
		/// </summary>
		private void MyDispose() {
			if (licenseObject != null) {
				licenseObject.Dispose();
				licenseObject = null;
			}
			if (obj != null) obj.Dispose();
		}

		/// <summary>
		/// The disposed flag limits guard disposal to the first call. base.Dispose sits in finally
		/// so Component still removes itself from its container's site and raises its Disposed
		/// event, even if an inner Dispose throws.
		/// </summary>
		protected override void Dispose(bool disposing) {
			try {
				MyDispose();
				if(!this.disposed) {
					disposed=true;
					AddCookieGuard.Dispose();
					CalcAuthorizationGuard.Dispose();
					ConfigGuard.Dispose();
					ConnectGuard.Dispose();
					DeleteGuard.Dispose();
					DisconnectGuard.Dispose();
					DoEventsGuard.Dispose();
					GetGuard.Dispose();
					HeadGuard.Dispose();
					InterruptGuard.Dispose();
					PostGuard.Dispose();
					PutGuard.Dispose();
					ResetGuard.Dispose();
					ResetHeadersGuard.Dispose();
					SetDownloadStreamGuard.Dispose();
					SetUploadStreamGuard.Dispose();
				}
			} finally {
				base.Dispose(disposing);
			}
		}

		/// <summary>
		/// This event is fired immediately after a connection completes (or fails).
		/// </summary>
		[Description("This event is fired immediately after a connection completes (or fails).")]
		public event EventHandler<HttpConnectedEventArgs> OnConnected {
			// The accessors only combine into and remove from the private field. The Fire methods
			// read that field directly, which is the same arrangement for every event below.
			add { _OnConnected += value; }
			remove { _OnConnected -= value; }
		}

		/// <summary>
		/// @nodoc Http.FireConnected
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireConnected(int statusCode, string description) {
			// The pattern shared by all Fire methods is as follows. They return early with no
			// subscribers, fill args including Charset from obj.p(), then either marshal or
			// invoke. Marshalling happens only when invoker is set and is not the current context.
			// If already on that context, posting and then waiting would block the very thread
			// that must run the posted delegate.
			if (_OnConnected == null) return;
			HttpConnectedEventArgs e = new HttpConnectedEventArgs();
			e.Charset = this.obj.p();
			e._StatusCode = statusCode;
			e._Description = description;
			try {
				if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
					InvokeEvent(_OnConnected, e);
				} else
					_OnConnected(this, e);
			} catch (Exception ex) {
				// A handler exception becomes an EngineException with code -1 and a message naming
				// the event. ReportEventError raises OnError with it first, then the exception is
				// passed to obj.s. The original exception is kept as the inner exception.
				EngineException exc = new EngineException(ex, -1, "An unhandled error occurred in the Connected event handler: " + ex.Message);
				ReportEventError(exc);
				this.obj.s(exc);
			}
		}

		/// <summary>
		/// This event is fired to indicate changes in the connection state.
		/// </summary>
		[Description("This event is fired to indicate changes in the connection state.")]
		public event EventHandler<HttpConnectionStatusEventArgs> OnConnectionStatus {
			add { _OnConnectionStatus += value; }
			remove { _OnConnectionStatus -= value; }
		}

		/// <summary>
		/// @nodoc Http.FireConnectionStatus
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireConnectionStatus(string connectionEvent, int statusCode, string description) {
			// Same marshal-or-invoke logic as FireConnected. connectionEvent is copied into the
			// args unchanged, along with the status code and description.
			if (_OnConnectionStatus == null) return;
			HttpConnectionStatusEventArgs e = new HttpConnectionStatusEventArgs();
			e.Charset = this.obj.p();
			e._ConnectionEvent = connectionEvent;
			e._StatusCode = statusCode;
			e._Description = description;
			try {
				if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
					InvokeEvent(_OnConnectionStatus, e);
				} else
					_OnConnectionStatus(this, e);
			} catch (Exception ex) {
				// Handled like FireConnected: wrapped with code -1, reported through OnError, then
				// passed to obj.s.
				EngineException exc = new EngineException(ex, -1, "An unhandled error occurred in the ConnectionStatus event handler: " + ex.Message);
				ReportEventError(exc);
				this.obj.s(exc);
			}
		}

		/// <summary>
		/// This event is fired when a connection is closed.
		/// </summary>
		[Description("This event is fired when a connection is closed.")]
		public event EventHandler<HttpDisconnectedEventArgs> OnDisconnected {
			add { _OnDisconnected += value; }
			remove { _OnDisconnected -= value; }
		}

		/// <summary>
		/// @nodoc Http.FireDisconnected
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireDisconnected(int statusCode, string description) {
			// Same pattern as FireConnected, with the disconnect status code and description.
			if (_OnDisconnected == null) return;
			HttpDisconnectedEventArgs e = new HttpDisconnectedEventArgs();
			e.Charset = this.obj.p();
			e._StatusCode = statusCode;
			e._Description = description;
			try {
				if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
					InvokeEvent(_OnDisconnected, e);
				} else
					_OnDisconnected(this, e);
			} catch (Exception ex) {
				EngineException exc = new EngineException(ex, -1, "An unhandled error occurred in the Disconnected event handler: " + ex.Message);
				ReportEventError(exc);
				this.obj.s(exc);
			}
		}

		/// <summary>
		/// This event is fired when a document finishes transferring.
		/// </summary>
		[Description("This event is fired when a document finishes transferring.")]
		public event EventHandler<HttpEndTransferEventArgs> OnEndTransfer {
			add { _OnEndTransfer += value; }
			remove { _OnEndTransfer -= value; }
		}

		/// <summary>
		/// @nodoc Http.FireEndTransfer
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireEndTransfer(int direction) {
			// direction is stored as the raw int the engine supplied; no mapping happens here.
			// FireStartTransfer and FireTransfer receive the same kind of value.
			if (_OnEndTransfer == null) return;
			HttpEndTransferEventArgs e = new HttpEndTransferEventArgs();
			e.Charset = this.obj.p();
			e._Direction = direction;
			try {
				if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
					InvokeEvent(_OnEndTransfer, e);
				} else
					_OnEndTransfer(this, e);
			} catch (Exception ex) {
				EngineException exc = new EngineException(ex, -1, "An unhandled error occurred in the EndTransfer event handler: " + ex.Message);
				ReportEventError(exc);
				this.obj.s(exc);
			}
		}

		/// <summary>
		/// Information about errors during data delivery.
		/// </summary>
		[Description("Information about errors during data delivery.")]
		public event EventHandler<HttpErrorEventArgs> OnError {
			add { _OnError += value; }
			remove { _OnError -= value; }
		}

		/// <summary>
		/// @nodoc Http.FireError
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description) {
			// Unlike the other Fire methods, a failing OnError handler is not passed to
			// ReportEventError. That call would invoke the same OnError handlers that just threw.
			// The wrapped exception goes only to obj.s.
			if (_OnError == null) return;
			HttpErrorEventArgs e = new HttpErrorEventArgs();
			e.Charset = this.obj.p();
			e._ErrorCode = errorCode;
			e._Description = description;
			try {
				if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
					InvokeEvent(_OnError, e);
				} else
					_OnError(this, e);
			} catch (Exception ex) {
				EngineException exc = new EngineException(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
				this.obj.s(exc);
			}
		}

		/// <summary>
		/// This event is fired every time a header line comes in.
		/// </summary>
		[Description("This event is fired every time a header line comes in.")]
		public event EventHandler<HttpHeaderEventArgs> OnHeader {
			add { _OnHeader += value; }
			remove { _OnHeader -= value; }
		}

		/// <summary>
		/// @nodoc Http.FireHeader
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireHeader(string field, string value) {
			// Raised once per header line that the engine reports. field and value go into the
			// args as received.
			if (_OnHeader == null) return;
			HttpHeaderEventArgs e = new HttpHeaderEventArgs();
			e.Charset = this.obj.p();
			e._Field = field;
			e._Value = value;
			try {
				if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
					InvokeEvent(_OnHeader, e);
				} else
					_OnHeader(this, e);
			} catch (Exception ex) {
				EngineException exc = new EngineException(ex, -1, "An unhandled error occurred in the Header event handler: " + ex.Message);
				ReportEventError(exc);
				this.obj.s(exc);
			}
		}

		/// <summary>
		/// This event fires once for each log message.
		/// </summary>
		[Description("This event fires once for each log message.")]
		public event EventHandler<HttpLogEventArgs> OnLog {
			add { _OnLog += value; }
			remove { _OnLog -= value; }
		}

		/// <summary>
		/// @nodoc Http.FireLog
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireLog(int logLevel, string message, string logType) {
			// Raised per log message. logLevel, message and logType are copied straight into the
			// args.
			if (_OnLog == null) return;
			HttpLogEventArgs e = new HttpLogEventArgs();
			e.Charset = this.obj.p();
			e._LogLevel = logLevel;
			e._Message = message;
			e._LogType = logType;
			try {
				if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
					InvokeEvent(_OnLog, e);
				} else
					_OnLog(this, e);
			} catch (Exception ex) {
				EngineException exc = new EngineException(ex, -1, "An unhandled error occurred in the Log event handler: " + ex.Message);
				ReportEventError(exc);
				this.obj.s(exc);
			}
		}

		/// <summary>
		/// This event is fired when a redirection is received from the server.
		/// </summary>
		[Description("This event is fired when a redirection is received from the server.")]
		public event EventHandler<HttpRedirectEventArgs> OnRedirect {
			add { _OnRedirect += value; }
			remove { _OnRedirect -= value; }
		}

		/// <summary>
		/// @nodoc Http.FireRedirect
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireRedirect(string location, bool[] accept) {
			// accept is an in/out parameter, and only its first element is used. The current
			// decision goes into the args, a handler may change it, and the result is written back
			// afterwards. With no subscribers the early return leaves accept[0] exactly as the
			// engine passed it.
			if (_OnRedirect == null) return;
			HttpRedirectEventArgs e = new HttpRedirectEventArgs();
			e.Charset = this.obj.p();
			e._Location = location;
			e._Accept = accept[0];
			try {
				if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
					InvokeEvent(_OnRedirect, e);
				} else
					_OnRedirect(this, e);
			} catch (Exception ex) {
				EngineException exc = new EngineException(ex, -1, "An unhandled error occurred in the Redirect event handler: " + ex.Message);
				ReportEventError(exc);
				this.obj.s(exc);
			}
			// Runs after the try/catch, so a change a handler made before throwing still reaches
			// the engine.
			accept[0] = e._Accept;
		}

		/// <summary>
		/// This event is fired for every cookie set by the server.
		/// </summary>
		[Description("This event is fired for every cookie set by the server.")]
		public event EventHandler<HttpSetCookieEventArgs> OnSetCookie {
			add { _OnSetCookie += value; }
			remove { _OnSetCookie -= value; }
		}

		/// <summary>
		/// @nodoc Http.FireSetCookie
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSetCookie(string name, string value, string expires, string domain, string path, bool secure) {
			// One call per cookie. The six cookie fields are copied into the args unchanged, and
			// secure arrives as a plain bool.
			if (_OnSetCookie == null) return;
			HttpSetCookieEventArgs e = new HttpSetCookieEventArgs();
			e.Charset = this.obj.p();
			e._Name = name;
			e._Value = value;
			e._Expires = expires;
			e._Domain = domain;
			e._Path = path;
			e._Secure = secure;
			try {
				if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
					InvokeEvent(_OnSetCookie, e);
				} else
					_OnSetCookie(this, e);
			} catch (Exception ex) {
				EngineException exc = new EngineException(ex, -1, "An unhandled error occurred in the SetCookie event handler: " + ex.Message);
				ReportEventError(exc);
				this.obj.s(exc);
			}
		}

		/// <summary>
		/// Fired after the server presents its certificate to the client.
		/// </summary>
		[Description("Fired after the server presents its certificate to the client.")]
		public event EventHandler<HttpSSLServerAuthenticationEventArgs> OnSSLServerAuthentication {
			add { _OnSSLServerAuthentication += value; }
			remove { _OnSSLServerAuthentication -= value; }
		}

		/// <summary>
		/// @nodoc Http.FireSSLServerAuthentication
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
			// Uses the same in/out accept array as FireRedirect. The certEncoded array goes into
			// the args as the same array, not a copy.
			if (_OnSSLServerAuthentication == null) return;
			HttpSSLServerAuthenticationEventArgs e = new HttpSSLServerAuthenticationEventArgs();
			e.Charset = this.obj.p();
			e._CertEncodedB = certEncoded;
			e._CertSubject = certSubject;
			e._CertIssuer = certIssuer;
			e._Status = status;
			e._Accept = accept[0];
			try {
				if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
					InvokeEvent(_OnSSLServerAuthentication, e);
				} else
					_OnSSLServerAuthentication(this, e);
			} catch (Exception ex) {
				EngineException exc = new EngineException(ex, -1, "An unhandled error occurred in the SSLServerAuthentication event handler: " + ex.Message);
				ReportEventError(exc);
				this.obj.s(exc);
			}
			// Written back even when a handler threw, so the decision seen by the engine is
			// whatever the args held at that point.
			accept[0] = e._Accept;
		}

		/// <summary>
		/// Shows the progress of the secure connection.
		/// </summary>
		[Description("Shows the progress of the secure connection.")]
		public event EventHandler<HttpSSLStatusEventArgs> OnSSLStatus {
			add { _OnSSLStatus += value; }
			remove { _OnSSLStatus -= value; }
		}

		/// <summary>
		/// @nodoc Http.FireSSLStatus
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSLStatus(string message) {
			// Carries only a text message about secure connection progress, plus Charset.
			if (_OnSSLStatus == null) return;
			HttpSSLStatusEventArgs e = new HttpSSLStatusEventArgs();
			e.Charset = this.obj.p();
			e._Message = message;
			try {
				if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
					InvokeEvent(_OnSSLStatus, e);
				} else
					_OnSSLStatus(this, e);
			} catch (Exception ex) {
				EngineException exc = new EngineException(ex, -1, "An unhandled error occurred in the SSLStatus event handler: " + ex.Message);
				ReportEventError(exc);
				this.obj.s(exc);
			}
		}

		/// <summary>
		/// This event is fired when a document starts transferring (after the headers).
		/// </summary>
		[Description("This event is fired when a document starts transferring (after the headers).")]
		public event EventHandler<HttpStartTransferEventArgs> OnStartTransfer {
			add { _OnStartTransfer += value; }
			remove { _OnStartTransfer -= value; }
		}

		/// <summary>
		/// @nodoc Http.FireStartTransfer
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireStartTransfer(int direction) {
			// Raised before body data moves; pairs with FireEndTransfer for the same direction
			// value.
			if (_OnStartTransfer == null) return;
			HttpStartTransferEventArgs e = new HttpStartTransferEventArgs();
			e.Charset = this.obj.p();
			e._Direction = direction;
			try {
				if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
					InvokeEvent(_OnStartTransfer, e);
				} else
					_OnStartTransfer(this, e);
			} catch (Exception ex) {
				EngineException exc = new EngineException(ex, -1, "An unhandled error occurred in the StartTransfer event handler: " + ex.Message);
				ReportEventError(exc);
				this.obj.s(exc);
			}
		}

		/// <summary>
		/// This event is fired when the HTTP status line is received from the server.
		/// </summary>
		[Description("This event is fired when the HTTP status line is received from the server.")]
		public event EventHandler<HttpStatusEventArgs> OnStatus {
			add { _OnStatus += value; }
			remove { _OnStatus -= value; }
		}

		/// <summary>
		/// @nodoc Http.FireStatus
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireStatus(string HTTPVersion, int statusCode, string description) {
			// The status line parts arrive already split into version, code and description.
			if (_OnStatus == null) return;
			HttpStatusEventArgs e = new HttpStatusEventArgs();
			e.Charset = this.obj.p();
			e._HTTPVersion = HTTPVersion;
			e._StatusCode = statusCode;
			e._Description = description;
			try {
				if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
					InvokeEvent(_OnStatus, e);
				} else
					_OnStatus(this, e);
			} catch (Exception ex) {
				EngineException exc = new EngineException(ex, -1, "An unhandled error occurred in the Status event handler: " + ex.Message);
				ReportEventError(exc);
				this.obj.s(exc);
			}
		}

		/// <summary>
		/// This event is fired while a document transfers (delivers document).
		/// </summary>
		[Description("This event is fired while a document transfers (delivers document).")]
		public event EventHandler<HttpTransferEventArgs> OnTransfer {
			add { _OnTransfer += value; }
			remove { _OnTransfer -= value; }
		}

		/// <summary>
		/// @nodoc Http.FireTransfer
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text) {
			// bytesTransferred is a long, so large transfers do not overflow it. percentDone is
			// passed through unchanged. The text array is placed into the args without copying.
			if (_OnTransfer == null) return;
			HttpTransferEventArgs e = new HttpTransferEventArgs();
			e.Charset = this.obj.p();
			e._Direction = direction;
			e._BytesTransferred = bytesTransferred;
			e._PercentDone = percentDone;
			e._TextB = text;
			try {
				if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
					InvokeEvent(_OnTransfer, e);
				} else
					_OnTransfer(this, e);
			} catch (Exception ex) {
				EngineException exc = new EngineException(ex, -1, "An unhandled error occurred in the Transfer event handler: " + ex.Message);
				ReportEventError(exc);
				this.obj.s(exc);
			}
		}

		/// <summary>
		/// Invokes OnError directly on the current thread, not through invoker, and leaves Charset
		/// unset. With no OnError subscribers it does nothing. An exception thrown by an OnError
		/// handler here leaves the calling Fire method's catch block, so the obj.s call after it
		/// does not run.
		/// </summary>
		private void ReportEventError(EngineException ce) {
			if (_OnError != null) {
				HttpErrorEventArgs e = new HttpErrorEventArgs();
				e._ErrorCode = ce.P();
				e._Description = ce.X();
				_OnError(this, e);
			}
		}

		/// <summary>
		/// If set to a valid Control, all event calls are synchronized through it.
		/// </summary>
		[DefaultValue(null)]
		[Description("If set to a valid Control, all event calls are synchronized through it.")]
		[Browsable(true)]
		public System.Threading.SynchronizationContext InvokeThrough {
			// One context serves all events. Setting null makes later Fire calls run handlers
			// inline. A change takes effect on the next Fire call.
			get { return invoker; }
			set { invoker = value; }
		}

		/// <summary>
		/// Posts the handler call to invoker and blocks the calling thread until it has run.
		/// DynamicInvoke wraps handler exceptions in TargetInvocationException, so InnerException
		/// recovers the handler's own exception. Because the handler gets the same args object,
		/// values it sets, such as Accept in the redirect and certificate events, are visible to
		/// the Fire method once the wait ends.
		/// </summary>
		private void InvokeEvent(Delegate onEventDelegate, object onEventArgs) {
			lock(syncObj) {
				bool finished = false;
				System.Exception handlerError = null;
				invoker.Post(delegate(object obj) {
					try {
						onEventDelegate.DynamicInvoke(this, onEventArgs);
					} catch (System.Exception ex) { handlerError = ex.InnerException ?? ex; } finally {
						// Set in finally so a throwing handler still ends the wait. The exception
						// itself is kept and rethrown here.
						finished = true;
					}
				}, null);
				// The context must process posted callbacks. Until the posted delegate's finally
				// sets finished, the loop keeps calling ThreadWaiter.a with syncObj and 10.
				while (!finished)
				{
	 				ThreadWaiter.a(syncObj, 10);
				}
				// Rethrown on the calling thread, so it lands in the Fire method's catch and is
				// reported exactly like an exception from an inline handler.
				if (handlerError != null) throw handlerError;
			}
		}

		/// <summary>
		/// Gets or sets an object that can be used to synchronize access to this component.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		[Browsable(false)]
		public object SyncRoot {
			// Unlike the other properties, neither accessor catches EngineException, so engine
			// errors pass through unwrapped.
			set {
				obj.m(value);
			}
			get {
				return obj.X();
			}
		}
		/// <summary>
		/// This property includes a list of acceptable MIME types for the request.
		/// </summary>
		[Browsable(true)]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("This property includes a list of acceptable MIME types for the request.")]
		[Category("HTTP")]
		public string Accept 
		{
			// All simple properties follow this shape. Each accessor forwards one call to the
			// engine, and only EngineException is translated into GardeLiaHttpException; other
			// exceptions pass unchanged.
			get {
				try {
					return this.obj.Hd();
				} catch (EngineException e) {
					throw new GardeLiaHttpException(e);
				}
			}
			set {
				try {
					this.obj.tD(value);
				} catch (EngineException e) {
					throw new GardeLiaHttpException(e);
				}
			}
		}

		/// <summary>
		/// This property enables HTTP compression for receiving data.
		/// </summary>
		[Browsable(true)]
		[DefaultValue(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("This property enables HTTP compression for receiving data.")]
		[Category("HTTP")]
		public bool AllowHTTPCompression 
		{
			// The constructor also passes true to this setter's engine call, which matches the
			// DefaultValue(true) attribute.
			get {
				try {
					return this.obj.Hj();
				} catch (EngineException e) {
					throw new GardeLiaHttpException(e);
				}
			}
			set {
				try {
					this.obj.KZ(value);
				} catch (EngineException e) {
					throw new GardeLiaHttpException(e);
				}
			}
		}

		/// <summary>
		/// This property includes a file to append to PostData if the POST or PUT methods are used.
		/// </summary>
		[Browsable(false)]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("This property includes a file to append to PostData if the POST or PUT methods are used.")]
		[Category("HTTP")]
		public string AttachedFile 
		{
			get {
				try {
					// The getter reaches the engine through a FileAttachable cast, while the
					// setter calls obj.N directly.
					return ((FileAttachable) this.obj).T();
				} catch (EngineException e) {
					throw new GardeLiaHttpException(e);
				}
			}
			set {
				try {
					this.obj.N(value);
				} catch (EngineException e) {
					throw new GardeLiaHttpException(e);
				}
			}
		}

		/// <summary>
		/// This property includes the Authorization string to be sent to the server.
		/// </summary>
		[Browsable(true)]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("This property includes the Authorization string to be sent to the server.")]
		[Category("HTTP")]
		public string Authorization 
		{
			get {
				try {
					return this.obj.HK();
				} catch (EngineException e) {
					throw new GardeLiaHttpException(e);
				}
			}
			set {
				try {
					this.obj.tH(value);
				} catch (EngineException e) {
					throw new GardeLiaHttpException(e);
				}
			}
		}

		/// <summary>
		/// The authentication scheme to use when server authentication is required.
		/// </summary>
		[Browsable(true)]
		[DefaultValue(HttpAuthSchemes.authBasic)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("The authentication scheme to use when server authentication is required.")]
		[Category("HTTP")]
		public HttpAuthSchemes AuthScheme 
		{
			// The enum is cast to and from int without range checks, so an int with no matching
			// member still converts without error. The constructor seeds 0 through the same engine
			// setter.
			get {
				try {
					return (HttpAuthSchemes)(this.obj.HW());
				} catch (EngineException e) {
					throw new GardeLiaHttpException(e);
				}
			}
			set {
				try {
					this.obj.ts((int)value);
				} catch (EngineException e) {
					throw new GardeLiaHttpException(e);
				}
			}
		}

		/// <summary>
		/// This shows whether the component is connected.
		/// </summary>
		[Browsable(false)]
		[DefaultValue(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("This shows whether the component is connected.")]
		[Category("HTTP")]
		public bool Connected 
		{
			get {
				try {
					// Read-only. There is no setter, so connection state changes only through
					// Connect, Disconnect and the request methods.
					return this.obj.ax();
				} catch (EngineException e) {
					throw new GardeLiaHttpException(e);
				}
			}
		}

		/// <summary>
		/// This property includes the content type for posts and puts.
		/// </summary>
		[Browsable(false)]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("This property includes the content type for posts and puts.")]
		[Category("HTTP")]
		public string ContentType 
		{
			get {
				try {
					return this.obj.Hl();
				} catch (EngineException e) {
					throw new GardeLiaHttpException(e);
				}
			}
			set {
				try {
					this.obj.KE(value);
				} catch (EngineException e) {
					throw new GardeLiaHttpException(e);
				}
			}
		}

		/// <summary>
		/// This property includes a collection of cookies.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Description("This property includes a collection of cookies.")]
		[Category("HTTP")]
		public HTTPCookieList Cookies 
		{
			get {
				try {
					// Each read builds a new HTTPCookieList around obj.iy(). Two reads give two
					// wrapper objects, so compare contents rather than references.
					return new HTTPCookieList(obj.iy(), false);
				} catch (EngineException e) {
					throw new GardeLiaHttpException(e);
				}
			}
		}

		/// <summary>
		/// A set of properties related to firewall access.
		/// </summary>
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Description("A set of properties related to firewall access.")]
		[Category("HTTP")]
		public Firewall Firewall 
		{
			get {
				try {
					// A null engine value stays null; otherwise each read wraps it in a new
					// Firewall. The setter passes the unwrapped value or null, so assigning null
					// clears the setting.
					FirewallSettings2 retVal = this.obj.mA();
					return (retVal == null) ? null : new Firewall(retVal);
				} catch (EngineException e) {
					throw new GardeLiaHttpException(e);
				}
			}
			set {
				try {
					this.obj.jK(value == null ? null : value.Unwrap());
				} catch (EngineException e) {
					throw new GardeLiaHttpException(e);
				}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeFirewall() {
			// The designer finds ShouldSerialize methods by name and persists Firewall only when
			// this returns true. It goes through the getter, so it builds a wrapper and can throw
			// GardeLiaHttpException.
			return this.Firewall != null;
		}

		/// <summary>
		/// This property determines what happens when the server issues a redirect.
		/// </summary>
		[Browsable(true)]
		[DefaultValue(HttpFollowRedirects.frNever)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("This property determines what happens when the server issues a redirect.")]
		[Category("HTTP")]
		public HttpFollowRedirects FollowRedirects 
		{
			get {
				try {
					// Stored as an int on the engine. The constructor seeds 0, and the cast
					// accepts any int.
					return (HttpFollowRedirects)(this.obj.ix());
				} catch (EngineException e) {
					throw new GardeLiaHttpException(e);
				}
			}
			set {
				try {
					this.obj.tO((int)value);
				} catch (EngineException e) {
					throw new GardeLiaHttpException(e);
				}
			}
		}

		/// <summary>
		/// This property includes the email address of the HTTP agent (optional).
		/// </summary>
		[Browsable(false)]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("This property includes the email address of the HTTP agent (optional).")]
		[Category("HTTP")]
		public string From 
		{
			get {
				try {
					// Plain string pass-through with the usual EngineException translation.
					return this.obj.Hs();
				} catch (EngineException e) {
					throw new GardeLiaHttpException(e);
				}
			}
			set {
				try {
					this.obj.tY(value);
				} catch (EngineException e) {
					throw new GardeLiaHttpException(e);
				}
			}
		}

		/// <summary>
		/// This property includes the HTTP method used for the request.
		/// </summary>
		[Browsable(false)]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("This property includes the HTTP method used for the request.")]
		[Category("HTTP")]
		public string HTTPMethod 
		{
			get {
				try {
					// The method string goes to the engine as given, with no validation here.
					return this.obj.iT();
				} catch (EngineException e) {
					throw new GardeLiaHttpException(e);
				}
			}
			set {
				try {
					this.obj.ta(value);
				} catch (EngineException e) {
					throw new GardeLiaHttpException(e);
				}
			}
		}

		/// <summary>
		/// This property includes the HTTP Version used by the component.
		/// </summary>
		[Browsable(false)]
		[DefaultValue("1.1")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("This property includes the HTTP Version used by the component.")]
		[Category("HTTP")]
		public string HTTPVersion 
		{
			get {
				try {
					// DefaultValue says "1.1", but the constructor does not set this property, so
					// the starting value comes from the engine.
					return this.obj.iU();
				} catch (EngineException e) {
					throw new GardeLiaHttpException(e);
				}
			}
			set {
				try {
					this.obj.tw(value);
				} catch (EngineException e) {
					throw new GardeLiaHttpException(e);
				}
			}
		}
		
		/// <summary>
		/// The current status of the component.
		/// </summary>
		[Browsable(true)]
		[DefaultValue(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		[Description("The current status of the component.")]
		[Category("HTTP")]
		public bool Idle 
		{
			get {
				try {
					// Read-only status. The getter's result comes straight from the engine with
					// each read.
					return this.obj.Hx();
				} catch (EngineException e) {
					throw new GardeLiaHttpException(e);
				}
			}
		}

		/// <summary>
		/// This property includes a date determining the maximum age of the desired document.
		/// </summary>
		[Browsable(false)]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("This property includes a date determining the maximum age of the desired document.")]
		[Category("HTTP")]
		public string IfModifiedSince 
		{
			get {
				try {
					// The date is kept as a string; no parsing or formatting happens in this
					// class.
					return this.obj.Hv();
				} catch (EngineException e) {
					throw new GardeLiaHttpException(e);
				}
			}
			set {
				try {
					this.obj.tC(value);
				} catch (EngineException e) {
					throw new GardeLiaHttpException(e);
				}
			}
		}

		/// <summary>
		/// This property includes the path to a local file for downloading. If the file exists, it is overwritten.
		/// </summary>
		[Browsable(true)]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("This property includes the path to a local file for downloading. If the file exists, it is overwritten.")]
		[Category("HTTP")]
		public string LocalFile 
		{
			get {
				try {
					// Seeded to "" by the constructor through the engine setter used here.
					return this.obj.bI();
				} catch (EngineException e) {
					throw new GardeLiaHttpException(e);
				}
			}
			set {
				try {
					this.obj.Jy(value);
				} catch (EngineException e) {
					throw new GardeLiaHttpException(e);
				}
			}
		}

		/// <summary>
		/// The name of the local host or user-assigned IP interface through which connections are initiated or accepted.
		/// </summary>
		[Browsable(true)]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")]
		[Category("HTTP")]
		public string LocalHost 
		{
			get {
				try {
					// Not seeded by the constructor. The DefaultValue of "" describes the designer
					// default only.
					return this.obj.xZ();
				} catch (EngineException e) {
					throw new GardeLiaHttpException(e);
				}
			}
			set {
				try {
					this.obj.xm(value);
				} catch (EngineException e) {
					throw new GardeLiaHttpException(e);
				}
			}
		}

		/// <summary>
		/// This property includes other headers as determined by the user (optional).
		/// </summary>
		[Browsable(false)]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("This property includes other headers as determined by the user (optional).")]
		[Category("HTTP")]
		public string OtherHeaders 
		{
			get {
				try {
					// Free-form header text, forwarded as given without splitting or checking
					// lines here.
					return this.obj.bJ();
				} catch (EngineException e) {
					throw new GardeLiaHttpException(e);
				}
			}
			set {
				try {
					this.obj.bG(value);
				} catch (EngineException e) {
					throw new GardeLiaHttpException(e);
				}
			}
		}

		/// <summary>
		/// This property includes a collection of headers returned from the last request.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("This property includes a collection of headers returned from the last request.")]
		[Category("HTTP")]
		public HeaderList ParsedHeaders 
		{
			get {
				try {
					// Each read builds a new HeaderList around obj.iF(), passing true where the
					// Cookies getter passes false.
					return new HeaderList(obj.iF(), true);
				} catch (EngineException e) {
					throw new GardeLiaHttpException(e);
				}
			}
		}

		/// <summary>
		/// This property includes a password if authentication is to be used.
		/// </summary>
		[Browsable(true)]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("This property includes a password if authentication is to be used.")]
		[Category("HTTP")]
		public string Password 
		{
			get {
				try {
					return this.obj.bQ();
				} catch (EngineException e) {
					throw new GardeLiaHttpException(e);
				}
			}
			set {
				try {
					// Seeded to "" by the constructor. The value goes to the engine as plain text.
					this.obj.bW(value);
				} catch (EngineException e) {
					throw new GardeLiaHttpException(e);
				}
			}
		}

		/// <summary>
		/// This property includes the data to post with the URL if the POST method is used.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("This property includes the data to post with the URL if the POST method is used.")]
		[Category("HTTP")]
		public byte[] PostDataB 
		{
			get {
				try {
					// The getter hands back the engine's array as returned.
					return this.obj.Hr();
				} catch (EngineException e) {
					throw new GardeLiaHttpException(e);
				}
			}
			set {
				try {
					// The setter stores a clone, so later changes to the caller's array do not
					// alter the post data. Null is passed through as null.
					this.obj.Kf(value == null ? null : (byte[]) value.Clone());
				} catch (EngineException e) {
					throw new GardeLiaHttpException(e);
				}
			}
		}

		/// <summary>
		/// This property includes the data to post with the URL if the POST method is used.
		/// </summary>
		[Browsable(false)]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("This property includes the data to post with the URL if the POST method is used.")]
		[Category("HTTP")]
		public string PostData 
		{
			get {
				try {
					// Decoded with TextCodec.i and the value of obj.p(). The setter encodes with
					// TextCodec.F and the same obj.p() call, so the string and byte forms share
					// one stored body, and both directions depend on obj.p() at the time of the
					// call.
					return TextCodec.i(this.obj.Hr(), this.obj.p());
				} catch (EngineException e) {
					throw new GardeLiaHttpException(e);
				}
			}
			set {
				try {
					this.obj.Kf(TextCodec.F(value, this.obj.p()));
				} catch (EngineException e) {
					throw new GardeLiaHttpException(e);
				}
			}
		}

		public void SetPostData(byte[] value, int offset, int length) {
			try {
				// offset and length go unchecked from here to ByteSlicer.q, and its result
				// replaces the stored body. Only EngineException is wrapped; other exceptions pass
				// through unchanged.
				this.obj.Kf(ByteSlicer.q(value, offset, length));
			} catch (EngineException e) {
				throw new GardeLiaHttpException(e);
			}
		}

		/// <summary>
		/// This property includes a browser- or server-specific header line (optional).
		/// </summary>
		[Browsable(false)]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("This property includes a browser- or server-specific header line (optional).")]
		[Category("HTTP")]
		public string Pragma 
		{
			get {
				try {
					// Single string forwarded both ways with the usual exception translation.
					return this.obj.ib();
				} catch (EngineException e) {
					throw new GardeLiaHttpException(e);
				}
			}
			set {
				try {
					this.obj.tX(value);
				} catch (EngineException e) {
					throw new GardeLiaHttpException(e);
				}
			}
		}

		/// <summary>
		/// This property includes a set of properties related to proxy access.
		/// </summary>
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Description("This property includes a set of properties related to proxy access.")]
		[Category("HTTP")]
		public Proxy Proxy 
		{
			get {
				try {
					// Same null-preserving wrap and unwrap as Firewall. Each read creates a new
					// Proxy wrapper.
					ProxySettings retVal = this.obj.HA();
					return (retVal == null) ? null : new Proxy(retVal);
				} catch (EngineException e) {
					throw new GardeLiaHttpException(e);
				}
			}
			set {
				try {
					this.obj.Kq(value == null ? null : value.Unwrap());
				} catch (EngineException e) {
					throw new GardeLiaHttpException(e);
				}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeProxy() {
			// Designer serialization hook that calls the getter, as ShouldSerializeFirewall does.
			return this.Proxy != null;
		}

		/// <summary>
		/// This property includes the byte-range to be sent to the server.
		/// </summary>
		[Browsable(true)]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("This property includes the byte-range to be sent to the server.")]
		[Category("HTTP")]
		public string Range 
		{
			get {
				try {
					// Seeded to "" by the constructor. The byte-range text is passed as given.
					return this.obj.F();
				} catch (EngineException e) {
					throw new GardeLiaHttpException(e);
				}
			}
			set {
				try {
					this.obj.j(value);
				} catch (EngineException e) {
					throw new GardeLiaHttpException(e);
				}
			}
		}

		/// <summary>
		/// This property includes the referer URL/document (optional).
		/// </summary>
		[Browsable(false)]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("This property includes the referer URL/document (optional).")]
		[Category("HTTP")]
		public string Referer 
		{
			get {
				try {
					// Not seeded by the constructor; forwarded as given.
					return this.obj.HZ();
				} catch (EngineException e) {
					throw new GardeLiaHttpException(e);
				}
			}
			set {
				try {
					this.obj.tR(value);
				} catch (EngineException e) {
					throw new GardeLiaHttpException(e);
				}
			}
		}

		/// <summary>
		/// Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.
		/// </summary>
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Description("Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.")]
		[Category("HTTP")]
		[Editor("nsoftware.async.GardeLia.CertificateUITypeEditor, nsoftware.GardeLia.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		public Certificate SSLAcceptServerCert 
		{
			get {
				try {
					// Wrapped in a new Certificate per read when the engine returns non-null; the
					// setter unwraps or passes null.
					CertificateHandle2 retVal = this.obj.xj();
					return (retVal == null) ? null : new Certificate(retVal);
				} catch (EngineException e) {
					throw new GardeLiaHttpException(e);
				}
			}
			set {
				try {
					this.obj.jx(value == null ? null : value.Unwrap());
				} catch (EngineException e) {
					throw new GardeLiaHttpException(e);
				}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLAcceptServerCert() {
			// Persisted only when a certificate is set.
			return SSLAcceptServerCert != null;
		}

		/// <summary>
		/// The certificate to be used during SSL negotiation.
		/// </summary>
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Description("The certificate to be used during SSL negotiation.")]
		[Category("HTTP")]
		[Editor("nsoftware.async.GardeLia.CertificateUITypeEditor, nsoftware.GardeLia.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		public Certificate SSLCert 
		{
			get {
				try {
					// Same wrapping as SSLAcceptServerCert, but read and written through the
					// engine's own certificate calls.
					CertificateHandle2 retVal = this.obj.xg();
					return (retVal == null) ? null : new Certificate(retVal);
				} catch (EngineException e) {
					throw new GardeLiaHttpException(e);
				}
			}
			set {
				try {
					this.obj.jj(value == null ? null : value.Unwrap());
				} catch (EngineException e) {
					throw new GardeLiaHttpException(e);
				}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLCert() {
			// Persisted only when a client certificate is set.
			return SSLCert != null;
		}
		/// <summary>
		/// This specifies the SSL/TLS implementation to use.
		/// </summary>
		[Browsable(true)]
		[DefaultValue(HttpSSLProviders.sslpAutomatic)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("This specifies the SSL/TLS implementation to use.")]
		[Category("HTTP")]
		public HttpSSLProviders SSLProvider 
		{
			get {
				try {
					// Unchecked int cast both ways. The constructor seeds 0.
					return (HttpSSLProviders)(this.obj.xo());
				} catch (EngineException e) {
					throw new GardeLiaHttpException(e);
				}
			}
			set {
				try {
					this.obj.js((int)value);
				} catch (EngineException e) {
					throw new GardeLiaHttpException(e);
				}
			}
		}

		/// <summary>
		/// The server certificate for the last established connection.
		/// </summary>
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Description("The server certificate for the last established connection.")]
		[Category("HTTP")]
		[ReadOnly(true)]
		public Certificate SSLServerCert 
		{
			get {
				try {
					// Read-only. A null engine value gives null; otherwise each read returns a new
					// Certificate wrapper.
					CertificateHandle2 retVal = this.obj.mD();
					return (retVal == null) ? null : new Certificate(retVal);
				} catch (EngineException e) {
					throw new GardeLiaHttpException(e);
				}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLServerCert() {
			// Always false, so the designer never writes this read-only certificate.
			return false;
		}

		/// <summary>
		/// This property is the first line of the last server response.
		/// </summary>
		[Browsable(false)]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		[Description("This property is the first line of the last server response.")]
		[Category("HTTP")]
		public string StatusLine 
		{
			get {
				try {
					// Read-only text with no parsing here; the code and version parts are reported
					// separately by OnStatus.
					return this.obj.iH();
				} catch (EngineException e) {
					throw new GardeLiaHttpException(e);
				}
			}
		}

		/// <summary>
		/// A timeout for the component.
		/// </summary>
		[Browsable(true)]
		[DefaultValue(60)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("A timeout for the component.")]
		[Category("HTTP")]
		public int Timeout 
		{
			get {
				try {
					// The getter goes through an ITimeoutProvider cast, while the setter calls
					// obj.U directly. The constructor passes 60 to that same setter call.
					return ((ITimeoutProvider) this.obj).o();
				} catch (EngineException e) {
					throw new GardeLiaHttpException(e);
				}
			}
			set {
				try {
					this.obj.U(value);
				} catch (EngineException e) {
					throw new GardeLiaHttpException(e);
				}
			}
		}

		/// <summary>
		/// This property includes the contents of the last response from the server.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		[Description("This property includes the contents of the last response from the server.")]
		[Category("HTTP")]
		public byte[] TransferredDataB 
		{
			get {
				try {
					// Byte form of the response body as the engine returns it.
					return this.obj.io();
				} catch (EngineException e) {
					throw new GardeLiaHttpException(e);
				}
			}
		}
			
		/// <summary>
		/// This property includes the contents of the last response from the server.
		/// </summary>
		[Browsable(false)]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("This property includes the contents of the last response from the server.")]
		[Category("HTTP")]
		public string TransferredData 
		{
			get {
				try {
					// String form of the same bytes, decoded with TextCodec.i and obj.p(), as
					// PostData does.
					return TextCodec.i(this.obj.io(), this.obj.p());
				} catch (EngineException e) {
					throw new GardeLiaHttpException(e);
				}
			}
		}

		/// <summary>
		/// This property specifies the the maximum amount of data to be transferred.
		/// </summary>
		[Browsable(true)]
		[DefaultValue(0L)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("This property specifies the the maximum amount of data to be transferred.")]
		[Category("HTTP")]
		public long TransferredDataLimit 
		{
			get {
				try {
					// Seeded to 0 by the constructor through the setter's engine call.
					return this.obj.iE();
				} catch (EngineException e) {
					throw new GardeLiaHttpException(e);
				}
			}
			set {
				try {
					this.obj.tB(value);
				} catch (EngineException e) {
					throw new GardeLiaHttpException(e);
				}
			}
		}

		/// <summary>
		/// This property includes the full set of headers as received from the server.
		/// </summary>
		[Browsable(false)]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		[Description("This property includes the full set of headers as received from the server.")]
		[Category("HTTP")]
		public string TransferredHeaders 
		{
			get {
				try {
					// Read-only raw header text. ParsedHeaders exposes the split form.
					return this.obj.iA();
				} catch (EngineException e) {
					throw new GardeLiaHttpException(e);
				}
			}
		}

		/// <summary>
		/// This property specifies the URL to fetch.
		/// </summary>
		[Browsable(true)]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("This property specifies the URL to fetch.")]
		[Category("HTTP")]
		public string URL 
		{
			get {
				try {
					// Seeded to "" by the constructor. URLPath, URLPort, URLScheme and URLServer
					// use separate engine calls.
					return this.obj.HE();
				} catch (EngineException e) {
					throw new GardeLiaHttpException(e);
				}
			}
			set {
				try {
					this.obj.KO(value);
				} catch (EngineException e) {
					throw new GardeLiaHttpException(e);
				}
			}
		}

		/// <summary>
		/// This property specifies the path for the URL.
		/// </summary>
		[Browsable(false)]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("This property specifies the path for the URL.")]
		[Category("HTTP")]
		public string URLPath {
			get {
				try {
					// Forwarded with no checking here.
					return this.obj.Ho();
				} catch (EngineException e) {
					throw new GardeLiaHttpException(e);
				}
			}
			set {
				try {
					this.obj.Ka(value);
				} catch (EngineException e) {
					throw new GardeLiaHttpException(e);
				}
			}
		}

		/// <summary>
		/// This property specifies the port for the URL.
		/// </summary>
		[Browsable(false)]
		[DefaultValue(443)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("This property specifies the port for the URL.")]
		[Category("HTTP")]
		public int URLPort {
			get {
				try {
					// DefaultValue is 443, but the constructor does not set it, so the starting
					// value comes from the engine.
					return this.obj.HT();
				} catch (EngineException e) {
					throw new GardeLiaHttpException(e);
				}
			}
			set {
				try {
					this.obj.KU(value);
				} catch (EngineException e) {
					throw new GardeLiaHttpException(e);
				}
			}
		}

		/// <summary>
		/// This property includes the scheme for the URL.
		/// </summary>
		[Browsable(false)]
		[DefaultValue("https")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("This property includes the scheme for the URL.")]
		[Category("HTTP")]
		public string URLScheme {
			get {
				try {
					// DefaultValue is "https", and like URLPort it is not seeded by the
					// constructor.
					return this.obj.Hy();
				} catch (EngineException e) {
					throw new GardeLiaHttpException(e);
				}
			}
			set {
				try {
					this.obj.KB(value);
				} catch (EngineException e) {
					throw new GardeLiaHttpException(e);
				}
			}
		}

		/// <summary>
		/// This property specifies the server for the URL.
		/// </summary>
		[Browsable(false)]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("This property specifies the server for the URL.")]
		[Category("HTTP")]
		public string URLServer {
			get {
				try {
					// Forwarded with the usual exception translation.
					return this.obj.HF();
				} catch (EngineException e) {
					throw new GardeLiaHttpException(e);
				}
			}
			set {
				try {
					this.obj.Kg(value);
				} catch (EngineException e) {
					throw new GardeLiaHttpException(e);
				}
			}
		}

		/// <summary>
		/// This property includes a user name if authentication is to be used.
		/// </summary>
		[Browsable(true)]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("This property includes a user name if authentication is to be used.")]
		[Category("HTTP")]
		public string User 
		{
			get {
				try {
					// Seeded to "" by the constructor.
					return this.obj.ba();
				} catch (EngineException e) {
					throw new GardeLiaHttpException(e);
				}
			}
			set {
				try {
					this.obj.bv(value);
				} catch (EngineException e) {
					throw new GardeLiaHttpException(e);
				}
			}
		}

		/// <summary>
		/// Adds a cookie to the outgoing request.
		/// </summary>
		public System.Threading.Tasks.Task AddCookie(string cookieName, string cookieValue) {
			// Overloads without a token pass CancellationToken.None, so the call cannot be
			// canceled through a token.
			return this.AddCookie(cookieName, cookieValue, CancellationToken.None);
		}
		/// <summary>
		/// The template every async operation follows. RTKCheck runs first, then the guard is
		/// awaited unless disposed. The token is handed to obj.c, the engine call is awaited, and
		/// finally hands None to obj.c and releases the guard.
		/// </summary>
		public async System.Threading.Tasks.Task AddCookie(string cookieName, string cookieValue, System.Threading.CancellationToken cancellationToken) {
			RTKCheck();
			// WaitAsync is outside the try. If it throws OperationCanceledException while waiting,
			// finally does not run, so no slot that was never taken is released and obj.c is not
			// called.
			if (!this.disposed) await this.AddCookieGuard.WaitAsync(cancellationToken);
			try {
				this.obj.c(cancellationToken);
				await this.obj.V(cookieName, cookieValue); 
			} catch (EngineException e) {
				// If a TaskCanceledException is anywhere in the chain it is rethrown as is;
				// otherwise control returns and the exception is wrapped.
				CheckCancelException(e);
				throw new GardeLiaHttpException(e);
			} finally {
				// Resetting the token before releasing means the next caller of this operation
				// starts with None in place. disposed is checked again so a guard disposed
				// mid-call is not released.
				this.obj.c(CancellationToken.None);
				if (!this.disposed) this.AddCookieGuard.Release();
			}
		}


		/// <summary>
		/// Calculates the Authorization value from the current credentials.
		/// </summary>
		public System.Threading.Tasks.Task CalcAuthorization() {
			return this.CalcAuthorization(CancellationToken.None);
		}
		/// <summary>
		/// Same guard-and-token sequence as AddCookie, around the engine's o() call.
		/// </summary>
		public async System.Threading.Tasks.Task CalcAuthorization(System.Threading.CancellationToken cancellationToken) {
			RTKCheck();
			if (!this.disposed) await this.CalcAuthorizationGuard.WaitAsync(cancellationToken);
			try {
				this.obj.c(cancellationToken);
				await this.obj.o(); 
			} catch (EngineException e) {
				CheckCancelException(e);
				throw new GardeLiaHttpException(e);
			} finally {
				this.obj.c(CancellationToken.None);
				if (!this.disposed) this.CalcAuthorizationGuard.Release();
			}
		}

		/// <summary>
		/// Sets or retrieves a configuration setting.
		/// </summary>
		/// <param name="configurationString">The configuration string.</param>
		public System.Threading.Tasks.Task<string> Config(string configurationString) {
			return this.Config(configurationString, CancellationToken.None);
		}
		/// <summary>
		/// Four exact, case-sensitive keys return fixed or looked-up strings before RTKCheck and
		/// before the guard. For example, "BuildInfo" returns at once, while "buildinfo" goes to
		/// the engine.
		/// </summary>
		public async System.Threading.Tasks.Task<string> Config(string configurationString, System.Threading.CancellationToken cancellationToken) {
			string result;
			if (configurationString == "NodeID") {
				return NodeIdentity2.g();
			}
			if (configurationString == "BuildInfo") {
				return "22.0.8648";
			}
			if (configurationString == "MajorVersion") {
				return "22";
			}
			if (configurationString == "LicenseInfo") {
				return LicenseHelper.j(18, typeof(Http), this.rtk, "");
			}
			// The check trims leading whitespace and ignores case, and it needs '=' after the
			// first character. " usefipscompliantapi=true" qualifies, while "UseFIPSCompliantAPI"
			// alone does not, since IndexOf returns -1. A null string skips every shortcut and
			// reaches obj.k unchanged.
			if (configurationString != null && configurationString.TrimStart().StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0) {
				LicenseHelper.t(this.rtk);
			}
			// The full string, including a FIPS assignment, still goes to the engine under
			// ConfigGuard.
			RTKCheck();
			if (!this.disposed) await this.ConfigGuard.WaitAsync(cancellationToken);
			try {
				this.obj.c(cancellationToken);
				result = await this.obj.k(configurationString); 
				return result;
			} catch (EngineException e) {
				CheckCancelException(e);
				throw new GardeLiaHttpException(e);
			} finally {
				this.obj.c(CancellationToken.None);
				if (!this.disposed) this.ConfigGuard.Release();
			}
		}

		/// <summary>
		/// Establish connection to the host.
		/// </summary>
		public System.Threading.Tasks.Task Connect() {
			return this.Connect(CancellationToken.None);
		}
		/// <summary>
		/// Same sequence as AddCookie around obj.xl(). A second Connect waits on ConnectGuard,
		/// while Disconnect uses its own guard and is not blocked by it.
		/// </summary>
		public async System.Threading.Tasks.Task Connect(System.Threading.CancellationToken cancellationToken) {
			RTKCheck();
			if (!this.disposed) await this.ConnectGuard.WaitAsync(cancellationToken);
			try {
				this.obj.c(cancellationToken);
				await this.obj.xl(); 
			} catch (EngineException e) {
				CheckCancelException(e);
				throw new GardeLiaHttpException(e);
			} finally {
				this.obj.c(CancellationToken.None);
				if (!this.disposed) this.ConnectGuard.Release();
			}
		}

		/// <summary>
		/// Deletes the resource at the specified URL.
		/// </summary>
		/// <param name="URL">A valid URL.</param>
		public System.Threading.Tasks.Task Delete(string URL) {
			return this.Delete(URL, CancellationToken.None);
		}
		/// <summary>
		/// URL goes to the engine as given; this method does not read or change the URL property.
		/// </summary>
		public async System.Threading.Tasks.Task Delete(string URL, System.Threading.CancellationToken cancellationToken) {
			RTKCheck();
			if (!this.disposed) await this.DeleteGuard.WaitAsync(cancellationToken);
			try {
				this.obj.c(cancellationToken);
				await this.obj.bH(URL); 
			} catch (EngineException e) {
				CheckCancelException(e);
				throw new GardeLiaHttpException(e);
			} finally {
				this.obj.c(CancellationToken.None);
				if (!this.disposed) this.DeleteGuard.Release();
			}
		}

		/// <summary>
		/// Disconnect from the host.
		/// </summary>
		public System.Threading.Tasks.Task Disconnect() {
			return this.Disconnect(CancellationToken.None);
		}
		/// <summary>
		/// Uses DisconnectGuard, separate from ConnectGuard, so it can start while a Connect is
		/// still awaiting.
		/// </summary>
		public async System.Threading.Tasks.Task Disconnect(System.Threading.CancellationToken cancellationToken) {
			RTKCheck();
			if (!this.disposed) await this.DisconnectGuard.WaitAsync(cancellationToken);
			try {
				this.obj.c(cancellationToken);
				await this.obj.xf(); 
			} catch (EngineException e) {
				CheckCancelException(e);
				throw new GardeLiaHttpException(e);
			} finally {
				this.obj.c(CancellationToken.None);
				if (!this.disposed) this.DisconnectGuard.Release();
			}
		}

		/// <summary>
		/// Processes events from the internal message queues.
		/// </summary>
		public System.Threading.Tasks.Task DoEvents() {
			return this.DoEvents(CancellationToken.None);
		}
		/// <summary>
		/// Guarded like the others. Two DoEvents calls never overlap, but they can run alongside
		/// any other operation.
		/// </summary>
		public async System.Threading.Tasks.Task DoEvents(System.Threading.CancellationToken cancellationToken) {
			RTKCheck();
			if (!this.disposed) await this.DoEventsGuard.WaitAsync(cancellationToken);
			try {
				this.obj.c(cancellationToken);
				await this.obj.t(); 
			} catch (EngineException e) {
				CheckCancelException(e);
				throw new GardeLiaHttpException(e);
			} finally {
				this.obj.c(CancellationToken.None);
				if (!this.disposed) this.DoEventsGuard.Release();
			}
		}

		/// <summary>
		/// Load the resource at the specified URL.
		/// </summary>
		/// <param name="URL">A valid URL.</param>
		public System.Threading.Tasks.Task Get(string URL) {
			return this.Get(URL, CancellationToken.None);
		}
		/// <summary>
		/// URL goes to obj.bt as given. A second Get waits on GetGuard, while Post, Put, Head and
		/// Delete each have their own guard.
		/// </summary>
		public async System.Threading.Tasks.Task Get(string URL, System.Threading.CancellationToken cancellationToken) {
			RTKCheck();
			if (!this.disposed) await this.GetGuard.WaitAsync(cancellationToken);
			try {
				this.obj.c(cancellationToken);
				await this.obj.bt(URL); 
			} catch (EngineException e) {
				CheckCancelException(e);
				throw new GardeLiaHttpException(e);
			} finally {
				this.obj.c(CancellationToken.None);
				if (!this.disposed) this.GetGuard.Release();
			}
		}

		/// <summary>
		/// Load the head of the resource at the specified URL.
		/// </summary>
		/// <param name="URL">A valid URL.</param>
		public System.Threading.Tasks.Task Head(string URL) {
			return this.Head(URL, CancellationToken.None);
		}
		/// <summary>
		/// Same as Get but through HeadGuard and obj.bs.
		/// </summary>
		public async System.Threading.Tasks.Task Head(string URL, System.Threading.CancellationToken cancellationToken) {
			RTKCheck();
			if (!this.disposed) await this.HeadGuard.WaitAsync(cancellationToken);
			try {
				this.obj.c(cancellationToken);
				await this.obj.bs(URL); 
			} catch (EngineException e) {
				CheckCancelException(e);
				throw new GardeLiaHttpException(e);
			} finally {
				this.obj.c(CancellationToken.None);
				if (!this.disposed) this.HeadGuard.Release();
			}
		}

		/// <summary>
		/// Interrupts the current method.
		/// </summary>
		public System.Threading.Tasks.Task Interrupt() {
			return this.Interrupt(CancellationToken.None);
		}
		/// <summary>
		/// Holds InterruptGuard, not the guard of the operation being interrupted, so it can run
		/// while that operation is pending. Its finally also hands None to obj.c, shared with any
		/// overlapping call.
		/// </summary>
		public async System.Threading.Tasks.Task Interrupt(System.Threading.CancellationToken cancellationToken) {
			RTKCheck();
			if (!this.disposed) await this.InterruptGuard.WaitAsync(cancellationToken);
			try {
				this.obj.c(cancellationToken);
				await this.obj.xk(); 
			} catch (EngineException e) {
				CheckCancelException(e);
				throw new GardeLiaHttpException(e);
			} finally {
				this.obj.c(CancellationToken.None);
				if (!this.disposed) this.InterruptGuard.Release();
			}
		}

		/// <summary>
		/// Posts data to the specified URL.
		/// </summary>
		/// <param name="URL">A valid URL.</param>
		public System.Threading.Tasks.Task Post(string URL) {
			return this.Post(URL, CancellationToken.None);
		}
		/// <summary>
		/// Uses PostGuard and obj.bn with the URL as given.
		/// </summary>
		public async System.Threading.Tasks.Task Post(string URL, System.Threading.CancellationToken cancellationToken) {
			RTKCheck();
			if (!this.disposed) await this.PostGuard.WaitAsync(cancellationToken);
			try {
				this.obj.c(cancellationToken);
				await this.obj.bn(URL); 
			} catch (EngineException e) {
				CheckCancelException(e);
				throw new GardeLiaHttpException(e);
			} finally {
				this.obj.c(CancellationToken.None);
				if (!this.disposed) this.PostGuard.Release();
			}
		}

		/// <summary>
		/// Sends data to the specified URL with the PUT method.
		/// </summary>
		/// <param name="URL">A valid URL.</param>
		public System.Threading.Tasks.Task Put(string URL) {
			return this.Put(URL, CancellationToken.None);
		}
		/// <summary>
		/// Uses PutGuard and obj.bp with the URL as given.
		/// </summary>
		public async System.Threading.Tasks.Task Put(string URL, System.Threading.CancellationToken cancellationToken) {
			RTKCheck();
			if (!this.disposed) await this.PutGuard.WaitAsync(cancellationToken);
			try {
				this.obj.c(cancellationToken);
				await this.obj.bp(URL); 
			} catch (EngineException e) {
				CheckCancelException(e);
				throw new GardeLiaHttpException(e);
			} finally {
				this.obj.c(CancellationToken.None);
				if (!this.disposed) this.PutGuard.Release();
			}
		}

		/// <summary>
		/// Resets the component.
		/// </summary>
		public System.Threading.Tasks.Task Reset() {
			return this.Reset(CancellationToken.None);
		}
		/// <summary>
		/// Guarded by ResetGuard only, so it can run while another operation holds a different
		/// guard.
		/// </summary>
		public async System.Threading.Tasks.Task Reset(System.Threading.CancellationToken cancellationToken) {
			RTKCheck();
			if (!this.disposed) await this.ResetGuard.WaitAsync(cancellationToken);
			try {
				this.obj.c(cancellationToken);
				await this.obj.xR(); 
			} catch (EngineException e) {
				CheckCancelException(e);
				throw new GardeLiaHttpException(e);
			} finally {
				this.obj.c(CancellationToken.None);
				if (!this.disposed) this.ResetGuard.Release();
			}
		}

		/// <summary>
		/// Resets all HTTP transfer (request/response) related properties to their default values.
		/// </summary>
		public System.Threading.Tasks.Task ResetHeaders() {
			return this.ResetHeaders(CancellationToken.None);
		}
		/// <summary>
		/// Uses ResetHeadersGuard, separate from ResetGuard.
		/// </summary>
		public async System.Threading.Tasks.Task ResetHeaders(System.Threading.CancellationToken cancellationToken) {
			RTKCheck();
			if (!this.disposed) await this.ResetHeadersGuard.WaitAsync(cancellationToken);
			try {
				this.obj.c(cancellationToken);
				await this.obj.A(); 
			} catch (EngineException e) {
				CheckCancelException(e);
				throw new GardeLiaHttpException(e);
			} finally {
				this.obj.c(CancellationToken.None);
				if (!this.disposed) this.ResetHeadersGuard.Release();
			}
		}

		/// <summary>
		/// Sets a Stream for writing the body of the response to.
		/// </summary>
		/// <param name="downloadStream">A Stream to write the body of the response to.</param>
		public System.Threading.Tasks.Task SetDownloadStream(Stream downloadStream) {
			return this.SetDownloadStream(downloadStream, CancellationToken.None);
		}
		/// <summary>
		/// The stream is explicitly cast to StreamAdapter inside the try. A conversion failure that
		/// is not an EngineException escapes unwrapped once finally has run.
		/// </summary>
		public async System.Threading.Tasks.Task SetDownloadStream(Stream downloadStream, System.Threading.CancellationToken cancellationToken) {
			RTKCheck();
			if (!this.disposed) await this.SetDownloadStreamGuard.WaitAsync(cancellationToken);
			try {
				this.obj.c(cancellationToken);
				await this.obj.bI((StreamAdapter)downloadStream); 
			} catch (EngineException e) {
				CheckCancelException(e);
				throw new GardeLiaHttpException(e);
			} finally {
				this.obj.c(CancellationToken.None);
				if (!this.disposed) this.SetDownloadStreamGuard.Release();
			}
		}

		/// <summary>
		/// Sets a Stream for reading the request body from.
		/// </summary>
		/// <param name="uploadStream">A Stream to read the request stream from.</param>
		public System.Threading.Tasks.Task SetUploadStream(Stream uploadStream) {
			return this.SetUploadStream(uploadStream, CancellationToken.None);
		}
		/// <summary>
		/// Mirrors SetDownloadStream with its own guard and obj.bm. The same explicit StreamAdapter
		/// cast decides what the engine receives.
		/// </summary>
		public async System.Threading.Tasks.Task SetUploadStream(Stream uploadStream, System.Threading.CancellationToken cancellationToken) {
			RTKCheck();
			if (!this.disposed) await this.SetUploadStreamGuard.WaitAsync(cancellationToken);
			try {
				this.obj.c(cancellationToken);
				await this.obj.bm((StreamAdapter)uploadStream); 
			} catch (EngineException e) {
				CheckCancelException(e);
				throw new GardeLiaHttpException(e);
			} finally {
				this.obj.c(CancellationToken.None);
				if (!this.disposed) this.SetUploadStreamGuard.Release();
			}
		}

	}
}
