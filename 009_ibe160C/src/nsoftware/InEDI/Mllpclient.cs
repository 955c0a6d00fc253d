/*
 * Wraps an inner MllpClientEngine in a Windows Forms component that exposes MLLP client settings,
 * connection control and events. Properties and methods forward to that inner object and turn any
 * EdiEngineException it throws into InEDIMllpclientException. The public Fire methods each build
 * an event-argument object, stamp it with the inner object's current charset, and raise the
 * matching event, either directly or marshalled through the InvokeThrough control. If a handler
 * throws, the error is reported to OnError and then handed back to the inner object. The
 * constructor settles a license check. Config, the Connected setter and the methods in the Methods
 * region also run a one-time step guarded by rtk_pass before forwarding.
 */
#pragma warning disable 1591

using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;




namespace nsoftware.InEDI {
  /// <summary>
  /// DefaultEvent makes a designer double-click create an OnTransfer handler. LicenseProvider makes
  /// LicenseManager.Validate consult MllpclientExtraValues for this type, which the constructor's
  /// last two license branches rely on.
  /// </summary>
  [DefaultEvent("OnTransfer")]
  [LicenseProviderAttribute(typeof(MllpclientExtraValues))]
  public class Mllpclient : System.ComponentModel.Component, ibe160C.Iur, ibe160C.JS {
    /// <summary>
    /// Private key handed to LicenseManager.LockContext and UnlockContext, so only this class can
    /// unlock the context it swaps in the constructor. It is static, so every instance shares one
    /// key.
    /// </summary>
    private static readonly object licenseManagerLock = new object();

    // Constructors
    public Mllpclient() : this((IContainer)null, null) {
    }
    /// <summary>
    /// A non-null key reaches the constructor's second license branch, but only when ibe160C.um.T()
    /// returns false.
    /// </summary>
    public Mllpclient(String rtk) : this((IContainer)null, rtk) {
    }
    /// <summary>
    /// Used by the designer; the container adopts the component, and no key is passed.
    /// </summary>
    public Mllpclient(IContainer container) : this(container, null) {
    }

    #region Private Fields

    // Runtime key variables
    private String rtk = null;
    /// <summary>
    /// Static, so it is shared by all instances. GetHttpContext prefers it when it is non-null and
    /// otherwise falls back to GetHttpContextBase.
    /// </summary>
    static private object httpCtx = null;

    /// <summary>
    /// As written this returns null, so GetHttpContext yields null unless httpCtx holds an object.
    /// </summary>
    static private object GetHttpContextBase() {

      return null;

    }

    /// <summary>
    /// Result feeds the constructor's third license branch; a non-null result is needed to take
    /// that branch.
    /// </summary>
    static private object GetHttpContext() {

      // Any exception is swallowed and reported as null, so the constructor's branch test cannot
      // throw from here.
      try {
        return httpCtx == null ? GetHttpContextBase() : httpCtx;
      }
      catch {
        return null;
      }
    }

    // Private instance of the real object
    private ibe160C.MllpClientEngine obj;
    // Fields for Event Handling and Invoking
    private object syncObj;

    // Designer License field
    // Used to verify that a valid development license exists
    private System.ComponentModel.License lob = null;

    #endregion

    /// <summary>
    /// Each delegate pairs the sender with a matching argument class. The events below are raised
    /// from the Fire methods, and OnError is also raised from their catch blocks.
    /// </summary>
    public delegate void OnAckInHandler(object sender, MllpclientAckInEventArgs e);
    public delegate void OnAckOutHandler(object sender, MllpclientAckOutEventArgs e);
    public delegate void OnConnectedHandler(object sender, MllpclientConnectedEventArgs e);
    public delegate void OnConnectionStatusHandler(object sender, MllpclientConnectionStatusEventArgs e);
    public delegate void OnDisconnectedHandler(object sender, MllpclientDisconnectedEventArgs e);
    public delegate void OnEndTransferHandler(object sender, MllpclientEndTransferEventArgs e);
    public delegate void OnErrorHandler(object sender, MllpclientErrorEventArgs e);
    public delegate void OnLogHandler(object sender, MllpclientLogEventArgs e);
    public delegate void OnSSLServerAuthenticationHandler(object sender, MllpclientSSLServerAuthenticationEventArgs e);
    public delegate void OnSSLStatusHandler(object sender, MllpclientSSLStatusEventArgs e);
    public delegate void OnStartTransferHandler(object sender, MllpclientStartTransferEventArgs e);
    public delegate void OnTransferHandler(object sender, MllpclientTransferEventArgs e);

    /// <summary>
    /// Raised by FireAckIn; the handler sees Accepted as passed by the caller.
    /// </summary>
    [Description("Fires immediately after receiving an acknowledgement from the server.")]
    public event OnAckInHandler OnAckIn;

    /// <summary>
    /// Raised by FireAckOut. A handler can change Accept, and that value is written back to the
    /// caller's one-element array.
    /// </summary>
    [Description("Fires immediately before sending an acknowledgement to the server.")]
    public event OnAckOutHandler OnAckOut;

    [Description("Fired immediately after a connection completes (or fails).")]
    public event OnConnectedHandler OnConnected;

    [Description("Fired to indicate changes in connection state.")]
    public event OnConnectionStatusHandler OnConnectionStatus;

    [Description("Fired when a connection is closed.")]
    public event OnDisconnectedHandler OnDisconnected;

    [Description("Fires after incoming HL7 data finishes transferring.")]
    public event OnEndTransferHandler OnEndTransfer;

    /// <summary>
    /// Besides FireError, the catch block of every other Fire method raises this event directly on
    /// the current thread, without InvokeThrough marshalling, when a handler throws.
    /// </summary>
    [Description("Information about errors during data delivery.")]
    public event OnErrorHandler OnError;

