/*
 * Wraps an HTTP engine object as a .NET Component. Each property getter, setter and public method
 * forwards to the engine and rethrows the engine's EngineException2 as GardeLiaHttpException.
 * Public methods first pass a one-time runtime license check. The constructor picks one of three
 * licensing paths and builds the engine around a shared lock object. The engine reports progress
 * by calling the public Fire methods. These build event argument objects and either call handlers
 * directly or post them to the SynchronizationContext set through InvokeThrough, waiting until the
 * handler has run. Handler exceptions are reported to OnError and then handed back to the engine.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Security.Permissions;
using System.Threading;

namespace nsoftware.GardeLia {
	/// <summary>
	///   The Http component allows an application to download or upload documents, or send HTTP requests to a server.
	/// </summary>
	[LicenseProviderAttribute(typeof(nsoftware.GardeLia.HttpExtraValues))]
	[DefaultEvent("OnTransfer")]
	public class Http : System.ComponentModel.Component, FtpClient.IHttpComponent, FtpClient.IComponentControl {
		/// <summary>
		/// The engine that does all the protocol work. Every property and method forwards to it and
		/// turns its EngineException2 into GardeLiaHttpException. It stays null if the
		/// constructor failed to build it.
		/// </summary>
		private FtpClient.HttpEngine m_iImpl = null;
		/// <summary>
		/// Lock object created in the constructor before the engine and passed to it. InvokeEvent
		/// enters and waits on it while a handler runs on another context.
		/// </summary>
		private object syncObj;

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		public object SyncRoot {
			// Read through the engine's ISyncRootProvider interface rather than a method on the
			// engine type itself.
			get {
				return ((FtpClient.ISyncRootProvider)m_iImpl).GetSyncRoot();
			}
			set {
				// Only the engine's sync root changes here. The syncObj field keeps its original
				// object, so InvokeEvent still locks that one.
				m_iImpl.setSyncRoot(value);
			}
		}

		#region ToolInfo

		/// <summary>
		/// Key passed to LicenseManager.LockContext and UnlockContext. It is static so every
		/// instance uses the same key while swapping the license context.
		/// </summary>
		private static readonly object licenseManagerLock = new object();

		[Editor("nsoftware.GardeLia.AboutHttpTypeEditor, nsoftware.GardeLia.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		[ParenthesizePropertyName(true)]
		[Description("Information about the component. Click to visit the product web page.")]
		[DefaultValue("GardeLia 2022 - www.vendor.example")]
		public string About {
			// Returns a fixed string. The setter below ignores any value, so a designer assignment
			// has no effect.
			get {
				return "GardeLia 2022 [Build 8648]";
			}
			set {
			}
		}

		#endregion

		#region License
 
		// Run-time license key.
		private string key;  

		/// <summary>
		/// License returned by LicenseManager.Validate on the constructor's last licensing path.
		/// MyDispose disposes it and clears the field.
		/// </summary>
		private License lob; 


		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("HTTP")]
		[Description("Runtime license key (derived automatically from the development license).")]
		[DefaultValue("")]
		public string RuntimeLicense {
			// A non-empty cached key is returned as is. Otherwise LicenseHelper2 is asked for one,
			// which is cached. Any error is swallowed, so the getter returns an empty string
			// rather than throwing.
			get {
				if (key != null && key.Length > 0)
					return key;

				try {
					int ret_code = 0;
					key = FtpClient.LicenseHelper2.GetLicense(18, typeof(Http), ref ret_code);
				} catch (Exception) { }
				// A null key reads as an empty string, whether none was found or the setter
				// cleared it.
				return (key == null ? "" : key);
			}
			set {
				// A null or empty value leaves the current key unchanged. The value "-" clears it:
				// it has length 1, so it is stored first, and then the next check resets key to
				// null.
				if (value != null && value.Length > 0) {
					key = value;
				}
				if (value == "-")
					key = null;
			}
		}

		/// <summary>
		/// Set after the first successful runtime check, so later calls skip it. If CheckRuntime
		/// throws, the flag stays false and the next public method call checks again.
		/// </summary>
		private bool rtk_pass = false;
		private void RTKCheck() {
			if (!rtk_pass) {
				// Uses whatever key is current at the time. It may be null when no runtime key was
				// passed in or set.
				FtpClient.LicenseHelper2.CheckRuntime(18, typeof(Http), key);
				rtk_pass = true;
			}
		}


		// The object constructor.
		public Http() : this(null, (string) null) {
		}

		public Http(string rtk) : this(null, rtk) {
		}

		public Http(System.ComponentModel.IContainer container) : this(container, (string) null) {
		}

		/// <summary>
		/// All the work happens in this constructor. The other three pass null for whichever of
		/// container and rtk they lack.
		/// </summary>
		public Http(System.ComponentModel.IContainer container, string rtk) {
			//Required for Win Forms Designer support
			if (container != null) container.Add(this);

			try {
				// The lock object has to exist before the engine, because the engine receives it
				// when it is constructed.
				syncObj = new object();
				m_iImpl = new FtpClient.HttpEngine(this, syncObj);
				// Pushes the starting values into the engine. It runs inside the same try, so an
				// EngineException2 thrown here is swallowed as well, after m_iImpl has already
				// been assigned.
				initComponent();
			}
			catch (FtpClient.EngineException2) {
			}

			// An explicit runtime key is stored and checked immediately. The check therefore runs
			// during construction rather than at the first method call.
			if (rtk != null) {
				key = rtk;
				RTKCheck();
			}
			else if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
				// Locking on the LicenseManager type serializes this swap with any other code that
				// locks the same object while changing the process-wide CurrentContext.
				lock(typeof(System.ComponentModel.LicenseManager)) {
					System.ComponentModel.LicenseContext oldContext = LicenseManager.CurrentContext;
					try {
						// Validation runs under a temporary RuntimeLicenseContext. LockContext
						// keeps other code from replacing CurrentContext until UnlockContext is
						// called with the same key.
						LicenseManager.CurrentContext = new FtpClient.RuntimeLicenseContext();
						LicenseManager.LockContext(licenseManagerLock);
						// The License returned here is not kept, and a failure inside this block
						// is swallowed. This path therefore leaves lob null.
						LicenseManager.Validate(typeof(Http), this);
					} catch (Exception) {
					} finally {
						// The finally block unlocks before restoring the previous context, because
						// LicenseManager rejects changes to CurrentContext while it is locked.
						// Both steps run even when Validate throws.
						LicenseManager.UnlockContext(licenseManagerLock);
						LicenseManager.CurrentContext = oldContext;
					}
				}
			}
			else
				lob = System.ComponentModel.LicenseManager.Validate(typeof(Http), this); 		
		}

		/// <summary>
		/// Disposes the license first and clears lob so a repeat call skips it. It then disposes
		/// the engine if the constructor managed to create one.
		/// </summary>
		private void MyDispose() {
			if (lob != null) {
				lob.Dispose();
				lob = null;
			}
			if (m_iImpl != null)
				m_iImpl.Dispose();
		}

		/// <summary>
		/// MyDispose runs whatever the disposing flag is. The finally block makes sure the base
		/// Component cleanup still runs if disposing the license or the engine throws.
		/// </summary>
		protected override void Dispose(bool disposing) { // Component is implementing a protected Dispose method
			try {
				MyDispose();
			}
			finally {
				base.Dispose(disposing);
			}
		}

		#endregion


		#region Events
		// Define Event Handlers

		public delegate void OnConnectedHandler(object sender, HttpConnectedEventArgs e);

		/// <summary>
		/// Like OnConnectedHandler above, each delegate takes the component as sender plus an
		/// event-specific argument object. The matching Fire method below fills that object in.
		/// </summary>
		public delegate void OnConnectionStatusHandler(object sender, HttpConnectionStatusEventArgs e);

		public delegate void OnDisconnectedHandler(object sender, HttpDisconnectedEventArgs e);

		public delegate void OnEndTransferHandler(object sender, HttpEndTransferEventArgs e);

		public delegate void OnErrorHandler(object sender, HttpErrorEventArgs e);

		public delegate void OnHeaderHandler(object sender, HttpHeaderEventArgs e);

		public delegate void OnLogHandler(object sender, HttpLogEventArgs e);

		public delegate void OnRedirectHandler(object sender, HttpRedirectEventArgs e);

		public delegate void OnSSLServerAuthenticationHandler(object sender, HttpSSLServerAuthenticationEventArgs e);

		public delegate void OnSSLStatusHandler(object sender, HttpSSLStatusEventArgs e);

		public delegate void OnSetCookieHandler(object sender, HttpSetCookieEventArgs e);

		public delegate void OnStartTransferHandler(object sender, HttpStartTransferEventArgs e);

		public delegate void OnStatusHandler(object sender, HttpStatusEventArgs e);

		public delegate void OnTransferHandler(object sender, HttpTransferEventArgs e);


		// Define Events

		/// <summary>
		///   Fired immediately after a connection completes (or fails).
		/// </summary>
		[Description("This event is fired immediately after a connection completes (or fails).")]
		public event OnConnectedHandler OnConnected;
		/// <summary>
		/// Called by the engine to raise OnConnected. Every Fire method has this shape: nothing is
		/// built when no handler is attached, the arguments get the engine's current charset, and
		/// the handler runs on the calling thread unless InvokeThrough holds a different
		/// SynchronizationContext.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireConnected(int statusCode, string description) {
			if (OnConnected != null) {
				HttpConnectedEventArgs e = new HttpConnectedEventArgs();
				e.Charset = m_iImpl.getCharset();
				e._StatusCode = statusCode;
				e._Description = description;

				try {
					// Compares against SynchronizationContext.Current so that a call already on
					// the invoker's context goes straight to the handler. Only calls from other
					// contexts are posted and waited on.
					if ((invoker != null) && !(invoker == SynchronizationContext.Current)) {
						InvokeEvent(OnConnected, e);
					} else OnConnected(this, e);
				} catch (Exception ex) {
					// A handler exception is wrapped with code -1 and a prefixed message and
					// reported through OnError. It is then passed to the engine's throwException,
					// which decides how it surfaces to the caller.
					FtpClient.EngineException2 cex = new FtpClient.EngineException2(ex, -1, "An unhandled error occurred in the Connected event handler: " + ex.Message);
					ReportEventError(cex);
					m_iImpl.throwException(cex);
				}
			}
		}

		/// <summary>
		///   Fired to indicate changes in the connection state.
		/// </summary>
		[Description("This event is fired to indicate changes in the connection state.")]
		public event OnConnectionStatusHandler OnConnectionStatus;
		/// <summary>
		/// Carries the connection event name along with the status code and description. Dispatch
		/// and error handling are the same as in FireConnected.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireConnectionStatus(string connectionEvent, int statusCode, string description) {
			if (OnConnectionStatus != null) {
				HttpConnectionStatusEventArgs e = new HttpConnectionStatusEventArgs();
				e.Charset = m_iImpl.getCharset();
				e._ConnectionEvent = connectionEvent;
				e._StatusCode = statusCode;
				e._Description = description;

				try {
					if ((invoker != null) && !(invoker == SynchronizationContext.Current)) {
						InvokeEvent(OnConnectionStatus, e);
					} else OnConnectionStatus(this, e);
				} catch (Exception ex) {
					FtpClient.EngineException2 cex = new FtpClient.EngineException2(ex, -1, "An unhandled error occurred in the ConnectionStatus event handler: " + ex.Message);
					ReportEventError(cex);
					m_iImpl.throwException(cex);
				}
			}
		}

		/// <summary>
		///   Fired when a connection is closed.
		/// </summary>
		[Description("This event is fired when a connection is closed.")]
		public event OnDisconnectedHandler OnDisconnected;
		/// <summary>
		/// Raised when the connection closes, with the same status code and description pair as
		/// FireConnected.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireDisconnected(int statusCode, string description) {
			if (OnDisconnected != null) {
				HttpDisconnectedEventArgs e = new HttpDisconnectedEventArgs();
				e.Charset = m_iImpl.getCharset();
				e._StatusCode = statusCode;
				e._Description = description;

				try {
					if ((invoker != null) && !(invoker == SynchronizationContext.Current)) {
						InvokeEvent(OnDisconnected, e);
					} else OnDisconnected(this, e);
				} catch (Exception ex) {
					FtpClient.EngineException2 cex = new FtpClient.EngineException2(ex, -1, "An unhandled error occurred in the Disconnected event handler: " + ex.Message);
					ReportEventError(cex);
					m_iImpl.throwException(cex);
				}
			}
		}

		/// <summary>
		///   Fired when a document finishes transferring.
		/// </summary>
		[Description("This event is fired when a document finishes transferring.")]
		public event OnEndTransferHandler OnEndTransfer;
		/// <summary>
		/// Passes the engine's direction value to the handler unchanged. FireStartTransfer and
		/// FireTransfer carry the same value.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireEndTransfer(int direction) {
			if (OnEndTransfer != null) {
				HttpEndTransferEventArgs e = new HttpEndTransferEventArgs();
				e.Charset = m_iImpl.getCharset();
				e._Direction = direction;

				try {
					if ((invoker != null) && !(invoker == SynchronizationContext.Current)) {
						InvokeEvent(OnEndTransfer, e);
					} else OnEndTransfer(this, e);
				} catch (Exception ex) {
					FtpClient.EngineException2 cex = new FtpClient.EngineException2(ex, -1, "An unhandled error occurred in the EndTransfer event handler: " + ex.Message);
					ReportEventError(cex);
					m_iImpl.throwException(cex);
				}
			}
		}

		/// <summary>
		///   Information about errors during data delivery.
		/// </summary>
		[Description("Information about errors during data delivery.")]
		public event OnErrorHandler OnError;
		/// <summary>
		/// Unlike the other Fire methods, a failure here is not passed to ReportEventError, because
		/// that would call the same OnError handler that just threw. The wrapped exception goes
		/// straight to the engine.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description) {
			if (OnError != null) {
				HttpErrorEventArgs e = new HttpErrorEventArgs();
				e.Charset = m_iImpl.getCharset();
				e._ErrorCode = errorCode;
				e._Description = description;

				try {
					if ((invoker != null) && !(invoker == SynchronizationContext.Current)) {
						InvokeEvent(OnError, e);
					} else OnError(this, e);
				} catch (Exception ex) {
					FtpClient.EngineException2 cex = new FtpClient.EngineException2(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
					m_iImpl.throwException(cex);
				}
			}
		}

		/// <summary>
		///   Fired every time a header line comes in.
		/// </summary>
		[Description("This event is fired every time a header line comes in.")]
		public event OnHeaderHandler OnHeader;
		/// <summary>
		/// Raised once for each header line, with the field name and its value as separate strings.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireHeader(string field, string value) {
			if (OnHeader != null) {
				HttpHeaderEventArgs e = new HttpHeaderEventArgs();
				e.Charset = m_iImpl.getCharset();
				e._Field = field;
				e._Value = value;

				try {
					if ((invoker != null) && !(invoker == SynchronizationContext.Current)) {
						InvokeEvent(OnHeader, e);
					} else OnHeader(this, e);
				} catch (Exception ex) {
					FtpClient.EngineException2 cex = new FtpClient.EngineException2(ex, -1, "An unhandled error occurred in the Header event handler: " + ex.Message);
					ReportEventError(cex);
					m_iImpl.throwException(cex);
				}
			}
		}

		/// <summary>
		///   This event fires once for each log message.
		/// </summary>
		[Description("This event fires once for each log message.")]
		public event OnLogHandler OnLog;
		/// <summary>
		/// The level, message text and log type all come from the engine and are copied into the
		/// arguments unchanged.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireLog(int logLevel, string message, string logType) {
			if (OnLog != null) {
				HttpLogEventArgs e = new HttpLogEventArgs();
				e.Charset = m_iImpl.getCharset();
				e._LogLevel = logLevel;
				e._Message = message;
				e._LogType = logType;

				try {
					if ((invoker != null) && !(invoker == SynchronizationContext.Current)) {
						InvokeEvent(OnLog, e);
					} else OnLog(this, e);
				} catch (Exception ex) {
					FtpClient.EngineException2 cex = new FtpClient.EngineException2(ex, -1, "An unhandled error occurred in the Log event handler: " + ex.Message);
					ReportEventError(cex);
					m_iImpl.throwException(cex);
				}
			}
		}

		/// <summary>
		///   Fired when a redirection is received from the server.
		/// </summary>
		[Description("This event is fired when a redirection is received from the server.")]
		public event OnRedirectHandler OnRedirect;
		/// <summary>
		/// accept is a one-element array used as an in/out flag. Element 0 seeds the handler's
		/// Accept value and receives it back after the handler returns, so the engine sees the
		/// handler's decision.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireRedirect(string location, bool[] accept) {
			if (OnRedirect != null) {
				HttpRedirectEventArgs e = new HttpRedirectEventArgs();
				e.Charset = m_iImpl.getCharset();
				e._Location = location;
				e._Accept = accept[0];

				try {
					if ((invoker != null) && !(invoker == SynchronizationContext.Current)) {
						InvokeEvent(OnRedirect, e);
					} else OnRedirect(this, e);
				} catch (Exception ex) {
					FtpClient.EngineException2 cex = new FtpClient.EngineException2(ex, -1, "An unhandled error occurred in the Redirect event handler: " + ex.Message);
					ReportEventError(cex);
					m_iImpl.throwException(cex);
				}
				// Copied back after dispatch. When InvokeThrough is set, InvokeEvent has already
				// waited for the posted handler to finish, so its change is visible here. If
				// throwException throws, this line is skipped and element 0 keeps its value.
				accept[0] = e._Accept;
			}
		}

		/// <summary>
		///   Fired for every cookie set by the server.
		/// </summary>
		[Description("This event is fired for every cookie set by the server.")]
		public event OnSetCookieHandler OnSetCookie;
		/// <summary>
		/// Each attribute of the server's cookie arrives as a separate argument and is copied into
		/// the event arguments before dispatch.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSetCookie(string name, string value, string expires, string domain, string path, bool secure) {
			if (OnSetCookie != null) {
				HttpSetCookieEventArgs e = new HttpSetCookieEventArgs();
				e.Charset = m_iImpl.getCharset();
				e._Name = name;
				e._Value = value;
				e._Expires = expires;
				e._Domain = domain;
				e._Path = path;
				e._Secure = secure;

				try {
					if ((invoker != null) && !(invoker == SynchronizationContext.Current)) {
						InvokeEvent(OnSetCookie, e);
					} else OnSetCookie(this, e);
				} catch (Exception ex) {
					FtpClient.EngineException2 cex = new FtpClient.EngineException2(ex, -1, "An unhandled error occurred in the SetCookie event handler: " + ex.Message);
					ReportEventError(cex);
					m_iImpl.throwException(cex);
				}
			}
		}

		/// <summary>
		///   Fired after the server presents its certificate to the client.
		/// </summary>
		[Description("Fired after the server presents its certificate to the client.")]
		public event OnSSLServerAuthenticationHandler OnSSLServerAuthentication;
		/// <summary>
		/// Uses the same in/out accept array as FireRedirect. The encoded certificate bytes are
		/// stored in the arguments as the same array reference.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
			if (OnSSLServerAuthentication != null) {
				HttpSSLServerAuthenticationEventArgs e = new HttpSSLServerAuthenticationEventArgs();
				e.Charset = m_iImpl.getCharset();
				e._CertEncodedB = certEncoded;
				e._CertSubject = certSubject;
				e._CertIssuer = certIssuer;
				e._Status = status;
				e._Accept = accept[0];

				try {
					if ((invoker != null) && !(invoker == SynchronizationContext.Current)) {
						InvokeEvent(OnSSLServerAuthentication, e);
					} else OnSSLServerAuthentication(this, e);
				} catch (Exception ex) {
					FtpClient.EngineException2 cex = new FtpClient.EngineException2(ex, -1, "An unhandled error occurred in the SSLServerAuthentication event handler: " + ex.Message);
					ReportEventError(cex);
					m_iImpl.throwException(cex);
				}
				// Writes the handler's verdict back into element 0, where the engine reads it
				// after this method returns.
				accept[0] = e._Accept;
			}
		}

		/// <summary>
		///   Shows the progress of the secure connection.
		/// </summary>
		[Description("Shows the progress of the secure connection.")]
		public event OnSSLStatusHandler OnSSLStatus;
		/// <summary>
		/// Raised with a single progress message from the secure connection setup, using the same
		/// dispatch as the other events.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSLStatus(string message) {
			if (OnSSLStatus != null) {
				HttpSSLStatusEventArgs e = new HttpSSLStatusEventArgs();
				e.Charset = m_iImpl.getCharset();
				e._Message = message;

				try {
					if ((invoker != null) && !(invoker == SynchronizationContext.Current)) {
						InvokeEvent(OnSSLStatus, e);
					} else OnSSLStatus(this, e);
				} catch (Exception ex) {
					FtpClient.EngineException2 cex = new FtpClient.EngineException2(ex, -1, "An unhandled error occurred in the SSLStatus event handler: " + ex.Message);
					ReportEventError(cex);
					m_iImpl.throwException(cex);
				}
			}
		}

		/// <summary>
		///   Fired when a document starts transferring (after the headers).
		/// </summary>
		[Description("This event is fired when a document starts transferring (after the headers).")]
		public event OnStartTransferHandler OnStartTransfer;
		/// <summary>
		/// Raised once the headers are done and the document body begins, with the same direction
		/// value as FireEndTransfer.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireStartTransfer(int direction) {
			if (OnStartTransfer != null) {
				HttpStartTransferEventArgs e = new HttpStartTransferEventArgs();
				e.Charset = m_iImpl.getCharset();
				e._Direction = direction;

				try {
					if ((invoker != null) && !(invoker == SynchronizationContext.Current)) {
						InvokeEvent(OnStartTransfer, e);
					} else OnStartTransfer(this, e);
				} catch (Exception ex) {
					FtpClient.EngineException2 cex = new FtpClient.EngineException2(ex, -1, "An unhandled error occurred in the StartTransfer event handler: " + ex.Message);
					ReportEventError(cex);
					m_iImpl.throwException(cex);
				}
			}
		}

		/// <summary>
		///   Fired when the HTTP status line is received from the server.
		/// </summary>
		[Description("This event is fired when the HTTP status line is received from the server.")]
		public event OnStatusHandler OnStatus;
		/// <summary>
		/// The HTTP version, status code and description arrive as separate values and are copied
		/// into the arguments unchanged.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireStatus(string HTTPVersion, int statusCode, string description) {
			if (OnStatus != null) {
				HttpStatusEventArgs e = new HttpStatusEventArgs();
				e.Charset = m_iImpl.getCharset();
				e._HTTPVersion = HTTPVersion;
				e._StatusCode = statusCode;
				e._Description = description;

				try {
					if ((invoker != null) && !(invoker == SynchronizationContext.Current)) {
						InvokeEvent(OnStatus, e);
					} else OnStatus(this, e);
				} catch (Exception ex) {
					FtpClient.EngineException2 cex = new FtpClient.EngineException2(ex, -1, "An unhandled error occurred in the Status event handler: " + ex.Message);
					ReportEventError(cex);
					m_iImpl.throwException(cex);
				}
			}
		}

		/// <summary>
		///   Fired while a document transfers (delivers document).
		/// </summary>
		[Description("This event is fired while a document transfers (delivers document).")]
		public event OnTransferHandler OnTransfer;
		/// <summary>
		/// The text bytes are stored in the arguments by reference. bytesTransferred and
		/// percentDone are passed through as the engine computed them.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text) {
			if (OnTransfer != null) {
				HttpTransferEventArgs e = new HttpTransferEventArgs();
				e.Charset = m_iImpl.getCharset();
				e._Direction = direction;
				e._BytesTransferred = bytesTransferred;
				e._PercentDone = percentDone;
				e._TextB = text;

				try {
					if ((invoker != null) && !(invoker == SynchronizationContext.Current)) {
						InvokeEvent(OnTransfer, e);
					} else OnTransfer(this, e);
				} catch (Exception ex) {
					FtpClient.EngineException2 cex = new FtpClient.EngineException2(ex, -1, "An unhandled error occurred in the Transfer event handler: " + ex.Message);
					ReportEventError(cex);
					m_iImpl.throwException(cex);
				}
			}
		}

		/// <summary>
		/// Calls OnError directly on the current thread, not through InvokeThrough, and leaves the
		/// arguments without a charset. The code and message come from the wrapped exception, so
		/// handler failures from the Fire methods show code -1.
		/// </summary>
		private void ReportEventError(FtpClient.EngineException2 e) {
			if (OnError != null) {
				HttpErrorEventArgs ee = new HttpErrorEventArgs();
				ee._ErrorCode = e.getCode();
				ee._Description = e.getMessage();
	
				OnError(this, ee);
			}
		}

		/// <summary>
		/// When null, handlers run on whichever thread calls the Fire method.
		/// </summary>
		private SynchronizationContext invoker;
		/// <summary>
		/// If set to a valid Control, all event calls are synchronized through it.
		/// </summary>
		[Browsable(true)]
		[DefaultValue(null)]
		[Description("If set to a valid Control, all event calls are synchronized through it.")]
		public SynchronizationContext InvokeThrough {
			get 
			{ 
				
				return invoker; 
			}
			set 
			{ 
				
				// Setting null returns to direct invocation. Otherwise each later Fire call from
				// another context is posted here.
				invoker = value;
			}
		}

		/// <summary>
		/// The caller enters the syncObj lock before posting and stays in this method until the
		/// posted delegate sets finished. The handler's changes to onEventArgs are therefore in
		/// place when the Fire method reads them back.
		/// </summary>
		private void InvokeEvent(Delegate onEventDelegate, object onEventArgs) {
			lock (syncObj)
			{
				// finished and handlerError are captured by the lambda, written on the invoker's
				// thread, and read here after the wait.
				bool finished = false;
				System.Exception handlerError = null;
				invoker.Post(delegate (object obj) {
					// DynamicInvoke wraps a handler exception in a TargetInvocationException on
					// the context's thread; it is kept and rethrown below to the catch block of the Fire
					// method that called InvokeEvent.
					try { onEventDelegate.DynamicInvoke(new object[] { this, onEventArgs }); }
					catch (System.Exception ex) { handlerError = ex.InnerException ?? ex; }
					finally { finished = true; }
				}, null);

				// Polls the flag, passing syncObj and a 10 ms interval to ThreadWaiter2.Wait on
				// each round, until the posted delegate's finally block sets it.
				while (!finished)
					FtpClient.ThreadWaiter2.Wait(syncObj, 10);
				if (handlerError != null) throw handlerError;
			}
		}

		#endregion

		#region Properties
// Define Properties
		/// <summary>
		///   This property includes a list of acceptable MIME types for the request.
		/// </summary>
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DefaultValue("")]
		[Category("HTTP")]
		[Description("This property includes a list of acceptable MIME types for the request.")]
		public string Accept {
			// Every property below follows this shape: it forwards to the engine's getter or
			// setter and rethrows an EngineException2 as GardeLiaHttpException, built from the
			// original exception.
			get {
				try {
					return m_iImpl.getAccept();
				}
				catch (FtpClient.EngineException2 e) {
					throw new nsoftware.GardeLia.GardeLiaHttpException(e);
				}
			}
			set {
				try {
					m_iImpl.setAccept(value);
				}
				catch (FtpClient.EngineException2 e) {
					throw new nsoftware.GardeLia.GardeLiaHttpException(e);
				}
			}
		}
		/// <summary>
		///   This property enables HTTP compression for receiving data.
		/// </summary>
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DefaultValue(true)]
		[Category("HTTP")]
		[Description("This property enables HTTP compression for receiving data.")]
		public bool AllowHTTPCompression {
			// Starts as true because initComponent sets it, which matches the DefaultValue
			// attribute the designer compares against.
			get {
				try {
					return m_iImpl.getAllowHTTPCompression();
				}
				catch (FtpClient.EngineException2 e) {
					throw new nsoftware.GardeLia.GardeLiaHttpException(e);
				}
			}
			set {
				try {
					m_iImpl.setAllowHTTPCompression(value);
				}
				catch (FtpClient.EngineException2 e) {
					throw new nsoftware.GardeLia.GardeLiaHttpException(e);
				}
			}
		}
		/// <summary>
		///   This property includes a file to append to PostData if the POST or PUT methods are used.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue("")]
		[Category("HTTP")]
		[Description("This property includes a file to append to PostData if the POST or PUT methods are used.")]
		public string AttachedFile {
			// The getter reaches the engine through its ConnectionBase type, while the setter
			// calls the engine directly.
			get {
				try {
					return ((FtpClient.ConnectionBase)m_iImpl).getAttachedFile();
				}
				catch (FtpClient.EngineException2 e) {
					throw new nsoftware.GardeLia.GardeLiaHttpException(e);
				}
			}
			set {
				try {
					m_iImpl.setAttachedFile(value);
				}
				catch (FtpClient.EngineException2 e) {
					throw new nsoftware.GardeLia.GardeLiaHttpException(e);
				}
			}
		}
		/// <summary>
		///   This property includes the Authorization string to be sent to the server.
		/// </summary>
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DefaultValue("")]
		[Category("HTTP")]
		[Description("This property includes the Authorization string to be sent to the server.")]
		public string Authorization {
			// initComponent sets this to an empty string, matching its DefaultValue.
			get {
				try {
					return m_iImpl.getAuthorization();
				}
				catch (FtpClient.EngineException2 e) {
					throw new nsoftware.GardeLia.GardeLiaHttpException(e);
				}
			}
			set {
				try {
					m_iImpl.setAuthorization(value);
				}
				catch (FtpClient.EngineException2 e) {
					throw new nsoftware.GardeLia.GardeLiaHttpException(e);
				}
			}
		}
		/// <summary>
		///   The authentication scheme to use when server authentication is required.
		/// </summary>
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DefaultValue(HttpAuthSchemes.authBasic)]
		[Category("HTTP")]
		[Description("The authentication scheme to use when server authentication is required.")]
		public HttpAuthSchemes AuthScheme {
			// The enum is converted to and from the engine's int by plain casts. An int with no
			// named member still comes back as an HttpAuthSchemes value.
			get {
				try {
					return (HttpAuthSchemes) m_iImpl.getAuthScheme();
				}
				catch (FtpClient.EngineException2 e) {
					throw new nsoftware.GardeLia.GardeLiaHttpException(e);
				}
			}
			set {
				try {
					m_iImpl.setAuthScheme((int) value);
				}
				catch (FtpClient.EngineException2 e) {
					throw new nsoftware.GardeLia.GardeLiaHttpException(e);
				}
			}
		}
		/// <summary>
		///   This shows whether the component is connected.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue(false)]
		[Category("HTTP")]
		[Description("This shows whether the component is connected.")]
		public bool Connected {
			// Hidden from the designer and not serialized. Both directions go straight to the
			// engine's connection state.
			get {
				try {
					return m_iImpl.getConnected();
				}
				catch (FtpClient.EngineException2 e) {
					throw new nsoftware.GardeLia.GardeLiaHttpException(e);
				}
			}
			set {
				try {
					m_iImpl.setConnected(value);
				}
				catch (FtpClient.EngineException2 e) {
					throw new nsoftware.GardeLia.GardeLiaHttpException(e);
				}
			}
		}
		/// <summary>
		///   This property includes the content type for posts and puts.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue("")]
		[Category("HTTP")]
		[Description("This property includes the content type for posts and puts.")]
		public string ContentType {
			get {
				try {
					return m_iImpl.getContentType();
				}
				catch (FtpClient.EngineException2 e) {
					throw new nsoftware.GardeLia.GardeLiaHttpException(e);
				}
			}
			set {
				try {
					m_iImpl.setContentType(value);
				}
				catch (FtpClient.EngineException2 e) {
					throw new nsoftware.GardeLia.GardeLiaHttpException(e);
				}
			}
		}
		/// <summary>
		///   This property includes a collection of cookies.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(false)]
		[Category("HTTP")]
		[Description("This property includes a collection of cookies.")]
		public HTTPCookieList Cookies {
			// Builds a new HTTPCookieList over the engine's cookie collection on every read, so
			// two reads give two wrapper objects. There is no setter.
			get {
				try {
					return new HTTPCookieList(m_iImpl.getCookies(), false);
				}
				catch (FtpClient.EngineException2 e) {
					throw new nsoftware.GardeLia.GardeLiaHttpException(e);
				}
			}
		}
		/// <summary>
		///   A set of properties related to firewall access.
		/// </summary>
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("HTTP")]
		[Description("A set of properties related to firewall access.")]
		public nsoftware.GardeLia.Firewall Firewall {
			// A null from the engine reads as null. Otherwise each read creates a new Firewall
			// wrapper.
			get {
				try {
					FtpClient.FirewallSettings val = m_iImpl.getFirewall();
					return (val == null ? null : new nsoftware.GardeLia.Firewall(val));
				} catch (FtpClient.EngineException2 e) {
					throw new nsoftware.GardeLia.GardeLiaHttpException(e);
				}
			}
			set {
				try {
					// The public object is unwrapped back to the engine's FirewallSettings, and
					// null is passed through unchanged.
					m_iImpl.setFirewall(value == null ? null : value.Unwrap());
				} 
				catch (FtpClient.EngineException2 e) {
					throw new nsoftware.GardeLia.GardeLiaHttpException(e);
				}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeFirewall() {
			// The designer finds ShouldSerializeFirewall by naming convention and writes the
			// property only when the getter returns a non-null object.
			return Firewall != null;
		}
		/// <summary>
		///   This property determines what happens when the server issues a redirect.
		/// </summary>
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DefaultValue(HttpFollowRedirects.frNever)]
		[Category("HTTP")]
		[Description("This property determines what happens when the server issues a redirect.")]
		public HttpFollowRedirects FollowRedirects {
			get {
				try {
					// Uses the same int casts as AuthScheme. initComponent stores 0 in the engine.
					return (HttpFollowRedirects) m_iImpl.getFollowRedirects();
				}
				catch (FtpClient.EngineException2 e) {
					throw new nsoftware.GardeLia.GardeLiaHttpException(e);
				}
			}
			set {
				try {
					m_iImpl.setFollowRedirects((int) value);
				}
				catch (FtpClient.EngineException2 e) {
					throw new nsoftware.GardeLia.GardeLiaHttpException(e);
				}
			}
		}
		/// <summary>
		///   This property includes the email address of the HTTP agent (optional).
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue("")]
		[Category("HTTP")]
		[Description("This property includes the email address of the HTTP agent (optional).")]
		public string From {
			get {
				try {
					return m_iImpl.getFrom();
				}
				catch (FtpClient.EngineException2 e) {
					throw new nsoftware.GardeLia.GardeLiaHttpException(e);
				}
			}
			set {
				try {
					m_iImpl.setFrom(value);
				}
				catch (FtpClient.EngineException2 e) {
					throw new nsoftware.GardeLia.GardeLiaHttpException(e);
				}
			}
		}
		/// <summary>
		///   This property includes the HTTP method used for the request.
		/// </summary>
		[Category("HTTP")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue("")]
		[Browsable(false)]
		[Description("This property includes the HTTP method used for the request.")]
		public string HTTPMethod {
			get {
				try {
					return m_iImpl.getHTTPMethod();
				}
				catch (FtpClient.EngineException2 e) {
					throw new nsoftware.GardeLia.GardeLiaHttpException(e);
				}
			}
			set {
				try {
					m_iImpl.setHTTPMethod(value);
				}
				catch (FtpClient.EngineException2 e) {
					throw new nsoftware.GardeLia.GardeLiaHttpException(e);
				}
			}
		}
		/// <summary>
		///   This property includes the HTTP Version used by the component.
		/// </summary>
		[Category("HTTP")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue("1.1")]
		[Browsable(false)]
		[Description("This property includes the HTTP Version used by the component.")]
		public string HTTPVersion {
			get {
				try {
					// The DefaultValue is 1.1, but initComponent does not set this property, so
					// the starting value comes from the engine.
					return m_iImpl.getHTTPVersion();
				}
				catch (FtpClient.EngineException2 e) {
					throw new nsoftware.GardeLia.GardeLiaHttpException(e);
				}
			}
			set {
				try {
					m_iImpl.setHTTPVersion(value);
				}
				catch (FtpClient.EngineException2 e) {
					throw new nsoftware.GardeLia.GardeLiaHttpException(e);
				}
			}
		}
		/// <summary>
		///   The current status of the component.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue(true)]
		[ReadOnly(true)]
		[Category("HTTP")]
		[Browsable(true)]
		[Description("The current status of the component.")]
		public bool Idle {
			get {
				try {
					// Read-only here: there is no setter, and the value reflects the engine's
					// current state.
					return m_iImpl.getIdle();
				}
				catch (FtpClient.EngineException2 e) {
					throw new nsoftware.GardeLia.GardeLiaHttpException(e);
				}
			}
		}
		/// <summary>
		///   This property includes a date determining the maximum age of the desired document.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue("")]
		[Category("HTTP")]
		[Description("This property includes a date determining the maximum age of the desired document.")]
		public string IfModifiedSince {
			get {
				try {
					return m_iImpl.getIfModifiedSince();
				}
				catch (FtpClient.EngineException2 e) {
					throw new nsoftware.GardeLia.GardeLiaHttpException(e);
				}
			}
			set {
				try {
					m_iImpl.setIfModifiedSince(value);
				}
				catch (FtpClient.EngineException2 e) {
					throw new nsoftware.GardeLia.GardeLiaHttpException(e);
				}
			}
		}
		/// <summary>
		///   This property includes the path to a local file for downloading. If the file exists, it is overwritten.
		/// </summary>
		[Category("HTTP")]
		[Browsable(true)]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("This property includes the path to a local file for downloading. If the file exists, it is overwritten.")]
		public string LocalFile {
			get {
				try {
					// initComponent sets this to empty, matching its DefaultValue.
					return m_iImpl.getLocalFile();
				}
				catch (FtpClient.EngineException2 e) {
					throw new nsoftware.GardeLia.GardeLiaHttpException(e);
				}
			}
			set {
				try {
					m_iImpl.setLocalFile(value);
				}
				catch (FtpClient.EngineException2 e) {
					throw new nsoftware.GardeLia.GardeLiaHttpException(e);
				}
			}
		}
		/// <summary>
		///   The name of the local host or user-assigned IP interface through which connections are initiated or accepted.
		/// </summary>
		[Category("HTTP")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue("")]
		[Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")]
		public string LocalHost {
			get {
				try {
					// Not set by initComponent, so the engine supplies the initial value.
					return m_iImpl.getLocalHost();
				}
				catch (FtpClient.EngineException2 e) {
					throw new nsoftware.GardeLia.GardeLiaHttpException(e);
				}
			}
			set {
				try {
					m_iImpl.setLocalHost(value);
				}
				catch (FtpClient.EngineException2 e) {
					throw new nsoftware.GardeLia.GardeLiaHttpException(e);
				}
			}
		}
		/// <summary>
		///   This property includes other headers as determined by the user (optional).
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue("")]
		[Category("HTTP")]
		[Description("This property includes other headers as determined by the user (optional).")]
		public string OtherHeaders {
			get {
				try {
					return m_iImpl.getOtherHeaders();
				}
				catch (FtpClient.EngineException2 e) {
					throw new nsoftware.GardeLia.GardeLiaHttpException(e);
				}
			}
			set {
				try {
					m_iImpl.setOtherHeaders(value);
				}
				catch (FtpClient.EngineException2 e) {
					throw new nsoftware.GardeLia.GardeLiaHttpException(e);
				}
			}
		}
		/// <summary>
		///   This property includes a collection of headers returned from the last request.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("HTTP")]
		[Description("This property includes a collection of headers returned from the last request.")]
		public nsoftware.GardeLia.HeaderList ParsedHeaders {
			get {
				try {
					// Each read creates a new HeaderList over the engine's parsed headers, passing
					// true as the second argument where Cookies passes false.
					return new HeaderList(m_iImpl.getParsedHeaders(), true);
				}
				catch (FtpClient.EngineException2 e) {
					throw new nsoftware.GardeLia.GardeLiaHttpException(e);
				}
			}
		}
		/// <summary>
		///   This property includes a password if authentication is to be used.
		/// </summary>
		[Category("HTTP")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DefaultValue("")]
		[Description("This property includes a password if authentication is to be used.")]
		public string Password {
			get {
				try {
					return m_iImpl.getPassword();
				}
				catch (FtpClient.EngineException2 e) {
					throw new nsoftware.GardeLia.GardeLiaHttpException(e);
				}
			}
			set {
				try {
					m_iImpl.setPassword(value);
				}
				catch (FtpClient.EngineException2 e) {
					throw new nsoftware.GardeLia.GardeLiaHttpException(e);
				}
			}
		}
		/// <summary>
		///   This property includes the data to post with the URL if the POST method is used.
		/// </summary>
		[Category("HTTP")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[Description("This property includes the data to post with the URL if the POST method is used.")]
		public byte[] PostDataB {
			get {
				try {
					// Returns the engine's array as given. PostData reads the same bytes decoded
					// as text.
					return m_iImpl.getPostDataB();
				}
				catch (FtpClient.EngineException2 e) {
					throw new nsoftware.GardeLia.GardeLiaHttpException(e);
				}
			}
			set {
				try {
					// Clones the caller's array, so changing that array afterwards does not change
					// the data the engine holds. Null stays null.
					m_iImpl.setPostDataB(value == null ? null : (byte[]) value.Clone());


				}
				catch (FtpClient.EngineException2 e) {
					throw new nsoftware.GardeLia.GardeLiaHttpException(e);
				}
			}
		}
		/// <summary>
		///   This property includes the data to post with the URL if the POST method is used.
		/// </summary>
		[Category("HTTP")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[DefaultValue("")]
		[Description("This property includes the data to post with the URL if the POST method is used.")]
		public string PostData {
			get {
				try {
					// Decodes the engine's post bytes with the engine's current charset. If the
					// charset changes between a set and a get, the string read back can differ.
					return FtpClient.StringConverter.fromBytes(m_iImpl.getPostDataB(), m_iImpl.getCharset());
				}
				catch (FtpClient.EngineException2 e) {
					throw new nsoftware.GardeLia.GardeLiaHttpException(e);
				}
			}
			set {
				try {
					// Encodes the string with the current charset and stores it as the same byte
					// data PostDataB exposes. Setting either property replaces the other.
					m_iImpl.setPostDataB(FtpClient.StringConverter.toBytes(value, m_iImpl.getCharset()));


				}
				catch (FtpClient.EngineException2 e) {
					throw new nsoftware.GardeLia.GardeLiaHttpException(e);
				}
			}
		}

		/// <summary>
		/// Stores only the slice that starts at offset and runs for length bytes. For a 10-byte
		/// array with offset 2 and length 3, the engine receives bytes 2, 3 and 4. Like the
		/// property setters, it skips RTKCheck.
		/// </summary>
		public void SetPostData(byte[] value, int offset, int length) {
			try {
				m_iImpl.setPostDataB(FtpClient.ByteArrayHelper.substring(value, offset, length));
			}
			catch (FtpClient.EngineException2 e) {
				throw new nsoftware.GardeLia.GardeLiaHttpException(e);
			}
		}
		/// <summary>
		///   This property includes a browser- or server-specific header line (optional).
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue("")]
		[Category("HTTP")]
		[Description("This property includes a browser- or server-specific header line (optional).")]
		public string Pragma {
			get {
				try {
					return m_iImpl.getPragma();
				}
				catch (FtpClient.EngineException2 e) {
					throw new nsoftware.GardeLia.GardeLiaHttpException(e);
				}
			}
			set {
				try {
					m_iImpl.setPragma(value);
				}
				catch (FtpClient.EngineException2 e) {
					throw new nsoftware.GardeLia.GardeLiaHttpException(e);
				}
			}
		}
		/// <summary>
		///   This property includes a set of properties related to proxy access.
		/// </summary>
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Description("This property includes a set of properties related to proxy access.")]
		[Category("HTTP")]
		public nsoftware.GardeLia.Proxy Proxy {
			get {
				try {
					// Uses the same null-preserving wrap and unwrap as Firewall, around the
					// engine's AuthenticationInfo.
					FtpClient.AuthenticationInfo val = m_iImpl.getProxy();
					return (val == null ? null : new nsoftware.GardeLia.Proxy(val));
				} catch (FtpClient.EngineException2 e) {
					throw new nsoftware.GardeLia.GardeLiaHttpException(e);
				}
			}
			set {
				try {
					m_iImpl.setProxy(value == null ? null : value.Unwrap());
				} 
				catch (FtpClient.EngineException2 e) {
					throw new nsoftware.GardeLia.GardeLiaHttpException(e);
				}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeProxy() {
			return Proxy != null;
		}
		/// <summary>
		///   This property includes the byte-range to be sent to the server.
		/// </summary>
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DefaultValue("")]
		[Category("HTTP")]
		[Description("This property includes the byte-range to be sent to the server.")]
		public string Range {
			get {
				try {
					// initComponent sets this to empty, matching its DefaultValue.
					return m_iImpl.getRange();
				}
				catch (FtpClient.EngineException2 e) {
					throw new nsoftware.GardeLia.GardeLiaHttpException(e);
				}
			}
			set {
				try {
					m_iImpl.setRange(value);
				}
				catch (FtpClient.EngineException2 e) {
					throw new nsoftware.GardeLia.GardeLiaHttpException(e);
				}
			}
		}
		/// <summary>
		///   This property includes the referer URL/document (optional).
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue("")]
		[Category("HTTP")]
		[Description("This property includes the referer URL/document (optional).")]
		public string Referer {
			get {
				try {
					return m_iImpl.getReferer();
				}
				catch (FtpClient.EngineException2 e) {
					throw new nsoftware.GardeLia.GardeLiaHttpException(e);
				}
			}
			set {
				try {
					m_iImpl.setReferer(value);
				}
				catch (FtpClient.EngineException2 e) {
					throw new nsoftware.GardeLia.GardeLiaHttpException(e);
				}
			}
		}
		/// <summary>
		///   Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.
		/// </summary>
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Editor("nsoftware.GardeLia.CertificateUITypeEditor, nsoftware.GardeLia.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		[Category("HTTP")]
		[Description("Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.")]
		public nsoftware.GardeLia.Certificate SSLAcceptServerCert {
			get {
				try {
					// Each read wraps the engine's CertificateHandle in a new Certificate. Null
					// stays null.
					FtpClient.CertificateHandle val = m_iImpl.getSSLAcceptServerCert();
					return (val == null ? null : new nsoftware.GardeLia.Certificate(val));
				} catch (FtpClient.EngineException2 e) {
					throw new nsoftware.GardeLia.GardeLiaHttpException(e);
				}
			}
			set {
				try {
					// Unwrap hands the engine the handle held inside the public Certificate. Null
					// clears the setting.
					m_iImpl.setSSLAcceptServerCert(value == null ? null : value.Unwrap());
				} 
				catch (FtpClient.EngineException2 e) {
					throw new nsoftware.GardeLia.GardeLiaHttpException(e);
				}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLAcceptServerCert() {
			// The designer writes this property only when a certificate is set.
			return SSLAcceptServerCert != null;
		}
		/// <summary>
		///   The certificate to be used during SSL negotiation.
		/// </summary>
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Editor("nsoftware.GardeLia.CertificateUITypeEditor, nsoftware.GardeLia.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		[Category("HTTP")]
		[Description("The certificate to be used during SSL negotiation.")]
		public nsoftware.GardeLia.Certificate SSLCert {
			get {
				try {
					// Uses the same wrap and unwrap over a CertificateHandle as
					// SSLAcceptServerCert.
					FtpClient.CertificateHandle val = m_iImpl.getSSLCert();
					return (val == null ? null : new nsoftware.GardeLia.Certificate(val));
				} catch (FtpClient.EngineException2 e) {
					throw new nsoftware.GardeLia.GardeLiaHttpException(e);
				}
			}
			set {
				try {
					m_iImpl.setSSLCert(value == null ? null : value.Unwrap());
				} 
				catch (FtpClient.EngineException2 e) {
					throw new nsoftware.GardeLia.GardeLiaHttpException(e);
				}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLCert() {
			return SSLCert != null;
		}
		/// <summary>
		///   This specifies the SSL/TLS implementation to use.
		/// </summary>
		[Category("HTTP")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("This specifies the SSL/TLS implementation to use.")]
		[DefaultValue(HttpSSLProviders.sslpAutomatic)]
		[Browsable(true)]
		public HttpSSLProviders SSLProvider {
			get {
				try {
					// initComponent stores 0 in the engine. Reads cast the stored int back to
					// HttpSSLProviders.
					return (HttpSSLProviders) m_iImpl.getSSLProvider();
				}
				catch (FtpClient.EngineException2 e) {
					throw new nsoftware.GardeLia.GardeLiaHttpException(e);
				}
			}
			set {
				try {
					m_iImpl.setSSLProvider((int) value);
				}
				catch (FtpClient.EngineException2 e) {
					throw new nsoftware.GardeLia.GardeLiaHttpException(e);
				}
			}
		}
		/// <summary>
		///   The server certificate for the last established connection.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(true)]
		[Description("The server certificate for the last established connection.")]
		[ReadOnly(true)]
		[Category("HTTP")]
		public nsoftware.GardeLia.Certificate SSLServerCert {
			get {
				try {
					// There is no setter: the value is whatever certificate the engine kept from
					// the last connection.
					FtpClient.CertificateHandle val = m_iImpl.getSSLServerCert();
					return (val == null ? null : new nsoftware.GardeLia.Certificate(val));
				} catch (FtpClient.EngineException2 e) {
					throw new nsoftware.GardeLia.GardeLiaHttpException(e);
				}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLServerCert() {
			// Always false, so the designer never writes the read-only server certificate into
			// generated code.
			return false;
		}
		/// <summary>
		///   This property is the first line of the last server response.
		/// </summary>
		[DefaultValue("")]
		[Browsable(false)]
		[ReadOnly(true)]
		[Description("This property is the first line of the last server response.")]
		[Category("HTTP")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string StatusLine {
			get {
				try {
					return m_iImpl.getStatusLine();
				}
				catch (FtpClient.EngineException2 e) {
					throw new nsoftware.GardeLia.GardeLiaHttpException(e);
				}
			}
		}
		/// <summary>
		///   A timeout for the component.
		/// </summary>
		[DefaultValue(60)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("HTTP")]
		[Description("A timeout for the component.")]
		[Browsable(true)]
		public int Timeout {
			get {
				try {
					// Read through the engine's ITimeoutControl interface but written with the
					// engine's own setTimeout. initComponent sets 60, matching DefaultValue.
					return ((FtpClient.ITimeoutControl)m_iImpl).getTimeout();
				}
				catch (FtpClient.EngineException2 e) {
					throw new nsoftware.GardeLia.GardeLiaHttpException(e);
				}
			}
			set {
				try {
					m_iImpl.setTimeout(value);
				}
				catch (FtpClient.EngineException2 e) {
					throw new nsoftware.GardeLia.GardeLiaHttpException(e);
				}
			}
		}
		/// <summary>
		///   This property includes the contents of the last response from the server.
		/// </summary>
		[Description("This property includes the contents of the last response from the server.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		[Category("HTTP")]
		[Browsable(false)]
		public byte[] TransferredDataB {
			get {
				try {
					// Returns the engine's array as given. No copy is made here, unlike the
					// PostDataB setter.
					return m_iImpl.getTransferredDataB();
				}
				catch (FtpClient.EngineException2 e) {
					throw new nsoftware.GardeLia.GardeLiaHttpException(e);
				}
			}
		}
		/// <summary>
		///   This property includes the contents of the last response from the server.
		/// </summary>
		[Category("HTTP")]
		[Browsable(false)]
		[Description("This property includes the contents of the last response from the server.")]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string TransferredData {
			get {
				try {
					// Decoded with the engine's current charset, the same conversion PostData
					// uses.
					return FtpClient.StringConverter.fromBytes(m_iImpl.getTransferredDataB(), m_iImpl.getCharset());
				}
				catch (FtpClient.EngineException2 e) {
					throw new nsoftware.GardeLia.GardeLiaHttpException(e);
				}
			}
		}
		/// <summary>
		///   This property specifies the the maximum amount of data to be transferred.
		/// </summary>
		[Category("HTTP")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("This property specifies the the maximum amount of data to be transferred.")]
		[DefaultValue((long) 0L)]
		public long TransferredDataLimit {
			get {
				try {
					// initComponent stores 0L, matching the DefaultValue of (long) 0L.
					return m_iImpl.getTransferredDataLimit();
				}
				catch (FtpClient.EngineException2 e) {
					throw new nsoftware.GardeLia.GardeLiaHttpException(e);
				}
			}
			set {
				try {
					m_iImpl.setTransferredDataLimit(value);
				}
				catch (FtpClient.EngineException2 e) {
					throw new nsoftware.GardeLia.GardeLiaHttpException(e);
				}
			}
		}
		/// <summary>
		///   This property includes the full set of headers as received from the server.
		/// </summary>
		[DefaultValue("")]
		[Browsable(false)]
		[ReadOnly(true)]
		[Description("This property includes the full set of headers as received from the server.")]
		[Category("HTTP")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string TransferredHeaders {
			get {
				try {
					return m_iImpl.getTransferredHeaders();
				}
				catch (FtpClient.EngineException2 e) {
					throw new nsoftware.GardeLia.GardeLiaHttpException(e);
				}
			}
		}
		/// <summary>
		///   This property specifies the URL to fetch.
		/// </summary>
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Browsable(true)]
		[Category("HTTP")]
		[Description("This property specifies the URL to fetch.")]
		public string URL {
			get {
				try {
					// URL, URLPath, URLPort, URLScheme and URLServer are separate engine
					// properties. Any link between them is kept inside the engine, not here.
					return m_iImpl.getURL();
				}
				catch (FtpClient.EngineException2 e) {
					throw new nsoftware.GardeLia.GardeLiaHttpException(e);
				}
			}
			set {
				try {
					m_iImpl.setURL(value);
				}
				catch (FtpClient.EngineException2 e) {
					throw new nsoftware.GardeLia.GardeLiaHttpException(e);
				}
			}
		}
		/// <summary>
		///   This property specifies the path for the URL.
		/// </summary>
		[DefaultValue("")]
		[Category("HTTP")]
		[Description("This property specifies the path for the URL.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public string URLPath {
			get {
				try {
					return m_iImpl.getURLPath();
				}
				catch (FtpClient.EngineException2 e) {
					throw new nsoftware.GardeLia.GardeLiaHttpException(e);
				}
			}
			set {
				try {
					m_iImpl.setURLPath(value);
				}
				catch (FtpClient.EngineException2 e) {
					throw new nsoftware.GardeLia.GardeLiaHttpException(e);
				}
			}
		}
		/// <summary>
		///   This property specifies the port for the URL.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[DefaultValue(443)]
		[Category("HTTP")]
		[Description("This property specifies the port for the URL.")]
		public int URLPort {
			get {
				try {
					// The DefaultValue is 443, but initComponent does not set the port, so the
					// initial value comes from the engine.
					return m_iImpl.getURLPort();
				}
				catch (FtpClient.EngineException2 e) {
					throw new nsoftware.GardeLia.GardeLiaHttpException(e);
				}
			}
			set {
				try {
					m_iImpl.setURLPort(value);
				}
				catch (FtpClient.EngineException2 e) {
					throw new nsoftware.GardeLia.GardeLiaHttpException(e);
				}
			}
		}
		/// <summary>
		///   This property includes the scheme for the URL.
		/// </summary>
		[DefaultValue("https")]
		[Category("HTTP")]
		[Description("This property includes the scheme for the URL.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string URLScheme {
			get {
				try {
					// The DefaultValue is https, but as with URLPort, initComponent leaves the
					// starting value to the engine.
					return m_iImpl.getURLScheme();
				}
				catch (FtpClient.EngineException2 e) {
					throw new nsoftware.GardeLia.GardeLiaHttpException(e);
				}
			}
			set {
				try {
					m_iImpl.setURLScheme(value);
				}
				catch (FtpClient.EngineException2 e) {
					throw new nsoftware.GardeLia.GardeLiaHttpException(e);
				}
			}
		}
		/// <summary>
		///   This property specifies the server for the URL.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue("")]
		[Category("HTTP")]
		[Description("This property specifies the server for the URL.")]
		public string URLServer {
			get {
				try {
					return m_iImpl.getURLServer();
				}
				catch (FtpClient.EngineException2 e) {
					throw new nsoftware.GardeLia.GardeLiaHttpException(e);
				}
			}
			set {
				try {
					m_iImpl.setURLServer(value);
				}
				catch (FtpClient.EngineException2 e) {
					throw new nsoftware.GardeLia.GardeLiaHttpException(e);
				}
			}
		}
		/// <summary>
		///   This property includes a user name if authentication is to be used.
		/// </summary>
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DefaultValue("")]
		[Category("HTTP")]
		[Description("This property includes a user name if authentication is to be used.")]
		public string User {
			get {
				try {
					return m_iImpl.getUser();
				}
				catch (FtpClient.EngineException2 e) {
					throw new nsoftware.GardeLia.GardeLiaHttpException(e);
				}
			}
			set {
				try {
					m_iImpl.setUser(value);
				}
				catch (FtpClient.EngineException2 e) {
					throw new nsoftware.GardeLia.GardeLiaHttpException(e);
				}
			}
		}

		#endregion
		#region Methods

		/// <summary>
		///   This method allows users to add a cookie to the cookies to be sent to the server.
		/// </summary>
		public void AddCookie(string cookieName, string cookieValue) {
			// Every public method below first runs RTKCheck, so the runtime license is checked
			// before its first engine call. The property accessors skip this check.
			RTKCheck();
		
			try {
				m_iImpl.addCookie(cookieName, cookieValue);
			}
			catch(FtpClient.EngineException2 e) {
				throw new nsoftware.GardeLia.GardeLiaHttpException(e);
			}
		}

		/// <summary>
		///   This method calculates the Authorization header based on the current settings.
		/// </summary>
		public void CalcAuthorization() {
			RTKCheck();
		
			try {
				m_iImpl.calcAuthorization();
			}
			catch(FtpClient.EngineException2 e) {
				throw new nsoftware.GardeLia.GardeLiaHttpException(e);
			}
		}

		/// <summary>
		///   Sets or retrieves a configuration setting.
		/// </summary>
		public string Config(string configurationString) {
			// These four keys are answered here and return before RTKCheck, so they work without
			// running the runtime license check.
			if (configurationString == "NodeID")
				return FtpClient.NodeIdentity.GetNodeId();
			else if (configurationString == "BuildInfo")
				return "22.0.8648";
			else if (configurationString == "MajorVersion")
				return "22";
			else if (configurationString == "LicenseInfo")
				return FtpClient.LicenseHelper2.GetLicenseInfo(18, typeof(nsoftware.GardeLia.Http), this.key, "");
			// A setting that starts with UseFIPSCompliantAPI (ignoring case and leading spaces)
			// and has an '=' after the first character turns on FIPS mode with the current key
			// before the string goes on. For "UseFIPSCompliantAPI=true" the '=' is at index 19.
			if (configurationString != null && configurationString.TrimStart().StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0)
				FtpClient.LicenseHelper2.EnableFips(key);
			// The license check runs after the FIPS step and before the engine sees the string.
			RTKCheck();

			try {
				// All other strings, including the FIPS one, go to the engine's cfg, and its
				// result is returned.
				return m_iImpl.cfg(configurationString);
			}
			catch(FtpClient.EngineException2 e) {
				throw new nsoftware.GardeLia.GardeLiaHttpException(e);
			}
		}

		/// <summary>
		///   This method sends a HTTP CONNECT to the specified proxy.
		/// </summary>
		public void Connect() {
			RTKCheck();
		
			try {
				m_iImpl.connect();
			}
			catch(FtpClient.EngineException2 e) {
				throw new nsoftware.GardeLia.GardeLiaHttpException(e);
			}
		}

		/// <summary>
		///   This method submits a request to the server to delete the specified resource.
		/// </summary>
		public void Delete(string URL) {
			RTKCheck();
		
			try {
				// The URL argument is handed straight to the engine. Any update to the URL
				// property is up to the engine.
				m_iImpl.delete(URL);
			}
			catch(FtpClient.EngineException2 e) {
				throw new nsoftware.GardeLia.GardeLiaHttpException(e);
			}
		}

		/// <summary>
		///   This method terminates the connection to the server.
		/// </summary>
		public void Disconnect() {
			RTKCheck();
		
			try {
				m_iImpl.disconnect();
			}
			catch(FtpClient.EngineException2 e) {
				throw new nsoftware.GardeLia.GardeLiaHttpException(e);
			}
		}

		/// <summary>
		///   This method processes events.
		/// </summary>
		public void DoEvents() {
			RTKCheck();
		
			// Reached through ITimeoutControl, the same interface the Timeout getter uses.
			try {
				((FtpClient.ITimeoutControl)m_iImpl).doEvents();
			}
			catch(FtpClient.EngineException2 e) {
				throw new nsoftware.GardeLia.GardeLiaHttpException(e);
			}
		}

		/// <summary>
		///   This method sends a GET message to the server.
		/// </summary>
		public void Get(string URL) {
			RTKCheck();
		
			try {
				// Get, Head, Post and Put each pass their URL argument to the matching engine call
				// and differ only in which one they call.
				m_iImpl.get(URL);
			}
			catch(FtpClient.EngineException2 e) {
				throw new nsoftware.GardeLia.GardeLiaHttpException(e);
			}
		}

		/// <summary>
		///   This method sends a HEAD message to the server.
		/// </summary>
		public void Head(string URL) {
			RTKCheck();
		
			try {
				m_iImpl.head(URL);
			}
			catch(FtpClient.EngineException2 e) {
				throw new nsoftware.GardeLia.GardeLiaHttpException(e);
			}
		}

		/// <summary>
		///   This method stops the current method.
		/// </summary>
		public void Interrupt() {
			RTKCheck();
		
			try {
				m_iImpl.interrupt();
			}
			catch(FtpClient.EngineException2 e) {
				throw new nsoftware.GardeLia.GardeLiaHttpException(e);
			}
		}

		/// <summary>
		///   This method sends a POST message to the server.
		/// </summary>
		public void Post(string URL) {
			RTKCheck();
		
			try {
				m_iImpl.post(URL);
			}
			catch(FtpClient.EngineException2 e) {
				throw new nsoftware.GardeLia.GardeLiaHttpException(e);
			}
		}

		/// <summary>
		///   This method sends a PUT message to the server.
		/// </summary>
		public void Put(string URL) {
			RTKCheck();
		
			try {
				m_iImpl.put(URL);
			}
			catch(FtpClient.EngineException2 e) {
				throw new nsoftware.GardeLia.GardeLiaHttpException(e);
			}
		}

		/// <summary>
		///   This method erases all fields.  
		/// </summary>
		public void Reset() {
			RTKCheck();
		
			try {
				m_iImpl.reset();
			}
			catch(FtpClient.EngineException2 e) {
				throw new nsoftware.GardeLia.GardeLiaHttpException(e);
			}
		}

		/// <summary>
		///   This method clears all HTTP headers and cookies in preparation for a new request.
		/// </summary>
		public void ResetHeaders() {
			RTKCheck();
		
			try {
				m_iImpl.resetHeaders();
			}
			catch(FtpClient.EngineException2 e) {
				throw new nsoftware.GardeLia.GardeLiaHttpException(e);
			}
		}

		/// <summary>
		///   Sets the stream that received data is written to.
		/// </summary>
		public void SetDownloadStream(Stream downloadStream) {
			RTKCheck();
		
			try {
				// The stream is cast to the engine's MessageStream type. A plain Stream of another
				// type fails the cast with InvalidCastException, not GardeLiaHttpException.
				m_iImpl.setDownloadStream((FtpClient.MessageStream) downloadStream);
			}
			catch(FtpClient.EngineException2 e) {
				throw new nsoftware.GardeLia.GardeLiaHttpException(e);
			}
		}

		/// <summary>
		///   Sets the stream that data sent to the server is read from.
		/// </summary>
		public void SetUploadStream(Stream uploadStream) {
			RTKCheck();
		
			try {
				// Uses the same MessageStream cast as SetDownloadStream, so other stream types
				// fail the cast the same way.
				m_iImpl.setUploadStream((FtpClient.MessageStream) uploadStream);
			}
			catch(FtpClient.EngineException2 e) {
				throw new nsoftware.GardeLia.GardeLiaHttpException(e);
			}
		}

		#endregion
	
		/// <summary>
		/// Writes starting values into a newly built engine. The component name and build number
		/// come first, then defaults that match many DefaultValue attributes above, such as 60 for
		/// Timeout and true for AllowHTTPCompression.
		/// </summary>
		private void initComponent() {
			m_iImpl.setComponentName("GardeLia");
			m_iImpl.setBuildNumber("8648");
			m_iImpl.setAccept("");
			m_iImpl.setAllowHTTPCompression(true);
			m_iImpl.setAuthorization("");
			// Enum-typed properties are set with raw int values here, with no enum cast.
			m_iImpl.setAuthScheme(0);
			m_iImpl.setFollowRedirects(0);
			m_iImpl.setLocalFile("");
			m_iImpl.setPassword("");
			m_iImpl.setRange("");
			m_iImpl.setSSLProvider(0);
			m_iImpl.setTimeout(60);
			m_iImpl.setTransferredDataLimit((long)0);
			m_iImpl.setURL("");
			m_iImpl.setUser("");
		}

		#region HttpContext
		/// <summary>
		/// Static, so it is shared by every instance. GetHttpContext returns it when it is set and
		/// otherwise asks GetHttpContextBase.
		/// </summary>
		private static object httpCtx = null;

		/// <summary>
		/// Any exception while fetching the context is swallowed and returned as null. In that case
		/// the constructor falls through to its last licensing path.
		/// </summary>
		private static object GetHttpContext() {
			try {
				return httpCtx == null ?
					GetHttpContextBase() :
					httpCtx;
			}
			catch {
				return null;
			}
		}

		/// <summary>
		/// Returns null, so GetHttpContext yields null whenever httpCtx is unset.
		/// </summary>
		private static object GetHttpContextBase() {
			return null;
		}

		#endregion
	}
}
