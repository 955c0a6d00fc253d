using nsoftware.BribeNex;
using System;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Threading;

using CertificateTools;
using Asn1Support;
using nsoftware.IPWorks;

namespace nsoftware.IPWorks {
  /// <summary>
  /// The WebDAV class provides all that's needed to interact with WebDAV servers.
  /// </summary>
  /// <remarks>
  /// <para><b>Introduction</b></para>
  /// 
  /// <para>The WebDAV component provides all the methods necessary for interaction with WebDAV-enabled servers. WebDAV is a collection
  /// of HTTP methods that allow remote resource manipulation, as well as alternative methods for altering resource properties.</para>
  /// 
  /// <para>The component implements all of the methods defined by the WebDAV RFC, as well as additional internal support for
  /// retrieval of type specific information from nontraditional resources. The information returned from these types of resources
  /// allows the component to help map WebDAV/HTTP methods to a proprietary application interface over HTTP.</para>
  /// 
  /// <para>Many WebDAV methods return a Multistatus response from the server. The response consists (server side) of an XML document.
  /// By default, this document is parsed by the component and an event is fired for the list results. Since the server is not required to
  /// return any human readable information, these events, by default, have just an href, Getlastmodified and status value for each entry
  /// in the response document. If a parser is used and the values are mapped to your data structures, action can be taken as necessary.</para>
  /// 
  /// <para><b>Property Operations</b></para>
  /// 
  /// <para>The component supports all the functionality/requirements set forth by the WebDAV RFC regarding properties. So in addition
  /// to FindProperties, the component also supports the following:</para>
  /// 
  /// <para>FindPropertyNames: Requests a list of property names for a specific resource.<p>
  /// SetProperty: Sets the value of a data property on the specific resource.<br/>
  /// GetProperty: Gets the value of a data property for a specific resource.<br/>
  /// PatchProperties: Sets or removes properties within a single atomic operation. Properties are set and removed using the Properties collection.<br/>
  /// CopyResource: Copies the resource (file or directory) and (optionally) it's properties to a new location.<br/>
  /// MoveResource: Moves a resources or directory and all its family tree.<br/></p>
  /// 
  /// <para><b>Transferring Data</b></para>
  /// 
  /// <para>Implicit in the name "The Web" is the concept of data transferred over HTTP. In this component the transfer data is manipulated
  /// in several ways. First, all transferred data is accessible through a Stream set with SetUploadStream or SetDownloadStream depending
  /// on the direction. These only need to be set, they are optional. In addition, data can be assigned directly to the appropriate
  /// string or byte array (depending of if the data mime-type is text or binary).</para>
  /// 
  /// <para><b>GET Operations</b></para>
  /// 
  /// <para>The GetResource method is used to retrieve a resource from the server. Because of the nature of these resources, the best
  /// way to access the information is by defining a Stream that the component can write to using SetDownloadStream or by using the
  /// ResourceDataB/ResourceData properties. ResourceDataB returns the information as a byte array, while ResourceData returns a String representation.
  /// Anytime during or after the transfer, the information can be accessed through the OnTransfer event or with the ResourceDataB/ResourceData properties.</para>
  /// 
  /// <para><b>PUT Operations</b></para>
  /// 
  /// <para>Just as the Get operation allows copying of a remote resource to the local transfer location, the Put operation allows the copying
  /// of the local transfer location to a remote resource. Using the SetUploadStream method, the information can be passed to the component in the form
  /// of a Stream or can be assigned using the ResourceDataB/ResourceData properties.</para>
  /// 
  /// <para><b>POST Operations</b></para>
  /// 
  /// <para>The POST operation is initiated via the PostToResource method. It allows for data to be posted to a specific resource for
  /// processing by the server. It is up to the server how the posted information is interpreted. One common use is for form data to
  /// be posted to a form-program. Again the ResourceDataB/ResourceData works the same as in Get and Put. If they are set, the component
  /// uses the set amount of data. If not, the data within the upload stream is used.</para>
  /// 
  /// <para><b>Directory Operations</b></para>
  /// 
  /// <para>Since no assumptions are made about the architecture of the server, there is some ambiguity in the concept of WebDAV-based
  /// directory-level operations. The component supports all of the relevant WebDAV methods (ListDirectory, MakeDirectory), but
  /// their effect will vary depending on the proprietary nature of the remote server.</para>
  /// 
  /// <para>Note: Most servers will return a 405 if the directory already exists. The component will ignore this return and return success.
  /// If you need to determine if a directory exists, is it recommended that you use OnStatus to check the return code on MakeDirectory or use CheckFileExists.</para>
  /// 
  /// <para><b>LOCK/UNLOCK Operations</b></para>
  /// 
  /// <para>WebDAV supports a locking mechanism that allows multiple principles to participate in resource contributions. A server may
  /// choose to support exclusive locks or shared locks. Of course clients (challengers) may request either, and the server is free to 
  /// either grant the request or deny it.</para>
  /// 
  /// <para>A lock holder (the principle that has the lock held on a particular resource) is allowed to lock the resource in either an
  /// infinite or finite operation. If the lock is limited, it is limited to either the specific resource or extends recursively onto 
  /// all underlying sub-resources based upon the Depth property. In any case, the length of the lock is limited to the LockTimeout property.</para>
  /// 
  /// <para>Once a resource is locked, in order for contributions to be made to the resource, the challenger must provide the lock token
  /// obtained by the lock request. For shared locks, the LockToken can be supplemented to accept an LockToken set (unique between the lines). 
  /// For exclusive locks, only one lock user can be supplied. At any point during a locked transfer, a challenger can upgrade a shared lock 
  /// to an exclusive one.</para>
  /// 
  /// <para><i>Note: Locks are access-based - not grant issuances, so no request is made to acquire or release a lock. Once a lock is acquired, 
  /// the challenger can make locked-contributions. Once the lock-time expires, the lock is no further valid (until a new request is made). Also, 
  /// when the resource is unlocked, the lock is terminated early.</i></para>
  /// 
  /// </remarks>
  [DefaultEvent("OnTransfer")]
  [LicenseProvider(typeof(WebDAVExtraValues))]
  public class WebDAV : System.ComponentModel.Component, IWebDavEventListener, ISslEventListener {
    /// <summary>
    /// Returns httpCtx when it is set, otherwise the fallback lookup. Any exception is swallowed
    /// and reported as null, so choosing a license path in the constructor cannot throw from here.
    /// The result only selects that path and is not stored.
    /// </summary>
    static object GetHttpContext() {
      try {
        return httpCtx ?? GetHttpContextBase();
      }
      catch {
        return null;
      }
    }
    /// <summary>
    /// Fallback used when httpCtx is null. It returns null, which GetHttpContext passes through
    /// unchanged.
    /// </summary>
    static object GetHttpContextBase() {
      return null;
    }
    /// <summary>
    /// Lock token shared by every instance for LicenseManager.LockContext and UnlockContext. Both
    /// calls must receive this exact object, because UnlockContext only releases a lock taken with
    /// the matching token.
    /// </summary>
    static readonly object licenseManagerLock = new object();
    /// <summary>
    /// Static, so one value is shared by all instances. While it is null, GetHttpContext uses the
    /// fallback.
    /// </summary>
    static object httpCtx = null;

    /// <summary>
    /// Native client that holds all protocol state. Every property and method of this class
    /// forwards to it.
    /// </summary>
    private DavClient obj;
    /// <summary>
    /// Shared with obj and used by InvokeEvent as both a lock and a wait object.
    /// </summary>
    private object syncObj;
    private string rtk;
    /// <summary>
    /// True once RTKCheck has succeeded for this instance.
    /// </summary>
    private bool rtk_pass;
    /// <summary>
    /// License from LicenseManager.Validate on the standard path. It stays null when a key is
    /// passed or the HTTP-context path is taken.
    /// </summary>
    private System.ComponentModel.License lob;
    /// <summary>
    /// Target context for raising events. The Fire methods marshal through it only when it is
    /// non-null and differs from the current context.
    /// </summary>
    private SynchronizationContext invoker;
    
    /// <summary>
    /// All constructors funnel into the (container, rtk) overload. A null container skips designer
    /// registration. A null key makes the constructor validate through LicenseManager instead.
    /// </summary>
    public WebDAV() : this(null, null){
    }

    public WebDAV(string rtk) : this(null, rtk) {
    }

    public WebDAV(IContainer container) : this(container, null) {
    }

    /// <summary>
    /// Order matters. First comes designer registration, then creation of the native client and its
    /// defaults, then license validation. Validation must come last because RTKCheck and the Fire
    /// methods both rely on obj existing.
    /// </summary>
    public WebDAV(IContainer container, string rtk) {
      //required for Windows.Forms Class Composition Designer support
      if (container != null)
        container.Add(this);
      try {
        // Must exist before the DavClient is created, because the same object is handed to it and
        // is later locked by InvokeEvent.
        syncObj = new object();
        // This instance is passed to the client, which implements the listener interfaces. The
        // client's callbacks therefore come back through the Fire methods of this class.
        obj = new DavClient(this, syncObj); 
        // These defaults mirror the DefaultValue attributes on the matching properties: authBasic,
        // dpUnspecified, frNever, "write", sslpAutomatic and 60. The designer omits values equal
        // to DefaultValue when it writes code, so if one side changes without the other, forms
        // would silently pick up different settings. LocalFile's default is reset through
        // SetContentType3.
        obj.SetProductName("IPWorks"); obj.SetBuildNumber("9785"); obj.SetAccept(""); obj.SetAuthorization(""); obj.SetAuthScheme((int) WebDAVAuthSchemes.authBasic); obj.SetDepth((int) WebDAVDepths.dpUnspecified); obj.SetFollowRedirects((int) WebDAVFollowRedirects.frNever); obj.SetContentType3("");     obj.SetLockOwner("");     obj.SetLockScope("");     obj.SetLockTimeout(0);     obj.SetLockToken("");     obj.SetLockType("write");     obj.SetPassword("");     obj.SetSSLProvider((int) WebDAVSSLProviders.sslpAutomatic); obj.SetTimeout(60);     obj.SetUsername("");   
      }
      catch(NativeException ex){
      }
      // An explicit key takes precedence over LicenseManager. It is stored first and then checked
      // right away, so an invalid key makes the constructor throw. After this point obj already
      // exists and holds the defaults set above.
      if (rtk != null) {
        this.rtk = rtk;
        RTKCheck();
      }
      else if (GetHttpContext() != null && System.ComponentModel.LicenseManager.CurrentContext.UsageMode != System.ComponentModel.LicenseUsageMode.Designtime) {
        // LicenseManager.CurrentContext is process-wide. Locking on the LicenseManager type keeps
        // two instances being built at once from interleaving their set, validate and restore
        // steps. Without it, one constructor could restore another's saved context, or find the
        // context already locked.
        lock (typeof(System.ComponentModel.LicenseManager)) {
          // The caller's context is saved so the finally block can restore it whether Validate
          // succeeds, throws, or the swap itself fails.
          System.ComponentModel.LicenseContext ctx = System.ComponentModel.LicenseManager.CurrentContext;
          try {
            // The replacement context is installed before LockContext on the next line. Once the
            // context is locked, assigning LicenseManager.CurrentContext throws
            // InvalidOperationException, so swapping these two lines would make every construction
            // on this path fail inside the try and be silently dropped.
            System.ComponentModel.LicenseManager.CurrentContext = new RuntimeLicenseContext();
            // While the context is locked, other code cannot replace it in the middle of the
            // Validate call below.
            System.ComponentModel.LicenseManager.LockContext(licenseManagerLock);
            // On this path the returned License is not kept, so lob stays null and MyDispose has
            // nothing to release for it. Any exception is caught by the empty handler below, so
            // construction always continues.
            System.ComponentModel.LicenseManager.Validate(typeof(WebDAV), this);
          } catch (System.Exception) {
          } finally {
            // UnlockContext must run before the saved context is put back on the next line, for
            // the same reason: CurrentContext cannot be assigned while it is locked. The lock
            // token passed here must be the same instance given to LockContext, or UnlockContext
            // throws.
            System.ComponentModel.LicenseManager.UnlockContext(licenseManagerLock);
            System.ComponentModel.LicenseManager.CurrentContext = ctx;
          }
        }
      } else {
        // Standard path, used when no key was passed and the first condition does not hold.
        // LicenseManager.Validate throws LicenseException when no valid license is found, so
        // construction fails here. The License it returns is kept in lob so Dispose can release
        // it.
        lob = System.ComponentModel.LicenseManager.Validate(typeof(WebDAV), this);
      }
    }

