/*
 * Wraps a WebSocketServer engine in a Component that works with the designer. The constructor
 * builds the engine around a shared lock object, sets starting defaults, then validates either a
 * LicenseManager license or a supplied runtime key. Properties and methods forward to the engine
 * and rethrow each EngineException2 as a GardeLiaWsserverException; the action methods and the
 * Listening setter call RTKCheck first. The engine calls back into the public Fire methods, which
 * build event-args objects and run subscribed handlers directly or through InvokeThrough, then
 * copy handler changes back through one-element arrays. Handler exceptions are caught and stored
 * on the engine; outside the Error event they are also passed to the Error handlers, so they never
 * propagate into the engine.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Threading;
using FtpClient;


namespace nsoftware.GardeLia
{
	/// <summary>
	/// 
	/// <p>The Wsserver component handles each WebSocket connection with an individual ConnectionId value.</p>
	/// </summary>
	[DefaultEvent("OnWebSocketOpenRequest")]
  [LicenseProvider(typeof(nsoftware.GardeLia.WsserverExtraValues))]
	public class Wsserver : System.ComponentModel.Component, IEngineHost2, IComponentHost3 {

	/// <summary>Updated intrinsic event class.</summary>
	public delegate void OnConnectedHandler(object sender, WsserverConnectedEventArgs e);
	/// <summary>Updated intrinsic event class.</summary>
	public delegate void OnConnectionRequestHandler(object sender, WsserverConnectionRequestEventArgs e);
	/// <summary>Updated intrinsic event class.</summary>
	public delegate void OnDataInHandler(object sender, WsserverDataInEventArgs e);
	/// <summary>Updated intrinsic event class.</summary>
	public delegate void OnDisconnectedHandler(object sender, WsserverDisconnectedEventArgs e);
	/// <summary>Updated intrinsic event class.</summary>
	public delegate void OnErrorHandler(object sender, WsserverErrorEventArgs e);
	/// <summary>Updated intrinsic event class.</summary>
	public delegate void OnLogHandler(object sender, WsserverLogEventArgs e);
	/// <summary>Updated intrinsic event class.</summary>
	public delegate void OnPingHandler(object sender, WsserverPingEventArgs e);
	/// <summary>Updated intrinsic event class.</summary>
	public delegate void OnReadyToSendHandler(object sender, WsserverReadyToSendEventArgs e);
	/// <summary>Updated intrinsic event class.</summary>
	public delegate void OnSSLClientAuthenticationHandler(object sender, WsserverSSLClientAuthenticationEventArgs e);
	/// <summary>Updated intrinsic event class.</summary>
	public delegate void OnSSLConnectionRequestHandler(object sender, WsserverSSLConnectionRequestEventArgs e);
	/// <summary>Updated intrinsic event class.</summary>
	public delegate void OnSSLStatusHandler(object sender, WsserverSSLStatusEventArgs e);
	/// <summary>Updated intrinsic event class.</summary>
	public delegate void OnWebSocketOpenRequestHandler(object sender, WsserverWebSocketOpenRequestEventArgs e);

	/// <summary>
	/// Engine that does the socket and WebSocket work. The properties and actions below delegate to
	/// it, and each Fire method reads its charset through pH when building event args.
	/// </summary>
	private WebSocketServer obj;
	/// <summary>
	/// Lock object handed to the engine at construction. InvokeEvent also holds it while waiting
	/// for a marshalled handler, so the engine and marshalled events share one lock.
	/// </summary>
	private object syncObj;

  /// <summary>
  /// Runtime key from the constructor or the RuntimeLicense setter. It stays null until one is set
  /// or the RuntimeLicense getter derives one.
  /// </summary>
  private String rtk;
  
  /// <summary>
  /// License returned by LicenseManager.Validate on the design-time or non-web path. MyDispose
  /// disposes it and clears it.
  /// </summary>
  private System.ComponentModel.License lob = null;
  /// <summary>
  /// One shared static key for LockContext and UnlockContext. The unlock must receive the same
  /// object that took the lock.
  /// </summary>
  private static readonly object licenseManagerLock = new object();

	/// <summary>
	/// Returns httpCtx when it is set, otherwise the base lookup. Any exception yields null, which
	/// leaves the constructor on its ordinary validation path.
	/// </summary>
	private static Object GetHttpContext() {
		try { 
			return httpCtx ?? GetHttpContextBase();
		}
		catch {
			return null;
		} 
    }

	private static Object GetHttpContextBase() {
		return null;
    }
	private static Object httpCtx = null;

	/// <summary>Wsserver initializer.</summary>
	public Wsserver() : this(null, null) { }

	/// <summary>Wsserver initializer.</summary>
	public Wsserver(string rtk) : this(null,rtk) { }

	/// <summary>Wsserver initializer.</summary>
	public Wsserver(IContainer container) : this(container, null) { }



  /// <summary>
  /// Set once RTKCheck finishes without throwing, so a successful key check runs at most once per
  /// instance.
  /// </summary>
  private bool rtk_pass = false;

  // <summary>Wsserver initializer.</summary>
  public Wsserver(IContainer container, string rtk) {
		// Registers with the designer or container, so disposing the container also disposes this
		// component.
		if (container != null) container.Add(this);


		// Engine creation and defaults come before any license work: server timeout 0, local port
		// 0 and client authentication off. These values match the DefaultValue attributes on
		// DefaultTimeout, LocalPort and SSLAuthenticateClients, so the designer treats them as
		// unchanged and does not serialize them.
		try {
			syncObj = new Object();
			obj = new WebSocketServer(this, syncObj);

			obj.EU("GardeLia");
			obj.vv("8648");
			obj.SetServerTimeout(0);
			obj.SetLocalPort(0);
			obj.SetAuthenticateClients(false);
		} catch(EngineException2 e) {
		}
    

    #region control license/run-time key (do not remove)

    // A supplied key replaces LicenseManager validation. RTKCheck verifies it right away and sets
    // rtk_pass, so later method calls skip the check.
    if (rtk != null) // they've supplied a key, just check it, and don't do anything else.
    {
      this.rtk = rtk;
      this.RTKCheck();
      }
    else if (Wsserver.GetHttpContext() != null && System.ComponentModel.LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) 
      // We're running under website.  Rely on licenses.licx, and disable design-time use.
      // Loading in a web page context means we're running.  We need to override the default context and force runtime validation.
    {
      // CurrentContext is process-wide, so the swap happens under a lock on the LicenseManager
      // type. The saved context is restored in finally, so other components see the original
      // context even when Validate throws.
      lock (typeof(System.ComponentModel.LicenseManager))
      {
        LicenseContext oldContext = System.ComponentModel.LicenseManager.CurrentContext;
        try{
          // Forces runtime validation regardless of the context the host supplied.
          System.ComponentModel.LicenseManager.CurrentContext = new RuntimeLicenseContext();
          System.ComponentModel.LicenseManager.LockContext(licenseManagerLock);
          System.ComponentModel.LicenseManager.Validate(typeof(Wsserver), this);
        }
        catch (System.Exception){
        }
        finally{
          System.ComponentModel.LicenseManager.UnlockContext(licenseManagerLock);
          System.ComponentModel.LicenseManager.CurrentContext = oldContext;
        }
      }
    
    }
    else { // design-time or non web-site based runtime.
      // Validate throws LicenseException when no valid license is found, so construction fails
      // here. The returned license is kept so it can be disposed later.
      this.lob = System.ComponentModel.LicenseManager.Validate(typeof(Wsserver), this);
    }
    #endregion


	}

	/// <summary>Information about the component.</summary>
	[DefaultValue("GardeLia 2022 - www.vendor.example")]
	[Description("Information about the component. Click to visit the product web page.")]
	[ParenthesizePropertyName(true)]
	[Editor("nsoftware.GardeLia.AboutWsserverTypeEditor, nsoftware.GardeLia.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
	public String About {
		// Fixed text. The empty setter discards any assigned value.
		get { return "GardeLia 2022 [Build 8648]"; }
		set { }
	}

	/// <summary>Runtime license key (derived automatically from the development license).</summary>
	[DefaultValue("")]
	[Category("WSServer")]
	[Browsable(false)]
	[Description("Runtime license key (derived automatically from the development license).")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	public String RuntimeLicense {
		// When no key is held, the getter tries to derive one through LicenseHelper2.d. Failures
		// are swallowed, and an empty string is returned rather than null.
		get {
			  if (rtk != null && rtk.Length > 0) return this.rtk;
			  try {
				  int i = 0;
				  rtk = LicenseHelper2.d(10, typeof(Wsserver), ref i);
				}
			  catch (System.Exception) { }
			  return this.rtk ?? "";
			}
		set { 
			  // Null or empty assignments leave the current key unchanged.
			  if(value != null && value.Length > 0){
				this.rtk = value;
			  }

			  // The value "-" clears the key. It is first stored by the branch above, then reset
			  // to null, so the next get tries to derive a key again.
			  if (value == "-")
				rtk = null;
			}
		}


    /// <summary>
    /// Calls LicenseHelper2.F with the current key on first use. rtk_pass is set only after F
    /// returns, so if F throws, the check runs again on the next call.
    /// </summary>
    private void RTKCheck(){
      if (!rtk_pass) {
        LicenseHelper2.F(10, typeof(Wsserver), rtk);
        rtk_pass = true;
      }
    }

    /// <summary>
    /// Releases the license and then the engine. lob is nulled so that a second Dispose does not
    /// dispose it twice.
    /// </summary>
    private void MyDispose()
    {

      if (this.lob != null)
      {
        this.lob.Dispose();
        this.lob = null;
      }
      
      if (obj != null) obj.Dispose();
    }
		/// <summary>
		/// base.Dispose runs in finally, so the Component's own cleanup still happens if engine
		/// disposal throws.
		/// </summary>
		protected override void Dispose( bool disposing ){
			try{MyDispose();}
			finally{base.Dispose(disposing);}
		}
	/// <summary>
	/// Backing delegate for OnConnected. The add and remove accessors lock on this instance so that
	/// concurrent subscriptions do not overwrite each other.
	/// </summary>
	private OnConnectedHandler kgc;
	/// <summary>Fired when a WebSocket is successfully opened.</summary>
	[Description("Fired when a WebSocket is successfully opened.")]
	public event OnConnectedHandler OnConnected {
		add { lock(this) { kgc = (OnConnectedHandler)Delegate.Combine(kgc, value); } }
		remove { lock(this) { kgc = (OnConnectedHandler)Delegate.Remove(kgc, value); } }
	}

	/// <summary></summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireConnected(string connectionId) {
		// Called by the engine after a WebSocket opens. With no subscribers, no args object is
		// built and nothing is invoked.
		if (kgc != null) {
		  WsserverConnectedEventArgs e = new WsserverConnectedEventArgs();

		  e.Charset = obj.pH();
		  e._ConnectionId = connectionId;
			try {
		        // When InvokeThrough is set to a context other than the current thread's, the
		        // handler is marshalled and waited on through InvokeEvent. Otherwise it runs
		        // directly on the engine's calling thread.
		        if (invoker != null & invoker != System.Threading.SynchronizationContext.Current) {
			        InvokeEvent(kgc, e);
		        }
		        else kgc(this, e); 
		    }
      catch (Exception oError) {
        // A throwing handler is wrapped with code -1, reported to the Error handlers and stored on
        // the engine, so the exception never unwinds into the engine.
        EngineException2 ce = new EngineException2(oError,-1,"An unhandled error occurred in the Connected event handler: "+oError.Message);
        ReportEventError(ce);
        obj.StoreEventError(ce);
      }
		}
	}
	/// <summary>
	/// Backing delegate for OnConnectionRequest, guarded by the same lock on this instance.
	/// </summary>
	private OnConnectionRequestHandler kgd;
	/// <summary>This event is fired when a request for connection comes from a remote host.</summary>
	[Description("This event is fired when a request for connection comes from a remote host.")]
	public event OnConnectionRequestHandler OnConnectionRequest {
		add { lock(this) { kgd = (OnConnectionRequestHandler)Delegate.Combine(kgd, value); } }
		remove { lock(this) { kgd = (OnConnectionRequestHandler)Delegate.Remove(kgd, value); } }
	}

	/// <summary></summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireConnectionRequest(string address, int port, bool[] accept) {
		// accept is a one-element in/out array: element 0 seeds e.Accept before the handlers run
		// and receives their final choice afterwards.
		if (kgd != null) {
		  WsserverConnectionRequestEventArgs e = new WsserverConnectionRequestEventArgs();

		  e.Charset = obj.pH();
		  e._Address = address;
		  e._Port = port;
		  e._Accept = accept[0];
			try {
		        if (invoker != null & invoker != System.Threading.SynchronizationContext.Current) {
			        InvokeEvent(kgd, e);
		        }
		        else kgd(this, e); 
		    }
      catch (Exception oError) {
        EngineException2 ce = new EngineException2(oError,-1,"An unhandled error occurred in the ConnectionRequest event handler: "+oError.Message);
        ReportEventError(ce);
        obj.StoreEventError(ce);
      }
			// The write-back comes after the catch, so it happens even when a handler threw. For
			// example, accept[0] starts true, a handler sets Accept to false, and the engine reads
			// false after this returns.
			accept[0] = e._Accept;
		}
	}
	private OnDataInHandler kge;
	/// <summary>Fired when data is received.</summary>
	[Description("Fired when data is received.")]
	public event OnDataInHandler OnDataIn {
		add { lock(this) { kge = (OnDataInHandler)Delegate.Combine(kge, value); } }
		remove { lock(this) { kge = (OnDataInHandler)Delegate.Remove(kge, value); } }
	}

	/// <summary></summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireDataIn(string connectionId, int dataFormat, byte[] text, bool EOM, bool EOL) {
		// Data arrives as raw bytes together with the dataFormat code and the EOM and EOL flags,
		// all passed to handlers unchanged. Nothing is written back.
		if (kge != null) {
		  WsserverDataInEventArgs e = new WsserverDataInEventArgs();

		  e.Charset = obj.pH();
		  e._ConnectionId = connectionId;
		  e._DataFormat = dataFormat;
		  e._TextB = text;
		  e._EOM = EOM;
		  e._EOL = EOL;
			try {
		        if (invoker != null & invoker != System.Threading.SynchronizationContext.Current) {
			        InvokeEvent(kge, e);
		        }
		        else kge(this, e); 
		    }
      catch (Exception oError) {
        EngineException2 ce = new EngineException2(oError,-1,"An unhandled error occurred in the DataIn event handler: "+oError.Message);
        ReportEventError(ce);
        obj.StoreEventError(ce);
      }
		}
	}
	/// <summary>
	/// Backing delegate for OnDisconnected.
	/// </summary>
	private OnDisconnectedHandler kgf;
	/// <summary>Fired when a WebSocket connection is disconnected.</summary>
	[Description("Fired when a WebSocket connection is disconnected.")]
	public event OnDisconnectedHandler OnDisconnected {
		add { lock(this) { kgf = (OnDisconnectedHandler)Delegate.Combine(kgf, value); } }
		remove { lock(this) { kgf = (OnDisconnectedHandler)Delegate.Remove(kgf, value); } }
	}

	/// <summary></summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireDisconnected(string connectionId, int statusCode, string description) {
		// Carries the close status code and description to handlers. No values flow back to the
		// engine.
		if (kgf != null) {
		  WsserverDisconnectedEventArgs e = new WsserverDisconnectedEventArgs();

		  e.Charset = obj.pH();
		  e._ConnectionId = connectionId;
		  e._StatusCode = statusCode;
		  e._Description = description;
			try {
		        if (invoker != null & invoker != System.Threading.SynchronizationContext.Current) {
			        InvokeEvent(kgf, e);
		        }
		        else kgf(this, e); 
		    }
      catch (Exception oError) {
        EngineException2 ce = new EngineException2(oError,-1,"An unhandled error occurred in the Disconnected event handler: "+oError.Message);
        ReportEventError(ce);
        obj.StoreEventError(ce);
      }
		}
	}
	/// <summary>
	/// Error handlers. Besides engine errors, ReportEventError also calls them for failures in
	/// other handlers.
	/// </summary>
	private OnErrorHandler kgg;
	/// <summary>Information about errors during data delivery.</summary>
	[Description("Information about errors during data delivery.")]
	public event OnErrorHandler OnError {
		add { lock(this) { kgg = (OnErrorHandler)Delegate.Combine(kgg, value); } }
		remove { lock(this) { kgg = (OnErrorHandler)Delegate.Remove(kgg, value); } }
	}

	/// <summary></summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireError(string connectionId, int errorCode, string description) {
		if (kgg != null) {
		  WsserverErrorEventArgs e = new WsserverErrorEventArgs();

		  e.Charset = obj.pH();
		  e._ConnectionId = connectionId;
		  e._ErrorCode = errorCode;
		  e._Description = description;
			try {
		        if (invoker != null & invoker != System.Threading.SynchronizationContext.Current) {
			        InvokeEvent(kgg, e);
		        }
		        else kgg(this, e); 
		    }
      catch (Exception oError) {
        // Unlike the other Fire methods, a failing Error handler is only stored on the engine.
        // Passing it to ReportEventError would call the same Error handlers again.
        EngineException2 ce = new EngineException2(oError,-1,"An unhandled error occurred in the Error event handler: "+oError.Message);
        obj.StoreEventError(ce);
      }
		}
	}
	private OnLogHandler kgh;
	/// <summary>Fires once for each log message.</summary>
	[Description("Fires once for each log message.")]
	public event OnLogHandler OnLog {
		add { lock(this) { kgh = (OnLogHandler)Delegate.Combine(kgh, value); } }
		remove { lock(this) { kgh = (OnLogHandler)Delegate.Remove(kgh, value); } }
	}

	/// <summary></summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireLog(string connectionId, int logLevel, string message, string logType) {
		// Passes the level, message and log type through for each log entry, with no write-back.
		if (kgh != null) {
		  WsserverLogEventArgs e = new WsserverLogEventArgs();

		  e.Charset = obj.pH();
		  e._ConnectionId = connectionId;
		  e._LogLevel = logLevel;
		  e._Message = message;
		  e._LogType = logType;
			try {
		        if (invoker != null & invoker != System.Threading.SynchronizationContext.Current) {
			        InvokeEvent(kgh, e);
		        }
		        else kgh(this, e); 
		    }
      catch (Exception oError) {
        EngineException2 ce = new EngineException2(oError,-1,"An unhandled error occurred in the Log event handler: "+oError.Message);
        ReportEventError(ce);
        obj.StoreEventError(ce);
      }
		}
	}
	private OnPingHandler kgi;
	/// <summary>Fired when a ping request or response is received.</summary>
	[Description("Fired when a ping request or response is received.")]
	public event OnPingHandler OnPing {
		add { lock(this) { kgi = (OnPingHandler)Delegate.Combine(kgi, value); } }
		remove { lock(this) { kgi = (OnPingHandler)Delegate.Remove(kgi, value); } }
	}

	/// <summary></summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FirePing(string connectionId, byte[] payload, bool response) {
		// The ping payload is handed over as bytes, and response tells handlers whether this was a
		// reply. Nothing is returned to the engine.
		if (kgi != null) {
		  WsserverPingEventArgs e = new WsserverPingEventArgs();

		  e.Charset = obj.pH();
		  e._ConnectionId = connectionId;
		  e._PayloadB = payload;
		  e._Response = response;
			try {
		        if (invoker != null & invoker != System.Threading.SynchronizationContext.Current) {
			        InvokeEvent(kgi, e);
		        }
		        else kgi(this, e); 
		    }
      catch (Exception oError) {
        EngineException2 ce = new EngineException2(oError,-1,"An unhandled error occurred in the Ping event handler: "+oError.Message);
        ReportEventError(ce);
        obj.StoreEventError(ce);
      }
		}
	}
	private OnReadyToSendHandler kgj;
	/// <summary>This event is fired when the component is ready to send data.</summary>
	[Description("This event is fired when the component is ready to send data.")]
	public event OnReadyToSendHandler OnReadyToSend {
		add { lock(this) { kgj = (OnReadyToSendHandler)Delegate.Combine(kgj, value); } }
		remove { lock(this) { kgj = (OnReadyToSendHandler)Delegate.Remove(kgj, value); } }
	}

	/// <summary></summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireReadyToSend(string connectionId) {
		// Only the connection id is passed. Handlers typically send more data from here, and
		// nothing is copied back.
		if (kgj != null) {
		  WsserverReadyToSendEventArgs e = new WsserverReadyToSendEventArgs();

		  e.Charset = obj.pH();
		  e._ConnectionId = connectionId;
			try {
		        if (invoker != null & invoker != System.Threading.SynchronizationContext.Current) {
			        InvokeEvent(kgj, e);
		        }
		        else kgj(this, e); 
		    }
      catch (Exception oError) {
        EngineException2 ce = new EngineException2(oError,-1,"An unhandled error occurred in the ReadyToSend event handler: "+oError.Message);
        ReportEventError(ce);
        obj.StoreEventError(ce);
      }
		}
	}
	private OnSSLClientAuthenticationHandler kgk;
	/// <summary>This event is fired when the client presents its credentials to the server.</summary>
	[Description("This event is fired when the client presents its credentials to the server.")]
	public event OnSSLClientAuthenticationHandler OnSSLClientAuthentication {
		add { lock(this) { kgk = (OnSSLClientAuthenticationHandler)Delegate.Combine(kgk, value); } }
		remove { lock(this) { kgk = (OnSSLClientAuthenticationHandler)Delegate.Remove(kgk, value); } }
	}

	/// <summary></summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireSSLClientAuthentication(string connectionId, byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
		// Lets handlers inspect the client certificate bytes, subject, issuer and status.
		// accept[0] supplies the starting value and receives the final one after the handlers run.
		if (kgk != null) {
		  WsserverSSLClientAuthenticationEventArgs e = new WsserverSSLClientAuthenticationEventArgs();

		  e.Charset = obj.pH();
		  e._ConnectionId = connectionId;
		  e._CertEncodedB = certEncoded;
		  e._CertSubject = certSubject;
		  e._CertIssuer = certIssuer;
		  e._Status = status;
		  e._Accept = accept[0];
			try {
		        if (invoker != null & invoker != System.Threading.SynchronizationContext.Current) {
			        InvokeEvent(kgk, e);
		        }
		        else kgk(this, e); 
		    }
      catch (Exception oError) {
        EngineException2 ce = new EngineException2(oError,-1,"An unhandled error occurred in the SSLClientAuthentication event handler: "+oError.Message);
        ReportEventError(ce);
        obj.StoreEventError(ce);
      }
			accept[0] = e._Accept;
		}
	}
	private OnSSLConnectionRequestHandler kgl;
	/// <summary>This event fires when a Secure Sockets Layer (SSL) connection is requested.</summary>
	[Description("This event fires when a Secure Sockets Layer (SSL) connection is requested.")]
	public event OnSSLConnectionRequestHandler OnSSLConnectionRequest {
		add { lock(this) { kgl = (OnSSLConnectionRequestHandler)Delegate.Combine(kgl, value); } }
		remove { lock(this) { kgl = (OnSSLConnectionRequestHandler)Delegate.Remove(kgl, value); } }
	}

	/// <summary></summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireSSLConnectionRequest(string connectionId, string supportedCipherSuites, string supportedSignatureAlgs, int[] certStoreType, string[] certStore, string[] certPassword, string[] certSubject) {
		// The four one-element arrays are in/out, so a handler can replace the certificate store
		// type, store, password and subject. All four are copied back after the handlers, even if
		// one threw.
		if (kgl != null) {
		  WsserverSSLConnectionRequestEventArgs e = new WsserverSSLConnectionRequestEventArgs();

		  e.Charset = obj.pH();
		  e._ConnectionId = connectionId;
		  e._SupportedCipherSuites = supportedCipherSuites;
		  e._SupportedSignatureAlgs = supportedSignatureAlgs;
		  e._CertStoreType = certStoreType[0];
		  e._CertStore = certStore[0];
		  e._CertPassword = certPassword[0];
		  e._CertSubject = certSubject[0];
			try {
		        if (invoker != null & invoker != System.Threading.SynchronizationContext.Current) {
			        InvokeEvent(kgl, e);
		        }
		        else kgl(this, e); 
		    }
      catch (Exception oError) {
        EngineException2 ce = new EngineException2(oError,-1,"An unhandled error occurred in the SSLConnectionRequest event handler: "+oError.Message);
        ReportEventError(ce);
        obj.StoreEventError(ce);
      }
			certStoreType[0] = e._CertStoreType;
			certStore[0] = e._CertStore;
			certPassword[0] = e._CertPassword;
			certSubject[0] = e._CertSubject;
		}
	}
	private OnSSLStatusHandler kgm;
	/// <summary>This event is fired to show the progress of the secure connection.</summary>
	[Description("This event is fired to show the progress of the secure connection.")]
	public event OnSSLStatusHandler OnSSLStatus {
		add { lock(this) { kgm = (OnSSLStatusHandler)Delegate.Combine(kgm, value); } }
		remove { lock(this) { kgm = (OnSSLStatusHandler)Delegate.Remove(kgm, value); } }
	}

	/// <summary></summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireSSLStatus(string connectionId, string message) {
		// Progress text for the secure handshake on one connection. It is read-only for handlers.
		if (kgm != null) {
		  WsserverSSLStatusEventArgs e = new WsserverSSLStatusEventArgs();

		  e.Charset = obj.pH();
		  e._ConnectionId = connectionId;
		  e._Message = message;
			try {
		        if (invoker != null & invoker != System.Threading.SynchronizationContext.Current) {
			        InvokeEvent(kgm, e);
		        }
		        else kgm(this, e); 
		    }
      catch (Exception oError) {
        EngineException2 ce = new EngineException2(oError,-1,"An unhandled error occurred in the SSLStatus event handler: "+oError.Message);
        ReportEventError(ce);
        obj.StoreEventError(ce);
      }
		}
	}
	private OnWebSocketOpenRequestHandler kgn;
	/// <summary>Fired when a client attempts to open a WebSocket.</summary>
	[Description("Fired when a client attempts to open a WebSocket.")]
	public event OnWebSocketOpenRequestHandler OnWebSocketOpenRequest {
		add { lock(this) { kgn = (OnWebSocketOpenRequestHandler)Delegate.Combine(kgn, value); } }
		remove { lock(this) { kgn = (OnWebSocketOpenRequestHandler)Delegate.Remove(kgn, value); } }
	}

	/// <summary></summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireWebSocketOpenRequest(string connectionId, string requestURI, string hostHeader, string originHeader, string[] subProtocols, string extensions, string requestHeaders, int[] statusCode, string[] responseHeaders) {
		// subProtocols, statusCode and responseHeaders are in/out. A handler can choose the
		// sub-protocol, change the status code the engine answers with and supply response
		// headers. The URI, Host, Origin, extensions and request headers are inputs only.
		if (kgn != null) {
		  WsserverWebSocketOpenRequestEventArgs e = new WsserverWebSocketOpenRequestEventArgs();

		  e.Charset = obj.pH();
		  e._ConnectionId = connectionId;
		  e._RequestURI = requestURI;
		  e._HostHeader = hostHeader;
		  e._OriginHeader = originHeader;
		  e._SubProtocols = subProtocols[0];
		  e._Extensions = extensions;
		  e._RequestHeaders = requestHeaders;
		  e._StatusCode = statusCode[0];
		  e._ResponseHeaders = responseHeaders[0];
			try {
		        if (invoker != null & invoker != System.Threading.SynchronizationContext.Current) {
			        InvokeEvent(kgn, e);
		        }
		        else kgn(this, e); 
		    }
      catch (Exception oError) {
        EngineException2 ce = new EngineException2(oError,-1,"An unhandled error occurred in the WebSocketOpenRequest event handler: "+oError.Message);
        ReportEventError(ce);
        obj.StoreEventError(ce);
      }
			subProtocols[0] = e._SubProtocols;
			statusCode[0] = e._StatusCode;
			responseHeaders[0] = e._ResponseHeaders;
		}
	}
	/// <summary>
	/// Builds error args from the wrapped exception's code and text and calls the Error handlers
	/// directly on the current thread, not through InvokeThrough. Charset and ConnectionId stay
	/// unset.
	/// </summary>
	private void ReportEventError(EngineException2 ce) {
		if (kgg != null) {
			WsserverErrorEventArgs e = new WsserverErrorEventArgs();
			e._ErrorCode = ce.S();
			e._Description = ce.e();
			kgg(this, e);
		}
	}
	
  /// <summary>If set to a valid Control, all event calls are synchronized through it.</summary>
  [DefaultValue(null)]
  [Browsable(true)]
  [Description("If set to a valid Control, all event calls are synchronized through it.")]
  public SynchronizationContext InvokeThrough {
	  get { return invoker; }
	  set { invoker = value; }
  }
  /// <summary>
  /// When null, handlers run on whatever thread the engine fires from.
  /// </summary>
  private SynchronizationContext invoker;
  /// <summary>
  /// Posts the handler to the invoker context and blocks the calling engine thread until it has
  /// run. syncObj is held for the whole wait, so only one marshalled event is in flight at a time.
  /// </summary>
  private void InvokeEvent(Delegate onEventDelegate, object onEventArgs) {
	  lock(syncObj) {
		  // Set in a finally block, so the wait loop ends even when the handler throws. The
		  // exception itself is kept and rethrown on this thread after the wait.
		  bool finished = false;
		  System.Exception handlerError = null;
		  invoker.Post(new SendOrPostCallback(delegate(object obj) {
			  try {
					// DynamicInvoke wraps a handler's exception in TargetInvocationException,
					// which is why the catch keeps InnerException when there is one.
					onEventDelegate.DynamicInvoke(new object[] { this, onEventArgs});
				}
				catch (System.Exception ex) { handlerError = ex.InnerException ?? ex; }
				finally {
					finished = true;
				}
		  }), null);
		  while (!finished) {
			  // Waits in short slices on syncObj until the posted callback sets finished. The
			  // invoker context must process posted callbacks, or this loop does not exit.
			  ThreadWaiter2.by(syncObj, 10);
		  }
		  // The rethrown error lands in the calling Fire method's catch, which wraps, reports and
		  // stores it.
		  if (handlerError != null) throw handlerError;
	  }
	}

	/// <summary>Gets or sets an object that can be used to synchronize access to this component.</summary>
	[Browsable(false)]
	[Description("Gets or sets an object that can be used to synchronize access to this component.")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public Object SyncRoot {
		// Reads go through the engine's ISyncRootProvider interface and writes go through mU.
		// There is no exception wrapping here.
		get { return ((ISyncRootProvider)obj).u(); }
		set { obj.mU(value); }
	}

	/// <summary>This property includes the maximum number of pending connections maintained by the Transmission Control Protocol (TCP)/IP subsystem.</summary>
	[Browsable(false)]
	[DefaultValue(5)]
	[Category("WSServer")]
	[Description("This property includes the maximum number of pending connections maintained by the Transmission Control Protocol (TCP)/IP subsystem.")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public int ConnectionBacklog {
		get {
			try {
				// Engine errors surface as GardeLiaWsserverException, the same wrapping used by
				// the properties and actions below.
				return obj.GetBacklog();
			}
			catch(EngineException2 e) {
				throw (new GardeLiaWsserverException(e));
			}
		}
		set {
			try {
				obj.SetBacklog(value);
			}
			catch(EngineException2 e) {
				throw (new GardeLiaWsserverException(e));
			}
		}
	}

	/// <summary>A collection of currently connected WebSocket clients.</summary>
	[Browsable(true)]
	[Category("WSServer")]
	[Description("A collection of currently connected WebSocket clients.")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	public WSConnectionMap Connections {
		get {
			try {
				// Each read wraps the engine's collection in a new WSConnectionMap.
				return new WSConnectionMap(obj.UU());
			}
			catch(EngineException2 e) {
				throw (new GardeLiaWsserverException(e));
			}
		}
	}

	/// <summary>An initial timeout value to be used by incoming connections.</summary>
	[Browsable(true)]
	[DefaultValue(0)]
	[Category("WSServer")]
	[Description("An initial timeout value to be used by incoming connections.")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	public int DefaultTimeout {
		get {
			try {
				return obj.GetServerTimeout();
			}
			catch(EngineException2 e) {
				throw (new GardeLiaWsserverException(e));
			}
		}
		set {
			try {
				obj.SetServerTimeout(value);
			}
			catch(EngineException2 e) {
				throw (new GardeLiaWsserverException(e));
			}
		}
	}

	/// <summary>If set to True, the component accepts incoming connections on LocalPort.</summary>
	[Browsable(false)]
	[DefaultValue(false)]
	[Category("WSServer")]
	[Description("If set to True, the component accepts incoming connections on LocalPort.")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public bool Listening {
		get {
			try {
				// Reading the state does not run RTKCheck; only setting it does.
				return ((SocketServer)obj).IsListening();
			}
			catch(EngineException2 e) {
				throw (new GardeLiaWsserverException(e));
			}
		}
		set {
        	// Setting true makes the same SetActive(true) call as StartListening. Setting false
        	// passes false to SetActive, while StopListening calls h instead.
        	RTKCheck();
			try {
				obj.SetActive(value);
			}
			catch(EngineException2 e) {
				throw (new GardeLiaWsserverException(e));
			}
		}
	}

	/// <summary>The name of the local host or user-assigned IP interface through which connections are initiated or accepted.</summary>
	[Browsable(true)]
	[DefaultValue("")]
	[Category("WSServer")]
	[Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public string LocalHost {
		get {
			try {
				return obj.GetLocalHost();
			}
			catch(EngineException2 e) {
				throw (new GardeLiaWsserverException(e));
			}
		}
		set {
			try {
				obj.SetLocalHost(value);
			}
			catch(EngineException2 e) {
				throw (new GardeLiaWsserverException(e));
			}
		}
	}

	/// <summary>This property includes the Transmission Control Protocol (TCP) port in the local host where the component listens.</summary>
	[Browsable(true)]
	[DefaultValue(0)]
	[Category("WSServer")]
	[Description("This property includes the Transmission Control Protocol (TCP) port in the local host where the component listens.")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	public int LocalPort {
		get {
			try {
				// Starts at 0 from the constructor's default.
				return obj.GetLocalPort();
			}
			catch(EngineException2 e) {
				throw (new GardeLiaWsserverException(e));
			}
		}
		set {
			try {
				obj.SetLocalPort(value);
			}
			catch(EngineException2 e) {
				throw (new GardeLiaWsserverException(e));
			}
		}
	}

	/// <summary>If set to True, the server asks the client(s) for a certificate.</summary>
	[DefaultValue(false)]
	[Category("WSServer")]
	[Description("If set to True, the server asks the client(s) for a certificate.")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	public bool SSLAuthenticateClients {
		get {
			try {
				return obj.GetAuthenticateClients();
			}
			catch(EngineException2 e) {
				throw (new GardeLiaWsserverException(e));
			}
		}
		set {
			try {
				// This only decides whether certificates are requested. Certificates that clients
				// present reach handlers through FireSSLClientAuthentication, where Accept
				// decides.
				obj.SetAuthenticateClients(value);
			}
			catch(EngineException2 e) {
				throw (new GardeLiaWsserverException(e));
			}
		}
	}

	/// <summary>The certificate to be used during SSL negotiation. </summary>
	[Browsable(true)]
	[Category("WSServer")]
	[Description("The certificate to be used during SSL negotiation.")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	[Editor("nsoftware.GardeLia.CertificateUITypeEditor, nsoftware.GardeLia.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
	public Certificate SSLCert {
		get {
			try {
				// Returns null when the engine holds no certificate handle; otherwise each read
				// returns a new Certificate wrapper.
				FtpClient.CertificateHandle tmp = obj.qN();
				return tmp != null ? new Certificate(tmp) : null;
			}
			catch(EngineException2 e) {
				throw (new GardeLiaWsserverException(e));
			}
		}
		set {
			try {
				// Null clears the certificate; otherwise the wrapper's underlying handle is handed
				// to the engine.
				obj.XS(value!=null ? value.Unwrap() : null);
			}
			catch(EngineException2 e) {
				throw (new GardeLiaWsserverException(e));
			}
		}
	}
	/// <summary>
	/// Follows the ComponentModel ShouldSerialize convention: the designer writes SSLCert into
	/// generated code only when one is set.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	private bool ShouldSerializeSSLCert() {
		return SSLCert != null;
	}

	/// <summary>Changes the behavior of ConnectionId to either line-by-line or character-by-character mode. </summary>
	public void ChangeLineMode(string connectionId, bool lineMode) {
    	// After the key check, the per-connection line-mode flag goes to the engine as a
    	// connection option.
    	RTKCheck();
		try {
			obj.SetConnectionOption(connectionId, lineMode);
		}
		catch(EngineException2 e) {
			throw (new GardeLiaWsserverException(e));
		}
	}

	/// <summary>Processes a custom configuration string.</summary>
	public String Config(String configurationString) {
		// Four keys are answered here without running RTKCheck or reaching the engine: NodeID,
		// BuildInfo, MajorVersion and LicenseInfo.
		if (configurationString == "NodeID") return FtpClient.NodeIdentity.q();
		else if (configurationString == "BuildInfo") return "22.0.8648";
		else if (configurationString == "MajorVersion") return "22";
    	else if (configurationString == "LicenseInfo") return LicenseHelper2.xE(10, typeof(Wsserver), rtk, "");
		else if (configurationString != null && configurationString.TrimStart().StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0) {
			// Reached by strings like " usefipscompliantapi=true": leading spaces and case are
			// ignored, and the '=' must come after position 0. The key goes to LicenseHelper2.V,
			// and the full string still continues to ReadOption below.
			LicenseHelper2.V(rtk);
		}
    	// Every other string, null included, passes RTKCheck and is handed to ReadOption
    	// unchanged; ReadOption's result is returned. The FIPS test trimmed only for matching, so
    	// the untrimmed string is what ReadOption receives.
    	RTKCheck();
		try {
			return obj.ReadOption(configurationString);
		}
		catch(EngineException2 e) {
			throw (new GardeLiaWsserverException(e));
		}
	}

	/// <summary>Closes the specified WebSocket connection. </summary>
	public void Disconnect(string connectionId) {
    	RTKCheck();
		try {
			obj.DoDisconnect(connectionId);
		}
		catch(EngineException2 e) {
			throw (new GardeLiaWsserverException(e));
		}
	}

	public void DoEvents() {
    	// Calls qT through the engine's ITimeoutControl interface once the key check passes.
    	RTKCheck();
		try {
			((ITimeoutControl)obj).qT();
		}
		catch(EngineException2 e) {
			throw (new GardeLiaWsserverException(e));
		}
	}

	/// <summary>Interrupt the current method.</summary>
	public void Interrupt(string connectionId) {
    	// Only the named connection is affected. Engine failures are rewrapped like the other
    	// actions.
    	RTKCheck();
		try {
			obj.DoInterrupt(connectionId);
		}
		catch(EngineException2 e) {
			throw (new GardeLiaWsserverException(e));
		}
	}

	/// <summary>Sends a ping request to the client. </summary>
	public void Ping(string connectionId) {
    	RTKCheck();
		try {
			obj.CloseConnection(connectionId);
		}
		catch(EngineException2 e) {
			throw (new GardeLiaWsserverException(e));
		}
	}

  /// <summary>
  /// Passes the whole array to DoSend. The SendBytes overloads instead call DoSendBytes with the id
  /// typed as object.
  /// </summary>
  public void Send(string connectionId, byte[] data) {
    	RTKCheck();
		try {
			obj.DoSend(connectionId, data);
		}
		catch(EngineException2 e) {
			throw (new GardeLiaWsserverException(e));
		}
  }

	/// <summary>Sends a message to the specified connection by reading the entire uploaded stream.</summary>
	public void SendBytes(string connectionId, byte[] data) {
    	RTKCheck();
		try {
			obj.DoSendBytes((object)connectionId, data);
		}
		catch(EngineException2 e) {
			throw (new GardeLiaWsserverException(e));
		}
	}

	/// <summary>Sends a message to the specified connection by reading the specified number of bytes from the uploaded stream. </summary>
	public void SendBytes(string connectionId, byte[] data, int offset, int lenData) {
    	// offset and lenData are not validated here. They go with data into
    	// FtpClient.ByteArrayHelper.u, and its result is what DoSendBytes receives.
    	RTKCheck();
		try {
			obj.DoSendBytes((object)connectionId, FtpClient.ByteArrayHelper.u(data, offset, lenData));
		}
		catch(EngineException2 e) {
			throw (new GardeLiaWsserverException(e));
		}
	}

	/// <summary>Sends the message read from the specified file as a binary WebSocket message.</summary>
	public void SendFile(string connectionId, string fileName) {
    	RTKCheck();
		try {
			// fileName is passed through as given; this method opens no file itself.
			obj.DoSendFile(connectionId, fileName);
		}
		catch(EngineException2 e) {
			throw (new GardeLiaWsserverException(e));
		}
	}

	/// <summary>Sends a text message to the specified connection.</summary>
	public void SendText(string connectionId, string text) {
    	RTKCheck();
		try {
			// The text string goes to the engine as is; no charset conversion happens in this
			// method.
			obj.DoSendText(connectionId, text);
		}
		catch(EngineException2 e) {
			throw (new GardeLiaWsserverException(e));
		}
	}

	/// <summary>Sets a stream to be uploaded to the server. </summary>
	public void SetUploadStream(string connectionId, System.IO.Stream stream) {
    	RTKCheck();
		try {
			// The cast requires stream to be an FtpClient.MessageStream. Any other Stream throws
			// InvalidCastException, which the EngineException2 catch below does not convert.
			obj.DoSetUploadStream((object)connectionId, (FtpClient.MessageStream)stream);
		}
		catch(EngineException2 e) {
			throw (new GardeLiaWsserverException(e));
		}
	}

	/// <summary>Closes all connections.</summary>
	public void Shutdown() {
    	// Reaches the engine through its IShutdownable interface rather than a method on the
    	// engine type.
    	RTKCheck();
		try {
			((IShutdownable)obj).T();
		}
		catch(EngineException2 e) {
			throw (new GardeLiaWsserverException(e));
		}
	}

	/// <summary>Starts listening for incoming client connections. </summary>
	public void StartListening() {
    	RTKCheck();
		try {
			// Makes the same engine call as setting Listening to true.
			obj.SetActive(true);
		}
		catch(EngineException2 e) {
			throw (new GardeLiaWsserverException(e));
		}
	}

	/// <summary>Stops listening for incoming connection requests.</summary>
	public void StopListening() {
    	RTKCheck();
		try {
			// Calls h directly, rather than the SetActive(false) call the Listening setter makes.
			obj.h();
		}
		catch(EngineException2 e) {
			throw (new GardeLiaWsserverException(e));
		}
	}


}

}
