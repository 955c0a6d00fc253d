/*
 * Wraps a Core.HttpsServerComponent as an HTTP server component. The constructor builds the inner
 * component with this instance as its event sink and applies default settings. Most properties and
 * methods forward to that component and rethrow Core.SecureBlackboxErrorBase as
 * SecureBlackboxHTTPServerException or SecureBlackboxException. The inner component calls back
 * into the Fire methods, which fill event-args objects, run the matching public event, send
 * handler exceptions to OnError and obj.SetError, and write handler decisions back through
 * single-element arrays. Public operations first pass a one-time runtime key check tracked by
 * rtk_pass. The three Async methods share asyncMethodName, so only one of them can be pending at a
 * time.
 */
using System;
using System.ComponentModel;

namespace nsoftware.SecureBlackbox {
/// <summary>
/// Implements the three Core event interfaces so the inner component can deliver its callbacks to
/// the Fire methods below. Two of the interfaces declare the same FireExternalSign signature, so
/// they get explicit implementations that both forward to one public method.
/// </summary>
public class HTTPServer : IDisposable, Core.IHttpServerEvents2, Core.IConnectionEvents, Core.ISupercoreEvents {
/// <summary>
/// The inner component that does the actual work. It is created once in the constructor with this
/// object as event target, and nearly every member of the class forwards to it, so it must exist
/// before any property or method is used.
/// </summary>
private Core.HttpsServerComponent obj;
/// <summary>
/// A per-instance object created in the constructor and handed to the inner component together with
/// this instance; it is separate from the SyncRoot value, which the component stores as its
/// context.
/// </summary>
private object syncObj;
/// <summary>
/// Holds the runtime key string. The constructor, the RuntimeLicense setter and the lazy read in
/// the RuntimeLicense getter can fill it, and it is the value passed to ValidateRuntimeKey when a
/// public method runs its first check.
/// </summary>
private string rtk;
/// <summary>
/// Once true, every gated method skips ValidateRuntimeKey. It becomes true in the constructor, or
/// after the first successful validation in any public operation, and nothing in this class resets
/// it to false.
/// </summary>
private bool rtk_pass;
/// <summary>
/// Disposed and cleared by MyDispose when it is not null.
/// </summary>
private System.ComponentModel.License lob;
/// <summary>
/// Static, so a single lock object is shared by every HTTPServer instance in the process.
/// </summary>
private static readonly object licenseManagerLock = new object();
/// <summary>
/// Static, so one value is shared by all instances. It starts as null and is read by
/// GetHttpContext.
/// </summary>
private static object httpCtx = null;
private static object GetHttpContextBase() { return null; }
/// <summary>
/// Returns httpCtx when it is non-null and otherwise falls back to GetHttpContextBase, which
/// returns null. Any exception during the lookup also yields null, so callers only ever see httpCtx
/// or null.
/// </summary>
private static object GetHttpContext() { try { return httpCtx ?? GetHttpContextBase(); } catch { return null; }; }

/// <summary>
/// Every public constructor chains into the (container, rtk) overload, so component setup and key
/// handling happen in one place.
/// </summary>
public HTTPServer() : this((IContainer) null, (string) null) { }

public HTTPServer(string rtk) : this((IContainer) null, rtk) { }

public HTTPServer(IContainer container) : this(container, (string) null) { }

/// <summary>
/// Empty when no async call is pending; otherwise holds the name of the running CleanupAsync,
/// StartAsync or StopAsync. Each async method checks it, sets it on the calling thread and clears
/// it in the task's finally block.
/// </summary>
private string asyncMethodName = "";

  /// <summary>
  /// Registers with an optional designer container, creates and configures the inner component,
  /// then settles the key state. With no key and no feature-flag support, rtk_pass stays false and
  /// the first gated call does the validation.
  /// </summary>
  public HTTPServer(IContainer container, string rtk) {
    if (container != null) {
      // Wraps this instance in a ContainerHandle so the container tracks it.
      container.Add(new ContainerHandle(this));
    }
    // Runs before the inner component is created, and therefore before any setter below touches
    // it.
    Neo.NeoOuterLayerEndpoint.ConnectToSupercore();
    try {
      // syncObj has to exist first because the next line passes it into the component constructor.
      syncObj = new object();
      obj = new Core.HttpsServerComponent(this, syncObj);
      // These starting values match the DefaultValue attributes on the matching properties. The
      // designer serialises only values that differ from DefaultValue, so changing one side
      // without the other makes the designer write or drop the wrong settings.
      obj.SetAllowCustomRequests(false);
      obj.SetAllowKeepAlive(true);
      obj.SetAuthRealm("SecureBlackbox");
      // 0 is the AuthTypes default declared by its DefaultValue attribute.
      obj.SetAuthMethods(0);
      obj.SetCompressionLevel(6);
      obj.SetDocumentRoot("");
      // SetDirty is the storage behind the FIPSMode property, so this sets FIPSMode to its false
      // default.
      obj.SetDirty(false);
      // The handshake timeout is in milliseconds, so 20000 allows 20 seconds for a handshake.
      obj.SetHandshakeTimeout(20000);
      obj.SetHost("");
      obj.SetPort(80);
      // Both port range bounds start at 0, matching the DefaultValue of PortRangeFrom and
      // PortRangeTo.
      obj.SetPortRangeFrom(0);
      obj.SetPortRangeTo(0);
      // The session timeout is in milliseconds, so 360000 is 6 minutes (360000 / 1000 / 60).
      obj.SetSessionTimeout(360000);
      obj.SetUseChunkedTransfer(false);
      obj.SetUseCompression(false);
      // The common name is what the WebsiteName property reads and writes.
      obj.SetCommonName("secureblackbox");
    }
    catch (Core.SecureBlackboxErrorBase ex) {
    }
    // When the feature check passes, the instance is marked as validated without looking at any
    // key.
    if (Core.FeatureFlags.IsSupported()) {
      rtk_pass = true;
    }
    else if (rtk != null) {
      this.rtk = rtk;
      Core.RuntimeKeyStore.ValidateRuntimeKey(602, typeof(HTTPServer), rtk);
      rtk_pass = true;
      // The endpoint gets the key only after validation has returned.
      Neo.NeoOuterLayerEndpoint.SetRtk(rtk);
    }
  }

