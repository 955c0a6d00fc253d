using System;
using System.Runtime.InteropServices;
using System.ComponentModel;
using CertificateTools;

namespace nsoftware.IPWorks {

using Asn1Support;

/// <summary>
///   Implements the DTLS Stream protocol.
/// </summary>
/// <remarks>
///   <para> The DTLSClient component implements the Datagram Transport Layer Security protocol. DTLS is a variant of TLS that was designed from the ground up to work over datagram protocols, such as UDP. DTLS leverages the same primitives as TLS, but because of the datagram nature of UDP, it has adapted these primitives.</para>
/// 
///   <para>The most noticeable difference is that DTLS implements an anti-Denial of Service mechanism. This results in 'Hello Verify Request' messages being sent between the client and the server, and an extra Client Hello to be sent that contains a cookie. The cookie is server-specified and is a hash of the SourceAddr or other identifier that the server may consider useful. This is not required for the DTLS Client to function, and will be abstracted away as long as 'CookieExchange' is true.</para>
/// 
///   <para>The following types of 'records' are handled by the component:</para>
/// 
///   <list type="table">
///     <listheader>
///       <term>Record</term>
///       <description>Description</description>
///     </listheader>
///     
/// <item>
/// <term>ChangeCipherSpec</term>
/// <description> The ChangeCipherSpec is used to let the client and server know to start using the previously negotiated parameters for encryption (the 'cipher suite'). </description>
/// </item>
/// 
/// <item>
/// <term>Alert </term>
/// <description> The Alert record is used to exchange information about the SSL session. These alerts are typically used to transfer information about errors that have occurred. The fatal alerts are the same as the TCPClient's ErrorCodes, and when a fatal alert occurs, the connect will be broken and an error message will be generated. </description>
/// </item>
/// 
/// <item>
/// <term>Handshake </term>
/// <description> During the handshake, the encryption parameters are established. This is the core of the encryption algorithm. The various Handshake records that are received will be handled by the class internally; some of the records are visible, however. These include the ServerHello, ClientHello, Certificate, ServerHelloDone, ClientCertificate, ClientKeyExchange, CertificateRequest, CertificateVerify, and the Finished messages. </description>
/// </item>
/// 
/// <item>
/// <term>Data </term>
/// <description> Once the handshake is completed and the parties issue ChangeCipherSpec records to declare to use the cipher suite the two agreed on, all further messages from either party will be presented in Data's as encrypted datagrams. Once a data event is received, the datagram is decrypted and can be processed as if on a clear text DTLS channel. It should be noted that if the parties renegotiate the cipher suite, then the process begins all over again. Sending data is as easy as calling SendBytes with the alert to be sent. In the case where an Alert is received, the DTLS Client assumes that a fatal alert occurred. All alerts are handled internally by the class, except for the fatal alerts, as these will cause the connection to terminate immediately. </description>
/// </item>
/// 
///   </list>
/// </remarks>
[DefaultEvent("OnSSLStatus")]
[LicenseProvider(typeof(DTLSClientExtraValues))]
public class DTLSClient : System.ComponentModel.Component, IUdpEventListener {
  private SingleConnectionServer obj;
  private object syncObj;
  /// <summary>
  /// Any exception while obtaining the context becomes null, which sends the constructor to the
  /// ambient Validate branch.
  /// </summary>
  static object GetHttpContext() {
    try {
      return httpCtx ?? GetHttpContextBase();
      } catch {
        return null;
      }
  }
  /// <summary>
  /// Always null, so GetHttpContext is non-null only when httpCtx has been assigned.
  /// </summary>
  static object GetHttpContextBase() {
    return null;
  }
  /// <summary>
  /// This is static so every instance locks and unlocks the LicenseManager context with the same
  /// key object.
  /// </summary>
  static readonly object licenseManagerLock = new object();
  static object httpCtx = null;

  string rtk;
  private bool rtk_pass;
  System.ComponentModel.License lob;
  private System.Threading.SynchronizationContext invoker;

  /// <summary>
  ///   Creates a new instance of DTLSClient.
  /// </summary>
  public DTLSClient() : this((System.ComponentModel.IContainer) null, null) {}

  /// <summary>
  ///   Creates a new instance of DTLSClient.
  /// </summary>
  public DTLSClient(string rtk) : this((System.ComponentModel.IContainer)null, rtk) {}

  /// <summary>
  ///   Creates a new instance of DTLSClient with the given container
  /// </summary>
  /// <param name='container'> An IContainer implementation that will contain this component.</param> 
  public DTLSClient(System.ComponentModel.IContainer container) : this(container, null) {}
  public DTLSClient(System.ComponentModel.IContainer container, string rtk) {
    // The instance joins the container first, so the container's disposal reaches it even if the
    // license check below throws.
    if (container!=null) { container.Add(this); }
    // A NativeException while configuring obj is swallowed. Construction continues to the license
    // check with whatever settings were applied before the failure.
    try { 
      // syncObj is handed to obj and is also the monitor InvokeEvent locks and waits on.
      syncObj = new object(); obj = new SingleConnectionServer(this, syncObj);
      obj.SetProductName("IPWorks");
      obj.SetBuildNumber("9785");
      // These values mirror the DefaultValue attributes of the matching properties, so a designer
      // sees a fresh instance as unmodified.
      obj.SetRequireClientCert((bool) false);
      obj.SetLocalPort((int) 0);
      obj.SetRemoteHost("");
      obj.SetRemotePort((int) 0);
      obj.SetTimeout((int) 60);
    }
    catch (NativeException ex) {
    }

    // A key passed in is checked directly and LicenseManager is not consulted, so lob stays null
    // for such instances.
    if ((rtk != null)) {
      this.rtk = rtk;
      RTKCheck(); 
      return;
    }
    // This branch runs only when GetHttpContext yields an object and the process is not in design
    // mode. Otherwise the ambient context validates and the result is kept in lob for disposal.
    if (GetHttpContext() != null && System.ComponentModel.LicenseManager.CurrentContext.UsageMode != System.ComponentModel.LicenseUsageMode.Designtime) {
        // CurrentContext is process-wide state, so the swap is serialized with any other code that
        // locks on the LicenseManager type.
        lock (typeof(System.ComponentModel.LicenseManager)) {
            System.ComponentModel.LicenseContext currentContext = System.ComponentModel.LicenseManager.CurrentContext;
            try {
                // RuntimeLicenseContext is in force only for this call. The previous context was
                // captured just above and is put back in finally.
                System.ComponentModel.LicenseManager.CurrentContext = new RuntimeLicenseContext();
                // This locks the process-wide context with the shared static key so no other code
                // can replace CurrentContext while Validate runs. UnlockContext in finally must
                // receive the same object.
                System.ComponentModel.LicenseManager.LockContext(licenseManagerLock);
                System.ComponentModel.LicenseManager.Validate(typeof(DTLSClient), this);
                // Both exits of this branch leave lob null. A Validate failure here is absorbed
                // and construction completes.
                return;
            } catch (System.Exception) {
                return;
            } finally {
              System.ComponentModel.LicenseManager.UnlockContext(licenseManagerLock);
              // Unlock before restoring the context. LicenseManager refuses to change
              // CurrentContext while it is locked, so swapping these two lines would make the
              // finally block throw and leave RuntimeLicenseContext installed.
              System.ComponentModel.LicenseManager.CurrentContext = currentContext;
            }
        }
    } else { this.lob = System.ComponentModel.LicenseManager.Validate(typeof(DTLSClient), this); }    
  }

