using nsoftware.BribeNex;
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.IO;
#pragma warning disable CS1591

namespace nsoftware.IPWorks {
	/// <summary>
	///   The CardDAV component allows you to manage contacts on a WebDAV/CardDAV server.
	/// </summary>
	/// <remarks>
	///   The CardDAV component should be used to retrieve and edit contacts on any standards-based CardDAV server (e.g. Cyrus, DAViCal, SabreDAV). CardDAV stores contacts in a standards based format, called <i>vCard</i>, which allows cards to interoperate with other address book applications and services.
	///   <para>&nbsp;</para>
	///   Authentication to the server can be done in one of the supported authentication schemes, which include <i>Basic</i> and <i>Digest</i>. These authentication schemes are required by most CardDAV servers to protect user data. Traffic between the client and server can also be encrypted with TLS.
	///   <para>&nbsp;</para>
	///   Files associated with a particular contact can be exported and imported into CardDAV using vCard serialization. The following is a partial example of the serialization format:
	///   <para>&nbsp;</para>
	///   <code>BEGIN:VCARD<br>VERSION:3.0<br>N:Gump;Forrest;;Mr.;<br>FN:Forrest Gump<br>UID:7fqejk-m8pks2-324fr2314<br>END:VCARD</code>
	///   <para>&nbsp;</para>
	///   Full WebDAV/CardDAV capabilities can be accessed though the <i>Config</i> method and executing custom HTTP requests.
	///   <para />
	///   The CardDAV component implements a number of enumerations and collection classes in order to support this functionality. For
	///   further information please see the CardDAV <b>Enumerations</b> and <b>Collections</b> documents.
	/// </remarks>
	[LicenseProvider(typeof(CardDAVExtraValues))]
	[DefaultEvent("OnTransfer")]
	public class CardDAV : System.ComponentModel.Component, CertificateTools.IHttpEventListener, CertificateTools.ISslEventListener {
		/// <summary>
		/// Key passed to LicenseManager.LockContext and UnlockContext. Both calls must use the same
		/// object. Being static, it is shared by every instance.
		/// </summary>
		private static readonly object licenseManagerLock = new object();
		/// <summary>
		/// Cached context object. While it is null, GetHttpContextBase is asked instead.
		/// </summary>
		private static object httpCtx = null;
		/// <summary>
		/// Any exception from the lookup counts as no context, so the constructor falls through to
		/// plain LicenseManager validation.
		/// </summary>
		private static object GetHttpContext()
		{
			try { return httpCtx ?? GetHttpContextBase(); }
			catch { return null; }
		}
		private static object GetHttpContextBase()
		{
			return null;
		}

		/// <summary>
		/// Native client that holds all component state. Every property and method delegates to it
		/// and rethrows its NativeException as IPWorksException tagged "CardDAV".
		/// </summary>
		CertificateTools.CardDavClient obj;
		/// <summary>
		/// Handed to the client at construction and locked by InvokeEvent while a posted handler
		/// runs.
		/// </summary>
		object syncObj;

		/// <summary>
		/// Runtime key. It is null until the constructor receives one or the RuntimeLicense getter
		/// derives it. Setting RuntimeLicense to "-" clears it back to null, and null or empty
		/// values are ignored.
		/// </summary>
		string rtk;
		/// <summary>
		/// Set only after a successful check, so RTKCheck does the check at most once per instance.
		/// </summary>
		bool rtk_pass;
		/// <summary>
		/// License returned by LicenseManager.Validate, held so MyDispose can release it.
		/// </summary>
		System.ComponentModel.License lob = null;
		/// <summary>
		/// When set, events raised from another synchronization context are posted to it. While it
		/// is null, handlers run on the raising thread.
		/// </summary>
		System.Threading.SynchronizationContext invoker;

		/// <summary>
		/// All constructors funnel into the two-argument form. A null rtk selects LicenseManager
		/// validation instead of a runtime key.
		/// </summary>
		public CardDAV() : this((System.ComponentModel.IContainer)null) {}
		public CardDAV(string rtk) : this((System.ComponentModel.IContainer)null, rtk) {}
		public CardDAV(System.ComponentModel.IContainer container) : this(container, null) {}
		public CardDAV(System.ComponentModel.IContainer container, string rtk) {
			/* Required for Windows.Forms Class Composition Designer support */
			if (container != null) container.Add(this);
			// These defaults must match the DefaultValue attributes on the corresponding
			// properties (Timeout 60, AuthScheme authBasic, FollowRedirects frNever, SSLProvider
			// sslpAutomatic, strings empty). Otherwise the designer would skip serializing values
			// that really differ. A NativeException anywhere in this block is swallowed, so
			// setters after the failing call are not applied.
			try {
				syncObj = new object();
				// syncObj is created first because the client receives it here and shares it with
				// InvokeEvent.
				obj = new CertificateTools.CardDavClient(this, syncObj);
				obj.SetProductName("IPWorks");
				obj.SetBuildNumber("9785");
				obj.SetAuthorization((string) ("" ?? ""));
				obj.SetAuthScheme(((int) CardDAVAuthSchemes.authBasic));
				obj.SetItemEtag((string) ("" ?? ""));
				obj.SetFollowRedirects(((int) CardDAVFollowRedirects.frNever));
				obj.SetFullName((string) ("" ?? ""));
				obj.SetGender((string) ("" ?? ""));
				obj.SetKind((string) ("" ?? ""));
				obj.SetName((string) ("" ?? ""));
				obj.SetNickname((string) ("" ?? ""));
				obj.SetNote((string) ("" ?? ""));
				obj.SetOrganization((string) ("" ?? ""));
				obj.SetPassword((string) ("" ?? ""));
				obj.SetRole((string) ("" ?? ""));
				obj.SetSslProvider(((int) CardDAVSSLProviders.sslpAutomatic));
				obj.SetTimeout((int) 60);
				obj.SetTitle((string) ("" ?? ""));
				obj.SetUid((string) ("" ?? ""));
				obj.SetUsername((string) ("" ?? ""));
				obj.SetVCardVersion((string) ("" ?? ""));
			}
			catch (CertificateTools.NativeException) {
			}

			// A key given to the constructor is checked at once. Later method calls skip the check
			// after it has passed.
			if (rtk != null)
			{
				this.rtk = rtk;
				RTKCheck();
			}
			else if (GetHttpContext() != null && System.ComponentModel.LicenseManager.CurrentContext.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime)
			{
				// LicenseManager.CurrentContext is static, so the swap-validate-restore sequence
				// is serialized across all instances and threads.
				lock (typeof(System.ComponentModel.LicenseManager))
				{
					System.ComponentModel.LicenseContext prevContext = System.ComponentModel.LicenseManager.CurrentContext;
					try
					{
						// CurrentContext can only be assigned while the context is unlocked, so it
						// is replaced before LockContext.
						System.ComponentModel.LicenseManager.CurrentContext = new CertificateTools.RuntimeLicenseContext();
						// Keeps any other code from changing the context while Validate runs.
						System.ComponentModel.LicenseManager.LockContext(licenseManagerLock);
						// A failure here is swallowed, so construction continues without a license
						// object.
						System.ComponentModel.LicenseManager.Validate(typeof(CardDAV), this);
					}
					catch (System.Exception)
					{
						// not licensed
					}
					finally
					{
						// Unlock must come before the restore, because CurrentContext cannot be
						// assigned while locked.
						System.ComponentModel.LicenseManager.UnlockContext(licenseManagerLock);
						System.ComponentModel.LicenseManager.CurrentContext = prevContext;
					}
				}
			}
			else
			{
				// Validate throws LicenseException when no valid license is found, so construction
				// fails here. The license is kept for disposal.
				lob = System.ComponentModel.LicenseManager.Validate(typeof(CardDAV), this);
			}

		}

