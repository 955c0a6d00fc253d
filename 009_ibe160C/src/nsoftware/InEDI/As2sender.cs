/*
 * Wraps an As2SenderEngine, held in obj, as a designer-aware Component. The AS2 properties and the
 * public methods forward to obj, and an EdiEngineException becomes InEDIAs2senderException, or
 * InEDIException in the four collection getters. The constructor creates the shared lock object,
 * builds the engine with it and with this, and seeds engine defaults, then settles licensing
 * through one of four branches. The public Fire methods build event-args objects, run the
 * subscribed handler directly or through the InvokeThrough control, and send handler failures to
 * OnError and obj.z. Each public method makes a one-time ibe160C.n.s call while rtk_pass is false.
 * Dispose releases the license and then the engine.
 */
namespace nsoftware.InEDI {
  #region Using

  using System;
  using System.ComponentModel;
  using System.Runtime.CompilerServices;
  using System.Windows.Forms;
  using System.Web;
  
  using ibe160C;
  #endregion

  /// <summary>
  /// DefaultEvent makes OnTransfer the event a designer opens on double-click. The LicenseProvider
  /// attribute names As2senderExtraValues as the provider that LicenseManager.Validate consults in
  /// the constructor's last two branches.
  /// </summary>
  [DefaultEvent("OnTransfer")]
  [LicenseProviderAttribute(typeof(As2senderExtraValues))]
  public class As2sender: Component, Iuq, JS {
    #region Properties

    /// <summary>
    /// Every AS2 property and method goes through this engine. The class casts it to um,
    /// TcpClientEngineBase, Jt and HttpClientBase, so the engine type must keep implementing those
    /// interfaces, or the casts throw InvalidCastException.
    /// </summary>
    As2SenderEngine obj;
    /// <summary>
    /// This lock object is shared with the engine, which receives it in the constructor. The Fire
    /// methods lock it while a marshalled handler runs and pass it to wx.J in their wait loops.
    /// </summary>
    object syncObj;
    /// <summary>
    /// The field is static, so every instance locks and unlocks the license context with the same
    /// object. UnlockContext must get the same reference that LockContext got.
    /// </summary>
    private static readonly object licenseManagerLock = new object();

    /// <summary>
    /// Holds the runtime key. It comes from the constructor argument, the RuntimeLicense setter or
    /// the getter's lazy lookup, and it is the value that the one-time ibe160C.n.s call in the
    /// public methods receives, null included.
    /// </summary>
    string rtk;
    /// <summary>
    /// Holds the license that LicenseManager.Validate returns in the constructor's last branch. It
    /// stays null on every other branch, so MyDispose has nothing to release for those.
    /// </summary>
    private System.ComponentModel.License lob = null;
    /// <summary>
    /// When this is false, the first public method called makes the ibe160C.n.s call with the
    /// current rtk and then sets it. Later calls skip that step. The constructor sets it up front
    /// on its first two branches.
    /// </summary>
    private bool rtk_pass = false;


    /// <summary>
    /// The field is private and static, and nothing in the class assigns it, so GetHttpContext
    /// falls through to GetHttpContextBase.
    /// </summary>
    static object httpCtx = null; 

    /// <summary>
    /// Any exception while reading the context becomes null, so the constructor's branch test
    /// cannot throw here. A null result sends the constructor past the LicenseContext-swapping
    /// branch.
    /// </summary>
    private static object GetHttpContext() {
      try {
        return httpCtx ?? GetHttpContextBase();
      } catch {
        return null;
      }
    }

    /// <summary>
    /// Returns null. Combined with an unset httpCtx, GetHttpContext therefore yields null.
    /// </summary>
    private static object GetHttpContextBase() {
      return null;
    }
    #endregion
    #region Constructors and Destructors

    /// <summary>
    /// A null container means nothing owns the component, and a null key leaves licensing to the
    /// later branches of the main constructor.
    /// </summary>
    public As2sender() : this(null, null) {}

    /// <summary>
    /// Supplying a key makes the main constructor take the explicit-key branch, unless um.T()
    /// returns true first.
    /// </summary>
    public As2sender(String rtk) : this(null, rtk) {}

    /// <summary>
    /// The container takes ownership, so disposing the container disposes this component as well.
    /// </summary>
    public As2sender(IContainer container) : this(container, null) {}

    /// <summary>
    /// The order matters: add to the container, create the lock, build and configure the engine,
    /// then license. Only EdiEngineException is caught around the engine setup. Other exceptions,
    /// and a LicenseException from the final branch, escape the constructor.
    /// </summary>
    public As2sender(IContainer container, string rtk) {
      if (container != null)
        container.Add(this);
      try {
        
        // The lock must exist before the engine is built, because the engine receives this same
        // reference.
        syncObj = new object();

        // The engine gets this instance and the shared lock object. The setters below then run on
        // the new engine.
        obj = new As2SenderEngine(this, syncObj);
        // These values match the DefaultValue attributes on the properties below, for example
        // "3DES" for EncryptionAlgorithm and 60 for Timeout. The designer omits a value equal to
        // its DefaultValue, so the two must stay in step. If any setter throws EdiEngineException,
        // the setters after it are skipped and licensing still runs.
        obj.SetAS2From("");
        obj.SetAS2To("");
        obj.SetAsyncMDNInfoDir("");
        // The integer 0 is stored directly. CompressionFormat later casts the stored int back to
        // As2senderCompressionFormats.
        obj.SetCompressionFormat(0);
        obj.SetEncryptionAlgorithm("3DES");
        obj.SetEtag("");
        obj.SetLogDirectory("");
        obj.SetMDNDeliveryOption("");
        // This literal is repeated in the MDNOptions DefaultValue attribute, so a change here
        // needs the same change there.
        obj.SetMDNOptions("signed-receipt-protocol=optional, pkcs7-signature; signed-receipt-micalg=optional, sha-256, sha1");
        obj.SetMDNTo("");
        obj.SetOriginalContentMIC("");
        obj.SetRestartDirectory("");
        obj.SetSignatureAlgorithm("sha-256");
        obj.SetSubject("");
        obj.SetTimeout(60);
        ((ibe160C.HttpClientBase)obj).SetURL("");
        obj.SetUserAgent("EDI Integrator AS2Sender Component - www.nsoftware.com");
      }
      catch (EdiEngineException) {
      }

      // When um.T() returns true, no key or LicenseManager check is made, and rtk_pass is set so
      // the public methods skip their one-time call.
      if(um.T()) { rtk_pass = true; } 
      else 
      if(rtk != null) { 
        // An explicit key is stored first, so the RuntimeLicense getter returns it without a
        // lookup.
        this.rtk = rtk;
        // This is the same call the public methods make when rtk_pass is false. Making it here and
        // setting rtk_pass means it runs once per instance.
        ibe160C.n.s(91, typeof(nsoftware.InEDI.As2sender), rtk);
        rtk_pass = true;
      } 
      else
      if (GetHttpContext()!=null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
        // Locking the LicenseManager type serializes the context swap across threads and
        // instances, because CurrentContext is process-wide.
        lock (typeof(LicenseManager)) {
          // The previous context is saved before the swap, so the finally block can restore it. If
          // reading it throws, old stays null and null is written back.
          LicenseContext old = null;
          try {
            old = LicenseManager.CurrentContext;
            // For the duration of Validate, an ibe160C.f instance replaces the global context.
            LicenseManager.CurrentContext = new ibe160C.f();
            // Locking the context stops other code from replacing CurrentContext until
            // UnlockContext runs with the same object.
            LicenseManager.LockContext(licenseManagerLock);
            // The returned license is not kept in lob, and any exception, including a
            // LicenseException, is swallowed by the catch below. Construction therefore completes
            // on this branch whatever Validate decides.
            LicenseManager.Validate(typeof (nsoftware.InEDI.As2sender), this);
          }
          catch (Exception ex) {
          }
          finally {
            // This runs even when Validate throws, so the global context is unlocked and the saved
            // context is restored for other callers.
            LicenseManager.UnlockContext(licenseManagerLock);
            LicenseManager.CurrentContext = old;
          }
        }
      }
      else {
        // This is the usual path when there is no key and no context. Validate throws
        // LicenseException when no valid license is found, and that exception escapes the
        // constructor. A successful result is kept so that MyDispose can release it.
        lob = LicenseManager.Validate(typeof (nsoftware.InEDI.As2sender), this);
      }

    }