  ///  <summary>
  ///    Information about the component. Click to visit the product web page.
  ///  </summary>
  [ParenthesizePropertyNameAttribute(true)]
  [EditorAttribute("nsoftware.IPWorks.AboutDTLSClientTypeEditor, nsoftware.IPWorks.Design, Version=26.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
  [DescriptionAttribute("Information about the component. Click to visit the product web page.")]
  [DefaultValueAttribute("IPWorks 2026 - www.nsoftware.com")]
  public string About {
    get {
      return "IPWorks 2026 [Build 9785]";
    }
    // Assignments are ignored, and the getter always returns the same constant.
    set { }
  }

  /// <summary>
  ///   Runtime license key (derived automatically from the development license).
  /// </summary>
  [DescriptionAttribute("Runtime license key (derived automatically from the development license).")]
  [BrowsableAttribute(false)]
  [CategoryAttribute("DTLSClient")]
  [DefaultValueAttribute("")]
  [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Content)]
  public string RuntimeLicense {
    get {
      // A non-empty cached key is returned without a lookup. A null or empty one triggers a fresh
      // lookup on every read until one succeeds.
      if (rtk != null && rtk.Length > 0) { return rtk; }
      try {
         int tempError = 0;
         // The code left in tempError is not inspected. A failed lookup shows only as a null
         // result or a swallowed exception.
         rtk = LicenseHelper.GetRuntimeKey((int) 76, typeof(DTLSClient), ref tempError);
      } catch (Exception) {
      }
      // A failed lookup gives the caller "" rather than null.
      return (rtk??"");
    }
    set { 
      // Null and empty values are ignored, so they cannot clear an existing key.
      if (value != null && value.Length > 0) { rtk = value; }
      // "-" is the clearing value. It passes the length test above and is stored first, then
      // replaced by null here, so these two statements must stay in this order.
      if (value == "-") { rtk = null; }
    }
  }

  /// <summary>
  /// The check succeeds at most once per instance. If CheckRuntimeKey throws, rtk_pass stays false
  /// and the next public call checks again.
  /// </summary>
  void RTKCheck() {
    if (!rtk_pass) {
      // rtk may still be null here when the instance was built without a key and RuntimeLicense
      // was never read or set.
      LicenseHelper.CheckRuntimeKey((int) 76, typeof(DTLSClient), rtk);
      rtk_pass = true;
    }
  }

  /// <summary>
  /// lob is cleared after disposal so a repeated call does not dispose it again.
  /// </summary>
  private void MyDispose() {
    if (lob != null) {
      lob.Dispose();
      lob = null;
    }
    if (obj != null) {
     obj.Dispose();
    }
  }

  protected override void Dispose(bool disposing) {
    // finally makes base.Dispose run even if releasing obj throws, so the component is still
    // detached from its container.
    try {
      MyDispose();
    }
    finally {
      base.Dispose(disposing);
    }
  }

  /// <summary>
  ///   This event is fired immediately after a connection completes (or fails).
  /// </summary>
  [DescriptionAttribute("This event is fired immediately after a connection completes (or fails).")]
  public event OnConnectedHandler OnConnected;

  /// <summary>
  ///   Fires the OnConnected event.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireConnected(string address, int port, int statusCode, string description) {
    // Arguments are built only when a handler is attached. Charset is copied from obj at fire
    // time, so text accessors decode with the setting that was current when the event was raised.
    if (OnConnected != null) {
      DTLSClientConnectedEventArgs messageargs = new DTLSClientConnectedEventArgs();

      messageargs.Charset = obj.GetCharset();
      messageargs._Address = address;
      messageargs._Port = port;
      messageargs._StatusCode = statusCode;
      messageargs._Description = description;

      try {
        // With an invoker set and this thread not already in its context, the handler is
        // marshalled through InvokeEvent and this call blocks until it finishes. Otherwise it runs
        // synchronously on the calling thread.
        if (invoker != null & invoker != System.Threading.SynchronizationContext.Current) { 
          InvokeEvent(OnConnected, messageargs);
        }
        else {
          OnConnected(this, messageargs);
        }
      }
      catch (Exception ex) {
          // Handler exceptions are not rethrown to the caller of FireConnected. They are wrapped
          // with error code -1 and reported both to OnError and to obj.
          NativeException exception = (new NativeException((Exception) (ex), -1, "An unhandled error occurred in the Connected event handler: " + ex.Message));
          ReportEventError(exception);
          obj.RaiseEventError(exception);
      }
    }
  }

  /// <summary>
  ///   This event is fired when data are received.
  /// </summary>
  [DescriptionAttribute("This event is fired when data are received.")]
  public event OnDataInHandler OnDataIn;

  /// <summary>
  ///   Fires the OnDataIn event.
  /// </summary>
  [EditorBrowsableAttribute(EditorBrowsableState.Never)]
  public void FireDataIn(byte[] datagram, string sourceAddress, int sourcePort) {
    if (OnDataIn != null) {
      DTLSClientDataInEventArgs messageargs = new DTLSClientDataInEventArgs();

      messageargs.Charset = obj.GetCharset();
      // The args hold the caller's array itself, not a copy, so a handler that modifies DatagramB
      // changes the buffer passed to FireDataIn.
      messageargs._DatagramB = datagram;
      messageargs._SourceAddress = sourceAddress;
      messageargs._SourcePort = sourcePort;

      try {
        if (invoker != null & invoker != System.Threading.SynchronizationContext.Current) { 
          InvokeEvent(OnDataIn, messageargs);
        }
        else {
          OnDataIn(this, messageargs);
        }
      }
      catch (Exception ex) {
          NativeException exception = (new NativeException((Exception) (ex), -1, "An unhandled error occurred in the DataIn event handler: " + ex.Message));
          ReportEventError(exception);
          obj.RaiseEventError(exception);
      }
    }
  }

  /// <summary>
  ///   This event is fired when a connection is closed.
  /// </summary>
  [DescriptionAttribute("This event is fired when a connection is closed.")]
  public event OnDisconnectedHandler OnDisconnected;

  /// <summary>
  ///   Fires the OnDisconnected event.
  /// </summary>
  [EditorBrowsableAttribute(EditorBrowsableState.Never)]
  public void FireDisconnected(string address, int port, int statusCode, string description) {
    if (OnDisconnected != null) {
      DTLSClientDisconnectedEventArgs messageargs = new DTLSClientDisconnectedEventArgs();

      messageargs.Charset = obj.GetCharset();
      messageargs._Address = address;
      messageargs._Port = port;
      messageargs._StatusCode = statusCode;
      messageargs._Description = description;

      try {
        if (invoker != null & invoker != System.Threading.SynchronizationContext.Current) { 
          InvokeEvent(OnDisconnected, messageargs);
        }
        else {
          OnDisconnected(this, messageargs);
        }
      }
      catch (Exception ex) {
          NativeException exception = (new NativeException((Exception) (ex), -1, "An unhandled error occurred in the Disconnected event handler: " + ex.Message));
          ReportEventError(exception);
          obj.RaiseEventError(exception);
      }
    }
  }

  /// <summary>
  ///   Fired when information is available about errors during data delivery.
  /// </summary>
  [DescriptionAttribute("Fired when information is available about errors during data delivery.")]
  public event OnErrorHandler OnError;

  /// <summary>
  ///   Fires the OnError event.
  /// </summary>
  [EditorBrowsableAttribute(EditorBrowsableState.Never)]
  public void FireError(int errorCode, string description) {
    if (OnError != null) {
      DTLSClientErrorEventArgs messageargs = new DTLSClientErrorEventArgs();

      messageargs.Charset = obj.GetCharset();
      messageargs._ErrorCode = errorCode;
      messageargs._Description = description;

      try {
        if (invoker != null & invoker != System.Threading.SynchronizationContext.Current) { 
          InvokeEvent(OnError, messageargs);
        }
        else {
          OnError(this, messageargs);
        }
      }
      catch (Exception ex) {
          // Unlike the other Fire methods, this one does not call ReportEventError, because that
          // would invoke the same OnError handler that has just thrown.
          NativeException exception = (new NativeException((Exception) (ex), -1, "An unhandled error occurred in the Error event handler: " + ex.Message));
          obj.RaiseEventError(exception);
      }
    }
  }

  /// <summary>
  ///   This event fires once for each log message.
  /// </summary>
  [DescriptionAttribute("This event fires once for each log message.")]
  public event OnLogHandler OnLog;

  /// <summary>
  ///   Fires the OnLog event.
  /// </summary>
  [EditorBrowsableAttribute(EditorBrowsableState.Never)]
  public void FireLog(int logLevel, string message, string logType) {
    if (OnLog != null) {
      DTLSClientLogEventArgs messageargs = new DTLSClientLogEventArgs();

      messageargs.Charset = obj.GetCharset();
      messageargs._LogLevel = logLevel;
      messageargs._Message = message;
      messageargs._LogType = logType;

      try {
        if (invoker != null & invoker != System.Threading.SynchronizationContext.Current) { 
          InvokeEvent(OnLog, messageargs);
        }
        else {
          OnLog(this, messageargs);
        }
      }
      catch (Exception ex) {
          NativeException exception = (new NativeException((Exception) (ex), -1, "An unhandled error occurred in the Log event handler: " + ex.Message));
          ReportEventError(exception);
          obj.RaiseEventError(exception);
      }
    }
  }

  /// <summary>
  ///   This event is fired after the server presents its certificate to the client.
  /// </summary>
  [DescriptionAttribute("This event is fired after the server presents its certificate to the client.")]
  public event OnSSLServerAuthenticationHandler OnSSLServerAuthentication;