		/// <summary>
		/// The getter returns a fixed string and the setter discards its value, so a serialized
		/// About value has no effect.
		/// </summary>
		[ParenthesizePropertyNameAttribute(true)]
		[Editor("nsoftware.IPWorks.AboutCardDAVTypeEditor, nsoftware.IPWorks.Design, Version=26.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		[Description("Information about the component. Click to visit the product web page.")]
		[DefaultValue("IPWorks 2026 - www.nsoftware.com")]
		public string About { get { return "IPWorks 2026 [Build 9785]"; } set { } }

    	/// <summary>
    	///   Runtime license key (derived automatically from the development license).
    	/// </summary>
    	[Browsable(false)]
    	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    	[DefaultValue("")]
    	[Category("CardDAV")]
    	[Description("Runtime license key (derived automatically from the development license).")]
    	public string RuntimeLicense { get { if (rtk != null && rtk.Length > 0) return rtk; try { int lbuf = 0; rtk = CertificateTools.LicenseHelper.GetRuntimeLicense(99, typeof(CardDAV), ref lbuf); } catch (Exception) { } return rtk ?? ""; } set { if (value != null && value.Length > 0) rtk = value; if (value == "-") rtk = null;  } }

		/// <summary>
		/// rtk_pass is set only after CheckRuntimeLicense returns, so a check that throws runs
		/// again on the next call.
		/// </summary>
		void RTKCheck() {
			if (!rtk_pass) {
				CertificateTools.LicenseHelper.CheckRuntimeLicense(99, typeof(CardDAV), rtk);
				rtk_pass = true;
			}
		}

		/// <summary>
		/// lob is cleared after disposal so a second Dispose does not release it twice.
		/// </summary>
		void MyDispose() {
			if (lob != null)
			{
				lob.Dispose();
				lob = null;
			}

			if (obj != null) {
				obj.Dispose();
			}
		}

		/// <summary>
		/// base.Dispose runs in finally, so the component is still removed from its container and
		/// Disposed is raised even if releasing the client throws.
		/// </summary>
		protected override void Dispose(bool disposing) {
			try {
				MyDispose();
			}
			finally {
				base.Dispose(disposing);
			}
		}

		[Description("Fired immediately after a connection completes (or fails).")]
		public event CardDAV.OnConnectedHandler OnConnected;
		/// <summary>
		/// Called by the client. The args object is built only when a handler is attached. A
		/// handler exception is reported through OnError and then handed to the client instead of
		/// escaping to the raising code.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireConnected(int statusCode, string description) {
			if (OnConnected != null)
			{
				CardDAVConnectedEventArgs e = new CardDAVConnectedEventArgs();
				// Charset is read per event so byte-valued fields decode with the client's current
				// setting.
				e.Charset = obj.GetCharset();
				e._StatusCode = statusCode;
				e._Description = description;
				try {
					// The handler is posted only when an invoker exists and the raising thread is
					// on a different context. Otherwise it runs inline, and posting to the current
					// context could deadlock the wait in InvokeEvent.
					if ((invoker != null) && (invoker != System.Threading.SynchronizationContext.Current)) InvokeEvent(OnConnected, e);
					else OnConnected(this, e);
				}
				catch (System.Exception ex) {
					// Error code -1 marks an exception thrown by user handler code rather than by
					// the client.
					CertificateTools.NativeException ce = new CertificateTools.NativeException(ex, -1, "An unhandled error occurred in the Connected event handler: " + ex.Message);
					ReportEventError(ce);
					obj.HandleEventError(ce);
				}
			}
		}

		[Description("Fired to indicate changes in the connection state.")]
		public event CardDAV.OnConnectionStatusHandler OnConnectionStatus;
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireConnectionStatus(string connectionEvent, int statusCode, string description) {
			if (OnConnectionStatus != null)
			{
				CardDAVConnectionStatusEventArgs e = new CardDAVConnectionStatusEventArgs();
				e.Charset = obj.GetCharset();
				e._ConnectionEvent = connectionEvent;
				e._StatusCode = statusCode;
				e._Description = description;
				try {
					if ((invoker != null) && (invoker != System.Threading.SynchronizationContext.Current)) InvokeEvent(OnConnectionStatus, e);
					else OnConnectionStatus(this, e);
				}
				catch (System.Exception ex) {
					CertificateTools.NativeException ce = new CertificateTools.NativeException(ex, -1, "An unhandled error occurred in the ConnectionStatus event handler: " + ex.Message);
					ReportEventError(ce);
					obj.HandleEventError(ce);
				}
			}
		}

		[Description("Fires for each contact received.")]
		public event CardDAV.OnContactDetailsHandler OnContactDetails;
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireContactDetails(string resourceURI, string responseStatus, string ETag, string contactData) {
			if (OnContactDetails != null)
			{
				CardDAVContactDetailsEventArgs e = new CardDAVContactDetailsEventArgs();
				e.Charset = obj.GetCharset();
				e._ResourceURI = resourceURI;
				e._ResponseStatus = responseStatus;
				e._ETag = ETag;
				e._ContactData = contactData;
				try {
					if ((invoker != null) && (invoker != System.Threading.SynchronizationContext.Current)) InvokeEvent(OnContactDetails, e);
					else OnContactDetails(this, e);
				}
				catch (System.Exception ex) {
					CertificateTools.NativeException ce = new CertificateTools.NativeException(ex, -1, "An unhandled error occurred in the ContactDetails event handler: " + ex.Message);
					ReportEventError(ce);
					obj.HandleEventError(ce);
				}
			}
		}

		[Description("Fired when a connection is closed.")]
		public event CardDAV.OnDisconnectedHandler OnDisconnected;
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireDisconnected(int statusCode, string description) {
			if (OnDisconnected != null)
			{
				CardDAVDisconnectedEventArgs e = new CardDAVDisconnectedEventArgs();
				e.Charset = obj.GetCharset();
				e._StatusCode = statusCode;
				e._Description = description;
				try {
					if ((invoker != null) && (invoker != System.Threading.SynchronizationContext.Current)) InvokeEvent(OnDisconnected, e);
					else OnDisconnected(this, e);
				}
				catch (System.Exception ex) {
					CertificateTools.NativeException ce = new CertificateTools.NativeException(ex, -1, "An unhandled error occurred in the Disconnected event handler: " + ex.Message);
					ReportEventError(ce);
					obj.HandleEventError(ce);
				}
			}
		}

		[Description("This event is fired when a document finishes transferring.")]
		public event CardDAV.OnEndTransferHandler OnEndTransfer;
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireEndTransfer(int direction) {
			if (OnEndTransfer != null)
			{
				CardDAVEndTransferEventArgs e = new CardDAVEndTransferEventArgs();
				e.Charset = obj.GetCharset();
				e._Direction = direction;
				try {
					if ((invoker != null) && (invoker != System.Threading.SynchronizationContext.Current)) InvokeEvent(OnEndTransfer, e);
					else OnEndTransfer(this, e);
				}
				catch (System.Exception ex) {
					CertificateTools.NativeException ce = new CertificateTools.NativeException(ex, -1, "An unhandled error occurred in the EndTransfer event handler: " + ex.Message);
					ReportEventError(ce);
					obj.HandleEventError(ce);
				}
			}
		}

		[Description("Fired when information is available about errors during data delivery.")]
		public event CardDAV.OnErrorHandler OnError;
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description) {
			if (OnError != null)
			{
				CardDAVErrorEventArgs e = new CardDAVErrorEventArgs();
				e.Charset = obj.GetCharset();
				e._ErrorCode = errorCode;
				e._Description = description;
				try {
					if ((invoker != null) && (invoker != System.Threading.SynchronizationContext.Current)) InvokeEvent(OnError, e);
					else OnError(this, e);
				}
				catch (System.Exception ex) {
					CertificateTools.NativeException ce = new CertificateTools.NativeException(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
					// Calling ReportEventError here would raise OnError again from inside a
					// failing OnError handler.
					obj.HandleEventError(ce);
				}
			}
		}

		[Description("Fired every time a header line comes in.")]
		public event CardDAV.OnHeaderHandler OnHeader;
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireHeader(string field, string value) {
			if (OnHeader != null)
			{
				CardDAVHeaderEventArgs e = new CardDAVHeaderEventArgs();
				e.Charset = obj.GetCharset();
				e._Field = field;
				e._Value = value;
				try {
					if ((invoker != null) && (invoker != System.Threading.SynchronizationContext.Current)) InvokeEvent(OnHeader, e);
					else OnHeader(this, e);
				}
				catch (System.Exception ex) {
					CertificateTools.NativeException ce = new CertificateTools.NativeException(ex, -1, "An unhandled error occurred in the Header event handler: " + ex.Message);
					ReportEventError(ce);
					obj.HandleEventError(ce);
				}
			}
		}

		[Description("Fired once for each log message.")]
		public event CardDAV.OnLogHandler OnLog;
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireLog(int logLevel, string message, string logType) {
			if (OnLog != null)
			{
				CardDAVLogEventArgs e = new CardDAVLogEventArgs();
				e.Charset = obj.GetCharset();
				e._LogLevel = logLevel;
				e._Message = message;
				e._LogType = logType;
				try {
					if ((invoker != null) && (invoker != System.Threading.SynchronizationContext.Current)) InvokeEvent(OnLog, e);
					else OnLog(this, e);
				}
				catch (System.Exception ex) {
					CertificateTools.NativeException ce = new CertificateTools.NativeException(ex, -1, "An unhandled error occurred in the Log event handler: " + ex.Message);
					ReportEventError(ce);
					obj.HandleEventError(ce);
				}
			}
		}

		[Description("Fired when a redirection is received from the server.")]
		public event CardDAV.OnRedirectHandler OnRedirect;
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireRedirect(string location, bool[] accept) {
			if (OnRedirect != null)
			{
				CardDAVRedirectEventArgs e = new CardDAVRedirectEventArgs();
				e.Charset = obj.GetCharset();
				e._Location = location;
				// accept must have at least one element.
				e._Accept = accept[0];
				try {
					if ((invoker != null) && (invoker != System.Threading.SynchronizationContext.Current)) InvokeEvent(OnRedirect, e);
					else OnRedirect(this, e);
				}
				catch (System.Exception ex) {
					CertificateTools.NativeException ce = new CertificateTools.NativeException(ex, -1, "An unhandled error occurred in the Redirect event handler: " + ex.Message);
					ReportEventError(ce);
					obj.HandleEventError(ce);
				}
				// Copied back after the catch, so an Accept value set before a handler exception
				// still takes effect.
				accept[0] = e._Accept;
			}
		}

		[Description("Fired for every cookie set by the server.")]
		public event CardDAV.OnSetCookieHandler OnSetCookie;
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSetCookie(string name, string value, string expires, string domain, string path, bool secure) {
			if (OnSetCookie != null)
			{
				CardDAVSetCookieEventArgs e = new CardDAVSetCookieEventArgs();
				e.Charset = obj.GetCharset();
				e._Name = name;
				e._Value = value;
				e._Expires = expires;
				e._Domain = domain;
				e._Path = path;
				e._Secure = secure;
				try {
					if ((invoker != null) && (invoker != System.Threading.SynchronizationContext.Current)) InvokeEvent(OnSetCookie, e);
					else OnSetCookie(this, e);
				}
				catch (System.Exception ex) {
					CertificateTools.NativeException ce = new CertificateTools.NativeException(ex, -1, "An unhandled error occurred in the SetCookie event handler: " + ex.Message);
					ReportEventError(ce);
					obj.HandleEventError(ce);
				}
			}
		}

		[Description("Fired after the server presents its certificate to the client.")]
		public event CardDAV.OnSSLServerAuthenticationHandler OnSSLServerAuthentication;
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
			if (OnSSLServerAuthentication != null)
			{
				CardDAVSSLServerAuthenticationEventArgs e = new CardDAVSSLServerAuthenticationEventArgs();
				e.Charset = obj.GetCharset();
				e._CertEncodedB = certEncoded;
				e._CertSubject = certSubject;
				e._CertIssuer = certIssuer;
				e._Status = status;
				// Seeds the args with the client's own verdict, so a handler that leaves Accept
				// alone keeps that verdict.
				e._Accept = accept[0];
				try {
					if ((invoker != null) && (invoker != System.Threading.SynchronizationContext.Current)) InvokeEvent(OnSSLServerAuthentication, e);
					else OnSSLServerAuthentication(this, e);
				}
				catch (System.Exception ex) {
					CertificateTools.NativeException ce = new CertificateTools.NativeException(ex, -1, "An unhandled error occurred in the SSLServerAuthentication event handler: " + ex.Message);
					ReportEventError(ce);
					obj.HandleEventError(ce);
				}
				// Copied back even after a handler exception, so the client sees the last value
				// the handler set.
				accept[0] = e._Accept;
			}
		}