    [Description("Provides logging information.")]
    public event OnLogHandler OnLog;

    /// <summary>
    /// Raised by FireSSLServerAuthentication. As with OnAckOut, the handler's Accept value is
    /// copied back to the caller's array.
    /// </summary>
    [Description("Fired after the server presents its certificate to the client.")]
    public event OnSSLServerAuthenticationHandler OnSSLServerAuthentication;

    [Description("Shows the progress of the secure connection.")]
    public event OnSSLStatusHandler OnSSLStatus;

    [Description("Fires before incoming HL7 data begins transferring.")]
    public event OnStartTransferHandler OnStartTransfer;

    /// <summary>
    /// The default event named by the class attribute; FireTransfer raises it with a byte count and
    /// a data array.
    /// </summary>
    [Description("Fires during incoming data transfer.")]
    public event OnTransferHandler OnTransfer;

    /// <summary>
    /// When it is non-null and reports InvokeRequired, the Fire methods run handlers through
    /// BeginInvoke on it. When it is null, handlers run on the thread that called the Fire method.
    /// </summary>
    System.ComponentModel.ISynchronizeInvoke invoker = null;

#region Runtime License Property (Design Time)

    [Description("Runtime license key (derived automatically from the development license).")]
    [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Category("MLLPClient")]
    [DefaultValue("")]
    public string RuntimeLicense {
      // Returns the cached key if it is non-empty. Otherwise it calls ibe160C.n.E with this type,
      // caches whatever that returns, swallows any exception, and maps a null result to "" so
      // callers never see null.
      get {
        if(rtk != null && rtk.Length > 0)
          return rtk;
        try {
          // Passed by reference as the call requires; its value afterward is not read here.
          int size = 0;
          rtk = ibe160C.n.E(83, typeof(Mllpclient), ref size);
        } catch (Exception) {
        }
        return (rtk == null) ? "" : rtk;
      }
      // Null or empty input leaves rtk unchanged. For "-", the first test stores "-" (length 1)
      // and the second then resets rtk to null, so the next get goes back to ibe160C.n.E.
      set {
        if(value != null && value.Length > 0)
          rtk = value;
        if(value == "-")
          rtk = null;
      }
    }
#endregion

    /// <summary>
    /// MyDispose runs inside try so base.Dispose still runs if it throws. It runs whether disposing
    /// is true or false.
    /// </summary>
    protected override void Dispose(bool disposing) {
      try {
        MyDispose();
      }
      finally {
        base.Dispose(disposing);
      }
    }

    /// <summary>
    /// Adds itself to a non-null container first, then builds the engine, then takes exactly one of
    /// four license branches in order. Only the final branch lets a LicenseManager failure escape
    /// the constructor.
    /// </summary>
    public Mllpclient(System.ComponentModel.IContainer container, String rtk) {
      if(container != null)
        container.Add(this);

     // These are the initial values behind the DefaultValue attributes: KeepAlive false, LocalPort
     // 0, RemoteHost empty, RemotePort 0 and Timeout 60. A EdiEngineException thrown here is swallowed so
     // construction can still reach the license check.
     try {
      // Must exist before the engine, because the engine receives it as a constructor argument.
      syncObj = new object();
      // The engine is handed this component, so it holds a reference back to the wrapper.
      obj = new ibe160C.MllpClientEngine(this, syncObj);
      obj.SetKeepAlive(false);
      obj.SetLocalPort(0);
      // The same call the RemoteHost setter makes, here with an empty string to match that
      // property's DefaultValue.
      obj.BQ("");
      obj.SetRemotePort(0);
      obj.SetTimeout(60);
     } catch (ibe160C.EdiEngineException) {
     }

      // Checked first. If it returns true, a key passed to the constructor is not stored in rtk,
      // so a later RuntimeLicense read falls back to ibe160C.n.E.
      if (ibe160C.um.T()) {
        rtk_pass = true;
      } else if(rtk != null) {
        this.rtk = rtk;
        ibe160C.n.s(83, typeof(Mllpclient), rtk);
        rtk_pass = true;
      } else if(GetHttpContext() != null && System.ComponentModel.LicenseManager.CurrentContext.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime) {
        // Locking the LicenseManager type object serializes this context swap with any other code
        // in the process that locks the same object.
        lock(typeof(System.ComponentModel.LicenseManager)) {
          System.ComponentModel.LicenseContext savedContext = System.ComponentModel.LicenseManager.CurrentContext;
          try {
            // The replacement context is installed before LockContext, because the CurrentContext
            // setter throws while the context is locked.
            System.ComponentModel.LicenseManager.CurrentContext = new ibe160C.f();
            System.ComponentModel.LicenseManager.LockContext(licenseManagerLock);
            System.ComponentModel.LicenseManager.Validate(typeof(Mllpclient), this);
          } catch(System.Exception) {
          } finally {
            // Unlock comes before restoring savedContext, since the setter would throw while still
            // locked. The finally block ensures both steps run even when Validate fails.
            System.ComponentModel.LicenseManager.UnlockContext(licenseManagerLock);
            System.ComponentModel.LicenseManager.CurrentContext = savedContext;
          }
        }
      } else {
        // LicenseManager.Validate throws LicenseException when no valid license is found, and that
        // exception propagates out of the constructor. On success the returned License is kept in
        // lob for MyDispose. rtk_pass stays false.
        lob = System.ComponentModel.LicenseManager.Validate(typeof(Mllpclient), this);
      }
    }

