/*
 * Wraps an inner HttpWebSocketClient in a component-model class. Its settings become properties,
 * its operations become blocking methods and Task-based methods, and its callbacks become .NET
 * events. The constructor builds the inner object with this instance and a private lock object,
 * and it may settle the runtime key check up front. Otherwise every public method runs that check
 * on first use, guarded by the rtk_pass flag. Inner library errors are rethrown as wrapper
 * exceptions, while exceptions from user event handlers are caught, reported through OnError and
 * stored on the inner object. The four Async methods share one asyncMethodName slot, so only one
 * of them may be pending at a time.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using Neo;
using Core;

namespace nsoftware.SecureBlackbox {
  /// <summary>
  /// Implements the three event interfaces, so the instance handed to the inner object can serve as
  /// its callback target. The public Fire methods carry EditorBrowsable(Never), which hides them
  /// from IntelliSense while leaving them callable.
  /// </summary>
  public class WebSocketClient : IDisposable, IWebSocketEvents, ITlsEvents2, ISupercoreEvents {
    #region Member fields

    /// <summary>
    /// The inner object that does the protocol work; almost every property and method below
    /// forwards to it and translates its errors.
    /// </summary>
    private HttpWebSocketClient obj;
    /// <summary>
    /// Per-instance lock object passed to the inner object's constructor; this class itself never
    /// locks on it.
    /// </summary>
    private object syncObj;
    private static readonly object licenseManagerLock = new object();
    /// <summary>
    /// Static context shared by all instances; GetHttpContext prefers it over the fallback.
    /// </summary>
    private static object httpCtx = null;

    /// <summary>
    /// Name of the pending Async method, or empty when none is running. Each Async method refuses
    /// to start while it is non-empty, and each clears it in its task's finally block.
    /// </summary>
    private string asyncMethodName = "";
    /// <summary>
    /// True once the runtime key is accepted or FeatureFlags reports support. While it is false,
    /// each public method calls CheckRuntimeKey before doing work, and it sets the flag only after
    /// that call returns.
    /// </summary>
    private bool rtk_pass;

    /// <summary>
    /// Owned license object; MyDispose disposes it and resets it to null, so a repeated dispose
    /// skips it.
    /// </summary>
    private License _license = null;

    #endregion

    #region Context and cloning functions
    /// <summary>
    /// Fallback for GetHttpContext; it always returns null here.
    /// </summary>
    static object GetHttpContextBase() {
      return null;
    }

    /// <summary>
    /// Returns the shared httpCtx when set, otherwise the fallback; any exception from either path
    /// yields null instead of propagating.
    /// </summary>
    static object GetHttpContext() {
      try {
        return httpCtx ?? GetHttpContextBase();
      } catch {
        return null;
      }
    }
    #endregion

    #region Constructor/destructor
    /// <summary>
    /// No container and no runtime key, so the key check waits for the first method call unless
    /// FeatureFlags reports support.
    /// </summary>
    public WebSocketClient() : this((IContainer)null, (string)null) {
    }
    /// <summary>
    /// Supplies a runtime key up front, so the main constructor can check it immediately.
    /// </summary>
    public WebSocketClient(string rtk) : this((IContainer)null, rtk) {
    }

    /// <summary>
    /// Registers with a designer container and postpones the key check, as the parameterless form
    /// does.
    /// </summary>
    public WebSocketClient(IContainer container) : this(container, (string)null) {
    }

    /// <summary>
    /// Main constructor that every other overload chains to.
    /// </summary>
    public WebSocketClient(IContainer container, string rtk) {
      // Adds a ContainerHandle wrapping this instance so the container can track it; skipped when
      // no container is given.
      if (container != null) container.Add(new ContainerHandle(this));
      Neo.NeoOuterLayerEndpoint.ConnectToSupercore();
      // Library errors raised while the inner object is built and configured are swallowed, so
      // construction continues into the key logic below.
      try {
              syncObj = new object();
              // The inner object receives this instance, which implements the event interfaces the
              // Fire methods belong to, together with the fresh lock object.
              obj = new HttpWebSocketClient(this, syncObj);
        // Starts with no HTTP authentication types and the flag exposed as FIPSMode cleared,
        // matching the DefaultValue attributes on AuthTypes and FIPSMode.
        obj.SetAuthFlags(0);
        obj.SetDirty(false);
      }
      catch (SecureBlackboxErrorBase) {
      }
      // When FeatureFlags reports support, the instance is marked as passed and returns early, so
      // a supplied key is neither stored nor checked.
      if (FeatureFlags.IsSupported())
      {
        rtk_pass = true;
        return;
      }
      // With a key, the constructor stores it, checks it, and only after the check returns marks
      // the instance as passed and hands the key to the outer layer. With null, rtk_pass stays
      // false, and the first public method runs the check with whatever rtk holds by then.
      if (rtk != null)
      {
        this.rtk = rtk;
        RuntimeKeyStore.CheckRuntimeKey(880, typeof(WebSocketClient), rtk);
        rtk_pass = true;
        Neo.NeoOuterLayerEndpoint.SetRtk(rtk);
      }
    }
    /// <summary>
    /// Field initializers run before any constructor body. This null therefore does not overwrite a
    /// key the constructor stores, even though the field is declared after the constructor.
    /// </summary>
    private string rtk = null;
    
    /// <summary>
    /// Releases the license object and then the inner object; obj is disposed but keeps its
    /// reference.
    /// </summary>
    private void MyDispose() {
      if (_license != null) {
        _license.Dispose();
        _license = null;
      }
      if (obj != null) {
        obj.Dispose();
      }
    }

    /// <summary>
    /// Standard dispose pattern: only the disposing path releases anything, so a call with false
    /// does nothing here.
    /// </summary>
    protected virtual void Dispose(bool disposing) {
      if (disposing) {
        MyDispose();
      }
    }

    /// <summary>
    /// Releases unmanaged and - optionally - managed resources.
    /// </summary>
    public void Dispose() {
      // Runs the managed cleanup, then tells the runtime not to call a finalizer for this
      // instance.
      Dispose(true);
      GC.SuppressFinalize(this);
    }
    #endregion

    #region Properties

    /// <summary>
    /// Runtime license key (derived automatically from the development license).
    /// </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [DefaultValue("")]
    [Browsable(false)]
    [Description("Runtime license key (derived automatically from the development license).")]
    [Category("WebSocketClient")]
    public string RuntimeLicense
    {
      get {
        // A non-empty cached key is returned as it is, without consulting the key store.
        if (rtk != null && rtk.Length > 0) return rtk;

        // retrieve the corresponding runtime license
        try {
          // retVal only fills the ref slot of GetRuntimeKey and is not read afterwards. Any
          // exception from the store is swallowed, and rtk keeps its previous value.
          int retVal = 0;
          rtk = RuntimeKeyStore.GetRuntimeKey(880, typeof(WebSocketClient), ref retVal);
        }
        catch (Exception) {
        }

        // Only a non-empty key is pushed to the outer layer, and a null result reaches callers as
        // the empty string.
        if (!string.IsNullOrEmpty(rtk)){
          Neo.NeoOuterLayerEndpoint.SetRtk(rtk);
        }
        return (rtk != null) ? rtk : "";
      }
      set
      {
        // The literal "-" clears the key: rtk becomes null and the outer layer gets an empty key,
        // so the next get queries the key store again.
        if (value == "-")
        {
          rtk = null;
          Neo.NeoOuterLayerEndpoint.SetRtk("");
          return;
        }
        // Null or empty values are ignored and leave the current key unchanged; any other value
        // replaces it and is pushed to the outer layer.
        if (value != null && value.Length > 0)
        {
          rtk = value;
          Neo.NeoOuterLayerEndpoint.SetRtk(rtk);
        }
      }
    }
    #endregion

    #region Events

    /// <summary>
    /// Passes a received chunk of binary data to the application.
    /// </summary>
    [Description("Passes a received chunk of binary data to the application.")]
    public event OnBinaryDataHandler OnBinaryData;

    /// <summary>
    /// Each event has its own delegate type and EventArgs class. The Fire methods raise the On
    /// events, and the Async methods raise the Completed events.
    /// </summary>
    public delegate void OnBinaryDataHandler(object sender, WebSocketClientBinaryDataEventArgs e);

    /// <summary>
    /// Allows to work with underlying SBB component.
    /// </summary>
    [Description("Allows to work with underlying SBB component.")]
    public event OnSupercoreInterceptHandler OnSupercoreIntercept;

    public delegate void OnSupercoreInterceptHandler(object sender, WebSocketClientSupercoreInterceptEventArgs e);

    /// <summary>
    /// Reports the setup of the connection.
    /// </summary>
    [Description("Reports the setup of the connection.")]
    public event OnConnectHandler OnConnect;

    public delegate void OnConnectHandler(object sender, WebSocketClientConnectEventArgs e);

    /// <summary>
    /// Notifies the application of websocket disconnection.
    /// </summary>
    [Description("Notifies the application of websocket disconnection.")]
    public event OnDisconnectHandler OnDisconnect;

    public delegate void OnDisconnectHandler(object sender, WebSocketClientDisconnectEventArgs e);

    /// <summary>
    /// Information about errors during data delivery.
    /// </summary>
    [Description("Information about errors during data delivery.")]
    public event OnErrorHandler OnError;

    public delegate void OnErrorHandler(object sender, WebSocketClientErrorEventArgs e);

    /// <summary>
    /// Handles remote or external signing initiated by the SignExternal method or other source.
    /// </summary>
    [Description("Handles remote or external signing initiated by the SignExternal method or other source.")]
    public event OnExternalSignHandler OnExternalSign;

    public delegate void OnExternalSignHandler(object sender, WebSocketClientExternalSignEventArgs e);

    /// <summary>
    /// Reports a response to a keep-alive message.
    /// </summary>
    [Description("Reports a response to a keep-alive message.")]
    public event OnKeepAliveResponseHandler OnKeepAliveResponse;

    public delegate void OnKeepAliveResponseHandler(object sender, WebSocketClientKeepAliveResponseEventArgs e);

    /// <summary>
    /// This event notifies the application about an underlying control flow event.
    /// </summary>
    [Description("This event notifies the application about an underlying control flow event.")]
    public event OnNotificationHandler OnNotification;

    public delegate void OnNotificationHandler(object sender, WebSocketClientNotificationEventArgs e);

    /// <summary>
    /// Passes a received chunk of text data to the application.
    /// </summary>
    [Description("Passes a received chunk of text data to the application.")]
    public event OnTextDataHandler OnTextData;

    public delegate void OnTextDataHandler(object sender, WebSocketClientTextDataEventArgs e);

    /// <summary>
    /// Fires when a remote TLS party requests a client certificate.
    /// </summary>
    [Description("Fires when a remote TLS party requests a client certificate.")]
    public event OnTLSCertNeededHandler OnTLSCertNeeded;

    public delegate void OnTLSCertNeededHandler(object sender, WebSocketClientTLSCertNeededEventArgs e);

    /// <summary>
    /// This event is fired upon receipt of the TLS server's certificate, allowing the user to control its acceptance.
    /// </summary>
    [Description("This event is fired upon receipt of the TLS server's certificate, allowing the user to control its acceptance.")]
    public event OnTLSCertValidateHandler OnTLSCertValidate;

    public delegate void OnTLSCertValidateHandler(object sender, WebSocketClientTLSCertValidateEventArgs e);

    /// <summary>
    /// Fires when a TLS handshake with Host successfully completes.
    /// </summary>
    [Description("Fires when a TLS handshake with Host successfully completes.")]
    public event OnTLSEstablishedHandler OnTLSEstablished;

    public delegate void OnTLSEstablishedHandler(object sender, WebSocketClientTLSEstablishedEventArgs e);

    /// <summary>
    /// Fires when a new TLS handshake is initiated, before the handshake commences.
    /// </summary>
    [Description("Fires when a new TLS handshake is initiated, before the handshake commences.")]
    public event OnTLSHandshakeHandler OnTLSHandshake;

    public delegate void OnTLSHandshakeHandler(object sender, WebSocketClientTLSHandshakeEventArgs e);

    /// <summary>
    /// Notifies the application about the PSK key exchange.
    /// </summary>
    [Description("Notifies the application about the PSK key exchange.")]
    public event OnTLSPSKHandler OnTLSPSK;

    public delegate void OnTLSPSKHandler(object sender, WebSocketClientTLSPSKEventArgs e);

    /// <summary>
    /// Reports the graceful closure of a TLS connection.
    /// </summary>
    [Description("Reports the graceful closure of a TLS connection.")]
    public event OnTLSShutdownHandler OnTLSShutdown;

    public delegate void OnTLSShutdownHandler(object sender, WebSocketClientTLSShutdownEventArgs e);

    
    /// <summary>
    /// Raised from inside the ConnectAsync task when it finishes. Subscribing also changes how
    /// failures surface: with a handler, the error goes into the event args instead of faulting the
    /// task.
    /// </summary>
    public event OnConnectCompletedHandler ConnectCompleted;

    public delegate void OnConnectCompletedHandler(object sender, WebSocketClientAsyncCompletedEventArgs e);

    
    /// <summary>
    /// Same contract as ConnectCompleted, for DisconnectAsync.
    /// </summary>
    public event OnDisconnectCompletedHandler DisconnectCompleted;

    public delegate void OnDisconnectCompletedHandler(object sender, WebSocketClientAsyncCompletedEventArgs e);

    
    /// <summary>
    /// Same contract as ConnectCompleted, for SendDataAsync.
    /// </summary>
    public event OnSendDataCompletedHandler SendDataCompleted;

    public delegate void OnSendDataCompletedHandler(object sender, WebSocketClientAsyncCompletedEventArgs e);

    
    /// <summary>
    /// Same contract as ConnectCompleted, for SendTextAsync.
    /// </summary>
    public event OnSendTextCompletedHandler SendTextCompleted;

    public delegate void OnSendTextCompletedHandler(object sender, WebSocketClientAsyncCompletedEventArgs e);

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    [Description("Gets or sets an object that can be used to synchronize access to this component.")]
    public object SyncRoot { 
      // The inner object keeps the synchronization object as its context; no field of this class
      // holds it.
      get { return obj.GetContext(); }
      set { obj.SetContext(value); }
    }


    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireSupercoreIntercept(int opId, string id, object sbbObj) {
      if (OnSupercoreIntercept != null) {
        WebSocketClientSupercoreInterceptEventArgs e = new WebSocketClientSupercoreInterceptEventArgs();
        // Every Fire method sets Charset from the inner object's name before raising its event;
        // the OnError args built inside catch blocks do not set it.
        e.Charset = obj.GetName();
        e._opId = opId;
        e._id = id;
        e._obj = sbbObj;
        // Handler exceptions never leave a Fire method. Each one is wrapped with error code -1,
        // reported to OnError when someone subscribes, and stored on the inner object with
        // SetError.
        try {
          OnSupercoreIntercept(this, e);
        } catch (Exception ex) {
          // For a handler that throws with the message "boom", the description becomes this fixed
          // prefix followed by "boom".
          SecureBlackboxErrorBase _ex = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + ex.Message);
          // These error args carry only the code and description, and Fatal and Remote keep their
          // defaults.
          if (OnError != null) {
            WebSocketClientErrorEventArgs errArgs = new WebSocketClientErrorEventArgs();
            errArgs._ErrorCode = _ex.GetErrorCode();
            errArgs._Description = _ex.GetDescription();
            OnError(this, errArgs);
          }
          // SetError runs whether or not OnError is subscribed.
          obj.SetError(_ex);
        }
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireBinaryData(byte[] buffer, bool last) {
      if (OnBinaryData != null) {
        WebSocketClientBinaryDataEventArgs e = new WebSocketClientBinaryDataEventArgs();
        e.Charset = obj.GetName();
        // The cast is only a type conversion, so the handler sees the caller's array itself, not a
        // copy.
        e._Buffer = (byte[])(buffer);
        e._Last = last;
        try {
          OnBinaryData(this, e);
        } catch (Exception ex) {
          SecureBlackboxErrorBase _ex = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the BinaryData event handler: " + ex.Message);
          if (OnError != null) {
            WebSocketClientErrorEventArgs errArgs = new WebSocketClientErrorEventArgs();
            errArgs._ErrorCode = _ex.GetErrorCode();
            errArgs._Description = _ex.GetDescription();
            OnError(this, errArgs);
          }
          obj.SetError(_ex);
        }
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireConnect(string key, string subProtocol, string extensions) {
      if (OnConnect != null) {
        WebSocketClientConnectEventArgs e = new WebSocketClientConnectEventArgs();
        e.Charset = obj.GetName();
        e._Key = key;
        e._SubProtocol = subProtocol;
        e._Extensions = extensions;
        try {
          OnConnect(this, e);
        } catch (Exception ex) {
          SecureBlackboxErrorBase _ex = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the Connect event handler: " + ex.Message);
          if (OnError != null) {
            WebSocketClientErrorEventArgs errArgs = new WebSocketClientErrorEventArgs();
            errArgs._ErrorCode = _ex.GetErrorCode();
            errArgs._Description = _ex.GetDescription();
            OnError(this, errArgs);
          }
          obj.SetError(_ex);
        }
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireDisconnect() {
      if (OnDisconnect != null) {
        WebSocketClientDisconnectEventArgs e = new WebSocketClientDisconnectEventArgs();
        e.Charset = obj.GetName();
        try {
          OnDisconnect(this, e);
        } catch (Exception ex) {
          SecureBlackboxErrorBase _ex = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the Disconnect event handler: " + ex.Message);
          if (OnError != null) {
            WebSocketClientErrorEventArgs errArgs = new WebSocketClientErrorEventArgs();
            errArgs._ErrorCode = _ex.GetErrorCode();
            errArgs._Description = _ex.GetDescription();
            OnError(this, errArgs);
          }
          obj.SetError(_ex);
        }
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireError(int errorCode, bool fatal, bool remote, string description) {
      if (OnError != null) {
        WebSocketClientErrorEventArgs e = new WebSocketClientErrorEventArgs();
        e.Charset = obj.GetName();
        e._ErrorCode = errorCode;
        // Fatal and remote are filled from the caller only here; error args built in the other
        // catch blocks leave them unset.
        e._Fatal = fatal;
        e._Remote = remote;
        e._Description = description;
        try {
          OnError(this, e);
        } catch (Exception ex) {
          SecureBlackboxErrorBase _ex = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
          obj.SetError(_ex);
        }
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireExternalSign(string operationId, string hashAlgorithm, string pars, string data, string[] signedData) {
      if (OnExternalSign != null) {
        WebSocketClientExternalSignEventArgs e = new WebSocketClientExternalSignEventArgs();
        e.Charset = obj.GetName();
        e._OperationId = operationId;
        e._HashAlgorithm = hashAlgorithm;
        e._Pars = pars;
        e._Data = data;
        e._SignedData = signedData[0];
        try {
          OnExternalSign(this, e);
        } catch (Exception ex) {
          SecureBlackboxErrorBase _ex = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the ExternalSign event handler: " + ex.Message);
          if (OnError != null) {
            WebSocketClientErrorEventArgs errArgs = new WebSocketClientErrorEventArgs();
            errArgs._ErrorCode = _ex.GetErrorCode();
            errArgs._Description = _ex.GetDescription();
            OnError(this, errArgs);
          }
          obj.SetError(_ex);
        }
        // Copied back after the try/catch, so a handler that throws still returns whatever it set
        // before failing. With no subscriber, the array is left untouched.
        signedData[0] = e._SignedData;
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireKeepAliveResponse() {
      if (OnKeepAliveResponse != null) {
        WebSocketClientKeepAliveResponseEventArgs e = new WebSocketClientKeepAliveResponseEventArgs();
        e.Charset = obj.GetName();
        try {
          OnKeepAliveResponse(this, e);
        } catch (Exception ex) {
          SecureBlackboxErrorBase _ex = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the KeepAliveResponse event handler: " + ex.Message);
          if (OnError != null) {
            WebSocketClientErrorEventArgs errArgs = new WebSocketClientErrorEventArgs();
            errArgs._ErrorCode = _ex.GetErrorCode();
            errArgs._Description = _ex.GetDescription();
            OnError(this, errArgs);
          }
          obj.SetError(_ex);
        }
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireNotification(string eventID, string eventParam) {
      if (OnNotification != null) {
        WebSocketClientNotificationEventArgs e = new WebSocketClientNotificationEventArgs();
        e.Charset = obj.GetName();
        e._EventID = eventID;
        e._EventParam = eventParam;
        try {
          OnNotification(this, e);
        } catch (Exception ex) {
          SecureBlackboxErrorBase _ex = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the Notification event handler: " + ex.Message);
          if (OnError != null) {
            WebSocketClientErrorEventArgs errArgs = new WebSocketClientErrorEventArgs();
            errArgs._ErrorCode = _ex.GetErrorCode();
            errArgs._Description = _ex.GetDescription();
            OnError(this, errArgs);
          }
          obj.SetError(_ex);
        }
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireTextData(string text, bool last) {
      if (OnTextData != null) {
        WebSocketClientTextDataEventArgs e = new WebSocketClientTextDataEventArgs();
        e.Charset = obj.GetName();
        e._Text = text;
        e._Last = last;
        try {
          OnTextData(this, e);
        } catch (Exception ex) {
          SecureBlackboxErrorBase _ex = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the TextData event handler: " + ex.Message);
          if (OnError != null) {
            WebSocketClientErrorEventArgs errArgs = new WebSocketClientErrorEventArgs();
            errArgs._ErrorCode = _ex.GetErrorCode();
            errArgs._Description = _ex.GetDescription();
            OnError(this, errArgs);
          }
          obj.SetError(_ex);
        }
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireTLSCertNeeded(string host, string CANames) {
      if (OnTLSCertNeeded != null) {
        WebSocketClientTLSCertNeededEventArgs e = new WebSocketClientTLSCertNeededEventArgs();
        e.Charset = obj.GetName();
        e._Host = host;
        e._CANames = CANames;
        try {
          OnTLSCertNeeded(this, e);
        } catch (Exception ex) {
          SecureBlackboxErrorBase _ex = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the TLSCertNeeded event handler: " + ex.Message);
          if (OnError != null) {
            WebSocketClientErrorEventArgs errArgs = new WebSocketClientErrorEventArgs();
            errArgs._ErrorCode = _ex.GetErrorCode();
            errArgs._Description = _ex.GetDescription();
            OnError(this, errArgs);
          }
          obj.SetError(_ex);
        }
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireTLSCertValidate(string serverHost, string serverIP, bool[] accept) {
      if (OnTLSCertValidate != null) {
        WebSocketClientTLSCertValidateEventArgs e = new WebSocketClientTLSCertValidateEventArgs();
        e.Charset = obj.GetName();
        e._ServerHost = serverHost;
        e._ServerIP = serverIP;
        e._Accept = accept[0];
        try {
          OnTLSCertValidate(this, e);
        } catch (Exception ex) {
          SecureBlackboxErrorBase _ex = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the TLSCertValidate event handler: " + ex.Message);
          if (OnError != null) {
            WebSocketClientErrorEventArgs errArgs = new WebSocketClientErrorEventArgs();
            errArgs._ErrorCode = _ex.GetErrorCode();
            errArgs._Description = _ex.GetDescription();
            OnError(this, errArgs);
          }
          obj.SetError(_ex);
        }
        // Written back even when the handler threw; with no subscriber, accept[0] keeps the
        // caller's value.
        accept[0] = e._Accept;
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireTLSEstablished(string host, string version, string ciphersuite, byte[] connectionId, bool[] abort) {
      if (OnTLSEstablished != null) {
        WebSocketClientTLSEstablishedEventArgs e = new WebSocketClientTLSEstablishedEventArgs();
        e.Charset = obj.GetName();
        e._Host = host;
        e._Version = version;
        e._Ciphersuite = ciphersuite;
        // Like the buffer in FireBinaryData, the connection id array is shared with the caller,
        // not copied.
        e._ConnectionId = (byte[])(connectionId);
        e._Abort = abort[0];
        try {
          OnTLSEstablished(this, e);
        } catch (Exception ex) {
          SecureBlackboxErrorBase _ex = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the TLSEstablished event handler: " + ex.Message);
          if (OnError != null) {
            WebSocketClientErrorEventArgs errArgs = new WebSocketClientErrorEventArgs();
            errArgs._ErrorCode = _ex.GetErrorCode();
            errArgs._Description = _ex.GetDescription();
            OnError(this, errArgs);
          }
          obj.SetError(_ex);
        }
        // Same write-back rule as in FireTLSCertValidate, including after a handler exception.
        abort[0] = e._Abort;
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireTLSHandshake(string host, bool[] abort) {
      if (OnTLSHandshake != null) {
        WebSocketClientTLSHandshakeEventArgs e = new WebSocketClientTLSHandshakeEventArgs();
        e.Charset = obj.GetName();
        e._Host = host;
        e._Abort = abort[0];
        try {
          OnTLSHandshake(this, e);
        } catch (Exception ex) {
          SecureBlackboxErrorBase _ex = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the TLSHandshake event handler: " + ex.Message);
          if (OnError != null) {
            WebSocketClientErrorEventArgs errArgs = new WebSocketClientErrorEventArgs();
            errArgs._ErrorCode = _ex.GetErrorCode();
            errArgs._Description = _ex.GetDescription();
            OnError(this, errArgs);
          }
          obj.SetError(_ex);
        }
        abort[0] = e._Abort;
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireTLSPSK(string host, string hint) {
      if (OnTLSPSK != null) {
        WebSocketClientTLSPSKEventArgs e = new WebSocketClientTLSPSKEventArgs();
        e.Charset = obj.GetName();
        e._Host = host;
        e._Hint = hint;
        try {
          OnTLSPSK(this, e);
        } catch (Exception ex) {
          SecureBlackboxErrorBase _ex = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the TLSPSK event handler: " + ex.Message);
          if (OnError != null) {
            WebSocketClientErrorEventArgs errArgs = new WebSocketClientErrorEventArgs();
            errArgs._ErrorCode = _ex.GetErrorCode();
            errArgs._Description = _ex.GetDescription();
            OnError(this, errArgs);
          }
          obj.SetError(_ex);
        }
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireTLSShutdown(string host) {
      if (OnTLSShutdown != null) {
        WebSocketClientTLSShutdownEventArgs e = new WebSocketClientTLSShutdownEventArgs();
        e.Charset = obj.GetName();
        e._Host = host;
        try {
          OnTLSShutdown(this, e);
        } catch (Exception ex) {
          SecureBlackboxErrorBase _ex = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the TLSShutdown event handler: " + ex.Message);
          if (OnError != null) {
            WebSocketClientErrorEventArgs errArgs = new WebSocketClientErrorEventArgs();
            errArgs._ErrorCode = _ex.GetErrorCode();
            errArgs._Description = _ex.GetDescription();
            OnError(this, errArgs);
          }
          obj.SetError(_ex);
        }
      }
    }


    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Browsable(false)]
    [Description("The certificates that must be rejected as trust anchors.")]
    [Category("WebSocketClient")]
    public CertificateList BlockedCertificates {
      // Each read wraps the inner list in a new CertificateList, with false for the flag marked
      // cloned, so repeated reads give separate wrapper objects. A null from the inner object
      // stays null.
      get {
        try {
          CertificateList2 _ret = obj.GetBlockedCertificates();
          if (_ret == null) return null;
          return new CertificateList(_ret, false/*cloned*/, 0);
        }
        catch (SecureBlackboxErrorBase _ex) {
          // The certificate, CRL and OCSP list properties rethrow as SecureBlackboxException; the
          // other properties use SecureBlackboxWebSocketClientException.
          throw new SecureBlackboxException(_ex);
        }
      }
      set {
        try { 
          // A null value passes through as null. Any other value's underlying object is cast to
          // CertificateList2, and a wrapper over another type throws InvalidCastException.
          obj.SetBlockedCertificates(value == null ? null : (CertificateList2)value.GetUnderlyingObject());
        }
        catch (SecureBlackboxErrorBase _ex) {
          throw new SecureBlackboxException(_ex);
        }
      }
    }

    /// <summary>
    /// Returns the details of the underlying network connection.
    /// </summary>
    [Category("WebSocketClient")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [ReadOnly(true)]
    [Description("Returns the details of the underlying network connection.")]
    public TLSConnectionInfo ConnectionInfo
    {
      get
      {
        try {
          // Handshake details from the inner object, wrapped afresh on each read; null when the
          // inner object has none.
          ConnectionInfoCore _ret = obj.GetHandshakeInfo();
          return (_ret == null) ? null : new TLSConnectionInfo(_ret);
        }
        catch (SecureBlackboxErrorBase _ex) {
          throw new SecureBlackboxWebSocketClientException(_ex);
        }
      }
    }

    /// <summary>
    /// The component-model designer looks up ShouldSerialize methods by name, and returning false
    /// keeps this read-only value out of generated code.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeConnectionInfo() { return false; }

    /// <summary>
    /// Provides access to external signing and DC parameters.
    /// </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Category("WebSocketClient")]
    [Browsable(true)]
    [ReadOnly(true)]
    [Description("Provides access to external signing and DC parameters.")]
    public ExternalCrypto ExternalCrypto
    {
      get
      {
        try {
          // Read-only property: changes are made through the returned ExternalCrypto wrapper,
          // since there is no setter.
          ExternalCryptoSettings _ret = obj.GetSigningPolicy();
          return (_ret == null) ? null : new ExternalCrypto(_ret);
        }
        catch (SecureBlackboxErrorBase _ex) {
          throw new SecureBlackboxWebSocketClientException(_ex);
        }
      }
    }

    /// <summary>
    /// Kept out of designer-generated code, as ConnectionInfo is.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeExternalCrypto() { return false; }

    /// <summary>
    /// Additional certificates for chain validation.
    /// </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Category("WebSocketClient")]
    [Browsable(false)]
    [Description("Additional certificates for chain validation.")]
    public CertificateList KnownCertificates {
      get {
        try {
          // Same wrapping, null handling and cast rules as BlockedCertificates.
          CertificateList2 _ret = obj.GetKnownCertificates();
          if (_ret == null) return null;
          return new CertificateList(_ret, false/*cloned*/, 0);
        }
        catch (SecureBlackboxErrorBase _ex) {
          throw new SecureBlackboxException(_ex);
        }
      }
      set {
        try { 
          obj.SetKnownCertificates(value == null ? null : (CertificateList2)value.GetUnderlyingObject());
        }
        catch (SecureBlackboxErrorBase _ex) {
          throw new SecureBlackboxException(_ex);
        }
      }
    }

    /// <summary>
    /// Additional CRLs for chain validation.
    /// </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Category("WebSocketClient")]
    [Browsable(false)]
    [Description("Additional CRLs for chain validation.")]
    public CRLList KnownCRLs {
      get {
        try {
          // Same pattern, with CRLList wrapping CrlList; the setter casts back to CrlList.
          CrlList _ret = obj.GetKnownCrls();
          if (_ret == null) return null;
          return new CRLList(_ret, false/*cloned*/, 0);
        }
        catch (SecureBlackboxErrorBase _ex) {
          throw new SecureBlackboxException(_ex);
        }
      }
      set {
        try { 
          obj.SetKnownCrls(value == null ? null : (CrlList)value.GetUnderlyingObject());
        }
        catch (SecureBlackboxErrorBase _ex) {
          throw new SecureBlackboxException(_ex);
        }
      }
    }

    /// <summary>
    /// Additional OCSP responses for chain validation.
    /// </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Category("WebSocketClient")]
    [Browsable(false)]
    [Description("Additional OCSP responses for chain validation.")]
    public OCSPResponseList KnownOCSPs {
      get {
        try {
          // Same pattern, with OCSPResponseList wrapping OcspResponseList; the setter casts back
          // to OcspResponseList.
          OcspResponseList _ret = obj.GetKnownOcsps();
          if (_ret == null) return null;
          return new OCSPResponseList(_ret, false/*cloned*/, 0);
        }
        catch (SecureBlackboxErrorBase _ex) {
          throw new SecureBlackboxException(_ex);
        }
      }
      set {
        try { 
          obj.SetKnownOcsps(value == null ? null : (OcspResponseList)value.GetUnderlyingObject());
        }
        catch (SecureBlackboxErrorBase _ex) {
          throw new SecureBlackboxException(_ex);
        }
      }
    }

    /// <summary>
    /// The proxy server settings.
    /// </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Category("WebSocketClient")]
    [Browsable(true)]
    [ReadOnly(true)]
    [Description("The proxy server settings.")]
    public ProxySettings Proxy
    {
      get
      {
        try {
          // Wraps the inner protocol settings; proxy changes are made on the returned
          // ProxySettings, since the property has no setter.
          ProxyOptions _ret = obj.GetProtocolSettings();
          return (_ret == null) ? null : new ProxySettings(_ret);
        }
        catch (SecureBlackboxErrorBase _ex) {
          throw new SecureBlackboxWebSocketClientException(_ex);
        }
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeProxy() { return false; }

    /// <summary>
    /// Provides access to common HTTP request properties.
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Category("WebSocketClient")]
    [Description("Provides access to common HTTP request properties.")]
    public HTTPRequestParameters RequestParameters
    {
      get
      {
        try {
          // A fresh HTTPRequestParameters wrapper over the inner request holder on each read.
          RequestParameterStore _ret = obj.GetRequestHolder();
          return (_ret == null) ? null : new HTTPRequestParameters(_ret);
        }
        catch (SecureBlackboxErrorBase _ex) {
          throw new SecureBlackboxWebSocketClientException(_ex);
        }
      }
      set
      {
        try {
          // Unlike the list setters, this one unwraps with Unwrap rather than GetUnderlyingObject
          // plus a cast.
          obj.SetRequestHolder(value == null ? null : value.Unwrap());
        }
        catch (SecureBlackboxErrorBase _ex) {
          throw new SecureBlackboxWebSocketClientException(_ex);
        }
      }
    }

    /// <summary>
    /// Unlike the other ShouldSerialize methods, this one asks the designer to serialize whenever
    /// the getter returns non-null. Calling it runs the getter, which may throw.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeRequestParameters() { return (RequestParameters != null); }

    /// <summary>
    /// Manages network connection settings.
    /// </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Category("WebSocketClient")]
    [Browsable(true)]
    [ReadOnly(true)]
    [Description("Manages network connection settings.")]
    public SocketSettings SocketSettings
    {
      get
      {
        try {
          // A fresh SocketSettings wrapper over the inner socket settings on each read; there is
          // no setter.
          SocketSettingsStore _ret = obj.GetSocketSettings();
          return (_ret == null) ? null : new SocketSettings(_ret);
        }
        catch (SecureBlackboxErrorBase _ex) {
          throw new SecureBlackboxWebSocketClientException(_ex);
        }
      }
    }

    /// <summary>
    /// Kept out of designer-generated code, as Proxy is.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeSocketSettings() { return false; }

    /// <summary>
    /// The TLS client certificate chain.
    /// </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Category("WebSocketClient")]
    [Browsable(false)]
    [Description("The TLS client certificate chain.")]
    public CertificateList TLSClientChain {
      get {
        try {
          // Same wrapping, null handling and cast rules as BlockedCertificates, over the client
          // chain.
          CertificateList2 _ret = obj.GetClientChain();
          if (_ret == null) return null;
          return new CertificateList(_ret, false/*cloned*/, 0);
        }
        catch (SecureBlackboxErrorBase _ex) {
          throw new SecureBlackboxException(_ex);
        }
      }
      set {
        try { 
          obj.SetClientChain(value == null ? null : (CertificateList2)value.GetUnderlyingObject());
        }
        catch (SecureBlackboxErrorBase _ex) {
          throw new SecureBlackboxException(_ex);
        }
      }
    }

    /// <summary>
    /// The TLS server's certificate chain.
    /// </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Category("WebSocketClient")]
    [Browsable(false)]
    [Description("The TLS server's certificate chain.")]
    public CertificateList TLSServerChain {
      get {
        try {
          // The only list here built with true for the flag marked cloned, and the only one
          // without a setter.
          CertificateList2 _ret = obj.GetReceivedCertificates();
          if (_ret == null) return null;
          return new CertificateList(_ret, true/*cloned*/, 0);
        }
        catch (SecureBlackboxErrorBase _ex) {
          throw new SecureBlackboxException(_ex);
        }
      }
    }

    /// <summary>
    /// Manages TLS layer settings.
    /// </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Category("WebSocketClient")]
    [Browsable(true)]
    [ReadOnly(true)]
    [Description("Manages TLS layer settings.")]
    public TLSSettings TLSSettings
    {
      get
      {
        try {
          // A fresh TLSSettings wrapper over the inner session settings on each read; TLS changes
          // go through it.
          TlsSettingsData _ret = obj.GetSessionSettings();
          return (_ret == null) ? null : new TLSSettings(_ret);
        }
        catch (SecureBlackboxErrorBase _ex) {
          throw new SecureBlackboxWebSocketClientException(_ex);
        }
      }
    }

    /// <summary>
    /// Kept out of designer-generated code, as the other settings objects are.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeTLSSettings() { return false; }

    /// <summary>
    /// A list of trusted certificates for chain validation.
    /// </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Category("WebSocketClient")]
    [Browsable(false)]
    [Description("A list of trusted certificates for chain validation.")]
    public CertificateList TrustedCertificates {
      get {
        try {
          // Same wrapping, null handling and cast rules as BlockedCertificates.
          CertificateList2 _ret = obj.GetTrustedCertificates();
          if (_ret == null) return null;
          return new CertificateList(_ret, false/*cloned*/, 0);
        }
        catch (SecureBlackboxErrorBase _ex) {
          throw new SecureBlackboxException(_ex);
        }
      }
      set {
        try { 
          obj.SetTrustedCertificates(value == null ? null : (CertificateList2)value.GetUnderlyingObject());
        }
        catch (SecureBlackboxErrorBase _ex) {
          throw new SecureBlackboxException(_ex);
        }
      }
    }


    /// <summary>
    /// Defines allowed HTTP authentication types.
    /// </summary>
    [DefaultValue(0)]
    [Category("WebSocketClient")]
    [Browsable(true)]
    [Description("Defines allowed HTTP authentication types.")]
    public int AuthTypes {
      get { 
        try { 
          // Stored in the inner object's auth flags, which the constructor sets to 0; no range
          // check happens in this wrapper.
          return obj.GetAuthFlags();
        }
        catch (SecureBlackboxErrorBase _ex) {
          throw new SecureBlackboxWebSocketClientException(_ex);
        }
      }
      set {
        try { 
          obj.SetAuthFlags(value);
        }
        catch (SecureBlackboxErrorBase _ex) {
          throw new SecureBlackboxWebSocketClientException(_ex);
        }
      }
    }

    /// <summary>
    /// Indicates whether the connection is active.
    /// </summary>
    [DefaultValue(false)]
    [Category("WebSocketClient")]
    [Browsable(false)]
    [ReadOnly(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Description("Indicates whether the connection is active.")]
    public bool Connected {
      get { 
        try { 
          // Reads the inner object's live connection state on every access; nothing is cached
          // here.
          return obj.IsConnected();
        }
        catch (SecureBlackboxErrorBase _ex) {
          throw new SecureBlackboxWebSocketClientException(_ex);
        }
      }
    }

    /// <summary>
    /// Reserved.
    /// </summary>
    [DefaultValue(false)]
    [Category("WebSocketClient")]
    [Browsable(true)]
    [Description("Reserved.")]
    public bool FIPSMode {
      get { 
        try { 
          // Backed by the inner object's dirty flag through GetDirty and SetDirty; the constructor
          // clears it.
          return obj.GetDirty();
        }
        catch (SecureBlackboxErrorBase _ex) {
          throw new SecureBlackboxWebSocketClientException(_ex);
        }
      }
      set {
        try { 
          obj.SetDirty(value);
        }
        catch (SecureBlackboxErrorBase _ex) {
          throw new SecureBlackboxWebSocketClientException(_ex);
        }
      }
    }

    #endregion Properties

    #region Methods

public String Config(string configurationString) {
  // Key check shared by every public method. It runs only while rtk_pass is false and uses
  // whatever rtk holds, possibly null. The instance is marked as passed only if CheckRuntimeKey
  // returns normally, so a throwing check repeats on the next call.
  if(!rtk_pass){RuntimeKeyStore.CheckRuntimeKey(880, typeof(WebSocketClient), rtk);rtk_pass = true;}
  // The exact, case-sensitive string "NodeID" is answered from NodeInfo without reaching the inner
  // object; any other string, including null, goes to HandleConfig.
  if (configurationString == "NodeID")
  {
    return NodeInfo.NodeIdentity.GetNodeId();
  }
  try {
    return obj.HandleConfig(configurationString);
  }
  catch(SecureBlackboxErrorBase _ex) {
    throw new SecureBlackboxWebSocketClientException(_ex);
  }
}


/// <summary>
/// Blocking connect: library errors are rethrown wrapped, and other exception types pass through
/// unchanged.
/// </summary>
public void Connect(string address, string protocols) {
  if(!rtk_pass){RuntimeKeyStore.CheckRuntimeKey(880, typeof(WebSocketClient), rtk);rtk_pass = true;}
  try {
    obj.Connect(address, protocols);
  }
  catch(SecureBlackboxErrorBase _ex) {
    throw new SecureBlackboxWebSocketClientException(_ex);
  }
}


/// <summary>
/// Runs the same Connect call inside a task started with Task.Factory.StartNew.
/// </summary>
public Task ConnectAsync(string address, string protocols) {
  if(!rtk_pass){RuntimeKeyStore.CheckRuntimeKey(880, typeof(WebSocketClient), rtk);rtk_pass = true;}
  // Only one Async call may be pending per instance, so a second one of any kind throws before
  // starting. Example: calling SendTextAsync while ConnectAsync runs throws with ConnectAsync
  // named in the message.
  if (!String.IsNullOrEmpty(asyncMethodName))
    throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
  // Set before the task starts, so the guard holds from here until the task's finally block clears
  // it.
  asyncMethodName = "ConnectAsync";
  return Task.Factory.StartNew(() => {
    SecureBlackboxErrorBase _ex = null;
    try {
      obj.Connect(address, protocols);
    }
    catch (SecureBlackboxErrorBase e) {
      _ex = e;
      // With no ConnectCompleted subscriber, the error is rethrown wrapped and faults the returned
      // task. With a subscriber, it is reported only through the event, and the task completes
      // normally.
      if (ConnectCompleted == null) throw new SecureBlackboxWebSocketClientException(e);
    }
    finally {
      // Cleared first in finally, so a completion handler may start the next Async call. This runs
      // whether the call succeeded, failed or rethrew.
      asyncMethodName = "";
      if (ConnectCompleted != null) {
        WebSocketClientAsyncCompletedEventArgs e = new WebSocketClientAsyncCompletedEventArgs();
        // On success the args keep their defaults; on failure they carry the library error code
        // and description.
        if (_ex != null) {
          e._ErrorCode = _ex.GetErrorCode();
          e._Description = _ex.GetDescription();
        }
        // Raised from inside the task body, so it may run on a different thread from the one that
        // called ConnectAsync.
        ConnectCompleted(this, e);
      }
    }
  });
}


/// <summary>
/// Blocking disconnect with the same error wrapping as Connect.
/// </summary>
public void Disconnect() {
  if(!rtk_pass){RuntimeKeyStore.CheckRuntimeKey(880, typeof(WebSocketClient), rtk);rtk_pass = true;}
  try {
    obj.Disconnect();
  }
  catch(SecureBlackboxErrorBase _ex) {
    throw new SecureBlackboxWebSocketClientException(_ex);
  }
}


/// <summary>
/// Follows the ConnectAsync pattern with DisconnectCompleted. It shares the single asyncMethodName
/// slot, so it cannot overlap a pending connect or send.
/// </summary>
public Task DisconnectAsync() {
  if(!rtk_pass){RuntimeKeyStore.CheckRuntimeKey(880, typeof(WebSocketClient), rtk);rtk_pass = true;}
  if (!String.IsNullOrEmpty(asyncMethodName))
    throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
  asyncMethodName = "DisconnectAsync";
  return Task.Factory.StartNew(() => {
    SecureBlackboxErrorBase _ex = null;
    try {
      obj.Disconnect();
    }
    catch (SecureBlackboxErrorBase e) {
      _ex = e;
      if (DisconnectCompleted == null) throw new SecureBlackboxWebSocketClientException(e);
    }
    finally {
      asyncMethodName = "";
      if (DisconnectCompleted != null) {
        WebSocketClientAsyncCompletedEventArgs e = new WebSocketClientAsyncCompletedEventArgs();
        if (_ex != null) {
          e._ErrorCode = _ex.GetErrorCode();
          e._Description = _ex.GetDescription();
        }
        DisconnectCompleted(this, e);
      }
    }
  });
}


/// <summary>
/// Passes an action id and parameter string straight to the inner object and returns its string
/// result.
/// </summary>
public string DoAction(string actionID, string actionParams) {
  if(!rtk_pass){RuntimeKeyStore.CheckRuntimeKey(880, typeof(WebSocketClient), rtk);rtk_pass = true;}
  try {
    return obj.DoAction(actionID, actionParams);
  }
  catch(SecureBlackboxErrorBase _ex) {
    throw new SecureBlackboxWebSocketClientException(_ex);
  }
}


/// <summary>
/// Forwards to the inner object's Reset; rtk_pass and asyncMethodName in this wrapper are left as
/// they are.
/// </summary>
public void Reset() {
  if(!rtk_pass){RuntimeKeyStore.CheckRuntimeKey(880, typeof(WebSocketClient), rtk);rtk_pass = true;}
  try {
    obj.Reset();
  }
  catch(SecureBlackboxErrorBase _ex) {
    throw new SecureBlackboxWebSocketClientException(_ex);
  }
}


/// <summary>
/// Sends the buffer through the inner object. Null and empty buffers reach it unchecked, so how
/// they are handled is decided there.
/// </summary>
public void SendData(byte[] buffer) {
  if(!rtk_pass){RuntimeKeyStore.CheckRuntimeKey(880, typeof(WebSocketClient), rtk);rtk_pass = true;}
  try {
    obj.SendData(buffer);
  }
  catch(SecureBlackboxErrorBase _ex) {
    throw new SecureBlackboxWebSocketClientException(_ex);
  }
}


/// <summary>
/// The lambda captures the buffer reference, not a copy, so changing the array before the task runs
/// changes what is sent.
/// </summary>
public Task SendDataAsync(byte[] buffer) {
  if(!rtk_pass){RuntimeKeyStore.CheckRuntimeKey(880, typeof(WebSocketClient), rtk);rtk_pass = true;}
  if (!String.IsNullOrEmpty(asyncMethodName))
    throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
  asyncMethodName = "SendDataAsync";
  return Task.Factory.StartNew(() => {
    SecureBlackboxErrorBase _ex = null;
    try {
      obj.SendData(buffer);
    }
    catch (SecureBlackboxErrorBase e) {
      _ex = e;
      if (SendDataCompleted == null) throw new SecureBlackboxWebSocketClientException(e);
    }
    finally {
      asyncMethodName = "";
      if (SendDataCompleted != null) {
        WebSocketClientAsyncCompletedEventArgs e = new WebSocketClientAsyncCompletedEventArgs();
        if (_ex != null) {
          e._ErrorCode = _ex.GetErrorCode();
          e._Description = _ex.GetDescription();
        }
        SendDataCompleted(this, e);
      }
    }
  });
}


/// <summary>
/// Sends a keep-alive through the inner object's Ping method and returns nothing;
/// OnKeepAliveResponse is the event that reports responses.
/// </summary>
public void SendKeepAlive() {
  if(!rtk_pass){RuntimeKeyStore.CheckRuntimeKey(880, typeof(WebSocketClient), rtk);rtk_pass = true;}
  try {
    obj.Ping();
  }
  catch(SecureBlackboxErrorBase _ex) {
    throw new SecureBlackboxWebSocketClientException(_ex);
  }
}


/// <summary>
/// Blocking text send with the same error wrapping as the other methods.
/// </summary>
public void SendText(string text) {
  if(!rtk_pass){RuntimeKeyStore.CheckRuntimeKey(880, typeof(WebSocketClient), rtk);rtk_pass = true;}
  try {
    obj.SendText(text);
  }
  catch(SecureBlackboxErrorBase _ex) {
    throw new SecureBlackboxWebSocketClientException(_ex);
  }
}


/// <summary>
/// Same single-slot pattern as the other Async methods. The captured string is immutable, so it
/// cannot change before the task runs.
/// </summary>
public Task SendTextAsync(string text) {
  if(!rtk_pass){RuntimeKeyStore.CheckRuntimeKey(880, typeof(WebSocketClient), rtk);rtk_pass = true;}
  if (!String.IsNullOrEmpty(asyncMethodName))
    throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
  asyncMethodName = "SendTextAsync";
  return Task.Factory.StartNew(() => {
    SecureBlackboxErrorBase _ex = null;
    try {
      obj.SendText(text);
    }
    catch (SecureBlackboxErrorBase e) {
      _ex = e;
      // With no SendTextCompleted subscriber, the returned task faults with the wrapped error
      // instead of completing.
      if (SendTextCompleted == null) throw new SecureBlackboxWebSocketClientException(e);
    }
    finally {
      asyncMethodName = "";
      if (SendTextCompleted != null) {
        WebSocketClientAsyncCompletedEventArgs e = new WebSocketClientAsyncCompletedEventArgs();
        if (_ex != null) {
          e._ErrorCode = _ex.GetErrorCode();
          e._Description = _ex.GetDescription();
        }
        SendTextCompleted(this, e);
      }
    }
  });
}
    #endregion Methods
  }
}