  /// <summary>
  ///   Fires the OnSSLServerAuthentication event.
  /// </summary>
  [EditorBrowsableAttribute(EditorBrowsableState.Never)]
  public void FireSSLServerAuthentication(string sourceAddress, int sourcePort, byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
    if (OnSSLServerAuthentication != null) {
      DTLSClientSSLServerAuthenticationEventArgs messageargs = new DTLSClientSSLServerAuthenticationEventArgs();

      messageargs.Charset = obj.GetCharset();
      messageargs._SourceAddress = sourceAddress;
      messageargs._SourcePort = sourcePort;
      messageargs._CertEncodedB = certEncoded;
      messageargs._CertSubject = certSubject;
      messageargs._CertIssuer = certIssuer;
      messageargs._Status = status;
      // accept must hold at least one element. Its first slot carries the current decision into
      // the args and receives the handler's decision back.
      messageargs._Accept = accept[0];

      try {
        if (invoker != null & invoker != System.Threading.SynchronizationContext.Current) { 
          InvokeEvent(OnSSLServerAuthentication, messageargs);
        }
        else {
          OnSSLServerAuthentication(this, messageargs);
        }
      }
      catch (Exception ex) {
          NativeException exception = (new NativeException((Exception) (ex), -1, "An unhandled error occurred in the SSLServerAuthentication event handler: " + ex.Message));
          ReportEventError(exception);
          obj.RaiseEventError(exception);
      }
      // Accept is written back after the try/catch. A handler that sets Accept and then throws
      // still has its choice applied, and one that throws before setting it leaves the incoming
      // value. InvokeEvent waits for the posted handler, so the value is final here in the
      // marshalled case too.
      accept[0] = messageargs._Accept;
    }
  }

  /// <summary>
  ///   Fired when secure connection progress messages are available.
  /// </summary>
  [DescriptionAttribute("Fired when secure connection progress messages are available.")]
  public event OnSSLStatusHandler OnSSLStatus;

  /// <summary>
  ///   Fires the OnSSLStatus event.
  /// </summary>
  [EditorBrowsableAttribute(EditorBrowsableState.Never)]
  public void FireSSLStatus(string message) {
    if (OnSSLStatus != null) {
      DTLSClientSSLStatusEventArgs messageargs = new DTLSClientSSLStatusEventArgs();

      messageargs.Charset = obj.GetCharset();
      messageargs._Message = message;

      try {
        if (invoker != null & invoker != System.Threading.SynchronizationContext.Current) { 
          InvokeEvent(OnSSLStatus, messageargs);
        }
        else {
          OnSSLStatus(this, messageargs);
        }
      }
      catch (Exception ex) {
          NativeException exception = (new NativeException((Exception) (ex), -1, "An unhandled error occurred in the SSLStatus event handler: " + ex.Message));
          ReportEventError(exception);
          obj.RaiseEventError(exception);
      }
    }
  }


  /// <summary>
  /// This calls OnError directly on the current thread, with no marshalling and no try/catch of its
  /// own. An exception from OnError here escapes the caller's catch block, and the RaiseEventError
  /// call after it is skipped. Charset is not set on these args.
  /// </summary>
  private void ReportEventError(NativeException ce) {
    if (OnError != null) {
      DTLSClientErrorEventArgs args = new DTLSClientErrorEventArgs();
      args._ErrorCode = ce.GetErrorCode();
      args._Description = ce.GetErrorMessage();
      OnError(this, args);
    }
  }

  ///  <summary>
  ///    Not supported on this platform; reading or setting it throws an exception.
  ///  </summary>
  [DescriptionAttribute("If set to a valid Control, all event calls are synchronized through it.")] 
  [DefaultValue(null)]
  [BrowsableAttribute(true)] 
  public System.Threading.SynchronizationContext InvokeThrough { 
      // Both accessors throw, so this property can be neither read nor assigned on this target.
      get { 
          throw new IPWorksException("InvokeThrough is not supported in net6.0", null, "DTLSClient");
      }
      set {
          throw new IPWorksException("InvokeThrough is not supported in net6.0", null, "DTLSClient");
      }
  }

    /// <summary>
    /// Posts the handler to invoker and blocks the calling thread until it has run, so the Fire
    /// methods see a finished handler when this returns.
    /// </summary>
    private void InvokeEvent(Delegate onEventDelegate, object onEventArgs) { 
  bool finished; 
  System.Exception handlerError = null;

      lock (syncObj) {
  object thisObject = (this);
  finished = false; 
        // Post is asynchronous, so an exception from the handler is kept and rethrown after the
        // wait, where it reaches the Fire method's catch block.
        invoker.Post(focused =>
        { 
          try { 
            onEventDelegate.DynamicInvoke(new object[] {thisObject, onEventArgs}); 
          } 
          catch (System.Exception ex) { handlerError = ex.InnerException ?? ex; }
          finally { 
            // Setting the flag in finally keeps the wait loop below from spinning forever when the
            // handler throws.
            finished = true; 
          } 
        }
        , null); 
        // The target context must be able to run the posted callback while this thread waits, or
        // the loop never exits. The thread keeps holding syncObj around each 10 ms
        // ThreadWaiter.Wait.
        while(!finished) {
          ThreadWaiter.Wait(syncObj, 10); 
        } 
        if (handlerError != null) throw handlerError;
      }
  }