		[Description("Fired when secure connection progress messages are available.")]
		public event CardDAV.OnSSLStatusHandler OnSSLStatus;
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSLStatus(string message) {
			if (OnSSLStatus != null)
			{
				CardDAVSSLStatusEventArgs e = new CardDAVSSLStatusEventArgs();
				e.Charset = obj.GetCharset();
				e._Message = message;
				try {
					if ((invoker != null) && (invoker != System.Threading.SynchronizationContext.Current)) InvokeEvent(OnSSLStatus, e);
					else OnSSLStatus(this, e);
				}
				catch (System.Exception ex) {
					CertificateTools.NativeException ce = new CertificateTools.NativeException(ex, -1, "An unhandled error occurred in the SSLStatus event handler: " + ex.Message);
					ReportEventError(ce);
					obj.HandleEventError(ce);
				}
			}
		}

		[Description("This event is fired when a document starts transferring (after the headers).")]
		public event CardDAV.OnStartTransferHandler OnStartTransfer;
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireStartTransfer(int direction) {
			if (OnStartTransfer != null)
			{
				CardDAVStartTransferEventArgs e = new CardDAVStartTransferEventArgs();
				e.Charset = obj.GetCharset();
				e._Direction = direction;
				try {
					if ((invoker != null) && (invoker != System.Threading.SynchronizationContext.Current)) InvokeEvent(OnStartTransfer, e);
					else OnStartTransfer(this, e);
				}
				catch (System.Exception ex) {
					CertificateTools.NativeException ce = new CertificateTools.NativeException(ex, -1, "An unhandled error occurred in the StartTransfer event handler: " + ex.Message);
					ReportEventError(ce);
					obj.HandleEventError(ce);
				}
			}
		}

		[Description("Fired when the HTTP status line is received from the server.")]
		public event CardDAV.OnStatusHandler OnStatus;
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireStatus(string HTTPVersion, int statusCode, string description) {
			if (OnStatus != null)
			{
				CardDAVStatusEventArgs e = new CardDAVStatusEventArgs();
				e.Charset = obj.GetCharset();
				e._HTTPVersion = HTTPVersion;
				e._StatusCode = statusCode;
				e._Description = description;
				try {
					if ((invoker != null) && (invoker != System.Threading.SynchronizationContext.Current)) InvokeEvent(OnStatus, e);
					else OnStatus(this, e);
				}
				catch (System.Exception ex) {
					CertificateTools.NativeException ce = new CertificateTools.NativeException(ex, -1, "An unhandled error occurred in the Status event handler: " + ex.Message);
					ReportEventError(ce);
					obj.HandleEventError(ce);
				}
			}
		}

		[Description("Fired while a document transfers (delivers document).")]
		public event CardDAV.OnTransferHandler OnTransfer;
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text) {
			if (OnTransfer != null)
			{
				CardDAVTransferEventArgs e = new CardDAVTransferEventArgs();
				e.Charset = obj.GetCharset();
				e._Direction = direction;
				e._BytesTransferred = bytesTransferred;
				e._PercentDone = percentDone;
				e._TextB = text;
				try {
					if ((invoker != null) && (invoker != System.Threading.SynchronizationContext.Current)) InvokeEvent(OnTransfer, e);
					else OnTransfer(this, e);
				}
				catch (System.Exception ex) {
					CertificateTools.NativeException ce = new CertificateTools.NativeException(ex, -1, "An unhandled error occurred in the Transfer event handler: " + ex.Message);
					ReportEventError(ce);
					obj.HandleEventError(ce);
				}
			}
		}

		/// <summary>
		/// Raises OnError directly on the current thread with the wrapped code and description. It
		/// does not go through invoker, and Charset stays unset.
		/// </summary>
		void ReportEventError(CertificateTools.NativeException ce) {
			if (OnError != null) {
				CardDAVErrorEventArgs e = new CardDAVErrorEventArgs();
				e._ErrorCode = ce.GetErrorCode();
				e._Description = ce.GetDescription();
				OnError(this, e);
			}
		}