    /// <summary>
    /// Nulling lob makes a repeated call skip the license. obj is not nulled, so each call disposes
    /// the engine again.
    /// </summary>
    private void MyDispose() {
      if (lob != null) {
        
        lob.Dispose();
        lob = null;
      }
      // The engine is disposed as a Component. After this, property and method calls go to a
      // disposed engine.
      if (obj != null) ((Component)obj).Dispose();
    }

    [Category("AS2Sender")]
    [DefaultValue("")]
    [Browsable(false)]
    [Description("Runtime license key (derived automatically from the development license).")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public string RuntimeLicense {
      get {
        if(rtk != null && rtk.Length > 0) { return rtk; }
        try {
          int k = 0;
          rtk = ibe160C.n.E(91, typeof(nsoftware.InEDI.As2sender), ref k);
        }
        catch (Exception ex) {
        }
        return rtk == null ? "" : rtk;
      }
      set { if(value != null && value.Length > 0) { rtk = value; } if(value == "-") { rtk = null; } }
    }

    /// <summary>
    /// MyDispose runs whether disposing is true or false. The finally block still lets
    /// Component.Dispose run when MyDispose throws, so removal from the container and the Disposed
    /// event still happen.
    /// </summary>
    protected override void Dispose(Boolean disposing) {
      try {
        MyDispose();
      }
      finally {
        base.Dispose(disposing);
      }
    }
    #endregion
    #region IPPort Interface Implementation

    [DefaultValue("EDI Integrator 2016 - www.nsoftware.com")]
    [Description("Information about the component. Click to visit the product web page.")]
    [ParenthesizePropertyName(true)]
    [Editor(typeof(nsoftware.InEDI.AboutAs2senderTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
    public string About { get {return "EDI Integrator 2016 [Build 7259]";} set { } }
    #endregion
    #region Events


    #region OnConnected Event

    /// <summary>
    /// A handler can read StatusCode and Description from the args. FireConnected fills both from
    /// its parameters.
    /// </summary>
    [Description("Fired immediately after a connection completes (or fails).")]
    public event OnConnectedHandler OnConnected;
    public delegate void OnConnectedHandler(object sender, 
        As2senderConnectedEventArgs e);

    /// <summary>
    /// Nothing happens when no handler is subscribed. The args carry the engine's charset from
    /// GetCharset. With an InvokeThrough control that needs marshalling, the handler is queued on
    /// the control's thread while the caller holds syncObj and polls IsCompleted, calling
    /// wx.J(syncObj, 10) between checks. A handler exception, rethrown by EndInvoke or thrown
    /// directly, becomes EdiEngineException code -1. OnError then runs directly on the current
    /// thread, not through the control, and obj.z receives the exception. An exception thrown by
    /// the OnError handler escapes this method.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireConnected(int statusCode, 
        string description) {
      if (OnConnected != null) {
        As2senderConnectedEventArgs e = new As2senderConnectedEventArgs();
        e.Charset = ((um)obj).GetCharset();
        e._StatusCode = statusCode;
        e._Description = description;
        try {
          // InvokeRequired is false when the control has no handle yet, and the handler then runs
          // on the calling thread like the unmarshalled path.
          if (invoker != null && invoker.InvokeRequired) {
            lock (syncObj) {
              // The delegate and its arguments { this, e } are queued on the control's thread. The
              // calling thread stays in this method until the handler completes.
              IAsyncResult result = invoker.BeginInvoke(OnConnected, new object[] { this, e });
              while (!result.IsCompleted) wx.J(syncObj, 10);
              // EndInvoke rethrows any exception the handler raised on the control's thread, so
              // marshalled and direct handlers reach the same catch block.
              invoker.EndInvoke(result);
            }
          } else {
            OnConnected(this, e);
          }
        }
        catch (Exception ex) {
          // The code -1 and the "External application error: " prefix separate handler failures
          // from engine errors. A handler that throws "bad data" produces "External application
          // error: bad data".
          EdiEngineException cpException = new EdiEngineException(ex, -1, "External application error: " + ex.Message);
          if (OnError != null) {
            As2senderErrorEventArgs errorArgs = new As2senderErrorEventArgs();
            // The error code and description come from the wrapped exception, so an OnError
            // subscriber sees -1 and the prefixed message.
            errorArgs._ErrorCode = cpException.U();
            errorArgs._Description = cpException.w();
            OnError(this, errorArgs);
          }
          // This runs after OnError, and also when nobody subscribes to OnError, so the engine
          // receives every handler failure.
          obj.z(cpException);
        }
      }
    }

    #endregion

    #region OnDisconnected Event

    [Description("Fired when a connection is closed.")]
    public event OnDisconnectedHandler OnDisconnected;
    public delegate void OnDisconnectedHandler(object sender, 
        As2senderDisconnectedEventArgs e);

    /// <summary>
    /// Follows the same pattern as FireConnected, with StatusCode and Description taken from the
    /// parameters.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireDisconnected(int statusCode, 
        string description) {
      if (OnDisconnected != null) {
        As2senderDisconnectedEventArgs e = new As2senderDisconnectedEventArgs();
        e.Charset = ((um)obj).GetCharset();
        e._StatusCode = statusCode;
        e._Description = description;
        try {
          if (invoker != null && invoker.InvokeRequired) {
            lock (syncObj) {
              IAsyncResult result = invoker.BeginInvoke(OnDisconnected, new object[] { this, e });
              while (!result.IsCompleted) wx.J(syncObj, 10);
              invoker.EndInvoke(result);
            }
          } else {
            OnDisconnected(this, e);
          }
        }
        catch (Exception ex) {
          EdiEngineException cpException = new EdiEngineException(ex, -1, "External application error: " + ex.Message);
          if (OnError != null) {
            As2senderErrorEventArgs errorArgs = new As2senderErrorEventArgs();
            errorArgs._ErrorCode = cpException.U();
            errorArgs._Description = cpException.w();
            OnError(this, errorArgs);
          }
          obj.z(cpException);
        }
      }
    }

    #endregion

    #region OnEndTransfer Event

    [Description("Fired when a document finishes transferring.")]
    public event OnEndTransferHandler OnEndTransfer;
    public delegate void OnEndTransferHandler(object sender, 
        As2senderEndTransferEventArgs e);

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireEndTransfer(int direction) {
      if (OnEndTransfer != null) {
        As2senderEndTransferEventArgs e = new As2senderEndTransferEventArgs();
        e.Charset = ((um)obj).GetCharset();
        e._Direction = direction;
        try {
          if (invoker != null && invoker.InvokeRequired) {
            lock (syncObj) {
              IAsyncResult result = invoker.BeginInvoke(OnEndTransfer, new object[] { this, e });
              while (!result.IsCompleted) wx.J(syncObj, 10);
              invoker.EndInvoke(result);
            }
          } else {
            OnEndTransfer(this, e);
          }
        }
        catch (Exception ex) {
          EdiEngineException cpException = new EdiEngineException(ex, -1, "External application error: " + ex.Message);
          if (OnError != null) {
            As2senderErrorEventArgs errorArgs = new As2senderErrorEventArgs();
            errorArgs._ErrorCode = cpException.U();
            errorArgs._Description = cpException.w();
            OnError(this, errorArgs);
          }
          obj.z(cpException);
        }
      }
    }

    #endregion

    #region OnError Event

    [Description("Information about errors during data delivery.")]
    public event OnErrorHandler OnError;
    public delegate void OnErrorHandler(object sender, 
        As2senderErrorEventArgs e);

    /// <summary>
    /// Unlike the other Fire methods, a failure in the OnError handler is not reported to OnError
    /// again, which would recurse. It goes only to obj.z.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireError(int errorCode, 
        string description) {
      if (OnError != null) {
        As2senderErrorEventArgs e = new As2senderErrorEventArgs();
        e.Charset = ((um)obj).GetCharset();
        e._ErrorCode = errorCode;
        e._Description = description;
        try {
          if (invoker != null && invoker.InvokeRequired) {
            lock (syncObj) {
              IAsyncResult result = invoker.BeginInvoke(OnError, new object[] { this, e });
              while (!result.IsCompleted) wx.J(syncObj, 10);
              invoker.EndInvoke(result);
            }
          } else {
            // This call runs outside any try/catch of its own caller, so FireError is also what
            // the other Fire methods bypass: they invoke OnError directly instead.
            OnError(this, e);
          }
        }
        catch (Exception ex) {
          EdiEngineException cpException = new EdiEngineException(ex, -1, "External application error: " + ex.Message);
          obj.z(cpException);
        }
      }
    }

    #endregion

    #region OnHeader Event

    [Description("Fired every time a header line comes in.")]
    public event OnHeaderHandler OnHeader;
    public delegate void OnHeaderHandler(object sender, 
        As2senderHeaderEventArgs e);

    /// <summary>
    /// Each call carries one field and value pair. A response with five header lines gives five
    /// calls.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireHeader(string field, 
        string value) {
      if (OnHeader != null) {
        As2senderHeaderEventArgs e = new As2senderHeaderEventArgs();
        e.Charset = ((um)obj).GetCharset();
        e._Field = field;
        e._Value = value;
        try {
          if (invoker != null && invoker.InvokeRequired) {
            lock (syncObj) {
              IAsyncResult result = invoker.BeginInvoke(OnHeader, new object[] { this, e });
              while (!result.IsCompleted) wx.J(syncObj, 10);
              invoker.EndInvoke(result);
            }
          } else {
            OnHeader(this, e);
          }
        }
        catch (Exception ex) {
          EdiEngineException cpException = new EdiEngineException(ex, -1, "External application error: " + ex.Message);
          if (OnError != null) {
            As2senderErrorEventArgs errorArgs = new As2senderErrorEventArgs();
            errorArgs._ErrorCode = cpException.U();
            errorArgs._Description = cpException.w();
            OnError(this, errorArgs);
          }
          obj.z(cpException);
        }
      }
    }