    /*
      * Cleanup all the objects
      */
    private void MyDispose() {
      // Clearing lob after disposing it means a second MyDispose call skips it. obj is not
      // cleared, so each call to MyDispose reaches obj.Dispose.
      if(lob != null) {
        lob.Dispose();
        lob = null;
      }
      if (obj != null) obj.Dispose();
    }

    [Description("Information about the component. Click to visit the product web page.")]
    [DefaultValue("EDI Integrator 2016 - www.nsoftware.com")]
    [Editor(typeof(AboutMllpclientTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
    [ParenthesizePropertyName(true)]
    public string About {
      // Returns fixed text. The setter ignores its value so the designer can assign the property
      // without effect.
      get { return "EDI Integrator 2016 [Build 7259]"; }
      set {}
    }
#region InvokeThrough Props (Design Time)

    [DefaultValue(null), Description("If set to a valid Control, all event calls are synchronized through it."),
    Browsable(true)]
    public System.Windows.Forms.Control InvokeThrough {
      // The cast holds because invoker is assigned only from this setter, which accepts only a
      // Control. Setting null switches handlers back to running on the raising thread.
      get { return (System.Windows.Forms.Control)invoker; }
      set { invoker = value; }
    }
#endregion InvokeThrough Props (Design Time)


#region SyncRoot
    [Browsable(false)]
    [Description("Gets or sets an object that can be used to synchronize access to this component.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public object SyncRoot {
      // The read and the write go to different members of the inner object, shown here as um.m and
      // MllpClientEngine.T.
      get{return ((ibe160C.um)obj).GetSyncRoot();}
      // Passes the value straight to the engine; no lock is taken here.
      set{obj.SetSyncRoot(value);}
    }
#endregion SyncRoot


#region Events Calling Methods

    /// <summary>
    /// Hidden from editors because it is meant to be called from outside user code, not by the
    /// application.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireAckIn(bool accepted) {
      // With no subscribers nothing is built and obj.z is never reached, so unhandled events cost
      // nothing.
      if(OnAckIn != null) {
        MllpclientAckInEventArgs e = new MllpclientAckInEventArgs();
        e.Charset = ((ibe160C.um)obj).GetCharset();
        e._Accepted = accepted;
        try {
          if(invoker != null && invoker.InvokeRequired) {
            lock(syncObj) {
              // Sender and args travel in an object array, matching the delegate's (sender, e)
              // parameters.
              IAsyncResult r = invoker.BeginInvoke(OnAckIn, new object[] {this, e});
              while(!r.IsCompleted)
                ibe160C.wx.J(syncObj, 10);
              invoker.EndInvoke(r);
            }
          } else
            OnAckIn(this, e);
        }
        // user code exception
        catch(System.Exception ex) {
          // For a handler that throws with message "boom", the wrapped exception is built from
          // "External application error: boom" with code -1.
          ibe160C.EdiEngineException iberr = new ibe160C.EdiEngineException(ex, -1, "External application error: " + ex.Message);

          if(this.OnError != null) {
            MllpclientErrorEventArgs ee = new MllpclientErrorEventArgs();
            ee._ErrorCode = iberr.U();
            ee._Description = iberr.w();
            this.OnError(this, ee);
          }
          obj.z(iberr);
        }
      }
    }

    /// <summary>
    /// accept acts as an in/out slot. Element 0 seeds the args and receives the handler's answer
    /// afterward. An empty array throws IndexOutOfRangeException before the try block, so it is not
    /// wrapped.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireAckOut(bool[] accept) {
      if(OnAckOut != null) {
        MllpclientAckOutEventArgs e = new MllpclientAckOutEventArgs();
        e.Charset = ((ibe160C.um)obj).GetCharset();
        e._Accept = accept[0];
        try {
          if(invoker != null && invoker.InvokeRequired) {
            lock(syncObj) {
              IAsyncResult r = invoker.BeginInvoke(OnAckOut, new object[] {this, e});
              while(!r.IsCompleted)
                ibe160C.wx.J(syncObj, 10);
              invoker.EndInvoke(r);
            }
          } else
            OnAckOut(this, e);
        }
        // user code exception
        catch(System.Exception ex) {
          ibe160C.EdiEngineException iberr = new ibe160C.EdiEngineException(ex, -1, "External application error: " + ex.Message);

          if(this.OnError != null) {
            MllpclientErrorEventArgs ee = new MllpclientErrorEventArgs();
            ee._ErrorCode = iberr.U();
            ee._Description = iberr.w();
            this.OnError(this, ee);
          }
          obj.z(iberr);
        }
        // Runs after the try and catch, so a handler that threw still returns whatever Accept held
        // at that point. With no subscribers this line is skipped and accept[0] keeps the caller's
        // value.
        accept[0] = e._Accept;
      }
    }

    /// <summary>
    /// Copies the status code and description into the args; otherwise the same dispatch and error
    /// path as FireAckIn.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireConnected(int statusCode, string description) {
      if(OnConnected != null) {
        MllpclientConnectedEventArgs e = new MllpclientConnectedEventArgs();
        e.Charset = ((ibe160C.um)obj).GetCharset();
        e._StatusCode = statusCode;
        e._Description = description;
        try {
          if(invoker != null && invoker.InvokeRequired) {
            lock(syncObj) {
              IAsyncResult r = invoker.BeginInvoke(OnConnected, new object[] {this, e});
              while(!r.IsCompleted)
                ibe160C.wx.J(syncObj, 10);
              invoker.EndInvoke(r);
            }
          } else
            OnConnected(this, e);
        }
        // user code exception
        catch(System.Exception ex) {
          ibe160C.EdiEngineException iberr = new ibe160C.EdiEngineException(ex, -1, "External application error: " + ex.Message);

          if(this.OnError != null) {
            MllpclientErrorEventArgs ee = new MllpclientErrorEventArgs();
            ee._ErrorCode = iberr.U();
            ee._Description = iberr.w();
            this.OnError(this, ee);
          }
          obj.z(iberr);
        }
      }
    }

    /// <summary>
    /// Adds the connectionEvent string to the status code and description; dispatch and error
    /// handling follow FireAckIn.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireConnectionStatus(string connectionEvent, int statusCode, string description) {
      if(OnConnectionStatus != null) {
        MllpclientConnectionStatusEventArgs e = new MllpclientConnectionStatusEventArgs();
        e.Charset = ((ibe160C.um)obj).GetCharset();
        e._ConnectionEvent = connectionEvent;
        e._StatusCode = statusCode;
        e._Description = description;
        try {
          if(invoker != null && invoker.InvokeRequired) {
            lock(syncObj) {
              IAsyncResult r = invoker.BeginInvoke(OnConnectionStatus, new object[] {this, e});
              while(!r.IsCompleted)
                ibe160C.wx.J(syncObj, 10);
              invoker.EndInvoke(r);
            }
          } else
            OnConnectionStatus(this, e);
        }
        // user code exception
        catch(System.Exception ex) {
          ibe160C.EdiEngineException iberr = new ibe160C.EdiEngineException(ex, -1, "External application error: " + ex.Message);

          if(this.OnError != null) {
            MllpclientErrorEventArgs ee = new MllpclientErrorEventArgs();
            ee._ErrorCode = iberr.U();
            ee._Description = iberr.w();
            this.OnError(this, ee);
          }
          obj.z(iberr);
        }
      }
    }

