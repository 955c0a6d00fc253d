/*
 * Wraps a form-post upload session in a designer-friendly Component. Every property forwards to
 * the FtpClient.FormPostSession held in obj, and every async worker method runs a license check,
 * then makes one session call. Each worker method serializes its own calls with a SemaphoreSlim,
 * hands the caller's CancellationToken to the session for the duration of the call, and wraps
 * engine failures. The class passes itself to the session as IUploadEvents and ISslEvents. Its
 * public Fire methods build event arguments and run handlers either directly or through the
 * InvokeThrough SynchronizationContext, sending handler exceptions to OnError and back to the
 * session.
 */
using System;
using System.ComponentModel;
using System.Net;
using System.Security;
using System.Security.Cryptography.X509Certificates;
using FtpClient;
using ComponentModel = System.ComponentModel;

namespace nsoftware.@async.GardeLia {
	using System.Threading.Tasks;
using System.Threading;
/// <summary>
/// OnUploadProgress is the default event, so a designer double-click on the component wires that
/// event first; licensing goes through WebuploadExtraValues when LicenseManager.Validate runs in
/// the constructor.
/// </summary>
[System.ComponentModel.DefaultEvent("OnUploadProgress")]
[System.ComponentModel.LicenseProvider(typeof(WebuploadExtraValues))]
public class Webupload : System.ComponentModel.Component, FtpClient.IUploadEvents, FtpClient.ISslEvents  {
		
		/// <summary>
		/// Static, so a value stored here would be shared by every instance in the process;
		/// GetHttpContext returns it in preference to GetHttpContextBase.
		/// </summary>
		static object httpCtx = null;
		/// <summary>
		/// Returns httpCtx when it is set, otherwise the result of GetHttpContextBase. Any
		/// exception from either is swallowed and reported as null, so the constructor's license
		/// branch treats a failure the same as having no context.
		/// </summary>
		static object GetHttpContext()
		{
			try 
			{  
				return httpCtx ?? GetHttpContextBase();
			}
			catch 
			{
				return null;
			}
		}

		/// <summary>
		/// Supplies the fallback value for GetHttpContext when httpCtx is null; as written it
		/// returns null.
		/// </summary>
		private static object GetHttpContextBase()
		{
			return null;
		}

		/// <summary>
		/// Walks the whole InnerException chain. If a TaskCanceledException is found at any depth,
		/// it is rethrown as it stands, so callers see a cancellation rather than an
		/// GardeLiaWebuploadException wrapping one.
		/// </summary>
		private void CheckCancelException(System.Exception e)
		{
			// Example: an EngineException whose InnerException is a TaskCanceledException fails
			// the test on the first pass, moves to the inner exception, and matches on the second.
			// That inner exception is thrown in place of the outer one.
			for (; e != null; e = e.InnerException)
			{
				if (e is System.Threading.Tasks.TaskCanceledException) throw e;
			}
		}

		/// <summary>
		/// The session that holds all state; every property accessor and worker method forwards to
		/// it, and it is disposed in MyDispose.
		/// </summary>
		private FtpClient.FormPostSession obj;
		/// <summary>
		/// Created before the session and passed into it, then reused by InvokeEvent as the lock
		/// around a posted event call, so both sides share one monitor object.
		/// </summary>
		private object syncObj;
		private string rtk; // runtime license key
		/// <summary>
		/// Holds the License returned by LicenseManager.Validate in the constructor's last branch;
		/// MyDispose disposes it and sets it to null.
		/// </summary>
		private System.ComponentModel.License lob; // design-time license
		/// <summary>
		/// Null means event handlers run on whatever thread fires the event; set through
		/// InvokeThrough.
		/// </summary>
		private System.Threading.SynchronizationContext invoker;
		/// <summary>
		/// Set once by Dispose after the guards are disposed; worker methods check it to skip
		/// waiting on or releasing a disposed semaphore.
		/// </summary>
		private bool disposed = false;
		/// <summary>
		/// Becomes true once a license check has passed, so RTKCheck runs the helper at most once
		/// per successful instance.
		/// </summary>
		private bool rtk_pass = false;
		/// <summary>
		/// Static owner token for LicenseManager.LockContext and UnlockContext; the same object has
		/// to be passed to both for the unlock to succeed.
		/// </summary>
		private static readonly object licenseManagerLock = new object();
		/// <summary>
		/// One guard per worker method, each with a single slot. Concurrent calls of the same
		/// method queue behind each other, while calls of different methods hold different guards
		/// and can overlap.
		/// </summary>
		private System.Threading.SemaphoreSlim AddCookieGuard = new System.Threading.SemaphoreSlim(1, 1);
		private System.Threading.SemaphoreSlim AddFileVarGuard = new System.Threading.SemaphoreSlim(1, 1);
		private System.Threading.SemaphoreSlim AddFormVarGuard = new System.Threading.SemaphoreSlim(1, 1);
		private System.Threading.SemaphoreSlim ConfigGuard = new System.Threading.SemaphoreSlim(1, 1);
		private System.Threading.SemaphoreSlim DoEventsGuard = new System.Threading.SemaphoreSlim(1, 1);
		private System.Threading.SemaphoreSlim InterruptGuard = new System.Threading.SemaphoreSlim(1, 1);
		private System.Threading.SemaphoreSlim ResetGuard = new System.Threading.SemaphoreSlim(1, 1);
		private System.Threading.SemaphoreSlim UploadGuard = new System.Threading.SemaphoreSlim(1, 1);
		private System.Threading.SemaphoreSlim UploadToGuard = new System.Threading.SemaphoreSlim(1, 1);
		/// <summary>
		/// Same as passing no container and no runtime key; the license check then falls through to
		/// the later branches of the full constructor.
		/// </summary>
		public Webupload() : this((System.ComponentModel.IContainer) null,(string)null) 
		{
		}
		
		/// <summary>
		/// Supplies a runtime key, which makes the constructor check that key with RTKCheck when
		/// ILicenseGate.T() is false.
		/// </summary>
		public Webupload(string rtk): this((System.ComponentModel.IContainer) null,rtk) 
		{
		}

		public Webupload(System.ComponentModel.IContainer container): this(container,(string)null) 
		{
		}
		
		/// <summary>
		/// Adds itself to the container first, so the container will dispose it even if a license
		/// check later in this constructor throws.
		/// </summary>
		public Webupload(System.ComponentModel.IContainer container, string rtk)
		{
			if(container != null)container.Add(this);
			try
			{
				syncObj = new object();
				// The session receives this component and syncObj, which is why syncObj must be
				// created first.
				obj = new FtpClient.FormPostSession(this, syncObj);
				obj.n("GardeLia");
				((FtpClient.ILicenseGate)obj).T("8648");
				// These setters are the same ones the Accept, Authorization, AuthScheme,
				// FollowRedirects, LocalFile, Password, SSLProvider, Timeout,
				// TransferredDataLimit, URL and User properties use. The timeout gets 60, matching
				// its DefaultValue attribute, and the remaining properties get empty strings or
				// zero.
				obj.tD("");
				obj.tH("");
				obj.ts(0);
				obj.tO(0);
				obj.Jy("");
				obj.bW("");
				obj.js(0);
				obj.U(60);
				obj.tB(0);
				obj.KO("");
				obj.bv("");
			}
			catch (FtpClient.EngineException e) 
			{
			}
			// Exactly one branch runs. If ILicenseGate.T() is true, the check counts as passed.
			// Otherwise a given key is stored and checked, or a runtime license context is tried
			// when GetHttpContext finds a context at run time, or LicenseManager.Validate runs
			// normally.
			if (ILicenseGate.T())
			{
				this.rtk_pass = true;
			}
			else if (rtk != null)
			{
				this.rtk = rtk;
				// If RTKCheck throws, the exception leaves the constructor and rtk_pass stays
				// false.
				RTKCheck();
			}
			else if (GetHttpContext() != null && System.ComponentModel.LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime)
			{
				// Locks on the LicenseManager type while swapping its global CurrentContext, so
				// that two instances built at once cannot interleave their swap and restore steps.
				lock (typeof(System.ComponentModel.LicenseManager))
				{
					System.ComponentModel.LicenseContext prev = System.ComponentModel.LicenseManager.CurrentContext;
					try 
					{
						// Installs a different license context for this one Validate call;
						// LockContext then blocks other code from replacing it until the finally
						// block unlocks it.
						System.ComponentModel.LicenseManager.CurrentContext = new FtpClient.RuntimeLicenseContext2();
						System.ComponentModel.LicenseManager.LockContext(licenseManagerLock);
						// Any exception from this branch is swallowed, so construction completes
						// even when validation fails here; the License result is not kept.
						System.ComponentModel.LicenseManager.Validate(typeof(Webupload), this);
					}
					catch (Exception e)
					{
						
					}
					finally 
					{
						// Unlock must come first: LicenseManager rejects a change to
						// CurrentContext while the context is locked, so restoring prev before
						// unlocking would throw.
						System.ComponentModel.LicenseManager.UnlockContext(licenseManagerLock);
						System.ComponentModel.LicenseManager.CurrentContext = prev;
					}
				}
			}
			else
			{
				// Here an invalid license is not caught. LicenseManager.Validate throws and
				// construction fails; on success the License is kept in lob until MyDispose.
				this.lob = System.ComponentModel.LicenseManager.Validate(typeof(Webupload), this);
			}
		}
		
