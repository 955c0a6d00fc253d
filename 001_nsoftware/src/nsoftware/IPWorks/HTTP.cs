/*
 * Wraps a CertificateTools.HttpClient2, held in obj, as a .NET Component that issues HTTP requests
 * and raises events. The constructor creates obj with this instance as its web and SSL event
 * listener, loads default settings into it and then validates licensing by one of three paths.
 * Almost every property and action method forwards to a matching call on obj and rethrows any
 * CertificateTools.NativeException as an IPWorksException tagged "HTTP"; action methods run
 * RTKCheck first. Each public Fire method turns a callback into a .NET event, calling the handler
 * directly or marshalling it through InvokeEvent, and routes handler exceptions to OnError and
 * obj.ReportError. Dispose releases the License in lob and then obj.
 */
using nsoftware.BribeNex;
namespace nsoftware.IPWorks {
using System;
using System.ComponentModel;
using System.IO;
using System.Threading;
using CertificateTools;
using Asn1Support;

/// <summary>The HTTP class can be used to fetch files from Web servers.</summary>
[DefaultEvent("OnTransfer")]
[LicenseProvider(typeof(nsoftware.IPWorks.HTTPExtraValues))]
public class HTTP : System.ComponentModel.Component, CertificateTools.IWebEventListener, CertificateTools.ISslEventListener {
	/// <summary>
	/// The client that holds all request state and performs the transfers; every property and
	/// method of this class forwards to it. It is assigned in the constructor before anything else
	/// can run, and MyDispose disposes it.
	/// </summary>
	private CertificateTools.HttpClient2 obj;
	/// <summary>
	/// Returns httpCtx when it is non-null and otherwise the result of GetHttpContextBase; an
	/// exception from either becomes null. The constructor takes its runtime-context licensing
	/// branch only when this result is non-null, so with httpCtx null the result is null and a
	/// constructor call without a key goes to plain LicenseManager.Validate.
	/// </summary>
	private static object GetHttpContext() {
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
	/// Fallback for GetHttpContext; as written it returns null, so it adds no context of its own.
	/// </summary>
	private static object GetHttpContextBase()
	{
		return null;
	}
		
	/// <summary>
	/// Static key for LicenseManager.LockContext and UnlockContext; the identical object must be
	/// passed to both calls, because UnlockContext releases only a lock taken with that same
	/// object.
	/// </summary>
	private static readonly object licenseManagerLock = new object();
	/// <summary>
	/// Static and shared by every HTTP instance in the process; GetHttpContext reads it during each
	/// construction that has no key.
	/// </summary>
	private static object httpCtx = null;

	/// <summary>
	/// Each shorter constructor chains into HTTP(container, rtk), passing null for the container or
	/// key it omits, so all setup and licensing lives in that one overload.
	/// </summary>
	public HTTP() : this((System.ComponentModel.IContainer)null) { }

	public HTTP(string rtk) : this((System.ComponentModel.IContainer)null, rtk) { }

	public HTTP(System.ComponentModel.IContainer container) : this(container, null) { }

	/// <summary>
	/// Builds obj, applies defaults, then picks one licensing path: an explicit key goes through
	/// RTKCheck at once; a non-null GetHttpContext at runtime validates under a temporary
	/// RuntimeLicenseContext and keeps no License; otherwise LicenseManager.Validate runs and its
	/// License is kept in lob.
	/// </summary>
	public HTTP(System.ComponentModel.IContainer container, string rtk) {
		// Adding to the container ties this component's lifetime to it, so disposing the container
		// calls Dispose here. A null container leaves the component unsited and the caller must
		// dispose it.
		if (container != null) {
			container.Add(this);
		}
		// A NativeException raised while creating obj or applying any default is caught, so
		// construction still reaches the licensing step; later setters then run against whatever
		// state obj reached.
		try
		{ 
			// Created before obj because obj receives it; InvokeEvent locks this same object while
			// it waits for a marshalled handler.
			syncObj = new object();
			// Passing this gives obj a reference to the component, which implements
			// IWebEventListener and ISslEventListener.
			obj = new CertificateTools.HttpClient2(this, syncObj);

			// Defaults loaded here mirror the DefaultValue attributes on the properties, such as a
			// 60 second Timeout, compression on and a TransferredDataLimit of 0; designers compare
			// against those attributes to decide what to write out, so a change on one side should
			// be matched on the other.
			obj.SetProductName("IPWorks");
			obj.SetBuildNumber("9785");
			obj.SetAccept("");
			obj.SetAllowCompression(true);
			obj.SetAuthorization("");
			// AuthScheme, FollowRedirects and SslProvider are set here as raw integers, while the
			// public properties expose them by casting to HTTPAuthSchemes, HTTPFollowRedirects and
			// HTTPSSLProviders.
			obj.SetAuthScheme(0);
			obj.SetFollowRedirects(0);
			obj.SetLocalFile("");
			obj.SetPassword("");
			obj.SetRange("");
			obj.SetSslProvider(0);
			obj.SetTimeout(60);
			obj.SetTransferredDataLimit(0L);
			obj.SetUrl("");
			obj.SetUsername("");
		}
		catch (CertificateTools.NativeException e) {}
		// A key given to the constructor takes priority: when present, neither LicenseManager path
		// runs and lob stays null.
		if (rtk != null) {
			// The key must be stored before RTKCheck, which reads rtk; on success rtk_pass becomes
			// true, so later action calls skip the check.
			this.rtk = rtk;
			RTKCheck();
		}
		else if (GetHttpContext() != null && System.ComponentModel.LicenseManager.CurrentContext.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime) {
			// Locking on the LicenseManager type object serialises this context swap between
			// threads constructing components at the same time, so one thread's saved context is
			// not overwritten by another's swap.
			lock (typeof(System.ComponentModel.LicenseManager)) {
				// Saved so the finally block can put the caller's license context back whatever
				// happens during validation.
				System.ComponentModel.LicenseContext copyContext = System.ComponentModel.LicenseManager.CurrentContext;
				try {
					// Validate then runs against this CertificateTools.RuntimeLicenseContext
					// instead of the caller's context; LockContext on the next line stops other
					// code replacing CurrentContext until the matching UnlockContext.
					System.ComponentModel.LicenseManager.CurrentContext = new CertificateTools.RuntimeLicenseContext();
					System.ComponentModel.LicenseManager.LockContext(licenseManagerLock);
					// The returned License is discarded, and any exception from Validate is caught
					// below, so this path neither stores lob nor fails construction.
					System.ComponentModel.LicenseManager.Validate(typeof(HTTP), this);
				}
				catch(System.Exception e) {}
				finally {
					// The context must be unlocked before it is restored: LicenseManager refuses
					// to change CurrentContext while a lock is held, so swapping these two lines
					// would make the finally block throw.
					System.ComponentModel.LicenseManager.UnlockContext(licenseManagerLock);
					System.ComponentModel.LicenseManager.CurrentContext = copyContext;
				}
			}
		}
		else {
			// LicenseManager.Validate throws LicenseException when no valid license is found,
			// which fails the constructor; on success the License is kept so MyDispose can dispose
			// it.
			lob = System.ComponentModel.LicenseManager.Validate(typeof(HTTP), this);
		}
	}




