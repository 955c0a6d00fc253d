/*
 * Wraps a CertificateTools.OAuthClient as a .NET Component that exposes OAuth client settings as
 * properties, OAuth operations as methods and client activity as events. The constructor registers
 * the component with an optional container, creates the client with default settings and then
 * validates a license, either through a supplied runtime key or through LicenseManager. Properties
 * and methods forward to the client and rethrow its NativeException as the component's own
 * exception type, with "OAuth" as the source; every method first runs RTKCheck. The client calls
 * back into the public Fire methods, which build an args object, run the subscribed handlers and
 * hand any handler exception back to the client through SetEventError. Dispose releases the stored
 * license and then the client.
 */
using System;
using System.Threading;
using System.ComponentModel;
using System.ComponentModel.Design;

namespace nsoftware.IPWorks
{
    /// <summary>
    /// OnTransfer is the event a designer selects by default, and the LicenseProvider attribute
    /// names OAuthExtraValues as the provider consulted by the LicenseManager.Validate calls in the
    /// constructor.
    /// </summary>
    [DefaultEvent("OnTransfer")]
    [System.ComponentModel.LicenseProvider(typeof(OAuthExtraValues))]
    public class OAuth : System.ComponentModel.Component, CertificateTools.IBrowserEventListener, CertificateTools.ISslEventListener
    {
        /// <summary>
        /// GetHttpContext returns this static value before it tries GetHttpContextBase; while it is
        /// null, the fallback decides the result.
        /// </summary>
        private static object httpCtx = null;
        /// <summary>
        /// Its result chooses the constructor's licensing branch: a non-null context at run time
        /// selects the temporary runtime license context, while null selects the plain Validate
        /// call. Any exception during the lookup also yields null.
        /// </summary>
        private static object GetHttpContext()
		{
            try { return httpCtx ?? GetHttpContextBase(); }
            catch { return null; }
		}

        /// <summary>
        /// Returns null as shown, so whenever httpCtx is also null, GetHttpContext returns null.
        /// </summary>
        private static object GetHttpContextBase()
        {
            return null;
        }

        /// <summary>
        /// The same object is passed to LockContext and UnlockContext, because LicenseManager only
        /// unlocks a context with the key that locked it.
        /// </summary>
        private static readonly object licenseManagerLock = new object();
        /// <summary>
        /// The native client that every property, method and Fire method goes through; it is
        /// created in the constructor with this instance as its event listener and syncObj as its
        /// shared lock.
        /// </summary>
        CertificateTools.OAuthClient obj;
        /// <summary>
        /// Handed to the client at construction and locked by InvokeEvent while it waits for a
        /// posted handler to finish.
        /// </summary>
        private object syncObj;

        /// <summary>
        /// rtk holds the runtime key from the constructor or the RuntimeLicense setter; rtk_pass
        /// records that CheckRuntimeKey has succeeded, so RTKCheck validates at most once per
        /// instance.
        /// </summary>
        private string rtk; private bool rtk_pass;
        /// <summary>
        /// Set only on the constructor's final Validate path; the other licensing paths leave it
        /// null, and MyDispose releases it.
        /// </summary>
        private System.ComponentModel.License lob;

		/// <summary>
		/// A null container leaves the component unsited, and a null key makes the constructor fall
		/// through to LicenseManager validation.
		/// </summary>
		public OAuth() : this(null, null) {}
		public OAuth(string rtk) : this(null, rtk) {}
		public OAuth(System.ComponentModel.IContainer container) : this(container, null) {}

		/// <summary>
		/// Setup runs in three stages: register with the container, create the client and write its
		/// defaults, then validate a license by one of three paths.
		/// </summary>
		public OAuth(System.ComponentModel.IContainer container, string rtk)
        {
			
            // Registering first puts the component in the container's list, so disposing the
            // container disposes this component too.
            if (container != null) container.Add(this);

            // A NativeException raised while the client is created or its defaults are written is
            // caught here, so construction still goes on to the license check.
            try
            {
                syncObj = new object();

                // Passing this as the listener is what lets the client raise events by calling the
                // public Fire methods below.
                obj = new CertificateTools.OAuthClient(this, syncObj);
				obj.SetProductName("IPWorks");
				obj.SetBuildNumber("9785");
				// Strings start empty, integer-coded settings start at 0, Timeout starts at 60 and
				// the PKCE and secure-web-server flags start false. The literal DefaultValue
				// attributes on the matching properties agree with these, so the designer treats
				// untouched values as defaults.
				obj.SetAccessToken("");
				obj.SetScope("");
				obj.SetClientId("");
				// SetGrantType backs the ClientProfile property, not GrantType; the GrantType
				// property is backed by SetAuthFlow.
				obj.SetGrantType(0);
				obj.SetClientSecret("");
				obj.SetFollowRedirects(0);
				obj.SetAuthFlow(0);
				obj.SetRefreshToken("");
				// SetRedirectUri backs the ReturnURL property.
				obj.SetRedirectUri("");
				obj.SetServerAuthUrl("");
				obj.SetServerTokenUrl("");
				obj.SetSslProvider(0);
				// Matches the Timeout property's DefaultValue(60).
				obj.SetTimeout(60);
				obj.SetPkceEnabled(false);
				obj.SetWebServerPort(0);
				obj.SetSecureWebServer(false);

            }
            catch (CertificateTools.NativeException e)
            {
                
            }

            // A supplied key bypasses LicenseManager: RTKCheck validates it right away, and the
            // constructor returns with lob left null. A failing key throws out of the constructor.
            if (rtk != null)
            {
                this.rtk = rtk;
                this.RTKCheck();
                return;
            }

            // Both conditions are needed for the runtime-context branch: GetHttpContext must
            // return non-null and the usage mode must be Runtime. At design time, or with no
            // context, the final Validate call runs instead.
            if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime)
            {
			    // Locking on typeof(LicenseManager) serializes this swap of the process-wide
			    // CurrentContext with any other code that locks the same type object.
			    lock(typeof(LicenseManager))
				{
					// The previous context is saved so that the finally block can restore it
					// whether Validate succeeds or throws.
					LicenseContext tmp = LicenseManager.CurrentContext;
					try {
						// Validation here runs against a CertificateTools.RuntimeLicenseContext.
						// LockContext prevents other code from replacing CurrentContext until the
						// finally block unlocks it and restores the saved one.
						LicenseManager.CurrentContext = new CertificateTools.RuntimeLicenseContext();
						LicenseManager.LockContext(licenseManagerLock);
						// Success and any exception both return from the constructor. The License
						// returned here is not kept, so lob stays null on this path.
						LicenseManager.Validate(typeof(OAuth), this); 
						return;
					} catch (Exception) { return; } 
					finally { LicenseManager.UnlockContext(licenseManagerLock); LicenseManager.CurrentContext = tmp; }
				}
			}
            // Default path: LicenseManager.Validate throws LicenseException when no valid license
            // is granted, and that exception leaves the constructor. On success the License is
            // kept in lob so MyDispose can release it.
            lob = LicenseManager.Validate(typeof(OAuth), this);
		}
      
