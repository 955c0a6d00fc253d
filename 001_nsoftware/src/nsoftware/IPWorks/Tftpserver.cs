namespace nsoftware.IPWorks {
using System;
using System.ComponentModel;
using System.Threading;
using nsoftware.norviNor;

/// <summary>The TFTPServer component can allow a program to implement a basic TFTP server capable of acting on TFTP requests from clients. TFTP is commonly used to download an operating system kernel in net boot environments, and for automated network device and equipment configuration. Once the server is listening, the component will receive get and put commands (RRQ and WRQ, respectively) from connected clients and fire the appropriate events so that the programmer can implement the server logic.</summary>
/// <remarks>
///TFTP (Trivial File Transfer Protocol) is a lightweight protocol used often to download an operating system kernel in net boot
///environments, and for automating network device and equipment configurations. It is defined in RFC 1350.
///
///The TFTPServer component can be used to create a simple TFTP server. The server will listen on the
///LocalPort (default 69) and handle new connections by firing the ConnectionRequest event.  The
///client's request (read or write, Operation) can be analyzed from the event (and the Filename) and the ConnectionRequest can
///be accepted by setting Accept to true.
///
///Once the connection is accepted the transfer will begin. The OnTransfer event fires as packets are sent or received.
///
///The various events that the TFTPServer component fires provide feedback about the state of outgoing
///and incoming connections during a client-server interaction. The server-side operation of the
///TFTPServer component is listed below:
///
///<ul>
///<li>A client connects to the server and sends a RRQ or WRQ
///<li>To accept or reject the connection, the ConnectionRequest event is fired with relevant information about the connection.
///Optionally, a valid local directory can be set in LocalDir to restrict the server to a certain directory.
///<li>The StartTransfer event fires immediately after the connection is accepted and is associated with a unique connection, maintained in Connections collection
///<li>The OnTransfer event fires one or more times, delivering any packets as they are received and providing the send percentage completed
///in the PercentDone parameter. 
///<li>The OnEndTransfer event fires when the file has been successfully sent or received.
///<li>After a transfer has been completed, the OnDisconnected event fires and the client's connection is removed from the Connections collection.
///</ul>
///</remarks>
[LicenseProvider(typeof(TftpserverExtraValues))]
[DefaultEvent("OnTransfer")]
public class Tftpserver : System.ComponentModel.Component,nsoftware.norviNor.VaO {
  /// <summary>
  /// Both overloads pass null, so licensing falls to the LicenseManager path in the full
  /// constructor.
  /// </summary>
  public Tftpserver() : this(null, null) {
    
  }

  public Tftpserver(String rtk) : this(null, rtk) {
  }

  public Tftpserver(System.ComponentModel.IContainer container) : this(container, null) {
  }
  /// <summary>
  /// Creates the engine first, then seeds its defaults to match the DefaultValue attributes: port
  /// 69, 3 retransmits, 5 second retransmit timeout, 60 second timeout.
  /// </summary>
  public Tftpserver(System.ComponentModel.IContainer container, String rtk) {
    // Adding to the container ties this component's disposal to the container's.
    if(container != null)
      container.Add(this);
    try{
      syncObj = new System.Object();
      // The same syncObj is later locked by InvokeEvent, so engine and event marshalling share one
      // lock.
      obj = new norviNor.Vss(this, syncObj);
      ((norviNor.VOn)obj).SD("IPWorks");
      ((norviNor.VOn)obj).l("8668");
      obj.Dq(69);
      obj.SS(3);
      obj.Sy(5);
      obj.TH(60);
    }catch(norviNor.VOw){}
    
    // An explicit runtime key takes priority and is checked at once, skipping LicenseManager.
    if (rtk != null) {
      this.rtk = rtk;
      RTKCheck();
    } else if (GetHttpContext() != null && System.ComponentModel.LicenseManager.CurrentContext.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime) {
      // LicenseManager.CurrentContext is process-wide. Locking on its type keeps concurrent
      // constructors from swapping it under each other.
      lock (typeof(LicenseManager)) {
        System.ComponentModel.LicenseContext currentContext = System.ComponentModel.LicenseManager.CurrentContext;
        try {
          // A temporary context is installed for validation. The finally block below always
          // restores the caller's context and unlocks.
          System.ComponentModel.LicenseManager.CurrentContext = new norviNor.XTm();
          System.ComponentModel.LicenseManager.LockContext(licenseManagerLock);
          System.ComponentModel.LicenseManager.Validate(typeof(Tftpserver), this);
        } catch (System.Exception) {
        } finally {
          System.ComponentModel.LicenseManager.UnlockContext(licenseManagerLock);
          System.ComponentModel.LicenseManager.CurrentContext = currentContext;
        }
      }
    } else {
      // The returned License is kept in lob and disposed in MyDispose.
      lob = System.ComponentModel.LicenseManager.Validate(typeof(Tftpserver), this);
    }
  
  }
  [DefaultValue("IPWorks 2022 - www.component-vendor.example")]
  [Description("Information about the component. Click to visit the product web page.")]
  [ParenthesizePropertyName(true)]
  [Editor("nsoftware.IPWorks.AboutTftpserverTypeEditor, nsoftware.IPWorks.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
  public String About {
    get { return "IPWorks 2022 [Build 8668]"; }
    // Setter ignores the value, so designers can serialize the property without changing it.
    set {  }
  }

  /// <summary>
  /// Any exception while probing is swallowed and treated as no HTTP context.
  /// </summary>
  private static object GetHttpContext(){
    try {
      return httpCtx ?? GetHttpContextBase();
    }
    catch {
      return null;
    }
  }

  private static object GetHttpContextBase() {
    return null;
  }

/// <summary>
/// Runtime license key (derived automatically from the development license).
/// </summary>
  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [DefaultValue("")]
  [Category("TFTPServer"),Description("Runtime license key (derived automatically from the development license).")]
  public string RuntimeLicense {
    // A non-empty explicit key is returned as is. Otherwise a key is derived once and cached in
    // rtk.
    get {
      if(rtk != null && rtk.Length > 0)
        return rtk;
      try{
        int tmp=0;
        rtk = XTi.P(50, typeof(Tftpserver), ref tmp);
      } catch(System.Exception) {
      }
      // Never returns null. A failed derivation yields an empty string.
      return rtk ?? "";
    }
    // Null or empty values are ignored and leave the current key in place. Only "-" clears it.
    set {
      if (value != null && value.Length > 0) {
        rtk = value;
      }

      if (value == "-") 
        rtk = null;
    }
  }
  /// <summary>
  /// Set after the first successful check, so later calls skip validation. A failing check throws
  /// before the flag is set and is retried on the next call.
  /// </summary>
  private bool rtk_pass = false;
  private void RTKCheck() {
    if(!rtk_pass) {
      norviNor.XTi.v(50, typeof(Tftpserver), rtk);
      rtk_pass = true;
    }
  }

  private static readonly object licenseManagerLock = new object();
  private static object httpCtx = null;
  private norviNor.Vss obj;
  private object syncObj;
  private string rtk;
  private System.ComponentModel.License lob;
  /// <summary>
  /// The license is released before the engine is disposed. Each step runs only when its object
  /// exists.
  /// </summary>
  private void MyDispose() {
    
    if (lob != null) {
      lob.Dispose();
      lob = null;
    }

    if (obj != null) obj.Dispose();
  }
  /// <summary>
  /// The finally block makes sure base disposal runs even if MyDispose throws.
  /// </summary>
  protected override void Dispose(bool disposing){
    try {
      MyDispose();
    }
    finally{
      base.Dispose(disposing);
    }
  }


  /// <summary> 
  /// This event fires immediately after a connection completes (or fails).
  /// </summary>
  [Description("This event fires immediately after a connection completes (or fails).")]
  public event OnConnectedHandler OnConnected;
  public delegate void OnConnectedHandler(object sender,TftpserverConnectedEventArgs e);

  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireConnected(string connectionId, int statusCode, string description) {
    if (OnConnected != null) {
      TftpserverConnectedEventArgs e = new TftpserverConnectedEventArgs();
      e.Charset=obj.ue();
      e._ConnectionId = connectionId;
      e._StatusCode = statusCode;
      e._Description = description;
      try {
        // Handlers are marshalled only when a context is set and the current thread is not already
        // on it. Otherwise they run inline on the caller's thread.
        if(invoker != null && invoker != SynchronizationContext.Current) {
          InvokeEvent(OnConnected, e);
        }else{
          OnConnected(this, e);
        }
      } catch (System.Exception ex) {
        // A handler exception is first reported through OnError, then passed to the engine, and is
        // not rethrown to the caller.
        norviNor.VOw eex = new norviNor.VOw(ex, -1, "An unhandled error occurred in the Connected event handler: " + ex.Message); ReportEventError(eex);
        obj.uM(eex);
      }
    }
  }
  /// <summary> 
  /// This event fires anytime a connected client attempts a connection to the server. 
  /// If the client is verified to be sending a valid request (RRQ or WRQ) the ConnectionRequest is fired with  
  /// relevant information about the connection. The Accept parameter can be used to control whether or not the connection should be allowed.
  /// Once the connection is accepted the transfer begins.
  /// </summary>
  [Description("This event fires anytime a connected client attempts a connection to the server.")]
  public event OnConnectionRequestHandler OnConnectionRequest;
  public delegate void OnConnectionRequestHandler(object sender,TftpserverConnectionRequestEventArgs e);

  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireConnectionRequest(string remoteHost, int remotePort, string filename, string transferMode, int operation, bool[] accept) {
    if (OnConnectionRequest != null) {
      TftpserverConnectionRequestEventArgs e = new TftpserverConnectionRequestEventArgs();
      e.Charset=obj.ue();
      e._RemoteHost = remoteHost;
      e._RemotePort = remotePort;
      e._Filename = filename;
      e._TransferMode = transferMode;
      e._Operation = operation;
      // accept is a one-element array used as an in/out flag. Its incoming value becomes the
      // default answer.
      e._Accept = accept[0];
      try {
        if(invoker != null && invoker != SynchronizationContext.Current) {
          InvokeEvent(OnConnectionRequest, e);
        }else{
          OnConnectionRequest(this, e);
        }
      } catch (System.Exception ex) {
        norviNor.VOw eex = new norviNor.VOw(ex, -1, "An unhandled error occurred in the ConnectionRequest event handler: " + ex.Message); ReportEventError(eex);
        obj.uM(eex);
      }
      // Copied back even after a handler throws, so the engine sees whatever Accept held at that
      // point.
      accept[0] = e._Accept;
    }
  }
  /// <summary> 
  /// This event fires after a transfer is completed.
  /// 
  /// This event indicates the server has disconnected from a client. During a disconnect the server will free 
  /// resources and remove the connection associated with the client from the Connections collection.
  /// </summary>
  [Description("This event fires after a transfer is completed.")]
  public event OnDisconnectedHandler OnDisconnected;
  public delegate void OnDisconnectedHandler(object sender,TftpserverDisconnectedEventArgs e);

  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireDisconnected(string connectionId, int statusCode, string description) {
    if (OnDisconnected != null) {
      TftpserverDisconnectedEventArgs e = new TftpserverDisconnectedEventArgs();
      e.Charset=obj.ue();
      e._ConnectionId = connectionId;
      e._StatusCode = statusCode;
      e._Description = description;
      try {
        if(invoker != null && invoker != SynchronizationContext.Current) {
          InvokeEvent(OnDisconnected, e);
        }else{
          OnDisconnected(this, e);
        }
      } catch (System.Exception ex) {
        norviNor.VOw eex = new norviNor.VOw(ex, -1, "An unhandled error occurred in the Disconnected event handler: " + ex.Message); ReportEventError(eex);
        obj.uM(eex);
      }
    }
  }
  /// <summary> 
  /// This event fires once a transfer is completed.
  /// 
  /// Once a file transfer has succesfully completed (or been aborted due to an error) an EndTransfer event is fired.
  /// </summary>
  [Description("This event fires once a transfer is completed.")]
  public event OnEndTransferHandler OnEndTransfer;
  public delegate void OnEndTransferHandler(object sender,TftpserverEndTransferEventArgs e);

  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireEndTransfer(string connectionId, int direction) {
    if (OnEndTransfer != null) {
      TftpserverEndTransferEventArgs e = new TftpserverEndTransferEventArgs();
      e.Charset=obj.ue();
      e._ConnectionId = connectionId;
      e._Direction = direction;
      try {
        if(invoker != null && invoker != SynchronizationContext.Current) {
          InvokeEvent(OnEndTransfer, e);
        }else{
          OnEndTransfer(this, e);
        }
      } catch (System.Exception ex) {
        norviNor.VOw eex = new norviNor.VOw(ex, -1, "An unhandled error occurred in the EndTransfer event handler: " + ex.Message); ReportEventError(eex);
        obj.uM(eex);
      }
    }
  }
  /// <summary> 
  /// Information about errors during data delivery.
  /// </summary>
  [Description("Information about errors during data delivery.")]
  public event OnErrorHandler OnError;
  public delegate void OnErrorHandler(object sender,TftpserverErrorEventArgs e);

  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireError(int errorCode, string description) {
    if (OnError != null) {
      TftpserverErrorEventArgs e = new TftpserverErrorEventArgs();
      e.Charset=obj.ue();
      e._ErrorCode = errorCode;
      e._Description = description;
      try {
        if(invoker != null && invoker != SynchronizationContext.Current) {
          InvokeEvent(OnError, e);
        }else{
          OnError(this, e);
        }
      } catch (System.Exception ex) {
        // No ReportEventError here, so an exception in an OnError handler cannot recurse back into
        // OnError.
        norviNor.VOw eex = new norviNor.VOw(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
        obj.uM(eex);
      }
    }
  }
  /// <summary> 
  /// This event fires once for each log message.
  /// </summary>
  [Description("This event fires once for each log message.")]
  public event OnLogHandler OnLog;
  public delegate void OnLogHandler(object sender,TftpserverLogEventArgs e);

  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireLog(string connectionId, int logLevel, string message, string logType) {
    if (OnLog != null) {
      TftpserverLogEventArgs e = new TftpserverLogEventArgs();
      e.Charset=obj.ue();
      e._ConnectionId = connectionId;
      e._LogLevel = logLevel;
      e._Message = message;
      e._LogType = logType;
      try {
        if(invoker != null && invoker != SynchronizationContext.Current) {
          InvokeEvent(OnLog, e);
        }else{
          OnLog(this, e);
        }
      } catch (System.Exception ex) {
        norviNor.VOw eex = new norviNor.VOw(ex, -1, "An unhandled error occurred in the Log event handler: " + ex.Message); ReportEventError(eex);
        obj.uM(eex);
      }
    }
  }
  /// <summary> 
  /// This event fires immediately after a client initiates a file transfer.
  /// </summary>
  [Description("This event fires immediately after a client initiates a file transfer.")]
  public event OnStartTransferHandler OnStartTransfer;
  public delegate void OnStartTransferHandler(object sender,TftpserverStartTransferEventArgs e);

  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireStartTransfer(string connectionId, int direction) {
    if (OnStartTransfer != null) {
      TftpserverStartTransferEventArgs e = new TftpserverStartTransferEventArgs();
      e.Charset=obj.ue();
      e._ConnectionId = connectionId;
      e._Direction = direction;
      try {
        if(invoker != null && invoker != SynchronizationContext.Current) {
          InvokeEvent(OnStartTransfer, e);
        }else{
          OnStartTransfer(this, e);
        }
      } catch (System.Exception ex) {
        norviNor.VOw eex = new norviNor.VOw(ex, -1, "An unhandled error occurred in the StartTransfer event handler: " + ex.Message); ReportEventError(eex);
        obj.uM(eex);
      }
    }
  }
  /// <summary> 
  /// This event fires repeatedly while data is being transferred. A transfer is marked as complete once a packet that is less than 512 bytes is 
  /// received.
  /// 
  /// When receiving data, the Transfer event will fire once upon each packet received, containing the data in the Text field. The PercentDone
  /// indicates the total data transferred thus far.
  /// </summary>
  [Description("This event fires repeatedly while data is being transferred. A transfer is marked as complete once a packet that is less than 512 bytes is received.")]
  public event OnTransferHandler OnTransfer;
  public delegate void OnTransferHandler(object sender,TftpserverTransferEventArgs e);

  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireTransfer(string connectionId, int direction, long bytesTransferred, int percentDone, byte[] text) {
    if (OnTransfer != null) {
      TftpserverTransferEventArgs e = new TftpserverTransferEventArgs();
      e.Charset=obj.ue();
      e._ConnectionId = connectionId;
      e._Direction = direction;
      e._BytesTransferred = bytesTransferred;
      e._PercentDone = percentDone;
      // The array is handed to handlers by reference, not cloned.
      e._TextB = text;
      try {
        if(invoker != null && invoker != SynchronizationContext.Current) {
          InvokeEvent(OnTransfer, e);
        }else{
          OnTransfer(this, e);
        }
      } catch (System.Exception ex) {
        norviNor.VOw eex = new norviNor.VOw(ex, -1, "An unhandled error occurred in the Transfer event handler: " + ex.Message); ReportEventError(eex);
        obj.uM(eex);
      }
    }
  }

  /// <summary>
  /// Invoked directly on the current thread, even when InvokeThrough is set.
  /// </summary>
  private void ReportEventError(norviNor.VOw ce) {
    if(OnError != null) {
      TftpserverErrorEventArgs e = new TftpserverErrorEventArgs();
      e._ErrorCode = ce.P();
      e._Description = ce.h();
      OnError(this, e);
    }
  }



  private SynchronizationContext invoker;

  /// <summary>
  /// If set to a valid Control, all event calls are synchronized through it.
  /// </summary>
  [Browsable(true), DefaultValue(null), Description("If set to a valid Control, all event calls are synchronized through it.")]
  public SynchronizationContext InvokeThrough
  {
    get { return invoker; }
    set { invoker = value; }
  }

  /// <summary>
  /// Blocks the calling thread while holding syncObj until the posted handler has run, so event
  /// order and argument lifetime match a direct call. If the handler throws, finished is still set
  /// by the finally block, and the exception is kept and rethrown here.
  /// </summary>
  private void InvokeEvent(Delegate onEventDelegate, object onEventArgs) {
    lock(syncObj) {
      bool finished = false;
      System.Exception handlerError = null;
      // The lambda parameter shadows the obj field. The state argument is unused.
      invoker.Post(delegate(object obj) {
        try {
          onEventDelegate.DynamicInvoke(new object[]{this, onEventArgs});
        } catch (System.Exception ex) { handlerError = ex.InnerException ?? ex; } finally {
          finished = true;
        }
      }, null);
      // Polls about every 10 ms. If the target context never runs posted work, this loop never
      // returns.
      while(!finished) {
        norviNor.VOl.g(syncObj, 10);
      }
      if (handlerError != null) throw handlerError;
    }
  }

/// <summary>
/// Gets or sets an object that can be used to synchronize access to this component.
/// </summary>
  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Description("Gets or sets an object that can be used to synchronize access to this component.")]
  public object SyncRoot {
    // Reads come from the engine, so the getter may not return the same object last assigned.
    get { return ((norviNor.VOn)obj).E(); }
    set { obj.pT(value); }
  }
/// <summary>
/// This property is a collection of currently connected clients.
/// </summary>
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [Browsable(false)]
  [Category("TFTPServer"),Description("This property is a collection of currently connected clients.")]
  public TFTPConnectionMap Connections {
    get {
      try {
        // Each read wraps a fresh map around the engine's current state. Callers should re-read it
        // rather than cache it.
        return new TFTPConnectionMap(obj.F());
      }catch(norviNor.VOw tee){
        throw new IPWorksTftpserverException(tee);
      }
    }
  } 
/// <summary>
/// If set to True, the component accepts incoming connections on LocalPort.
/// </summary>
  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [DefaultValue(false)]
  [Category("TFTPServer"),Description("If set to True, the component accepts incoming connections on LocalPort.")]
  public bool Listening {
    get {
      try {
        return obj.d();
      }catch(norviNor.VOw tee){
        throw new IPWorksTftpserverException(tee);
      }
    }
    set {
      // Only setting Listening checks the license. The other setters do not.
      RTKCheck();
      try {
        obj.SX(value);
      }catch(norviNor.VOw tee){
        throw new IPWorksTftpserverException(tee);
      }
    }
  } 
/// <summary>
/// The local file directory for the server.
/// </summary>
  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [DefaultValue("")]
  [Category("TFTPServer"),Description("The local file directory for the server.")]
  public string LocalDir {
    get {
      try {
        return obj.i();
      }catch(norviNor.VOw tee){
        throw new IPWorksTftpserverException(tee);
      }
    }
    set {
      try {
        obj.SD(value);
      }catch(norviNor.VOw tee){
        throw new IPWorksTftpserverException(tee);
      }
    }
  } 
/// <summary>
/// The name of the local host or user-assigned IP interface through which connections are initiated or accepted.
/// </summary>
  [Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [DefaultValue("")]
  [Category("TFTPServer"),Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")]
  public string LocalHost {
    get {
      try {
        return obj.bx();
      }catch(norviNor.VOw tee){
        throw new IPWorksTftpserverException(tee);
      }
    }
    set {
      try {
        obj.Dn(value);
      }catch(norviNor.VOw tee){
        throw new IPWorksTftpserverException(tee);
      }
    }
  } 
/// <summary>
/// This is the port that the server will listen on.
/// </summary>
  [Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [DefaultValue(69)]
  [Category("TFTPServer"),Description("This is the port that the server will listen on.")]
  public int LocalPort {
    get {
      try {
        return obj.bb();
      }catch(norviNor.VOw tee){
        throw new IPWorksTftpserverException(tee);
      }
    }
    set {
      try {
        obj.Dq(value);
      }catch(norviNor.VOw tee){
        throw new IPWorksTftpserverException(tee);
      }
    }
  } 
/// <summary>
/// The number of times to retry sending a failed packet before disconnecting.
/// </summary>
  [Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [DefaultValue(3)]
  [Category("TFTPServer"),Description("The number of times to retry sending a failed packet before disconnecting.")]
  public int MaxRetransmits {
    get {
      try {
        return obj.Q();
      }catch(norviNor.VOw tee){
        throw new IPWorksTftpserverException(tee);
      }
    }
    set {
      try {
        obj.SS(value);
      }catch(norviNor.VOw tee){
        throw new IPWorksTftpserverException(tee);
      }
    }
  } 
/// <summary>
/// Maximum time in seconds to wait for a reply packet from the server before retransmitting the last packet.
/// </summary>
  [Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [DefaultValue(5)]
  [Category("TFTPServer"),Description("Maximum time in seconds to wait for a reply packet from the server before retransmitting the last packet.")]
  public int RetransmitTimeout {
    get {
      try {
        return obj.s();
      }catch(norviNor.VOw tee){
        throw new IPWorksTftpserverException(tee);
      }
    }
    set {
      try {
        obj.Sy(value);
      }catch(norviNor.VOw tee){
        throw new IPWorksTftpserverException(tee);
      }
    }
  } 
/// <summary>
/// A timeout for the component.
/// </summary>
  [Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [DefaultValue(60)]
  [Category("TFTPServer"),Description("A timeout for the component.")]
  public int Timeout {
    get {
      try {
        return obj.t();
      }catch(norviNor.VOw tee){
        throw new IPWorksTftpserverException(tee);
      }
    }
    set {
      try {
        obj.TH(value);
      }catch(norviNor.VOw tee){
        throw new IPWorksTftpserverException(tee);
      }
    }
  } 
  /// <summary>
  /// Set or retrieve configuration settings.
  /// </summary>
  /// <remarks>
  /// Set or retrieve configuration settings of the Tftpserver component.
  /// 
  /// Config settings are used to configure the internal behavior of the Tftpserver component.
  /// </remarks> 
  public string Config(string configurationString) {
    
        // These keys are answered locally without a license check or a call to the engine.
        // Matching is exact and case-sensitive.
        if (configurationString == "NodeID")
            return norviNor.Xec.g();
        if (configurationString == "BuildInfo")
            return "22.0.8668";
        if (configurationString == "MajorVersion")
            return "22";

        if (configurationString == "LicenseInfo")
            return norviNor.XTi.i(50, typeof(Tftpserver), rtk, "");

        // Only a "name=value" form triggers this step, and the match is case-insensitive and
        // ignores leading whitespace. It runs before the string is passed to the engine.
        if (configurationString != null && configurationString.TrimStart().StartsWith("UseFIPSCompliantAPI", System.StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0) {
            norviNor.XTi.Y(rtk);
        }

    // Every other key, including the FIPS one, requires a passing license check before reaching
    // the engine.
    RTKCheck();
    try {
      return obj.TV(configurationString); }
    catch(norviNor.VOw tee){
      throw new IPWorksTftpserverException(tee);
    }
  }  
  /// <summary>
  /// Processes events from the internal message queue.
  /// </summary>
  /// <remarks>
  /// This method processes events from the internal event queue of Tftpserver. 
  ///<p>Tftpserver queues incoming data rather than firing an event immediately upon receipt. Calling DoEvents pulls this data from the queue and runs it through the corresponding Tftpserver events. </p>
  ///
  ///<p>Queued data is not handled by any other class methods. Unless your program is designed to exit only after all required data has been received, it will usually have to call DoEvents at some point in order to load incoming data into the component.</p>
  ///
  /// DoEvents will return immediately with no events processed if there are no events queued.
  ///  
  /// </remarks>
  public void DoEvents() {
    RTKCheck();
    try {
      // Returns at once when nothing is queued. Event handlers run on this calling thread unless
      // InvokeThrough redirects them.
      obj.Ug();
    }catch(norviNor.VOw tee){
      throw new IPWorksTftpserverException(tee);
    }
  }
  /// <summary>
  /// Start listening for connections.
  /// </summary>
  /// <remarks>
  /// StartListening configures the component as a TFTP server capable of accepting client 
  /// connections. Incoming connection attempts while listening will fire the ConnectionRequest. When
  /// StartListening is called the component will set the Listening property to true.
  /// 
  /// Setting the Listening property to true (via code or design time) will internally call StartListening, 
  /// placing the component in a listening state.
  /// </remarks>
  public void StartListening() {
    RTKCheck();
    try {
      // Engine failures are rethrown as IPWorksTftpserverException, the same wrapping every member
      // here uses.
      obj.l();
    }catch(norviNor.VOw tee){
      throw new IPWorksTftpserverException(tee);
    }
  }

  /// <summary>
  /// Stops the server from listening for new connections.
  /// </summary>
  /// <remarks>
  /// StopListening causes the component to stop accepting new connections. All existing connections will remain
  /// unaffected. When StopListening is called the component will set the Listening property to false.
  /// 
  /// Setting the Listening property to false (via code or design time) will internally call StopListening, 
  /// closing the component to new connections.
  /// </remarks>
  public void StopListening() {
    RTKCheck();
    try {
      // Only stops new requests. Transfers already in Connections keep running.
      obj.E();
    }catch(norviNor.VOw tee){
      throw new IPWorksTftpserverException(tee);
    }
  }

}
}