		[ComponentModel.Description("Information about the component. Click to visit the product web page.")]
		[ComponentModel.DefaultValue("GardeLia 2022 - www.nsoftware.com")]
		[ComponentModel.ParenthesizePropertyName(true)]
		[ComponentModel.Editor("nsoftware.async.GardeLia.AboutWebuploadTypeEditor, nsoftware.GardeLia.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		public string About 
		{
			// A fixed string; the setter discards any value, so the designer can show and edit the
			// row without changing anything.
			get { return "GardeLia 2022 [Build 8648]"; }
			set {  }
		}
		
		[ComponentModel.Browsable(false)]
		[ComponentModel.Category("WebUpload"),ComponentModel.DefaultValue(""), ComponentModel.DesignerSerializationVisibility(ComponentModel.DesignerSerializationVisibility.Content)]
		[ComponentModel.Description("Runtime license key (derived automatically from the development license).")]
		public String RuntimeLicense
		{
			get
			{
				// Returns a stored non-empty key as it stands; an empty or null key leads to the
				// helper call below instead.
				if (this.rtk != null && this.rtk.Length > 0) return this.rtk; else
				{
					try
					{
						int jay = 0;
						// The result is cached in rtk, so later reads return it without calling
						// the helper again. If the helper throws, rtk keeps whatever it held and
						// the getter still returns a string.
						this.rtk = FtpClient.LicenseHelper.t(51, typeof(Webupload), ref jay);
					}
					catch (Exception e) 
					{
					}
					// Never returns null: a null rtk becomes "".
					return (rtk ?? "");
				}
			}
			set
			{
				// Null or empty input is ignored and keeps the current key. A value of "-" is
				// first stored by this line and then cleared by the next, so setting "-" resets
				// rtk to null, and the next get calls the helper again.
				if (value != null && value.Length > 0) this.rtk = value;
				if (value == "-") this.rtk = null;
			}
		}

		/// <summary>
		/// Runs the license helper only while rtk_pass is false. rtk_pass is set only after the
		/// helper returns without throwing, so a failed check is repeated on every worker call
		/// until one succeeds.
		/// </summary>
		private void RTKCheck()
		{
			if (!rtk_pass) 
			{
				FtpClient.LicenseHelper.j(51, typeof(Webupload), rtk);
				rtk_pass = true;
			}
		}
		
		/// <summary>
		/// Safe to call repeatedly: lob is nulled after disposal. obj is not nulled, so its Dispose
		/// is called on every Dispose pass.
		/// </summary>
		private void MyDispose() 
		{
			if (lob != null) 
			{
				lob.Dispose();
				lob = null;
			}
			if (obj != null)obj.Dispose();
		}
		
		/// <summary>
		/// MyDispose runs on every call, but the guards are disposed only on the first call because
		/// disposed is set before them. base.Dispose runs in finally, so it is reached even if a
		/// disposal step throws.
		/// </summary>
		protected override void Dispose(bool disposing) 
		{
			try 
			{
				this.MyDispose();
				if (!disposed) 
				{
					// Set before the guards are disposed, so a worker method that checks disposed
					// afterwards skips WaitAsync and Release instead of touching a disposed
					// semaphore.
					disposed = true;
					AddCookieGuard.Dispose();
					AddFileVarGuard.Dispose();
					AddFormVarGuard.Dispose();
					ConfigGuard.Dispose();
					DoEventsGuard.Dispose();
					InterruptGuard.Dispose();
					ResetGuard.Dispose();
					UploadGuard.Dispose();
					UploadToGuard.Dispose();
				}
			} 
			finally 
			{
				base.Dispose(disposing);
			}
		}
	#region Events

			/// <summary>
        /// This event is fired immediately after a connection completes (or fails). 
        /// </summary>
        [Description("This event is fired immediately after a connection completes (or fails).")]
        public event EventHandler<WebuploadConnectedEventArgs> OnConnected;
        /// <summary>
        /// Hidden from IntelliSense because the session is what raises these events. When no
        /// handler is attached, the method returns at once without building any arguments.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireConnected(int statusCode, string description) {
            if (OnConnected != null) {
				WebuploadConnectedEventArgs e = new WebuploadConnectedEventArgs();
				// Every Fire method fills Charset from obj.p() before setting its event-specific
				// fields.
				e.Charset = obj.p();
				e._StatusCode = statusCode; 
				e._Description = description;
				try 
				{
					// Posts through the invoker only when one is set and the caller is not already
					// on it. Posting to the current context and then waiting for the delegate
					// could keep that delegate from ever running.
					if ((invoker != null) && (invoker != System.Threading.SynchronizationContext.Current))
					{
						InvokeEvent(OnConnected, e);
					}
					else
					{
						OnConnected(this, e);
					}
				}
				catch(System.Exception ex)
				{
					// A handler exception is wrapped with error code -1 and the handler's message.
					// It is reported to OnError first and then passed to the session through
					// obj.s; this pattern repeats in every Fire method.
					EngineException hbtEx = new EngineException(ex, -1, "An unhandled error occurred in the Connected event handler: " + ex.Message);
					this.ReportEventError(hbtEx);
					this.obj.s(hbtEx);
				}
            }
        }

        /// <summary>
        /// This event is fired to indicate changes in the connection state. 
        /// </summary>
        [Description("This event is fired to indicate changes in the connection state.")]
        public event EventHandler<WebuploadConnectionStatusEventArgs> OnConnectionStatus;
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireConnectionStatus(string connectionEvent, int statusCode, string description) {
            // Carries a connection event name together with the status code and description;
            // otherwise it follows the same dispatch and error steps as FireConnected.
            if (OnConnectionStatus != null) {
				WebuploadConnectionStatusEventArgs e = new WebuploadConnectionStatusEventArgs();
				e.Charset = obj.p();
				e._ConnectionEvent = connectionEvent; 
				e._StatusCode = statusCode; 
				e._Description = description;
				try 
				{
					if ((invoker != null) && (invoker != System.Threading.SynchronizationContext.Current))
					{
						InvokeEvent(OnConnectionStatus, e);
					}
					else
					{
						OnConnectionStatus(this, e);
					}
				}
				catch(System.Exception ex)
				{
					EngineException hbtEx = new EngineException(ex, -1, "An unhandled error occurred in the ConnectionStatus event handler: " + ex.Message);
					this.ReportEventError(hbtEx);
					this.obj.s(hbtEx);
				}
            }
        }

        /// <summary>
        /// This event is fired when a connection is closed. 
        /// </summary>
        [Description("This event is fired when a connection is closed.")]
        public event EventHandler<WebuploadDisconnectedEventArgs> OnDisconnected;
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireDisconnected(int statusCode, string description) {
            // Builds arguments from the status code and description and dispatches them like every
            // other Fire method, including the -1 wrapping of handler exceptions.
            if (OnDisconnected != null) {
				WebuploadDisconnectedEventArgs e = new WebuploadDisconnectedEventArgs();
				e.Charset = obj.p();
				e._StatusCode = statusCode; 
				e._Description = description;
				try 
				{
					if ((invoker != null) && (invoker != System.Threading.SynchronizationContext.Current))
					{
						InvokeEvent(OnDisconnected, e);
					}
					else
					{
						OnDisconnected(this, e);
					}
				}
				catch(System.Exception ex)
				{
					EngineException hbtEx = new EngineException(ex, -1, "An unhandled error occurred in the Disconnected event handler: " + ex.Message);
					this.ReportEventError(hbtEx);
					this.obj.s(hbtEx);
				}
            }
        }

        /// <summary>
        /// Fired when a document finishes transferring. 
        /// </summary>
        [Description("Fired when a document finishes transferring.")]
        public event EventHandler<WebuploadEndTransferEventArgs> OnEndTransfer;
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireEndTransfer(int direction) {
            // Direction is passed through unchanged from the caller; the same field appears in
            // FireStartTransfer and FireTransfer.
            if (OnEndTransfer != null) {
				WebuploadEndTransferEventArgs e = new WebuploadEndTransferEventArgs();
				e.Charset = obj.p();
				e._Direction = direction;
				try 
				{
					if ((invoker != null) && (invoker != System.Threading.SynchronizationContext.Current))
					{
						InvokeEvent(OnEndTransfer, e);
					}
					else
					{
						OnEndTransfer(this, e);
					}
				}
				catch(System.Exception ex)
				{
					EngineException hbtEx = new EngineException(ex, -1, "An unhandled error occurred in the EndTransfer event handler: " + ex.Message);
					this.ReportEventError(hbtEx);
					this.obj.s(hbtEx);
				}
            }
        }

        /// <summary>
        /// Information about errors during data delivery. 
        /// </summary>
        [Description("Information about errors during data delivery.")]
        public event EventHandler<WebuploadErrorEventArgs> OnError;
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireError(int errorCode, string description) {
            // Used both by the session and, indirectly, to report handler failures from the other
            // events.
            if (OnError != null) {
				WebuploadErrorEventArgs e = new WebuploadErrorEventArgs();
				e.Charset = obj.p();
				e._ErrorCode = errorCode; 
				e._Description = description;
				try 
				{
					if ((invoker != null) && (invoker != System.Threading.SynchronizationContext.Current))
					{
						InvokeEvent(OnError, e);
					}
					else
					{
						OnError(this, e);
					}
				}
				catch(System.Exception ex)
				{
					// No ReportEventError here: that method raises OnError itself, so a failing
					// OnError handler would be reported back into OnError. The error goes only to
					// the session through obj.s.
					EngineException hbtEx = new EngineException(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
					this.obj.s(hbtEx);
				}
            }
        }

        /// <summary>
        /// This event is fired every time a header line comes in. 
        /// </summary>
        [Description("This event is fired every time a header line comes in.")]
        public event EventHandler<WebuploadHeaderEventArgs> OnHeader;
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireHeader(string field, string value) {
            // Raised once per header line with the field name and its value kept separate.
            if (OnHeader != null) {
				WebuploadHeaderEventArgs e = new WebuploadHeaderEventArgs();
				e.Charset = obj.p();
				e._Field = field; 
				e._Value = value;
				try 
				{
					if ((invoker != null) && (invoker != System.Threading.SynchronizationContext.Current))
					{
						InvokeEvent(OnHeader, e);
					}
					else
					{
						OnHeader(this, e);
					}
				}
				catch(System.Exception ex)
				{
					EngineException hbtEx = new EngineException(ex, -1, "An unhandled error occurred in the Header event handler: " + ex.Message);
					this.ReportEventError(hbtEx);
					this.obj.s(hbtEx);
				}
            }
        }

        /// <summary>
        /// This event fires once for each log message. 
        /// </summary>
        [Description("This event fires once for each log message.")]
        public event EventHandler<WebuploadLogEventArgs> OnLog;
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireLog(int logLevel, string message, string logType) {
            // Level, message and log type are copied as given; no filtering by level happens here.
            if (OnLog != null) {
				WebuploadLogEventArgs e = new WebuploadLogEventArgs();
				e.Charset = obj.p();
				e._LogLevel = logLevel; 
				e._Message = message; 
				e._LogType = logType;
				try 
				{
					if ((invoker != null) && (invoker != System.Threading.SynchronizationContext.Current))
					{
						InvokeEvent(OnLog, e);
					}
					else
					{
						OnLog(this, e);
					}
				}
				catch(System.Exception ex)
				{
					EngineException hbtEx = new EngineException(ex, -1, "An unhandled error occurred in the Log event handler: " + ex.Message);
					this.ReportEventError(hbtEx);
					this.obj.s(hbtEx);
				}
            }
        }

        /// <summary>
        /// This event is fired when a redirection is received from the server.
        /// </summary>
        [Description("This event is fired when a redirection is received from the server.")]
        public event EventHandler<WebuploadRedirectEventArgs> OnRedirect;
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireRedirect(string location, bool[] accept) {
            if (OnRedirect != null) {
				WebuploadRedirectEventArgs e = new WebuploadRedirectEventArgs();
				e.Charset = obj.p();
				e._Location = location; 
				e._Accept = accept[0];
				try 
				{
					if ((invoker != null) && (invoker != System.Threading.SynchronizationContext.Current))
					{
						InvokeEvent(OnRedirect, e);
					}
					else
					{
						OnRedirect(this, e);
					}
				}
				catch(System.Exception ex)
				{
					EngineException hbtEx = new EngineException(ex, -1, "An unhandled error occurred in the Redirect event handler: " + ex.Message);
					this.ReportEventError(hbtEx);
					this.obj.s(hbtEx);
				}
				// Runs even when a handler threw, so the caller always sees the last value of
				// Accept that was set before the failure.
				accept[0] = e._Accept;
            }
        }

        /// <summary>
        /// This event is fired for every cookie set by the server. 
        /// </summary>
        [Description("This event is fired for every cookie set by the server.")]
        public event EventHandler<WebuploadSetCookieEventArgs> OnSetCookie;
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireSetCookie(string name, string value, string expires, string domain, string path, bool secure) {
            if (OnSetCookie != null) {
				WebuploadSetCookieEventArgs e = new WebuploadSetCookieEventArgs();
				e.Charset = obj.p();
				e._Name = name; 
				e._Value = value; 
				e._Expires = expires; 
				e._Domain = domain; 
				e._Path = path; 
				e._Secure = secure;
				try 
				{
					if ((invoker != null) && (invoker != System.Threading.SynchronizationContext.Current))
					{
						InvokeEvent(OnSetCookie, e);
					}
					else
					{
						OnSetCookie(this, e);
					}
				}
				catch(System.Exception ex)
				{
					EngineException hbtEx = new EngineException(ex, -1, "An unhandled error occurred in the SetCookie event handler: " + ex.Message);
					this.ReportEventError(hbtEx);
					this.obj.s(hbtEx);
				}
            }
        }

        /// <summary>
        /// Fired after the server presents its certificate to the client. 
        /// </summary>
        [Description("Fired after the server presents its certificate to the client.")]
        public event EventHandler<WebuploadSSLServerAuthenticationEventArgs> OnSSLServerAuthentication;
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
            if (OnSSLServerAuthentication != null) {
				WebuploadSSLServerAuthenticationEventArgs e = new WebuploadSSLServerAuthenticationEventArgs();
				e.Charset = obj.p();
				e._CertEncodedB = certEncoded; 
				e._CertSubject = certSubject; 
				e._CertIssuer = certIssuer; 
				e._Status = status; 
				e._Accept = accept[0];
				try 
				{
					if ((invoker != null) && (invoker != System.Threading.SynchronizationContext.Current))
					{
						InvokeEvent(OnSSLServerAuthentication, e);
					}
					else
					{
						OnSSLServerAuthentication(this, e);
					}
				}
				catch(System.Exception ex)
				{
					EngineException hbtEx = new EngineException(ex, -1, "An unhandled error occurred in the SSLServerAuthentication event handler: " + ex.Message);
					this.ReportEventError(hbtEx);
					this.obj.s(hbtEx);
				}
				// Written back regardless of whether a handler ran to completion or threw.
				accept[0] = e._Accept;
            }
        }

        /// <summary>
        /// Shows the progress of the secure connection. 
        /// </summary>
        [Description("Shows the progress of the secure connection.")]
        public event EventHandler<WebuploadSSLStatusEventArgs> OnSSLStatus;
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireSSLStatus(string message) {
            if (OnSSLStatus != null) {
				WebuploadSSLStatusEventArgs e = new WebuploadSSLStatusEventArgs();
				e.Charset = obj.p();
				e._Message = message;
				try 
				{
					if ((invoker != null) && (invoker != System.Threading.SynchronizationContext.Current))
					{
						InvokeEvent(OnSSLStatus, e);
					}
					else
					{
						OnSSLStatus(this, e);
					}
				}
				catch(System.Exception ex)
				{
					EngineException hbtEx = new EngineException(ex, -1, "An unhandled error occurred in the SSLStatus event handler: " + ex.Message);
					this.ReportEventError(hbtEx);
					this.obj.s(hbtEx);
				}
            }
        }

        /// <summary>
        /// Fired when a document starts transferring (after the headers). 
        /// </summary>
        [Description("Fired when a document starts transferring (after the headers).")]
        public event EventHandler<WebuploadStartTransferEventArgs> OnStartTransfer;
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireStartTransfer(int direction) {
            if (OnStartTransfer != null) {
				WebuploadStartTransferEventArgs e = new WebuploadStartTransferEventArgs();
				e.Charset = obj.p();
				e._Direction = direction;
				try 
				{
					if ((invoker != null) && (invoker != System.Threading.SynchronizationContext.Current))
					{
						InvokeEvent(OnStartTransfer, e);
					}
					else
					{
						OnStartTransfer(this, e);
					}
				}
				catch(System.Exception ex)
				{
					EngineException hbtEx = new EngineException(ex, -1, "An unhandled error occurred in the StartTransfer event handler: " + ex.Message);
					this.ReportEventError(hbtEx);
					this.obj.s(hbtEx);
				}
            }
        }

        /// <summary>
        /// This event is fired when the HTTP status line is received from the server.
        /// </summary>
        [Description("This event is fired when the HTTP status line is received from the server.")]
        public event EventHandler<WebuploadStatusEventArgs> OnStatus;
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireStatus(string HTTPVersion, int statusCode, string description) {
            if (OnStatus != null) {
				WebuploadStatusEventArgs e = new WebuploadStatusEventArgs();
				e.Charset = obj.p();
				e._HTTPVersion = HTTPVersion; 
				e._StatusCode = statusCode; 
				e._Description = description;
				try 
				{
					if ((invoker != null) && (invoker != System.Threading.SynchronizationContext.Current))
					{
						InvokeEvent(OnStatus, e);
					}
					else
					{
						OnStatus(this, e);
					}
				}
				catch(System.Exception ex)
				{
					EngineException hbtEx = new EngineException(ex, -1, "An unhandled error occurred in the Status event handler: " + ex.Message);
					this.ReportEventError(hbtEx);
					this.obj.s(hbtEx);
				}
            }
        }

        /// <summary>
        /// This event is fired while a document transfers (delivers document). 
        /// </summary>
        [Description("This event is fired while a document transfers (delivers document).")]
        public event EventHandler<WebuploadTransferEventArgs> OnTransfer;
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text) {
            if (OnTransfer != null) {
				WebuploadTransferEventArgs e = new WebuploadTransferEventArgs();
				e.Charset = obj.p();
				e._Direction = direction; 
				e._BytesTransferred = bytesTransferred; 
				e._PercentDone = percentDone; 
				e._TextB = text;
				try 
				{
					if ((invoker != null) && (invoker != System.Threading.SynchronizationContext.Current))
					{
						InvokeEvent(OnTransfer, e);
					}
					else
					{
						OnTransfer(this, e);
					}
				}
				catch(System.Exception ex)
				{
					EngineException hbtEx = new EngineException(ex, -1, "An unhandled error occurred in the Transfer event handler: " + ex.Message);
					this.ReportEventError(hbtEx);
					this.obj.s(hbtEx);
				}
            }
        }

