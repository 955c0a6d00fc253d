/*
 * Wraps an inner engine object (obj) as a designer-visible Component. Each property accessor and
 * public method forwards to obj and turns a VOw exception into IPWorksWebuploadException, and most
 * public methods first run the one-time runtime-key check in RTKCheck. The engine reports back
 * through the public Fire methods, which copy their arguments into a new event-args object and
 * raise the matching event, either directly or by posting to the InvokeThrough
 * SynchronizationContext and waiting. syncObj is shared between obj and InvokeEvent, and the Fire
 * thread holds it while a posted handler runs. Licensing is settled once in the constructor, and
 * Dispose releases both the license and obj.
 */
using System;
using System.ComponentModel;
using System.Threading;

using nsoftware.IPWorks;

using norviNor;

namespace nsoftware.IPWorks {
	[DefaultEvent("OnUploadProgress"), LicenseProvider(typeof(WebuploadExtraValues))]
	public class Webupload : Component , Vay, Val
	{
		/// <summary>
		/// Inner engine, created in the constructor with this component and syncObj. Every property
		/// accessor and method of this class forwards to it, and every Fire method reads obj.ue()
		/// from it.
		/// </summary>
		private Vsj obj;
		/// <summary>
		/// Lock object handed to obj at construction. InvokeEvent holds it for the whole time it
		/// waits on a posted handler.
		/// </summary>
		private object syncObj;

		/// <summary>
		/// Returns httpCtx when set, otherwise GetHttpContextBase(). Any exception yields null, so
		/// the constructor's context test falls through to the plain LicenseManager.Validate branch
		/// instead of failing.
		/// </summary>
		private static object GetHttpContext() {
			try {
				return httpCtx ?? GetHttpContextBase();
			} catch {
				return null;
			}
		}

		private static object GetHttpContextBase() {
			return null;
		}

		// default constructor
		public Webupload() : this(null, null)
		{
		}

		public Webupload(string rtk) : this(null, rtk)
		{}

		public Webupload(IContainer container): this(container, null)
		{}

		/// <summary>
		/// Key for LicenseManager.LockContext and UnlockContext. Unlocking needs the same object
		/// that locked, so one static readonly instance serves every constructor call.
		/// </summary>
		private static readonly object licenseManagerLock = new object();

		/// <summary>
		/// Runtime key from the constructor or RuntimeLicense. RTKCheck validates it, and Config
		/// passes it to XTi.i and XTi.Y.
		/// </summary>
		private string rtk;
		/// <summary>
		/// Set to true only after XTi.v returns without throwing, so later RTKCheck calls skip
		/// validation.
		/// </summary>
		private bool rtk_pass = false;
		/// <summary>
		/// License returned by LicenseManager.Validate in the constructor's last branch. It stays
		/// null in the other two branches and is released in MyDispose.
		/// </summary>
		private License lob = null;

		private static object httpCtx = null;

		/// <summary>
		/// All other constructors chain here with null for the missing arguments. The steps run in
		/// this order: register with the container, build and preset the engine, then settle
		/// licensing by one of three routes.
		/// </summary>
		public Webupload(IContainer container, string rtk)
		{
			// Once added, the container disposes this component when the container itself is
			// disposed.
			if (container != null)
				container.Add(this);

			try {
				// syncObj must exist before obj, because obj's constructor takes it.
				syncObj = new object();
				obj = new Vsj(this, syncObj);
				this.obj.SD("IPWorks");
				((VOn) obj).l("8668");
				// These calls use the same obj members as the property setters, such as fk for
				// Accept, TH for Timeout and Tu for URL. They set the values the DefaultValue
				// attributes declare; for example, Timeout starts at 60.
				obj.fk("");
				obj.pr("");
				obj.fO(0);
				obj.Wk(0);
				obj.ur("");
				obj.uz("");
				obj.SI(0);
				obj.TH(60);
				obj.WQ(0);
				obj.Tu("");
				obj.uC("");
			}
			catch (VOw) {
			}
			
			// A VOw thrown by the setup above is swallowed, so licensing below still runs. An
			// explicit key takes precedence: it is stored and checked at once through RTKCheck,
			// and LicenseManager is not consulted.
			if (rtk != null) {
				this.rtk = rtk;
				RTKCheck();
			} else if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
				// Reached when GetHttpContext returns non-null and the license context is in
				// runtime mode. Locking typeof(LicenseManager) serializes the swap of the static
				// CurrentContext. The original context is saved first and restored in finally, so
				// other code sees it unchanged even if Validate throws.
				lock (typeof(LicenseManager)) {
					LicenseContext currentCtx = LicenseManager.CurrentContext;
					try {
						// XTm is current only for this one Validate call. LockContext stops any
						// other code from replacing CurrentContext until the matching
						// UnlockContext.
						LicenseManager.CurrentContext = new XTm();
						LicenseManager.LockContext(licenseManagerLock);
						LicenseManager.Validate(typeof(Webupload), this);
					}
					catch (Exception) {
					}
					finally {
						// Unlocking must come before the restore, because setting CurrentContext
						// while the context is locked throws InvalidOperationException. In this
						// branch a failed validation is ignored and lob stays null.
						LicenseManager.UnlockContext(licenseManagerLock);
						LicenseManager.CurrentContext = currentCtx;
					}
				}
			} else {
				// Default route. LicenseManager.Validate throws LicenseException when no valid
				// license is found, which makes construction fail. The returned License is kept in
				// lob for disposal.
				lob = LicenseManager.Validate(typeof(Webupload), this);
			}

		}
		[
		DefaultValue("IPWorks 2022 - www.vendor.example"),
		Description("Information about the component. Click to visit the product web page."),
		ParenthesizePropertyName(true),
		Editor("nsoftware.IPWorks.AboutWebuploadTypeEditor, nsoftware.IPWorks.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")
		]
		public string About {
			// The getter returns a constant and the setter ignores its value, so assigning About
			// changes nothing.
			get { return "IPWorks 2022 [Build 8668]"; }
			set {}
		}

