/*
 * Wraps an SMPP client object as a component that can sit in a designer. Every public property and
 * method forwards to the private SmppClient held in obj, and any NativeException it raises is
 * rethrown as an IPWorksException labelled "SMPP". The constructor creates that client with this
 * component as its event listener, seeds its defaults and then checks a license. Every public
 * method calls RTKCheck before touching the client, except for the keys Config answers locally.
 * The client calls back into the public Fire methods, which build event arguments, run the
 * handlers directly or through InvokeEvent, and route handler exceptions to OnError and back to
 * the client.
 */
using System;
using CertificateTools;
using System.ComponentModel;
using System.Threading;
namespace nsoftware.IPWorks {
/// <summary>
/// DefaultEvent picks the event a designer wires up by default. LicenseProvider names the provider
/// class that LicenseManager.Validate consults for this type.
/// </summary>
[DefaultEvent("OnSSLStatus")]
[LicenseProvider(typeof(SMPPExtraValues))]
public class SMPP:Component, ISmsEventListener, ISslEventListener {

  /// <summary>
  /// Static token shared by all instances. LicenseManager.LockContext and UnlockContext must
  /// receive the same object, so the constructor passes this one to both.
  /// </summary>
  private static Object licenseManagerLock = new Object();
  /// <summary>
  /// Holds all connection and message state. It is created in the constructor, and every property
  /// and method below dereferences it without a null check.
  /// </summary>
  private SmppClient obj;
  /// <summary>
  /// Handed to the SmppClient at construction. InvokeEvent also locks on it while it waits for a
  /// posted handler.
  /// </summary>
  private Object syncObj;
  /// <summary>
  /// Events are marshalled here only when it is set and differs from the calling thread's context.
  /// Otherwise the Fire methods run handlers directly on the firing thread.
  /// </summary>
  private SynchronizationContext invoker;

  /// <summary>
  /// Returns httpCtx when set, otherwise the result of GetHttpContextBase. Any exception while
  /// doing so yields null, so choosing the constructor's license branch cannot fail here.
  /// </summary>
  private static object GetHttpContext()
  {
    try {
      return httpCtx ?? GetHttpContextBase();
    } catch {
      return null;
    }
  }
  /// <summary>
  /// Fallback for GetHttpContext. Because it returns null, GetHttpContext is non-null only when
  /// httpCtx holds a value.
  /// </summary>
  private static object GetHttpContextBase()
  {
    return null;
  }

  /// <summary>
  /// Each shorter constructor chains to the container-and-key constructor, passing null for
  /// whatever it omits.
  /// </summary>
  public SMPP() : this(null, null) {}

    public SMPP(string rtk) : this(null, rtk) {}

    public SMPP(System.ComponentModel.IContainer container) : this(container, null) {}

  /// <summary>
  /// Adds itself to the container, creates the client and seeds its defaults, then takes one of
  /// three license paths. These are a supplied key, a runtime check under a web host, or plain
  /// LicenseManager validation whose license is kept in lob.
  /// </summary>
  public SMPP(System.ComponentModel.IContainer container, string rtk) {
    if (container != null)
      container.Add(this);

    try {
      // syncObj must exist before the client is built, because the client receives it and
      // InvokeEvent later locks on the same object.
      syncObj = new Object();
      // A NativeException from creating the client or from any setter below is swallowed, so
      // construction goes on to the license check. Setters after the one that failed are not
      // applied.
      obj = new SmppClient(this, syncObj);
      obj.SetProductName("IPWorks");
      obj.SetBuildNumber("9785");
      obj.SetMessageExpiration("");
      obj.SetMessagePriority(1);
      obj.SetPassword("");
      obj.SetProtocol(0);
      obj.SetScheduledDelivery("");
      obj.SetSourceHost("");
      obj.SetServiceType(0);
      // These seed values match the DefaultValue attributes below, for example 2775 for SMPPPort
      // and 60 for Timeout. The designer omits a property whose value equals its DefaultValue, so
      // the two must agree.
      obj.SetSystemIdValue(2775);
      obj.SetSmppServer("");
      obj.SetSmppVersion(1);
      obj.SetSslProviderIndex(0);
      obj.SetSslStartMode(3);
      obj.SetSystemType("");
      obj.SetRetryCount(60);
      obj.SetUserId("");
    }
    catch (NativeException) {}

    // Any non-null key, even an empty one, is stored and checked at once through RTKCheck. Neither
    // LicenseManager path runs in that case.
    if (rtk != null) {
      this.rtk = rtk;
      RTKCheck();
    } else if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
      // Under a web host at run time, the global LicenseManager context is swapped for a
      // RuntimeLicenseContext. Locking on the LicenseManager type and calling LockContext keep
      // other code from changing that context during validation.
      lock (typeof(LicenseManager)) {
        LicenseContext ctx = LicenseManager.CurrentContext;
        try {
          LicenseManager.CurrentContext = new RuntimeLicenseContext();
          LicenseManager.LockContext(licenseManagerLock);
          // Validation errors on this path are swallowed, and the returned license is not stored
          // in lob.
          LicenseManager.Validate(typeof(SMPP), this);
        } catch (Exception) {
        } finally {
          // Unlocking has to come before restoring the saved context, because LicenseManager
          // refuses to change CurrentContext while it is locked.
          LicenseManager.UnlockContext(licenseManagerLock);
          LicenseManager.CurrentContext = ctx;
        }
      }
    }
    else
      lob = LicenseManager.Validate(typeof(SMPP), this);
  }

