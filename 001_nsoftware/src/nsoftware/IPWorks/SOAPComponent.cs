/*
 * Wraps a SoapEngine in a designer-friendly Component, so that a SOAP call can be set up through
 * properties, sent, and its reply read back. Nearly every property and method forwards to the
 * engine held in obj and rethrows the engine's NativeException as an IPWorksException tagged
 * "SOAP". The constructor seeds the engine's defaults and then checks the license, either through
 * an explicit runtime key and RTKCheck or through LicenseManager. The engine is built with this
 * instance and reports progress by calling the public Fire methods, each of which builds an
 * event-args object, stamps it with the engine's charset and runs the subscribed handler. A
 * handler's exception is turned into a NativeException that goes to OnError and back to the
 * engine. The syncObj lock object is shared by the engine and InvokeEvent.
 */
using nsoftware.BribeNex;
using System;
using System.ComponentModel;
using System.Threading;
using System.Net;
using System.Net.Sockets;
using CertificateTools;
using Asn1Support;


namespace nsoftware.IPWorks {
	/// <summary>
	/// DefaultEvent makes OnTransfer the event a designer wires up by default, and LicenseProvider
	/// names SOAPExtraValues as the provider that LicenseManager.Validate consults for this type.
	/// </summary>
	[DefaultEvent("OnTransfer")]
	[LicenseProvider(typeof(SOAPExtraValues))]
  public class SOAP : Component, IHttpTransferListener, ISslEventListener {  // class

		/// <summary>
		/// Static key passed to LicenseManager.LockContext and UnlockContext, so the unlock matches
		/// the lock that every instance's constructor took with this same object.
		/// </summary>
		private static readonly object licenseManagerLock = new object();

		/// <summary>
		/// Engine that owns all request, response and XPath state; every property getter and setter
		/// reads or writes it, and MyDispose disposes it.
		/// </summary>
		private SoapEngine obj;
		/// <summary>
		/// Lock object created before the engine and handed to it, so the engine and InvokeEvent
		/// lock on the same instance.
		/// </summary>
		private object syncObj;

		/// <summary>
		/// Runtime license key, set by the constructor, by the RuntimeLicense setter, or by the
		/// RuntimeLicense getter when it derives and caches one.
		/// </summary>
		private string rtk;
		/// <summary>
		/// Becomes true once RTKCheck has completed without throwing, after which that check is
		/// skipped for this instance.
		/// </summary>
		private bool rtk_pass;

		/// <summary>
		/// Target context for handlers; while it is null, each Fire method calls its handler on the
		/// thread that raised the event.
		/// </summary>
		private SynchronizationContext invoker;

		/// <summary>
		/// Static slot that GetHttpContext returns in place of the base lookup whenever it holds a
		/// value.
		/// </summary>
		private static object httpCtx = null;
		/// <summary>
		/// Yields httpCtx when set and otherwise the base lookup; any exception yields null, and a
		/// null result makes the constructor skip its RuntimeLicenseContext branch.
		/// </summary>
		private static object GetHttpContext() {
			try {
			return httpCtx ?? GetHttpContextBase();
			} catch { return null; }
			
		}
		/// <summary>
		/// Base lookup for GetHttpContext; it returns null.
		/// </summary>
		private static object GetHttpContextBase() {
			return null;
		}
		/// <summary>
		/// The three shorter constructors chain into the two-argument one, passing null for
		/// whichever of container and key is not given.
		/// </summary>
		public SOAP():this((IContainer)null, null) { }
		public SOAP(String rtk):this((IContainer)null, rtk) { }
		public SOAP(IContainer container):this(container, null) { }
		/// <summary>
		/// A non-null container takes ownership, so disposing the container also disposes this
		/// component through Dispose(bool).
		/// </summary>
		public SOAP(IContainer container, string rtk) {	
			if(container != null)
			  container.Add(this);
			// Seeds the engine with defaults in a fixed order; a NativeException from any step is
			// swallowed, so construction continues with whatever settings were applied before it.
			try{
				syncObj = new object();
				obj = new SoapEngine(this, syncObj);
				// The first two calls pass fixed strings to the engine before the per-property
				// defaults are set.
				obj._FhA("IPWorks");
				obj._6mc("9785");
				// The setters from here on are the same engine setters that the Accept, ActionURI,
				// Authorization, AuthScheme, FollowRedirects, LocalFile, Method, MethodURI,
				// Password, SOAPEncoding, SSLProvider, Timeout, TransferredDataLimit, URL, User
				// and XPath properties call.
				obj._HgG("");
				obj._3H("");
				obj._w6e("");
				obj._eKA(0);
				obj._RyE(0);
				obj._TaF("");
				obj._Cvh("");
				obj._yMI("");
				obj._tmA("");
				// Matches the DefaultValue attribute on SOAPEncoding, so the designer sees a fresh
				// component as unchanged.
				obj._qAI("http://schemas.xmlsoap.org/soap/encoding/");
				obj._51D(0);
				// Timeout starts at 60, matching its DefaultValue attribute.
				obj._A1D(60);
				obj._ASi(0L);
				obj._daG("");
				obj._vzj("");
				obj._4B("");
			}catch(NativeException){
			}
			// An explicit key is checked at once through RTKCheck, and the constructor returns
			// without consulting LicenseManager, so lob stays null on this path.
			if (rtk != null) {
			  this.rtk = rtk;
			  RTKCheck();
			  return;
      }
			// Runs only when GetHttpContext returns an object and LicenseManager reports runtime
			// mode; the lock on the LicenseManager type keeps other threads from swapping
			// CurrentContext at the same time.
			if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime ) {
			  lock(typeof(LicenseManager)) {
			    // The previous context is saved so the finally block can put it back whether
			    // validation succeeds or throws.
			    LicenseContext oldContext = LicenseManager.CurrentContext;
			    try {
			      // Validation in this branch runs under a fresh RuntimeLicenseContext, and
			      // LockContext keeps it in place until the matching UnlockContext in the finally
			      // block.
			      LicenseManager.CurrentContext = new RuntimeLicenseContext();
			      LicenseManager.LockContext(licenseManagerLock);
			      // The License returned here is not stored, so lob stays null and MyDispose has
			      // no license to release for this path.
			      LicenseManager.Validate(typeof(SOAP), this);
			      return;
			      }
			    catch(Exception){
			      // A validation failure in this branch is swallowed and the constructor still
			      // returns normally.
			      return;
			    }
			    finally {
			      // The finally block unlocks before it restores the old context, so the context
			      // is restored with the lock released.
			      LicenseManager.UnlockContext(licenseManagerLock);
			      LicenseManager.CurrentContext = oldContext;
			    }
			  }
			}
			// Default path: LicenseManager.Validate throws LicenseException when no valid license
			// is found, which fails construction; the returned License is kept in lob so MyDispose
			// can release it.
			lob = LicenseManager.Validate(typeof(SOAP), this);
		} // SOAP ctor