	/// <summary>
	/// ParenthesizePropertyName shows the name in parentheses in the property grid, which places it
	/// among the first entries.
	/// </summary>
	[ParenthesizePropertyNameAttribute(true)]
	[EditorAttribute("nsoftware.IPWorks.AboutHTTPTypeEditor, nsoftware.IPWorks.Design, Version=26.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
	[DescriptionAttribute("Information about the component. Click to visit the product web page.")]
	[DefaultValue("IPWorks 2026 - www.vendor.example")]
	public string About {
		// Returns a fixed text; the empty setter lets designers assign the property without
		// effect, so the value read never changes.
		get { return "IPWorks 2026 [Build 9785]"; }
		set { }
	}

	[Browsable(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	[DefaultValue("")]
	[CategoryAttribute("HTTP")]
	[DescriptionAttribute("Runtime license key (derived automatically from the development license).")]
	public string RuntimeLicense {
		// Returns rtk if it holds a non-empty key; otherwise asks LicenseHelper.GetRuntimeKey and
		// caches the answer in rtk, so a non-empty answer is reused by later reads. An exception
		// leaves rtk unchanged, and a null rtk is returned as an empty string.
		get {
			if (rtk != null && rtk.Length > 0) return rtk;
			try {
				int status = 0;
				rtk = CertificateTools.LicenseHelper.GetRuntimeKey(18, typeof(HTTP), ref status);
			}
			catch (Exception ex) {}
			return rtk == null ? "" : rtk;
		}
		set {
			// Null and empty values are ignored, so assigning "" does not clear a key that is
			// already stored.
			if (value != null && value.Length > 0) rtk = value;
			// A dash passes the length test above and is briefly stored, then this line replaces
			// it with null, which is the only way to clear rtk; the next read of RuntimeLicense
			// then performs a fresh GetRuntimeKey lookup.
			if (value == "-") rtk = null;
		}
	}
	

	/// <summary>
	/// Checks rtk with LicenseHelper.CheckRuntimeKey until one check succeeds: rtk_pass is set only
	/// after the call returns, so if it throws, the flag stays false and the next action method
	/// checks again. Once the flag is set, changing RuntimeLicense does not cause another check.
	/// </summary>
	private void RTKCheck() {
		if (!rtk_pass) {
			CertificateTools.LicenseHelper.CheckRuntimeKey(18, typeof(HTTP), rtk);
			rtk_pass = true;
		}
	}

	/// <summary>Cleans up unmanaged resources.</summary>
	private void MyDispose() {
		// lob is non-null only when the constructor took the plain Validate path; nulling it makes
		// a second Dispose call skip the License.
		if (lob != null) {
			lob.Dispose();
			lob = null;
		}
		// The null test covers a constructor where creating obj raised a NativeException that was
		// caught, leaving obj unassigned.
		if (obj != null) obj.Dispose();
	}

	/// <summary>
	/// MyDispose runs for both values of disposing; the finally makes base.Dispose run even if
	/// releasing lob or obj throws, so with disposing true the component still leaves its container
	/// and raises Disposed.
	/// </summary>
	protected override void Dispose(bool disposing)
	{
		try
		{
			MyDispose();
		}
		finally
		{
			base.Dispose(disposing);
		}
	}
	
	/// <summary>Fired immediately after a connection completes (or fails).</summary>
	[Description("Fired immediately after a connection completes (or fails).")]
	public event OnConnectedHandler OnConnected;
	public delegate void OnConnectedHandler(object sender, HTTPConnectedEventArgs e);
	/// <summary>
	/// Public so the listener role can reach it, yet hidden from editor completion by
	/// EditorBrowsableState.Never; every Fire method below carries the same attribute.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireConnected(int statusCode, string description) {
		// Args are built only when at least one handler is attached; with no subscriber the call
		// returns at once and obj's charset is not read.
		if (OnConnected != null) {
			HTTPConnectedEventArgs e = new HTTPConnectedEventArgs();
			// Each args object gets obj's charset at the moment of firing, alongside the raw
			// values passed in.
			e.Charset = obj.GetCharset();
			e._StatusCode = statusCode;
			e._Description = description;
			try
			{
				// The handler is marshalled only when invoker is set and differs from the calling
				// thread's SynchronizationContext; otherwise it runs synchronously on the thread
				// that fired the event. Both operands of the non-short-circuit & are always
				// evaluated.
				if (invoker != null & invoker != SynchronizationContext.Current) {
					InvokeEvent(OnConnected, e);
				}
				else {
					OnConnected(this, e);
				}
			}
			catch(Exception ee) {
				// Any handler exception, including one rethrown by InvokeEvent, is wrapped with
				// code -1 and a message naming the event, reported to OnError subscribers and then
				// to obj; it is not rethrown from this method.
				CertificateTools.NativeException ce = new CertificateTools.NativeException(ee, -1, "An unhandled error occurred in the Connected event handler: " + ee.Message);
				ReportEventError(ce);
				obj.ReportError(ce);
			}
		}
	}

	/// <summary>Fired to indicate changes in the connection state.</summary>
	[Description("Fired to indicate changes in the connection state.")]
	public event OnConnectionStatusHandler OnConnectionStatus;
	public delegate void OnConnectionStatusHandler(object sender, HTTPConnectionStatusEventArgs e);
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireConnectionStatus(string connectionEvent, int statusCode, string description) {
		if (OnConnectionStatus != null) {
			HTTPConnectionStatusEventArgs e = new HTTPConnectionStatusEventArgs();
			e.Charset = obj.GetCharset();
			// The connection event name is copied as a plain string; no parsing or mapping happens
			// here.
			e._ConnectionEvent = connectionEvent;
			e._StatusCode = statusCode;
			e._Description = description;
			try
			{
				if (invoker != null & invoker != SynchronizationContext.Current) {
					InvokeEvent(OnConnectionStatus, e);
				}
				else {
					OnConnectionStatus(this, e);
				}
			}
			catch(Exception ee) {
				CertificateTools.NativeException ce = new CertificateTools.NativeException(ee, -1, "An unhandled error occurred in the ConnectionStatus event handler: " + ee.Message);
				ReportEventError(ce);
				obj.ReportError(ce);
			}
		}
	}

	/// <summary>Fired when a connection is closed.</summary>
	[Description("Fired when a connection is closed.")]
	public event OnDisconnectedHandler OnDisconnected;
	public delegate void OnDisconnectedHandler(object sender, HTTPDisconnectedEventArgs e);
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireDisconnected(int statusCode, string description) {
		if (OnDisconnected != null) {
			HTTPDisconnectedEventArgs e = new HTTPDisconnectedEventArgs();
			e.Charset = obj.GetCharset();
			e._StatusCode = statusCode;
			// Same shape as FireConnected: status code and description are copied as given, with
			// no check that they match any known value.
			e._Description = description;
			try
			{
				if (invoker != null & invoker != SynchronizationContext.Current) {
					InvokeEvent(OnDisconnected, e);
				}
				else {
					OnDisconnected(this, e);
				}
			}
			catch(Exception ee) {
				CertificateTools.NativeException ce = new CertificateTools.NativeException(ee, -1, "An unhandled error occurred in the Disconnected event handler: " + ee.Message);
				ReportEventError(ce);
				obj.ReportError(ce);
			}
		}
	}

	/// <summary>Fired when a document finishes transferring.</summary>
	[Description("Fired when a document finishes transferring.")]
	public event OnEndTransferHandler OnEndTransfer;
	public delegate void OnEndTransferHandler(object sender, HTTPEndTransferEventArgs e);
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireEndTransfer(int direction) {
		if (OnEndTransfer != null) {
			HTTPEndTransferEventArgs e = new HTTPEndTransferEventArgs();
			e.Charset = obj.GetCharset();
			// direction arrives as a bare int and is copied unchecked; FireStartTransfer and
			// FireTransfer take it the same way.
			e._Direction = direction;
			try
			{
				if (invoker != null & invoker != SynchronizationContext.Current) {
					InvokeEvent(OnEndTransfer, e);
				}
				else {
					OnEndTransfer(this, e);
				}
			}
			catch(Exception ee) {
				CertificateTools.NativeException ce = new CertificateTools.NativeException(ee, -1, "An unhandled error occurred in the EndTransfer event handler: " + ee.Message);
				ReportEventError(ce);
				obj.ReportError(ce);
			}
		}
	}

	/// <summary>Fired when information is available about errors during data delivery.</summary>
	[Description("Fired when information is available about errors during data delivery.")]
	public event OnErrorHandler OnError;
	public delegate void OnErrorHandler(object sender, HTTPErrorEventArgs e);
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireError(int errorCode, string description) {
		if (OnError != null) {
			HTTPErrorEventArgs e = new HTTPErrorEventArgs();
			e.Charset = obj.GetCharset();
			e._ErrorCode = errorCode;
			e._Description = description;
			try
			{
				if (invoker != null & invoker != SynchronizationContext.Current) {
					InvokeEvent(OnError, e);
				}
				else {
					OnError(this, e);
				}
			}
			catch(Exception ee) {
				CertificateTools.NativeException ce = new CertificateTools.NativeException(ee, -1, "An unhandled error occurred in the Error event handler: " + ee.Message);
				// Unlike the other Fire methods, a failure inside an OnError handler skips
				// ReportEventError, which would call the same OnError handlers again, and goes
				// straight to obj.ReportError.
				obj.ReportError(ce);
			}
		}
	}

	/// <summary>Fired every time a header line comes in.</summary>
	[Description("Fired every time a header line comes in.")]
	public event OnHeaderHandler OnHeader;
	public delegate void OnHeaderHandler(object sender, HTTPHeaderEventArgs e);
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireHeader(string field, string value) {
		if (OnHeader != null) {
			HTTPHeaderEventArgs e = new HTTPHeaderEventArgs();
			e.Charset = obj.GetCharset();
			// One header name and value pair arrives per call, so a response with ten header lines
			// raises OnHeader ten times.
			e._Field = field;
			e._Value = value;
			try
			{
				if (invoker != null & invoker != SynchronizationContext.Current) {
					InvokeEvent(OnHeader, e);
				}
				else {
					OnHeader(this, e);
				}
			}
			catch(Exception ee) {
				CertificateTools.NativeException ce = new CertificateTools.NativeException(ee, -1, "An unhandled error occurred in the Header event handler: " + ee.Message);
				ReportEventError(ce);
				obj.ReportError(ce);
			}
		}
	}

	/// <summary>Fired once for each log message.</summary>
	[Description("Fired once for each log message.")]
	public event OnLogHandler OnLog;
	public delegate void OnLogHandler(object sender, HTTPLogEventArgs e);
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireLog(int logLevel, string message, string logType) {
		if (OnLog != null) {
			HTTPLogEventArgs e = new HTTPLogEventArgs();
			e.Charset = obj.GetCharset();
			e._LogLevel = logLevel;
			e._Message = message;
			// logType is the third argument here, while the args fields follow the order level,
			// message, type.
			e._LogType = logType;
			try
			{
				if (invoker != null & invoker != SynchronizationContext.Current) {
					InvokeEvent(OnLog, e);
				}
				else {
					OnLog(this, e);
				}
			}
			catch(Exception ee) {
				CertificateTools.NativeException ce = new CertificateTools.NativeException(ee, -1, "An unhandled error occurred in the Log event handler: " + ee.Message);
				ReportEventError(ce);
				obj.ReportError(ce);
			}
		}
	}

	/// <summary>Fired when a redirection is received from the server.</summary>
	[Description("Fired when a redirection is received from the server.")]
	public event OnRedirectHandler OnRedirect;
	public delegate void OnRedirectHandler(object sender, HTTPRedirectEventArgs e);
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireRedirect(string location, bool[] accept) {
		if (OnRedirect != null) {
			HTTPRedirectEventArgs e = new HTTPRedirectEventArgs();
			e.Charset = obj.GetCharset();
			e._Location = location;
			// accept is a one-element array used as an in/out slot: its current value seeds
			// e._Accept, so the handler sees the caller's default decision.
			e._Accept = accept[0];
			try
			{
				if (invoker != null & invoker != SynchronizationContext.Current) {
					InvokeEvent(OnRedirect, e);
				}
				else {
					OnRedirect(this, e);
				}
			}
			catch(Exception ee) {
				CertificateTools.NativeException ce = new CertificateTools.NativeException(ee, -1, "An unhandled error occurred in the Redirect event handler: " + ee.Message);
				ReportEventError(ce);
				obj.ReportError(ce);
			}
			// Written back after the try, so the caller reads the handler's choice even when the
			// handler threw after changing Accept. Example: accept[0] arrives false, the handler
			// sets Accept to true, and the caller then finds true. With no subscriber the outer if
			// skips this line and accept[0] keeps its value.
			accept[0] = e._Accept;
		}
	}

	/// <summary>Fired for every cookie set by the server.</summary>
	[Description("Fired for every cookie set by the server.")]
	public event OnSetCookieHandler OnSetCookie;
	public delegate void OnSetCookieHandler(object sender, HTTPSetCookieEventArgs e);
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireSetCookie(string name, string value, string expires, string domain, string path, bool secure) {
		if (OnSetCookie != null) {
			HTTPSetCookieEventArgs e = new HTTPSetCookieEventArgs();
			e.Charset = obj.GetCharset();
			e._Name = name;
			e._Value = value;
			e._Expires = expires;
			e._Domain = domain;
			e._Path = path;
			// All six cookie attributes are passed as received; expires, domain and path stay
			// strings with no parsing here.
			e._Secure = secure;
			try
			{
				if (invoker != null & invoker != SynchronizationContext.Current) {
					InvokeEvent(OnSetCookie, e);
				}
				else {
					OnSetCookie(this, e);
				}
			}
			catch(Exception ee) {
				CertificateTools.NativeException ce = new CertificateTools.NativeException(ee, -1, "An unhandled error occurred in the SetCookie event handler: " + ee.Message);
				ReportEventError(ce);
				obj.ReportError(ce);
			}
		}
	}

	/// <summary>Fired after the server presents its certificate to the client.</summary>
	[Description("Fired after the server presents its certificate to the client.")]
	public event OnSSLServerAuthenticationHandler OnSSLServerAuthentication;
	public delegate void OnSSLServerAuthenticationHandler(object sender, HTTPSSLServerAuthenticationEventArgs e);
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
		if (OnSSLServerAuthentication != null) {
			HTTPSSLServerAuthenticationEventArgs e = new HTTPSSLServerAuthenticationEventArgs();
			e.Charset = obj.GetCharset();
			// The encoded certificate bytes go into the args without copying, so the handler sees
			// the same array the caller passed.
			e._CertEncodedB = certEncoded;
			e._CertSubject = certSubject;
			e._CertIssuer = certIssuer;
			e._Status = status;
			// Same in/out slot as FireRedirect: the caller's current decision is copied in before
			// the handler runs.
			e._Accept = accept[0];
			try
			{
				if (invoker != null & invoker != SynchronizationContext.Current) {
					InvokeEvent(OnSSLServerAuthentication, e);
				}
				else {
					OnSSLServerAuthentication(this, e);
				}
			}
			catch(Exception ee) {
				CertificateTools.NativeException ce = new CertificateTools.NativeException(ee, -1, "An unhandled error occurred in the SSLServerAuthentication event handler: " + ee.Message);
				ReportEventError(ce);
				obj.ReportError(ce);
			}
			// Written back after the handler, even after a handler exception, so the caller's
			// accept[0] reflects whatever Accept held when the handler stopped.
			accept[0] = e._Accept;
		}
	}

	/// <summary>Fired when secure connection progress messages are available.</summary>
	[Description("Fired when secure connection progress messages are available.")]
	public event OnSSLStatusHandler OnSSLStatus;
	public delegate void OnSSLStatusHandler(object sender, HTTPSSLStatusEventArgs e);
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireSSLStatus(string message) {
		if (OnSSLStatus != null) {
			HTTPSSLStatusEventArgs e = new HTTPSSLStatusEventArgs();
			e.Charset = obj.GetCharset();
			// The message text is copied unchanged; no log level or category is attached to this
			// event.
			e._Message = message;
			try
			{
				if (invoker != null & invoker != SynchronizationContext.Current) {
					InvokeEvent(OnSSLStatus, e);
				}
				else {
					OnSSLStatus(this, e);
				}
			}
			catch(Exception ee) {
				CertificateTools.NativeException ce = new CertificateTools.NativeException(ee, -1, "An unhandled error occurred in the SSLStatus event handler: " + ee.Message);
				ReportEventError(ce);
				obj.ReportError(ce);
			}
		}
	}

	/// <summary>Fired when a document starts transferring (after the headers).</summary>
	[Description("Fired when a document starts transferring (after the headers).")]
	public event OnStartTransferHandler OnStartTransfer;
	public delegate void OnStartTransferHandler(object sender, HTTPStartTransferEventArgs e);
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireStartTransfer(int direction) {
		if (OnStartTransfer != null) {
			HTTPStartTransferEventArgs e = new HTTPStartTransferEventArgs();
			e.Charset = obj.GetCharset();
			e._Direction = direction;
			try
			{
				if (invoker != null & invoker != SynchronizationContext.Current) {
					InvokeEvent(OnStartTransfer, e);
				}
				else {
					OnStartTransfer(this, e);
				}
			}
			catch(Exception ee) {
				CertificateTools.NativeException ce = new CertificateTools.NativeException(ee, -1, "An unhandled error occurred in the StartTransfer event handler: " + ee.Message);
				ReportEventError(ce);
				obj.ReportError(ce);
			}
		}
	}

	/// <summary>Fired when the HTTP status line is received from the server.</summary>
	[Description("Fired when the HTTP status line is received from the server.")]
	public event OnStatusHandler OnStatus;
	public delegate void OnStatusHandler(object sender, HTTPStatusEventArgs e);
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireStatus(string HTTPVersion, int statusCode, string description) {
		if (OnStatus != null) {
			HTTPStatusEventArgs e = new HTTPStatusEventArgs();
			e.Charset = obj.GetCharset();
			// The parameter name HTTPVersion matches the HTTPVersion property, so inside this
			// method the name refers to the parameter, not the component's setting.
			e._HTTPVersion = HTTPVersion;
			e._StatusCode = statusCode;
			e._Description = description;
			try
			{
				if (invoker != null & invoker != SynchronizationContext.Current) {
					InvokeEvent(OnStatus, e);
				}
				else {
					OnStatus(this, e);
				}
			}
			catch(Exception ee) {
				CertificateTools.NativeException ce = new CertificateTools.NativeException(ee, -1, "An unhandled error occurred in the Status event handler: " + ee.Message);
				ReportEventError(ce);
				obj.ReportError(ce);
			}
		}
	}

	/// <summary>Fired while a document transfers (delivers document).</summary>
	[Description("Fired while a document transfers (delivers document).")]
	public event OnTransferHandler OnTransfer;
	public delegate void OnTransferHandler(object sender, HTTPTransferEventArgs e);
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text) {
		if (OnTransfer != null) {
			HTTPTransferEventArgs e = new HTTPTransferEventArgs();
			e.Charset = obj.GetCharset();
			e._Direction = direction;
			e._BytesTransferred = bytesTransferred;
			e._PercentDone = percentDone;
			// The received bytes are stored without copying; bytesTransferred is a running long
			// and percentDone an int, both passed through unchanged.
			e._TextB = text;
			try
			{
				if (invoker != null & invoker != SynchronizationContext.Current) {
					InvokeEvent(OnTransfer, e);
				}
				else {
					OnTransfer(this, e);
				}
			}
			catch(Exception ee) {
				CertificateTools.NativeException ce = new CertificateTools.NativeException(ee, -1, "An unhandled error occurred in the Transfer event handler: " + ee.Message);
				ReportEventError(ce);
				obj.ReportError(ce);
			}
		}
	}

	/// <summary>
	/// Raises OnError directly on the current thread, without invoker marshalling, using ce's code
	/// and description. No charset is set on these args and no try surrounds the call, so an
	/// exception from an OnError handler here leaves the calling Fire method's catch block.
	/// </summary>
	private void ReportEventError(CertificateTools.NativeException ce) {
		if (OnError != null) {
			HTTPErrorEventArgs e = new HTTPErrorEventArgs();
			e._ErrorCode = ce.GetCode();
			e._Description = ce.GetDescription();
			OnError(this, e);
		}
	}

	/// <summary>
	/// Target context for marshalled events, read by every Fire method and by InvokeEvent; while it
	/// is null, handlers run on the firing thread.
	/// </summary>
	private SynchronizationContext invoker;
	[BrowsableAttribute(true)]
	[DefaultValue(null)]
	[Description("If set to a valid Control, all event calls are synchronized through it.")]
	public SynchronizationContext InvokeThrough {
		// Both accessors throw IPWorksException on this target, so the property can be neither
		// read nor assigned.
		get {
			throw new IPWorksException("InvokeThrough is not supported in net6.0", null, "HTTP");
		}
		set {
			throw new IPWorksException("InvokeThrough is not supported in net6.0", null, "HTTP");
		}
	}

	/// <summary>
	/// Runs an event handler on the invoker context and blocks the firing thread until it has
	/// finished. The handler is queued with Post, and the loop below then polls every 10 ms under
	/// syncObj. Because of this wait, values the handler writes into the event args, such as
	/// Accept, can be read back once this method returns. An exception thrown by the handler
	/// is kept and rethrown in this method, so the catch blocks in the Fire methods see it too.
	/// </summary>
	private void InvokeEvent(System.Delegate onEventDelegate, object onEventArgs) {
		lock(syncObj) {
			bool finished = false;
			System.Exception handlerError = null;
			// Post queues the handler on invoker and returns at once; the anonymous delegate
			// writes the captured locals finished and handlerError, which the loop below reads.
			invoker.Post(delegate(object obj) {
				try
				{
					onEventDelegate.DynamicInvoke(new object[]{this, onEventArgs});
				}
				catch (System.Exception ex) { handlerError = ex.InnerException ?? ex; }
				finally
				{
					// Set in finally so the waiting loop ends whether the handler returned or
					// threw.
					finished = true;
				}
			}, null);
			// invoker's context must actually process posted work, because this loop ends only
			// once the posted delegate has run.
			while (!finished) {
				CertificateTools.ThreadWaiter.Wait(syncObj, 10);
			}
			// Rethrown on the firing thread, where the calling Fire method's catch wraps and
			// reports it.
			if (handlerError != null) throw handlerError;
		}
	}

	/// <summary>
	/// License from the plain LicenseManager.Validate path; null on the other two constructor
	/// paths, and disposed in MyDispose.
	/// </summary>
	private System.ComponentModel.License lob;
	/// <summary>
	/// Monitor object created in the constructor, handed to obj and locked by InvokeEvent.
	/// </summary>
	private object syncObj;
	/// <summary>
	/// Key set by the constructor or the RuntimeLicense setter, or filled in by the RuntimeLicense
	/// getter; read by RTKCheck, Config and that getter.
	/// </summary>
	private string rtk;
	/// <summary>
	/// Set to true once a CheckRuntimeKey call has returned without throwing; no code in this class
	/// sets it back to false.
	/// </summary>
	private bool rtk_pass;

	/// <summary>Gets or sets an object that can be used to synchronize access to this component.</summary>
	[BrowsableAttribute(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[Description("Gets or sets an object that can be used to synchronize access to this component.")]
	public object SyncRoot {
		// Both accessors forward to obj, so the sync root lives in obj, not in a field of this
		// class.
		get { return obj.GetSyncRoot(); }
		set { obj.SetSyncRoot(value); }
	}


	/// <summary>This property includes a list of acceptable MIME types for the request.</summary>

	[CategoryAttribute("HTTP")]
	[DescriptionAttribute("This property includes a list of acceptable MIME types for the request.")]
	[DefaultValue("")]
	[BrowsableAttribute(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	public string Accept {
		// Every property below follows this shape: forward to obj and rethrow a NativeException as
		// IPWorksException with "HTTP" as the source. Properties do not run RTKCheck, so they can
		// be set before any licensed action.
		get {
			try {
				return obj.GetAccept();
			}
			catch (CertificateTools.NativeException e) {
				throw new nsoftware.IPWorks.IPWorksException(e, "HTTP");
			}
		}
		set {
			try {
				obj.SetAccept(value);
			}
			catch (CertificateTools.NativeException e) {
				throw new nsoftware.IPWorks.IPWorksException(e, "HTTP");
			}
		}
	}


	/// <summary>This property enables HTTP compression for receiving data.</summary>

	[CategoryAttribute("HTTP")]
	[DescriptionAttribute("This property enables HTTP compression for receiving data.")]
	[DefaultValue(true)]
	[BrowsableAttribute(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	public bool AllowHTTPCompression {
		get {
			try {
				// Compression is switched on by the constructor, matching the DefaultValue of
				// true.
				return obj.GetAllowCompression();
			}
			catch (CertificateTools.NativeException e) {
				throw new nsoftware.IPWorks.IPWorksException(e, "HTTP");
			}
		}
		set {
			try {
				obj.SetAllowCompression(value);
			}
			catch (CertificateTools.NativeException e) {
				throw new nsoftware.IPWorks.IPWorksException(e, "HTTP");
			}
		}
	}


	/// <summary>This property includes a file to append to PostData if the POST or PUT methods are used.</summary>

	[CategoryAttribute("HTTP")]
	[DescriptionAttribute("This property includes a file to append to PostData if the POST or PUT methods are used.")]
	[DefaultValue("")]
	[BrowsableAttribute(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public string AttachedFile {
		get {
			try {
				return obj.GetAttachedFile();
			}
			catch (CertificateTools.NativeException e) {
				throw new nsoftware.IPWorks.IPWorksException(e, "HTTP");
			}
		}
		set {
			try {
				obj.SetAttachedFile(value);
			}
			catch (CertificateTools.NativeException e) {
				throw new nsoftware.IPWorks.IPWorksException(e, "HTTP");
			}
		}
	}


	/// <summary>This property includes the Authorization string to be sent to the server.</summary>

	[CategoryAttribute("HTTP")]
	[DescriptionAttribute("This property includes the Authorization string to be sent to the server.")]
	[DefaultValue("")]
	[BrowsableAttribute(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	public string Authorization {
		get {
			try {
				return obj.GetAuthorization();
			}
			catch (CertificateTools.NativeException e) {
				throw new nsoftware.IPWorks.IPWorksException(e, "HTTP");
			}
		}
		set {
			try {
				obj.SetAuthorization(value);
			}
			catch (CertificateTools.NativeException e) {
				throw new nsoftware.IPWorks.IPWorksException(e, "HTTP");
			}
		}
	}


	/// <summary>This property specifies the authentication scheme to use when server authentication is required.</summary>

	[CategoryAttribute("HTTP")]
	[DescriptionAttribute("This property specifies the authentication scheme to use when server authentication is required.")]
	[DefaultValue(HTTPAuthSchemes.authBasic)]
	[BrowsableAttribute(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	public HTTPAuthSchemes AuthScheme {
		get {
			try {
				// The integer from obj is cast without a range check; a C# enum may hold a value
				// with no named member, so an unexpected number comes back as such rather than
				// throwing.
				return (HTTPAuthSchemes) obj.GetAuthScheme();
			}
			catch (CertificateTools.NativeException e) {
				throw new nsoftware.IPWorks.IPWorksException(e, "HTTP");
			}
		}
		set {
			try {
				// Cast to int as is; an out-of-range HTTPAuthSchemes value reaches obj unchecked,
				// and any rejection arrives as a NativeException.
				obj.SetAuthScheme((int) value);
			}
			catch (CertificateTools.NativeException e) {
				throw new nsoftware.IPWorks.IPWorksException(e, "HTTP");
			}
		}
	}


	/// <summary>Whether the component is connected.</summary>

	[CategoryAttribute("HTTP")]
	[DescriptionAttribute("Whether the component is connected.")]
	[DefaultValue(false)]
	[ReadOnlyAttribute(true)]
	[BrowsableAttribute(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public bool Connected {
		get {
			try {
				// Reflects obj.IsOpen() at the moment of reading; nothing is cached here.
				return obj.IsOpen();
			}
			catch (CertificateTools.NativeException e) {
				throw new nsoftware.IPWorks.IPWorksException(e, "HTTP");
			}
		}
	}


	/// <summary>This property includes the content type for posts and puts.</summary>

	[CategoryAttribute("HTTP")]
	[DescriptionAttribute("This property includes the content type for posts and puts.")]
	[DefaultValue("")]
	[BrowsableAttribute(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public string ContentType {
		get {
			try {
				return obj.GetContentType();
			}
			catch (CertificateTools.NativeException e) {
				throw new nsoftware.IPWorks.IPWorksException(e, "HTTP");
			}
		}
		set {
			try {
				obj.SetContentType(value);
			}
			catch (CertificateTools.NativeException e) {
				throw new nsoftware.IPWorks.IPWorksException(e, "HTTP");
			}
		}
	}


	/// <summary>A collection of cookies.</summary>

	[CategoryAttribute("HTTP")]
	[DescriptionAttribute("A collection of cookies.")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	[BrowsableAttribute(false)]
	public HTTPCookieList Cookies {
		get {
			try {
				// A fresh HTTPCookieList is built around obj.GetCookies() on every read, so two
				// reads give two different wrapper objects.
				return new HTTPCookieList(obj.GetCookies(), false);
			}
			catch (CertificateTools.NativeException e) {
				throw new nsoftware.IPWorks.IPWorksException(e, "HTTP");
			}
		}
	}


	// Firewall
	[EditorBrowsable(EditorBrowsableState.Never)]
	private bool ShouldSerializeFirewall() { return Firewall != null; }

	/// <summary>A set of properties related to firewall access.</summary>

	[CategoryAttribute("HTTP")]
	[DescriptionAttribute("A set of properties related to firewall access.")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	[BrowsableAttribute(true)]
	public nsoftware.IPWorks.Firewall Firewall {
		get {
			try
			{
				CertificateTools.FirewallSettings cfg = obj.GetFirewallSettings();
				// A null configuration from obj becomes a null Firewall; otherwise a new wrapper
				// is built on each read. ShouldSerializeFirewall calls this getter, so the
				// designer writes the property only when obj reports settings.
				return cfg == null ? null : new nsoftware.IPWorks.Firewall(cfg);
			}
			catch (CertificateTools.NativeException ex)
			{
				throw new IPWorksException(ex, "HTTP");
			}
		}
		set {
			try {
				// Unwrap hands obj the underlying CertificateTools settings; null is passed
				// through as null.
				obj.SetFirewallSettings(value == null ? null : value.Unwrap());
			}
			catch (CertificateTools.NativeException ex) {
				throw new IPWorksException(ex, "HTTP");
			}
		}
	}



	/// <summary>Determines what happens when the server issues a redirect.</summary>

	[CategoryAttribute("HTTP")]
	[DescriptionAttribute("Determines what happens when the server issues a redirect.")]
	[DefaultValue(HTTPFollowRedirects.frNever)]
	[BrowsableAttribute(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	public HTTPFollowRedirects FollowRedirects {
		get {
			try {
				// Same unchecked integer cast as AuthScheme; the constructor starts it at 0.
				return (HTTPFollowRedirects) obj.GetFollowRedirects();
			}
			catch (CertificateTools.NativeException e) {
				throw new nsoftware.IPWorks.IPWorksException(e, "HTTP");
			}
		}
		set {
			try {
				obj.SetFollowRedirects((int) value);
			}
			catch (CertificateTools.NativeException e) {
				throw new nsoftware.IPWorks.IPWorksException(e, "HTTP");
			}
		}
	}


	/// <summary>This property includes the email address of the HTTP agent (optional).</summary>

	[CategoryAttribute("HTTP")]
	[DescriptionAttribute("This property includes the email address of the HTTP agent (optional).")]
	[DefaultValue("")]
	[BrowsableAttribute(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public string From {
		get {
			try {
				return obj.GetFrom();
			}
			catch (CertificateTools.NativeException e) {
				throw new nsoftware.IPWorks.IPWorksException(e, "HTTP");
			}
		}
		set {
			try {
				obj.SetFrom(value);
			}
			catch (CertificateTools.NativeException e) {
				throw new nsoftware.IPWorks.IPWorksException(e, "HTTP");
			}
		}
	}


	/// <summary>This property includes the HTTP method used for the request.</summary>

	[CategoryAttribute("HTTP")]
	[DescriptionAttribute("This property includes the HTTP method used for the request.")]
	[DefaultValue("")]
	[BrowsableAttribute(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public string HTTPMethod {
		get {
			try {
				// Reads obj's request method; the constructor does not set it, so the initial
				// value is whatever obj starts with.
				return obj.GetRequestMethod();
			}
			catch (CertificateTools.NativeException e) {
				throw new nsoftware.IPWorks.IPWorksException(e, "HTTP");
			}
		}
		set {
			try {
				obj.SetRequestMethod(value);
			}
			catch (CertificateTools.NativeException e) {
				throw new nsoftware.IPWorks.IPWorksException(e, "HTTP");
			}
		}
	}


	/// <summary>This property includes the HTTP Version used by the component.</summary>

	[CategoryAttribute("HTTP")]
	[DescriptionAttribute("This property includes the HTTP Version used by the component.")]
	[DefaultValue("1.1")]
	[BrowsableAttribute(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public string HTTPVersion {
		get {
			try {
				// The DefaultValue of "1.1" is only the designer default; the constructor does not
				// call SetHttpVersion.
				return obj.GetHttpVersion();
			}
			catch (CertificateTools.NativeException e) {
				throw new nsoftware.IPWorks.IPWorksException(e, "HTTP");
			}
		}
		set {
			try {
				obj.SetHttpVersion(value);
			}
			catch (CertificateTools.NativeException e) {
				throw new nsoftware.IPWorks.IPWorksException(e, "HTTP");
			}
		}
	}


	/// <summary>The current status of the component.</summary>

	[CategoryAttribute("HTTP")]
	[DescriptionAttribute("The current status of the component.")]
	[DefaultValue(true)]
	[ReadOnlyAttribute(true)]
	[BrowsableAttribute(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public bool Idle {
		get {
			try {
				// Read live from obj.IsIdle() on each access, with no caching.
				return obj.IsIdle();
			}
			catch (CertificateTools.NativeException e) {
				throw new nsoftware.IPWorks.IPWorksException(e, "HTTP");
			}
		}
	}


	/// <summary>This property includes a date determining the maximum age of the desired document.</summary>

	[CategoryAttribute("HTTP")]
	[DescriptionAttribute("This property includes a date determining the maximum age of the desired document.")]
	[DefaultValue("")]
	[BrowsableAttribute(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public string IfModifiedSince {
		get {
			try {
				return obj.GetIfModifiedSince();
			}
			catch (CertificateTools.NativeException e) {
				throw new nsoftware.IPWorks.IPWorksException(e, "HTTP");
			}
		}
		set {
			try {
				obj.SetIfModifiedSince(value);
			}
			catch (CertificateTools.NativeException e) {
				throw new nsoftware.IPWorks.IPWorksException(e, "HTTP");
			}
		}
	}


	/// <summary>This property includes the path to a local file for downloading. If the file exists, it is overwritten.</summary>

	[CategoryAttribute("HTTP")]
	[DescriptionAttribute("This property includes the path to a local file for downloading. If the file exists, it is overwritten.")]
	[DefaultValue("")]
	[BrowsableAttribute(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	public string LocalFile {
		get {
			try {
				return obj.GetLocalFile();
			}
			catch (CertificateTools.NativeException e) {
				throw new nsoftware.IPWorks.IPWorksException(e, "HTTP");
			}
		}
		set {
			try {
				// The constructor starts this at an empty string.
				obj.SetLocalFile(value);
			}
			catch (CertificateTools.NativeException e) {
				throw new nsoftware.IPWorks.IPWorksException(e, "HTTP");
			}
		}
	}


	/// <summary>The name of the local host or user-assigned IP interface through which connections are initiated or accepted.</summary>

	[CategoryAttribute("HTTP")]
	[DescriptionAttribute("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")]
	[DefaultValue("")]
	[BrowsableAttribute(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public string LocalHost {
		get {
			try {
				return obj.GetLocalHost();
			}
			catch (CertificateTools.NativeException e) {
				throw new nsoftware.IPWorks.IPWorksException(e, "HTTP");
			}
		}
		set {
			try {
				obj.SetLocalHost(value);
			}
			catch (CertificateTools.NativeException e) {
				throw new nsoftware.IPWorks.IPWorksException(e, "HTTP");
			}
		}
	}


	/// <summary>Other headers as determined by the user (optional).</summary>

	[CategoryAttribute("HTTP")]
	[DescriptionAttribute("Other headers as determined by the user (optional).")]
	[DefaultValue("")]
	[BrowsableAttribute(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public string OtherHeaders {
		get {
			try {
				return obj.GetOtherHeaders();
			}
			catch (CertificateTools.NativeException e) {
				throw new nsoftware.IPWorks.IPWorksException(e, "HTTP");
			}
		}
		set {
			try {
				obj.SetOtherHeaders(value);
			}
			catch (CertificateTools.NativeException e) {
				throw new nsoftware.IPWorks.IPWorksException(e, "HTTP");
			}
		}
	}


	/// <summary>This property includes a collection of headers returned from the last request.</summary>

	[CategoryAttribute("HTTP")]
	[DescriptionAttribute("This property includes a collection of headers returned from the last request.")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	[BrowsableAttribute(false)]
	public HeaderList ParsedHeaders {
		get {
			try {
				// A fresh HeaderList over obj.GetRequestHeaders() on each read, created with true
				// as its second argument where Cookies passes false.
				return new HeaderList(obj.GetRequestHeaders(), true);
			}
			catch (CertificateTools.NativeException e) {
				throw new nsoftware.IPWorks.IPWorksException(e, "HTTP");
			}
		}
	}


	/// <summary>This property includes a password if authentication is to be used.</summary>

	[CategoryAttribute("HTTP")]
	[DescriptionAttribute("This property includes a password if authentication is to be used.")]
	[DefaultValue("")]
	[BrowsableAttribute(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	public string Password {
		get {
			try {
				return obj.GetPassword();
			}
			catch (CertificateTools.NativeException e) {
				throw new nsoftware.IPWorks.IPWorksException(e, "HTTP");
			}
		}
		set {
			try {
				obj.SetPassword(value);
			}
			catch (CertificateTools.NativeException e) {
				throw new nsoftware.IPWorks.IPWorksException(e, "HTTP");
			}
		}
	}


	/// <summary>This property includes the data to post with the URL if the POST method is used.</summary>

	[CategoryAttribute("HTTP")]
	[DescriptionAttribute("This property includes the data to post with the URL if the POST method is used.")]
	[BrowsableAttribute(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public byte[] PostDataB {
		get {
			try {
				// Returns whatever array obj gives, without a copy, unlike the setter below.
				return obj.GetPostData();
			}
			catch (CertificateTools.NativeException e) {
				throw new nsoftware.IPWorks.IPWorksException(e, "HTTP");
			}
		}
		set {
			try {
				// Cloned so that later edits to the caller's array do not change what was stored:
				// after setting a 3-byte array and then overwriting its first byte, the stored
				// data still holds the original byte. Null is passed through as null.
				obj.SetPostData(value == null ? null : (byte[])value.Clone());
			}
			catch (CertificateTools.NativeException e) {
				throw new nsoftware.IPWorks.IPWorksException(e, "HTTP");
			}
		}
	}
	/// <summary>This property includes the data to post with the URL if the POST method is used.</summary>

	[CategoryAttribute("HTTP")]
	[DescriptionAttribute("This property includes the data to post with the URL if the POST method is used.")]
	[DefaultValue("")]
	[BrowsableAttribute(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public string PostData {
		get {
			try {
				// PostData and PostDataB read and write the same obj store; this one converts with
				// EncodingHelper using obj's current charset, in both directions.
				return EncodingHelper.ToText(obj.GetPostData(), obj.GetCharset());
			}
			catch (CertificateTools.NativeException e) {
				throw new nsoftware.IPWorks.IPWorksException(e, "HTTP");
			}
		}
		set {
			try {
				obj.SetPostData(EncodingHelper.ToBytes(value, obj.GetCharset()));
			}
			catch (CertificateTools.NativeException e) {
				throw new nsoftware.IPWorks.IPWorksException(e, "HTTP");
			}
		}
	}

	public void SetPostData(byte[] value, int offset, int length) {
		try {
			// Passes the window given by offset and length to StringUtil.Slice and stores its
			// result, so a caller can post part of a larger buffer.
			obj.SetPostData((StringUtil.Slice(value, offset, length)));
		}
		catch (CertificateTools.NativeException e) {
			throw new nsoftware.IPWorks.IPWorksException(e, "HTTP");
		}
	}


	/// <summary>This property includes a browser- or server-specific header line (optional).</summary>

	[CategoryAttribute("HTTP")]
	[DescriptionAttribute("This property includes a browser- or server-specific header line (optional).")]
	[DefaultValue("")]
	[BrowsableAttribute(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public string Pragma {
		get {
			try {
				return obj.GetPragma();
			}
			catch (CertificateTools.NativeException e) {
				throw new nsoftware.IPWorks.IPWorksException(e, "HTTP");
			}
		}
		set {
			try {
				obj.SetPragma(value);
			}
			catch (CertificateTools.NativeException e) {
				throw new nsoftware.IPWorks.IPWorksException(e, "HTTP");
			}
		}
	}


	// Proxy
	[EditorBrowsable(EditorBrowsableState.Never)]
	private bool ShouldSerializeProxy() { return Proxy != null; }

	/// <summary>A set of properties related to proxy access.</summary>

	[CategoryAttribute("HTTP")]
	[DescriptionAttribute("A set of properties related to proxy access.")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	[BrowsableAttribute(true)]
	public nsoftware.IPWorks.Proxy Proxy {
		get {
			try
			{
				CertificateTools.ProxyConfiguration cfg = obj.GetProxySettings();
				// Same pattern as Firewall: null from obj becomes null, otherwise a new Proxy
				// wrapper per read, and ShouldSerializeProxy relies on this getter.
				return cfg == null ? null : new nsoftware.IPWorks.Proxy(cfg);
			}
			catch (CertificateTools.NativeException ex)
			{
				throw new IPWorksException(ex, "HTTP");
			}
		}
		set {
			try {
				obj.SetProxySettings(value == null ? null : value.Unwrap());
			}
			catch (CertificateTools.NativeException ex) {
				throw new IPWorksException(ex, "HTTP");
			}
		}
	}



	/// <summary>This property includes the byte-range to be sent to the server.</summary>

	[CategoryAttribute("HTTP")]
	[DescriptionAttribute("This property includes the byte-range to be sent to the server.")]
	[DefaultValue("")]
	[BrowsableAttribute(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	public string Range {
		get {
			try {
				return obj.GetRange();
			}
			catch (CertificateTools.NativeException e) {
				throw new nsoftware.IPWorks.IPWorksException(e, "HTTP");
			}
		}
		set {
			try {
				// The range string goes to obj unchecked; the constructor starts it at an empty
				// string.
				obj.SetRange(value);
			}
			catch (CertificateTools.NativeException e) {
				throw new nsoftware.IPWorks.IPWorksException(e, "HTTP");
			}
		}
	}


	/// <summary>This property includes the referer URL/document (optional).</summary>

	[CategoryAttribute("HTTP")]
	[DescriptionAttribute("This property includes the referer URL/document (optional).")]
	[DefaultValue("")]
	[BrowsableAttribute(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public string Referer {
		get {
			try {
				return obj.GetReferer();
			}
			catch (CertificateTools.NativeException e) {
				throw new nsoftware.IPWorks.IPWorksException(e, "HTTP");
			}
		}
		set {
			try {
				obj.SetReferer(value);
			}
			catch (CertificateTools.NativeException e) {
				throw new nsoftware.IPWorks.IPWorksException(e, "HTTP");
			}
		}
	}


	/// <summary>Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.</summary>

	[CategoryAttribute("HTTP")]
	[DescriptionAttribute("Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	[BrowsableAttribute(true)]
	[Editor("nsoftware.IPWorks.CertificateUITypeEditor, nsoftware.IPWorks.Design, Version=26.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf",
	  "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
	public nsoftware.IPWorks.Certificate SSLAcceptServerCert {
		get {
			try
			{
				CertificateTools.Certificate2 cfg = obj.GetAcceptServerCert();
				// A new Certificate wrapper per read, or null when obj holds none.
				return cfg == null ? null : new nsoftware.IPWorks.Certificate(cfg);
			}
			catch (CertificateTools.NativeException ex)
			{
				throw new IPWorksException(ex, "HTTP");
			}
		}
		set {
			try {
				obj.SetAcceptServerCert(value == null ? null : value.Unwrap());
			}
			catch (CertificateTools.NativeException ex) {
				throw new IPWorksException(ex, "HTTP");
			}
		}
	}

	/// <summary>
	/// Designer hook: SSLAcceptServerCert is written out only when obj holds a certificate.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	private bool ShouldSerializeSSLAcceptServerCert() { return SSLAcceptServerCert != null; }


	/// <summary>The certificate to be used during Secure Sockets Layer (SSL) negotiation.</summary>

	[CategoryAttribute("HTTP")]
	[DescriptionAttribute("The certificate to be used during Secure Sockets Layer (SSL) negotiation.")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	[BrowsableAttribute(true)]
	[Editor("nsoftware.IPWorks.CertificateUITypeEditor, nsoftware.IPWorks.Design, Version=26.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf",
	  "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
	public nsoftware.IPWorks.Certificate SSLCert {
		get {
			try
			{
				CertificateTools.Certificate2 cfg = obj.GetSslCert();
				return cfg == null ? null : new nsoftware.IPWorks.Certificate(cfg);
			}
			catch (CertificateTools.NativeException ex)
			{
				throw new IPWorksException(ex, "HTTP");
			}
		}
		set {
			try {
				// Unwrap gives obj the underlying Certificate2; null is passed through as null.
				obj.SetSslCert(value == null ? null : value.Unwrap());
			}
			catch (CertificateTools.NativeException ex) {
				throw new IPWorksException(ex, "HTTP");
			}
		}
	}

	/// <summary>
	/// Designer hook: SSLCert is written out only when obj holds a certificate.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	private bool ShouldSerializeSSLCert() { return SSLCert != null; }


	/// <summary>The Secure Sockets Layer/Transport Layer Security (SSL/TLS) implementation to use.</summary>

	[CategoryAttribute("HTTP")]
	[DescriptionAttribute("The Secure Sockets Layer/Transport Layer Security (SSL/TLS) implementation to use.")]
	[DefaultValue(HTTPSSLProviders.sslpAutomatic)]
	[BrowsableAttribute(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	public HTTPSSLProviders SSLProvider {
		get {
			try {
				// Same unchecked integer cast as AuthScheme; the constructor starts it at 0.
				return (HTTPSSLProviders) obj.GetSslProvider();
			}
			catch (CertificateTools.NativeException e) {
				throw new nsoftware.IPWorks.IPWorksException(e, "HTTP");
			}
		}
		set {
			try {
				obj.SetSslProvider((int) value);
			}
			catch (CertificateTools.NativeException e) {
				throw new nsoftware.IPWorks.IPWorksException(e, "HTTP");
			}
		}
	}


	/// <summary>The server certificate for the last established connection.</summary>

	[CategoryAttribute("HTTP")]
	[DescriptionAttribute("The server certificate for the last established connection.")]
	[ReadOnlyAttribute(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	[BrowsableAttribute(true)]
	public nsoftware.IPWorks.Certificate SSLServerCert {
		get {
			try
			{
				// There is no setter; each read wraps whatever certificate obj reports for the
				// last connection.
				CertificateTools.Certificate2 cfg = obj.GetServerCert();
				return cfg == null ? null : new nsoftware.IPWorks.Certificate(cfg);
			}
			catch (CertificateTools.NativeException ex)
			{
				throw new IPWorksException(ex, "HTTP");
			}
		}
	}

	/// <summary>
	/// Always false, so a server certificate from a past connection is never written into designer
	/// code.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	private bool ShouldSerializeSSLServerCert() { return false; }


	/// <summary>This property is the first line of the last server response.</summary>

	[CategoryAttribute("HTTP")]
	[DescriptionAttribute("This property is the first line of the last server response.")]
	[DefaultValue("")]
	[ReadOnlyAttribute(true)]
	[BrowsableAttribute(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public string StatusLine {
		get {
			try {
				return obj.GetStatusLine();
			}
			catch (CertificateTools.NativeException e) {
				throw new nsoftware.IPWorks.IPWorksException(e, "HTTP");
			}
		}
	}


	/// <summary>The timeout for the component.</summary>

	[CategoryAttribute("HTTP")]
	[DescriptionAttribute("The timeout for the component.")]
	[DefaultValue(60)]
	[BrowsableAttribute(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	public int Timeout {
		get {
			try {
				// The constructor sets 60; no range check happens here, so obj decides which
				// values it accepts.
				return obj.GetTimeout();
			}
			catch (CertificateTools.NativeException e) {
				throw new nsoftware.IPWorks.IPWorksException(e, "HTTP");
			}
		}
		set {
			try {
				obj.SetTimeout(value);
			}
			catch (CertificateTools.NativeException e) {
				throw new nsoftware.IPWorks.IPWorksException(e, "HTTP");
			}
		}
	}


	/// <summary>This property includes the contents of the last response from the server.</summary>

	[CategoryAttribute("HTTP")]
	[DescriptionAttribute("This property includes the contents of the last response from the server.")]
	[ReadOnlyAttribute(true)]
	[BrowsableAttribute(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public byte[] TransferredDataB {
		get {
			try {
				// Returns obj's response body array without cloning, unlike the PostDataB setter.
				return obj.GetResponseBody();
			}
			catch (CertificateTools.NativeException e) {
				throw new nsoftware.IPWorks.IPWorksException(e, "HTTP");
			}
		}
	}
	/// <summary>This property includes the contents of the last response from the server.</summary>

	[CategoryAttribute("HTTP")]
	[DescriptionAttribute("This property includes the contents of the last response from the server.")]
	[DefaultValue("")]
	[BrowsableAttribute(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public string TransferredData {
		get {
			try {
				// Same bytes as TransferredDataB, decoded with obj's current charset on every
				// read.
				return EncodingHelper.ToText(obj.GetResponseBody(), obj.GetCharset());
			}
			catch (CertificateTools.NativeException e) {
				throw new nsoftware.IPWorks.IPWorksException(e, "HTTP");
			}
		}
	}


	/// <summary>This property specifies the maximum amount of data to be transferred.</summary>

	[CategoryAttribute("HTTP")]
	[DescriptionAttribute("This property specifies the maximum amount of data to be transferred.")]
	[DefaultValue(0L)]
	[BrowsableAttribute(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	public long TransferredDataLimit {
		get {
			try {
				return obj.GetTransferredDataLimit();
			}
			catch (CertificateTools.NativeException e) {
				throw new nsoftware.IPWorks.IPWorksException(e, "HTTP");
			}
		}
		set {
			try {
				// Passed to obj without checks; the constructor starts it at 0L.
				obj.SetTransferredDataLimit(value);
			}
			catch (CertificateTools.NativeException e) {
				throw new nsoftware.IPWorks.IPWorksException(e, "HTTP");
			}
		}
	}


	/// <summary>The full set of headers as received from the server.</summary>

	[CategoryAttribute("HTTP")]
	[DescriptionAttribute("The full set of headers as received from the server.")]
	[DefaultValue("")]
	[ReadOnlyAttribute(true)]
	[BrowsableAttribute(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public string TransferredHeaders {
		get {
			try {
				return obj.GetTransferredHeaders();
			}
			catch (CertificateTools.NativeException e) {
				throw new nsoftware.IPWorks.IPWorksException(e, "HTTP");
			}
		}
	}


	/// <summary>This property specifies the URL to retrieve.</summary>

	[CategoryAttribute("HTTP")]
	[DescriptionAttribute("This property specifies the URL to retrieve.")]
	[DefaultValue("")]
	[BrowsableAttribute(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	public string URL {
		get {
			try {
				// URL and the URLScheme, URLServer, URLPort and URLPath properties each forward to
				// their own obj accessor; any link between them is kept by obj.
				return obj.GetUrl();
			}
			catch (CertificateTools.NativeException e) {
				throw new nsoftware.IPWorks.IPWorksException(e, "HTTP");
			}
		}
		set {
			try {
				obj.SetUrl(value);
			}
			catch (CertificateTools.NativeException e) {
				throw new nsoftware.IPWorks.IPWorksException(e, "HTTP");
			}
		}
	}


	/// <summary>This property specifies the path for the URL.</summary>

	[CategoryAttribute("HTTP")]
	[DescriptionAttribute("This property specifies the path for the URL.")]
	[DefaultValue("")]
	[BrowsableAttribute(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public string URLPath {
		get {
			try {
				return obj.GetRequestPath();
			}
			catch (CertificateTools.NativeException e) {
				throw new nsoftware.IPWorks.IPWorksException(e, "HTTP");
			}
		}
		set {
			try {
				obj.SetRequestPath(value);
			}
			catch (CertificateTools.NativeException e) {
				throw new nsoftware.IPWorks.IPWorksException(e, "HTTP");
			}
		}
	}


	/// <summary>This property specifies the port for the URL.</summary>

	[CategoryAttribute("HTTP")]
	[DescriptionAttribute("This property specifies the port for the URL.")]
	[DefaultValue(443)]
	[BrowsableAttribute(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public int URLPort {
		get {
			try {
				// The DefaultValue of 443 is only the designer default; the constructor does not
				// call SetPort.
				return obj.GetPort();
			}
			catch (CertificateTools.NativeException e) {
				throw new nsoftware.IPWorks.IPWorksException(e, "HTTP");
			}
		}
		set {
			try {
				obj.SetPort(value);
			}
			catch (CertificateTools.NativeException e) {
				throw new nsoftware.IPWorks.IPWorksException(e, "HTTP");
			}
		}
	}


	/// <summary>This property includes the scheme for the URL.</summary>

	[CategoryAttribute("HTTP")]
	[DescriptionAttribute("This property includes the scheme for the URL.")]
	[DefaultValue("https")]
	[BrowsableAttribute(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public string URLScheme {
		get {
			try {
				// The DefaultValue of "https" is only the designer default; the constructor does
				// not call SetScheme.
				return obj.GetScheme();
			}
			catch (CertificateTools.NativeException e) {
				throw new nsoftware.IPWorks.IPWorksException(e, "HTTP");
			}
		}
		set {
			try {
				obj.SetScheme(value);
			}
			catch (CertificateTools.NativeException e) {
				throw new nsoftware.IPWorks.IPWorksException(e, "HTTP");
			}
		}
	}


	/// <summary>This property specifies the server for the URL.</summary>

	[CategoryAttribute("HTTP")]
	[DescriptionAttribute("This property specifies the server for the URL.")]
	[DefaultValue("")]
	[BrowsableAttribute(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public string URLServer {
		get {
			try {
				return obj.GetHost();
			}
			catch (CertificateTools.NativeException e) {
				throw new nsoftware.IPWorks.IPWorksException(e, "HTTP");
			}
		}
		set {
			try {
				obj.SetHost(value);
			}
			catch (CertificateTools.NativeException e) {
				throw new nsoftware.IPWorks.IPWorksException(e, "HTTP");
			}
		}
	}


	/// <summary>This property includes a user name if authentication is to be used.</summary>

	[CategoryAttribute("HTTP")]
	[DescriptionAttribute("This property includes a user name if authentication is to be used.")]
	[DefaultValue("")]
	[BrowsableAttribute(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	public string User {
		get {
			try {
				return obj.GetUsername();
			}
			catch (CertificateTools.NativeException e) {
				throw new nsoftware.IPWorks.IPWorksException(e, "HTTP");
			}
		}
		set {
			try {
				obj.SetUsername(value);
			}
			catch (CertificateTools.NativeException e) {
				throw new nsoftware.IPWorks.IPWorksException(e, "HTTP");
			}
		}
	}


	/// <summary>Adds a new cookie to be sent along with each request.</summary>
	public void AddCookie(string cookieName, string cookieValue) {
		// Action methods all start with RTKCheck, which does work only until one check has passed;
		// a failing check throws before obj is reached.
		RTKCheck();
		try {
			obj.AddCookie(cookieName, cookieValue);
		}
		catch (CertificateTools.NativeException e) {
			throw new nsoftware.IPWorks.IPWorksException(e, "HTTP");
		}
	}


	/// <summary>Calculates the Authorization string to be sent to the server.</summary>
	public void CalcAuthorization() {
		RTKCheck();
		try {
			// Returns nothing; it delegates to obj.ResetAuthorization.
			obj.ResetAuthorization();
		}
		catch (CertificateTools.NativeException e) {
			throw new nsoftware.IPWorks.IPWorksException(e, "HTTP");
		}
	}


	/// <summary>Sets or retrieves a configuration setting.</summary>
	public string Config(string configurationString) {
		// NodeID, BuildInfo, MajorVersion and LicenseInfo are answered locally by exact,
		// case-sensitive match, without RTKCheck and without reaching obj; "nodeid" in lower case
		// goes on to obj.Config.
		if (configurationString == "NodeID")
			return NodeIdProvider.GetNodeId();
		if (configurationString == "BuildInfo")
			return "26.0.9785";
		if (configurationString == "MajorVersion")
			return "26";
		if (configurationString == "LicenseInfo")
			return LicenseHelper.GetLicenseInfo(18, typeof(HTTP), rtk, "");
		// Ordinal prefix match; everything after the '=' is handed over, so
		// "SetEditionAndPlat=ABC" passes "ABC", and this branch returns "" without RTKCheck or
		// obj.
		if (configurationString != null && configurationString.StartsWith("SetEditionAndPlat=", StringComparison.Ordinal))
		{
			CertificateTools.LicenseHelper.SetEditionAndPlatform(configurationString.Substring("SetEditionAndPlat=".Length));
			return "";
		}
		// The FIPS test trims and ignores case, and needs an '=' after the first character of the
		// untrimmed string; for example " usefipscompliantapi=true" enables FIPS here and still
		// goes on to obj.Config below.
		if (configurationString != null && configurationString.Trim().StartsWith("UseFIPSCompliantAPI", StringComparison.OrdinalIgnoreCase) && configurationString.IndexOf('=') > 0)
			LicenseHelper.EnableFips(this.rtk);
		// Every string not answered above, including null, is checked here and then forwarded to
		// obj.Config, whose result is returned.
		RTKCheck();
		try {
			return obj.Config(configurationString);
		}
		catch (CertificateTools.NativeException e) {
			throw new nsoftware.IPWorks.IPWorksException(e, "HTTP");
		}
	}


	/// <summary>Connects to the server.</summary>
	public void Connect() {
		RTKCheck();
		try {
			// Opens obj's connection; Connected reads the resulting state from obj afterwards.
			obj.Connect();
		}
		catch (CertificateTools.NativeException e) {
			throw new nsoftware.IPWorks.IPWorksException(e, "HTTP");
		}
	}


	/// <summary>Deletes a file from the server.</summary>
	public void Delete(string URL) {
		RTKCheck();
		try {
			// The parameter URL shadows the URL property inside this method, so obj receives the
			// argument, not the property's value.
			obj.Delete(URL);
		}
		catch (CertificateTools.NativeException e) {
			throw new nsoftware.IPWorks.IPWorksException(e, "HTTP");
		}
	}


	/// <summary>Disconnects from the server.</summary>
	public void Disconnect() {
		RTKCheck();
		try {
			// Closing goes through obj; FireDisconnected is the event side of this action.
			obj.Disconnect();
		}
		catch (CertificateTools.NativeException e) {
			throw new nsoftware.IPWorks.IPWorksException(e, "HTTP");
		}
	}


	/// <summary>This method processes events from the queue.</summary>
	public void DoEvents() {
		RTKCheck();
		try {
			// Delegates to obj.DoEvents after RTKCheck, like the other actions.
			obj.DoEvents();
		}
		catch (CertificateTools.NativeException e) {
			throw new nsoftware.IPWorks.IPWorksException(e, "HTTP");
		}
	}


	/// <summary>Downloads the document at the URL.</summary>
	public void Get(string URL) {
		RTKCheck();
		try {
			// As in Delete, the URL argument shadows the property and is what obj receives.
			obj.Get(URL);
		}
		catch (CertificateTools.NativeException e) {
			throw new nsoftware.IPWorks.IPWorksException(e, "HTTP");
		}
	}


	/// <summary>Issues a HEAD HTTP request.</summary>
	public void Head(string URL) {
		RTKCheck();
		try {
			obj.Head(URL);
		}
		catch (CertificateTools.NativeException e) {
			throw new nsoftware.IPWorks.IPWorksException(e, "HTTP");
		}
	}


	/// <summary>Interrupts the current action.</summary>
	public void Interrupt() {
		RTKCheck();
		try {
			// Maps to obj.CancelRequest.
			obj.CancelRequest();
		}
		catch (CertificateTools.NativeException e) {
			throw new nsoftware.IPWorks.IPWorksException(e, "HTTP");
		}
	}


	/// <summary>Issues a PATCH request to update partial resource representation.</summary>
	public void Patch(string URL) {
		RTKCheck();
		try {
			obj.Patch(URL);
		}
		catch (CertificateTools.NativeException e) {
			throw new nsoftware.IPWorks.IPWorksException(e, "HTTP");
		}
	}


	/// <summary>Issues a POST to the server.</summary>
	public void Post(string URL) {
		RTKCheck();
		try {
			// Post, Put, Patch and Query send whatever post data, attached file or upload stream
			// obj holds; none of them reads those properties here.
			obj.Post(URL);
		}
		catch (CertificateTools.NativeException e) {
			throw new nsoftware.IPWorks.IPWorksException(e, "HTTP");
		}
	}


	/// <summary>Issues a PUT to the server.</summary>
	public void Put(string URL) {
		RTKCheck();
		try {
			obj.Put(URL);
		}
		catch (CertificateTools.NativeException e) {
			throw new nsoftware.IPWorks.IPWorksException(e, "HTTP");
		}
	}


	/// <summary>Issues a QUERY to perform a safe and idempotent query operation.</summary>
	public void Query(string URL) {
		RTKCheck();
		try {
			obj.Query(URL);
		}
		catch (CertificateTools.NativeException e) {
			throw new nsoftware.IPWorks.IPWorksException(e, "HTTP");
		}
	}


	/// <summary>Resets the component.</summary>
	public void Reset() {
		RTKCheck();
		try {
			// Delegates to obj.Reset; the defaults loaded in the constructor are not reapplied by
			// this class.
			obj.Reset();
		}
		catch (CertificateTools.NativeException e) {
			throw new nsoftware.IPWorks.IPWorksException(e, "HTTP");
		}
	}


	/// <summary>Resets all of the headers the user has added(if any).</summary>
	public void ResetHeaders() {
		RTKCheck();
		try {
			// Maps to obj.Abort2.
			obj.Abort2();
		}
		catch (CertificateTools.NativeException e) {
			throw new nsoftware.IPWorks.IPWorksException(e, "HTTP");
		}
	}


	public void SetDownloadStream(System.IO.Stream downloadStream) {
		RTKCheck();
		try {
			// Wraps the stream with ByteStream.FromStream before handing it to obj; RTKCheck runs
			// first, like the other actions, even though this call only configures obj.
			obj.SetDownloadStream((ByteStream.FromStream(downloadStream)));
		}
		catch (CertificateTools.NativeException e) {
			throw new nsoftware.IPWorks.IPWorksException(e, "HTTP");
		}
	}

	public void SetUploadStream(System.IO.Stream uploadStream) {
		RTKCheck();
		try {
			// Same wrapping as SetDownloadStream, applied to the stream used for uploads.
			obj.SetUploadStream((ByteStream.FromStream(uploadStream)));
		}
		catch (CertificateTools.NativeException e) {
			throw new nsoftware.IPWorks.IPWorksException(e, "HTTP");
		}
	}


}
}
