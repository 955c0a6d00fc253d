#if NET6_0_OR_GREATER
#nullable enable
#endif
using System;
using System.ComponentModel;

using CertificateTools;
namespace nsoftware.IPWorks {
/// <summary>
///   The SysLog component sends and receives system log messages.
/// </summary>
[DefaultEvent("OnSSLStatus")]
[LicenseProvider(typeof(nsoftware.IPWorks.SysLogExtraValues))]
public class SysLog : Component, CertificateTools.ISyslogEventListener  {

  #region Private And/Or Internal  Methods And Properties


  private static readonly object licenseManagerLock = new object();
  private static object? httpCtx = null;

  private static object? GetHttpContextBase() {
    return null;
  }

  private static object? GetHttpContext() {
    try {
      return httpCtx ?? GetHttpContextBase();
    } catch {
      return null;
    }
  }


  // The object this class wraps.
  private CertificateTools.SyslogClient obj;

  private object syncObj;

  // The license key of the developer, if supplied.
  private string? rtk;
  private bool rtk_pass;

  private System.ComponentModel.License? lob;

  System.Threading.SynchronizationContext? invoker;

  /// <summary>
  ///   Creates an instance of SysLog with the default values.
  /// </summary>
  public SysLog() : this(null, null) { }

  /// <summary>
  ///   Creates an instance of SysLog with the default values.
  /// </summary>
  public SysLog(string rtk) : this(null, rtk) { }

  /// <summary>
  ///   Creates an instance of SysLog with the default values.
  /// </summary>
  public SysLog(IContainer container) : this(container, null) { }

  /// <summary>
  ///   Creates an instance of SysLog with the default values.
  /// </summary>
  public SysLog(IContainer? container, string? rtk) { 
    if (container != null) {
      container.Add(this);
    }
    try {
      syncObj = new Object();
      obj = new CertificateTools.SyslogClient(this, syncObj);
      obj.SetProductName("IPWorks");
      obj.SetBuildNumber("9785");
      obj.SetLocalPort(514);
      obj.SetRemoteHost("255.255.255.255");
      obj.SetRemotePort(514);
      obj.SetSslAuthenticateClients(false);
    } catch (CertificateTools.NativeException e) { }
    if (rtk != null) {
      this.rtk = rtk;
      RTKCheck();
    } else if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
      lock (typeof(LicenseManager)) {
        System.ComponentModel.LicenseContext ctx = LicenseManager.CurrentContext;
        try	{
          LicenseManager.CurrentContext = new CertificateTools.RuntimeLicenseContext();
          LicenseManager.LockContext(licenseManagerLock);
          LicenseManager.Validate(typeof(SysLog), this);
        }
        catch (System.Exception) {
        }
        finally {
          LicenseManager.UnlockContext(licenseManagerLock);
          LicenseManager.CurrentContext = ctx;
        }
      }
    }
    else {
      lob = LicenseManager.Validate(typeof(SysLog), this);
    }
  }