		/// <summary>
		/// The setter discards every assignment, so About always reads back the same fixed text
		/// whatever the designer writes.
		/// </summary>
		[ParenthesizePropertyName(true)][Editor(@"nsoftware.IPWorks.AboutOAuthTypeEditor, nsoftware.IPWorks.Design, Version=26.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", @"System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")][Description("Information about the component. Click to visit the product web page.")][DefaultValue("IPWorks 2026 - www.vendor.example")]
		public string About{get{return "IPWorks 2026 [Build 9785]";}set{}}

        [DefaultValue("")][Category("OAuth")][Description("Runtime license key (derived automatically from the development license).")]
        [Browsable(false)][DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public string RuntimeLicense
		{
			// A non-empty cached key is returned as is. Otherwise the getter asks
			// LicenseHelper.GetRuntimeKey for a key and caches it in rtk. Exceptions from that
			// lookup are caught, and a null result reads as an empty string, so the getter never
			// returns null.
			get { try { if (rtk != null && rtk.Length > 0) return rtk; int ei = 0; rtk = CertificateTools.LicenseHelper.GetRuntimeKey(75, typeof(OAuth), ref ei); } catch (Exception e) { } return rtk ?? "";}
			// Null or empty values leave rtk unchanged. The single string "-" clears it: "-" is
			// stored first and then replaced with null, so the next get derives a key again.
			set { if (value != null && value.Length > 0) { rtk = value; } if (value == "-") rtk = null; }
		}

        /// <summary>
        /// Once rtk_pass is true, later calls return immediately, even if rtk has changed since.
        /// </summary>
        private void RTKCheck()
		{
			if (!(rtk_pass))
			{
				// If CheckRuntimeKey throws, rtk_pass stays false and the exception reaches the
				// caller, so the next call repeats the check.
				CertificateTools.LicenseHelper.CheckRuntimeKey(75, typeof(OAuth), rtk);
				rtk_pass = true;
			}
		}

		/// <summary>
		/// Releases the license first, then the native client. lob is set to null so a second call
		/// skips it, but obj keeps its reference, so a repeated Dispose reaches obj.Dispose again.
		/// </summary>
		private void MyDispose()
		{

            if (lob != null) { lob.Dispose(); lob = null; }

			if (obj != null)	
				obj.Dispose();
		}
		/// <summary>
		/// MyDispose runs inside try, so base.Dispose still runs, removing the component from its
		/// container and raising Disposed, even if releasing the license or the client throws.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			try { MyDispose(); } finally { base.Dispose(disposing); }
		}

        /// <summary>
        /// Each Fire method below follows one pattern: skip all work when nothing is subscribed,
        /// copy the arguments into a new args object, run the handlers, and turn a handler
        /// exception into a NativeException with code -1.
        /// </summary>
        [Description("Fired immediately after a connection completes (or fails).")]
        public event OnConnectedHandler OnConnected;
		[EditorBrowsable(EditorBrowsableState.Never)]
        public void FireConnected(int statusCode, string description)
        {
            // With no subscribers, no args object is built and the charset is not read.
            if (OnConnected != null)
            {
                OAuthConnectedEventArgs e = new OAuthConnectedEventArgs();
                // The charset is read from the client at every raise, so the args carry the
                // charset in effect at that moment.
                e.Charset = obj.GetCharset();
                e._StatusCode = statusCode;
                e._Description = description;

                try
                {
                    // When invoker is null, or when the current thread already runs on the
                    // invoker's context, the handlers run synchronously on the calling thread.
                    // Otherwise InvokeEvent posts them and blocks until they finish.
                    if (invoker != null && !(invoker == System.Threading.SynchronizationContext.Current)) InvokeEvent(OnConnected, e);
                     else OnConnected(this, e);
                }
                catch (Exception _ex)
                {
                    // The handler's exception is wrapped with code -1, reported to OnError
                    // subscribers through ReportEventError and recorded on the client by
                    // SetEventError. FireConnected itself then returns normally.
                    CertificateTools.NativeException ce = new CertificateTools.NativeException(_ex, -1, "An unhandled error occurred in the Connected event handler: " + _ex.Message);
                    this.ReportEventError(ce);
                    obj.SetEventError(ce);
                }
            }

        } // end of FireConnected

        /// <summary>
        /// Same raise pattern as FireConnected; the args also carry the connectionEvent string next
        /// to the status code and description.
        /// </summary>
        [Description("Fired to indicate changes in the connection state.")]
        public event OnConnectionStatusHandler OnConnectionStatus;
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public void FireConnectionStatus(string connectionEvent, int statusCode, string description)
        {
            if (OnConnectionStatus != null)
            {
                OAuthConnectionStatusEventArgs e = new OAuthConnectionStatusEventArgs();
                e.Charset = obj.GetCharset();
                e._ConnectionEvent = connectionEvent;
                e._StatusCode = statusCode;
                e._Description = description;

                try
                {
                    if (invoker != null && !(invoker == System.Threading.SynchronizationContext.Current)) InvokeEvent(OnConnectionStatus, e);
                     else OnConnectionStatus(this, e);
                }
                catch (Exception _ex)
                {
                    CertificateTools.NativeException ce = new CertificateTools.NativeException(_ex, -1, "An unhandled error occurred in the ConnectionStatus event handler: " + _ex.Message);
                    this.ReportEventError(ce);
                    obj.SetEventError(ce);
                }
            }

        } // end of FireConnectionStatus

        /// <summary>
        /// Same pattern as FireConnected, with the status code and description copied into
        /// disconnect args.
        /// </summary>
        [Description("Fired when a connection is closed.")]
        public event OnDisconnectedHandler OnDisconnected;
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public void FireDisconnected(int statusCode, string description)
        {
            if (OnDisconnected != null)
            {
                OAuthDisconnectedEventArgs e = new OAuthDisconnectedEventArgs();
                e.Charset = obj.GetCharset();
                e._StatusCode = statusCode;
                e._Description = description;

                try
                {
                    if (invoker != null && !(invoker == System.Threading.SynchronizationContext.Current)) InvokeEvent(OnDisconnected, e);
                     else OnDisconnected(this, e);
                }
                catch (Exception _ex)
                {
                    CertificateTools.NativeException ce = new CertificateTools.NativeException(_ex, -1, "An unhandled error occurred in the Disconnected event handler: " + _ex.Message);
                    this.ReportEventError(ce);
                    obj.SetEventError(ce);
                }
            }

        } // end of FireDisconnected

        /// <summary>
        /// The direction value is copied unchanged; FireStartTransfer and FireTransfer carry the
        /// same direction field.
        /// </summary>
        [Description("Fired when a document finishes transferring.")]
        public event OnEndTransferHandler OnEndTransfer;
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public void FireEndTransfer(int direction)
        {
            if (OnEndTransfer != null)
            {
                OAuthEndTransferEventArgs e = new OAuthEndTransferEventArgs();
                e.Charset = obj.GetCharset();
                e._Direction = direction;

                try
                {
                    if (invoker != null && !(invoker == System.Threading.SynchronizationContext.Current)) InvokeEvent(OnEndTransfer, e);
                     else OnEndTransfer(this, e);
                }
                catch (Exception _ex)
                {
                    CertificateTools.NativeException ce = new CertificateTools.NativeException(_ex, -1, "An unhandled error occurred in the EndTransfer event handler: " + _ex.Message);
                    this.ReportEventError(ce);
                    obj.SetEventError(ce);
                }
            }

        } // end of FireEndTransfer