        /// <summary>
        /// Fired while the component is uploading files to the URL . 
        /// </summary>
        [Description("Fired while the component is uploading files to the URL .")]
        public event EventHandler<WebuploadUploadProgressEventArgs> OnUploadProgress;
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireUploadProgress(int percentDone) {
            if (OnUploadProgress != null) {
				WebuploadUploadProgressEventArgs e = new WebuploadUploadProgressEventArgs();
				e.Charset = obj.p();
				e._PercentDone = percentDone;
				try 
				{
					if ((invoker != null) && (invoker != System.Threading.SynchronizationContext.Current))
					{
						InvokeEvent(OnUploadProgress, e);
					}
					else
					{
						OnUploadProgress(this, e);
					}
				}
				catch(System.Exception ex)
				{
					EngineException hbtEx = new EngineException(ex, -1, "An unhandled error occurred in the UploadProgress event handler: " + ex.Message);
					this.ReportEventError(hbtEx);
					this.obj.s(hbtEx);
				}
            }
        }

		/// <summary>
		/// Raises OnError on the calling thread and does not use invoker. Charset is left unset
		/// here, unlike in FireError.
		/// </summary>
		private void ReportEventError(FtpClient.EngineException ce)
		{
			if (OnError != null)
			{
				WebuploadErrorEventArgs e = new WebuploadErrorEventArgs();
				// The error code and description come from ce.P() and ce.X(), which for the
				// wrapped handler errors carry the -1 code and the built message.
				e._ErrorCode = ce.P();
				e._Description = ce.X();
				OnError(this, e);
			}
		}