		[
			Browsable(false),
			DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
			Description("Runtime license key (derived automatically from the development license)."),
			Category("WebUpload"),
			DefaultValue("")
		]
		public string RuntimeLicense {
			get {
				// A non-empty stored key is returned as is. Otherwise XTi.P is asked for one and
				// the result is cached in rtk. An exception leaves rtk as it was, and a null
				// result is reported as an empty string.
				if (rtk != null && rtk.Length > 0) return rtk;
				try {
					int csum = 0;
					rtk = XTi.P(51, typeof(Webupload), ref csum);
				}
				catch (Exception) {
				}
				return rtk ?? "";
			}
			set {
				// A null or empty value leaves the key unchanged. "-" is first stored like any
				// other non-empty value and then cleared to null by the next check, so the getter
				// will derive a key again.
				if (value != null && value.Length > 0) {
					rtk = value;
				}
				if (value == "-") rtk = null;
			}
		}

		/// <summary>
		/// Validates rtk through XTi.v at most once per instance. rtk_pass is set only after XTi.v
		/// returns, so if it throws, the exception reaches the caller and the next call tries
		/// again.
		/// </summary>
		private void RTKCheck() {
			if(!rtk_pass) {
				XTi.v(51, typeof(Webupload), rtk);
				rtk_pass = true;
			}
		}

		/// <summary>
		/// Releases the license first, then the engine. lob is set to null so that a repeated call
		/// releases it only once.
		/// </summary>
		private void MyDispose() {
			if(lob != null) {
				lob.Dispose();
				lob = null;
			}

			if(obj != null)
				obj.Dispose();
		}

		/// <summary>
		/// MyDispose runs whatever the disposing flag is. base.Dispose sits in finally, so
		/// Component's own cleanup still runs even if releasing the license or the engine throws.
		/// </summary>
		protected override void Dispose(bool disposing) {
			try {
				MyDispose();
			}
			finally {
				base.Dispose(disposing);
			}
		}

		//delegate definitions
		public delegate void OnConnectedHandler(object sender, WebuploadConnectedEventArgs e);
		public delegate void OnConnectionStatusHandler(object sender, WebuploadConnectionStatusEventArgs e);
		public delegate void OnDisconnectedHandler(object sender, WebuploadDisconnectedEventArgs e);
		public delegate void OnEndTransferHandler(object sender, WebuploadEndTransferEventArgs e);
		public delegate void OnErrorHandler(object sender, WebuploadErrorEventArgs e);
		public delegate void OnHeaderHandler(object sender, WebuploadHeaderEventArgs e);
		public delegate void OnLogHandler(object sender, WebuploadLogEventArgs e);
		public delegate void OnRedirectHandler(object sender, WebuploadRedirectEventArgs e);
		public delegate void OnSetCookieHandler(object sender, WebuploadSetCookieEventArgs e);
		public delegate void OnSSLServerAuthenticationHandler(object sender, WebuploadSSLServerAuthenticationEventArgs e);
		public delegate void OnSSLStatusHandler(object sender, WebuploadSSLStatusEventArgs e);
		public delegate void OnStartTransferHandler(object sender, WebuploadStartTransferEventArgs e);
		public delegate void OnStatusHandler(object sender, WebuploadStatusEventArgs e);
		public delegate void OnTransferHandler(object sender, WebuploadTransferEventArgs e);
		public delegate void OnUploadProgressHandler(object sender, WebuploadUploadProgressEventArgs e);

