/*
 * Wraps a WebSocket connection engine (WebSocketConnection) in a designer-aware component, adding
 * license checks, events and error conversion around it. The constructor creates the engine,
 * passing it this component and a lock object that InvokeEvent also uses, sets starting values,
 * and then validates a license or a supplied runtime key. Properties and methods forward to the
 * engine; public methods first run RTKCheck, and engine errors (EngineException2) are rethrown as
 * the component's own exception type. The public Fire methods build event arguments and call
 * subscribers, either directly or, when InvokeThrough is set, by blocking on a posted callback.
 * Handler exceptions are wrapped, reported through OnError and stored on the engine. Dispose
 * releases the held license and the engine.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Threading;
using nsoftware.GardeLia;
using FtpClient;
using System.IO;

namespace nsoftware.GardeLia {
/// <summary>
/// LicenseProvider makes LicenseManager.Validate in the constructor consult WsclientExtraValues,
/// and DefaultEvent makes OnSSLStatus the event the designer opens by default.
/// </summary>
[LicenseProvider(typeof(WsclientExtraValues))]
[DefaultEvent("OnSSLStatus")]
public class Wsclient : System.ComponentModel.Component, IWsclientSettings, IComponentControl
{
	/// <summary>
	/// Passed to both LockContext and UnlockContext, which must receive the same object; because it
	/// is static, every instance shares it.
	/// </summary>
	private static readonly Object licenseManagerLock = new Object();
		private static Object httpCtx = null;
	/// <summary>
	/// Returns httpCtx if set, otherwise GetHttpContextBase; any exception becomes null, so the
	/// constructor's branch test cannot throw from here.
	/// </summary>
	private static Object GetHttpContext()
	{
		try {
			return httpCtx ?? GetHttpContextBase();
		} catch {
			return null;
		}
	}
	private static Object GetHttpContextBase()
	{
		return null;
	}
	/// <summary>
	/// This constructor and the next two forward to the two-argument constructor with null for a
	/// missing container or key, so defaults and licensing always run through one path.
	/// </summary>
	public Wsclient() : this((IContainer)null, (string) null)
	{
	}

	public Wsclient(string rtk) : this((IContainer)null, rtk)
	{
	}

	public Wsclient(IContainer container) : this(container, (string) null)
	{
	}

	/// <summary>
	/// The engine that every property, method and event argument reads from; created once in the
	/// constructor and disposed in MyDispose.
	/// </summary>
	private WebSocketConnection obj;
	/// <summary>
	/// Lock object handed to the engine at construction and also held by InvokeEvent while it waits
	/// for a marshalled handler.
	/// </summary>
	private Object syncObj;
	private string rtk;
	/// <summary>
	/// Becomes true after the first runtime key check returns, so RTKCheck does its work at most
	/// once per instance after a success.
	/// </summary>
	private bool rtk_pass = false;
	/// <summary>
	/// License returned by LicenseManager.Validate, kept only so MyDispose can dispose it.
	/// </summary>
	private System.ComponentModel.License lob;
	/// <summary>
	/// Backing field for InvokeThrough; while null, every event handler runs on the thread that
	/// calls the Fire method.
	/// </summary>
	private System.Threading.SynchronizationContext invoker;
	public Wsclient(IContainer container, string rtk)
	{
		//check if we're in visual studio / have a container
		if (container != null)
			container.Add(this);

		try
		{
			syncObj = new Object();
			// The setters after this give starting values that agree with the DefaultValue
			// attributes below where they can be compared: timeout 60, local port 0, and empty
			// authorization, password, URL and user.
			obj = new WebSocketConnection(this, syncObj);
			obj.SetProductName("GardeLia");
			obj.SetBuildNumber("8648");
			obj.SetAuthorization("");
			obj.SetAuthScheme (0);
			obj.SetCompression(0);
			obj.SetFrameType (0);
			obj.SetFollowRedirects (0);
			obj.SetLocalPort(0);
			obj.SetPassword("");
			obj.SetSSLProvider (0);
			obj.SetTimeout(60);
			obj.SetURL("");
			obj.SetUser("");
		}
		catch (EngineException2)
		{
		}
		// With no key, licensing goes through LicenseManager; with a key, the key is stored and
		// checked at once.
		if (rtk == null) {
			// The temporary-context branch runs only when GetHttpContext returns non-null and the
			// current license context is in runtime mode; every other case validates against the
			// current context in the else branch.
			if (GetHttpContext() != null && System.ComponentModel.LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
			 lock (typeof(System.ComponentModel.LicenseManager)) {
				//set temporary context
				LicenseContext oldContext = System.ComponentModel.LicenseManager.CurrentContext;				
				// The steps run in order: swap in a runtime context, lock it with the shared key,
				// validate; a validation failure is swallowed, so construction goes on without a
				// stored license.
				try {
					System.ComponentModel.LicenseManager.CurrentContext = new RuntimeLicenseContext();
					System.ComponentModel.LicenseManager.LockContext(licenseManagerLock);
					System.ComponentModel.LicenseManager.Validate(typeof(Wsclient), this);
				} catch (Exception ex) {
					//unable to generate a design time licence
				} finally {
					// Unlocking must come before restoring the old context, because LicenseManager
					// refuses to change CurrentContext while it is locked; both are in finally so
					// the swap is undone even after a failure.
					System.ComponentModel.LicenseManager.UnlockContext(licenseManagerLock);
					System.ComponentModel.LicenseManager.CurrentContext = oldContext;
				}
			}
			}
			else {
				// Validate throws LicenseException when no valid license is found, and that
				// exception leaves the constructor; on success the license is kept for disposal.
				this.lob = System.ComponentModel.LicenseManager.Validate(typeof(Wsclient), this);
			}
		}
		else {
			this.rtk = rtk;
			// A supplied key is checked during construction, so a key that CheckRuntimeKey rejects
			// fails here; after a pass, rtk_pass lets later calls skip the check.
			RTKCheck();

		}
	}

	[
	Description("Information about the component. Click to visit the product web page."),
	DefaultValue("GardeLia 2022 - www.nsoftware.com"),
	Editor("nsoftware.GardeLia.AboutWsclientTypeEditor, nsoftware.GardeLia.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a"),
	ParenthesizePropertyName(true)
	]
	public string About
	{
		// Fixed text; the empty setter discards anything the designer writes back.
		get { return "GardeLia 2022 [Build 8648]"; }
		set {}
	}

	[
	Browsable(false),
	DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
	Category("WSClient"),
	Description("Runtime license key (derived automatically from the development license)."),
	DefaultValue("")
	]
	public string RuntimeLicense
	{
		get { 
			// A cached non-empty key is returned as is; otherwise a key is derived and cached in
			// rtk.
			if (this.rtk != null && this.rtk.Length > 0) return this.rtk;
			// Exceptions from deriving the key are swallowed, leaving rtk unchanged, so a failed
			// derivation makes the getter return "" instead of throwing.
			try {
				int f = 0;
				this.rtk = LicenseHelper2.GetRuntimeKey(20, typeof(Wsclient), ref f);
			} catch (Exception ex) {

			}
			return this.rtk ?? ""; 
		}
		set 
		{ 
			// Null and "" are ignored and keep the current key. For "-", the first test stores it
			// and the second clears rtk to null, so the next read derives a key again.
			if(value != null && value.Length > 0) {
				this.rtk = value;
			}
			if(value == "-")
				this.rtk = null;	
		}
	}

	private void RTKCheck() {
		// Validate RTK if no license was found attached to the context.
		if (!rtk_pass)
		{
			// rtk_pass is set only after CheckRuntimeKey returns, so if it throws, the next public
			// call checks again. The key used is whatever rtk holds at that moment, which is null
			// after LicenseManager-based construction unless RuntimeLicense was read or set.
			LicenseHelper2.CheckRuntimeKey(20, typeof(Wsclient), this.rtk);
			rtk_pass = true;
		}
	}

	private void MyDispose() {
		// The license field is nulled after disposal, so a second MyDispose does not dispose it
		// again.
		if((object)this.lob != null) {
			this.lob.Dispose();
			this.lob = null;
		}
		if (obj != null) obj.Dispose();
	}

	protected override void Dispose(bool disposing)
	{
		// The finally makes base.Dispose, which removes the component from its container, run even
		// when disposing the license or engine throws.
		try {
			MyDispose();
		} finally {
			base.Dispose(disposing);
		}
	}
	
	[Description("Fired immediately after the WebSocket handshake completes (or fails).")]
	public event OnConnectedHandler OnConnected;
	
	public delegate void OnConnectedHandler(object sender, WsclientConnectedEventArgs e);

	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireConnected(int statusCode, string description)
	{
		// All the Fire methods follow this shape: with no subscribers nothing is built; otherwise
		// arguments are filled, carrying the engine's current charset, and the handler is called.
		if(OnConnected != null)
		{
		WsclientConnectedEventArgs e = new WsclientConnectedEventArgs();
		e.Charset = obj.GetCharset();
		e._StatusCode = statusCode;
		e._Description = description;
		try {
			// The non-short-circuit & evaluates both sides. Handlers are marshalled only when a
			// context is set and the caller is not already on it; calling directly in that case
			// avoids posting to the same context the caller would then block on.
			if(invoker != null & !object.ReferenceEquals(invoker, SynchronizationContext.Current)) {
				InvokeEvent(OnConnected, e);
			}
			else OnConnected(this, e);
		} catch(System.Exception ex) {
			// Handler exceptions do not reach the engine's call: each is wrapped with code -1 and
			// a message naming the event, raised through OnError, and stored with SetEventError.
			// An exception rethrown by InvokeEvent takes the same path.
			EngineException2 iex = new EngineException2(ex, -1, "An unhandled error occurred in the Connected event handler: " + ex.Message);
			ReportEventError(iex);
			obj.SetEventError(iex);
		}
		}
	}
	
	[Description("Fired to indicate changes in connection state.")]
	public event OnConnectionStatusHandler OnConnectionStatus;
	
	public delegate void OnConnectionStatusHandler(object sender, WsclientConnectionStatusEventArgs e);

	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireConnectionStatus(string connectionEvent, int statusCode, string description)
	{
		if(OnConnectionStatus != null)
		{
		// ConnectionStatus arguments carry the event name together with the status code and
		// description.
		WsclientConnectionStatusEventArgs e = new WsclientConnectionStatusEventArgs();
		e.Charset = obj.GetCharset();
		e._ConnectionEvent = connectionEvent;
		e._StatusCode = statusCode;
		e._Description = description;
		try {
			if(invoker != null & !object.ReferenceEquals(invoker, SynchronizationContext.Current)) {
				InvokeEvent(OnConnectionStatus, e);
			}
			else OnConnectionStatus(this, e);
		} catch(System.Exception ex) {
			EngineException2 iex = new EngineException2(ex, -1, "An unhandled error occurred in the ConnectionStatus event handler: " + ex.Message);
			ReportEventError(iex);
			obj.SetEventError(iex);
		}
		}
	}
	
	[Description("Fired when data is received.")]
	public event OnDataInHandler OnDataIn;
	
	public delegate void OnDataInHandler(object sender, WsclientDataInEventArgs e);

	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireDataIn(int dataFormat, byte[] text, bool EOM, bool EOL)
	{
		if(OnDataIn != null)
		{
		WsclientDataInEventArgs e = new WsclientDataInEventArgs();
		e.Charset = obj.GetCharset();
		e._DataFormat = dataFormat;
		// DataIn carries the received bytes plus the EOM and EOL flags, exactly as passed in by
		// the caller.
		e._TextB = text;
		e._EOM = EOM;
		e._EOL = EOL;
		try {
			if(invoker != null & !object.ReferenceEquals(invoker, SynchronizationContext.Current)) {
				InvokeEvent(OnDataIn, e);
			}
			else OnDataIn(this, e);
		} catch(System.Exception ex) {
			EngineException2 iex = new EngineException2(ex, -1, "An unhandled error occurred in the DataIn event handler: " + ex.Message);
			ReportEventError(iex);
			obj.SetEventError(iex);
		}
		}
	}
	
	[Description("This event is fired when a connection is closed.")]
	public event OnDisconnectedHandler OnDisconnected;
	
	public delegate void OnDisconnectedHandler(object sender, WsclientDisconnectedEventArgs e);

	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireDisconnected(int statusCode, string description)
	{
		if(OnDisconnected != null)
		{
		WsclientDisconnectedEventArgs e = new WsclientDisconnectedEventArgs();
		e.Charset = obj.GetCharset();
		e._StatusCode = statusCode;
		e._Description = description;
		try {
			if(invoker != null & !object.ReferenceEquals(invoker, SynchronizationContext.Current)) {
				InvokeEvent(OnDisconnected, e);
			}
			else OnDisconnected(this, e);
		} catch(System.Exception ex) {
			EngineException2 iex = new EngineException2(ex, -1, "An unhandled error occurred in the Disconnected event handler: " + ex.Message);
			ReportEventError(iex);
			obj.SetEventError(iex);
		}
		}
	}
	
	[Description("Information about errors during data delivery.")]
	public event OnErrorHandler OnError;
	
	public delegate void OnErrorHandler(object sender, WsclientErrorEventArgs e);

	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireError(int errorCode, string description)
	{
		if(OnError != null)
		{
		WsclientErrorEventArgs e = new WsclientErrorEventArgs();
		e.Charset = obj.GetCharset();
		e._ErrorCode = errorCode;
		e._Description = description;
		try {
			if(invoker != null & !object.ReferenceEquals(invoker, SynchronizationContext.Current)) {
				InvokeEvent(OnError, e);
			}
			else OnError(this, e);
		} catch(System.Exception ex) {
			// Unlike the other Fire methods, no ReportEventError here, so a failing OnError
			// handler is not invoked again for its own failure; the error is only stored on the
			// engine.
			EngineException2 iex = new EngineException2(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
			obj.SetEventError(iex);
		}
		}
	}
	
	[Description("This event is fired every time a header line comes in.")]
	public event OnHeaderHandler OnHeader;
	
	public delegate void OnHeaderHandler(object sender, WsclientHeaderEventArgs e);

	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireHeader(string field, string value)
	{
		if(OnHeader != null)
		{
		WsclientHeaderEventArgs e = new WsclientHeaderEventArgs();
		e.Charset = obj.GetCharset();
		e._Field = field;
		e._Value = value;
		try {
			if(invoker != null & !object.ReferenceEquals(invoker, SynchronizationContext.Current)) {
				InvokeEvent(OnHeader, e);
			}
			else OnHeader(this, e);
		} catch(System.Exception ex) {
			EngineException2 iex = new EngineException2(ex, -1, "An unhandled error occurred in the Header event handler: " + ex.Message);
			ReportEventError(iex);
			obj.SetEventError(iex);
		}
		}
	}
	
	[Description("Fires once for each log message.")]
	public event OnLogHandler OnLog;
	
	public delegate void OnLogHandler(object sender, WsclientLogEventArgs e);

	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireLog(int logLevel, string message, string logType)
	{
		if(OnLog != null)
		{
		WsclientLogEventArgs e = new WsclientLogEventArgs();
		e.Charset = obj.GetCharset();
		e._LogLevel = logLevel;
		e._Message = message;
		e._LogType = logType;
		try {
			if(invoker != null & !object.ReferenceEquals(invoker, SynchronizationContext.Current)) {
				InvokeEvent(OnLog, e);
			}
			else OnLog(this, e);
		} catch(System.Exception ex) {
			EngineException2 iex = new EngineException2(ex, -1, "An unhandled error occurred in the Log event handler: " + ex.Message);
			ReportEventError(iex);
			obj.SetEventError(iex);
		}
		}
	}
	
	[Description("Fired when a ping request or response is received.")]
	public event OnPingHandler OnPing;
	
	public delegate void OnPingHandler(object sender, WsclientPingEventArgs e);

	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FirePing(byte[] payload, bool response)
	{
		if(OnPing != null)
		{
		// Ping arguments carry the payload bytes and whether the frame was a response.
		WsclientPingEventArgs e = new WsclientPingEventArgs();
		e.Charset = obj.GetCharset();
		e._PayloadB = payload;
		e._Response = response;
		try {
			if(invoker != null & !object.ReferenceEquals(invoker, SynchronizationContext.Current)) {
				InvokeEvent(OnPing, e);
			}
			else OnPing(this, e);
		} catch(System.Exception ex) {
			EngineException2 iex = new EngineException2(ex, -1, "An unhandled error occurred in the Ping event handler: " + ex.Message);
			ReportEventError(iex);
			obj.SetEventError(iex);
		}
		}
	}
	
	[Description("This event is fired when the component is ready to send data.")]
	public event OnReadyToSendHandler OnReadyToSend;
	
	public delegate void OnReadyToSendHandler(object sender, WsclientReadyToSendEventArgs e);

	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireReadyToSend()
	{
		if(OnReadyToSend != null)
		{
		WsclientReadyToSendEventArgs e = new WsclientReadyToSendEventArgs();
		e.Charset = obj.GetCharset();
		try {
			if(invoker != null & !object.ReferenceEquals(invoker, SynchronizationContext.Current)) {
				InvokeEvent(OnReadyToSend, e);
			}
			else OnReadyToSend(this, e);
		} catch(System.Exception ex) {
			EngineException2 iex = new EngineException2(ex, -1, "An unhandled error occurred in the ReadyToSend event handler: " + ex.Message);
			ReportEventError(iex);
			obj.SetEventError(iex);
		}
		}
	}
	
	[Description("This event is fired when a redirection is received from the server.")]
	public event OnRedirectHandler OnRedirect;
	
	public delegate void OnRedirectHandler(object sender, WsclientRedirectEventArgs e);

	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireRedirect(string location, bool[] accept)
	{
		if(OnRedirect != null)
		{
		WsclientRedirectEventArgs e = new WsclientRedirectEventArgs();
		e.Charset = obj.GetCharset();
		e._Location = location;
		// accept is a one-element in/out array: its first element seeds the argument and is read
		// only when a subscriber exists, so it must then hold at least one element.
		e._Accept = accept[0];
		try {
			if(invoker != null & !object.ReferenceEquals(invoker, SynchronizationContext.Current)) {
				InvokeEvent(OnRedirect, e);
			}
			else OnRedirect(this, e);
		} catch(System.Exception ex) {
			EngineException2 iex = new EngineException2(ex, -1, "An unhandled error occurred in the Redirect event handler: " + ex.Message);
			ReportEventError(iex);
			obj.SetEventError(iex);
		}
		// Written back outside the try, so the handler's choice is returned even when it threw;
		// with no subscriber, accept is left untouched.
		accept[0] = e._Accept;
		}
	}
	
	[Description("This event is fired for every cookie set by the server.")]
	public event OnSetCookieHandler OnSetCookie;
	
	public delegate void OnSetCookieHandler(object sender, WsclientSetCookieEventArgs e);

	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireSetCookie(string name, string value, string expires, string domain, string path, bool secure)
	{
		if(OnSetCookie != null)
		{
		WsclientSetCookieEventArgs e = new WsclientSetCookieEventArgs();
		e.Charset = obj.GetCharset();
		e._Name = name;
		e._Value = value;
		e._Expires = expires;
		e._Domain = domain;
		e._Path = path;
		e._Secure = secure;
		try {
			if(invoker != null & !object.ReferenceEquals(invoker, SynchronizationContext.Current)) {
				InvokeEvent(OnSetCookie, e);
			}
			else OnSetCookie(this, e);
		} catch(System.Exception ex) {
			EngineException2 iex = new EngineException2(ex, -1, "An unhandled error occurred in the SetCookie event handler: " + ex.Message);
			ReportEventError(iex);
			obj.SetEventError(iex);
		}
		}
	}
	
	[Description("Fired after the server presents its certificate to the client.")]
	public event OnSSLServerAuthenticationHandler OnSSLServerAuthentication;
	
	public delegate void OnSSLServerAuthenticationHandler(object sender, WsclientSSLServerAuthenticationEventArgs e);

	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept)
	{
		if(OnSSLServerAuthentication != null)
		{
		WsclientSSLServerAuthenticationEventArgs e = new WsclientSSLServerAuthenticationEventArgs();
		e.Charset = obj.GetCharset();
		e._CertEncodedB = certEncoded;
		e._CertSubject = certSubject;
		e._CertIssuer = certIssuer;
		e._Status = status;
		// Same in/out protocol as FireRedirect: accept[0] gives the starting decision and receives
		// the handler's final decision.
		e._Accept = accept[0];
		try {
			if(invoker != null & !object.ReferenceEquals(invoker, SynchronizationContext.Current)) {
				InvokeEvent(OnSSLServerAuthentication, e);
			}
			else OnSSLServerAuthentication(this, e);
		} catch(System.Exception ex) {
			EngineException2 iex = new EngineException2(ex, -1, "An unhandled error occurred in the SSLServerAuthentication event handler: " + ex.Message);
			ReportEventError(iex);
			obj.SetEventError(iex);
		}
		// Copied back after the try, so a decision made before a handler exception still reaches
		// the caller.
		accept[0] = e._Accept;
		}
	}
	
	[Description("Shows the progress of the secure connection.")]
	public event OnSSLStatusHandler OnSSLStatus;
	
	public delegate void OnSSLStatusHandler(object sender, WsclientSSLStatusEventArgs e);

	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireSSLStatus(string message)
	{
		if(OnSSLStatus != null)
		{
		WsclientSSLStatusEventArgs e = new WsclientSSLStatusEventArgs();
		e.Charset = obj.GetCharset();
		e._Message = message;
		try {
			if(invoker != null & !object.ReferenceEquals(invoker, SynchronizationContext.Current)) {
				InvokeEvent(OnSSLStatus, e);
			}
			else OnSSLStatus(this, e);
		} catch(System.Exception ex) {
			EngineException2 iex = new EngineException2(ex, -1, "An unhandled error occurred in the SSLStatus event handler: " + ex.Message);
			ReportEventError(iex);
			obj.SetEventError(iex);
		}
		}
	}
	
	private void ReportEventError(EngineException2 ce) {
		// Calls OnError directly on the current thread, not through InvokeThrough, and the
		// arguments get code and description but no charset.
		if(OnError != null) {
			WsclientErrorEventArgs e = new WsclientErrorEventArgs();
			e._ErrorCode = ce.GetCode();
			e._Description = ce.GetDescription();
			OnError(this, e);
		}
	}

	[Browsable(true)]
	[DefaultValue(null)]
	[Description("If set to a valid Control, all event calls are synchronized through it.")]
	public System.Threading.SynchronizationContext InvokeThrough {
		get {
			return this.invoker;
		}
		set {
			this.invoker = value;
		}
	}

	/// <summary>
	/// Runs a handler on the InvokeThrough context and blocks the calling thread until it returns.
	/// Post queues the callback, then the loop polls the flag in 10 ms steps, so the event thread
	/// never continues before the handler finishes. An exception thrown by the handler is kept and
	/// rethrown on this thread.
	/// </summary>
	private void InvokeEvent(Delegate onEventDelegate, object onEventArgs) {
		// The lock on the shared syncObj is held through the whole wait. Inside the lambda, obj is
		// the unused callback state argument, which hides the engine field of the same name.
		lock (this.syncObj) {
			bool finished = false;
			System.Exception handlerError = null;
			this.invoker.Post(new SendOrPostCallback(obj => {
				try {
					onEventDelegate.DynamicInvoke(new object[] {this, onEventArgs});
				} catch (System.Exception ex) { handlerError = ex.InnerException ?? ex; } finally {
					finished = true;
				}
			}), null);

			// finished is written by the posted callback on the context's thread and read here;
			// the loop ends only after the callback's finally runs.
			while(!finished)
				ThreadWaiter2.Wait(syncObj, 10);
			if (handlerError != null) throw handlerError;
		}
	}

	[
	Browsable(false),
	DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
	Description("Gets or sets an object that can be used to synchronize access to this component.")
	]
	public object SyncRoot
	{
		// The getter reaches the engine through its ISyncRootProvider interface, while the setter
		// calls the engine directly.
		get { return ((ISyncRootProvider)obj).GetSyncRoot(); }
		set { obj.SetSyncRoot(value); }
	}

	[
	Browsable(false), 
	DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
	DefaultValue(true),
	Category("WSClient"),
	Description("This property enables or disables data reception (the DataIn event).")
	]
	public bool AcceptData {
		// Every property accessor from here on forwards to the engine and rethrows
		// EngineException2 as the component's exception type; other exception types pass through
		// unchanged.
		get {
			try { return obj.GetAcceptData(); }
			catch(EngineException2 ex) { throw new GardeLiaWsclientException(ex); }
			}
		set {
			try { obj.SetAcceptData(value); }
			catch(EngineException2 ex) { throw new GardeLiaWsclientException(ex); }
			}
	}
	

	[
	Browsable(true), 
	DesignerSerializationVisibility(DesignerSerializationVisibility.Visible),
	DefaultValue(""),
	Category("WSClient"),
	Description("This property includes the Authorization string to be sent to the server.")
	]
	public string Authorization {
		get {
			try { return obj.GetAuthorization(); }
			catch(EngineException2 ex) { throw new GardeLiaWsclientException(ex); }
			}
		set {
			try { obj.SetAuthorization(value); }
			catch(EngineException2 ex) { throw new GardeLiaWsclientException(ex); }
			}
	}
	

	[
	Browsable(true), 
	DesignerSerializationVisibility(DesignerSerializationVisibility.Visible),
	DefaultValue(WsclientAuthSchemes.authBasic),
	Category("WSClient"),
	Description("The authentication scheme to use when server authentication is required.")
	]
	public WsclientAuthSchemes AuthScheme {
		get {
			// The enum casts are unchecked: an engine value with no matching member comes back as
			// an undefined enum value, and any enum value set is passed on as its integer.
			try { return (WsclientAuthSchemes)obj.GetAuthScheme(); }
			catch(EngineException2 ex) { throw new GardeLiaWsclientException(ex); }
			}
		set {
			try { obj.SetAuthScheme((int)value); }
			catch(EngineException2 ex) { throw new GardeLiaWsclientException(ex); }
			}
	}
	

	[
	Browsable(false), 
	DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
	ReadOnly(true),
	DefaultValue(0),
	Category("WSClient"),
	Description("This property includes the number of bytes actually sent after an assignment to DataToSend .")
	]
	public int BytesSent
	{
		get
		{
			// Reports the engine's pending-bytes count.
			try { return obj.GetPendingBytes(); }
			catch(EngineException2 ex) { throw new GardeLiaWsclientException(ex); }
		}
	}

	[
	Browsable(true), 
	DesignerSerializationVisibility(DesignerSerializationVisibility.Visible),
	DefaultValue(WsclientCompressionMethods.cmNone),
	Category("WSClient"),
	Description("Determines whether the component will request that data in the connection be compressed.")
	]
	public WsclientCompressionMethods CompressionMethod {
		get {
			try { return (WsclientCompressionMethods)obj.GetCompression(); }
			catch(EngineException2 ex) { throw new GardeLiaWsclientException(ex); }
			}
		set {
			try { obj.SetCompression((int)value); }
			catch(EngineException2 ex) { throw new GardeLiaWsclientException(ex); }
			}
	}
	

	[
	Browsable(false), 
	DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
	DefaultValue(false),
	Category("WSClient"),
	Description("This shows whether the component is connected.")
	]
	public bool Connected {
		get {
			try { return obj.IsConnected(); }
			catch(EngineException2 ex) { throw new GardeLiaWsclientException(ex); }
			}
		set {
			// Assigning true or false is forwarded to the engine's SetConnected rather than stored
			// here.
			try { obj.SetConnected(value); }
			catch(EngineException2 ex) { throw new GardeLiaWsclientException(ex); }
			}
	}
	

	[
	Browsable(false),
	DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
	Category("WSClient"),
	Description("This property includes a collection of cookies.")
	]
	public HTTPCookieList Cookies {
		get {
			// Each read builds a new list wrapper over the engine's cookies, so two reads do not
			// return the same object.
			try { return new HTTPCookieList(obj.GetCookies(), false); }
			catch(EngineException2 ex) { throw new GardeLiaWsclientException(ex); }
			}
	}

	[
	Browsable(true), 
	DesignerSerializationVisibility(DesignerSerializationVisibility.Visible),
	DefaultValue(WsclientDataFormats.dfAutomatic),
	Category("WSClient"),
	Description("The format of the data being sent.")
	]
	public WsclientDataFormats DataFormat {
		get {
			try { return (WsclientDataFormats)obj.GetFrameType(); }
			catch(EngineException2 ex) { throw new GardeLiaWsclientException(ex); }
			}
		set {
			try { obj.SetFrameType((int)value); }
			catch(EngineException2 ex) { throw new GardeLiaWsclientException(ex); }
			}
	}
	

	[
	Browsable(false), 
	DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
	Obsolete("Please use the SendBytes method or the SendText method instead."),
	Category("WSClient"),
	Description("A string of data to be sent to the remote host.")
	]
	public byte[] DataToSendB {
		get {
			// Always returns a new empty array, so the property is write-only in effect.
			try { return new byte[0]; }
			catch(EngineException2 ex) { throw new GardeLiaWsclientException(ex); }
			}
		set {
			// The clone keeps later changes to the caller's array from altering the data handed to
			// the engine; null is passed on as null.
			try { obj.SetDataToSend((value!=null)?(byte[])value.Clone():null); }
			catch(EngineException2 ex) { throw new GardeLiaWsclientException(ex); }
			}
	}
		
	[
	Browsable(false), 
	DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
	DefaultValue(""),
	Category("WSClient"),
	Description("A string of data to be sent to the remote host.")
	]
	public string DataToSend {
		get {
			// Always "", like DataToSendB.
			try { return ""; }
			catch(EngineException2 ex) { throw new GardeLiaWsclientException(ex); }
			}
		set {
			// The text is encoded with the engine's charset as it stands when the property is set.
			try { obj.SetDataToSend(FtpClient.StringConverter.ToBytes(value, obj.GetCharset()));}
			catch(EngineException2 ex) { throw new GardeLiaWsclientException(ex); }
			}
	}
	
	public void SetDataToSend(byte[] value, int offset, int length)
	{
		// Only length bytes starting at offset are handed to the engine, via
		// ByteArrayHelper.Slice.
		try { obj.SetDataToSend(ByteArrayHelper.Slice(value,offset, length));}
		catch(EngineException2 ex) { throw new GardeLiaWsclientException(ex); }
	}

	[
	Browsable(true),
	DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
	Category("WSClient"),
	Description("A set of properties related to firewall access.")
	]
	public Firewall Firewall {
		get {
			// Null passes through in both directions; any other value is wrapped in a new object
			// on each read, so compare contents, not references.
			try { FirewallSettings v = obj.GetFirewall(); return (v!=null)?new Firewall(v):null; }
			catch(EngineException2 ex) { throw new GardeLiaWsclientException(ex); }
		}
		set {
			try { obj.SetFirewall((value!=null)?value.Unwrap():null); } 
			catch(EngineException2 ex) { throw new GardeLiaWsclientException(ex); }
		}
	}
	/// <summary>
	/// Found by name by the designer serializer; the firewall settings are written out only while
	/// the engine returns a non-null settings object.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	private bool ShouldSerializeFirewall() {return this.Firewall != null;} 

	[
	Browsable(true), 
	DesignerSerializationVisibility(DesignerSerializationVisibility.Visible),
	DefaultValue(WsclientFollowRedirects.frNever),
	Category("WSClient"),
	Description("This property determines what happens when the server issues a redirect.")
	]
	public WsclientFollowRedirects FollowRedirects {
		get {
			try { return (WsclientFollowRedirects)obj.GetFollowRedirects(); }
			catch(EngineException2 ex) { throw new GardeLiaWsclientException(ex); }
			}
		set {
			try { obj.SetFollowRedirects((int)value); }
			catch(EngineException2 ex) { throw new GardeLiaWsclientException(ex); }
			}
	}
	

	[
	Browsable(false), 
	DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
	ReadOnly(true),
	DefaultValue(false),
	Category("WSClient"),
	Description("Indicates whether the component will fire DataIn for each line received.")
	]
	public bool LineMode
	{
		get
		{
			// Reflects the engine's buffering flag; it is read-only here and changed through
			// ChangeLineMode.
			try { return obj.IsBuffering(); }
			catch(EngineException2 ex) { throw new GardeLiaWsclientException(ex); }
		}
	}

	[
	Browsable(true), 
	DefaultValue(""),
	Category("WSClient"),
	DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
	Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")
	]
	public string LocalHost {
		get {
			try { return obj.GetLocalHost(); }
			catch(EngineException2 ex) { throw new GardeLiaWsclientException(ex); }
			}
		set {
			try { obj.SetLocalHost(value); }
			catch(EngineException2 ex) { throw new GardeLiaWsclientException(ex); }
			}
	}
	

	[
	Browsable(true), 
	DesignerSerializationVisibility(DesignerSerializationVisibility.Visible),
	DefaultValue(0),
	Category("WSClient"),
	Description("The TCP port in the local host where the component binds.")
	]
	public int LocalPort {
		get {
			try { return obj.GetLocalPort(); }
			catch(EngineException2 ex) { throw new GardeLiaWsclientException(ex); }
			}
		set {
			try { obj.SetLocalPort(value); }
			catch(EngineException2 ex) { throw new GardeLiaWsclientException(ex); }
			}
	}
	

	[
	Browsable(false), 
	DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
	DefaultValue(""),
	Category("WSClient"),
	Description("The Origin header field value.")
	]
	public string Origin {
		get {
			try { return obj.GetOrigin(); }
			catch(EngineException2 ex) { throw new GardeLiaWsclientException(ex); }
			}
		set {
			try { obj.SetOrigin(value); }
			catch(EngineException2 ex) { throw new GardeLiaWsclientException(ex); }
			}
	}
	

	[
	Browsable(false), 
	DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
	DefaultValue(""),
	Category("WSClient"),
	Description("This property includes other headers as determined by the user (optional).")
	]
	public string OtherHeaders {
		get {
			try { return obj.GetOtherHeaders(); }
			catch(EngineException2 ex) { throw new GardeLiaWsclientException(ex); }
			}
		set {
			try { obj.SetOtherHeaders(value); }
			catch(EngineException2 ex) { throw new GardeLiaWsclientException(ex); }
			}
	}
	

	[
	Browsable(false),
	DesignerSerializationVisibility(DesignerSerializationVisibility.Visible),
	Category("WSClient"),
	Description("This property includes a collection of headers returned from the last request.")
	]
	public HeaderList ParsedHeaders {
		get {
			// Like Cookies, each read wraps the engine's parsed headers in a new list.
			try { return new HeaderList(obj.GetParsedHeaders(), true); }
			catch(EngineException2 ex) { throw new GardeLiaWsclientException(ex); }
			}
	}

	[
	Browsable(true), 
	DesignerSerializationVisibility(DesignerSerializationVisibility.Visible),
	DefaultValue(""),
	Category("WSClient"),
	Description("This property includes a password if authentication is to be used.")
	]
	public string Password {
		get {
			try { return obj.GetPassword(); }
			catch(EngineException2 ex) { throw new GardeLiaWsclientException(ex); }
			}
		set {
			try { obj.SetPassword(value); }
			catch(EngineException2 ex) { throw new GardeLiaWsclientException(ex); }
			}
	}
	

	[
	Browsable(true),
	DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
	Category("WSClient"),
	Description("This property includes a set of properties related to proxy access.")
	]
	public Proxy Proxy {
		get {
			// Same wrapping rule as Firewall: null stays null, and any other value gets a fresh
			// wrapper on each read.
			try { AuthenticationInfo v = obj.GetProxy(); return (v!=null)?new Proxy(v):null; }
			catch(EngineException2 ex) { throw new GardeLiaWsclientException(ex); }
		}
		set {
			try { obj.SetProxy((value!=null)?value.Unwrap():null); } 
			catch(EngineException2 ex) { throw new GardeLiaWsclientException(ex); }
		}
	}
	[EditorBrowsable(EditorBrowsableState.Never)]
	private bool ShouldSerializeProxy() {return this.Proxy != null;} 

	[
	Browsable(false), 
	DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
	ReadOnly(true),
	DefaultValue(false),
	Category("WSClient"),
	Description("This property indicates whether the component is ready to send data.")
	]
	public bool ReadyToSend {
		get {
			try { return obj.IsReadyToSend(); }
			catch(EngineException2 ex) { throw new GardeLiaWsclientException(ex); }
			}
	}

	[
	Browsable(true),
	DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
	Editor("nsoftware.GardeLia.CertificateUITypeEditor, nsoftware.GardeLia.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a"),
	Category("WSClient"),
	Description("Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.")
	]
	public Certificate SSLAcceptServerCert {
		get {
			// The certificate wrappers follow the same rule, and setters pass the unwrapped handle
			// or null to the engine.
			try { CertificateHandle v = obj.GetSSLAcceptServerCert(); return (v!=null)?new Certificate(v):null; }
			catch(EngineException2 ex) { throw new GardeLiaWsclientException(ex); }
		}
		set {
			try { obj.SetSSLAcceptServerCert((value!=null)?value.Unwrap():null); } 
			catch(EngineException2 ex) { throw new GardeLiaWsclientException(ex); }
		}
	}
	[EditorBrowsable(EditorBrowsableState.Never)]
	private bool ShouldSerializeSSLAcceptServerCert() {return SSLAcceptServerCert != null;} 

	[
	Browsable(true),
	DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
	Editor("nsoftware.GardeLia.CertificateUITypeEditor, nsoftware.GardeLia.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a"),
	Category("WSClient"),
	Description("The certificate to be used during SSL negotiation.")
	]
	public Certificate SSLCert {
		get {
			try { CertificateHandle v = obj.GetSSLCert(); return (v!=null)?new Certificate(v):null; }
			catch(EngineException2 ex) { throw new GardeLiaWsclientException(ex); }
		}
		set {
			try { obj.SetSSLCert((value!=null)?value.Unwrap():null); } 
			catch(EngineException2 ex) { throw new GardeLiaWsclientException(ex); }
		}
	}
	[EditorBrowsable(EditorBrowsableState.Never)]
	private bool ShouldSerializeSSLCert() {return SSLCert != null;} 

	[
	Browsable(true), 
	DesignerSerializationVisibility(DesignerSerializationVisibility.Visible),
	DefaultValue(WsclientSSLProviders.sslpAutomatic),
	Category("WSClient"),
	Description("This specifies the SSL/TLS implementation to use.")
	]
	public WsclientSSLProviders SSLProvider {
		get {
			try { return (WsclientSSLProviders)obj.GetSSLProvider(); }
			catch(EngineException2 ex) { throw new GardeLiaWsclientException(ex); }
			}
		set {
			try { obj.SetSSLProvider((int)value); }
			catch(EngineException2 ex) { throw new GardeLiaWsclientException(ex); }
			}
	}
	

	[
	Browsable(true),
	DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
	ReadOnly(true),
	Category("WSClient"),
	Description("The server certificate for the last established connection.")
	]
	public Certificate SSLServerCert {
		get {
			try { CertificateHandle v = obj.GetSSLServerCert(); return (v!=null)?new Certificate(v):null; }
			catch(EngineException2 ex) { throw new GardeLiaWsclientException(ex); }
		}
	}
	[EditorBrowsable(EditorBrowsableState.Never)]
	private bool ShouldSerializeSSLServerCert() {return false;} 

	[
	Browsable(false), 
	DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
	DefaultValue(""),
	Category("WSClient"),
	Description("Optional subprotocols supported by the client.")
	]
	public string SubProtocols {
		get {
			try { return obj.GetSubProtocol(); }
			catch(EngineException2 ex) { throw new GardeLiaWsclientException(ex); }
			}
		set {
			try { obj.SetSubProtocol(value); }
			catch(EngineException2 ex) { throw new GardeLiaWsclientException(ex); }
			}
	}
	

	[
	Browsable(true), 
	DesignerSerializationVisibility(DesignerSerializationVisibility.Visible),
	DefaultValue(60),
	Category("WSClient"),
	Description("A timeout for the component.")
	]
	public int Timeout {
		get {
			// The getter goes through the engine's ITimeoutControl interface, while the setter
			// calls the engine directly.
			try { return ((ITimeoutControl)obj).GetTimeout(); }
			catch(EngineException2 ex) { throw new GardeLiaWsclientException(ex); }
			}
		set {
			try { obj.SetTimeout(value); }
			catch(EngineException2 ex) { throw new GardeLiaWsclientException(ex); }
			}
	}
	

	[
	Browsable(false), 
	DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
	ReadOnly(true),
	DefaultValue(""),
	Category("WSClient"),
	Description("This property includes the full set of headers as received from the server.")
	]
	public string TransferredHeaders {
		get {
			try { return obj.GetTransferredHeaders(); }
			catch(EngineException2 ex) { throw new GardeLiaWsclientException(ex); }
			}
	}

	[
	Browsable(true), 
	DesignerSerializationVisibility(DesignerSerializationVisibility.Visible),
	DefaultValue(""),
	Category("WSClient"),
	Description("Specifies the URL that the Connect method will connect to.")
	]
	public string URL {
		get {
			try { return obj.GetURL(); }
			catch(EngineException2 ex) { throw new GardeLiaWsclientException(ex); }
			}
		set {
			try { obj.SetURL(value); }
			catch(EngineException2 ex) { throw new GardeLiaWsclientException(ex); }
			}
	}
	

	[
	Browsable(true), 
	DesignerSerializationVisibility(DesignerSerializationVisibility.Visible),
	DefaultValue(""),
	Category("WSClient"),
	Description("This property includes a user name if authentication is to be used.")
	]
	public string User {
		get {
			try { return obj.GetUser(); }
			catch(EngineException2 ex) { throw new GardeLiaWsclientException(ex); }
			}
		set {
			try { obj.SetUser(value); }
			catch(EngineException2 ex) { throw new GardeLiaWsclientException(ex); }
			}
	}
	
	/// <summary>
	/// Every public method below checks the runtime key first and turns engine errors into
	/// GardeLiaWsclientException. Other exception types pass through unchanged.
	/// </summary>
	public void AddCookie(string cookieName, string cookieValue)
	{
		// Each public method follows the pattern described above, with RTKCheck placed before the
		// try so key check failures pass out unwrapped.
		RTKCheck();
		try {
			obj.AddCookie(cookieName, cookieValue);
		} catch (EngineException2 ex) {
			throw new GardeLiaWsclientException(ex);
		}
	}

	public void ChangeLineMode(bool lineMode)
	{
		RTKCheck();
		try {
			// Changes what LineMode reports, through the engine's SetBufferMode.
			obj.SetBufferMode(lineMode);
		} catch (EngineException2 ex) {
			throw new GardeLiaWsclientException(ex);
		}
	}

	public string Config(string configurationString)
	{
		// Four exact, case-sensitive keys are answered locally and return before RTKCheck;
		// "buildinfo" in lower case, for example, is not matched here and goes on to the engine.
		if (configurationString == "NodeID") { return NodeIdentity.GetNodeId(); } else if (configurationString == "BuildInfo") { return "22.0.8648"; } else if (configurationString == "MajorVersion") { return "22"; } else  if (configurationString == "LicenseInfo") { return LicenseHelper2.GetLicenseInfo(20, typeof(Wsclient), rtk, ""); }
		// Example: "  usefipscompliantapi=true" has leading blanks trimmed, matches the prefix
		// ignoring case and has '=' at an index above 0, so FIPS mode is set from rtk and the
		// string still goes on to Configure. A bare "UseFIPSCompliantAPI" or a null string skips
		// this step.
		if(configurationString != null && configurationString.TrimStart(null).StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0) {
			LicenseHelper2.SetFipsMode(rtk);
		}
		// Every other configuration string is checked against the runtime key and then passed to
		// the connection. Engine errors are rethrown as GardeLiaWsclientException.
		RTKCheck();
		try {
			return obj.Configure(configurationString);
		} catch (EngineException2 ex) {
			throw new GardeLiaWsclientException(ex);
		}
	}

	public void Connect()
	{
		RTKCheck();
		try {
			obj.Connect();
		} catch (EngineException2 ex) {
			throw new GardeLiaWsclientException(ex);
		}
	}

	public void ConnectTo(string URL)
	{
		RTKCheck();
		try {
			// The URL argument goes to the engine's ConnectTo, while Connect relies on the
			// engine's stored URL.
			obj.ConnectTo(URL);
		} catch (EngineException2 ex) {
			throw new GardeLiaWsclientException(ex);
		}
	}

	public void Disconnect()
	{
		RTKCheck();
		try {
			obj.Disconnect();
		} catch (EngineException2 ex) {
			throw new GardeLiaWsclientException(ex);
		}
	}

	public void DoEvents()
	{
		RTKCheck();
		// Reaches the engine through its ITimeoutControl interface, like the Timeout getter.
		try {
			((ITimeoutControl)obj).DoEvents();
		} catch (EngineException2 ex) {
			throw new GardeLiaWsclientException(ex);
		}
	}

	public void Interrupt()
	{
		RTKCheck();
		try {
			obj.Interrupt();
		} catch (EngineException2 ex) {
			throw new GardeLiaWsclientException(ex);
		}
	}

	public void Ping()
	{
		RTKCheck();
		try {
			obj.Ping();
		} catch (EngineException2 ex) {
			throw new GardeLiaWsclientException(ex);
		}
	}

	public void Reset()
	{
		RTKCheck();
		try {
			obj.Reset();
		} catch (EngineException2 ex) {
			throw new GardeLiaWsclientException(ex);
		}
	}

	public void ResetHeaders()
	{
		RTKCheck();
		// The cast to HttpEngine is inside the try but is not an engine error, so if it fails its
		// InvalidCastException passes through unwrapped.
		try {
			((HttpEngine)obj).ResetHeaders();
		} catch (EngineException2 ex) {
			throw new GardeLiaWsclientException(ex);
		}
	}

	public void Send(byte[] data)
	{
		RTKCheck();
		try {
			// Uses the engine's Send, which is a separate call from the SendBinary used by
			// SendBytes and from SendText.
			obj.Send(data);
		} catch (EngineException2 ex) {
			throw new GardeLiaWsclientException(ex);
		}
	}

	public void SendBytes(byte[] data)
	{
		RTKCheck();
		try {
			obj.SendBinary(data);
		} catch (EngineException2 ex) {
			throw new GardeLiaWsclientException(ex);
		}
	}

	public void SendBytes(byte[] data, int offset, int lenData)
	{
		RTKCheck();
		try {
			// Only lenData bytes starting at offset are sent.
			obj.SendBinary(ByteArrayHelper.Slice(data, offset, lenData));
		} catch (EngineException2 ex) {
			throw new GardeLiaWsclientException(ex);
		}
	}

	public void SendFile(string fileName)
	{
		RTKCheck();
		try {
			// The file name is passed to the engine unchanged.
			obj.SendFile(fileName);
		} catch (EngineException2 ex) {
			throw new GardeLiaWsclientException(ex);
		}
	}

	public void SendText(string text)
	{
		RTKCheck();
		try {
			obj.SendText(text);
		} catch (EngineException2 ex) {
			throw new GardeLiaWsclientException(ex);
		}
	}

	public void SetReceiveStream(System.IO.Stream receiveStream)
	{
		RTKCheck();
		try {
			// Any stream that is not a MessageStream fails the cast with an unwrapped
			// InvalidCastException; a null stream casts to null and is passed on.
			obj.SetMessageReceiver((MessageStream)receiveStream);
		} catch (EngineException2 ex) {
			throw new GardeLiaWsclientException(ex);
		}
	}

	public void SetSendStream(System.IO.Stream sendStream)
	{
		RTKCheck();
		try {
			// Same cast rule as SetReceiveStream, applied to the stream the engine sends from.
			obj.SetMessageSource((MessageStream)sendStream);
		} catch (EngineException2 ex) {
			throw new GardeLiaWsclientException(ex);
		}
	}

	

}

}
