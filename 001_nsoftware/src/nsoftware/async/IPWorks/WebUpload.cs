using System;
using System.IO;
using System.ComponentModel;
using TlsHandshake;
using HttpRequestSession = TlsHandshake.AsyncWebUploadEngine;
using HTTPCookieList = nsoftware.IPWorks.HTTPCookieList;
using FileVarList = nsoftware.IPWorks.FileVarList;
using FormVarList = nsoftware.IPWorks.FormVarList;
using Proxy = nsoftware.IPWorks.Proxy;
using ProxySettings = CertificateTools.ProxyConfiguration;
using Common;
using System.Threading;
using System.Threading.Tasks;

namespace nsoftware.@async.IPWorks {

/// <summary>Upload file(s) to the specified URL.</summary>
///
/// <remarks>
///   The WebUpload component allows files to be uploaded to an URL. File data is sent in a POST request using the HTTP protocol.
///   This component is useful for uploading data to CGI scripts, ASP pages or other form accepting programs.
/// <para/>
///   Set the LocalFile property or add file and form variables with AddFileVar and AddFormVar. The URL property
///   should be set to the URL that the data will be posted to. If required, the User and Password
///   properties can be set to provide the user name and password that may be required by the server.
/// </remarks>
[LicenseProvider(typeof(nsoftware.async.IPWorks.WebUploadExtraValues))]
[DefaultEvent("OnUploadProgress")]
public class WebUpload : Component, IHttpUploadEvents, ISslEvents {
	static object httpCtx = null;
	private static object GetHttpContext(){
		try {
			return httpCtx ?? GetHttpContextBase();
		} catch{return null;}
	}
	private static object GetHttpContextBase(){return null;}

	// instance fields
	private HttpRequestSession obj = null;
	private EventCallRunner syncObj = null;

	// dispose pattern implementation
	private bool disposed = false;
	
	// runtime license
	private string rtk = null;
	private bool rtk_pass = false;

	// License validation
	static readonly object licenseManagerLock = new object();
	private License lob = null;

	SynchronizationContext invoker;
	/// <summary>
	/// Walks the InnerException chain of a session error. If any level is a TaskCanceledException,
	/// that exception is thrown in place of the wrapper, so callers see a cancellation rather than
	/// an IPWorksException. If nothing in the chain is a cancellation, it returns and the caller
	/// wraps the error as usual.
	/// </summary>
	private void CheckCancelException(Exception e){
		while(e != null){
			if(e is TaskCanceledException){
				throw e;
			}
			e = e.InnerException;
		}
	}

	/// <summary>
	/// Delegate for the component's asynchronous events.
	/// </summary>
	public delegate Task AsyncEventHandler<TEventArgs>(object sender, TEventArgs e);

	#region Constructors and Destructors
	/// <summary>
		/// WebUpload component constructor.
	/// </summary>
	public WebUpload() : this(null, null) {}

	/// <summary>
	/// WebUpload component constructor with runtime key.
	/// </summary>
	public WebUpload(string rtk) : this(null, rtk) {}

	/// <summary>
		/// WebUpload component constructor with container.
	/// </summary>
	public WebUpload(IContainer container) : this(container, null) {}

	/// <summary>
		/// WebUpload component constructor with container and runtime key.
	/// </summary>
	public WebUpload(IContainer container, string rtk)
	{
		// The component joins the container before any session or license work, so it is already
		// registered there if a later license validation throws.
		if (container != null) container.Add(this);

	// Any MailException from building or configuring the session is swallowed. The session may
	// then be only partly configured, or obj may be null.
	try{
		// objLock is already set here, because field initializers run before the constructor body
		// even though the field is declared below.
		syncObj = new EventCallRunner(objLock);

		obj = new HttpRequestSession(this, syncObj);
		// The runner and the session reference each other; the runner gets its Context before any
		// event can be dispatched through it.
		syncObj.Context = obj;
		// Initial session values. Keep them in step with the DefaultValue attributes on the
		// matching properties, for example SetTimeout(60) with DefaultValue(60) on Timeout. The
		// designer compares against those attributes when deciding what to serialize.
		obj.SetProductName("IPWorks"); obj.SetBuildNumber("9785"); obj.SetContentEncoding(""); obj.SetAuthorization(""); obj.SetAuthScheme(0); obj.SetRedirectMode(0); obj.SetLocalFile(""); obj.SetPassword(""); obj.SetSslProvider(0); obj.SetTimeout(60); obj.SetRangeOffset(0); obj.NavigateTo(""); obj.SetUsername("");
	} catch(MailException _e) {}
		// License sources are tried in a fixed order. A global license comes first, then an
		// explicit runtime key, then runtime validation under a hosting context, and otherwise
		// standard LicenseManager validation.
		if (LicenseChecker.IsLicensed()) {
			// With a global license, the per-call runtime key check counts as passed from the
			// start.
			rtk_pass = true;
		} else if (rtk != null) {
			this.rtk=rtk;
			// An explicit key is checked at once; if that check throws, construction fails with
			// it.
			RTKCheck();
		} else if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
			// Locking on the LicenseManager type serializes this swap of the process-wide license
			// context with other code that takes the same lock.
			lock (typeof(LicenseManager))
			{
				LicenseContext ocx = LicenseManager.CurrentContext;

				try
				{
				  // CurrentContext can only be assigned while the context is unlocked. It is
				  // therefore replaced first and locked afterwards.
				  LicenseManager.CurrentContext = new RuntimeLicenseContext();
				  LicenseManager.LockContext(licenseManagerLock);
				  // A validation failure on this path is swallowed and lob stays null; the
				  // returned License is not kept.
				  LicenseManager.Validate(typeof(nsoftware.async.IPWorks.WebUpload), this);
				}
				catch
				{
				}
				finally
				{
				  // Unlocking must come before the restore below, which assigns CurrentContext
				  // again, and the finally makes both happen even when Validate throws.
				  LicenseManager.UnlockContext(licenseManagerLock);
				  LicenseManager.CurrentContext = ocx;
				}
			}
		} else {
			// Validate throws LicenseException when no valid license is found, which fails
			// construction. The License it returns is held in lob and disposed in MyDispose.
			lob = LicenseManager.Validate(typeof(nsoftware.async.IPWorks.WebUpload), this);
		}
	}

	/// <summary>
	/// The same instance is handed to the event runner and used by the Fire methods and the public
	/// operations, so event dispatch and method calls coordinate on one lock.
	/// </summary>
	readonly AsyncReentrantLock objLock = new AsyncReentrantLock();

	#endregion