  /// <summary>
  /// The setter discards any value, so assigning About, including from designer-generated code, has
  /// no effect. Reads always return _About.
  /// </summary>
  [
  ParenthesizePropertyName(true),
  Editor("nsoftware.IPWorks.AboutSMPPTypeEditor, nsoftware.IPWorks.Design, Version=26.0.0.0, Culture=neutral, " +
  "PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, " +
  "Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a"),
  Description("Information about the component. Click to visit the product web page."),
  DefaultValue("IPWorks 2026 - www.nsoftware.com")
  ]
  public string About {
    get {
    return _About;
  }
  set {
    }
  }
  /// <summary>
  /// Backing text for About. Nothing in this class assigns it after initialization.
  /// </summary>
  private string _About = "IPWorks 2026 [Build 9785]";

  #region RuntimeLicense

  /// <summary>
  /// Browsable(false) keeps the key out of the property grid.
  /// </summary>
  [
    Category("SMPP"),
    Description("Runtime license key (derived automatically from the development license)."),
    DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
    Browsable(false),
    DefaultValue("")
  ]
  public string RuntimeLicense {
    // Returns the stored key when non-empty. Otherwise it asks LicenseHelper for one, caches it in
    // rtk and returns it, turning null or any exception into an empty string.
    get {
      if (rtk != null && rtk.Length > 0)
        return rtk;

      try {
        // Filled by reference by GetRuntimeLicense but not read afterwards.
        int __ctorResult = 0;
        rtk = LicenseHelper.GetRuntimeLicense(71, typeof(SMPP), ref __ctorResult);
      }
      catch (Exception) {}
      return rtk ?? "";
    }
    // A null or empty value leaves rtk unchanged. The single value "-" clears it, so the next read
    // asks LicenseHelper again; for example, "-" is first stored and then reset to null.
    set {
      if (value != null && value.Length > 0)
        rtk = value;
      if (value == "-")
        rtk = null;
    }
  }
  private string rtk;

  /// <summary>
  /// rtk_pass is set only after CheckRuntimeLicense returns. The check therefore runs once per
  /// instance after it succeeds, and runs again on the next call if it throws.
  /// </summary>
  private void RTKCheck() {
    if (!rtk_pass) {
      LicenseHelper.CheckRuntimeLicense(71, typeof(SMPP), rtk);
      rtk_pass = true;
    }
  }

  /// <summary>
  /// Nothing in this class resets it, so changing RuntimeLicense after a passed check does not
  /// cause a new check.
  /// </summary>
  private bool rtk_pass;

  #endregion

  /// <summary>
  /// License returned by LicenseManager.Validate on the plain validation path. MyDispose releases
  /// it.
  /// </summary>
  private System.ComponentModel.License lob;

  #region Disposed

  /// <summary>
  /// Nulling lob makes a second call skip the license release. obj is disposed but not nulled, so a
  /// second call disposes the client again.
  /// </summary>
  private void MyDispose() {
    if (lob != null) { lob.Dispose(); lob = null; }
    if (obj != null) obj.Dispose();
  }

  /// <summary>
  /// MyDispose runs whatever the disposing flag is. The finally block makes base.Dispose run even
  /// if MyDispose throws, so the component is still removed from its container.
  /// </summary>
  protected override void Dispose(bool disposing) {
    try { MyDispose(); }
    finally { base.Dispose(disposing); }
  }

  #endregion

  #region Events

  /// <summary>This event is fired after a successful bind operation.</summary>
  [Description("This event is fired after a successful bind operation.")]
  public event OnConnectedHandler OnConnected;
  /// <summary>
  /// Handlers of every event in this class receive this component as sender.
  /// </summary>
  public delegate void OnConnectedHandler(object sender, SMPPConnectedEventArgs e);