  ///  <summary>
  ///    Gets or sets an object that can be used to synchronize access to this component.
  ///  </summary>
  [DescriptionAttribute("Gets or sets an object that can be used to synchronize access to this component.")]
  [BrowsableAttribute(false)] 
  [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
  public object SyncRoot{

    get { 
        return obj.GetSyncRoot(); 
    }
    set { 
        obj.SetSyncRoot(value);
    }
  }

  /// <summary>
  ///   This property indicates whether data reception is currently enabled.
  /// </summary>
  /// <remarks>
  ///   If the AcceptData property is true, the component may receive incoming datagrams from the remote host. Data are read automatically by the component, and may be consumed through the component events. If AcceptData is false, the component will not read data unless directed to do so by calling ProcessData.
  /// </remarks>
  [DescriptionAttribute("This property indicates whether data reception is currently enabled.")]
  [DefaultValueAttribute(true)]
  [BrowsableAttribute(false)]
  [CategoryAttribute("DTLSClient")]
  [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
  [ReadOnlyAttribute(true)]
  public bool AcceptData {
    get {
      try {
        // This is a read-only view of obj's flag, which PauseData clears and ProcessData sets
        // again.
        return obj.IsSendAllowed();
      }
      catch (NativeException ex) {
        // Only NativeException is translated, into an exception tagged with the component name.
        // Other exception types pass through unchanged. Every property and method wrapper below
        // follows this rule.
        throw new IPWorksException(ex, "DTLSClient");
      }
    }
  }

  /// <summary>
  ///   This property indicates whether the component is connected.
  /// </summary>
  [DescriptionAttribute("This property indicates whether the component is connected.")]
  [DefaultValueAttribute(false)]
  [BrowsableAttribute(false)]
  [CategoryAttribute("DTLSClient")]
  [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
  [ReadOnlyAttribute(true)]
  public bool Connected {
    get {
      try {
        return obj.IsConnectionReady();
      }
      catch (NativeException ex) {
        throw new IPWorksException(ex, "DTLSClient");
      }
    }
  }

  /// <summary>
  ///   When True, keep-alive functionality is enabled via the DTLS Heartbeat Extension.
  /// </summary>
  /// <remarks>
  ///   DTLS keep-alive functionality is implemented through the DTLS Heartbeat Extension, which may be used over UDP. This extension is already fully integrated with the TLS and DTLS protocols in GardeLia, and by default supports heartbeats. These are automatically sent after every 30 seconds of idle time, and when responses are not received will be sent every second. If three consecutive heartbeat responses are missed, the connection will timeout.
  /// 
  /// Note that the default keep-alives can be customized via the HeartbeatQuickRetries, HeartbeatSecTimeout, HeartbeatSlowRetries and IdleTimeout configuration options. HeartbeatQuickRetries is the number of times to retry sending a heartbeat request if a response is not received, where the timeout (HeartbeatSecTimeout) is very small (like 1 second). HeartbeatSlowRetries is the number of times a response can be missed before the connection is timed out, using a larger timeout (such as 30 seconds). For example, setting HeartbeatQuickRetries to 3 and HeartbeatSlowRetries to 5 will result in the component retrying the request three times within 3 seconds, but then resuming the default connection checks and timing out the connection after 5 minutes if there is no response.
  /// 
  /// A value other than 0 for IdleTimeout dictates the time in milliseconds we wait for the connection to be idle before sending a heartbeat request. Default behavior is 30 seconds of idle time (i.e. when there is NO communication) between the client and server before a heartbeat request is sent.
  /// 
  /// If the server does not implement the DTLS Heartbeat extension, the component will send an 'Unexpected Message' alert and the process will end, just as if any other error had occurred.
  /// </remarks>
  [DescriptionAttribute("When True, keep-alive functionality is enabled via the DTLS Heartbeat Extension.")]
  [DefaultValueAttribute(false)]
  [BrowsableAttribute(true)]
  [CategoryAttribute("DTLSClient")]
  [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Visible)]
  public bool KeepAlive {
    get {
      try {
        return obj.GetRequireClientCert();
      }
      catch (NativeException ex) {
        throw new IPWorksException(ex, "DTLSClient");
      }
    }
    set {
      try {
        obj.SetRequireClientCert(value);
      }
      catch (NativeException ex) {
        throw new IPWorksException(ex, "DTLSClient");
      }
    }
  }

  /// <summary>
  ///   The name of the local host or user-assigned IP interface through which connections are initiated or accepted.
  /// </summary>
  /// <remarks>
  ///   This property specifies the local network interface through which connections go out or come in. By default, the component will let the operating system choose the appropriate interface.
  /// </remarks>
  [DescriptionAttribute("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")]
  [DefaultValueAttribute("")]
  [BrowsableAttribute(true)]
  [CategoryAttribute("DTLSClient")]
  [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
  public string LocalHost {
    get {
      try {
        return obj.GetLocalHost();
      }
      catch (NativeException ex) {
        throw new IPWorksException(ex, "DTLSClient");
      }
    }
    set {
      try {
        obj.SetLocalHost(value);
      }
      catch (NativeException ex) {
        throw new IPWorksException(ex, "DTLSClient");
      }
    }
  }

  /// <summary>
  ///   This property includes the User Datagram Protocol (UDP) port in the local host where the component binds.
  /// </summary>
  /// <remarks>
  ///   Whenever a connection is initiated, this socket is bound to the port specified in this property. If the value of LocalPort is -1, then an ephemeral port is chosen by the operating system. The value of LocalPort may not be changed while connected.
  /// 
  /// For direct connections to the Internet with a Class B IP address, LocalPort may be set from 2000 to 32767.
  /// </remarks>
  [DescriptionAttribute("This property includes the User Datagram Protocol (UDP) port in the local host where the component binds.")]
  [DefaultValueAttribute(0)]
  [BrowsableAttribute(true)]
  [CategoryAttribute("DTLSClient")]
  [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Visible)]
  public int LocalPort {
    get {
      try {
        return obj.GetLocalPort();
      }
      catch (NativeException ex) {
        throw new IPWorksException(ex, "DTLSClient");
      }
    }
    set {
      try {
        obj.SetLocalPort(value);
      }
      catch (NativeException ex) {
        throw new IPWorksException(ex, "DTLSClient");
      }
    }
  }

  /// <summary>
  ///   This property includes the address of the remote host. Domain names are resolved to IP addresses.
  /// </summary>
  /// <remarks>
  ///   If a nonexistent host name is used, the class will signal an error.
  /// 
  /// This component does not forward connections.
  /// </remarks>
  [DescriptionAttribute("This property includes the address of the remote host. Domain names are resolved to IP addresses.")]
  [DefaultValueAttribute("")]
  [BrowsableAttribute(true)]
  [CategoryAttribute("DTLSClient")]
  [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Visible)]
  public string RemoteHost {
    get {
      try {
        return obj.GetRemoteHost();
      }
      catch (NativeException ex) {
        throw new IPWorksException(ex, "DTLSClient");
      }
    }
    set {
      try {
        obj.SetRemoteHost(value);
      }
      catch (NativeException ex) {
        throw new IPWorksException(ex, "DTLSClient");
      }
    }
  }

  /// <summary>
  ///   This property specifies the User Datagram Protocol (UDP) port in the remote host.
  /// </summary>
  /// <remarks>
  ///   Applications block in invoking any method that connects to a remote host until the connection completes. If the value of RemotePort is 0 when a method that connects to a remote host is invoked, the method fails. Often a connection may be better invoked in another thread, and the operation may be cancelled using Cancel.
  /// </remarks>
  [DescriptionAttribute("This property specifies the User Datagram Protocol (UDP) port in the remote host.")]
  [DefaultValueAttribute(0)]
  [BrowsableAttribute(true)]
  [CategoryAttribute("DTLSClient")]
  [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Visible)]
  public int RemotePort {
    get {
      try {
        return obj.GetRemotePort();
      }
      catch (NativeException ex) {
        throw new IPWorksException(ex, "DTLSClient");
      }
    }
    set {
      try {
        obj.SetRemotePort(value);
      }
      catch (NativeException ex) {
        throw new IPWorksException(ex, "DTLSClient");
      }
    }
  }