		[ComponentModel.Browsable(true)]
		[ComponentModel.DefaultValue(null)]
		[ComponentModel.Description("If set to a valid Control, all event calls are synchronized through it.")]
		public System.Threading.SynchronizationContext InvokeThrough
		{
			// Read by every Fire method at the moment it fires, so changing it affects events
			// raised afterwards.
			get { return invoker; }
			set { invoker = value; }
		}
		/// <summary>
		/// Posts the handler call to invoker and then blocks until the posted delegate has
		/// finished. This turns an asynchronous Post into a synchronous call, so the Fire method
		/// can read values such as Accept back after the handlers return.
		/// </summary>
		private void InvokeEvent(System.Delegate onEventDelegate, object onEventArgs)
		{
			// Holding syncObj means only one posted event call per instance runs at a time; the
			// same object is passed to ThreadWaiter.a in the wait loop.
			lock(syncObj)
			{
				bool finished = false;

				// An exception thrown by the handler is kept and rethrown here. The
				// finally still sets finished, so the wait loop below always ends.
				System.Exception handlerError = null;
				invoker.Post(delegate(object obj) 
					{ 
						try
						{
							// DynamicInvoke reports a handler exception wrapped in a
							// TargetInvocationException. The catch below keeps the inner
							// exception, so the Fire method sees the handler's own error type and
							// message.
							onEventDelegate.DynamicInvoke(new object[] { this, onEventArgs });
						}
						catch (System.Exception ex) { handlerError = ex.InnerException ?? ex; }
						finally
						{
							finished = true;
						}
					}, null);

				// Repeats until the posted delegate's finally sets finished. If the invoker never
				// runs the posted delegate, this loop does not end.
				while(!finished)
				{
					ThreadWaiter.a(syncObj, 10);
				}
				// Rethrown on the firing thread, where the Fire method's catch wraps and reports
				// it just as it would a direct handler exception.
				if (handlerError != null) throw handlerError;
			}
		}

		[ComponentModel.Browsable(false)]
		[ComponentModel.DesignerSerializationVisibility(ComponentModel.DesignerSerializationVisibility.Hidden)]
		[ComponentModel.Description("Gets or sets an object that can be used to synchronize access to this component.")]
		public object SyncRoot
		{
			// Both accessors forward to the session, so this component keeps no copy of the value.
			set { obj.m(value); }
			get { return obj.X(); }
		}

	#endregion
	
	#region Properties

		/// <summary>
		/// This property includes a list of acceptable MIME types for the request.
		/// </summary>
		/// <example> MyWebUpload.Accept = "text/PNG, image/GIF";</example>
		[ComponentModel.Browsable(true)]
		[ComponentModel.DefaultValue("")]
		[ComponentModel.Category("WebUpload"),ComponentModel.DesignerSerializationVisibility(ComponentModel.DesignerSerializationVisibility.Visible)]
		[ComponentModel.Description("This property includes a list of acceptable MIME types for the request.")]
		public string Accept
		{
			// Every property accessor follows the same pattern: forward to the session and wrap an
			// EngineException in GardeLiaWebuploadException. Other exception types pass through
			// unwrapped.
			get { try {return obj.Hd();} catch (EngineException e){ throw new GardeLiaWebuploadException(e); }}
			// Constructor and setter both go through obj.tD, so the constructor's empty string
			// matches this property's DefaultValue.
			set { try {obj.tD(value);} catch (EngineException e){ throw new GardeLiaWebuploadException(e); }}
		}
		/// <summary>
		/// This property includes the Authorization string to be sent to the server.
		/// </summary>
		[ComponentModel.Browsable(true)]
		[ComponentModel.DefaultValue("")]
		[ComponentModel.Category("WebUpload"),ComponentModel.DesignerSerializationVisibility(ComponentModel.DesignerSerializationVisibility.Visible)]
		[ComponentModel.Description("This property includes the Authorization string to be sent to the server.")]
		public string Authorization
		{
			// Both accessors forward to the session and wrap only EngineException, like the other
			// properties.
			get { try {return obj.HK();} catch (EngineException e){ throw new GardeLiaWebuploadException(e); }}
			set { try {obj.tH(value);} catch (EngineException e){ throw new GardeLiaWebuploadException(e); }}
		}
		/// <summary>
		/// The authentication scheme to use when server authentication is required.
		/// </summary>
		[ComponentModel.Browsable(true)]
		[ComponentModel.DefaultValue(WebuploadAuthSchemes.authBasic)]
		[ComponentModel.Category("WebUpload"),ComponentModel.DesignerSerializationVisibility(ComponentModel.DesignerSerializationVisibility.Visible)]
		[ComponentModel.Description("The authentication scheme to use when server authentication is required.")]
		public WebuploadAuthSchemes AuthScheme
		{
			// The session stores an int. The getter casts it to the enum without checking the
			// range, so an int with no named member comes back as an unnamed enum value.
			get { try {return (WebuploadAuthSchemes) obj.HW();} catch (EngineException e){ throw new GardeLiaWebuploadException(e); }}
			set { try {obj.ts((int) value);} catch (EngineException e){ throw new GardeLiaWebuploadException(e); }}
		}
		/// <summary>
		/// This shows whether the component is connected.
		/// </summary>
		[ComponentModel.Browsable(false)]
		[ComponentModel.DefaultValue(false)]
		[ComponentModel.Category("WebUpload"),ComponentModel.DesignerSerializationVisibility(ComponentModel.DesignerSerializationVisibility.Hidden)]
		[ComponentModel.Description("This shows whether the component is connected.")]
		public bool Connected
		{
			// Read-only and hidden from serialization, because the value reflects live session
			// state rather than configuration.
			get { try {return obj.ax();} catch (EngineException e){ throw new GardeLiaWebuploadException(e); }}
		}
		