  /// <summary>
  /// Runs after a bind succeeds, and its steps are shared by the other Fire methods. It does
  /// nothing without subscribers, fills a fresh argument object, and runs handlers directly or
  /// through InvokeEvent. A handler exception becomes a NativeException with code -1, sent first to
  /// the OnError handlers and then to obj.OnError. EditorBrowsable(Never) only hides the method
  /// from code completion; it stays public.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireConnected(int statusCode, string description) {
    if (OnConnected != null) {
      SMPPConnectedEventArgs e = new SMPPConnectedEventArgs();
      // The charset is read from the client at the moment of the event, so the argument reflects
      // the client's setting at that time.
      e.Charset = obj.GetCharset();
      e._StatusCode = statusCode;
      e._Description = description;
      try {
        if ((invoker != null) && (invoker != SynchronizationContext.Current)) {
          InvokeEvent(OnConnected, e);
        } else {
          OnConnected(this, e);
        }
      }
      catch (Exception ex) {
        // Example: a handler that throws with message "x" becomes code -1 with the description "An
        // unhandled error occurred in the Connected event handler: x".
        NativeException err = new NativeException(ex, -1, "An unhandled error occurred in the Connected event handler: " + ex.Message);
        // ReportEventError runs the OnError handlers synchronously. If one of them throws, that
        // exception leaves this catch block and obj.OnError is never reached.
        ReportEventError(err);
        obj.OnError(err);
      }
    }
  }


  /// <summary>Fired to indicate changes in the connection state.</summary>
  [Description("Fired to indicate changes in the connection state.")]
  public event OnConnectionStatusHandler OnConnectionStatus;
  public delegate void OnConnectionStatusHandler(object sender, SMPPConnectionStatusEventArgs e);

  /// <summary>
  /// The connection event arrives as text, and the status code and description are passed on
  /// exactly as the client supplies them.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireConnectionStatus(string connectionEvent, int statusCode, string description) {
    if (OnConnectionStatus != null) {
      SMPPConnectionStatusEventArgs e = new SMPPConnectionStatusEventArgs();
      e.Charset = obj.GetCharset();
      e._ConnectionEvent = connectionEvent;
      e._StatusCode = statusCode;
      e._Description = description;
      try {
        if ((invoker != null) && (invoker != SynchronizationContext.Current)) {
          InvokeEvent(OnConnectionStatus, e);
        } else {
          OnConnectionStatus(this, e);
        }
      }
      catch (Exception ex) {
        NativeException err = new NativeException(ex, -1, "An unhandled error occurred in the ConnectionStatus event handler: " + ex.Message);
        ReportEventError(err);
        obj.OnError(err);
      }
    }
  }


  /// <summary>This event is fired when connection to the SMS service is lost.</summary>
  [Description("This event is fired when connection to the SMS service is lost.")]
  public event OnDisconnectedHandler OnDisconnected;
  public delegate void OnDisconnectedHandler(object sender, SMPPDisconnectedEventArgs e);

  /// <summary>
  /// Runs when the client reports the link lost. It dispatches and routes errors the same way
  /// FireConnected does.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireDisconnected(int statusCode, string description) {
    if (OnDisconnected != null) {
      SMPPDisconnectedEventArgs e = new SMPPDisconnectedEventArgs();
      e.Charset = obj.GetCharset();
      e._StatusCode = statusCode;
      e._Description = description;
      try {
        if ((invoker != null) && (invoker != SynchronizationContext.Current)) {
          InvokeEvent(OnDisconnected, e);
        } else {
          OnDisconnected(this, e);
        }
      }
      catch (Exception ex) {
        NativeException err = new NativeException(ex, -1, "An unhandled error occurred in the Disconnected event handler: " + ex.Message);
        ReportEventError(err);
        obj.OnError(err);
      }
    }
  }


  /// <summary>This event is fired when the server detects an error.</summary>
  [Description("This event is fired when the server detects an error.")]
  public event OnErrorHandler OnError;
  public delegate void OnErrorHandler(object sender, SMPPErrorEventArgs e);

  /// <summary>
  /// A failure in an Error handler is not passed to ReportEventError, which would run the same
  /// handlers again. It goes only to obj.OnError.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireError(int errorCode, string description) {
    if (OnError != null) {
      SMPPErrorEventArgs e = new SMPPErrorEventArgs();
      e.Charset = obj.GetCharset();
      e._ErrorCode = errorCode;
      e._Description = description;
      try {
        if ((invoker != null) && (invoker != SynchronizationContext.Current)) {
          InvokeEvent(OnError, e);
        } else {
          OnError(this, e);
        }
      }
      catch (Exception ex) {
        NativeException err = new NativeException(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
        obj.OnError(err);
      }
    }
  }


  /// <summary>This event is fired upon receipt of a message.</summary>
  [Description("This event is fired upon receipt of a message.")]
  public event OnMessageInHandler OnMessageIn;
  public delegate void OnMessageInHandler(object sender, SMPPMessageInEventArgs e);

  /// <summary>
  /// responseErrorCode is an in-out array of at least one element. Element 0 seeds the argument's
  /// response code and receives its final value after the handlers run. Example: the client passes
  /// {0}, the handlers leave the code at 8, and the client reads 8 from responseErrorCode[0].
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireMessageIn(string sourceAddress, string scheduleDeliveryTime, string validityPeriod, string message, int messagePart, int messagePartCount, int messagePartReference, string destinationAddress, int[] responseErrorCode) {
    if (OnMessageIn != null) {
      SMPPMessageInEventArgs e = new SMPPMessageInEventArgs();
      e.Charset = obj.GetCharset();
      e._SourceAddress = sourceAddress;
      e._ScheduleDeliveryTime = scheduleDeliveryTime;
      e._ValidityPeriod = validityPeriod;
      e._Message = message;
      e._MessagePart = messagePart;
      e._MessagePartCount = messagePartCount;
      e._MessagePartReference = messagePartReference;
      e._DestinationAddress = destinationAddress;
      // A null or empty array fails here, before any handler runs.
      e._ResponseErrorCode = responseErrorCode[0];
      try {
        if ((invoker != null) && (invoker != SynchronizationContext.Current)) {
          InvokeEvent(OnMessageIn, e);
        } else {
          OnMessageIn(this, e);
        }
      }
      catch (Exception ex) {
        NativeException err = new NativeException(ex, -1, "An unhandled error occurred in the MessageIn event handler: " + ex.Message);
        ReportEventError(err);
        obj.OnError(err);
      }
      // This write-back sits outside the try, so the handlers' value is returned even when one of
      // them threw. Without subscribers the array is left untouched.
      responseErrorCode[0] = e._ResponseErrorCode;
    }
  }


  /// <summary>This event is fired upon receipt of a message.</summary>
  [Description("This event is fired upon receipt of a message.")]
  public event OnMessageStatusHandler OnMessageStatus;
  public delegate void OnMessageStatusHandler(object sender, SMPPMessageStatusEventArgs e);

  /// <summary>
  /// messageState and messageError are stored as the client's raw integers, without any mapping.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireMessageStatus(string messageId, int messageState, int messageError, string finalDate) {
    if (OnMessageStatus != null) {
      SMPPMessageStatusEventArgs e = new SMPPMessageStatusEventArgs();
      e.Charset = obj.GetCharset();
      e._MessageId = messageId;
      e._MessageState = messageState;
      e._MessageError = messageError;
      e._FinalDate = finalDate;
      try {
        if ((invoker != null) && (invoker != SynchronizationContext.Current)) {
          InvokeEvent(OnMessageStatus, e);
        } else {
          OnMessageStatus(this, e);
        }
      }
      catch (Exception ex) {
        NativeException err = new NativeException(ex, -1, "An unhandled error occurred in the MessageStatus event handler: " + ex.Message);
        ReportEventError(err);
        obj.OnError(err);
      }
    }
  }


  /// <summary>This event is fired once for each protocol data unit (PDU) sent between the client and server.</summary>
  [Description("This event is fired once for each protocol data unit (PDU) sent between the client and server.")]
  public event OnPITrailHandler OnPITrail;
  public delegate void OnPITrailHandler(object sender, SMPPPITrailEventArgs e);

  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FirePITrail(int direction, byte[] PDU, int commandLength, int commandId, string commandDescription, string commandStatus, int sequenceNumber) {
    if (OnPITrail != null) {
      SMPPPITrailEventArgs e = new SMPPPITrailEventArgs();
      e.Charset = obj.GetCharset();
      e._Direction = direction;
      e._PDUB = PDU;
      e._CommandLength = commandLength;
      e._CommandId = commandId;
      e._CommandDescription = commandDescription;
      e._CommandStatus = commandStatus;
      e._SequenceNumber = sequenceNumber;
      try {
        if ((invoker != null) && (invoker != SynchronizationContext.Current)) {
          InvokeEvent(OnPITrail, e);
        } else {
          OnPITrail(this, e);
        }
      }
      catch (Exception ex) {
        NativeException err = new NativeException(ex, -1, "An unhandled error occurred in the PITrail event handler: " + ex.Message);
        ReportEventError(err);
        obj.OnError(err);
      }
    }
  }


  /// <summary>This event is fired when the component is ready to send data.</summary>
  [Description("This event is fired when the component is ready to send data.")]
  public event OnReadyToSendHandler OnReadyToSend;
  public delegate void OnReadyToSendHandler(object sender, SMPPReadyToSendEventArgs e);

  /// <summary>
  /// The argument carries only the charset. The event itself is the signal that the client can take
  /// more data.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireReadyToSend() {
    if (OnReadyToSend != null) {
      SMPPReadyToSendEventArgs e = new SMPPReadyToSendEventArgs();
      e.Charset = obj.GetCharset();
      try {
        if ((invoker != null) && (invoker != SynchronizationContext.Current)) {
          InvokeEvent(OnReadyToSend, e);
        } else {
          OnReadyToSend(this, e);
        }
      }
      catch (Exception ex) {
        NativeException err = new NativeException(ex, -1, "An unhandled error occurred in the ReadyToSend event handler: " + ex.Message);
        ReportEventError(err);
        obj.OnError(err);
      }
    }
  }


  /// <summary>Fired after the server presents its certificate to the client.</summary>
  [Description("Fired after the server presents its certificate to the client.")]
  public event OnSSLServerAuthenticationHandler OnSSLServerAuthentication;
  public delegate void OnSSLServerAuthenticationHandler(object sender, SMPPSSLServerAuthenticationEventArgs e);

  /// <summary>
  /// accept is an in-out flag. accept[0] seeds the argument and, after the handlers run, receives
  /// whatever value they left, even if one threw. Without subscribers accept[0] keeps the value the
  /// client passed.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
    if (OnSSLServerAuthentication != null) {
      SMPPSSLServerAuthenticationEventArgs e = new SMPPSSLServerAuthenticationEventArgs();
      e.Charset = obj.GetCharset();
      e._CertEncodedB = certEncoded;
      e._CertSubject = certSubject;
      e._CertIssuer = certIssuer;
      e._Status = status;
      e._Accept = accept[0];
      try {
        if ((invoker != null) && (invoker != SynchronizationContext.Current)) {
          InvokeEvent(OnSSLServerAuthentication, e);
        } else {
          OnSSLServerAuthentication(this, e);
        }
      }
      catch (Exception ex) {
        NativeException err = new NativeException(ex, -1, "An unhandled error occurred in the SSLServerAuthentication event handler: " + ex.Message);
        ReportEventError(err);
        obj.OnError(err);
      }
      accept[0] = e._Accept;
    }
  }


  /// <summary>Fired when secure connection progress messages are available.</summary>
  [Description("Fired when secure connection progress messages are available.")]
  public event OnSSLStatusHandler OnSSLStatus;
  public delegate void OnSSLStatusHandler(object sender, SMPPSSLStatusEventArgs e);

  /// <summary>
  /// Passes on one progress message from the secure handshake.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireSSLStatus(string message) {
    if (OnSSLStatus != null) {
      SMPPSSLStatusEventArgs e = new SMPPSSLStatusEventArgs();
      e.Charset = obj.GetCharset();
      e._Message = message;
      try {
        if ((invoker != null) && (invoker != SynchronizationContext.Current)) {
          InvokeEvent(OnSSLStatus, e);
        } else {
          OnSSLStatus(this, e);
        }
      }
      catch (Exception ex) {
        NativeException err = new NativeException(ex, -1, "An unhandled error occurred in the SSLStatus event handler: " + ex.Message);
        ReportEventError(err);
        obj.OnError(err);
      }
    }
  }

  /// <summary>
  /// Runs the OnError handlers directly on the current thread, bypassing invoker and any try/catch.
  /// Unlike the Fire methods, it does not set the argument's Charset.
  /// </summary>
  private void ReportEventError(NativeException ce) {
    if (OnError != null) {
      SMPPErrorEventArgs e = new SMPPErrorEventArgs();
      e._ErrorCode = ce.GetCode();
      e._Description = ce.GetDescription();
      OnError(this, e);
    }
  }

  /// <summary>
  /// Both accessors throw IPWorksException, so any read or assignment of this property fails.
  /// </summary>
  [Description("If set to a valid Control, all event calls are synchronized through it.")]
  [DefaultValue(null)]
  [Browsable(true)]  
  public SynchronizationContext InvokeThrough {
    get { throw new IPWorksException("InvokeThrough is not supported in net6.0", null, "SMPP"); }
    set { throw new IPWorksException("InvokeThrough is not supported in net6.0", null, "SMPP"); }
  }

  /// <summary>
  /// Posts the handler to the captured context and blocks the firing thread until it has run,
  /// polling every 10 ms while holding syncObj. The flag is set in a finally block, so the wait
  /// also ends when the handler throws. An exception raised on the posted callback is kept and
  /// rethrown, so it reaches the catch block of the Fire method that called this.
  /// </summary>
  private void InvokeEvent(Delegate onEventDelegate, object onEventArgs) {
    // finished and handlerError are captured by the lambda, so the posted callback and the waiting
    // loop share the same variables.
    bool finished;
    System.Exception handlerError = null;
    lock (syncObj) {
      finished = false;
      // DynamicInvoke wraps a handler's exception in a TargetInvocationException. Taking
      // InnerException hands the handler's own exception back to the calling Fire method.
      invoker.Post((object obj) => { try { onEventDelegate.DynamicInvoke(new object[] { this, onEventArgs }); } catch (System.Exception ex) { handlerError = ex.InnerException ?? ex; } finally { finished = true; } }, null);
      while (!finished) ThreadWaiter.Wait(syncObj, 10);
      if (handlerError != null) throw handlerError;
    }
  }

  #endregion

  #region Properties

  /// <summary>
  /// Goes straight to the client, without the NativeException translation the other properties
  /// apply.
  /// </summary>
  [Description("Gets or sets an object that can be used to synchronize access to this component.")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Browsable(false)]
  public Object SyncRoot {
    get { return obj.GetSyncRoot(); }
    set { obj.SetSyncRoot(value); }
  }

  [
  Category("SMPP"),
  Description("This property indicates whether the component is connected."),
  DefaultValue(false),
  ReadOnly(true),
  Browsable(false),
  DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
  ]
  public bool Connected {
    // Like each property below, it rethrows a NativeException from the client as an
    // IPWorksException that wraps the original and is labelled "SMPP".
    get {
try {
      return obj.IsConnected();
}
catch(NativeException e) {
  throw new IPWorksException(e, "SMPP");
}
    }
  }

  [
  Category("SMPP"),
  Description("A set of properties related to firewall access."),
  DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
  Browsable(true)
  ]
  public Firewall Firewall {
    // Each read builds a new Firewall around the client's settings, so two reads return distinct
    // objects. A null from the client stays null.
    get {
try {
      FirewallSettings retobj = obj.GetFirewallSettings();
      return (retobj != null) ? new Firewall(retobj) : null;
}
catch(NativeException e) {
  throw new IPWorksException(e, "SMPP");
}
    }
    // Hands the unwrapped settings to the client. Assigning null passes null through.
    set {
try {
      obj.SetFirewallSettings((value != null) ? value.Unwrap() : null);
}
catch(NativeException e) {
  throw new IPWorksException(e, "SMPP");
}
    }
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  bool ShouldSerializeFirewall() {
    return Firewall != null;
  }

  [
  Category("SMPP"),
  Description("The current status of the component."),
  DefaultValue(true),
  ReadOnly(true),
  Browsable(true),
  DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
  ]
  public bool Idle {
    get {
try {
      return obj.IsIdle();
}
catch(NativeException e) {
  throw new IPWorksException(e, "SMPP");
}
    }
  }

  [
  Category("SMPP"),
  Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted."),
  DefaultValue(""),
  Browsable(true),
  DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
  ]
  public string LocalHost {
    get {
try {
      return obj.GetLocalHost();
}
catch(NativeException e) {
  throw new IPWorksException(e, "SMPP");
}
    }
    set {
try {
      obj.SetLocalHost(value);
}
catch(NativeException e) {
  throw new IPWorksException(e, "SMPP");
}
    }
  }

  [
  Category("SMPP"),
  Description("This property denotes the validity period of the current message."),
  DefaultValue(""),
  Browsable(true),
  DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)
  ]
  public string MessageExpiration {
    get {
try {
      return obj.GetMessageExpiration();
}
catch(NativeException e) {
  throw new IPWorksException(e, "SMPP");
}
    }
    set {
try {
      obj.SetMessageExpiration(value);
}
catch(NativeException e) {
  throw new IPWorksException(e, "SMPP");
}
    }
  }

  [
  Category("SMPP"),
  Description("This property indicates the identifier of the most recently sent message."),
  DefaultValue(""),
  ReadOnly(true),
  Browsable(false),
  DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
  ]
  public string MessageId {
    get {
try {
      return obj.GetMessageId();
}
catch(NativeException e) {
  throw new IPWorksException(e, "SMPP");
}
    }
  }

  [
  Category("SMPP"),
  Description("This property indicates the priority level of the current message."),
  DefaultValue(SMPPMessagePriorities.smppMessagePriorityNormal),
  Browsable(true),
  DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)
  ]
  public SMPPMessagePriorities MessagePriority {
    get {
try {
      // Casting the client's integer to the enum does not validate it, so a number outside the
      // enum's members still comes through unchanged.
      return (SMPPMessagePriorities) obj.GetMessagePriority();
}
catch(NativeException e) {
  throw new IPWorksException(e, "SMPP");
}
    }
    set {
try {
      // The enum is cast back to an int without a range check, so validation, if any, happens in
      // the client.
      obj.SetMessagePriority((int)value);
}
catch(NativeException e) {
  throw new IPWorksException(e, "SMPP");
}
    }
  }

  [
  Category("SMPP"),
  Description("This property contains the user's password."),
  DefaultValue(""),
  Browsable(true),
  DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)
  ]
  public string Password {
    get {
try {
      return obj.GetPassword();
}
catch(NativeException e) {
  throw new IPWorksException(e, "SMPP");
}
    }
    set {
try {
      obj.SetPassword(value);
}
catch(NativeException e) {
  throw new IPWorksException(e, "SMPP");
}
    }
  }

  [
  Category("SMPP"),
  Description("This property defines the SMPP protocol to be used."),
  DefaultValue(SMPPProtocols.smppSMPP),
  Browsable(true),
  DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)
  ]
  public SMPPProtocols Protocol {
    // The client's integer is cast unchecked, as with MessagePriority. The constructor seeds 0.
    get {
try {
      return (SMPPProtocols) obj.GetProtocol();
}
catch(NativeException e) {
  throw new IPWorksException(e, "SMPP");
}
    }
    set {
try {
      obj.SetProtocol((int)value);
}
catch(NativeException e) {
  throw new IPWorksException(e, "SMPP");
}
    }
  }

  [
  Category("SMPP"),
  Description("This property includes the list of message recipients."),
  DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
  Browsable(true)
  ]
  public SMPPRecipientList Recipients {
    get {
try {
      // Each read returns a new SMPPRecipientList around the client's recipient collection. The
      // property has no setter.
      return new SMPPRecipientList(obj.GetRecipients(), false);
}
catch(NativeException e) {
  throw new IPWorksException(e, "SMPP");
}
    }
  }

  [
  Category("SMPP"),
  Description("This property tells the server when to deliver the current message."),
  DefaultValue(""),
  Browsable(true),
  DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)
  ]
  public string ScheduledDelivery {
    get {
try {
      return obj.GetScheduledDelivery();
}
catch(NativeException e) {
  throw new IPWorksException(e, "SMPP");
}
    }
    set {
try {
      obj.SetScheduledDelivery(value);
}
catch(NativeException e) {
  throw new IPWorksException(e, "SMPP");
}
    }
  }

  [
  Category("SMPP"),
  Description("This property contains the address of the External Short Messaging Entity (ESME)."),
  DefaultValue(""),
  Browsable(true),
  DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)
  ]
  public string SenderAddress {
    // Backed by the client's SourceHost value in both directions.
    get {
try {
      return obj.GetSourceHost();
}
catch(NativeException e) {
  throw new IPWorksException(e, "SMPP");
}
    }
    set {
try {
      obj.SetSourceHost(value);
}
catch(NativeException e) {
  throw new IPWorksException(e, "SMPP");
}
    }
  }

  [
  Category("SMPP"),
  Description("This property indicates the type of service for the current message."),
  DefaultValue(SMPPServiceTypes.smppServiceDefault),
  Browsable(true),
  DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)
  ]
  public SMPPServiceTypes ServiceType {
    get {
try {
      // The constructor seeds 0 through SetServiceType, and the cast to the enum is unchecked.
      return (SMPPServiceTypes) obj.GetServiceType();
}
catch(NativeException e) {
  throw new IPWorksException(e, "SMPP");
}
    }
    set {
try {
      obj.SetServiceType((int)value);
}
catch(NativeException e) {
  throw new IPWorksException(e, "SMPP");
}
    }
  }

  [
  Category("SMPP"),
  Description("This property contains the server port for secure SMPP (default 2775)."),
  DefaultValue(2775),
  Browsable(true),
  DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)
  ]
  public int SMPPPort {
    // Reads through GetSystemIdCode and writes through SetSystemIdValue. The constructor seeds
    // 2775 through the same setter, matching DefaultValue.
    get {
try {
      return obj.GetSystemIdCode();
}
catch(NativeException e) {
  throw new IPWorksException(e, "SMPP");
}
    }
    set {
try {
      obj.SetSystemIdValue(value);
}
catch(NativeException e) {
  throw new IPWorksException(e, "SMPP");
}
    }
  }

  [
  Category("SMPP"),
  Description("This property is the SMPP entity to which the component will connect."),
  DefaultValue(""),
  Browsable(true),
  DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)
  ]
  public string SMPPServer {
    // Reads through GetSystemIdValue and writes through SetSmppServer. The constructor seeds an
    // empty string.
    get {
try {
      return obj.GetSystemIdValue();
}
catch(NativeException e) {
  throw new IPWorksException(e, "SMPP");
}
    }
    set {
try {
      obj.SetSmppServer(value);
}
catch(NativeException e) {
  throw new IPWorksException(e, "SMPP");
}
    }
  }

  [
  Category("SMPP"),
  Description("This property indicates the SMPP version to be used throughout the connection."),
  DefaultValue(SMPPSMPPVersions.smppVersion34),
  Browsable(true),
  DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)
  ]
  public SMPPSMPPVersions SMPPVersion {
    get {
try {
      // The constructor seeds 1, and the client's value is cast to the enum unchecked.
      return (SMPPSMPPVersions) obj.GetSmppVersion();
}
catch(NativeException e) {
  throw new IPWorksException(e, "SMPP");
}
    }
    set {
try {
      obj.SetSmppVersion((int)value);
}
catch(NativeException e) {
  throw new IPWorksException(e, "SMPP");
}
    }
  }

  [
  Category("SMPP"),
  Description("Instructs the component to unconditionally accept the server certificate that matches the supplied certificate."),
  DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
  Browsable(true),
  Editor("nsoftware.IPWorks.CertificateUITypeEditor, nsoftware.IPWorks.Design, Version=26.0.0.0, Culture=neutral, " + 
  "PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, " + 
  "Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
  public Certificate SSLAcceptServerCert {
    // Each read wraps the client's Certificate2 in a new Certificate. Assigning null passes null
    // to the client.
    get {
try {
      Certificate2 retobj = obj.GetSslAcceptServerCert();
      return (retobj != null) ? new Certificate(retobj) : null;
}
catch(NativeException e) {
  throw new IPWorksException(e, "SMPP");
}
    }
    set {
try {
      obj.SetSslAcceptServerCert((value != null) ? value.Unwrap() : null);
}
catch(NativeException e) {
  throw new IPWorksException(e, "SMPP");
}
    }
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  bool ShouldSerializeSSLAcceptServerCert() {
    return SSLAcceptServerCert != null;
  }

  [
  Category("SMPP"),
  Description("The certificate to be used during Secure Sockets Layer (SSL) negotiation."),
  DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
  Browsable(true),
  Editor("nsoftware.IPWorks.CertificateUITypeEditor, nsoftware.IPWorks.Design, Version=26.0.0.0, Culture=neutral, " + 
  "PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, " + 
  "Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
  public Certificate SSLCert {
    // Builds a new wrapper on each read and unwraps on write, as SSLAcceptServerCert does.
    get {
try {
      Certificate2 retobj = obj.GetSslCert();
      return (retobj != null) ? new Certificate(retobj) : null;
}
catch(NativeException e) {
  throw new IPWorksException(e, "SMPP");
}
    }
    set {
try {
      obj.SetSslCert((value != null) ? value.Unwrap() : null);
}
catch(NativeException e) {
  throw new IPWorksException(e, "SMPP");
}
    }
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  bool ShouldSerializeSSLCert() {
    return SSLCert != null;
  }

  [
  Category("SMPP"),
  Description("This property indicates whether Transport Layer Security/Secure Sockets Layer (TLS/SSL) is enabled."),
  DefaultValue(false),
  Browsable(false),
  DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
  ]
  public bool SSLEnabled {
    // Hidden from the property grid and never serialized. Reads and writes go straight to the
    // client's flag.
    get {
try {
      return obj.GetSslEnabled();
}
catch(NativeException e) {
  throw new IPWorksException(e, "SMPP");
}
    }
    set {
try {
      obj.SetSslEnabled(value);
}
catch(NativeException e) {
  throw new IPWorksException(e, "SMPP");
}
    }
  }

  [
  Category("SMPP"),
  Description("The Secure Sockets Layer/Transport Layer Security (SSL/TLS) implementation to use."),
  DefaultValue(SMPPSSLProviders.sslpAutomatic),
  Browsable(true),
  DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)
  ]
  public SMPPSSLProviders SSLProvider {
    get {
try {
      return (SMPPSSLProviders) obj.GetSslProviderIndex();
}
catch(NativeException e) {
  throw new IPWorksException(e, "SMPP");
}
    }
    set {
try {
      obj.SetSslProviderIndex((int)value);
}
catch(NativeException e) {
  throw new IPWorksException(e, "SMPP");
}
    }
  }

  [
  Category("SMPP"),
  Description("The server certificate for the last established connection."),
  ReadOnly(true),
  DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
  Browsable(true)]
  public Certificate SSLServerCert {
    // Read-only wrapper around the certificate the client holds. A null from the client becomes
    // null.
    get {
try {
      Certificate2 retobj = obj.GetSslServerCert();
      return (retobj != null) ? new Certificate(retobj) : null;
}
catch(NativeException e) {
  throw new IPWorksException(e, "SMPP");
}
    }
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  bool ShouldSerializeSSLServerCert() {
    // Always false, so the designer never writes out this read-only value.
    return false;
  }

  [
  Category("SMPP"),
  Description("This property determines how the component starts the Secure Sockets Layer (SSL) negotiation."),
  DefaultValue(SMPPSSLStartModes.sslNone),
  Browsable(true),
  DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)
  ]
  public SMPPSSLStartModes SSLStartMode {
    get {
try {
      // The constructor seeds 3 through SetSslStartMode, and the cast to the enum is unchecked.
      return (SMPPSSLStartModes) obj.GetSslStartMode();
}
catch(NativeException e) {
  throw new IPWorksException(e, "SMPP");
}
    }
    set {
try {
      obj.SetSslStartMode((int)value);
}
catch(NativeException e) {
  throw new IPWorksException(e, "SMPP");
}
    }
  }

  [
  Category("SMPP"),
  Description("This property contains a string representing the type of system during a connection."),
  DefaultValue(""),
  Browsable(true),
  DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)
  ]
  public string SystemType {
    get {
try {
      return obj.GetSystemType();
}
catch(NativeException e) {
  throw new IPWorksException(e, "SMPP");
}
    }
    set {
try {
      obj.SetSystemType(value);
}
catch(NativeException e) {
  throw new IPWorksException(e, "SMPP");
}
    }
  }

  [
  Category("SMPP"),
  Description("The timeout for the component."),
  DefaultValue(60),
  Browsable(true),
  DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)
  ]
  public int Timeout {
    get {
try {
      // Backed by the client's RetryCount in both directions. The constructor seeds 60, matching
      // DefaultValue.
      return obj.GetRetryCount();
}
catch(NativeException e) {
  throw new IPWorksException(e, "SMPP");
}
    }
    set {
try {
      obj.SetRetryCount(value);
}
catch(NativeException e) {
  throw new IPWorksException(e, "SMPP");
}
    }
  }

  [
  Category("SMPP"),
  Description("This property is used for identification with the SMPP service."),
  DefaultValue(""),
  Browsable(true),
  DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)
  ]
  public string UserId {
    get {
try {
      return obj.GetUserId();
}
catch(NativeException e) {
  throw new IPWorksException(e, "SMPP");
}
    }
    set {
try {
      obj.SetUserId(value);
}
catch(NativeException e) {
  throw new IPWorksException(e, "SMPP");
}
    }
  }
  #endregion

  #region Methods


  /// <summary>
  /// Like each method below, it runs RTKCheck before calling the client and rethrows a
  /// NativeException as an IPWorksException.
  /// </summary>
  public void AddRecipient(int recipientType, string recipientAddress) {
    RTKCheck();
    try {
      // recipientType reaches the client as a plain integer, with no validation here.
      obj.AddRecipientWithType(recipientType, recipientAddress);
    }
    catch(NativeException e) {
      throw new IPWorksException(e, "SMPP");
    }
  }


  public void CancelMessage(string messageId) {
    RTKCheck();
    try {
      obj.CancelMessage(messageId);
    }
    catch(NativeException e) {
      throw new IPWorksException(e, "SMPP");
    }
  }

  /// <summary>
  /// Forwards to the client's SendEnquireLink.
  /// </summary>
  public void CheckLink() {
    RTKCheck();
    try {
      obj.SendEnquireLink();
    }
    catch(NativeException e) {
      throw new IPWorksException(e, "SMPP");
    }
  }


  /// <summary>
  /// Forwards the id to the client's QueryMessageStatus.
  /// </summary>
  public void CheckMessageStatus(string messageId) {
    RTKCheck();
    try {
      obj.QueryMessageStatus(messageId);
    }
    catch(NativeException e) {
      throw new IPWorksException(e, "SMPP");
    }
  }


  /// <summary>
  /// Answers a few keys locally, before RTKCheck: exact, case-sensitive matches for NodeID,
  /// BuildInfo, MajorVersion and LicenseInfo, plus the SetEditionAndPlat= prefix. Every other
  /// string, including the FIPS key, goes through RTKCheck to obj.Config.
  /// </summary>
  public string Config(string configurationString) {
      if (configurationString == "NodeID") {
          return NodeIdProvider.GetNodeId();
      }
      else if (configurationString == "BuildInfo") {
          return "26.0.9785";
      }
      else if (configurationString == "MajorVersion") {
          return "26";
      }
      else if (configurationString == "LicenseInfo") {
          return LicenseHelper.GetLicenseInfo(71, typeof(SMPP), rtk, "");
      }
      else if (configurationString.StartsWith("SetEditionAndPlat=", StringComparison.InvariantCulture)) {
          // Everything after the prefix goes to LicenseHelper. For example, "SetEditionAndPlat=ab"
          // passes "ab" on and returns an empty string.
          LicenseHelper.SetEditionAndPlatform(configurationString.Substring("SetEditionAndPlat=".Length));
          return "";
      }

      // The match is made after trimming and ignoring case, and needs an '=' after the first
      // character. The value after '=' is not examined here, so " usefipscompliantapi=x" enables
      // FIPS mode through LicenseHelper and is then still forwarded to obj.Config.
      if(configurationString != null && configurationString.Trim().StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) && (configurationString.IndexOf('=') > 0)){
          LicenseHelper.EnableFipsMode(rtk);
      }

    RTKCheck();
    try {
      return obj.Config(configurationString);
    }
    catch(NativeException e) {
      throw new IPWorksException(e, "SMPP");
    }
  }


  /// <summary>
  /// Calls the client's parameterless Connect. ConnectTo uses the overload that takes userId and
  /// password.
  /// </summary>
  public void Connect() {
    RTKCheck();
    try {
      obj.Connect();
    }
    catch(NativeException e) {
      throw new IPWorksException(e, "SMPP");
    }
  }


  public void ConnectTo(string userId, string password) {
    RTKCheck();
    try {
      obj.Connect(userId, password);
    }
    catch(NativeException e) {
      throw new IPWorksException(e, "SMPP");
    }
  }


  public void Disconnect() {
    RTKCheck();
    try {
      obj.Disconnect();
    }
    catch(NativeException e) {
      throw new IPWorksException(e, "SMPP");
    }
  }


  /// <summary>
  /// Forwards to the client's WaitShort.
  /// </summary>
  public void DoEvents() {
    RTKCheck();
    try {
      obj.WaitShort();
    }
    catch(NativeException e) {
      throw new IPWorksException(e, "SMPP");
    }
  }


  public void Interrupt() {
    RTKCheck();
    try {
      obj.Interrupt();
    }
    catch(NativeException e) {
      throw new IPWorksException(e, "SMPP");
    }
  }


  public void ReplaceMessage(string messageId, string newMessage) {
    RTKCheck();
    try {
      obj.ReplaceMessage(messageId, newMessage);
    }
    catch(NativeException e) {
      throw new IPWorksException(e, "SMPP");
    }
  }


  public void Reset() {
    RTKCheck();
    try {
      obj.Reset();
    }
    catch(NativeException e) {
      throw new IPWorksException(e, "SMPP");
    }
  }

  /// <summary>
  /// Sends payload as a raw PDU with the given command id and returns the client's byte array
  /// unchanged.
  /// </summary>
  public byte[] SendCommand(int commandId, byte[] payload) {
    RTKCheck();
    try {
      return obj.SendRawPdu(commandId, payload);
    }
    catch(NativeException e) {
      throw new IPWorksException(e, "SMPP");
    }
  }


  /// <summary>
  /// Returns the string produced by the client's SendDataMessage.
  /// </summary>
  public string SendData(byte[] data) {
    RTKCheck();
    try {
      return obj.SendDataMessage(data);
    }
    catch(NativeException e) {
      throw new IPWorksException(e, "SMPP");
    }
  }


  /// <summary>
  /// Forwards the text to the client's BuildMessageText and returns its string result.
  /// </summary>
  public string SendMessage(string message) {
    RTKCheck();
    try {
      return obj.BuildMessageText(message);
    }
    catch(NativeException e) {
      throw new IPWorksException(e, "SMPP");
    }
  }

  #endregion

  /// <summary>
  /// Static, so it is shared by every instance. While it is null, GetHttpContext falls back to
  /// GetHttpContextBase.
  /// </summary>
  private static object httpCtx = null;
}

}