  /// <summary>
  ///   Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.
  /// </summary>
  [DescriptionAttribute("Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.")]
  [BrowsableAttribute(true)]
  [CategoryAttribute("DTLSClient")]
  [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Content)]
  [EditorAttribute("nsoftware.IPWorks.CertificateUITypeEditor, nsoftware.IPWorks.Design, Version=26.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
  public Certificate SSLAcceptServerCert {
    get {
      try {
        Certificate2 value = obj.GetClientCertificate();
        // Each read wraps the value in a new Certificate, so two reads return different objects
        // even for the same certificate. Null passes through unchanged in both directions.
        return value == null ? null : new Certificate(value);
      }
      catch (NativeException ex) {
        throw new IPWorksException(ex, "DTLSClient");
      }
    }
    set {
      try {
        obj.SetClientCertificate(value == null ? null : value.Unwrap());
      }
      catch (NativeException ex) {
        throw new IPWorksException(ex, "DTLSClient");
      }
    }
  }

  /// <summary>
  /// The designer serializer finds ShouldSerialize methods by name through reflection, whatever
  /// their accessibility, so the name must match the property exactly.
  /// </summary>
  [EditorBrowsableAttribute(EditorBrowsableState.Never)]
  private bool ShouldSerializeSSLAcceptServerCert() {
    // This reads the property through obj, so it can throw during serialization.
    return (SSLAcceptServerCert != null);
  }

  /// <summary>
  ///   The certificate to be used during Secure Sockets Layer (SSL) negotiation.
  /// </summary>
  /// <remarks>
  ///   This property is used to supply a certificate which is used during Secure Sockets Layer (SSL) negotiation, in case the server requests one (set CertNeeded accordingly). The certificate may include a corresponding private key.
  /// 
  /// This property must be set before the SSLCert property can be read.
  /// </remarks>
  [DescriptionAttribute("The certificate to be used during Secure Sockets Layer (SSL) negotiation.")]
  [BrowsableAttribute(true)]
  [CategoryAttribute("DTLSClient")]
  [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Content)]
  [EditorAttribute("nsoftware.IPWorks.CertificateUITypeEditor, nsoftware.IPWorks.Design, Version=26.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
  public Certificate SSLCert {
    get {
      try {
        Certificate2 value = obj.GetServerCertificate();
        return value == null ? null : new Certificate(value);
      }
      catch (NativeException ex) {
        throw new IPWorksException(ex, "DTLSClient");
      }
    }
    set {
      try {
        obj.SetServerCertificate(value == null ? null : value.Unwrap());
      }
      catch (NativeException ex) {
        throw new IPWorksException(ex, "DTLSClient");
      }
    }
  }

  [EditorBrowsableAttribute(EditorBrowsableState.Never)]
  private bool ShouldSerializeSSLCert() {
    return (SSLCert != null);
  }

  /// <summary>
  ///   The server certificate for the last established connection.
  /// </summary>
  /// <remarks>
  ///   This property contains the server's certificate after a successful connection.
  /// </remarks>
  [DescriptionAttribute("The server certificate for the last established connection.")]
  [BrowsableAttribute(true)]
  [CategoryAttribute("DTLSClient")]
  [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Content)]
  [ReadOnlyAttribute(true)]
  public Certificate SSLServerCert {
    get {
      try {
        Certificate2 value = obj.GetConnectionCertificate();
        return value == null ? null : new Certificate(value);
      }
      catch (NativeException ex) {
        throw new IPWorksException(ex, "DTLSClient");
      }
    }
  }

  [EditorBrowsableAttribute(EditorBrowsableState.Never)]
  private bool ShouldSerializeSSLServerCert() {
    // Always false, because this read-only certificate from the last connection is never written
    // into designer code.
    return false;
  }

  /// <summary>
  ///   This property specifies a timeout when connecting to a server.
  /// </summary>
  /// <remarks>
  ///   This property specifies a timeout used when connecting to a server.  The client will wait until a connection is complete or the timeout expires. When the timeout expires, the operation will cancel in the background and a timeout error is reported. Timeout is specified in seconds. If the value is 0, the client will not wait,  instead firing a timeout error. If the value is -1, the client will wait until either the connection is established or an error while connecting occurs.
  /// </remarks>
  [DescriptionAttribute("This property specifies a timeout when connecting to a server.")]
  [DefaultValueAttribute(60)]
  [BrowsableAttribute(true)]
  [CategoryAttribute("DTLSClient")]
  [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Visible)]
  public int Timeout {
    get {
      try {
        return obj.GetTimeout();
      }
      catch (NativeException ex) {
        throw new IPWorksException(ex, "DTLSClient");
      }
    }
    set {
      try {
        obj.SetTimeout(value);
      }
      catch (NativeException ex) {
        throw new IPWorksException(ex, "DTLSClient");
      }
    }
  }

  /// <summary>
  ///   Processes events from the internal message queue.
  /// </summary>
  /// <remarks>
  /// <para>This method processes events from the internal message queue.</para>
  /// <para>When you call this  method, the component checks the internal message queue and fires the callback events for each message it finds there. The method returns when there are no messages left in the queue. </para>
  /// <para>Note that if you use the asynchronous (non-blocking) versions of our methods, your code will continue to execute while DoEvents is in progress. However, in this case, only DoEvents and Config (set) can fire events: any other method will generate an error.</para>
  /// </remarks>
  public void DoEvents() {
    // The license check runs before each call into obj. If it throws, obj is not touched.
    RTKCheck();
    try {
      obj.DoEvents();
    }
    catch (NativeException ex) {
      throw new IPWorksException(ex, "DTLSClient");
    }
  }

  /// <summary>
  ///   Returns control to the component.
  /// </summary>
  /// <remarks>
  ///   This method returns control to the component that was passed after an event, and should be called after the consumer has consumed the data. If the component is not using a callback, it internally calls this method whenever Receive is called.
  /// 
  /// The use of this method is required; the DTLS Client will not receive any new messages until the ProcessData is called by the consumer.
  /// </remarks>
  public void ProcessData() {
    RTKCheck();
    try {
      // This sets the flag that AcceptData reports.
      obj.EnableSending();
    }
    catch (NativeException ex) {
      throw new IPWorksException(ex, "DTLSClient");
    }
  }

  /// <summary>
  ///   Suspends data reception.
  /// </summary>
  /// <remarks>
  ///   If this method is called from within the Datagram event handler command, the component will stop receiving data immediately after the event handler returns. If this method is called when the component is not in an event handler, it immediately stops receiving data from the remote host.
  /// 
  /// Setting PauseData to true is the equivalent of setting AcceptData to false.
  /// </remarks>
  public void PauseData() {
    RTKCheck();
    try {
      // This clears the flag that AcceptData reports.
      obj.DisableSending();
    }
    catch (NativeException ex) {
      throw new IPWorksException(ex, "DTLSClient");
    }
  }

  /// <summary>
  ///   Resets the state of the component.
  /// </summary>
  /// <remarks>
  ///   This method will reset all of the component's properties to their default values.
  /// </remarks>
  public void Reset() {
    RTKCheck();
    try {
      obj.Reset();
    }
    catch (NativeException ex) {
      throw new IPWorksException(ex, "DTLSClient");
    }
  }

  /// <summary>
  ///   Sends a datagram to a remote host.
  /// </summary>
  /// <param name="data">A byte array datagram to send.</param>
  /// <remarks>
  ///   This method sends a datagram to a remote host. If the component is not yet listening for datagrams, it will also begin listening for datagrams after this call is made.
  /// 
  /// The given data is sent to the host defined in RemoteHost, on the RemotePort.
  /// </remarks>
  public void SendBytes(byte[] data) {
    RTKCheck();
    try {
      obj.SendBytes(data);
    }
    catch (NativeException ex) {
      throw new IPWorksException(ex, "DTLSClient");
    }
  }

  /// <summary>
  /// Only the slice taken by StringUtil.SubArray is sent. For example, offset 4 and lenData 10 send
  /// bytes 4 through 13.
  /// </summary>
  public void SendBytes(byte[] data, int offset, int lenData) {
    RTKCheck();
    try {
      obj.SendBytes(StringUtil.SubArray(data, offset, lenData));
    }
    catch (NativeException ex) {
      throw new IPWorksException(ex, "DTLSClient");
    }
  }

  /// <summary>
  ///   Sends a string to a remote host.
  /// </summary>
  /// <param name="text">A string which is sent to the remote host.</param>
  /// <remarks>
  ///   This method sends a string of characters to a remote host using the Encoding designated by Charset.
  /// 
  /// The string is sent to the remote host defined in RemoteHost, on the RemotePort.
  /// </remarks>
  public void SendText(string text) {
    RTKCheck();
    try {
      obj.SendText(text);
    }
    catch (NativeException ex) {
      throw new IPWorksException(ex, "DTLSClient");
    }
  }

  /// <summary>
  ///   Gets the value of the specified configuration property.
  /// </summary>
  /// <param name="configurationString">The name of the configuration property being queried.</param>
  /// <remarks>
  /// <para>This method provides access to component-specific configuration properties.</para>
  /// 
  /// <para>Configuration properties are similar to other properties, except that they are less commonly used. Furthermore, the property name can be any arbitrary string, and can thus accommodate future special cases that are beyond the scope of the existing properties.</para>
  /// 
  /// <para>Most configuration properties are provided for specialized situations; normal use of the component does NOT require setting or reading any configuration properties. While this component does implement a config method that may be called externally, most configuration settings pertain to internal operations and should not be tampered with.</para>
  /// 
  /// <para>Please refer to the product documentation for the full list of valid configurations.</para>
  /// </remarks>
  public string Config(string configurationString) {
    // NodeID, BuildInfo, MajorVersion, LicenseInfo and SetEditionAndPlat= are answered here and
    // return before RTKCheck runs.
    if (configurationString == "NodeID") {
      return NodeIdProvider.GetNodeId();
    }
    if (configurationString == "BuildInfo") {
      return "26.0.9785";
    }
    if (configurationString == "MajorVersion") {
      return "26";
    }

    if (configurationString == "LicenseInfo") { return LicenseHelper.GetLicenseInfo((int) 76, typeof(DTLSClient), rtk, ""); }
    // The prefix match is case-sensitive. A null argument throws NullReferenceException at this
    // StartsWith call, before the null test in the next condition.
    if (configurationString.StartsWith("SetEditionAndPlat=", StringComparison.InvariantCulture)) { LicenseHelper.SetEditionAndPlatform(configurationString.Substring("SetEditionAndPlat=".Length)); return ""; }
    
    // This matches case-insensitively after trimming, but only when the untrimmed string has an
    // '=' after its first character, so a plain query such as "UseFIPSCompliantAPI" does not
    // trigger it. For " UseFIPSCompliantAPI=true" the '=' is at index 20. EnableFips runs before
    // RTKCheck, and the same string is still passed on to obj.Config.
    if (configurationString != null && configurationString.Trim().StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0) { LicenseHelper.EnableFips(rtk); } 
    RTKCheck();
    try {
      return obj.Config(configurationString);
    }
    catch (NativeException ex) {
      throw new IPWorksException(ex, "DTLSClient");
    }
  }

  /// <summary>
  /// Instructs the component to bind the underlying socket.
  /// </summary>
  /// <remarks>
  ///   Called by the client to prepare it to send UDP datagrams to remote hosts.
  /// </remarks>
  public void Connect() {
    RTKCheck();
    try {
      obj.Connect();
    }
    catch (NativeException ex) {
      throw new IPWorksException(ex, "DTLSClient");
    }
  }

  /// <summary>
  /// Closes the connection and causes the component to unbind the underlying socket.
  /// </summary>
  /// <remarks>
  ///   Closes the currently active UDP connection and causes the component to unbind the underlying socket.
  ///   <para>
  ///     This method closes a UDP connection that was successfully established using Connect() and unbinds the underlying socket. After Disconnect has been invoked, the LocalHost and LocalPort properties can be changed before calling Connect again.
  ///   </para>
  /// </remarks>
  public void Disconnect() {
    RTKCheck();
    try {
      obj.Disconnect();
    }
    catch (NativeException ex) {
      throw new IPWorksException(ex, "DTLSClient");
    }
  }

  /// <summary>
  /// These delegates are nested in DTLSClient, so outside code names them as
  /// DTLSClient.OnConnectedHandler and so on.
  /// </summary>
  public delegate void OnConnectedHandler(object sender, DTLSClientConnectedEventArgs e);
  public delegate void OnDataInHandler(object sender, DTLSClientDataInEventArgs e);
  public delegate void OnDisconnectedHandler(object sender, DTLSClientDisconnectedEventArgs e);
  public delegate void OnErrorHandler(object sender, DTLSClientErrorEventArgs e);
  public delegate void OnLogHandler(object sender, DTLSClientLogEventArgs e);
  public delegate void OnSSLServerAuthenticationHandler(object sender, DTLSClientSSLServerAuthenticationEventArgs e);
  public delegate void OnSSLStatusHandler(object sender, DTLSClientSSLStatusEventArgs e);

}

#region DTLSClientEventArgs
public class DTLSClientConnectedEventArgs : System.EventArgs {
  /// <summary>
  /// Charset is internal and set by the Fire methods from obj, so handlers cannot change how text
  /// is decoded.
  /// </summary>
  internal string Charset;