 /// <summary>
 /// Shared by Dispose. It disposes lob first and then the inner component, and a null lob is
 /// skipped.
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

/// <summary>
/// Designer-hidden property that exposes the key held in rtk. The getter may also fill rtk from the
/// key store, so reading it before the first public call changes which key that call validates.
/// </summary>
[System.ComponentModel.Description("Runtime license key (derived automatically from the development license).")]
[System.ComponentModel.Browsable(false)]
[System.ComponentModel.DefaultValue("")]
[System.ComponentModel.Category("HTTPServer")]
[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
public string RuntimeLicense {

  // A non-empty cached key is returned at once without touching the key store.
  get {
    if (rtk != null && rtk.Length > 0) {
      return rtk;
    }
    try {
      // bpti only satisfies the ref parameter; its value is not used after the call.
      int bpti = 0;
      // If the read throws, the assignment never happens and rtk keeps its previous value, either
      // null or an empty string.
      rtk = Core.RuntimeKeyStore.ReadRuntimeKey(602, typeof(HTTPServer), ref bpti);
    }
    catch (Exception ex) {
    }
    // Only a non-empty key is forwarded to the endpoint, so an empty read does not overwrite
    // whatever the endpoint already holds.
    if (!string.IsNullOrEmpty(rtk)) {
      Neo.NeoOuterLayerEndpoint.SetRtk(rtk);
    }
    // Null is turned into an empty string, so callers never receive null from this getter.
    if (rtk != null) {
      return rtk;
    }
    else {
      return "";
    }
  }
  // Three cases: "-" clears the key both here and in the endpoint, null or empty is ignored, and
  // any other value replaces rtk. For example, setting "" after "abc" leaves rtk as "abc", while
  // setting "-" sets it to null. rtk_pass is not touched, so an instance that has already been
  // validated stays validated.
  set {
    if (value == "-") {
      rtk = null;
      Neo.NeoOuterLayerEndpoint.SetRtk("");
      return;
    }
    if (value != null && value.Length > 0) {
      rtk = value;
      Neo.NeoOuterLayerEndpoint.SetRtk(rtk);
    }
  }
}

  /// <summary>
  /// Follows the standard dispose pattern: only a call with disposing true releases anything, and a
  /// call with false does nothing.
  /// </summary>
  protected virtual void Dispose(bool disposing) {
    if (disposing == true) {
       MyDispose();
    }
  }

  /// <summary>
  /// Releases everything through Dispose(true) and then tells the garbage collector not to run a
  /// finalizer for this object.
  /// </summary>
  public void Dispose() {
    Dispose(true);
    GC.SuppressFinalize(this);
  }


/// <summary>
/// Each event below is raised only from its matching Fire method. If a handler throws, the
/// exception is wrapped, reported through OnError and stored on the inner component instead of
/// reaching the caller of the Fire method.
/// </summary>
[System.ComponentModel.Description("Allows to work with underlying SBB component.")]
public event OnSupercoreInterceptHandler OnSupercoreIntercept;
/// <summary>
/// The handler receives the raw operation id, string id and inner object, unwrapped, through the
/// event args.
/// </summary>
public delegate void OnSupercoreInterceptHandler(object sender, HTTPServerSupercoreInterceptEventArgs e);

/// <summary>
/// Handlers for request and decision events change outcomes by setting fields on the event args;
/// the Fire method copies those fields back into the arrays the inner component passed in.
/// </summary>
[System.ComponentModel.Description("Reports an incoming connection.")]
public event OnAcceptHandler OnAccept;
public delegate void OnAcceptHandler(object sender, HTTPServerAcceptEventArgs e);

[System.ComponentModel.Description("Fires when a connected client makes an authentication attempt.")]
public event OnAuthAttemptHandler OnAuthAttempt;
public delegate void OnAuthAttemptHandler(object sender, HTTPServerAuthAttemptEventArgs e);

[System.ComponentModel.Description("Reports an accepted connection.")]
public event OnConnectHandler OnConnect;
public delegate void OnConnectHandler(object sender, HTTPServerConnectEventArgs e);

[System.ComponentModel.Description("Reports a request of a non-standard type (method).")]
public event OnCustomRequestHandler OnCustomRequest;
public delegate void OnCustomRequestHandler(object sender, HTTPServerCustomRequestEventArgs e);

[System.ComponentModel.Description("Supplies a data chunk received within a POST or PUT upload.")]
public event OnDataHandler OnData;
public delegate void OnDataHandler(object sender, HTTPServerDataEventArgs e);

[System.ComponentModel.Description("Reports a DELETE request.")]
public event OnDeleteRequestHandler OnDeleteRequest;
public delegate void OnDeleteRequestHandler(object sender, HTTPServerDeleteRequestEventArgs e);

[System.ComponentModel.Description("Fires to report a disconnected client.")]
public event OnDisconnectHandler OnDisconnect;
public delegate void OnDisconnectHandler(object sender, HTTPServerDisconnectEventArgs e);

/// <summary>
/// OnError is raised for errors reported by the inner component and also for exceptions thrown by
/// the handlers of the other events.
/// </summary>
[System.ComponentModel.Description("Information about errors during data delivery.")]
public event OnErrorHandler OnError;
public delegate void OnErrorHandler(object sender, HTTPServerErrorEventArgs e);

[System.ComponentModel.Description("Handles remote or external signing initiated by the server protocol.")]
public event OnExternalSignHandler OnExternalSign;
public delegate void OnExternalSignHandler(object sender, HTTPServerExternalSignEventArgs e);

[System.ComponentModel.Description("Reports a file access error to the application.")]
public event OnFileErrorHandler OnFileError;
public delegate void OnFileErrorHandler(object sender, HTTPServerFileErrorEventArgs e);

[System.ComponentModel.Description("Reports a GET request.")]
public event OnGetRequestHandler OnGetRequest;
public delegate void OnGetRequestHandler(object sender, HTTPServerGetRequestEventArgs e);

[System.ComponentModel.Description("Fires when the response headers have been formed and are ready to be sent to the server.")]
public event OnHeadersPreparedHandler OnHeadersPrepared;
public delegate void OnHeadersPreparedHandler(object sender, HTTPServerHeadersPreparedEventArgs e);

[System.ComponentModel.Description("Reports a HEAD request.")]
public event OnHeadRequestHandler OnHeadRequest;
public delegate void OnHeadRequestHandler(object sender, HTTPServerHeadRequestEventArgs e);

[System.ComponentModel.Description("This event notifies the application about an underlying control flow event.")]
public event OnNotificationHandler OnNotification;
public delegate void OnNotificationHandler(object sender, HTTPServerNotificationEventArgs e);

[System.ComponentModel.Description("Reports an OPTIONS request.")]
public event OnOptionsRequestHandler OnOptionsRequest;
public delegate void OnOptionsRequestHandler(object sender, HTTPServerOptionsRequestEventArgs e);

[System.ComponentModel.Description("Reports a PATCH request.")]
public event OnPatchRequestHandler OnPatchRequest;
public delegate void OnPatchRequestHandler(object sender, HTTPServerPatchRequestEventArgs e);

[System.ComponentModel.Description("Reports a POST request.")]
public event OnPostRequestHandler OnPostRequest;
public delegate void OnPostRequestHandler(object sender, HTTPServerPostRequestEventArgs e);

[System.ComponentModel.Description("Reports a PUT request.")]
public event OnPutRequestHandler OnPutRequest;
public delegate void OnPutRequestHandler(object sender, HTTPServerPutRequestEventArgs e);

[System.ComponentModel.Description("Reports an attempt to access a resource.")]
public event OnResourceAccessHandler OnResourceAccess;
public delegate void OnResourceAccessHandler(object sender, HTTPServerResourceAccessEventArgs e);

[System.ComponentModel.Description("Fires when a client certificate needs to be validated.")]
public event OnTLSCertValidateHandler OnTLSCertValidate;
public delegate void OnTLSCertValidateHandler(object sender, HTTPServerTLSCertValidateEventArgs e);

[System.ComponentModel.Description("Reports the setup of a TLS session.")]
public event OnTLSEstablishedHandler OnTLSEstablished;
public delegate void OnTLSEstablishedHandler(object sender, HTTPServerTLSEstablishedEventArgs e);

[System.ComponentModel.Description("Fires when a newly established client connection initiates a TLS handshake.")]
public event OnTLSHandshakeHandler OnTLSHandshake;
public delegate void OnTLSHandshakeHandler(object sender, HTTPServerTLSHandshakeEventArgs e);

[System.ComponentModel.Description("Requests a pre-shared key for TLS-PSK.")]
public event OnTLSPSKHandler OnTLSPSK;
public delegate void OnTLSPSKHandler(object sender, HTTPServerTLSPSKEventArgs e);

[System.ComponentModel.Description("Reports closure of a TLS session.")]
public event OnTLSShutdownHandler OnTLSShutdown;
public delegate void OnTLSShutdownHandler(object sender, HTTPServerTLSShutdownEventArgs e);

[System.ComponentModel.Description("Reports a TRACE request.")]
public event OnTraceRequestHandler OnTraceRequest;
public delegate void OnTraceRequestHandler(object sender, HTTPServerTraceRequestEventArgs e);

/// <summary>
/// These three events report completion of CleanupAsync, StartAsync and StopAsync. Subscribing
/// changes error handling: with a handler attached, the task completes normally and the error code
/// and description arrive in the event args.
/// </summary>
public event OnCleanupCompletedHandler CleanupCompleted;
public delegate void OnCleanupCompletedHandler(object sender, HTTPServerAsyncCompletedEventArgs e);

public event OnStartCompletedHandler StartCompleted;
public delegate void OnStartCompletedHandler(object sender, HTTPServerAsyncCompletedEventArgs e);

public event OnStopCompletedHandler StopCompleted;
public delegate void OnStopCompletedHandler(object sender, HTTPServerAsyncCompletedEventArgs e);

/// <summary>
/// Not stored in this class: the value is kept in the inner component as its context. It is a
/// different object from the syncObj passed at construction.
/// </summary>
[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
[Browsable(false)]
[Description("Gets or sets an object that can be used to synchronize access to this component.")]
public object SyncRoot {
  get {
    return obj.GetContext();
  }
  set {
    obj.SetContext(value);
  }
}

[EditorBrowsable(EditorBrowsableState.Never)]
public void FireSupercoreIntercept(int opId, string id, object sbbObj) {
  // With no subscriber nothing happens, and no event-args object is created.
  if (OnSupercoreIntercept != null) {
    HTTPServerSupercoreInterceptEventArgs e = new HTTPServerSupercoreInterceptEventArgs();
    e.Charset = obj.GetName();
    e._opId = opId;
    e._id = id;
    e._obj = sbbObj;
    // A throwing handler is wrapped with error code -1 and its message, forwarded to OnError if
    // one is attached, and then recorded on the inner component with SetError. The exception does
    // not propagate to the inner component's call.
    try {
      OnSupercoreIntercept(this, e);
    }
    catch (Exception ex) {
      Core.SecureBlackboxErrorBase ex2 = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + ex.Message);

    // The OnError args built here carry only the code and description. Fields such as the
    // connection ID keep their default values.
    if (OnError != null) {
      HTTPServerErrorEventArgs e2 = new HTTPServerErrorEventArgs();
        e2._ErrorCode = ex2.GetErrorCode();
        e2._Description = ex2.GetDescription();
      
        OnError(this, e2);
      }
      obj.SetError(ex2);
    }
  }
}

[EditorBrowsable(EditorBrowsableState.Never)]
public void FireAccept(string remoteAddress, int remotePort, bool[] accept) {
  if (OnAccept != null) {
    HTTPServerAcceptEventArgs e = new HTTPServerAcceptEventArgs();
    e.Charset = obj.GetName();
    e._RemoteAddress = remoteAddress;
    e._RemotePort = remotePort;
    e._Accept = accept[0];
    try {
      OnAccept(this, e);
    }
    catch (Exception ex) {
      Core.SecureBlackboxErrorBase ex2 = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the Accept event handler: " + ex.Message);

    if (OnError != null) {
      HTTPServerErrorEventArgs e2 = new HTTPServerErrorEventArgs();
        e2._ErrorCode = ex2.GetErrorCode();
        e2._Description = ex2.GetDescription();
      
        OnError(this, e2);
      }
      obj.SetError(ex2);
    }
    // The copy-back runs after the catch, so it also happens when the handler threw. In that case
    // accept[0] gets whatever e._Accept held at the moment of the throw.
    accept[0] = e._Accept;
  }
}

[EditorBrowsable(EditorBrowsableState.Never)]
public void FireAuthAttempt(long connectionID, string HTTPMethod, string URI, string authMethod, string username, string password, bool[] allow) {
  if (OnAuthAttempt != null) {
    HTTPServerAuthAttemptEventArgs e = new HTTPServerAuthAttemptEventArgs();
    e.Charset = obj.GetName();
    e._ConnectionID = connectionID;
    e._HTTPMethod = HTTPMethod;
    e._URI = URI;
    e._AuthMethod = authMethod;
    e._Username = username;
    e._Password = password;
    e._Allow = allow[0];
    try {
      OnAuthAttempt(this, e);
    }
    catch (Exception ex) {
      Core.SecureBlackboxErrorBase ex2 = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the AuthAttempt event handler: " + ex.Message);

    if (OnError != null) {
      HTTPServerErrorEventArgs e2 = new HTTPServerErrorEventArgs();
        e2._ErrorCode = ex2.GetErrorCode();
        e2._Description = ex2.GetDescription();
      
        OnError(this, e2);
      }
      obj.SetError(ex2);
    }
    // Copied back even when the handler threw, in the same way as accept in FireAccept.
    allow[0] = e._Allow;
  }
}

[EditorBrowsable(EditorBrowsableState.Never)]
public void FireConnect(long connectionID, string remoteAddress, int remotePort) {
  if (OnConnect != null) {
    HTTPServerConnectEventArgs e = new HTTPServerConnectEventArgs();
    e.Charset = obj.GetName();
    e._ConnectionID = connectionID;
    e._RemoteAddress = remoteAddress;
    e._RemotePort = remotePort;
    try {
      OnConnect(this, e);
    }
    catch (Exception ex) {
      Core.SecureBlackboxErrorBase ex2 = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the Connect event handler: " + ex.Message);

    if (OnError != null) {
      HTTPServerErrorEventArgs e2 = new HTTPServerErrorEventArgs();
        e2._ErrorCode = ex2.GetErrorCode();
        e2._Description = ex2.GetDescription();
      
        OnError(this, e2);
      }
      obj.SetError(ex2);
    }
  }
}

[EditorBrowsable(EditorBrowsableState.Never)]
public void FireCustomRequest(long connectionID, string URI, string HTTPMethod, bool[] handled) {
  if (OnCustomRequest != null) {
    HTTPServerCustomRequestEventArgs e = new HTTPServerCustomRequestEventArgs();
    e.Charset = obj.GetName();
    e._ConnectionID = connectionID;
    e._URI = URI;
    e._HTTPMethod = HTTPMethod;
    e._Handled = handled[0];
    try {
      OnCustomRequest(this, e);
    }
    catch (Exception ex) {
      Core.SecureBlackboxErrorBase ex2 = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the CustomRequest event handler: " + ex.Message);

    if (OnError != null) {
      HTTPServerErrorEventArgs e2 = new HTTPServerErrorEventArgs();
        e2._ErrorCode = ex2.GetErrorCode();
        e2._Description = ex2.GetDescription();
      
        OnError(this, e2);
      }
      obj.SetError(ex2);
    }
    // Written back whether or not the handler threw; with no handler attached, handled[0] keeps
    // the value the caller supplied.
    handled[0] = e._Handled;
  }
}

[EditorBrowsable(EditorBrowsableState.Never)]
public void FireData(long connectionID, byte[] buffer) {
  if (OnData != null) {
    HTTPServerDataEventArgs e = new HTTPServerDataEventArgs();
    e.Charset = obj.GetName();
    e._ConnectionID = connectionID;
    e._Buffer = buffer;
    try {
      OnData(this, e);
    }
    catch (Exception ex) {
      Core.SecureBlackboxErrorBase ex2 = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the Data event handler: " + ex.Message);

    if (OnError != null) {
      HTTPServerErrorEventArgs e2 = new HTTPServerErrorEventArgs();
        e2._ErrorCode = ex2.GetErrorCode();
        e2._Description = ex2.GetDescription();
      
        OnError(this, e2);
      }
      obj.SetError(ex2);
    }
  }
}

[EditorBrowsable(EditorBrowsableState.Never)]
public void FireDeleteRequest(long connectionID, string URI, bool[] handled) {
  if (OnDeleteRequest != null) {
    HTTPServerDeleteRequestEventArgs e = new HTTPServerDeleteRequestEventArgs();
    e.Charset = obj.GetName();
    e._ConnectionID = connectionID;
    e._URI = URI;
    e._Handled = handled[0];
    try {
      OnDeleteRequest(this, e);
    }
    catch (Exception ex) {
      Core.SecureBlackboxErrorBase ex2 = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the DeleteRequest event handler: " + ex.Message);

    if (OnError != null) {
      HTTPServerErrorEventArgs e2 = new HTTPServerErrorEventArgs();
        e2._ErrorCode = ex2.GetErrorCode();
        e2._Description = ex2.GetDescription();
      
        OnError(this, e2);
      }
      obj.SetError(ex2);
    }
    handled[0] = e._Handled;
  }
}

[EditorBrowsable(EditorBrowsableState.Never)]
public void FireDisconnect(long connectionID) {
  if (OnDisconnect != null) {
    HTTPServerDisconnectEventArgs e = new HTTPServerDisconnectEventArgs();
    e.Charset = obj.GetName();
    e._ConnectionID = connectionID;
    try {
      OnDisconnect(this, e);
    }
    catch (Exception ex) {
      Core.SecureBlackboxErrorBase ex2 = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the Disconnect event handler: " + ex.Message);

    if (OnError != null) {
      HTTPServerErrorEventArgs e2 = new HTTPServerErrorEventArgs();
        e2._ErrorCode = ex2.GetErrorCode();
        e2._Description = ex2.GetDescription();
      
        OnError(this, e2);
      }
      obj.SetError(ex2);
    }
  }
}

[EditorBrowsable(EditorBrowsableState.Never)]
public void FireError(long connectionID, int errorCode, bool fatal, bool remote, string description) {
  if (OnError != null) {
    HTTPServerErrorEventArgs e = new HTTPServerErrorEventArgs();
    e.Charset = obj.GetName();
    e._ConnectionID = connectionID;
    e._ErrorCode = errorCode;
    e._Fatal = fatal;
    e._Remote = remote;
    e._Description = description;
    try {
      OnError(this, e);
    }
    catch (Exception ex) {
      Core.SecureBlackboxErrorBase ex2 = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);

      obj.SetError(ex2);
    }
  }
}

[EditorBrowsable(EditorBrowsableState.Never)]
public void FireExternalSign(long connectionID, string operationId, string hashAlgorithm, string pars, string data, string[] signedData) {
  if (OnExternalSign != null) {
    HTTPServerExternalSignEventArgs e = new HTTPServerExternalSignEventArgs();
    e.Charset = obj.GetName();
    e._ConnectionID = connectionID;
    e._OperationId = operationId;
    e._HashAlgorithm = hashAlgorithm;
    e._Pars = pars;
    e._Data = data;
    e._SignedData = signedData[0];
    try {
      OnExternalSign(this, e);
    }
    catch (Exception ex) {
      Core.SecureBlackboxErrorBase ex2 = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the ExternalSign event handler: " + ex.Message);

    if (OnError != null) {
      HTTPServerErrorEventArgs e2 = new HTTPServerErrorEventArgs();
        e2._ErrorCode = ex2.GetErrorCode();
        e2._Description = ex2.GetDescription();
      
        OnError(this, e2);
      }
      obj.SetError(ex2);
    }
    // Copied back after the catch, so the inner component receives a value even when the handler
    // threw partway through.
    signedData[0] = e._SignedData;
  }
}

/// <summary>
/// Both interfaces declare this signature. Explicit implementations route each one to the single
/// public method, so the behaviour is the same whichever interface the inner component calls
/// through.
/// </summary>
void Core.IHttpServerEvents2.FireExternalSign(long connectionID, string operationId, string hashAlgorithm, string pars, string data, string[] signedData) {
  this.FireExternalSign(connectionID, operationId, hashAlgorithm, pars, data, signedData);
}

void Core.IConnectionEvents.FireExternalSign(long connectionID, string operationId, string hashAlgorithm, string pars, string data, string[] signedData) {
  this.FireExternalSign(connectionID, operationId, hashAlgorithm, pars, data, signedData);
}

[EditorBrowsable(EditorBrowsableState.Never)]
public void FireFileError(long connectionID, string fileName, int errorCode) {
  if (OnFileError != null) {
    HTTPServerFileErrorEventArgs e = new HTTPServerFileErrorEventArgs();
    e.Charset = obj.GetName();
    e._ConnectionID = connectionID;
    e._FileName = fileName;
    e._ErrorCode = errorCode;
    try {
      OnFileError(this, e);
    }
    catch (Exception ex) {
      Core.SecureBlackboxErrorBase ex2 = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the FileError event handler: " + ex.Message);

    if (OnError != null) {
      HTTPServerErrorEventArgs e2 = new HTTPServerErrorEventArgs();
        e2._ErrorCode = ex2.GetErrorCode();
        e2._Description = ex2.GetDescription();
      
        OnError(this, e2);
      }
      obj.SetError(ex2);
    }
  }
}

[EditorBrowsable(EditorBrowsableState.Never)]
public void FireGetRequest(long connectionID, string URI, bool[] handled) {
  if (OnGetRequest != null) {
    HTTPServerGetRequestEventArgs e = new HTTPServerGetRequestEventArgs();
    e.Charset = obj.GetName();
    e._ConnectionID = connectionID;
    e._URI = URI;
    e._Handled = handled[0];
    try {
      OnGetRequest(this, e);
    }
    catch (Exception ex) {
      Core.SecureBlackboxErrorBase ex2 = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the GetRequest event handler: " + ex.Message);

    if (OnError != null) {
      HTTPServerErrorEventArgs e2 = new HTTPServerErrorEventArgs();
        e2._ErrorCode = ex2.GetErrorCode();
        e2._Description = ex2.GetDescription();
      
        OnError(this, e2);
      }
      obj.SetError(ex2);
    }
    handled[0] = e._Handled;
  }
}

[EditorBrowsable(EditorBrowsableState.Never)]
public void FireHeadersPrepared(long connectionID) {
  if (OnHeadersPrepared != null) {
    HTTPServerHeadersPreparedEventArgs e = new HTTPServerHeadersPreparedEventArgs();
    e.Charset = obj.GetName();
    e._ConnectionID = connectionID;
    try {
      OnHeadersPrepared(this, e);
    }
    catch (Exception ex) {
      Core.SecureBlackboxErrorBase ex2 = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the HeadersPrepared event handler: " + ex.Message);

    if (OnError != null) {
      HTTPServerErrorEventArgs e2 = new HTTPServerErrorEventArgs();
        e2._ErrorCode = ex2.GetErrorCode();
        e2._Description = ex2.GetDescription();
      
        OnError(this, e2);
      }
      obj.SetError(ex2);
    }
  }
}

[EditorBrowsable(EditorBrowsableState.Never)]
public void FireHeadRequest(long connectionID, string URI, bool[] handled) {
  if (OnHeadRequest != null) {
    HTTPServerHeadRequestEventArgs e = new HTTPServerHeadRequestEventArgs();
    e.Charset = obj.GetName();
    e._ConnectionID = connectionID;
    e._URI = URI;
    e._Handled = handled[0];
    try {
      OnHeadRequest(this, e);
    }
    catch (Exception ex) {
      Core.SecureBlackboxErrorBase ex2 = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the HeadRequest event handler: " + ex.Message);

    if (OnError != null) {
      HTTPServerErrorEventArgs e2 = new HTTPServerErrorEventArgs();
        e2._ErrorCode = ex2.GetErrorCode();
        e2._Description = ex2.GetDescription();
      
        OnError(this, e2);
      }
      obj.SetError(ex2);
    }
    handled[0] = e._Handled;
  }
}

[EditorBrowsable(EditorBrowsableState.Never)]
public void FireNotification(string eventID, string eventParam) {
  if (OnNotification != null) {
    HTTPServerNotificationEventArgs e = new HTTPServerNotificationEventArgs();
    e.Charset = obj.GetName();
    e._EventID = eventID;
    e._EventParam = eventParam;
    try {
      OnNotification(this, e);
    }
    catch (Exception ex) {
      Core.SecureBlackboxErrorBase ex2 = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the Notification event handler: " + ex.Message);

    if (OnError != null) {
      HTTPServerErrorEventArgs e2 = new HTTPServerErrorEventArgs();
        e2._ErrorCode = ex2.GetErrorCode();
        e2._Description = ex2.GetDescription();
      
        OnError(this, e2);
      }
      obj.SetError(ex2);
    }
  }
}

[EditorBrowsable(EditorBrowsableState.Never)]
public void FireOptionsRequest(long connectionID, string URI, bool[] handled) {
  if (OnOptionsRequest != null) {
    HTTPServerOptionsRequestEventArgs e = new HTTPServerOptionsRequestEventArgs();
    e.Charset = obj.GetName();
    e._ConnectionID = connectionID;
    e._URI = URI;
    e._Handled = handled[0];
    try {
      OnOptionsRequest(this, e);
    }
    catch (Exception ex) {
      Core.SecureBlackboxErrorBase ex2 = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the OptionsRequest event handler: " + ex.Message);

    if (OnError != null) {
      HTTPServerErrorEventArgs e2 = new HTTPServerErrorEventArgs();
        e2._ErrorCode = ex2.GetErrorCode();
        e2._Description = ex2.GetDescription();
      
        OnError(this, e2);
      }
      obj.SetError(ex2);
    }
    handled[0] = e._Handled;
  }
}

[EditorBrowsable(EditorBrowsableState.Never)]
public void FirePatchRequest(long connectionID, string URI, bool[] handled) {
  if (OnPatchRequest != null) {
    HTTPServerPatchRequestEventArgs e = new HTTPServerPatchRequestEventArgs();
    e.Charset = obj.GetName();
    e._ConnectionID = connectionID;
    e._URI = URI;
    e._Handled = handled[0];
    try {
      OnPatchRequest(this, e);
    }
    catch (Exception ex) {
      Core.SecureBlackboxErrorBase ex2 = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the PatchRequest event handler: " + ex.Message);

    if (OnError != null) {
      HTTPServerErrorEventArgs e2 = new HTTPServerErrorEventArgs();
        e2._ErrorCode = ex2.GetErrorCode();
        e2._Description = ex2.GetDescription();
      
        OnError(this, e2);
      }
      obj.SetError(ex2);
    }
    handled[0] = e._Handled;
  }
}

[EditorBrowsable(EditorBrowsableState.Never)]
public void FirePostRequest(long connectionID, string URI, bool[] handled) {
  if (OnPostRequest != null) {
    HTTPServerPostRequestEventArgs e = new HTTPServerPostRequestEventArgs();
    e.Charset = obj.GetName();
    e._ConnectionID = connectionID;
    e._URI = URI;
    e._Handled = handled[0];
    try {
      OnPostRequest(this, e);
    }
    catch (Exception ex) {
      Core.SecureBlackboxErrorBase ex2 = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the PostRequest event handler: " + ex.Message);

    if (OnError != null) {
      HTTPServerErrorEventArgs e2 = new HTTPServerErrorEventArgs();
        e2._ErrorCode = ex2.GetErrorCode();
        e2._Description = ex2.GetDescription();
      
        OnError(this, e2);
      }
      obj.SetError(ex2);
    }
    handled[0] = e._Handled;
  }
}

[EditorBrowsable(EditorBrowsableState.Never)]
public void FirePutRequest(long connectionID, string URI, bool[] handled) {
  if (OnPutRequest != null) {
    HTTPServerPutRequestEventArgs e = new HTTPServerPutRequestEventArgs();
    e.Charset = obj.GetName();
    e._ConnectionID = connectionID;
    e._URI = URI;
    e._Handled = handled[0];
    try {
      OnPutRequest(this, e);
    }
    catch (Exception ex) {
      Core.SecureBlackboxErrorBase ex2 = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the PutRequest event handler: " + ex.Message);

    if (OnError != null) {
      HTTPServerErrorEventArgs e2 = new HTTPServerErrorEventArgs();
        e2._ErrorCode = ex2.GetErrorCode();
        e2._Description = ex2.GetDescription();
      
        OnError(this, e2);
      }
      obj.SetError(ex2);
    }
    handled[0] = e._Handled;
  }
}

[EditorBrowsable(EditorBrowsableState.Never)]
public void FireResourceAccess(long connectionID, string HTTPMethod, string URI, bool[] allow, string[] redirectURI) {
  if (OnResourceAccess != null) {
    HTTPServerResourceAccessEventArgs e = new HTTPServerResourceAccessEventArgs();
    e.Charset = obj.GetName();
    e._ConnectionID = connectionID;
    e._HTTPMethod = HTTPMethod;
    e._URI = URI;
    e._Allow = allow[0];
    e._RedirectURI = redirectURI[0];
    try {
      OnResourceAccess(this, e);
    }
    catch (Exception ex) {
      Core.SecureBlackboxErrorBase ex2 = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the ResourceAccess event handler: " + ex.Message);

    if (OnError != null) {
      HTTPServerErrorEventArgs e2 = new HTTPServerErrorEventArgs();
        e2._ErrorCode = ex2.GetErrorCode();
        e2._Description = ex2.GetDescription();
      
        OnError(this, e2);
      }
      obj.SetError(ex2);
    }
    allow[0] = e._Allow;
    redirectURI[0] = e._RedirectURI;
  }
}

[EditorBrowsable(EditorBrowsableState.Never)]
public void FireTLSCertValidate(long connectionID, bool[] accept) {
  if (OnTLSCertValidate != null) {
    HTTPServerTLSCertValidateEventArgs e = new HTTPServerTLSCertValidateEventArgs();
    e.Charset = obj.GetName();
    e._ConnectionID = connectionID;
    e._Accept = accept[0];
    try {
      OnTLSCertValidate(this, e);
    }
    catch (Exception ex) {
      Core.SecureBlackboxErrorBase ex2 = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the TLSCertValidate event handler: " + ex.Message);

    if (OnError != null) {
      HTTPServerErrorEventArgs e2 = new HTTPServerErrorEventArgs();
        e2._ErrorCode = ex2.GetErrorCode();
        e2._Description = ex2.GetDescription();
      
        OnError(this, e2);
      }
      obj.SetError(ex2);
    }
    accept[0] = e._Accept;
  }
}

[EditorBrowsable(EditorBrowsableState.Never)]
public void FireTLSEstablished(long connectionID) {
  if (OnTLSEstablished != null) {
    HTTPServerTLSEstablishedEventArgs e = new HTTPServerTLSEstablishedEventArgs();
    e.Charset = obj.GetName();
    e._ConnectionID = connectionID;
    try {
      OnTLSEstablished(this, e);
    }
    catch (Exception ex) {
      Core.SecureBlackboxErrorBase ex2 = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the TLSEstablished event handler: " + ex.Message);

    if (OnError != null) {
      HTTPServerErrorEventArgs e2 = new HTTPServerErrorEventArgs();
        e2._ErrorCode = ex2.GetErrorCode();
        e2._Description = ex2.GetDescription();
      
        OnError(this, e2);
      }
      obj.SetError(ex2);
    }
  }
}

[EditorBrowsable(EditorBrowsableState.Never)]
public void FireTLSHandshake(long connectionID, string serverName, bool[] abort) {
  if (OnTLSHandshake != null) {
    HTTPServerTLSHandshakeEventArgs e = new HTTPServerTLSHandshakeEventArgs();
    e.Charset = obj.GetName();
    e._ConnectionID = connectionID;
    e._ServerName = serverName;
    e._Abort = abort[0];
    try {
      OnTLSHandshake(this, e);
    }
    catch (Exception ex) {
      Core.SecureBlackboxErrorBase ex2 = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the TLSHandshake event handler: " + ex.Message);

    if (OnError != null) {
      HTTPServerErrorEventArgs e2 = new HTTPServerErrorEventArgs();
        e2._ErrorCode = ex2.GetErrorCode();
        e2._Description = ex2.GetDescription();
      
        OnError(this, e2);
      }
      obj.SetError(ex2);
    }
    abort[0] = e._Abort;
  }
}

[EditorBrowsable(EditorBrowsableState.Never)]
public void FireTLSPSK(long connectionID, string identity, string[] PSK, string[] ciphersuite) {
  if (OnTLSPSK != null) {
    HTTPServerTLSPSKEventArgs e = new HTTPServerTLSPSKEventArgs();
    e.Charset = obj.GetName();
    e._ConnectionID = connectionID;
    e._Identity = identity;
    e._PSK = PSK[0];
    e._Ciphersuite = ciphersuite[0];
    try {
      OnTLSPSK(this, e);
    }
    catch (Exception ex) {
      Core.SecureBlackboxErrorBase ex2 = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the TLSPSK event handler: " + ex.Message);

    if (OnError != null) {
      HTTPServerErrorEventArgs e2 = new HTTPServerErrorEventArgs();
        e2._ErrorCode = ex2.GetErrorCode();
        e2._Description = ex2.GetDescription();
      
        OnError(this, e2);
      }
      obj.SetError(ex2);
    }
    PSK[0] = e._PSK;
    ciphersuite[0] = e._Ciphersuite;
  }
}

[EditorBrowsable(EditorBrowsableState.Never)]
public void FireTLSShutdown(long connectionID) {
  if (OnTLSShutdown != null) {
    HTTPServerTLSShutdownEventArgs e = new HTTPServerTLSShutdownEventArgs();
    e.Charset = obj.GetName();
    e._ConnectionID = connectionID;
    try {
      OnTLSShutdown(this, e);
    }
    catch (Exception ex) {
      Core.SecureBlackboxErrorBase ex2 = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the TLSShutdown event handler: " + ex.Message);

    if (OnError != null) {
      HTTPServerErrorEventArgs e2 = new HTTPServerErrorEventArgs();
        e2._ErrorCode = ex2.GetErrorCode();
        e2._Description = ex2.GetDescription();
      
        OnError(this, e2);
      }
      obj.SetError(ex2);
    }
  }
}

[EditorBrowsable(EditorBrowsableState.Never)]
public void FireTraceRequest(long connectionID, string URI, bool[] handled) {
  if (OnTraceRequest != null) {
    HTTPServerTraceRequestEventArgs e = new HTTPServerTraceRequestEventArgs();
    e.Charset = obj.GetName();
    e._ConnectionID = connectionID;
    e._URI = URI;
    e._Handled = handled[0];
    try {
      OnTraceRequest(this, e);
    }
    catch (Exception ex) {
      Core.SecureBlackboxErrorBase ex2 = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the TraceRequest event handler: " + ex.Message);

    if (OnError != null) {
      HTTPServerErrorEventArgs e2 = new HTTPServerErrorEventArgs();
        e2._ErrorCode = ex2.GetErrorCode();
        e2._Description = ex2.GetDescription();
      
        OnError(this, e2);
      }
      obj.SetError(ex2);
    }
    handled[0] = e._Handled;
  }
}

[ReadOnly(true)]
[Category("HTTPServer")]
[Description("Provides access to external signing and DC parameters.")]
[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
[Browsable(true)]
public ExternalCrypto ExternalCrypto {
  // Each read builds a new wrapper around the component's current settings object. Null passes
  // through as null, and Core errors become SecureBlackboxHTTPServerException.
  get {
    try {
      Core.ExternalCryptoSettings ret = obj.GetCryptoSettings();
      return (ret == null) ? null : new ExternalCrypto(ret);
    }
    catch (Core.SecureBlackboxErrorBase ex) {
      throw new SecureBlackboxHTTPServerException(ex);
    }
  }
}

[EditorBrowsable(EditorBrowsableState.Never)]
private bool ShouldSerializeExternalCrypto() {
  return false;
}

[ReadOnly(true)]
[Browsable(false)]
[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
[Category("HTTPServer")]
[Description("Populates the pinned client details.")]
public TLSConnectionInfo PinnedClient {
  // Returns a new wrapper around the component's pinned-client data on each read, or null when the
  // component returns null.
  get {
    try {
      Core.ConnectionInfoCore ret = obj.GetPinnedClient();
      return (ret == null) ? null : new TLSConnectionInfo(ret);
    }
    catch (Core.SecureBlackboxErrorBase ex) {
      throw new SecureBlackboxHTTPServerException(ex);
    }
  }
}

[EditorBrowsable(EditorBrowsableState.Never)]
private bool ShouldSerializePinnedClient() {
  return false;
}

[Category("HTTPServer")]
[Description("Contains the certificate chain of the pinned client.")]
[Browsable(false)]
[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
public CertificateList PinnedClientChain {
  // Unlike most members, this rethrows Core errors as the general SecureBlackboxException, not
  // SecureBlackboxHTTPServerException.
  get {
    try {
      Core.CertificateList2 retCol = obj.GetPinnedClientCertificates();
      return (retCol == null) ? null : new CertificateList(retCol, true, 0);
    }
    catch (Core.SecureBlackboxErrorBase ex) {
      throw new SecureBlackboxException(ex);
    }
  }
}

[Description("Manages network connection settings.")]
[Category("HTTPServer")]
[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
[ReadOnly(true)]
[Browsable(true)]
public SocketSettings SocketSettings {
  // Each read returns a fresh wrapper, so settings are changed through the returned object rather
  // than by assigning this property.
  get {
    try {
      Core.SocketSettingsStore ret = obj.GetSettings();
      return (ret == null) ? null : new SocketSettings(ret);
    }
    catch (Core.SecureBlackboxErrorBase ex) {
      throw new SecureBlackboxHTTPServerException(ex);
    }
  }
}

[EditorBrowsable(EditorBrowsableState.Never)]
private bool ShouldSerializeSocketSettings() {
  return false;
}

[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
[Description("The server's TLS certificates.")]
[Category("HTTPServer")]
[Browsable(false)]
public CertificateList TLSServerChain {
  // Backed by the component's GetClientCertificates and SetClientCertificates. The setter passes
  // the unwrapped Core.CertificateList2 from GetUnderlyingObject, and assigning null passes null
  // through.
  get {
    try {
      Core.CertificateList2 retCol = obj.GetClientCertificates();
      return (retCol == null) ? null : new CertificateList(retCol, false, 0);
    }
    catch (Core.SecureBlackboxErrorBase ex) {
      throw new SecureBlackboxException(ex);
    }
  }
  set {
    try {
      obj.SetClientCertificates((value == null) ? null : (Core.CertificateList2) value.GetUnderlyingObject());
    }
    catch (Core.SecureBlackboxErrorBase ex) {
      throw new SecureBlackboxException(ex);
    }
  }
}

[Category("HTTPServer")]
[Description("Manages TLS layer settings.")]
[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
[ReadOnly(true)]
[Browsable(true)]
public TLSSettings TLSSettings {
  // Each read returns a fresh wrapper; like the other read-only settings objects, it is excluded
  // from designer serialisation by its ShouldSerialize method.
  get {
    try {
      Core.TlsSettingsData ret = obj.GetOptions();
      return (ret == null) ? null : new TLSSettings(ret);
    }
    catch (Core.SecureBlackboxErrorBase ex) {
      throw new SecureBlackboxHTTPServerException(ex);
    }
  }
}

[EditorBrowsable(EditorBrowsableState.Never)]
private bool ShouldSerializeTLSSettings() {
  return false;
}

[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
[Description("Provides a list of registered users.")]
[Browsable(false)]
[Category("HTTPServer")]
public UserAccountList Users {
  // Backed by the component's active list. The getter wraps it in a new UserAccountList, and the
  // setter stores the unwrapped Core.UserCollection or null.
  get {
    try {
      Core.UserCollection retCol = obj.GetActiveList();
      return (retCol == null) ? null : new UserAccountList(retCol, false, 0);
    }
    catch (Core.SecureBlackboxErrorBase ex) {
      throw new SecureBlackboxException(ex);
    }
  }
  set {
    try {
      obj.SetActiveList((value == null) ? null : (Core.UserCollection) value.GetUnderlyingObject());
    }
    catch (Core.SecureBlackboxErrorBase ex) {
      throw new SecureBlackboxException(ex);
    }
  }
}

[ReadOnly(true)]
[Category("HTTPServer")]
[Description("Indicates whether the server is active and is listening to new connections.")]
[Browsable(false)]
[DefaultValue(false)]
[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
public bool Active {
  // Read straight from the component on every access, so it reflects Start and Stop calls,
  // including ones made by the async variants on a worker thread.
  get {
    try {
      return obj.IsActive();
    }
    catch (Core.SecureBlackboxErrorBase ex) {
      throw new SecureBlackboxHTTPServerException(ex);
    }
  }
}

[Category("HTTPServer")]
[Description("Allows custom requests.")]
[Browsable(true)]
[DefaultValue(false)]
public bool AllowCustomRequests {
  // This and the following plain properties all follow one pattern: read or write the matching
  // component accessor and rethrow Core errors as SecureBlackboxHTTPServerException. No value is
  // cached in this class.
  get {
    try {
      return obj.GetAllowCustomRequests();
    }
    catch (Core.SecureBlackboxErrorBase ex) {
      throw new SecureBlackboxHTTPServerException(ex);
    }
  }
  set {
    try {
      obj.SetAllowCustomRequests(value);
    }
    catch (Core.SecureBlackboxErrorBase ex) {
      throw new SecureBlackboxHTTPServerException(ex);
    }
  }
}

[Category("HTTPServer")]
[Description("Enables or disables keep-alive mode.")]
[Browsable(true)]
[DefaultValue(true)]
public bool AllowKeepAlive {
  get {
    try {
      return obj.GetAllowKeepAlive();
    }
    catch (Core.SecureBlackboxErrorBase ex) {
      throw new SecureBlackboxHTTPServerException(ex);
    }
  }
  set {
    try {
      obj.SetAllowKeepAlive(value);
    }
    catch (Core.SecureBlackboxErrorBase ex) {
      throw new SecureBlackboxHTTPServerException(ex);
    }
  }
}

[Description("Specifies authentication realm for digest and NTLM authentication.")]
[Category("HTTPServer")]
[Browsable(true)]
[DefaultValue("SecureBlackbox")]
public string AuthRealm {
  get {
    try {
      return obj.GetAuthRealm();
    }
    catch (Core.SecureBlackboxErrorBase ex) {
      throw new SecureBlackboxHTTPServerException(ex);
    }
  }
  set {
    try {
      obj.SetAuthRealm(value);
    }
    catch (Core.SecureBlackboxErrorBase ex) {
      throw new SecureBlackboxHTTPServerException(ex);
    }
  }
}

[Category("HTTPServer")]
[Description("Defines allowed HTTP authentication types.")]
[Browsable(true)]
[DefaultValue(0)]
public int AuthTypes {
  get {
    try {
      // Stored through the component's AuthMethods accessors; 0 is the default set in the
      // constructor.
      return obj.GetAuthMethods();
    }
    catch (Core.SecureBlackboxErrorBase ex) {
      throw new SecureBlackboxHTTPServerException(ex);
    }
  }
  set {
    try {
      obj.SetAuthMethods(value);
    }
    catch (Core.SecureBlackboxErrorBase ex) {
      throw new SecureBlackboxHTTPServerException(ex);
    }
  }
}

[Category("HTTPServer")]
[Description("Indicates the bound listening port.")]
[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
[Browsable(false)]
[ReadOnly(true)]
[DefaultValue(0)]
public int BoundPort {
  get {
    try {
      // Read-only and fetched from the component on every access; the designer does not show or
      // serialise it.
      return obj.GetBoundPort();
    }
    catch (Core.SecureBlackboxErrorBase ex) {
      throw new SecureBlackboxHTTPServerException(ex);
    }
  }
}

[Description("The default compression level to use.")]
[Browsable(true)]
[Category("HTTPServer")]
[DefaultValue(6)]
public int CompressionLevel {
  get {
    try {
      // The constructor starts this at 6, matching its DefaultValue.
      return obj.GetCompressionLevel();
    }
    catch (Core.SecureBlackboxErrorBase ex) {
      throw new SecureBlackboxHTTPServerException(ex);
    }
  }
  set {
    try {
      obj.SetCompressionLevel(value);
    }
    catch (Core.SecureBlackboxErrorBase ex) {
      throw new SecureBlackboxHTTPServerException(ex);
    }
  }
}

[Category("HTTPServer")]
[Description("The document root of the server.")]
[DefaultValue("")]
[Browsable(true)]
public string DocumentRoot {
  get {
    try {
      return obj.GetDocumentRoot();
    }
    catch (Core.SecureBlackboxErrorBase ex) {
      throw new SecureBlackboxHTTPServerException(ex);
    }
  }
  set {
    try {
      obj.SetDocumentRoot(value);
    }
    catch (Core.SecureBlackboxErrorBase ex) {
      throw new SecureBlackboxHTTPServerException(ex);
    }
  }
}

[Browsable(true)]
[Category("HTTPServer")]
[Description("Reserved.")]
[DefaultValue(false)]
public bool FIPSMode {
  get {
    try {
      // FIPSMode is stored through the component's Dirty accessors, the same ones the constructor
      // sets to false.
      return obj.GetDirty();
    }
    catch (Core.SecureBlackboxErrorBase ex) {
      throw new SecureBlackboxHTTPServerException(ex);
    }
  }
  set {
    try {
      obj.SetDirty(value);
    }
    catch (Core.SecureBlackboxErrorBase ex) {
      throw new SecureBlackboxHTTPServerException(ex);
    }
  }
}

[Browsable(true)]
[Description("Specifies the handshake timeout in milliseconds.")]
[Category("HTTPServer")]
[DefaultValue(20000)]
public int HandshakeTimeout {
  get {
    try {
      // Milliseconds, for example 20000 for the default of 20 seconds.
      return obj.GetHandshakeTimeout();
    }
    catch (Core.SecureBlackboxErrorBase ex) {
      throw new SecureBlackboxHTTPServerException(ex);
    }
  }
  set {
    try {
      obj.SetHandshakeTimeout(value);
    }
    catch (Core.SecureBlackboxErrorBase ex) {
      throw new SecureBlackboxHTTPServerException(ex);
    }
  }
}

[Category("HTTPServer")]
[Description("The host to bind the listening port to.")]
[Browsable(true)]
[DefaultValue("")]
public string Host {
  get {
    try {
      return obj.GetHost();
    }
    catch (Core.SecureBlackboxErrorBase ex) {
      throw new SecureBlackboxHTTPServerException(ex);
    }
  }
  set {
    try {
      obj.SetHost(value);
    }
    catch (Core.SecureBlackboxErrorBase ex) {
      throw new SecureBlackboxHTTPServerException(ex);
    }
  }
}

[Description("Specifies the port number to listen for connections on.")]
[DefaultValue(80)]
[Category("HTTPServer")]
[Browsable(true)]
public int Port {
  get {
    try {
      return obj.GetPort();
    }
    catch (Core.SecureBlackboxErrorBase ex) {
      throw new SecureBlackboxHTTPServerException(ex);
    }
  }
  set {
    try {
      obj.SetPort(value);
    }
    catch (Core.SecureBlackboxErrorBase ex) {
      throw new SecureBlackboxHTTPServerException(ex);
    }
  }
}

[Category("HTTPServer")]
[Browsable(true)]
[DefaultValue(0)]
[Description("Specifies the lower limit of the listening port range for incoming connections.")]
public int PortRangeFrom {
  get {
    try {
      // Starts at 0 together with PortRangeTo.
      return obj.GetPortRangeFrom();
    }
    catch (Core.SecureBlackboxErrorBase ex) {
      throw new SecureBlackboxHTTPServerException(ex);
    }
  }
  set {
    try {
      obj.SetPortRangeFrom(value);
    }
    catch (Core.SecureBlackboxErrorBase ex) {
      throw new SecureBlackboxHTTPServerException(ex);
    }
  }
}

[Category("HTTPServer")]
[Browsable(true)]
[DefaultValue(0)]
[Description("Specifies the upper limit of the listening port range for incoming connections.")]
public int PortRangeTo {
  get {
    try {
      return obj.GetPortRangeTo();
    }
    catch (Core.SecureBlackboxErrorBase ex) {
      throw new SecureBlackboxHTTPServerException(ex);
    }
  }
  set {
    try {
      obj.SetPortRangeTo(value);
    }
    catch (Core.SecureBlackboxErrorBase ex) {
      throw new SecureBlackboxHTTPServerException(ex);
    }
  }
}

[Category("HTTPServer")]
[Description("Specifies the default session timeout value in milliseconds.")]
[Browsable(true)]
[DefaultValue(360000)]
public int SessionTimeout {
  get {
    try {
      // Milliseconds, for example 360000 for the default of 6 minutes.
      return obj.GetSessionTimeout();
    }
    catch (Core.SecureBlackboxErrorBase ex) {
      throw new SecureBlackboxHTTPServerException(ex);
    }
  }
  set {
    try {
      obj.SetSessionTimeout(value);
    }
    catch (Core.SecureBlackboxErrorBase ex) {
      throw new SecureBlackboxHTTPServerException(ex);
    }
  }
}

[Category("HTTPServer")]
[Description("Enables chunked transfer.")]
[Browsable(true)]
[DefaultValue(false)]
public bool UseChunkedTransfer {
  get {
    try {
      return obj.GetUseChunkedTransfer();
    }
    catch (Core.SecureBlackboxErrorBase ex) {
      throw new SecureBlackboxHTTPServerException(ex);
    }
  }
  set {
    try {
      obj.SetUseChunkedTransfer(value);
    }
    catch (Core.SecureBlackboxErrorBase ex) {
      throw new SecureBlackboxHTTPServerException(ex);
    }
  }
}

[Description("Enables or disables server-side compression.")]
[Browsable(true)]
[DefaultValue(false)]
[Category("HTTPServer")]
public bool UseCompression {
  get {
    try {
      return obj.GetUseCompression();
    }
    catch (Core.SecureBlackboxErrorBase ex) {
      throw new SecureBlackboxHTTPServerException(ex);
    }
  }
  set {
    try {
      obj.SetUseCompression(value);
    }
    catch (Core.SecureBlackboxErrorBase ex) {
      throw new SecureBlackboxHTTPServerException(ex);
    }
  }
}

[Description("Specifies the web site name to use in the certificate.")]
[Category("HTTPServer")]
[Browsable(true)]
[DefaultValue("secureblackbox")]
public string WebsiteName {
  get {
    try {
      // Stored as the component's common name, which starts as "secureblackbox".
      return obj.GetCommonName();
    }
    catch (Core.SecureBlackboxErrorBase ex) {
      throw new SecureBlackboxHTTPServerException(ex);
    }
  }
  set {
    try {
      obj.SetCommonName(value);
    }
    catch (Core.SecureBlackboxErrorBase ex) {
      throw new SecureBlackboxHTTPServerException(ex);
    }
  }
}

/// <summary>
/// Calls the component's OnStarted and wraps any Core error.
/// </summary>
public void Cleanup() {
  // Runtime key gate shared by every public operation. If rtk_pass is still false, the key held in
  // rtk (possibly null) is validated. rtk_pass is set only when validation returns, so a throw
  // leaves it false and the next call checks again.
  if (!rtk_pass) {
       Core.RuntimeKeyStore.ValidateRuntimeKey(602, typeof(HTTPServer), rtk);
    rtk_pass = true;
  }
  try {
    obj.OnStarted();
  }
  catch (Core.SecureBlackboxErrorBase ex) {
    throw new SecureBlackboxHTTPServerException(ex);
  }
}

/// <summary>
/// Runs the Cleanup work on a task. The key check and the pending-call check both happen on the
/// calling thread, so their exceptions are thrown directly from this call and are not stored in the
/// returned task.
/// </summary>
public System.Threading.Tasks.Task CleanupAsync() {
  if (!rtk_pass) {
       Core.RuntimeKeyStore.ValidateRuntimeKey(602, typeof(HTTPServer), rtk);
    rtk_pass = true;
  }
  // One async operation at a time across CleanupAsync, StartAsync and StopAsync. For example,
  // calling StopAsync while StartAsync is still running throws InvalidOperationException naming
  // "StartAsync".
  if (!string.IsNullOrEmpty(asyncMethodName)) {
    throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
  }
  asyncMethodName = "CleanupAsync";
  return System.Threading.Tasks.Task.Factory.StartNew(() => {
    Core.SecureBlackboxErrorBase ex = null;
    try {
      obj.OnStarted();
    }
    catch (Core.SecureBlackboxErrorBase _ex) {
      ex = _ex;
      // Without a CleanupCompleted subscriber, the error is rethrown as
      // SecureBlackboxHTTPServerException and the task faults. With a subscriber, the task
      // completes normally and the error travels in the event args.
      if (CleanupCompleted == null) throw new SecureBlackboxHTTPServerException(_ex);
    }
    finally {
      // Cleared before the completion event fires, so a CleanupCompleted handler can start another
      // async call straight away.
      asyncMethodName = "";
      if (CleanupCompleted != null) {
        HTTPServerAsyncCompletedEventArgs e = new HTTPServerAsyncCompletedEventArgs();
        if (ex != null) {
          e._ErrorCode = ex.GetErrorCode();
          e._Description = ex.GetDescription();
        }
        CleanupCompleted(this, e);
      }
    }
  }
  );
}

/// <summary>
/// Passes a configuration string to the component and returns its answer, after the key gate.
/// </summary>
public string Config(string configurationString) {
  if (!rtk_pass) {
       Core.RuntimeKeyStore.ValidateRuntimeKey(602, typeof(HTTPServer), rtk);
    rtk_pass = true;
  }
// An exact, case-sensitive match on "NodeID" is answered locally and never reaches the component.
if (configurationString == "NodeID") { return NodeInfo.NodeIdentity.GetNodeId(); }
  try {
    return obj.HandleConfig(configurationString);
  }
  catch (Core.SecureBlackboxErrorBase ex) {
    throw new SecureBlackboxHTTPServerException(ex);
  }
}

/// <summary>
/// Forwards the action id and its parameter string to the component and returns the component's
/// string result.
/// </summary>
public string DoAction(string actionID, string actionParams) {
  if (!rtk_pass) {
       Core.RuntimeKeyStore.ValidateRuntimeKey(602, typeof(HTTPServer), rtk);
    rtk_pass = true;
  }
  try {
    return obj.DoAction(actionID, actionParams);
  }
  catch (Core.SecureBlackboxErrorBase ex) {
    throw new SecureBlackboxHTTPServerException(ex);
  }
}

/// <summary>
/// Forwards to the component's Disconnect, passing the forced flag through unchanged.
/// </summary>
public void DropClient(long connectionId, bool forced) {
  if (!rtk_pass) {
       Core.RuntimeKeyStore.ValidateRuntimeKey(602, typeof(HTTPServer), rtk);
    rtk_pass = true;
  }
  try {
    obj.Disconnect(connectionId, forced);
  }
  catch (Core.SecureBlackboxErrorBase ex) {
    throw new SecureBlackboxHTTPServerException(ex);
  }
}

/// <summary>
/// Returns the request body as bytes. requestFilter is passed to the component unchanged.
/// </summary>
public byte[] GetRequestBytes(long connectionId, string requestFilter) {
  if (!rtk_pass) {
       Core.RuntimeKeyStore.ValidateRuntimeKey(602, typeof(HTTPServer), rtk);
    rtk_pass = true;
  }
  try {
    return obj.ReadRequestBytes(connectionId, requestFilter);
  }
  catch (Core.SecureBlackboxErrorBase ex) {
    throw new SecureBlackboxHTTPServerException(ex);
  }
}

/// <summary>
/// Looks up one header of the request on the given connection through the component.
/// </summary>
public string GetRequestHeader(long connectionId, string headerName) {
  if (!rtk_pass) {
       Core.RuntimeKeyStore.ValidateRuntimeKey(602, typeof(HTTPServer), rtk);
    rtk_pass = true;
  }
  try {
    return obj.ReadRequestHeader(connectionId, headerName);
  }
  catch (Core.SecureBlackboxErrorBase ex) {
    throw new SecureBlackboxHTTPServerException(ex);
  }
}

/// <summary>
/// Writes the request data into the caller's stream instead of returning it. The stream belongs to
/// the caller and is passed straight through.
/// </summary>
public void GetRequestStream(long connectionId, string requestFilter, System.IO.Stream outputStream) {
  if (!rtk_pass) {
       Core.RuntimeKeyStore.ValidateRuntimeKey(602, typeof(HTTPServer), rtk);
    rtk_pass = true;
  }
  try {
    obj.CopyRequestData(connectionId, requestFilter, outputStream);
  }
  catch (Core.SecureBlackboxErrorBase ex) {
    throw new SecureBlackboxHTTPServerException(ex);
  }
}

/// <summary>
/// String form of GetRequestBytes, with the same requestFilter handling.
/// </summary>
public string GetRequestString(long connectionId, string requestFilter) {
  if (!rtk_pass) {
       Core.RuntimeKeyStore.ValidateRuntimeKey(602, typeof(HTTPServer), rtk);
    rtk_pass = true;
  }
  try {
    return obj.ReadRequestString(connectionId, requestFilter);
  }
  catch (Core.SecureBlackboxErrorBase ex) {
    throw new SecureBlackboxHTTPServerException(ex);
  }
}

/// <summary>
/// Returns the user name the component holds for the request on this connection.
/// </summary>
public string GetRequestUsername(long connectionId) {
  if (!rtk_pass) {
       Core.RuntimeKeyStore.ValidateRuntimeKey(602, typeof(HTTPServer), rtk);
    rtk_pass = true;
  }
  try {
    return obj.ReadRequestUsername(connectionId);
  }
  catch (Core.SecureBlackboxErrorBase ex) {
    throw new SecureBlackboxHTTPServerException(ex);
  }
}

/// <summary>
/// Reads a header already set on the response for this connection.
/// </summary>
public string GetResponseHeader(long connectionId, string headerName) {
  if (!rtk_pass) {
       Core.RuntimeKeyStore.ValidateRuntimeKey(602, typeof(HTTPServer), rtk);
    rtk_pass = true;
  }
  try {
    return obj.ReadResponseHeader(connectionId, headerName);
  }
  catch (Core.SecureBlackboxErrorBase ex) {
    throw new SecureBlackboxHTTPServerException(ex);
  }
}

/// <summary>
/// Returns the component's list of clients as a single string.
/// </summary>
public string ListClients() {
  if (!rtk_pass) {
       Core.RuntimeKeyStore.ValidateRuntimeKey(602, typeof(HTTPServer), rtk);
    rtk_pass = true;
  }
  try {
    return obj.ListClientsText();
  }
  catch (Core.SecureBlackboxErrorBase ex) {
    throw new SecureBlackboxHTTPServerException(ex);
  }
}

/// <summary>
/// Forwards the connection id to the component's PinClient.
/// </summary>
public void PinClient(long connectionId) {
  if (!rtk_pass) {
       Core.RuntimeKeyStore.ValidateRuntimeKey(602, typeof(HTTPServer), rtk);
    rtk_pass = true;
  }
  try {
    obj.PinClient(connectionId);
  }
  catch (Core.SecureBlackboxErrorBase ex) {
    throw new SecureBlackboxHTTPServerException(ex);
  }
}

/// <summary>
/// Passes raw request bytes to the component for the given connection and returns the response
/// bytes it produces.
/// </summary>
public byte[] ProcessGenericRequest(long connectionId, byte[] requestBytes) {
  if (!rtk_pass) {
       Core.RuntimeKeyStore.ValidateRuntimeKey(602, typeof(HTTPServer), rtk);
    rtk_pass = true;
  }
  try {
    return obj.ProcessGenericRequestBytes(connectionId, requestBytes);
  }
  catch (Core.SecureBlackboxErrorBase ex) {
    throw new SecureBlackboxHTTPServerException(ex);
  }
}

/// <summary>
/// Stream form of ProcessGenericRequest: headers go in as a string, the body is read from
/// requestData and the response is written to responseData.
/// </summary>
public void ProcessGenericRequestStream(long connectionId, string requestHeaders, System.IO.Stream requestData, System.IO.Stream responseData) {
  if (!rtk_pass) {
       Core.RuntimeKeyStore.ValidateRuntimeKey(602, typeof(HTTPServer), rtk);
    rtk_pass = true;
  }
  try {
    obj.ProcessGenericRequestStreams(connectionId, requestHeaders, requestData, responseData);
  }
  catch (Core.SecureBlackboxErrorBase ex) {
    throw new SecureBlackboxHTTPServerException(ex);
  }
}

/// <summary>
/// Forwards to the component's Reset.
/// </summary>
public void Reset() {
  if (!rtk_pass) {
       Core.RuntimeKeyStore.ValidateRuntimeKey(602, typeof(HTTPServer), rtk);
    rtk_pass = true;
  }
  try {
    obj.Reset();
  }
  catch (Core.SecureBlackboxErrorBase ex) {
    throw new SecureBlackboxHTTPServerException(ex);
  }
}

/// <summary>
/// Sets the response body for a connection from bytes, along with its content type and a filter
/// passed to the component unchanged.
/// </summary>
public void SetResponseBytes(long connectionId, byte[] bytes, string contentType, string responseFilter) {
  if (!rtk_pass) {
       Core.RuntimeKeyStore.ValidateRuntimeKey(602, typeof(HTTPServer), rtk);
    rtk_pass = true;
  }
  try {
    obj.WriteResponseBytes(connectionId, bytes, contentType, responseFilter);
  }
  catch (Core.SecureBlackboxErrorBase ex) {
    throw new SecureBlackboxHTTPServerException(ex);
  }
}

/// <summary>
/// Sends a file as the response body. The file name is handed to the component, which reports file
/// problems through FireFileError.
/// </summary>
public void SetResponseFile(long connectionId, string fileName, string contentType, string responseFilter) {
  if (!rtk_pass) {
       Core.RuntimeKeyStore.ValidateRuntimeKey(602, typeof(HTTPServer), rtk);
    rtk_pass = true;
  }
  try {
    obj.WriteResponseFile(connectionId, fileName, contentType, responseFilter);
  }
  catch (Core.SecureBlackboxErrorBase ex) {
    throw new SecureBlackboxHTTPServerException(ex);
  }
}

/// <summary>
/// Sets one response header on the given connection.
/// </summary>
public void SetResponseHeader(long connectionId, string headerName, string value) {
  if (!rtk_pass) {
       Core.RuntimeKeyStore.ValidateRuntimeKey(602, typeof(HTTPServer), rtk);
    rtk_pass = true;
  }
  try {
    obj.WriteResponseHeader(connectionId, headerName, value);
  }
  catch (Core.SecureBlackboxErrorBase ex) {
    throw new SecureBlackboxHTTPServerException(ex);
  }
}

/// <summary>
/// Sets the numeric HTTP status code for the response on this connection.
/// </summary>
public void SetResponseStatus(long connectionId, int statusCode) {
  if (!rtk_pass) {
       Core.RuntimeKeyStore.ValidateRuntimeKey(602, typeof(HTTPServer), rtk);
    rtk_pass = true;
  }
  try {
    obj.WriteResponseStatus(connectionId, statusCode);
  }
  catch (Core.SecureBlackboxErrorBase ex) {
    throw new SecureBlackboxHTTPServerException(ex);
  }
}

/// <summary>
/// closeStream is passed to the component unchanged together with the caller's stream.
/// </summary>
public void SetResponseStream(long connectionId, System.IO.Stream dataStream, bool closeStream, string contentType, string responseFilter) {
  if (!rtk_pass) {
       Core.RuntimeKeyStore.ValidateRuntimeKey(602, typeof(HTTPServer), rtk);
    rtk_pass = true;
  }
  try {
    obj.WriteResponseStream(connectionId, dataStream, closeStream, contentType, responseFilter);
  }
  catch (Core.SecureBlackboxErrorBase ex) {
    throw new SecureBlackboxHTTPServerException(ex);
  }
}

/// <summary>
/// String form of SetResponseBytes with the same contentType and responseFilter parameters.
/// </summary>
public void SetResponseString(long connectionId, string dataStr, string contentType, string responseFilter) {
  if (!rtk_pass) {
       Core.RuntimeKeyStore.ValidateRuntimeKey(602, typeof(HTTPServer), rtk);
    rtk_pass = true;
  }
  try {
    obj.WriteResponseString(connectionId, dataStr, contentType, responseFilter);
  }
  catch (Core.SecureBlackboxErrorBase ex) {
    throw new SecureBlackboxHTTPServerException(ex);
  }
}

/// <summary>
/// Starts the server synchronously and rethrows Core errors as SecureBlackboxHTTPServerException.
/// </summary>
public void Start() {
  if (!rtk_pass) {
       Core.RuntimeKeyStore.ValidateRuntimeKey(602, typeof(HTTPServer), rtk);
    rtk_pass = true;
  }
  try {
    obj.Start();
  }
  catch (Core.SecureBlackboxErrorBase ex) {
    throw new SecureBlackboxHTTPServerException(ex);
  }
}

/// <summary>
/// Same pattern as CleanupAsync: the key and pending checks throw on the calling thread, and the
/// task reports errors through StartCompleted when it has subscribers or by faulting when it has
/// none.
/// </summary>
public System.Threading.Tasks.Task StartAsync() {
  if (!rtk_pass) {
       Core.RuntimeKeyStore.ValidateRuntimeKey(602, typeof(HTTPServer), rtk);
    rtk_pass = true;
  }
  if (!string.IsNullOrEmpty(asyncMethodName)) {
    throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
  }
  asyncMethodName = "StartAsync";
  return System.Threading.Tasks.Task.Factory.StartNew(() => {
    Core.SecureBlackboxErrorBase ex = null;
    try {
      obj.Start();
    }
    catch (Core.SecureBlackboxErrorBase _ex) {
      ex = _ex;
      if (StartCompleted == null) throw new SecureBlackboxHTTPServerException(_ex);
    }
    finally {
      // Cleared before StartCompleted runs, so a handler may immediately call StopAsync or another
      // async method.
      asyncMethodName = "";
      if (StartCompleted != null) {
        HTTPServerAsyncCompletedEventArgs e = new HTTPServerAsyncCompletedEventArgs();
        if (ex != null) {
          e._ErrorCode = ex.GetErrorCode();
          e._Description = ex.GetDescription();
        }
        StartCompleted(this, e);
      }
    }
  }
  );
}

/// <summary>
/// Stops the server synchronously and rethrows Core errors as SecureBlackboxHTTPServerException.
/// </summary>
public void Stop() {
  if (!rtk_pass) {
       Core.RuntimeKeyStore.ValidateRuntimeKey(602, typeof(HTTPServer), rtk);
    rtk_pass = true;
  }
  try {
    obj.Stop();
  }
  catch (Core.SecureBlackboxErrorBase ex) {
    throw new SecureBlackboxHTTPServerException(ex);
  }
}

/// <summary>
/// Same pattern as StartAsync, reporting through StopCompleted. It cannot overlap a pending
/// StartAsync or CleanupAsync on the same instance.
/// </summary>
public System.Threading.Tasks.Task StopAsync() {
  if (!rtk_pass) {
       Core.RuntimeKeyStore.ValidateRuntimeKey(602, typeof(HTTPServer), rtk);
    rtk_pass = true;
  }
  if (!string.IsNullOrEmpty(asyncMethodName)) {
    throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
  }
  asyncMethodName = "StopAsync";
  return System.Threading.Tasks.Task.Factory.StartNew(() => {
    Core.SecureBlackboxErrorBase ex = null;
    try {
      obj.Stop();
    }
    catch (Core.SecureBlackboxErrorBase _ex) {
      ex = _ex;
      if (StopCompleted == null) throw new SecureBlackboxHTTPServerException(_ex);
    }
    finally {
      // Cleared before StopCompleted runs, which frees the instance for another async call from
      // inside that handler.
      asyncMethodName = "";
      if (StopCompleted != null) {
        HTTPServerAsyncCompletedEventArgs e = new HTTPServerAsyncCompletedEventArgs();
        if (ex != null) {
          e._ErrorCode = ex.GetErrorCode();
          e._Description = ex.GetDescription();
        }
        StopCompleted(this, e);
      }
    }
  }
  );
}
}
}
