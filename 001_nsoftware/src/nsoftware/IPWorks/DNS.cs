using System;
using Asn1Support;
using CertificateTools;

using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Threading;
using System.Security.Cryptography.X509Certificates;

#pragma warning disable CS1591

namespace nsoftware.IPWorks {
/// <summary>
/// Event data for OnSSLStatus. FireSSLStatus fills the internal fields before any handler runs, and
/// handlers get read-only access to them.
/// </summary>
public class DNSSSLStatusEventArgs : EventArgs
{
  /// <summary>
  /// Copied from the resolver's charset each time the event is raised.
  /// </summary>
  internal string Charset;
  
  internal string _RemoteAddress;
  internal int _RemotePort;
  internal string _Message;

/// <summary>Information about the client connection.</summary>
  public string RemoteAddress { get { return _RemoteAddress; } }
/// <summary>Information about the client connection.</summary>
  public int RemotePort { get { return _RemotePort; } }
/// <summary>The text of the status message.</summary>
  public string Message { get { return _Message; } }

};
}

namespace nsoftware.IPWorks {
// **  Component --------------------------------------------------------------

/// <summary>The DNS component allows an application to send DNS queries to DNS servers and receive and parse the responses.</summary>
/// <remarks>
/// DNS contains the low-level support necessary to communicate with DNS servers. This component can be used to send generic DNS requests to a DNS server and receive and parse the responses it generates.
///
/// To send a DNS request to a server, simply set #DNSServer and #DNSPort to the address and port of the target DNS server. Set the QueryType, and call Query with the domain. The component will construct the request packet and send it to the server.
///
/// Important: This component is designed for blocking (synchronous), single-threaded usage. It is not thread-safe and should not be accessed from multiple threads simultaneously. Applications requiring multiple connections should create a separate instance for each connection.
/// </remarks>
[System.ComponentModel.DefaultEvent("OnSSLStatus")]
[System.ComponentModel.LicenseProvider(typeof(DNSExtraValues))]
public class DNS : System.ComponentModel.Component, ISslTunnelListener {

  // Begin licensing info.
  private CertificateTools.DnsResolver obj;
  
  /// <summary>
  /// Shared with the resolver and used by InvokeEvent as both the lock and the wait object, so both
  /// sides must hold this same instance.
  /// </summary>
  private object syncObj;
  private string rtk;
  private bool rtk_pass;
  /// <summary>
  /// Any exception while probing for a context becomes null. A null result sends the constructor to
  /// the plain LicenseManager.Validate branch.
  /// </summary>
  private static object GetHttpContext() {
     try { return httpCtx ?? GetHttpContextBase(); }
     catch { return null; }
  }
  private static object GetHttpContextBase() { return null; }
  
  /// <summary>
  /// Key for LicenseManager.LockContext and UnlockContext. The same object must be passed to both
  /// calls, so it is static and never replaced.
  /// </summary>
  private static readonly object licenseManagerLock = new object();
  private static object httpCtx = null;

  /// <summary>
  /// License returned by LicenseManager.Validate. It is released in MyDispose.
  /// </summary>
  private System.ComponentModel.License lob;