  /// <summary>
  ///   The address of the remote host the component is connected to.
  /// </summary>
  /// <remarks>
  /// The address of the remote host the component is connected to.    
  /// </remarks>
  public string Address {
    get {
      return _Address;
    }
  }
  internal string _Address;

  /// <summary>
  ///   The port on the remote host being connected to.
  /// </summary>
  /// <remarks>
  /// The port on the remote host being connected to.    
  /// </remarks>
  public int Port {
    get {
      return _Port;
    }
  }
  internal int _Port;

  /// <summary>
  ///   The syntax for StatusCode is NNN, which are the HTTP family error syntax. NNN can be 400 (bad request), 401 (unauthorized, not logged in correctly), 403 (firewall rejection), 404 (bad filename), 500 (internal server error).  See the <a href="{linkroot}/errorcodes.html">GardeLia Error Codes</a> for a complete list.
  /// </summary>
  /// <remarks>
  /// Either 0 or an HTTP error code is returned in StatusCode. If an HTTP error is returned, Description is set to the error string returned by the server.  Description is an empty string if no error occurred.
  /// 
  /// The syntax for StatusCode is NNN, which are the HTTP family error syntax. NNN can be 400 (bad request), 401 (unauthorized, not logged in correctly), 403 (firewall rejection), 404 (bad filename), 500 (internal server error).  See the <a href="{linkroot}/httperrors.html">HTTP errors</a> for a complete list.  
  /// </remarks>
  public int StatusCode {
    get {
      return _StatusCode;
    }
  }
  internal int _StatusCode;

  /// <summary>
  ///   The description of the HTTP status.
  /// </summary>
  /// <remarks>
  /// The description of the HTTP status.    
  /// </remarks>
  public string Description {
    get {
      return _Description;
    }
  }
  internal string _Description;
}

public class DTLSClientDataInEventArgs : System.EventArgs {
  internal string Charset;

  /// <summary>
  ///   A datagram received from the remote host.
  /// </summary>
  /// <remarks>
  /// The string representing the data.    
  /// </remarks>
  public byte[] DatagramB {
    get {
      return _DatagramB;
    }
  }
  /// <summary>
  /// This holds the array passed to FireDataIn, not a copy.
  /// </summary>
  internal byte[] _DatagramB;

  /// <summary>
  ///   A datagram received from the remote host.
  /// </summary>
  /// <remarks>
  /// The string representing the data.    
  /// </remarks>
  public string Datagram {
    get {
      // Decodes on every read with the Charset captured at fire time, so each read builds a new
      // string.
      return EncodingHelper.ToText(DatagramB, Charset);
    }
  }

  /// <summary>
  ///   This indicates the host that last sent a datagram to the component.
  /// </summary>
  /// <remarks>
  /// This indicates the host that last sent a datagram to the component.    
  /// </remarks>
  public string SourceAddress {
    get {
      return _SourceAddress;
    }
  }
  internal string _SourceAddress;

  /// <summary>
  ///   This indicates the port of the host that last sent a datagram to the component.
  /// </summary>
  /// <remarks>
  /// This indicates the port of the host that last sent a datagram to the component.    
  /// </remarks>
  public int SourcePort {
    get {
      return _SourcePort;
    }
  }
  internal int _SourcePort;
}

public class DTLSClientDisconnectedEventArgs : System.EventArgs {
  internal string Charset;

  /// <summary>
  ///   The address of the remote host the component is disconnected from.
  /// </summary>
  /// <remarks>
  /// The address of the remote host the component is disconnected from.    
  /// </remarks>
  public string Address {
    get {
      return _Address;
    }
  }
  internal string _Address;

  /// <summary>
  ///   The port on the remote host being disconnected from.
  /// </summary>
  /// <remarks>
  /// The port on the remote host being disconnected from.    
  /// </remarks>
  public int Port {
    get {
      return _Port;
    }
  }
  internal int _Port;

  /// <summary>
  ///   The syntax for StatusCode is NNN, which are the HTTP family error syntax. NNN can be 400 (bad request), 401 (unauthorized, not logged in correctly), 403 (firewall rejection), 404 (bad filename), 500 (internal server error).  See the <a href="{linkroot}/errorcodes.html">GardeLia Error Codes</a> for a complete list.
  /// </summary>
  /// <remarks>
  /// Either 0 or an HTTP error code is returned in StatusCode. If an HTTP error is returned, Description is set to the error string returned by the server.  Description is an empty string if no error occurred.
  /// 
  /// The syntax for StatusCode is NNN, which are the HTTP family error syntax. NNN can be 400 (bad request), 401 (unauthorized, not logged in correctly), 403 (firewall rejection), 404 (bad filename), 500 (internal server error).  See the <a href="{linkroot}/httperrors.html">HTTP errors</a> for a complete list.  
  /// </remarks>
  public int StatusCode {
    get {
      return _StatusCode;
    }
  }
  internal int _StatusCode;

  /// <summary>
  ///   The description of the HTTP status.
  /// </summary>
  /// <remarks>
  /// The description of the HTTP status.    
  /// </remarks>
  public string Description {
    get {
      return _Description;
    }
  }
  internal string _Description;
}

/// <summary>
/// When these args come from ReportEventError for a failing handler, ErrorCode is -1 and Charset is
/// left null.
/// </summary>
public class DTLSClientErrorEventArgs : System.EventArgs {
  internal string Charset;

  /// <summary>
  ///   For more information, see the Error event type.
  /// </summary>
  /// <remarks>
  /// <para>In the table below this description, the errors are divided into different ranges.</para>
  /// <para>Base GardeLia Errors</para>
  /// <para>For more information, see the Error event table below the description. Descriptions of the GardeLia common error codes for this component are listed below. Please refer to the GardeLia Error Codes appendix for a full list of the error codes and their possible causes and remedies.</para>
  /// <para>SSL Errors</para>
  /// <para>For more information, see the Error event table below the description. Descriptions of the GardeLia common error codes for this component are listed below. Please refer to the GardeLia Error Codes appendix for a full list of the error codes and their possible causes and remedies.</para>
  /// <para>{/TLS_ERROR_CODES}</para>
  /// </remarks>
  public int ErrorCode {
    get {
      return _ErrorCode;
    }
  }
  internal int _ErrorCode;

  /// <summary>
  ///   For more information, see the Error event type.
  /// </summary>
  /// <remarks>
  ///   For more information, see the Error event type table below this description.
  ///   <para>In the table below this description, the errors are divided into different ranges.</para>
  ///   <para>Base GardeLia Errors</para>
  ///   <para>For more information, see the Error event type table below the description. Descriptions of the GardeLia common error codes for this component are listed below. Please refer to the GardeLia Error Codes appendix for a full list of the error codes and their possible causes and remedies.</para>
  ///   <para>SSL Errors</para>
  ///   <para>For more information, see the Error event type table below the description. Descriptions of the GardeLia common error codes for this component are listed below. Please refer to the GardeLia Error Codes appendix for a full list of the error codes and their possible causes and remedies.</para>
  ///   <para>{/TLS_ERROR_CODES}</para>
  /// </remarks>
  public string Description {
    get {
      return _Description;
    }
  }
  internal string _Description;
}

public class DTLSClientLogEventArgs : System.EventArgs {
  internal string Charset;