	[ParenthesizePropertyName(true)]
	[Editor("nsoftware.async.IPWorks.AboutWebUploadTypeEditor, nsoftware.IPWorks.Design, Version=26.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
	[Description("Information about the component. Click to visit the product web page.")]
	[DefaultValue("IPWorks 2026 - www.nsoftware.com")]
	public string About
	{
		get{ return "IPWorks 2026 [Build 9785]"; }
		// Assignments are discarded; reads always return the fixed string above.
		set{ }
	}
	[Category("WebUpload")]
	[Description("Runtime license key (derived automatically from the development license).")]
	[DefaultValue("")]
	[Browsable(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	public string RuntimeLicense
	{
		get{
			// A key already held is returned as is.
			if(rtk!=null && rtk.Length>0) {
				return rtk;
			}

			string toReturn = null;
			try{
				int rval = 0;
				// Otherwise a key is derived for this type and cached in rtk, so later reads and
				// license checks reuse it. A failure here is swallowed, and the getter returns ""
				// rather than null.
				toReturn = LicenseHelper.GetRuntimeLicense(51, typeof(WebUpload), ref rval);
				rtk=toReturn;
			} catch (Exception ex) {
			}
			return toReturn != null ? toReturn : "";
		}
		set{
			// null and "" are ignored and leave the current key in place.
			if(value!=null && value.Length>0) {
				rtk = value;
			}
			// "-" clears the key. The branch above first stores it, then this line replaces it
			// with null, and the next read of the getter derives a new one.
			if(value == "-") {
				rtk = null;
			}
		}
	}
	
	void RTKCheck() {
		// The check runs until it succeeds once. rtk_pass is set only after CheckRuntimeLicense
		// returns, so a check that throws is repeated on the next call.
		if(!rtk_pass) {
			LicenseHelper.CheckRuntimeLicense(51, typeof(WebUpload), rtk);
			rtk_pass = true;
		}
	}


	#region Dispose
	/// <summary>
	/// lob is nulled after disposal so a repeated Dispose skips it.
	/// </summary>
	void MyDispose() {
		if(lob != null) {
			lob.Dispose();
			lob = null;
		}
		if(obj != null) obj.Dispose();
	}
	
	/// <summary>
	/// Cleans up resources when the component is no longer used.
	/// </summary>
	protected override void Dispose(bool disposing)
	{
		try
		{
			// MyDispose runs on every Dispose call, not only the first. disposed records only that
			// disposal has happened, and the public methods check it.
			MyDispose();
			if(!disposed) {
				disposed = true;
			}	
		}
		finally
		{
			// base.Dispose runs even if MyDispose throws, so the component still leaves its
			// container and raises Disposed.
			base.Dispose(disposing);
		}
	}
	#endregion
	#region Events

	/// <summary>
	///   Fired immediately after a connection completes (or fails).
	/// </summary>
	///
	/// <remarks>
	///   The <pre>StatusCode</pre> and <pre>Description</pre> parameters indicate whether the
	///   connection completed successfully.
	/// </remarks>
	[Description("Fired immediately after a connection completes (or fails).")]
	public event AsyncEventHandler<WebUploadConnectedEventArgs> OnConnected;

	/// <exclude/>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public async Task FireConnected(int statusCode, string description, CancellationToken cancellationToken) {
		// Returns before building the event arguments when nothing is subscribed, so an event with
		// no handlers costs no allocation and no charset lookup.
		if (OnConnected == null) return;
		WebUploadConnectedEventArgs e = new WebUploadConnectedEventArgs(cancellationToken);
		e.@Charset = obj.GetCharset();
		e._StatusCode = statusCode;
		e._Description = description;
		// The active count is raised before any handler runs and lowered in the finally. It stays
		// balanced whether the handlers complete, throw or are cancelled. Every Fire method below
		// uses the same pairing.
		objLock.IncrementActive();
		try {
			// Handlers are taken from the invocation list and awaited one at a time. Invoking the
			// multicast delegate directly would return only the last handler's task, leaving the
			// earlier ones unawaited.
			foreach(AsyncEventHandler<WebUploadConnectedEventArgs> handler in OnConnected.GetInvocationList()) {
				// Cancellation is checked before each handler, so once the token is cancelled the
				// remaining handlers are skipped. The resulting OperationCanceledException lands
				// in the catch below and is reported like any handler failure; it is not rethrown
				// to the caller.
				e.CancellationToken.ThrowIfCancellationRequested();
				await InvokeHandler(() => handler(this, e));
			}
		} catch (Exception ex) {
			// A handler failure is wrapped with error code -1 and the handler's message. It is
			// first offered to the Error event through ReportEventError, then passed to the
			// session with ReportError, in that order. The Fire method itself returns normally.
			MailException ie = new MailException(ex, -1, "An unhandled error occurred in the Connected event handler: " + ex.Message);
			await ReportEventError(ie, cancellationToken);
			obj.ReportError(ie);
		} finally {
			objLock.DecrementActive();
		}

	}

	/// <summary>
	///   Fired to indicate changes in the connection state.
	/// </summary>
	///
	/// <remarks>
	///   The component will fire this event to indicate changes in the state of the connection.
	/// </remarks>
	[Description("Fired to indicate changes in the connection state.")]
	public event AsyncEventHandler<WebUploadConnectionStatusEventArgs> OnConnectionStatus;

	/// <exclude/>
	[EditorBrowsableAttribute(EditorBrowsableState.Never)]
	public async Task FireConnectionStatus(string connectionEvent, int statusCode, string description, CancellationToken cancellationToken) {
		if (OnConnectionStatus == null) return;
		WebUploadConnectionStatusEventArgs e = new WebUploadConnectionStatusEventArgs(cancellationToken);
		e.@Charset = obj.GetCharset();
		e._ConnectionEvent = connectionEvent;
		e._StatusCode = statusCode;
		e._Description = description;
		objLock.IncrementActive();
		try {
			foreach(AsyncEventHandler<WebUploadConnectionStatusEventArgs> handler in OnConnectionStatus.GetInvocationList()) {
				e.CancellationToken.ThrowIfCancellationRequested();
				await InvokeHandler(() => handler(this, e));
			}
		} catch (Exception ex) {
			MailException ie = new MailException(ex, -1, "An unhandled error occurred in the ConnectionStatus event handler: " + ex.Message);
			await ReportEventError(ie, cancellationToken);
			obj.ReportError(ie);
		} finally {
			objLock.DecrementActive();
		}

	}

	/// <summary>
	///   Fired when a connection is closed.
	/// </summary>
	///
	/// <remarks>
	///   The <pre>StatusCode</pre> and <pre>Description</pre> parameters indicate whether the connection
	///   is closed normally or abnormally.
	/// </remarks>
	[Description("Fired when a connection is closed.")]
	public event AsyncEventHandler<WebUploadDisconnectedEventArgs> OnDisconnected;

	/// <exclude/>
	[EditorBrowsableAttribute(EditorBrowsableState.Never)]
	public async Task FireDisconnected(int statusCode, string description, CancellationToken cancellationToken) {
		if (OnDisconnected == null) return;
		WebUploadDisconnectedEventArgs e = new WebUploadDisconnectedEventArgs(cancellationToken);
		e.@Charset = obj.GetCharset();
		e._StatusCode = statusCode;
		e._Description = description;
		objLock.IncrementActive();
		try {
			foreach(AsyncEventHandler<WebUploadDisconnectedEventArgs> handler in OnDisconnected.GetInvocationList()) {
				e.CancellationToken.ThrowIfCancellationRequested();
				await InvokeHandler(() => handler(this, e));
			}
		} catch (Exception ex) {
			MailException ie = new MailException(ex, -1, "An unhandled error occurred in the Disconnected event handler: " + ex.Message);
			await ReportEventError(ie, cancellationToken);
			obj.ReportError(ie);
		} finally {
			objLock.DecrementActive();
		}

	}

	/// <summary>
	///   This event is fired when a document finishes transferring.
	/// </summary>
	[Description("This event is fired when a document finishes transferring.")]
	public event AsyncEventHandler<WebUploadEndTransferEventArgs> OnEndTransfer;

	/// <exclude/>
	[EditorBrowsableAttribute(EditorBrowsableState.Never)]
	public async Task FireEndTransfer(int direction, CancellationToken cancellationToken) {
		if (OnEndTransfer == null) return;
		WebUploadEndTransferEventArgs e = new WebUploadEndTransferEventArgs(cancellationToken);
		e.@Charset = obj.GetCharset();
		e._Direction = direction;
		objLock.IncrementActive();
		try {
			foreach(AsyncEventHandler<WebUploadEndTransferEventArgs> handler in OnEndTransfer.GetInvocationList()) {
				e.CancellationToken.ThrowIfCancellationRequested();
				await InvokeHandler(() => handler(this, e));
			}
		} catch (Exception ex) {
			MailException ie = new MailException(ex, -1, "An unhandled error occurred in the EndTransfer event handler: " + ex.Message);
			await ReportEventError(ie, cancellationToken);
			obj.ReportError(ie);
		} finally {
			objLock.DecrementActive();
		}

	}

	/// <summary>
	///   Fired when information is available about errors during data delivery.
	/// </summary>
	[Description("Fired when information is available about errors during data delivery.")]
	public event AsyncEventHandler<WebUploadErrorEventArgs> OnError;

	/// <exclude/>
	[EditorBrowsableAttribute(EditorBrowsableState.Never)]
	public async Task FireError(int errorCode, string description, CancellationToken cancellationToken) {
		if (OnError == null) return;
		WebUploadErrorEventArgs e = new WebUploadErrorEventArgs(cancellationToken);
		e.@Charset = obj.GetCharset();
		e._ErrorCode = errorCode;
		e._Description = description;
		objLock.IncrementActive();
		try {
			foreach(AsyncEventHandler<WebUploadErrorEventArgs> handler in OnError.GetInvocationList()) {
				e.CancellationToken.ThrowIfCancellationRequested();
				await InvokeHandler(() => handler(this, e));
			}
		} catch (Exception ex) {
			// Unlike the other Fire methods, a failure here is not routed back through
			// ReportEventError. An exception thrown by an Error handler therefore never re-enters
			// the Error handlers; it goes only to the session.
			MailException ie = new MailException(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
			obj.ReportError(ie);
		} finally {
			objLock.DecrementActive();
		}

	}

	/// <summary>
	///   Fired every time a header line comes in.
	/// </summary>
	///
	/// <remarks>
	///   The Header event is fired for each header as it is read. The completed headers are also available
	///   in <see cref="ParsedHeaders">ParsedHeaders</see> after a transfer is complete.
	/// </remarks>
	[Description("Fired every time a header line comes in.")]
	public event AsyncEventHandler<WebUploadHeaderEventArgs> OnHeader;

	/// <exclude/>
	[EditorBrowsableAttribute(EditorBrowsableState.Never)]
	public async Task FireHeader(string field, string value, CancellationToken cancellationToken) {
		if (OnHeader == null) return;
		WebUploadHeaderEventArgs e = new WebUploadHeaderEventArgs(cancellationToken);
		e.@Charset = obj.GetCharset();
		e._Field = field;
		e._Value = value;
		objLock.IncrementActive();
		try {
			foreach(AsyncEventHandler<WebUploadHeaderEventArgs> handler in OnHeader.GetInvocationList()) {
				e.CancellationToken.ThrowIfCancellationRequested();
				await InvokeHandler(() => handler(this, e));
			}
		} catch (Exception ex) {
			MailException ie = new MailException(ex, -1, "An unhandled error occurred in the Header event handler: " + ex.Message);
			await ReportEventError(ie, cancellationToken);
			obj.ReportError(ie);
		} finally {
			objLock.DecrementActive();
		}

	}

	/// <summary>
	///   Fired once for each log message.
	/// </summary>
	///
	/// <remarks>
	///   This event fires once for each log message generated by the component.
	/// </remarks>
	[Description("Fired once for each log message.")]
	public event AsyncEventHandler<WebUploadLogEventArgs> OnLog;

	/// <exclude/>
	[EditorBrowsableAttribute(EditorBrowsableState.Never)]
	public async Task FireLog(int logLevel, string message, string logType, CancellationToken cancellationToken) {
		if (OnLog == null) return;
		WebUploadLogEventArgs e = new WebUploadLogEventArgs(cancellationToken);
		e.@Charset = obj.GetCharset();
		e._LogLevel = logLevel;
		e._Message = message;
		e._LogType = logType;
		objLock.IncrementActive();
		try {
			foreach(AsyncEventHandler<WebUploadLogEventArgs> handler in OnLog.GetInvocationList()) {
				e.CancellationToken.ThrowIfCancellationRequested();
				await InvokeHandler(() => handler(this, e));
			}
		} catch (Exception ex) {
			MailException ie = new MailException(ex, -1, "An unhandled error occurred in the Log event handler: " + ex.Message);
			await ReportEventError(ie, cancellationToken);
			obj.ReportError(ie);
		} finally {
			objLock.DecrementActive();
		}

	}

	/// <summary>
	///   Fired when a redirection is received from the server.
	/// </summary>
	///
	/// <remarks>
	///   Location is the address the server is attempting to redirect us to. The value of Accept
	///   after the handlers have run is passed back to the caller.
	/// </remarks>
	[Description("Fired when a redirection is received from the server.")]
	public event AsyncEventHandler<WebUploadRedirectEventArgs> OnRedirect;

	/// <exclude/>
	[EditorBrowsableAttribute(EditorBrowsableState.Never)]
	public async Task FireRedirect(string location, bool[] accept, CancellationToken cancellationToken) {
		if (OnRedirect == null) return;
		WebUploadRedirectEventArgs e = new WebUploadRedirectEventArgs(cancellationToken);
		e.@Charset = obj.GetCharset();
		e._Location = location;
		// accept is a one-element array used as an in-out value. Element 0 seeds e.Accept,
		// handlers may change it, and the final value is written back below. The array must hold
		// at least one element, or this line throws before any handler runs.
		e._Accept = accept[0];
		objLock.IncrementActive();
		try {
			foreach(AsyncEventHandler<WebUploadRedirectEventArgs> handler in OnRedirect.GetInvocationList()) {
				e.CancellationToken.ThrowIfCancellationRequested();
				await InvokeHandler(() => handler(this, e));
			}
		} catch (Exception ex) {
			MailException ie = new MailException(ex, -1, "An unhandled error occurred in the Redirect event handler: " + ex.Message);
			await ReportEventError(ie, cancellationToken);
			obj.ReportError(ie);
		} finally {
			objLock.DecrementActive();
		}
		// The write-back runs after the finally, so it also happens when a handler throws or
		// cancellation stops the loop. The caller gets whatever value the last handler to run
		// left, or the original value if no handler changed it.
		accept[0] = e._Accept;

	}

	/// <summary>
	///   Fired for every cookie set by the server.
	/// </summary>
	[Description("Fired for every cookie set by the server.")]
	public event AsyncEventHandler<WebUploadSetCookieEventArgs> OnSetCookie;

	/// <exclude/>
	[EditorBrowsableAttribute(EditorBrowsableState.Never)]
	public async Task FireSetCookie(string name, string value, string expires, string domain, string path, bool secure, CancellationToken cancellationToken) {
		if (OnSetCookie == null) return;
		WebUploadSetCookieEventArgs e = new WebUploadSetCookieEventArgs(cancellationToken);
		e.@Charset = obj.GetCharset();
		e._Name = name;
		e._Value = value;
		e._Expires = expires;
		e._Domain = domain;
		e._Path = path;
		e._Secure = secure;
		objLock.IncrementActive();
		try {
			foreach(AsyncEventHandler<WebUploadSetCookieEventArgs> handler in OnSetCookie.GetInvocationList()) {
				e.CancellationToken.ThrowIfCancellationRequested();
				await InvokeHandler(() => handler(this, e));
			}
		} catch (Exception ex) {
			MailException ie = new MailException(ex, -1, "An unhandled error occurred in the SetCookie event handler: " + ex.Message);
			await ReportEventError(ie, cancellationToken);
			obj.ReportError(ie);
		} finally {
			objLock.DecrementActive();
		}

	}

	/// <summary>
	///   Fired after the server presents its certificate to the client.
	/// </summary>
	///
	/// <remarks>
	///   The value of Accept after the handlers have run decides whether the certificate is accepted.
	/// </remarks>
	[Description("Fired after the server presents its certificate to the client.")]
	public event AsyncEventHandler<WebUploadSSLServerAuthenticationEventArgs> OnSSLServerAuthentication;

	/// <exclude/>
	[EditorBrowsableAttribute(EditorBrowsableState.Never)]
	public async Task FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept, CancellationToken cancellationToken) {
		if (OnSSLServerAuthentication == null) return;
		WebUploadSSLServerAuthenticationEventArgs e = new WebUploadSSLServerAuthenticationEventArgs(cancellationToken);
		e.@Charset = obj.GetCharset();
		e._CertEncodedB = certEncoded;
		e._CertSubject = certSubject;
		e._CertIssuer = certIssuer;
		e._Status = status;
		// Same in-out rule as FireRedirect: element 0 of accept seeds e.Accept and must exist.
		e._Accept = accept[0];
		objLock.IncrementActive();
		try {
			foreach(AsyncEventHandler<WebUploadSSLServerAuthenticationEventArgs> handler in OnSSLServerAuthentication.GetInvocationList()) {
				e.CancellationToken.ThrowIfCancellationRequested();
				await InvokeHandler(() => handler(this, e));
			}
		} catch (Exception ex) {
			MailException ie = new MailException(ex, -1, "An unhandled error occurred in the SSLServerAuthentication event handler: " + ex.Message);
			await ReportEventError(ie, cancellationToken);
			obj.ReportError(ie);
		} finally {
			objLock.DecrementActive();
		}
		// The handlers' final Accept decision is copied back even when a handler failed part way
		// through the list.
		accept[0] = e._Accept;

	}

	/// <summary>
	///   Fired when secure connection progress messages are available.
	/// </summary>
	///
	/// <remarks>
	///   The event is fired to indicate the state of the secure connection process.
	/// </remarks>
	[Description("Fired when secure connection progress messages are available.")]
	public event AsyncEventHandler<WebUploadSSLStatusEventArgs> OnSSLStatus;

	/// <exclude/>
	[EditorBrowsableAttribute(EditorBrowsableState.Never)]
	public async Task FireSSLStatus(string message, CancellationToken cancellationToken) {
		if (OnSSLStatus == null) return;
		WebUploadSSLStatusEventArgs e = new WebUploadSSLStatusEventArgs(cancellationToken);
		e.@Charset = obj.GetCharset();
		e._Message = message;
		objLock.IncrementActive();
		try {
			foreach(AsyncEventHandler<WebUploadSSLStatusEventArgs> handler in OnSSLStatus.GetInvocationList()) {
				e.CancellationToken.ThrowIfCancellationRequested();
				await InvokeHandler(() => handler(this, e));
			}
		} catch (Exception ex) {
			MailException ie = new MailException(ex, -1, "An unhandled error occurred in the SSLStatus event handler: " + ex.Message);
			await ReportEventError(ie, cancellationToken);
			obj.ReportError(ie);
		} finally {
			objLock.DecrementActive();
		}

	}

	/// <summary>
	///   This event is fired when a document starts transferring (after the headers).
	/// </summary>
	[Description("This event is fired when a document starts transferring (after the headers).")]
	public event AsyncEventHandler<WebUploadStartTransferEventArgs> OnStartTransfer;

	/// <exclude/>
	[EditorBrowsableAttribute(EditorBrowsableState.Never)]
	public async Task FireStartTransfer(int direction, CancellationToken cancellationToken) {
		if (OnStartTransfer == null) return;
		WebUploadStartTransferEventArgs e = new WebUploadStartTransferEventArgs(cancellationToken);
		e.@Charset = obj.GetCharset();
		e._Direction = direction;
		objLock.IncrementActive();
		try {
			foreach(AsyncEventHandler<WebUploadStartTransferEventArgs> handler in OnStartTransfer.GetInvocationList()) {
				e.CancellationToken.ThrowIfCancellationRequested();
				await InvokeHandler(() => handler(this, e));
			}
		} catch (Exception ex) {
			MailException ie = new MailException(ex, -1, "An unhandled error occurred in the StartTransfer event handler: " + ex.Message);
			await ReportEventError(ie, cancellationToken);
			obj.ReportError(ie);
		} finally {
			objLock.DecrementActive();
		}

	}

	/// <summary>
	///   Fired when the HTTP status line is received from the server.
	/// </summary>
	///
	/// <remarks>
	///   StatusCode contains the status code of the response, and Description the corresponding explanation.
	/// </remarks>
	[Description("Fired when the HTTP status line is received from the server.")]
	public event AsyncEventHandler<WebUploadStatusEventArgs> OnStatus;

	/// <exclude/>
	[EditorBrowsableAttribute(EditorBrowsableState.Never)]
	public async Task FireStatus(string HTTPVersion, int statusCode, string description, CancellationToken cancellationToken) {
		if (OnStatus == null) return;
		WebUploadStatusEventArgs e = new WebUploadStatusEventArgs(cancellationToken);
		e.@Charset = obj.GetCharset();
		e._HTTPVersion = HTTPVersion;
		e._StatusCode = statusCode;
		e._Description = description;
		objLock.IncrementActive();
		try {
			foreach(AsyncEventHandler<WebUploadStatusEventArgs> handler in OnStatus.GetInvocationList()) {
				e.CancellationToken.ThrowIfCancellationRequested();
				await InvokeHandler(() => handler(this, e));
			}
		} catch (Exception ex) {
			MailException ie = new MailException(ex, -1, "An unhandled error occurred in the Status event handler: " + ex.Message);
			await ReportEventError(ie, cancellationToken);
			obj.ReportError(ie);
		} finally {
			objLock.DecrementActive();
		}

	}

	/// <summary>
	///   Fired while a document transfers (delivers document).
	/// </summary>
	///
	/// <remarks>
	///   The event reports the direction, the number of bytes transferred, the percentage done and the
	///   data of the current chunk.
	/// </remarks>
	[Description("Fired while a document transfers (delivers document).")]
	public event AsyncEventHandler<WebUploadTransferEventArgs> OnTransfer;

	/// <exclude/>
	[EditorBrowsableAttribute(EditorBrowsableState.Never)]
	public async Task FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text, CancellationToken cancellationToken) {
		if (OnTransfer == null) return;
		WebUploadTransferEventArgs e = new WebUploadTransferEventArgs(cancellationToken);
		e.@Charset = obj.GetCharset();
		e._Direction = direction;
		e._BytesTransferred = bytesTransferred;
		e._PercentDone = percentDone;
		e._TextB = text;
		objLock.IncrementActive();
		try {
			foreach(AsyncEventHandler<WebUploadTransferEventArgs> handler in OnTransfer.GetInvocationList()) {
				e.CancellationToken.ThrowIfCancellationRequested();
				await InvokeHandler(() => handler(this, e));
			}
		} catch (Exception ex) {
			MailException ie = new MailException(ex, -1, "An unhandled error occurred in the Transfer event handler: " + ex.Message);
			await ReportEventError(ie, cancellationToken);
			obj.ReportError(ie);
		} finally {
			objLock.DecrementActive();
		}

	}

	/// <summary>
	///   This event is fired while the component is uploading files to the URL .
	/// </summary>
	///
	/// <remarks>
	///   This event is fired while the component is uploading files to the URL .
	/// </remarks>
	[Description("This event is fired while the component is uploading files to the URL .")]
	public event AsyncEventHandler<WebUploadUploadProgressEventArgs> OnUploadProgress;

	/// <exclude/>
	[EditorBrowsableAttribute(EditorBrowsableState.Never)]
	public async Task FireUploadProgress(int percentDone, CancellationToken cancellationToken) {
		if (OnUploadProgress == null) return;
		WebUploadUploadProgressEventArgs e = new WebUploadUploadProgressEventArgs(cancellationToken);
		e.@Charset = obj.GetCharset();
		e._PercentDone = percentDone;
		objLock.IncrementActive();
		try {
			foreach(AsyncEventHandler<WebUploadUploadProgressEventArgs> handler in OnUploadProgress.GetInvocationList()) {
				e.CancellationToken.ThrowIfCancellationRequested();
				await InvokeHandler(() => handler(this, e));
			}
		} catch (Exception ex) {
			MailException ie = new MailException(ex, -1, "An unhandled error occurred in the UploadProgress event handler: " + ex.Message);
			await ReportEventError(ie, cancellationToken);
			obj.ReportError(ie);
		} finally {
			objLock.DecrementActive();
		}

	}
	#endregion

  #region Event support

  	  	/// <summary>
  	  	/// Delivers an error to the Error handlers without going through FireError. There is no
  	  	/// cancellation check and no active-count pairing here. The catch sits outside the loop, so
  	  	/// the first handler that throws stops the remaining ones and its exception is discarded;
  	  	/// error reporting never raises a second error.
  	  	/// </summary>
  	  	private async Task ReportEventError(MailException ce, CancellationToken cancellationToken) {
  		  	  	// With no Error handlers the error is dropped here, but the Fire methods still
  		  	  	// pass it to the session afterwards.
  		  	  	if (OnError == null) return;
  	  	WebUploadErrorEventArgs args = new WebUploadErrorEventArgs(cancellationToken);
  	  	args._ErrorCode = ce.GetErrorCode();
  	  	args._Description = ce.GetErrorMessage();
  	  	try {
  	  		foreach(AsyncEventHandler<WebUploadErrorEventArgs> handler in OnError.GetInvocationList()) {
  	  			await InvokeHandler(() => handler(this, args));
  	  		}
  	  	} catch (Exception) { }
  	  }

  #endregion

#region Configuration and Runtime Properties

	/// <summary>
	/// If set to a valid Control, all event calls are synchronized through it.
	/// Default: null
	/// </summary>
	[Description("If set to a valid Control, all event calls are synchronized through it.")]
	[Browsable(true)]
	[DefaultValue(null)]
	public SynchronizationContext InvokeThrough {
	  // InvokeHandler reads this once per handler, so a change made while an event is being raised
	  // takes effect from the next handler on.
	  get{ return invoker; }
	  set{ invoker = value; }
	}

	/// <summary>
	/// Runs one event handler and awaits its task. When InvokeThrough names a context other than
	/// the current one, the handler is started on that context. Otherwise it runs inline on the
	/// caller's thread. Either way the handler's own task is awaited, so the next handler in the
	/// list does not start before this one has finished.
	/// </summary>
	async Task InvokeHandler(System.Func<Task> invoke) {
		// invoker is read once into a local. A change to InvokeThrough made from another thread
		// during this call therefore cannot split the null check and the Post between two
		// different contexts.
		SynchronizationContext _invoker = invoker;
		// Posting is skipped when the caller is already on the target context; the handler then
		// runs directly with no queued round trip.
		if (_invoker != null && _invoker != SynchronizationContext.Current) {
			// The completion source carries the handler's Task, not its result, because the
			// context only starts the handler. RunContinuationsAsynchronously keeps the awaiting
			// code below from resuming inside the posted callback on the context's thread.
			var posted = new TaskCompletionSource<Task>(TaskCreationOptions.RunContinuationsAsynchronously);
			_invoker.Post(state => {
				try {
					//post the Task-returning method and let the caller await it until it is executed
					posted.TrySetResult(invoke());
				} catch (Exception ex) {
					// If invoke throws before it returns a task, the exception is moved to the
					// awaiting caller instead of escaping into the context's message loop.
					posted.TrySetException(ex);
				}
			}, null);
			// The outer await waits until the context has run the callback and produced the
			// handler's task. The inner await waits for that task to complete and rethrows its
			// exception here.
			await await posted.Task;
		} else {
			await invoke();
		}
	}
	
	/// <summary>
	/// Gets or sets an object that can be used to synchronize access to this component.
	/// </summary>
	[Description("Gets or sets an object that can be used to synchronize access to this component.")]
	[Browsable(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public object SyncRoot {
		get { return obj.GetSyncRoot(); }
		set { obj.SetSyncRoot(value); }
	}


	/// <summary>
	/// This property includes a list of acceptable MIME types for the request.
	/// </summary>
	///
	/// <remarks>
	///   The value is sent with the request to tell the server which content types the client accepts.
	/// </remarks>
	[Category("WebUpload")]
	[Description("This property includes a list of acceptable MIME types for the request.")]
	[DefaultValue("")]
	[Browsable(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	public String Accept {
		get {
			// Every accessor in this region converts the session's MailException into
			// IPWorksException; other exception types pass through unchanged.
			try {
				return obj.GetContentEncoding();
			}
			catch (MailException _e)
			{
			  throw new IPWorksException(_e, "WebUpload");
			}
		}
		set {
			try {
				obj.SetContentEncoding(value);
			}
			catch (MailException _e)
			{
			  throw new IPWorksException(_e, "WebUpload");
			}
		}
	}

	/// <summary>
	/// This property includes the Authorization string to be sent to the server.
	/// </summary>
	///
	/// <remarks>
	///   When performing authentication, additional information is sent to the server via the
	///   Authorization string. The syntax of this string depends on the scheme.
	/// </remarks>
	[Category("WebUpload")]
	[Description("This property includes the Authorization string to be sent to the server.")]
	[DefaultValue("")]
	[Browsable(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	public String Authorization {
		get {
			try {
				return obj.GetAuthorizationHeader();
			}
			catch (MailException _e)
			{
			  throw new IPWorksException(_e, "WebUpload");
			}
		}
		set {
			try {
				obj.SetAuthorization(value);
			}
			catch (MailException _e)
			{
			  throw new IPWorksException(_e, "WebUpload");
			}
		}
	}

	/// <summary>
	/// This property specifies the authentication scheme to use when server authentication is required.
	/// </summary>
	///
	/// <remarks>
	///   This property should be set to the authentication method the client will be using in the
	///   request. The default is authBasic.
	/// </remarks>
	[Category("WebUpload")]
	[Description("This property specifies the authentication scheme to use when server authentication is required.")]
	[DefaultValue(WebUploadAuthSchemes.authBasic)]
	[Browsable(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	public WebUploadAuthSchemes AuthScheme {
		get {
			try {
				return((WebUploadAuthSchemes) obj.GetAuthScheme());
			}
			catch (MailException _e)
			{
			  throw new IPWorksException(_e, "WebUpload");
			}
		}
		set {
			try {
				obj.SetAuthScheme((int) value);
			}
			catch (MailException _e)
			{
			  throw new IPWorksException(_e, "WebUpload");
			}
		}
	}

	/// <summary>
	/// Whether the component is connected.
	/// </summary>
	///
	/// <remarks>
	///   This property includes the current state of the connection.
	/// </remarks>
	[Category("WebUpload")]
	[Description("Whether the component is connected.")]
	[DefaultValue(false)]
	[ReadOnly(true)]
	[Browsable(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public bool Connected {
		get {
			try {
				return obj.IsHttp2Available();
			}
			catch (MailException _e)
			{
			  throw new IPWorksException(_e, "WebUpload");
			}
		}
	}

	/// <summary>
	/// This property includes the content type for posts and puts.
	/// </summary>
	[Category("WebUpload")]
	[Description("This property includes the content type for posts and puts.")]
	[DefaultValue("")]
	[Browsable(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public String ContentType {
		get {
			try {
				return obj.GetUserAgent2();
			}
			catch (MailException _e)
			{
			  throw new IPWorksException(_e, "WebUpload");
			}
		}
		set {
			try {
				obj.SetUserAgent(value);
			}
			catch (MailException _e)
			{
			  throw new IPWorksException(_e, "WebUpload");
			}
		}
	}

	/// <summary>
	/// A collection of cookies.
	/// </summary>
	///
	/// <remarks>
	///   This property includes a collection of cookies. The following properties are valid for each cookie item:
	///   <ul><li><see cref="HTTPCookie.Domain"/></li>
	///   <li><see cref="HTTPCookie.Expires"/></li>
	///   <li><see cref="HTTPCookie.Name"/></li>
	///   <li><see cref="HTTPCookie.Path"/></li>
	///   <li><see cref="HTTPCookie.Secure"/></li>
	///   <li><see cref="HTTPCookie.Value"/></li>
	///   </ul>
	/// </remarks>
	[Category("WebUpload")]
	[Description("A collection of cookies.")]
	[Browsable(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	public HTTPCookieList Cookies {
		get {
			try {
				// A new list object is returned on each read.
				return new HTTPCookieList(obj.GetCookies(), false);
			}
			catch (MailException _e)
			{
			  throw new IPWorksException(_e, "WebUpload");
			}
		}
	}

	/// <summary>
	/// This property includes file variables for the current request.
	/// </summary>
	///
	/// <remarks>
	///   This property includes the file variable name-value pairs for the current request.
	/// </remarks>
	[Category("WebUpload")]
	[Description("This property includes file variables for the current request.")]
	[Browsable(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	public FileVarList FileVars {
		get {
			try {
				return new FileVarList(obj.GetFileVars(), false);
			}
			catch (MailException _e)
			{
			  throw new IPWorksException(_e, "WebUpload");
			}
		}
	}

	/// <summary>
	/// A set of properties related to firewall access.
	/// </summary>
	///
	/// <remarks>
	/// These properties govern how firewalls are traversed.
	/// </remarks>
	[Category("WebUpload")]
	[Description("A set of properties related to firewall access.")]
	[Browsable(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	public Firewall Firewall {
		get {
			try {
				FirewallSettings val = obj.GetFirewall();
				// A new wrapper is built on each read. A null from the session comes back as null
				// rather than as an empty wrapper.
				return val != null ? new Firewall(val) : null;
			}
			catch (MailException _e)
			{
			  throw new IPWorksException(_e, "WebUpload");
			}
		}
		set {
			try {
				// Assigning null passes null to the session instead of unwrapping.
				obj.SetFirewall(value == null ? null : value.Unwrap());
			}
			catch (MailException _e)
			{
			  throw new IPWorksException(_e, "WebUpload");
			}
		}
	}
	/// <summary>
	/// The designer serializes Firewall only while the getter returns non-null; each call builds a
	/// wrapper through the getter.
	/// </summary>
	[EditorBrowsableAttribute(EditorBrowsableState.Never)]
	bool ShouldSerializeFirewall() {
		return this.Firewall != null;
	}

	/// <summary>
	/// Determines what happens when the server issues a redirect.
	/// </summary>
	///
	/// <remarks>
	///   The default is frNever. Redirects can be inspected in the OnRedirect event.
	/// </remarks>
	[Category("WebUpload")]
	[Description("Determines what happens when the server issues a redirect.")]
	[DefaultValue(WebUploadFollowRedirects.frNever)]
	[Browsable(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	public WebUploadFollowRedirects FollowRedirects {
		get {
			try {
				return((WebUploadFollowRedirects) obj.GetRedirectMode());
			}
			catch (MailException _e)
			{
			  throw new IPWorksException(_e, "WebUpload");
			}
		}
		set {
			try {
				obj.SetRedirectMode((int) value);
			}
			catch (MailException _e)
			{
			  throw new IPWorksException(_e, "WebUpload");
			}
		}
	}

	/// <summary>
	/// This property includes the form variables for the current request.
	/// </summary>
	///
	/// <remarks>
	///   This property includes the form variable name-value pairs for the current request.
	///   Form variables are added with AddFormVar.
	/// </remarks>
	[Category("WebUpload")]
	[Description("This property includes the form variables for the current request.")]
	[Browsable(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	public FormVarList FormVars {
		get {
			try {
				return new FormVarList(obj.GetFormVars(), false);
			}
			catch (MailException _e)
			{
			  throw new IPWorksException(_e, "WebUpload");
			}
		}
	}

	/// <summary>
	/// This property includes the email address of the HTTP agent (optional).
	/// </summary>
	///
	/// <remarks>
	///   If specified, this email address is sent in the "From" HTTP header.
	/// </remarks>
	[Category("WebUpload")]
	[Description("This property includes the email address of the HTTP agent (optional).")]
	[DefaultValue("")]
	[Browsable(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public String From {
		get {
			try {
				return obj.GetRequestMethod();
			}
			catch (MailException _e)
			{
			  throw new IPWorksException(_e, "WebUpload");
			}
		}
		set {
			try {
				obj.SetRequestMethod(value);
			}
			catch (MailException _e)
			{
			  throw new IPWorksException(_e, "WebUpload");
			}
		}
	}

	/// <summary>
	/// The current status of the component.
	/// </summary>
	///
	/// <remarks>
	///   When this property is true (i.e., not busy), the component can be used for sending and receiving data.
	/// </remarks>
	[Category("WebUpload")]
	[Description("The current status of the component.")]
	[DefaultValue(true)]
	[ReadOnly(true)]
	[Browsable(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public bool Idle {
		get {
			try {
				return obj.IsAuthNone();
			}
			catch (MailException _e)
			{
			  throw new IPWorksException(_e, "WebUpload");
			}
		}
	}

	/// <summary>
	/// This property includes the path to a local file for downloading. If the file exists, it is overwritten.
	/// </summary>
	///
	/// <remarks>
	///   This property includes the path to the local document file to post.
	/// </remarks>
	[Category("WebUpload")]
	[Description("This property includes the path to a local file for downloading. If the file exists, it is overwritten.")]
	[DefaultValue("")]
	[Browsable(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	public String LocalFile {
		get {
			try {
				return obj.GetLocalFile();
			}
			catch (MailException _e)
			{
			  throw new IPWorksException(_e, "WebUpload");
			}
		}
		set {
			try {
				obj.SetLocalFile(value);
			}
			catch (MailException _e)
			{
			  throw new IPWorksException(_e, "WebUpload");
			}
		}
	}

	/// <summary>
	/// The name of the local host or user-assigned IP interface through which connections are initiated or accepted.
	/// </summary>
	///
	/// <remarks>
	///   This property optionally specifies the address of the local host's network interface through which
	///   a connection is made. This is useful for local hosts with multiple network interfaces.
	/// </remarks>
	[Category("WebUpload")]
	[Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")]
	[DefaultValue("")]
	[Browsable(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public String LocalHost {
		get {
			try {
				return obj.GetLocalHost();
			}
			catch (MailException _e)
			{
			  throw new IPWorksException(_e, "WebUpload");
			}
		}
		set {
			try {
				 obj.SetLocalHost(value);}
			catch (MailException _e)
			{
			  throw new IPWorksException(_e, "WebUpload");
			}
		}
	}

	/// <summary>
	/// Other headers as determined by the user (optional).
	/// </summary>
	///
	/// <remarks>
	///   This property includes other headers as determined by the user (optional). They should be
	///   specified according to the HTTP specifications and separated by a newline (ASCII 10).
	/// </remarks>
	[Category("WebUpload")]
	[Description("Other headers as determined by the user (optional).")]
	[DefaultValue("")]
	[Browsable(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public String OtherHeaders {
		get {
			try {
				return obj.GetCookieValue();
			}
			catch (MailException _e)
			{
			  throw new IPWorksException(_e, "WebUpload");
			}
		}
		set {
			try {
				obj.SetCookieValue(value);
			}
			catch (MailException _e)
			{
			  throw new IPWorksException(_e, "WebUpload");
			}
		}
	}

	/// <summary>
	/// This property includes a collection of headers returned from the last request.
	/// </summary>
	///
	/// <remarks>
	///   This property includes a collection of the headers returned from the last request.
	/// </remarks>
	[Category("WebUpload")]
	[Description("This property includes a collection of headers returned from the last request.")]
	[Browsable(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	public HeaderList ParsedHeaders {
		get {
			try {
				return new HeaderList(obj.GetHeaders(), true);
			}
			catch (MailException _e)
			{
			  throw new IPWorksException(_e, "WebUpload");
			}
		}
	}

	/// <summary>
	/// This property includes a password if authentication is to be used.
	/// </summary>
	///
	/// <remarks>
	///   This property optionally specifies a password to be used with authenticated servers.
	/// </remarks>
	[Category("WebUpload")]
	[Description("This property includes a password if authentication is to be used.")]
	[DefaultValue("")]
	[Browsable(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	public String Password {
		get {
			try {
				return obj.GetPassword();
			}
			catch (MailException _e)
			{
			  throw new IPWorksException(_e, "WebUpload");
			}
		}
		set {
			try {
				obj.SetPassword(value);
			}
			catch (MailException _e)
			{
			  throw new IPWorksException(_e, "WebUpload");
			}
		}
	}

	/// <summary>
	/// A set of properties related to proxy access.
	/// </summary>
	///
	/// <remarks>
	/// These properties govern the type and style of proxy that is used for connections.
	/// </remarks>
	[Category("WebUpload")]
	[Description("A set of properties related to proxy access.")]
	[Browsable(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	public Proxy Proxy {
		get {
			try {
				ProxySettings val = obj.GetProxyState();
				return val != null ? new Proxy(val) : null;
			}
			catch (MailException _e)
			{
			  throw new IPWorksException(_e, "WebUpload");
			}
		}
		set {
			try {
				obj.SetProxyState(value == null ? null : value.Unwrap());
			}
			catch (MailException _e)
			{
			  throw new IPWorksException(_e, "WebUpload");
			}
		}
	}
	[EditorBrowsableAttribute(EditorBrowsableState.Never)]
	bool ShouldSerializeProxy() {
		// Same rule as ShouldSerializeFirewall: a wrapper is built on each check, and a null Proxy
		// is left out of designer code.
		return this.Proxy != null;
	}

	/// <summary>
	/// This property includes the referer URL/document (optional).
	/// </summary>
	///
	/// <remarks>
	///   If specified, this URL/document pair are sent in the "Referer" HTTP header.
	/// </remarks>
	[Category("WebUpload")]
	[Description("This property includes the referer URL/document (optional).")]
	[DefaultValue("")]
	[Browsable(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public String Referer {
		get {
			try {
				return obj.GetReferrer();
			}
			catch (MailException _e)
			{
			  throw new IPWorksException(_e, "WebUpload");
			}
		}
		set {
			try {
				obj.SetReferrer(value);
			}
			catch (MailException _e)
			{
			  throw new IPWorksException(_e, "WebUpload");
			}
		}
	}

	/// <summary>
	/// Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.
	/// </summary>
	///
	/// <remarks>
	///   When set, connections are only accepted to servers that present the specified certificate.
	/// </remarks>
	[Category("WebUpload")]
	[Description("Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	[Browsable(true)]
	[Editor("nsoftware.async.IPWorks.CertificateUITypeEditor, nsoftware.IPWorks.Design, Version=26.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
	public Certificate SSLAcceptServerCert {
		get {
			try {
				Certificate2 val = obj.GetAcceptServerCert();
				return val != null ? new Certificate(val) : null;
			}
			catch (MailException _e)
			{
			  throw new IPWorksException(_e, "WebUpload");
			}
		}
		set {
			try {
				obj.SetAcceptServerCert(value == null ? null : value.Unwrap());
			}
			catch (MailException _e)
			{
			  throw new IPWorksException(_e, "WebUpload");
			}
		}
	}
	[EditorBrowsableAttribute(EditorBrowsableState.Never)]
	bool ShouldSerializeSSLAcceptServerCert() {
		return SSLAcceptServerCert != null;
	}

	/// <summary>
	/// The certificate to be used during Secure Sockets Layer (SSL) negotiation.
	/// </summary>
	///
	/// <remarks>
	///   This property includes the Secure Sockets Layer/Transport Layer Security (SSL/TLS) client certificate
	///   to be used during SSL negotiations.
	/// </remarks>
	[Category("WebUpload")]
	[Description("The certificate to be used during Secure Sockets Layer (SSL) negotiation.")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	[Browsable(true)]
	[Editor("nsoftware.async.IPWorks.CertificateUITypeEditor, nsoftware.IPWorks.Design, Version=26.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
	public Certificate SSLCert {
		get {
			try {
				Certificate2 val = obj.GetSslCert();
				return val != null ? new Certificate(val) : null;
			}
			catch (MailException _e)
			{
			  throw new IPWorksException(_e, "WebUpload");
			}
		}
		set {
			try {
				obj.SetSslCert(value == null ? null : value.Unwrap());
			}
			catch (MailException _e)
			{
			  throw new IPWorksException(_e, "WebUpload");
			}
		}
	}
	[EditorBrowsableAttribute(EditorBrowsableState.Never)]
	bool ShouldSerializeSSLCert() {
		return SSLCert != null;
	}

	/// <summary>
	/// The Secure Sockets Layer/Transport Layer Security (SSL/TLS) implementation to use.
	/// </summary>
	///
	/// <remarks>
	///   This property determines which SSL/TLS implementation is used. The default is sslpAutomatic.
	/// </remarks>
	[Category("WebUpload")]
	[Description("The Secure Sockets Layer/Transport Layer Security (SSL/TLS) implementation to use.")]
	[DefaultValue(WebUploadSSLProviders.sslpAutomatic)]
	[Browsable(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	public WebUploadSSLProviders SSLProvider {
		get {
			try {
				return((WebUploadSSLProviders) obj.GetSslProvider());
			}
			catch (MailException _e)
			{
			  throw new IPWorksException(_e, "WebUpload");
			}
		}
		set {
			try {
				obj.SetSslProvider((int) value);
			}
			catch (MailException _e)
			{
			  throw new IPWorksException(_e, "WebUpload");
			}
		}
	}

	/// <summary>
	/// The server certificate for the last established connection.
	/// </summary>
	///
	/// <remarks>
	///   This property contains the certificate object sent by server if secure (SSL or TLS) connection is used.
	/// </remarks>
	[Category("WebUpload")]
	[Description("The server certificate for the last established connection.")]
	[ReadOnly(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	[Browsable(true)]
	public Certificate SSLServerCert {
		get {
			try {
				Certificate2 val = obj.GetServerCert();
				return val != null ? new Certificate(val) : null;
			}
			catch (MailException _e)
			{
			  throw new IPWorksException(_e, "WebUpload");
			}
		}
	}
	[EditorBrowsableAttribute(EditorBrowsableState.Never)]
	bool ShouldSerializeSSLServerCert() {
		// The server certificate is read-only and comes from the last connection, so it is never
		// written into designer code.
		return false;
	}

	/// <summary>
	/// This property is the first line of the last server response.
	/// </summary>
	///
	/// <remarks>
	///   This property includes the first line of the last server response.
	/// </remarks>
	[Category("WebUpload")]
	[Description("This property is the first line of the last server response.")]
	[DefaultValue("")]
	[ReadOnly(true)]
	[Browsable(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public String StatusLine {
		get {
			try {
				return obj.GetStatusLine();
			}
			catch (MailException _e)
			{
			  throw new IPWorksException(_e, "WebUpload");
			}
		}
	}

	/// <summary>
	/// The timeout for the component.
	/// </summary>
	///
	/// <remarks>
	///   This property sets the timeout period for the component, in seconds. The default value is 60 seconds.
	/// </remarks>
	[Category("WebUpload")]
	[Description("The timeout for the component.")]
	[DefaultValue(60)]
	[Browsable(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	public int Timeout {
		get {
			try {
				return obj.GetTimeout();
			}
			catch (MailException _e)
			{
			  throw new IPWorksException(_e, "WebUpload");
			}
		}
		set {
			try {
				obj.SetTimeout(value);
			}
			catch (MailException _e)
			{
			  throw new IPWorksException(_e, "WebUpload");
			}
		}
	}

	/// <summary>
	/// This property includes the contents of the last response from the server.
	/// </summary>
	///
	/// <remarks>
	///   This property includes the contents of the last response from the server.
	/// </remarks>
	[Category("WebUpload")]
	[Description("This property includes the contents of the last response from the server.")]
	[ReadOnly(true)]
	[Browsable(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public byte[] TransferredDataB {
		get {
			try {
				return obj.GetRequestBody();
			}
			catch (MailException _e)
			{
			  throw new IPWorksException(_e, "WebUpload");
			}
		}
	}

	/// <summary>
	/// This property includes the contents of the last response from the server.
	/// </summary>
	///
	/// <remarks>
	///   This property includes the contents of the last response from the server.
	/// </remarks>
	[Category("WebUpload")]
	[Description("This property includes the contents of the last response from the server.")]
	[DefaultValue("")]
	[Browsable(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public  String TransferredData {
		get { 
			try {
				// Decoding uses the session's charset at the moment of the read. The same bytes
				// can decode differently if the charset changes between requests.
				return TextCodec.DecodeText(obj.GetRequestBody(), obj.GetCharset());
			}
			catch (MailException _e)
			{
				throw new IPWorksException(_e, "WebUpload");
			}
		}
	}

	/// <summary>
	/// This property specifies the maximum amount of data to be transferred.
	/// </summary>
	///
	/// <remarks>
	///   The default value is 0.
	/// </remarks>
	[Category("WebUpload")]
	[Description("This property specifies the maximum amount of data to be transferred.")]
	[DefaultValue(0L)]
	[Browsable(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	public long TransferredDataLimit {
		get {
			try {
				return obj.GetRangeOffset();
			}
			catch (MailException _e)
			{
			  throw new IPWorksException(_e, "WebUpload");
			}
		}
		set {
			try {
				obj.SetRangeOffset(value);
			}
			catch (MailException _e)
			{
			  throw new IPWorksException(_e, "WebUpload");
			}
		}
	}

	/// <summary>
	/// The full set of headers as received from the server.
	/// </summary>
	///
	/// <remarks>
	///   This property includes all headers as received from the server.
	/// </remarks>
	[Category("WebUpload")]
	[Description("The full set of headers as received from the server.")]
	[DefaultValue("")]
	[ReadOnly(true)]
	[Browsable(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public String TransferredHeaders {
		get {
			try {
				return obj.GetRawData();
			}
			catch (MailException _e)
			{
			  throw new IPWorksException(_e, "WebUpload");
			}
		}
	}

	/// <summary>
	/// This property specifies the URL to post information to.
	/// </summary>
	///
	/// <remarks>
	///   This property should be set to the URL of the HTTP server that will be receiving
	///   form or file data.
	/// </remarks>
	[Category("WebUpload")]
	[Description("This property specifies the URL to post information to.")]
	[DefaultValue("")]
	[Browsable(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	public String URL {
		get {
			try {
				return obj.GetCurrentUrl();
			}
			catch (MailException _e)
			{
			  throw new IPWorksException(_e, "WebUpload");
			}
		}
		set {
			try {
				obj.NavigateTo(value);
			}
			catch (MailException _e)
			{
			  throw new IPWorksException(_e, "WebUpload");
			}
		}
	}

	/// <summary>
	/// This property includes a user name if authentication is to be used.
	/// </summary>
	///
	/// <remarks>
	///   This property optionally specifies a user name to be used with authenticated servers.
	/// </remarks>
	[Category("WebUpload")]
	[Description("This property includes a user name if authentication is to be used.")]
	[DefaultValue("")]
	[Browsable(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	public String User {
		get {
			try {
				return obj.GetUsername();
			}
			catch (MailException _e)
			{
			  throw new IPWorksException(_e, "WebUpload");
			}
		}
		set {
			try {
				obj.SetUsername(value);
			}
			catch (MailException _e)
			{
			  throw new IPWorksException(_e, "WebUpload");
			}
		}
	}

#endregion


	/// <summary>
	///   Adds a (name, value) pair to the Cookies property.
	/// </summary>
	///
	/// <exception cref="IPWorksException"></exception>
	public Task AddCookie(String cookieName, String cookieValue) {
		return AddCookie(cookieName, cookieValue, CancellationToken.None);
	}

	/// <summary>
	/// Every public operation below follows the same steps as this one. It rejects a disposed
	/// component, takes the session into a local and runs the runtime-key check. It then waits for
	/// the component lock, installs the caller's token on the session and awaits the session call.
	/// The finally clears the token and releases the lock.
	/// </summary>
	public async Task AddCookie(String cookieName, String cookieValue, CancellationToken cancellationToken) {
		if (disposed) {
			throw new ObjectDisposedException("WebUpload");
		}
		
	  	// obj stays null if the session failed to build, because the constructor swallows that
	  	// exception. Such an instance reports ObjectDisposedException from every method.
	  	HttpRequestSession localObj = this.obj;
	  	if (localObj == null) {
			throw new ObjectDisposedException("WebUpload");
		}
		// RTKCheck runs before waiting for the lock; after its first success it does no further
		// work for this instance.
		RTKCheck();
		// WaitForLockAsync may return false. The call still proceeds, but it neither acquires the
		// key nor replaces the session's token. ReleaseCurrentKey receives the same flag, so it
		// releases only what this call took.
		bool entered = await objLock.WaitForLockAsync(cancellationToken);
		if (entered) objLock.AcquireKey();
		try {
			// The caller's token is placed on the session only for the span of this call, so
			// session work started here observes it.
			if (entered) localObj.SetCancellationToken(cancellationToken);
			await localObj.SetCookieAsync(cookieName, cookieValue);
		}
		catch (MailException _e)
		{
		  // A cancellation buried in the session error is rethrown as the TaskCanceledException
		  // itself; anything else is wrapped.
		  CheckCancelException(_e);
		  throw new IPWorksException(_e, "WebUpload");
		}
		finally {
			// The token is reset to None so a later call does not inherit a cancelled token. The
			// reset is skipped once the component has been disposed, leaving the disposed session
			// untouched.
			if (entered  && !disposed) localObj.SetCancellationToken(CancellationToken.None);
			objLock.ReleaseCurrentKey(entered);
		}
	} // AddCookie

	/// <summary>
	///   Adds a file to FileVars to send in a multipart/form-data type post.
	/// </summary>
	///
	/// <remarks>
	///   This method adds the fileVar-fileName name-value pair to the list of file variables.
	/// </remarks>
	///
	/// <exception cref="IPWorksException"></exception>
	public Task AddFileVar(String fileVar, String fileName) {
		return AddFileVar(fileVar, fileName, CancellationToken.None);
	}

	public async Task AddFileVar(String fileVar, String fileName, CancellationToken cancellationToken) {
		if (disposed) {
			throw new ObjectDisposedException("WebUpload");
		}
		
	  	HttpRequestSession localObj = this.obj;
	  	if (localObj == null) {
			throw new ObjectDisposedException("WebUpload");
		}
		RTKCheck();
		bool entered = await objLock.WaitForLockAsync(cancellationToken);
		if (entered) objLock.AcquireKey();
		try {
			if (entered) localObj.SetCancellationToken(cancellationToken);
			await localObj.AddFileAsync(fileVar, fileName);
		}
		catch (MailException _e)
		{
		  CheckCancelException(_e);
		  throw new IPWorksException(_e, "WebUpload");
		}
		finally {
			if (entered  && !disposed) localObj.SetCancellationToken(CancellationToken.None);
			objLock.ReleaseCurrentKey(entered);
		}
	} // AddFileVar

	/// <summary>
	///   Adds a "var-value" pair to FormVars to send in posts.
	/// </summary>
	///
	/// <remarks>
	///   This method adds the variable-value name-value pair to the list of form variables.
	/// </remarks>
	///
	/// <exception cref="IPWorksException"></exception>
	public Task AddFormVar(String varName, String varValue) {
		return AddFormVar(varName, varValue, CancellationToken.None);
	}

	public async Task AddFormVar(String varName, String varValue, CancellationToken cancellationToken) {
		if (disposed) {
			throw new ObjectDisposedException("WebUpload");
		}
		
	  	HttpRequestSession localObj = this.obj;
	  	if (localObj == null) {
			throw new ObjectDisposedException("WebUpload");
		}
		RTKCheck();
		bool entered = await objLock.WaitForLockAsync(cancellationToken);
		if (entered) objLock.AcquireKey();
		try {
			if (entered) localObj.SetCancellationToken(cancellationToken);
			await localObj.AddFormVarAsync(varName, varValue);
		}
		catch (MailException _e)
		{
		  CheckCancelException(_e);
		  throw new IPWorksException(_e, "WebUpload");
		}
		finally {
			if (entered  && !disposed) localObj.SetCancellationToken(CancellationToken.None);
			objLock.ReleaseCurrentKey(entered);
		}
	} // AddFormVar

	/// <summary>
	///   Set or retrieve a configuration setting.
	/// </summary>
	///
	/// <remarks>
	///   This method is a generalized means of reading and writing configuration settings.
	/// </remarks>
	///
	/// <exception cref="IPWorksException"></exception>
	public Task<string> Config(String configurationString) {
		return Config(configurationString, CancellationToken.None);
	}

	public async Task<string> Config(String configurationString, CancellationToken cancellationToken) {
		if (disposed) {
			throw new ObjectDisposedException("WebUpload");
		}
		
	  	HttpRequestSession localObj = this.obj;
	  	if (localObj == null) {
			throw new ObjectDisposedException("WebUpload");
		}
		// These keys are answered locally, without the license check or the lock. The comparisons
		// are exact and case-sensitive, so "buildinfo" falls through to the session.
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
			return LicenseHelper.GetLicenseInfo(51, typeof(WebUpload), rtk, "");
		}
		// A FIPS setting is applied before the string reaches the session. The key must come
		// first, with case ignored and leading blanks trimmed, followed by an '=' after the first
		// character. So "UseFIPSCompliantAPI=true" triggers it while a bare "UseFIPSCompliantAPI"
		// query does not. A null string skips all these checks and goes straight to ConfigAsync.
		if (configurationString != null && configurationString.Trim().StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0) {
			LicenseHelper.ApplyFipsSetting(rtk);
		}
		RTKCheck();
		bool entered = await objLock.WaitForLockAsync(cancellationToken);
		if (entered) objLock.AcquireKey();
		try {
			if (entered) localObj.SetCancellationToken(cancellationToken);
			return await localObj.ConfigAsync(configurationString);
		}
		catch (MailException _e)
		{
		  CheckCancelException(_e);
		  throw new IPWorksException(_e, "WebUpload");
		}
		finally {
			if (entered && !disposed) localObj.SetCancellationToken(CancellationToken.None);
			objLock.ReleaseCurrentKey(entered);
		}

	} // Config

	/// <summary>
	///   This  method allows the component to process events from the internal message queue.
	/// </summary>
	///
	/// <exception cref="IPWorksException"></exception>
	public Task DoEvents() {
		return DoEvents(CancellationToken.None);
	}

	public async Task DoEvents(CancellationToken cancellationToken) {
		if (disposed) {
			throw new ObjectDisposedException("WebUpload");
		}
		
	  	HttpRequestSession localObj = this.obj;
	  	if (localObj == null) {
			throw new ObjectDisposedException("WebUpload");
		}
		RTKCheck();
		bool entered = await objLock.WaitForLockAsync(cancellationToken);
		if (entered) objLock.AcquireKey();
		try {
			if (entered) localObj.SetCancellationToken(cancellationToken);
			await localObj.DoEventsAsync();
		}
		catch (MailException _e)
		{
		  CheckCancelException(_e);
		  throw new IPWorksException(_e, "WebUpload");
		}
		finally {
			if (entered  && !disposed) localObj.SetCancellationToken(CancellationToken.None);
			objLock.ReleaseCurrentKey(entered);
		}
	} // DoEvents

	/// <summary>
	///   Interrupt the current method.
	/// </summary>
	///
	/// <remarks>
	///   This method can be called to interrupt an operation in progress.
	/// </remarks>
	///
	/// <exception cref="IPWorksException"></exception>
	public Task Interrupt() {
		return Interrupt(CancellationToken.None);
	}

	public async Task Interrupt(CancellationToken cancellationToken) {
		if (disposed) {
			throw new ObjectDisposedException("WebUpload");
		}
		
	  	HttpRequestSession localObj = this.obj;
	  	if (localObj == null) {
			throw new ObjectDisposedException("WebUpload");
		}
		RTKCheck();
		bool entered = await objLock.WaitForLockAsync(cancellationToken);
		if (entered) objLock.AcquireKey();
		try {
			if (entered) localObj.SetCancellationToken(cancellationToken);
			await localObj.CloseAsync2();
		}
		catch (MailException _e)
		{
		  CheckCancelException(_e);
		  throw new IPWorksException(_e, "WebUpload");
		}
		finally {
			if (entered  && !disposed) localObj.SetCancellationToken(CancellationToken.None);
			objLock.ReleaseCurrentKey(entered);
		}
	} // Interrupt

	/// <summary>
	///   Resets the component to its initial state.
	/// </summary>
	///
	/// <remarks>
	///   This method resets all properties to their initial state.
	/// </remarks>
	///
	/// <exception cref="IPWorksException"></exception>
	public Task Reset() {
		return Reset(CancellationToken.None);
	}

	public async Task Reset(CancellationToken cancellationToken) {
		if (disposed) {
			throw new ObjectDisposedException("WebUpload");
		}
		
	  	HttpRequestSession localObj = this.obj;
	  	if (localObj == null) {
			throw new ObjectDisposedException("WebUpload");
		}
		RTKCheck();
		bool entered = await objLock.WaitForLockAsync(cancellationToken);
		if (entered) objLock.AcquireKey();
		try {
			if (entered) localObj.SetCancellationToken(cancellationToken);
			await localObj.InterruptAsync();
		}
		catch (MailException _e)
		{
		  CheckCancelException(_e);
		  throw new IPWorksException(_e, "WebUpload");
		}
		finally {
			if (entered  && !disposed) localObj.SetCancellationToken(CancellationToken.None);
			objLock.ReleaseCurrentKey(entered);
		}
	} // Reset

	/// <summary>
	///   Uploads the specified files to the URL.
	/// </summary>
	///
	/// <remarks>
	///   This method posts the current data to the URL.
	/// </remarks>
	///
	/// <exception cref="IPWorksException"></exception>
	public Task Upload() {
		return Upload(CancellationToken.None);
	}

	public async Task Upload(CancellationToken cancellationToken) {
		if (disposed) {
			throw new ObjectDisposedException("WebUpload");
		}
		
	  	HttpRequestSession localObj = this.obj;
	  	if (localObj == null) {
			throw new ObjectDisposedException("WebUpload");
		}
		RTKCheck();
		bool entered = await objLock.WaitForLockAsync(cancellationToken);
		if (entered) objLock.AcquireKey();
		try {
			if (entered) localObj.SetCancellationToken(cancellationToken);
			// The lock is held until SendAsync completes, including while events raised during the
			// transfer run.
			await localObj.SendAsync();
		}
		catch (MailException _e)
		{
		  CheckCancelException(_e);
		  throw new IPWorksException(_e, "WebUpload");
		}
		finally {
			if (entered  && !disposed) localObj.SetCancellationToken(CancellationToken.None);
			objLock.ReleaseCurrentKey(entered);
		}
	} // Upload

	/// <summary>
	///   Uploads the file to the URL.
	/// </summary>
	///
	/// <remarks>
	///   This method sets the URL and uploads the file to the URL.
	/// </remarks>
	///
	/// <exception cref="IPWorksException"></exception>
	public Task UploadTo(String URL) {
		return UploadTo(URL, CancellationToken.None);
	}

	public async Task UploadTo(String URL, CancellationToken cancellationToken) {
		if (disposed) {
			throw new ObjectDisposedException("WebUpload");
		}
		
	  	HttpRequestSession localObj = this.obj;
	  	if (localObj == null) {
			throw new ObjectDisposedException("WebUpload");
		}
		RTKCheck();
		bool entered = await objLock.WaitForLockAsync(cancellationToken);
		if (entered) objLock.AcquireKey();
		try {
			if (entered) localObj.SetCancellationToken(cancellationToken);
			await localObj.SendToAsync(URL);
		}
		catch (MailException _e)
		{
		  CheckCancelException(_e);
		  throw new IPWorksException(_e, "WebUpload");
		}
		finally {
			if (entered  && !disposed) localObj.SetCancellationToken(CancellationToken.None);
			objLock.ReleaseCurrentKey(entered);
		}
	} // UploadTo
}

}