  /// <summary>Creates an instance of DNS.</summary>
  public DNS() : this(null, null) { }
  /// <summary>Creates an instance of DNS with the given runtime key.</summary>
  public DNS(string rtk) : this(null, rtk) { }
  /// <summary>Creates an instance of DNS with the given container.</summary>
  public DNS(IContainer container) : this(container, null) { }
  /// <summary>Creates an instance of DNS with the given container and runtime key.</summary>
  public DNS(IContainer container, string rtk)
  {
    // The component joins the container before licensing runs, so disposing the container also
    // disposes this instance even if licensing below fails.
    if (container != null)
      container.Add(this);

    // A NativeException during resolver setup is swallowed, so any setters after the failing call
    // are skipped.
    try {
      syncObj = new object();
      obj = new CertificateTools.DnsResolver(this, syncObj);
      obj.SetProductName("IPWorks");
      obj.SetBuildNumber("9785");
      // The Protocol setter also writes through SetTransport, so this value is read back as a
      // DNSProtocols member. The 60 matches the Timeout default of 60 seconds.
      obj.SetTransport(0);
      obj.SetTimeout(60);
    } catch (NativeException) {
    }
    // An explicit key is checked at once. After it passes, rtk_pass stops later RTKCheck calls
    // from checking again.
    if (rtk != null) {
       this.rtk = rtk;
       RTKCheck();
    }
    else if (GetHttpContext() != null &&
             LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
       // CurrentContext is process-wide, so the swap happens under a lock on the LicenseManager
       // type. The previous context is restored in finally even when Validate throws.
       lock(typeof(LicenseManager)) {
          LicenseContext ctx_c = LicenseManager.CurrentContext;
          try {
              // Forces runtime usage mode for this one Validate call.
              LicenseManager.CurrentContext = new RuntimeLicenseContext();
              LicenseManager.LockContext(licenseManagerLock);
              LicenseManager.Validate(typeof(DNS), this);
          } catch (Exception) {
              // On failure the constructor returns with lob still null. The finally block still
              // unlocks and restores the context.
              return;
          } finally {
              LicenseManager.UnlockContext(licenseManagerLock);
              LicenseManager.CurrentContext = ctx_c;
          }
       }
    }
    else lob = LicenseManager.Validate(typeof(DNS), this);
  }


