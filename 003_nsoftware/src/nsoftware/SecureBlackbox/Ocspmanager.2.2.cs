namespace nsoftware.SecureBlackbox {
  #region Using directives
using System;
using System.Security.Permissions;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing.Design;

  #endregion

  #region OcspmanagerSupercoreInterceptEventArgs

  /// <summary>Allows to work with underlying SBB component.</summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
public class OcspmanagerSupercoreInterceptEventArgs : EventArgs {
    
			/// <summary>Integer context, meaning depends on underlying SBB functionality.	</summary>
  
	public int ContextType { get{ return _contextType;} set {_contextType = value;} } 
	private int _contextType;
	/// <summary>Object context identifier.	</summary>
  
	public string Context { get{ return _context;} set {_context = value;} } 
	private string _context;
	/// <summary>Object identifier, meaning depends on underlying SBB functionality.	</summary>
  
	public byte[] Data { get{ return _data;} set {_data = value;} } 
	private byte[] _data;
	/// <summary>Reserved.	</summary>
  
	public string Id { get{ return _id;} set {_id = value;} } 
	/// <summary>
	/// The component fills _id and _opId directly, but the public setters let a handler overwrite
	/// them as well.
	/// </summary>
	internal string _id;
	/// <summary>Reserved.	</summary>
  
	public int OpId { get{ return _opId;} set {_opId = value;} } 
	internal int _opId;
	/// <summary>Reserved.	</summary>
  
	public object Tag { get{ return _tag;} set {_tag = value;} } 
	private object _tag;
	/// <summary>Reserved.	</summary>
internal object _obj;

 /// <summary>Reserved. </summary>
 public object SBBObject {  get { return _obj; } set { _obj = value; } }

	internal string Charset;
}
  #endregion

  #region OcspmanagerErrorEventArgs

  public delegate void OcspmanagerErrorEventHandler(object sender, OcspmanagerErrorEventArgs e);

  /// <summary>Information about errors during OCSP (Online Certificate Status Protocol) response management.</summary>
public class OcspmanagerErrorEventArgs : EventArgs {
    /// <summary>An error code.</summary>
  
	public int ErrorCode { get{ return _ErrorCode;} } 
	internal int _ErrorCode;
	/// <summary>A textual description of the error.</summary>
  
	public string Description { get{ return _Description;} } 
	internal string _Description;

	internal string Charset;
}
  #endregion

  #region OcspmanagerNotificationEventArgs

  public delegate void OcspmanagerNotificationEventHandler(object sender, OcspmanagerNotificationEventArgs e);

  /// <summary>This event notifies the application about an underlying control flow event.</summary>
public class OcspmanagerNotificationEventArgs : EventArgs {
    /// <summary>Notification type identifier.</summary>
  
	public string EventID { get{ return _EventID;} } 
	internal string _EventID;
	/// <summary>Notification event parameters.</summary>
  
	public string EventParam { get{ return _EventParam;} } 
	internal string _EventParam;

	internal string Charset;
}
  #endregion

  #region OcspmanagerTLSCertNeededEventArgs

  public delegate void OcspmanagerTLSCertNeededEventHandler(object sender, OcspmanagerTLSCertNeededEventArgs e);

  /// <summary>Fires when a remote TLS party requests a client certificate.</summary>
public class OcspmanagerTLSCertNeededEventArgs : EventArgs {
    /// <summary>The server name indication sent by the server (can be empty).</summary>
  
	public string Host { get{ return _Host;} } 
	internal string _Host;
	/// <summary>The distinguished names of the certificate authorities (CAs) trusted by the server.</summary>
  
	public string CANames { get{ return _CANames;} } 
	internal string _CANames;

	internal string Charset;
}
  #endregion

  #region OcspmanagerTLSCertValidateEventArgs

  public delegate void OcspmanagerTLSCertValidateEventHandler(object sender, OcspmanagerTLSCertValidateEventArgs e);

  /// <summary>This event is fired upon receipt of the TLS server's certificate, allowing the user to control its acceptance.</summary>
public class OcspmanagerTLSCertValidateEventArgs : EventArgs {
    /// <summary>The subject of server certificate.</summary>
  
	public string ServerHost { get{ return _ServerHost;} } 
	internal string _ServerHost;
	/// <summary>The IP address of the server.</summary>
  
	public string ServerIP { get{ return _ServerIP;} } 
	internal string _ServerIP;
	/// <summary>Indicates if the certificate should be accepted.</summary>
  
	public bool Accept { get{ return _Accept;} set {_Accept = value;} } 
	/// <summary>
	/// Settable so the handler's decision can be copied back into the caller's bool array after the
	/// event.
	/// </summary>
	internal bool _Accept;

	internal string Charset;
}
  #endregion

  #region OcspmanagerTLSEstablishedEventArgs

  public delegate void OcspmanagerTLSEstablishedEventHandler(object sender, OcspmanagerTLSEstablishedEventArgs e);

  /// <summary>Fires when a TLS handshake with Host successfully completes.</summary>
public class OcspmanagerTLSEstablishedEventArgs : EventArgs {
    /// <summary>The server name indication sent by the server (can be empty).</summary>
  
	public string Host { get{ return _Host;} } 
	internal string _Host;
	/// <summary>Negotiated TLS version.</summary>
  
	public string Version { get{ return _Version;} } 
	internal string _Version;
	/// <summary>The selected cipher suite.</summary>
  
	public string Ciphersuite { get{ return _Ciphersuite;} } 
	internal string _Ciphersuite;
	/// <summary>Unique connection identifier.</summary>
  
	public byte[] ConnectionId { get{ return _ConnectionId;} } 
	internal byte[] _ConnectionId;
	/// <summary>Aborts the handshake if set to true.</summary>
  
	public bool Abort { get{ return _Abort;} set {_Abort = value;} } 
	/// <summary>
	/// Settable so the handler's decision can be copied back into the caller's bool array after the
	/// event.
	/// </summary>
	internal bool _Abort;

	internal string Charset;
}
  #endregion

  #region OcspmanagerTLSHandshakeEventArgs

  public delegate void OcspmanagerTLSHandshakeEventHandler(object sender, OcspmanagerTLSHandshakeEventArgs e);

  /// <summary>Fires when a new TLS handshake is initiated, before the handshake commences.</summary>
public class OcspmanagerTLSHandshakeEventArgs : EventArgs {
    /// <summary>The server name indication sent by the server (can be empty).</summary>
  
	public string Host { get{ return _Host;} } 
	internal string _Host;
	/// <summary>Aborts the handshake if set to true.</summary>
  
	public bool Abort { get{ return _Abort;} set {_Abort = value;} } 
	/// <summary>
	/// Settable so the handler's decision can be copied back into the caller's bool array after the
	/// event.
	/// </summary>
	internal bool _Abort;

	internal string Charset;
}
  #endregion

  #region OcspmanagerTLSPSKEventArgs

  public delegate void OcspmanagerTLSPSKEventHandler(object sender, OcspmanagerTLSPSKEventArgs e);

  /// <summary>Notifies the application about the PSK key exchange.</summary>
public class OcspmanagerTLSPSKEventArgs : EventArgs {
    /// <summary>The server name indication sent by the server (can be empty).</summary>
  
	public string Host { get{ return _Host;} } 
	internal string _Host;
	/// <summary>A hint about which key should be used.</summary>
  
	public string Hint { get{ return _Hint;} } 
	internal string _Hint;

	internal string Charset;
}
  #endregion

  #region OcspmanagerTLSShutdownEventArgs

  public delegate void OcspmanagerTLSShutdownEventHandler(object sender, OcspmanagerTLSShutdownEventArgs e);

  /// <summary>Reports the graceful closure of a TLS connection.</summary>
public class OcspmanagerTLSShutdownEventArgs : EventArgs {
    /// <summary>The server name indication sent by the server (can be empty).</summary>
  
	public string Host { get{ return _Host;} } 
	internal string _Host;

	internal string Charset;
}
  #endregion

  #region Ocspmanager

  /// <summary>The OCSPManager component provides client OCSP (Online Certificate Status Protocol) functionality, allowing to check certificate's status and revocation reason online.</summary>
[LicenseProvider(typeof(OcspmanagerExtraValues))]
[DefaultEvent("OnTLSShutdown")]
public class Ocspmanager : System.ComponentModel.Component, IDisposable, sbx220w.LD, sbx220w.za {
    /// <summary>
    /// One lock object is shared by every instance. LicenseManager.UnlockContext must receive the
    /// same object that was passed to LockContext, or it throws.
    /// </summary>
    private static readonly object licenseManagerLock = new object();
    private static object httpCtx = null;

    private sbx220w.Lz obj;
            /// <summary>
            /// syncObj is passed to the inner object at construction and locked while events are
            /// marshalled through InvokeThrough.
            /// </summary>
            private object syncObj;
    private string rtk;
    private global::System.ComponentModel.License lob;

	private static object GetHttpContextBase() {
		return null;
	}

	private static object GetHttpContext() {
	try {
		// Any exception while reading the context yields null, which routes licensing to the final
		// LicenseManager.Validate branch.
		return httpCtx ?? GetHttpContextBase();
	} catch { return null; }
	}

  ///<summary>
  /// A parameterless constructor.
  ///</summary>
	public Ocspmanager () :
    this(null, null) {
	}

	///<summary>
	/// Parameterized constructor that allows the user to specify a value for the purchased distribution (RDK) license key if it wasn't specified in the project properties.
	///</summary>
	public Ocspmanager(string rtk) :
    this(null, rtk) {
  }
  	///<summary>
	/// A constructor that adds the component to the given container.
  ///</summary>
  public Ocspmanager(IContainer container) :
    this(container, null) {
	}

	/// <summary>
	/// Stays false until the constructor or the first public method completes the license step.
	/// Each public method checks it, so that step runs only on first use.
	/// </summary>
	private bool rtk_pass = false;
	public Ocspmanager(IContainer container, string rtk) {

    ///<summary>
    /// You can set a Runtime license key (RDK) in the constuctor, as well as <see cref="RuntimeLicense"/> property.
    ///</summary>
    ///<param name="container">An instance of the <see cref="IContainer" /> interface.</param>
    ///<param name="rtk">An instance of the String class containing the Runtime License Key.</param>

    if (container != null) {
      // The component joins the container before licensing, so the container still disposes it if
      // the license checks below throw.
      container.Add(this);
    }
    
    sbx220w.c.L();
    try {
      syncObj = new Object();
			obj = new sbx220w.Lz(this, syncObj);
			// This is the same call the FIPSMode setter makes, so a new instance starts with
			// FIPSMode false, matching its DefaultValue.
			obj.d(false);
		} catch (sbx220w.zi ex) {
		}

		// runtime license setup
		if (sbx220w.Qyy.H()) {
			// Returning here skips the key and LicenseManager checks. rtk stays null, and rtk_pass
			// suppresses the per-method step.
			rtk_pass = true;
			return;
		} 

		if (rtk != null) {
			// The key is stored so that RuntimeLicense returns it without a lookup.
			this.rtk = rtk;
			sbx220w.f.L(267, typeof(Ocspmanager), rtk);
			rtk_pass = true;
			sbx220w.c.A(rtk);
		} else if ((GetHttpContext() != null)
			&& (LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime)) {
			// LicenseManager.CurrentContext is process-wide. It is swapped under a lock on the
			// LicenseManager type and restored in finally, even when Validate throws.
			lock (typeof(LicenseManager)) {
			LicenseContext ctx = LicenseManager.CurrentContext;
			try {
				LicenseManager.CurrentContext = new sbx220w.O();
				LicenseManager.LockContext(licenseManagerLock);
				LicenseManager.Validate(typeof(Ocspmanager), this);
			} catch (Exception ex) {
			} finally {
				LicenseManager.UnlockContext(licenseManagerLock);
				LicenseManager.CurrentContext = ctx;
			}
			}
		}
		else {
		// LicenseManager.Validate throws LicenseException when no license can be granted, so
		// construction fails here. The returned license is kept only so MyDispose can dispose it.
		lob = LicenseManager.Validate(typeof(Ocspmanager) , this);
		}
  }

	private void MyDispose() {
		// lob is set to null after disposal, so a repeated Dispose does not dispose the license
		// twice.
		if (lob != null) {
		lob.Dispose();
		lob = null;
		}
		if (obj != null) obj.Dispose();
	}


	///<summary>
	///Gets or sets the data required to unlock Ocspmanager.
    ///</summary>
    ///<remarks>
    ///<para>For the component to work at runtime you must set the <see cref="RuntimeLicense"/> property to the contents of the RDK on your system. This will usually be stored in the RDK.LIC file, which can simply be copied. You can also do this programmatically as with the example below:</para>
    ///<code>component.RuntimeLicense = System.IO.File.ReadAllText("RDK.LIC");</code>
    ///</remarks>
    [Browsable(false)]
    [DefaultValue("")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Category("OCSPManager")]
    [Description("Runtime license key (derived automatically from the development license).")]
    public string RuntimeLicense {
     get {
      // A non-empty cached key skips the lookup. An empty string is treated the same as no key.
      if (rtk != null && rtk.Length > 0) return rtk;
      // Failures are swallowed and rtk keeps its previous value, so the getter then returns
      // whatever was cached, or an empty string.
      try { int code = 0; rtk = sbx220w.f.S(267, typeof(Ocspmanager), ref code); }
      catch (Exception ex) { }
      if (!String.IsNullOrEmpty(rtk)) {
       sbx220w.c.A(rtk);
      }
      // Never returns null.
      return (rtk == null ? "" : rtk);
     }
     set {
      // "-" is the only value that clears the key. Null or empty assignments are ignored and keep
      // the current key.
      if (value == "-") {
        rtk = null;
        sbx220w.c.A("");
      }
      else if ((value != null) && (value.Length > 0)) {
      rtk = value;
      sbx220w.c.A(rtk);
      }
    }
   }

    #region "IDisposable Implementation"

    /// <summary>
    /// base.Dispose runs in finally, so the component still leaves its container when releasing the
    /// license or obj throws.
    /// </summary>
    protected override void Dispose(bool disposing) {
      try {
        MyDispose();
      } finally {
        base.Dispose(disposing);
      }
    }
    #endregion

  #region Properties
  #region Configuration

    /// <summary>Reserved.</summary>
    [ParenthesizePropertyName(true)]
    [Editor(typeof(AboutOcspmanagerTypeEditor), typeof(UITypeEditor))]
    [DefaultValue("SecureBlackbox 2022 - www.vendor.example")]
    [Description("Information about the component. Click to visit the product web page.")]
    public string About { 
      // The text is fixed, and the setter discards assignments, so a value written back by the
      // designer has no effect.
      get { return "SecureBlackbox 2022 [Build 8874]"; } 
      set {  } 
    } 
  #endregion

	#region Events

    /// <summary>Allows to work with underlying SBB component.</summary>
    [Description("Allows to work with underlying SBB component.")]
  public event OnSupercoreInterceptHandler OnSupercoreIntercept;
  public delegate void OnSupercoreInterceptHandler(object sender, OcspmanagerSupercoreInterceptEventArgs e);

    /// <summary>Information about errors during OCSP (Online Certificate Status Protocol) response management.</summary>
    [Description("Information about errors during OCSP (Online Certificate Status Protocol) response management.")]
  public event OnErrorHandler OnError;
  public delegate void OnErrorHandler(object sender, OcspmanagerErrorEventArgs e);

    /// <summary>This event notifies the application about an underlying control flow event.</summary>
    [Description("This event notifies the application about an underlying control flow event.")]
  public event OnNotificationHandler OnNotification;
  public delegate void OnNotificationHandler(object sender, OcspmanagerNotificationEventArgs e);

    /// <summary>Fires when a remote TLS party requests a client certificate.</summary>
    [Description("Fires when a remote TLS party requests a client certificate.")]
  public event OnTLSCertNeededHandler OnTLSCertNeeded;
  public delegate void OnTLSCertNeededHandler(object sender, OcspmanagerTLSCertNeededEventArgs e);

    /// <summary>This event is fired upon receipt of the TLS server's certificate, allowing the user to control its acceptance.</summary>
    [Description("This event is fired upon receipt of the TLS server's certificate, allowing the user to control its acceptance.")]
  public event OnTLSCertValidateHandler OnTLSCertValidate;
  public delegate void OnTLSCertValidateHandler(object sender, OcspmanagerTLSCertValidateEventArgs e);

    /// <summary>Fires when a TLS handshake with Host successfully completes.</summary>
    [Description("Fires when a TLS handshake with Host successfully completes.")]
  public event OnTLSEstablishedHandler OnTLSEstablished;
  public delegate void OnTLSEstablishedHandler(object sender, OcspmanagerTLSEstablishedEventArgs e);

    /// <summary>Fires when a new TLS handshake is initiated, before the handshake commences.</summary>
    [Description("Fires when a new TLS handshake is initiated, before the handshake commences.")]
  public event OnTLSHandshakeHandler OnTLSHandshake;
  public delegate void OnTLSHandshakeHandler(object sender, OcspmanagerTLSHandshakeEventArgs e);

    /// <summary>Notifies the application about the PSK key exchange.</summary>
    [Description("Notifies the application about the PSK key exchange.")]
  public event OnTLSPSKHandler OnTLSPSK;
  public delegate void OnTLSPSKHandler(object sender, OcspmanagerTLSPSKEventArgs e);

    /// <summary>Reports the graceful closure of a TLS connection.</summary>
    [Description("Reports the graceful closure of a TLS connection.")]
  public event OnTLSShutdownHandler OnTLSShutdown;
  public delegate void OnTLSShutdownHandler(object sender, OcspmanagerTLSShutdownEventArgs e);

    /// <summary>If set to a valid Control, all event calls are synchronized through it.</summary>
    [DefaultValue(null)]
    [Description("If set to a valid Control, all event calls are synchronized through it.")]
    [Browsable(true)]
  public Control InvokeThrough {
      get{ return invoker; }
      set{ invoker = value; }  
    }
  private Control invoker;

    /// <summary>Gets or sets an object that can be used to synchronize access to this component.</summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Description("Gets or sets an object that can be used to synchronize access to this component.")]
    public object SyncRoot {
     get { return (obj as sbx220w.zp).O(); }
     set { (obj as sbx220w.zp).a(value); }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
	public void FireSupercoreIntercept(int opId, string id, object sbbObj) {
		object q;
		// With no subscriber, no event args are built and nothing is marshalled.
		if (OnSupercoreIntercept == null) return;
		OcspmanagerSupercoreInterceptEventArgs e = new OcspmanagerSupercoreInterceptEventArgs();
		// Charset is internal, so handlers cannot read it.
		e.Charset = obj.IP(); e._opId = opId; e._id = id; e._obj = sbbObj;
		try {
			// InvokeRequired is false while the control has no handle yet. In that case the
			// handler runs directly on the calling thread, not the control's thread.
			if ((invoker != null) && invoker.InvokeRequired) {
				lock (q = syncObj) {
					// The lock on syncObj is held until the marshalled call completes, so events
					// raised from several threads reach the control one at a time. EndInvoke
					// rethrows an exception raised by the handler on the control's thread, which
					// sends it into the catch below like a direct call.
					IAsyncResult ar = invoker.BeginInvoke(OnSupercoreIntercept, new object []{this, e});
					while (!ar.IsCompleted) sbx220w.zz.H(syncObj, 10);
					invoker.EndInvoke(ar);
				}
				return;
			}
			OnSupercoreIntercept(this, e);
		} catch(Exception ex) {
		// A failing handler is wrapped with error code -1 and a prefixed message. It is reported
		// to OnError, if subscribed, and then handed to obj; it is not rethrown from this method.
		sbx220w.zi osex = new sbx220w.zi(ex, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + ex.Message);
		if (OnError != null) {
			OcspmanagerErrorEventArgs en = new OcspmanagerErrorEventArgs();
			en._ErrorCode = osex.p(); en._Description = osex.W();
			// OnError is called directly, not through InvokeThrough, so it runs on the thread that
			// raised the failed event.
			OnError(this, en);
		}
		obj.f(osex);
		}
	}

    [EditorBrowsable(EditorBrowsableState.Never)]
	public void FireError(int errorCode, string description) {
		object q;
		if (OnError == null) return;
		OcspmanagerErrorEventArgs e = new OcspmanagerErrorEventArgs();
		e.Charset = obj.IP(); e._ErrorCode = errorCode; e._Description = description;
		try {
			if ((invoker != null) && invoker.InvokeRequired) {
				lock (q = syncObj) {
					IAsyncResult ar = invoker.BeginInvoke(OnError, new object []{this, e});
					while (!ar.IsCompleted) sbx220w.zz.H(syncObj, 10);
					invoker.EndInvoke(ar);
				}
				return;
			}
			OnError(this, e);
		} catch(Exception ex) {
		// A throwing OnError handler is not reported through OnError again, so it cannot re-enter
		// this method without end.
		sbx220w.zi osex = new sbx220w.zi(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
		obj.f(osex);
		}
	}

    [EditorBrowsable(EditorBrowsableState.Never)]
	public void FireNotification(string eventID, string eventParam) {
		object q;
		if (OnNotification == null) return;
		OcspmanagerNotificationEventArgs e = new OcspmanagerNotificationEventArgs();
		e.Charset = obj.IP(); e._EventID = eventID; e._EventParam = eventParam;
		try {
			if ((invoker != null) && invoker.InvokeRequired) {
				lock (q = syncObj) {
					IAsyncResult ar = invoker.BeginInvoke(OnNotification, new object []{this, e});
					while (!ar.IsCompleted) sbx220w.zz.H(syncObj, 10);
					invoker.EndInvoke(ar);
				}
				return;
			}
			OnNotification(this, e);
		} catch(Exception ex) {
		sbx220w.zi osex = new sbx220w.zi(ex, -1, "An unhandled error occurred in the Notification event handler: " + ex.Message);
		if (OnError != null) {
			OcspmanagerErrorEventArgs en = new OcspmanagerErrorEventArgs();
			en._ErrorCode = osex.p(); en._Description = osex.W();
			OnError(this, en);
		}
		obj.f(osex);
		}
	}

    [EditorBrowsable(EditorBrowsableState.Never)]
	public void FireTLSCertNeeded(string host, string CANames) {
		object q;
		if (OnTLSCertNeeded == null) return;
		OcspmanagerTLSCertNeededEventArgs e = new OcspmanagerTLSCertNeededEventArgs();
		e.Charset = obj.IP(); e._Host = host; e._CANames = CANames;
		try {
			if ((invoker != null) && invoker.InvokeRequired) {
				lock (q = syncObj) {
					IAsyncResult ar = invoker.BeginInvoke(OnTLSCertNeeded, new object []{this, e});
					while (!ar.IsCompleted) sbx220w.zz.H(syncObj, 10);
					invoker.EndInvoke(ar);
				}
				return;
			}
			OnTLSCertNeeded(this, e);
		} catch(Exception ex) {
		sbx220w.zi osex = new sbx220w.zi(ex, -1, "An unhandled error occurred in the TLSCertNeeded event handler: " + ex.Message);
		if (OnError != null) {
			OcspmanagerErrorEventArgs en = new OcspmanagerErrorEventArgs();
			en._ErrorCode = osex.p(); en._Description = osex.W();
			OnError(this, en);
		}
		obj.f(osex);
		}
	}

    [EditorBrowsable(EditorBrowsableState.Never)]
	public void FireTLSCertValidate(string serverHost, string serverIP, bool[] accept) {
		object q;
		if (OnTLSCertValidate == null) return;
		OcspmanagerTLSCertValidateEventArgs e = new OcspmanagerTLSCertValidateEventArgs();
		e.Charset = obj.IP(); e._ServerHost = serverHost; e._ServerIP = serverIP; e._Accept = accept[0];
		try {
			if ((invoker != null) && invoker.InvokeRequired) {
				lock (q = syncObj) {
					IAsyncResult ar = invoker.BeginInvoke(OnTLSCertValidate, new object []{this, e});
					while (!ar.IsCompleted) sbx220w.zz.H(syncObj, 10);
					invoker.EndInvoke(ar);
				}
			} else {
			OnTLSCertValidate(this, e);
			}
		} catch(Exception ex) {
		sbx220w.zi osex = new sbx220w.zi(ex, -1, "An unhandled error occurred in the TLSCertValidate event handler: " + ex.Message);
		if (OnError != null) {
			OcspmanagerErrorEventArgs en = new OcspmanagerErrorEventArgs();
			en._ErrorCode = osex.p(); en._Description = osex.W();
			OnError(this, en);
		}
		obj.f(osex);
		}
	// The single-element array works as an out parameter. The handler's Accept is copied back even
	// when the handler threw, because this line sits after the catch. With no subscriber the
	// method returned early and accept[0] keeps the caller's value.
	accept[0] = e._Accept;
	}

    [EditorBrowsable(EditorBrowsableState.Never)]
	public void FireTLSEstablished(string host, string version, string ciphersuite, byte[] connectionId, bool[] abort) {
		object q;
		if (OnTLSEstablished == null) return;
		OcspmanagerTLSEstablishedEventArgs e = new OcspmanagerTLSEstablishedEventArgs();
		e.Charset = obj.IP(); e._Host = host; e._Version = version; e._Ciphersuite = ciphersuite; e._ConnectionId = connectionId; e._Abort = abort[0];
		try {
			if ((invoker != null) && invoker.InvokeRequired) {
				lock (q = syncObj) {
					IAsyncResult ar = invoker.BeginInvoke(OnTLSEstablished, new object []{this, e});
					while (!ar.IsCompleted) sbx220w.zz.H(syncObj, 10);
					invoker.EndInvoke(ar);
				}
			} else {
			OnTLSEstablished(this, e);
			}
		} catch(Exception ex) {
		sbx220w.zi osex = new sbx220w.zi(ex, -1, "An unhandled error occurred in the TLSEstablished event handler: " + ex.Message);
		if (OnError != null) {
			OcspmanagerErrorEventArgs en = new OcspmanagerErrorEventArgs();
			en._ErrorCode = osex.p(); en._Description = osex.W();
			OnError(this, en);
		}
		obj.f(osex);
		}
	// Same write-back for Abort. It is reached on both the marshalled and the direct path because
	// this method uses else instead of an early return.
	abort[0] = e._Abort;
	}

    [EditorBrowsable(EditorBrowsableState.Never)]
	public void FireTLSHandshake(string host, bool[] abort) {
		object q;
		if (OnTLSHandshake == null) return;
		OcspmanagerTLSHandshakeEventArgs e = new OcspmanagerTLSHandshakeEventArgs();
		e.Charset = obj.IP(); e._Host = host; e._Abort = abort[0];
		try {
			if ((invoker != null) && invoker.InvokeRequired) {
				lock (q = syncObj) {
					IAsyncResult ar = invoker.BeginInvoke(OnTLSHandshake, new object []{this, e});
					while (!ar.IsCompleted) sbx220w.zz.H(syncObj, 10);
					invoker.EndInvoke(ar);
				}
			} else {
			OnTLSHandshake(this, e);
			}
		} catch(Exception ex) {
		sbx220w.zi osex = new sbx220w.zi(ex, -1, "An unhandled error occurred in the TLSHandshake event handler: " + ex.Message);
		if (OnError != null) {
			OcspmanagerErrorEventArgs en = new OcspmanagerErrorEventArgs();
			en._ErrorCode = osex.p(); en._Description = osex.W();
			OnError(this, en);
		}
		obj.f(osex);
		}
	// Same write-back as in FireTLSEstablished. A handler that set Abort before throwing still
	// aborts.
	abort[0] = e._Abort;
	}

    [EditorBrowsable(EditorBrowsableState.Never)]
	public void FireTLSPSK(string host, string hint) {
		object q;
		if (OnTLSPSK == null) return;
		OcspmanagerTLSPSKEventArgs e = new OcspmanagerTLSPSKEventArgs();
		e.Charset = obj.IP(); e._Host = host; e._Hint = hint;
		try {
			if ((invoker != null) && invoker.InvokeRequired) {
				lock (q = syncObj) {
					IAsyncResult ar = invoker.BeginInvoke(OnTLSPSK, new object []{this, e});
					while (!ar.IsCompleted) sbx220w.zz.H(syncObj, 10);
					invoker.EndInvoke(ar);
				}
				return;
			}
			OnTLSPSK(this, e);
		} catch(Exception ex) {
		sbx220w.zi osex = new sbx220w.zi(ex, -1, "An unhandled error occurred in the TLSPSK event handler: " + ex.Message);
		if (OnError != null) {
			OcspmanagerErrorEventArgs en = new OcspmanagerErrorEventArgs();
			en._ErrorCode = osex.p(); en._Description = osex.W();
			OnError(this, en);
		}
		obj.f(osex);
		}
	}

    [EditorBrowsable(EditorBrowsableState.Never)]
	public void FireTLSShutdown(string host) {
		object q;
		if (OnTLSShutdown == null) return;
		OcspmanagerTLSShutdownEventArgs e = new OcspmanagerTLSShutdownEventArgs();
		e.Charset = obj.IP(); e._Host = host;
		try {
			if ((invoker != null) && invoker.InvokeRequired) {
				lock (q = syncObj) {
					IAsyncResult ar = invoker.BeginInvoke(OnTLSShutdown, new object []{this, e});
					while (!ar.IsCompleted) sbx220w.zz.H(syncObj, 10);
					invoker.EndInvoke(ar);
				}
				return;
			}
			OnTLSShutdown(this, e);
		} catch(Exception ex) {
		sbx220w.zi osex = new sbx220w.zi(ex, -1, "An unhandled error occurred in the TLSShutdown event handler: " + ex.Message);
		if (OnError != null) {
			OcspmanagerErrorEventArgs en = new OcspmanagerErrorEventArgs();
			en._ErrorCode = osex.p(); en._Description = osex.W();
			OnError(this, en);
		}
		obj.f(osex);
		}
	}




    /// <summary>
    ///The certificates that must be rejected as trust anchors.
    ///
    ///</summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Browsable(false)]
    [Description("The certificates that must be rejected as trust anchors.")]
    [Category("OCSPManager")]
    public CertificateList BlockedCertificates 
	{ 
		get { 
			try {
				sbx220w.QnT tmp;
				tmp = (obj as sbx220w.QOT).J();
				// Each read wraps the inner list in a new CertificateList, so two reads never
				// return the same reference. A null inner list gives null. Collection properties
				// raise SecureBlackboxException, while single-object properties raise
				// SecureBlackboxOcspmanagerException, so catching only the latter misses these
				// errors.
				return tmp != null ? new CertificateList(tmp, false, 0) : null; 
			} catch (sbx220w.zi ex) { throw new SecureBlackboxException(ex); }
		} 
		set { 
			try {
				// A null value is passed on as null rather than rejected.
				obj.QG(value != null ? ((sbx220w.QnT) value.GetUnderlyingObject()) : null );
			} catch (sbx220w.zi ex) { throw new SecureBlackboxException(ex); }
		} 
	} 

    /// <summary>
    ///The Certificate Authority (CA) certificate of the responder.
    ///
    ///</summary>
    ///<remarks>
    ///Set this property to the certificate which should be used to verify responder's digital signature. OCSPManager will attempt to locate this certificate in the intermediates contained in the OCSP response. It's recommended either to set this property or to include the right certificate into <see cref="KnownCertificates"/> colection.
    ///
    ///</remarks>
    [Category("OCSPManager")]
    [Description("The Certificate Authority (CA) certificate of the responder.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    public Certificate CACertificate 
	{ 
		get { 
			try {
				sbx220w.Qnc tmp;
				tmp = obj.Q();
				// Each read returns a new Certificate wrapper, or null when none is set.
				return tmp != null ? new Certificate(tmp) : null; 
			} catch (sbx220w.zi ex) { throw new SecureBlackboxOcspmanagerException(ex); }
		} 
		set { 
			try {
				obj.J(	value	!= null ? value.Unwrap() : null);
			} catch (sbx220w.zi ex) { throw new SecureBlackboxOcspmanagerException(ex); }
		} 
	} 

	[EditorBrowsable(EditorBrowsableState.Never)]
	private bool ShouldSerializeCACertificate() {
		// This reads the property, so an inner failure during designer serialization surfaces as
		// SecureBlackboxOcspmanagerException.
		return !(this.CACertificate == null);
	}

    /// <summary>
    ///The certificate a status for which needs to be checked.
    ///
    ///</summary>
    [Category("OCSPManager")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    [Description("The certificate a status for which needs to be checked.")]
    public Certificate Certificate 
	{ 
		get { 
			try {
				sbx220w.Qnc tmp;
				tmp = obj.f();
				return tmp != null ? new Certificate(tmp) : null; 
			} catch (sbx220w.zi ex) { throw new SecureBlackboxOcspmanagerException(ex); }
		} 
		set { 
			try {
				obj.Y(	value	!= null ? value.Unwrap() : null);
			} catch (sbx220w.zi ex) { throw new SecureBlackboxOcspmanagerException(ex); }
		} 
	} 

	[EditorBrowsable(EditorBrowsableState.Never)]
	private bool ShouldSerializeCertificate() {
		// This reads the property, so an inner failure during designer serialization surfaces as
		// SecureBlackboxOcspmanagerException.
		return !(this.Certificate == null);
	}

    /// <summary>
    ///The TLS client certificate chain.
    ///
    ///</summary>
    ///<remarks>
    ///Use this property to provide the TLS implementation with the client's certificate chain.
    ///The chain must be sorted in the order of increasing seniority, leaf certificate must be first and the root certificate must be the last in the list.
    ///</remarks>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Browsable(false)]
    [Description("The TLS client certificate chain.")]
    [Category("OCSPManager")]
    public CertificateList ClientChain 
	{ 
		get { 
			try {
				sbx220w.QnT tmp;
				tmp = obj.p();
				return tmp != null ? new CertificateList(tmp, false, 0) : null; 
			} catch (sbx220w.zi ex) { throw new SecureBlackboxException(ex); }
		} 
		set { 
			try {
				obj.Qf(value != null ? ((sbx220w.QnT) value.GetUnderlyingObject()) : null );
			} catch (sbx220w.zi ex) { throw new SecureBlackboxException(ex); }
		} 
	} 

    /// <summary>
    ///Returns the details of the underlying network connection.
    ///
    ///</summary>
    ///<remarks>
    ///This property provides read-only access to the details of the network connection, such as local/remote address and port and negotiated TLS version.
    ///</remarks>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [ReadOnly(true)]
    [Browsable(false)]
    [Description("Returns the details of the underlying network connection.")]
    [Category("OCSPManager")]
    public ConnectionInfo ConnectionInfo 
	{ 
		get { 
			try {
				sbx220w.QQr tmp;
				tmp = obj.Qy();
				return tmp != null ? new ConnectionInfo(tmp) : null; 
			} catch (sbx220w.zi ex) { throw new SecureBlackboxOcspmanagerException(ex); }
		} 
	} 

	[EditorBrowsable(EditorBrowsableState.Never)]
	private bool ShouldSerializeConnectionInfo() {
		// Always false, because the connection details are read-only and must not be written into
		// designer code.
		return false;
	}

    /// <summary>
    ///OCSP response entries.
    ///
    ///</summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Browsable(false)]
    [Description("OCSP response entries.")]
    [Category("OCSPManager")]
    public CRLEntryInfoList Entries 
	{ 
		get { 
			try {
				sbx220w.bs tmp;
				tmp = obj.i();
				return tmp != null ? new CRLEntryInfoList(tmp, false, 0) : null; 
			} catch (sbx220w.zi ex) { throw new SecureBlackboxException(ex); }
		} 
		set { 
			try {
				obj.S(value != null ? ((sbx220w.bs) value.GetUnderlyingObject()) : null );
			} catch (sbx220w.zi ex) { throw new SecureBlackboxException(ex); }
		} 
	} 

    /// <summary>
    ///Additional certificates for chain validation.
    ///
    ///</summary>
    ///<remarks>
    ///Assign any intermediate certificates and responder's certificate to this property to avoid retrieving them from the online 
    ///sources and to include in validation process during certificate chain construction. <see cref="TrustedCertificates"/> can be set with the certificates that must 
    ///be treated as trust anchors.
    ///
    ///</remarks>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Browsable(false)]
    [Description("Additional certificates for chain validation.")]
    [Category("OCSPManager")]
    public CertificateList KnownCertificates 
	{ 
		get { 
			try {
				sbx220w.QnT tmp;
				tmp = obj.K();
				return tmp != null ? new CertificateList(tmp, false, 0) : null; 
			} catch (sbx220w.zi ex) { throw new SecureBlackboxException(ex); }
		} 
		set { 
			try {
				obj.QO(value != null ? ((sbx220w.QnT) value.GetUnderlyingObject()) : null );
			} catch (sbx220w.zi ex) { throw new SecureBlackboxException(ex); }
		} 
	} 

    /// <summary>
    ///Additional CRLs for chain validation.
    ///
    ///</summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Browsable(false)]
    [Description("Additional CRLs for chain validation.")]
    [Category("OCSPManager")]
    public CRLList KnownCRLs 
	{ 
		get { 
			try {
				sbx220w.Qnv tmp;
				tmp = obj.a();
				return tmp != null ? new CRLList(tmp, false, 0) : null; 
			} catch (sbx220w.zi ex) { throw new SecureBlackboxException(ex); }
		} 
		set { 
			try {
				obj.Qw(value != null ? ((sbx220w.Qnv) value.GetUnderlyingObject()) : null );
			} catch (sbx220w.zi ex) { throw new SecureBlackboxException(ex); }
		} 
	} 

    /// <summary>
    ///Additional OCSP responses for chain validation.
    ///
    ///</summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Browsable(false)]
    [Description("Additional OCSP responses for chain validation.")]
    [Category("OCSPManager")]
    public OCSPResponseList KnownOCSPs 
	{ 
		get { 
			try {
				sbx220w.QnH tmp;
				tmp = obj.H();
				return tmp != null ? new OCSPResponseList(tmp, false, 0) : null; 
			} catch (sbx220w.zi ex) { throw new SecureBlackboxException(ex); }
		} 
		set { 
			try {
				obj.Qr(value != null ? ((sbx220w.QnH) value.GetUnderlyingObject()) : null );
			} catch (sbx220w.zi ex) { throw new SecureBlackboxException(ex); }
		} 
	} 

    /// <summary>
    ///Contains information about the OCSP response.
    ///
    ///</summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    [Description("Contains information about the OCSP response.")]
    [Category("OCSPManager")]
    public OCSPResponse OCSPResponse 
	{ 
		get { 
			try {
				sbx220w.Qna tmp;
				tmp = obj.M();
				return tmp != null ? new OCSPResponse(tmp) : null; 
			} catch (sbx220w.zi ex) { throw new SecureBlackboxOcspmanagerException(ex); }
		} 
		set { 
			try {
				obj.K(	value	!= null ? value.Unwrap() : null);
			} catch (sbx220w.zi ex) { throw new SecureBlackboxOcspmanagerException(ex); }
		} 
	} 

	[EditorBrowsable(EditorBrowsableState.Never)]
	private bool ShouldSerializeOCSPResponse() {
		// Serialized only while a response is present, and reading it may throw
		// SecureBlackboxOcspmanagerException.
		return !(this.OCSPResponse == null);
	}

    /// <summary>
    ///The proxy server settings.
    ///
    ///</summary>
    ///<remarks>
    ///Use fields of this property to query and control the Proxy's values or to specify the custom authentication scheme.
    ///</remarks>
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [ReadOnly(true)]
    [Description("The proxy server settings.")]
    [Category("OCSPManager")]
    public ProxySettings Proxy 
	{ 
		get { 
			try {
				sbx220w.Dv tmp;
				tmp = obj.b();
				return tmp != null ? new ProxySettings(tmp) : null; 
			} catch (sbx220w.zi ex) { throw new SecureBlackboxOcspmanagerException(ex); }
		} 
	} 

	[EditorBrowsable(EditorBrowsableState.Never)]
	private bool ShouldSerializeProxy() {
		// Always false. Proxy has no setter and is changed through its fields at run time.
		return false;
	}

    /// <summary>
    ///The TLS server's certificate chain.
    ///
    ///</summary>
    /// <remarks>
    ///Use this property to read the TLS server's certificate chain after completion of the TLS handshake, usually during the call 
    ///to <see cref="OnTLSCertValidate"/> event.
    ///
    ///The chain is sorted in the order of increasing seniority, leaf certificate is first and the root certificate is the last in the list.
    ///</remarks>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Browsable(false)]
    [Description("The TLS server's certificate chain.")]
    [Category("OCSPManager")]
    public CertificateList ServerChain 
	{ 
		get { 
			try {
				sbx220w.QnT tmp;
				tmp = obj.E();
				// Unlike the other lists this has no setter, and it passes true as the second
				// wrapper argument. It is meant to be read after the handshake, typically from
				// OnTLSCertValidate.
				return tmp != null ? new CertificateList(tmp, true, 0) : null; 
			} catch (sbx220w.zi ex) { throw new SecureBlackboxException(ex); }
		} 
	} 

    /// <summary>
    ///Manages network connection settings.
    ///
    ///</summary>
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [ReadOnly(true)]
    [Description("Manages network connection settings.")]
    [Category("OCSPManager")]
    public SocketSettings SocketSettings 
	{ 
		get { 
			try {
				sbx220w.Db tmp;
				tmp = (obj as sbx220w.QOT).i();
				return tmp != null ? new SocketSettings(tmp) : null; 
			} catch (sbx220w.zi ex) { throw new SecureBlackboxOcspmanagerException(ex); }
		} 
	} 

	[EditorBrowsable(EditorBrowsableState.Never)]
	private bool ShouldSerializeSocketSettings() {
		// Always false. SocketSettings has no setter and is changed through its fields.
		return false;
	}

    /// <summary>
    ///Manages TLS layer settings.
    ///
    ///</summary>
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [ReadOnly(true)]
    [Description("Manages TLS layer settings.")]
    [Category("OCSPManager")]
    public TLSSettings TLSSettings 
	{ 
		get { 
			try {
				sbx220w.zQ tmp;
				tmp = obj.x();
				return tmp != null ? new TLSSettings(tmp) : null; 
			} catch (sbx220w.zi ex) { throw new SecureBlackboxOcspmanagerException(ex); }
		} 
	} 

	[EditorBrowsable(EditorBrowsableState.Never)]
	private bool ShouldSerializeTLSSettings() {
		// Always false. TLSSettings has no setter and is changed through its fields.
		return false;
	}

    /// <summary>
    ///A list of trusted certificates for chain validation.
    ///
    ///</summary>
    ///<remarks>
    ///This property can contain a list of certificates that must be treated as trust anchors.
    ///</remarks>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Browsable(false)]
    [Description("A list of trusted certificates for chain validation.")]
    [Category("OCSPManager")]
    public CertificateList TrustedCertificates 
	{ 
		get { 
			try {
				sbx220w.QnT tmp;
				tmp = obj.U();
				return tmp != null ? new CertificateList(tmp, false, 0) : null; 
			} catch (sbx220w.zi ex) { throw new SecureBlackboxException(ex); }
		} 
		set { 
			try {
				obj.Qn(value != null ? ((sbx220w.QnT) value.GetUnderlyingObject()) : null );
			} catch (sbx220w.zi ex) { throw new SecureBlackboxException(ex); }
		} 
	} 

    /// <summary>
    ///Reserved.
    ///
    ///</summary>
    [Browsable(true)]
    [DefaultValue(false)]
    [Description("Reserved.")]
    [Category("OCSPManager")]
    public bool FIPSMode 
	{ 
		get { 
			try {
				// The constructor sets this to false through obj.d(false).
				return obj.d();
			} catch (sbx220w.zi ex) { throw new SecureBlackboxOcspmanagerException(ex); }
		} 
		set { 
			try {
				obj.d(	value	);
			} catch (sbx220w.zi ex) { throw new SecureBlackboxOcspmanagerException(ex); }
		} 
	} 


    #endregion
  #endregion


  #region Methods
    /// <summary>
    ///Returns configuration data for the component.
    ///
    ///</summary>
    /// <param name="configurationString">Component configuration option end-user wants to query.</param>
    public string Config (string configurationString) {
		if (!rtk_pass)  {
// This runs on the first call when the constructor did not set rtk_pass; rtk may still be null
// here. If this call throws, the flag stays false and the next call tries again.
sbx220w.f.L(267, typeof(Ocspmanager), rtk);
		rtk_pass = true;
		}
      // "NodeID" is answered here and never reaches the inner object.
      if (configurationString == "NodeID") { return sbx220w.r.A(); }
      try { return (obj as sbx220w.zp).S(configurationString); }
      catch (sbx220w.zi ex) {
throw new SecureBlackboxOcspmanagerException(ex);
      }
  }

    /// <summary>
    ///Performs a miscellaneous action.
    ///
    ///</summary>
    ///<remarks>
    ///This method is provided to allow performing various additional actions depending on the class (state permitting). Consult 
    ///the documentation for more information about specific ActionID values supported.
    ///</remarks>
    /// <param name="actionID">ID of the action.</param>
    /// <param name="actionParams">Action-specific parameters.</param>
    public string DoAction (string actionID, string actionParams) {
		if (!rtk_pass)  {
sbx220w.f.L(267, typeof(Ocspmanager), rtk);
		rtk_pass = true;
		}
    try {
return obj.kA(actionID, actionParams);
    }
    catch (sbx220w.zi ex) {
throw new SecureBlackboxOcspmanagerException(ex);
    }
  }

    /// <summary>
    ///Returns index of entry for the specified certificate serial number.
    ///
    ///</summary>
    ///<remarks>
    ///This method returns index of entry in the <see cref="Entries"/> collection for the certificate with specified serial number.
    ///</remarks>
    /// <param name="serialNumber">Certificate's serial number to search entry for.</param>
    public int GetCertEntryIndex (byte[] serialNumber) {
		if (!rtk_pass)  {
sbx220w.f.L(267, typeof(Ocspmanager), rtk);
		rtk_pass = true;
		}
    try {
return obj.g(serialNumber);
    }
    catch (sbx220w.zi ex) {
throw new SecureBlackboxOcspmanagerException(ex);
    }
  }

    /// <summary>
    ///Loads OCSP response from a byte array.
    ///
    ///</summary>
    ///<remarks>
    ///This method fills in the fields of this class with values from a previously saved OCSP response data.
    ///</remarks>
    /// <param name="respBytes">A byte array containing OCSP response data.</param>
    public void LoadFromBytes (byte[] respBytes) {
		if (!rtk_pass)  {
sbx220w.f.L(267, typeof(Ocspmanager), rtk);
		rtk_pass = true;
		}
    try {
// Inner failures reach the caller as SecureBlackboxOcspmanagerException, as in every method of
// this region.
obj.p(respBytes);
    }
    catch (sbx220w.zi ex) {
throw new SecureBlackboxOcspmanagerException(ex);
    }
  }

    /// <summary>
    ///Loads OCSP response from a stream.
    ///
    ///</summary>
    ///<remarks>
    ///This method fills in the fields of this class with values from a previously saved OCSP response data, pointed by the <paramref name="stream"/> parameter.
    ///</remarks>
    /// <param name="stream">The source stream.</param>
    public void LoadFromStream (System.IO.Stream stream) {
		if (!rtk_pass)  {
sbx220w.f.L(267, typeof(Ocspmanager), rtk);
		rtk_pass = true;
		}
    try {
obj.l(stream);
    }
    catch (sbx220w.zi ex) {
throw new SecureBlackboxOcspmanagerException(ex);
    }
  }

    /// <summary>
    ///Requests the OCSP response.
    ///
    ///</summary>
    ///<remarks>
    ///This method requests the OCSP response and fills in the response fields of the class.
    ///</remarks>
    public bool Request () {
		if (!rtk_pass)  {
sbx220w.f.L(267, typeof(Ocspmanager), rtk);
		rtk_pass = true;
		}
    try {
return obj.J();
    }
    catch (sbx220w.zi ex) {
throw new SecureBlackboxOcspmanagerException(ex);
    }
  }

    /// <summary>
    ///Saves OCSP response to an array.
    ///
    ///</summary>
    ///<remarks>
    ///This method saves the previously loaded or requested OCSP response data to an array in DER format.
    ///</remarks>
    public byte[] SaveToBytes () {
		if (!rtk_pass)  {
sbx220w.f.L(267, typeof(Ocspmanager), rtk);
		rtk_pass = true;
		}
    try {
return obj.n();
    }
    catch (sbx220w.zi ex) {
throw new SecureBlackboxOcspmanagerException(ex);
    }
  }

    /// <summary>
    ///Saves OCSP response to a disk file.
    ///
    ///</summary>
    ///<remarks>
    ///This method saves the previously loaded or requested OCSP response data to a file in DER format.
    ///</remarks>
    /// <param name="filename">Path to the file where OCSP response data should be saved to.</param>
    public void SaveToFile (string filename) {
		if (!rtk_pass)  {
sbx220w.f.L(267, typeof(Ocspmanager), rtk);
		rtk_pass = true;
		}
    try {
obj.E(filename);
    }
    catch (sbx220w.zi ex) {
throw new SecureBlackboxOcspmanagerException(ex);
    }
  }

    /// <summary>
    ///Saves OCSP response to a stream.
    ///
    ///</summary>
    ///<remarks>
    ///This method saves the previously loaded or requested OCSP response data to a stream <paramref name="stream"/> in DER format. 
    ///Use this method to save the data to an in-memory stream for later retrieval.
    ///</remarks>
    /// <param name="stream">The destination stream.</param>
    public void SaveToStream (System.IO.Stream stream) {
		if (!rtk_pass)  {
sbx220w.f.L(267, typeof(Ocspmanager), rtk);
		rtk_pass = true;
		}
    try {
obj.O(stream);
    }
    catch (sbx220w.zi ex) {
throw new SecureBlackboxOcspmanagerException(ex);
    }
  }

    /// <summary>
    ///Validates the OCSP response.
    ///
    ///</summary>
    ///<remarks>
    ///This method validates the OCSP response signature.
    ///</remarks>
    public int Validate () {
		if (!rtk_pass)  {
sbx220w.f.L(267, typeof(Ocspmanager), rtk);
		rtk_pass = true;
		}
    try {
return obj.Y();
    }
    catch (sbx220w.zi ex) {
throw new SecureBlackboxOcspmanagerException(ex);
    }
  }

  #endregion


  }
    #endregion

}