		/// <summary>
		/// Both accessors throw on this target, so invoker cannot be assigned through this
		/// property.
		/// </summary>
		[DefaultValue((string)null)]
		[Browsable(true)]
		[Description("If set to a valid Control, all event calls are synchronized through it.")]
		public System.Threading.SynchronizationContext InvokeThrough {
			get { throw new IPWorksException("InvokeThrough is not supported in net6.0", null, "CardDAV"); }
			set { throw new IPWorksException("InvokeThrough is not supported in net6.0", null, "CardDAV"); }
		}

		/// <summary>
		/// Posts the handler to invoker and blocks the raising thread until it has run. This way,
		/// values the handler writes into the args (such as Accept) are read only after it returns.
		/// </summary>
		void InvokeEvent(System.Delegate onEventDelegate, object onEventArgs) {
			// Holding syncObj means at most one posted event is in flight for this component at a
			// time.
			lock (syncObj) {
				bool finished = false;
				System.Exception handlerError = null;
				// The lambda parameter shadows the obj field. The posted state is null and unused.
				invoker.Post(obj => {
					try {
						onEventDelegate.DynamicInvoke(new object[] { this, onEventArgs } );
					}
					catch (System.Exception ex) { handlerError = ex.InnerException ?? ex; }
					finally {
						// Set in finally so the wait below ends even when the handler throws.
						finished = true;
					}
				}, null);
				// Polls in 10 ms steps until the posted callback signals completion.
				while (!finished) {
					CertificateTools.ThreadWaiter.Wait(syncObj, 10);
				}
				if (handlerError != null) throw handlerError;
			}
		}

    
    	/// <summary>
    	///   Gets or sets an object that can be used to synchronize access to this component.
    	/// </summary>
    	[Browsable(false)]
    	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    	[Description("Gets or sets an object that can be used to synchronize access to this component.")]
    	public object SyncRoot { get { return obj.GetSyncRoot(); } set { obj.SetSyncRoot(value); } }
    
    	/// <summary>
    	///   A collection of address books.
    	/// </summary>
    	[Browsable(true)]
    	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    	[Category("CardDAV")]
    	[Description("A collection of address books.")]
    	public CardAddressbookInfoList Addressbooks { get { try { return new CardAddressbookInfoList(obj.GetAddressbooks(), false); } catch (CertificateTools.NativeException ex) { throw new IPWorksException(ex, "CardDAV"); } } }

    	/// <summary>
    	///   The address information for a contact.
    	/// </summary>
    	[Browsable(true)]
    	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    	[Category("CardDAV")]
    	[Description("The address information for a contact.")]
    	public CardCustomPropList Addresses { get { try { return new CardCustomPropList(obj.GetAddresses(), false); } catch (CertificateTools.NativeException ex) { throw new IPWorksException(ex, "CardDAV"); } } }

    	/// <summary>
    	///   The date of marriage, or equivalent for a contact.
    	/// </summary>
    	[Browsable(true)]
    	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    	[Category("CardDAV")]
    	[Description("The date of marriage, or equivalent for a contact.")]
    	public CardCustomProp Anniversary { get { try { CertificateTools.LabeledValue ret = obj.GetAnniversary(); return ret == null ? null : new CardCustomProp(ret); } catch (CertificateTools.NativeException ex) { throw new IPWorksException(ex, "CardDAV"); } } set { try { obj.SetAnniversary(value != null ? value.Unwrap() : null); } catch (CertificateTools.NativeException ex) { throw new IPWorksException(ex, "CardDAV"); } } }
		/// <exclude/>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeAnniversary() { return Anniversary != null;}

    	/// <summary>
    	///   This property includes the Authorization string to be sent to the server.
    	/// </summary>
    	[Browsable(true)]
    	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    	[DefaultValue("")]
    	[Category("CardDAV")]
    	[Description("This property includes the Authorization string to be sent to the server.")]
    	public string Authorization { get { try { return obj.GetAuthorization(); } catch (CertificateTools.NativeException ex) { throw new IPWorksException(ex, "CardDAV"); } } set { try { obj.SetAuthorization(value); } catch (CertificateTools.NativeException ex) { throw new IPWorksException(ex, "CardDAV"); } } }

    	/// <summary>
    	///   This property specifies the authentication scheme to use when server authentication is required.
    	/// </summary>
    	[Browsable(true)]
    	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    	[DefaultValue(CardDAVAuthSchemes.authBasic)]
    	[Category("CardDAV")]
    	[Description("This property specifies the authentication scheme to use when server authentication is required.")]
    	public CardDAVAuthSchemes AuthScheme { get { try { return (CardDAVAuthSchemes) obj.GetAuthScheme(); } catch (CertificateTools.NativeException ex) { throw new IPWorksException(ex, "CardDAV"); } } set { try { obj.SetAuthScheme((int) value); } catch (CertificateTools.NativeException ex) { throw new IPWorksException(ex, "CardDAV"); } } }

    	/// <summary>
    	///   The birth date of the contact.
    	/// </summary>
    	[Browsable(true)]
    	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    	[Category("CardDAV")]
    	[Description("The birth date of the contact.")]
    	public CardCustomProp BirthDay { get { try { CertificateTools.LabeledValue ret = obj.GetBirthday(); return ret == null ? null : new CardCustomProp(ret); } catch (CertificateTools.NativeException ex) { throw new IPWorksException(ex, "CardDAV"); } } set { try { obj.SetBirthday(value != null ? value.Unwrap() : null); } catch (CertificateTools.NativeException ex) { throw new IPWorksException(ex, "CardDAV"); } } }
		/// <exclude/>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeBirthDay() { return BirthDay != null;}

    	/// <summary>
    	///   Whether the component is connected.
    	/// </summary>
    	[Browsable(false)]
    	[ReadOnly(true)]
    	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    	[DefaultValue(false)]
    	[Category("CardDAV")]
    	[Description("Whether the component is connected.")]
    	public bool Connected { get { try { return obj.IsOpen(); } catch (CertificateTools.NativeException ex) { throw new IPWorksException(ex, "CardDAV"); } } }

    	/// <summary>
    	///   A collection of cookies.
    	/// </summary>
    	[Browsable(false)]
    	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    	[Category("CardDAV")]
    	[Description("A collection of cookies.")]
    	public HTTPCookieList Cookies { get { try { return new HTTPCookieList(obj.GetCookies(), false); } catch (CertificateTools.NativeException ex) { throw new IPWorksException(ex, "CardDAV"); } } }

    	/// <summary>
    	///   List of extra properties that may be used to extend the functionality of this component.
    	/// </summary>
    	[Browsable(false)]
    	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    	[Category("CardDAV")]
    	[Description("List of extra properties that may be used to extend the functionality of this component.")]
    	public CardCustomPropList CustomProperties { get { try { return new CardCustomPropList(obj.GetCustomProperties(), false); } catch (CertificateTools.NativeException ex) { throw new IPWorksException(ex, "CardDAV"); } } }

    	/// <summary>
    	///   The email address of a contact.
    	/// </summary>
    	[Browsable(true)]
    	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    	[Category("CardDAV")]
    	[Description("The email address of a contact.")]
    	public CardCustomPropList EMails { get { try { return new CardCustomPropList(obj.GetEmailAddresses(), false); } catch (CertificateTools.NativeException ex) { throw new IPWorksException(ex, "CardDAV"); } } }

    	/// <summary>
    	///   Identifier returned by the CardDAV server which is used to synchronize edits.
    	/// </summary>
    	[Browsable(true)]
    	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    	[DefaultValue("")]
    	[Category("CardDAV")]
    	[Description("Identifier returned by the CardDAV server which is used to synchronize edits.")]
    	public string ETag { get { try { return obj.GetItemEtag(); } catch (CertificateTools.NativeException ex) { throw new IPWorksException(ex, "CardDAV"); } } set { try { obj.SetItemEtag(value); } catch (CertificateTools.NativeException ex) { throw new IPWorksException(ex, "CardDAV"); } } }