  #region Runtime
   /// <summary>
   /// The getter always returns the fixed string below, and the setter discards any value it is
   /// given.
   /// </summary>
   [System.ComponentModel.ParenthesizePropertyNameAttribute(true)]
   [System.ComponentModel.EditorAttribute("nsoftware.IPWorks.AboutDNSTypeEditor, nsoftware.IPWorks.Design, Version=26.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
   [System.ComponentModel.DescriptionAttribute("Information about the component. Click to visit the product web page.")]
   [System.ComponentModel.DefaultValue(@"IPWorks 2026 - www.components.example")]
   public string About { get { return "IPWorks 2026 [Build 9785]"; } set {} }

#region Retkey
 /// <summary>
 /// The key is held in rtk. Reading this property derives and caches a key when none is set.
 /// </summary>
 [System.ComponentModel.Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), DefaultValue("")]
   [System.ComponentModel.Category("DNS")]
   [System.ComponentModel.Description("Runtime license key (derived automatically from the development license).")]
 public string RuntimeLicense
{
  get
  {
     // A non-empty cached key wins. Derivation runs only when rtk is null or empty.
     if ((rtk != null) && (rtk.Length > 0)) return rtk;
     try {
       int rval_ch = 0;
       // The ref value is not read afterwards. Any exception leaves rtk unchanged, and an empty
       // string is returned while rtk stays null.
       rtk = LicenseHelper.GetRuntimeKey(58, typeof(DNS), ref rval_ch);
     } catch (Exception) { }
     return (rtk == null) ? "" : rtk;
  }
  set
  {
     // Null and empty values are ignored and keep the current key. Setting "-" first stores it
     // here, and the next line then clears rtk to null.
     if ((value != null) && (value.Length > 0)) { rtk = value; }
     if (value == "-") rtk = null;
  }
}
#endregion

#region RTKCheck
/// <summary>
/// rtk_pass is set only after CheckRuntimeKey returns, so a check that throws is retried on the
/// next call. Changing RuntimeLicense afterwards does not reset rtk_pass.
/// </summary>
private void RTKCheck() {
  if (!rtk_pass) { LicenseHelper.CheckRuntimeKey(58, typeof(DNS), rtk); rtk_pass = true; }
}
#endregion

#region MyDispose
private void MyDispose() {
  if (lob != null) {
     // lob is cleared so a second Dispose does not release the license again.
     lob.Dispose(); lob = null;
  }
  if (obj != null) obj.Dispose();
}
#endregion

#region Dispose
protected override void Dispose(bool disposing)
{
  // The finally keeps base.Dispose running, which removes the component from its container, even
  // if releasing the license or the resolver throws.
  try { MyDispose(); } finally { base.Dispose(disposing); }
}
#endregion

  #endregion
  // End licensing info.

#region Events

#region OnError
/// <summary>Information about errors during data delivery.</summary>
public delegate void OnErrorHandler(object sender, DNSErrorEventArgs e);
/// <summary>Information about errors during data delivery.</summary>
[System.ComponentModel.Description("Fired when information is available about errors during data delivery.")]
public event OnErrorHandler OnError;
/// <summary>This method raises the OnError event.</summary>
[EditorBrowsable(EditorBrowsableState.Never)]
public void FireError(int errorCode, string description)
{
    // No event args are built when nothing is subscribed.
    if (OnError != null) {
      DNSErrorEventArgs e = new DNSErrorEventArgs();
      e.Charset = obj.GetCharset();
      
      e._ErrorCode = errorCode;
      e._Description = description;

      try {
        // When a synchronization context other than the current one is set, the handler runs there
        // and this call blocks until it finishes. Otherwise the handler runs inline on the calling
        // thread.
        if (invoker != null & (invoker != SynchronizationContext.Current)) {
          InvokeEvent(OnError, e);
        } else {
          OnError(this, e);
        }
      } catch (Exception _ex) {
        NativeException _ipwex = new NativeException(_ex, -1, "An unhandled error occurred in the Error event handler: " + _ex.Message);
        obj.ReportError(_ipwex);
      }
    }
}
#endregion

#region OnLog
/// <summary>This event fires once for each log message.</summary>
public delegate void OnLogHandler(object sender, DNSLogEventArgs e);
/// <summary>This event fires once for each log message.</summary>
[System.ComponentModel.Description("This event fires once for each log message.")]
public event OnLogHandler OnLog;
/// <summary>This method raises the OnLog event.</summary>
[EditorBrowsable(EditorBrowsableState.Never)]
public void FireLog(int logLevel, string message, string logType)
{
    if (OnLog != null) {
      DNSLogEventArgs e = new DNSLogEventArgs();
      e.Charset = obj.GetCharset();
      
      e._LogLevel = logLevel;
      e._Message = message;
      e._LogType = logType;

      try {
        if (invoker != null & (invoker != SynchronizationContext.Current)) {
          InvokeEvent(OnLog, e);
        } else {
          OnLog(this, e);
        }
      } catch (Exception _ex) {
        NativeException _ipwex = new NativeException(_ex, -1, "An unhandled error occurred in the Log event handler: " + _ex.Message);
        // Unlike the Error event, a failing handler here is reported to OnError first and then to
        // the resolver.
        ReportEventError(_ipwex);

        obj.ReportError(_ipwex);
      }
    }
}
#endregion

#region OnResponse
/// <summary>This event fires after a DNS query.</summary>
public delegate void OnResponseHandler(object sender, DNSResponseEventArgs e);
/// <summary>This event fires after a DNS query.</summary>
[System.ComponentModel.Description("This event fires after a DNS query.")]
public event OnResponseHandler OnResponse;
/// <summary>This method raises the OnResponse event.</summary>
[EditorBrowsable(EditorBrowsableState.Never)]
public void FireResponse(int requestId, string domain, int statusCode, string description, bool authoritative)
{
    if (OnResponse != null) {
      DNSResponseEventArgs e = new DNSResponseEventArgs();
      e.Charset = obj.GetCharset();
      
      e._RequestId = requestId;
      e._Domain = domain;
      e._StatusCode = statusCode;
      e._Description = description;
      e._Authoritative = authoritative;

      try {
        if (invoker != null & (invoker != SynchronizationContext.Current)) {
          InvokeEvent(OnResponse, e);
        } else {
          OnResponse(this, e);
        }
      } catch (Exception _ex) {
        NativeException _ipwex = new NativeException(_ex, -1, "An unhandled error occurred in the Response event handler: " + _ex.Message);
        ReportEventError(_ipwex);

        obj.ReportError(_ipwex);
      }
    }
}
#endregion

#region OnSSLServerAuthentication
/// <summary>This event fires when connecting to the server.</summary>
public delegate void OnSSLServerAuthenticationHandler(object sender, DNSSSLServerAuthenticationEventArgs e);
/// <summary>This event fires when connecting to the server.</summary>
[System.ComponentModel.Description("This event fires when connecting to the server.")]
public event OnSSLServerAuthenticationHandler OnSSLServerAuthentication;
/// <summary>This method raises the OnSSLServerAuthentication event.</summary>
[EditorBrowsable(EditorBrowsableState.Never)]
public void FireSSLServerAuthentication(string remoteAddress, int remotePort, byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept)
{
    if (OnSSLServerAuthentication != null) {
      DNSSSLServerAuthenticationEventArgs e = new DNSSSLServerAuthenticationEventArgs();
      e.Charset = obj.GetCharset();
      
      e._RemoteAddress = remoteAddress;
      e._RemotePort = remotePort;
      // The certificate array is handed to handlers as is, not copied.
      e._CertEncodedB = certEncoded;
      e._CertSubject = certSubject;
      e._CertIssuer = certIssuer;
      e._Status = status;
      // accept is a one-element array used as an in/out slot. Its value seeds Accept, and the
      // handler's choice is written back into it.
      e._Accept = accept[0];

      try {
        if (invoker != null & (invoker != SynchronizationContext.Current)) {
          InvokeEvent(OnSSLServerAuthentication, e);
        } else {
          OnSSLServerAuthentication(this, e);
        }
      } catch (Exception _ex) {
        NativeException _ipwex = new NativeException(_ex, -1, "An unhandled error occurred in the SSLServerAuthentication event handler: " + _ex.Message);
        ReportEventError(_ipwex);

        obj.ReportError(_ipwex);
      }
      // This runs after the catch, so the Accept value is copied back even when a handler threw.
      accept[0] = e._Accept;
    }
}
#endregion

#region OnSSLStatus
/// <summary>This shows the progress of the secure connection.</summary>
public delegate void OnSSLStatusHandler(object sender, DNSSSLStatusEventArgs e);
/// <summary>This shows the progress of the secure connection.</summary>
[System.ComponentModel.Description("This shows the progress of the secure connection.")]
public event OnSSLStatusHandler OnSSLStatus;
/// <summary>This method raises the OnSSLStatus event.</summary>
[EditorBrowsable(EditorBrowsableState.Never)]
public void FireSSLStatus(string remoteAddress, int remotePort, string message)
{
    if (OnSSLStatus != null) {
      DNSSSLStatusEventArgs e = new DNSSSLStatusEventArgs();
      e.Charset = obj.GetCharset();
      
      e._RemoteAddress = remoteAddress;
      e._RemotePort = remotePort;
      e._Message = message;

      try {
        if (invoker != null & (invoker != SynchronizationContext.Current)) {
          InvokeEvent(OnSSLStatus, e);
        } else {
          OnSSLStatus(this, e);
        }
      } catch (Exception _ex) {
        NativeException _ipwex = new NativeException(_ex, -1, "An unhandled error occurred in the SSLStatus event handler: " + _ex.Message);
        ReportEventError(_ipwex);

        obj.ReportError(_ipwex);
      }
    }
}
#endregion


#region Helpers

/// <summary>
/// Raises OnError inline, without the synchronization context and without a try/catch. An exception
/// from an Error handler therefore escapes the Fire method that called this. Charset is not set on
/// these args.
/// </summary>
private void ReportEventError(NativeException ce)
{
  if (OnError != null) {
    DNSErrorEventArgs e = new DNSErrorEventArgs();
    e._ErrorCode = ce.GetErrorCode();
    e._Description = ce.GetMessage();
    OnError(this, e);
  }
}
#endregion

  #endregion

  #region Properties

  /// <summary>Not supported on this platform; getting or setting it throws an exception.</summary>
  [System.ComponentModel.Description("If set to a valid Control, all event calls are synchronized through it.")]
  [System.ComponentModel.DefaultValue(null)]
  [System.ComponentModel.Browsable(true)]
  public SynchronizationContext InvokeThrough {
    get { throw new IPWorksException("InvokeThrough is not supported in net6.0", null, "DNS"); }
    set { throw new IPWorksException("InvokeThrough is not supported in net6.0", null, "DNS"); }
  }

  private SynchronizationContext invoker = null;

  /// <summary>
  /// Posts the handler to the invoker's context and polls every 10 ms under syncObj until it has
  /// run. finished is set in finally, so a throwing handler still ends the wait. Its exception
  /// is kept and rethrown here, so it reaches the caller's catch.
  /// </summary>
  private void InvokeEvent(Delegate onEventDelegate, object onEventArgs) {
    lock (syncObj) {
        bool finished = false;
        System.Exception handlerError = null;
        invoker.Post(delegate(object obj) {
           try {
             onEventDelegate.DynamicInvoke(new object[] {this, onEventArgs});
           } catch (System.Exception ex) { handlerError = ex.InnerException ?? ex; } finally {
             finished = true;
           }
        }, null);
        while (!finished) ThreadWaiter.Wait(syncObj, 10);
        if (handlerError != null) throw handlerError;
    }
  }

  /// <summary>Gets or sets an object that can be used to synchronize access to this component.</summary>
  /// <remarks>
  /// The value of this property can be any <see cref="object"/> that can be synchronized through
  /// <see cref="System.Threading.Monitor"/>. When this component was accessed by multiple threads and
  /// its methods are to be called on one of the threads, this property must be used
  /// to synchronize access.
  /// </remarks>
  [System.ComponentModel.Description("Gets or sets an object that can be used to synchronize access to this component.")]
  [System.ComponentModel.Browsable(false)]
  [System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public System.Object SyncRoot {
    // Both accessors pass straight to the resolver. This class never locks on the value itself.
    get { return obj.GetSyncRoot(); }
    set { obj.SetSyncRoot(value); }
  }
  /// <summary>This is the port to connect to on the DNS server.</summary>
  /// <value>The default value is 53.</value>
  /// <remarks>
  /// The default port for DNS is 53.
  /// </remarks>
  [System.ComponentModel.Category("DNS")]
  [System.ComponentModel.Description("This is the port to connect to on the DNS server.")]
  [System.ComponentModel.DefaultValue(53)]
  [System.ComponentModel.Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public int DNSPort
  {
    // Every property accessor follows this pattern: the resolver's NativeException is rethrown as
    // an IPWorksException tagged "DNS".
    get {
      try {
        return obj.GetPort();
      } catch (NativeException _ex) {
        throw new IPWorksException(_ex, "DNS");
      }
    }
    set {
      try {
        obj.SetPort(value);
      } catch (NativeException _ex) {
        throw new IPWorksException(_ex, "DNS");
      }
    }
  }
  /// <summary>This is the address of the DNS server.</summary>
  /// <value>The default value is "".</value>
  /// <remarks>
  /// This property should be set before performing a Query.  The value can be a domain name or an IP address in the dot format.
  /// </remarks>
  [System.ComponentModel.Category("DNS")]
  [System.ComponentModel.Description("This is the address of the DNS server.")]
  [System.ComponentModel.DefaultValue("")]
  [System.ComponentModel.Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public string DNSServer
  {
    get {
      try {
        return obj.GetServer();
      } catch (NativeException _ex) {
        throw new IPWorksException(_ex, "DNS");
      }
    }
    set {
      try {
        obj.SetServer(value);
      } catch (NativeException _ex) {
        throw new IPWorksException(_ex, "DNS");
      }
    }
  }
  /// <summary>The current status of the component.</summary>
  /// <value>The default value is True.</value>
  /// <remarks>
  /// Use this property to check whether the component is ready for an operation. If Idle is False, the component is not ready to perform an operation. Some methods require that the component be in a idle state before they can be used.
  /// </remarks>
  [System.ComponentModel.Category("DNS")]
  [System.ComponentModel.DefaultValue(true)]
  [System.ComponentModel.ReadOnly(true)]
  [System.ComponentModel.Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [System.ComponentModel.Description("The current status of the component.")]
  public bool Idle
  {
    get {
      try {
        return obj.IsIdle();
      } catch (NativeException _ex) {
        throw new IPWorksException(_ex, "DNS");
      }
    }
  }
  /// <summary>The name of the local host or user-assigned IP interface through which connections are initiated or accepted.</summary>
  /// <value>The default value is "".</value>
  /// <remarks>
  /// This property can be used to assign this client to one of the local IP interfaces.  The special values "0.0.0.0" and "0::0" are reserved to mean "all IPv4" and "all IPv6" interfaces respectively.  The value can also be a domain name.
  /// </remarks>
  [System.ComponentModel.Category("DNS")]
  [System.ComponentModel.DefaultValue("")]
  [System.ComponentModel.Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [System.ComponentModel.Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")]
  public string LocalHost
  {
    get {
      try {
        return obj.GetLocalHost();
      } catch (NativeException _ex) {
        throw new IPWorksException(_ex, "DNS");
      }
    }
    set {
      try {
        obj.SetLocalHost(value);
      } catch (NativeException _ex) {
        throw new IPWorksException(_ex, "DNS");
      }
    }
  }
  /// <summary>This protocol is used for the DNS request.</summary>
  /// <value>The default value is DNSProtocols.ptUDP.</value>
  /// <remarks>
  /// DNS requests are typically made over UDP, but responses to a UDP DNS query with large result sets may be truncated. In this case, DNS requests are made over TCP.
  /// </remarks>
  [System.ComponentModel.Category("DNS")]
  [System.ComponentModel.Description("This protocol is used for the DNS request.")]
  [System.ComponentModel.DefaultValue(DNSProtocols.ptUDP)]
  [System.ComponentModel.Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  public DNSProtocols Protocol
  {
    get {
      try {
        // The value is read through GetProtocolMode but written through SetTransport. Both carry
        // the enum's integer value.
        return (DNSProtocols) obj.GetProtocolMode();
      } catch (NativeException _ex) {
        throw new IPWorksException(_ex, "DNS");
      }
    }
    set {
      try {
        obj.SetTransport((int)value);
      } catch (NativeException _ex) {
        throw new IPWorksException(_ex, "DNS");
      }
    }
  }
  /// <summary>This is the type of record to query.</summary>
  /// <value>The default value is DNSQueryTypes.qtAddress.</value>
  /// <remarks>
  /// The component supports each of the standard DNS record types.
  /// </remarks>
  [System.ComponentModel.Category("DNS")]
  [System.ComponentModel.Description("This is the type of record to query.")]
  [System.ComponentModel.DefaultValue(DNSQueryTypes.qtAddress)]
  [System.ComponentModel.Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public DNSQueryTypes QueryType
  {
    get {
      try {
        return (DNSQueryTypes) obj.GetQueryType();
      } catch (NativeException _ex) {
        throw new IPWorksException(_ex, "DNS");
      }
    }
    set {
      try {
        obj.SetQueryType((int)value);
      } catch (NativeException _ex) {
        throw new IPWorksException(_ex, "DNS");
      }
    }
  }
  /// <summary>This is the collection of records in the last response.</summary>
  /// <remarks>
  /// This is the raw recordset that was returned in the last response.
  /// </remarks>
  [System.ComponentModel.Category("DNS")]
  [System.ComponentModel.Description("This is the collection of records in the last response.")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [System.ComponentModel.Browsable(false)]
  public DNSRecordList Records
  {
    get {
      try {
        // A new DNSRecordList is built on every read, so keep the returned object rather than
        // reading Records inside a loop.
        return new DNSRecordList(obj.CurrentRecords(), true);
      } catch (NativeException _ex) {
        throw new IPWorksException(_ex, "DNS");
      }
    }
  }
  /// <summary>The source of records provided in the Record* properties.</summary>
  /// <value>The default value is DNSRecordSources.rsAnswerSection.</value>
  /// <remarks>
  /// This is used to determine which set of records should be examined to provide the records in the Record* properties. After getting a response, it is possible to set this property to a different record source and access the records from that source in the Record* Properties.
  /// </remarks>
  [System.ComponentModel.Category("DNS")]
  [System.ComponentModel.Description("The source of records provided in the Record* properties.")]
  [System.ComponentModel.DefaultValue(DNSRecordSources.rsAnswerSection)]
  [System.ComponentModel.Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public DNSRecordSources RecordSource
  {
    get {
      try {
        return (DNSRecordSources) obj.GetRecordSource();
      } catch (NativeException _ex) {
        throw new IPWorksException(_ex, "DNS");
      }
    }
    set {
      try {
        obj.SetRecordSource((int)value);
      } catch (NativeException _ex) {
        throw new IPWorksException(_ex, "DNS");
      }
    }
  }
  /// <summary>This determines whether to ask the DNSServer to recursively query other servers.</summary>
  /// <value>The default value is True.</value>
  /// <remarks>
  /// Some DNS servers do not perform recursive queries.  Setting Recursive to False makes a non recursive query.  As a result some DNS servers will provide a list of servers to ask instead of the final answer.
  /// </remarks>
  [System.ComponentModel.Category("DNS")]
  [System.ComponentModel.Description("This determines whether to ask the DNSServer to recursively query other servers.")]
  [System.ComponentModel.DefaultValue(true)]
  [System.ComponentModel.Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public bool Recursive
  {
    get {
      try {
        return obj.GetRecursive();
      } catch (NativeException _ex) {
        throw new IPWorksException(_ex, "DNS");
      }
    }
    set {
      try {
        obj.SetRecursive(value);
      } catch (NativeException _ex) {
        throw new IPWorksException(_ex, "DNS");
      }
    }
  }
  /// <summary>This is the Id of the current DNS request.</summary>
  /// <value>The default value is 1.</value>
  /// <remarks>
  /// Normally, a unique RequestId is automatically assigned. The RequestId can be changed by the application if necessary to achieve special functionality.
  /// </remarks>
  [System.ComponentModel.Category("DNS")]
  [System.ComponentModel.Description("This is the Id of the current DNS request.")]
  [System.ComponentModel.DefaultValue(1)]
  [System.ComponentModel.Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public int RequestId
  {
    get {
      try {
        return obj.GetRequestId();
      } catch (NativeException _ex) {
        throw new IPWorksException(_ex, "DNS");
      }
    }
    set {
      try {
        obj.SetRequestId(value);
      } catch (NativeException _ex) {
        throw new IPWorksException(_ex, "DNS");
      }
    }
  }
  /// <summary>This is a standard string interpretation of StatusCode .</summary>
  /// <value>The default value is "".</value>
  [System.ComponentModel.Category("DNS")]
  [System.ComponentModel.Description("This is a standard string interpretation of StatusCode .")]
  [System.ComponentModel.DefaultValue("")]
  [System.ComponentModel.ReadOnly(true)]
  [System.ComponentModel.Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public string Status
  {
    get {
      try {
        return obj.GetResponseMessage();
      } catch (NativeException _ex) {
        throw new IPWorksException(_ex, "DNS");
      }
    }
  }
  /// <summary>This contains the success or error code for the DNS query.</summary>
  /// <value>The default value is 0.</value>
  /// <remarks>
  /// StatusCode contains the success or error code for the DNS query. It reflects the code returned by the server.
  /// </remarks>
  [System.ComponentModel.Category("DNS")]
  [System.ComponentModel.Description("This contains the success or error code for the DNS query.")]
  [System.ComponentModel.DefaultValue(0)]
  [System.ComponentModel.ReadOnly(true)]
  [System.ComponentModel.Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public int StatusCode
  {
    get {
      try {
        return obj.GetResponseCode();
      } catch (NativeException _ex) {
        throw new IPWorksException(_ex, "DNS");
      }
    }
  }
  /// <summary>This property includes the timeout for the component.</summary>
  /// <value>The default value is 60.</value>
  /// <remarks>
  /// This property contains the maximum number of seconds that the component will wait to receive a response from the DNS server. If a response is not received within this time, an error is thrown.
  /// </remarks>
  [System.ComponentModel.Category("DNS")]
  [System.ComponentModel.Description("This property includes the timeout for the component.")]
  [System.ComponentModel.DefaultValue(60)]
  [System.ComponentModel.Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  public int Timeout
  {
    get {
      try {
        return obj.GetTimeout();
      } catch (NativeException _ex) {
        throw new IPWorksException(_ex, "DNS");
      }
    }
    set {
      try {
        obj.SetTimeout(value);
      } catch (NativeException _ex) {
        throw new IPWorksException(_ex, "DNS");
      }
    }
  }

  #endregion

  #region Methods

  /// <summary>Retrieves a component setting or performs a specific action.</summary>
  /// <param name="configurationString">A configuration string value that indicates the component property or action to process.</param>
  /// <returns>The current value of the specified setting or status message, if applicable.</returns>
  /// <remarks>
  /// The ConfigurationString parameter is a string in the format: [Keyword] or [Keyword]=[Value].
  /// Setting the keyword without a value returns the current value.
  /// </remarks>
  public string Config(string configurationString)
  {
      // These keywords are answered here, before RTKCheck, so they work without a runtime key.
      // Matching is exact and case-sensitive.
      if (configurationString == "NodeID") return NodeIdProvider.GetNodeId();
      else if (configurationString == "BuildInfo") return "26.0.9785";
      else if (configurationString == "MajorVersion") return "26";
      else if (configurationString == "LicenseInfo") return LicenseHelper.GetLicenseInfo(58, typeof(DNS), rtk, "");
      else if (configurationString.StartsWith("SetEditionAndPlat=", StringComparison.InvariantCulture)) { LicenseHelper.SetEditionAndPlatform(configurationString.Substring("SetEditionAndPlat=".Length)); return ""; }
      else if (configurationString != null && configurationString.Trim().StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0) LicenseHelper.EnableFipsMode(rtk);
      // Every other string reaches the key check and then the resolver, including
      // UseFIPSCompliantAPI. That keyword is matched after trimming, ignoring case, and only when
      // an '=' appears after the first character.
      RTKCheck();
      try {
          return obj.Config(configurationString);
      } catch (NativeException _ex) {
          throw new IPWorksException(_ex, "DNS");
      }
  }
  /// <summary>Processes events from the internal message queue.</summary>
  /// <remarks>
  /// DoEvents is used to clear the internal message queue. When called, DoEvents suspends execution temporarily to allow the component to process all remaining messages. After these messages are processed, DoEvents returns control to the caller.
  /// </remarks>
  public void DoEvents()
  {
      // Each method runs the key check before calling the resolver.
      RTKCheck();
      try {
        obj.DoEvents();
      } catch (NativeException _ex) {
        throw new IPWorksException(_ex, "DNS");
      }
  }
  /// <summary>Returns a field of a record as a string.</summary>
  /// <param name="recordIndex">This is the index of the record.</param>
  /// <param name="fieldName">This is the name of field to retrieve.</param>
  /// <returns>The indicated field value.</returns>
  public string GetFieldValue(int recordIndex, string fieldName)
  {
    RTKCheck();
      try {
        return obj.GetRecordValue(recordIndex, fieldName);
      } catch (NativeException _ex) {
        throw new IPWorksException(_ex, "DNS");
      }
  }
  /// <summary>This method interrupts the Query  method prematurely.</summary>
  /// <remarks>
  /// Calling this method will end the current query and cause Query  to return.
  /// </remarks>
  public void Interrupt()
  {
      RTKCheck();
      try {
        obj.Process();
      } catch (NativeException _ex) {
        throw new IPWorksException(_ex, "DNS");
      }
  }
  /// <summary>Makes a request from the DNS server.</summary>
  /// <param name="domain">This is the domain name to be sent in the request.</param>
  /// <remarks>
  /// The type of record to be queried should be set before calling this method.  The records property should be examined to get the responses.
  /// </remarks>
  public void Query(System.String domain)
  {
    RTKCheck();
      try {
        obj.Query(domain);
      } catch (NativeException _ex) {
        throw new IPWorksException(_ex, "DNS");
      }
  }
  /// <summary>This method resets the component properties to their default values.</summary>
  /// <remarks>
  /// This method resets the component properties to their default values.
  /// </remarks>
  public void Reset()
  {
      RTKCheck();
      try {
        obj.Reset();
      } catch (NativeException _ex) {
        throw new IPWorksException(_ex, "DNS");
      }
  }

  #endregion

}

}