        /// <summary>
        /// Same raise pattern, except for how a handler failure is reported (see the catch below).
        /// </summary>
        [Description("Fired when information is available about errors during data delivery.")]
        public event OnErrorHandler OnError;
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public void FireError(int errorCode, string description)
        {
            if (OnError != null)
            {
                OAuthErrorEventArgs e = new OAuthErrorEventArgs();
                e.Charset = obj.GetCharset();
                e._ErrorCode = errorCode;
                e._Description = description;

                try
                {
                    if (invoker != null && !(invoker == System.Threading.SynchronizationContext.Current)) InvokeEvent(OnError, e);
                     else OnError(this, e);
                }
                catch (Exception _ex)
                {
                    // ReportEventError is skipped here, because it would run OnError again from
                    // inside a failing OnError handler; the wrapped exception only goes to
                    // SetEventError.
                    CertificateTools.NativeException ce = new CertificateTools.NativeException(_ex, -1, "An unhandled error occurred in the Error event handler: " + _ex.Message);
                    obj.SetEventError(ce);
                }
            }

        } // end of FireError

        /// <summary>
        /// The field and value are one-way: nothing is read back from the args after the handlers
        /// run.
        /// </summary>
        [Description("Fired every time a header line comes in.")]
        public event OnHeaderHandler OnHeader;
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public void FireHeader(string field, string value)
        {
            if (OnHeader != null)
            {
                OAuthHeaderEventArgs e = new OAuthHeaderEventArgs();
                e.Charset = obj.GetCharset();
                e._Field = field;
                e._Value = value;

                try
                {
                    if (invoker != null && !(invoker == System.Threading.SynchronizationContext.Current)) InvokeEvent(OnHeader, e);
                     else OnHeader(this, e);
                }
                catch (Exception _ex)
                {
                    CertificateTools.NativeException ce = new CertificateTools.NativeException(_ex, -1, "An unhandled error occurred in the Header event handler: " + _ex.Message);
                    this.ReportEventError(ce);
                    obj.SetEventError(ce);
                }
            }

        } // end of FireHeader

        [Description("Fires before launching a browser with the authorization URL.")]
        public event OnLaunchBrowserHandler OnLaunchBrowser;
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public void FireLaunchBrowser(string[] URL, string[] command)
        {
            if (OnLaunchBrowser != null)
            {
                OAuthLaunchBrowserEventArgs e = new OAuthLaunchBrowserEventArgs();
                e.Charset = obj.GetCharset();
                e._URL = URL[0];
                e._Command = command[0];

                try
                {
                    if (invoker != null && !(invoker == System.Threading.SynchronizationContext.Current)) InvokeEvent(OnLaunchBrowser, e);
                     else OnLaunchBrowser(this, e);
                }
                catch (Exception _ex)
                {
                    CertificateTools.NativeException ce = new CertificateTools.NativeException(_ex, -1, "An unhandled error occurred in the LaunchBrowser event handler: " + _ex.Message);
                    this.ReportEventError(ce);
                    obj.SetEventError(ce);
                }
                // The write-back comes after the catch, so values set before a handler threw still
                // reach the caller. With no subscribers, both arrays are left untouched.
                URL[0] = e._URL;
                command[0] = e._Command;
            }

        } // end of FireLaunchBrowser

        /// <summary>
        /// Three one-way values are copied into the args: the log level, the message text and the
        /// log type.
        /// </summary>
        [Description("Fired once for each log message.")]
        public event OnLogHandler OnLog;
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public void FireLog(int logLevel, string message, string logType)
        {
            if (OnLog != null)
            {
                OAuthLogEventArgs e = new OAuthLogEventArgs();
                e.Charset = obj.GetCharset();
                e._LogLevel = logLevel;
                e._Message = message;
                e._LogType = logType;

                try
                {
                    if (invoker != null && !(invoker == System.Threading.SynchronizationContext.Current)) InvokeEvent(OnLog, e);
                     else OnLog(this, e);
                }
                catch (Exception _ex)
                {
                    CertificateTools.NativeException ce = new CertificateTools.NativeException(_ex, -1, "An unhandled error occurred in the Log event handler: " + _ex.Message);
                    this.ReportEventError(ce);
                    obj.SetEventError(ce);
                }
            }

        } // end of FireLog

        [Description("Fired when a redirection is received from the server.")]
        public event OnRedirectHandler OnRedirect;
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public void FireRedirect(string location, bool [] accept)
        {
            if (OnRedirect != null)
            {
                OAuthRedirectEventArgs e = new OAuthRedirectEventArgs();
                e.Charset = obj.GetCharset();
                e._Location = location;
                e._Accept = accept[0];

                try
                {
                    if (invoker != null && !(invoker == System.Threading.SynchronizationContext.Current)) InvokeEvent(OnRedirect, e);
                     else OnRedirect(this, e);
                }
                catch (Exception _ex)
                {
                    CertificateTools.NativeException ce = new CertificateTools.NativeException(_ex, -1, "An unhandled error occurred in the Redirect event handler: " + _ex.Message);
                    this.ReportEventError(ce);
                    obj.SetEventError(ce);
                }
                // This line sits inside the subscriber check, so with no handlers accept[0] keeps
                // whatever value the caller put there.
                accept[0] = e._Accept;
            }

        } // end of FireRedirect

        [Description("Fired when the user is redirected to the embedded web server.")]
        public event OnReturnURLHandler OnReturnURL;
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public void FireReturnURL(string URLPath, string queryString, string [] responseHeaders, string [] responseBody)
        {
            if (OnReturnURL != null)
            {
                OAuthReturnURLEventArgs e = new OAuthReturnURLEventArgs();
                e.Charset = obj.GetCharset();
                e._URLPath = URLPath;
                e._QueryString = queryString;
                e._ResponseHeaders = responseHeaders[0];
                e._ResponseBody = responseBody[0];

                try
                {
                    if (invoker != null && !(invoker == System.Threading.SynchronizationContext.Current)) InvokeEvent(OnReturnURL, e);
                     else OnReturnURL(this, e);
                }
                catch (Exception _ex)
                {
                    CertificateTools.NativeException ce = new CertificateTools.NativeException(_ex, -1, "An unhandled error occurred in the ReturnURL event handler: " + _ex.Message);
                    this.ReportEventError(ce);
                    obj.SetEventError(ce);
                }
                responseHeaders[0] = e._ResponseHeaders;
                responseBody[0] = e._ResponseBody;
            }

        } // end of FireReturnURL

