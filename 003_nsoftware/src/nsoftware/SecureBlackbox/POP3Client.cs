/*
 * Exposes a POP3 mail client as a component by wrapping one Core.Pop3Session (obj) and forwarding
 * each property and method to it, turning Core.SecureBlackboxErrorBase failures into public
 * exception types. Each public method first runs a runtime-key check once, gated by rtk_pass, then
 * calls the session. The Async variants run the same session call on Task.Factory.StartNew, allow
 * one at a time through the shared asyncMethodName field, and report the outcome through a
 * matching *Completed event. The session is created with this instance, which implements the Core
 * event interfaces. The Fire* methods turn those notifications into the public On* events and copy
 * handler answers back through one-element arrays.
 */
using System;
using System.ComponentModel;
using System.Security.Permissions;
using System.Threading.Tasks;
using Core;
namespace nsoftware.SecureBlackbox {
/// <summary>
/// Implements the Core event-sink interfaces so the session built in the constructor can report
/// authentication, command, TLS and progress activity back through the Fire* methods below.
/// </summary>
public class POP3Client : IDisposable, Core.ISupercoreEvents, Core.IAuthProtocolEvents {
  /// <summary>
  /// The single session every property, method and Fire* call works on; it is created once in the
  /// constructor with this instance and syncObj, and MyDispose disposes it.
  /// </summary>
  private Core.Pop3Session obj;
  /// <summary>
  /// Lock object passed to the session when it is created; the SyncRoot property reads and writes
  /// the session's context, not this field.
  /// </summary>
  private object syncObj;
  /// <summary>
  /// Runtime key text; it may come from the constructor argument, from the RuntimeLicense setter,
  /// or be fetched lazily by the RuntimeLicense getter, and it is what every per-call
  /// CheckRuntimeKey receives.
  /// </summary>
  private string rtk;
  /// <summary>
  /// Once true, the per-call key check in each public method is skipped; it is set only after a
  /// check has run without throwing, or in the constructor when the feature flag or a key argument
  /// allows it.
  /// </summary>
  private bool rtk_pass;
  private static readonly object licenseManagerLock = new object();
  /// <summary>
  /// Released and cleared in MyDispose, so a second dispose does not touch it again.
  /// </summary>
  private License lob;
  /// <summary>
  /// Cached context object; while it stays null, GetHttpContext falls through to
  /// GetHttpContextBase.
  /// </summary>
  private static object httpCtx = null;
  /// <summary>
  /// Fallback lookup; as written it returns null.
  /// </summary>
  private static object GetHttpContextBase () { return null; }
/// <summary>
/// Returns the cached httpCtx when one is set, otherwise the fallback, and never throws.
/// </summary>
private static object GetHttpContext () {
    try {
      if (httpCtx != null) return httpCtx; else return GetHttpContextBase ();
    }
    catch {
      // Any exception from the lookup is swallowed and reported as null, so callers only ever get
      // an object or null.
      return null;
    }
  }public POP3Client () 
      : this ((IContainer)null, (string)null) {
  }
  /// <summary>
  /// Passes the key on with no container; the key decides how the shared constructor handles
  /// licensing.
  /// </summary>
  public POP3Client (string rtk) 
      : this ((IContainer)null, rtk) {
  }
  /// <summary>
  /// Registers with the given container and leaves licensing to the first method call, because the
  /// key is null.
  /// </summary>
  public POP3Client (IContainer container) 
      : this (container, (string)null) {
  }
  /// <summary>
  /// Shared constructor that the others chain to. The order is container registration, endpoint
  /// connection, session creation with default credentials, then the licensing decision.
  /// </summary>
  public POP3Client (IContainer container, string rtk) {
  if (container != null) container.Add (this as IComponent);
  
  // Runs before the session is built, so the endpoint is connected by the time the session
  // constructor executes.
  Neo.NeoOuterLayerEndpoint.ConnectToSupercore ();

  try {
      syncObj = new object();
      // The session receives this instance as its event sink together with syncObj, so Fire*
      // callbacks can start as soon as the session runs.
      obj = new Core.Pop3Session(this, syncObj);
      // Resets the session's access token, FIPSMode flag, password and user name so they match the
      // DefaultValue attributes ("" and false) declared on AccessToken, FIPSMode, Password and
      // Username.
      obj.SetAccessToken("");
      obj.SetDirty(false);
      obj.SetPassword("");
      obj.SetUserName("");
  }
  catch(Core.SecureBlackboxErrorBase _ex) {
  }

  // When the feature flag reports support, the key check is bypassed for the object's whole life
  // and rtk stays null.
  if (Core.FeatureFlags.IsSupported()) {
    rtk_pass = true;
  
    return;
  }
  
  // A supplied key is stored and checked immediately. rtk_pass is set only if CheckRuntimeKey
  // returns, so a throwing check aborts construction before the flag is set. With a null key and
  // no flag, rtk_pass stays false and the first public method call does the check.
  if (rtk != null) {
    this.rtk = rtk;
    Core.RuntimeKeyStore.CheckRuntimeKey(303, typeof(POP3Client), rtk);
    
    rtk_pass = true;

    // Hands the accepted key to the outer endpoint, the same call the RuntimeLicense accessors
    // make.
    Neo.NeoOuterLayerEndpoint.SetRtk (rtk);
    
    return;
  }
  }
  /// <summary>
  /// Name of the async operation in flight, or "" when idle. Each *Async method rejects a new call
  /// while it is non-empty, sets it on the caller's thread before starting the task, and the task
  /// clears it in its finally block. The synchronous methods never look at it.
  /// </summary>
  string asyncMethodName = "";
   [Description("Runtime license key (derived automatically from the development" +
  " license).")]
   [Category("POP3Client")]
   [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
   [Browsable(false)]
   [DefaultValue("")]
   public string RuntimeLicense {
    // Returns a cached non-empty key at once. Otherwise it asks RuntimeKeyStore for one, shares a
    // non-empty result with the endpoint, and maps null to "", so the getter never returns null.
    get {
    
      // An empty string is treated like no key, so "" always triggers a fresh lookup.
      if (rtk != null && rtk.Length > 0) return rtk;
      
      try {
        int _ret = 0;
        // The ref status code is written by the store but discarded; any exception from the lookup
        // is swallowed below, and rtk then keeps its earlier value.
        rtk = Core.RuntimeKeyStore.GetRuntimeKey(303, typeof(POP3Client), ref _ret);
      }
      catch (Exception _ex) {
      
      }
      
      // Only a real key is forwarded; a null or empty lookup result leaves the endpoint's key as
      // it was.
      if (!string.IsNullOrEmpty (rtk))
        Neo.NeoOuterLayerEndpoint.SetRtk (rtk);
      
      if (rtk != null)
        return rtk;
      
      return "";
    
    }
    // Setting "-" clears the key both locally and on the endpoint. Null or "" is ignored and keeps
    // the previous key. Any other value replaces it. rtk_pass is not changed here, so a check that
    // has already passed stays passed.
    set {
    
      // Sentinel compare is exact: "-" clears, while " -" or "--" would be stored as a key.
      if (value == "-") {
        rtk = null;
        Neo.NeoOuterLayerEndpoint.SetRtk ("");
        return;
      }
      
      if (value != null && value.Length > 0) {
        rtk = value;
        Neo.NeoOuterLayerEndpoint.SetRtk (rtk);
      }
    
    }
  }
  
  /// <summary>
  /// Releases lob first and then the session; lob is cleared so a repeated call does not dispose it
  /// twice.
  /// </summary>
  void MyDispose () {
  if (lob != null) {
    lob.Dispose();
    lob = null;
  }
  
  
  if (obj != null) obj.Dispose();
  
  
  }
   /// <summary>
   /// Standard dispose pattern: cleanup runs only when disposing is true, and a false argument does
   /// nothing.
   /// </summary>
   protected virtual void Dispose (bool disposing) {
  if (disposing) MyDispose();
  
  }


  /// <summary>
  /// Public entry point; runs managed cleanup and then tells the GC no finalization is needed for
  /// this instance.
  /// </summary>
  public void Dispose() {
    Dispose(true);
    GC.SuppressFinalize(this);
  }
      /// <summary>
      /// The On* events are raised only from the Fire* methods below. An exception thrown by a
      /// handler is caught there and never reaches the session as a throw.
      /// </summary>
      [Description("Allows to work with underlying SBB component.")]
      public event OnSupercoreInterceptHandler OnSupercoreIntercept;
      
      [Description("Fires when an authentication attempt has failed.")]
      public event OnAuthFailedHandler OnAuthFailed;
      
      [Description("Fires when the authentication is about to be started.")]
      public event OnAuthStartHandler OnAuthStart;
      
      [Description("Fires when the authentication has succeeded.")]
      public event OnAuthSucceededHandler OnAuthSucceeded;
      
      [Description("Reports a command sent to the server.")]
      public event OnCommandHandler OnCommand;
      
      [Description("Reports the receipt of a reply to a command.")]
      public event OnCommandReplyHandler OnCommandReply;
      
      [Description("Returns the data that accompanies a reply to a command.")]
      public event OnCommandReplyDataHandler OnCommandReplyData;
      
      [Description("Provides information about errors during POP3 operations.")]
      public event OnErrorHandler OnError;
      
      [Description("Handles remote or external signing initiated by the SignExternal method " +
      "or other source.")]
      public event OnExternalSignHandler OnExternalSign;
      
      [Description("This event notifies the application about an underlying control flow eve" +
      "nt.")]
      public event OnNotificationHandler OnNotification;
      
      [Description("Reports the progress of the data transfer operation.")]
      public event OnProgressHandler OnProgress;
      
      [Description("Fires when a remote TLS party requests a client certificate.")]
      public event OnTLSCertNeededHandler OnTLSCertNeeded;
      
      [Description("This event is fired upon receipt of the TLS server's certificate, allowin" +
      "g the user to control its acceptance.")]
      public event OnTLSCertValidateHandler OnTLSCertValidate;
      
      [Description("Fires when a TLS handshake with Host successfully completes.")]
      public event OnTLSEstablishedHandler OnTLSEstablished;
      
      [Description("Fires when a new TLS handshake is initiated, before the handshake commenc" +
      "es.")]
      public event OnTLSHandshakeHandler OnTLSHandshake;
      
      [Description("Notifies the application about the PSK key exchange.")]
      public event OnTLSPSKHandler OnTLSPSK;
      
      [Description("Reports the graceful closure of a TLS connection.")]
      public event OnTLSShutdownHandler OnTLSShutdown;
      
      /// <summary>
      /// The *Completed events are raised from the worker task of the matching *Async method, so
      /// handlers run on a thread-pool thread rather than the caller's thread. The error fields in
      /// the args are filled only when the session call failed.
      /// </summary>
      public event OnConnectCompletedHandler ConnectCompleted;
      
      public event OnDeleteMessageCompletedHandler DeleteMessageCompleted;
      
      public event OnDisconnectCompletedHandler DisconnectCompleted;
      
      public event OnListMessagesCompletedHandler ListMessagesCompleted;
      
      public event OnPingCompletedHandler PingCompleted;
      
      public event OnReceiveBytesCompletedHandler ReceiveBytesCompleted;
      
      public event OnReceiveFileCompletedHandler ReceiveFileCompleted;
      
      public event OnReceiveMessageCompletedHandler ReceiveMessageCompleted;
      
      public event OnReceiveStreamCompletedHandler ReceiveStreamCompleted;
      
      public event OnUndeleteCompletedHandler UndeleteCompleted;
      
    

    /// <summary>Gets or sets an object that can be used to synchronize access to this component.</summary>
    [Description("Gets or sets an object that can be used to synchronize access to this component.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    public object SyncRoot {
      // Forwards to the session's context slot, so whatever object is stored here is what the
      // session reports back; the constructor's syncObj is held separately.
      get { return this.obj.GetContext(); }
      set { this.obj.SetContext(value); }
    }
    
    
    /// <summary>
    /// Every Fire* method below follows this shape: it does nothing without subscribers, builds the
    /// args with Charset taken from the session's GetName(), and calls the handlers. A handler
    /// exception is wrapped with error code -1, reported through OnError when that has subscribers,
    /// and then stored on the session with SetError instead of being rethrown.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireSupercoreIntercept(int opId, string id, object sbbObj) {
      if (OnSupercoreIntercept != null) {
        POP3ClientSupercoreInterceptEventArgs _e = new POP3ClientSupercoreInterceptEventArgs();
        _e.Charset = this.obj.GetName();
        _e._opId = opId;
        _e._id = id;
        _e._obj = sbbObj;
        
        try {
          OnSupercoreIntercept(this, _e);
        }
        catch (Exception _ex) {
          Core.SecureBlackboxErrorBase ex = new Core.SecureBlackboxErrorBase(_ex, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + _ex.Message);
          if (OnError != null) {
            POP3ClientErrorEventArgs _ee = new POP3ClientErrorEventArgs();
            _ee._ErrorCode = ex.GetErrorCode();
            _ee._Description = ex.GetDescription();
            OnError(this, _ee);
          }
          this.obj.SetError(ex);
        }
      }
    }
    
    /// <summary>
    /// tryAgain is a one-element in/out array. Its value seeds the args, and after the handlers
    /// run, the possibly changed TryAgain is written back even if a handler threw. Example:
    /// tryAgain[0] is false, a handler sets TryAgain to true, and tryAgain[0] becomes true. With no
    /// subscribers the array is left untouched.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireAuthFailed(string auth, int errorCode, string errorMessage, string serverReply, bool[] tryAgain) {
      if (OnAuthFailed != null) {
        POP3ClientAuthFailedEventArgs _e = new POP3ClientAuthFailedEventArgs();
        _e.Charset = this.obj.GetName();
        _e._Auth = auth;
        _e._ErrorCode = errorCode;
        _e._ErrorMessage = errorMessage;
        _e._ServerReply = serverReply;
        _e._TryAgain = tryAgain[0];
        
        try {
          OnAuthFailed(this, _e);
        }
        catch (Exception _ex) {
          Core.SecureBlackboxErrorBase ex = new Core.SecureBlackboxErrorBase(_ex, -1, "An unhandled error occurred in the AuthFailed event handler: " + _ex.Message);
          if (OnError != null) {
            POP3ClientErrorEventArgs _ee = new POP3ClientErrorEventArgs();
            _ee._ErrorCode = ex.GetErrorCode();
            _ee._Description = ex.GetDescription();
            OnError(this, _ee);
          }
          this.obj.SetError(ex);
        }
        // The write-back sits after the try/catch, so whatever a handler set before failing is
        // still returned to the session.
        tryAgain[0] = _e._TryAgain;
      }
    }
    