		//events
		[
		Description("This event is fired immediately after a connection completes (or fails)."),
		]
		public event OnConnectedHandler OnConnected;
		/// <summary>
		/// Called by the engine when a connection completes. Like the other Fire methods, it does
		/// nothing without subscribers and builds a fresh args object per call. A handler exception
		/// is wrapped in a VOw with code -1, raised again through OnError by ReportEventError, and
		/// then passed to obj.uM, so it does not propagate from this catch.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireConnected(int statusCode, string description) {
			if (OnConnected != null) {
				WebuploadConnectedEventArgs e = new WebuploadConnectedEventArgs();
				// Charset carries obj.ue(), the same value TransferredData uses to decode the
				// response bytes, so handlers see the engine's current setting.
				e.Charset = obj.ue();
				e._StatusCode = statusCode;
				e._Description = description;
				try {
					// With no InvokeThrough context, or when already running on it, the handler is
					// called directly. InvokeEvent is used only when the firing thread is on a
					// different context, where it posts and then waits.
					if (invoker != null && invoker != SynchronizationContext.Current) {
						InvokeEvent(OnConnected, e);
					} else
						OnConnected(this, e);
				}
				catch (Exception ex) {
					VOw cex = new VOw(ex, -1, "An unhandled error occurred in the Connected event handler: " + ex.Message);
					ReportEventError(cex);
					obj.uM(cex);
				}
			}
		}

		[
		Description("This event is fired to indicate changes in the connection state."),
		]
		public event OnConnectionStatusHandler OnConnectionStatus;
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireConnectionStatus(string connectionEvent, int statusCode, string description) {
			if (OnConnectionStatus != null) {
				WebuploadConnectionStatusEventArgs e = new WebuploadConnectionStatusEventArgs();
				e.Charset = obj.ue();
				e._ConnectionEvent = connectionEvent;
				e._StatusCode = statusCode;
				e._Description = description;
				try {
					if (invoker != null && invoker != SynchronizationContext.Current) {
						InvokeEvent(OnConnectionStatus, e);
					} else
						OnConnectionStatus(this, e);
				}
				catch (Exception ex) {
					VOw cex = new VOw(ex, -1, "An unhandled error occurred in the ConnectionStatus event handler: " + ex.Message);
					ReportEventError(cex);
					obj.uM(cex);
				}
			}
		}

		[
		Description("This event is fired when a connection is closed."),
		]
		public event OnDisconnectedHandler OnDisconnected;
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireDisconnected(int statusCode, string description) {
			if (OnDisconnected != null) {
				WebuploadDisconnectedEventArgs e = new WebuploadDisconnectedEventArgs();
				e.Charset = obj.ue();
				e._StatusCode = statusCode;
				e._Description = description;
				try {
					if (invoker != null && invoker != SynchronizationContext.Current) {
						InvokeEvent(OnDisconnected, e);
					} else
						OnDisconnected(this, e);
				}
				catch (Exception ex) {
					VOw cex = new VOw(ex, -1, "An unhandled error occurred in the Disconnected event handler: " + ex.Message);
					ReportEventError(cex);
					obj.uM(cex);
				}
			}
		}

		[
		Description("Fired when a document finishes transferring."),
		]
		public event OnEndTransferHandler OnEndTransfer;
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireEndTransfer(int direction) {
			if (OnEndTransfer != null) {
				WebuploadEndTransferEventArgs e = new WebuploadEndTransferEventArgs();
				e.Charset = obj.ue();
				e._Direction = direction;
				try {
					if (invoker != null && invoker != SynchronizationContext.Current) {
						InvokeEvent(OnEndTransfer, e);
					} else
						OnEndTransfer(this, e);
				}
				catch (Exception ex) {
					VOw cex = new VOw(ex, -1, "An unhandled error occurred in the EndTransfer event handler: " + ex.Message);
					ReportEventError(cex);
					obj.uM(cex);
				}
			}
		}

		[
		Description("Information about errors during data delivery."),
		]
		public event OnErrorHandler OnError;
		/// <summary>
		/// Differs from the other Fire methods: a handler failure goes to obj.uM without
		/// ReportEventError. Reporting it would raise OnError again from inside the OnError handler
		/// that just failed.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description) {
			if (OnError != null) {
				WebuploadErrorEventArgs e = new WebuploadErrorEventArgs();
				e.Charset = obj.ue();
				e._ErrorCode = errorCode;
				e._Description = description;
				try {
					if (invoker != null && invoker != SynchronizationContext.Current) {
						InvokeEvent(OnError, e);
					} else
						OnError(this, e);
				}
				catch (Exception ex) {
					VOw cex = new VOw(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
					obj.uM(cex);
				}
			}
		}

		[
		Description("This event is fired every time a header line comes in."),
		]
		public event OnHeaderHandler OnHeader;
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireHeader(string field, string value) {
			if (OnHeader != null) {
				WebuploadHeaderEventArgs e = new WebuploadHeaderEventArgs();
				e.Charset = obj.ue();
				e._Field = field;
				e._Value = value;
				try {
					if (invoker != null && invoker != SynchronizationContext.Current) {
						InvokeEvent(OnHeader, e);
					} else
						OnHeader(this, e);
				}
				catch (Exception ex) {
					VOw cex = new VOw(ex, -1, "An unhandled error occurred in the Header event handler: " + ex.Message);
					ReportEventError(cex);
					obj.uM(cex);
				}
			}
		}

		[
		Description("This event fires once for each log message."),
		]
		public event OnLogHandler OnLog;
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireLog(int logLevel, string message, string logType) {
			if (OnLog != null) {
				WebuploadLogEventArgs e = new WebuploadLogEventArgs();
				e.Charset = obj.ue();
				e._LogLevel = logLevel;
				e._Message = message;
				e._LogType = logType;
				try {
					if (invoker != null && invoker != SynchronizationContext.Current) {
						InvokeEvent(OnLog, e);
					} else
						OnLog(this, e);
				}
				catch (Exception ex) {
					VOw cex = new VOw(ex, -1, "An unhandled error occurred in the Log event handler: " + ex.Message);
					ReportEventError(cex);
					obj.uM(cex);
				}
			}
		}

		[
		Description("This event is fired when a redirection is received from the server."),
		]
		public event OnRedirectHandler OnRedirect;
		/// <summary>
		/// accept is a one-element array used as an in-out flag. The engine's choice seeds
		/// e._Accept, and whatever the handler leaves there is written back. Example: accept[0]
		/// starts false, the handler sets Accept to true, and the engine reads true after this
		/// method returns.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireRedirect(string location, bool[] accept) {
			if (OnRedirect != null) {
				WebuploadRedirectEventArgs e = new WebuploadRedirectEventArgs();
				e.Charset = obj.ue();
				e._Location = location;
				e._Accept = accept[0];
				try {
					if (invoker != null && invoker != SynchronizationContext.Current) {
						InvokeEvent(OnRedirect, e);
					} else
						OnRedirect(this, e);
				}
				catch (Exception ex) {
					VOw cex = new VOw(ex, -1, "An unhandled error occurred in the Redirect event handler: " + ex.Message);
					ReportEventError(cex);
					obj.uM(cex);
				}
				// The write-back is outside try, so it also runs when the handler threw; a value
				// the handler set before throwing is kept.
				accept[0] = e._Accept;
			}
		}

		[
		Description("This event is fired for every cookie set by the server."),
		]
		public event OnSetCookieHandler OnSetCookie;
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSetCookie(string name, string value, string expires, string domain, string path, bool secure) {
			if (OnSetCookie != null) {
				WebuploadSetCookieEventArgs e = new WebuploadSetCookieEventArgs();
				e.Charset = obj.ue();
				e._Name = name;
				e._Value = value;
				e._Expires = expires;
				e._Domain = domain;
				e._Path = path;
				e._Secure = secure;
				try {
					if (invoker != null && invoker != SynchronizationContext.Current) {
						InvokeEvent(OnSetCookie, e);
					} else
						OnSetCookie(this, e);
				}
				catch (Exception ex) {
					VOw cex = new VOw(ex, -1, "An unhandled error occurred in the SetCookie event handler: " + ex.Message);
					ReportEventError(cex);
					obj.uM(cex);
				}
			}
		}

		[
		Description("Fired after the server presents its certificate to the client."),
		]
		public event OnSSLServerAuthenticationHandler OnSSLServerAuthentication;
		/// <summary>
		/// Uses the same in-out accept handling as FireRedirect. The certificate arrives as its
		/// encoded bytes together with the subject, issuer and the engine's status text.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
			if (OnSSLServerAuthentication != null) {
				WebuploadSSLServerAuthenticationEventArgs e = new WebuploadSSLServerAuthenticationEventArgs();
				e.Charset = obj.ue();
				e._CertEncodedB = certEncoded;
				e._CertSubject = certSubject;
				e._CertIssuer = certIssuer;
				e._Status = status;
				e._Accept = accept[0];
				try {
					if (invoker != null && invoker != SynchronizationContext.Current) {
						InvokeEvent(OnSSLServerAuthentication, e);
					} else
						OnSSLServerAuthentication(this, e);
				}
				catch (Exception ex) {
					VOw cex = new VOw(ex, -1, "An unhandled error occurred in the SSLServerAuthentication event handler: " + ex.Message);
					ReportEventError(cex);
					obj.uM(cex);
				}
				accept[0] = e._Accept;
			}
		}

		[
		Description("Shows the progress of the secure connection."),
		]
		public event OnSSLStatusHandler OnSSLStatus;
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSLStatus(string message) {
			if (OnSSLStatus != null) {
				WebuploadSSLStatusEventArgs e = new WebuploadSSLStatusEventArgs();
				e.Charset = obj.ue();
				e._Message = message;
				try {
					if (invoker != null && invoker != SynchronizationContext.Current) {
						InvokeEvent(OnSSLStatus, e);
					} else
						OnSSLStatus(this, e);
				}
				catch (Exception ex) {
					VOw cex = new VOw(ex, -1, "An unhandled error occurred in the SSLStatus event handler: " + ex.Message);
					ReportEventError(cex);
					obj.uM(cex);
				}
			}
		}

		[
		Description("Fired when a document starts transferring (after the headers)."),
		]
		public event OnStartTransferHandler OnStartTransfer;
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireStartTransfer(int direction) {
			if (OnStartTransfer != null) {
				WebuploadStartTransferEventArgs e = new WebuploadStartTransferEventArgs();
				e.Charset = obj.ue();
				e._Direction = direction;
				try {
					if (invoker != null && invoker != SynchronizationContext.Current) {
						InvokeEvent(OnStartTransfer, e);
					} else
						OnStartTransfer(this, e);
				}
				catch (Exception ex) {
					VOw cex = new VOw(ex, -1, "An unhandled error occurred in the StartTransfer event handler: " + ex.Message);
					ReportEventError(cex);
					obj.uM(cex);
				}
			}
		}

		[
		Description("This event is fired when the HTTP status line is received from the server."),
		]
		public event OnStatusHandler OnStatus;
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireStatus(string HTTPVersion, int statusCode, string description) {
			if (OnStatus != null) {
				WebuploadStatusEventArgs e = new WebuploadStatusEventArgs();
				e.Charset = obj.ue();
				e._HTTPVersion = HTTPVersion;
				e._StatusCode = statusCode;
				e._Description = description;
				try {
					if (invoker != null && invoker != SynchronizationContext.Current) {
						InvokeEvent(OnStatus, e);
					} else
						OnStatus(this, e);
				}
				catch (Exception ex) {
					VOw cex = new VOw(ex, -1, "An unhandled error occurred in the Status event handler: " + ex.Message);
					ReportEventError(cex);
					obj.uM(cex);
				}
			}
		}

		[
		Description("This event is fired while a document transfers (delivers document)."),
		]
		public event OnTransferHandler OnTransfer;
		/// <summary>
		/// bytesTransferred is a long, so running totals beyond the int range are carried.
		/// percentDone and the chunk bytes come from the engine as given.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text) {
			if (OnTransfer != null) {
				WebuploadTransferEventArgs e = new WebuploadTransferEventArgs();
				e.Charset = obj.ue();
				e._Direction = direction;
				e._BytesTransferred = bytesTransferred;
				e._PercentDone = percentDone;
				e._TextB = text;
				try {
					if (invoker != null && invoker != SynchronizationContext.Current) {
						InvokeEvent(OnTransfer, e);
					} else
						OnTransfer(this, e);
				}
				catch (Exception ex) {
					VOw cex = new VOw(ex, -1, "An unhandled error occurred in the Transfer event handler: " + ex.Message);
					ReportEventError(cex);
					obj.uM(cex);
				}
			}
		}

		[
		Description("Fired while the component is uploading files to the URL ."),
		]
		public event OnUploadProgressHandler OnUploadProgress;
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireUploadProgress(int percentDone) {
			if (OnUploadProgress != null) {
				WebuploadUploadProgressEventArgs e = new WebuploadUploadProgressEventArgs();
				e.Charset = obj.ue();
				e._PercentDone = percentDone;
				try {
					if (invoker != null && invoker != SynchronizationContext.Current) {
						InvokeEvent(OnUploadProgress, e);
					} else
						OnUploadProgress(this, e);
				}
				catch (Exception ex) {
					VOw cex = new VOw(ex, -1, "An unhandled error occurred in the UploadProgress event handler: " + ex.Message);
					ReportEventError(cex);
					obj.uM(cex);
				}
			}
		}

		/// <summary>
		/// Raises OnError directly, without going through InvokeThrough and without setting
		/// Charset. It carries the wrapped error's code (ce.P()) and text (ce.h()). An exception
		/// from that OnError handler is not caught here, so it propagates out of the calling Fire
		/// method.
		/// </summary>
		private void ReportEventError(VOw ce) {
			if (OnError != null) {
				WebuploadErrorEventArgs errArgs = new WebuploadErrorEventArgs();
				errArgs._ErrorCode = ce.P();
				errArgs._Description = ce.h();
				OnError(this, errArgs);
			}
		}

		/// <summary>
		/// Null by default, in which case every Fire method calls handlers on the engine's thread.
		/// Once a context is set, handlers go through InvokeEvent whenever the firing thread is on
		/// a different context.
		/// </summary>
		[Browsable(true), DefaultValue((string)null), Description("If set to a valid Control, all event calls are synchronized through it.")]
		public SynchronizationContext InvokeThrough {
			get { return invoker; }
			set { invoker = value; }
		}

		private SynchronizationContext invoker = null;

		/// <summary>
		/// Posts the handler to invoker and blocks until it has run. finished is set in finally, so
		/// the wait ends whether the handler returns or throws. DynamicInvoke wraps handler
		/// exceptions in TargetInvocationException, which is why the inner exception is kept when
		/// present. syncObj stays locked during the wait, so a posted event from another thread
		/// cannot start until this one has finished.
		/// </summary>
		private void InvokeEvent(Delegate onEventDelegate, object onEventArgs) {
			lock (this.syncObj) {
				bool finished = false;
				System.Exception handlerError = null;
				// Post runs the handler on the target context, so an exception it throws is kept and
				// rethrown to the try/catch in the Fire method that called here.
				invoker.Post(delegate { try { onEventDelegate.DynamicInvoke(this, onEventArgs); } catch (System.Exception ex) { handlerError = ex.InnerException ?? ex; } finally { finished = true; } }, null);
				while (!finished) VOl.g(syncObj, 10);
				if (handlerError != null) throw handlerError;
			}
		}
		
		/// <summary>
		/// Both accessors go to obj. The syncObj field that InvokeEvent locks is not changed by
		/// this setter.
		/// </summary>
		[
		Browsable(false),
		Description("Gets or sets an object that can be used to synchronize access to this component."),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
		]
		public object SyncRoot
		{
			get { return ((VOn) obj).E(); }
			set { obj.pT(value); }
		}
		// *** CONTRACT DESIGN SUPPORT ***
		[
		Category("WebUpload"),
		Description("This property includes a list of acceptable MIME types for the request."),
		DefaultValue(""), Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)
		]
		public string Accept {
			// This and each accessor below forward to obj and convert a VOw into
			// IPWorksWebuploadException. This class does no value checking of its own, so obj
			// decides which input it refuses.
			get {
				try {
				return this.obj.ge();
				}
				catch (VOw ex) {
					throw new IPWorksWebuploadException(ex);
				}
			}
			set {
				try {
				this.obj.fk(value);
				}
				catch (VOw ex) {
					throw new IPWorksWebuploadException(ex);
				}
			}
		}
		[
		Category("WebUpload"),
		Description("This property includes the Authorization string to be sent to the server."),
		DefaultValue(""), Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)
		]
		public string Authorization {
			get {
				try {
				return this.obj.TW();
				}
				catch (VOw ex) {
					throw new IPWorksWebuploadException(ex);
				}
			}
			set {
				try {
				this.obj.pr(value);
				}
				catch (VOw ex) {
					throw new IPWorksWebuploadException(ex);
				}
			}
		}
		[
		Category("WebUpload"),
		Description("The authentication scheme to use when server authentication is required."),
		DefaultValue(WebuploadAuthSchemes.authBasic), Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)
		]
		public WebuploadAuthSchemes AuthScheme {
			// obj stores the scheme as an int. Casting an int that matches no named member still
			// yields a WebuploadAuthSchemes value without error; the same holds for the other enum
			// properties.
			get {
				try {
				return (WebuploadAuthSchemes) this.obj.gB();
				}
				catch (VOw ex) {
					throw new IPWorksWebuploadException(ex);
				}
			}
			set {
				try {
				this.obj.fO((int) value);
				}
				catch (VOw ex) {
					throw new IPWorksWebuploadException(ex);
				}
			}
		}
		[
		Category("WebUpload"),
		Description("This shows whether the component is connected."),
		DefaultValue(false), Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
		]
		public bool Connected {
			// Connected has a setter as well: the assigned bool is handed to obj.ua rather than
			// only being read back.
			get {
				try {
				return this.obj.TB();
				}
				catch (VOw ex) {
					throw new IPWorksWebuploadException(ex);
				}
			}
			set {
				try {
				this.obj.ua(value);
				}
				catch (VOw ex) {
					throw new IPWorksWebuploadException(ex);
				}
			}
		}
		[
		Category("WebUpload"),
		Description("This property includes the content type for posts and puts."),
		DefaultValue(""), Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
		]
		public string ContentType {
			get {
				try {
				return this.obj.Iu();
				}
				catch (VOw ex) {
					throw new IPWorksWebuploadException(ex);
				}
			}
			set {
				try {
				this.obj.Tr(value);
				}
				catch (VOw ex) {
					throw new IPWorksWebuploadException(ex);
				}
			}
		}
		[
		Category("WebUpload"),
		Description("This property includes a collection of cookies."),
		Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)
		]
		public HTTPCookieList Cookies {
			// Each read wraps obj.TL() in a new HTTPCookieList, so two reads return two separate
			// wrapper objects. The second constructor argument is false here and for FileVars and
			// FormVars, but true for ParsedHeaders.
			get {
				try {
				return new HTTPCookieList(this.obj.TL(), false);
				}
				catch (VOw ex) {
					throw new IPWorksWebuploadException(ex);
				}
			}
		}

		[
		Category("WebUpload"),
		Description("File variables for the current request."),
		Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)
		]
		public FileVarList FileVars {
			get {
				try {
				return new FileVarList(this.obj.pX(), false);
				}
				catch (VOw ex) {
					throw new IPWorksWebuploadException(ex);
				}
			}
		}
		[
		Category("WebUpload"),
		Description("A set of properties related to firewall access."),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Browsable(true)
		]
		public Firewall Firewall {
			// A null from obj maps to null; otherwise each read wraps the returned object in a new
			// Firewall. The setter passes the unwrapped inner object, or null.
			get {
				try {
				Xyh retVal = this.obj.Xp();
				return (retVal == null) ? null : new Firewall(retVal);
				}
				catch (VOw ex) {
					throw new IPWorksWebuploadException(ex);
				}
			}
			set {
				try {
				this.obj.yr(value != null ? value.Unwrap() : null);
				}
				catch (VOw ex) {
					throw new IPWorksWebuploadException(ex);
				}
			}
		}
		/// <summary>
		/// Found by name by the designer's serializer. The Firewall setting is written out only
		/// when the getter returns non-null.
		/// </summary>
		[ EditorBrowsable(EditorBrowsableState.Never) ]
		private bool ShouldSerializeFirewall() {
			return (this.Firewall != null);
		}
		[
		Category("WebUpload"),
		Description("This property determines what happens when the server issues a redirect."),
		DefaultValue(WebuploadFollowRedirects.frNever), Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)
		]
		public WebuploadFollowRedirects FollowRedirects {
			get {
				try {
				return (WebuploadFollowRedirects) this.obj.Ti();
				}
				catch (VOw ex) {
					throw new IPWorksWebuploadException(ex);
				}
			}
			set {
				try {
				this.obj.Wk((int) value);
				}
				catch (VOw ex) {
					throw new IPWorksWebuploadException(ex);
				}
			}
		}

		[
		Category("WebUpload"),
		Description("Form variables for the current request."),
		Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)
		]
		public FormVarList FormVars {
			get {
				try {
				return new FormVarList(this.obj.pu(), false);
				}
				catch (VOw ex) {
					throw new IPWorksWebuploadException(ex);
				}
			}
		}
		[
		Category("WebUpload"),
		Description("This property includes the email address of the HTTP agent (optional)."),
		DefaultValue(""), Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
		]
		public string From {
			get {
				try {
				return this.obj.gK();
				}
				catch (VOw ex) {
					throw new IPWorksWebuploadException(ex);
				}
			}
			set {
				try {
				this.obj.fQ(value);
				}
				catch (VOw ex) {
					throw new IPWorksWebuploadException(ex);
				}
			}
		}
		[
		Category("WebUpload"),
		Description("The current status of the component."),
		DefaultValue(true), ReadOnly(true), Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
		]
		public bool Idle {
			get {
				try {
				return this.obj.gq();
				}
				catch (VOw ex) {
					throw new IPWorksWebuploadException(ex);
				}
			}
		}
		[
		Category("WebUpload"),
		Description("This property includes the path to a local file for downloading. If the file exists, it is overwritten."),
		DefaultValue(""), Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)
		]
		public string LocalFile {
			get {
				try {
				return this.obj.TK();
				}
				catch (VOw ex) {
					throw new IPWorksWebuploadException(ex);
				}
			}
			set {
				try {
				this.obj.ur(value);
				}
				catch (VOw ex) {
					throw new IPWorksWebuploadException(ex);
				}
			}
		}
		[
		Category("WebUpload"),
		Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted."),
		DefaultValue(""), Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
		]
		public string LocalHost {
			get {
				try {
				return this.obj.To();
				}
				catch (VOw ex) {
					throw new IPWorksWebuploadException(ex);
				}
			}
			set {
				try {
				this.obj.pX(value);
				}
				catch (VOw ex) {
					throw new IPWorksWebuploadException(ex);
				}
			}
		}
		[
		Category("WebUpload"),
		Description("This property includes other headers as determined by the user (optional)."),
		DefaultValue(""), Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
		]
		public string OtherHeaders {
			get {
				try {
				return this.obj.Ip();
				}
				catch (VOw ex) {
					throw new IPWorksWebuploadException(ex);
				}
			}
			set {
				try {
				this.obj.Te(value);
				}
				catch (VOw ex) {
					throw new IPWorksWebuploadException(ex);
				}
			}
		}
		[
		Category("WebUpload"),
		Description("This property includes a collection of headers returned from the last request."),
		Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)
		]
		public HeaderList ParsedHeaders {
			get {
				try {
				return new HeaderList(this.obj.Tx(), true);
				}
				catch (VOw ex) {
					throw new IPWorksWebuploadException(ex);
				}
			}
		}
		[
		Category("WebUpload"),
		Description("This property includes a password if authentication is to be used."),
		DefaultValue(""), Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)
		]
		public string Password {
			get {
				try {
				return this.obj.TH();
				}
				catch (VOw ex) {
					throw new IPWorksWebuploadException(ex);
				}
			}
			set {
				try {
				this.obj.uz(value);
				}
				catch (VOw ex) {
					throw new IPWorksWebuploadException(ex);
				}
			}
		}
		[
		Category("WebUpload"),
		Description("This property includes a set of properties related to proxy access."),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Browsable(true)
		]
		public Proxy Proxy {
			get {
				try {
				// Uses the same null mapping and Unwrap handling as Firewall, and
				// ShouldSerializeProxy applies the same non-null test.
				Vma retVal = this.obj.gw();
				return (retVal == null) ? null : new Proxy(retVal);
				}
				catch (VOw ex) {
					throw new IPWorksWebuploadException(ex);
				}
			}
			set {
				try {
				this.obj.hj(value != null ? value.Unwrap() : null);
				}
				catch (VOw ex) {
					throw new IPWorksWebuploadException(ex);
				}
			}
		}
		[ EditorBrowsable(EditorBrowsableState.Never) ]
		private bool ShouldSerializeProxy() {
			return (this.Proxy != null);
		}
		[
		Category("WebUpload"),
		Description("This property includes the referer URL/document (optional)."),
		DefaultValue(""), Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
		]
		public string Referer {
			get {
				try {
				return this.obj.gV();
				}
				catch (VOw ex) {
					throw new IPWorksWebuploadException(ex);
				}
			}
			set {
				try {
				this.obj.fx(value);
				}
				catch (VOw ex) {
					throw new IPWorksWebuploadException(ex);
				}
			}
		}
		[
		Category("WebUpload"),
		Description("Instructs the component to unconditionally accept the server certificate that matches the supplied certificate."),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Browsable(true),
		Editor("nsoftware.IPWorks.CertificateUITypeEditor, nsoftware.IPWorks.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")
		]
		public Certificate SSLAcceptServerCert {
			// The certificate wrappers here and below follow the Firewall pattern: null stays
			// null, any other value is wrapped anew on each read.
			get {
				try {
				Xcn retVal = this.obj.Xr();
				return (retVal == null) ? null : new Certificate(retVal);
				}
				catch (VOw ex) {
					throw new IPWorksWebuploadException(ex);
				}
			}
			set {
				try {
				this.obj.SH(value != null ? value.Unwrap() : null);
				}
				catch (VOw ex) {
					throw new IPWorksWebuploadException(ex);
				}
			}
		}
		[ EditorBrowsable(EditorBrowsableState.Never) ]
		private bool ShouldSerializeSSLAcceptServerCert() {
			return SSLAcceptServerCert != null;
		}
		[
		Category("WebUpload"),
		Description("The certificate to be used during SSL negotiation."),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Browsable(true),
		Editor("nsoftware.IPWorks.CertificateUITypeEditor, nsoftware.IPWorks.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")
		]
		public Certificate SSLCert {
			get {
				try {
				Xcn retVal = this.obj.XV();
				return (retVal == null) ? null : new Certificate(retVal);
				}
				catch (VOw ex) {
					throw new IPWorksWebuploadException(ex);
				}
			}
			set {
				try {
				this.obj.SJ(value != null ? value.Unwrap() : null);
				}
				catch (VOw ex) {
					throw new IPWorksWebuploadException(ex);
				}
			}
		}
		[ EditorBrowsable(EditorBrowsableState.Never) ]
		private bool ShouldSerializeSSLCert() {
			return SSLCert != null;
		}
		[
		Category("WebUpload"),
		Description("This specifies the SSL/TLS implementation to use."),
		DefaultValue(WebuploadSSLProviders.sslpAutomatic), Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)
		]
		public WebuploadSSLProviders SSLProvider {
			get {
				try {
				return (WebuploadSSLProviders) this.obj.Xa();
				}
				catch (VOw ex) {
					throw new IPWorksWebuploadException(ex);
				}
			}
			set {
				try {
				this.obj.SI((int) value);
				}
				catch (VOw ex) {
					throw new IPWorksWebuploadException(ex);
				}
			}
		}
		[
		Category("WebUpload"),
		Description("The server certificate for the last established connection."),
		ReadOnly(true), Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)
		]
		public Certificate SSLServerCert {
			get {
				try {
				Xcn retVal = this.obj.XG();
				return (retVal == null) ? null : new Certificate(retVal);
				}
				catch (VOw ex) {
					throw new IPWorksWebuploadException(ex);
				}
			}
		}
		/// <summary>
		/// Always false, since SSLServerCert has no setter and so has nothing for the designer to
		/// restore.
		/// </summary>
		[ EditorBrowsable(EditorBrowsableState.Never) ]
		private bool ShouldSerializeSSLServerCert() {
			return false;
		}
		[
		Category("WebUpload"),
		Description("This property is the first line of the last server response."),
		DefaultValue(""), ReadOnly(true), Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
		]
		public string StatusLine {
			get {
				try {
				return this.obj.gz();
				}
				catch (VOw ex) {
					throw new IPWorksWebuploadException(ex);
				}
			}
		}
		/// <summary>
		/// DefaultValue 60 matches obj.TH(60) in the constructor, so the designer treats a new
		/// instance's timeout as unchanged.
		/// </summary>
		[
		Category("WebUpload"),
		Description("A timeout for the component."),
		DefaultValue(60), Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)
		]
		public int Timeout {
			get {
				try {
				return this.obj.t();
				}
				catch (VOw ex) {
					throw new IPWorksWebuploadException(ex);
				}
			}
			set {
				try {
				this.obj.TH(value);
				}
				catch (VOw ex) {
					throw new IPWorksWebuploadException(ex);
				}
			}
		}
		[
		Category("WebUpload"),
		Description("This property includes the contents of the last response from the server."),
		ReadOnly(true), Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
		]
		public byte[] TransferredDataB {
			// Raw response bytes from obj.TF(). TransferredData decodes these same bytes.
			get {
				try {
				return this.obj.TF();
				}
				catch (VOw ex) {
					throw new IPWorksWebuploadException(ex);
				}
			}
		}
		[
		Category("WebUpload"),
		Description("This property includes the contents of the last response from the server."),
		DefaultValue(""), Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
		]
		public string TransferredData {
			get {
				try {
				// Decodes the bytes from obj.TF() with Vhs.P, using obj.ue(), the same value the
				// Fire methods put in Charset.
				return Vhs.P(this.obj.TF(), this.obj.ue());
				}
				catch (VOw ex) {
					throw new IPWorksWebuploadException(ex);
				}
			}
		}
		[
		Category("WebUpload"),
		Description("This property specifies the the maximum amount of data to be transferred."),
		DefaultValue(0L), Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)
		]
		public long TransferredDataLimit {
			// DefaultValue 0L matches obj.WQ(0) in the constructor.
			get {
				try {
				return this.obj.Tq();
				}
				catch (VOw ex) {
					throw new IPWorksWebuploadException(ex);
				}
			}
			set {
				try {
				this.obj.WQ(value);
				}
				catch (VOw ex) {
					throw new IPWorksWebuploadException(ex);
				}
			}
		}
		[
		Category("WebUpload"),
		Description("This property includes the full set of headers as received from the server."),
		DefaultValue(""), ReadOnly(true), Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
		]
		public string TransferredHeaders {
			get {
				try {
				return this.obj.Tw();
				}
				catch (VOw ex) {
					throw new IPWorksWebuploadException(ex);
				}
			}
		}
		[
		Category("WebUpload"),
		Description("The URL to post information to."),
		DefaultValue(""), Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)
		]
		public string URL {
			get {
				try {
				return this.obj.Je();
				}
				catch (VOw ex) {
					throw new IPWorksWebuploadException(ex);
				}
			}
			set {
				try {
				this.obj.Tu(value);
				}
				catch (VOw ex) {
					throw new IPWorksWebuploadException(ex);
				}
			}
		}
		[
		Category("WebUpload"),
		Description("This property includes a user name if authentication is to be used."),
		DefaultValue(""), Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)
		]
		public string User {
			get {
				try {
				return this.obj.Tn();
				}
				catch (VOw ex) {
					throw new IPWorksWebuploadException(ex);
				}
			}
			set {
				try {
				this.obj.uC(value);
				}
				catch (VOw ex) {
					throw new IPWorksWebuploadException(ex);
				}
			}
		}

		/// <summary>
		/// RTKCheck sits outside try, so a failure there reaches the caller as thrown rather than
		/// as IPWorksWebuploadException. Each action method below uses the same order.
		/// </summary>
		public void AddCookie(string cookieName, string cookieValue) {
			RTKCheck();
			try {obj.m(cookieName, cookieValue);
			}
			catch (VOw ex) {
				throw new IPWorksWebuploadException(ex);
			}
		}

		public void AddFileVar(string fileVar, string fileName) {
			RTKCheck();
			try {obj.g(fileVar, fileName);
			}
			catch (VOw ex) {
				throw new IPWorksWebuploadException(ex);
			}
		}

		public void AddFormVar(string varName, string varValue) {
			RTKCheck();
			try {obj.i(varName, varValue);
			}
			catch (VOw ex) {
				throw new IPWorksWebuploadException(ex);
			}
		}

		/// <summary>
		/// Four exact, case-sensitive keys are answered here without RTKCheck: NodeID through
		/// Xec.g, two constant version strings, and LicenseInfo through XTi.i with the current rtk.
		/// Any other string, including null, goes to obj.TV after the runtime-key check.
		/// </summary>
		public string Config(string configurationString) {
			if (configurationString == "NodeID") return Xec.g();
      else if (configurationString == "BuildInfo") return "22.0.8668";
      else if (configurationString == "MajorVersion") return "22";
			else if (configurationString == "LicenseInfo") return XTi.i(51, typeof(Webupload), rtk, "");
			else {
				// Casting to object makes the null test a plain reference comparison. TrimStart
				// with an empty array trims leading white space, and the prefix match ignores
				// case. So "  usefipscompliantapi=true" calls XTi.Y(rtk), but
				// "UseFIPSCompliantAPI" with no '=' (IndexOf returns -1) does not.
				if ((object) configurationString != null &&
					configurationString.TrimStart(new char[]{}).StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) &&
					configurationString.IndexOf('=') > 0) {
					// XTi.Y runs before RTKCheck and before obj.TV receives the setting.
					XTi.Y(rtk); }
				RTKCheck();
				try { return obj.TV(configurationString); }
				catch (VOw ex) { throw new IPWorksWebuploadException(ex); }
			}
		}

		public void DoEvents() {
			RTKCheck();
			try {obj.Ug();
			}
			catch (VOw ex) {
				throw new IPWorksWebuploadException(ex);
			}
		}

		public void Interrupt() {
			RTKCheck();
			try {obj.IL();
			}
			catch (VOw ex) {
				throw new IPWorksWebuploadException(ex);
			}
		}

		public void Reset() {
			RTKCheck();
			try {obj.IT();
			}
			catch (VOw ex) {
				throw new IPWorksWebuploadException(ex);
			}
		}

		public void Upload() {
			RTKCheck();
			try {obj.pT();
			}
			catch (VOw ex) {
				throw new IPWorksWebuploadException(ex);
			}
		}

		/// <summary>
		/// The parameter hides the URL property inside this method, so the argument, not the
		/// property, is passed to obj.l.
		/// </summary>
		public void UploadTo(string URL) {
			RTKCheck();
			try {obj.l(URL);
			}
			catch (VOw ex) {
				throw new IPWorksWebuploadException(ex);
			}
		}


	}
}
