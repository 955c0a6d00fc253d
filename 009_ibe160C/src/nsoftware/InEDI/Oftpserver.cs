/*
 * Wraps an internal OFTP server engine as a component that can be placed in a designer container.
 * The constructor creates the engine with a shared lock object, applies default settings and runs
 * a license check. Properties and methods mostly forward to the engine and rethrow its
 * EdiEngineException as a public exception type. The hidden Fire methods each take raw values,
 * build an event-args object, run the subscribed handler (on the InvokeThrough control's thread if
 * needed) and copy any handler changes back into one-element arrays. Runtime methods and the
 * Listening setter each run a one-time key check first if the constructor left the license flag
 * unset.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Web.UI;
using System.Web;
using System.Windows.Forms;
using System.Security.Cryptography.X509Certificates;
using System.Runtime.CompilerServices;
using System.Security.Authentication;
using nsoftware.InEDI;

namespace nsoftware.InEDI {
	/// <summary>
	/// The component's public face: DefaultEvent makes designers pick OnTransfer as the default
	/// event, and LicenseProvider names the provider type that LicenseManager.Validate consults
	/// when the constructor validates this type.
	/// </summary>
	[DefaultEvent("OnTransfer")]
	[LicenseProvider(typeof(OftpserverExtraValues))]
	public class Oftpserver : System.ComponentModel.Component, ibe160C.IJb, ibe160C.Pn {

    /// <summary>
    /// Static slot read first by GetHttpContext; it starts null and GetHttpContextBase is the
    /// fallback when it is null.
    /// </summary>
    private static object httpCtx = null;
    /// <summary>
    /// Engine that almost every member forwards to; members reach it directly or through casts to
    /// ibe160C.um, ibe160C.TcpServerEngine and ibe160C.YO. It stays null if the engine constructor
    /// throws, and MyDispose disposes it.
    /// </summary>
    private ibe160C.OftpServerEngine obj;
    /// <summary>
    /// Lock object handed to the engine at construction and locked by every Fire method while a
    /// handler is marshalled to the InvokeThrough control, so both sides share one monitor.
    /// </summary>
    private object syncObj;
    /// <summary>
    /// Key passed to both LicenseManager.LockContext and UnlockContext; the unlock must use the
    /// same object that locked the context.
    /// </summary>
    private static readonly Object licenseManagerLock = new Object();

    /// <summary>
    /// Runtime key: set from the constructor argument or the RuntimeLicense setter, or filled in
    /// lazily by the RuntimeLicense getter, and passed to the deferred key check.
    /// </summary>
    private string rtk;
    /// <summary>
    /// License object returned by LicenseManager.Validate in the constructor's last branch;
    /// released and cleared by MyDispose.
    /// </summary>
    private System.ComponentModel.License lob;

    /// <summary>
    /// Fallback for GetHttpContext; as shown it returns null.
    /// </summary>
    private static object GetHttpContextBase() {
      return null;
    }

    /// <summary>
    /// Gives the constructor its HTTP-context test: the cached static slot, else the fallback, with
    /// any exception turned into null so the test can't abort construction.
    /// </summary>
    static object GetHttpContext() {
      try {
        return httpCtx ?? GetHttpContextBase();
      } catch { return null; }

    }
		
		/// <summary>
		/// Parameterless form chains to the main constructor with no container and no key; the
		/// casts make the chained overload explicit.
		/// </summary>
		public Oftpserver() : this((System.ComponentModel.IContainer)null, (string)null) { }
		/// <summary>
		/// Key-only form: a non-null key makes the constructor take the explicit-key branch unless
		/// ibe160C.um.T() passes first.
		/// </summary>
		public Oftpserver(string rtk) : this((System.ComponentModel.IContainer)null, rtk) { }

		/// <summary>
		/// Container-only form: the container will hold and dispose the component; no key is
		/// supplied.
		/// </summary>
		public Oftpserver(System.ComponentModel.IContainer container) : this(container, null) { }
    /// <summary>
    /// True once a key check has run or been judged unnecessary. The constructor sets it only in
    /// its first two branches; otherwise the first guarded call runs ibe160C.n.s with the current
    /// rtk (which may be null) and then sets it.
    /// </summary>
    private bool rtk_pass = false;
		/// <summary>
		/// Builds the engine, applies defaults, then picks one of four license branches in order:
		/// the static check, an explicit key, a web runtime, or LicenseManager.Validate.
		/// </summary>
		public Oftpserver(System.ComponentModel.IContainer container, string rtk) {
      // Adding to the container first means the container disposes this component even if later
      // steps fail quietly.
      if (container != null) container.Add(this);
      // Engine setup failures are swallowed, so construction continues with the defaults partly
      // applied, or with obj null if the engine constructor itself threw.
      try {
        // Created before the engine because the engine constructor takes it.
        syncObj = new object();
        obj = new ibe160C.OftpServerEngine(this, syncObj);
        // Same call the DefaultTimeout setter makes; 60 matches that property's DefaultValue
        // attribute.
        obj.b(60);
        // 3305 matches LocalPort's DefaultValue, so the designer does not serialize an unchanged
        // port.
        obj.SetLocalPort(3305);
        // The empty strings for password, SFID and SSID codes match those properties'
        // DefaultValue("") attributes.
        obj.SetServerPassword("");
        obj.SetServerSFIDCode("");
        obj.SetServerSSIDCode("");
        // false matches SSLAuthenticateClients' DefaultValue(false).
        obj.SetSSLAuthenticateClients(false);
      } catch (ibe160C.EdiEngineException ) { }
      // When ibe160C.um.T() returns true the flag is set and no key or license check runs.
      if ((ibe160C.um.T())) {
        rtk_pass = true;
      } else if (rtk != null) {
        this.rtk = rtk;
        // Deferred key check run eagerly here; later guarded members repeat this call only while
        // rtk_pass is false.
        ibe160C.n.s(87, typeof(Oftpserver), rtk);
        rtk_pass = true;
      } else if (Oftpserver.GetHttpContext() != null && System.ComponentModel.LicenseManager.CurrentContext.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime) {
        // Locking on typeof(LicenseManager) serialises this swap of the process-wide
        // CurrentContext with other code locking the same type.
        lock (typeof(LicenseManager)) {
          // Saved so the finally block can restore the caller's context whatever Validate does.
          System.ComponentModel.LicenseContext context = LicenseManager.CurrentContext;
          try {
            // The context is replaced before LockContext because LicenseManager rejects setting
            // CurrentContext while it is locked.
            LicenseManager.CurrentContext = new ibe160C.f();
            LicenseManager.LockContext(licenseManagerLock);
            // The returned license is discarded and any failure swallowed, so this branch never
            // throws and leaves lob null.
            LicenseManager.Validate(typeof(Oftpserver), this);
          } catch (Exception) { }
          finally {
            // Unlock uses the same key as the lock, then the saved context is restored.
            LicenseManager.UnlockContext(licenseManagerLock);
            LicenseManager.CurrentContext = context;
          }
        }
      } else {
        // Design-time and desktop path: LicenseManager.Validate throws a LicenseException when no
        // valid license is found, and that failure ends construction; the license it returns is
        // kept for disposal.
        lob = LicenseManager.Validate(typeof(Oftpserver), this);
      }
		}
		
    /// <summary>
    /// Releases the license first, then the engine. lob is nulled so a second call skips it; obj is
    /// not nulled, so engine Dispose runs on every call.
    /// </summary>
    private void MyDispose() {
			if (lob != null) { lob.Dispose(); lob = null; } if (obj != null) obj.Dispose();
    }

    /// <summary>Runtime license key (derived automatically from the development license).</summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [DefaultValue("")]
    [Category("OFTPServer")]
    [Description("Runtime license key (derived automatically from the development license).")]
    [Browsable(false)]
    public string RuntimeLicense {
      // Returns the stored key if non-empty; otherwise asks ibe160C.n.E for one and caches it,
      // swallowing any failure. The result is never null: a failed lookup gives "".
      get {
        if (!String.IsNullOrEmpty(rtk)) return rtk;
        try {
          int r = 0;
          // The ref argument r is filled by the call and not read afterwards.
          rtk = ibe160C.n.E(87, typeof(Oftpserver), ref r);
        }
        catch (Exception ) { }
        return rtk == null ? "" : rtk;
      }
      // Null or empty values leave the key unchanged. "-" clears it: the first line stores "-" and
      // the second nulls it, so the next get derives a key again.
      set {
        if (!String.IsNullOrEmpty(value)) rtk = value;
        if (value == "-") rtk = null;
      }
    }

    /// <summary>
    /// MyDispose runs inside try so base.Dispose still runs if releasing the engine or license
    /// throws; the disposing flag is not checked, so the same release happens on both paths.
    /// </summary>
    protected override void Dispose(bool disposing) {
      try {
        MyDispose();
      }
      finally {
        base.Dispose(disposing);
      }
    }

		#region Accessors
		
		/// <summary>
		///   Information about the component.
		/// </summary>
		[Editor(typeof(nsoftware.InEDI.AboutOftpserverTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		[Description("Information about the component. Click to visit the product web page.")]
		[DefaultValue("EDI Integrator 2016 - www.edi-vendor.example")]
		[ParenthesizePropertyName(true)]
		public string About {
			// Fixed text for the designer's About entry; the empty setter lets a serialized value
			// load without effect.
			get { return "EDI Integrator 2016 [Build 7259]"; }
			set {}
		}
		#endregion 
		#region Events
		
		/// <summary>
		///   Fired when a client connects.
		/// </summary>
		[Description("Fired when a client connects.")]
    public event Oftpserver.OnAcceptConnectionHandler OnAcceptConnection {
      // Synchronized accessors lock on this instance, so add and remove from different threads
      // don't lose subscriptions; the Fire methods read the backing fields without taking that
      // lock.
      [MethodImpl(MethodImplOptions.Synchronized)]
      add { acceptConnectionHandler += value; }
      [MethodImpl(MethodImplOptions.Synchronized)]
      remove { acceptConnectionHandler -= value; }
    }

		/// <summary>
		///   Fired when the client sends a file.
		/// </summary>
		[Description("Fired when the client sends a file.")]
    public event Oftpserver.OnAcceptFileHandler OnAcceptFile {
      // Handlers may set Accept, Filename, Overwrite, ErrorCode and ErrorDescription on the args;
      // FireAcceptFile copies them back to the caller.
      [MethodImpl(MethodImplOptions.Synchronized)]
      add { acceptFileHandler += value; }
      [MethodImpl(MethodImplOptions.Synchronized)]
      remove { acceptFileHandler -= value; }
    }

		/// <summary>
		///   Fired when a certificate is received from the remote host.
		/// </summary>
		[Description("Fired when a certificate is received from the remote host.")]
    public event Oftpserver.OnCertificateReceivedHandler OnCertificateReceived {
      [MethodImpl(MethodImplOptions.Synchronized)]
      add { certificateReceivedHandler += value; }
      [MethodImpl(MethodImplOptions.Synchronized)]
      remove { certificateReceivedHandler -= value; }
    }

		/// <summary>
		///   Fired immediately after a connection completes (or fails).
		/// </summary>
		[Description("Fired immediately after a connection completes (or fails).")]
    public event Oftpserver.OnConnectedHandler OnConnected {
      [MethodImpl(MethodImplOptions.Synchronized)]
      add { connectedHandler += value; }
      [MethodImpl(MethodImplOptions.Synchronized)]
      remove { connectedHandler -= value; }
    }

		/// <summary>
		///   Fired when a request for connection comes from a remote host.
		/// </summary>
		[Description("Fired when a request for connection comes from a remote host.")]
    public event Oftpserver.OnConnectionRequestHandler OnConnectionRequest {
      // Handlers may set Accept; FireConnectionRequest writes it back into the caller's array.
      [MethodImpl(MethodImplOptions.Synchronized)]
      add { connectionRequestHandler += value; }
      [MethodImpl(MethodImplOptions.Synchronized)]
      remove { connectionRequestHandler -= value; }
    }

		/// <summary>
		///   Fired when a connection is closed.
		/// </summary>
		[Description("Fired when a connection is closed.")]
    public event Oftpserver.OnDisconnectedHandler OnDisconnected {
      [MethodImpl(MethodImplOptions.Synchronized)]
      add { disconnectedHandler += value; }
      [MethodImpl(MethodImplOptions.Synchronized)]
      remove { disconnectedHandler -= value; }
    }

		/// <summary>
		///   Fired every time an end response is received from the client.
		/// </summary>
		[Description("Fired every time an end response is received from the client.")]
    public event Oftpserver.OnEndResponseHandler OnEndResponse {
      // Only FileHash on these args is writable; FireEndResponse copies it back.
      [MethodImpl(MethodImplOptions.Synchronized)]
      add { endResponseHandler += value; }
      [MethodImpl(MethodImplOptions.Synchronized)]
      remove { endResponseHandler -= value; }
    }

		/// <summary>
		///   Fired when a file finishes transferring.
		/// </summary>
		[Description("Fired when a file finishes transferring.")]
    public event Oftpserver.OnEndTransferHandler OnEndTransfer {
      // Handlers may change SendEndResponse; FireEndTransfer writes it back.
      [MethodImpl(MethodImplOptions.Synchronized)]
      add { endTransferHandler += value; }
      [MethodImpl(MethodImplOptions.Synchronized)]
      remove { endTransferHandler -= value; }
    }

		/// <summary>
		///   Information about errors during data delivery.
		/// </summary>
		[Description("Information about errors during data delivery.")]
    public event Oftpserver.OnErrorHandler OnError {
      // Besides reporting engine errors, this handler receives exceptions thrown by the other
      // events' handlers, which the Fire methods wrap before passing them on.
      [MethodImpl(MethodImplOptions.Synchronized)]
      add { errorHandler += value; }
      [MethodImpl(MethodImplOptions.Synchronized)]
      remove { errorHandler -= value; }
    }

		/// <summary>
		///   Fired when any protocol level communication occurs.
		/// </summary>
		[Description("Fired when any protocol level communication occurs.")]
    public event Oftpserver.OnPITrailHandler OnPITrail {
      [MethodImpl(MethodImplOptions.Synchronized)]
      add { piTrailHandler += value; }
      [MethodImpl(MethodImplOptions.Synchronized)]
      remove { piTrailHandler -= value; }
    }

		/// <summary>
		///   Fired when the component is ready to send data.
		/// </summary>
		[Description("Fired when the component is ready to send data.")]
    public event Oftpserver.OnReadyToSendHandler OnReadyToSend {
      [MethodImpl(MethodImplOptions.Synchronized)]
      add { readyToSendHandler += value; }
      [MethodImpl(MethodImplOptions.Synchronized)]
      remove { readyToSendHandler -= value; }
    }

		/// <summary>
		///   Fired when the client presents its credentials to the server.
		/// </summary>
		[Description("Fired when the client presents its credentials to the server.")]
    public event Oftpserver.OnSSLClientAuthenticationHandler OnSSLClientAuthentication {
      // Handlers may set Accept to accept or reject the client certificate;
      // FireSSLClientAuthentication writes it back.
      [MethodImpl(MethodImplOptions.Synchronized)]
      add { sslClientAuthenticationHandler += value; }
      [MethodImpl(MethodImplOptions.Synchronized)]
      remove { sslClientAuthenticationHandler -= value; }
    }

		/// <summary>
		///   Shows the progress of the secure connection.
		/// </summary>
		[Description("Shows the progress of the secure connection.")]
    public event Oftpserver.OnSSLStatusHandler OnSSLStatus {
      [MethodImpl(MethodImplOptions.Synchronized)]
      add { sslStatusHandler += value; }
      [MethodImpl(MethodImplOptions.Synchronized)]
      remove { sslStatusHandler -= value; }
    }

		/// <summary>
		///   Fired when a document starts transferring.
		/// </summary>
		[Description("Fired when a document starts transferring.")]
    public event Oftpserver.OnStartTransferHandler OnStartTransfer {
      // Handlers may replace LocalFile; FireStartTransfer writes the new path back.
      [MethodImpl(MethodImplOptions.Synchronized)]
      add { startTransferHandler += value; }
      [MethodImpl(MethodImplOptions.Synchronized)]
      remove { startTransferHandler -= value; }
    }

		/// <summary>
		///   Fired while a document transfers (delivers document).
		/// </summary>
		[Description("Fired while a document transfers (delivers document).")]
    public event Oftpserver.OnTransferHandler OnTransfer {
      [MethodImpl(MethodImplOptions.Synchronized)]
      add { transferHandler += value; }
      [MethodImpl(MethodImplOptions.Synchronized)]
      remove { transferHandler -= value; }
    }

    //runtime events

    private Oftpserver.OnAcceptConnectionHandler acceptConnectionHandler;
    /// <summary>
    /// Backing delegates for the events above; each stays null until a handler is added, and every
    /// Fire method tests its delegate first so no args are built without a subscriber.
    /// </summary>
    private Oftpserver.OnAcceptFileHandler acceptFileHandler;
    private Oftpserver.OnCertificateReceivedHandler certificateReceivedHandler;
    private Oftpserver.OnConnectedHandler connectedHandler;
    private Oftpserver.OnConnectionRequestHandler connectionRequestHandler;
    private Oftpserver.OnDisconnectedHandler disconnectedHandler;
    private Oftpserver.OnEndResponseHandler endResponseHandler;
    private Oftpserver.OnEndTransferHandler endTransferHandler;
    /// <summary>
    /// Also read by every Fire method except FireError to report exceptions thrown by other
    /// handlers.
    /// </summary>
    private Oftpserver.OnErrorHandler errorHandler;
    private Oftpserver.OnPITrailHandler piTrailHandler;
    private Oftpserver.OnReadyToSendHandler readyToSendHandler;
    private Oftpserver.OnSSLClientAuthenticationHandler sslClientAuthenticationHandler;
    private Oftpserver.OnSSLStatusHandler sslStatusHandler;
    private Oftpserver.OnStartTransferHandler startTransferHandler;
    private Oftpserver.OnTransferHandler transferHandler;

    /// <summary>
    /// Control used to marshal handler calls; null means handlers run on whichever thread calls the
    /// Fire method.
    /// </summary>
    private System.Windows.Forms.Control invoker;
    
    /// <summary>
    /// When set and the caller is not on the control's thread, each Fire method runs its handler
    /// through BeginInvoke and waits for it.
    /// </summary>
    [Browsable(true)]
    [DefaultValue(null)]
    [Description("If set to a valid Control, all event calls are synchronized through it.")]
    public System.Windows.Forms.Control InvokeThrough {
      get { return invoker; }
      set { invoker = value; }
    }

    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Description("Gets or sets an object that can be used to synchronize access to this component.")]
    public object SyncRoot {
      // Getter reads through the ibe160C.um view of the engine; setter calls the engine directly.
      get { return ((ibe160C.um) obj).GetSyncRoot(); }
      set { obj.SetSyncRoot(value); }
    }

    /// <summary>
    /// In/out values arrive as one-element arrays, so each needs at least one element. Element 0 is
    /// copied into the args, the handler may change it, and it is copied back. Example: accept[0]
    /// is false, the handler sets Accept = true, and accept[0] is true on return. With no
    /// subscriber the arrays are left untouched.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireAcceptConnection(string connectionId, string clientSSIDCode, string clientPassword, int clientVersion, int[] serverVersion, bool[] accept, int[] errorCode, string[] errorDescription) {
      if (acceptConnectionHandler != null) {
        OftpserverAcceptConnectionEventArgs e = new OftpserverAcceptConnectionEventArgs();
        // Each args object gets the engine's current charset from ibe160C.um.GetCharset.
        e.Charset = ((ibe160C.um) obj).GetCharset();
        e._ConnectionId = connectionId;
        e._ClientSSIDCode = clientSSIDCode;
        e._ClientPassword = clientPassword;
        e._ClientVersion = clientVersion;
        e._ServerVersion = serverVersion[0];
        e._Accept = accept[0];
        e._ErrorCode = errorCode[0];
        e._ErrorDescription = errorDescription[0];
        try {
          // InvokeRequired is true when the caller is not on the control's thread; otherwise the
          // handler runs inline.
          if (invoker != null && invoker.InvokeRequired) {
            // syncObj stays locked while the call is queued; the loop polls IsCompleted and calls
            // ibe160C.wx.J with syncObj and 10 between checks.
            lock (syncObj) {
              System.IAsyncResult ar = invoker.BeginInvoke(acceptConnectionHandler, new object[] {this, e});
              while (!ar.IsCompleted) ibe160C.wx.J(syncObj, 10);
              // EndInvoke rethrows an exception raised by the handler on the control's thread, so
              // the catch below sees it as it would for an inline call.
              invoker.EndInvoke(ar);
            } //lock
          } //invoke
          else acceptConnectionHandler(this, e);
        } catch (Exception ex) {
          // Any handler exception becomes an engine exception with code -1 and a prefixed message;
          // a handler throwing "bad" gives "External application error: bad".
          ibe160C.EdiEngineException runex = new ibe160C.EdiEngineException(ex, -1, "External application error: " + ex.Message);
          // OnError is raised inline, not through the invoker, with code and text from the wrapped
          // exception; its ConnectionId and Charset are left null.
          if (errorHandler != null) {
            OftpserverErrorEventArgs errorArgs = new OftpserverErrorEventArgs();
            errorArgs._ErrorCode = runex.U();
            errorArgs._Description = runex.w();
            errorHandler(this, errorArgs);
          }
          // After OnError the wrapped exception goes to the engine through obj.z.
          obj.z(runex);
        }
        // Copy-back sits after the try/catch, so values the handler set before throwing still
        // reach the caller.
        serverVersion[0] = e._ServerVersion;
        accept[0] = e._Accept;
        errorCode[0] = e._ErrorCode;
        errorDescription[0] = e._ErrorDescription;
      } //event
    } //FireAcceptConnection

    /// <summary>
    /// Same pattern as FireAcceptConnection with five in/out arrays. Example: the handler sets
    /// Accept = true, Filename to a local path and Overwrite = true, and those land in accept[0],
    /// filename[0] and overwrite[0].
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireAcceptFile(string connectionId, string virtualFileName, string virtualFileDate, string destination, string originator, bool[] accept, string[] filename, bool[] overwrite, int[] errorCode, string[] errorDescription) {
      if (acceptFileHandler != null) {
        OftpserverAcceptFileEventArgs e = new OftpserverAcceptFileEventArgs();
        e.Charset = ((ibe160C.um) obj).GetCharset();
        e._ConnectionId = connectionId;
        e._VirtualFileName = virtualFileName;
        e._VirtualFileDate = virtualFileDate;
        e._Destination = destination;
        e._Originator = originator;
        e._Accept = accept[0];
        e._Filename = filename[0];
        e._Overwrite = overwrite[0];
        e._ErrorCode = errorCode[0];
        e._ErrorDescription = errorDescription[0];
        try {
          if (invoker != null && invoker.InvokeRequired) {
            lock (syncObj) {
              System.IAsyncResult ar = invoker.BeginInvoke(acceptFileHandler, new object[] {this, e});
              while (!ar.IsCompleted) ibe160C.wx.J(syncObj, 10);
              invoker.EndInvoke(ar);
            } //lock
          } //invoke
          else acceptFileHandler(this, e);
        } catch (Exception ex) {
          ibe160C.EdiEngineException runex = new ibe160C.EdiEngineException(ex, -1, "External application error: " + ex.Message);
          if (errorHandler != null) {
            OftpserverErrorEventArgs errorArgs = new OftpserverErrorEventArgs();
            errorArgs._ErrorCode = runex.U();
            errorArgs._Description = runex.w();
            errorHandler(this, errorArgs);
          }
          obj.z(runex);
        }
        accept[0] = e._Accept;
        filename[0] = e._Filename;
        overwrite[0] = e._Overwrite;
        errorCode[0] = e._ErrorCode;
        errorDescription[0] = e._ErrorDescription;
      } //event
    } //FireAcceptFile

    /// <summary>
    /// Notification only: no array parameters, so nothing flows back to the caller.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireCertificateReceived(string connectionId, string certificateFileName, int certificateExchangeType) {
      if (certificateReceivedHandler != null) {
        OftpserverCertificateReceivedEventArgs e = new OftpserverCertificateReceivedEventArgs();
        e.Charset = ((ibe160C.um) obj).GetCharset();
        e._ConnectionId = connectionId;
        e._CertificateFileName = certificateFileName;
        e._CertificateExchangeType = certificateExchangeType;
        try {
          if (invoker != null && invoker.InvokeRequired) {
            lock (syncObj) {
              System.IAsyncResult ar = invoker.BeginInvoke(certificateReceivedHandler, new object[] {this, e});
              while (!ar.IsCompleted) ibe160C.wx.J(syncObj, 10);
              invoker.EndInvoke(ar);
            } //lock
          } //invoke
          else certificateReceivedHandler(this, e);
        } catch (Exception ex) {
          ibe160C.EdiEngineException runex = new ibe160C.EdiEngineException(ex, -1, "External application error: " + ex.Message);
          if (errorHandler != null) {
            OftpserverErrorEventArgs errorArgs = new OftpserverErrorEventArgs();
            errorArgs._ErrorCode = runex.U();
            errorArgs._Description = runex.w();
            errorHandler(this, errorArgs);
          }
          obj.z(runex);
        }
      } //event
    } //FireCertificateReceived

    /// <summary>
    /// Notification only: status code and description pass to the handler and nothing is copied
    /// back.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireConnected(string connectionId, int statusCode, string description) {
      if (connectedHandler != null) {
        OftpserverConnectedEventArgs e = new OftpserverConnectedEventArgs();
        e.Charset = ((ibe160C.um) obj).GetCharset();
        e._ConnectionId = connectionId;
        e._StatusCode = statusCode;
        e._Description = description;
        try {
          if (invoker != null && invoker.InvokeRequired) {
            lock (syncObj) {
              System.IAsyncResult ar = invoker.BeginInvoke(connectedHandler, new object[] {this, e});
              while (!ar.IsCompleted) ibe160C.wx.J(syncObj, 10);
              invoker.EndInvoke(ar);
            } //lock
          } //invoke
          else connectedHandler(this, e);
        } catch (Exception ex) {
          ibe160C.EdiEngineException runex = new ibe160C.EdiEngineException(ex, -1, "External application error: " + ex.Message);
          if (errorHandler != null) {
            OftpserverErrorEventArgs errorArgs = new OftpserverErrorEventArgs();
            errorArgs._ErrorCode = runex.U();
            errorArgs._Description = runex.w();
            errorHandler(this, errorArgs);
          }
          obj.z(runex);
        }
      } //event
    } //FireConnected

    /// <summary>
    /// Only accept is in/out; address and port are read-only for the handler.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireConnectionRequest(string address, int port, bool[] accept) {
      if (connectionRequestHandler != null) {
        OftpserverConnectionRequestEventArgs e = new OftpserverConnectionRequestEventArgs();
        e.Charset = ((ibe160C.um) obj).GetCharset();
        e._Address = address;
        e._Port = port;
        e._Accept = accept[0];
        try {
          if (invoker != null && invoker.InvokeRequired) {
            lock (syncObj) {
              System.IAsyncResult ar = invoker.BeginInvoke(connectionRequestHandler, new object[] {this, e});
              while (!ar.IsCompleted) ibe160C.wx.J(syncObj, 10);
              invoker.EndInvoke(ar);
            } //lock
          } //invoke
          else connectionRequestHandler(this, e);
        } catch (Exception ex) {
          ibe160C.EdiEngineException runex = new ibe160C.EdiEngineException(ex, -1, "External application error: " + ex.Message);
          if (errorHandler != null) {
            OftpserverErrorEventArgs errorArgs = new OftpserverErrorEventArgs();
            errorArgs._ErrorCode = runex.U();
            errorArgs._Description = runex.w();
            errorHandler(this, errorArgs);
          }
          obj.z(runex);
        }
        accept[0] = e._Accept;
      } //event
    } //FireConnectionRequest

    /// <summary>
    /// Notification only, with the same shape as FireConnected.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireDisconnected(string connectionId, int statusCode, string description) {
      if (disconnectedHandler != null) {
        OftpserverDisconnectedEventArgs e = new OftpserverDisconnectedEventArgs();
        e.Charset = ((ibe160C.um) obj).GetCharset();
        e._ConnectionId = connectionId;
        e._StatusCode = statusCode;
        e._Description = description;
        try {
          if (invoker != null && invoker.InvokeRequired) {
            lock (syncObj) {
              System.IAsyncResult ar = invoker.BeginInvoke(disconnectedHandler, new object[] {this, e});
              while (!ar.IsCompleted) ibe160C.wx.J(syncObj, 10);
              invoker.EndInvoke(ar);
            } //lock
          } //invoke
          else disconnectedHandler(this, e);
        } catch (Exception ex) {
          ibe160C.EdiEngineException runex = new ibe160C.EdiEngineException(ex, -1, "External application error: " + ex.Message);
          if (errorHandler != null) {
            OftpserverErrorEventArgs errorArgs = new OftpserverErrorEventArgs();
            errorArgs._ErrorCode = runex.U();
            errorArgs._Description = runex.w();
            errorHandler(this, errorArgs);
          }
          obj.z(runex);
        }
      } //event
    } //FireDisconnected

    /// <summary>
    /// Only fileHash is passed as an array and copied back; signature and the other values are
    /// read-only for the handler.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireEndResponse(string connectionId, string virtualFileName, string virtualFileDate, string destination, string originator, string creator, int reasonCode, string reasonText, string[] fileHash, string signature, int direction) {
      if (endResponseHandler != null) {
        OftpserverEndResponseEventArgs e = new OftpserverEndResponseEventArgs();
        e.Charset = ((ibe160C.um) obj).GetCharset();
        e._ConnectionId = connectionId;
        e._VirtualFileName = virtualFileName;
        e._VirtualFileDate = virtualFileDate;
        e._Destination = destination;
        e._Originator = originator;
        e._Creator = creator;
        e._ReasonCode = reasonCode;
        e._ReasonText = reasonText;
        e._FileHash = fileHash[0];
        e._Signature = signature;
        e._Direction = direction;
        try {
          if (invoker != null && invoker.InvokeRequired) {
            lock (syncObj) {
              System.IAsyncResult ar = invoker.BeginInvoke(endResponseHandler, new object[] {this, e});
              while (!ar.IsCompleted) ibe160C.wx.J(syncObj, 10);
              invoker.EndInvoke(ar);
            } //lock
          } //invoke
          else endResponseHandler(this, e);
        } catch (Exception ex) {
          ibe160C.EdiEngineException runex = new ibe160C.EdiEngineException(ex, -1, "External application error: " + ex.Message);
          if (errorHandler != null) {
            OftpserverErrorEventArgs errorArgs = new OftpserverErrorEventArgs();
            errorArgs._ErrorCode = runex.U();
            errorArgs._Description = runex.w();
            errorHandler(this, errorArgs);
          }
          obj.z(runex);
        }
        fileHash[0] = e._FileHash;
      } //event
    } //FireEndResponse

    /// <summary>
    /// Only sendEndResponse is in/out; the file size, hash and reason arrive as plain values.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireEndTransfer(string connectionId, int direction, string localFile, string virtualFileName, string virtualFileDate, string destination, string originator, int reasonCode, string reasonText, long fileSize, string fileHash, bool[] sendEndResponse) {
      if (endTransferHandler != null) {
        OftpserverEndTransferEventArgs e = new OftpserverEndTransferEventArgs();
        e.Charset = ((ibe160C.um) obj).GetCharset();
        e._ConnectionId = connectionId;
        e._Direction = direction;
        e._LocalFile = localFile;
        e._VirtualFileName = virtualFileName;
        e._VirtualFileDate = virtualFileDate;
        e._Destination = destination;
        e._Originator = originator;
        e._ReasonCode = reasonCode;
        e._ReasonText = reasonText;
        e._FileSize = fileSize;
        e._FileHash = fileHash;
        e._SendEndResponse = sendEndResponse[0];
        try {
          if (invoker != null && invoker.InvokeRequired) {
            lock (syncObj) {
              System.IAsyncResult ar = invoker.BeginInvoke(endTransferHandler, new object[] {this, e});
              while (!ar.IsCompleted) ibe160C.wx.J(syncObj, 10);
              invoker.EndInvoke(ar);
            } //lock
          } //invoke
          else endTransferHandler(this, e);
        } catch (Exception ex) {
          ibe160C.EdiEngineException runex = new ibe160C.EdiEngineException(ex, -1, "External application error: " + ex.Message);
          if (errorHandler != null) {
            OftpserverErrorEventArgs errorArgs = new OftpserverErrorEventArgs();
            errorArgs._ErrorCode = runex.U();
            errorArgs._Description = runex.w();
            errorHandler(this, errorArgs);
          }
          obj.z(runex);
        }
        sendEndResponse[0] = e._SendEndResponse;
      } //event
    } //FireEndTransfer

    /// <summary>
    /// Unlike the others, an exception from the OnError handler is not reported to OnError again,
    /// which would re-enter this handler; it goes straight to the engine.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireError(string connectionId, int errorCode, string description) {
      if (errorHandler != null) {
        OftpserverErrorEventArgs e = new OftpserverErrorEventArgs();
        e.Charset = ((ibe160C.um) obj).GetCharset();
        e._ConnectionId = connectionId;
        e._ErrorCode = errorCode;
        e._Description = description;
        try {
          if (invoker != null && invoker.InvokeRequired) {
            lock (syncObj) {
              System.IAsyncResult ar = invoker.BeginInvoke(errorHandler, new object[] {this, e});
              while (!ar.IsCompleted) ibe160C.wx.J(syncObj, 10);
              invoker.EndInvoke(ar);
            } //lock
          } //invoke
          else errorHandler(this, e);
        } catch (Exception ex) {
          // Same wrapping as elsewhere: code -1 and the "External application error: " prefix.
          ibe160C.EdiEngineException runex = new ibe160C.EdiEngineException(ex, -1, "External application error: " + ex.Message);
          obj.z(runex);
        }
      } //event
    } //FireError

    /// <summary>
    /// The data array is stored by reference, so the handler sees the caller's buffer itself and
    /// any change it makes is visible to the caller.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FirePITrail(string connectionId, int direction, byte[] data, int commandId, string commandDescription) {
      if (piTrailHandler != null) {
        OftpserverPITrailEventArgs e = new OftpserverPITrailEventArgs();
        e.Charset = ((ibe160C.um) obj).GetCharset();
        e._ConnectionId = connectionId;
        e._Direction = direction;
        e._DataB = data;
        e._CommandId = commandId;
        e._CommandDescription = commandDescription;
        try {
          if (invoker != null && invoker.InvokeRequired) {
            lock (syncObj) {
              System.IAsyncResult ar = invoker.BeginInvoke(piTrailHandler, new object[] {this, e});
              while (!ar.IsCompleted) ibe160C.wx.J(syncObj, 10);
              invoker.EndInvoke(ar);
            } //lock
          } //invoke
          else piTrailHandler(this, e);
        } catch (Exception ex) {
          ibe160C.EdiEngineException runex = new ibe160C.EdiEngineException(ex, -1, "External application error: " + ex.Message);
          if (errorHandler != null) {
            OftpserverErrorEventArgs errorArgs = new OftpserverErrorEventArgs();
            errorArgs._ErrorCode = runex.U();
            errorArgs._Description = runex.w();
            errorHandler(this, errorArgs);
          }
          obj.z(runex);
        }
      } //event
    } //FirePITrail

    /// <summary>
    /// Notification carrying only the connection ID; nothing is copied back.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireReadyToSend(string connectionId) {
      if (readyToSendHandler != null) {
        OftpserverReadyToSendEventArgs e = new OftpserverReadyToSendEventArgs();
        e.Charset = ((ibe160C.um) obj).GetCharset();
        e._ConnectionId = connectionId;
        try {
          if (invoker != null && invoker.InvokeRequired) {
            lock (syncObj) {
              System.IAsyncResult ar = invoker.BeginInvoke(readyToSendHandler, new object[] {this, e});
              while (!ar.IsCompleted) ibe160C.wx.J(syncObj, 10);
              invoker.EndInvoke(ar);
            } //lock
          } //invoke
          else readyToSendHandler(this, e);
        } catch (Exception ex) {
          ibe160C.EdiEngineException runex = new ibe160C.EdiEngineException(ex, -1, "External application error: " + ex.Message);
          if (errorHandler != null) {
            OftpserverErrorEventArgs errorArgs = new OftpserverErrorEventArgs();
            errorArgs._ErrorCode = runex.U();
            errorArgs._Description = runex.w();
            errorHandler(this, errorArgs);
          }
          obj.z(runex);
        }
      } //event
    } //FireReadyToSend

    /// <summary>
    /// The encoded certificate bytes pass by reference; only accept is copied back after the
    /// handler runs.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireSSLClientAuthentication(string connectionId, byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
      if (sslClientAuthenticationHandler != null) {
        OftpserverSSLClientAuthenticationEventArgs e = new OftpserverSSLClientAuthenticationEventArgs();
        e.Charset = ((ibe160C.um) obj).GetCharset();
        e._ConnectionId = connectionId;
        e._CertEncodedB = certEncoded;
        e._CertSubject = certSubject;
        e._CertIssuer = certIssuer;
        e._Status = status;
        e._Accept = accept[0];
        try {
          if (invoker != null && invoker.InvokeRequired) {
            lock (syncObj) {
              System.IAsyncResult ar = invoker.BeginInvoke(sslClientAuthenticationHandler, new object[] {this, e});
              while (!ar.IsCompleted) ibe160C.wx.J(syncObj, 10);
              invoker.EndInvoke(ar);
            } //lock
          } //invoke
          else sslClientAuthenticationHandler(this, e);
        } catch (Exception ex) {
          ibe160C.EdiEngineException runex = new ibe160C.EdiEngineException(ex, -1, "External application error: " + ex.Message);
          if (errorHandler != null) {
            OftpserverErrorEventArgs errorArgs = new OftpserverErrorEventArgs();
            errorArgs._ErrorCode = runex.U();
            errorArgs._Description = runex.w();
            errorHandler(this, errorArgs);
          }
          obj.z(runex);
        }
        accept[0] = e._Accept;
      } //event
    } //FireSSLClientAuthentication

    /// <summary>
    /// Notification only: the status message passes to the handler and nothing flows back.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireSSLStatus(string connectionId, string message) {
      if (sslStatusHandler != null) {
        OftpserverSSLStatusEventArgs e = new OftpserverSSLStatusEventArgs();
        e.Charset = ((ibe160C.um) obj).GetCharset();
        e._ConnectionId = connectionId;
        e._Message = message;
        try {
          if (invoker != null && invoker.InvokeRequired) {
            lock (syncObj) {
              System.IAsyncResult ar = invoker.BeginInvoke(sslStatusHandler, new object[] {this, e});
              while (!ar.IsCompleted) ibe160C.wx.J(syncObj, 10);
              invoker.EndInvoke(ar);
            } //lock
          } //invoke
          else sslStatusHandler(this, e);
        } catch (Exception ex) {
          ibe160C.EdiEngineException runex = new ibe160C.EdiEngineException(ex, -1, "External application error: " + ex.Message);
          if (errorHandler != null) {
            OftpserverErrorEventArgs errorArgs = new OftpserverErrorEventArgs();
            errorArgs._ErrorCode = runex.U();
            errorArgs._Description = runex.w();
            errorHandler(this, errorArgs);
          }
          obj.z(runex);
        }
      } //event
    } //FireSSLStatus

    /// <summary>
    /// localFile is in/out: element 0 seeds LocalFile and the handler's value is written back, so a
    /// handler can redirect where the transfer reads or writes.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireStartTransfer(string connectionId, int direction, string[] localFile, string virtualFileName, string virtualFileDate, string destination, string originator) {
      if (startTransferHandler != null) {
        OftpserverStartTransferEventArgs e = new OftpserverStartTransferEventArgs();
        e.Charset = ((ibe160C.um) obj).GetCharset();
        e._ConnectionId = connectionId;
        e._Direction = direction;
        e._LocalFile = localFile[0];
        e._VirtualFileName = virtualFileName;
        e._VirtualFileDate = virtualFileDate;
        e._Destination = destination;
        e._Originator = originator;
        try {
          if (invoker != null && invoker.InvokeRequired) {
            lock (syncObj) {
              System.IAsyncResult ar = invoker.BeginInvoke(startTransferHandler, new object[] {this, e});
              while (!ar.IsCompleted) ibe160C.wx.J(syncObj, 10);
              invoker.EndInvoke(ar);
            } //lock
          } //invoke
          else startTransferHandler(this, e);
        } catch (Exception ex) {
          ibe160C.EdiEngineException runex = new ibe160C.EdiEngineException(ex, -1, "External application error: " + ex.Message);
          if (errorHandler != null) {
            OftpserverErrorEventArgs errorArgs = new OftpserverErrorEventArgs();
            errorArgs._ErrorCode = runex.U();
            errorArgs._Description = runex.w();
            errorHandler(this, errorArgs);
          }
          obj.z(runex);
        }
        localFile[0] = e._LocalFile;
      } //event
    } //FireStartTransfer

    /// <summary>
    /// Progress notification; the text chunk is stored by reference and nothing is copied back.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireTransfer(string connectionId, int direction, string localFile, string virtualFileName, string virtualFileDate, string destination, string originator, long bytesTransferred, byte[] text) {
      if (transferHandler != null) {
        OftpserverTransferEventArgs e = new OftpserverTransferEventArgs();
        e.Charset = ((ibe160C.um) obj).GetCharset();
        e._ConnectionId = connectionId;
        e._Direction = direction;
        e._LocalFile = localFile;
        e._VirtualFileName = virtualFileName;
        e._VirtualFileDate = virtualFileDate;
        e._Destination = destination;
        e._Originator = originator;
        e._BytesTransferred = bytesTransferred;
        e._TextB = text;
        try {
          if (invoker != null && invoker.InvokeRequired) {
            lock (syncObj) {
              System.IAsyncResult ar = invoker.BeginInvoke(transferHandler, new object[] {this, e});
              while (!ar.IsCompleted) ibe160C.wx.J(syncObj, 10);
              invoker.EndInvoke(ar);
            } //lock
          } //invoke
          else transferHandler(this, e);
        } catch (Exception ex) {
          ibe160C.EdiEngineException runex = new ibe160C.EdiEngineException(ex, -1, "External application error: " + ex.Message);
          if (errorHandler != null) {
            OftpserverErrorEventArgs errorArgs = new OftpserverErrorEventArgs();
            errorArgs._ErrorCode = runex.U();
            errorArgs._Description = runex.w();
            errorHandler(this, errorArgs);
          }
          obj.z(runex);
        }
      } //event
    } //FireTransfer
    #endregion
    
		#region Properties
    /// <summary>
    /// A new Certificate wrapper is built around the engine's object on each get, and null passes
    /// through both ways; engine errors surface as InEDIOftpserverException.
    /// </summary>
    [Editor(typeof(nsoftware.InEDI.CertificateUITypeEditor), typeof(UITypeEditor))]
    [Category("OFTPServer")]
    [Description("The certificate used for session authentication, signing, and decryption.")]
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
     public Certificate Certificate {
      get {
        try {
          ibe160C.CertificateObject iobj = obj.GetCertificate();
          return iobj != null ? new Certificate(iobj) : null;
        }
        catch(ibe160C.EdiEngineException ex) {
          throw new InEDIOftpserverException(ex);
        }
      }
      set {
        try {
          obj.SetCertificate(value != null ? value.Unwrap() : null);
        }
        catch(ibe160C.EdiEngineException ex) {
          throw new InEDIOftpserverException(ex);
        }
      }
    }

    /// <summary>
    /// Designer hook: the certificate is serialized only when one is set; it calls the getter, so
    /// an engine error surfaces here too.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeCertificate() { return Certificate != null; }
    
    /// <summary>
    /// A new map over the engine's connection collection (from obj.q) is built on each read; unlike
    /// most members, engine errors surface as InEDIException.
    /// </summary>
    [Category("OFTPServer")]
    [Description("A collection of currently connected clients.")]
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
     public OFTPConnectionMap Connections {
      get {
        try {
          return new OFTPConnectionMap(obj.q());
        }
        catch(ibe160C.EdiEngineException ex) {
          throw new InEDIException(ex);
        }
      }
    }

    /// <summary>
    /// Same wrapping as Certificate, but read through obj.cW and written through obj.cR.
    /// </summary>
    [Editor(typeof(nsoftware.InEDI.CertificateUITypeEditor), typeof(UITypeEditor))]
    [Category("OFTPServer")]
    [Description("The certificate to be used during SSL negotiation.")]
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
     public Certificate SSLCert {
      get {
        try {
          ibe160C.CertificateObject iobj = obj.cW();
          return iobj != null ? new Certificate(iobj) : null;
        }
        catch(ibe160C.EdiEngineException ex) {
          throw new InEDIOftpserverException(ex);
        }
      }
      set {
        try {
          obj.cR(value != null ? value.Unwrap() : null);
        }
        catch(ibe160C.EdiEngineException ex) {
          throw new InEDIOftpserverException(ex);
        }
      }
    }

    /// <summary>
    /// Serializes SSLCert only when one is set, through the getter.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeSSLCert() { return SSLCert != null; }
    
    /// <summary>
    /// A new CertificateList over the engine's trusted set is built on each read, with false as its
    /// second argument; errors surface as InEDIException.
    /// </summary>
    [Category("OFTPServer")]
    [Description("A collection of trusted CA certificates.")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
     public CertificateList TrustedCerts {
      get {
        try {
          return new CertificateList(obj.GetTrustedCerts(), false);
        }
        catch(ibe160C.EdiEngineException ex) {
          throw new InEDIException(ex);
        }
      }
    }
    
    /// <summary>
    /// The maximum number of pending connections maintained by the TCP/IP subsystem.
    /// </summary>
    [DefaultValue(5)]
    [Description("The maximum number of pending connections maintained by the TCP/IP subsystem.")]
    [Category("OFTPServer")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public int ConnectionBacklog {
      // Read through the ibe160C.TcpServerEngine view of the engine and written with obj.U.
      get {
        try {
          return ((ibe160C.TcpServerEngine) obj).w();
        }
        catch(ibe160C.EdiEngineException ex) {
          throw new InEDIOftpserverException(ex);
        }
      }
      set {
        try {
          obj.U(value);
        }
        catch(ibe160C.EdiEngineException ex) {
          throw new InEDIOftpserverException(ex);
        }
      }
    }

    /// <summary>
    /// An initial timeout value to be used by incoming connections.
    /// </summary>
    [DefaultValue(60)]
    [Description("An initial timeout value to be used by incoming connections.")]
    [Category("OFTPServer")]
    [Browsable(true)]
    public int DefaultTimeout {
      // Read through the ibe160C.YO view; the setter makes the same obj.b call the constructor
      // uses to apply 60.
      get {
        try {
          return ((ibe160C.YO) obj).G();
        }
        catch(ibe160C.EdiEngineException ex) {
          throw new InEDIOftpserverException(ex);
        }
      }
      set {
        try {
          obj.b(value);
        }
        catch(ibe160C.EdiEngineException ex) {
          throw new InEDIOftpserverException(ex);
        }
      }
    }

    /// <summary>
    /// If True, the component accepts incoming connections.
    /// </summary>
    [DefaultValue(false)]
    [Description("If True, the component accepts incoming connections on LocalPort.")]
    [Category("OFTPServer")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public bool Listening {
      // Only this setter among the properties runs the deferred key check; the getter reads
      // through the ibe160C.TcpServerEngine view.
      get {
        try {
          return ((ibe160C.TcpServerEngine) obj).n();
        }
        catch(ibe160C.EdiEngineException ex) {
          throw new InEDIOftpserverException(ex);
        }
      }
      set {
        // One-time check: it runs while rtk_pass is false, then the flag is set so later guarded
        // calls skip it.
        if (!rtk_pass) {
          ibe160C.n.s(87, typeof(Oftpserver), rtk);
          rtk_pass = true;
        }
        try {
          obj.Ec(value);
        }
        catch(ibe160C.EdiEngineException ex) {
          throw new InEDIOftpserverException(ex);
        }
      }
    }

    /// <summary>
    /// The name of a user-assigned IP interface on the localhost through which connections are initiated or accepted.
    /// </summary>
    [DefaultValue("")]
    [Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")]
    [Category("OFTPServer")]
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public string LocalHost {
      // Forwards to the engine; the empty-string default matches the DefaultValue attribute.
      get {
        try {
          return obj.GetLocalHost();
        }
        catch(ibe160C.EdiEngineException ex) {
          throw new InEDIOftpserverException(ex);
        }
      }
      set {
        try {
          obj.SetLocalHost(value);
        }
        catch(ibe160C.EdiEngineException ex) {
          throw new InEDIOftpserverException(ex);
        }
      }
    }

    /// <summary>
    /// The TCP port in the local host where the component listens.
    /// </summary>
    [DefaultValue(3305)]
    [Description("The TCP port in the local host where the component listens.")]
    [Category("OFTPServer")]
    [Browsable(true)]
    public int LocalPort {
      // Read with obj.EE and written with SetLocalPort, the same setter the constructor uses for
      // 3305.
      get {
        try {
          return obj.EE();
        }
        catch(ibe160C.EdiEngineException ex) {
          throw new InEDIOftpserverException(ex);
        }
      }
      set {
        try {
          obj.SetLocalPort(value);
        }
        catch(ibe160C.EdiEngineException ex) {
          throw new InEDIOftpserverException(ex);
        }
      }
    }

    /// <summary>
    /// The server's password.
    /// </summary>
    [DefaultValue("")]
    [Description("The server's password.")]
    [Category("OFTPServer")]
    [Browsable(true)]
    public string ServerPassword {
      // Plain forward; the constructor seeds it with "".
      get {
        try {
          return obj.GetServerPassword();
        }
        catch(ibe160C.EdiEngineException ex) {
          throw new InEDIOftpserverException(ex);
        }
      }
      set {
        try {
          obj.SetServerPassword(value);
        }
        catch(ibe160C.EdiEngineException ex) {
          throw new InEDIOftpserverException(ex);
        }
      }
    }

    /// <summary>
    /// The code representing Server's SFID.
    /// </summary>
    [DefaultValue("")]
    [Description("Server's SFID code.")]
    [Category("OFTPServer")]
    [Browsable(true)]
    public string ServerSFIDCode {
      // Plain forward; the constructor seeds it with "".
      get {
        try {
          return obj.GetServerSFIDCode();
        }
        catch(ibe160C.EdiEngineException ex) {
          throw new InEDIOftpserverException(ex);
        }
      }
      set {
        try {
          obj.SetServerSFIDCode(value);
        }
        catch(ibe160C.EdiEngineException ex) {
          throw new InEDIOftpserverException(ex);
        }
      }
    }

    /// <summary>
    /// The code representing the Server's SSID.
    /// </summary>
    [DefaultValue("")]
    [Description("The server's SSID code.")]
    [Category("OFTPServer")]
    [Browsable(true)]
    public string ServerSSIDCode {
      // Plain forward; the constructor seeds it with "".
      get {
        try {
          return obj.GetServerSSIDCode();
        }
        catch(ibe160C.EdiEngineException ex) {
          throw new InEDIOftpserverException(ex);
        }
      }
      set {
        try {
          obj.SetServerSSIDCode(value);
        }
        catch(ibe160C.EdiEngineException ex) {
          throw new InEDIOftpserverException(ex);
        }
      }
    }

    /// <summary>
    /// If true, the server asks the client(s) for a certificate.
    /// </summary>
    [DefaultValue(false)]
    [Description("If true, the server asks the client(s) for a certificate.")]
    [Category("OFTPServer")]
    [Browsable(true)]
    public bool SSLAuthenticateClients {
      // Plain forward; the constructor seeds it with false.
      get {
        try {
          return obj.GetSSLAuthenticateClients();
        }
        catch(ibe160C.EdiEngineException ex) {
          throw new InEDIOftpserverException(ex);
        }
      }
      set {
        try {
          obj.SetSSLAuthenticateClients(value);
        }
        catch(ibe160C.EdiEngineException ex) {
          throw new InEDIOftpserverException(ex);
        }
      }
    }

    /// <summary>
    /// If true, the connection to RemoteHost is SSL / TLS enabled.
    /// </summary>
    [DefaultValue(false)]
    [Description("Use SSL to access the RemoteHost .")]
    [Category("OFTPServer")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public bool UseSSL {
      // Plain forward with no constructor default; hidden from the property grid and not
      // serialized.
      get {
        try {
          return obj.GetUseSSL();
        }
        catch(ibe160C.EdiEngineException ex) {
          throw new InEDIOftpserverException(ex);
        }
      }
      set {
        try {
          obj.SetUseSSL(value);
        }
        catch(ibe160C.EdiEngineException ex) {
          throw new InEDIOftpserverException(ex);
        }
      }
    }

		#endregion
		#region Runtime-only Methods
		#region Config 

		/// <summary>
		///   Sets or retrieves configuration settings. 
		/// </summary>
		public string Config(string configurationString) {
    // Runs the deferred key check before anything else, even for the special key below.
    if (!rtk_pass) {
        ibe160C.n.s(87, typeof(Oftpserver), rtk);
        rtk_pass = true;
      }
      // The exact, case-sensitive key "NodeID" is answered by ibe160C.J.m without the engine;
      // every other string goes to the engine's Config.
      if(configurationString == "NodeID") {
        return ibe160C.J.m();
      } else {
        try {
          return ((ibe160C.um) obj).Config(configurationString);
        }
        catch(ibe160C.EdiEngineException ex) {
          throw new InEDIOftpserverException(ex);
        }
      }
		}

    /// <summary>
    ///   Disconnects from given connection.
    /// </summary>
    public void Disconnect(string connectionId) {
      // Guarded, then forwarded through the ibe160C.YO view of the engine as obj.v(connectionId).
      if (!rtk_pass) {
        ibe160C.n.s(87, typeof(Oftpserver), rtk);
        rtk_pass = true;
      }
      try {
        ((ibe160C.YO) obj).v(connectionId);
      } catch(ibe160C.EdiEngineException ex) {
        throw new InEDIOftpserverException(ex);
      }
    }

    /// <summary>
    ///   Processes events from the internal message queue.
    /// </summary>
    public void DoEvents() {
      // Guarded, then forwarded to obj.fl; engine errors surface as InEDIOftpserverException.
      if (!rtk_pass) {
        ibe160C.n.s(87, typeof(Oftpserver), rtk);
        rtk_pass = true;
      }
      try {
        obj.fl();
      } catch(ibe160C.EdiEngineException ex) {
        throw new InEDIOftpserverException(ex);
      }
    }

    /// <summary>
    ///   Exchanges the public key with the client.
    /// </summary>
    public void ExchangeCertificate(string connectionId, string clientSFIDCode, string certificateStore, int certificateExchangeType) {
      // Guarded, then all four arguments pass unchanged to the engine.
      if (!rtk_pass) {
        ibe160C.n.s(87, typeof(Oftpserver), rtk);
        rtk_pass = true;
      }
      try {
        obj.ExchangeCertificate(connectionId, clientSFIDCode, certificateStore, certificateExchangeType);
      } catch(ibe160C.EdiEngineException ex) {
        throw new InEDIOftpserverException(ex);
      }
    }

    /// <summary>
    ///   Import trusted certificates into a variable to be used for verifying incoming signatures.
    /// </summary>
    public void ImportTrustedCerts() {
      // Guarded, then forwarded to the engine with no arguments.
      if (!rtk_pass) {
        ibe160C.n.s(87, typeof(Oftpserver), rtk);
        rtk_pass = true;
      }
      try {
        obj.ImportTrustedCerts();
      } catch(ibe160C.EdiEngineException ex) {
        throw new InEDIOftpserverException(ex);
      }
    }

    /// <summary>
    ///   Interrupts current connection.
    /// </summary>
    public void Interrupt(string connectionId) {
      // Guarded, then forwarded through the ibe160C.YO view as obj.C(connectionId).
      if (!rtk_pass) {
        ibe160C.n.s(87, typeof(Oftpserver), rtk);
        rtk_pass = true;
      }
      try {
        ((ibe160C.YO) obj).C(connectionId);
      } catch(ibe160C.EdiEngineException ex) {
        throw new InEDIOftpserverException(ex);
      }
    }

    /// <summary>
    ///   User-initiated log off of an established connection.
    /// </summary>
    public void Logoff(string connectionId) {
      // Guarded, then forwarded to the engine's Logoff for that connection.
      if (!rtk_pass) {
        ibe160C.n.s(87, typeof(Oftpserver), rtk);
        rtk_pass = true;
      }
      try {
        obj.Logoff(connectionId);
      } catch(ibe160C.EdiEngineException ex) {
        throw new InEDIOftpserverException(ex);
      }
    }

    /// <summary>
    ///   Resets all component settings to their default values.
    /// </summary>
    public void Reset() {
      // Guarded, then forwarded to obj.ca; the constructor's defaults are applied separately and
      // are not repeated here.
      if (!rtk_pass) {
        ibe160C.n.s(87, typeof(Oftpserver), rtk);
        rtk_pass = true;
      }
      try {
        obj.ca();
      } catch(ibe160C.EdiEngineException ex) {
        throw new InEDIOftpserverException(ex);
      }
    }

    /// <summary>
    ///   Sends an end response message to the client.
    /// </summary>
    public void SendEndResponse(string connectionId, string virtualFileName, string virtualFileDate, string destination, string originator, string creator, int reasonCode, string reasonText, string fileHash, string signature) {
      // Guarded, then all ten values pass unchanged to the engine.
      if (!rtk_pass) {
        ibe160C.n.s(87, typeof(Oftpserver), rtk);
        rtk_pass = true;
      }
      try {
        obj.SendEndResponse(connectionId, virtualFileName, virtualFileDate, destination, originator, creator, reasonCode, reasonText, fileHash, signature);
      } catch(ibe160C.EdiEngineException ex) {
        throw new InEDIOftpserverException(ex);
      }
    }

    /// <summary>
    ///   Sends the selected file to the client.
    /// </summary>
    public void SendFile(string connectionId, string clientSFIDCode, string fileName, string virtualFileName) {
      // Guarded, then the local path and virtual name pass unchanged to the engine.
      if (!rtk_pass) {
        ibe160C.n.s(87, typeof(Oftpserver), rtk);
        rtk_pass = true;
      }
      try {
        obj.SendFile(connectionId, clientSFIDCode, fileName, virtualFileName);
      } catch(ibe160C.EdiEngineException ex) {
        throw new InEDIOftpserverException(ex);
      }
    }

    /// <summary>
    ///   Shuts down the component, removing all existing connections.
    /// </summary>
    public void Shutdown() {
      // Guarded, then forwarded through the ibe160C.YO view as obj.w().
      if (!rtk_pass) {
        ibe160C.n.s(87, typeof(Oftpserver), rtk);
        rtk_pass = true;
      }
      try {
        ((ibe160C.YO) obj).w();
      } catch(ibe160C.EdiEngineException ex) {
        throw new InEDIOftpserverException(ex);
      }
    }
    #endregion 
		#endregion 

		#region Event Handler Delegates
    /// <summary>The event delegate for OnAcceptConnection</summary>
    public delegate void OnAcceptConnectionHandler(object sender, OftpserverAcceptConnectionEventArgs e);
    /// <summary>The event delegate for OnAcceptFile</summary>
    public delegate void OnAcceptFileHandler(object sender, OftpserverAcceptFileEventArgs e);
    /// <summary>The event delegate for OnCertificateReceived</summary>
    public delegate void OnCertificateReceivedHandler(object sender, OftpserverCertificateReceivedEventArgs e);
    /// <summary>The event delegate for OnConnected</summary>
    public delegate void OnConnectedHandler(object sender, OftpserverConnectedEventArgs e);
    /// <summary>The event delegate for OnConnectionRequest</summary>
    public delegate void OnConnectionRequestHandler(object sender, OftpserverConnectionRequestEventArgs e);
    /// <summary>The event delegate for OnDisconnected</summary>
    public delegate void OnDisconnectedHandler(object sender, OftpserverDisconnectedEventArgs e);
    /// <summary>The event delegate for OnEndResponse</summary>
    public delegate void OnEndResponseHandler(object sender, OftpserverEndResponseEventArgs e);
    /// <summary>The event delegate for OnEndTransfer</summary>
    public delegate void OnEndTransferHandler(object sender, OftpserverEndTransferEventArgs e);
    /// <summary>The event delegate for OnError</summary>
    public delegate void OnErrorHandler(object sender, OftpserverErrorEventArgs e);
    /// <summary>The event delegate for OnPITrail</summary>
    public delegate void OnPITrailHandler(object sender, OftpserverPITrailEventArgs e);
    /// <summary>The event delegate for OnReadyToSend</summary>
    public delegate void OnReadyToSendHandler(object sender, OftpserverReadyToSendEventArgs e);
    /// <summary>The event delegate for OnSSLClientAuthentication</summary>
    public delegate void OnSSLClientAuthenticationHandler(object sender, OftpserverSSLClientAuthenticationEventArgs e);
    /// <summary>The event delegate for OnSSLStatus</summary>
    public delegate void OnSSLStatusHandler(object sender, OftpserverSSLStatusEventArgs e);
    /// <summary>The event delegate for OnStartTransfer</summary>
    public delegate void OnStartTransferHandler(object sender, OftpserverStartTransferEventArgs e);
    /// <summary>The event delegate for OnTransfer</summary>
    public delegate void OnTransferHandler(object sender, OftpserverTransferEventArgs e);
		#endregion
	}
}