    	/// <summary>
    	///   A set of properties related to firewall access.
    	/// </summary>
    	[Browsable(true)]
    	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    	[Category("CardDAV")]
    	[Description("A set of properties related to firewall access.")]
    	public Firewall Firewall { get { try { CertificateTools.FirewallSettings ret = obj.GetFirewall(); return ret == null ? null : new Firewall(ret); } catch (CertificateTools.NativeException ex) { throw new IPWorksException(ex, "CardDAV"); } } set { try { obj.SetFirewall(value != null ? value.Unwrap() : null); } catch (CertificateTools.NativeException ex) { throw new IPWorksException(ex, "CardDAV"); } } }
		/// <exclude/>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeFirewall() { return Firewall != null;}

    	/// <summary>
    	///   Determines what happens when the server issues a redirect.
    	/// </summary>
    	[Browsable(true)]
    	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    	[DefaultValue(CardDAVFollowRedirects.frNever)]
    	[Category("CardDAV")]
    	[Description("Determines what happens when the server issues a redirect.")]
    	public CardDAVFollowRedirects FollowRedirects { get { try { return (CardDAVFollowRedirects) obj.GetFollowRedirects(); } catch (CertificateTools.NativeException ex) { throw new IPWorksException(ex, "CardDAV"); } } set { try { obj.SetFollowRedirects((int) value); } catch (CertificateTools.NativeException ex) { throw new IPWorksException(ex, "CardDAV"); } } }

    	/// <summary>
    	///   The formatted name of the contact.
    	/// </summary>
    	[Browsable(true)]
    	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    	[DefaultValue("")]
    	[Category("CardDAV")]
    	[Description("The formatted name of the contact.")]
    	public string FormattedName { get { try { return obj.GetFullName(); } catch (CertificateTools.NativeException ex) { throw new IPWorksException(ex, "CardDAV"); } } set { try { obj.SetFullName(value); } catch (CertificateTools.NativeException ex) { throw new IPWorksException(ex, "CardDAV"); } } }

    	/// <summary>
    	///   The sex and gender identity of a contact.
    	/// </summary>
    	[Browsable(true)]
    	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    	[DefaultValue("")]
    	[Category("CardDAV")]
    	[Description("The sex and gender identity of a contact.")]
    	public string Gender { get { try { return obj.GetGender(); } catch (CertificateTools.NativeException ex) { throw new IPWorksException(ex, "CardDAV"); } } set { try { obj.SetGender(value); } catch (CertificateTools.NativeException ex) { throw new IPWorksException(ex, "CardDAV"); } } }

    	/// <summary>
    	///   The current status of the component.
    	/// </summary>
    	[Browsable(true)]
    	[ReadOnly(true)]
    	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    	[DefaultValue(true)]
    	[Category("CardDAV")]
    	[Description("The current status of the component.")]
    	public bool Idle { get { try { return obj.IsIdle(); } catch (CertificateTools.NativeException ex) { throw new IPWorksException(ex, "CardDAV"); } } }

    	/// <summary>
    	///   The kind of object the vCard represents.
    	/// </summary>
    	[Browsable(true)]
    	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    	[DefaultValue("")]
    	[Category("CardDAV")]
    	[Description("The kind of object the vCard represents.")]
    	public string Kind { get { try { return obj.GetKind(); } catch (CertificateTools.NativeException ex) { throw new IPWorksException(ex, "CardDAV"); } } set { try { obj.SetKind(value); } catch (CertificateTools.NativeException ex) { throw new IPWorksException(ex, "CardDAV"); } } }

    	/// <summary>
    	///   The language(s) that may be used for contacting the entity associated with the vCard.
    	/// </summary>
    	[Browsable(true)]
    	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    	[Category("CardDAV")]
    	[Description("The language(s) that may be used for contacting the entity associated with the vCard.")]
    	public CardCustomPropList Languages { get { try { return new CardCustomPropList(obj.GetLanguages(), false); } catch (CertificateTools.NativeException ex) { throw new IPWorksException(ex, "CardDAV"); } } }