    /// <summary>
    /// Holds the License obtained by the default constructor path; MyDispose disposes it and sets
    /// it to null.
    /// </summary>
    private License lob;
		[DescriptionAttribute("Information about the component. Click to visit the product web page.")]
		[DefaultValueAttribute("IPWorks 2026 - www.nsoftware.com")]
		[ParenthesizePropertyName(true)]
		[Editor("nsoftware.IPWorks.AboutSOAPTypeEditor, nsoftware.IPWorks.Design, " +
		                      "Version=26.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf",
		                      "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		public string About {
			// Returns a constant description string.
			get { return "IPWorks 2026 [Build 9785]"; }
			// Assignments are discarded, so About always reads back the same text.
			set {}
		}

		[DescriptionAttribute("Runtime license key (derived automatically from the development license).")]
		[DefaultValueAttribute("")]
		[BrowsableAttribute(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[CategoryAttribute("SOAP")]
		public string RuntimeLicense {
			// A non-empty key is returned as is; otherwise the getter tries to derive one and
			// caches it in rtk.
			get { 
			  if (rtk!= null && rtk.Length > 0) return rtk;
			  try {
  // The status value passed by reference is not read afterwards, and any exception from the
  // derivation is ignored.
  int status = 0;
  this.rtk = LicenseHelper._4Th(55, typeof(SOAP), ref status);
	      }
			  catch (Exception) {}
			  // Yields an empty string when no key is stored and derivation produced none, so
			  // callers never get null.
			  return rtk ?? "";
		  }
		  // Null or empty input leaves the key unchanged, and "-" clears it: the first test stores
		  // "-", then the second resets rtk to null, so a later get tries to derive a key again.
		  set { 
  		  if (value!= null && value.Length > 0) this.rtk = value;
        if (value == "-") this.rtk = null;
	  	}
		}
		
		/// <summary>
		/// Runs LicenseHelper._8Ci against the stored key at most once per instance. If that call
		/// throws, rtk_pass stays false, the exception reaches the caller, and the next public
		/// method call repeats the check.
		/// </summary>
		private void RTKCheck() {
		  if (!rtk_pass) {
		    LicenseHelper._8Ci(55, typeof(SOAP), rtk);
		    rtk_pass = true;
	    }
		}
		
		/// <summary>
		/// Releases the validated license first and sets lob to null so a second dispose skips it,
		/// then disposes the engine when one exists.
		/// </summary>
		private void MyDispose() {
		  if (lob != null) {
		    lob.Dispose();
		    lob = null;
		  }
		  if (null != obj) obj.Dispose();
		}
		
		/// <summary>
		/// The finally block ensures base.Dispose runs even when releasing the license or engine
		/// throws, so the component still leaves its container.
		/// </summary>
		protected override void Dispose(bool disposing) {
		  try { MyDispose(); } finally { base.Dispose(disposing); }
		}
		
     #region Connected Event

   /// <summary>
   /// The Fire methods below share one pattern: they build args only when the event has
   /// subscribers, and handler exceptions never escape to the engine's calling code directly.
   /// </summary>
   [DescriptionAttribute("Fired immediately after a connection completes (or fails).")]
   public event OnConnectedHandler OnConnected;
   /// <summary>
   /// Handler type for OnConnected; e carries the status code and description passed to
   /// FireConnected.
   /// </summary>
   public delegate void OnConnectedHandler(object sender, SOAPConnectedEventArgs e);
	 [EditorBrowsable(EditorBrowsableState.Never)]
   public void FireConnected(int statusCode, string description) {
			if (OnConnected != null) {
				SOAPConnectedEventArgs e = new SOAPConnectedEventArgs();
				// Each args object takes the engine's current charset, the same one
				// TransferredData uses to decode bytes.
				e.Charset = obj._gEb();
				e._StatusCode = statusCode;
				e._Description = description;
				try {
					// Marshals through InvokeEvent only when an invoker exists and differs from
					// the current context; otherwise the handler runs inline on this thread.
					if (this.invoker != null && this.invoker != SynchronizationContext.Current)
						InvokeEvent(OnConnected, e);
					else OnConnected(this, e);
				}catch (Exception ue1) {
				  // A handler exception is wrapped with code -1, raised through OnError via
				  // ReportEventError, and then handed to the engine through _N0G.
				  NativeException exobj1 = new NativeException(ue1, -1, "An unhandled error occurred in the Connected event handler: " + ue1.Message);
					ReportEventError(exobj1);
					obj._N0G(exobj1);
				}
			}
		}
     #endregion
		
     #region ConnectionStatus Event

   [DescriptionAttribute("Fired to indicate changes in the connection state.")]
   public event OnConnectionStatusHandler OnConnectionStatus;
   /// <summary>
   /// Handler type for OnConnectionStatus; e carries the connection event name, status code and
   /// description.
   /// </summary>
   public delegate void OnConnectionStatusHandler(object sender, SOAPConnectionStatusEventArgs e);
	 [EditorBrowsable(EditorBrowsableState.Never)]
   public void FireConnectionStatus(string connectionEvent, int statusCode, string description) {
			if (OnConnectionStatus != null) {
				SOAPConnectionStatusEventArgs e = new SOAPConnectionStatusEventArgs();
				e.Charset = obj._gEb();
				e._ConnectionEvent = connectionEvent;
				e._StatusCode = statusCode;
				e._Description = description;
				try {
					if (this.invoker != null && this.invoker != SynchronizationContext.Current)
						InvokeEvent(OnConnectionStatus, e);
					else OnConnectionStatus(this, e);
				}catch (Exception ue1) {
				  // Same wrapping as FireConnected: code -1, then OnError, then the engine.
				  NativeException exobj1 = new NativeException(ue1, -1, "An unhandled error occurred in the ConnectionStatus event handler: " + ue1.Message);
					ReportEventError(exobj1);
					obj._N0G(exobj1);
				}
			}
		}
     #endregion
		
     #region Disconnected Event

   [DescriptionAttribute("Fired when a connection is closed.")]
   public event OnDisconnectedHandler OnDisconnected;
   /// <summary>
   /// Handler type for OnDisconnected; e carries the status code and description for the closed
   /// connection.
   /// </summary>
   public delegate void OnDisconnectedHandler(object sender, SOAPDisconnectedEventArgs e);
	 [EditorBrowsable(EditorBrowsableState.Never)]
   public void FireDisconnected(int statusCode, string description) {
			if (OnDisconnected != null) {
				SOAPDisconnectedEventArgs e = new SOAPDisconnectedEventArgs();
				e.Charset = obj._gEb();
				e._StatusCode = statusCode;
				e._Description = description;
				try {
					if (this.invoker != null && this.invoker != SynchronizationContext.Current)
						InvokeEvent(OnDisconnected, e);
					else OnDisconnected(this, e);
				}catch (Exception ue1) {
				  NativeException exobj1 = new NativeException(ue1, -1, "An unhandled error occurred in the Disconnected event handler: " + ue1.Message);
					ReportEventError(exobj1);
					obj._N0G(exobj1);
				}
			}
		}
     #endregion
		
     #region EndTransfer Event
		/// <summary>
		///  This event is fired when a document finishes transferring.
		/// </summary>
   [DescriptionAttribute("This event is fired when a document finishes transferring.")]
   public event OnEndTransferHandler OnEndTransfer;
   /// <summary>
   /// Handler type for OnEndTransfer; e carries only the transfer direction.
   /// </summary>
   public delegate void OnEndTransferHandler(object sender, SOAPEndTransferEventArgs e);
	 [EditorBrowsable(EditorBrowsableState.Never)]
   public void FireEndTransfer(int direction) {
			if (OnEndTransfer != null) {
				SOAPEndTransferEventArgs e = new SOAPEndTransferEventArgs();
				e.Charset = obj._gEb();
				e._Direction = direction;
				try {
					if (this.invoker != null && this.invoker != SynchronizationContext.Current)
						InvokeEvent(OnEndTransfer, e);
					else OnEndTransfer(this, e);
				}catch (Exception ue1) {
				  NativeException exobj1 = new NativeException(ue1, -1, "An unhandled error occurred in the EndTransfer event handler: " + ue1.Message);
					ReportEventError(exobj1);
					obj._N0G(exobj1);
				}
			}
		}
     #endregion
		
     #region Error Event
		/// <summary>
		///  Fired when information is available about errors during data delivery.
		/// </summary>
   [DescriptionAttribute("Fired when information is available about errors during data delivery.")]
   public event OnErrorHandler OnError;
   /// <summary>
   /// Handler type for OnError; e carries the error code and description.
   /// </summary>
   public delegate void OnErrorHandler(object sender, SOAPErrorEventArgs e);
	 [EditorBrowsable(EditorBrowsableState.Never)]
   public void FireError(int errorCode, string description) {
			if (OnError != null) {
				SOAPErrorEventArgs e = new SOAPErrorEventArgs();
				e.Charset = obj._gEb();
				e._ErrorCode = errorCode;
				e._Description = description;
				try {
					if (this.invoker != null && this.invoker != SynchronizationContext.Current)
						InvokeEvent(OnError, e);
					else OnError(this, e);
				}catch (Exception ue1) {
				  // Unlike the other Fire methods, this one skips ReportEventError, so a throwing
				  // OnError handler is not sent back into OnError; the wrapped exception goes only
				  // to the engine.
				  NativeException exobj1 = new NativeException(ue1, -1, "An unhandled error occurred in the Error event handler: " + ue1.Message);
					obj._N0G(exobj1);
				}
			}
		}
     #endregion
		
     #region Header Event
		/// <summary>
		///  Fired every time a header line comes in.
		/// </summary>
   [DescriptionAttribute("Fired every time a header line comes in.")]
   public event OnHeaderHandler OnHeader;
   /// <summary>
   /// Handler type for OnHeader; e carries one header field name and its value.
   /// </summary>
   public delegate void OnHeaderHandler(object sender, SOAPHeaderEventArgs e);
	 [EditorBrowsable(EditorBrowsableState.Never)]
   public void FireHeader(string field, string value) {
			if (OnHeader != null) {
				SOAPHeaderEventArgs e = new SOAPHeaderEventArgs();
				e.Charset = obj._gEb();
				e._Field = field;
				e._Value = value;
				try {
					if (this.invoker != null && this.invoker != SynchronizationContext.Current)
						InvokeEvent(OnHeader, e);
					else OnHeader(this, e);
				}catch (Exception ue1) {
				  NativeException exobj1 = new NativeException(ue1, -1, "An unhandled error occurred in the Header event handler: " + ue1.Message);
					ReportEventError(exobj1);
					obj._N0G(exobj1);
				}
			}
		}
     #endregion
		
     #region Log Event

   [DescriptionAttribute("Fired once for each log message.")]
   public event OnLogHandler OnLog;
   /// <summary>
   /// Handler type for OnLog; e carries the level, message text and log type.
   /// </summary>
   public delegate void OnLogHandler(object sender, SOAPLogEventArgs e);
	 [EditorBrowsable(EditorBrowsableState.Never)]
   public void FireLog(int logLevel, string message, string logType) {
			if (OnLog != null) {
				SOAPLogEventArgs e = new SOAPLogEventArgs();
				e.Charset = obj._gEb();
				e._LogLevel = logLevel;
				e._Message = message;
				e._LogType = logType;
				try {
					if (this.invoker != null && this.invoker != SynchronizationContext.Current)
						InvokeEvent(OnLog, e);
					else OnLog(this, e);
				}catch (Exception ue1) {
				  NativeException exobj1 = new NativeException(ue1, -1, "An unhandled error occurred in the Log event handler: " + ue1.Message);
					ReportEventError(exobj1);
					obj._N0G(exobj1);
				}
			}
		}
     #endregion
		
     #region Redirect Event
		/// <summary>
		///  Fired when a redirection is received from the server.
		/// </summary>
   [DescriptionAttribute("Fired when a redirection is received from the server.")]
   public event OnRedirectHandler OnRedirect;
   /// <summary>
   /// Handler type for OnRedirect; e carries the target location and an Accept flag the handler may
   /// change.
   /// </summary>
   public delegate void OnRedirectHandler(object sender, SOAPRedirectEventArgs e);
	 [EditorBrowsable(EditorBrowsableState.Never)]
   public void FireRedirect(string location, bool[] accept) {
			if (OnRedirect != null) {
				SOAPRedirectEventArgs e = new SOAPRedirectEventArgs();
				e.Charset = obj._gEb();
				e._Location = location;
				e._Accept = accept[0];
				try {
					if (this.invoker != null && this.invoker != SynchronizationContext.Current)
						InvokeEvent(OnRedirect, e);
					else OnRedirect(this, e);
				}catch (Exception ue1) {
				  NativeException exobj1 = new NativeException(ue1, -1, "An unhandled error occurred in the Redirect event handler: " + ue1.Message);
					ReportEventError(exobj1);
					obj._N0G(exobj1);
				}
				// Runs after the catch, so the value is written back even when the handler threw,
				// reflecting whatever e.Accept held at that point. With no subscriber the array is
				// left untouched.
				accept[0] = e._Accept;
			}
		}
     #endregion
		
     #region SetCookie Event
		/// <summary>
		///  Fired for every cookie set by the server.
		/// </summary>
   [DescriptionAttribute("Fired for every cookie set by the server.")]
   public event OnSetCookieHandler OnSetCookie;
   /// <summary>
   /// Handler type for OnSetCookie; e carries the cookie's name, value, expiry, domain, path and
   /// secure flag.
   /// </summary>
   public delegate void OnSetCookieHandler(object sender, SOAPSetCookieEventArgs e);
	 [EditorBrowsable(EditorBrowsableState.Never)]
   public void FireSetCookie(string name, string value, string expires, string domain, string path, bool secure) {
			if (OnSetCookie != null) {
				SOAPSetCookieEventArgs e = new SOAPSetCookieEventArgs();
				e.Charset = obj._gEb();
				e._Name = name;
				e._Value = value;
				e._Expires = expires;
				e._Domain = domain;
				e._Path = path;
				e._Secure = secure;
				try {
					if (this.invoker != null && this.invoker != SynchronizationContext.Current)
						InvokeEvent(OnSetCookie, e);
					else OnSetCookie(this, e);
				}catch (Exception ue1) {
				  NativeException exobj1 = new NativeException(ue1, -1, "An unhandled error occurred in the SetCookie event handler: " + ue1.Message);
					ReportEventError(exobj1);
					obj._N0G(exobj1);
				}
			}
		}
     #endregion
		
     #region SSLServerAuthentication Event
		/// <summary>
		///  Fired after the server presents its certificate to the client.
		/// </summary>
   [DescriptionAttribute("Fired after the server presents its certificate to the client.")]
   public event OnSSLServerAuthenticationHandler OnSSLServerAuthentication;
   /// <summary>
   /// Handler type for OnSSLServerAuthentication; e carries the encoded certificate, subject,
   /// issuer, status and an Accept flag.
   /// </summary>
   public delegate void OnSSLServerAuthenticationHandler(object sender, SOAPSSLServerAuthenticationEventArgs e);
	 [EditorBrowsable(EditorBrowsableState.Never)]
   public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
			if (OnSSLServerAuthentication != null) {
				SOAPSSLServerAuthenticationEventArgs e = new SOAPSSLServerAuthenticationEventArgs();
				e.Charset = obj._gEb();
				// The byte array is passed by reference, so the handler sees the same array the
				// engine passed in.
				e._CertEncodedB = certEncoded;
				e._CertSubject = certSubject;
				e._CertIssuer = certIssuer;
				e._Status = status;
				e._Accept = accept[0];
				try {
					if (this.invoker != null && this.invoker != SynchronizationContext.Current)
						InvokeEvent(OnSSLServerAuthentication, e);
					else OnSSLServerAuthentication(this, e);
				}catch (Exception ue1) {
				  NativeException exobj1 = new NativeException(ue1, -1, "An unhandled error occurred in the SSLServerAuthentication event handler: " + ue1.Message);
					ReportEventError(exobj1);
					obj._N0G(exobj1);
				}
				// Copied back after the catch, so a handler that sets Accept and then throws still
				// has its decision returned to the engine.
				accept[0] = e._Accept;
			}
		}
     #endregion
		
     #region SSLStatus Event

   [DescriptionAttribute("Fired when secure connection progress messages are available.")]
   public event OnSSLStatusHandler OnSSLStatus;
   /// <summary>
   /// Handler type for OnSSLStatus; e carries one progress message.
   /// </summary>
   public delegate void OnSSLStatusHandler(object sender, SOAPSSLStatusEventArgs e);
	 [EditorBrowsable(EditorBrowsableState.Never)]
   public void FireSSLStatus(string message) {
			if (OnSSLStatus != null) {
				SOAPSSLStatusEventArgs e = new SOAPSSLStatusEventArgs();
				e.Charset = obj._gEb();
				e._Message = message;
				try {
					if (this.invoker != null && this.invoker != SynchronizationContext.Current)
						InvokeEvent(OnSSLStatus, e);
					else OnSSLStatus(this, e);
				}catch (Exception ue1) {
				  NativeException exobj1 = new NativeException(ue1, -1, "An unhandled error occurred in the SSLStatus event handler: " + ue1.Message);
					ReportEventError(exobj1);
					obj._N0G(exobj1);
				}
			}
		}
     #endregion
		
     #region StartTransfer Event
		/// <summary>
		///  This event is fired when a document starts transferring (after the headers).
		/// </summary>
   [DescriptionAttribute("This event is fired when a document starts transferring (after the headers).")]
   public event OnStartTransferHandler OnStartTransfer;
   /// <summary>
   /// Handler type for OnStartTransfer; e carries the transfer direction.
   /// </summary>
   public delegate void OnStartTransferHandler(object sender, SOAPStartTransferEventArgs e);
	 [EditorBrowsable(EditorBrowsableState.Never)]
   public void FireStartTransfer(int direction) {
			if (OnStartTransfer != null) {
				SOAPStartTransferEventArgs e = new SOAPStartTransferEventArgs();
				e.Charset = obj._gEb();
				e._Direction = direction;
				try {
					if (this.invoker != null && this.invoker != SynchronizationContext.Current)
						InvokeEvent(OnStartTransfer, e);
					else OnStartTransfer(this, e);
				}catch (Exception ue1) {
				  NativeException exobj1 = new NativeException(ue1, -1, "An unhandled error occurred in the StartTransfer event handler: " + ue1.Message);
					ReportEventError(exobj1);
					obj._N0G(exobj1);
				}
			}
		}
     #endregion
		
     #region Status Event
		/// <summary>
		///  Fired when the HTTP status line is received from the server.
		/// </summary>
   [DescriptionAttribute("Fired when the HTTP status line is received from the server.")]
   public event OnStatusHandler OnStatus;
   /// <summary>
   /// Handler type for OnStatus; e carries the HTTP version, status code and description from the
   /// status line.
   /// </summary>
   public delegate void OnStatusHandler(object sender, SOAPStatusEventArgs e);
	 [EditorBrowsable(EditorBrowsableState.Never)]
   public void FireStatus(string HTTPVersion, int statusCode, string description) {
			if (OnStatus != null) {
				SOAPStatusEventArgs e = new SOAPStatusEventArgs();
				e.Charset = obj._gEb();
				e._HTTPVersion = HTTPVersion;
				e._StatusCode = statusCode;
				e._Description = description;
				try {
					if (this.invoker != null && this.invoker != SynchronizationContext.Current)
						InvokeEvent(OnStatus, e);
					else OnStatus(this, e);
				}catch (Exception ue1) {
				  NativeException exobj1 = new NativeException(ue1, -1, "An unhandled error occurred in the Status event handler: " + ue1.Message);
					ReportEventError(exobj1);
					obj._N0G(exobj1);
				}
			}
		}
     #endregion
		
     #region Transfer Event
		/// <summary>
		///  This event is fired while the response transfers.
		/// </summary>
   [DescriptionAttribute("This event is fired while the response transfers.")]
   public event OnTransferHandler OnTransfer;
   /// <summary>
   /// Handler type for OnTransfer; e carries the direction, bytes moved so far and percent done.
   /// </summary>
   public delegate void OnTransferHandler(object sender, SOAPTransferEventArgs e);
	 [EditorBrowsable(EditorBrowsableState.Never)]
   public void FireTransfer(int direction, long bytesTransferred, int percentDone) {
			if (OnTransfer != null) {
				SOAPTransferEventArgs e = new SOAPTransferEventArgs();
				e.Charset = obj._gEb();
				e._Direction = direction;
				e._BytesTransferred = bytesTransferred;
				e._PercentDone = percentDone;
				try {
					if (this.invoker != null && this.invoker != SynchronizationContext.Current)
						InvokeEvent(OnTransfer, e);
					else OnTransfer(this, e);
				}catch (Exception ue1) {
				  NativeException exobj1 = new NativeException(ue1, -1, "An unhandled error occurred in the Transfer event handler: " + ue1.Message);
					ReportEventError(exobj1);
					obj._N0G(exobj1);
				}
			}
		}
     #endregion
		
/// <summary>
/// Raises OnError directly on the calling thread, without InvokeEvent and without setting Charset.
/// An exception thrown by an OnError handler here is not caught and leaves the calling Fire method.
/// </summary>
private void ReportEventError(NativeException ce) {
  if (OnError != null) {
    SOAPErrorEventArgs e = new SOAPErrorEventArgs();
    // The code and description are read back from the NativeException, so a failed handler is
    // reported with code -1 and the "An unhandled error occurred in the ... event handler"
    // message.
    e._ErrorCode = ce._DpE();
    e._Description = ce._UFE();
    OnError(this, e);
  }
}

    /// <summary>
    ///  If set to a valid Control, all event calls are synchronized through it.
    /// </summary>
		[DescriptionAttribute("If set to a valid Control, all event calls are synchronized through it.")]
		[DefaultValueAttribute(null)]
		[BrowsableAttribute(true)]
		public SynchronizationContext InvokeThrough {
			// Both accessors throw, so the invoker field cannot be assigned through this property.
			get {
			  throw new IPWorksException("InvokeThrough is not supported in net6.0", null, "SOAP");
			}
			set {
        throw new IPWorksException("InvokeThrough is not supported in net6.0", null, "SOAP");
			}
		}
		
		/// <summary>
		/// Posts the handler to the invoker while holding syncObj, then calls
		/// ThreadWaiter._4me(syncObj, 10) in a loop until the posted callback sets finished.
		/// </summary>
		private void InvokeEvent(Delegate onEventDelegate, object onEventArgs) {
		  bool finished;
		  System.Exception handlerError = null;
			// finished and handlerError are locals captured by the lambda, so the posted callback
			// on the other thread writes the same variables this loop reads.
			lock(syncObj) {
			  finished = false;
  			// The handler runs on the invoker's thread. An exception it throws is kept and
  			// rethrown after the wait, so the Fire method's catch sees it.
  			this.invoker.Post((obj) => { 
  			  // DynamicInvoke wraps a handler exception in a TargetInvocationException, so the
  			  // catch keeps the inner exception when present and rethrows the handler's own
  			  // exception type.
  			  try {onEventDelegate.DynamicInvoke(new object[] { this, onEventArgs });} 
  			  catch (System.Exception ex) { handlerError = ex.InnerException ?? ex; }
  			  finally {finished = true;} }, null);
  		  while (!finished){ThreadWaiter._4me(syncObj, 10);}
  		  if (handlerError != null) throw handlerError;
		  }
		}
		    /// <summary>
				/// Gets or sets an object that can be used to synchronize access to this component.
				/// </summary>
				[DescriptionAttribute("Gets or sets an object that can be used to synchronize access to this component.")]
				[Browsable(false)]
				[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		    public object SyncRoot {get { return obj._1IC(); } set { obj._aZI(value); } }

    /// <summary>
    ///  This property includes a list of acceptable MIME types for the request.
    /// </summary>
		[DescriptionAttribute("This property includes a list of acceptable MIME types for the request.")]
		[DefaultValueAttribute("")]
		[BrowsableAttribute(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[CategoryAttribute("SOAP")]
		public string Accept {
			// Each property below follows one pattern: the accessor calls a single engine getter
			// or setter, and a NativeException from the engine is rethrown as an IPWorksException
			// tagged "SOAP" that keeps the original.
			get {
			  try{
				  return obj._EXF();
			  } catch (NativeException ipwe){
			    throw new IPWorksException(ipwe, "SOAP");
			  }
			}
			set {
			  try {
				  // The value goes straight to the engine, which the constructor seeded with an
				  // empty string.
				  obj._HgG(value);
			  }catch(NativeException ipwe){
			    throw new IPWorksException(ipwe, "SOAP");
			  }
			}
		}

    /// <summary>
    ///  This property includes the value of the SOAP-action header.
    /// </summary>
		[DescriptionAttribute("This property includes the value of the SOAP-action header.")]
		[DefaultValueAttribute("")]
		[BrowsableAttribute(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[CategoryAttribute("SOAP")]
		public string ActionURI {
			get {
			  try{
				  return obj._QoE();
			  } catch (NativeException ipwe){
			    throw new IPWorksException(ipwe, "SOAP");
			  }
			}
			set {
			  try {
				  // Sets the SOAP action header value; the constructor starts it as an empty
				  // string.
				  obj._3H(value);
			  }catch(NativeException ipwe){
			    throw new IPWorksException(ipwe, "SOAP");
			  }
			}
		}

    /// <summary>
    ///  This property includes the Authorization string to be sent to the server.
    /// </summary>
		[DescriptionAttribute("This property includes the Authorization string to be sent to the server.")]
		[DefaultValueAttribute("")]
		[BrowsableAttribute(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[CategoryAttribute("SOAP")]
		public string Authorization {
			get {
			  try{
				  return obj._Oge();
			  } catch (NativeException ipwe){
			    throw new IPWorksException(ipwe, "SOAP");
			  }
			}
			set {
			  try {
				  // Stores the raw Authorization string in the engine; the constructor starts it
				  // empty.
				  obj._w6e(value);
			  }catch(NativeException ipwe){
			    throw new IPWorksException(ipwe, "SOAP");
			  }
			}
		}

    /// <summary>
    ///  This property specifies the authentication scheme to use when server authentication is required.
    /// </summary>
		[DescriptionAttribute("This property specifies the authentication scheme to use when server authentication is required.")]
		[DefaultValueAttribute(SOAPAuthSchemes.authBasic)]
		[BrowsableAttribute(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[CategoryAttribute("SOAP")]
		public SOAPAuthSchemes AuthScheme {
			get {
			  try{
				  // The engine's integer is cast straight to the enum, and C# does not check the
				  // cast, so an integer outside the defined members comes back as an unnamed enum
				  // value.
				  return (SOAPAuthSchemes)obj._ard();
			  } catch (NativeException ipwe){
			    throw new IPWorksException(ipwe, "SOAP");
			  }
			}
			set {
			  try {
				  // The setter casts the enum back to its integer for the engine; the constructor
				  // seeds 0.
				  obj._eKA((int)value);
			  }catch(NativeException ipwe){
			    throw new IPWorksException(ipwe, "SOAP");
			  }
			}
		}

    /// <summary>
    ///  Whether the component is connected.
    /// </summary>
		[DescriptionAttribute("Whether the component is connected.")]
		[DefaultValueAttribute(false)]
		[ReadOnlyAttribute(true)]
		[BrowsableAttribute(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[CategoryAttribute("SOAP")]
		public bool Connected {
			get {
			  try{
				  // Read-only; the state is tracked only by the engine, so no setter is offered.
				  return obj._0ab();
			  } catch (NativeException ipwe){
			    throw new IPWorksException(ipwe, "SOAP");
			  }
			}
		}

    /// <summary>
    ///  This property includes the content type for SOAP request data.
    /// </summary>
		[DescriptionAttribute("This property includes the content type for SOAP request data.")]
		[DefaultValueAttribute("text/xml")]
		[BrowsableAttribute(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[CategoryAttribute("SOAP")]
		public string ContentType {
			get {
			  try{
				  // Reads the request content type from the engine; the constructor does not seed
				  // this one.
				  return obj._q0();
			  } catch (NativeException ipwe){
			    throw new IPWorksException(ipwe, "SOAP");
			  }
			}
			set {
			  try {
				  obj._TOB(value);
			  }catch(NativeException ipwe){
			    throw new IPWorksException(ipwe, "SOAP");
			  }
			}
		}

    /// <summary>
    ///  A collection of cookies.
    /// </summary>
		[DescriptionAttribute("A collection of cookies.")]
			[BrowsableAttribute(false)]
		[DesignerSerializationVisibility( DesignerSerializationVisibility.Content )]
		[CategoryAttribute("SOAP")]
		public HTTPCookieList Cookies {
			get {
				try {
					// Each read builds a new HTTPCookieList wrapper around the engine's list, so
					// two reads return different wrapper objects over the same engine data.
					return new HTTPCookieList(obj._wZC(), false);
				}catch(NativeException ipwe){
					throw new IPWorksException(ipwe, "SOAP");
				}
			}
		}

    /// <summary>
    ///  This property includes the actor of any faults returned by the SOAP server.
    /// </summary>
		[DescriptionAttribute("This property includes the actor of any faults returned by the SOAP server.")]
		[DefaultValueAttribute("")]
		[ReadOnlyAttribute(true)]
		[BrowsableAttribute(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[CategoryAttribute("SOAP")]
		public string FaultActor {
			get {
			  try{
				  // The three Fault properties are read-only views of values the engine keeps from
				  // the last server reply.
				  return obj._qiG();
			  } catch (NativeException ipwe){
			    throw new IPWorksException(ipwe, "SOAP");
			  }
			}
		}

    /// <summary>
    ///  This property includes the code of any faults returned by the SOAP server.
    /// </summary>
		[DescriptionAttribute("This property includes the code of any faults returned by the SOAP server.")]
		[DefaultValueAttribute("")]
		[ReadOnlyAttribute(true)]
		[BrowsableAttribute(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[CategoryAttribute("SOAP")]
		public string FaultCode {
			get {
			  try{
				  return obj._obJ();
			  } catch (NativeException ipwe){
			    throw new IPWorksException(ipwe, "SOAP");
			  }
			}
		}

    /// <summary>
    ///  This property includes the textual description of any faults returned by the SOAP server.
    /// </summary>
		[DescriptionAttribute("This property includes the textual description of any faults returned by the SOAP server.")]
		[DefaultValueAttribute("")]
		[ReadOnlyAttribute(true)]
		[BrowsableAttribute(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[CategoryAttribute("SOAP")]
		public string FaultString {
			get {
			  try{
				  return obj._WZB();
			  } catch (NativeException ipwe){
			    throw new IPWorksException(ipwe, "SOAP");
			  }
			}
		}

    /// <summary>
    ///  A set of properties related to firewall access.
    /// </summary>
		[DescriptionAttribute("A set of properties related to firewall access.")]
			[BrowsableAttribute(true)]
		[DesignerSerializationVisibility( DesignerSerializationVisibility.Content )]
		[CategoryAttribute("SOAP")]
		public Firewall Firewall {
			get {
				try {
					// Returns null when the engine has no settings object; otherwise each read
					// wraps it in a new Firewall.
					FirewallSettings wrappedObject = obj._zpB();
					return wrappedObject != null ? new Firewall(wrappedObject) : null;
				}catch(NativeException ipwe){
					throw new IPWorksException(ipwe, "SOAP");
				}
			}
			set {
				try {
					// Setting null passes null to the engine; any other value is unwrapped so the
					// engine stores its own FirewallSettings.
					obj._4Zb(value != null ? value.Unwrap() : null);
				}catch(NativeException ipwe){
					throw new IPWorksException(ipwe, "SOAP");
				}
			}
		}
    [EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeFirewall() {
			return this.Firewall != null	;
		}

    /// <summary>
    ///  Determines what happens when the server issues a redirect.
    /// </summary>
		[DescriptionAttribute("Determines what happens when the server issues a redirect.")]
		[DefaultValueAttribute(SOAPFollowRedirects.frNever)]
		[BrowsableAttribute(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[CategoryAttribute("SOAP")]
		public SOAPFollowRedirects FollowRedirects {
			get {
			  try{
				  // Cast from the engine's integer without range checking, like AuthScheme; the
				  // constructor seeds 0.
				  return (SOAPFollowRedirects)obj._Me();
			  } catch (NativeException ipwe){
			    throw new IPWorksException(ipwe, "SOAP");
			  }
			}
			set {
			  try {
				  obj._RyE((int)value);
			  }catch(NativeException ipwe){
			    throw new IPWorksException(ipwe, "SOAP");
			  }
			}
		}

    /// <summary>
    ///  The current status of the component.
    /// </summary>
		[DescriptionAttribute("The current status of the component.")]
		[DefaultValueAttribute(true)]
		[ReadOnlyAttribute(true)]
		[BrowsableAttribute(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[CategoryAttribute("SOAP")]
		public bool Idle {
			get {
			  try{
				  // Read-only; reports the engine's own idle state.
				  return obj._5jD();
			  } catch (NativeException ipwe){
			    throw new IPWorksException(ipwe, "SOAP");
			  }
			}
		}

    /// <summary>
    ///  This property includes a date determining the maximum age of the desired document.
    /// </summary>
		[DescriptionAttribute("This property includes a date determining the maximum age of the desired document.")]
		[DefaultValueAttribute("")]
		[BrowsableAttribute(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[CategoryAttribute("SOAP")]
		public string IfModifiedSince {
			get {
			  try{
				  return obj._KjD();
			  } catch (NativeException ipwe){
			    throw new IPWorksException(ipwe, "SOAP");
			  }
			}
			set {
			  try {
				  // Sets the IfModifiedSince date; the value is forwarded without parsing or
				  // validation.
				  obj._yKf(value);
			  }catch(NativeException ipwe){
			    throw new IPWorksException(ipwe, "SOAP");
			  }
			}
		}

    /// <summary>
    ///  This property includes the path to a local file for downloading. If the file exists, it is overwritten.
    /// </summary>
		[DescriptionAttribute("This property includes the path to a local file for downloading. If the file exists, it is overwritten.")]
		[DefaultValueAttribute("")]
		[BrowsableAttribute(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[CategoryAttribute("SOAP")]
		public string LocalFile {
			get {
			  try{
				  return obj._kRH();
			  } catch (NativeException ipwe){
			    throw new IPWorksException(ipwe, "SOAP");
			  }
			}
			set {
			  try {
				  // Set to the empty string by the constructor; the path is passed to the engine
				  // unchanged.
				  obj._TaF(value);
			  }catch(NativeException ipwe){
			    throw new IPWorksException(ipwe, "SOAP");
			  }
			}
		}

    /// <summary>
    ///  The name of the local host or user-assigned IP interface through which connections are initiated or accepted.
    /// </summary>
		[DescriptionAttribute("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")]
		[DefaultValueAttribute("")]
		[BrowsableAttribute(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[CategoryAttribute("SOAP")]
		public string LocalHost {
			get {
			  try{
				  return obj._ccj();
			  } catch (NativeException ipwe){
			    throw new IPWorksException(ipwe, "SOAP");
			  }
			}
			set {
			  try {
				  // Forwarded to the engine without validation.
				  obj._YBg(value);
			  }catch(NativeException ipwe){
			    throw new IPWorksException(ipwe, "SOAP");
			  }
			}
		}

    /// <summary>
    ///  This property includes the remote Method .
    /// </summary>
		[DescriptionAttribute("This property includes the remote Method .")]
		[DefaultValueAttribute("")]
		[BrowsableAttribute(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[CategoryAttribute("SOAP")]
		public string Method {
			get {
			  try{
				  return obj._VXd();
			  } catch (NativeException ipwe){
			    throw new IPWorksException(ipwe, "SOAP");
			  }
			}
			set {
			  try {
				  // Method and MethodURI name the remote call; the constructor seeds both as empty
				  // strings.
				  obj._Cvh(value);
			  }catch(NativeException ipwe){
			    throw new IPWorksException(ipwe, "SOAP");
			  }
			}
		}

    /// <summary>
    ///  This property includes the URI corresponding to the SOAP Method .
    /// </summary>
		[DescriptionAttribute("This property includes the URI corresponding to the SOAP Method .")]
		[DefaultValueAttribute("")]
		[BrowsableAttribute(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[CategoryAttribute("SOAP")]
		public string MethodURI {
			get {
			  try{
				  return obj._HLc();
			  } catch (NativeException ipwe){
			    throw new IPWorksException(ipwe, "SOAP");
			  }
			}
			set {
			  try {
				  obj._yMI(value);
			  }catch(NativeException ipwe){
			    throw new IPWorksException(ipwe, "SOAP");
			  }
			}
		}

    /// <summary>
    ///  This property includes a collection of namespaces in the current stack.
    /// </summary>
		[DescriptionAttribute("This property includes a collection of namespaces in the current stack.")]
			[BrowsableAttribute(false)]
		[DesignerSerializationVisibility( DesignerSerializationVisibility.Content )]
		[CategoryAttribute("SOAP")]
		public XMLNamespaceList Namespaces {
			get {
				try {
					// Built fresh on each read around the engine's namespace list, with the same
					// false flag as Cookies.
					return new XMLNamespaceList(obj._xNF(), false);
				}catch(NativeException ipwe){
					throw new IPWorksException(ipwe, "SOAP");
				}
			}
		}

    /// <summary>
    ///  Other headers as determined by the user (optional).
    /// </summary>
		[DescriptionAttribute("Other headers as determined by the user (optional).")]
		[DefaultValueAttribute("")]
		[BrowsableAttribute(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[CategoryAttribute("SOAP")]
		public string OtherHeaders {
			get {
			  try{
				  return obj._PEF();
			  } catch (NativeException ipwe){
			    throw new IPWorksException(ipwe, "SOAP");
			  }
			}
			set {
			  try {
				  // The header text is forwarded without validation.
				  obj._tGj(value);
			  }catch(NativeException ipwe){
			    throw new IPWorksException(ipwe, "SOAP");
			  }
			}
		}

    /// <summary>
    ///  This property includes a collection of parameters for the SOAP Method .
    /// </summary>
		[DescriptionAttribute("This property includes a collection of parameters for the SOAP Method .")]
			[BrowsableAttribute(false)]
		[DesignerSerializationVisibility( DesignerSerializationVisibility.Content )]
		[CategoryAttribute("SOAP")]
		public SOAPParamList Params {
			get {
				try {
					// Each read wraps the engine's parameter list in a new SOAPParamList.
					return new SOAPParamList(obj._PEE(), false);
				}catch(NativeException ipwe){
					throw new IPWorksException(ipwe, "SOAP");
				}
			}
		}

    /// <summary>
    ///  This property includes a collection of headers returned from the last request.
    /// </summary>
		[DescriptionAttribute("This property includes a collection of headers returned from the last request.")]
			[BrowsableAttribute(false)]
		[DesignerSerializationVisibility( DesignerSerializationVisibility.Visible )]
		[CategoryAttribute("SOAP")]
		public HeaderList ParsedHeaders {
			get {
				try {
					// Unlike Cookies, Namespaces and Params, this wrapper is built with true, like
					// XAttributes and XChildren.
					return new HeaderList(obj._b5A(), true);
				}catch(NativeException ipwe){
					throw new IPWorksException(ipwe, "SOAP");
				}
			}
		}

    /// <summary>
    ///  This property includes a password if authentication is to be used.
    /// </summary>
		[DescriptionAttribute("This property includes a password if authentication is to be used.")]
		[DefaultValueAttribute("")]
		[BrowsableAttribute(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[CategoryAttribute("SOAP")]
		public string Password {
			get {
			  try{
				  return obj._tHg();
			  } catch (NativeException ipwe){
			    throw new IPWorksException(ipwe, "SOAP");
			  }
			}
			set {
			  try {
				  // The constructor seeds the password as an empty string, matching its
				  // DefaultValue.
				  obj._tmA(value);
			  }catch(NativeException ipwe){
			    throw new IPWorksException(ipwe, "SOAP");
			  }
			}
		}

    /// <summary>
    ///  This property includes a browser- or server-specific header line (optional).
    /// </summary>
		[DescriptionAttribute("This property includes a browser- or server-specific header line (optional).")]
		[DefaultValueAttribute("")]
		[BrowsableAttribute(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[CategoryAttribute("SOAP")]
		public string Pragma {
			get {
			  try{
				  return obj._yeD();
			  } catch (NativeException ipwe){
			    throw new IPWorksException(ipwe, "SOAP");
			  }
			}
			set {
			  try {
				  // The header value is passed to the engine unchanged.
				  obj._UOc(value);
			  }catch(NativeException ipwe){
			    throw new IPWorksException(ipwe, "SOAP");
			  }
			}
		}

    /// <summary>
    ///  A set of properties related to proxy access.
    /// </summary>
		[DescriptionAttribute("A set of properties related to proxy access.")]
			[BrowsableAttribute(true)]
		[DesignerSerializationVisibility( DesignerSerializationVisibility.Content )]
		[CategoryAttribute("SOAP")]
		public Proxy Proxy {
			get {
				try {
					// Null-aware wrapping, the same as Firewall: null stays null and anything else
					// gets a new Proxy wrapper on each read.
					ProxyConfiguration wrappedObject = obj._8Qf();
					return wrappedObject != null ? new Proxy(wrappedObject) : null;
				}catch(NativeException ipwe){
					throw new IPWorksException(ipwe, "SOAP");
				}
			}
			set {
				try {
					// Setting null clears the engine's configuration; otherwise the unwrapped
					// ProxyConfiguration is stored.
					obj._mUf(value != null ? value.Unwrap() : null);
				}catch(NativeException ipwe){
					throw new IPWorksException(ipwe, "SOAP");
				}
			}
		}
    [EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeProxy() {
			// Serialized only when the engine holds a proxy configuration.
			return this.Proxy != null	;
		}

    /// <summary>
    ///  This property includes the referer URL/document (optional).
    /// </summary>
		[DescriptionAttribute("This property includes the referer URL/document (optional).")]
		[DefaultValueAttribute("")]
		[BrowsableAttribute(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[CategoryAttribute("SOAP")]
		public string Referer {
			get {
			  try{
				  return obj._RSf();
			  } catch (NativeException ipwe){
			    throw new IPWorksException(ipwe, "SOAP");
			  }
			}
			set {
			  try {
				  // The referer string goes to the engine as given.
				  obj._wcg(value);
			  }catch(NativeException ipwe){
			    throw new IPWorksException(ipwe, "SOAP");
			  }
			}
		}

    /// <summary>
    ///  This property includes the value returned by the SOAP Method .
    /// </summary>
		[DescriptionAttribute("This property includes the value returned by the SOAP Method .")]
		[DefaultValueAttribute("")]
		[ReadOnlyAttribute(true)]
		[BrowsableAttribute(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[CategoryAttribute("SOAP")]
		public string ReturnValue {
			get {
			  try{
				  // Read-only; set by the engine from the last response.
				  return obj._oKC();
			  } catch (NativeException ipwe){
			    throw new IPWorksException(ipwe, "SOAP");
			  }
			}
		}

    /// <summary>
    ///  This property includes the type of SOAP encoding used for SOAP requests.
    /// </summary>
		[DescriptionAttribute("This property includes the type of SOAP encoding used for SOAP requests.")]
		[DefaultValueAttribute("http://schemas.xmlsoap.org/soap/encoding/")]
		[BrowsableAttribute(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[CategoryAttribute("SOAP")]
		public string SOAPEncoding {
			get {
			  try{
				  return obj._oWb();
			  } catch (NativeException ipwe){
			    throw new IPWorksException(ipwe, "SOAP");
			  }
			}
			set {
			  try {
				  // The constructor seeds this with the SOAP encoding namespace URI that also
				  // appears as its DefaultValue.
				  obj._qAI(value);
			  }catch(NativeException ipwe){
			    throw new IPWorksException(ipwe, "SOAP");
			  }
			}
		}

    /// <summary>
    ///  This property includes the contents of the optional SOAP header sent to the server.
    /// </summary>
		[DescriptionAttribute("This property includes the contents of the optional SOAP header sent to the server.")]
		[DefaultValueAttribute("")]
		[BrowsableAttribute(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[CategoryAttribute("SOAP")]
		public string SOAPHeader {
			get {
			  try{
				  return obj._hIj();
			  } catch (NativeException ipwe){
			    throw new IPWorksException(ipwe, "SOAP");
			  }
			}
			set {
			  try {
				  // The SOAP header contents go to the engine unchanged.
				  obj._v7e(value);
			  }catch(NativeException ipwe){
			    throw new IPWorksException(ipwe, "SOAP");
			  }
			}
		}

    /// <summary>
    ///  This property includes the full contents of the SOAP packet.
    /// </summary>
		[DescriptionAttribute("This property includes the full contents of the SOAP packet.")]
		[DefaultValueAttribute("")]
		[BrowsableAttribute(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[CategoryAttribute("SOAP")]
		public string SOAPPacket {
			get {
			  try{
				  return obj._L8G();
			  } catch (NativeException ipwe){
			    throw new IPWorksException(ipwe, "SOAP");
			  }
			}
			set {
			  try {
				  // The full packet text can be read or replaced directly through the engine.
				  obj._Gwi(value);
			  }catch(NativeException ipwe){
			    throw new IPWorksException(ipwe, "SOAP");
			  }
			}
		}

    /// <summary>
    ///  Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.
    /// </summary>
		[DescriptionAttribute("Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.")]
			[BrowsableAttribute(true)]
		[DesignerSerializationVisibility( DesignerSerializationVisibility.Content )]
		[Editor("nsoftware.IPWorks.CertificateUITypeEditor, nsoftware.IPWorks.Design, " +
      "Version=26.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf",
      "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		[CategoryAttribute("SOAP")]
		public Certificate SSLAcceptServerCert {
			get {
				try {
					// Each read wraps the engine's certificate in a new Certificate, or returns
					// null when none is set.
					Certificate2 wrappedObject = obj._E9();
					return wrappedObject != null ? new Certificate(wrappedObject) : null;
				}catch(NativeException ipwe){
					throw new IPWorksException(ipwe, "SOAP");
				}
			}
			set {
				try {
					// Null clears the pinned certificate; anything else goes to the engine as its
					// unwrapped certificate.
					obj._J1e(value != null ? value.Unwrap() : null);
				}catch(NativeException ipwe){
					throw new IPWorksException(ipwe, "SOAP");
				}
			}
		}
    [EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLAcceptServerCert() {
			// Serialized only when a certificate is set.
			return (SSLAcceptServerCert != null);
		}

    /// <summary>
    ///  The certificate to be used during Secure Sockets Layer (SSL) negotiation.
    /// </summary>
		[DescriptionAttribute("The certificate to be used during Secure Sockets Layer (SSL) negotiation.")]
			[BrowsableAttribute(true)]
		[DesignerSerializationVisibility( DesignerSerializationVisibility.Content )]
		[Editor("nsoftware.IPWorks.CertificateUITypeEditor, nsoftware.IPWorks.Design, " +
      "Version=26.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf",
      "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		[CategoryAttribute("SOAP")]
		public Certificate SSLCert {
			get {
				try {
					// Same null-aware wrapping as SSLAcceptServerCert, over the engine's own
					// certificate slot.
					Certificate2 wrappedObject = obj._GU();
					return wrappedObject != null ? new Certificate(wrappedObject) : null;
				}catch(NativeException ipwe){
					throw new IPWorksException(ipwe, "SOAP");
				}
			}
			set {
				try {
					// Null clears the certificate; anything else is unwrapped for the engine.
					obj._9lg(value != null ? value.Unwrap() : null);
				}catch(NativeException ipwe){
					throw new IPWorksException(ipwe, "SOAP");
				}
			}
		}
    [EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLCert() {
			// As with SSLAcceptServerCert, only a non-null certificate is serialized.
			return (SSLCert != null);
		}

    /// <summary>
    ///  The Secure Sockets Layer/Transport Layer Security (SSL/TLS) implementation to use.
    /// </summary>
		[DescriptionAttribute("The Secure Sockets Layer/Transport Layer Security (SSL/TLS) implementation to use.")]
		[DefaultValueAttribute(SOAPSSLProviders.sslpAutomatic)]
		[BrowsableAttribute(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[CategoryAttribute("SOAP")]
		public SOAPSSLProviders SSLProvider {
			get {
			  try{
				  // Cast from the engine's integer without range checking; the constructor seeds
				  // 0.
				  return (SOAPSSLProviders)obj._gZb();
			  } catch (NativeException ipwe){
			    throw new IPWorksException(ipwe, "SOAP");
			  }
			}
			set {
			  try {
				  obj._51D((int)value);
			  }catch(NativeException ipwe){
			    throw new IPWorksException(ipwe, "SOAP");
			  }
			}
		}

    /// <summary>
    ///  The server certificate for the last established connection.
    /// </summary>
		[DescriptionAttribute("The server certificate for the last established connection.")]
		[ReadOnlyAttribute(true)]
		[BrowsableAttribute(true)]
		[DesignerSerializationVisibility( DesignerSerializationVisibility.Content )]
		[CategoryAttribute("SOAP")]
		public Certificate SSLServerCert {
			get {
				try {
					// Read-only and wrapped anew on each read; null until the engine holds a
					// server certificate.
					Certificate2 wrappedObject = obj._GpD();
					return wrappedObject != null ? new Certificate(wrappedObject) : null;
				}catch(NativeException ipwe){
					throw new IPWorksException(ipwe, "SOAP");
				}
			}
		}
    [EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLServerCert() {
			// Always false, so this read-only certificate never reaches designer serialization.
			return false;
		}

    /// <summary>
    ///  This property is the first line of the last server response.
    /// </summary>
		[DescriptionAttribute("This property is the first line of the last server response.")]
		[DefaultValueAttribute("")]
		[ReadOnlyAttribute(true)]
		[BrowsableAttribute(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[CategoryAttribute("SOAP")]
		public string StatusLine {
			get {
			  try{
				  // Read-only; the status line text as the engine stored it.
				  return obj._GAG();
			  } catch (NativeException ipwe){
			    throw new IPWorksException(ipwe, "SOAP");
			  }
			}
		}

    /// <summary>
    ///  The timeout for the component.
    /// </summary>
		[DescriptionAttribute("The timeout for the component.")]
		[DefaultValueAttribute(60)]
		[BrowsableAttribute(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[CategoryAttribute("SOAP")]
		public int Timeout {
			get {
			  try{
				  // The constructor seeds 60, matching the DefaultValue attribute.
				  return obj._ugA();
			  } catch (NativeException ipwe){
			    throw new IPWorksException(ipwe, "SOAP");
			  }
			}
			set {
			  try {
				  obj._A1D(value);
			  }catch(NativeException ipwe){
			    throw new IPWorksException(ipwe, "SOAP");
			  }
			}
		}

    /// <summary>
    ///  This property includes the contents of the last response from the server.
    /// </summary>
		[DescriptionAttribute("This property includes the contents of the last response from the server.")]
		[ReadOnlyAttribute(true)]
		[BrowsableAttribute(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[CategoryAttribute("SOAP")]
		public byte[] TransferredDataB {
			get {
			  try{
				  // Returns the array the engine hands back, with no decoding.
				  return obj._UlH();
			  } catch (NativeException ipwe){
			    throw new IPWorksException(ipwe, "SOAP");
			  }
			}
		}

    /// <summary>
    ///  This property includes the contents of the last response from the server.
    /// </summary>
		[DescriptionAttribute("This property includes the contents of the last response from the server.")]
		[DefaultValueAttribute("")]
		[BrowsableAttribute(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[CategoryAttribute("SOAP")]
		public string TransferredData {
			get {
			  try{
				  // Decodes the same bytes as TransferredDataB, using the engine's charset from
				  // _gEb, the value that is also stamped on every event-args object.
				  return EncodingHelper.ToText(obj._UlH(),obj._gEb());
			  } catch (NativeException ipwe){
			    throw new IPWorksException(ipwe, "SOAP");
			  }
			}
		}

    /// <summary>
    ///  This property specifies the maximum amount of data to be transferred.
    /// </summary>
		[DescriptionAttribute("This property specifies the maximum amount of data to be transferred.")]
		[DefaultValueAttribute(0L)]
		[BrowsableAttribute(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[CategoryAttribute("SOAP")]
		public long TransferredDataLimit {
			get {
			  try{
				  // The constructor seeds 0L, matching the DefaultValue attribute.
				  return obj._GpG();
			  } catch (NativeException ipwe){
			    throw new IPWorksException(ipwe, "SOAP");
			  }
			}
			set {
			  try {
				  obj._ASi(value);
			  }catch(NativeException ipwe){
			    throw new IPWorksException(ipwe, "SOAP");
			  }
			}
		}

    /// <summary>
    ///  The full set of headers as received from the server.
    /// </summary>
		[DescriptionAttribute("The full set of headers as received from the server.")]
		[DefaultValueAttribute("")]
		[ReadOnlyAttribute(true)]
		[BrowsableAttribute(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[CategoryAttribute("SOAP")]
		public string TransferredHeaders {
			get {
			  try{
				  // Read-only; the complete header block as the engine stored it.
				  return obj._vuD();
			  } catch (NativeException ipwe){
			    throw new IPWorksException(ipwe, "SOAP");
			  }
			}
		}

    /// <summary>
    ///  This property specifies the URL to retrieve.
    /// </summary>
		[DescriptionAttribute("This property specifies the URL to retrieve.")]
		[DefaultValueAttribute("")]
		[BrowsableAttribute(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[CategoryAttribute("SOAP")]
		public string URL {
			get {
			  try{
				  return obj._mGf();
			  } catch (NativeException ipwe){
			    throw new IPWorksException(ipwe, "SOAP");
			  }
			}
			set {
			  try {
				  // The URL string is passed on without parsing; the constructor seeds it empty.
				  obj._daG(value);
			  }catch(NativeException ipwe){
			    throw new IPWorksException(ipwe, "SOAP");
			  }
			}
		}

    /// <summary>
    ///  This property includes a user name if authentication is to be used.
    /// </summary>
		[DescriptionAttribute("This property includes a user name if authentication is to be used.")]
		[DefaultValueAttribute("")]
		[BrowsableAttribute(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[CategoryAttribute("SOAP")]
		public string User {
			get {
			  try{
				  return obj._lUi();
			  } catch (NativeException ipwe){
			    throw new IPWorksException(ipwe, "SOAP");
			  }
			}
			set {
			  try {
				  // Passed to the engine unchanged; the constructor starts it empty.
				  obj._vzj(value);
			  }catch(NativeException ipwe){
			    throw new IPWorksException(ipwe, "SOAP");
			  }
			}
		}

    /// <summary>
    ///  This property includes the format of data returned or set.
    /// </summary>
		[DescriptionAttribute("This property includes the format of data returned or set.")]
		[DefaultValueAttribute(SOAPValueFormats.vfXML)]
		[BrowsableAttribute(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[CategoryAttribute("SOAP")]
		public SOAPValueFormats ValueFormat {
			get {
			  try{
				  // Unchecked cast from the engine's integer; the constructor does not seed this
				  // value.
				  return (SOAPValueFormats)obj._qDf();
			  } catch (NativeException ipwe){
			    throw new IPWorksException(ipwe, "SOAP");
			  }
			}
			set {
			  try {
				  obj._3kF((int)value);
			  }catch(NativeException ipwe){
			    throw new IPWorksException(ipwe, "SOAP");
			  }
			}
		}

    /// <summary>
    ///  This property includes a collection of attributes of the current element.
    /// </summary>
		[DescriptionAttribute("This property includes a collection of attributes of the current element.")]
			[BrowsableAttribute(false)]
		[DesignerSerializationVisibility( DesignerSerializationVisibility.Visible )]
		[CategoryAttribute("SOAP")]
		public XMLAttributeList XAttributes {
			get {
				try {
					// Built anew on each read with the true flag, like ParsedHeaders.
					return new XMLAttributeList(obj._HcA(), true);
				}catch(NativeException ipwe){
					throw new IPWorksException(ipwe, "SOAP");
				}
			}
		}

    /// <summary>
    ///  This property includes the collection of child elements for the current element.
    /// </summary>
		[DescriptionAttribute("This property includes the collection of child elements for the current element.")]
			[BrowsableAttribute(false)]
		[DesignerSerializationVisibility( DesignerSerializationVisibility.Visible )]
		[CategoryAttribute("SOAP")]
		public XMLElementList XChildren {
			get {
				try {
					// Wraps the engine's child-element list, again with true.
					return new XMLElementList(obj._s9d(), true);
				}catch(NativeException ipwe){
					throw new IPWorksException(ipwe, "SOAP");
				}
			}
		}

    /// <summary>
    ///  This property includes the name of the element pointed to by XPath .
    /// </summary>
		[DescriptionAttribute("This property includes the name of the element pointed to by XPath .")]
		[DefaultValueAttribute("")]
		[ReadOnlyAttribute(true)]
		[BrowsableAttribute(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[CategoryAttribute("XPath")]
		public string XElement {
			get {
			  try{
				  // XElement, XNamespace, XParent, XPrefix and XText are read-only views of the
				  // element the engine's current XPath selects.
				  return obj._O4h();
			  } catch (NativeException ipwe){
			    throw new IPWorksException(ipwe, "SOAP");
			  }
			}
		}

    /// <summary>
    ///  This property includes the namespace of the element pointed to by XPath .
    /// </summary>
		[DescriptionAttribute("This property includes the namespace of the element pointed to by XPath .")]
		[DefaultValueAttribute("")]
		[ReadOnlyAttribute(true)]
		[BrowsableAttribute(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[CategoryAttribute("XPath")]
		public string XNamespace {
			get {
			  try{
				  return obj._SuF();
			  } catch (NativeException ipwe){
			    throw new IPWorksException(ipwe, "SOAP");
			  }
			}
		}

    /// <summary>
    ///  This property includes the parent of the element pointed to by XPath .
    /// </summary>
		[DescriptionAttribute("This property includes the parent of the element pointed to by XPath .")]
		[DefaultValueAttribute("")]
		[ReadOnlyAttribute(true)]
		[BrowsableAttribute(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[CategoryAttribute("XPath")]
		public string XParent {
			get {
			  try{
				  return obj._R0A();
			  } catch (NativeException ipwe){
			    throw new IPWorksException(ipwe, "SOAP");
			  }
			}
		}

    /// <summary>
    ///  This property includes a path into the SOAPPacket received by the server.
    /// </summary>
		[DescriptionAttribute("This property includes a path into the SOAPPacket received by the server.")]
		[DefaultValueAttribute("")]
		[BrowsableAttribute(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[CategoryAttribute("XPath")]
		public string XPath {
			get {
			  try{
				  return obj._neI();
			  } catch (NativeException ipwe){
			    throw new IPWorksException(ipwe, "SOAP");
			  }
			}
			set {
			  try {
				  // Changing XPath moves the position that the read-only X properties and Attr
				  // report from; the constructor seeds it empty.
				  obj._4B(value);
			  }catch(NativeException ipwe){
			    throw new IPWorksException(ipwe, "SOAP");
			  }
			}
		}

    /// <summary>
    ///  This property includes the prefix of the element pointed to by XPath .
    /// </summary>
		[DescriptionAttribute("This property includes the prefix of the element pointed to by XPath .")]
		[DefaultValueAttribute("")]
		[ReadOnlyAttribute(true)]
		[BrowsableAttribute(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[CategoryAttribute("XPath")]
		public string XPrefix {
			get {
			  try{
				  return obj._i9H();
			  } catch (NativeException ipwe){
			    throw new IPWorksException(ipwe, "SOAP");
			  }
			}
		}

    /// <summary>
    ///  This property includes the text of the element pointed to by XPath .
    /// </summary>
		[DescriptionAttribute("This property includes the text of the element pointed to by XPath .")]
		[DefaultValueAttribute("")]
		[ReadOnlyAttribute(true)]
		[BrowsableAttribute(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[CategoryAttribute("XPath")]
		public string XText {
			get {
			  try{
				  return obj._1Ib();
			  } catch (NativeException ipwe){
			    throw new IPWorksException(ipwe, "SOAP");
			  }
			}
		}

			
		/// <summary>
		/// Each public method below calls RTKCheck first, so a license failure surfaces before the
		/// engine does any work, then forwards to one engine call with the usual exception
		/// translation.
		/// </summary>
		public void AddCookie(string cookieName, string cookieValue) {
			RTKCheck();
			try {
				obj._ZnI(cookieName, cookieValue);
			}catch(NativeException ipwe){
				throw new IPWorksException(ipwe, "SOAP");
			}
		}

		/// <summary>
		/// Passes the prefix and namespace URI to the engine as a pair.
		/// </summary>
		public void AddNamespace(string prefix, string namespaceURI) {
			RTKCheck();
			try {
				obj._otj(prefix, namespaceURI);
			}catch(NativeException ipwe){
				throw new IPWorksException(ipwe, "SOAP");
			}
		}

		/// <summary>
		/// Adds one name and value pair through the engine.
		/// </summary>
		public void AddParam(string paramName, string paramValue) {
			RTKCheck();
			try {
				obj._Usd(paramName, paramValue);
			}catch(NativeException ipwe){
				throw new IPWorksException(ipwe, "SOAP");
			}
		}

		/// <summary>
		/// Returns the engine's answer for attrName at the current XPath position.
		/// </summary>
		public string Attr(string attrName) {
			RTKCheck();
			try {
				return obj._G0h(attrName);
			}catch(NativeException ipwe){
				throw new IPWorksException(ipwe, "SOAP");
			}
		}

		/// <summary>
		/// Asks the engine to assemble the packet from its current settings.
		/// </summary>
		public void BuildPacket() {
			RTKCheck();
			try {
				obj._nMB();
			}catch(NativeException ipwe){
				throw new IPWorksException(ipwe, "SOAP");
			}
		}

		/// <summary>
		/// Some keys are answered here without RTKCheck or the engine. These comparisons are exact
		/// and case-sensitive, so "buildinfo" misses the BuildInfo branch and goes to the engine.
		/// </summary>
		public string Config(string configurationString) {
      if (configurationString == "NodeID") {
        // NodeID, BuildInfo, MajorVersion and LicenseInfo return at once; only LicenseInfo
        // consults the stored runtime key.
        return NodeIdProvider._3Hj();
      }
      else if (configurationString == "BuildInfo") {
        return "26.0.9785";
      }
      else if (configurationString == "MajorVersion") {
        return "26";
      }
			else if (configurationString == "LicenseInfo") {
			  return LicenseHelper._zVD(55, typeof(SOAP), rtk, "");
			}
			else if (configurationString.StartsWith("SetEditionAndPlat=",StringComparison.InvariantCulture)) {
			  // Everything after the "SetEditionAndPlat=" prefix goes to LicenseHelper, and the
			  // caller gets an empty string instead of an engine result.
			  LicenseHelper._fIg(configurationString.Substring("SetEditionAndPlat=".Length));
			  return "";
			}
			else if (configurationString != null && configurationString.Trim().StartsWith("UseFIPSCompliantAPI",StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0) {
			  // Matches after trimming and ignoring case, and needs '=' somewhere after index 0,
			  // so " usefipscompliantapi=true" matches. The stored key goes to LicenseHelper, and
			  // the string then falls through to RTKCheck and the engine.
			  LicenseHelper._GoB(this.rtk);
			}
			// Every key not returned above, including the UseFIPSCompliantAPI one, is passed whole
			// to the engine, which returns the result string.
			RTKCheck();
			try {
				return obj._sjA(configurationString);
			}catch(NativeException ipwe){
				throw new IPWorksException(ipwe, "SOAP");
			}
		}

		public void DoEvents() {
			RTKCheck();
			try {
				// Forwards to the engine's DoEvents handling.
				obj._BGF();
			}catch(NativeException ipwe){
				throw new IPWorksException(ipwe, "SOAP");
			}
		}

		public void EvalPacket() {
			RTKCheck();
			try {
				// Asks the engine to evaluate the current packet.
				obj._kci();
			}catch(NativeException ipwe){
				throw new IPWorksException(ipwe, "SOAP");
			}
		}

		public bool HasXPath(string XPath) {
			RTKCheck();
			try {
				// Passes the path to the engine and returns its boolean answer.
				return obj._TDf(XPath);
			}catch(NativeException ipwe){
				throw new IPWorksException(ipwe, "SOAP");
			}
		}

		public void Interrupt() {
			RTKCheck();
			try {
				// Forwards the interrupt to the engine; the license check still runs first.
				obj._3sb();
			}catch(NativeException ipwe){
				throw new IPWorksException(ipwe, "SOAP");
			}
		}

		public void Reset() {
			RTKCheck();
			try {
				// Forwards the reset to the engine.
				obj._OSg();
			}catch(NativeException ipwe){
				throw new IPWorksException(ipwe, "SOAP");
			}
		}

		public void SendPacket() {
			RTKCheck();
			try {
				// Forwards to the engine's packet send.
				obj._hPc();
			}catch(NativeException ipwe){
				throw new IPWorksException(ipwe, "SOAP");
			}
		}

		public void SendRequest() {
			RTKCheck();
			try {
				// Forwards to the engine's request send.
				obj._jLi();
			}catch(NativeException ipwe){
				throw new IPWorksException(ipwe, "SOAP");
			}
		}

		public bool TryXPath(string xpath) {
			RTKCheck();
			try {
				// Like HasXPath, TryXPath returns the engine's boolean result.
				return obj._N9i(xpath);
			}catch(NativeException ipwe){
				throw new IPWorksException(ipwe, "SOAP");
			}
		}

		public string Value(string paramName) {
			RTKCheck();
			try {
				// Returns the engine's string for paramName.
				return obj._UKC(paramName);
			}catch(NativeException ipwe){
				throw new IPWorksException(ipwe, "SOAP");
			}
		}

  }
}