		/// <summary>
		/// This property includes the content type for posts and puts.
		/// </summary>
		[ComponentModel.Browsable(false)]
		[ComponentModel.DefaultValue("")]
		[ComponentModel.Category("WebUpload"),ComponentModel.DesignerSerializationVisibility(ComponentModel.DesignerSerializationVisibility.Hidden)]
		[ComponentModel.Description("This property includes the content type for posts and puts.")]
		public string ContentType
		{
			get { try {return obj.Hl();} catch (EngineException e){ throw new GardeLiaWebuploadException(e); }}
			set { try {obj.KE(value);} catch (EngineException e){ throw new GardeLiaWebuploadException(e); }}
		}
		/// <summary>
		/// This property includes a collection of cookies.
		/// </summary>
		[ComponentModel.Browsable(false)]
		[ComponentModel.Category("WebUpload"),ComponentModel.DesignerSerializationVisibility(ComponentModel.DesignerSerializationVisibility.Content)]
		[ComponentModel.Description("This property includes a collection of cookies.")]
		public HTTPCookieList Cookies
		{
			// Each read builds a new HTTPCookieList around obj.iy(), so two reads return different
			// wrapper objects.
			get { try {return new HTTPCookieList(obj.iy(), false);} catch (EngineException e){ throw new GardeLiaWebuploadException(e); }}
		}
		
		/// <summary>
		/// File variables for the current request.
		/// </summary>
		[ComponentModel.Browsable(false)]
		[ComponentModel.Category("WebUpload"),ComponentModel.DesignerSerializationVisibility(ComponentModel.DesignerSerializationVisibility.Content)]
		[ComponentModel.Description("File variables for the current request.")]
		public FileVarList FileVars
		{
			// A new FileVarList wrapper per read, built over the session's file variables.
			// AddFileVar adds to them through the session, not through this wrapper.
			get { try {return new FileVarList(obj.FileVars(), false);} catch (EngineException e){ throw new GardeLiaWebuploadException(e); }}
		}
		/// <summary>
		/// A set of properties related to firewall access.
		/// </summary>
		[ComponentModel.Browsable(true)]
		[ComponentModel.Category("WebUpload"),ComponentModel.DesignerSerializationVisibility(ComponentModel.DesignerSerializationVisibility.Content)]
		[ComponentModel.Description("A set of properties related to firewall access.")]
		public Firewall Firewall
		{
			// A null from the session maps to a null Firewall, and setting null passes null to the
			// session. Any other value is unwrapped, so the session keeps its own settings object
			// rather than the wrapper.
			get { try { FirewallSettings2 val = obj.mA(); return (val == null) ? null : new Firewall(val); } catch (EngineException e){ throw new GardeLiaWebuploadException(e); }}
			set { try {obj.jK((value == null) ? null : value.Unwrap());} catch (EngineException e){ throw new GardeLiaWebuploadException(e); }}
		}
		
		/// <summary>
		/// Found by the designer through the ShouldSerialize naming convention; the Firewall is
		/// written to designer code only while the getter returns a non-null value.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeFirewall() {
			return Firewall != null;
		}


		/// <summary>
		/// This property determines what happens when the server issues a redirect.
		/// </summary>
		[ComponentModel.Browsable(true)]
		[ComponentModel.DefaultValue(WebuploadFollowRedirects.frNever)]
		[ComponentModel.Category("WebUpload"),ComponentModel.DesignerSerializationVisibility(ComponentModel.DesignerSerializationVisibility.Visible)]
		[ComponentModel.Description("This property determines what happens when the server issues a redirect.")]
		public WebuploadFollowRedirects FollowRedirects
		{
			// Cast from the session's int in the same way as AuthScheme; the setter sends the
			// enum's int value back.
			get { try {return (WebuploadFollowRedirects) obj.ix();} catch (EngineException e){ throw new GardeLiaWebuploadException(e); }}
			set { try {obj.tO((int) value);} catch (EngineException e){ throw new GardeLiaWebuploadException(e); }}
		}
		
		/// <summary>
		/// Form variables for the current request.
		/// </summary>
		[ComponentModel.Browsable(false)]
		[ComponentModel.Category("WebUpload"),ComponentModel.DesignerSerializationVisibility(ComponentModel.DesignerSerializationVisibility.Content)]
		[ComponentModel.Description("Form variables for the current request.")]
		public FormVarList FormVars
		{
			// Like FileVars, a fresh wrapper over the session's form variables on each read.
			get { try {return new FormVarList(obj.FormVars(), false);} catch (EngineException e){ throw new GardeLiaWebuploadException(e); }}
		}
		
		/// <summary>
		/// This property includes the email address of the HTTP agent (optional).
		/// </summary>
		/// <remarks>
		/// The default is an empty string.
		/// </remarks>
		[ComponentModel.Browsable(false)]
		[ComponentModel.DefaultValue("")]
		[ComponentModel.Category("WebUpload"),ComponentModel.DesignerSerializationVisibility(ComponentModel.DesignerSerializationVisibility.Hidden)]
		[ComponentModel.Description("This property includes the email address of the HTTP agent (optional).")]
		public string From
		{
			get { try {return obj.Hs();} catch (EngineException e){ throw new GardeLiaWebuploadException(e); }}
			set { try {obj.tY(value);} catch (EngineException e){ throw new GardeLiaWebuploadException(e); }}
		}
		
		/// <summary>
		/// The current status of the component.
		/// </summary>
		[ComponentModel.Browsable(true)]
		[ComponentModel.ReadOnly(true)]
		[ComponentModel.DefaultValue(true)]
		[ComponentModel.Category("WebUpload"),ComponentModel.DesignerSerializationVisibility(ComponentModel.DesignerSerializationVisibility.Hidden)]
		[ComponentModel.Description("The current status of the component.")]
		public bool Idle
		{
			// ReadOnly in the designer with a default of true; the value comes straight from the
			// session on each read.
			get { try {return obj.Hx();} catch (EngineException e){ throw new GardeLiaWebuploadException(e); }}
		}
		
		/// <summary>
		/// This property includes the path to a local file for downloading. If the file exists, it is overwritten.
		/// </summary>
		[ComponentModel.Browsable(true)]
		[ComponentModel.DefaultValue("")]
		[ComponentModel.Category("WebUpload"),ComponentModel.DesignerSerializationVisibility(ComponentModel.DesignerSerializationVisibility.Visible)]
		[ComponentModel.Description("This property includes the path to a local file for downloading. If the file exists, it is overwritten.")]
		public string LocalFile
		{
			get { try {return obj.bI();} catch (EngineException e){ throw new GardeLiaWebuploadException(e); }}
			// The constructor seeds this with an empty string through the same obj.Jy call.
			set { try {obj.Jy(value);} catch (EngineException e){ throw new GardeLiaWebuploadException(e); }}
		}