    /// <summary>
    /// The value is fixed. The setter ignores its input, so designer-generated assignments still
    /// compile and change nothing. ParenthesizePropertyName sorts this entry to the top of a
    /// property grid.
    /// </summary>
    [ParenthesizePropertyName(true)]
    [Editor("nsoftware.IPWorks.AboutWebDAVTypeEditor, nsoftware.IPWorks.Design, Version=26.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
    [Description("Information about the component. Click to visit the product web page.")]
    [DefaultValue("IPWorks 2026 - www.nsoftware.com")]
    public string About {
      get {
        return "IPWorks 2026 [Build 9785]";
      }
      set { }
    }
    #region Runtime License
    
    /// <summary>
    /// Hidden from the grid but serialized as Content, so a key read from the getter can be written
    /// into designer code.
    /// </summary>
    [DefaultValue("")]
    [Category("WebDAV")]
    [Description("Runtime license key (derived automatically from the development license).")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public string RuntimeLicense {
      // A known non-empty key is returned as is. Otherwise a key is derived and cached in rtk, so
      // later reads return the cached value. If derivation throws, rtk is left unchanged and the
      // getter returns an empty string, never null.
      get {
        if (rtk != null && rtk.Length > 0) return rtk;
        try {
          // Required by-ref argument; its value after the call is not used.
          int i = 0;
          rtk = LicenseHelper.GetRuntimeLicense(61, typeof(WebDAV), ref i);
        }
        catch (System.Exception){ }
        return rtk ?? "";
      }
      // Null and empty values are ignored, so assigning them cannot clear a key. "-" is the only
      // way to clear one: it is first stored by the line below it, then replaced with null on the
      // next line.
      set { 
        if (value != null && value.Length > 0) rtk = value;
        if (value == "-") rtk = null;
      }
    }
    /// <summary>
    /// Every public method below calls this before touching obj; property accessors do not.
    /// rtk_pass is set only after CheckRuntimeLicense returns, so a failed check throws and leaves
    /// the flag false. The next call then checks again, while a passed check is never repeated for
    /// this instance.
    /// </summary>
    private void RTKCheck() {
      if (!rtk_pass) {
        LicenseHelper.CheckRuntimeLicense(61, typeof(WebDAV), rtk);
        rtk_pass = true;
      }
    }
    #endregion //Runtime License

    /// <summary>
    /// lob is cleared after it is disposed, so a second Dispose skips it. The obj reference is kept
    /// after obj.Dispose.
    /// </summary>
    void MyDispose(){
      if (lob != null) {
        lob.Dispose();
        lob = null;
      }
      if (obj != null) {
        obj.Dispose();
      }
    }

    /// <summary>
    /// The finally block makes base.Dispose run even if releasing the license or the native client
    /// throws. The component is therefore still removed from its container and Disposed is still
    /// raised.
    /// </summary>
    protected override void Dispose(bool disposing){
      try {
        MyDispose();
      }
      finally {
        base.Dispose(disposing);
      }
    }

    /// <summary>
    /// Fired immediately after a connection completes (or fails).
    /// </summary>
    /// <remarks>
    /// If StatusCode is set to zero (the default) then Description indicates that the
    /// connection was completed succesfully. Otherwise, Description is the server's description
    /// of the error that occured.
    /// </remarks>
    [Description("Fired immediately after a connection completes (or fails).")]
    public event WebDAV.OnConnectedHandler OnConnected;
    /// <param name="e">A WebDAVConnectedEventArgs that contains the event data.</param>
    public delegate void OnConnectedHandler(object sender, WebDAVConnectedEventArgs e);

    /// <summary>
    /// Listener callback. The same steps apply to every Fire method below. No event args are built
    /// when nobody is subscribed. Charset is copied from obj so the args decode text the same way
    /// the component does. An exception from a handler is caught and wrapped as a NativeException
    /// with code -1, whose message names the event. It is then sent both to OnError, through
    /// ReportEventError, and to obj.ReportError, so it is never rethrown into the caller of this
    /// method.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Advanced)]
    public void FireConnected(int statusCode, string description) {
      if (OnConnected != null) {
        WebDAVConnectedEventArgs e = new WebDAVConnectedEventArgs();
        e.Charset=obj.GetCharset();
        e._StatusCode = statusCode;
        e._Description = description;
        try {
          // Marshal only when a target context is set and the current thread is not already
          // running on it. If the current context is the target, the handler runs inline. Posting
          // to the same context and then blocking in InvokeEvent could wait forever on a
          // single-threaded context, because the posted callback would never get to run.
          if (invoker != null && invoker != SynchronizationContext.Current) {
            InvokeEvent(OnConnected, e);
          } else {
            OnConnected(this, e);
          }
        }
        catch (System.Exception ex) {
          // The code -1 marks a failure inside a user event handler, not a protocol error. The
          // prefix of the message says which event was being raised.
          NativeException icex54 = new NativeException(ex, -1, "An unhandled error occurred in the Connected event handler: " + ex.Message); ReportEventError(icex54);
          // The report to obj comes after the OnError notification. If the OnError handler throws,
          // this line is not reached.
          obj.ReportError(icex54); 
        }
      }
    }

    /// <summary>
    /// Fired to indicate changes in the connection state.
    /// </summary>
    /// <remarks>
    /// StatusCode and Description provide information about the specific event that occurred:
    /// <ul><li>10001 <i>SSL Negotiation Started</i> - A secure connection is being established. StatusCode and Description provide information about the event.</li><li>10002 <i>SSL Negotiation Completed</i> - The secure connection has succeeded. StatusCode and Description provide information about the event.</li></ul>
    /// </remarks>
    [Description("Fired to indicate changes in the connection state.")]
    public event WebDAV.OnConnectionStatusHandler OnConnectionStatus;
    /// <param name="e">A WebDAVConnectionStatusEventArgs that contains the event data.</param>
    public delegate void OnConnectionStatusHandler(object sender, WebDAVConnectionStatusEventArgs e);

    /// <summary>
    /// statusCode and connectionEvent are forwarded unchanged. The codes listed in the event
    /// documentation are produced before this call, not here.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Advanced)]
    public void FireConnectionStatus(string connectionEvent, int statusCode, string description) {
      if (OnConnectionStatus != null) {
        WebDAVConnectionStatusEventArgs e = new WebDAVConnectionStatusEventArgs();
        e.Charset=obj.GetCharset();
        e._ConnectionEvent = connectionEvent;
        e._StatusCode = statusCode;
        e._Description = description;
        try {
          if (invoker != null && invoker != SynchronizationContext.Current) {
            InvokeEvent(OnConnectionStatus, e);
          } else {
            OnConnectionStatus(this, e);
          }
        }
        catch (System.Exception ex) {
          NativeException icex55 = new NativeException(ex, -1, "An unhandled error occurred in the ConnectionStatus event handler: " + ex.Message); ReportEventError(icex55);
          obj.ReportError(icex55); 
        }
      }
    }

    /// <summary>
    /// This event fires for each entry returned in a directory listing.
    /// </summary>
    /// <remarks>
    /// The DirList event fires once for each directory listing entry parsed from the Multistatus response. For each resource returned from the server, DirList will provide the resource href via ResourceURI, and the display name with DisplayName. If provided the real MIME type of the resource will be returned in the MimeType, the resource size in bytes in ContentLength and the last modification time via LastModified.
    /// </remarks>
    [Description("This event fires for each entry returned in a directory listing.")]
    public event WebDAV.OnDirListHandler OnDirList;
    /// <param name="e">A WebDAVDirListEventArgs that contains the event data.</param>
    public delegate void OnDirListHandler(object sender, WebDAVDirListEventArgs e);

    /// <summary>
    /// contentLength is a long so resources larger than int.MaxValue bytes keep their real size.
    /// The string values are passed through as given, with no parsing or null substitution here.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Advanced)]
    public void FireDirList(string resourceURI, string displayName, string contentLanguage, long contentLength, string contentType, string lastModified) {
      if (OnDirList != null) {
        WebDAVDirListEventArgs e = new WebDAVDirListEventArgs();
        e.Charset=obj.GetCharset();
        e._ResourceURI = resourceURI;
        e._DisplayName = displayName;
        e._ContentLanguage = contentLanguage;
        e._ContentLength = contentLength;
        e._ContentType = contentType;
        e._LastModified = lastModified;
        try {
          if (invoker != null && invoker != SynchronizationContext.Current) {
            InvokeEvent(OnDirList, e);
          } else {
            OnDirList(this, e);
          }
        }
        catch (System.Exception ex) {
          NativeException icex56 = new NativeException(ex, -1, "An unhandled error occurred in the DirList event handler: " + ex.Message); ReportEventError(icex56);
          obj.ReportError(icex56); 
        }
      }
    }

    /// <summary>
    /// Fired when a connection is closed.
    /// </summary>
    /// <remarks>
    /// StatusCode and Description indicate the reason the connection was closed as reported by
    /// the server.
    /// </remarks>
    [Description("Fired when a connection is closed.")]
    public event WebDAV.OnDisconnectedHandler OnDisconnected;
    /// <param name="e">A WebDAVDisconnectedEventArgs that contains the event data.</param>
    public delegate void OnDisconnectedHandler(object sender, WebDAVDisconnectedEventArgs e);

    [EditorBrowsable(EditorBrowsableState.Advanced)]
    public void FireDisconnected(int statusCode, string description) {
      if (OnDisconnected != null) {
        WebDAVDisconnectedEventArgs e = new WebDAVDisconnectedEventArgs();
        e.Charset=obj.GetCharset();
        e._StatusCode = statusCode;
        e._Description = description;
        try {
          if (invoker != null && invoker != SynchronizationContext.Current) {
            InvokeEvent(OnDisconnected, e);
          } else {
            OnDisconnected(this, e);
          }
        }
        catch (System.Exception ex) {
          NativeException icex57 = new NativeException(ex, -1, "An unhandled error occurred in the Disconnected event handler: " + ex.Message); ReportEventError(icex57);
          obj.ReportError(icex57); 
        }
      }
    }

    /// <summary>
    /// This event is fired when a document finishes transferring.
    /// </summary>
    /// <remarks>
    /// 
    /// This event is fired when a document finishes transferring. Direction is 0 if the document was an upload, and 1 if it was a download.
    /// 
    /// </remarks>
    [Description("This event is fired when a document finishes transferring.")]
    public event WebDAV.OnEndTransferHandler OnEndTransfer;
    /// <param name="e">A WebDAVEndTransferEventArgs that contains the event data.</param>
    public delegate void OnEndTransferHandler(object sender, WebDAVEndTransferEventArgs e);

    [EditorBrowsable(EditorBrowsableState.Advanced)]
    public void FireEndTransfer(int direction) {
      if (OnEndTransfer != null) {
        WebDAVEndTransferEventArgs e = new WebDAVEndTransferEventArgs();
        e.Charset=obj.GetCharset();
        e._Direction = direction;
        try {
          if (invoker != null && invoker != SynchronizationContext.Current) {
            InvokeEvent(OnEndTransfer, e);
          } else {
            OnEndTransfer(this, e);
          }
        }
        catch (System.Exception ex) {
          NativeException icex58 = new NativeException(ex, -1, "An unhandled error occurred in the EndTransfer event handler: " + ex.Message); ReportEventError(icex58);
          obj.ReportError(icex58); 
        }
      }
    }

    /// <summary>
    /// Fired when information is available about errors during data delivery.
    /// </summary>
    [Description("Fired when information is available about errors during data delivery.")]
    public event WebDAV.OnErrorHandler OnError;
    /// <param name="e">A WebDAVErrorEventArgs that contains the event data.</param>
    public delegate void OnErrorHandler(object sender, WebDAVErrorEventArgs e);

    [EditorBrowsable(EditorBrowsableState.Advanced)]
    public void FireError(int errorCode, string description) {
      if (OnError != null) {
        WebDAVErrorEventArgs e = new WebDAVErrorEventArgs();
        e.Charset=obj.GetCharset();
        e._ErrorCode = errorCode;
        e._Description = description;
        try {
          if (invoker != null && invoker != SynchronizationContext.Current) {
            InvokeEvent(OnError, e);
          } else {
            OnError(this, e);
          }
        }
        catch (System.Exception ex) {
          // A failure inside the OnError handler itself is only reported to obj. Routing it
          // through ReportEventError, as the other Fire methods do, would call the same failing
          // OnError handler again.
          NativeException icex59 = new NativeException(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message); obj.ReportError(icex59);
        }
      }
    }

    /// <summary>
    /// Fired every time a header line comes in.
    /// </summary>
    [Description("Fired every time a header line comes in.")]
    public event WebDAV.OnHeaderHandler OnHeader;
    /// <param name="e">A WebDAVHeaderEventArgs that contains the event data.</param>
    public delegate void OnHeaderHandler(object sender, WebDAVHeaderEventArgs e);

    [EditorBrowsable(EditorBrowsableState.Advanced)]
    public void FireHeader(string field, string value) {
      if (OnHeader != null) {
        WebDAVHeaderEventArgs e = new WebDAVHeaderEventArgs();
        e.Charset=obj.GetCharset();
        e._Field = field;
        e._Value = value;
        try {
          if (invoker != null && invoker != SynchronizationContext.Current) {
            InvokeEvent(OnHeader, e);
          } else {
            OnHeader(this, e);
          }
        }
        catch (System.Exception ex) {
          NativeException icex60 = new NativeException(ex, -1, "An unhandled error occurred in the Header event handler: " + ex.Message); ReportEventError(icex60);
          obj.ReportError(icex60); 
        }
      }
    }

    /// <summary>
    /// Fired once for each log message.
    /// </summary>
    [Description("Fired once for each log message.")]
    public event WebDAV.OnLogHandler OnLog;
    /// <param name="e">A WebDAVLogEventArgs that contains the event data.</param>
    public delegate void OnLogHandler(object sender, WebDAVLogEventArgs e);

    [EditorBrowsable(EditorBrowsableState.Advanced)]
    public void FireLog(int logLevel, string message, string logType) {
      if (OnLog != null) {
        WebDAVLogEventArgs e = new WebDAVLogEventArgs();
        e.Charset=obj.GetCharset();
        e._LogLevel = logLevel;
        e._Message = message;
        e._LogType = logType;
        try {
          if (invoker != null && invoker != SynchronizationContext.Current) {
            InvokeEvent(OnLog, e);
          } else {
            OnLog(this, e);
          }
        }
        catch (System.Exception ex) {
          NativeException icex61 = new NativeException(ex, -1, "An unhandled error occurred in the Log event handler: " + ex.Message); ReportEventError(icex61);
          obj.ReportError(icex61); 
        }
      }
    }

    /// <summary>
    /// Fired when a redirection is received from the server.
    /// </summary>
    [Description("Fired when a redirection is received from the server.")]
    public event WebDAV.OnRedirectHandler OnRedirect;
    /// <param name="e">A WebDAVRedirectEventArgs that contains the event data.</param>
    public delegate void OnRedirectHandler(object sender, WebDAVRedirectEventArgs e);

    /// <summary>
    /// accept is a one-element array used as an in/out flag. Element 0 seeds e.Accept and receives
    /// the handler's decision afterwards. The array must be non-null with at least one element.
    /// When nobody is subscribed, accept[0] keeps the value the caller passed in.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Advanced)]
    public void FireRedirect(string location, bool[] accept) {
      if (OnRedirect != null) {
        WebDAVRedirectEventArgs e = new WebDAVRedirectEventArgs();
        e.Charset=obj.GetCharset();
        e._Location = location;
        e._Accept = accept[0];
        try {
          if (invoker != null && invoker != SynchronizationContext.Current) {
            InvokeEvent(OnRedirect, e);
          } else {
            OnRedirect(this, e);
          }
        }
        catch (System.Exception ex) {
          NativeException icex62 = new NativeException(ex, -1, "An unhandled error occurred in the Redirect event handler: " + ex.Message); ReportEventError(icex62);
          obj.ReportError(icex62); 
        }
        // Copied back after the try/catch, so a value the handler set before throwing still takes
        // effect. With InvokeEvent this runs only after the posted handler has finished.
        accept[0] = e._Accept;
      }
    }

    /// <summary>
    /// This event fires for each entry returned through a property search.
    /// </summary>
    /// <remarks>
    /// The ResourceProperties event fires when a list entry is parsed from the Multistatus response.
    /// Each time the event fires, a structure representing the resource properties for one resource is
    /// passed back. The component passes a string version of this structure back to the client via this parameter.
    /// <p>
    /// If the component finds a match in the namespaces it knows about it will translate these
    /// qualified names into normal tags that can be parsed by the developer. Otherwise,
    /// the qualified names are written out on their own.</p>
    /// </remarks>
    [Description("This event fires for each entry returned through a property search.")]
    public event WebDAV.OnResourcePropertiesHandler OnResourceProperties;
    /// <param name="e">A WebDAVResourcePropertiesEventArgs that contains the event data.</param>
    public delegate void OnResourcePropertiesHandler(object sender, WebDAVResourcePropertiesEventArgs e);

    /// <summary>
    /// resourceProperties is passed through as one string. Any structure in it is produced before
    /// this call and is not interpreted here.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Advanced)]
    public void FireResourceProperties(string resourceURI, string resourceProperties) {
      if (OnResourceProperties != null) {
        WebDAVResourcePropertiesEventArgs e = new WebDAVResourcePropertiesEventArgs();
        e.Charset=obj.GetCharset();
        e._ResourceURI = resourceURI;
        e._ResourceProperties = resourceProperties;
        try {
          if (invoker != null && invoker != SynchronizationContext.Current) {
            InvokeEvent(OnResourceProperties, e);
          } else {
            OnResourceProperties(this, e);
          }
        }
        catch (System.Exception ex) {
          NativeException icex63 = new NativeException(ex, -1, "An unhandled error occurred in the ResourceProperties event handler: " + ex.Message); ReportEventError(icex63);
          obj.ReportError(icex63); 
        }
      }
    }

    /// <summary>
    /// Fired for every cookie set by the server.
    /// </summary>
    /// <remarks>
    /// 
    /// Please refer to the <b>HTTPCookie Type</b> for a detailed list of fields.
    /// 
    /// </remarks>
    [Description("Fired for every cookie set by the server.")]
    public event WebDAV.OnSetCookieHandler OnSetCookie;
    /// <param name="e">A WebDAVSetCookieEventArgs that contains the event data.</param>
    public delegate void OnSetCookieHandler(object sender, WebDAVSetCookieEventArgs e);

    /// <summary>
    /// All cookie attributes arrive as separate values. Expires stays a string, so no date parsing
    /// happens here and no parse error can arise from it.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Advanced)]
    public void FireSetCookie(string name, string value, string expires, string domain, string path, bool secure) {
      if (OnSetCookie != null) {
        WebDAVSetCookieEventArgs e = new WebDAVSetCookieEventArgs();
        e.Charset=obj.GetCharset();
        e._Name = name;
        e._Value = value;
        e._Expires = expires;
        e._Domain = domain;
        e._Path = path;
        e._Secure = secure;
        try {
          if (invoker != null && invoker != SynchronizationContext.Current) {
            InvokeEvent(OnSetCookie, e);
          } else {
            OnSetCookie(this, e);
          }
        }
        catch (System.Exception ex) {
          NativeException icex64 = new NativeException(ex, -1, "An unhandled error occurred in the SetCookie event handler: " + ex.Message); ReportEventError(icex64);
          obj.ReportError(icex64); 
        }
      }
    }

    /// <summary>
    /// Fired after the server presents its certificate to the client.
    /// </summary>
    /// <remarks>
    /// This event is fired when the client and server are establishing a secure connection,
    /// and the server sends its certificate to the client for verification. The client can view
    /// the certificate information and decide whether or not to continue. To accept the certificate, it is
    /// necessary to set the <i>accept</i> parameter to true. Although it is possible to accept the certificate
    /// blindly, developers are strongly encouraged to check certificates in all cases.
    /// </remarks>
    [Description("Fired after the server presents its certificate to the client.")]
    public event WebDAV.OnSSLServerAuthenticationHandler OnSSLServerAuthentication;
    /// <param name="e">A WebDAVSSLServerAuthenticationEventArgs that contains the event data.</param>
    public delegate void OnSSLServerAuthenticationHandler(object sender, WebDAVSSLServerAuthenticationEventArgs e);

    /// <summary>
    /// Uses the same in/out array convention as FireRedirect. When no handler is subscribed,
    /// accept[0] stays as passed, so the certificate decision is left entirely to the caller of
    /// this method. certEncoded is assigned by reference, not copied. CertEncoded in the args
    /// decodes whatever that array holds when it is read.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Advanced)]
    public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
      if (OnSSLServerAuthentication != null) {
        WebDAVSSLServerAuthenticationEventArgs e = new WebDAVSSLServerAuthenticationEventArgs();
        e.Charset=obj.GetCharset();
        e._CertEncodedB = certEncoded;
        e._CertSubject = certSubject;
        e._CertIssuer = certIssuer;
        e._Status = status;
        e._Accept = accept[0];
        try {
          if (invoker != null && invoker != SynchronizationContext.Current) {
            InvokeEvent(OnSSLServerAuthentication, e);
          } else {
            OnSSLServerAuthentication(this, e);
          }
        }
        catch (System.Exception ex) {
          NativeException icex65 = new NativeException(ex, -1, "An unhandled error occurred in the SSLServerAuthentication event handler: " + ex.Message); ReportEventError(icex65);
          obj.ReportError(icex65); 
        }
        // Written back after the catch, so an Accept value set before a handler exception is still
        // returned to the caller.
        accept[0] = e._Accept;
      }
    }

    /// <summary>
    /// Fired when secure connection progress messages are available.
    /// </summary>
    /// <remarks>
    /// This event is fired to show messages from the secure socket layer code.  These messages
    /// provide some insight into what is taking place during the course of secure communications.
    /// The information includes detailed internal information about the protocol, session, and
    /// algorithms as they become invoked on the connection.  This is mostly useful for debugging.
    /// </remarks>
    [Description("Fired when secure connection progress messages are available.")]
    public event WebDAV.OnSSLStatusHandler OnSSLStatus;
    /// <param name="e">A WebDAVSSLStatusEventArgs that contains the event data.</param>
    public delegate void OnSSLStatusHandler(object sender, WebDAVSSLStatusEventArgs e);

    [EditorBrowsable(EditorBrowsableState.Advanced)]
    public void FireSSLStatus(string message) {
      if (OnSSLStatus != null) {
        WebDAVSSLStatusEventArgs e = new WebDAVSSLStatusEventArgs();
        e.Charset=obj.GetCharset();
        e._Message = message;
        try {
          if (invoker != null && invoker != SynchronizationContext.Current) {
            InvokeEvent(OnSSLStatus, e);
          } else {
            OnSSLStatus(this, e);
          }
        }
        catch (System.Exception ex) {
          NativeException icex66 = new NativeException(ex, -1, "An unhandled error occurred in the SSLStatus event handler: " + ex.Message); ReportEventError(icex66);
          obj.ReportError(icex66); 
        }
      }
    }

    /// <summary>
    /// This event is fired when a document starts transferring (after the headers).
    /// </summary>
    /// <remarks>
    /// 
    /// This event is fired when a document starts transferring (after the headers). Direction is 0 if the document is
    /// an upload, and 1 if it is a download.
    /// 
    /// </remarks>
    [Description("This event is fired when a document starts transferring (after the headers).")]
    public event WebDAV.OnStartTransferHandler OnStartTransfer;
    /// <param name="e">A WebDAVStartTransferEventArgs that contains the event data.</param>
    public delegate void OnStartTransferHandler(object sender, WebDAVStartTransferEventArgs e);

    [EditorBrowsable(EditorBrowsableState.Advanced)]
    public void FireStartTransfer(int direction) {
      if (OnStartTransfer != null) {
        WebDAVStartTransferEventArgs e = new WebDAVStartTransferEventArgs();
        e.Charset=obj.GetCharset();
        e._Direction = direction;
        try {
          if (invoker != null && invoker != SynchronizationContext.Current) {
            InvokeEvent(OnStartTransfer, e);
          } else {
            OnStartTransfer(this, e);
          }
        }
        catch (System.Exception ex) {
          NativeException icex67 = new NativeException(ex, -1, "An unhandled error occurred in the StartTransfer event handler: " + ex.Message); ReportEventError(icex67);
          obj.ReportError(icex67); 
        }
      }
    }

    /// <summary>
    /// Fired when the HTTP status line is received from the server.
    /// </summary>
    [Description("Fired when the HTTP status line is received from the server.")]
    public event WebDAV.OnStatusHandler OnStatus;
    /// <param name="e">A WebDAVStatusEventArgs that contains the event data.</param>
    public delegate void OnStatusHandler(object sender, WebDAVStatusEventArgs e);

    [EditorBrowsable(EditorBrowsableState.Advanced)]
    public void FireStatus(string HTTPVersion, int statusCode, string description) {
      if (OnStatus != null) {
        WebDAVStatusEventArgs e = new WebDAVStatusEventArgs();
        e.Charset=obj.GetCharset();
        e._HTTPVersion = HTTPVersion;
        e._StatusCode = statusCode;
        e._Description = description;
        try {
          if (invoker != null && invoker != SynchronizationContext.Current) {
            InvokeEvent(OnStatus, e);
          } else {
            OnStatus(this, e);
          }
        }
        catch (System.Exception ex) {
          NativeException icex68 = new NativeException(ex, -1, "An unhandled error occurred in the Status event handler: " + ex.Message); ReportEventError(icex68);
          obj.ReportError(icex68); 
        }
      }
    }

    /// <summary>
    /// Fired while a document transfers (delivers document).
    /// </summary>
    [Description("Fired while a document transfers (delivers document).")]
    public event WebDAV.OnTransferHandler OnTransfer;
    /// <param name="e">A WebDAVTransferEventArgs that contains the event data.</param>
    public delegate void OnTransferHandler(object sender, WebDAVTransferEventArgs e);

    /// <summary>
    /// text is stored by reference and decoded only when Text is read, using the Charset copied
    /// from obj. Handlers that only read BytesTransferred or PercentDone never pay for the
    /// decoding.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Advanced)]
    public void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text) {
      if (OnTransfer != null) {
        WebDAVTransferEventArgs e = new WebDAVTransferEventArgs();
        e.Charset=obj.GetCharset();
        e._Direction = direction;
        e._BytesTransferred = bytesTransferred;
        e._PercentDone = percentDone;
        e._TextB = text;
        try {
          if (invoker != null && invoker != SynchronizationContext.Current) {
            InvokeEvent(OnTransfer, e);
          } else {
            OnTransfer(this, e);
          }
        }
        catch (System.Exception ex) {
          NativeException icex69 = new NativeException(ex, -1, "An unhandled error occurred in the Transfer event handler: " + ex.Message); ReportEventError(icex69);
          obj.ReportError(icex69); 
        }
      }
    }
 
    /// <summary>
    /// Raises OnError directly on the current thread. Unlike the Fire methods, it does not marshal
    /// through invoker and has no try block of its own. An exception thrown by the OnError handler
    /// therefore leaves the calling catch block, and the obj.ReportError call that follows it is
    /// skipped. Charset is not filled in on these args.
    /// </summary>
    void ReportEventError(NativeException ce) {
        if (OnError != null){
            WebDAVErrorEventArgs e = new WebDAVErrorEventArgs();
            e._ErrorCode = ce.GetCode();
            e._Description = ce.GetDescription();
            OnError(this,e);
        }
    }

    /// <summary>
    /// Turns the asynchronous SynchronizationContext.Post into a blocking call. The Fire method
    /// does not return until the handler has run, so values a handler writes, such as Accept, are
    /// read back only after it finishes. syncObj is held for the whole wait, which also serializes
    /// marshalled events coming from different threads.
    /// </summary>
    private void InvokeEvent(Delegate onEventDelegate, object onEventArgs) {
      // Captured by the posted delegate. The handler's thread writes it and this thread polls it.
      bool finished;
      System.Exception handlerError = null;
      lock (syncObj) {
        finished = false;
        // Inside the anonymous method the parameter named obj hides the field obj. The body only
        // uses this and onEventArgs. The state argument is null, so the parameter is always null.
        invoker.Post(delegate(object obj) {
          try {
            // DynamicInvoke wraps any exception the handler throws in TargetInvocationException.
            // That exception is kept and rethrown after the wait, into the calling Fire
            // method's catch block.
            onEventDelegate.DynamicInvoke(new object[] { this, onEventArgs });
          } catch (System.Exception ex) { handlerError = ex.InnerException ?? ex; } finally {
            // Set in finally so the polling loop below ends even when the handler throws.
            // Otherwise the calling thread would wait forever.
            finished = true;
          }
        }, null);

        // Polls in 10 ms steps until the posted delegate has set the flag.
        while (!finished) {
          ThreadWaiter.Wait(syncObj, 10);
        }
        if (handlerError != null) throw handlerError;
      }
    }
    #region Properties

    /// <summary>
    /// Both accessors always throw. Nothing in this class assigns invoker through this property.
    /// </summary>
    [Description("If set to a valid Control, all event calls are synchronized through it.")]
    [DefaultValue(null)]
    [Browsable(true)]
    public SynchronizationContext InvokeThrough { get { throw new IPWorksException("InvokeThrough is not supported in net6.0", null, "WebDAV"); } set { throw new IPWorksException("InvokeThrough is not supported in net6.0", null, "WebDAV"); } }


    /// <summary>
    /// Gets or sets an object that can be used to synchronize access to this component.
    /// </summary>
    [Description("Gets or sets an object that can be used to synchronize access to this component.")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public object SyncRoot {
      // Unlike the other properties, these accessors do not catch NativeException, so errors from
      // obj reach the caller unwrapped.
      get { return obj.GetSyncRoot(); }
      set { obj.SetSyncRoot(value); }
    }

    /// <summary>
    /// This property includes a list of acceptable MIME types for the request.
    /// </summary>
    /// <remarks>
    /// This property allows the client to tell the server that it accepts the given MIME type(s). The server may
    /// use this information to alter its operation based on the capabilities of the client.
    /// 
    /// <i>Note: This property is reset when it is read.</i>
    /// </remarks>
    [Category("WebDAV")]
    [Description("This property includes a list of acceptable MIME types for the request.")]
    [DefaultValue("")]
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public string Accept {
      // Every property accessor below follows this shape. It forwards to obj and rethrows a
      // NativeException wrapped with the component tag "WebDAV", so callers see a single exception
      // type. Any side effect on read happens inside obj.
      get {
        try {
          return obj.GetAccept();
        }
        catch(NativeException ex) {
          throw new IPWorksException(ex, "WebDAV"); 
        }
      }
      set {
        try {
          obj.SetAccept(value);
        }
        catch(NativeException ex) {
          throw new IPWorksException(ex, "WebDAV"); 
        }
      }
    }

    /// <summary>
    /// This property includes the Authorization string to be sent to the server.
    /// </summary>
    /// <remarks>
    /// The Authorization property allows you to specify the Authorization string used in preemptive authentication.
    /// The Authorization string consists of a type, which would be "Basic", "Digest" etc. (as defined in RFC2617), and
    /// type-specific information, such as UserID:Password for "Basic" authentication. The following
    /// example describes how to perform Basic Authentication using the Authorization property and how to do the same using
    /// the User and Password properties:
    /// 
    /// <pre>
    ///  ' To set the Authorization property:
    ///  webDAV1.Authorization = "Basic username:password"
    ///  
    ///  ' Or, to let the component set the Authorization for "Basic" authentication:
    ///  webDAV1.User = "username"
    ///  webDAV1.Password = "password"
    /// </pre>
    /// 
    /// If the Authorization property is set before making a request to the server, then that authorization information will be passed to the HTTP server.  If it is not set and
    /// the server returns a challenge to the component's request, then any user and password information supplied will be used to respond to the challenge.
    /// 
    /// <i>Note: This property is reset when it is read.</i>
    /// </remarks>
    [Category("WebDAV")]
    [Description("This property includes the Authorization string to be sent to the server.")]
    [DefaultValue("")]
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public string Authorization {
      get {
        try {
          return obj.GetAuthorization();
        }
        catch(NativeException ex) {
          throw new IPWorksException(ex, "WebDAV"); 
        }
      }
      set {
        try {
          obj.SetAuthorization(value);
        }
        catch(NativeException ex) {
          throw new IPWorksException(ex, "WebDAV"); 
        }
      }
    }

    /// <summary>
    /// This property specifies the authentication scheme to use when server authentication is required.
    /// </summary>
    /// <remarks>
    /// This property is used in conjunction with the User and Password properties to specify what type of authentication
    /// will be used.  The available options are:
    /// <ul><li>authBasic (0) - Basic authentication (default)<li>authDigest (1) - MD5 authentication</ul>
    /// </remarks>
    [Category("WebDAV")]
    [Description("This property specifies the authentication scheme to use when server authentication is required.")]
    [DefaultValue(WebDAVAuthSchemes.authBasic)]
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public WebDAVAuthSchemes AuthScheme {
      // The int from obj is cast without a range check. A value outside the enum comes back as an
      // undefined member, not as an error. The same applies to Depth, FollowRedirects and
      // SSLProvider.
      get {
        try {
          return (WebDAVAuthSchemes) obj.GetAuthScheme();
        }
        catch(NativeException ex) {
          throw new IPWorksException(ex, "WebDAV"); 
        }
      }
      set {
        try {
          // The enum is passed as its int value, so any int cast to the enum type reaches obj
          // unchecked.
          obj.SetAuthScheme((int) value);
        }
        catch(NativeException ex) {
          throw new IPWorksException(ex, "WebDAV"); 
        }
      }
    }

    /// <summary>
    /// Whether the component is connected.
    /// </summary>
    /// <remarks>
    /// Note that IPWorks is a 'non-persistent' client, meaning that communication with the server is only active while an operation is underway. Typically the component will establish a connection at the beginning of an operation and shut it down when the operation concludes. In this scenario the Connected property can only be checked while an operation is in progress, otherwise it will return false. While IPWorks does support persistence, it is generally not recommended for clients, which are expected to spend most of their time idle.
    /// 
    /// </remarks>
    [Category("WebDAV")]
    [Description("Whether the component is connected.")]
    [DefaultValue(false)]
    [ReadOnly(true)]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public bool Connected {
      // Read live from obj on every access; nothing is cached here.
      get {
        try {
          return obj.IsOpen();
        }
        catch(NativeException ex) {
          throw new IPWorksException(ex, "WebDAV"); 
        }
      }
    }

    /// <summary>
    /// A collection of cookies.
    /// </summary>
    /// <remarks>
    /// This collection represents the cookies that are sent (or to be sent) to the server. For more
    /// information on the fields within this collection, please review the <b>HTTPCookie</b> type.
    /// </remarks>
    [Category("WebDAV")]
    [Description("A collection of cookies.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Browsable(false)]
    public HTTPCookieList Cookies {
      get {
        try {
          // Each read constructs a new list object, so two reads are never the same reference.
          // There is no setter; cookies are changed through the returned list or AddCookie.
          return new HTTPCookieList(obj.GetCookies(), false);
        }
        catch(NativeException ex) {
          throw new IPWorksException(ex, "WebDAV"); 
        }
      }
    }

    /// <summary>
    /// This property specifies the depth associated with the current operation.
    /// </summary>
    /// <remarks>
    /// This property defines the depth at which the current operation is able to effect.
    /// This property has different impact under different operations. For ListDirectory, 
    /// the Depth will define how many directories deep resources will be returned. For LockResource
    /// this defines the level which the resource lock will permeate. It is important to note 
    /// that if the client exceeds an allowed Depth the server will return a Precondition Failed error.
    /// </remarks>
    [Category("WebDAV")]
    [Description("This property specifies the depth associated with the current operation.")]
    [DefaultValue(WebDAVDepths.dpUnspecified)]
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public WebDAVDepths Depth {
      get {
        try {
          return (WebDAVDepths) obj.GetDepth();
        }
        catch(NativeException ex) {
          throw new IPWorksException(ex, "WebDAV"); 
        }
      }
      set {
        try {
          obj.SetDepth((int) value);
        }
        catch(NativeException ex) {
          throw new IPWorksException(ex, "WebDAV"); 
        }
      }
    }

    /// <summary>
    /// A set of properties related to firewall access.
    /// </summary>
    [Category("WebDAV")]
    [Description("A set of properties related to firewall access.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Browsable(true)]
    public Firewall Firewall {
      get {
        try {
          // A null from obj is returned as null. Otherwise each read builds a new Firewall object
          // around the settings.
          FirewallSettings iwp_value = obj.GetFirewallSettings();
          return (iwp_value == null) ? null : new Firewall(iwp_value);
        }
        catch(NativeException ex) {
          throw new IPWorksException(ex, "WebDAV"); 
        }
      }
      set {
        try {
          // Assigning null passes null to obj. Otherwise the underlying settings object is taken
          // from value through Unwrap.
          obj.SetFirewallSettings(value == null ? null : value.Unwrap());
        }
        catch(NativeException ex) {
          throw new IPWorksException(ex, "WebDAV"); 
        }
      }
    }

    /// <summary>
    /// The designer finds this method through the ShouldSerialize naming convention. It reads the
    /// property, so a failure in obj surfaces as the wrapped exception during code generation.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Advanced)]
    private bool ShouldSerializeFirewall() { 
      return (this.Firewall != null);
    }
    /// <summary>
    /// Determines what happens when the server issues a redirect.
    /// </summary>
    /// <remarks>
    /// This property determines how the component will handle a server redirect. The possible values
    /// are as follows:
    /// <ul><li>frNever(0) - Never follow redirects (default).</li><li>frRetryAlways - Always follow redirects, even if it means changing request type.</li><li>frRetrySameType - Only follow redirects if the request type can be retained.</li></ul>
    /// </remarks>
    [Category("WebDAV")]
    [Description("Determines what happens when the server issues a redirect.")]
    [DefaultValue(WebDAVFollowRedirects.frNever)]
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public WebDAVFollowRedirects FollowRedirects {
      get {
        try {
          return (WebDAVFollowRedirects) obj.GetFollowRedirects();
        }
        catch(NativeException ex) {
          throw new IPWorksException(ex, "WebDAV"); 
        }
      }
      set {
        try {
          obj.SetFollowRedirects((int) value);
        }
        catch(NativeException ex) {
          throw new IPWorksException(ex, "WebDAV"); 
        }
      }
    }

    /// <summary>
    /// The current status of the component.
    /// </summary>
    /// <remarks>
    /// This property is the status of the component. If the component is busy performing an action that was
    /// invoked earlier and is waiting for it to complete, this property will return false.
    /// </remarks>
    [Category("WebDAV")]
    [Description("The current status of the component.")]
    [DefaultValue(true)]
    [ReadOnly(true)]
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public bool Idle {
      get {
        try {
          return obj.IsIdle();
        }
        catch(NativeException ex) {
          throw new IPWorksException(ex, "WebDAV"); 
        }
      }
    }

    /// <summary>
    /// This property includes the path to a local file used for DAV operations.
    /// </summary>
    /// <remarks>
    /// This property defines the path of a local file to be used in DAV operations.
    /// This property works in conjunction with the ResourceData and SetUploadStream.
    /// The LocalFile is used as the full, correct path to a local file.  If a file is
    /// specified in this property, the file will be utilized (ignoring data from
    /// ResourceData and SetUploadStream). If this property is left blank, the data will be pulled from the
    /// alternate methods.
    /// </remarks>
    [Category("WebDAV")]
    [Description("This property includes the path to a local file used for DAV operations.")]
    [DefaultValue("")]
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public string LocalFile {
      // Backed by obj's ContentType3 get/set pair, the same pair the constructor resets to an
      // empty string.
      get {
        try {
          return obj.GetContentType3();
        }
        catch(NativeException ex) {
          throw new IPWorksException(ex, "WebDAV"); 
        }
      }
      set {
        try {
          obj.SetContentType3(value);
        }
        catch(NativeException ex) {
          throw new IPWorksException(ex, "WebDAV"); 
        }
      }
    }

    /// <summary>
    /// The name of the local host or user-assigned IP interface through which connections are initiated or accepted.
    /// </summary>
    /// <remarks>
    /// This specifies the local network interface through which Internet connections are made or accepted.  An IP address or host name can be used, and the component will resolve host names to IP addresses automatically.  <P>	</P> If LocalHost is left empty (default), the default IP address for the local host (as chosen by the OS) will be used.  If the local host has multiple IP addresses assigned, the property may be set to any of the local host's assigned IP addresses to specify which one to use.  On multihomed hosts, the TCP/IP service provider chooses the local host address when it is not specified.                      <p>	</p> The LocalHost property can also be set to a valid IP interface to bind to an interface other than the primary interface. When connecting (e.g. when used with HTTP) the LocalHost can be set to bind to any of the local IP interfaces. In the event that the LocalHost is set to 0.0.0.0 (or in IPv6 - ::0) the component binds to all IP interfaces and will accept connections on any of them. 
    /// </remarks>
    [Category("WebDAV")]
    [Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")]
    [DefaultValue("")]
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public string LocalHost {
      get {
        try {
          return obj.GetLocalHost();
        }
        catch(NativeException ex) {
          throw new IPWorksException(ex, "WebDAV"); 
        }
      }
      set {
        try {
          obj.SetLocalHost(value);
        }
        catch(NativeException ex) {
          throw new IPWorksException(ex, "WebDAV"); 
        }
      }
    }

    /// <summary>
    /// This property specifies the principle that owns the current resource lock.
    /// </summary>
    /// <remarks>
    /// This property allows the developer to specify the description of the principle that
    /// owns the current resource lock. This description is returned with active lock discovery
    /// and is a comment for holder reference.
    /// </remarks>
    [Category("WebDAV")]
    [Description("This property specifies the principle that owns the current resource lock.")]
    [DefaultValue("")]
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public string LockOwner {
      get {
        try {
          return obj.GetLockOwner();
        }
        catch(NativeException ex) {
          throw new IPWorksException(ex, "WebDAV"); 
        }
      }
      set {
        try {
          obj.SetLockOwner(value);
        }
        catch(NativeException ex) {
          throw new IPWorksException(ex, "WebDAV"); 
        }
      }
    }

    /// <summary>
    /// This property specifies the scope of the current resource lock.
    /// </summary>
    /// <remarks>
    /// This property specifies the scope of the current resource lock. The lock scope determines the principles
    /// that will share the lock upon the resource. The options are:
    /// <ul><li>lscExclusive - There is only on lock user to the resource.</li><li>lscShared - There are multiple lock users. The LockToken must define all tokens using this format ("token_1","token_2", ..., "token_n").</li></ul>
    /// </remarks>
    [Category("WebDAV")]
    [Description("This property specifies the scope of the current resource lock.")]
    [DefaultValue("")]
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public string LockScope {
      get {
        try {
          return obj.GetLockScope();
        }
        catch(NativeException ex) {
          throw new IPWorksException(ex, "WebDAV"); 
        }
      }
      set {
        try {
          obj.SetLockScope(value);
        }
        catch(NativeException ex) {
          throw new IPWorksException(ex, "WebDAV"); 
        }
      }
    }

    /// <summary>
    /// This property includes the time to live for the current resource lock.
    /// </summary>
    /// <remarks>
    /// This property allow the developer to specify the life of the current resource lock in seconds. The client will define
    /// how long it wants (in seconds) the lock to last. This is a request and the server is not forced to allow the length
    /// of lock requested. It is important to note that the length of an active lock can change at any time by the server.
    /// Also each time an operation submits contributions to a resource (while a lock is held) the lock timeout count is reset. 
    /// If the resource becomes unlocked it can only be re-locked by a new LockResource operation.
    /// </remarks>
    [Category("WebDAV")]
    [Description("This property includes the time to live for the current resource lock.")]
    [DefaultValue(0)]
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public int LockTimeout {
      get {
        try {
          // The getter reads GetLockTimeoutSeconds while the setter calls SetLockTimeout. The 0
          // default matches the constructor.
          return obj.GetLockTimeoutSeconds();
        }
        catch(NativeException ex) {
          throw new IPWorksException(ex, "WebDAV"); 
        }
      }
      set {
        try {
          obj.SetLockTimeout(value);
        }
        catch(NativeException ex) {
          throw new IPWorksException(ex, "WebDAV"); 
        }
      }
    }

    /// <summary>
    /// The lock string to be used when submitting operations on a locked resource.
    /// </summary>
    /// <remarks>
    /// The LockToken property is used to specify a lock token to use when accessing  locked resource.
    /// A lock token is returned when you use the LockResource method to lock a resource. In order to send a request
    /// to a shared lock resource, multiple LockToken's must be specified in comma delineated format as follows:
    /// <ul><li> "lock_token_1","lock_token_2",...,"lock_token_n"</ul>
    /// </remarks>
    [Category("WebDAV")]
    [Description("The lock string to be used when submitting operations on a locked resource.")]
    [DefaultValue("")]
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public string LockToken {
      get {
        try {
          return obj.GetLockToken();
        }
        catch(NativeException ex) {
          throw new IPWorksException(ex, "WebDAV"); 
        }
      }
      set {
        try {
          // A list of tokens for a shared lock is passed as one string. No splitting or validation
          // happens here.
          obj.SetLockToken(value);
        }
        catch(NativeException ex) {
          throw new IPWorksException(ex, "WebDAV"); 
        }
      }
    }

    /// <summary>
    /// This property specifies the type of the current resource lock.
    /// </summary>
    /// <remarks>
    /// This property indicates the current lock type being used. This property passes back information
    /// during lock discovery. It gets set when a LockResource operation successfully returns for the resource.
    /// Currently only "write" is supported.
    /// </remarks>
    [Category("WebDAV")]
    [Description("This property specifies the type of the current resource lock.")]
    [DefaultValue("write")]
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public string LockType {
      get {
        try {
          return obj.GetLockType();
        }
        catch(NativeException ex) {
          throw new IPWorksException(ex, "WebDAV"); 
        }
      }
      set {
        try {
          obj.SetLockType(value);
        }
        catch(NativeException ex) {
          throw new IPWorksException(ex, "WebDAV"); 
        }
      }
    }

    /// <summary>
    /// This property includes the collection of namespaces in the current stack.
    /// </summary>
    /// <remarks>
    /// This property is used to specify the namespaces that are in scope for the current request. New
    /// namespaces that are added using the AddNamespace method will be added to this collection.
    /// </remarks>
    [Category("WebDAV")]
    [Description("This property includes the collection of namespaces in the current stack.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Browsable(false)]
    public XMLNamespaceList Namespaces {
      get {
        try {
          // Each read constructs a new list object over the namespaces held by obj. There is no
          // setter; use AddNamespace.
          return new XMLNamespaceList(obj.GetNamespaces(), false);
        }
        catch(NativeException ex) {
          throw new IPWorksException(ex, "WebDAV"); 
        }
      }
    }

    /// <summary>
    /// Other headers as determined by the user (optional).
    /// </summary>
    /// <remarks>
    /// This property allows the user to specify any other headers they desire.
    /// </remarks>
    [Category("WebDAV")]
    [Description("Other headers as determined by the user (optional).")]
    [DefaultValue("")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public string OtherHeaders {
      get {
        try {
          return obj.GetOtherHeaders();
        }
        catch(NativeException ex) {
          throw new IPWorksException(ex, "WebDAV"); 
        }
      }
      set {
        try {
          obj.SetOtherHeaders(value);
        }
        catch(NativeException ex) {
          throw new IPWorksException(ex, "WebDAV"); 
        }
      }
    }

    /// <summary>
    /// This property includes a collection of headers returned from the last request.
    /// </summary>
    /// <remarks>
    /// This property is a parsed version of the server headers returned from the last transfer.
    /// 
    /// <i>Note: This property is reset when a new request is made.</i>
   /// </remarks>
    [Category("WebDAV")]
    [Description("This property includes a collection of headers returned from the last request.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Browsable(false)]
    public HeaderList ParsedHeaders {
      get {
        try {
          return new HeaderList(obj.GetRequestHeaders(), true);
        }
        catch(NativeException ex) {
          throw new IPWorksException(ex, "WebDAV"); 
        }
      }
    }

    /// <summary>
    /// This property includes a password if authentication is to be used.
    /// </summary>
    /// <remarks>
    /// Password is used when authentication is required.  If no username is specified by using User, then no authentication will be attempted.
    /// </remarks>
    [Category("WebDAV")]
    [Description("This property includes a password if authentication is to be used.")]
    [DefaultValue("")]
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public string Password {
      get {
        try {
          return obj.GetPassword();
        }
        catch(NativeException ex) {
          throw new IPWorksException(ex, "WebDAV"); 
        }
      }
      set {
        try {
          obj.SetPassword(value);
        }
        catch(NativeException ex) {
          throw new IPWorksException(ex, "WebDAV"); 
        }
      }
    }

    /// <summary>
    /// This property includes a collection of WebDAV properties.
    /// </summary>
    /// <remarks>
    /// This property is a list of the last set of properties.
    /// 
    /// <i>Note: This property is reset when a new FindProperties or FindPropertyNames request is made.</i>
    /// </remarks>
    [Category("WebDAV")]
    [Description("This property includes a collection of WebDAV properties.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Browsable(true)]
    public DAVPropertyList Properties {
      get {
        try {
          // Each read constructs a new list object. There is no setter, so changes go through the
          // returned list.
          return new DAVPropertyList(obj.GetProperties(), false);
        }
        catch(NativeException ex) {
          throw new IPWorksException(ex, "WebDAV"); 
        }
      }
    }

    /// <summary>
    /// A set of properties related to proxy access.
    /// </summary>
    [Category("WebDAV")]
    [Description("A set of properties related to proxy access.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Browsable(true)]
    public Proxy Proxy {
      get {
        try {
          // Same null handling as Firewall: null from obj stays null, and each other read builds a
          // new wrapper.
          ProxyConfiguration iwp_value = obj.GetProxySettings();
          return (iwp_value == null) ? null : new Proxy(iwp_value);
        }
        catch(NativeException ex) {
          throw new IPWorksException(ex, "WebDAV"); 
        }
      }
      set {
        try {
          obj.SetProxySettings(value == null ? null : value.Unwrap());
        }
        catch(NativeException ex) {
          throw new IPWorksException(ex, "WebDAV"); 
        }
      }
    }

    /// <summary>
    /// The designer writes Proxy only when the getter returns non-null.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Advanced)]
    private bool ShouldSerializeProxy() { 
      return (this.Proxy != null);
    }
    /// <summary>
    /// This property includes the referer URL/document (optional).
    /// </summary>
    /// <remarks>
    /// This property provides an (optional) mechanism for the user to specify the URL
    /// that is referring to this document. This means that the URL specified in this
    /// field might hold a link to the current document.   URLs will only be a referer if the
    /// protocol function supports referers.  Protocols that do not support referers ignore this
    /// field.
    /// </remarks>
    [Category("WebDAV")]
    [Description("This property includes the referer URL/document (optional).")]
    [DefaultValue("")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public string Referer {
      get {
        try {
          return obj.GetReferer();
        }
        catch(NativeException ex) {
          throw new IPWorksException(ex, "WebDAV"); 
        }
      }
      set {
        try {
          obj.SetReferer(value);
        }
        catch(NativeException ex) {
          throw new IPWorksException(ex, "WebDAV"); 
        }
      }
    }

    /// <summary>
    /// Specifies the data to be uploaded to the WebDAV server.
    /// </summary>
    /// <remarks>
    /// This property contains the local copy of the information transferred and stored in the
    /// component.
    /// 
    /// When sending data the data is either pulled from the file specified in LocalFile or
    /// from a stream specified by SetUploadStream.  The ResourceDataB/ResourceData property is
    /// not involved in transfer (this is true for other components too. The send data is defined to be
    /// in the send data stream already.)
    /// </remarks>
    [Category("WebDAV")]
    [Description("Specifies the data to be uploaded to the WebDAV server.")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public byte[] ResourceDataB {
      get {
        try {
          // Returns the array obj hands back, with no clone on this side.
          return obj.GetContentBytes();
        }
        catch(NativeException ex) {
          throw new IPWorksException(ex, "WebDAV"); 
        }
      }
      set {
        try {
          // Cloned so later changes to the caller's array cannot alter the data already stored.
          // Null is passed through as null.
          obj.SetContentBytes((value != null) ? (byte[]) value.Clone() : null);
        }
        catch(NativeException ex) {
          throw new IPWorksException(ex, "WebDAV"); 
        }
      }
    }

    [Category("WebDAV")]
    [DefaultValue("")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    [Description("Specifies the data to be uploaded to the WebDAV server.")]
    public string ResourceData {
      get {
        try {
          // Decoded with the charset current at read time. ResourceData and ResourceDataB share
          // one store in obj, so setting either one replaces the other. Text round-trips only if
          // the charset is the same when it is set and when it is read.
          return EncodingHelper.ToText(obj.GetContentBytes(), obj.GetCharset());
        }
        catch(NativeException ex) {
          throw new IPWorksException(ex, "WebDAV"); 
        }
      }
      set {
        try {
          // Encoded with the charset current at set time.
          obj.SetContentBytes(EncodingHelper.ToBytes(value, obj.GetCharset()));
        }
        catch(NativeException ex) {
          throw new IPWorksException(ex, "WebDAV"); 
        }
      }
    }
    /// <summary>
    /// Stores the part of value selected by offset and length through StringUtil.CopyRange. Range
    /// checks, if any, happen there.
    /// </summary>
    public void SetResourceData(byte[] value, int offset, int length) {
      try {
        obj.SetContentBytes(StringUtil.CopyRange(value, offset, length));
      }
      catch(NativeException ex) {
        throw new IPWorksException(ex, "WebDAV"); 
      }
    }

    /// <summary>
    /// This property includes a collection of resources resulting from the last directory listing.
    /// </summary>
    /// <remarks>
    /// This property is a list of URLs returned from the last ListDirectory request.
    /// 
    /// <i>Note: This property is reset when a new ListDirectory request is made.</i>
    /// </remarks>
    [Category("WebDAV")]
    [Description("This property includes a collection of resources resulting from the last directory listing.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Browsable(true)]
    public DAVResourceList Resources {
      get {
        try {
          // Each read constructs a new list object over the results held in obj.
          return new DAVResourceList(obj.GetResources(), true);
        }
        catch(NativeException ex) {
          throw new IPWorksException(ex, "WebDAV"); 
        }
      }
    }

    /// <summary>
    /// Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.
    /// </summary>
    /// <remarks>
    /// If this value is set, the default server authentication behavior is bypassed, and the server certificate
    /// is validated against the one provided. If the client accepts the server certificate, the connection succeeds; otherwise it fails.
    /// </remarks>
    [Category("WebDAV")]
    [Description("Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Browsable(true)]
    [Editor("nsoftware.IPWorks.CertificateUITypeEditor, nsoftware.IPWorks.Design, Version=26.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
    public Certificate SSLAcceptServerCert {
      get {
        try {
          Certificate2 iwp_value = obj.GetSSLAcceptServerCert();
          // Same null handling as the other wrapper properties: null stays null, and each other
          // read builds a new Certificate.
          return (iwp_value == null) ? null : new Certificate(iwp_value);
        }
        catch(NativeException ex) {
          throw new IPWorksException(ex, "WebDAV"); 
        }
      }
      set {
        try {
          // Assigning null passes null to obj.
          obj.SetSSLAcceptServerCert(value == null ? null : value.Unwrap());
        }
        catch(NativeException ex) {
          throw new IPWorksException(ex, "WebDAV"); 
        }
      }
    }

    /// <summary>
    /// The designer writes this certificate only when one is set.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Advanced)]
    private bool ShouldSerializeSSLAcceptServerCert() { 
      return (SSLAcceptServerCert != null);
    }
    /// <summary>
    /// The certificate to be used during Secure Sockets Layer (SSL) negotiation.
    /// </summary>
    /// <remarks>
    /// If the server requests a client certificate during the SSL handshake, the component
    /// will send this certificate to the server. If the server does not request a certificate,
    /// this certificate is ignored and the SSL handshake proceeds normally.
    /// If this property is not set, no certificate will be sent to the server.
    /// </remarks>
    [Category("WebDAV")]
    [Description("The certificate to be used during Secure Sockets Layer (SSL) negotiation.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Browsable(true)]
    [Editor("nsoftware.IPWorks.CertificateUITypeEditor, nsoftware.IPWorks.Design, Version=26.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
    public Certificate SSLCert {
      get {
        try {
          Certificate2 iwp_value = obj.GetSSLCert();
          return (iwp_value == null) ? null : new Certificate(iwp_value);
        }
        catch(NativeException ex) {
          throw new IPWorksException(ex, "WebDAV"); 
        }
      }
      set {
        try {
          obj.SetSSLCert(value == null ? null : value.Unwrap());
        }
        catch(NativeException ex) {
          throw new IPWorksException(ex, "WebDAV"); 
        }
      }
    }

    /// <summary>
    /// The designer writes the client certificate only when one is set.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Advanced)]
    private bool ShouldSerializeSSLCert() { 
      return (SSLCert != null);
    }
    /// <summary>
    /// The Secure Sockets Layer/Transport Layer Security (SSL/TLS) implementation to use.
    /// </summary>
    /// <remarks>
    /// IPWorks can utilize multiple SSL/TLS implementations.  The available choices are:
    /// <ul><li>sslpAutomatic(0) - (default) Use the SSL implementation that best matches platform being used. On Windows, the Microsoft system TLS library is used for SSL/TLS by default (unless specified otherwise), while on all other platforms the internal (nsoftware) SSL/TLS implementation is used (cryptlib).</li><li>sslpInternal(1) - Always use the internal (nsoftware) SSL/TLS implementation (SChannel on Windows).</li><li>sslpPlatform(2) - Always use the system-installed SSL/TLS. On Windows you can select the chosen library using the GlobalSSLLibrary in the nsoftware.GardeLia.GlobalConfig class.</li></ul>
    /// </remarks>
    [Category("WebDAV")]
    [Description("The Secure Sockets Layer/Transport Layer Security (SSL/TLS) implementation to use.")]
    [DefaultValue(WebDAVSSLProviders.sslpAutomatic)]
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public WebDAVSSLProviders SSLProvider {
      get {
        try {
          return (WebDAVSSLProviders) obj.GetSSLProvider();
        }
        catch(NativeException ex) {
          throw new IPWorksException(ex, "WebDAV"); 
        }
      }
      set {
        try {
          obj.SetSSLProvider((int) value);
        }
        catch(NativeException ex) {
          throw new IPWorksException(ex, "WebDAV"); 
        }
      }
    }

    /// <summary>
    /// The server certificate for the last established connection.
    /// </summary>
    /// <remarks>
    /// 
    /// When using SSL this property contains the server's certificate after the connection is established.
    /// 
    /// </remarks>
    [Category("WebDAV")]
    [Description("The server certificate for the last established connection.")]
    [ReadOnly(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Browsable(true)]
    public Certificate SSLServerCert {
      get {
        try {
          Certificate2 iwp_value = obj.GetSSLServerCert();
          return (iwp_value == null) ? null : new Certificate(iwp_value);
        }
        catch(NativeException ex) {
          throw new IPWorksException(ex, "WebDAV"); 
        }
      }
    }

    /// <summary>
    /// Always false. The server certificate is read-only and exists only after a connection is
    /// made, so it is never written into designer code.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Advanced)]
    private bool ShouldSerializeSSLServerCert() { 
      return false;
    }
    /// <summary>
    /// This property is the first line of the last server response.
    /// </summary>
    /// <remarks>
    /// This property is the status line returned from the last request. It is the first line of the
    /// headers received from the server.
    /// 
    /// <i>Note: This property is reset when a new request is made.</i>
    /// </remarks>
    [Category("WebDAV")]
    [Description("This property is the first line of the last server response.")]
    [DefaultValue("")]
    [ReadOnly(true)]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public string StatusLine {
      get {
        try {
          return obj.GetStatusLine();
        }
        catch(NativeException ex) {
          throw new IPWorksException(ex, "WebDAV"); 
        }
      }
    }

    /// <summary>
    /// The timeout for the component.
    /// </summary>
    /// <remarks>
    /// The Timeout property governs the timeout period for the component. If this property is set to
    /// 0, operations will run until they complete successfully or are canceled (i.e. blocking calls).
    /// <p>
    /// If this property is set to a positive value, then all network operations are governed by this
    /// setting. When calling blocking operations such as GetResource, these will return after the Timeout amount of
    /// time regardless of whether the transfer is complete or not; to ensure that the transfer is complete,
    /// either set the Timeout to 0 or check the Idle and Connected properties.
    /// When the timeout expires without the operation completing, the component fires
    /// the OnError event with a timeout error code.</p>
    /// </remarks>
    [Category("WebDAV")]
    [Description("The timeout for the component.")]
    [DefaultValue(60)]
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public int Timeout {
      get {
        try {
          return obj.GetTimeout();
        }
        catch(NativeException ex) {
          throw new IPWorksException(ex, "WebDAV"); 
        }
      }
      set {
        try {
          // The value is forwarded unchanged. The 60 default matches the constructor.
          obj.SetTimeout(value);
        }
        catch(NativeException ex) {
          throw new IPWorksException(ex, "WebDAV"); 
        }
      }
    }

    /// <summary>
    /// This property includes the contents of the last response from the server.
    /// </summary>
    /// <remarks>
    /// This property is the data returned from the last transfer.  It is the raw, unparsed
    /// content that comes as a response from the server.  This property is set and unset along
    /// with the header property for any standard request.
    /// </remarks>
    [Category("WebDAV")]
    [Description("This property includes the contents of the last response from the server.")]
    [ReadOnly(true)]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public byte[] TransferredDataB {
      get {
        try {
          // Raw bytes of the last response as obj returns them.
          return obj.GetResponseBody();
        }
        catch(NativeException ex) {
          throw new IPWorksException(ex, "WebDAV"); 
        }
      }
    }

    [Category("WebDAV")]
    [DefaultValue("")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    [Description("This property includes the contents of the last response from the server.")]
    public string TransferredData {
      get {
        try {
          // The same bytes as TransferredDataB, decoded with the charset current at read time.
          return EncodingHelper.ToText(obj.GetResponseBody(), obj.GetCharset());
        }
        catch(NativeException ex) {
          throw new IPWorksException(ex, "WebDAV"); 
        }
      }
    }

    /// <summary>
    /// The full set of headers as received from the server.
    /// </summary>
    /// <remarks>
    /// This property contains the last set of headers received from the server.
    /// 
    /// The headers are in a MIME-like format and are separated by a CRLF pair.
    /// 
    /// Known headers and their values are also reported in the ParsedHeaders property collection.
    /// </remarks>
    [Category("WebDAV")]
    [Description("The full set of headers as received from the server.")]
    [DefaultValue("")]
    [ReadOnly(true)]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public string TransferredHeaders {
      get {
        try {
          return obj.GetTransferredHeaders();
        }
        catch(NativeException ex) {
          throw new IPWorksException(ex, "WebDAV"); 
        }
      }
    }

    /// <summary>
    /// This property includes a user name if authentication is to be used.
    /// </summary>
    /// <remarks>
    /// User is used when authentication is required.  The username and password will be encoded by the component and passed to the server for authentication.  Authorization must be empty, as any specified value will take precedence over the user/password specification.
    /// </remarks>
    [Category("WebDAV")]
    [Description("This property includes a user name if authentication is to be used.")]
    [DefaultValue("")]
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public string User {
      get {
        try {
          return obj.GetUsername();
        }
        catch(NativeException ex) {
          throw new IPWorksException(ex, "WebDAV"); 
        }
      }
      set {
        try {
          obj.SetUsername(value);
        }
        catch(NativeException ex) {
          throw new IPWorksException(ex, "WebDAV"); 
        }
      }
    }
    #endregion
    /// <summary>
    /// Adds a cookie, by cookie name and value, into the Cookies collection.
    /// </summary>
    public void AddCookie(string cookieName, string cookieValue) {
      // Every public method follows this shape. RTKCheck runs first, so a license failure throws
      // before obj is touched. A NativeException from obj is then rethrown wrapped with the tag
      // "WebDAV".
      RTKCheck();
      try {
        obj.AddCookie(cookieName, cookieValue);
      }
      catch(NativeException ex) {
        throw new IPWorksException(ex, "WebDAV"); 
      }
    }

    /// <summary>
    /// Adds a namespace to the namespace stack used for XML parsing.
    /// </summary>
    /// <remarks>
    /// This properties allows the developer to add a namespace to the stack handed off for XML unmarshalling.
    /// If the developer does not specify any namespaces (and thus a namespace list results empty) the component
    /// will default to recognizing the DAV:, ANSI: and MICROSOFT: namespaces.
    /// </remarks>
    /// <param name="prefix">The alias defined in the Multistatus response for the namespace.</param>
    /// <param name="namespaceURI">The fully qualified URI for the namespace.</param>
    public void AddNamespace(string prefix, string namespaceURI) {
      RTKCheck();
      try {
        obj.AddNamespacePrefix(prefix, namespaceURI);
      }
      catch(NativeException ex) {
        throw new IPWorksException(ex, "WebDAV"); 
      }
    }

    /// <summary>
    /// Determine if a DAV resource exists.
    /// </summary>
    /// <remarks>
    /// This method takes advantage of the optimized HTML method HEAD to determine that a resource exists as
    /// requested if the return value is true.
    /// </remarks>
    /// <param name="resourceURI">The URI to the resource in question.</param>
    public bool CheckFileExists(string resourceURI) {
      RTKCheck();
      try {
        // Returns obj's answer directly. Any failure surfaces as an exception, not as false.
        return obj.Exists(resourceURI);
      }
      catch(NativeException ex) {
        throw new IPWorksException(ex, "WebDAV"); 
      }
    }

    /// <summary>
    /// A few keys are answered locally before RTKCheck, so they work even if the runtime license
    /// check would throw. Everything else is forwarded to obj.Config after the check.
    /// </summary>
    public string Config(string configurationString) {
      // These comparisons are exact and case-sensitive. For example, "nodeid" does not match here
      // and falls through to obj.Config. A null string fails all of them without throwing.
      if (configurationString == "NodeID") return NodeIdProvider.GetNodeId(); 
      if (configurationString == "BuildInfo") return "26.0.9785";
      if (configurationString == "MajorVersion") return "26";
      if (configurationString == "LicenseInfo") return LicenseHelper.GetLicenseInfo(61, typeof(WebDAV), rtk, "");
      // Case-sensitive prefix test under the invariant culture. The text after the prefix is
      // passed on, so "SetEditionAndPlat=X" passes "X". The method then returns an empty string
      // without consulting obj or checking the license.
      if (configurationString != null && configurationString.StartsWith("SetEditionAndPlat=", StringComparison.InvariantCulture)) {
        LicenseHelper.SetEditionAndPlatform(configurationString.Substring("SetEditionAndPlat=".Length));
        return "";
      }
      // Matched after trimming and ignoring case, and only when an '=' appears after the first
      // character. A string containing only "UseFIPSCompliantAPI" does not match. The setting is
      // applied here, and the same string is still forwarded to obj.Config below.
      if (configurationString != null && configurationString.Trim().StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0) {
        LicenseHelper.ApplyFipsSetting(rtk);
      }
      // Reached by every key not answered above, including null, which is forwarded to obj.Config
      // unchanged.
      RTKCheck();
      try {
        return obj.Config(configurationString);
      }
      catch(NativeException ex) {
        throw new IPWorksException(ex, "WebDAV"); 
      }
    }

    /// <summary>
    /// Copies a resource to a new location within the same host.
    /// </summary>
    /// <remarks>
    /// This method will attempt to copy the properties of the sourceResourceURI to the new location
    /// specified by destinationResourceURI. The client may specify Depth to define how far down the family tree the copy 
    /// operation permeates.
    /// </remarks>
    /// <param name="sourceResourceURI">Resource to be copied.</param>
    /// <param name="destinationResourceURI">URI to the new resource.</param>
    public void CopyResource(string sourceResourceURI, string destinationResourceURI) {
      RTKCheck();
      try {
        obj.CopyResource(sourceResourceURI, destinationResourceURI);
      }
      catch(NativeException ex) {
        throw new IPWorksException(ex, "WebDAV"); 
      }
    }

    /// <summary>
    /// Deletes the specified URI and all resources held within that resource.
    /// </summary>
    /// <remarks>
    /// This method allows you to specify a URI to a resource or collection. The operation will attempt to remove the
    /// resource and all nested members within the resource.
    /// </remarks>
    /// <param name="resourceURI">URI of resource or collection to be deleted.</param>
    public void DeleteResource(string resourceURI) {
      RTKCheck();
      try {
        obj.DeleteResource(resourceURI);
      }
      catch(NativeException ex) {
        throw new IPWorksException(ex, "WebDAV"); 
      }
    }

    public void DoEvents() {
      RTKCheck();
      try {
        obj.DoEvents();
      }
      catch(NativeException ex) {
        throw new IPWorksException(ex, "WebDAV"); 
      }
    }

    /// <summary>
    /// Obtain the defined properties associated with a resource.
    /// </summary>
    /// <remarks>
    /// The nature of these properties is purely up to the developer/client and the server. WebDAV/HTTP is purely
    /// a protocol, so no body knows what any set of custom properties mean, etc. but it can find them. For binding
    /// to more data mapped applications you would need to be able to interpret meanings and behaviors - see the
    /// OnResourceProperties documentation for more information on parsing results from the server.
    /// </remarks>
    /// <param name="resourceURI">URI of resource or collection to find properties of.</param>
    public void FindProperties(string resourceURI) {
      RTKCheck();
      try {
        // Forwards to PropFindAll. FindPropertyNames uses PropFindNames and ListDirectory uses
        // PropFindSelected.
        obj.PropFindAll(resourceURI);
      }
      catch(NativeException ex) {
        throw new IPWorksException(ex, "WebDAV"); 
      }
    }

    /// <summary>
    /// Explores a resource by reporting just the properties names associated with the resource.
    /// </summary>
    /// <remarks>
    /// This method is targeted more at advance client/server implementations where content can be much more complex than
    /// simply raw data. EG: rows in a database table, OLE-like structures and objects, etc. They may even be part of the
    /// resource itself (embedded in the source file) - again, WebDAV doesn't really care.
    /// <p>
    /// The FindPropertyNames method allows a client to discover what properties (if any) have been defined on a
    /// particular resource. The client can then decide if it wishes to access some or all of them or none at all. The
    /// contents of the return value are parsed and the available propertyNames are submitted by OnResourceProperties.</p>
    /// </remarks>
    /// <param name="resourceURI">The URI of the resource or collection to discover associated properties.</param>
    public void FindPropertyNames(string resourceURI) {
      RTKCheck();
      try {
        obj.PropFindNames(resourceURI);
      }
      catch(NativeException ex) {
        throw new IPWorksException(ex, "WebDAV"); 
      }
    }

    /// <summary>
    /// Gets a property value for a resource.
    /// </summary>
    /// <remarks>
    /// This method is the WebDAV catch all for properties or other resources associated with a resource.
    /// Reasons or return values simply can be errors that just have not been guarded for as of yet.
    /// </remarks>
    /// <param name="propertyName">The name of the property to get.</param>
    public string GetProperty(string propertyName) {
      RTKCheck();
      try {
        // Looks the name up through obj and returns its value unchanged.
        return obj.GetPropertyValueByName(propertyName);
      }
      catch(NativeException ex) {
        throw new IPWorksException(ex, "WebDAV"); 
      }
    }

    /// <summary>
    /// GETs any or all information related to a resource.
    /// </summary>
    /// <remarks>
    /// This method is actually a superset of the HTML version of GET, as it will retrieve virtually any web
    /// document - its object or a parceled version without active content.
    /// <p>
    /// The GetResource method allows you to specify a resource and an optional
    /// HTML query string to be passed to the server.
    /// </p>
    /// </remarks>
    /// <param name="resourceURI">URI of the resource to be retrieved including a query string.</param>
    public void GetResource(string resourceURI) {
      RTKCheck();
      try {
        obj.GetFile(resourceURI);
      }
      catch(NativeException ex) {
        throw new IPWorksException(ex, "WebDAV"); 
      }
    }

    public void Interrupt() {
      RTKCheck();
      try {
        // Forwards to CancelRequest and, like every method here, checks the license first.
        obj.CancelRequest();
      }
      catch(NativeException ex) {
        throw new IPWorksException(ex, "WebDAV"); 
      }
    }

    /// <summary>
    /// Lists all collections within a container and all of there subtrees.
    /// </summary>
    /// <remarks>
    /// This method will return a listing (using the multistatus header), of the contents of the specified directory URI.
    /// If the client does not request properties the server will return these by default. The component parses this response 
    /// and collects the returns (to the extent that the server returns information) - href, getlastmodified, mime-type, size 
    /// and discreet status codes. This information is submitted via the OnDirList event which fires once for each entry returned
    /// in the listing. The entries and their associate information are also submitted in the Resources and Properties properties for
    /// further review. The return data from this operation is unparsed - so advanced clients can discover and utilize the information
    /// present in proprietary headers and resource properties as supported by the server.
    /// </remarks>
    /// <param name="resourceURI">URI to the directory to be listed.</param>
    public void ListDirectory(string resourceURI) {
      RTKCheck();
      try {
        obj.PropFindSelected(resourceURI);
      }
      catch(NativeException ex) {
        throw new IPWorksException(ex, "WebDAV"); 
      }
    }

    /// <summary>
    /// Places an exclusive or shared access lock on a resource.
    /// </summary>
    /// <remarks>
    /// This method allows the client to establish a lock for access on a given resource. The client may choose to define
    /// a lock ownership, lock type (operation type), lock length, and lock scope (exclusive or shared). Depending on the
    /// server and its locking capabilities, a server may or may not agree to the clients lock limits (such as timeout - which
    /// is simply a request). When a lock token is returned by the server, to write to a resource, the client must specify
    /// the token as part of the contents of the message (put, post, patch). By default, only 1 lock can be associated with
    /// a resource, but LockToken can specify a comma delineated list of lock tokens to permit access to the resource while
    /// several users have locked a resource.
    /// </remarks>
    /// <param name="resourceURI">URI of the destination resource/collection to be locked.</param>
    public void LockResource(string resourceURI) {
      RTKCheck();
      try {
        obj.Lock(resourceURI);
      }
      catch(NativeException ex) {
        throw new IPWorksException(ex, "WebDAV"); 
      }
    }

    /// <summary>
    /// Creates a new collection under the specified resourceURI.
    /// </summary>
    /// <remarks>
    /// This method allows to create new collections a. la. UNIX mkdir command.
    /// </remarks>
    /// <param name="resourceURI">URI to the directory using the domain or host as the base path.</param>
    public void MakeDirectory(string resourceURI) {
      RTKCheck();
      try {
        obj.MakeCollection(resourceURI);
      }
      catch(NativeException ex) {
        throw new IPWorksException(ex, "WebDAV"); 
      }
    }

    /// <summary>
    /// Moves a resource to another location.
    /// </summary>
    /// <remarks>
    /// This method moves a resource and its properties to a new destination. The Depth property defines how far
    /// down the collection the operation permeates.
    /// </remarks>
    /// <param name="sourceResourceURI">Resource to be moved.</param>
    /// <param name="destinationResourceURI">The URI to the new location of the resource.</param>
    public void MoveResource(string sourceResourceURI, string destinationResourceURI) {
      RTKCheck();
      try {
        obj.MoveResource(sourceResourceURI, destinationResourceURI);
      }
      catch(NativeException ex) {
        throw new IPWorksException(ex, "WebDAV"); 
      }
    }

    /// <summary>
    /// Overwrites properties in a single atomic operation.
    /// </summary>
    /// <remarks>
    /// This method provides the operation to create and modify resource properties in order
    /// to create resource properties and their associating values in a single transaction. PATCH respects proprietary namespace
    /// declarations on the client and their mappings to server's interpretation of the marker. You can define a single default
    /// namespace for all new properties via a call to the AddNamespace method. If there are no prior namespace declarations
    /// (default namespace) then the RFC specifies that the server MUST interpret the xmlns: marker as the DAV: namespace. The
    /// most common status (/D:href/D:status) is 403, which is the server returning Forbidden for a particular patch element.
    /// <p>Note:  PATCH requests will not automatically modify client-side properties (if they map to locally cached properties after PATCH methods.)</p>
    /// </remarks>
    /// <param name="resourceURI">The URI to the resource to be patched.</param>
    public void PatchProperties(string resourceURI) {
      RTKCheck();
      try {
        obj.PropPatch(resourceURI);
      }
      catch(NativeException ex) {
        throw new IPWorksException(ex, "WebDAV"); 
      }
    }

    /// <summary>
    /// Posts a resource to a specified URI.
    /// </summary>
    /// <remarks>
    /// This method allows the user to post a resource to an existing URI. PUT is generally most appropriate for streaming operations.
    /// This method can be useful when using WebDAV as a command structure, and returns the results from the POST.
    /// </remarks>
    /// <param name="resourceURI">The URI to that will serve as the POST destination.</param>
    public void PostToResource(string resourceURI) {
      RTKCheck();
      try {
        obj.PutFile(resourceURI);
      }
      catch(NativeException ex) {
        throw new IPWorksException(ex, "WebDAV"); 
      }
    }

    /// <summary>
    /// Writes a resource to the specified URI.
    /// </summary>
    /// <remarks>
    /// This method allows the resource to be written to the server. The client can specify the URI where the destination location
    /// should be. This method can be useful in writing to an existing location or creating a new resource. If the resource
    /// already exists the operation will attempt to overwrite its contents - if the resource does not exists it is created first.
    /// <p>
    /// 
    /// The client can supply the data via SetUploadStream. If you want to simply push a file to the server,
    /// specify the filename in the LocalFile property - the contents of the file will be written over the contents of the resource.</p>
    /// </remarks>
    /// <param name="resourceURI">The URI to that will serve as the PUT destination.</param>
    public void PutResource(string resourceURI) {
      RTKCheck();
      try {
        obj.PostFile(resourceURI);
      }
      catch(NativeException ex) {
        throw new IPWorksException(ex, "WebDAV"); 
      }
    }

    /// <summary>
    /// Resets the component and set all properties to their defaults.
    /// </summary>
    /// <remarks>
    /// This method resets the component to the default settings and associated arrays (cookies, headers, etc)
    /// also resets to default settings.  This is a way of fully resetting the object before continuing transactions.
    /// </remarks>
    public void Reset() {
      RTKCheck();
      try {
        // Clears state inside obj. The license flag and the key in this class are not touched, so
        // RTKCheck does not run again after a reset.
        obj.Reset();
      }
      catch(NativeException ex) {
        throw new IPWorksException(ex, "WebDAV"); 
      }
    }

    /// <summary>
    /// Sends an arbitrary HTTP request to the WebDAV server.
    /// </summary>
    /// <remarks>
    /// This method allows you to send a user-specified HTTP request to the server. The method can be
    /// of any type, but the URL should point to a valid URL (which can include a ? style query
    /// string if sending a GET request).  RequestBody should contain properly formatted data if GET or
    /// POST is specified; otherwise it should be left blank.
    /// 
    /// This method is generally used when working with servers that do not use the standard request types
    /// defined by the HTTP specifications.
    /// </remarks>
    /// <param name="httpMethod">The WebDAV method used for the query or update process.</param>
    /// <param name="url">The URL where the HTTP request is to be sent.</param>
    /// <param name="requestBody">The HTTP request body to send to the server (when applicable).</param>
    public void SendCustomRequest(string httpMethod, string url, string requestBody) {
      RTKCheck();
      try {
        // All three arguments are forwarded unchanged, with no validation of the method name or
        // URL here.
        obj.SendRequest(httpMethod, url, requestBody);
      }
      catch(NativeException ex) {
        throw new IPWorksException(ex, "WebDAV"); 
      }
    }

    /// <summary>
    /// Sets a download-only stream.
    /// </summary>
    public void SetDownloadStream(System.IO.Stream downloadStream) {
      RTKCheck();
      try {
        // The Stream is wrapped by ByteStream.FromStream before being handed to obj.
        obj.SetDownloadStream(ByteStream.FromStream(downloadStream));
      }
      catch(NativeException ex) {
        throw new IPWorksException(ex, "WebDAV"); 
      }
    }

    /// <summary>
    /// Sets a property value for a resource.
    /// </summary>
    /// <remarks>
    /// This method is the WebDAV catch all for properties or other resources associated with a resource.
    /// Reasons or return values simply can be errors that just have not been guarded for as of yet.
    /// </remarks>
    /// <param name="propertyName">The name of the property to set.</param>
    /// <param name="propertyValue">A value associated with the setting.</param>
    public void SetProperty(string propertyName, string propertyValue) {
      RTKCheck();
      try {
        obj.SetPropertyValue(propertyName, propertyValue);
      }
      catch(NativeException ex) {
        throw new IPWorksException(ex, "WebDAV"); 
      }
    }

    /// <summary>
    /// Sets an upload-only stream.
    /// </summary>
    public void SetUploadStream(System.IO.Stream uploadStream) {
      RTKCheck();
      try {
        // The Stream is wrapped by ByteStream.FromStream before being handed to obj.
        obj.SetUploadStream(ByteStream.FromStream(uploadStream));
      }
      catch(NativeException ex) {
        throw new IPWorksException(ex, "WebDAV"); 
      }
    }

    /// <summary>
    /// Releases the lock on resource if the resourceURI's LockToken is in the list of locks on the resource.
    /// </summary>
    /// <remarks>
    /// This method allows clients to release any or all locks on a resource. The lock owner may decide to unlock a resource and
    /// allow other users to access it via properties, puts, patches, etc.
    /// </remarks>
    /// <param name="resourceURI">The URI to the resource to release existing locks for.</param>
    public void UnLockResource(string resourceURI) {
      RTKCheck();
      try {
        obj.Unlock(resourceURI);
      }
      catch(NativeException ex) {
        throw new IPWorksException(ex, "WebDAV"); 
      }
    }

  }

/// <summary>
/// The event args types below share one shape. Values live in internal fields that only the Fire
/// methods fill, and the public getters are read-only. Charset is the only member a handler can
/// change on every type, plus Accept where it exists.
/// </summary>
public class WebDAVConnectedEventArgs : System.EventArgs {
    /// <summary>
    /// Copied from obj by the Fire methods. In the args types that keep byte-backed text, it
    /// decides how those bytes are decoded when read.
    /// </summary>
    internal string _Charset;
    public string Charset {
      get { return _Charset; }
      set { _Charset = value; }
    }

    internal int _StatusCode;
    /// <summary>Fired after a connection completes.</summary>    
    /// <remarks>
    /// If StatusCode is set to zero (the default) then Description indicates that the
    /// connection was completed succesfully. Otherwise, Description is the server's description
    /// of the error that occured.
    /// </remarks>    
    public int StatusCode { get { return _StatusCode; } }
    
    internal string _Description;
    /// <summary>Fired after a connection completes.</summary>    
    /// <remarks>
    /// If StatusCode is set to zero (the default) then Description indicates that the
    /// connection was completed succesfully. Otherwise, Description is the server's description
    /// of the error that occured.
    /// </remarks>    
    public string Description { get { return _Description; } }
    
    public WebDAVConnectedEventArgs() {}
}
public class WebDAVConnectionStatusEventArgs : System.EventArgs {
    internal string _Charset;
    public string Charset {
      get { return _Charset; }
      set { _Charset = value; }
    }

    internal string _ConnectionEvent;
    /// <summary>Provides information about the event that occurred.</summary>    
    /// <remarks>
    /// This is a text description associated with the ConnectionEvent.
    /// </remarks>    
    public string ConnectionEvent { get { return _ConnectionEvent; } }
    
    internal int _StatusCode;
    /// <summary>Provides information about the event that occurred.</summary>    
    /// <remarks>
    /// This is a number representing the ConnectionEvent.
    /// </remarks>    
    public int StatusCode { get { return _StatusCode; } }
    
    internal string _Description;
    /// <summary>Provides information about the event that occurred.</summary>    
    /// <remarks>
    /// This is a text description associated with the StatusCode.
    /// </remarks>    
    public string Description { get { return _Description; } }
    
    public WebDAVConnectionStatusEventArgs() {}
}
public class WebDAVDirListEventArgs : System.EventArgs {
    internal string _Charset;
    public string Charset {
      get { return _Charset; }
      set { _Charset = value; }
    }

    internal string _ResourceURI;
    /// <summary>The resource that the information is associated with.</summary>    
    /// <remarks>
    /// The resource that the information is associated with.
    /// </remarks>    
    public string ResourceURI { get { return _ResourceURI; } }
    
    internal string _DisplayName;
    /// <summary>The display name of the entry.</summary>    
    /// <remarks>
    /// The display name of the entry. This property is populated if the server provides it in the response,
    /// along with the other properties.
    /// </remarks>    
    public string DisplayName { get { return _DisplayName; } }
    
    internal string _ContentLanguage;
    /// <summary>The language of the resource.</summary>    
    /// <remarks>
    /// The language of the resource. This property is populated if the server provides it in the response,
    /// along with the other properties.
    /// </remarks>    
    public string ContentLanguage { get { return _ContentLanguage; } }
    
    /// <summary>
    /// A long, so sizes above int.MaxValue fit.
    /// </summary>
    internal long _ContentLength;
    /// <summary>The length of the resource.</summary>    
    /// <remarks>
    /// The length of the resource. Note that this property represents the size of the documents pointed
    /// to and not the actual disk usage from the server. This property is populated if the server provides
    /// it in the response, along with the other properties.
    /// </remarks>    
    public long ContentLength { get { return _ContentLength; } }
    
    internal string _ContentType;
    /// <summary>The MIME type of the document.</summary>    
    /// <remarks>
    /// The MIME type of the document. This property is populated if the server provides
    /// it in the response, along with the other properties.
    /// </remarks>    
    public string ContentType { get { return _ContentType; } }
    
    internal string _LastModified;
    /// <summary>The last modification time of the document.</summary>    
    /// <remarks>
    /// The last modification time of the document. This property is populated if the server provides
    /// it in the response, along with the other properties.
    /// </remarks>    
    public string LastModified { get { return _LastModified; } }
    
    public WebDAVDirListEventArgs() {}
}
public class WebDAVDisconnectedEventArgs : System.EventArgs {
    internal string _Charset;
    public string Charset {
      get { return _Charset; }
      set { _Charset = value; }
    }

    internal int _StatusCode;
    /// <summary>Fired when a connection is closed by the server.</summary>    
    /// <remarks>
    /// StatusCode contains the status code for the reason that the connection was closed.
    /// </remarks>    
    public int StatusCode { get { return _StatusCode; } }
    
    internal string _Description;
    /// <summary>Fired when a connection is closed by the server.</summary>    
    /// <remarks>
    /// Description contains the description for the reason that the connection was closed.
    /// </remarks>    
    public string Description { get { return _Description; } }
    
    public WebDAVDisconnectedEventArgs() {}
}
public class WebDAVEndTransferEventArgs : System.EventArgs {
    internal string _Charset;
    public string Charset {
      get { return _Charset; }
      set { _Charset = value; }
    }

    /// <summary>
    /// 0 means sent and 1 means downloaded, matching the direction passed to FireEndTransfer.
    /// </summary>
    internal int _Direction;
    /// <summary>Indicates the direction of the transfer.</summary>    
    /// <remarks>
    /// This parameter indicates the direction of the transfer. It will take on one of the following values:
    /// <ul>
    /// <li>0 (default) Document was sent.</li>
    /// <li>1 Document was downloaded.</li>
    /// </ul>
    /// </remarks>    
    public int Direction { get { return _Direction; } }
    
    public WebDAVEndTransferEventArgs() {}
}
public class WebDAVErrorEventArgs : System.EventArgs {
    internal string _Charset;
    public string Charset {
      get { return _Charset; }
      set { _Charset = value; }
    }

    internal int _ErrorCode;
    /// <summary>A code indicating the reason that an error was fired.</summary>    
    public int ErrorCode { get { return _ErrorCode; } }
    
    internal string _Description;
    /// <summary>A textual description of the specific error.</summary>    
    /// <remarks>
    /// <p>A textual description of the error.</p>
    /// </remarks>    
    public string Description { get { return _Description; } }
    
    public WebDAVErrorEventArgs() {}
}
public class WebDAVHeaderEventArgs : System.EventArgs {
    internal string _Charset;
    public string Charset {
      get { return _Charset; }
      set { _Charset = value; }
    }

    internal string _Field;
    /// <summary>The name of the header field.</summary>    
    /// <remarks>
    /// The name of the header field.
    /// </remarks>    
    public string Field { get { return _Field; } }
    
    internal string _Value;
    /// <summary>The value of the header field.</summary>    
    /// <remarks>
    /// The value of the header field.
    /// </remarks>    
    public string Value { get { return _Value; } }
    
    public WebDAVHeaderEventArgs() {}
}
public class WebDAVLogEventArgs : System.EventArgs {
    internal string _Charset;
    public string Charset {
      get { return _Charset; }
      set { _Charset = value; }
    }

    internal int _LogLevel;
    /// <summary>The type of messages to write to the log (server or custom).</summary>    
    /// <remarks>
    /// This parameter tells the Log event whether the message is related to the internal client/server operations or developer-defined entries.
    /// 
    /// Possible values are
    /// <ul>
    /// <li>0  Customized messages (entered by the developer).</li>
    /// <li>1 Server message (generated by the component).</li>
    /// </ul>
    /// </remarks>    
    public int LogLevel { get { return _LogLevel; } }
    
    internal string _Message;
    /// <summary>Contents of the messsage.</summary>    
    /// <remarks>
    /// This is the message for the current activity performed. The LogType represents the nature of the message in
    /// most cases. A depiction of the information exchanged between the server and the component.
    /// </remarks>    
    public string Message { get { return _Message; } }
    
    internal string _LogType;
    /// <summary>The type of server message generated by the component.</summary>    
    /// <remarks>
    /// The component can generate several different types of messages. This parameter describes those messages.
    /// 
    /// Sample LogType descriptions from this component are PARSED, SEND, RECV, INFO and ERROR. 
    /// </remarks>    
    public string LogType { get { return _LogType; } }
    
    public WebDAVLogEventArgs() {}
}
public class WebDAVRedirectEventArgs : System.EventArgs {
    internal string _Charset;
    public string Charset {
      get { return _Charset; }
      set { _Charset = value; }
    }

    internal string _Location;
    /// <summary>The URL to which the server has redirected the client.</summary>    
    /// <remarks>
    /// This is the redirected location being passed to the client from the server.
    /// If specified, the new, redirect location will be used. Otherwise, the original request will be
    /// sent to the new target.
    /// </remarks>    
    public string Location { get { return _Location; } }
    
    /// <summary>
    /// Settable because FireRedirect copies it back to its caller after the handler returns. Its
    /// starting value is whatever the caller passed in accept[0].
    /// </summary>
    internal bool _Accept;
    /// <summary>Indicates whether to follow the redirect.</summary>    
    /// <remarks>
    /// This parameter indicates whether or not to follow a redirect. If true, the component will attempt to follow
    /// the redirect; otherwise, the component will consider the event unhandled and record an error.
    /// 
    /// <p>This is url that we are redirected to. This value is passed to the client so
    /// that it can determine if a redirect should be followed.<p>
    /// 
    /// YOU MUST SET THIS PARAMETER IF YOU WANT TO ACCEPT A REDIRECT.
    /// </p>
    /// </remarks>    
    #pragma warning disable 1591
    public bool Accept { 
      get { return _Accept; } 
      set { _Accept = value; }
    }
    #pragma warning restore 1591
    
    public WebDAVRedirectEventArgs() {}
}
public class WebDAVResourcePropertiesEventArgs : System.EventArgs {
    internal string _Charset;
    public string Charset {
      get { return _Charset; }
      set { _Charset = value; }
    }

    internal string _ResourceURI;
    /// <summary>The resource containing the properties.</summary>    
    /// <remarks>
    /// ResourceURI is the address of the resource containing the properties returned with ResourceProperties.
    /// </remarks>    
    public string ResourceURI { get { return _ResourceURI; } }
    
    internal string _ResourceProperties;
    /// <summary>Collection of properties for a resource.</summary>    
    /// <remarks>
    /// ResourceProperties is the parsed collection of properties for a resource!
    /// </remarks>    
    public string ResourceProperties { get { return _ResourceProperties; } }
    
    public WebDAVResourcePropertiesEventArgs() {}
}
public class WebDAVSetCookieEventArgs : System.EventArgs {
    internal string _Charset;
    public string Charset {
      get { return _Charset; }
      set { _Charset = value; }
    }

    internal string _Name;
    /// <summary>The name of the cookie.</summary>    
    /// <remarks>
    /// The name of the cookie.
    /// </remarks>    
    public string Name { get { return _Name; } }
    
    internal string _Value;
    /// <summary>The value of the cookie.</summary>    
    /// <remarks>
    /// The value of the cookie.
    /// </remarks>    
    public string Value { get { return _Value; } }
    
    internal string _Expires;
    /// <summary>The expiration date of the cookie (if any).</summary>    
    /// <remarks>
    /// The expiration date of the cookie (if any).
    /// </remarks>    
    public string Expires { get { return _Expires; } }
    
    internal string _Domain;
    /// <summary>The domain with which the cookie is associated.</summary>    
    /// <remarks>
    /// The domain with which the cookie is associated.
    /// </remarks>    
    public string Domain { get { return _Domain; } }
    
    internal string _Path;
    /// <summary>A subset of URLs in a domain for which the cookie is valid.</summary>    
    /// <remarks>
    /// A subset of URLs in a domain for which the cookie is valid.
    /// </remarks>    
    public string Path { get { return _Path; } }
    
    internal bool _Secure;
    /// <summary>If true, the cookie will only be sent via a secure means.</summary>    
    /// <remarks>
    /// If true, the cookie will only be sent via a secure means.
    /// </remarks>    
    public bool Secure { get { return _Secure; } }
    
    public WebDAVSetCookieEventArgs() {}
}
public class WebDAVSSLServerAuthenticationEventArgs : System.EventArgs {
    internal string _Charset;
    public string Charset {
      get { return _Charset; }
      set { _Charset = value; }
    }

    /// <summary>The server certificate.</summary>    
    /// <remarks>
    /// This is the server certificate encoded in PEM format.
    /// </remarks>    
    public string CertEncoded { get { return EncodingHelper.ToText(_CertEncodedB, Charset); } }
    
    /// <summary>
    /// CertEncoded decodes these bytes with Charset each time it is read, so changing Charset
    /// inside a handler changes the text returned.
    /// </summary>
    internal byte[] _CertEncodedB;
    /// <summary>
    /// The raw bytes are reachable only inside the assembly. Handlers get the decoded CertEncoded
    /// string.
    /// </summary>
    internal byte[] CertEncodedB { get { return _CertEncodedB; } }

    
    
    internal string _CertSubject;
    /// <summary>The subject of the certificate.</summary>    
    /// <remarks>
    /// This is the subject of the server certificate. If certSubject does not appear to
    /// be a valid host, the developer has the option to not allow the handshake to proceed.
    /// whether the certificate is valid for a particular site.  Usually <i>certSubject</i> will be the server's DNS name.
    /// </remarks>    
    public string CertSubject { get { return _CertSubject; } }
    
    internal string _CertIssuer;
    /// <summary>The name of the authority that issued the server certificate.</summary>    
    /// <remarks>
    /// This is the name of the authority that issued the server certificate.
    /// </remarks>    
    public string CertIssuer { get { return _CertIssuer; } }
    
    internal string _Status;
    /// <summary>This describes the status of, or an error with, the server certificate.</summary>    
    /// <remarks>
    /// This is the outcome of the server certificate verification.  Normally this will be OK to indicate that
    /// the certificate has not expired, has been issued by a trusted authority, and is otherwise valid.
    /// </remarks>    
    public string Status { get { return _Status; } }
    
    /// <summary>
    /// Copied back by FireSSLServerAuthentication after the handler returns, so the handler's final
    /// value is the decision the caller receives.
    /// </summary>
    internal bool _Accept;
    /// <summary>The client application should set this to true to accept the certificate and continue.</summary>    
    /// <remarks>
    /// The client application should set this to true to accept the certificate and continue.
    /// </remarks>    
    #pragma warning disable 1591
    public bool Accept { 
      get { return _Accept; } 
      set { _Accept = value; }
    }
    #pragma warning restore 1591
    
    public WebDAVSSLServerAuthenticationEventArgs() {}
}
public class WebDAVSSLStatusEventArgs : System.EventArgs {
    internal string _Charset;
    public string Charset {
      get { return _Charset; }
      set { _Charset = value; }
    }

    internal string _Message;
    /// <summary>This parameter is a message from the secure socket layer.</summary>    
    /// <remarks>
    /// This parameter is a message from the secure socket layer.
    /// </remarks>    
    public string Message { get { return _Message; } }
    
    public WebDAVSSLStatusEventArgs() {}
}
public class WebDAVStartTransferEventArgs : System.EventArgs {
    internal string _Charset;
    public string Charset {
      get { return _Charset; }
      set { _Charset = value; }
    }

    /// <summary>
    /// 0 means sent and 1 means downloaded, matching the direction passed to FireStartTransfer.
    /// </summary>
    internal int _Direction;
    /// <summary>Indicates the direction of the transfer.</summary>    
    /// <remarks>
    /// This parameter indicates the direction of the transfer. It will take on one of the following values:
    /// <ul>
    /// <li>0 (default) Document is being sent.</li>
    /// <li>1 Document is being downloaded.</li>
    /// </ul>
    /// </remarks>    
    public int Direction { get { return _Direction; } }
    
    public WebDAVStartTransferEventArgs() {}
}
public class WebDAVStatusEventArgs : System.EventArgs {
    internal string _Charset;
    public string Charset {
      get { return _Charset; }
      set { _Charset = value; }
    }

    internal string _HTTPVersion;
    /// <summary>The HTTP version returned by the server.</summary>    
    /// <remarks>
    /// This is the version number returned from the server in the HTTP header.
    /// </remarks>    
    public string HTTPVersion { get { return _HTTPVersion; } }
    
    internal int _StatusCode;
    /// <summary>Indicates the status of the response.</summary>    
    /// <remarks>
    /// Indicates the status of the response.
    /// </remarks>    
    public int StatusCode { get { return _StatusCode; } }
    
    internal string _Description;
    /// <summary>Explanation of the statusCode.</summary>    
    /// <remarks>
    /// Explanation of the statusCode.
    /// </remarks>    
    public string Description { get { return _Description; } }
    
    public WebDAVStatusEventArgs() {}
}
public class WebDAVTransferEventArgs : System.EventArgs {
    internal string _Charset;
    public string Charset {
      get { return _Charset; }
      set { _Charset = value; }
    }

    internal int _Direction;
    /// <summary>Indicates the direction of the transfer.</summary>    
    /// <remarks>
    /// This parameter is set to 0 for sends and 1 for receives.
    /// </remarks>    
    public int Direction { get { return _Direction; } }
    
    internal long _BytesTransferred;
    /// <summary>Includes the number of bytes that have been transferred.</summary>    
    /// <remarks>
    /// This parameter includes the number of bytes that have been transferred.
    /// </remarks>    
    public long BytesTransferred { get { return _BytesTransferred; } }
    
    /// <summary>
    /// Forwarded unchanged from FireTransfer. No percentage is computed in this class.
    /// </summary>
    internal int _PercentDone;
    /// <summary>Indicates the percentage of the transfer that's been completed.</summary>    
    /// <remarks>
    /// This shows the percentage of the transfer that has been completed.  For transfers of a known length only.
    /// </remarks>    
    public int PercentDone { get { return _PercentDone; } }
    
    /// <summary>Includes the data associated with the transfer.</summary>    
    /// <remarks>
    /// This parameter includes the data associated with the transfer.
    /// </remarks>    
    public string Text { get { return EncodingHelper.ToText(_TextB, Charset); } }
    
    /// <summary>
    /// Text decodes these bytes with Charset on every read. The array is the same reference
    /// FireTransfer received, not a copy.
    /// </summary>
    internal byte[] _TextB;
    internal byte[] TextB { get { return _TextB; } }

    
    public WebDAVTransferEventArgs() {}
}
}