        /// <summary>
        /// Cookie fields are copied one way; nothing is read back, so handlers cannot change the
        /// cookie through these args.
        /// </summary>
        [Description("Fired for every cookie set by the server.")]
        public event OnSetCookieHandler OnSetCookie;
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public void FireSetCookie(string name, string value, string expires, string domain, string path, bool secure)
        {
            if (OnSetCookie != null)
            {
                OAuthSetCookieEventArgs e = new OAuthSetCookieEventArgs();
                e.Charset = obj.GetCharset();
                e._Name = name;
                e._Value = value;
                e._Expires = expires;
                e._Domain = domain;
                e._Path = path;
                e._Secure = secure;

                try
                {
                    if (invoker != null && !(invoker == System.Threading.SynchronizationContext.Current)) InvokeEvent(OnSetCookie, e);
                     else OnSetCookie(this, e);
                }
                catch (Exception _ex)
                {
                    CertificateTools.NativeException ce = new CertificateTools.NativeException(_ex, -1, "An unhandled error occurred in the SetCookie event handler: " + _ex.Message);
                    this.ReportEventError(ce);
                    obj.SetEventError(ce);
                }
            }

        } // end of FireSetCookie

        [Description("Fired after the server presents its certificate to the client.")]
        public event OnSSLServerAuthenticationHandler OnSSLServerAuthentication;
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool [] accept)
        {
            if (OnSSLServerAuthentication != null)
            {
                OAuthSSLServerAuthenticationEventArgs e = new OAuthSSLServerAuthenticationEventArgs();
                e.Charset = obj.GetCharset();
                e._CertEncodedB = certEncoded;
                e._CertSubject = certSubject;
                e._CertIssuer = certIssuer;
                e._Status = status;
                e._Accept = accept[0];

                try
                {
                    if (invoker != null && !(invoker == System.Threading.SynchronizationContext.Current)) InvokeEvent(OnSSLServerAuthentication, e);
                     else OnSSLServerAuthentication(this, e);
                }
                catch (Exception _ex)
                {
                    CertificateTools.NativeException ce = new CertificateTools.NativeException(_ex, -1, "An unhandled error occurred in the SSLServerAuthentication event handler: " + _ex.Message);
                    this.ReportEventError(ce);
                    obj.SetEventError(ce);
                }
                accept[0] = e._Accept;
            }

        } // end of FireSSLServerAuthentication

        [Description("Fired when secure connection progress messages are available.")]
        public event OnSSLStatusHandler OnSSLStatus;
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public void FireSSLStatus(string message)
        {
            if (OnSSLStatus != null)
            {
                OAuthSSLStatusEventArgs e = new OAuthSSLStatusEventArgs();
                e.Charset = obj.GetCharset();
                e._Message = message;

                try
                {
                    if (invoker != null && !(invoker == System.Threading.SynchronizationContext.Current)) InvokeEvent(OnSSLStatus, e);
                     else OnSSLStatus(this, e);
                }
                catch (Exception _ex)
                {
                    CertificateTools.NativeException ce = new CertificateTools.NativeException(_ex, -1, "An unhandled error occurred in the SSLStatus event handler: " + _ex.Message);
                    this.ReportEventError(ce);
                    obj.SetEventError(ce);
                }
            }

        } // end of FireSSLStatus

        /// <summary>
        /// Same pattern as FireEndTransfer; only the direction is passed.
        /// </summary>
        [Description("Fired when a document starts transferring (after the headers).")]
        public event OnStartTransferHandler OnStartTransfer;
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public void FireStartTransfer(int direction)
        {
            if (OnStartTransfer != null)
            {
                OAuthStartTransferEventArgs e = new OAuthStartTransferEventArgs();
                e.Charset = obj.GetCharset();
                e._Direction = direction;

                try
                {
                    if (invoker != null && !(invoker == System.Threading.SynchronizationContext.Current)) InvokeEvent(OnStartTransfer, e);
                     else OnStartTransfer(this, e);
                }
                catch (Exception _ex)
                {
                    CertificateTools.NativeException ce = new CertificateTools.NativeException(_ex, -1, "An unhandled error occurred in the StartTransfer event handler: " + _ex.Message);
                    this.ReportEventError(ce);
                    obj.SetEventError(ce);
                }
            }

        } // end of FireStartTransfer

        [Description("Fired when the HTTP status line is received from the server.")]
        public event OnStatusHandler OnStatus;
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public void FireStatus(string HTTPVersion, int statusCode, string description)
        {
            if (OnStatus != null)
            {
                OAuthStatusEventArgs e = new OAuthStatusEventArgs();
                e.Charset = obj.GetCharset();
                e._HTTPVersion = HTTPVersion;
                e._StatusCode = statusCode;
                e._Description = description;

                try
                {
                    if (invoker != null && !(invoker == System.Threading.SynchronizationContext.Current)) InvokeEvent(OnStatus, e);
                     else OnStatus(this, e);
                }
                catch (Exception _ex)
                {
                    CertificateTools.NativeException ce = new CertificateTools.NativeException(_ex, -1, "An unhandled error occurred in the Status event handler: " + _ex.Message);
                    this.ReportEventError(ce);
                    obj.SetEventError(ce);
                }
            }

        } // end of FireStatus

        [Description("Fired while a document transfers (delivers document).")]
        public event OnTransferHandler OnTransfer;
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public void FireTransfer(int direction, long bytesTransferred, int percentDone, byte [] text)
        {
            if (OnTransfer != null)
            {
                OAuthTransferEventArgs e = new OAuthTransferEventArgs();
                e.Charset = obj.GetCharset();
                e._Direction = direction;
                e._BytesTransferred = bytesTransferred;
                e._PercentDone = percentDone;
                e._TextB = text;

                try
                {
                    if (invoker != null && !(invoker == System.Threading.SynchronizationContext.Current)) InvokeEvent(OnTransfer, e);
                     else OnTransfer(this, e);
                }
                catch (Exception _ex)
                {
                    CertificateTools.NativeException ce = new CertificateTools.NativeException(_ex, -1, "An unhandled error occurred in the Transfer event handler: " + _ex.Message);
                    this.ReportEventError(ce);
                    obj.SetEventError(ce);
                }
            }

        } // end of FireTransfer

		/// <summary>
		/// Runs OnError handlers directly on the current thread with the wrapped error's code and
		/// description, without InvokeEvent and without Charset. An exception from one of those
		/// handlers is not caught here and leaves the calling Fire method's catch block.
		/// </summary>
		private void ReportEventError(CertificateTools.NativeException ce)
		{
			if (OnError != null)
			{
				OAuthErrorEventArgs e = new OAuthErrorEventArgs();
                e._ErrorCode = ce.GetErrorCode();
                e._Description = ce.GetDescription();
				OnError(this, e);
			}
		}

        /// <summary>
        /// The target context for handlers. The Fire methods post through it only when it is
        /// non-null and differs from SynchronizationContext.Current.
        /// </summary>
        private SynchronizationContext invoker;
        [Description("If set to a valid Control, all event calls are synchronized through it.")]
        [DefaultValue(null)][Browsable(true)]
        public SynchronizationContext InvokeThrough { get { 
        throw new IPWorksException("InvokeThrough is not supported in net6.0", null, "OAuth"); } set {
        throw new IPWorksException("InvokeThrough is not supported in net6.0", null, "OAuth"); }}

        /// <summary>
        /// Posts the handler call to invoker and blocks the calling thread while holding syncObj.
        /// Each pass calls CertificateTools.ThreadWaiter.Wait(syncObj, 10) until the posted
        /// callback sets finished. DynamicInvoke wraps a handler exception in
        /// TargetInvocationException; the callback unwraps InnerException so the Fire method
        /// catches the handler's own exception.
        /// </summary>
        private void InvokeEvent(Delegate onEventDelegate, Object onEventArgs)
        {
            // finished and handlerError are locals captured by the posted delegate, shared between
            // this waiting thread and the thread that runs the callback.
            bool finished;
            System.Exception handlerError = null;
            lock (syncObj)
            {
                finished = false;                
                invoker.Post( delegate(object obj) 
                    { 
                        // finished is set in finally, so a handler that throws still releases the
                        // waiting thread. That exception is kept and rethrown, so it
                        // reaches the catch in the Fire method.
                        try { onEventDelegate.DynamicInvoke(new object[] {this, onEventArgs}); }
                        catch (System.Exception ex) { handlerError = ex.InnerException ?? ex; }
                        finally { finished = true; } 
                    }, null); 

                while (!finished) CertificateTools.ThreadWaiter.Wait(syncObj, 10);
                // The rethrow happens inside the lock statement, which releases syncObj as the
                // exception leaves.
                if (handlerError != null) throw handlerError;
            }
        }
    

        /// <summary>
        /// Forwards to the client's sync root; unlike the properties below, it does not translate
        /// client exceptions.
        /// </summary>
        [Description("Gets or sets an object that can be used to synchronize access to this component.")]
        [Browsable(false)][DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public object SyncRoot { get { return obj.GetSyncRoot(); } set { obj.SetSyncRoot(value); } }
	
		/// <summary>
		/// Each property from here on reads or writes one client setting and rethrows a
		/// NativeException as the component's exception type with "OAuth" as the source.
		/// </summary>
		[Category("OAuth")][Description("The access token returned by the authorization server.")][DefaultValue("")]
		[Browsable(true)][DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string AccessToken {
			get {
                try { return obj.GetAccessToken(); }
				catch(CertificateTools.NativeException e) { throw new IPWorksException(e, "OAuth"); } 
			}
			set {
                try { obj.SetAccessToken(value); }
				catch(CertificateTools.NativeException e) { throw new IPWorksException(e, "OAuth"); } 
			}
		}

		/// <summary>
		/// Backed by the client's GetExpiresIn value. It has no setter and is marked ReadOnly for
		/// the designer.
		/// </summary>
		[Category("OAuth")][Description("The lifetime of the access token.")][DefaultValue(0)][ReadOnly(true)]
		[Browsable(true)][DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int AccessTokenExp {
			get {
                try { return obj.GetExpiresIn(); }
				catch(CertificateTools.NativeException e) { throw new IPWorksException(e, "OAuth"); } 
			}
		}

		/// <summary>
		/// Hidden from the designer and excluded from serialization, so it only holds values set or
		/// received at run time.
		/// </summary>
		[Category("OAuth")][Description("The authorization code that is exchanged for an access token.")][DefaultValue("")]
		[Browsable(false)][DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string AuthorizationCode {
			get {
                try { return obj.GetAuthorizationCode(); }
				catch(CertificateTools.NativeException e) { throw new IPWorksException(e, "OAuth"); } 
			}
			set {
                try { obj.SetAuthorizationCode(value); }
				catch(CertificateTools.NativeException e) { throw new IPWorksException(e, "OAuth"); } 
			}
		}

		/// <summary>
		/// Backed by the client's Scope setting, which the constructor sets to empty.
		/// </summary>
		[Category("OAuth")][Description("The scope request or response parameter used during authorization.")][DefaultValue("")]
		[Browsable(true)][DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string AuthorizationScope {
			get {
                try { return obj.GetScope(); }
				catch(CertificateTools.NativeException e) { throw new IPWorksException(e, "OAuth"); } 
			}
			set {
                try { obj.SetScope(value); }
				catch(CertificateTools.NativeException e) { throw new IPWorksException(e, "OAuth"); } 
			}
		}

		[Category("OAuth")][Description("The Id of the client assigned when registering the application.")][DefaultValue("")]
		[Browsable(true)][DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string ClientId {
			get {
                try { return obj.GetClientId(); }
				catch(CertificateTools.NativeException e) { throw new IPWorksException(e, "OAuth"); } 
			}
			set {
                try { obj.SetClientId(value); }
				catch(CertificateTools.NativeException e) { throw new IPWorksException(e, "OAuth"); } 
			}
		}

		/// <summary>
		/// The enum is cast to and from the client's integer GrantType setting. The cast does no
		/// range check, so an integer outside OAuthClientProfiles comes back as an undefined enum
		/// value.
		/// </summary>
		[Category("OAuth")][Description("The type of client that is requesting authorization.")][DefaultValue(OAuthClientProfiles.ocpApplication)]
		[Browsable(true)][DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public OAuthClientProfiles ClientProfile {
			get {
                try { return (OAuthClientProfiles) obj.GetGrantType(); }
				catch(CertificateTools.NativeException e) { throw new IPWorksException(e, "OAuth"); } 
			}
			set {
                try { obj.SetGrantType((int) value); }
				catch(CertificateTools.NativeException e) { throw new IPWorksException(e, "OAuth"); } 
			}
		}

		[Category("OAuth")][Description("The secret value for the client assigned when registering the application.")][DefaultValue("")]
		[Browsable(true)][DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string ClientSecret {
			get {
                try { return obj.GetClientSecret(); }
				catch(CertificateTools.NativeException e) { throw new IPWorksException(e, "OAuth"); } 
			}
			set {
                try { obj.SetClientSecret(value); }
				catch(CertificateTools.NativeException e) { throw new IPWorksException(e, "OAuth"); } 
			}
		}

		/// <summary>
		/// Reports the client's IsOpen result; read-only.
		/// </summary>
		[Category("OAuth")][Description("Whether the component is connected.")][DefaultValue(false)][ReadOnly(true)]
		[Browsable(false)][DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool Connected {
			get {
                try { return obj.IsOpen(); }
				catch(CertificateTools.NativeException e) { throw new IPWorksException(e, "OAuth"); } 
			}
		}

		/// <summary>
		/// Each read builds a new HTTPCookieList around the client's cookie collection, passing
		/// false as the second argument.
		/// </summary>
		[Category("OAuth")][Description("A collection of cookies.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(false)]
		public HTTPCookieList Cookies {
			get {
                try { return new HTTPCookieList(obj.GetCookies(), false); }
				catch(CertificateTools.NativeException e) { throw new IPWorksException(e, "OAuth"); } 
			}
		}

		[Category("OAuth")][Description("A set of properties related to firewall access.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(true)]
		public Firewall Firewall {
			// A null from the client maps to null. Otherwise the client's settings are wrapped in
			// a new Firewall on every read, and the setter unwraps the value back to the client
			// type.
			get {
                try {
                    CertificateTools.FirewallSettings ret = obj.GetFirewall();
                    return (ret == null ? null : new Firewall(ret));
				} catch(CertificateTools.NativeException e) { throw new IPWorksException(e, "OAuth"); } 
			}
			set {
                try { obj.SetFirewall(value == null ? null : value.Unwrap()); }
				catch(CertificateTools.NativeException e) { throw new IPWorksException(e, "OAuth"); } 
			}
		}
		/// <summary>
		/// The designer finds this method by name. Firewall is serialized whenever the getter
		/// returns a non-null wrapper, which costs one client read per check.
		/// </summary>
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		private bool ShouldSerializeFirewall(){
			return this.Firewall != null;
		}

		/// <summary>
		/// Cast between the enum and the client's integer setting, with no range check, the same
		/// way as ClientProfile.
		/// </summary>
		[Category("OAuth")][Description("Determines what happens when the server issues a redirect.")][DefaultValue(OAuthFollowRedirects.frNever)]
		[Browsable(true)][DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public OAuthFollowRedirects FollowRedirects {
			get {
                try { return (OAuthFollowRedirects) obj.GetFollowRedirects(); }
				catch(CertificateTools.NativeException e) { throw new IPWorksException(e, "OAuth"); } 
			}
			set {
                try { obj.SetFollowRedirects((int) value); }
				catch(CertificateTools.NativeException e) { throw new IPWorksException(e, "OAuth"); } 
			}
		}

		/// <summary>
		/// Backed by the client's AuthFlow setting, not its GrantType setting, which backs
		/// ClientProfile.
		/// </summary>
		[Category("OAuth")][Description("The OAuth grant type used to acquire an OAuth access token.")][DefaultValue(OAuthGrantTypes.ogtAuthorizationCode)]
		[Browsable(true)][DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public OAuthGrantTypes GrantType {
			get {
                try { return (OAuthGrantTypes) obj.GetAuthFlow(); }
				catch(CertificateTools.NativeException e) { throw new IPWorksException(e, "OAuth"); } 
			}
			set {
                try { obj.SetAuthFlow((int) value); }
				catch(CertificateTools.NativeException e) { throw new IPWorksException(e, "OAuth"); } 
			}
		}

		/// <summary>
		/// Reports the client's IsIdle result; read-only.
		/// </summary>
		[Category("OAuth")][Description("The current status of the component.")][DefaultValue(true)][ReadOnly(true)]
		[Browsable(true)][DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool Idle {
			get {
                try { return obj.IsIdle(); }
				catch(CertificateTools.NativeException e) { throw new IPWorksException(e, "OAuth"); } 
			}
		}

		/// <summary>
		/// Browsable, but its serialization visibility is Hidden, so a value entered in the
		/// designer is not persisted into generated code.
		/// </summary>
		[Category("OAuth")][Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")][DefaultValue("")]
		[Browsable(true)][DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string LocalHost {
			get {
                try { return obj.GetLocalHost(); }
				catch(CertificateTools.NativeException e) { throw new IPWorksException(e, "OAuth"); } 
			}
			set {
                try { obj.SetLocalHost(value); }
				catch(CertificateTools.NativeException e) { throw new IPWorksException(e, "OAuth"); } 
			}
		}

		[Category("OAuth")][Description("Other headers as determined by the user (optional).")][DefaultValue("")]
		[Browsable(false)][DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string OtherHeaders {
			get {
                try { return obj.GetOtherHeaders(); }
				catch(CertificateTools.NativeException e) { throw new IPWorksException(e, "OAuth"); } 
			}
			set {
                try { obj.SetOtherHeaders(value); }
				catch(CertificateTools.NativeException e) { throw new IPWorksException(e, "OAuth"); } 
			}
		}

		/// <summary>
		/// Each read creates a new OAuthParamList around the client's parameter collection, passing
		/// false as the second argument.
		/// </summary>
		[Category("OAuth")][Description("The parameters to be included in the request to the authorization server or received in the response.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(false)]
		public OAuthParamList Params {
			get {
                try { return new OAuthParamList(obj.GetParameters(), false); }
				catch(CertificateTools.NativeException e) { throw new IPWorksException(e, "OAuth"); } 
			}
		}

		/// <summary>
		/// Same null-mapping and wrap/unwrap pattern as Firewall, using the client's proxy
		/// configuration type.
		/// </summary>
		[Category("OAuth")][Description("A set of properties related to proxy access.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(true)]
		public Proxy Proxy {
			get {
                try {
                    CertificateTools.ProxyConfiguration ret = obj.GetProxySettings();
                    return (ret == null ? null : new Proxy(ret));
				} catch(CertificateTools.NativeException e) { throw new IPWorksException(e, "OAuth"); } 
			}
			set {
                try { obj.SetProxySettings(value == null ? null : value.Unwrap()); }
				catch(CertificateTools.NativeException e) { throw new IPWorksException(e, "OAuth"); } 
			}
		}
		/// <summary>
		/// Serialized whenever the Proxy getter returns non-null.
		/// </summary>
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		private bool ShouldSerializeProxy(){
			return this.Proxy != null;
		}

		[Category("OAuth")][Description("The refresh token received from or sent to the authorization server.")][DefaultValue("")]
		[Browsable(true)][DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string RefreshToken {
			get {
                try { return obj.GetRefreshToken(); }
				catch(CertificateTools.NativeException e) { throw new IPWorksException(e, "OAuth"); } 
			}
			set {
                try { obj.SetRefreshToken(value); }
				catch(CertificateTools.NativeException e) { throw new IPWorksException(e, "OAuth"); } 
			}
		}

		/// <summary>
		/// Backed by the client's RedirectUri setting.
		/// </summary>
		[Category("OAuth")][Description("The URL where the user (browser) returns after authenticating.")][DefaultValue("")]
		[Browsable(true)][DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string ReturnURL {
			get {
                try { return obj.GetRedirectUri(); }
				catch(CertificateTools.NativeException e) { throw new IPWorksException(e, "OAuth"); } 
			}
			set {
                try { obj.SetRedirectUri(value); }
				catch(CertificateTools.NativeException e) { throw new IPWorksException(e, "OAuth"); } 
			}
		}

		[Category("OAuth")][Description("The URL of the authorization server.")][DefaultValue("")]
		[Browsable(true)][DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string ServerAuthURL {
			get {
                try { return obj.GetServerAuthUrl(); }
				catch(CertificateTools.NativeException e) { throw new IPWorksException(e, "OAuth"); } 
			}
			set {
                try { obj.SetServerAuthUrl(value); }
				catch(CertificateTools.NativeException e) { throw new IPWorksException(e, "OAuth"); } 
			}
		}

		[Category("OAuth")][Description("The URL used to obtain the access token.")][DefaultValue("")]
		[Browsable(true)][DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string ServerTokenURL {
			get {
                try { return obj.GetServerTokenUrl(); }
				catch(CertificateTools.NativeException e) { throw new IPWorksException(e, "OAuth"); } 
			}
			set {
                try { obj.SetServerTokenUrl(value); }
				catch(CertificateTools.NativeException e) { throw new IPWorksException(e, "OAuth"); } 
			}
		}

		/// <summary>
		/// Each read wraps the client's accepted certificate in a new Certificate, or returns null.
		/// Assigning null passes null to the client.
		/// </summary>
		[Category("OAuth")][Description("Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(true)]
		[Editor(@"nsoftware.IPWorks.CertificateUITypeEditor, nsoftware.IPWorks.Design, Version=26.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", @"System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		public Certificate SSLAcceptServerCert {
			get {
                try {
                    CertificateTools.Certificate2 ret = obj.GetAcceptedServerCert();
                    return (ret == null ? null : new Certificate(ret));
				} catch(CertificateTools.NativeException e) { throw new IPWorksException(e, "OAuth"); } 
			}
			set {
                try { obj.SetAcceptedServerCert(value == null ? null : value.Unwrap()); }
				catch(CertificateTools.NativeException e) { throw new IPWorksException(e, "OAuth"); } 
			}
		}
		/// <summary>
		/// Serialized only while an accepted certificate is set.
		/// </summary>
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLAcceptServerCert(){
			return SSLAcceptServerCert != null;
		}

		/// <summary>
		/// Same wrap/unwrap pattern as SSLAcceptServerCert, over the client's SSL certificate.
		/// </summary>
		[Category("OAuth")][Description("The certificate to be used during Secure Sockets Layer (SSL) negotiation.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(true)]
		[Editor(@"nsoftware.IPWorks.CertificateUITypeEditor, nsoftware.IPWorks.Design, Version=26.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", @"System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		public Certificate SSLCert {
			get {
                try {
                    CertificateTools.Certificate2 ret = obj.GetSslCert();
                    return (ret == null ? null : new Certificate(ret));
				} catch(CertificateTools.NativeException e) { throw new IPWorksException(e, "OAuth"); } 
			}
			set {
                try { obj.SetSslCert(value == null ? null : value.Unwrap()); }
				catch(CertificateTools.NativeException e) { throw new IPWorksException(e, "OAuth"); } 
			}
		}
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLCert(){
			return SSLCert != null;
		}

		/// <summary>
		/// Cast between the enum and the client's integer SslProvider setting, which the
		/// constructor sets to 0.
		/// </summary>
		[Category("OAuth")][Description("The Secure Sockets Layer/Transport Layer Security (SSL/TLS) implementation to use.")][DefaultValue(OAuthSSLProviders.sslpAutomatic)]
		[Browsable(true)][DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public OAuthSSLProviders SSLProvider {
			get {
                try { return (OAuthSSLProviders) obj.GetSslProvider(); }
				catch(CertificateTools.NativeException e) { throw new IPWorksException(e, "OAuth"); } 
			}
			set {
                try { obj.SetSslProvider((int) value); }
				catch(CertificateTools.NativeException e) { throw new IPWorksException(e, "OAuth"); } 
			}
		}

		/// <summary>
		/// Wraps the certificate the client reports for its last connection; read-only.
		/// </summary>
		[Category("OAuth")][Description("The server certificate for the last established connection.")][ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(true)]
		public Certificate SSLServerCert {
			get {
                try {
                    CertificateTools.Certificate2 ret = obj.GetServerCert();
                    return (ret == null ? null : new Certificate(ret));
				} catch(CertificateTools.NativeException e) { throw new IPWorksException(e, "OAuth"); } 
			}
		}
		/// <summary>
		/// Returns false, so the designer never writes the last connection's server certificate.
		/// </summary>
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLServerCert(){
			return false;
		}

		/// <summary>
		/// Starts at 60, both here and in the constructor.
		/// </summary>
		[Category("OAuth")][Description("The timeout for the component.")][DefaultValue(60)]
		[Browsable(true)][DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public int Timeout {
			get {
                try { return obj.GetTimeout(); }
				catch(CertificateTools.NativeException e) { throw new IPWorksException(e, "OAuth"); } 
			}
			set {
                try { obj.SetTimeout(value); }
				catch(CertificateTools.NativeException e) { throw new IPWorksException(e, "OAuth"); } 
			}
		}

		/// <summary>
		/// The raw response bytes as the client returns them; TransferredData decodes the same
		/// bytes.
		/// </summary>
		[Category("OAuth")][Description("The contents of the last response from the server.")][ReadOnly(true)]
		[Browsable(false)][DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public byte[] TransferredDataB {
			get {
                try { return obj.GetResponseBody(); }
				catch(CertificateTools.NativeException e) { throw new IPWorksException(e, "OAuth"); } 
			}
		}

		[Category("OAuth")][Description("The contents of the last response from the server.")][DefaultValue("")]
		[Browsable(false)][DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string TransferredData {
			get {
                // The response body is decoded with the client's current charset through
                // EncodingHelper.ToText. Each read decodes again, so a charset change between
                // reads changes the text.
                try { return Asn1Support.EncodingHelper.ToText(obj.GetResponseBody(), obj.GetCharset()); }
				catch(CertificateTools.NativeException e) { throw new IPWorksException(e, "OAuth"); } 
			}
		}

		/// <summary>
		/// Returns the client's full received header text; read-only.
		/// </summary>
		[Category("OAuth")][Description("The full set of headers as received from the server.")][DefaultValue("")][ReadOnly(true)]
		[Browsable(false)][DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string TransferredHeaders {
			get {
                try { return obj.GetTransferredHeaders(); }
				catch(CertificateTools.NativeException e) { throw new IPWorksException(e, "OAuth"); } 
			}
		}

		/// <summary>
		/// Backed by the client's PKCE flag, which the constructor sets to false.
		/// </summary>
		[Category("OAuth")][Description("Whether Proof Key for Code Exchange (PKCE) should be used.")][DefaultValue(false)]
		[Browsable(true)][DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public bool UsePKCE {
			get {
                try { return obj.IsPkceEnabled(); }
				catch(CertificateTools.NativeException e) { throw new IPWorksException(e, "OAuth"); } 
			}
			set {
                try { obj.SetPkceEnabled(value); }
				catch(CertificateTools.NativeException e) { throw new IPWorksException(e, "OAuth"); } 
			}
		}

		/// <summary>
		/// Starts at 0, both here and in the constructor.
		/// </summary>
		[Category("OAuth")][Description("The local port on which the embedded web server listens.")][DefaultValue(0)]
		[Browsable(true)][DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public int WebServerPort {
			get {
                try { return obj.GetWebServerPort(); }
				catch(CertificateTools.NativeException e) { throw new IPWorksException(e, "OAuth"); } 
			}
			set {
                try { obj.SetWebServerPort(value); }
				catch(CertificateTools.NativeException e) { throw new IPWorksException(e, "OAuth"); } 
			}
		}

		/// <summary>
		/// Backed by the client's GetCertificate and SetCertificate pair, separate from SSLCert,
		/// which uses GetSslCert.
		/// </summary>
		[Category("OAuth")][Description("The certificate with the private key to use when a Secure Sockets Layer (SSL) is enabled.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(true)]
		[Editor(@"nsoftware.IPWorks.CertificateUITypeEditor, nsoftware.IPWorks.Design, Version=26.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", @"System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		public Certificate WebServerSSLCert {
			get {
                try {
                    CertificateTools.Certificate2 ret = obj.GetCertificate();
                    return (ret == null ? null : new Certificate(ret));
				} catch(CertificateTools.NativeException e) { throw new IPWorksException(e, "OAuth"); } 
			}
			set {
                try { obj.SetCertificate(value == null ? null : value.Unwrap()); }
				catch(CertificateTools.NativeException e) { throw new IPWorksException(e, "OAuth"); } 
			}
		}
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		private bool ShouldSerializeWebServerSSLCert(){
			return WebServerSSLCert != null;
		}

		/// <summary>
		/// Backed by the client's SecureWebServer flag, which starts false.
		/// </summary>
		[Category("OAuth")][Description("Whether the web server requires Secure Sockets Layer (SSL) connections.")][DefaultValue(false)]
		[Browsable(true)][DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public bool WebServerSSLEnabled {
			get {
                try { return obj.IsSecureWebServer(); }
				catch(CertificateTools.NativeException e) { throw new IPWorksException(e, "OAuth"); } 
			}
			set {
                try { obj.SetSecureWebServer(value); }
				catch(CertificateTools.NativeException e) { throw new IPWorksException(e, "OAuth"); } 
			}
		}

		//methods
		public void AddCookie(string cookieName, string cookieValue) {
			// Every method runs RTKCheck before it calls the client, so a runtime key that fails
			// validation stops the call before any client work.
			RTKCheck();
            try { obj.AddCookie(cookieName, cookieValue); }
			catch(CertificateTools.NativeException e) { throw new IPWorksException(e, "OAuth"); } 
		}
		
		/// <summary>
		/// Stores the pair through the client's SetParameter; GetParam reads values back through
		/// GetParameter.
		/// </summary>
		public void AddParam(string paramName, string paramValue) {
			RTKCheck();
            try { obj.SetParameter(paramName, paramValue); }
			catch(CertificateTools.NativeException e) { throw new IPWorksException(e, "OAuth"); } 
		}

		/// <summary>
		/// Four exact keys are answered locally without RTKCheck: NodeID, BuildInfo, MajorVersion
		/// and LicenseInfo. LicenseInfo passes the current rtk to LicenseHelper.
		/// </summary>
		public string Config(string configurationString) {
			if (configurationString == "NodeID") return CertificateTools.NodeIdProvider.GetNodeId();
			if (configurationString == "BuildInfo") return "26.0.9785";
			if (configurationString == "MajorVersion") return "26";
            if (configurationString == "LicenseInfo") return CertificateTools.LicenseHelper.GetLicenseInfo(75, typeof(OAuth), this.rtk, "");
            // A string with this exact, case-sensitive prefix never reaches the client. For
            // example, "SetEditionAndPlat=X" passes "X", the text after the 18-character prefix,
            // to LicenseHelper and returns an empty string.
            if (configurationString.StartsWith("SetEditionAndPlat=", StringComparison.InvariantCulture))
            {
                CertificateTools.LicenseHelper.SetEditionAndPlatform(configurationString.Substring("SetEditionAndPlat=".Length));
                return "";
            }
            // A string that starts with UseFIPSCompliantAPI (leading spaces trimmed, case ignored)
            // and has '=' past its first character calls EnableFips with the current rtk before
            // RTKCheck. The same string still goes on to obj.Configure.
            if (configurationString != null && configurationString.Trim().StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0) { CertificateTools.LicenseHelper.EnableFips(rtk); }
            this.RTKCheck();
            // All other strings, including the FIPS setting above, are handled by the client's
            // Configure, and its return value is passed back unchanged.
            try { return obj.Configure(configurationString); }
			catch(CertificateTools.NativeException e) { throw new IPWorksException(e, "OAuth"); } 
		}

		/// <summary>
		/// Forwards to the client's DoEvents after the key check.
		/// </summary>
		public void DoEvents() {
			RTKCheck();
            try { obj.DoEvents(); }
			catch(CertificateTools.NativeException e) { throw new IPWorksException(e, "OAuth"); } 
		}
		
		/// <summary>
		/// Returns the client's AcquireToken result unchanged; client failures surface as the
		/// component's exception type.
		/// </summary>
		public string GetAuthorization() {
			RTKCheck();
            try { return obj.AcquireToken(); }
			catch(CertificateTools.NativeException e) { throw new IPWorksException(e, "OAuth"); } 
		}
		
		/// <summary>
		/// Returns the client's BuildAuthorizationUrl result unchanged.
		/// </summary>
		public string GetAuthorizationURL() {
			RTKCheck();
            try { return obj.BuildAuthorizationUrl(); }
			catch(CertificateTools.NativeException e) { throw new IPWorksException(e, "OAuth"); } 
		}
		
		public string GetParam(string paramName) {
			RTKCheck();
            try { return obj.GetParameter(paramName); }
			catch(CertificateTools.NativeException e) { throw new IPWorksException(e, "OAuth"); } 
		}
		
		/// <summary>
		/// Also guarded by RTKCheck, so with a failing key even an interrupt throws before
		/// CancelRequest is called.
		/// </summary>
		public void Interrupt() {
			RTKCheck();
            try { obj.CancelRequest(); }
			catch(CertificateTools.NativeException e) { throw new IPWorksException(e, "OAuth"); } 
		}
		
		/// <summary>
		/// Forwards to the client's Reset; the constructor defaults are not written again here.
		/// </summary>
		public void Reset() {
			RTKCheck();
            try { obj.Reset(); }
			catch(CertificateTools.NativeException e) { throw new IPWorksException(e, "OAuth"); } 
		}
		
		/// <summary>
		/// Maps to the client's UseLocalRedirect, while StopWebServer below maps to a client method
		/// of the same name.
		/// </summary>
		public void StartWebServer() {
			RTKCheck();
            try { obj.UseLocalRedirect(); }
			catch(CertificateTools.NativeException e) { throw new IPWorksException(e, "OAuth"); } 
		}
		
		public void StopWebServer() {
			RTKCheck();
            try { obj.StopWebServer(); }
			catch(CertificateTools.NativeException e) { throw new IPWorksException(e, "OAuth"); } 
		}
		
        /// <summary>
        /// Handler signatures for the events above. The Fire methods pass this as sender, with the
        /// matching args type.
        /// </summary>
        public delegate void OnConnectedHandler(object sender, OAuthConnectedEventArgs e);
        public delegate void OnConnectionStatusHandler(object sender, OAuthConnectionStatusEventArgs e);
        public delegate void OnDisconnectedHandler(object sender, OAuthDisconnectedEventArgs e);
        public delegate void OnEndTransferHandler(object sender, OAuthEndTransferEventArgs e);
        public delegate void OnErrorHandler(object sender, OAuthErrorEventArgs e);
        public delegate void OnHeaderHandler(object sender, OAuthHeaderEventArgs e);
        public delegate void OnLaunchBrowserHandler(object sender, OAuthLaunchBrowserEventArgs e);
        public delegate void OnLogHandler(object sender, OAuthLogEventArgs e);
        public delegate void OnRedirectHandler(object sender, OAuthRedirectEventArgs e);
        public delegate void OnReturnURLHandler(object sender, OAuthReturnURLEventArgs e);
        public delegate void OnSSLServerAuthenticationHandler(object sender, OAuthSSLServerAuthenticationEventArgs e);
        public delegate void OnSSLStatusHandler(object sender, OAuthSSLStatusEventArgs e);
        public delegate void OnSetCookieHandler(object sender, OAuthSetCookieEventArgs e);
        public delegate void OnStartTransferHandler(object sender, OAuthStartTransferEventArgs e);
        public delegate void OnStatusHandler(object sender, OAuthStatusEventArgs e);
        public delegate void OnTransferHandler(object sender, OAuthTransferEventArgs e);
	}

}
