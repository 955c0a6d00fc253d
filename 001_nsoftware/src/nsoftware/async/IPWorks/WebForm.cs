/*
 * Wraps an asynchronous form-posting engine held in obj as a designer-friendly component. Its
 * properties pass values to and from engine getters and setters, its awaitable methods call one
 * engine operation each, and its async events are raised by the engine through the public Fire
 * methods. Construction builds an EventCallRunner and the engine around the shared
 * AsyncReentrantLock objLock, sets engine defaults, then settles licensing before any call is
 * made. Every public async method follows the same order: it checks disposal, calls RTKCheck,
 * waits on objLock, gives the engine the caller's cancellation token, awaits the engine, then
 * clears the token and releases the lock. Engine errors of type MailException reach callers as
 * IPWorksException, except that a TaskCanceledException found inside one is rethrown as it is.
 */
using Common;

using TlsHandshake;
using FormRequest = TlsHandshake.AsyncWebFormEngine;
using FormVarList = nsoftware.IPWorks.FormVarList;
using Proxy = nsoftware.IPWorks.Proxy;
using HTTPCookieList = nsoftware.IPWorks.HTTPCookieList;
using ProxySettings = CertificateTools.ProxyConfiguration;

namespace nsoftware.@async.IPWorks
{
	using System;
	
	using System.ComponentModel;
	using System.Threading.Tasks;
	using System.Threading;
	
	

	/// <summary>
	///   The WebForm component is used to send HTTP POST requests to a Web server, and to handle the response. It's typically used to emulate the form processing performed by a browser, but it can also be used to post data directly to a Web server.
	/// </summary>
	[DefaultEvent("OnTransfer")]
	[LicenseProvider(typeof(WebFormExtraValues))]
	public class WebForm : System.ComponentModel.Component, IHttpBaseEvents , ISslEvents
	{
		#region Private fields
		/// <summary>
		/// The engine that every property, method and event argument reads from. It stays null if
		/// constructing it throws MailException, because the constructor swallows that exception;
		/// the async methods then throw ObjectDisposedException when they see null.
		/// </summary>
		private FormRequest obj;
		/// <summary>
		/// Runs engine-originated event calls under objLock. Its Context is pointed back at the
		/// engine once the engine exists, so the two refer to each other.
		/// </summary>
		private EventCallRunner syncObj;
		/// <summary>
		/// Set by Dispose and checked at the start of each async method. It is also checked in
		/// their finally blocks, so a component disposed during a call does not have its engine's
		/// token reset.
		/// </summary>
		private bool disposed;
		/// <summary>
		/// Runtime license string, taken from the constructor or the RuntimeLicense setter, or
		/// fetched lazily by the getter. RTKCheck, the LicenseInfo query in Config and the FIPS
		/// switch in Config all pass it on, even when it is null.
		/// </summary>
		private string rtk;
		/// <summary>
		/// Becomes true once licensing has passed, either through LicenseChecker.IsLicensed in the
		/// constructor or after a successful CheckRuntimeKey. Once set, RTKCheck does nothing.
		/// </summary>
		private bool rtk_pass;
		/// <summary>
		/// License returned by LicenseManager.Validate on the constructor's final path. It is kept
		/// only so MyDispose can dispose it, and is null on every other path.
		/// </summary>
		private License lob = null;
		/// <summary>
		/// A private key object for LicenseManager.LockContext and UnlockContext. The same instance
		/// must be passed to both calls, so it is static and never replaced.
		/// </summary>
		private static readonly object licenseManagerLock = new object();
		#endregion

		#region Constructor/Destructor
		/// <summary>
		/// Creates the component with no container and no runtime license, so licensing falls
		/// through to the design-time or LicenseManager paths.
		/// </summary>
		public WebForm()
			: this(null, null)
		{
		}

		/// <summary>
		/// Creates the component with a runtime license string, which the main constructor
		/// validates at once through RTKCheck unless a full license is already present.
		/// </summary>
		public WebForm(string rtk)
			: this(null, rtk)
		{
		}

		/// <summary>
		/// Registers the component with a designer container and leaves the runtime license unset.
		/// </summary>
		public WebForm(IContainer container)
			: this(container, null)
		{
		}

		/// <summary>
		/// One lock is shared by the public async methods, the EventCallRunner and event dispatch.
		/// The Fire methods bracket handler execution with IncrementActive and DecrementActive on
		/// it.
		/// </summary>
		private readonly AsyncReentrantLock objLock = new AsyncReentrantLock();

		/// <summary>
		/// Construction happens in three stages, in order: optional container registration, engine
		/// setup, then licensing. Licensing tries a full license first, then an explicit runtime
		/// string, then a runtime license context when an HTTP context is reported outside design
		/// time, and finally LicenseManager.Validate.
		/// </summary>
		public WebForm(IContainer container, string rtk)
		{
			// The container is optional; a null container simply skips registration.
			if (container != null)
			{
				container.Add(this);
			}
			// The runner must exist before the engine, because the engine's constructor takes it.
			// The runner's Context can only be set after that. A MailException from any step is
			// swallowed, which can leave obj null or only partly configured.
			try
			{
				syncObj = new EventCallRunner(objLock);
				obj = new FormRequest(this, syncObj);
				syncObj.Context = obj;
				// Initialize properties
					obj.SetProductName(@"IPWorks");
					obj.SetBuildNumber(@"9785");
					obj.SetContentEncoding(@"");
					obj.SetAuthorization(@"");
					obj.SetAuthScheme(0);
					obj.SetEncodingMode(0);
					obj.SetRedirectMode(0);
					obj.SetLocalFile(@"");
					obj.SetPassword(@"");
					obj.SetSslProvider(0);
					obj.SetTimeout(60);
					obj.SetRangeOffset(0);
					obj.NavigateTo(@"");
					obj.SetUsername(@"");
			}
			catch (MailException)
			{}
			// With a full license present, rtk_pass is set here, so every later RTKCheck returns
			// at once and the runtime string is never consulted.
			if (LicenseChecker.IsLicensed())
			{
				rtk_pass = true;
				return;
			}
			// A runtime string passed to the constructor is stored and checked immediately through
			// RTKCheck, before any method call.
			if (rtk != null)
			{
				this.rtk = rtk;
				RTKCheck();
				return;
			}
			// Outside design time, with an HTTP context reported, validation runs under a
			// temporary RuntimeLicenseContext. Any exception from Validate is swallowed here, and
			// no License object is kept.
			if (GetHttpContext() != null
				&& LicenseManager.CurrentContext.UsageMode != LicenseUsageMode.Designtime)
			{
				// CurrentContext on LicenseManager is process-wide, so swapping it is serialized
				// across threads by locking on the LicenseManager type.
				lock (typeof(LicenseManager))
				{
					// The previous context is saved so the finally block can put it back whether
					// or not validation throws.
					LicenseContext licenseContext = LicenseManager.CurrentContext;
					try
					{
						// The runtime context must be installed before LockContext. While the lock
						// is held, LicenseManager refuses changes to CurrentContext.
						LicenseManager.CurrentContext = new RuntimeLicenseContext();
						LicenseManager.LockContext(licenseManagerLock);
						LicenseManager.Validate(typeof(WebForm), this);
					}
					catch (System.Exception)
					{}
					finally
					{
						// The lock is released before the saved context is restored, because
						// setting CurrentContext while it is locked throws
						// InvalidOperationException.
						LicenseManager.UnlockContext(licenseManagerLock);
						LicenseManager.CurrentContext = licenseContext;
					}
					// This path returns without storing a License, so MyDispose finds lob null for
					// instances created this way.
					return;
				}
			}
			// On the final path LicenseManager.Validate throws LicenseException when no license
			// can be granted, which makes the constructor fail. A granted License is kept in lob
			// for disposal.
			lob = LicenseManager.Validate(typeof(WebForm), this);
		}
        #endregion

        #region Public properties
		#region General properties (design-time)