    #endregion

    #region OnLog Event

    [Description("Fires with log information during processing.")]
    public event OnLogHandler OnLog;
    public delegate void OnLogHandler(object sender, 
        As2senderLogEventArgs e);

    /// <summary>
    /// The message stays as raw bytes in _LogMessageB. The args carry the engine's charset next to
    /// them, and no text conversion happens in this method.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireLog(string logType, 
        byte[] logMessage) {
      if (OnLog != null) {
        As2senderLogEventArgs e = new As2senderLogEventArgs();
        e.Charset = ((um)obj).GetCharset();
        e._LogType = logType;
        e._LogMessageB = logMessage;
        try {
          if (invoker != null && invoker.InvokeRequired) {
            lock (syncObj) {
              IAsyncResult result = invoker.BeginInvoke(OnLog, new object[] { this, e });
              while (!result.IsCompleted) wx.J(syncObj, 10);
              invoker.EndInvoke(result);
            }
          } else {
            OnLog(this, e);
          }
        }
        catch (Exception ex) {
          EdiEngineException cpException = new EdiEngineException(ex, -1, "External application error: " + ex.Message);
          if (OnError != null) {
            As2senderErrorEventArgs errorArgs = new As2senderErrorEventArgs();
            errorArgs._ErrorCode = cpException.U();
            errorArgs._Description = cpException.w();
            OnError(this, errorArgs);
          }
          obj.z(cpException);
        }
      }
    }

    #endregion

    #region OnSetCookie Event

    [Description("Fired for every cookie set by the server.")]
    public event OnSetCookieHandler OnSetCookie;
    public delegate void OnSetCookieHandler(object sender, 
        As2senderSetCookieEventArgs e);