  /// <summary>
  ///    A log level indicating the importance of the message. Zero is most important and three is least important.
  /// </summary>
  /// <remarks>
  /// This value indicates the severity level of the message. From most to least severe, the possible values are:
  /// -1 (None), 0 (Alert), 1 (Error), 2 (Info), and 3 (Debug).    
  /// </remarks>
  public int LogLevel {
    get {
      return _LogLevel;
    }
  }
  internal int _LogLevel;

  /// <summary>
  ///   The log message.
  /// </summary>
  /// <remarks>
  /// The log message.    
  /// </remarks>
  public string Message {
    get {
      return _Message;
    }
  }
  internal string _Message;

  /// <summary>
  ///   The type of log message.
  /// </summary>
  /// <remarks>
  /// Possible values are 'Packet', 'Debug'    
  /// </remarks>
  public string LogType {
    get {
      return _LogType;
    }
  }
  internal string _LogType;
}

public class DTLSClientSSLServerAuthenticationEventArgs : System.EventArgs {
  internal string Charset;

  /// <summary>
  ///   Indicates the remote host causing this event when ServerMode is true.
  /// </summary>
  /// <remarks>
  /// Indicates the remote host causing this event when ServerMode is true.    
  /// </remarks>
  public string SourceAddress {
    get {
      return _SourceAddress;
    }
  }
  internal string _SourceAddress;

  /// <summary>
  ///   Indicates the port of the remote host causing this event when ServerMode is true.
  /// </summary>
  /// <remarks>
  /// Indicates the port of the remote host causing this event when ServerMode is true.    
  /// </remarks>
  public int SourcePort {
    get {
      return _SourcePort;
    }
  }
  internal int _SourcePort;

  /// <summary>
  ///   Indicates whether or not to continue the secure session, depending on the situation. You may inspect CertEncoded, CertSubject, CertIssuer, or Status to decide whether to accept or reject the remote certificate.
  /// </summary>
  /// <remarks>
  /// Indicates whether or not to continue the secure session, depending on the situation. You may inspect CertEncoded, CertSubject, CertIssuer, or Status to decide whether to accept or reject the remote certificate.    
  /// </remarks>
  public bool Accept {
    get {
      return _Accept;
    }
      // This is the only writable member of these args. FireSSLServerAuthentication copies it back
      // to its caller once the handler is done.
      set {
        _Accept = value;
    }
  }
  internal bool _Accept;

  /// <summary>
  ///   The certificate encoded per base64.
  /// </summary>
  /// <remarks>
  /// The certificate encoded per base64.    
  /// </remarks>
  public byte[] CertEncodedB {
    get {
      return _CertEncodedB;
    }
  }
  internal byte[] _CertEncodedB;

  /// <summary>
  ///   This is the teletex string value associated with the "subject" field of the certificate. The "subject" field identifies the server.
  /// </summary>
  /// <remarks>
  /// This is the teletex string value associated with the "subject" field of the certificate. The "subject" field identifies the server.    
  /// </remarks>
  public string CertSubject {
    get {
      return _CertSubject;
    }
  }
  internal string _CertSubject;

  /// <summary>
  ///   The teletex string value of the "issuer" field of the server certificate, identifying the certificate authority (CA) responsible for validating the server's identity.
  /// </summary>
  /// <remarks>
  /// The teletex string value of the "issuer" field of the server certificate, identifying the certificate authority (CA) responsible for validating the server's identity.    
  /// </remarks>
  public string CertIssuer {
    get {
      return _CertIssuer;
    }
  }
  internal string _CertIssuer;

  /// <summary>
  ///   This field contains a message about the progress of the secure connection.
  /// </summary>
  /// <remarks>
  /// This field contains a message about the progress of the secure connection.    
  /// </remarks>
  public string Status {
    get {
      return _Status;
    }
  }
  internal string _Status;
}

public class DTLSClientSSLStatusEventArgs : System.EventArgs {
  internal string Charset;

  /// <summary>
  ///   This field contains a message about the progress of the secure connection.
  /// </summary>
  /// <remarks>
  /// This field contains a message about the progress of the secure connection.    
  /// </remarks>
  public string Message {
    get {
      return _Message;
    }
  }
  internal string _Message;
}

public class DTLSServerConnectedEventArgs : System.EventArgs {
  internal string Charset;

  /// <summary>
  ///   The ID of the connection that was connected.
  /// </summary>
  /// <remarks>
  /// The ID of the connection that was connected.    
  /// </remarks>
  public string ConnectionId {
    get {
      return _ConnectionId;
    }
  }
  internal string _ConnectionId;

  /// <summary>
  ///   The address of the remote host of the connection.
  /// </summary>
  public string SourceAddr {
    get {
      return _SourceAddr;
    }
  }
  internal string _SourceAddr;

  /// <summary>
  ///   The port of the remote host of the connection.
  /// </summary>
  public int SourcePort {
    get {
      return _SourcePort;
    }
  }
  internal int _SourcePort;

  /// <summary>
  ///   For more information, see the Connected event type.
  /// </summary>
  /// <remarks>
  /// For more information, see the Connected event type. The other values of StatusCode that can be returned by this component are described here:  
  ///   400  Bad request, the connection will be closed.
  ///   403  Forbidden.  IP blocked, (most likely temporarily) due to too many open connections, or too many failed Userid/Password tries.
  ///   404  Resource not found.  The path specified does not exist.
  ///   500  Internal server error.      
  /// </remarks>
  public int StatusCode {
    get {
      return _StatusCode;
    }
  }
  internal int _StatusCode;

  /// <summary>
  ///   Description will be a literal string pertaining to the current StatusCode.  SeeStatusCode above for more details.
  /// </summary>
  /// <remarks>
  /// Description will be a literal string pertaining to the current status.  See StatusCode above for more details.    
  /// </remarks>
  public string Description {
    get {
      return _Description;
    }
  }
  internal string _Description;
}

public class DTLSServerConnectionRequestEventArgs : System.EventArgs {
  internal string Charset;

  /// <summary>
  ///   This indicates the host requesting the connection.
  /// </summary>
  /// <remarks>
  /// This indicates the host requesting the connection.    
  /// </remarks>
  public string Address {
    get {
      return _Address;
    }
  }
  internal string _Address;

  /// <summary>
  ///   This indicates the port on the remote host requesting the connection.
  /// </summary>
  /// <remarks>
  /// This indicates the port on the remote host requesting the connection.    
  /// </remarks>
  public int Port {
    get {
      return _Port;
    }
  }
  internal int _Port;

  /// <summary>
  ///   This parameter allows the component to confirm that the requested connection should be allowed.
  /// </summary>
  /// <remarks>
  /// This parameter allows the component to confirm that the requested connection should be allowed.
  /// The default is True.    
  /// </remarks>
  public bool Accept {
    get {
      return _Accept;
    }
      set {
        _Accept = value;
    }
  }
  internal bool _Accept;
}

public class DTLSServerDataInEventArgs : System.EventArgs {
  internal string Charset;

  /// <summary>
  ///   The ID of the connection the datagram is from.
  /// </summary>
  /// <remarks>
  /// The ID of the connection the datagram is from.    
  /// </remarks>
  public string ConnectionId {
    get {
      return _ConnectionId;
    }
  }
  internal string _ConnectionId;

  /// <summary>
  ///   A created datagram.
  /// </summary>
  /// <remarks>
  /// Contains the string received in the DataIn event.    
  /// </remarks>
  public byte[] DatagramB {
    get {
      return _DatagramB;
    }
  }
  internal byte[] _DatagramB;

  /// <summary>
  ///   A created datagram.
  /// </summary>
  /// <remarks>
  /// Contains the string received in the DataIn event.    
  /// </remarks>
  public string Datagram {
    get {
      // Decodes DatagramB on every read using the internal Charset.
      return EncodingHelper.ToText(DatagramB, Charset);
    }
  }
}

public class DTLSServerDisconnectedEventArgs : System.EventArgs {
  internal string Charset;

  /// <summary>
  ///   The ID of the connection that was disconnected.
  /// </summary>
  /// <remarks>
  /// The ID of the connection that was disconnected.    
  /// </remarks>
  public string ConnectionId {
    get {
      return _ConnectionId;
    }
  }
  internal string _ConnectionId;

  /// <summary>
  ///   For more information, see Connected event above and the Disconnected event type.
  /// </summary>
  /// <remarks>
  /// For more information, see Connected event above and the Disconnected event type.    
  /// </remarks>
  public int StatusCode {
    get {
      return _StatusCode;
    }
  }
  internal int _StatusCode;

  /// <summary>
  ///   Description will be a literal string pertaining to the current StatusCode.  This field may also be updated asynchronously by the Busy event.
  /// </summary>
  /// <remarks>
  /// Description will be a literal string pertaining to the current status.    
  /// </remarks>
  public string Description {
    get {
      return _Description;
    }
  }
  internal string _Description;
}

public class DTLSServerErrorEventArgs : System.EventArgs {
  internal string Charset;