		[ParenthesizePropertyName(true)]
		[Editor("nsoftware.async.IPWorks.AboutWebFormTypeEditor, nsoftware.IPWorks.Design, Version=26.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		[Description("Information about the component. Click to visit the product web page.")]
		[DefaultValue("IPWorks 2026 - www.vendor.example")]
		public string About
		{
			// Returns a fixed string. The empty setter lets the designer assign the serialized
			// value without effect.
			get { return "IPWorks 2026 [Build 9785]"; }
			set {}
		}


		[DefaultValue("")]
		[Category("WebForm")]
		[Description("Runtime license key (derived automatically from the development license).")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public string RuntimeLicense
		{
			// Returns the cached string when it is non-empty. Otherwise it asks LicenseHelper for
			// a runtime key for this type and caches the result. Any exception is swallowed, and
			// "" is returned when no key was obtained.
			get
			{	
				if (rtk != null && rtk.Length > 0)
					return rtk;

				try
				{
					// The ref argument starts at 0, and whatever the helper writes back is
					// ignored.
					int cookie=0;
					rtk = LicenseHelper.GetRuntimeKey(49, typeof(WebForm), ref cookie);
				}
				catch (System.Exception)
				{}
				return rtk ?? "";
			}
			// Null or empty values leave the cached string unchanged. The value "-" is first
			// stored and then cleared to null, so the next get fetches a key again through
			// LicenseHelper.
			set
			{
				if (value != null && value.Length > 0)
					rtk = value;

				if (value == "-")
					rtk = null;
			}
		}
		/// <summary>
		/// Called at the start of each public async method before the lock is taken; Config calls
		/// it only after its locally answered queries. rtk_pass is set only when CheckRuntimeKey
		/// returns normally, so a failed check is retried on the next call.
		/// </summary>
		private void RTKCheck()
		{
			if (!rtk_pass) {
				LicenseHelper.CheckRuntimeKey(49, typeof(WebForm), rtk);
				rtk_pass = true;
			}
		}

		/// <summary>
		/// Disposes the License first and then the engine. obj itself is not cleared, so later
		/// calls are stopped by the disposed flag rather than by the null check.
		/// </summary>
		private void MyDispose()
		{
			if (null != lob) 
			{
				lob.Dispose();
				lob = null;
			}
			if (null != obj)
			{
				obj.Dispose();
			}
		}
		#endregion

		/// <summary>
		/// MyDispose runs on every call, whatever disposing is, so a second Dispose disposes the
		/// engine again. base.Dispose sits in finally, so container removal and the Disposed event
		/// still happen if MyDispose throws.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			try
			{
				MyDispose();
				if (disposed == false)
				{
					disposed = true;
				}
			}
			finally
			{
				base.Dispose(disposing);
			}
		}
		#endregion

		#region Events
		/// <summary>
		/// Handlers return a Task, so each Fire method can await them one at a time in subscription
		/// order instead of running them as fire-and-forget.
		/// </summary>
		public delegate Task AsyncEventHandler<TEventArgs>(object sender, TEventArgs e);

		[Description("Fired immediately after a connection completes (or fails).")]
		public event AsyncEventHandler<WebFormConnectedEventArgs> OnConnected;
		[EditorBrowsable(EditorBrowsableState.Never)]
		public async Task FireConnected(int statusCode, string description, CancellationToken cancellationToken) {
			WebFormConnectedEventArgs e;
			if (this.OnConnected != null)
			{
				e = new WebFormConnectedEventArgs(cancellationToken);
				e.Charset = obj.GetCharset();
				e._StatusCode = statusCode;
				e._Description = description;
				objLock.IncrementActive();
				try {
					// Walking GetInvocationList awaits each handler's Task. Invoking the multicast
					// delegate directly would return only the last handler's Task.
					foreach(AsyncEventHandler<WebFormConnectedEventArgs> handler in OnConnected.GetInvocationList()){
						// A cancelled token throws OperationCanceledException before the next
						// handler runs. The catch below treats it like any handler failure and
						// reports it as an event error.
						e.CancellationToken.ThrowIfCancellationRequested();
						await InvokeHandler(() => handler(this, e));
					}
				}
				catch (Exception ex) {
					// Handler failures are wrapped with error code -1 and the event's name in the
					// message, with the original exception kept as the inner one.
					MailException ee = new MailException(ex, -1, "An unhandled error occurred in the Connected event handler: " + ex.Message);
					await ReportEventError(ee, cancellationToken);
					// The error is stored on the engine only after OnError handlers have seen it.
					obj.SetEventError(ee);
				}finally{
					// Runs even when a handler throws, so every IncrementActive is matched by one
					// DecrementActive.
					objLock.DecrementActive();
				}
			}
		}

		[Description("Fired to indicate changes in the connection state.")]
		public event AsyncEventHandler<WebFormConnectionStatusEventArgs> OnConnectionStatus;
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public async Task FireConnectionStatus(string connectionEvent, int statusCode, string description, CancellationToken cancellationToken) {
			WebFormConnectionStatusEventArgs e;
			if (this.OnConnectionStatus != null)
			{
				e = new WebFormConnectionStatusEventArgs(cancellationToken);
				e.Charset = obj.GetCharset();
				e._ConnectionEvent = connectionEvent;
				e._StatusCode = statusCode;
				e._Description = description;
				objLock.IncrementActive();
				try {
					foreach(AsyncEventHandler<WebFormConnectionStatusEventArgs> handler in OnConnectionStatus.GetInvocationList()){
						e.CancellationToken.ThrowIfCancellationRequested();
						await InvokeHandler(() => handler(this, e));
					}
				}
				catch (Exception ex) {
					MailException ee = new MailException(ex, -1, "An unhandled error occurred in the ConnectionStatus event handler: " + ex.Message);
					await ReportEventError(ee, cancellationToken);
					obj.SetEventError(ee);
				}finally{
					objLock.DecrementActive();
				}
			}
		}

		[Description("Fired when a connection is closed.")]
		public event AsyncEventHandler<WebFormDisconnectedEventArgs> OnDisconnected;
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public async Task FireDisconnected(int statusCode, string description, CancellationToken cancellationToken) {
			WebFormDisconnectedEventArgs e;
			if (this.OnDisconnected != null)
			{
				e = new WebFormDisconnectedEventArgs(cancellationToken);
				e.Charset = obj.GetCharset();
				e._StatusCode = statusCode;
				e._Description = description;
				objLock.IncrementActive();
				try {
					foreach(AsyncEventHandler<WebFormDisconnectedEventArgs> handler in OnDisconnected.GetInvocationList()){
						e.CancellationToken.ThrowIfCancellationRequested();
						await InvokeHandler(() => handler(this, e));
					}
				}
				catch (Exception ex) {
					MailException ee = new MailException(ex, -1, "An unhandled error occurred in the Disconnected event handler: " + ex.Message);
					await ReportEventError(ee, cancellationToken);
					obj.SetEventError(ee);
				}finally{
					objLock.DecrementActive();
				}
			}
		}

		[Description("This event is fired when a document finishes transferring.")]
		public event AsyncEventHandler<WebFormEndTransferEventArgs> OnEndTransfer;
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public async Task FireEndTransfer(int direction, CancellationToken cancellationToken) {
			WebFormEndTransferEventArgs e;
			if (this.OnEndTransfer != null)
			{
				e = new WebFormEndTransferEventArgs(cancellationToken);
				e.Charset = obj.GetCharset();
				e._Direction = direction;
				objLock.IncrementActive();
				try {
					foreach(AsyncEventHandler<WebFormEndTransferEventArgs> handler in OnEndTransfer.GetInvocationList()){
						e.CancellationToken.ThrowIfCancellationRequested();
						await InvokeHandler(() => handler(this, e));
					}
				}
				catch (Exception ex) {
					MailException ee = new MailException(ex, -1, "An unhandled error occurred in the EndTransfer event handler: " + ex.Message);
					await ReportEventError(ee, cancellationToken);
					obj.SetEventError(ee);
				}finally{
					objLock.DecrementActive();
				}
			}
		}

		[Description("Fired when information is available about errors during data delivery.")]
		public event AsyncEventHandler<WebFormErrorEventArgs> OnError;
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public async Task FireError(int errorCode, string description, CancellationToken cancellationToken) {
			WebFormErrorEventArgs e;
			if (this.OnError != null)
			{
				e = new WebFormErrorEventArgs(cancellationToken);
				e.Charset = obj.GetCharset();
				e._ErrorCode = errorCode;
				e._Description = description;
				objLock.IncrementActive();
				try {
					foreach(AsyncEventHandler<WebFormErrorEventArgs> handler in OnError.GetInvocationList()){
						e.CancellationToken.ThrowIfCancellationRequested();
						await InvokeHandler(() => handler(this, e));
					}
				}
				catch (Exception ex) {
					MailException ee = new MailException(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
					obj.SetEventError(ee);
				}finally{
					objLock.DecrementActive();
				}
			}
		}

		[Description("Fired every time a header line comes in.")]
		public event AsyncEventHandler<WebFormHeaderEventArgs> OnHeader;
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public async Task FireHeader(string field, string value, CancellationToken cancellationToken) {
			WebFormHeaderEventArgs e;
			if (this.OnHeader != null)
			{
				e = new WebFormHeaderEventArgs(cancellationToken);
				e.Charset = obj.GetCharset();
				e._Field = field;
				e._Value = value;
				objLock.IncrementActive();
				try {
					foreach(AsyncEventHandler<WebFormHeaderEventArgs> handler in OnHeader.GetInvocationList()){
						e.CancellationToken.ThrowIfCancellationRequested();
						await InvokeHandler(() => handler(this, e));
					}
				}
				catch (Exception ex) {
					MailException ee = new MailException(ex, -1, "An unhandled error occurred in the Header event handler: " + ex.Message);
					await ReportEventError(ee, cancellationToken);
					obj.SetEventError(ee);
				}finally{
					objLock.DecrementActive();
				}
			}
		}

		[Description("Fired once for each log message.")]
		public event AsyncEventHandler<WebFormLogEventArgs> OnLog;
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public async Task FireLog(int logLevel, string message, string logType, CancellationToken cancellationToken) {
			WebFormLogEventArgs e;
			if (this.OnLog != null)
			{
				e = new WebFormLogEventArgs(cancellationToken);
				e.Charset = obj.GetCharset();
				e._LogLevel = logLevel;
				e._Message = message;
				e._LogType = logType;
				objLock.IncrementActive();
				try {
					foreach(AsyncEventHandler<WebFormLogEventArgs> handler in OnLog.GetInvocationList()){
						e.CancellationToken.ThrowIfCancellationRequested();
						await InvokeHandler(() => handler(this, e));
					}
				}
				catch (Exception ex) {
					MailException ee = new MailException(ex, -1, "An unhandled error occurred in the Log event handler: " + ex.Message);
					await ReportEventError(ee, cancellationToken);
					obj.SetEventError(ee);
				}finally{
					objLock.DecrementActive();
				}
			}
		}

		[Description("Fired when a redirection is received from the server.")]
		public event AsyncEventHandler<WebFormRedirectEventArgs> OnRedirect;
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public async Task FireRedirect(string location, bool[] accept, CancellationToken cancellationToken) {
			WebFormRedirectEventArgs e;
			if (this.OnRedirect != null)
			{
				e = new WebFormRedirectEventArgs(cancellationToken);
				e.Charset = obj.GetCharset();
				e._Location = location;
				// Only element 0 is read, so the engine must pass an array with at least one
				// element.
				e._Accept = accept[0];
				objLock.IncrementActive();
				try {
					foreach(AsyncEventHandler<WebFormRedirectEventArgs> handler in OnRedirect.GetInvocationList()){
						e.CancellationToken.ThrowIfCancellationRequested();
						await InvokeHandler(() => handler(this, e));
					}
				}
				catch (Exception ex) {
					MailException ee = new MailException(ex, -1, "An unhandled error occurred in the Redirect event handler: " + ex.Message);
					await ReportEventError(ee, cancellationToken);
					obj.SetEventError(ee);
				}finally{
					objLock.DecrementActive();
				}
				// Written back after finally, so the value is returned even when a handler threw.
				// It is whatever the handlers had set before the failure.
				accept[0] = e._Accept;
			}
		}

		[Description("Fired for every cookie set by the server.")]
		public event AsyncEventHandler<WebFormSetCookieEventArgs> OnSetCookie;
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public async Task FireSetCookie(string name, string value, string expires, string domain, string path, bool secure, CancellationToken cancellationToken) {
			WebFormSetCookieEventArgs e;
			if (this.OnSetCookie != null)
			{
				e = new WebFormSetCookieEventArgs(cancellationToken);
				e.Charset = obj.GetCharset();
				e._Name = name;
				e._Value = value;
				e._Expires = expires;
				e._Domain = domain;
				e._Path = path;
				e._Secure = secure;
				objLock.IncrementActive();
				try {
					foreach(AsyncEventHandler<WebFormSetCookieEventArgs> handler in OnSetCookie.GetInvocationList()){
						e.CancellationToken.ThrowIfCancellationRequested();
						await InvokeHandler(() => handler(this, e));
					}
				}
				catch (Exception ex) {
					MailException ee = new MailException(ex, -1, "An unhandled error occurred in the SetCookie event handler: " + ex.Message);
					await ReportEventError(ee, cancellationToken);
					obj.SetEventError(ee);
				}finally{
					objLock.DecrementActive();
				}
			}
		}

		[Description("Fired after the server presents its certificate to the client.")]
		public event AsyncEventHandler<WebFormSSLServerAuthenticationEventArgs> OnSSLServerAuthentication;
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public async Task FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept, CancellationToken cancellationToken) {
			WebFormSSLServerAuthenticationEventArgs e;
			if (this.OnSSLServerAuthentication != null)
			{
				e = new WebFormSSLServerAuthenticationEventArgs(cancellationToken);
				e.Charset = obj.GetCharset();
				e._CertEncodedB = certEncoded;
				e._CertSubject = certSubject;
				e._CertIssuer = certIssuer;
				e._Status = status;
				e._Accept = accept[0];
				objLock.IncrementActive();
				try {
					foreach(AsyncEventHandler<WebFormSSLServerAuthenticationEventArgs> handler in OnSSLServerAuthentication.GetInvocationList()){
						e.CancellationToken.ThrowIfCancellationRequested();
						await InvokeHandler(() => handler(this, e));
					}
				}
				catch (Exception ex) {
					MailException ee = new MailException(ex, -1, "An unhandled error occurred in the SSLServerAuthentication event handler: " + ex.Message);
					await ReportEventError(ee, cancellationToken);
					obj.SetEventError(ee);
				}finally{
					objLock.DecrementActive();
				}
				// The verdict is copied back outside the try, so the engine always reads the last
				// value the handlers set.
				accept[0] = e._Accept;
			}
		}

		[Description("Fired when secure connection progress messages are available.")]
		public event AsyncEventHandler<WebFormSSLStatusEventArgs> OnSSLStatus;
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public async Task FireSSLStatus(string message, CancellationToken cancellationToken) {
			WebFormSSLStatusEventArgs e;
			if (this.OnSSLStatus != null)
			{
				e = new WebFormSSLStatusEventArgs(cancellationToken);
				e.Charset = obj.GetCharset();
				e._Message = message;
				objLock.IncrementActive();
				try {
					foreach(AsyncEventHandler<WebFormSSLStatusEventArgs> handler in OnSSLStatus.GetInvocationList()){
						e.CancellationToken.ThrowIfCancellationRequested();
						await InvokeHandler(() => handler(this, e));
					}
				}
				catch (Exception ex) {
					MailException ee = new MailException(ex, -1, "An unhandled error occurred in the SSLStatus event handler: " + ex.Message);
					await ReportEventError(ee, cancellationToken);
					obj.SetEventError(ee);
				}finally{
					objLock.DecrementActive();
				}
			}
		}

		[Description("This event is fired when a document starts transferring (after the headers).")]
		public event AsyncEventHandler<WebFormStartTransferEventArgs> OnStartTransfer;
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public async Task FireStartTransfer(int direction, CancellationToken cancellationToken) {
			WebFormStartTransferEventArgs e;
			if (this.OnStartTransfer != null)
			{
				e = new WebFormStartTransferEventArgs(cancellationToken);
				e.Charset = obj.GetCharset();
				e._Direction = direction;
				objLock.IncrementActive();
				try {
					foreach(AsyncEventHandler<WebFormStartTransferEventArgs> handler in OnStartTransfer.GetInvocationList()){
						e.CancellationToken.ThrowIfCancellationRequested();
						await InvokeHandler(() => handler(this, e));
					}
				}
				catch (Exception ex) {
					MailException ee = new MailException(ex, -1, "An unhandled error occurred in the StartTransfer event handler: " + ex.Message);
					await ReportEventError(ee, cancellationToken);
					obj.SetEventError(ee);
				}finally{
					objLock.DecrementActive();
				}
			}
		}

		[Description("Fired when the HTTP status line is received from the server.")]
		public event AsyncEventHandler<WebFormStatusEventArgs> OnStatus;
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public async Task FireStatus(string HTTPVersion, int statusCode, string description, CancellationToken cancellationToken) {
			WebFormStatusEventArgs e;
			if (this.OnStatus != null)
			{
				e = new WebFormStatusEventArgs(cancellationToken);
				e.Charset = obj.GetCharset();
				e._HTTPVersion = HTTPVersion;
				e._StatusCode = statusCode;
				e._Description = description;
				objLock.IncrementActive();
				try {
					foreach(AsyncEventHandler<WebFormStatusEventArgs> handler in OnStatus.GetInvocationList()){
						e.CancellationToken.ThrowIfCancellationRequested();
						await InvokeHandler(() => handler(this, e));
					}
				}
				catch (Exception ex) {
					MailException ee = new MailException(ex, -1, "An unhandled error occurred in the Status event handler: " + ex.Message);
					await ReportEventError(ee, cancellationToken);
					obj.SetEventError(ee);
				}finally{
					objLock.DecrementActive();
				}
			}
		}

		[Description("Fired while a document transfers (delivers document).")]
		public event AsyncEventHandler<WebFormTransferEventArgs> OnTransfer;
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public async Task FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text, CancellationToken cancellationToken) {
			WebFormTransferEventArgs e;
			if (this.OnTransfer != null)
			{
				e = new WebFormTransferEventArgs(cancellationToken);
				e.Charset = obj.GetCharset();
				e._Direction = direction;
				e._BytesTransferred = bytesTransferred;
				e._PercentDone = percentDone;
				e._TextB = text;
				objLock.IncrementActive();
				try {
					foreach(AsyncEventHandler<WebFormTransferEventArgs> handler in OnTransfer.GetInvocationList()){
						e.CancellationToken.ThrowIfCancellationRequested();
						await InvokeHandler(() => handler(this, e));
					}
				}
				catch (Exception ex) {
					MailException ee = new MailException(ex, -1, "An unhandled error occurred in the Transfer event handler: " + ex.Message);
					await ReportEventError(ee, cancellationToken);
					obj.SetEventError(ee);
				}finally{
					objLock.DecrementActive();
				}
			}
		}

		/// <summary>
		/// Lets OnError handlers see a failure from another event's handler, using the
		/// MailException's code and message. There is no cancellation check between handlers and no
		/// charset is set. Any exception from these handlers is swallowed, so the original failure
		/// is still stored on the engine afterward.
		/// </summary>
		private async Task ReportEventError(MailException ce, CancellationToken cancellationToken)
		{
			if (this.OnError != null)
			{
				WebFormErrorEventArgs args = new WebFormErrorEventArgs(cancellationToken);
				args._ErrorCode = ce.GetErrorCode();
				args._Description = ce.GetErrorMessage();
			
				try {
					foreach (AsyncEventHandler<WebFormErrorEventArgs> handler in OnError.GetInvocationList())
					{
						await InvokeHandler(() => handler(this, args));
					}
				}
				catch (System.Exception){
				}
			}
		}
		#endregion

		#region IPWorks methods (call events)
        /// <summary>
        /// When set, each event handler is started on this SynchronizationContext instead of on the
        /// thread raising the event.
        /// </summary>
        [Browsable(true)]
        [DefaultValue(null)]
		[Description("If set to a valid Control, all event calls are synchronized through it.")]
		public SynchronizationContext InvokeThrough
		{
			get { return this.invoker; }
			set { this.invoker = value; }
		}
		private SynchronizationContext invoker;

		/// <summary>
		/// Runs one handler, moving it onto InvokeThrough when required. The outer task of the
		/// TaskCompletionSource completes when the posted callback has started the handler. The
		/// double await then waits for the handler's own Task. RunContinuationsAsynchronously keeps
		/// this method's continuation from running inside the posted callback. A synchronous throw
		/// from the handler is captured with TrySetException.
		/// </summary>
		private async Task InvokeHandler(System.Func<Task> invoke)
		{
			SynchronizationContext syncContext = invoker;
			// When the caller is already on the target context, or none is set, the handler runs
			// inline and nothing is posted.
			if (syncContext != null && syncContext != SynchronizationContext.Current)
			{
				TaskCompletionSource<Task> posted = new TaskCompletionSource<Task>(TaskCreationOptions.RunContinuationsAsynchronously);
				syncContext.Post(delegate(object state)
				{
					try
					{
						posted.TrySetResult(invoke());
					}
					catch(Exception ex)
					{
						posted.TrySetException(ex);
					}
				}, null);
				await await posted.Task;
			}
			else
			{
				await invoke();
			}
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// Passes straight through to the engine's own sync-root getter and setter.
		/// </summary>
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public object SyncRoot
		{
			get { return obj.GetSyncRoot(); }
			set { obj.SetSyncRoot(value); }
		}
		/// <summary>
		/// Reads and writes the engine's content-encoding value. As in every accessor here, a
		/// MailException is rethrown as IPWorksException tagged "WebForm", and other exception
		/// types pass through unchanged.
		/// </summary>
		[DefaultValue(@"")]
		[Category("WebForm")]
		[Description("This property includes a list of acceptable MIME types for the request.")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string Accept
		{
			get {
				try
				{
					return obj.GetContentEncoding();
				}
				catch(MailException ef)
				{
					throw new IPWorksException(ef, "WebForm");
				}
			}
			set {
				try
				{
					obj.SetContentEncoding(value);
				}
				catch(MailException ee)
				{
					throw new IPWorksException(ee, "WebForm");
				}
			}
		}

		/// <summary>
		/// The getter reads the engine's authorization header value, and the setter stores through
		/// SetAuthorization.
		/// </summary>
		[DefaultValue(@"")]
		[Category("WebForm")]
		[Description("This property includes the Authorization string to be sent to the server.")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string Authorization
		{
			get {
				try
				{
					return obj.GetAuthorizationHeader();
				}
				catch(MailException ef)
				{
					throw new IPWorksException(ef, "WebForm");
				}
			}
			set {
				try
				{
					obj.SetAuthorization(value);
				}
				catch(MailException ee)
				{
					throw new IPWorksException(ee, "WebForm");
				}
			}
		}

		/// <summary>
		/// Converts the enum to and from the engine's int with plain casts. No range check is made
		/// here, so an undefined enum value reaches the engine as its number.
		/// </summary>
		[DefaultValue(WebFormAuthSchemes.authBasic)]
		[Category("WebForm")]
		[Description("This property specifies the authentication scheme to use when server authentication is required.")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public WebFormAuthSchemes AuthScheme
		{
			get {
				try
				{
					return (WebFormAuthSchemes) obj.GetAuthScheme();
				}
				catch(MailException ef)
				{
					throw new IPWorksException(ef, "WebForm");
				}
			}
			set {
				try
				{
					obj.SetAuthScheme((int) value);
				}
				catch(MailException ee)
				{
					throw new IPWorksException(ee, "WebForm");
				}
			}
		}

		/// <summary>
		/// Read-only. The value comes from the engine's IsHttp2Available.
		/// </summary>
		[ReadOnly(true)]
		[DefaultValue(false)]
		[Category("WebForm")]
		[Description("Whether the component is connected.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool Connected
		{
			get {
				try
				{
					return obj.IsHttp2Available();
				}
				catch(MailException ef)
				{
					throw new IPWorksException(ef, "WebForm");
				}
			}
		}

		/// <summary>
		/// The getter reads GetUserAgent2 and the setter writes SetUserAgent on the engine.
		/// </summary>
		[DefaultValue(@"")]
		[Category("WebForm")]
		[Description("This property includes the content type for posts and puts.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string ContentType
		{
			get {
				try
				{
					return obj.GetUserAgent2();
				}
				catch(MailException ef)
				{
					throw new IPWorksException(ef, "WebForm");
				}
			}
			set {
				try
				{
					obj.SetUserAgent(value);
				}
				catch(MailException ee)
				{
					throw new IPWorksException(ee, "WebForm");
				}
			}
		}

		/// <summary>
		/// Each read builds a new list wrapper over the engine's cookies with the flag false, so
		/// two reads give different wrapper objects.
		/// </summary>
		[Category("WebForm")]
		[Description("A collection of cookies.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public HTTPCookieList Cookies
		{
			get {
				try
				{
					return new HTTPCookieList(obj.GetCookies(), false);
				}
				catch(MailException ef)
				{
					throw new IPWorksException(ef, "WebForm");
				}
			}
		}

		/// <summary>
		/// Stored as an int on the engine through plain casts in both directions.
		/// </summary>
		[DefaultValue(WebFormEncodings.encURLEncoding)]
		[Category("WebForm")]
		[Description("This property determines the encoding type for the form data.")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public WebFormEncodings Encoding
		{
			get {
				try
				{
					return (WebFormEncodings) obj.GetEncodingMode();
				}
				catch(MailException ef)
				{
					throw new IPWorksException(ef, "WebForm");
				}
			}
			set {
				try
				{
					obj.SetEncodingMode((int) value);
				}
				catch(MailException ee)
				{
					throw new IPWorksException(ee, "WebForm");
				}
			}
		}

		/// <summary>
		/// The getter wraps the engine's settings in a new Firewall on each read, or returns null
		/// when the engine has none. The setter unwraps the value, and null passes through as null.
		/// </summary>
		[Category("WebForm")]
		[Description("A set of properties related to firewall access.")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public Firewall Firewall
		{
			get {
				try
				{
					FirewallSettings sinst = obj.GetFirewall();
					return sinst == null ? null : new Firewall(sinst);
				}
				catch(MailException ef)
				{
					throw new IPWorksException(ef, "WebForm");
				}
			}
			set {
				try
				{
					obj.SetFirewall(value==null?null:value.Unwrap());
				}
				catch(MailException ee)
				{
					throw new IPWorksException(ee, "WebForm");
				}
			}
		}
		/// <summary>
		/// Found by the designer through the ShouldSerialize naming convention. Firewall settings
		/// are persisted only when the engine has some.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeFirewall() { return Firewall != null; }

		/// <summary>
		/// Redirect handling is stored on the engine as an int. The constructor's initial 0 lines
		/// up with the frNever default named in the attribute.
		/// </summary>
		[DefaultValue(WebFormFollowRedirects.frNever)]
		[Category("WebForm")]
		[Description("Determines what happens when the server issues a redirect.")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public WebFormFollowRedirects FollowRedirects
		{
			get {
				try
				{
					return (WebFormFollowRedirects) obj.GetRedirectMode();
				}
				catch(MailException ef)
				{
					throw new IPWorksException(ef, "WebForm");
				}
			}
			set {
				try
				{
					obj.SetRedirectMode((int) value);
				}
				catch(MailException ee)
				{
					throw new IPWorksException(ee, "WebForm");
				}
			}
		}

		/// <summary>
		/// Each read builds a new wrapper over the engine's form variables with the flag false.
		/// </summary>
		[Category("WebForm")]
		[Description("This property includes the form variables for the current request.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public FormVarList FormVars
		{
			get {
				try
				{
					return new FormVarList(obj.GetFormVars(), false);
				}
				catch(MailException ef)
				{
					throw new IPWorksException(ef, "WebForm");
				}
			}
		}

		/// <summary>
		/// Backed by the engine's request-method getter and setter.
		/// </summary>
		[DefaultValue(@"")]
		[Category("WebForm")]
		[Description("This property includes the email address of the HTTP agent (optional).")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string From
		{
			get {
				try
				{
					return obj.GetRequestMethod();
				}
				catch(MailException ef)
				{
					throw new IPWorksException(ef, "WebForm");
				}
			}
			set {
				try
				{
					obj.SetRequestMethod(value);
				}
				catch(MailException ee)
				{
					throw new IPWorksException(ee, "WebForm");
				}
			}
		}

		/// <summary>
		/// Read-only. The value comes from the engine's IsAuthNone.
		/// </summary>
		[ReadOnly(true)]
		[DefaultValue(true)]
		[Category("WebForm")]
		[Description("The current status of the component.")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool Idle
		{
			get {
				try
				{
					return obj.IsAuthNone();
				}
				catch(MailException ef)
				{
					throw new IPWorksException(ef, "WebForm");
				}
			}
		}

		/// <summary>
		/// Stored on the engine as a path string. The constructor starts it as "", matching the
		/// attribute default.
		/// </summary>
		[DefaultValue(@"")]
		[Category("WebForm")]
		[Description("This property includes the path to a local file for downloading. If the file exists, it is overwritten.")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string LocalFile
		{
			get {
				try
				{
					return obj.GetLocalFile();
				}
				catch(MailException ef)
				{
					throw new IPWorksException(ef, "WebForm");
				}
			}
			set {
				try
				{
					obj.SetLocalFile(value);
				}
				catch(MailException ee)
				{
					throw new IPWorksException(ee, "WebForm");
				}
			}
		}

		/// <summary>
		/// Browsable but hidden from designer code serialization, so a value typed in the property
		/// grid is not persisted.
		/// </summary>
		[DefaultValue(@"")]
		[Category("WebForm")]
		[Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string LocalHost
		{
			get {
				try
				{
					return obj.GetLocalHost();
				}
				catch(MailException ef)
				{
					throw new IPWorksException(ef, "WebForm");
				}
			}
			set {
				try
				{
					obj.SetLocalHost(value);
				}
				catch(MailException ee)
				{
					throw new IPWorksException(ee, "WebForm");
				}
			}
		}

		/// <summary>
		/// Backed by the engine's cookie-value getter and setter.
		/// </summary>
		[DefaultValue(@"")]
		[Category("WebForm")]
		[Description("Other headers as determined by the user (optional).")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string OtherHeaders
		{
			get {
				try
				{
					return obj.GetCookieValue();
				}
				catch(MailException ef)
				{
					throw new IPWorksException(ef, "WebForm");
				}
			}
			set {
				try
				{
					obj.SetCookieValue(value);
				}
				catch(MailException ee)
				{
					throw new IPWorksException(ee, "WebForm");
				}
			}
		}

		/// <summary>
		/// Each read builds a new HeaderList over the engine's headers. It passes true where the
		/// Cookies and FormVars wrappers pass false.
		/// </summary>
		[Category("WebForm")]
		[Description("This property includes a collection of headers returned from the last request.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public HeaderList ParsedHeaders
		{
			get {
				try
				{
					return new HeaderList(obj.GetHeaders(), true);
				}
				catch(MailException ef)
				{
					throw new IPWorksException(ef, "WebForm");
				}
			}
		}

		/// <summary>
		/// Stored on the engine as given; the constructor starts it as "".
		/// </summary>
		[DefaultValue(@"")]
		[Category("WebForm")]
		[Description("This property includes a password if authentication is to be used.")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string Password
		{
			get {
				try
				{
					return obj.GetPassword();
				}
				catch(MailException ef)
				{
					throw new IPWorksException(ef, "WebForm");
				}
			}
			set {
				try
				{
					obj.SetPassword(value);
				}
				catch(MailException ee)
				{
					throw new IPWorksException(ee, "WebForm");
				}
			}
		}

		/// <summary>
		/// Same wrapping as Firewall: a new Proxy per read, or null when the engine has no proxy
		/// state; the setter unwraps, and null passes through.
		/// </summary>
		[Category("WebForm")]
		[Description("A set of properties related to proxy access.")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public Proxy Proxy
		{
			get {
				try
				{
					ProxySettings sinst = obj.GetProxyState();
					return sinst == null ? null : new Proxy(sinst);
				}
				catch(MailException ef)
				{
					throw new IPWorksException(ef, "WebForm");
				}
			}
			set {
				try
				{
					obj.SetProxyState(value==null?null:value.Unwrap());
				}
				catch(MailException ee)
				{
					throw new IPWorksException(ee, "WebForm");
				}
			}
		}
		/// <summary>
		/// Proxy settings are persisted by the designer only when the engine reports some.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeProxy() { return Proxy != null; }

		/// <summary>
		/// Backed by the engine's referrer getter and setter.
		/// </summary>
		[DefaultValue(@"")]
		[Category("WebForm")]
		[Description("This property includes the referer URL/document (optional).")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string Referer
		{
			get {
				try
				{
					return obj.GetReferrer();
				}
				catch(MailException ef)
				{
					throw new IPWorksException(ef, "WebForm");
				}
			}
			set {
				try
				{
					obj.SetReferrer(value);
				}
				catch(MailException ee)
				{
					throw new IPWorksException(ee, "WebForm");
				}
			}
		}

		/// <summary>
		/// Wraps the engine's accept-certificate object in a new Certificate on each read. The
		/// setter unwraps, and null clears it.
		/// </summary>
		[Category("WebForm")]
		[Description("Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Editor("nsoftware.async.IPWorks.CertificateUITypeEditor, nsoftware.IPWorks.Design, Version=26.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		public Certificate SSLAcceptServerCert
		{
			get {
				try
				{
					Certificate2 sinst = obj.GetAcceptServerCert();
					return sinst == null ? null : new Certificate(sinst);
				}
				catch(MailException ef)
				{
					throw new IPWorksException(ef, "WebForm");
				}
			}
			set {
				try
				{
					obj.SetAcceptServerCert(value==null?null:value.Unwrap());
				}
				catch(MailException ee)
				{
					throw new IPWorksException(ee, "WebForm");
				}
			}
		}
		/// <summary>
		/// Persisted only while a certificate is set.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLAcceptServerCert() { return SSLAcceptServerCert != null; }

		/// <summary>
		/// Wraps the engine's client certificate the same way as SSLAcceptServerCert.
		/// </summary>
		[Category("WebForm")]
		[Description("The certificate to be used during Secure Sockets Layer (SSL) negotiation.")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Editor("nsoftware.async.IPWorks.CertificateUITypeEditor, nsoftware.IPWorks.Design, Version=26.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		public Certificate SSLCert
		{
			get {
				try
				{
					Certificate2 sinst = obj.GetSslCert();
					return sinst == null ? null : new Certificate(sinst);
				}
				catch(MailException ef)
				{
					throw new IPWorksException(ef, "WebForm");
				}
			}
			set {
				try
				{
					obj.SetSslCert(value==null?null:value.Unwrap());
				}
				catch(MailException ee)
				{
					throw new IPWorksException(ee, "WebForm");
				}
			}
		}
		/// <summary>
		/// Persisted only while a client certificate is set.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLCert() { return SSLCert != null; }

		/// <summary>
		/// The provider choice is kept as an int; the constructor initializes it to 0.
		/// </summary>
		[DefaultValue(WebFormSSLProviders.sslpAutomatic)]
		[Category("WebForm")]
		[Description("The Secure Sockets Layer/Transport Layer Security (SSL/TLS) implementation to use.")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public WebFormSSLProviders SSLProvider
		{
			get {
				try
				{
					return (WebFormSSLProviders) obj.GetSslProvider();
				}
				catch(MailException ef)
				{
					throw new IPWorksException(ef, "WebForm");
				}
			}
			set {
				try
				{
					obj.SetSslProvider((int) value);
				}
				catch(MailException ee)
				{
					throw new IPWorksException(ee, "WebForm");
				}
			}
		}

		/// <summary>
		/// Read-only view of the engine's server certificate, wrapped in a new Certificate per
		/// read, or null when none.
		/// </summary>
		[ReadOnly(true)]
		[Category("WebForm")]
		[Description("The server certificate for the last established connection.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(true)]
		public Certificate SSLServerCert
		{
			get {
				try
				{
					Certificate2 sinst = obj.GetServerCert();
					return sinst == null ? null : new Certificate(sinst);
				}
				catch(MailException ef)
				{
					throw new IPWorksException(ef, "WebForm");
				}
			}
		}
		/// <summary>
		/// Always false, so the server certificate never lands in designer-generated code.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLServerCert() { return false; }
		/// <summary>
		/// Read-only text straight from the engine's status-line getter.
		/// </summary>
		[ReadOnly(true)]
		[DefaultValue(@"")]
		[Category("WebForm")]
		[Description("This property is the first line of the last server response.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string StatusLine
		{
			get {
				try
				{
					return obj.GetStatusLine();
				}
				catch(MailException ef)
				{
					throw new IPWorksException(ef, "WebForm");
				}
			}
		}

		/// <summary>
		/// No range check is done here; the value goes to the engine as given. The 60 in the
		/// attribute matches the constructor's initial value.
		/// </summary>
		[DefaultValue(60)]
		[Category("WebForm")]
		[Description("The timeout for the component.")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public int Timeout
		{
			get {
				try
				{
					return obj.GetTimeout();
				}
				catch(MailException ef)
				{
					throw new IPWorksException(ef, "WebForm");
				}
			}
			set {
				try
				{
					obj.SetTimeout(value);
				}
				catch(MailException ee)
				{
					throw new IPWorksException(ee, "WebForm");
				}
			}
		}
		/// <summary>
		/// Returns the engine's body bytes from GetRequestBody without decoding.
		/// </summary>
		[ReadOnly(true)]
		[Category("WebForm")]
		[Description("This property includes the contents of the last response from the server.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public byte[] TransferredDataB
		{
			get {
				try
				{
					return obj.GetRequestBody();
				}
				catch(MailException ef)
				{
					throw new IPWorksException(ef, "WebForm");
				}
			}
		}

		/// <summary>
		/// Decodes the same bytes as TransferredDataB with the engine's current charset, read at
		/// the moment of the call.
		/// </summary>
		[DefaultValue(@"")]
		[Category("WebForm")]
		[Description("This property includes the contents of the last response from the server.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string TransferredData
		{
			get {
				try
				{
					return TextCodec.DecodeText(obj.GetRequestBody(), obj.GetCharset());
				}
				catch(MailException ef)
				{
					throw new IPWorksException(ef, "WebForm");
				}
			}
		}

		/// <summary>
		/// A long backed by the engine's range-offset getter and setter, starting at 0.
		/// </summary>
		[DefaultValue(0L)]
		[Category("WebForm")]
		[Description("This property specifies the maximum amount of data to be transferred.")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public long TransferredDataLimit
		{
			get {
				try
				{
					return obj.GetRangeOffset();
				}
				catch(MailException ef)
				{
					throw new IPWorksException(ef, "WebForm");
				}
			}
			set {
				try
				{
					obj.SetRangeOffset(value);
				}
				catch(MailException ee)
				{
					throw new IPWorksException(ee, "WebForm");
				}
			}
		}
		/// <summary>
		/// Read-only raw header text from the engine's GetRawData.
		/// </summary>
		[ReadOnly(true)]
		[DefaultValue(@"")]
		[Category("WebForm")]
		[Description("The full set of headers as received from the server.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string TransferredHeaders
		{
			get {
				try
				{
					return obj.GetRawData();
				}
				catch(MailException ef)
				{
					throw new IPWorksException(ef, "WebForm");
				}
			}
		}

		/// <summary>
		/// The setter hands the value to the engine's NavigateTo. The getter reads GetCurrentUrl.
		/// </summary>
		[DefaultValue(@"")]
		[Category("WebForm")]
		[Description("This property specifies the URL to post information to.")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string URL
		{
			get {
				try
				{
					return obj.GetCurrentUrl();
				}
				catch(MailException ef)
				{
					throw new IPWorksException(ef, "WebForm");
				}
			}
			set {
				try
				{
					obj.NavigateTo(value);
				}
				catch(MailException ee)
				{
					throw new IPWorksException(ee, "WebForm");
				}
			}
		}

		/// <summary>
		/// Stored on the engine as the username; the constructor starts it as "".
		/// </summary>
		[DefaultValue(@"")]
		[Category("WebForm")]
		[Description("This property includes a user name if authentication is to be used.")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string User
		{
			get {
				try
				{
					return obj.GetUsername();
				}
				catch(MailException ef)
				{
					throw new IPWorksException(ef, "WebForm");
				}
			}
			set {
				try
				{
					obj.SetUsername(value);
				}
				catch(MailException ee)
				{
					throw new IPWorksException(ee, "WebForm");
				}
			}
		}
		#endregion

		#region Public Methods

		/// <summary>
		///   Adds a cookie to the Cookies Collection.
		/// </summary>
		/// <param name="cookieName">The name of the cookie.</param>
		/// <param name="cookieValue">The value of the cookie.</param>
		public Task AddCookie(string cookieName, string cookieValue) {
			// Runs the cancellable overload with CancellationToken.None, so it can only end by
			// completing or failing.
			return AddCookie(cookieName, cookieValue, CancellationToken.None);
		}
		/// <summary>
		///   Adds a cookie to the Cookies Collection.
		/// </summary>
		/// <param name="cookieName">The name of the cookie.</param>
		/// <param name="cookieValue">The value of the cookie.</param>
		public async Task AddCookie(string cookieName, string cookieValue, CancellationToken cancellationToken) {
			// The disposed flag is tested first, then the engine reference is copied into localObj
			// so every later step uses the same instance even if obj changes.
			if (this.disposed) throw new System.ObjectDisposedException("WebForm");

			FormRequest localObj = this.obj;
			if(localObj == null) {
				throw new System.ObjectDisposedException("WebForm");
			}
			// Licensing is enforced before waiting on the lock. A failed check is never left
			// waiting in the lock queue.
			RTKCheck();
			// WaitForLockAsync reports whether the lock was entered. Only then is the key acquired
			// and the token set and later cleared. When it reports false, the engine call still
			// runs, without those steps.
			bool entered = await this.objLock.WaitForLockAsync(cancellationToken);
			if(entered) this.objLock.AcquireKey();
			try
			{
				// Handing the token to the engine lets the engine operation observe cancellation
				// of this call.
				if(entered) localObj.SetCancellationToken(cancellationToken);
				await localObj.SetCookieAsync(cookieName, cookieValue);
			}
			catch (MailException ee)
			{
				// A TaskCanceledException anywhere inside the MailException surfaces as itself, so
				// callers see cancellation rather than an IPWorksException.
				CheckCancelException(ee);
				throw new IPWorksException(ee, "WebForm");
			}
			finally
			{
				// The token is cleared so a later call without one does not inherit it. This is
				// skipped if the component was disposed during the call. ReleaseCurrentKey
				// receives entered so it knows whether a key was taken.
				if(entered && !this.disposed) localObj.SetCancellationToken(CancellationToken.None);
				this.objLock.ReleaseCurrentKey(entered);
			}
		}

		/// <summary>
		///   Adds a form variable.
		/// </summary>
		/// <param name="varName">The name of the variable.</param>
		/// <param name="varValue">The value of the variable.</param>
		public Task AddFormVar(string varName, string varValue) {
			// Runs the cancellable overload with CancellationToken.None.
			return AddFormVar(varName, varValue, CancellationToken.None);
		}
		/// <summary>
		///   Adds a form variable.
		/// </summary>
		/// <param name="varName">The name of the variable.</param>
		/// <param name="varValue">The value of the variable.</param>
		public async Task AddFormVar(string varName, string varValue, CancellationToken cancellationToken) {
			// Follows the same disposal, license and lock sequence as AddCookie, then awaits the
			// engine's AddFormVarAsync.
			if (this.disposed) throw new System.ObjectDisposedException("WebForm");

			FormRequest localObj = this.obj;
			if(localObj == null) {
				throw new System.ObjectDisposedException("WebForm");
			}
			RTKCheck();
			bool entered = await this.objLock.WaitForLockAsync(cancellationToken);
			if(entered) this.objLock.AcquireKey();
			try
			{
				if(entered) localObj.SetCancellationToken(cancellationToken);
				await localObj.AddFormVarAsync(varName, varValue);
			}
			catch (MailException ee)
			{
				CheckCancelException(ee);
				throw new IPWorksException(ee, "WebForm");
			}
			finally
			{
				if(entered && !this.disposed) localObj.SetCancellationToken(CancellationToken.None);
				this.objLock.ReleaseCurrentKey(entered);
			}
		}

		/// <summary>
		///   Sets or retrieves a configuration setting.
		/// </summary>
		/// <param name="configurationString">A configuration setting (and value) that you wish to set, or retrieve.</param>
		public Task<string> Config(string configurationString) {
			// Runs the cancellable overload with CancellationToken.None.
			return Config(configurationString, CancellationToken.None);
		}
		/// <summary>
		///   Sets or retrieves a configuration setting.
		/// </summary>
		/// <param name="configurationString">A configuration setting (and value) that you wish to set, or retrieve.</param>
		public async Task<string> Config(string configurationString, CancellationToken cancellationToken) {
			// Disposal is still checked before the locally answered queries, so a disposed
			// component throws even for them.
			if (this.disposed) throw new System.ObjectDisposedException("WebForm");

			FormRequest localObj = this.obj;
			if(localObj == null) {
				throw new System.ObjectDisposedException("WebForm");
			}

			// These four exact, case-sensitive keys are answered without the lock or RTKCheck. For
			// example, "BuildInfo" returns the build string here, while "buildinfo" falls through
			// to the engine.
			if(configurationString == "NodeID"){
				return NodeIdProvider.GetNodeId();
			}
			if(configurationString == "BuildInfo"){
				return "26.0.9785";
			}
			if(configurationString == "MajorVersion"){
				return "26";
			}
			if(configurationString == "LicenseInfo"){
				return LicenseHelper.GetLicenseInfo(49, typeof(WebForm), rtk, "");
			}
			// Matched case-insensitively after trimming, and only when an '=' appears after the
			// first character. For example, "UseFIPSCompliantAPI=true" enables FIPS mode through
			// LicenseHelper and is then still passed to the engine, while a bare
			// "UseFIPSCompliantAPI" query only reaches the engine. A null string yields false here
			// and continues on to the engine.
			if(configurationString?.Trim().StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) == true
				&& configurationString.IndexOf('=') > 0){
				LicenseHelper.EnableFips(rtk);
			}
			RTKCheck();
			bool entered = await this.objLock.WaitForLockAsync(cancellationToken);
			if(entered) this.objLock.AcquireKey();
			try
			{
				if(entered) localObj.SetCancellationToken(cancellationToken);
				// The engine's reply to the setting string is returned as is, after the same
				// locking steps as the other methods.
				return await localObj.ConfigAsync(configurationString);
			}
			catch (MailException ee)
			{
				CheckCancelException(ee);
				throw new IPWorksException(ee, "WebForm");
			}
			finally
			{
				if(entered && !this.disposed) localObj.SetCancellationToken(CancellationToken.None);
				this.objLock.ReleaseCurrentKey(entered);
			}
		}
		/// <summary>
		///   This method processes events waiting in the event queue.
		/// </summary>
		public Task DoEvents() {
			// Runs the cancellable overload with CancellationToken.None.
			return DoEvents(CancellationToken.None);
		}
		/// <summary>
		///   This method processes events waiting in the event queue.
		/// </summary>
		public async Task DoEvents(CancellationToken cancellationToken) {
			// Same guard, license and lock sequence as AddCookie, around the engine's
			// DoEventsAsync.
			if (this.disposed) throw new System.ObjectDisposedException("WebForm");

			FormRequest localObj = this.obj;
			if(localObj == null) {
				throw new System.ObjectDisposedException("WebForm");
			}
			RTKCheck();
			bool entered = await this.objLock.WaitForLockAsync(cancellationToken);
			if(entered) this.objLock.AcquireKey();
			try
			{
				if(entered) localObj.SetCancellationToken(cancellationToken);
				await localObj.DoEventsAsync();
			}
			catch (MailException ee)
			{
				CheckCancelException(ee);
				throw new IPWorksException(ee, "WebForm");
			}
			finally
			{
				if(entered && !this.disposed) localObj.SetCancellationToken(CancellationToken.None);
				this.objLock.ReleaseCurrentKey(entered);
			}
		}

		/// <summary>
		///   This method interrupts any outstanding operations.
		/// </summary>
		public Task Interrupt() {
			// Runs the cancellable overload with CancellationToken.None.
			return Interrupt(CancellationToken.None);
		}
		/// <summary>
		///   This method interrupts any outstanding operations.
		/// </summary>
		public async Task Interrupt(CancellationToken cancellationToken) {
			// Takes objLock like every other method, then awaits the engine's CloseAsync2.
			if (this.disposed) throw new System.ObjectDisposedException("WebForm");

			FormRequest localObj = this.obj;
			if(localObj == null) {
				throw new System.ObjectDisposedException("WebForm");
			}
			RTKCheck();
			bool entered = await this.objLock.WaitForLockAsync(cancellationToken);
			if(entered) this.objLock.AcquireKey();
			try
			{
				if(entered) localObj.SetCancellationToken(cancellationToken);
				await localObj.CloseAsync2();
			}
			catch (MailException ee)
			{
				CheckCancelException(ee);
				throw new IPWorksException(ee, "WebForm");
			}
			finally
			{
				if(entered && !this.disposed) localObj.SetCancellationToken(CancellationToken.None);
				this.objLock.ReleaseCurrentKey(entered);
			}
		}

		/// <summary>
		///   This method resets the component's properties to their default values.
		/// </summary>
		public Task Reset() {
			// Runs the cancellable overload with CancellationToken.None.
			return Reset(CancellationToken.None);
		}
		/// <summary>
		///   This method resets the component's properties to their default values.
		/// </summary>
		public async Task Reset(CancellationToken cancellationToken) {
			// Same guarded sequence as the other methods, awaiting the engine's InterruptAsync.
			if (this.disposed) throw new System.ObjectDisposedException("WebForm");

			FormRequest localObj = this.obj;
			if(localObj == null) {
				throw new System.ObjectDisposedException("WebForm");
			}
			RTKCheck();
			bool entered = await this.objLock.WaitForLockAsync(cancellationToken);
			if(entered) this.objLock.AcquireKey();
			try
			{
				if(entered) localObj.SetCancellationToken(cancellationToken);
				await localObj.InterruptAsync();
			}
			catch (MailException ee)
			{
				CheckCancelException(ee);
				throw new IPWorksException(ee, "WebForm");
			}
			finally
			{
				if(entered && !this.disposed) localObj.SetCancellationToken(CancellationToken.None);
				this.objLock.ReleaseCurrentKey(entered);
			}
		}
		/// <summary>
		///   Submits a POST to the server.
		/// </summary>
		public Task Submit() {
			// Runs the cancellable overload with CancellationToken.None.
			return Submit(CancellationToken.None);
		}
		/// <summary>
		///   Submits a POST to the server.
		/// </summary>
		public async Task Submit(CancellationToken cancellationToken) {
			// Same guarded sequence, awaiting the engine's UseMultipartAsync. Cancellation reaches
			// the engine only through the token set just before that call.
			if (this.disposed) throw new System.ObjectDisposedException("WebForm");

			FormRequest localObj = this.obj;
			if(localObj == null) {
				throw new System.ObjectDisposedException("WebForm");
			}
			RTKCheck();
			bool entered = await this.objLock.WaitForLockAsync(cancellationToken);
			if(entered) this.objLock.AcquireKey();
			try
			{
				if(entered) localObj.SetCancellationToken(cancellationToken);
				await localObj.UseMultipartAsync();
			}
			catch (MailException ee)
			{
				CheckCancelException(ee);
				throw new IPWorksException(ee, "WebForm");
			}
			finally
			{
				if(entered && !this.disposed) localObj.SetCancellationToken(CancellationToken.None);
				this.objLock.ReleaseCurrentKey(entered);
			}
		}

		/// <summary>
		///   Posts a form to the server with a URL parameter.
		/// </summary>
		/// <param name="URL">The URL to post to.</param>
		public Task SubmitTo(string URL) {
			// Runs the cancellable overload with CancellationToken.None.
			return SubmitTo(URL, CancellationToken.None);
		}
		/// <summary>
		///   Posts a form to the server with a URL parameter.
		/// </summary>
		/// <param name="URL">The URL to post to.</param>
		public async Task SubmitTo(string URL, CancellationToken cancellationToken) {
			// Same guarded sequence, passing URL unchanged to the engine's SetBoundaryAsync.
			if (this.disposed) throw new System.ObjectDisposedException("WebForm");

			FormRequest localObj = this.obj;
			if(localObj == null) {
				throw new System.ObjectDisposedException("WebForm");
			}
			RTKCheck();
			bool entered = await this.objLock.WaitForLockAsync(cancellationToken);
			if(entered) this.objLock.AcquireKey();
			try
			{
				if(entered) localObj.SetCancellationToken(cancellationToken);
				await localObj.SetBoundaryAsync(URL);
			}
			catch (MailException ee)
			{
				CheckCancelException(ee);
				throw new IPWorksException(ee, "WebForm");
			}
			finally
			{
				if(entered && !this.disposed) localObj.SetCancellationToken(CancellationToken.None);
				this.objLock.ReleaseCurrentKey(entered);
			}
		}

		#endregion

		#region Private Methods
		/// <summary>
		/// Returns the static httpCtx when set, otherwise the result of GetHttpContextBase. Any
		/// exception turns into null, so the constructor's check never throws from here.
		/// </summary>
		private static object GetHttpContext()
		{
			try
			{
				if (httpCtx != null)
					return httpCtx;
				else
					return GetHttpContextBase();
			}
			catch
			{
				return null;
			}
		}

		private static object GetHttpContextBase()
		{
			return null;
		}
		
		/// <summary>
		/// Walks the exception and its InnerException chain and rethrows the first
		/// TaskCanceledException it finds. Other OperationCanceledException types do not match. The
		/// throw statement resets that exception's stack trace.
		/// </summary>
		private void CheckCancelException(System.Exception e)
		{
			while(e!= null)
			{
				if(e is TaskCanceledException)
					throw e;
				e = e.InnerException;
			}
		}

		/// <summary>
		/// Static, so it is shared by every instance. GetHttpContext returns it whenever it is
		/// non-null.
		/// </summary>
		private static object httpCtx = null;
		#endregion
	}
}