		/// <summary>
		/// The name of the local host or user-assigned IP interface through which connections are 
		///  initiated or accepted.
		/// </summary>
		[ComponentModel.Browsable(true)]
		[ComponentModel.DefaultValue("")]
		[ComponentModel.Category("WebUpload"),ComponentModel.DesignerSerializationVisibility(ComponentModel.DesignerSerializationVisibility.Hidden)]
		[ComponentModel.Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")]
		public string LocalHost
		{
			get { try {return obj.xZ();} catch (EngineException e){ throw new GardeLiaWebuploadException(e); }}
			set { try {obj.xm(value);} catch (EngineException e){ throw new GardeLiaWebuploadException(e); }}
		}
		/// <summary>
		/// This property includes other headers as determined by the user (optional).
		/// </summary>
		[ComponentModel.Browsable(false)]
		[ComponentModel.DefaultValue("")]
		[ComponentModel.Category("WebUpload"),ComponentModel.DesignerSerializationVisibility(ComponentModel.DesignerSerializationVisibility.Hidden)]
		[ComponentModel.Description("This property includes other headers as determined by the user (optional).")]
		public string OtherHeaders
		{
			get { try {return obj.bJ();} catch (EngineException e){ throw new GardeLiaWebuploadException(e); }}
			set { try {obj.bG(value);} catch (EngineException e){ throw new GardeLiaWebuploadException(e); }}
		}
		
		/// <summary>
		/// This property includes a collection of headers returned from the last request.
		/// </summary>
		/// <seealso cref="TransferredHeaders"/>
		[ComponentModel.Browsable(false)]
		[ComponentModel.Category("WebUpload"),ComponentModel.DesignerSerializationVisibility(ComponentModel.DesignerSerializationVisibility.Visible)]
		[ComponentModel.Description("This property includes a collection of headers returned from the last request.")]
		public HeaderList ParsedHeaders
		{
			// Unlike the cookie, file and form lists, this wrapper is built with true as its
			// second argument.
			get { try {return new HeaderList(obj.iF(), true);} catch (EngineException e){ throw new GardeLiaWebuploadException(e); }}
		}
		
		/// <summary>
		/// This property includes a password if authentication is to be used.
		/// </summary>
		[ComponentModel.Browsable(true)]
		[ComponentModel.DefaultValue("")]
		[ComponentModel.Category("WebUpload"),ComponentModel.DesignerSerializationVisibility(ComponentModel.DesignerSerializationVisibility.Visible)]
		[ComponentModel.Description("This property includes a password if authentication is to be used.")]
		public string Password
		{
			get { try {return obj.bQ();} catch (EngineException e){ throw new GardeLiaWebuploadException(e); }}
			set { try {obj.bW(value);} catch (EngineException e){ throw new GardeLiaWebuploadException(e); }}
		}
		
		/// <summary>
		/// This property includes a set of properties related to proxy access.
		/// </summary>
		[ComponentModel.Browsable(true)]
		[ComponentModel.Category("WebUpload"),ComponentModel.DesignerSerializationVisibility(ComponentModel.DesignerSerializationVisibility.Content)]
		[ComponentModel.Description("This property includes a set of properties related to proxy access.")]
		public Proxy Proxy
		{
			// Null handling matches Firewall: null in either direction passes through, and any
			// other value crosses as the object returned by Unwrap.
			get { try { ProxySettings val = obj.HA(); return (val == null) ? null : new Proxy(val); } catch (EngineException e){ throw new GardeLiaWebuploadException(e); }}
			set { try {obj.Kq((value == null) ? null : value.Unwrap());} catch (EngineException e){ throw new GardeLiaWebuploadException(e); }}
		}
		
		/// <summary>
		/// The proxy section is serialized only while Proxy returns a non-null value.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeProxy() {
			return Proxy != null;
		}

		/// <summary>
		/// This property includes the referer URL/document (optional).
		/// </summary>
		[ComponentModel.Browsable(false)]
		[ComponentModel.DefaultValue("")]
		[ComponentModel.Category("WebUpload"),ComponentModel.DesignerSerializationVisibility(ComponentModel.DesignerSerializationVisibility.Hidden)]
		[ComponentModel.Description("This property includes the referer URL/document (optional).")]
		public string Referer
		{
			get { try {return obj.HZ();} catch (EngineException e){ throw new GardeLiaWebuploadException(e); }}
			set { try {obj.tR(value);} catch (EngineException e){ throw new GardeLiaWebuploadException(e); }}
		}