    /// <summary>
    /// Passes the server's list of usable authentication methods to handlers before authentication
    /// begins.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireAuthStart(string usableAuths) {
      if (OnAuthStart != null) {
        POP3ClientAuthStartEventArgs _e = new POP3ClientAuthStartEventArgs();
        _e.Charset = this.obj.GetName();
        _e._UsableAuths = usableAuths;
        
        try {
          OnAuthStart(this, _e);
        }
        catch (Exception _ex) {
          Core.SecureBlackboxErrorBase ex = new Core.SecureBlackboxErrorBase(_ex, -1, "An unhandled error occurred in the AuthStart event handler: " + _ex.Message);
          if (OnError != null) {
            POP3ClientErrorEventArgs _ee = new POP3ClientErrorEventArgs();
            _ee._ErrorCode = ex.GetErrorCode();
            _ee._Description = ex.GetDescription();
            OnError(this, _ee);
          }
          this.obj.SetError(ex);
        }
      }
    }
    
    /// <summary>
    /// Reports the authentication method that succeeded; handlers have nothing to return.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireAuthSucceeded(string auth) {
      if (OnAuthSucceeded != null) {
        POP3ClientAuthSucceededEventArgs _e = new POP3ClientAuthSucceededEventArgs();
        _e.Charset = this.obj.GetName();
        _e._Auth = auth;
        
        try {
          OnAuthSucceeded(this, _e);
        }
        catch (Exception _ex) {
          Core.SecureBlackboxErrorBase ex = new Core.SecureBlackboxErrorBase(_ex, -1, "An unhandled error occurred in the AuthSucceeded event handler: " + _ex.Message);
          if (OnError != null) {
            POP3ClientErrorEventArgs _ee = new POP3ClientErrorEventArgs();
            _ee._ErrorCode = ex.GetErrorCode();
            _ee._Description = ex.GetDescription();
            OnError(this, _ee);
          }
          this.obj.SetError(ex);
        }
      }
    }
    
    /// <summary>
    /// Mirrors each command string sent to the server, for logging or tracing handlers.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireCommand(string cmd) {
      if (OnCommand != null) {
        POP3ClientCommandEventArgs _e = new POP3ClientCommandEventArgs();
        _e.Charset = this.obj.GetName();
        _e._Cmd = cmd;
        
        try {
          OnCommand(this, _e);
        }
        catch (Exception _ex) {
          Core.SecureBlackboxErrorBase ex = new Core.SecureBlackboxErrorBase(_ex, -1, "An unhandled error occurred in the Command event handler: " + _ex.Message);
          if (OnError != null) {
            POP3ClientErrorEventArgs _ee = new POP3ClientErrorEventArgs();
            _ee._ErrorCode = ex.GetErrorCode();
            _ee._Description = ex.GetDescription();
            OnError(this, _ee);
          }
          this.obj.SetError(ex);
        }
      }
    }
    
    /// <summary>
    /// Carries the command together with the server's reply line, so handlers can match replies to
    /// requests.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireCommandReply(string cmd, string reply) {
      if (OnCommandReply != null) {
        POP3ClientCommandReplyEventArgs _e = new POP3ClientCommandReplyEventArgs();
        _e.Charset = this.obj.GetName();
        _e._Cmd = cmd;
        _e._Reply = reply;
        
        try {
          OnCommandReply(this, _e);
        }
        catch (Exception _ex) {
          Core.SecureBlackboxErrorBase ex = new Core.SecureBlackboxErrorBase(_ex, -1, "An unhandled error occurred in the CommandReply event handler: " + _ex.Message);
          if (OnError != null) {
            POP3ClientErrorEventArgs _ee = new POP3ClientErrorEventArgs();
            _ee._ErrorCode = ex.GetErrorCode();
            _ee._Description = ex.GetDescription();
            OnError(this, _ee);
          }
          this.obj.SetError(ex);
        }
      }
    }
    
    /// <summary>
    /// Carries the data that came with a reply to the named command.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireCommandReplyData(string cmd, string data) {
      if (OnCommandReplyData != null) {
        POP3ClientCommandReplyDataEventArgs _e = new POP3ClientCommandReplyDataEventArgs();
        _e.Charset = this.obj.GetName();
        _e._Cmd = cmd;
        _e._Data = data;
        
        try {
          OnCommandReplyData(this, _e);
        }
        catch (Exception _ex) {
          Core.SecureBlackboxErrorBase ex = new Core.SecureBlackboxErrorBase(_ex, -1, "An unhandled error occurred in the CommandReplyData event handler: " + _ex.Message);
          if (OnError != null) {
            POP3ClientErrorEventArgs _ee = new POP3ClientErrorEventArgs();
            _ee._ErrorCode = ex.GetErrorCode();
            _ee._Description = ex.GetDescription();
            OnError(this, _ee);
          }
          this.obj.SetError(ex);
        }
      }
    }
    
    /// <summary>
    /// Unlike the other Fire* methods, a handler exception here is not fed back into OnError, which
    /// would call the failing handler again; it only goes to the session's SetError.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireError(int errorCode, string description) {
      if (OnError != null) {
        POP3ClientErrorEventArgs _e = new POP3ClientErrorEventArgs();
        _e.Charset = this.obj.GetName();
        _e._ErrorCode = errorCode;
        _e._Description = description;
        
        try {
          OnError(this, _e);
        }
        catch (Exception _ex) {
          Core.SecureBlackboxErrorBase ex = new Core.SecureBlackboxErrorBase(_ex, -1, "An unhandled error occurred in the Error event handler: " + _ex.Message);
          this.obj.SetError(ex);
        }
      }
    }
    
    /// <summary>
    /// signedData is a one-element in/out array: its current value seeds SignedData, and the
    /// handler's result is copied back after the try/catch, so the session reads what the handler
    /// produced, or the seeded value if the handler set nothing.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireExternalSign(string operationId, string hashAlgorithm, string pars, string data, string[] signedData) {
      if (OnExternalSign != null) {
        POP3ClientExternalSignEventArgs _e = new POP3ClientExternalSignEventArgs();
        _e.Charset = this.obj.GetName();
        _e._OperationId = operationId;
        _e._HashAlgorithm = hashAlgorithm;
        _e._Pars = pars;
        _e._Data = data;
        _e._SignedData = signedData[0];
        
        try {
          OnExternalSign(this, _e);
        }
        catch (Exception _ex) {
          Core.SecureBlackboxErrorBase ex = new Core.SecureBlackboxErrorBase(_ex, -1, "An unhandled error occurred in the ExternalSign event handler: " + _ex.Message);
          if (OnError != null) {
            POP3ClientErrorEventArgs _ee = new POP3ClientErrorEventArgs();
            _ee._ErrorCode = ex.GetErrorCode();
            _ee._Description = ex.GetDescription();
            OnError(this, _ee);
          }
          this.obj.SetError(ex);
        }
        // Runs even when the handler threw, returning whatever SignedData held at that point.
        signedData[0] = _e._SignedData;
      }
    }
    
    /// <summary>
    /// Forwards a generic event ID and its parameter string unchanged.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireNotification(string eventID, string eventParam) {
      if (OnNotification != null) {
        POP3ClientNotificationEventArgs _e = new POP3ClientNotificationEventArgs();
        _e.Charset = this.obj.GetName();
        _e._EventID = eventID;
        _e._EventParam = eventParam;
        
        try {
          OnNotification(this, _e);
        }
        catch (Exception _ex) {
          Core.SecureBlackboxErrorBase ex = new Core.SecureBlackboxErrorBase(_ex, -1, "An unhandled error occurred in the Notification event handler: " + _ex.Message);
          if (OnError != null) {
            POP3ClientErrorEventArgs _ee = new POP3ClientErrorEventArgs();
            _ee._ErrorCode = ex.GetErrorCode();
            _ee._Description = ex.GetDescription();
            OnError(this, _ee);
          }
          this.obj.SetError(ex);
        }
      }
    }
    
    /// <summary>
    /// cancel is an in/out one-element array: a handler that sets Cancel to true has it written
    /// back to cancel[0] for the session to read. Example: total 1000, current 250, and a handler
    /// sets Cancel, so cancel[0] becomes true.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireProgress(long total, long current, bool[] cancel) {
      if (OnProgress != null) {
        POP3ClientProgressEventArgs _e = new POP3ClientProgressEventArgs();
        _e.Charset = this.obj.GetName();
        _e._Total = total;
        _e._Current = current;
        _e._Cancel = cancel[0];
        
        try {
          OnProgress(this, _e);
        }
        catch (Exception _ex) {
          Core.SecureBlackboxErrorBase ex = new Core.SecureBlackboxErrorBase(_ex, -1, "An unhandled error occurred in the Progress event handler: " + _ex.Message);
          if (OnError != null) {
            POP3ClientErrorEventArgs _ee = new POP3ClientErrorEventArgs();
            _ee._ErrorCode = ex.GetErrorCode();
            _ee._Description = ex.GetDescription();
            OnError(this, _ee);
          }
          this.obj.SetError(ex);
        }
        cancel[0] = _e._Cancel;
      }
    }
    
    /// <summary>
    /// Passes the host and the CA names the server sent, so a handler can choose a client
    /// certificate, for example through TLSClientChain.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireTLSCertNeeded(string host, string CANames) {
      if (OnTLSCertNeeded != null) {
        POP3ClientTLSCertNeededEventArgs _e = new POP3ClientTLSCertNeededEventArgs();
        _e.Charset = this.obj.GetName();
        _e._Host = host;
        _e._CANames = CANames;
        
        try {
          OnTLSCertNeeded(this, _e);
        }
        catch (Exception _ex) {
          Core.SecureBlackboxErrorBase ex = new Core.SecureBlackboxErrorBase(_ex, -1, "An unhandled error occurred in the TLSCertNeeded event handler: " + _ex.Message);
          if (OnError != null) {
            POP3ClientErrorEventArgs _ee = new POP3ClientErrorEventArgs();
            _ee._ErrorCode = ex.GetErrorCode();
            _ee._Description = ex.GetDescription();
            OnError(this, _ee);
          }
          this.obj.SetError(ex);
        }
      }
    }
    
    /// <summary>
    /// accept is an in/out one-element array: the session's current decision seeds Accept, and the
    /// handler's final Accept is copied back to accept[0].
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireTLSCertValidate(string serverHost, string serverIP, bool[] accept) {
      if (OnTLSCertValidate != null) {
        POP3ClientTLSCertValidateEventArgs _e = new POP3ClientTLSCertValidateEventArgs();
        _e.Charset = this.obj.GetName();
        _e._ServerHost = serverHost;
        _e._ServerIP = serverIP;
        _e._Accept = accept[0];
        
        try {
          OnTLSCertValidate(this, _e);
        }
        catch (Exception _ex) {
          Core.SecureBlackboxErrorBase ex = new Core.SecureBlackboxErrorBase(_ex, -1, "An unhandled error occurred in the TLSCertValidate event handler: " + _ex.Message);
          if (OnError != null) {
            POP3ClientErrorEventArgs _ee = new POP3ClientErrorEventArgs();
            _ee._ErrorCode = ex.GetErrorCode();
            _ee._Description = ex.GetDescription();
            OnError(this, _ee);
          }
          this.obj.SetError(ex);
        }
        // Copied back even when the handler threw, so a handler that changed Accept before failing
        // still decides the result.
        accept[0] = _e._Accept;
      }
    }
    
    /// <summary>
    /// The connection ID byte array is handed to handlers as is. abort is an in/out one-element
    /// array whose final value is returned to the session.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireTLSEstablished(string host, string version, string ciphersuite, byte[] connectionId, bool[] abort) {
      if (OnTLSEstablished != null) {
        POP3ClientTLSEstablishedEventArgs _e = new POP3ClientTLSEstablishedEventArgs();
        _e.Charset = this.obj.GetName();
        _e._Host = host;
        _e._Version = version;
        _e._Ciphersuite = ciphersuite;
        _e._ConnectionId = connectionId;
        _e._Abort = abort[0];
        
        try {
          OnTLSEstablished(this, _e);
        }
        catch (Exception _ex) {
          Core.SecureBlackboxErrorBase ex = new Core.SecureBlackboxErrorBase(_ex, -1, "An unhandled error occurred in the TLSEstablished event handler: " + _ex.Message);
          if (OnError != null) {
            POP3ClientErrorEventArgs _ee = new POP3ClientErrorEventArgs();
            _ee._ErrorCode = ex.GetErrorCode();
            _ee._Description = ex.GetDescription();
            OnError(this, _ee);
          }
          this.obj.SetError(ex);
        }
        // A handler setting Abort to true comes back here as abort[0] = true.
        abort[0] = _e._Abort;
      }
    }
    
    /// <summary>
    /// Fires before the handshake; abort works as an in/out one-element array, the same way as in
    /// FireTLSEstablished.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireTLSHandshake(string host, bool[] abort) {
      if (OnTLSHandshake != null) {
        POP3ClientTLSHandshakeEventArgs _e = new POP3ClientTLSHandshakeEventArgs();
        _e.Charset = this.obj.GetName();
        _e._Host = host;
        _e._Abort = abort[0];
        
        try {
          OnTLSHandshake(this, _e);
        }
        catch (Exception _ex) {
          Core.SecureBlackboxErrorBase ex = new Core.SecureBlackboxErrorBase(_ex, -1, "An unhandled error occurred in the TLSHandshake event handler: " + _ex.Message);
          if (OnError != null) {
            POP3ClientErrorEventArgs _ee = new POP3ClientErrorEventArgs();
            _ee._ErrorCode = ex.GetErrorCode();
            _ee._Description = ex.GetDescription();
            OnError(this, _ee);
          }
          this.obj.SetError(ex);
        }
        // The handler's Abort choice flows back to the session through the shared array slot.
        abort[0] = _e._Abort;
      }
    }
    
    /// <summary>
    /// Gives handlers the host and the server's PSK hint; nothing is copied back through this
    /// method.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireTLSPSK(string host, string hint) {
      if (OnTLSPSK != null) {
        POP3ClientTLSPSKEventArgs _e = new POP3ClientTLSPSKEventArgs();
        _e.Charset = this.obj.GetName();
        _e._Host = host;
        _e._Hint = hint;
        
        try {
          OnTLSPSK(this, _e);
        }
        catch (Exception _ex) {
          Core.SecureBlackboxErrorBase ex = new Core.SecureBlackboxErrorBase(_ex, -1, "An unhandled error occurred in the TLSPSK event handler: " + _ex.Message);
          if (OnError != null) {
            POP3ClientErrorEventArgs _ee = new POP3ClientErrorEventArgs();
            _ee._ErrorCode = ex.GetErrorCode();
            _ee._Description = ex.GetDescription();
            OnError(this, _ee);
          }
          this.obj.SetError(ex);
        }
      }
    }
    
    /// <summary>
    /// Reports the host whose TLS connection was shut down; handlers only observe.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireTLSShutdown(string host) {
      if (OnTLSShutdown != null) {
        POP3ClientTLSShutdownEventArgs _e = new POP3ClientTLSShutdownEventArgs();
        _e.Charset = this.obj.GetName();
        _e._Host = host;
        
        try {
          OnTLSShutdown(this, _e);
        }
        catch (Exception _ex) {
          Core.SecureBlackboxErrorBase ex = new Core.SecureBlackboxErrorBase(_ex, -1, "An unhandled error occurred in the TLSShutdown event handler: " + _ex.Message);
          if (OnError != null) {
            POP3ClientErrorEventArgs _ee = new POP3ClientErrorEventArgs();
            _ee._ErrorCode = ex.GetErrorCode();
            _ee._Description = ex.GetDescription();
            OnError(this, _ee);
          }
          this.obj.SetError(ex);
        }
      }
    }
    
    
    /// <summary>The certificates that must be rejected as trust anchors.</summary>
    [Description("The certificates that must be rejected as trust anchors.")]
    [Category("POP3Client")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Browsable(false)]
    public CertificateList BlockedCertificates { 
      // Each read wraps the session's list in a new CertificateList with arguments false and 0,
      // and null stays null. Errors surface as SecureBlackboxException, like the other list
      // properties, rather than the POP3-specific exception.
      get {
        try {
          Core.CertificateList2 val = this.obj.GetBlockedCertificates();
          return (val != null) ? new CertificateList(val, false, 0) : null;
        }
        catch (Core.SecureBlackboxErrorBase _ex) {
          throw new SecureBlackboxException(_ex);
        }
      }
      set {
        try {
          // Hands the session the wrapper's underlying Core list, or null when value is null.
          this.obj.SetBlockedCertificates((value != null) ? (Core.CertificateList2)value.GetUnderlyingObject() : null);
        }
        catch (Core.SecureBlackboxErrorBase _ex) {
          throw new SecureBlackboxException(_ex);
        }
      }
    }    
    
    /// <summary>Returns the details of the underlying network connection.</summary>
    [Description("Returns the details of the underlying network connection.")]
    [Category("POP3Client")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [ReadOnly(true)]
    [Browsable(false)]
    public TLSConnectionInfo ConnectionInfo { 
      // Builds a new TLSConnectionInfo wrapper around the session's handshake info on each read; a
      // null result stays null.
      get {
        try {
          Core.ConnectionInfoCore val = this.obj.GetHandshakeInfo();
          return (val != null) ? new TLSConnectionInfo(val) : null;
        }
        catch (Core.SecureBlackboxErrorBase _ex) {
          throw new SecureBlackboxPOP3ClientException(_ex);
        }
      }
    }
    /// <summary>
    /// Returning false keeps designers from serializing this read-only object, and the same holds
    /// for the other ShouldSerialize methods here.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    bool ShouldSerializeConnectionInfo() {
      return false;
    }
    
    
    /// <summary>Provides access to external signing and DC parameters.</summary>
    [Description("Provides access to external signing and DC parameters.")]
    [Category("POP3Client")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Browsable(true)]
    [ReadOnly(true)]
    public ExternalCrypto ExternalCrypto { 
      // Wraps the session's signing policy object on every read; changes are made through the
      // returned wrapper, since there is no setter.
      get {
        try {
          Core.ExternalCryptoSettings val = this.obj.GetSigningPolicy();
          return (val != null) ? new ExternalCrypto(val) : null;
        }
        catch (Core.SecureBlackboxErrorBase _ex) {
          throw new SecureBlackboxPOP3ClientException(_ex);
        }
      }
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    bool ShouldSerializeExternalCrypto() {
      return false;
    }
    
    
    /// <summary>Additional certificates for chain validation.</summary>
    [Description("Additional certificates for chain validation.")]
    [Category("POP3Client")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Browsable(false)]
    public CertificateList KnownCertificates { 
      // Same wrap-on-read and unwrap-on-write scheme as BlockedCertificates, using the session's
      // known-certificate list.
      get {
        try {
          Core.CertificateList2 val = this.obj.GetKnownCertificates();
          return (val != null) ? new CertificateList(val, false, 0) : null;
        }
        catch (Core.SecureBlackboxErrorBase _ex) {
          throw new SecureBlackboxException(_ex);
        }
      }
      set {
        try {
          this.obj.SetKnownCertificates((value != null) ? (Core.CertificateList2)value.GetUnderlyingObject() : null);
        }
        catch (Core.SecureBlackboxErrorBase _ex) {
          throw new SecureBlackboxException(_ex);
        }
      }
    }    
    
    /// <summary>Additional CRLs for chain validation.</summary>
    [Description("Additional CRLs for chain validation.")]
    [Category("POP3Client")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Browsable(false)]
    public CRLList KnownCRLs { 
      // Wraps the session's CRL list on read; on write it passes the underlying Core.CrlList, or
      // null.
      get {
        try {
          Core.CrlList val = this.obj.GetKnownCrls();
          return (val != null) ? new CRLList(val, false, 0) : null;
        }
        catch (Core.SecureBlackboxErrorBase _ex) {
          throw new SecureBlackboxException(_ex);
        }
      }
      set {
        try {
          this.obj.SetKnownCrls((value != null) ? (Core.CrlList)value.GetUnderlyingObject() : null);
        }
        catch (Core.SecureBlackboxErrorBase _ex) {
          throw new SecureBlackboxException(_ex);
        }
      }
    }    
    
    /// <summary>Additional OCSP responses for chain validation.</summary>
    [Description("Additional OCSP responses for chain validation.")]
    [Category("POP3Client")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Browsable(false)]
    public OCSPResponseList KnownOCSPs { 
      // Wraps the session's OCSP response list on read; on write it passes the underlying
      // Core.OcspResponseList, or null.
      get {
        try {
          Core.OcspResponseList val = this.obj.GetKnownOcsps();
          return (val != null) ? new OCSPResponseList(val, false, 0) : null;
        }
        catch (Core.SecureBlackboxErrorBase _ex) {
          throw new SecureBlackboxException(_ex);
        }
      }
      set {
        try {
          this.obj.SetKnownOcsps((value != null) ? (Core.OcspResponseList)value.GetUnderlyingObject() : null);
        }
        catch (Core.SecureBlackboxErrorBase _ex) {
          throw new SecureBlackboxException(_ex);
        }
      }
    }    
    
    
    /// <summary>Contains an e-mail message downloaded with ReceiveMessage call.</summary>
    [Description("Contains an e-mail message downloaded with ReceiveMessage call.")]
    [Category("POP3Client")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [ReadOnly(true)]
    [Browsable(false)]
    public MailMessage Message { 
      // Each read builds a new MailMessage around the Core.MimeMessage returned by the session's
      // GetCertificate(); when that returns null the property is null.
      get {
        try {
          Core.MimeMessage val = this.obj.GetCertificate();
          return (val != null) ? new MailMessage(val) : null;
        }
        catch (Core.SecureBlackboxErrorBase _ex) {
          throw new SecureBlackboxPOP3ClientException(_ex);
        }
      }
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    bool ShouldSerializeMessage() {
      return false;
    }
    
    
    /// <summary>Populates a list of messages available on the server.</summary>
    [Description("Populates a list of messages available on the server.")]
    [Category("POP3Client")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Browsable(false)]
    public POP3MessageInfoList Messages { 
      // Passes true as the second wrapper argument, where the writable lists pass false. The list
      // is read from the session, which ListMessages refreshes through RefreshMessageList.
      get {
        try {
          Core.EntryCollection val = this.obj.GetMessages();
          return (val != null) ? new POP3MessageInfoList(val, true, 0) : null;
        }
        catch (Core.SecureBlackboxErrorBase _ex) {
          throw new SecureBlackboxException(_ex);
        }
      }
    }    
    
    /// <summary>The proxy server settings.</summary>
    [Description("The proxy server settings.")]
    [Category("POP3Client")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Browsable(true)]
    [ReadOnly(true)]
    public ProxySettings Proxy { 
      // Wraps the session's proxy options on each read; settings are changed through the returned
      // wrapper.
      get {
        try {
          Core.ProxyOptions val = this.obj.GetProtocolSettings();
          return (val != null) ? new ProxySettings(val) : null;
        }
        catch (Core.SecureBlackboxErrorBase _ex) {
          throw new SecureBlackboxPOP3ClientException(_ex);
        }
      }
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    bool ShouldSerializeProxy() {
      return false;
    }
    
    
    /// <summary>Encapsulates information about the server.</summary>
    [Description("Encapsulates information about the server.")]
    [Category("POP3Client")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Browsable(true)]
    [ReadOnly(true)]
    public POP3ServerInfo ServerInfo { 
      // Wraps the session's server-state tracker on each read.
      get {
        try {
          Core.Pop3ServerState val = this.obj.GetTracker();
          return (val != null) ? new POP3ServerInfo(val) : null;
        }
        catch (Core.SecureBlackboxErrorBase _ex) {
          throw new SecureBlackboxPOP3ClientException(_ex);
        }
      }
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    bool ShouldSerializeServerInfo() {
      return false;
    }
    
    
    /// <summary>Manages network connection settings.</summary>
    [Description("Manages network connection settings.")]
    [Category("POP3Client")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Browsable(true)]
    [ReadOnly(true)]
    public SocketSettings SocketSettings { 
      // Wraps the session's socket settings store on each read.
      get {
        try {
          Core.SocketSettingsStore val = this.obj.GetSocketSettings();
          return (val != null) ? new SocketSettings(val) : null;
        }
        catch (Core.SecureBlackboxErrorBase _ex) {
          throw new SecureBlackboxPOP3ClientException(_ex);
        }
      }
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    bool ShouldSerializeSocketSettings() {
      return false;
    }
    
    
    /// <summary>The TLS client certificate chain.</summary>
    [Description("The TLS client certificate chain.")]
    [Category("POP3Client")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Browsable(false)]
    public CertificateList TLSClientChain { 
      // Same wrap and unwrap scheme as BlockedCertificates, using the session's client chain.
      get {
        try {
          Core.CertificateList2 val = this.obj.GetClientChain();
          return (val != null) ? new CertificateList(val, false, 0) : null;
        }
        catch (Core.SecureBlackboxErrorBase _ex) {
          throw new SecureBlackboxException(_ex);
        }
      }
      set {
        try {
          this.obj.SetClientChain((value != null) ? (Core.CertificateList2)value.GetUnderlyingObject() : null);
        }
        catch (Core.SecureBlackboxErrorBase _ex) {
          throw new SecureBlackboxException(_ex);
        }
      }
    }    
    
    /// <summary>The TLS server's certificate chain.</summary>
    [Description("The TLS server's certificate chain.")]
    [Category("POP3Client")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Browsable(false)]
    public CertificateList TLSServerChain { 
      // Read-only, and like Messages it passes true as the second wrapper argument; the list comes
      // from the session's received certificates.
      get {
        try {
          Core.CertificateList2 val = this.obj.GetReceivedCertificates();
          return (val != null) ? new CertificateList(val, true, 0) : null;
        }
        catch (Core.SecureBlackboxErrorBase _ex) {
          throw new SecureBlackboxException(_ex);
        }
      }
    }    
    
    /// <summary>Manages TLS layer settings.</summary>
    [Description("Manages TLS layer settings.")]
    [Category("POP3Client")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Browsable(true)]
    [ReadOnly(true)]
    public TLSSettings TLSSettings { 
      // Wraps the session's TLS settings data on each read; changes go through the returned
      // wrapper.
      get {
        try {
          Core.TlsSettingsData val = this.obj.GetSessionSettings();
          return (val != null) ? new TLSSettings(val) : null;
        }
        catch (Core.SecureBlackboxErrorBase _ex) {
          throw new SecureBlackboxPOP3ClientException(_ex);
        }
      }
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    bool ShouldSerializeTLSSettings() {
      return false;
    }
    
    
    /// <summary>A list of trusted certificates for chain validation.</summary>
    [Description("A list of trusted certificates for chain validation.")]
    [Category("POP3Client")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Browsable(false)]
    public CertificateList TrustedCertificates { 
      // Same wrap and unwrap scheme as BlockedCertificates, using the session's trusted
      // certificate list.
      get {
        try {
          Core.CertificateList2 val = this.obj.GetTrustedCertificates();
          return (val != null) ? new CertificateList(val, false, 0) : null;
        }
        catch (Core.SecureBlackboxErrorBase _ex) {
          throw new SecureBlackboxException(_ex);
        }
      }
      set {
        try {
          this.obj.SetTrustedCertificates((value != null) ? (Core.CertificateList2)value.GetUnderlyingObject() : null);
        }
        catch (Core.SecureBlackboxErrorBase _ex) {
          throw new SecureBlackboxException(_ex);
        }
      }
    }    
    /// <summary>An OAuth 2.0 access token to authenticate to the server.</summary>
    [Description("An OAuth 2.0 access token to authenticate to the server.")]
    [Category("POP3Client")]
    [Browsable(true)]
    [DefaultValue("")]
    public string AccessToken {
      // Passes the token straight to and from the session; the constructor sets it to "" at start.
      get {
        try {
          return this.obj.GetAccessToken();
        } catch (Core.SecureBlackboxErrorBase _ex) {
          throw new SecureBlackboxPOP3ClientException(_ex);
        }
      }
      set {
        try {
          this.obj.SetAccessToken(value);
        } catch (Core.SecureBlackboxErrorBase _ex) {
          throw new SecureBlackboxPOP3ClientException(_ex);
        }
      }
    }
    /// <summary>Reserved.</summary>
    [Category("POP3Client")]
    [Browsable(true)]
    [Description("Reserved.")]
    [DefaultValue(false)]
    public bool FIPSMode {
      // Backed by the session's GetDirty/SetDirty pair; the constructor sets it to false, matching
      // the declared default.
      get {
        try {
          return this.obj.GetDirty();
        } catch (Core.SecureBlackboxErrorBase _ex) {
          throw new SecureBlackboxPOP3ClientException(_ex);
        }
      }
      set {
        try {
          this.obj.SetDirty(value);
        } catch (Core.SecureBlackboxErrorBase _ex) {
          throw new SecureBlackboxPOP3ClientException(_ex);
        }
      }
    }
    /// <summary>A password to authenticate to the POP3 server.</summary>
    [Description("A password to authenticate to the POP3 server.")]
    [Category("POP3Client")]
    [Browsable(true)]
    [DefaultValue("")]
    public string Password {
      // Passed straight to and from the session; the constructor sets it to "" at start.
      get {
        try {
          return this.obj.GetPassword();
        } catch (Core.SecureBlackboxErrorBase _ex) {
          throw new SecureBlackboxPOP3ClientException(_ex);
        }
      }
      set {
        try {
          this.obj.SetPassword(value);
        } catch (Core.SecureBlackboxErrorBase _ex) {
          throw new SecureBlackboxPOP3ClientException(_ex);
        }
      }
    }
    /// <summary>Contains the complete log of the last session.</summary>
    [Description("Contains the complete log of the last session.")]
    [Category("POP3Client")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [ReadOnly(true)]
    [Browsable(false)]
    [DefaultValue("")]
    public string SessionLog {
      // Read-only text taken from the session's GetLogText on each read.
      get {
        try {
          return this.obj.GetLogText();
        } catch (Core.SecureBlackboxErrorBase _ex) {
          throw new SecureBlackboxPOP3ClientException(_ex);
        }
      }
    }
    /// <summary>A username to authenticate to the POP3 server.</summary>
    [Description("A username to authenticate to the POP3 server.")]
    [Category("POP3Client")]
    [Browsable(true)]
    [DefaultValue("")]
    public string Username {
      // Passed straight to and from the session; the constructor sets it to "" at start.
      get {
        try {
          return this.obj.GetUserName();
        } catch (Core.SecureBlackboxErrorBase _ex) {
          throw new SecureBlackboxPOP3ClientException(_ex);
        }
      }
      set {
        try {
          this.obj.SetUserName(value);
        } catch (Core.SecureBlackboxErrorBase _ex) {
          throw new SecureBlackboxPOP3ClientException(_ex);
        }
      }
    }

    /// <summary>
    /// Runs the key check, then answers "NodeID" from NodeInfo without touching the session. Every
    /// other string goes to the session's HandleConfig. The comparison is exact and case-sensitive,
    /// so "nodeid" goes to the session.
    /// </summary>
    public string Config (string configurationString) {
      // The per-call key check used by every public method: it passes the stored rtk, which may be
      // null, and sets rtk_pass only after the check returns, so a throwing check leaves it false
      // and the next call checks again.
      if (!rtk_pass) {
        Core.RuntimeKeyStore.CheckRuntimeKey(303, typeof(POP3Client), this.rtk);
        rtk_pass = true;
      }
      
      if (configurationString == "NodeID")
        
          return NodeInfo.NodeIdentity.GetNodeId ();

      
      try {
        return this.obj.HandleConfig(configurationString);
      }
      catch (Core.SecureBlackboxErrorBase _ex) {
        throw new SecureBlackboxPOP3ClientException(_ex);
      }
    }

    /// <summary>
    /// Synchronous connect; errors from the session come back as SecureBlackboxPOP3ClientException
    /// on the caller's thread.
    /// </summary>
    public void Connect (string address, int port) {
      if (!rtk_pass) {
        Core.RuntimeKeyStore.CheckRuntimeKey(303, typeof(POP3Client), this.rtk);
        rtk_pass = true;
      }
      try {
        this.obj.Connect(address, port);
      }
      catch (Core.SecureBlackboxErrorBase _ex) {
        throw new SecureBlackboxPOP3ClientException(_ex);
      }
    }
    /// <summary>
    /// The key check and the busy check run on the caller's thread, so their exceptions are thrown
    /// directly and no task is created. Inside the task, a Core error is caught and reported only
    /// through ConnectCompleted, so the returned Task still completes normally.
    /// </summary>
    public Task ConnectAsync (string address, int port) { 
      if (!rtk_pass) {
        Core.RuntimeKeyStore.CheckRuntimeKey(303, typeof(POP3Client), this.rtk);
        rtk_pass = true;
      }
      // Only one async operation of any kind may run at a time; for example, calling PingAsync
      // while ConnectAsync is running throws here with the message naming ConnectAsync.
      if (!string.IsNullOrEmpty(asyncMethodName)) throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
      // Set before the task starts, so a second call made right after this one is already
      // rejected.
      asyncMethodName = "ConnectAsync";
      // The lambda captures address and port, so the values passed in are the ones used even if
      // the caller's variables change later.
      return Task.Factory.StartNew(() => {
      Core.SecureBlackboxErrorBase _ex = null;
      try { obj.Connect(address, port); }
      catch (Core.SecureBlackboxErrorBase _e) {
        _ex = _e;
      }
      finally {
        // Cleared before the completion event fires, so a ConnectCompleted handler may start the
        // next async operation itself.
        asyncMethodName = "";
      
        if (ConnectCompleted != null) {
          POP3ClientAsyncCompletedEventArgs args = new POP3ClientAsyncCompletedEventArgs();
          // Error code and description are filled only on failure; args from a successful run keep
          // the defaults of POP3ClientAsyncCompletedEventArgs.
          if (_ex != null) {
            args._ErrorCode = _ex.GetErrorCode();
            args._Description = _ex.GetDescription();
          }
          ConnectCompleted(this, args);
        }
      }
      }
    );
    }
    
    /// <summary>
    /// Forwards the message index to the session unchanged; this wrapper does no range check.
    /// </summary>
    public void DeleteMessage (int index) {
      if (!rtk_pass) {
        Core.RuntimeKeyStore.CheckRuntimeKey(303, typeof(POP3Client), this.rtk);
        rtk_pass = true;
      }
      try {
        this.obj.DeleteMessage(index);
      }
      catch (Core.SecureBlackboxErrorBase _ex) {
        throw new SecureBlackboxPOP3ClientException(_ex);
      }
    }
    /// <summary>
    /// Same async scheme as ConnectAsync; index is captured when the task is created and a Core
    /// error is reported only through DeleteMessageCompleted.
    /// </summary>
    public Task DeleteMessageAsync (int index) { 
      if (!rtk_pass) {
        Core.RuntimeKeyStore.CheckRuntimeKey(303, typeof(POP3Client), this.rtk);
        rtk_pass = true;
      }
      if (!string.IsNullOrEmpty(asyncMethodName)) throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
      asyncMethodName = "DeleteMessageAsync";
      return Task.Factory.StartNew(() => {
      Core.SecureBlackboxErrorBase _ex = null;
      try { obj.DeleteMessage(index); }
      catch (Core.SecureBlackboxErrorBase _e) {
        _ex = _e;
      }
      finally {
        asyncMethodName = "";
      
        if (DeleteMessageCompleted != null) {
          POP3ClientAsyncCompletedEventArgs args = new POP3ClientAsyncCompletedEventArgs();
          if (_ex != null) {
            args._ErrorCode = _ex.GetErrorCode();
            args._Description = _ex.GetDescription();
          }
          DeleteMessageCompleted(this, args);
        }
      }
      }
    );
    }
    
    /// <summary>
    /// Maps to the session's CloseSession.
    /// </summary>
    public void Disconnect () {
      if (!rtk_pass) {
        Core.RuntimeKeyStore.CheckRuntimeKey(303, typeof(POP3Client), this.rtk);
        rtk_pass = true;
      }
      try {
        this.obj.CloseSession();
      }
      catch (Core.SecureBlackboxErrorBase _ex) {
        throw new SecureBlackboxPOP3ClientException(_ex);
      }
    }
    /// <summary>
    /// Same async scheme as ConnectAsync, running CloseSession and reporting through
    /// DisconnectCompleted.
    /// </summary>
    public Task DisconnectAsync () { 
      if (!rtk_pass) {
        Core.RuntimeKeyStore.CheckRuntimeKey(303, typeof(POP3Client), this.rtk);
        rtk_pass = true;
      }
      if (!string.IsNullOrEmpty(asyncMethodName)) throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
      asyncMethodName = "DisconnectAsync";
      return Task.Factory.StartNew(() => {
      Core.SecureBlackboxErrorBase _ex = null;
      try { obj.CloseSession(); }
      catch (Core.SecureBlackboxErrorBase _e) {
        _ex = _e;
      }
      finally {
        asyncMethodName = "";
      
        if (DisconnectCompleted != null) {
          POP3ClientAsyncCompletedEventArgs args = new POP3ClientAsyncCompletedEventArgs();
          if (_ex != null) {
            args._ErrorCode = _ex.GetErrorCode();
            args._Description = _ex.GetDescription();
          }
          DisconnectCompleted(this, args);
        }
      }
      }
    );
    }
    
    /// <summary>
    /// Passes the action ID and parameters to the session and returns its string result; it has no
    /// async variant.
    /// </summary>
    public string DoAction (string actionID, string actionParams) {
      if (!rtk_pass) {
        Core.RuntimeKeyStore.CheckRuntimeKey(303, typeof(POP3Client), this.rtk);
        rtk_pass = true;
      }
      try {
        return this.obj.DoAction(actionID, actionParams);
      }
      catch (Core.SecureBlackboxErrorBase _ex) {
        throw new SecureBlackboxPOP3ClientException(_ex);
      }
    }


    /// <summary>
    /// Maps to the session's RefreshMessageList; the Messages property reads the list it fills.
    /// </summary>
    public void ListMessages () {
      if (!rtk_pass) {
        Core.RuntimeKeyStore.CheckRuntimeKey(303, typeof(POP3Client), this.rtk);
        rtk_pass = true;
      }
      try {
        this.obj.RefreshMessageList();
      }
      catch (Core.SecureBlackboxErrorBase _ex) {
        throw new SecureBlackboxPOP3ClientException(_ex);
      }
    }
    /// <summary>
    /// Same async scheme as ConnectAsync; Messages should be read after ListMessagesCompleted fires
    /// or the task completes.
    /// </summary>
    public Task ListMessagesAsync () { 
      if (!rtk_pass) {
        Core.RuntimeKeyStore.CheckRuntimeKey(303, typeof(POP3Client), this.rtk);
        rtk_pass = true;
      }
      if (!string.IsNullOrEmpty(asyncMethodName)) throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
      asyncMethodName = "ListMessagesAsync";
      return Task.Factory.StartNew(() => {
      Core.SecureBlackboxErrorBase _ex = null;
      try { obj.RefreshMessageList(); }
      catch (Core.SecureBlackboxErrorBase _e) {
        _ex = _e;
      }
      finally {
        asyncMethodName = "";
      
        if (ListMessagesCompleted != null) {
          POP3ClientAsyncCompletedEventArgs args = new POP3ClientAsyncCompletedEventArgs();
          if (_ex != null) {
            args._ErrorCode = _ex.GetErrorCode();
            args._Description = _ex.GetDescription();
          }
          ListMessagesCompleted(this, args);
        }
      }
      }
    );
    }
    
    /// <summary>
    /// Maps to the session's SendPing.
    /// </summary>
    public void Ping () {
      if (!rtk_pass) {
        Core.RuntimeKeyStore.CheckRuntimeKey(303, typeof(POP3Client), this.rtk);
        rtk_pass = true;
      }
      try {
        this.obj.SendPing();
      }
      catch (Core.SecureBlackboxErrorBase _ex) {
        throw new SecureBlackboxPOP3ClientException(_ex);
      }
    }
    /// <summary>
    /// Same async scheme as ConnectAsync, reporting through PingCompleted.
    /// </summary>
    public Task PingAsync () { 
      if (!rtk_pass) {
        Core.RuntimeKeyStore.CheckRuntimeKey(303, typeof(POP3Client), this.rtk);
        rtk_pass = true;
      }
      if (!string.IsNullOrEmpty(asyncMethodName)) throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
      asyncMethodName = "PingAsync";
      return Task.Factory.StartNew(() => {
      Core.SecureBlackboxErrorBase _ex = null;
      try { obj.SendPing(); }
      catch (Core.SecureBlackboxErrorBase _e) {
        _ex = _e;
      }
      finally {
        asyncMethodName = "";
      
        if (PingCompleted != null) {
          POP3ClientAsyncCompletedEventArgs args = new POP3ClientAsyncCompletedEventArgs();
          if (_ex != null) {
            args._ErrorCode = _ex.GetErrorCode();
            args._Description = _ex.GetDescription();
          }
          PingCompleted(this, args);
        }
      }
      }
    );
    }
    
    /// <summary>
    /// Returns the message bytes that the session's ReadMessage produces for the given index.
    /// </summary>
    public byte[] ReceiveBytes (int index) {
      if (!rtk_pass) {
        Core.RuntimeKeyStore.CheckRuntimeKey(303, typeof(POP3Client), this.rtk);
        rtk_pass = true;
      }
      try {
        return this.obj.ReadMessage(index);
      }
      catch (Core.SecureBlackboxErrorBase _ex) {
        throw new SecureBlackboxPOP3ClientException(_ex);
      }
    }
    /// <summary>
    /// The task's result is the message bytes, or null when a Core error was caught.
    /// ReceiveBytesCompleted is raised in the finally block before the lambda returns, so its
    /// handler runs before the task's result is set.
    /// </summary>
    public Task<byte[]> ReceiveBytesAsync (int index) { 
      if (!rtk_pass) {
        Core.RuntimeKeyStore.CheckRuntimeKey(303, typeof(POP3Client), this.rtk);
        rtk_pass = true;
      }
      if (!string.IsNullOrEmpty(asyncMethodName)) throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
      asyncMethodName = "ReceiveBytesAsync";
      return Task.Factory.StartNew(() => {
      Core.SecureBlackboxErrorBase _ex = null;
      byte[] _ret = null;
      try { _ret = obj.ReadMessage(index); }
      catch (Core.SecureBlackboxErrorBase _e) {
        _ex = _e;
      }
      finally {
        asyncMethodName = "";
      
        if (ReceiveBytesCompleted != null) {
          POP3ClientAsyncCompletedEventArgs args = new POP3ClientAsyncCompletedEventArgs();
          if (_ex != null) {
            args._ErrorCode = _ex.GetErrorCode();
            args._Description = _ex.GetDescription();
          }
          ReceiveBytesCompleted(this, args);
        }
      }
      // Reached after the finally block; _ret is still null when ReadMessage threw a Core error.
      return _ret;
      }
    );
    }
    
    /// <summary>
    /// Has the session's DownloadMessageTo write the message at index to the named file.
    /// </summary>
    public void ReceiveFile (int index, string fileName) {
      if (!rtk_pass) {
        Core.RuntimeKeyStore.CheckRuntimeKey(303, typeof(POP3Client), this.rtk);
        rtk_pass = true;
      }
      try {
        this.obj.DownloadMessageTo(index, fileName);
      }
      catch (Core.SecureBlackboxErrorBase _ex) {
        throw new SecureBlackboxPOP3ClientException(_ex);
      }
    }
    /// <summary>
    /// Same async scheme as ConnectAsync; fileName is captured when the task is created.
    /// </summary>
    public Task ReceiveFileAsync (int index, string fileName) { 
      if (!rtk_pass) {
        Core.RuntimeKeyStore.CheckRuntimeKey(303, typeof(POP3Client), this.rtk);
        rtk_pass = true;
      }
      if (!string.IsNullOrEmpty(asyncMethodName)) throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
      asyncMethodName = "ReceiveFileAsync";
      return Task.Factory.StartNew(() => {
      Core.SecureBlackboxErrorBase _ex = null;
      try { obj.DownloadMessageTo(index, fileName); }
      catch (Core.SecureBlackboxErrorBase _e) {
        _ex = _e;
      }
      finally {
        asyncMethodName = "";
      
        if (ReceiveFileCompleted != null) {
          POP3ClientAsyncCompletedEventArgs args = new POP3ClientAsyncCompletedEventArgs();
          if (_ex != null) {
            args._ErrorCode = _ex.GetErrorCode();
            args._Description = _ex.GetDescription();
          }
          ReceiveFileCompleted(this, args);
        }
      }
      }
    );
    }
    
    /// <summary>
    /// Maps to the session's SaveMessage; the Message property then wraps what the session returns
    /// from GetCertificate.
    /// </summary>
    public void ReceiveMessage (int index) {
      if (!rtk_pass) {
        Core.RuntimeKeyStore.CheckRuntimeKey(303, typeof(POP3Client), this.rtk);
        rtk_pass = true;
      }
      try {
        this.obj.SaveMessage(index);
      }
      catch (Core.SecureBlackboxErrorBase _ex) {
        throw new SecureBlackboxPOP3ClientException(_ex);
      }
    }
    /// <summary>
    /// Same async scheme as ConnectAsync, reporting through ReceiveMessageCompleted.
    /// </summary>
    public Task ReceiveMessageAsync (int index) { 
      if (!rtk_pass) {
        Core.RuntimeKeyStore.CheckRuntimeKey(303, typeof(POP3Client), this.rtk);
        rtk_pass = true;
      }
      if (!string.IsNullOrEmpty(asyncMethodName)) throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
      asyncMethodName = "ReceiveMessageAsync";
      return Task.Factory.StartNew(() => {
      Core.SecureBlackboxErrorBase _ex = null;
      try { obj.SaveMessage(index); }
      catch (Core.SecureBlackboxErrorBase _e) {
        _ex = _e;
      }
      finally {
        asyncMethodName = "";
      
        if (ReceiveMessageCompleted != null) {
          POP3ClientAsyncCompletedEventArgs args = new POP3ClientAsyncCompletedEventArgs();
          if (_ex != null) {
            args._ErrorCode = _ex.GetErrorCode();
            args._Description = _ex.GetDescription();
          }
          ReceiveMessageCompleted(this, args);
        }
      }
      }
    );
    }
    
    /// <summary>
    /// Has the session write the message at index into the caller's stream; this method neither
    /// creates nor disposes the stream.
    /// </summary>
    public void ReceiveStream (int index, System.IO.Stream stream) {
      if (!rtk_pass) {
        Core.RuntimeKeyStore.CheckRuntimeKey(303, typeof(POP3Client), this.rtk);
        rtk_pass = true;
      }
      try {
        this.obj.ReceiveMessageTo(index, stream);
      }
      catch (Core.SecureBlackboxErrorBase _ex) {
        throw new SecureBlackboxPOP3ClientException(_ex);
      }
    }
    /// <summary>
    /// The stream is captured by the task, so the caller must keep it open and unused until the
    /// task finishes or ReceiveStreamCompleted fires.
    /// </summary>
    public Task ReceiveStreamAsync (int index, System.IO.Stream stream) { 
      if (!rtk_pass) {
        Core.RuntimeKeyStore.CheckRuntimeKey(303, typeof(POP3Client), this.rtk);
        rtk_pass = true;
      }
      if (!string.IsNullOrEmpty(asyncMethodName)) throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
      asyncMethodName = "ReceiveStreamAsync";
      return Task.Factory.StartNew(() => {
      Core.SecureBlackboxErrorBase _ex = null;
      try { obj.ReceiveMessageTo(index, stream); }
      catch (Core.SecureBlackboxErrorBase _e) {
        _ex = _e;
      }
      finally {
        asyncMethodName = "";
      
        if (ReceiveStreamCompleted != null) {
          POP3ClientAsyncCompletedEventArgs args = new POP3ClientAsyncCompletedEventArgs();
          if (_ex != null) {
            args._ErrorCode = _ex.GetErrorCode();
            args._Description = _ex.GetDescription();
          }
          ReceiveStreamCompleted(this, args);
        }
      }
      }
    );
    }
    
    /// <summary>
    /// Forwards to the session's Reset; unlike most session operations it has no async variant.
    /// </summary>
    public void Reset () {
      if (!rtk_pass) {
        Core.RuntimeKeyStore.CheckRuntimeKey(303, typeof(POP3Client), this.rtk);
        rtk_pass = true;
      }
      try {
        this.obj.Reset();
      }
      catch (Core.SecureBlackboxErrorBase _ex) {
        throw new SecureBlackboxPOP3ClientException(_ex);
      }
    }

    /// <summary>
    /// Maps to the session's UndeleteAll, which takes no index.
    /// </summary>
    public void Undelete () {
      if (!rtk_pass) {
        Core.RuntimeKeyStore.CheckRuntimeKey(303, typeof(POP3Client), this.rtk);
        rtk_pass = true;
      }
      try {
        this.obj.UndeleteAll();
      }
      catch (Core.SecureBlackboxErrorBase _ex) {
        throw new SecureBlackboxPOP3ClientException(_ex);
      }
    }
    /// <summary>
    /// Same async scheme as ConnectAsync, reporting through UndeleteCompleted.
    /// </summary>
    public Task UndeleteAsync () { 
      if (!rtk_pass) {
        Core.RuntimeKeyStore.CheckRuntimeKey(303, typeof(POP3Client), this.rtk);
        rtk_pass = true;
      }
      if (!string.IsNullOrEmpty(asyncMethodName)) throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
      asyncMethodName = "UndeleteAsync";
      return Task.Factory.StartNew(() => {
      Core.SecureBlackboxErrorBase _ex = null;
      try { obj.UndeleteAll(); }
      catch (Core.SecureBlackboxErrorBase _e) {
        _ex = _e;
      }
      finally {
        asyncMethodName = "";
      
        if (UndeleteCompleted != null) {
          POP3ClientAsyncCompletedEventArgs args = new POP3ClientAsyncCompletedEventArgs();
          if (_ex != null) {
            args._ErrorCode = _ex.GetErrorCode();
            args._Description = _ex.GetDescription();
          }
          UndeleteCompleted(this, args);
        }
      }
      }
    );
    }

    /// <summary>
    /// Handler signatures for the public events; every raise site in this class passes this
    /// instance as sender.
    /// </summary>
    public delegate void OnAuthFailedHandler(object sender, POP3ClientAuthFailedEventArgs e);
    public delegate void OnAuthStartHandler(object sender, POP3ClientAuthStartEventArgs e);
    public delegate void OnAuthSucceededHandler(object sender, POP3ClientAuthSucceededEventArgs e);
    public delegate void OnCommandHandler(object sender, POP3ClientCommandEventArgs e);
    public delegate void OnCommandReplyDataHandler(object sender, POP3ClientCommandReplyDataEventArgs e);
    public delegate void OnCommandReplyHandler(object sender, POP3ClientCommandReplyEventArgs e);
    /// <summary>
    /// All *Completed delegates share POP3ClientAsyncCompletedEventArgs, so a single handler method
    /// can serve several async operations.
    /// </summary>
    public delegate void OnConnectCompletedHandler(object sender, POP3ClientAsyncCompletedEventArgs e);
    public delegate void OnDeleteMessageCompletedHandler(object sender, POP3ClientAsyncCompletedEventArgs e);
    public delegate void OnDisconnectCompletedHandler(object sender, POP3ClientAsyncCompletedEventArgs e);
    public delegate void OnErrorHandler(object sender, POP3ClientErrorEventArgs e);
    public delegate void OnExternalSignHandler(object sender, POP3ClientExternalSignEventArgs e);
    public delegate void OnListMessagesCompletedHandler(object sender, POP3ClientAsyncCompletedEventArgs e);
    public delegate void OnNotificationHandler(object sender, POP3ClientNotificationEventArgs e);
    public delegate void OnPingCompletedHandler(object sender, POP3ClientAsyncCompletedEventArgs e);
    public delegate void OnProgressHandler(object sender, POP3ClientProgressEventArgs e);
    public delegate void OnReceiveBytesCompletedHandler(object sender, POP3ClientAsyncCompletedEventArgs e);
    public delegate void OnReceiveFileCompletedHandler(object sender, POP3ClientAsyncCompletedEventArgs e);
    public delegate void OnReceiveMessageCompletedHandler(object sender, POP3ClientAsyncCompletedEventArgs e);
    public delegate void OnReceiveStreamCompletedHandler(object sender, POP3ClientAsyncCompletedEventArgs e);
    public delegate void OnSupercoreInterceptHandler(object sender, POP3ClientSupercoreInterceptEventArgs e);
    public delegate void OnTLSCertNeededHandler(object sender, POP3ClientTLSCertNeededEventArgs e);
    public delegate void OnTLSCertValidateHandler(object sender, POP3ClientTLSCertValidateEventArgs e);
    public delegate void OnTLSEstablishedHandler(object sender, POP3ClientTLSEstablishedEventArgs e);
    public delegate void OnTLSHandshakeHandler(object sender, POP3ClientTLSHandshakeEventArgs e);
    public delegate void OnTLSPSKHandler(object sender, POP3ClientTLSPSKEventArgs e);
    public delegate void OnTLSShutdownHandler(object sender, POP3ClientTLSShutdownEventArgs e);
    public delegate void OnUndeleteCompletedHandler(object sender, POP3ClientAsyncCompletedEventArgs e);

  }
}