    /// <summary>
    /// Same fields as FireConnected, raised on OnDisconnected.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireDisconnected(int statusCode, string description) {
      if(OnDisconnected != null) {
        MllpclientDisconnectedEventArgs e = new MllpclientDisconnectedEventArgs();
        e.Charset = ((ibe160C.um)obj).GetCharset();
        e._StatusCode = statusCode;
        e._Description = description;
        try {
          if(invoker != null && invoker.InvokeRequired) {
            lock(syncObj) {
              IAsyncResult r = invoker.BeginInvoke(OnDisconnected, new object[] {this, e});
              while(!r.IsCompleted)
                ibe160C.wx.J(syncObj, 10);
              invoker.EndInvoke(r);
            }
          } else
            OnDisconnected(this, e);
        }
        // user code exception
        catch(System.Exception ex) {
          ibe160C.EdiEngineException iberr = new ibe160C.EdiEngineException(ex, -1, "External application error: " + ex.Message);

          if(this.OnError != null) {
            MllpclientErrorEventArgs ee = new MllpclientErrorEventArgs();
            ee._ErrorCode = iberr.U();
            ee._Description = iberr.w();
            this.OnError(this, ee);
          }
          obj.z(iberr);
        }
      }
    }

    /// <summary>
    /// Carries no data beyond the charset.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireEndTransfer() {
      if(OnEndTransfer != null) {
        MllpclientEndTransferEventArgs e = new MllpclientEndTransferEventArgs();
        e.Charset = ((ibe160C.um)obj).GetCharset();
        try {
          if(invoker != null && invoker.InvokeRequired) {
            lock(syncObj) {
              IAsyncResult r = invoker.BeginInvoke(OnEndTransfer, new object[] {this, e});
              while(!r.IsCompleted)
                ibe160C.wx.J(syncObj, 10);
              invoker.EndInvoke(r);
            }
          } else
            OnEndTransfer(this, e);
        }
        // user code exception
        catch(System.Exception ex) {
          ibe160C.EdiEngineException iberr = new ibe160C.EdiEngineException(ex, -1, "External application error: " + ex.Message);

          if(this.OnError != null) {
            MllpclientErrorEventArgs ee = new MllpclientErrorEventArgs();
            ee._ErrorCode = iberr.U();
            ee._Description = iberr.w();
            this.OnError(this, ee);
          }
          obj.z(iberr);
        }
      }
    }

    /// <summary>
    /// Unlike the other Fire methods, its catch block does not raise OnError again, since that
    /// would call the handler that just threw. The error goes only to obj.z.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireError(int errorCode, string description) {
      if(OnError != null) {
        MllpclientErrorEventArgs e = new MllpclientErrorEventArgs();
        e.Charset = ((ibe160C.um)obj).GetCharset();
        e._ErrorCode = errorCode;
        e._Description = description;
        try {
          if(invoker != null && invoker.InvokeRequired) {
            lock(syncObj) {
              IAsyncResult r = invoker.BeginInvoke(OnError, new object[] {this, e});
              while(!r.IsCompleted)
                ibe160C.wx.J(syncObj, 10);
              invoker.EndInvoke(r);
            }
          } else
            OnError(this, e);
        }
        // user code exception
        catch(System.Exception ex) {
          ibe160C.EdiEngineException iberr = new ibe160C.EdiEngineException(ex, -1, "External application error: " + ex.Message);

          obj.z(iberr);
        }
      }
    }

    /// <summary>
    /// Passes the level, message and log type through; dispatch and error handling match FireAckIn.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireLog(int logLevel, string message, string logType) {
      if(OnLog != null) {
        MllpclientLogEventArgs e = new MllpclientLogEventArgs();
        e.Charset = ((ibe160C.um)obj).GetCharset();
        e._LogLevel = logLevel;
        e._Message = message;
        e._LogType = logType;
        try {
          if(invoker != null && invoker.InvokeRequired) {
            lock(syncObj) {
              IAsyncResult r = invoker.BeginInvoke(OnLog, new object[] {this, e});
              while(!r.IsCompleted)
                ibe160C.wx.J(syncObj, 10);
              invoker.EndInvoke(r);
            }
          } else
            OnLog(this, e);
        }
        // user code exception
        catch(System.Exception ex) {
          ibe160C.EdiEngineException iberr = new ibe160C.EdiEngineException(ex, -1, "External application error: " + ex.Message);

          if(this.OnError != null) {
            MllpclientErrorEventArgs ee = new MllpclientErrorEventArgs();
            ee._ErrorCode = iberr.U();
            ee._Description = iberr.w();
            this.OnError(this, ee);
          }
          obj.z(iberr);
        }
      }
    }

    /// <summary>
    /// certEncoded is assigned to _CertEncodedB as given, without a clone here. accept follows the
    /// same one-element in/out rule as FireAckOut.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
      if(OnSSLServerAuthentication != null) {
        MllpclientSSLServerAuthenticationEventArgs e = new MllpclientSSLServerAuthenticationEventArgs();
        e.Charset = ((ibe160C.um)obj).GetCharset();
        e._CertEncodedB = certEncoded;
        e._CertSubject = certSubject;
        e._CertIssuer = certIssuer;
        e._Status = status;
        e._Accept = accept[0];
        try {
          if(invoker != null && invoker.InvokeRequired) {
            lock(syncObj) {
              IAsyncResult r = invoker.BeginInvoke(OnSSLServerAuthentication, new object[] {this, e});
              while(!r.IsCompleted)
                ibe160C.wx.J(syncObj, 10);
              invoker.EndInvoke(r);
            }
          } else
            OnSSLServerAuthentication(this, e);
        }
        // user code exception
        catch(System.Exception ex) {
          ibe160C.EdiEngineException iberr = new ibe160C.EdiEngineException(ex, -1, "External application error: " + ex.Message);

          if(this.OnError != null) {
            MllpclientErrorEventArgs ee = new MllpclientErrorEventArgs();
            ee._ErrorCode = iberr.U();
            ee._Description = iberr.w();
            this.OnError(this, ee);
          }
          obj.z(iberr);
        }
        // Written back even after a handler exception, as in FireAckOut; skipped entirely when
        // there are no subscribers.
        accept[0] = e._Accept;
      }
    }

    /// <summary>
    /// Carries one message string; same dispatch as FireAckIn.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireSSLStatus(string message) {
      if(OnSSLStatus != null) {
        MllpclientSSLStatusEventArgs e = new MllpclientSSLStatusEventArgs();
        e.Charset = ((ibe160C.um)obj).GetCharset();
        e._Message = message;
        try {
          if(invoker != null && invoker.InvokeRequired) {
            lock(syncObj) {
              IAsyncResult r = invoker.BeginInvoke(OnSSLStatus, new object[] {this, e});
              while(!r.IsCompleted)
                ibe160C.wx.J(syncObj, 10);
              invoker.EndInvoke(r);
            }
          } else
            OnSSLStatus(this, e);
        }
        // user code exception
        catch(System.Exception ex) {
          ibe160C.EdiEngineException iberr = new ibe160C.EdiEngineException(ex, -1, "External application error: " + ex.Message);

          if(this.OnError != null) {
            MllpclientErrorEventArgs ee = new MllpclientErrorEventArgs();
            ee._ErrorCode = iberr.U();
            ee._Description = iberr.w();
            this.OnError(this, ee);
          }
          obj.z(iberr);
        }
      }
    }

    /// <summary>
    /// Like FireEndTransfer, it carries only the charset.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireStartTransfer() {
      if(OnStartTransfer != null) {
        MllpclientStartTransferEventArgs e = new MllpclientStartTransferEventArgs();
        e.Charset = ((ibe160C.um)obj).GetCharset();
        try {
          if(invoker != null && invoker.InvokeRequired) {
            lock(syncObj) {
              IAsyncResult r = invoker.BeginInvoke(OnStartTransfer, new object[] {this, e});
              while(!r.IsCompleted)
                ibe160C.wx.J(syncObj, 10);
              invoker.EndInvoke(r);
            }
          } else
            OnStartTransfer(this, e);
        }
        // user code exception
        catch(System.Exception ex) {
          ibe160C.EdiEngineException iberr = new ibe160C.EdiEngineException(ex, -1, "External application error: " + ex.Message);

          if(this.OnError != null) {
            MllpclientErrorEventArgs ee = new MllpclientErrorEventArgs();
            ee._ErrorCode = iberr.U();
            ee._Description = iberr.w();
            this.OnError(this, ee);
          }
          obj.z(iberr);
        }
      }
    }

    /// <summary>
    /// The data array is assigned to _DataB as given, alongside the running byte count.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireTransfer(long bytesTransferred, byte[] data) {
      if(OnTransfer != null) {
        MllpclientTransferEventArgs e = new MllpclientTransferEventArgs();
        e.Charset = ((ibe160C.um)obj).GetCharset();
        e._BytesTransferred = bytesTransferred;
        e._DataB = data;
        try {
          if(invoker != null && invoker.InvokeRequired) {
            lock(syncObj) {
              IAsyncResult r = invoker.BeginInvoke(OnTransfer, new object[] {this, e});
              while(!r.IsCompleted)
                ibe160C.wx.J(syncObj, 10);
              invoker.EndInvoke(r);
            }
          } else
            OnTransfer(this, e);
        }
        // user code exception
        catch(System.Exception ex) {
          ibe160C.EdiEngineException iberr = new ibe160C.EdiEngineException(ex, -1, "External application error: " + ex.Message);

          if(this.OnError != null) {
            MllpclientErrorEventArgs ee = new MllpclientErrorEventArgs();
            ee._ErrorCode = iberr.U();
            ee._Description = iberr.w();
            this.OnError(this, ee);
          }
          obj.z(iberr);
        }
      }
    }