		/// <summary>
		/// Instructs the component to unconditionally accept the server certificate 
		///  that matches the supplied certificate.
		/// </summary>
		[ComponentModel.Browsable(true)]
		[ComponentModel.Editor("nsoftware.async.GardeLia.CertificateUITypeEditor, nsoftware.GardeLia.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		[ComponentModel.DesignerSerializationVisibility(ComponentModel.DesignerSerializationVisibility.Content)]
		[ComponentModel.Category("WebUpload")]
		[ComponentModel.Description("Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.")]
		public Certificate SSLAcceptServerCert
		{
			// Returns a new Certificate wrapper for each non-null handle; setting null passes null
			// to the session.
			get { try { CertificateHandle2 val = obj.xj(); return (val == null) ? null : new Certificate(val); } catch (EngineException e){ throw new GardeLiaWebuploadException(e); }}
			set { try {obj.jx((value == null) ? null : value.Unwrap());} catch (EngineException e){ throw new GardeLiaWebuploadException(e); }}
		}
		
		/// <summary>
		/// Serialized only when an accepted server certificate is present.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLAcceptServerCert() {
			return SSLAcceptServerCert != null;
		}

		/// <summary>
		/// The certificate to be used during SSL negotiation.
		/// </summary>
		[ComponentModel.Browsable(true)]
		[ComponentModel.Editor("nsoftware.async.GardeLia.CertificateUITypeEditor, nsoftware.GardeLia.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		[ComponentModel.DesignerSerializationVisibility(ComponentModel.DesignerSerializationVisibility.Content)]
		[ComponentModel.Category("WebUpload")]
		[ComponentModel.Description("The certificate to be used during SSL negotiation.")]
		public Certificate SSLCert
		{
			// Same wrapping as SSLAcceptServerCert, but through obj.xg and obj.jj.
			get { try { CertificateHandle2 val = obj.xg(); return (val == null) ? null : new Certificate(val); } catch (EngineException e){ throw new GardeLiaWebuploadException(e); }}
			set { try {obj.jj((value == null) ? null : value.Unwrap());} catch (EngineException e){ throw new GardeLiaWebuploadException(e); }}
		}
		
		/// <summary>
		/// The client certificate is written to designer code only while the getter returns a
		/// non-null value.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLCert() {
			return SSLCert != null;
		}

		/// <summary>
		/// This specifies the SSL/TLS implementation to use.
		/// </summary>
		[ComponentModel.Browsable(true)]
		[ComponentModel.DefaultValue(WebuploadSSLProviders.sslpAutomatic)]
		[ComponentModel.Category("WebUpload"),ComponentModel.DesignerSerializationVisibility(ComponentModel.DesignerSerializationVisibility.Visible)]
		[ComponentModel.Description("This specifies the SSL/TLS implementation to use.")]
		public WebuploadSSLProviders SSLProvider 
		{ 
			// The constructor seeds this with zero through obj.js, before any user value.
			get { try { return (WebuploadSSLProviders) obj.xo(); } catch (EngineException e) { throw new GardeLiaWebuploadException(e); } }
			set { try { obj.js((int) value); } catch (EngineException e) { throw new GardeLiaWebuploadException(e); } }
		}

		
		/// <summary>
		/// The server certificate for the last established connection.
		/// </summary>
		[ComponentModel.Browsable(true)]
		[ComponentModel.ReadOnly(true)]
		[ComponentModel.DesignerSerializationVisibility(ComponentModel.DesignerSerializationVisibility.Content)]
		[ComponentModel.Category("WebUpload")]
		[ComponentModel.Description("The server certificate for the last established connection.")]
		public Certificate SSLServerCert
		{
			// Read-only, with no setter; each read wraps the session's current handle or returns
			// null.
			get { try { CertificateHandle2 val = obj.mD(); return (val == null) ? null : new Certificate(val); } catch (EngineException e){ throw new GardeLiaWebuploadException(e); }}
		}
		
		/// <summary>
		/// Always false: the server certificate comes from a live connection, so the designer never
		/// writes it out.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLServerCert() {
			return false;
		}


		/// <summary>
		/// This property is the first line of the last server response.
		/// </summary>
		[ComponentModel.Browsable(false)]
		[ComponentModel.ReadOnly(true)]
		[ComponentModel.DefaultValue("")]
		[ComponentModel.Category("WebUpload"),ComponentModel.DesignerSerializationVisibility(ComponentModel.DesignerSerializationVisibility.Hidden)]
		[ComponentModel.Description("This property is the first line of the last server response.")]
		public string StatusLine
		{
			get { try {return obj.iH();} catch (EngineException e){ throw new GardeLiaWebuploadException(e); }}
		}
		
		/// <summary>
		/// A timeout for the component.
		/// </summary>
		[ComponentModel.Browsable(true)]
		[ComponentModel.DefaultValue(60)]
		[ComponentModel.Category("WebUpload"),ComponentModel.DesignerSerializationVisibility(ComponentModel.DesignerSerializationVisibility.Visible)]
		[ComponentModel.Description("A timeout for the component.")]
		public int Timeout
		{
			// Read through the ITimeoutProvider interface cast but written through obj.U, the same
			// call the constructor uses to set 60.
			get { try {return ((ITimeoutProvider)obj).o();} catch (EngineException e){ throw new GardeLiaWebuploadException(e); }}
			set { try {obj.U(value);} catch (EngineException e){ throw new GardeLiaWebuploadException(e); }}
		}
		
		/// <summary>
		/// This property includes the contents of the last response from the server.
		/// </summary>
		[ComponentModel.Browsable(false)]
		[ComponentModel.ReadOnly(true)]
		[ComponentModel.Category("WebUpload"),ComponentModel.DesignerSerializationVisibility(ComponentModel.DesignerSerializationVisibility.Hidden)]
		[ComponentModel.Description("This property includes the contents of the last response from the server.")]
		public byte[] TransferredDataB
		{
			// Returns whatever array the session gives out, with no copy made here.
			get { try {return obj.io();} catch (EngineException e){ throw new GardeLiaWebuploadException(e); }}
		}
		[ComponentModel.Browsable(false)]
		[ComponentModel.DefaultValue("")]
		[ComponentModel.Category("WebUpload"),ComponentModel.DesignerSerializationVisibility(ComponentModel.DesignerSerializationVisibility.Hidden)]
		[ComponentModel.Description("This property includes the contents of the last response from the server.")]
		public string TransferredData
		{
			// Built from the same bytes as TransferredDataB, passed together with obj.p() to
			// TextCodec.i. Each read repeats that conversion.
			get { try {return FtpClient.TextCodec.i(obj.io(), obj.p());} catch (EngineException e){ throw new GardeLiaWebuploadException(e); }}
		}
		
		/// <summary>
		/// This property specifies the the maximum amount of data to be transferred.
		/// </summary>
		[ComponentModel.Browsable(true)]
		[ComponentModel.DefaultValue(0L)]
		[ComponentModel.Category("WebUpload"),ComponentModel.DesignerSerializationVisibility(ComponentModel.DesignerSerializationVisibility.Visible)]
		[ComponentModel.Description("This property specifies the the maximum amount of data to be transferred.")]
		public long TransferredDataLimit
		{
			get { try {return obj.iE();} catch (EngineException e){ throw new GardeLiaWebuploadException(e); }}
			// The constructor seeds zero through obj.tB, matching the DefaultValue of 0L.
			set { try {obj.tB(value);} catch (EngineException e){ throw new GardeLiaWebuploadException(e); }}
		}
		
		/// <summary>
		/// This property includes the full set of headers as received from the server.
		/// </summary>
		[ComponentModel.Browsable(false)]
		[ComponentModel.ReadOnly(true)]
		[ComponentModel.DefaultValue("")]
		[ComponentModel.Category("WebUpload"),ComponentModel.DesignerSerializationVisibility(ComponentModel.DesignerSerializationVisibility.Hidden)]
		[ComponentModel.Description("This property includes the full set of headers as received from the server.")]
		public string TransferredHeaders
		{
			// The raw header text, in contrast to the per-field HeaderList from ParsedHeaders.
			get { try {return obj.iA();} catch (EngineException e){ throw new GardeLiaWebuploadException(e); }}
		}
		
		/// <summary>
		/// The URL to post information to.
		/// </summary>
		/// <remarks>
		/// This property includes the URL to which information is posted.
		///</remarks>
		[ComponentModel.Browsable(true)]
		[ComponentModel.DefaultValue("")]
		[ComponentModel.Category("WebUpload"),ComponentModel.DesignerSerializationVisibility(ComponentModel.DesignerSerializationVisibility.Visible)]
		[ComponentModel.Description("The URL to post information to.")]
		public string URL
		{
			get { try {return obj.HE();} catch (EngineException e){ throw new GardeLiaWebuploadException(e); }}
			// Upload uses this stored URL; UploadTo takes its URL as a parameter instead.
			set { try {obj.KO(value);} catch (EngineException e){ throw new GardeLiaWebuploadException(e); }}
		}
		/// <summary>
		/// This property includes a user name if authentication is to be used.
		/// </summary>
		[ComponentModel.Browsable(true)]
		[ComponentModel.DefaultValue("")]
		[ComponentModel.Category("WebUpload"),ComponentModel.DesignerSerializationVisibility(ComponentModel.DesignerSerializationVisibility.Visible)]
		[ComponentModel.Description("This property includes a user name if authentication is to be used.")]
		public string User
		{
			get { try {return obj.ba();} catch (EngineException e){ throw new GardeLiaWebuploadException(e); }}
			// Forwards to the same session setter the constructor seeds with an empty string.
			set { try {obj.bv(value);} catch (EngineException e){ throw new GardeLiaWebuploadException(e); }}
		}
	#endregion

		#region Worker Methods
	/// <summary>
	/// Adds a cookie manually.
	/// </summary>
		public Task AddCookie(string cookieName, string cookieValue) 
		{
			// Forwards with CancellationToken.None, so the call cannot be cancelled from outside.
			return AddCookie(cookieName, cookieValue, CancellationToken.None);
		}

		/// <summary>
		/// Runs RTKCheck before touching the guard, so a license failure throws before any waiting.
		/// Only EngineException is wrapped; other exceptions, including OperationCanceledException
		/// from WaitAsync, pass through unchanged.
		/// </summary>
		public async Task AddCookie(string cookieName, string cookieValue, CancellationToken cancellationToken) 
		{
			FtpClient.EngineException jayEx = null;
			RTKCheck();
		
		
				bool acquired = false;
				try {
			
					// If the token is cancelled while waiting, WaitAsync throws before acquired is
					// set, so finally does not release a slot this call never held. After disposal
					// the guard is skipped entirely.
					if (!disposed) { await AddCookieGuard.WaitAsync(cancellationToken); acquired = true; } // wait on this method until the previous call is finished
					// The caller's token goes to the session just for this call; finally always
					// swaps in CancellationToken.None, so a later call does not inherit a stale
					// token.
					obj.c(cancellationToken);
					await obj.V(cookieName, cookieValue);

					return;


				}
				catch (EngineException jayExCaught)
				{
					jayEx = jayExCaught;
					// Throws any nested TaskCanceledException directly; otherwise the next line
					// wraps the engine error.
					CheckCancelException(jayEx);
					throw new GardeLiaWebuploadException(jayEx);
				}
				finally
				{
					obj.c(CancellationToken.None);
					// Releases only a slot this call acquired and only while the semaphore is not
					// disposed. Releasing without acquiring would raise the count above one and
					// let two calls in at once.
					if (!disposed && acquired) AddCookieGuard.Release();
				}
		}


	/// <summary>
	/// Adds a file variable to be sent as part of a multi-part form data request.
	/// </summary>
		public Task AddFileVar(string fileVar, string fileName) 
		{
			// Token-free overload; same as passing CancellationToken.None.
			return AddFileVar(fileVar, fileName, CancellationToken.None);
		}

		/// <summary>
		/// Same guard, token and error steps as AddCookie, with its own AddFileVarGuard, so it can
		/// run alongside an AddCookie or AddFormVar call.
		/// </summary>
		public async Task AddFileVar(string fileVar, string fileName, CancellationToken cancellationToken) 
		{
			FtpClient.EngineException jayEx = null;
			RTKCheck();
		
		
				bool acquired = false;
				try {
			
					if (!disposed) { await AddFileVarGuard.WaitAsync(cancellationToken); acquired = true; } // wait on this method until the previous call is finished
					obj.c(cancellationToken);
					// The session receives the variable name and file name as given; no check of
					// the file is done here.
					await obj.AddFileVarAsync(fileVar, fileName);

					return;


				}
				catch (EngineException jayExCaught)
				{
					jayEx = jayExCaught;
					CheckCancelException(jayEx);
					throw new GardeLiaWebuploadException(jayEx);
				}
				finally
				{
					obj.c(CancellationToken.None);
					if (!disposed && acquired) AddFileVarGuard.Release();
				}
		}


	/// <summary>
	/// Adds a form variable to be sent as part of a multi-part form data request.
	/// </summary>
		public Task AddFormVar(string varName, string varValue) 
		{
			// Token-free overload forwarding CancellationToken.None.
			return AddFormVar(varName, varValue, CancellationToken.None);
		}

		/// <summary>
		/// Follows the AddCookie pattern with AddFormVarGuard; only EngineException is wrapped.
		/// </summary>
		public async Task AddFormVar(string varName, string varValue, CancellationToken cancellationToken) 
		{
			FtpClient.EngineException jayEx = null;
			RTKCheck();
		
		
				bool acquired = false;
				try {
			
					if (!disposed) { await AddFormVarGuard.WaitAsync(cancellationToken); acquired = true; } // wait on this method until the previous call is finished
					obj.c(cancellationToken);
					await obj.AddFormVarAsync(varName, varValue);

					return;


				}
				catch (EngineException jayExCaught)
				{
					jayEx = jayExCaught;
					CheckCancelException(jayEx);
					throw new GardeLiaWebuploadException(jayEx);
				}
				finally
				{
					obj.c(CancellationToken.None);
					if (!disposed && acquired) AddFormVarGuard.Release();
				}
		}


	/// <summary>
	/// Performs a configuration.
	/// </summary>
		public Task<string> Config(string configurationString) 
		{
			// Token-free overload forwarding CancellationToken.None.
			return Config(configurationString, CancellationToken.None);
		}

		/// <summary>
		/// Four exact, case-sensitive keys are answered locally before any license check or guard.
		/// NodeID, BuildInfo and MajorVersion do not touch the session, and LicenseInfo is answered
		/// through LicenseHelper. Example: "BuildInfo" returns "22.0.8648" at once, while
		/// "buildinfo" falls through to the session.
		/// </summary>
		public async Task<string> Config(string configurationString, CancellationToken cancellationToken) 
		{
			FtpClient.EngineException jayEx = null;
			string jayRetVal;
		
				if (configurationString == "NodeID") {
					jayRetVal = FtpClient.NodeIdentity2.g();
					return jayRetVal;
				}

				if (configurationString == "BuildInfo") {
					jayRetVal = "22.0.8648";
					return jayRetVal;
				}

				if (configurationString == "MajorVersion") {
					jayRetVal = "22";
					return jayRetVal;
				}

				if (configurationString == "LicenseInfo") {
					jayRetVal = FtpClient.LicenseHelper.j(51, typeof(Webupload), rtk, "");
					return jayRetVal;
				}

				// Needs three things: a non-null string, a case-insensitive UseFIPSCompliantAPI
				// prefix after leading blanks are trimmed, and an '=' somewhere after the first
				// character. "  usefipscompliantapi=true" passes; "UseFIPSCompliantAPI" alone has
				// no '=' and skips the helper.
				if (configurationString != null && configurationString.TrimStart().StartsWith("UseFIPSCompliantAPI", System.StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0)
				{
					FtpClient.LicenseHelper.t(rtk);
				}
				// Every other string, null included, goes through the license check and then the
				// session.
				RTKCheck();
		
				bool acquired = false;
				try {
			
					if (!disposed) { await ConfigGuard.WaitAsync(cancellationToken); acquired = true; } // wait on this method until the previous call is finished
					obj.c(cancellationToken);
					// The session's answer is returned as the task result; a null
					// configurationString reaches the session unchanged.
					jayRetVal = await obj.k(configurationString);

					return jayRetVal;


				}
				catch (EngineException jayExCaught)
				{
					jayEx = jayExCaught;
					CheckCancelException(jayEx);
					throw new GardeLiaWebuploadException(jayEx);
				}
				finally
				{
					obj.c(CancellationToken.None);
					if (!disposed && acquired) ConfigGuard.Release();
				}
		}


	/// <summary>
	/// Processes events from the internal message queue.
	/// </summary>
		public Task DoEvents() 
		{
			// Token-free overload forwarding CancellationToken.None.
			return DoEvents(CancellationToken.None);
		}

		/// <summary>
		/// Same structure as the other worker methods, guarded by DoEventsGuard; the session call
		/// is obj.t.
		/// </summary>
		public async Task DoEvents(CancellationToken cancellationToken) 
		{
			FtpClient.EngineException jayEx = null;
			RTKCheck();
		
		
				bool acquired = false;
				try {
			
					if (!disposed) { await DoEventsGuard.WaitAsync(cancellationToken); acquired = true; } // wait on this method until the previous call is finished
					obj.c(cancellationToken);
					await obj.t();

					return;


				}
				catch (EngineException jayExCaught)
				{
					jayEx = jayExCaught;
					CheckCancelException(jayEx);
					throw new GardeLiaWebuploadException(jayEx);
				}
				finally
				{
					obj.c(CancellationToken.None);
					if (!disposed && acquired) DoEventsGuard.Release();
				}
		}


	/// <summary>
	/// Interrupts the current action.
	/// </summary>
		public Task Interrupt() 
		{
			// Token-free overload forwarding CancellationToken.None.
			return Interrupt(CancellationToken.None);
		}

		/// <summary>
		/// Has its own InterruptGuard, so it does not wait behind a running Upload or UploadTo; the
		/// session call it makes is InitializeAsync.
		/// </summary>
		public async Task Interrupt(CancellationToken cancellationToken) 
		{
			FtpClient.EngineException jayEx = null;
			RTKCheck();
		
		
				bool acquired = false;
				try {
			
					if (!disposed) { await InterruptGuard.WaitAsync(cancellationToken); acquired = true; } // wait on this method until the previous call is finished
					obj.c(cancellationToken);
					await obj.InitializeAsync();

					return;


				}
				catch (EngineException jayExCaught)
				{
					jayEx = jayExCaught;
					CheckCancelException(jayEx);
					throw new GardeLiaWebuploadException(jayEx);
				}
				finally
				{
					obj.c(CancellationToken.None);
					if (!disposed && acquired) InterruptGuard.Release();
				}
		}


	/// <summary>
	/// Resets all properties to their default values.
	/// </summary>
		public Task Reset() 
		{
			// Token-free overload forwarding CancellationToken.None.
			return Reset(CancellationToken.None);
		}

		/// <summary>
		/// Guarded by ResetGuard alone, so it can overlap calls of any other worker method; the
		/// session call is FinalizeAsync.
		/// </summary>
		public async Task Reset(CancellationToken cancellationToken) 
		{
			FtpClient.EngineException jayEx = null;
			RTKCheck();
		
		
				bool acquired = false;
				try {
			
					if (!disposed) { await ResetGuard.WaitAsync(cancellationToken); acquired = true; } // wait on this method until the previous call is finished
					obj.c(cancellationToken);
					await obj.FinalizeAsync();

					return;


				}
				catch (EngineException jayExCaught)
				{
					jayEx = jayExCaught;
					CheckCancelException(jayEx);
					throw new GardeLiaWebuploadException(jayEx);
				}
				finally
				{
					obj.c(CancellationToken.None);
					if (!disposed && acquired) ResetGuard.Release();
				}
		}


	/// <summary>
	/// Uploads the file(s) to the URL.
	/// </summary>
		public Task Upload() 
		{
			// Token-free overload forwarding CancellationToken.None.
			return Upload(CancellationToken.None);
		}

		/// <summary>
		/// Uses the URL already stored through the URL property and calls the session's
		/// ConnectAsync. Concurrent Upload calls queue on UploadGuard.
		/// </summary>
		public async Task Upload(CancellationToken cancellationToken) 
		{
			FtpClient.EngineException jayEx = null;
			RTKCheck();
		
		
				bool acquired = false;
				try {
			
					if (!disposed) { await UploadGuard.WaitAsync(cancellationToken); acquired = true; } // wait on this method until the previous call is finished
					obj.c(cancellationToken);
					await obj.ConnectAsync();

					return;


				}
				catch (EngineException jayExCaught)
				{
					jayEx = jayExCaught;
					CheckCancelException(jayEx);
					throw new GardeLiaWebuploadException(jayEx);
				}
				finally
				{
					obj.c(CancellationToken.None);
					if (!disposed && acquired) UploadGuard.Release();
				}
		}


	/// <summary>
	/// Uploads the file(s) to the provided URL.
	/// </summary>
		public Task UploadTo(string URL) 
		{
			// Token-free overload forwarding CancellationToken.None.
			return UploadTo(URL, CancellationToken.None);
		}

		/// <summary>
		/// Holds UploadToGuard rather than UploadGuard, so an UploadTo call and an Upload call are
		/// not serialized against each other; the URL goes to the session's SetTargetAsync.
		/// </summary>
		public async Task UploadTo(string URL, CancellationToken cancellationToken) 
		{
			FtpClient.EngineException jayEx = null;
			RTKCheck();
		
		
				bool acquired = false;
				try {
			
					if (!disposed) { await UploadToGuard.WaitAsync(cancellationToken); acquired = true; } // wait on this method until the previous call is finished
					obj.c(cancellationToken);
					await obj.SetTargetAsync(URL);

					return;


				}
				catch (EngineException jayExCaught)
				{
					jayEx = jayExCaught;
					CheckCancelException(jayEx);
					throw new GardeLiaWebuploadException(jayEx);
				}
				finally
				{
					obj.c(CancellationToken.None);
					// As in every worker method, the session token is reset before the guard is
					// released, so the next waiting call starts with CancellationToken.None until
					// it sets its own.
					if (!disposed && acquired) UploadToGuard.Release();
				}
		}


	#endregion

	}	// end class
}	// end namespace