  /// <summary>
  ///   The ID of the connection that had the error.
  /// </summary>
  /// <remarks>
  /// The ID of the connection that had the error.    
  /// </remarks>
  public string ConnectionId {
    get {
      return _ConnectionId;
    }
  }
  internal string _ConnectionId;

  /// <summary>
  ///   For more information, see the Error event type.
  /// </summary>
  /// <remarks>
  /// <para>In the table below this description, the errors are divided into different ranges.</para>
  /// <para>Base GardeLia Errors</para>
  /// <para>For more information, see the Error event table below the description. Descriptions of the GardeLia common error codes for this component are listed below. Please refer to the GardeLia Error Codes appendix for a full list of the error codes and their possible causes and remedies.</para>
  /// <para>SSL Errors</para>
  /// <para>For more information, see the Error event table below the description. Descriptions of the GardeLia common error codes for this component are listed below. Please refer to the GardeLia Error Codes appendix for a full list of the error codes and their possible causes and remedies.</para>
  /// <para>{/TLS_ERROR_CODES}</para>
  /// <para><STRONG>Server Error Codes</STRONG></para>
  /// <para>{SERVER_ERRORS}</para>
  /// <para>  719  A connection was reset by the client.</para>
  /// <para>  720  The socket closed unexpectedly.  This error occurs when reading on an idle connection when the client has disconnected.</para>
  /// <para>  721  No data is in the buffer.  The DataBuffer is empty.</para>
  /// <para>  722  Listener already listening.</para>
  /// <para>  723  No connection available, call WaitForConnections again and wait for ConnectionRequest.</para>
  /// <para>  724  No connection exists with the given ConnectionId.</para>
  /// <para>  725  OS Socket API error.</para>
  /// <para>  726  Operation blocked.  There is already a blocking operation in progress.</para>
  /// <para>  727  The printer could not be opened.</para>
  /// <para>  728  Failed to start document on printer.</para>
  /// <para>  729  Failed to start page on printer.</para>
  /// <para>  730  Failed to write to the printer.</para>
  /// <para>  731  Failed to end the page.</para>
  /// <para>  732  Failed to end document.</para>
  /// <para>  733  Failed to close printer.</para>
  /// <para>  734  TransmitFile failed.  The file could not be opened or there was a delay in sending data from file on slow machines.</para>
  /// <para>  735  Failed to open the file in ServeFile.</para>
  /// <para>  736  Cannot set properties while Listening.</para>
  /// <para>  737  Failed to read the file in ServeFile.</para>
  /// <para>  738  Connection id required.</para>
  /// <para>  739  ListenPort is 0. Set before listening.</para>
  /// <para>  740  An unknown response code was received from the server.</para>
  /// <para>  741  Server Component not registered.</para>
  /// <para>  742  SSL Provider not specified.</para>
  /// <para>  743  Connection is closing.</para>
  /// <para>  744  Max Connections Reached.</para>
  /// <para>  745  Error reading from a log file.</para>
  /// <para>  746  PHP Configuration File not specified.</para>
  /// <para>  747  Error connecting to PHP.</para>
  /// <para>  748  SSL Aceptance error.</para>
  /// <para>{/SERVER_ERRORS}</para>
  /// </remarks>
  public int ErrorCode {
    get {
      return _ErrorCode;
    }
  }
  internal int _ErrorCode;

  /// <summary>
  ///   For more information, see the Error event type.
  /// </summary>
  /// <remarks>
  ///   For more information, see the Error event type table below this description.
  ///   <para>In the table below this description, the errors are divided into different ranges.</para>
  ///   <para>Base GardeLia Errors</para>
  ///   <para>For more information, see the Error event type table below the description. Descriptions of the GardeLia common error codes for this component are listed below. Please refer to the GardeLia Error Codes appendix for a full list of the error codes and their possible causes and remedies.</para>
  ///   <para>SSL Errors</para>
  ///   <para>For more information, see the Error event type table below the description. Descriptions of the GardeLia common error codes for this component are listed below. Please refer to the GardeLia Error Codes appendix for a full list of the error codes and their possible causes and remedies.</para>
  ///   <para>{/TLS_ERROR_CODES}</para>
  ///   <para><strong>Server Error Codes</strong></para>
  ///   <para>{SERVER_ERRORS}</para>
  ///   <para>  719  A connection was reset by the client.</para>
  ///   <para>  720  The socket closed unexpectedly.  This error occurs when reading on an idle connection when the client has disconnected.</para>
  ///   <para>  721  No data is in the buffer.  The DataBuffer is empty.</para>
  ///   <para>  722  Listener already listening.</para>
  ///   <para>  723  No connection available, call WaitForConnections again and wait for ConnectionRequest.</para>
  ///   <para>  724  No connection exists with the given ConnectionId.</para>
  ///   <para>  725  OS Socket API error.</para>
  ///   <para>  726  Operation blocked.  There is already a blocking operation in progress.</para>
  ///   <para>  727  The printer could not be opened.</para>
  ///   <para>  728  Failed to start document on printer.</para>
  ///   <para>  729  Failed to start page on printer.</para>
  ///   <para>  730  Failed to write to the printer.</para>
  ///   <para>  731  Failed to end the page.</para>
  ///   <para>  732  Failed to end document.</para>
  ///   <para>  733  Failed to close printer.</para>
  ///   <para>  734  TransmitFile failed.  The file could not be opened or there was a delay in sending data from file on slow machines.</para>
  ///   <para>  735  Failed to open the file in ServeFile.</para>
  ///   <para>  736  Cannot set properties while Listening.</para>
  ///   <para>  737  Failed to read the file in ServeFile.</para>
  ///   <para>  738  Connection id required.</para>
  ///   <para>  739  ListenPort is 0. Set before listening.</para>
  ///   <para>  740  An unknown response code was received from the server.</para>
  ///   <para>  741  Server Component not registered.</para>
  ///   <para>  742  SSL Provider not specified.</para>
  ///   <para>  743  Connection is closing.</para>
  ///   <para>  744  Max Connections Reached.</para>
  ///   <para>  745  Error reading from a log file.</para>
  ///   <para>  746  PHP Configuration File not specified.</para>
  ///   <para>  747  Error connecting to PHP.</para>
  ///   <para>  748  SSL Aceptance error.</para>
  ///   <para>{/SERVER_ERRORS}</para>
  /// </remarks>
  public string Description {
    get {
      return _Description;
    }
  }
  internal string _Description;
}
#endregion
#region DTLSClientExtraValues
class DTLSClientExtraValues  : System.ComponentModel.LicenseProvider
{
  /// <summary>
  /// For a null context the result is null. At runtime a saved key yields a license built from that
  /// key, and every other path yields a license with no key data.
  /// </summary>
  public override System.ComponentModel.License GetLicense(System.ComponentModel.LicenseContext context, System.Type type, object instance, bool allowExceptions) {
    ComponentLicense lic = null;
    // A null license makes LicenseManager.Validate treat the type as unlicensed.
    if (context == null) { return null; }
    if (context.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime) {
      string key = null;
      // Exceptions from the context are swallowed and treated the same as no saved key.
      try { key = context.GetSavedLicenseKey(type, null);
      } catch (Exception) {
      }
      // A saved key is also copied into the instance's RuntimeLicense, so instance must be a
      // DTLSClient or the cast throws InvalidCastException.
      if (key != null) {
        // The key is NUL-terminated before encoding. Encoding.Default is UTF-8 on .NET 6, so a key
        // "AB" becomes the bytes 0x41 0x42 0x00.
        lic = new ComponentLicense(System.Text.Encoding.Default.GetBytes(key + "\0"));
        ((DTLSClient) instance).RuntimeLicense = key;
      }
      if (lic != null) { return lic; }
    }
    // This is reached when no saved key was found or the mode is not Runtime, so lic is always
    // null at this point.
    if (lic == null) {
        string savedKey = null;
        int tempError = 0;
        try { savedKey = LicenseHelper.GetRuntimeKey((int) 76, type, ref tempError); } catch(Exception) { }
        // Only a non-null key is stored. What happens to it depends on the context type, and the
        // base LicenseContext ignores it.
        if (savedKey != null) { context.SetSavedLicenseKey(type, savedKey); }
    }
    // This is returned whatever the lookup produced, so for any non-null context this provider
    // never returns null.
    return new ComponentLicense(null);
  }
}
#endregion

}