#endregion Events Calling Methods

    #region Properties



    /// <summary>
    /// Each get wraps the engine's FirewallSettings in a new Firewall, so two reads return
    /// different wrapper objects. A null from the engine stays null, and a null set value is passed
    /// on as null.
    /// </summary>
    [Browsable(true)]
    [Description("A set of properties related to firewall access.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Category("MLLPClient")]
    public Firewall Firewall {
      get {
        try {
          ibe160C.FirewallSettings val = obj.oo();
          return (val == null) ? null : new Firewall(val);
        }
        catch(ibe160C.EdiEngineException e) {
          throw new InEDIMllpclientException(e);
        }
      }
      set {
        try {
          obj.Bx( value == null ? null : value.Unwrap());
        }
        catch(ibe160C.EdiEngineException e) {
          throw new InEDIMllpclientException(e);
        }
      }
    }

    /// <summary>
    /// Designer ShouldSerialize hook: the property is written only when it is non-null. It reads
    /// the property, so an engine error surfaces as InEDIMllpclientException.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeFirewall() {
      return !(this.Firewall == null);
    }

    [Category("MLLPClient")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Browsable(true)]
    [Editor(typeof(CertificateUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
    [Description("Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.")]
    public Certificate SSLAcceptServerCert {
      get {
        try {
          ibe160C.CertificateObject val = obj.vm();
          return (val == null) ? null : new Certificate(val);
        }
        catch(ibe160C.EdiEngineException e) {
          throw new InEDIMllpclientException(e);
        }
      }
      set {
        try {
          obj.Tm( value == null ? null : value.Unwrap());
        }
        catch(ibe160C.EdiEngineException e) {
          throw new InEDIMllpclientException(e);
        }
      }
    }

    /// <summary>
    /// Serialize only when a certificate is present.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeSSLAcceptServerCert() {
      return !(SSLAcceptServerCert == null);
    }

    [Category("MLLPClient")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Browsable(true)]
    [Editor(typeof(CertificateUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
    [Description("The certificate to be used during SSL negotiation.")]
    public Certificate SSLCert {
      get {
        try {
          ibe160C.CertificateObject val = obj.cW();
          return (val == null) ? null : new Certificate(val);
        }
        catch(ibe160C.EdiEngineException e) {
          throw new InEDIMllpclientException(e);
        }
      }
      set {
        try {
          obj.cR( value == null ? null : value.Unwrap());
        }
        catch(ibe160C.EdiEngineException e) {
          throw new InEDIMllpclientException(e);
        }
      }
    }

    /// <summary>
    /// Serialize only when a certificate is present.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeSSLCert() {
      return !(SSLCert == null);
    }

    [Category("MLLPClient")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Browsable(true)]
    [ReadOnly(true)]
    [Description("The server certificate for the last established connection.")]
    public Certificate SSLServerCert {
      get {
        try {
          ibe160C.CertificateObject val = obj.vQ();
          return (val == null) ? null : new Certificate(val);
        }
        catch(ibe160C.EdiEngineException e) {
          throw new InEDIMllpclientException(e);
        }
      }
    }

    /// <summary>
    /// Always false, so the designer never writes the server certificate.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeSSLServerCert() {
      return false;
    }

    [Category("MLLPClient")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    [Description("Triggers a connection or disconnection.")]
    [DefaultValue(false)]
    public bool Connected {
      get {
        try {
          return obj.of();
        }
        catch(ibe160C.EdiEngineException e) {
          throw new InEDIMllpclientException(e);
        }
      }
      set {

        if (!rtk_pass) {
          ibe160C.n.s(83, typeof(Mllpclient), rtk);
          rtk_pass = true;
        }

        try {
          obj.BC(value);
        }
        catch(ibe160C.EdiEngineException e) {
          throw new InEDIMllpclientException(e);
        }
      }
    }

    [Category("MLLPClient")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    [Description("The raw HL7 data to send.")]
    public byte[] InputDataB {
      get {
        try {
          return obj.GetInputDataB();
        }
        catch(ibe160C.EdiEngineException e) {
          throw new InEDIMllpclientException(e);
        }
      }
      set {
        try {
          obj.SetInputDataB(value == null ? null : (byte[])(value.Clone()));
        }
        catch(ibe160C.EdiEngineException e) {
          throw new InEDIMllpclientException(e);
        }
      }
    }

    [Category("MLLPClient")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    [Description("The raw HL7 data to send.")]
    [DefaultValue("")]
    public string InputData {
      get {
        try {
          return ibe160C.Kb.U(obj.GetInputDataB(), ((ibe160C.um)obj).GetCharset());

        }
        catch(ibe160C.EdiEngineException e) {
          throw new InEDIMllpclientException(e);
        }
      }
      set {
        try {
          obj.SetInputDataB(ibe160C.Kb.b(value, ((ibe160C.um)obj).GetCharset()));

        }
        catch(ibe160C.EdiEngineException e) {
          throw new InEDIMllpclientException(e);
        }
      }
    }

    /// <summary>
    /// Passes the array, offset and length to ibe160C.Pb.o and sets the result as input data.
    /// Unlike the methods below, it runs no rtk_pass step.
    /// </summary>
    public void SetInputData(byte[] value, int offset, int length) {
      try {
        obj.SetInputDataB(ibe160C.Pb.o(value, offset, length));
      }
      catch(ibe160C.EdiEngineException e) {
        throw new InEDIMllpclientException(e);
      }
    }

    [Category("MLLPClient")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    [Description("The path of a file containing HL7 data to send.")]
    [DefaultValue("")]
    public string InputFilename {
      get {
        try {
          return obj.GetInputFilename();
        }
        catch(ibe160C.EdiEngineException e) {
          throw new InEDIMllpclientException(e);
        }
      }
      set {
        try {
          obj.SetInputFilename(value);
        }
        catch(ibe160C.EdiEngineException e) {
          throw new InEDIMllpclientException(e);
        }
      }
    }

    [Category("MLLPClient")]
    [Browsable(true)]
    [Description("When True, KEEPALIVE packets are enabled (for long connections).")]
    [DefaultValue(false)]
    public bool KeepAlive {
      get {
        try {
          return obj.GetKeepAlive();
        }
        catch(ibe160C.EdiEngineException e) {
          throw new InEDIMllpclientException(e);
        }
      }
      set {
        try {
          obj.SetKeepAlive(value);
        }
        catch(ibe160C.EdiEngineException e) {
          throw new InEDIMllpclientException(e);
        }
      }
    }



    [Browsable(true)]
    [Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Category("MLLPClient")]
    [DefaultValue("")]
    public string LocalHost {
      get {
        try {
          return obj.GetLocalHost();
        }
        catch(ibe160C.EdiEngineException e) {
          throw new InEDIMllpclientException(e);
        }
      }
      set {
        try {
          obj.SetLocalHost(value);
        }
        catch(ibe160C.EdiEngineException e) {
          throw new InEDIMllpclientException(e);
        }
      }
    }

    [Category("MLLPClient")]
    [Browsable(true)]
    [Description("The TCP port in the local host where IPPort binds.")]
    [DefaultValue(0)]
    public int LocalPort {
      get {
        try {
          return obj.GetLocalPort();
        }
        catch(ibe160C.EdiEngineException e) {
          throw new InEDIMllpclientException(e);
        }
      }
      set {
        try {
          obj.SetLocalPort(value);
        }
        catch(ibe160C.EdiEngineException e) {
          throw new InEDIMllpclientException(e);
        }
      }
    }

    [Category("MLLPClient")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    [Description("The raw HL7 data received.")]
    [ReadOnly(true)]
    public byte[] OutputDataB {
      get {
        try {
          return obj.GetOutputDataB();
        }
        catch(ibe160C.EdiEngineException e) {
          throw new InEDIMllpclientException(e);
        }
      }
    }

    [Category("MLLPClient")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    [Description("The raw HL7 data received.")]
    [DefaultValue("")]
    public string OutputData {
      get {
        try {
          return ibe160C.Kb.U(obj.GetOutputDataB(), ((ibe160C.um)obj).GetCharset());

        }
        catch(ibe160C.EdiEngineException e) {
          throw new InEDIMllpclientException(e);
        }
      }
    }

    [Category("MLLPClient")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    [Description("The path of a file in which to store received HL7 data.")]
    [DefaultValue("")]
    public string OutputFilename {
      get {
        try {
          return obj.GetOutputFilename();
        }
        catch(ibe160C.EdiEngineException e) {
          throw new InEDIMllpclientException(e);
        }
      }
      set {
        try {
          obj.SetOutputFilename(value);
        }
        catch(ibe160C.EdiEngineException e) {
          throw new InEDIMllpclientException(e);
        }
      }
    }

    [Category("MLLPClient")]
    [Browsable(true)]
    [Description("The address of the remote host.  Domain names are resolved to IP addresses.")]
    [DefaultValue("")]
    public string RemoteHost {
      get {
        try {
          return obj.GetRemoteHost();
        }
        catch(ibe160C.EdiEngineException e) {
          throw new InEDIMllpclientException(e);
        }
      }
      set {
        try {
          obj.BQ(value);
        }
        catch(ibe160C.EdiEngineException e) {
          throw new InEDIMllpclientException(e);
        }
      }
    }

    [Category("MLLPClient")]
    [Browsable(true)]
    [Description("The TCP port in the remote host.")]
    [DefaultValue(0)]
    public int RemotePort {
      get {
        try {
          return obj.GetRemotePort();
        }
        catch(ibe160C.EdiEngineException e) {
          throw new InEDIMllpclientException(e);
        }
      }
      set {
        try {
          obj.SetRemotePort(value);
        }
        catch(ibe160C.EdiEngineException e) {
          throw new InEDIMllpclientException(e);
        }
      }
    }

    [Category("MLLPClient")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    [Description("Whether TLS/SSL is enabled.")]
    [DefaultValue(false)]
    public bool SSLEnabled {
      get {
        try {
          return obj.GetSSLEnabled();
        }
        catch(ibe160C.EdiEngineException e) {
          throw new InEDIMllpclientException(e);
        }
      }
      set {
        try {
          obj.SetSSLEnabled(value);
        }
        catch(ibe160C.EdiEngineException e) {
          throw new InEDIMllpclientException(e);
        }
      }
    }

    [Category("MLLPClient")]
    [Browsable(true)]
    [Description("A timeout for the component.")]
    [DefaultValue(60)]
    public int Timeout {
      get {
        try {
          return obj.GetTimeout();
        }
        catch(ibe160C.EdiEngineException e) {
          throw new InEDIMllpclientException(e);
        }
      }
      set {
        try {
          obj.SetTimeout(value);
        }
        catch(ibe160C.EdiEngineException e) {
          throw new InEDIMllpclientException(e);
        }
      }
    }

    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Category("MLLPClient")]
    [Description("The MLLP version to use.")]
    [DefaultValue(MllpclientVersions.mvVersion2)]
    public MllpclientVersions Version {
      get {
        try {
          return (MllpclientVersions)obj.GetVersion();
        }
        catch(ibe160C.EdiEngineException e) {
          throw new InEDIMllpclientException(e);
        }
      }
      set {
        try {
          obj.SetVersion((int)value);
        }
        catch(ibe160C.EdiEngineException e) {
          throw new InEDIMllpclientException(e);
        }
      }
    }

    /// <summary>
    /// The rtk_pass step runs before the string is checked, so even a "NodeID" query triggers it on
    /// first use.
    /// </summary>
    public string Config(string configurationString) {
      if (!rtk_pass) {
        ibe160C.n.s(83, typeof(Mllpclient), rtk);
        rtk_pass = true;
      }

      // "NodeID" is answered before reaching the inner object and does not go through the
      // EdiEngineException-to-exception wrapping.
      if (configurationString == "NodeID") {
        return ibe160C.J.m();
      } else {
        try {
          // The cast to ibe160C.um reaches the engine's Config.
          return ((ibe160C.um)obj).Config(configurationString);
        }
        catch(ibe160C.EdiEngineException e) {
          throw new InEDIMllpclientException(e);
        }
      }
    }

    /// <summary>
    /// Becomes true in the constructor's first two license branches, or on the first guarded call.
    /// After that, ibe160C.n.s is not called again from this class.
    /// </summary>
    bool rtk_pass = false;

    #endregion Properties
    #region Methods



    /// <summary>
    /// Connect, like every method below, registers the runtime key on first use. Each one turns the
    /// inner EdiEngineException exception into InEDIMllpclientException.
    /// </summary>
    public void Connect(string host, int port) {
      if (!rtk_pass) {
        ibe160C.n.s(83, typeof(Mllpclient), rtk);
        rtk_pass = true;
      }

      try {
        obj.K(host, port);
      }
      catch(ibe160C.EdiEngineException e) {
        throw new InEDIMllpclientException(e);
      }
    }

    /// <summary>
    /// Forwards to obj.ov once the rtk_pass step has run.
    /// </summary>
    public void Disconnect() {
      if (!rtk_pass) {
        ibe160C.n.s(83, typeof(Mllpclient), rtk);
        rtk_pass = true;
      }

      try {
        obj.ov();
      }
      catch(ibe160C.EdiEngineException e) {
        throw new InEDIMllpclientException(e);
      }
    }

    /// <summary>
    /// Forwards to the engine's DoEvents.
    /// </summary>
    public void DoEvents() {
      if (!rtk_pass) {
        ibe160C.n.s(83, typeof(Mllpclient), rtk);
        rtk_pass = true;
      }

      try {
        obj.DoEvents();
      }
      catch(ibe160C.EdiEngineException e) {
        throw new InEDIMllpclientException(e);
      }
    }

    /// <summary>
    /// Forwards to obj.cI.
    /// </summary>
    public void Interrupt() {
      if (!rtk_pass) {
        ibe160C.n.s(83, typeof(Mllpclient), rtk);
        rtk_pass = true;
      }

      try {
        obj.cI();
      }
      catch(ibe160C.EdiEngineException e) {
        throw new InEDIMllpclientException(e);
      }
    }

    /// <summary>
    /// Forwards to the engine's Reset.
    /// </summary>
    public void Reset() {
      if (!rtk_pass) {
        ibe160C.n.s(83, typeof(Mllpclient), rtk);
        rtk_pass = true;
      }

      try {
        obj.Reset();
      }
      catch(ibe160C.EdiEngineException e) {
        throw new InEDIMllpclientException(e);
      }
    }

    /// <summary>
    /// Forwards to the engine's Send.
    /// </summary>
    public void Send() {
      if (!rtk_pass) {
        ibe160C.n.s(83, typeof(Mllpclient), rtk);
        rtk_pass = true;
      }

      try {
        obj.Send();
      }
      catch(ibe160C.EdiEngineException e) {
        throw new InEDIMllpclientException(e);
      }
    }

    /// <summary>
    /// Hands the stream to the engine as given; this method does not open, close or dispose it.
    /// </summary>
    public void SetInputStream(System.IO.Stream inputStream) {
      if (!rtk_pass) {
        ibe160C.n.s(83, typeof(Mllpclient), rtk);
        rtk_pass = true;
      }

      try {
        obj.SetInputStream(inputStream);
      }
      catch(ibe160C.EdiEngineException e) {
        throw new InEDIMllpclientException(e);
      }
    }

    /// <summary>
    /// Hands the stream to the engine as given; this method does not close or dispose it.
    /// </summary>
    public void SetOutputStream(System.IO.Stream outputStream) {
      if (!rtk_pass) {
        ibe160C.n.s(83, typeof(Mllpclient), rtk);
        rtk_pass = true;
      }

      try {
        obj.SetOutputStream(outputStream);
      }
      catch(ibe160C.EdiEngineException e) {
        throw new InEDIMllpclientException(e);
      }
    }

    #endregion Methods
  }

  // Exception type.
  [Serializable()]
  public class InEDIMllpclientException : System.Exception {
    /// <summary>
    /// With no message, it reads "Operation Aborted".
    /// </summary>
    public InEDIMllpclientException() : base("Operation Aborted") {}
    /// <summary>
    /// Keeps the caller's message unchanged.
    /// </summary>
    public InEDIMllpclientException(string message) : base(message) {}
    /// <summary>
    /// Only the message is kept. The error code carried by EdiEngineException is not copied onto this exception.
    /// </summary>
    internal InEDIMllpclientException(ibe160C.EdiEngineException e) : base(e.Message) {}
  }
}

#pragma warning restore 1591