    /// <summary>
    /// All six cookie values are copied unchanged into the args. secure arrives as a bool and is
    /// not interpreted here.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireSetCookie(string name, 
        string value, 
        string expires, 
        string domain, 
        string path, 
        bool secure) {
      if (OnSetCookie != null) {
        As2senderSetCookieEventArgs e = new As2senderSetCookieEventArgs();
        e.Charset = ((um)obj).GetCharset();
        e._Name = name;
        e._Value = value;
        e._Expires = expires;
        e._Domain = domain;
        e._Path = path;
        e._Secure = secure;
        try {
          if (invoker != null && invoker.InvokeRequired) {
            lock (syncObj) {
              IAsyncResult result = invoker.BeginInvoke(OnSetCookie, new object[] { this, e });
              while (!result.IsCompleted) wx.J(syncObj, 10);
              invoker.EndInvoke(result);
            }
          } else {
            OnSetCookie(this, e);
          }
        }
        catch (Exception ex) {
          EdiEngineException cpException = new EdiEngineException(ex, -1, "External application error: " + ex.Message);
          if (OnError != null) {
            As2senderErrorEventArgs errorArgs = new As2senderErrorEventArgs();
            errorArgs._ErrorCode = cpException.U();
            errorArgs._Description = cpException.w();
            OnError(this, errorArgs);
          }
          obj.z(cpException);
        }
      }
    }

    #endregion

    #region OnSSLServerAuthentication Event

    [Description("Fired after the server presents its certificate to the client.")]
    public event OnSSLServerAuthenticationHandler OnSSLServerAuthentication;
    public delegate void OnSSLServerAuthenticationHandler(object sender, 
        As2senderSSLServerAuthenticationEventArgs e);

    /// <summary>
    /// accept is a one-element in/out array. Its first element seeds e.Accept, and after the
    /// handler, or after the error path when the handler throws, the final e.Accept is written
    /// back. With no subscriber, accept is never read or written. For example, { false } passed in
    /// with a handler that sets Accept to true returns { true }.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireSSLServerAuthentication(byte[] certEncoded, 
        string certSubject, 
        string certIssuer, 
        string status, 
        bool[] accept) {
      if (OnSSLServerAuthentication != null) {
        As2senderSSLServerAuthenticationEventArgs e = new As2senderSSLServerAuthenticationEventArgs();
        e.Charset = ((um)obj).GetCharset();
        e._CertEncodedB = certEncoded;
        e._CertSubject = certSubject;
        e._CertIssuer = certIssuer;
        e._Status = status;
        // Only the first element is read, and only when a handler is subscribed. An empty array
        // would throw IndexOutOfRangeException here, before any handler runs.
        e._Accept = accept[0];
        try {
          if (invoker != null && invoker.InvokeRequired) {
            lock (syncObj) {
              IAsyncResult result = invoker.BeginInvoke(OnSSLServerAuthentication, new object[] { this, e });
              while (!result.IsCompleted) wx.J(syncObj, 10);
              invoker.EndInvoke(result);
            }
          } else {
            OnSSLServerAuthentication(this, e);
          }
        }
        catch (Exception ex) {
          EdiEngineException cpException = new EdiEngineException(ex, -1, "External application error: " + ex.Message);
          if (OnError != null) {
            As2senderErrorEventArgs errorArgs = new As2senderErrorEventArgs();
            errorArgs._ErrorCode = cpException.U();
            errorArgs._Description = cpException.w();
            OnError(this, errorArgs);
          }
          obj.z(cpException);
        }
        // This write-back sits after the catch, so a handler that set Accept before throwing still
        // has its choice returned to the caller.
        accept[0] = e._Accept;
      }
    }

    #endregion

    #region OnSSLStatus Event

    [Description("Shows the progress of the secure connection.")]
    public event OnSSLStatusHandler OnSSLStatus;
    public delegate void OnSSLStatusHandler(object sender, 
        As2senderSSLStatusEventArgs e);

    /// <summary>
    /// The message string passes through unchanged. The rest follows FireConnected.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireSSLStatus(string message) {
      if (OnSSLStatus != null) {
        As2senderSSLStatusEventArgs e = new As2senderSSLStatusEventArgs();
        e.Charset = ((um)obj).GetCharset();
        e._Message = message;
        try {
          if (invoker != null && invoker.InvokeRequired) {
            lock (syncObj) {
              IAsyncResult result = invoker.BeginInvoke(OnSSLStatus, new object[] { this, e });
              while (!result.IsCompleted) wx.J(syncObj, 10);
              invoker.EndInvoke(result);
            }
          } else {
            OnSSLStatus(this, e);
          }
        }
        catch (Exception ex) {
          EdiEngineException cpException = new EdiEngineException(ex, -1, "External application error: " + ex.Message);
          if (OnError != null) {
            As2senderErrorEventArgs errorArgs = new As2senderErrorEventArgs();
            errorArgs._ErrorCode = cpException.U();
            errorArgs._Description = cpException.w();
            OnError(this, errorArgs);
          }
          obj.z(cpException);
        }
      }
    }

    #endregion

    #region OnStartTransfer Event

    [Description("Fired when a document starts transferring (after the headers).")]
    public event OnStartTransferHandler OnStartTransfer;
    public delegate void OnStartTransferHandler(object sender, 
        As2senderStartTransferEventArgs e);

    /// <summary>
    /// Follows the same pattern as FireEndTransfer, with only the direction copied.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireStartTransfer(int direction) {
      if (OnStartTransfer != null) {
        As2senderStartTransferEventArgs e = new As2senderStartTransferEventArgs();
        e.Charset = ((um)obj).GetCharset();
        e._Direction = direction;
        try {
          if (invoker != null && invoker.InvokeRequired) {
            lock (syncObj) {
              IAsyncResult result = invoker.BeginInvoke(OnStartTransfer, new object[] { this, e });
              while (!result.IsCompleted) wx.J(syncObj, 10);
              invoker.EndInvoke(result);
            }
          } else {
            OnStartTransfer(this, e);
          }
        }
        catch (Exception ex) {
          EdiEngineException cpException = new EdiEngineException(ex, -1, "External application error: " + ex.Message);
          if (OnError != null) {
            As2senderErrorEventArgs errorArgs = new As2senderErrorEventArgs();
            errorArgs._ErrorCode = cpException.U();
            errorArgs._Description = cpException.w();
            OnError(this, errorArgs);
          }
          obj.z(cpException);
        }
      }
    }

    #endregion

    #region OnTransfer Event

    [Description("Fired while a document transfers (delivers document).")]
    public event OnTransferHandler OnTransfer;
    public delegate void OnTransferHandler(object sender, 
        As2senderTransferEventArgs e);

    /// <summary>
    /// bytesTransferred is a long, so counts past int range pass through. percentDone and the raw
    /// text bytes are copied as given, with no range check here.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireTransfer(int direction, 
        long bytesTransferred, 
        int percentDone, 
        byte[] text) {
      if (OnTransfer != null) {
        As2senderTransferEventArgs e = new As2senderTransferEventArgs();
        e.Charset = ((um)obj).GetCharset();
        e._Direction = direction;
        e._BytesTransferred = bytesTransferred;
        e._PercentDone = percentDone;
        e._TextB = text;
        try {
          if (invoker != null && invoker.InvokeRequired) {
            lock (syncObj) {
              IAsyncResult result = invoker.BeginInvoke(OnTransfer, new object[] { this, e });
              while (!result.IsCompleted) wx.J(syncObj, 10);
              invoker.EndInvoke(result);
            }
          } else {
            OnTransfer(this, e);
          }
        }
        catch (Exception ex) {
          EdiEngineException cpException = new EdiEngineException(ex, -1, "External application error: " + ex.Message);
          if (OnError != null) {
            As2senderErrorEventArgs errorArgs = new As2senderErrorEventArgs();
            errorArgs._ErrorCode = cpException.U();
            errorArgs._Description = cpException.w();
            OnError(this, errorArgs);
          }
          obj.z(cpException);
        }
      }
    }

    #endregion


    #region InvokeThrough

    /// <summary>
    /// While this stays null, every handler runs on whichever thread calls the Fire method.
    /// </summary>
    System.Windows.Forms.Control invoker = null;

    [Browsable(true)]
    [DefaultValue(null)]
    [Description("If set to a valid Control, all event calls are synchronized through it.")]
    public System.Windows.Forms.Control InvokeThrough {
      get { return invoker; }
      set { invoker = value; }
    }
    #endregion

    #region SyncRoot

    [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Description("Gets or sets an object that can be used to synchronize access to this component.")]
    public object SyncRoot {
      // The getter and setter reach the sync root through two different interfaces of obj, um and
      // TcpClientEngineBase.
      get { return ((um)obj).GetSyncRoot(); }
      set { ((TcpClientEngineBase)obj).SetSyncRoot(value); }
    }
    #endregion
    #endregion
    #region Public Properties

    #region Attachments

    [Browsable(false)]
    [Category("AS2Sender")]
    [Description("Collection of files attached to the current message.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public EDIAttachmentList Attachments {
      get {
        try {
          // Each get returns a new list wrapper over obj's collection, so changes made through the
          // wrapper go to the component. The collection getters rethrow EdiEngineException as InEDIException, not
          // InEDIAs2senderException.
          return new EDIAttachmentList(obj.GetAttachments(), false);
        }
        catch(EdiEngineException e) {
          throw new InEDIException(e);
        }
      }
      
    }

    #endregion

    #region CEMDetails

    /// <summary>
    /// Each get builds a new wrapper around the engine's collection, like Attachments, so two gets
    /// return different wrapper objects.
    /// </summary>
    [Browsable(false)]
    [Category("AS2Sender")]
    [Description("A collection of Certificate Exchange Messaging (CEM) details.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public CEMDetailList CEMDetails {
      get {
        try {
          return new CEMDetailList(obj.GetCEMDetails(), false);
        }
        catch(EdiEngineException e) {
          throw new InEDIException(e);
        }
      }
      
    }

    #endregion

    #region Cookies

    /// <summary>
    /// Each get returns a new wrapper around the engine's cookie collection. Engine errors surface
    /// as InEDIException.
    /// </summary>
    [Browsable(false)]
    [Category("AS2Sender")]
    [Description("Collection of cookies.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public HTTPCookieList Cookies {
      get {
        try {
          return new HTTPCookieList(obj.GetCookies(), false);
        }
        catch(EdiEngineException e) {
          throw new InEDIException(e);
        }
      }
      
    }

    #endregion

    #region EDIData

    /// <summary>
    /// Each get wraps the engine's value in a new EDIData, so two gets return different objects.
    /// Null passes through in both directions: setting null hands null to the engine, and a null
    /// engine value comes back as null.
    /// </summary>
    [Browsable(false)]
    [Category("AS2Sender")]
    [Description("The EDI or other data to be sent.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public EDIData EDIData {
      get {
        try {
          Ivx val = obj.GetEDIData();
          return val != null ? new EDIData(val) : (EDIData)null;
        }
        catch(EdiEngineException e) {
          throw new InEDIAs2senderException(e);
        }
      }
      set {
        try {
          // Unwrap passes the object underneath the wrapper to the engine. A null value
          // short-circuits, so Unwrap is never called on null.
          obj.SetEDIData((value == null) ? null : (value.Unwrap()));
        }
        catch(EdiEngineException e) {
          throw new InEDIAs2senderException(e);
        }
      }
    }

    /// <summary>
    /// The designer finds this by the ShouldSerialize naming convention and writes EDIData only
    /// when the getter returns non-null. A throwing getter surfaces here as
    /// InEDIAs2senderException.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeEDIData() {
      return !(this.EDIData == null);
    }

    #endregion

    #region Firewall

    /// <summary>
    /// The getter wraps the engine's FirewallSettings in a new Firewall, and the setter unwraps it.
    /// Null maps to null both ways.
    /// </summary>
    [Browsable(true)]
    [Category("AS2Sender")]
    [Description("A set of properties related to firewall access.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public Firewall Firewall {
      get {
        try {
          FirewallSettings val = obj.oo();
          return val != null ? new Firewall(val) : (Firewall)null;
        }
        catch(EdiEngineException e) {
          throw new InEDIAs2senderException(e);
        }
      }
      set {
        try {
          obj.Bx((value == null) ? null : (value.Unwrap()));
        }
        catch(EdiEngineException e) {
          throw new InEDIAs2senderException(e);
        }
      }
    }

    /// <summary>
    /// Because the getter builds a wrapper whenever the engine holds settings, this returns true
    /// whenever the engine's value is non-null.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeFirewall() {
      return !(this.Firewall == null);
    }

    #endregion

    #region MDNReceipt

    /// <summary>
    /// The property can be set as well as read. The setter hands the unwrapped receipt object to
    /// the engine, and null clears it.
    /// </summary>
    [Browsable(true)]
    [Category("AS2Sender")]
    [Description("The MDN receipt returned from the server.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public MDNReceipt MDNReceipt {
      get {
        try {
          Ilx val = obj.GetMDNReceipt();
          return val != null ? new MDNReceipt(val) : (MDNReceipt)null;
        }
        catch(EdiEngineException e) {
          throw new InEDIAs2senderException(e);
        }
      }
      set {
        try {
          obj.SetMDNReceipt((value == null) ? null : (value.Unwrap()));
        }
        catch(EdiEngineException e) {
          throw new InEDIAs2senderException(e);
        }
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeMDNReceipt() {
      return !(this.MDNReceipt == null);
    }

    #endregion

    #region Proxy

    /// <summary>
    /// The getter wraps the engine's ProxySettings in a new Proxy each time, so changes to the
    /// returned wrapper should be checked against a fresh get.
    /// </summary>
    [Browsable(true)]
    [Category("AS2Sender")]
    [Description("A set of properties related to proxy access.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public Proxy Proxy {
      get {
        try {
          ProxySettings val = obj.GetProxy();
          return val != null ? new Proxy(val) : (Proxy)null;
        }
        catch(EdiEngineException e) {
          throw new InEDIAs2senderException(e);
        }
      }
      set {
        try {
          obj.SetProxy((value == null) ? null : (value.Unwrap()));
        }
        catch(EdiEngineException e) {
          throw new InEDIAs2senderException(e);
        }
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeProxy() {
      return !(this.Proxy == null);
    }

    #endregion

    #region ReceiptSignerCert

    /// <summary>
    /// Null maps to null in both directions. Otherwise the getter wraps the engine's
    /// CertificateObject in a new Certificate.
    /// </summary>
    [Browsable(true)]
    [Category("AS2Sender")]
    [Description("The public key certificate for the MDN receipt signature.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Editor(typeof(nsoftware.InEDI.CertificateUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
    public Certificate ReceiptSignerCert {
      get {
        try {
          CertificateObject val = obj.GetReceiptSignerCert();
          return val != null ? new Certificate(val) : (Certificate)null;
        }
        catch(EdiEngineException e) {
          throw new InEDIAs2senderException(e);
        }
      }
      set {
        try {
          obj.SetReceiptSignerCert((value == null) ? null : (value.Unwrap()));
        }
        catch(EdiEngineException e) {
          throw new InEDIAs2senderException(e);
        }
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeReceiptSignerCert() {
      return !(this.ReceiptSignerCert == null);
    }

    #endregion

    #region RecipientCerts

    /// <summary>
    /// No setter exists. Certificates change through the returned list, which wraps the engine's
    /// collection, and errors surface as InEDIException.
    /// </summary>
    [Browsable(false)]
    [Category("AS2Sender")]
    [Description("The public key certificates of the recipients for this message.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public CertificateList RecipientCerts {
      get {
        try {
          return new CertificateList(obj.GetRecipientCerts(), false);
        }
        catch(EdiEngineException e) {
          throw new InEDIException(e);
        }
      }
      
    }

    #endregion

    #region RolloverSigningCert

    /// <summary>
    /// This follows the same wrapping pattern as SigningCert, but it reads and writes a separate
    /// engine value.
    /// </summary>
    [Browsable(true)]
    [Category("AS2Sender")]
    [Description("Contains the certificate to use when signing messages.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Editor(typeof(nsoftware.InEDI.CertificateUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
    public Certificate RolloverSigningCert {
      get {
        try {
          CertificateObject val = obj.GetRolloverSigningCert();
          return val != null ? new Certificate(val) : (Certificate)null;
        }
        catch(EdiEngineException e) {
          throw new InEDIAs2senderException(e);
        }
      }
      set {
        try {
          obj.SetRolloverSigningCert((value == null) ? null : (value.Unwrap()));
        }
        catch(EdiEngineException e) {
          throw new InEDIAs2senderException(e);
        }
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeRolloverSigningCert() {
      return !(this.RolloverSigningCert == null);
    }

    #endregion

    #region SigningCert

    /// <summary>
    /// Setting null passes null to the engine. Otherwise the engine receives the certificate object
    /// underneath the wrapper.
    /// </summary>
    [Browsable(true)]
    [Category("AS2Sender")]
    [Description("Contains the certificate to use when signing messages.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Editor(typeof(nsoftware.InEDI.CertificateUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
    public Certificate SigningCert {
      get {
        try {
          CertificateObject val = obj.GetSigningCert();
          return val != null ? new Certificate(val) : (Certificate)null;
        }
        catch(EdiEngineException e) {
          throw new InEDIAs2senderException(e);
        }
      }
      set {
        try {
          obj.SetSigningCert((value == null) ? null : (value.Unwrap()));
        }
        catch(EdiEngineException e) {
          throw new InEDIAs2senderException(e);
        }
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeSigningCert() {
      return !(this.SigningCert == null);
    }

    #endregion

    #region SSLAcceptServerCert

    /// <summary>
    /// The getter and setter follow the same wrapping pattern as SigningCert, with null mapped to
    /// null.
    /// </summary>
    [Browsable(true)]
    [Category("AS2Sender")]
    [Description("Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Editor(typeof(nsoftware.InEDI.CertificateUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
    public Certificate SSLAcceptServerCert {
      get {
        try {
          CertificateObject val = obj.GetSSLAcceptServerCert();
          return val != null ? new Certificate(val) : (Certificate)null;
        }
        catch(EdiEngineException e) {
          throw new InEDIAs2senderException(e);
        }
      }
      set {
        try {
          obj.SetSSLAcceptServerCert((value == null) ? null : (value.Unwrap()));
        }
        catch(EdiEngineException e) {
          throw new InEDIAs2senderException(e);
        }
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeSSLAcceptServerCert() {
      return !(this.SSLAcceptServerCert == null);
    }

    #endregion

    #region SSLCert

    /// <summary>
    /// The engine calls here do not follow the Get/Set names used by most properties, but the
    /// wrapping and the null handling are the same.
    /// </summary>
    [Browsable(true)]
    [Category("AS2Sender")]
    [Description("The certificate to be used during SSL negotiation.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Editor(typeof(nsoftware.InEDI.CertificateUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
    public Certificate SSLCert {
      get {
        try {
          CertificateObject val = obj.cW();
          return val != null ? new Certificate(val) : (Certificate)null;
        }
        catch(EdiEngineException e) {
          throw new InEDIAs2senderException(e);
        }
      }
      set {
        try {
          obj.cR((value == null) ? null : (value.Unwrap()));
        }
        catch(EdiEngineException e) {
          throw new InEDIAs2senderException(e);
        }
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeSSLCert() {
      return !(this.SSLCert == null);
    }

    #endregion

    #region SSLServerCert

    /// <summary>
    /// This property is read-only: there is no setter, and ReadOnly(true) marks it for the
    /// designer.
    /// </summary>
    [Browsable(true)]
    [Category("AS2Sender")]
    [Description("The server certificate for the last established connection.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [ReadOnly(true)]
    public Certificate SSLServerCert {
      get {
        try {
          CertificateObject val = obj.vQ();
          return val != null ? new Certificate(val) : (Certificate)null;
        }
        catch(EdiEngineException e) {
          throw new InEDIAs2senderException(e);
        }
      }
      
    }

    /// <summary>
    /// Always returns false, so the designer never writes this read-only value into generated code.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeSSLServerCert() {
      return false;
    }

    #endregion

    #region AS2From

    [Browsable(true)]
    [Category("AS2Sender")]
    [Description("The AS2 Identifier of the sending system.")]
    [DefaultValue("")]
    public string AS2From {
      get {
        try {
          return obj.GetAS2From();
        }
        catch(EdiEngineException e) {
          throw new InEDIAs2senderException(e);
        }
      }
      set {
        try {
          obj.SetAS2From(value);
        }
        catch(EdiEngineException e) {
          throw new InEDIAs2senderException(e);
        }
      }
    }

    #endregion

    #region AS2To

    [Browsable(true)]
    [Category("AS2Sender")]
    [Description("The AS2 Identifier of the receiving system.")]
    [DefaultValue("")]
    public string AS2To {
      get {
        try {
          return obj.GetAS2To();
        }
        catch(EdiEngineException e) {
          throw new InEDIAs2senderException(e);
        }
      }
      set {
        try {
          obj.SetAS2To(value);
        }
        catch(EdiEngineException e) {
          throw new InEDIAs2senderException(e);
        }
      }
    }

    #endregion

    #region AS2Version

    /// <summary>
    /// There is no setter. DefaultValue("1.2") informs the designer only, and the value comes from
    /// the engine.
    /// </summary>
    [Browsable(true)]
    [Category("AS2Sender")]
    [DefaultValue("1.2")]
    [Description("The version of AS2 being used.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [ReadOnly(true)]
    public string AS2Version {
      get {
        try {
          return obj.GetAS2Version();
        }
        catch(EdiEngineException e) {
          throw new InEDIAs2senderException(e);
        }
      }
      
    }

    #endregion

    #region AsyncMDNInfoDir

    [Browsable(true)]
    [Category("AS2Sender")]
    [Description("Path to a directory to store data used in verifying AsyncMDNs.")]
    [DefaultValue("")]
    public string AsyncMDNInfoDir {
      get {
        try {
          return obj.GetAsyncMDNInfoDir();
        }
        catch(EdiEngineException e) {
          throw new InEDIAs2senderException(e);
        }
      }
      set {
        try {
          obj.SetAsyncMDNInfoDir(value);
        }
        catch(EdiEngineException e) {
          throw new InEDIAs2senderException(e);
        }
      }
    }

    #endregion

    #region CompressionFormat

    /// <summary>
    /// The engine stores an int, so the getter casts it to the enum. An int with no matching member
    /// comes back as an unnamed enum value rather than an error.
    /// </summary>
    [Browsable(true)]
    [Category("AS2Sender")]
    [DefaultValue(As2senderCompressionFormats.cfNone)]
    [Description("The compression format (if any) to use.")]
    public As2senderCompressionFormats CompressionFormat {
      get {
        try {
          return (As2senderCompressionFormats)obj.GetCompressionFormat();
        }
        catch(EdiEngineException e) {
          throw new InEDIAs2senderException(e);
        }
      }
      set {
        try {
          // The cast sends the enum's underlying integer to the engine. The constructor writes 0
          // on the same path.
          obj.SetCompressionFormat((int)value);
        }
        catch(EdiEngineException e) {
          throw new InEDIAs2senderException(e);
        }
      }
    }

    #endregion

    #region EncryptionAlgorithm

    [Browsable(true)]
    [Category("AS2Sender")]
    [DefaultValue("3DES")]
    [Description("The algorithm used to encrypt the EDI data.")]
    public string EncryptionAlgorithm {
      get {
        try {
          return obj.GetEncryptionAlgorithm();
        }
        catch(EdiEngineException e) {
          throw new InEDIAs2senderException(e);
        }
      }
      set {
        try {
          obj.SetEncryptionAlgorithm(value);
        }
        catch(EdiEngineException e) {
          throw new InEDIAs2senderException(e);
        }
      }
    }

    #endregion

    #region Etag

    [Browsable(true)]
    [Category("AS2Sender")]
    [Description("The Etag of the file being sent.")]
    [DefaultValue("")]
    public string Etag {
      get {
        try {
          return obj.GetEtag();
        }
        catch(EdiEngineException e) {
          throw new InEDIAs2senderException(e);
        }
      }
      set {
        try {
          obj.SetEtag(value);
        }
        catch(EdiEngineException e) {
          throw new InEDIAs2senderException(e);
        }
      }
    }

    #endregion

    #region From

    /// <summary>
    /// The property is hidden from the property grid and from designer serialization. It is still
    /// forwarded to the engine at run time.
    /// </summary>
    [Browsable(false)]
    [Category("AS2Sender")]
    [DefaultValue("")]
    [Description("The email address of the HTTP agent (optional).")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public string From {
      get {
        try {
          return obj.jo();
        }
        catch(EdiEngineException e) {
          throw new InEDIAs2senderException(e);
        }
      }
      set {
        try {
          obj.Pz(value);
        }
        catch(EdiEngineException e) {
          throw new InEDIAs2senderException(e);
        }
      }
    }

    #endregion

    #region LocalHost

    [Browsable(true)]
    [Category("AS2Sender")]
    [DefaultValue("")]
    [Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public string LocalHost {
      get {
        try {
          return obj.GetLocalHost();
        }
        catch(EdiEngineException e) {
          throw new InEDIAs2senderException(e);
        }
      }
      set {
        try {
          obj.SetLocalHost(value);
        }
        catch(EdiEngineException e) {
          throw new InEDIAs2senderException(e);
        }
      }
    }

    #endregion

    #region LogDirectory

    [Browsable(true)]
    [Category("AS2Sender")]
    [Description("The path to a directory for logging.")]
    [DefaultValue("")]
    public string LogDirectory {
      get {
        try {
          return obj.GetLogDirectory();
        }
        catch(EdiEngineException e) {
          throw new InEDIAs2senderException(e);
        }
      }
      set {
        try {
          obj.SetLogDirectory(value);
        }
        catch(EdiEngineException e) {
          throw new InEDIAs2senderException(e);
        }
      }
    }

    #endregion

    #region LogFile

    /// <summary>
    /// LogFile has no setter. The engine supplies the value, and
    /// DesignerSerializationVisibility.Hidden keeps it out of generated code.
    /// </summary>
    [Browsable(true)]
    [Category("AS2Sender")]
    [DefaultValue("")]
    [Description("The log file written.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [ReadOnly(true)]
    public string LogFile {
      get {
        try {
          return obj.GetLogFile();
        }
        catch(EdiEngineException e) {
          throw new InEDIAs2senderException(e);
        }
      }
      
    }

    #endregion

    #region MDNDeliveryOption

    [Browsable(true)]
    [Category("AS2Sender")]
    [DefaultValue("")]
    [Description("A URL indicating how the receipt is to be delivered.")]
    public string MDNDeliveryOption {
      get {
        try {
          return obj.GetMDNDeliveryOption();
        }
        catch(EdiEngineException e) {
          throw new InEDIAs2senderException(e);
        }
      }
      set {
        try {
          obj.SetMDNDeliveryOption(value);
        }
        catch(EdiEngineException e) {
          throw new InEDIAs2senderException(e);
        }
      }
    }

    #endregion

    #region MDNOptions

    [Browsable(true)]
    [Category("AS2Sender")]
    [DefaultValue("signed-receipt-protocol=optional, pkcs7-signature; signed-receipt-micalg=optional, sha-256, sha1")]
    [Description("Used to indicate the options requested for the MDN receipt.")]
    public string MDNOptions {
      get {
        try {
          return obj.GetMDNOptions();
        }
        catch(EdiEngineException e) {
          throw new InEDIAs2senderException(e);
        }
      }
      set {
        try {
          obj.SetMDNOptions(value);
        }
        catch(EdiEngineException e) {
          throw new InEDIAs2senderException(e);
        }
      }
    }

    #endregion

    #region MDNTo

    [Browsable(true)]
    [Category("AS2Sender")]
    [DefaultValue("")]
    [Description("Used to indicate that a message disposition notification is requested.")]
    public string MDNTo {
      get {
        try {
          return obj.GetMDNTo();
        }
        catch(EdiEngineException e) {
          throw new InEDIAs2senderException(e);
        }
      }
      set {
        try {
          obj.SetMDNTo(value);
        }
        catch(EdiEngineException e) {
          throw new InEDIAs2senderException(e);
        }
      }
    }

    #endregion

    #region MessageId

    /// <summary>
    /// The property is hidden from the designer but settable at run time. The value goes to the
    /// engine unchanged.
    /// </summary>
    [Browsable(false)]
    [Category("AS2Sender")]
    [DefaultValue("")]
    [Description("The Id of the message.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public string MessageId {
      get {
        try {
          return obj.GetMessageId();
        }
        catch(EdiEngineException e) {
          throw new InEDIAs2senderException(e);
        }
      }
      set {
        try {
          obj.SetMessageId(value);
        }
        catch(EdiEngineException e) {
          throw new InEDIAs2senderException(e);
        }
      }
    }

    #endregion

    #region OriginalContentMIC

    [Browsable(true)]
    [Category("AS2Sender")]
    [DefaultValue("")]
    [Description("The Message Integrity Check(s) (one-way hash) of the outgoing message.")]
    public string OriginalContentMIC {
      get {
        try {
          return obj.GetOriginalContentMIC();
        }
        catch(EdiEngineException e) {
          throw new InEDIAs2senderException(e);
        }
      }
      set {
        try {
          obj.SetOriginalContentMIC(value);
        }
        catch(EdiEngineException e) {
          throw new InEDIAs2senderException(e);
        }
      }
    }

    #endregion

    #region RestartDirectory

    [Browsable(true)]
    [Category("AS2Sender")]
    [Description("The directory to log cached files when using AS2 restart functionality.")]
    [DefaultValue("")]
    public string RestartDirectory {
      get {
        try {
          return obj.GetRestartDirectory();
        }
        catch(EdiEngineException e) {
          throw new InEDIAs2senderException(e);
        }
      }
      set {
        try {
          obj.SetRestartDirectory(value);
        }
        catch(EdiEngineException e) {
          throw new InEDIAs2senderException(e);
        }
      }
    }

    #endregion

    #region SignatureAlgorithm

    [Browsable(true)]
    [Category("AS2Sender")]
    [DefaultValue("sha-256")]
    [Description("Signature algorithm to be used in outgoing messages.")]
    public string SignatureAlgorithm {
      get {
        try {
          return obj.GetSignatureAlgorithm();
        }
        catch(EdiEngineException e) {
          throw new InEDIAs2senderException(e);
        }
      }
      set {
        try {
          obj.SetSignatureAlgorithm(value);
        }
        catch(EdiEngineException e) {
          throw new InEDIAs2senderException(e);
        }
      }
    }

    #endregion

    #region Subject

    [Browsable(true)]
    [Category("AS2Sender")]
    [Description("The subject of the message.")]
    [DefaultValue("")]
    public string Subject {
      get {
        try {
          return obj.GetSubject();
        }
        catch(EdiEngineException e) {
          throw new InEDIAs2senderException(e);
        }
      }
      set {
        try {
          obj.SetSubject(value);
        }
        catch(EdiEngineException e) {
          throw new InEDIAs2senderException(e);
        }
      }
    }

    #endregion

    #region Timeout

    [Browsable(true)]
    [Category("AS2Sender")]
    [DefaultValue(60)]
    [Description("A timeout for the component.")]
    public int Timeout {
      get {
        try {
          // The getter reads the timeout through the Jt view of obj, but the setter writes it
          // through obj.SetTimeout. Both must keep referring to the same value.
          return ((ibe160C.Jt)obj).GetTimeout();
        }
        catch(EdiEngineException e) {
          throw new InEDIAs2senderException(e);
        }
      }
      set {
        try {
          obj.SetTimeout(value);
        }
        catch(EdiEngineException e) {
          throw new InEDIAs2senderException(e);
        }
      }
    }

    #endregion

    #region URL

    [Browsable(true)]
    [Category("AS2Sender")]
    [DefaultValue("")]
    [Description("The URL to which the request is made.")]
    public string URL {
      get {
        try {
          // URL is read and written through the HttpClientBase view of obj. The constructor sets its default
          // the same way.
          return ((ibe160C.HttpClientBase)obj).GetURL();
        }
        catch(EdiEngineException e) {
          throw new InEDIAs2senderException(e);
        }
      }
      set {
        try {
          ((ibe160C.HttpClientBase)obj).SetURL(value);
        }
        catch(EdiEngineException e) {
          throw new InEDIAs2senderException(e);
        }
      }
    }

    #endregion

    #region UserAgent

    [Browsable(true)]
    [Category("AS2Sender")]
    [DefaultValue("EDI Integrator AS2Sender Component - www.nsoftware.com")]
    [Description("Information about the user agent.")]
    public string UserAgent {
      get {
        try {
          return obj.GetUserAgent();
        }
        catch(EdiEngineException e) {
          throw new InEDIAs2senderException(e);
        }
      }
      set {
        try {
          obj.SetUserAgent(value);
        }
        catch(EdiEngineException e) {
          throw new InEDIAs2senderException(e);
        }
      }
    }

    #endregion


    #endregion

    #region Public Methods


    /// <summary>
    /// After the one-time key step, the exact, case-sensitive string "NodeID" returns ibe160C.J.m()
    /// without reaching the engine. Any other string, including "nodeid", goes to the engine's
    /// Config.
    /// </summary>
    public string Config(string configurationString) {
      // This guard opens every public method. On the first method call of an instance that hasn't
      // passed a key check, ibe160C.n.s receives the current rtk, possibly null, and later calls
      // skip it.
      if(!rtk_pass) {
        ibe160C.n.s(91, typeof(nsoftware.InEDI.As2sender), rtk);
        rtk_pass = true;
      }
      if(configurationString == "NodeID") { return ibe160C.J.m(); }
      try {
        // Errors of type EdiEngineException from obj are rethrown as InEDIAs2senderException, as in every property
        // and method below.
        return ((um)obj).Config(configurationString);
      }
      catch(EdiEngineException e) {
        throw new InEDIAs2senderException(e);
      }
    }

    /// <summary>
    /// This goes through the same one-time key step and then forwards to the engine. There are no
    /// arguments to check.
    /// </summary>
    public void DoEvents() {
      if(!rtk_pass) {
        ibe160C.n.s(91, typeof(nsoftware.InEDI.As2sender), rtk);
        rtk_pass = true;
      }
      try {
        obj.DoEvents();
      }
      catch(EdiEngineException e) {
        throw new InEDIAs2senderException(e);
      }
    }


    /// <summary>
    /// After the key step, the call goes to obj.cI, and any EdiEngineException is rethrown as
    /// InEDIAs2senderException.
    /// </summary>
    public void Interrupt() {
      if(!rtk_pass) {
        ibe160C.n.s(91, typeof(nsoftware.InEDI.As2sender), rtk);
        rtk_pass = true;
      }
      try {
        obj.cI();
      }
      catch(EdiEngineException e) {
        throw new InEDIAs2senderException(e);
      }
    }


    /// <summary>
    /// Post forwards to the engine with no arguments. Everything it uses comes from the properties
    /// set beforehand.
    /// </summary>
    public void Post() {
      if(!rtk_pass) {
        ibe160C.n.s(91, typeof(nsoftware.InEDI.As2sender), rtk);
        rtk_pass = true;
      }
      try {
        obj.Post();
      }
      catch(EdiEngineException e) {
        throw new InEDIAs2senderException(e);
      }
    }


    /// <summary>
    /// ReadAsyncReceipt takes no arguments. It relies on engine state set earlier through the
    /// properties.
    /// </summary>
    public void ReadAsyncReceipt() {
      if(!rtk_pass) {
        ibe160C.n.s(91, typeof(nsoftware.InEDI.As2sender), rtk);
        rtk_pass = true;
      }
      try {
        obj.ReadAsyncReceipt();
      }
      catch(EdiEngineException e) {
        throw new InEDIAs2senderException(e);
      }
    }


    /// <summary>
    /// After the key step, the call goes to obj.ca. Reset takes no arguments.
    /// </summary>
    public void Reset() {
      if(!rtk_pass) {
        ibe160C.n.s(91, typeof(nsoftware.InEDI.As2sender), rtk);
        rtk_pass = true;
      }
      try {
        obj.ca();
      }
      catch(EdiEngineException e) {
        throw new InEDIAs2senderException(e);
      }
    }


    /// <summary>
    /// Restart forwards to the engine with no arguments. It relies on engine state set through
    /// properties such as RestartDirectory.
    /// </summary>
    public void Restart() {
      if(!rtk_pass) {
        ibe160C.n.s(91, typeof(nsoftware.InEDI.As2sender), rtk);
        rtk_pass = true;
      }
      try {
        obj.Restart();
      }
      catch(EdiEngineException e) {
        throw new InEDIAs2senderException(e);
      }
    }


    /// <summary>
    /// requestId goes to the engine unchanged, with no null or empty check here.
    /// </summary>
    public void SendCEMRequest(string requestId) {
      if(!rtk_pass) {
        ibe160C.n.s(91, typeof(nsoftware.InEDI.As2sender), rtk);
        rtk_pass = true;
      }
      try {
        obj.SendCEMRequest(requestId);
      }
      catch(EdiEngineException e) {
        throw new InEDIAs2senderException(e);
      }
    }


    /// <summary>
    /// requestId goes to the engine unchanged, like in SendCEMRequest.
    /// </summary>
    public void SendCEMResponse(string requestId) {
      if(!rtk_pass) {
        ibe160C.n.s(91, typeof(nsoftware.InEDI.As2sender), rtk);
        rtk_pass = true;
      }
      try {
        obj.SendCEMResponse(requestId);
      }
      catch(EdiEngineException e) {
        throw new InEDIAs2senderException(e);
      }
    }


    /// <summary>
    /// Both strings go to the engine unchanged. Validation of names and values, if any, happens
    /// there.
    /// </summary>
    public void SetRequestHeader(string headerName, string headerValue) {
      if(!rtk_pass) {
        ibe160C.n.s(91, typeof(nsoftware.InEDI.As2sender), rtk);
        rtk_pass = true;
      }
      try {
        obj.SetRequestHeader(headerName, headerValue);
      }
      catch(EdiEngineException e) {
        throw new InEDIAs2senderException(e);
      }
    }


    /// <summary>
    /// profile goes to the engine unchanged, with no null or empty check here.
    /// </summary>
    public void SetTPInfo(string profile) {
      if(!rtk_pass) {
        ibe160C.n.s(91, typeof(nsoftware.InEDI.As2sender), rtk);
        rtk_pass = true;
      }
      try {
        obj.SetTPInfo(profile);
      }
      catch(EdiEngineException e) {
        throw new InEDIAs2senderException(e);
      }
    }


    /// <summary>
    /// VerifyReceipt forwards to the engine with no arguments. It relies on engine state set
    /// earlier, such as MDNReceipt.
    /// </summary>
    public void VerifyReceipt() {
      if(!rtk_pass) {
        ibe160C.n.s(91, typeof(nsoftware.InEDI.As2sender), rtk);
        rtk_pass = true;
      }
      try {
        obj.VerifyReceipt();
      }
      catch(EdiEngineException e) {
        throw new InEDIAs2senderException(e);
      }
    }

    #endregion
  }
}