    	/// <summary>
    	///   The name of the local host or user-assigned IP interface through which connections are initiated or accepted.
    	/// </summary>
    	[Browsable(true)]
    	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    	[DefaultValue("")]
    	[Category("CardDAV")]
    	[Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")]
    	public string LocalHost { get { try { return obj.GetLocalHost(); } catch (CertificateTools.NativeException ex) { throw new IPWorksException(ex, "CardDAV"); } } set { try { obj.SetLocalHost(value); } catch (CertificateTools.NativeException ex) { throw new IPWorksException(ex, "CardDAV"); } } }

    	/// <summary>
    	///   The name of a contact.
    	/// </summary>
    	[Browsable(true)]
    	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    	[DefaultValue("")]
    	[Category("CardDAV")]
    	[Description("The name of a contact.")]
    	public string Names { get { try { return obj.GetName(); } catch (CertificateTools.NativeException ex) { throw new IPWorksException(ex, "CardDAV"); } } set { try { obj.SetName(value); } catch (CertificateTools.NativeException ex) { throw new IPWorksException(ex, "CardDAV"); } } }

    	/// <summary>
    	///   The nickname of the object the vCard represents.
    	/// </summary>
    	[Browsable(true)]
    	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    	[DefaultValue("")]
    	[Category("CardDAV")]
    	[Description("The nickname of the object the vCard represents.")]
    	public string NickName { get { try { return obj.GetNickname(); } catch (CertificateTools.NativeException ex) { throw new IPWorksException(ex, "CardDAV"); } } set { try { obj.SetNickname(value); } catch (CertificateTools.NativeException ex) { throw new IPWorksException(ex, "CardDAV"); } } }

    	/// <summary>
    	///   Provides additional information or comments about a contact.
    	/// </summary>
    	[Browsable(true)]
    	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    	[DefaultValue("")]
    	[Category("CardDAV")]
    	[Description("Provides additional information or comments about a contact.")]
    	public string Note { get { try { return obj.GetNote(); } catch (CertificateTools.NativeException ex) { throw new IPWorksException(ex, "CardDAV"); } } set { try { obj.SetNote(value); } catch (CertificateTools.NativeException ex) { throw new IPWorksException(ex, "CardDAV"); } } }

    	/// <summary>
    	///   The organizational name and units associated with a contact.
    	/// </summary>
    	[Browsable(true)]
    	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    	[DefaultValue("")]
    	[Category("CardDAV")]
    	[Description("The organizational name and units associated with a contact.")]
    	public string Organization { get { try { return obj.GetOrganization(); } catch (CertificateTools.NativeException ex) { throw new IPWorksException(ex, "CardDAV"); } } set { try { obj.SetOrganization(value); } catch (CertificateTools.NativeException ex) { throw new IPWorksException(ex, "CardDAV"); } } }

    	/// <summary>
    	///   Other headers as determined by the user (optional).
    	/// </summary>
    	[Browsable(false)]
    	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    	[DefaultValue("")]
    	[Category("CardDAV")]
    	[Description("Other headers as determined by the user (optional).")]
    	public string OtherHeaders { get { try { return obj.GetOtherHeaders(); } catch (CertificateTools.NativeException ex) { throw new IPWorksException(ex, "CardDAV"); } } set { try { obj.SetOtherHeaders(value); } catch (CertificateTools.NativeException ex) { throw new IPWorksException(ex, "CardDAV"); } } }

    	/// <summary>
    	///   This property includes a collection of headers returned from the last request.
    	/// </summary>
    	[Browsable(false)]
    	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    	[Category("CardDAV")]
    	[Description("This property includes a collection of headers returned from the last request.")]
    	public HeaderList ParsedHeaders { get { try { return new HeaderList(obj.GetRequestHeaders(), true); } catch (CertificateTools.NativeException ex) { throw new IPWorksException(ex, "CardDAV"); } } }

    	/// <summary>
    	///   This property includes a password if authentication is to be used.
    	/// </summary>
    	[Browsable(true)]
    	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    	[DefaultValue("")]
    	[Category("CardDAV")]
    	[Description("This property includes a password if authentication is to be used.")]
    	public string Password { get { try { return obj.GetPassword(); } catch (CertificateTools.NativeException ex) { throw new IPWorksException(ex, "CardDAV"); } } set { try { obj.SetPassword(value); } catch (CertificateTools.NativeException ex) { throw new IPWorksException(ex, "CardDAV"); } } }

    	/// <summary>
    	///   The telephone number of a contact.
    	/// </summary>
    	[Browsable(true)]
    	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    	[Category("CardDAV")]
    	[Description("The telephone number of a contact.")]
    	public CardCustomPropList PhoneNumbers { get { try { return new CardCustomPropList(obj.GetTelephones(), false); } catch (CertificateTools.NativeException ex) { throw new IPWorksException(ex, "CardDAV"); } } }

    	/// <summary>
    	///   A photograph or image associated with a contact.
    	/// </summary>
    	[Browsable(true)]
    	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    	[Category("CardDAV")]
    	[Description("A photograph or image associated with a contact.")]
    	public CardCustomProp Photo { get { try { CertificateTools.LabeledValue ret = obj.GetPhoto(); return ret == null ? null : new CardCustomProp(ret); } catch (CertificateTools.NativeException ex) { throw new IPWorksException(ex, "CardDAV"); } } set { try { obj.SetPhoto(value != null ? value.Unwrap() : null); } catch (CertificateTools.NativeException ex) { throw new IPWorksException(ex, "CardDAV"); } } }
		/// <exclude/>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializePhoto() { return Photo != null;}

    	/// <summary>
    	///   A set of properties related to proxy access.
    	/// </summary>
    	[Browsable(true)]
    	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    	[Category("CardDAV")]
    	[Description("A set of properties related to proxy access.")]
    	public Proxy Proxy { get { try { CertificateTools.ProxyConfiguration ret = obj.GetProxySettings(); return ret == null ? null : new Proxy(ret); } catch (CertificateTools.NativeException ex) { throw new IPWorksException(ex, "CardDAV"); } } set { try { obj.SetProxySettings(value != null ? value.Unwrap() : null); } catch (CertificateTools.NativeException ex) { throw new IPWorksException(ex, "CardDAV"); } } }
		/// <exclude/>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeProxy() { return Proxy != null;}

    	/// <summary>
    	///   Criteria used to filter reports.
    	/// </summary>
    	[Browsable(true)]
    	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    	[Category("CardDAV")]
    	[Description("Criteria used to filter reports.")]
    	public CardReportFilter ReportFilter { get { try { CertificateTools.KeyValueSettings ret = obj.GetFilter(); return ret == null ? null : new CardReportFilter(ret); } catch (CertificateTools.NativeException ex) { throw new IPWorksException(ex, "CardDAV"); } } set { try { obj.SetFilter(value != null ? value.Unwrap() : null); } catch (CertificateTools.NativeException ex) { throw new IPWorksException(ex, "CardDAV"); } } }
		/// <exclude/>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeReportFilter() { return ReportFilter != null;}

    	/// <summary>
    	///   The function or part played in a particular situation by a contact.
    	/// </summary>
    	[Browsable(true)]
    	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    	[DefaultValue("")]
    	[Category("CardDAV")]
    	[Description("The function or part played in a particular situation by a contact.")]
    	public string Role { get { try { return obj.GetRole(); } catch (CertificateTools.NativeException ex) { throw new IPWorksException(ex, "CardDAV"); } } set { try { obj.SetRole(value); } catch (CertificateTools.NativeException ex) { throw new IPWorksException(ex, "CardDAV"); } } }

    	/// <summary>
    	///   Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.
    	/// </summary>
    	[Browsable(true)]
    	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    	[Category("CardDAV")]
    	[Description("Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.")]
    	[Editor("nsoftware.IPWorks.CertificateUITypeEditor, nsoftware.IPWorks.Design, Version=26.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
    	public Certificate SSLAcceptServerCert { get { try { CertificateTools.Certificate2 ret = obj.GetSslAcceptServerCert(); return ret == null ? null : new Certificate(ret); } catch (CertificateTools.NativeException ex) { throw new IPWorksException(ex, "CardDAV"); } } set { try { obj.SetSslAcceptServerCert(value != null ? value.Unwrap() : null); } catch (CertificateTools.NativeException ex) { throw new IPWorksException(ex, "CardDAV"); } } }
		/// <exclude/>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLAcceptServerCert() { return SSLAcceptServerCert != null;}

    	/// <summary>
    	///   The certificate to be used during Secure Sockets Layer (SSL) negotiation.
    	/// </summary>
    	[Browsable(true)]
    	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    	[Category("CardDAV")]
    	[Description("The certificate to be used during Secure Sockets Layer (SSL) negotiation.")]
    	[Editor("nsoftware.IPWorks.CertificateUITypeEditor, nsoftware.IPWorks.Design, Version=26.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
    	public Certificate SSLCert { get { try { CertificateTools.Certificate2 ret = obj.GetSslCert(); return ret == null ? null : new Certificate(ret); } catch (CertificateTools.NativeException ex) { throw new IPWorksException(ex, "CardDAV"); } } set { try { obj.SetSslCert(value != null ? value.Unwrap() : null); } catch (CertificateTools.NativeException ex) { throw new IPWorksException(ex, "CardDAV"); } } }
		/// <exclude/>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLCert() { return SSLCert != null;}

    	/// <summary>
    	///   The Secure Sockets Layer/Transport Layer Security (SSL/TLS) implementation to use.
    	/// </summary>
    	[Browsable(true)]
    	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    	[DefaultValue(CardDAVSSLProviders.sslpAutomatic)]
    	[Category("CardDAV")]
    	[Description("The Secure Sockets Layer/Transport Layer Security (SSL/TLS) implementation to use.")]
    	public CardDAVSSLProviders SSLProvider { get { try { return (CardDAVSSLProviders) obj.GetSslProvider(); } catch (CertificateTools.NativeException ex) { throw new IPWorksException(ex, "CardDAV"); } } set { try { obj.SetSslProvider((int) value); } catch (CertificateTools.NativeException ex) { throw new IPWorksException(ex, "CardDAV"); } } }

    	/// <summary>
    	///   The server certificate for the last established connection.
    	/// </summary>
    	[Browsable(true)]
    	[ReadOnly(true)]
    	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    	[Category("CardDAV")]
    	[Description("The server certificate for the last established connection.")]
    	public Certificate SSLServerCert { get { try { CertificateTools.Certificate2 ret = obj.GetSslServerCert(); return ret == null ? null : new Certificate(ret); } catch (CertificateTools.NativeException ex) { throw new IPWorksException(ex, "CardDAV"); } } }
		/// <exclude/>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLServerCert() {  return false; }

    	/// <summary>
    	///   The timeout for the component.
    	/// </summary>
    	[Browsable(true)]
    	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    	[DefaultValue(60)]
    	[Category("CardDAV")]
    	[Description("The timeout for the component.")]
    	public int Timeout { get { try { return obj.GetTimeout(); } catch (CertificateTools.NativeException ex) { throw new IPWorksException(ex, "CardDAV"); } } set { try { obj.SetTimeout(value); } catch (CertificateTools.NativeException ex) { throw new IPWorksException(ex, "CardDAV"); } } }

    	/// <summary>
    	///   The position or job of the object the vCard represents.
    	/// </summary>
    	[Browsable(true)]
    	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    	[DefaultValue("")]
    	[Category("CardDAV")]
    	[Description("The position or job of the object the vCard represents.")]
    	public string Title { get { try { return obj.GetTitle(); } catch (CertificateTools.NativeException ex) { throw new IPWorksException(ex, "CardDAV"); } } set { try { obj.SetTitle(value); } catch (CertificateTools.NativeException ex) { throw new IPWorksException(ex, "CardDAV"); } } }

    	/// <summary>
    	///   A persistent, globally unique identifier for the contact.
    	/// </summary>
    	[Browsable(true)]
    	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    	[DefaultValue("")]
    	[Category("CardDAV")]
    	[Description("A persistent, globally unique identifier for the contact.")]
    	public string UID { get { try { return obj.GetUid(); } catch (CertificateTools.NativeException ex) { throw new IPWorksException(ex, "CardDAV"); } } set { try { obj.SetUid(value); } catch (CertificateTools.NativeException ex) { throw new IPWorksException(ex, "CardDAV"); } } }

    	/// <summary>
    	///   Location of the contact resource on the CardDAV server.
    	/// </summary>
    	[Browsable(true)]
    	[ReadOnly(true)]
    	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    	[DefaultValue("")]
    	[Category("CardDAV")]
    	[Description("Location of the contact resource on the CardDAV server.")]
    	public string URL { get { try { return obj.GetUrl(); } catch (CertificateTools.NativeException ex) { throw new IPWorksException(ex, "CardDAV"); } } }

    	/// <summary>
    	///   This property includes a user name if authentication is to be used.
    	/// </summary>
    	[Browsable(true)]
    	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    	[DefaultValue("")]
    	[Category("CardDAV")]
    	[Description("This property includes a user name if authentication is to be used.")]
    	public string User { get { try { return obj.GetUsername(); } catch (CertificateTools.NativeException ex) { throw new IPWorksException(ex, "CardDAV"); } } set { try { obj.SetUsername(value); } catch (CertificateTools.NativeException ex) { throw new IPWorksException(ex, "CardDAV"); } } }

    	/// <summary>
    	///   The vCard version format.
    	/// </summary>
    	[Browsable(true)]
    	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    	[DefaultValue("")]
    	[Category("CardDAV")]
    	[Description("The vCard version format.")]
    	public string VCardVersion { get { try { return obj.GetVCardVersion(); } catch (CertificateTools.NativeException ex) { throw new IPWorksException(ex, "CardDAV"); } } set { try { obj.SetVCardVersion(value); } catch (CertificateTools.NativeException ex) { throw new IPWorksException(ex, "CardDAV"); } } }
    
    
    
    	/// <summary>
    	///   Adds a cookie to the Cookies collection to be sent.
    	/// </summary>
    	/// <param name="cookieName"> A cookie name. </param>
    	/// <param name="cookieValue"> The cookie value. </param>
		public void AddCookie(string cookieName, string cookieValue) {
			// Every public method runs RTKCheck before touching the client and rethrows
			// NativeException as IPWorksException tagged "CardDAV".
			RTKCheck();
			try {
				obj.AddCookie(cookieName, cookieValue);
			}
			catch (CertificateTools.NativeException ex) { throw new IPWorksException(ex, "CardDAV"); }
		}


    	/// <summary>
    	///   Adds an extra / non-standard property to the contact.
    	/// </summary>
    	/// <param name="varName"> The custom property name. </param>
    	/// <param name="varValue"> The custom property value. </param>
		public void AddCustomProperty(string varName, string varValue) {
			RTKCheck();
			try {
				// The name and value are handed to the client as given, with no checks for null,
				// empty or duplicate names here.
				obj.AddCustomProperty(varName, varValue);
			}
			catch (CertificateTools.NativeException ex) { throw new IPWorksException(ex, "CardDAV"); }
		}


    	/// <summary>
    	///   Sets or retrieves a configuration setting.
    	/// </summary>
    	/// <param name="configurationString"> The configuration string approriate for the method. </param>
		public string Config(string configurationString) {
			// The next keys are answered locally before RTKCheck, so they work without a runtime
			// key. Each comparison is exact and case-sensitive.
			if (configurationString == "NodeID") {
				return CertificateTools.NodeIdProvider.GetNodeId();
			}
			// Fixed values that agree with the build number given to the client in the
			// constructor.
			if (configurationString == "BuildInfo") {
				return "26.0.9785";
			}
			if (configurationString == "MajorVersion") {
				return "26";
			}
			if (configurationString == "LicenseInfo") {
				// Reports on rtk as currently held, which may still be null.
				return CertificateTools.LicenseHelper.GetLicenseInfo(99, typeof(CardDAV), rtk, "");
			}
			// Ordinal-style prefix match. The remainder after "=" is passed on, and the call
			// returns empty without reaching the client.
			if (configurationString != null && configurationString.StartsWith("SetEditionAndPlat=", StringComparison.InvariantCulture))
			{
				CertificateTools.LicenseHelper.SetEditionAndPlatform(configurationString.Substring("SetEditionAndPlat=".Length));
				return "";
			}
			// Matched case-insensitively after trimming, and only when '=' appears after the first
			// character. For "UseFIPSCompliantAPI=true" the FIPS setting is applied, and since
			// there is no return, the string also reaches the client.
			if (configurationString != null && configurationString.Trim().StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0)	 
			{
				CertificateTools.LicenseHelper.ApplyFipsSetting(rtk);
			}
			// Every other string, including null, needs the runtime check and is interpreted by
			// the client.
			RTKCheck();
			try {
				return obj.Config(configurationString);
			}
			catch (CertificateTools.NativeException ex) { throw new IPWorksException(ex, "CardDAV"); }
		}


    	/// <summary>
    	///   Copies a contact from one resourceURI to another.
    	/// </summary>
    	/// <param name="sourceResourceURI"> The contact being copied. </param>
    	/// <param name="destinationResourceURI"> The destination addressbook resource and the new resource name of the contact. </param>
		public void CopyContact(string sourceResourceURI, string destinationResourceURI) {
			RTKCheck();
			try {
				obj.CreateAddressbook(sourceResourceURI, destinationResourceURI);
			}
			catch (CertificateTools.NativeException ex) { throw new IPWorksException(ex, "CardDAV"); }
		}


    	/// <summary>
    	///   Creates a new addressbook collection.
    	/// </summary>
    	/// <param name="resourceURI"> Directory name for the new addressbook. </param>
    	/// <param name="displayName"> Human-readable name for the addressbook. </param>
    	/// <param name="description"> Longer human-readable description of the addressbook. </param>
		public void CreateAddressbook(string resourceURI, string displayName, string description) {
			RTKCheck();
			try {
				obj.MakeAddressbook(resourceURI, displayName, description);
			}
			catch (CertificateTools.NativeException ex) { throw new IPWorksException(ex, "CardDAV"); }
		}


    	/// <summary>
    	///   Creates a new contact.
    	/// </summary>
    	/// <param name="resourceURI"> The destination addressbook resource and the new resource name of the contact. </param>
		public void CreateContact(string resourceURI) {
			RTKCheck();
			try {
				obj.PutContact(resourceURI);
			}
			catch (CertificateTools.NativeException ex) { throw new IPWorksException(ex, "CardDAV"); }
		}


    	/// <summary>
    	///   Deletes an existing addressbook.
    	/// </summary>
    	/// <param name="resourceURI"> The addressbook that is being deleted. </param>
		public void DeleteAddressbook(string resourceURI) {
			RTKCheck();
			try {
				obj.RemoveItem(resourceURI);
			}
			catch (CertificateTools.NativeException ex) { throw new IPWorksException(ex, "CardDAV"); }
		}


    	/// <summary>
    	///   Deletes an existing contact.
    	/// </summary>
    	/// <param name="resourceURI"> The contact that is being deleted. </param>
		public void DeleteContact(string resourceURI) {
			RTKCheck();
			try {
				obj.DeleteItemChecked(resourceURI);
			}
			catch (CertificateTools.NativeException ex) { throw new IPWorksException(ex, "CardDAV"); }
		}


    	/// <summary>
    	///   Processes events from the internal event queue.
    	/// </summary>
		public void DoEvents() {
			RTKCheck();
			try {
				obj.DoEvents();
			}
			catch (CertificateTools.NativeException ex) { throw new IPWorksException(ex, "CardDAV"); }
		}


    	/// <summary>
    	///   Serializes a contact into vCard format.
    	/// </summary>
		public string ExportVCF() {
			RTKCheck();
			try {
				return obj.ExportVcard();
			}
			catch (CertificateTools.NativeException ex) { throw new IPWorksException(ex, "CardDAV"); }
		}


    	/// <summary>
    	///   Sends an OPTIONS request for the specified addressbook and returns the allowable HTTP methods.
    	/// </summary>
    	/// <param name="resourceURI"> The contact whose options are being checked. </param>
		public void GetAddressbookOptions(string resourceURI) {
			RTKCheck();
			try {
				// Results arrive through the response events and collections, not as a return
				// value.
				obj.QueryCapabilities(resourceURI);
			}
			catch (CertificateTools.NativeException ex) { throw new IPWorksException(ex, "CardDAV"); }
		}


    	/// <summary>
    	///   Request an addressbook report and filter the results from the CardDAV server.
    	/// </summary>
    	/// <param name="resourceURI"> The addressbook being queried. </param>
		public void GetAddressbookReport(string resourceURI) {
			RTKCheck();
			try {
				// The ReportFilter set before this call selects which contacts come back through
				// OnContactDetails.
				obj.QueryAddressbook(resourceURI);
			}
			catch (CertificateTools.NativeException ex) { throw new IPWorksException(ex, "CardDAV"); }
		}


    	/// <summary>
    	///   Retrieves a specific contact from the CardDAV server.
    	/// </summary>
    	/// <param name="resourceURI"> The contact that should be retrieved. </param>
		public void GetContact(string resourceURI) {
			RTKCheck();
			try {
				obj.GetContact(resourceURI);
			}
			catch (CertificateTools.NativeException ex) { throw new IPWorksException(ex, "CardDAV"); }
		}


    	/// <summary>
    	///   Parses a vCard into contact properties.
    	/// </summary>
    	/// <param name="contactData"> The contact string to import. </param>
		public void ImportVCF(string contactData) {
			RTKCheck();
			try {
				// Replaces the contact properties on this component from the given vCard text.
				obj.LoadContact(contactData);
			}
			catch (CertificateTools.NativeException ex) { throw new IPWorksException(ex, "CardDAV"); }
		}


    	/// <summary>
    	///   Interrupt the current method.
    	/// </summary>
		public void Interrupt() {
			RTKCheck();
			try {
				obj.CancelRequest();
			}
			catch (CertificateTools.NativeException ex) { throw new IPWorksException(ex, "CardDAV"); }
		}


    	/// <summary>
    	///   Lists the addressbooks located within the provided baseURL.
    	/// </summary>
    	/// <param name="baseURL"> The location at which to search for addressbooks. </param>
		public void ListAddressbooks(string baseURL) {
			RTKCheck();
			try {
				// Fills the Addressbooks collection from the server's reply.
				obj.DiscoverAddressbooks(baseURL);
			}
			catch (CertificateTools.NativeException ex) { throw new IPWorksException(ex, "CardDAV"); }
		}


    	/// <summary>
    	///   Moves and/or renames a given contact.
    	/// </summary>
    	/// <param name="sourceResourceURI"> The contact that is being moved. Must be a valid path on the server. </param>
    	/// <param name="destinationResourceURI"> The vCard is moved and/or renamed to this resource path. If the resource name stays the same the vCard will simply just be moved to another addressbook. </param>
		public void MoveContact(string sourceResourceURI, string destinationResourceURI) {
			RTKCheck();
			try {
				obj.FetchItem(sourceResourceURI, destinationResourceURI);
			}
			catch (CertificateTools.NativeException ex) { throw new IPWorksException(ex, "CardDAV"); }
		}


    	/// <summary>
    	///   Reset the component.
    	/// </summary>
		public void Reset() {
			RTKCheck();
			try {
				obj.Reset();
			}
			catch (CertificateTools.NativeException ex) { throw new IPWorksException(ex, "CardDAV"); }
		}


    	/// <summary>
    	///   Sends a custom request to the server.
    	/// </summary>
    	/// <param name="httpMethod"> The HTTP request verb (method) to be sent (e.g. GET, HEAD, PUT, POST, etc.). </param>
    	/// <param name="url"> The URL of the HTTP request. </param>
    	/// <param name="requestBody"> This parameter is optional, but can be used in this method to send HTTP data. </param>
		public void SendCustomRequest(string httpMethod, string url, string requestBody) {
			RTKCheck();
			try {
				// requestBody is optional and may be empty.
				obj.SendRequest(httpMethod, url, requestBody);
			}
			catch (CertificateTools.NativeException ex) { throw new IPWorksException(ex, "CardDAV"); }
		}


    	/// <summary>
    	///   Renames an existing addressbook.
    	/// </summary>
    	/// <param name="resourceURI"> The addressbook that is being renamed. </param>
    	/// <param name="ABIndex"> Index of the addressbook item being updated in the Addressbooks collection. </param>
		public void UpdateAddressbook(string resourceURI, int ABIndex) {
			RTKCheck();
			try {
				obj.UpdateAddressbook(resourceURI, ABIndex);
			}
			catch (CertificateTools.NativeException ex) { throw new IPWorksException(ex, "CardDAV"); }
		}


    	/// <summary>
    	///   Updates an existing contact.
    	/// </summary>
    	/// <param name="resourceURI"> The contact that should be updated. </param>
		public void UpdateContact(string resourceURI) {
			RTKCheck();
			try {
				obj.AddContact(resourceURI);
			}
			catch (CertificateTools.NativeException ex) { throw new IPWorksException(ex, "CardDAV"); }
		}

		/// <summary>
		/// Each handler receives this component as sender, as the Fire methods pass this.
		/// </summary>
		public delegate void OnConnectedHandler(object sender, CardDAVConnectedEventArgs e);
		public delegate void OnConnectionStatusHandler(object sender, CardDAVConnectionStatusEventArgs e);
		public delegate void OnContactDetailsHandler(object sender, CardDAVContactDetailsEventArgs e);
		public delegate void OnDisconnectedHandler(object sender, CardDAVDisconnectedEventArgs e);
		public delegate void OnEndTransferHandler(object sender, CardDAVEndTransferEventArgs e);
		public delegate void OnErrorHandler(object sender, CardDAVErrorEventArgs e);
		public delegate void OnHeaderHandler(object sender, CardDAVHeaderEventArgs e);
		public delegate void OnLogHandler(object sender, CardDAVLogEventArgs e);
		public delegate void OnRedirectHandler(object sender, CardDAVRedirectEventArgs e);
		public delegate void OnSSLServerAuthenticationHandler(object sender, CardDAVSSLServerAuthenticationEventArgs e);
		public delegate void OnSSLStatusHandler(object sender, CardDAVSSLStatusEventArgs e);
		public delegate void OnSetCookieHandler(object sender, CardDAVSetCookieEventArgs e);
		public delegate void OnStartTransferHandler(object sender, CardDAVStartTransferEventArgs e);
		public delegate void OnStatusHandler(object sender, CardDAVStatusEventArgs e);
		public delegate void OnTransferHandler(object sender, CardDAVTransferEventArgs e);
  	}

	/// <summary>Contains the information for validating certificates during the SSL Handshake.</summary>
	public class CardDAVSSLServerAuthenticationEventArgs : EventArgs {
		/// <summary>
		/// Set by the component when raising the event. The public constructor and the copy
		/// property leave it null.
		/// </summary>
		string _charset;

		/// <summary>
		/// The character set used by the control. UTF-8 is used if no value is set. Other commonly used values include Windows-1252 and ISO-8859-1.
		/// </summary>
		public String Charset { get { return _charset; } set { _charset = value; } }

		/// <summary>The base-64 encoded certificate.</summary>
		public string CertEncoded { get { return Asn1Support.EncodingHelper.ToText(_CertEncodedB, _charset); } }


		/// <summary>The subject of the certificate used for client authentication.</summary>
		public string CertSubject => _CertSubject;


		/// <summary>The name of the authority that issued the server's certificate.</summary>
		public string CertIssuer => _CertIssuer;


		/// <summary>A short description or status message on the certificate.</summary>
		public string Status => _Status;


		/// <summary>Methodology of the decision to accept the cert.</summary>
		public bool Accept { get { return _Accept; } set { _Accept = value; } }

		/// <summary>
		/// Raw certificate bytes. CertEncoded decodes them with Charset on every read, so Charset
		/// should be set before that read.
		/// </summary>
		internal byte[] _CertEncodedB;
		internal string _CertSubject;
		internal string _CertIssuer;
		internal string _Status;
		/// <summary>
		/// Carries the client's proposed answer in and the handler's decision out.
		/// </summary>
		internal bool _Accept;

		/// <summary>Internal constructor for specialized SSLServerAuthentication event.</summary>
		internal CardDAVSSLServerAuthenticationEventArgs() {}

		/// <exclude/>
		public CardDAVSSLServerAuthenticationEventArgs SSLServerAuthenticationEventArgs {
		  // The copy drops Charset and resets Accept to false, because the four-argument
		  // constructor sets _Accept false.
		  get { return new CardDAVSSLServerAuthenticationEventArgs(_CertEncodedB, _CertSubject, _CertIssuer, _Status); }
		}

		/// <exclude/>
		public CardDAVSSLServerAuthenticationEventArgs(byte[] certEncoded, string certSubject, string certIssuer, string status) {
		  _CertEncodedB = certEncoded;
		  _CertSubject = certSubject;
		  _CertIssuer = certIssuer;
		  _Status = status;
		  _Accept = false;
		}
	}
}