  [ParenthesizePropertyName(true)]
  [Description("Information about the component. Click to visit the product web page.")]
  [DefaultValue("IPWorks 2026 - www.nsoftware.example")]
  [Editor("nsoftware.IPWorks.AboutSysLogTypeEditor, nsoftware.IPWorks.Design, Version=26.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf",
  "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
  public string About {
    get { return "IPWorks 2026 [Build 9785]"; }
    set { }
  }


  [DefaultValue("")]
  [Category("SysLog")]
  [Description("Runtime license key (derived automatically from the development license).")]
  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  public string RuntimeLicense {
    get {
      if (rtk != null && rtk.Length > 0) {
        return rtk;
      }
      try {
        int rt_val = 0;
        rtk = CertificateTools.LicenseHelper.GetRuntimeLicense((byte)'>', typeof(SysLog), ref rt_val);
      } catch (System.Exception err) { }
      return rtk ?? "";
    }
    set {
      if (value != null && value.Length > 0) {
        rtk = value;
      }
      if (value == "-") {
        rtk = null;
      }
    }
  }

  private void RTKCheck() {
    if (!rtk_pass) {
      CertificateTools.LicenseHelper.CheckRuntimeLicense((byte)'>', typeof(SysLog), rtk); rtk_pass = true; }
  }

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
    try { MyDispose(); }
    finally { base.Dispose(disposing); }
  }
  #endregion

  #region Event Handling

public delegate void OnConnectedHandler(Object sender, SysLogConnectedEventArgs e);
public delegate void OnConnectionStatusHandler(Object sender, SysLogConnectionStatusEventArgs e);
public delegate void OnDisconnectedHandler(Object sender, SysLogDisconnectedEventArgs e);
public delegate void OnErrorHandler(Object sender, SysLogErrorEventArgs e);
public delegate void OnPacketInHandler(Object sender, SysLogPacketInEventArgs e);
public delegate void OnSSLClientAuthenticationHandler(Object sender, SysLogSSLClientAuthenticationEventArgs e);
public delegate void OnSSLServerAuthenticationHandler(Object sender, SysLogSSLServerAuthenticationEventArgs e);
public delegate void OnSSLStatusHandler(Object sender, SysLogSSLStatusEventArgs e);

  /// <summary>
  ///   This event is fired immediately after a connection completes (or fails).
  /// </summary>
  [Description("This event is fired immediately after a connection completes (or fails).")]
  public event OnConnectedHandler? OnConnected;
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireConnected(string remoteAddress, int remotePort, int statusCode, string description) {
    if (OnConnected != null) {
      SysLogConnectedEventArgs e = new SysLogConnectedEventArgs();
      e.Charset = obj.GetCharset();
      e._RemoteAddress = remoteAddress;
      e._RemotePort = remotePort;
      e._StatusCode = statusCode;
      e._Description = description;
      try {
        if (invoker != null  && invoker != System.Threading.SynchronizationContext.Current) {
          InvokeEvent(OnConnected, e);
        }
        else {
          OnConnected(this, e);
        }
      }
      catch (System.Exception ex) {
        CertificateTools.NativeException cex = new CertificateTools.NativeException(ex, -1, "An unhandled error occurred in the Connected event handler: " + ex.Message);
        ReportEventError(cex);
        obj.SetEventException(cex);
      }
    }
  }

  /// <summary>
  ///   This event is fired to indicate changes in a connection state.
  /// </summary>
  [Description("This event is fired to indicate changes in a connection state.")]
  public event OnConnectionStatusHandler? OnConnectionStatus;
  [EditorBrowsableAttribute(EditorBrowsableState.Never)]
  public void FireConnectionStatus(string connectionEvent, int statusCode, string description) {
    if (OnConnectionStatus != null) {
      SysLogConnectionStatusEventArgs e = new SysLogConnectionStatusEventArgs();
      e.Charset = obj.GetCharset();
      e._ConnectionEvent = connectionEvent;
      e._StatusCode = statusCode;
      e._Description = description;
      try {
        if (invoker != null  && invoker != System.Threading.SynchronizationContext.Current) {
          InvokeEvent(OnConnectionStatus, e);
        }
        else {
          OnConnectionStatus(this, e);
        }
      }
      catch (System.Exception ex) {
        CertificateTools.NativeException cex = new CertificateTools.NativeException(ex, -1, "An unhandled error occurred in the ConnectionStatus event handler: " + ex.Message);
        ReportEventError(cex);
        obj.SetEventException(cex);
      }
    }
  }

  /// <summary>
  ///   This event is fired when a connection is closed.
  /// </summary>
  [Description("This event is fired when a connection is closed.")]
  public event OnDisconnectedHandler? OnDisconnected;
  [EditorBrowsableAttribute(EditorBrowsableState.Never)]
  public void FireDisconnected(string remoteAddress, int remotePort, int statusCode, string description) {
    if (OnDisconnected != null) {
      SysLogDisconnectedEventArgs e = new SysLogDisconnectedEventArgs();
      e.Charset = obj.GetCharset();
      e._RemoteAddress = remoteAddress;
      e._RemotePort = remotePort;
      e._StatusCode = statusCode;
      e._Description = description;
      try {
        if (invoker != null  && invoker != System.Threading.SynchronizationContext.Current) {
          InvokeEvent(OnDisconnected, e);
        }
        else {
          OnDisconnected(this, e);
        }
      }
      catch (System.Exception ex) {
        CertificateTools.NativeException cex = new CertificateTools.NativeException(ex, -1, "An unhandled error occurred in the Disconnected event handler: " + ex.Message);
        ReportEventError(cex);
        obj.SetEventException(cex);
      }
    }
  }

  /// <summary>
  ///   Fired when information is available about errors during data delivery.
  /// </summary>
  [Description("Fired when information is available about errors during data delivery.")]
  public event OnErrorHandler? OnError;
  [EditorBrowsableAttribute(EditorBrowsableState.Never)]
  public void FireError(int errorCode, string description) {
    if (OnError != null) {
      SysLogErrorEventArgs e = new SysLogErrorEventArgs();
      e.Charset = obj.GetCharset();
      e._ErrorCode = errorCode;
      e._Description = description;
      try {
        if (invoker != null  && invoker != System.Threading.SynchronizationContext.Current) {
          InvokeEvent(OnError, e);
        }
        else {
          OnError(this, e);
        }
      }
      catch (System.Exception ex) {
        CertificateTools.NativeException cex = new CertificateTools.NativeException(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
        obj.SetEventException(cex);
      }
    }
  }

  /// <summary>
  ///   This event fires whenever a system log packet is received.
  /// </summary>
  [Description("This event fires whenever a system log packet is received.")]
  public event OnPacketInHandler? OnPacketIn;
  [EditorBrowsableAttribute(EditorBrowsableState.Never)]
  public void FirePacketIn(int facilityCode, string facility, int severityCode, string severity, string timestamp, string hostname, string message, bool conforms, byte[] packet, string sourceAddress, int sourcePort) {
    if (OnPacketIn != null) {
      SysLogPacketInEventArgs e = new SysLogPacketInEventArgs();
      e.Charset = obj.GetCharset();
      e._FacilityCode = facilityCode;
      e._Facility = facility;
      e._SeverityCode = severityCode;
      e._Severity = severity;
      e._Timestamp = timestamp;
      e._Hostname = hostname;
      e._Message = message;
      e._Conforms = conforms;
      e._PacketB = packet;
      e._SourceAddress = sourceAddress;
      e._SourcePort = sourcePort;
      try {
        if (invoker != null  && invoker != System.Threading.SynchronizationContext.Current) {
          InvokeEvent(OnPacketIn, e);
        }
        else {
          OnPacketIn(this, e);
        }
      }
      catch (System.Exception ex) {
        CertificateTools.NativeException cex = new CertificateTools.NativeException(ex, -1, "An unhandled error occurred in the PacketIn event handler: " + ex.Message);
        ReportEventError(cex);
        obj.SetEventException(cex);
      }
    }
  }

  /// <summary>
  ///   This is event fired when the client presents its credentials to the server.
  /// </summary>
  [Description("This is event fired when the client presents its credentials to the server.")]
  public event OnSSLClientAuthenticationHandler? OnSSLClientAuthentication;
  [EditorBrowsableAttribute(EditorBrowsableState.Never)]
  public void FireSSLClientAuthentication(string remoteAddress, int remotePort, byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
    if (OnSSLClientAuthentication != null) {
      SysLogSSLClientAuthenticationEventArgs e = new SysLogSSLClientAuthenticationEventArgs();
      e.Charset = obj.GetCharset();
      e._RemoteAddress = remoteAddress;
      e._RemotePort = remotePort;
      e._CertEncodedB = certEncoded;
      e._CertSubject = certSubject;
      e._CertIssuer = certIssuer;
      e._Status = status;
      e._Accept = accept[0];
      try {
        if (invoker != null  && invoker != System.Threading.SynchronizationContext.Current) {
          InvokeEvent(OnSSLClientAuthentication, e);
        }
        else {
          OnSSLClientAuthentication(this, e);
        }
      }
      catch (System.Exception ex) {
        CertificateTools.NativeException cex = new CertificateTools.NativeException(ex, -1, "An unhandled error occurred in the SSLClientAuthentication event handler: " + ex.Message);
        ReportEventError(cex);
        obj.SetEventException(cex);
      }
      accept[0] = e._Accept;
    }
  }

  /// <summary>
  ///   This event fires when connecting to the server.
  /// </summary>
  [Description("This event fires when connecting to the server.")]
  public event OnSSLServerAuthenticationHandler? OnSSLServerAuthentication;
  [EditorBrowsableAttribute(EditorBrowsableState.Never)]
  public void FireSSLServerAuthentication(string remoteAddress, int remotePort, byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
    if (OnSSLServerAuthentication != null) {
      SysLogSSLServerAuthenticationEventArgs e = new SysLogSSLServerAuthenticationEventArgs();
      e.Charset = obj.GetCharset();
      e._RemoteAddress = remoteAddress;
      e._RemotePort = remotePort;
      e._CertEncodedB = certEncoded;
      e._CertSubject = certSubject;
      e._CertIssuer = certIssuer;
      e._Status = status;
      e._Accept = accept[0];
      try {
        if (invoker != null  && invoker != System.Threading.SynchronizationContext.Current) {
          InvokeEvent(OnSSLServerAuthentication, e);
        }
        else {
          OnSSLServerAuthentication(this, e);
        }
      }
      catch (System.Exception ex) {
        CertificateTools.NativeException cex = new CertificateTools.NativeException(ex, -1, "An unhandled error occurred in the SSLServerAuthentication event handler: " + ex.Message);
        ReportEventError(cex);
        obj.SetEventException(cex);
      }
      accept[0] = e._Accept;
    }
  }

  /// <summary>
  ///   This event shows the progress of the secure connection.
  /// </summary>
  [Description("This event shows the progress of the secure connection.")]
  public event OnSSLStatusHandler? OnSSLStatus;
  [EditorBrowsableAttribute(EditorBrowsableState.Never)]
  public void FireSSLStatus(string remoteAddress, int remotePort, string message) {
    if (OnSSLStatus != null) {
      SysLogSSLStatusEventArgs e = new SysLogSSLStatusEventArgs();
      e.Charset = obj.GetCharset();
      e._RemoteAddress = remoteAddress;
      e._RemotePort = remotePort;
      e._Message = message;
      try {
        if (invoker != null  && invoker != System.Threading.SynchronizationContext.Current) {
          InvokeEvent(OnSSLStatus, e);
        }
        else {
          OnSSLStatus(this, e);
        }
      }
      catch (System.Exception ex) {
        CertificateTools.NativeException cex = new CertificateTools.NativeException(ex, -1, "An unhandled error occurred in the SSLStatus event handler: " + ex.Message);
        ReportEventError(cex);
        obj.SetEventException(cex);
      }
    }
  }
  private void ReportEventError(CertificateTools.NativeException ce) {
    if (OnError != null) {
      SysLogErrorEventArgs args = new SysLogErrorEventArgs();
      args._ErrorCode = ce.GetCode();
      args._Description = ce.GetDescription();
      OnError(this, args);
    }
  }

  [Description("If set to a valid Control, all event calls are synchronized through it.")]
  [DefaultValue(null)]
  [Browsable(true)]
  public System.Threading.SynchronizationContext? InvokeThrough {
    get { 
      throw new IPWorksException("InvokeThrough is not supported in net6.0", (System.Exception?)null, "SysLog");
    }
    set {
      throw new IPWorksException("InvokeThrough is not supported in net6.0", (System.Exception?)null, "SysLog");
    }
  }

  private void InvokeEvent(Delegate onEventDelegate, object onEventArgs) {
    bool finished;
    System.Exception handlerError = null;
    lock (syncObj) {
      finished = false;
      invoker.Post(new System.Threading.SendOrPostCallback((obj) => {
      { try { onEventDelegate.DynamicInvoke(new object[] { this, onEventArgs }); } catch (System.Exception ex) { handlerError = ex.InnerException ?? ex; } finally { finished = true; } }; }), null);
      while (!finished) CertificateTools.ThreadWaiter.Wait(syncObj, 10);
      if (handlerError != null) throw handlerError;
    }
  }

  #endregion
  #region Peer Properties

  /// <summary>
  ///   Gets or sets an object that can be used to synchronize access to this component.
  /// </summary>

  [Description("Gets or sets an object that can be used to synchronize access to this component.")]
  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public Object SyncRoot {
    get { 
      return obj.GetSyncRoot();
    }
    set { 
      obj.SetSyncRoot(value);
    }
  }

  /// <summary>
  ///   This property indicates whether the component is active.
  /// </summary>
  [Category("SysLog")]
  [Description("This property indicates whether the component is active.")]
  [DefaultValue(false)]
  [ReadOnly(true)]
  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public bool Active {
    get {
      try {
        return obj.IsActive();
      }
      catch(CertificateTools.NativeException e) {
        throw new IPWorksException(e, "SysLog");
      }
    }
  }

  /// <summary>
  ///   The name of the local host or user-assigned IP interface through which
  ///   connections are initiated or accepted.
  /// </summary>
  /// <remarks>
  ///   This property holds the name of the local host's IP interface to be used for connections. The <b>LocalHost</b>
  ///   property is set at design time, or at runtime before establishing a connection. Specifying an interface
  ///   allows the user to specify which IP line is used for the connection. If <b>LocalHost</b> is not explicitly
  ///   provided, an IP interface is chosen by the underlying internet protocols when the socket is created.
  /// </remarks>
  [Category("SysLog")]
  [Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")]
  [DefaultValue("")]
  [Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public string LocalHost {
    get {
      try {
        return obj.GetLocalHost();
      }
      catch(CertificateTools.NativeException e) {
        throw new IPWorksException(e, "SysLog");
      }
    }
    set {
      try {
        obj.SetLocalHost(value);
      }
      catch(CertificateTools.NativeException e) {
        throw new IPWorksException(e, "SysLog");
      }
    }
  }

  /// <summary>
  ///   This property indicates the port in the local host where Syslog binds.
  /// </summary>
  [Category("SysLog")]
  [Description("This property indicates the port in the local host where Syslog binds.")]
  [DefaultValue(514)]
  [Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  public int LocalPort {
    get {
      try {
        return obj.GetLocalPort();
      }
      catch(CertificateTools.NativeException e) {
        throw new IPWorksException(e, "SysLog");
      }
    }
    set {
      try {
        obj.SetLocalPort(value);
      }
      catch(CertificateTools.NativeException e) {
        throw new IPWorksException(e, "SysLog");
      }
    }
  }

  /// <summary>
  ///   This property sets a specific host for outgoing log packets.
  /// </summary>
  /// <remarks>
  ///   If this property is set directly, the value must be a valid domain name or IP address in
  ///   dotted decimal form.
  /// </remarks>
  [Category("SysLog")]
  [Description("This property sets a specific host for outgoing log packets.")]
  [DefaultValue("255.255.255.255")]
  [Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  public string RemoteHost {
    get {
      try {
        return obj.GetRemoteHost();
      }
      catch(CertificateTools.NativeException e) {
        throw new IPWorksException(e, "SysLog");
      }
    }
    set {
      try {
        obj.SetRemoteHost(value);
      }
      catch(CertificateTools.NativeException e) {
        throw new IPWorksException(e, "SysLog");
      }
    }
  }

  /// <summary>
  ///   This property sets a specific port for outgoing log packets.
  /// </summary>
  [Category("SysLog")]
  [Description("This property sets a specific port for outgoing log packets.")]
  [DefaultValue(514)]
  [Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  public int RemotePort {
    get {
      try {
        return obj.GetRemotePort();
      }
      catch(CertificateTools.NativeException e) {
        throw new IPWorksException(e, "SysLog");
      }
    }
    set {
      try {
        obj.SetRemotePort(value);
      }
      catch(CertificateTools.NativeException e) {
        throw new IPWorksException(e, "SysLog");
      }
    }
  }

  /// <summary>
  ///   Instructs the component to unconditionally accept the server certificate
  ///   that matches the supplied certificate.
  /// </summary>
  /// <remarks>
  ///   Set this property to specify a certificate which resides in a certificate
  ///   store of the user's choice. The component will only accept a server
  ///   certificate matching the supplied cert as the certificate presented during
  ///   the SSL/TLS negotiation. For example, this could be used when a
  ///   self-signed certificate is used by the server.
  /// </remarks>
  [Category("SysLog")]
  [Description("Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [Browsable(true)]
  [Editor("nsoftware.IPWorks.CertificateUITypeEditor, nsoftware.IPWorks.Design, Version=26.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf",
  "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
  public Certificate SSLAcceptServerCert {
    get {
      try {
        CertificateTools.Certificate2 result = obj.GetSslAcceptServerCert();
        return result != null ? new Certificate(result) : null;
      }
      catch(CertificateTools.NativeException e) {
        throw new IPWorksException(e, "SysLog");
      }
    }
    set {
      try {
        obj.SetSslAcceptServerCert(value?.Unwrap());
      }
      catch(CertificateTools.NativeException e) {
        throw new IPWorksException(e, "SysLog");
      }
    }
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  private bool ShouldSerializeSSLAcceptServerCert() {
    return SSLAcceptServerCert != null;
  }

  /// <summary>
  ///   If set to True, the server asks the client(s) for a certificate.
  /// </summary>
  /// <remarks>
  ///   This property specifies whether the server will ask the client for a certificate on SSL/TLS connections.
  ///   If no client certificate is supplied by the client, by default no authentication will occur.
  ///   <p>
  ///   If a client certificate is supplied, its validity will be checked against the system store.
  ///   Although the component will check the validity of the client certificate, the server application
  ///   is ultimately responsible for the authentication of that certificate. This is done by checking the
  ///   client certificate in the <b>OnSSLClientAuthentication</b> event.
  /// </remarks>
  [Category("SysLog")]
  [Description("If set to True, the server asks the client(s) for a certificate.")]
  [DefaultValue(false)]
  [Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  public bool SSLAuthenticateClients {
    get {
      try {
        return obj.GetSslAuthenticateClients();
      }
      catch(CertificateTools.NativeException e) {
        throw new IPWorksException(e, "SysLog");
      }
    }
    set {
      try {
        obj.SetSslAuthenticateClients(value);
      }
      catch(CertificateTools.NativeException e) {
        throw new IPWorksException(e, "SysLog");
      }
    }
  }

  /// <summary>
  ///   The certificate to be used during Secure Sockets Layer (SSL) negotiation.
  /// </summary>
  /// <remarks>
  ///   This property includes the certificate (with private key) that will be presented to the client.
  ///   If the client requests a certificate, or certificate-based client authentication is expected by
  ///   the client, this certificate will be sent to the client.
  /// </remarks>
  [Category("SysLog")]
  [Description("The certificate to be used during Secure Sockets Layer (SSL) negotiation.")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [Browsable(true)]
  [Editor("nsoftware.IPWorks.CertificateUITypeEditor, nsoftware.IPWorks.Design, Version=26.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf",
  "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
  public Certificate SSLCert {
    get {
      try {
        CertificateTools.Certificate2 result = obj.GetSslCert();
        return result != null ? new Certificate(result) : null;
      }
      catch(CertificateTools.NativeException e) {
        throw new IPWorksException(e, "SysLog");
      }
    }
    set {
      try {
        obj.SetSslCert(value?.Unwrap());
      }
      catch(CertificateTools.NativeException e) {
        throw new IPWorksException(e, "SysLog");
      }
    }
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  private bool ShouldSerializeSSLCert() {
    return SSLCert != null;
  }

  /// <summary>
  ///   This property indicates whether Secure Sockets Layer/Transport Layer Security (TLS/SSL) is enabled.
  /// </summary>
  [Category("SysLog")]
  [Description("This property indicates whether Secure Sockets Layer/Transport Layer Security (TLS/SSL) is enabled.")]
  [DefaultValue(false)]
  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public bool SSLEnabled {
    get {
      try {
        return obj.IsSslEnabled();
      }
      catch(CertificateTools.NativeException e) {
        throw new IPWorksException(e, "SysLog");
      }
    }
    set {
      try {
        obj.SetSslEnabled(value);
      }
      catch(CertificateTools.NativeException e) {
        throw new IPWorksException(e, "SysLog");
      }
    }
  }

  /// <summary>
  ///   The server certificate for the last established connection.
  /// </summary>
  [Category("SysLog")]
  [Description("The server certificate for the last established connection.")]
  [ReadOnly(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [Browsable(true)]
  public Certificate SSLServerCert {
    get {
      try {
        CertificateTools.Certificate2 result = obj.GetSslServerCert();
        return result != null ? new Certificate(result) : null;
      }
      catch(CertificateTools.NativeException e) {
        throw new IPWorksException(e, "SysLog");
      }
    }
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  private bool ShouldSerializeSSLServerCert() {
    return false;
  }

  /// <summary>
  ///   This property specifies whether Transmission Control Protocol (TCP) is used.
  /// </summary>
  /// <remarks>
  ///   Setting this property switches the protocol in use between either User Datagram Protocol (UDP) or
  ///   Transmission Control Protocol (TCP). The value defaults to <b>false</b> (UDP).
  /// </remarks>
  [Category("SysLog")]
  [Description("This property specifies whether Transmission Control Protocol (TCP) is used.")]
  [DefaultValue(false)]
  [Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public bool UseTCP {
    get {
      try {
        return obj.GetUseTcp();
      }
      catch(CertificateTools.NativeException e) {
        throw new IPWorksException(e, "SysLog");
      }
    }
    set {
      try {
        obj.SetUseTcp(value);
      }
      catch(CertificateTools.NativeException e) {
        throw new IPWorksException(e, "SysLog");
      }
    }
  }

  #endregion
  #region Peer Methods

  public void Activate() {
  RTKCheck();
    try {
      obj.Activate();
    }
    catch(CertificateTools.NativeException e) {
      throw new IPWorksException(e, "SysLog");
    }
  }





  public string Config(string configurationString) {
    if (configurationString == "NodeID") {
      return CertificateTools.NodeIdProvider.GetNodeId();
    } else if (configurationString == "BuildInfo") {
      return "26.0.9785";
    } else if (configurationString == "MajorVersion") {
      return "26";
    } else if (configurationString == "LicenseInfo") {
      return CertificateTools.LicenseHelper.GetLicenseInfo((byte)'>', typeof(SysLog), rtk, "");
    } else if (configurationString != null && configurationString.StartsWith("SetEditionAndPlat=", StringComparison.InvariantCulture)) {
      CertificateTools.LicenseHelper.SetEditionAndPlatform(configurationString.Substring("SetEditionAndPlat=".Length));
      return "";
    }
    if (configurationString != null && configurationString.Trim().StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0) {
      CertificateTools.LicenseHelper.UseFipsCompliantApi(rtk);
    }
    RTKCheck();
    try {
      return obj.Config(configurationString);
    }
    catch(CertificateTools.NativeException e) {
      throw new IPWorksException(e, "SysLog");
    }
  }

  public void Deactivate() {
  RTKCheck();
    try {
      obj.Deactivate();
    }
    catch(CertificateTools.NativeException e) {
      throw new IPWorksException(e, "SysLog");
    }
  }


  /// <summary>
  ///   Processes events from the internal message queue.
  /// </summary>
  /// <remarks>
  ///   This method can be called cyclically to process internal events, including the callback
  ///   methods for any events fired since the method was last called.
  /// </remarks>
  public void DoEvents() {
  RTKCheck();
    try {
      obj.DoEvents();
    }
    catch(CertificateTools.NativeException e) {
      throw new IPWorksException(e, "SysLog");
    }
  }

  /// <summary>
  ///   Resets the state of the class.
  /// </summary>
  /// <remarks>
  ///   Resets the state of the class. Generally this simply involves clearing
  ///   out all configuration data, but depending on the class may involve other operations.
  /// </remarks>
  public void Reset() {
  RTKCheck();
    try {
      obj.Reset();
    }
    catch(CertificateTools.NativeException e) {
      throw new IPWorksException(e, "SysLog");
    }
  }

  /// <summary>
  ///   Resolves the remote host name or address, specified by the <b>RemoteHost</b> property,
  ///   to an IP address.
  /// </summary>
  /// <remarks>
  ///   Calling ResolveRemoteHost is typically unnecessary, as it is called automatically as part of
  ///   making connections. The method may be called in order to perform error checking on the remote
  ///   host name.
  /// </remarks>
  public void ResolveRemoteHost() {
  RTKCheck();
    try {
      obj.ResolveRemoteHost();
    }
    catch(CertificateTools.NativeException e) {
      throw new IPWorksException(e, "SysLog");
    }
  }

  /// <summary>
  ///   Sends a system log packet to the remote destination indicated by <b>RemoteHost</b> and <b>RemotePort</b>.
  /// </summary>
  public void SendPacket(int facility, int severity, string message) {
  RTKCheck();
    try {
      obj.SendMessage(facility, severity, message);
    }
    catch(CertificateTools.NativeException e) {
      throw new IPWorksException(e, "SysLog");
    }
  }

  #endregion
}

internal class SysLogExtraValues: System.ComponentModel.LicenseProvider {

  public override System.ComponentModel.License GetLicense(System.ComponentModel.LicenseContext context, System.Type type, object instance, bool allowExceptions)
  {
    CertificateTools.ComponentLicense lEx = null; // license exception.
    if (context == null) {
      return null;
    }
    if (context.UsageMode == LicenseUsageMode.Runtime) {
      string rawLicense = null;

      // Attempt to get cached RTK if available
      try {
        rawLicense = context.GetSavedLicenseKey(type, null);
      }
      catch (System.Exception err) { }
      if (rawLicense != null) { 
        byte[] runtimeData = System.Text.Encoding.Default.GetBytes(rawLicense + "\0"); // null terminate the data.
        lEx = new CertificateTools.ComponentLicense(runtimeData);

        // The instance is the component; pass it the RTK
        ((SysLog)instance).RuntimeLicense = rawLicense;
      }

      if (lEx != null) {
        return lEx;
      }
    }

    // Generate and cache an RTK for use at runtime
    if (lEx == null) {
      string license = null;
      int rtVal = 0;
      try	{
        license = CertificateTools.LicenseHelper.GetRuntimeLicense((byte) '>', type, ref rtVal);
      }
      catch (System.Exception) {
      }
      if (license != null) {
        context.SetSavedLicenseKey(type, license);
      }
    }

    // fill-in a throw-away license
    return new CertificateTools.ComponentLicense(null);
  }
}

/// <summary>
///   The arguments for the TCPClient Connected event.
/// </summary>
public class TCPClientConnectedEventArgs : EventArgs {

  internal string Charset;

  internal int _StatusCode;
  /// <summary>
  ///   Status code from the remote host.
  /// </summary>

  /// <remarks>
  ///   This property holds the numeric code returned by the server. Consult the documentation
  ///   for the protocol being used for a list of valid codes.
  /// </remarks>
  public int StatusCode {
    get { return _StatusCode; }
  }

  internal string _Description;
  /// <summary>
  ///   Description (in plain text) of the status.
  /// </summary>
  /// <remarks>
  ///   This property holds a plain-text description of the condition indicated by the status code.
  ///   This is typically the text sent by the remote server for the given response or error code.
  /// </remarks>
  public string Description {
    get { return _Description; }
  }

  /// <summary>
  ///   Creates a new instance of TCPClientConnectedEventArgs.
  /// </summary>
  public TCPClientConnectedEventArgs() { }

}


/// <summary>
///   The arguments for the TCPClient ConnectionStatus event.
/// </summary>
public class TCPClientConnectionStatusEventArgs : EventArgs {

  internal string Charset;

  internal string _ConnectionEvent;
  /// <summary>
  ///   The connection event or protocol log message.
  /// </summary>
  /// <remarks>
  ///   This parameter holds the message being communicated.  For connection-based protocols, this parameter
  ///   will consist of the name of the event.  For some socket-based protocols (e.g. LDAP, SNTP), this parameter
  ///   may take the form of CONN or DISCONN.  For all other protocols, the content of this parameter
  ///   is dependent upon the protocol and whether the message is being sent or received.  Examples
  ///   include "{Sent command}" and "{Received response}".
  /// </remarks>
  public string ConnectionEvent {
    get { return _ConnectionEvent; }
  }

  internal int _StatusCode;
  /// <summary>
  ///   Status code from the remote host.
  /// </summary>
  /// <remarks>
  ///   If this event is reporting a valid protocol response, this parameter will hold the numeric code
  ///   returned by the server. Otherwise, this parameter will be the special status code 6000 and the
  ///   description will contain more information.
  /// </remarks>
  public int StatusCode {
    get { return _StatusCode; }
  }

  internal string _Description;
  /// <summary>
  ///   Description (in plain text) of the status.
  /// </summary>
  /// <remarks>
  ///   If this event is reporting a standard server response (i.e. StatusCode is not 0), this parameter
  ///   will be the description sent back (or constructed) by the server.  Otherwise, this parameter will
  ///   hold the plain-text description of the condition indicated by the status code.
  /// </remarks>
  public string Description {
    get { return _Description; }
  }

  /// <summary>
  ///   Creates a new instance of TCPClientConnectionStatusEventArgs.
  /// </summary>
  public TCPClientConnectionStatusEventArgs() { }

}
}
