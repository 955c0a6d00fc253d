/*
 * Wraps an AS4 messaging client as a Windows Forms component. Most properties and methods forward
 * to the single As4ClientEngine held in obj. The constructor creates that engine, pushes default
 * settings into it, and then runs one of four license branches; a license call skipped there runs
 * once, on the first public method call, guarded by rtk_pass. The public Fire methods build
 * event-args objects and stamp them with the engine's charset. They raise the matching event
 * directly or marshal it through the InvokeThrough control, and any handler failure is reported
 * through OnError and passed to obj.z. Property accessors wrap engine objects in public wrapper
 * types and rethrow EdiEngineException as the component's own exception types.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

using ibe160C;

namespace nsoftware.InEDI {
  /// <summary>
  /// OnTransfer becomes the event a designer opens by default. The license-provider attribute tells
  /// LicenseManager.Validate, used in the constructor, which provider type to consult for
  /// As4client.
  /// </summary>
  [DefaultEvent("OnTransfer")]
  [LicenseProviderAttribute(typeof(As4clientExtraValues))]
  public class As4client: System.ComponentModel.Component, Iux, JS {
    /// <summary>
    /// A single key shared by all instances for LicenseManager.LockContext and UnlockContext.
    /// UnlockContext must receive the same object that locked the context, or LicenseManager
    /// rejects the unlock.
    /// </summary>
    private static readonly object licenseManagerLock = new object();

    /// <summary>
    /// Assigned once in the constructor and not reassigned anywhere in this class, so every
    /// accessor and Fire method reaches the same engine instance.
    /// </summary>
    private As4ClientEngine obj;
    /// <summary>
    /// Passed to the engine's constructor together with this component. The Fire methods hold it
    /// while they wait for a handler marshalled to the InvokeThrough control.
    /// </summary>
    private object syncObj;

    private static object httpCtx = null;
    private static object GetHttpContextBase() { return null; }
    /// <summary>
    /// Returns httpCtx when it is set and otherwise whatever GetHttpContextBase returns. Any
    /// exception along the way becomes null, so the constructor's test can treat the result as a
    /// plain null check.
    /// </summary>
    private static object GetHttpContext() {
      try {
        return httpCtx ?? GetHttpContextBase();
      } catch {
        return null;
      }
    }

    /// <summary>
    /// The runtime key given to the constructor or through RuntimeLicense. It is handed to n.s on
    /// the deferred license call, and null or empty means no key is stored.
    /// </summary>
    private string rtk;
    /// <summary>
    /// The license object granted by LicenseManager.Validate in the constructor's last branch. It
    /// stays null in every other branch and is released in MyDispose.
    /// </summary>
    private System.ComponentModel.License lob;


    /// <summary>
    /// All overloads funnel into the two-argument constructor, where a null container skips
    /// registration and a null key moves licensing on to the later branches.
    /// </summary>
    public As4client() : this(null, null) { }
    public As4client(string rtk) : this(null, rtk) { }
    public As4client(System.ComponentModel.IContainer container) : this(container, null) { }
    public As4client(System.ComponentModel.IContainer container, string rtk) {
      // Adding the component to the container first means disposing the container later also
      // disposes this component.
      if (container != null)
        container.Add(this);

      
// The engine is created and configured before any license branch runs. An EdiEngineException from
// construction or from a setter ends this block at that point, and the constructor still goes on
// to licensing.
try {
        syncObj = new object();
        obj = new As4ClientEngine(this, syncObj);
        // The string values here and the Timeout value of 60 equal the DefaultValue attributes on
        // the matching properties. The designer compares a property against that attribute to
        // decide whether to write it out.
        obj.SetAgreementRef("");
        obj.SetAsyncReceiptInfoDir("");
        // Enum-typed settings are stored in the engine as plain integers; the enum properties
        // below cast between these ints and their enum types.
        obj.SetCompressionFormat(0);
        obj.SetConversationId("");
        obj.SetEncryptionAlgorithm("AES128GCM");
        obj.SetIncomingDirectory("");
        obj.SetLogDirectory("");
        obj.SetMPC("");
        obj.SetProfile(0);
        obj.SetReceiptReplyMode(0);
        obj.SetRefToMessageId("");
        obj.SetService("http://docs.oasis-open.org/ebxml-msg/as4/200902/service");
        obj.SetServiceAction("http://docs.oasis-open.org/ebxml-msg/as4/200902/action");
        obj.SetServiceType("");
        obj.SetSignatureAlgorithm("sha-256");
        obj.SetTimeout(60);
        obj.SetTokenPassword("");
        obj.SetTokenPasswordType(0);
        obj.SetTokenUser("");
        obj.SetURL("");
      } catch (EdiEngineException) { }
	  
      // Only this branch and the next set rtk_pass. After either of the last two branches the flag
      // stays false, so the first public method call still makes the n.s call with rtk.
      if (um.T()) {
        this.rtk_pass = true;
      } else if (rtk != null) {
        this.rtk = rtk;
        n.s(86, typeof(As4client), rtk);
        this.rtk_pass = true;
      } else if ((GetHttpContext() != null) && (System.ComponentModel.LicenseManager.CurrentContext.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime)) {
		// Locking on the LicenseManager type serializes this save-swap-restore of the process-wide
		// CurrentContext with any other code that locks the same object. That keeps two
		// constructors from interleaving their swaps.
		lock (typeof(System.ComponentModel.LicenseManager)) {
		  // The context that was current is saved here so the finally block can put it back
		  // whether or not validation succeeds.
		  System.ComponentModel.LicenseContext ctx = System.ComponentModel.LicenseManager.CurrentContext;
          try {
            // An f instance becomes the current context and is then locked under
            // licenseManagerLock. Validate consults it, and no other code can replace it until
            // UnlockContext.
            System.ComponentModel.LicenseManager.CurrentContext = new f();
            System.ComponentModel.LicenseManager.LockContext(licenseManagerLock);
            // The license returned here is not kept, and any exception from this block is
            // discarded, so this branch does not make construction fail.
            System.ComponentModel.LicenseManager.Validate(typeof(As4client), this);
          } catch (Exception) {
          }  finally {
            // Unlocking has to come before restoring ctx, because LicenseManager refuses changes
            // to CurrentContext while the context is locked.
            System.ComponentModel.LicenseManager.UnlockContext(licenseManagerLock);
            System.ComponentModel.LicenseManager.CurrentContext = ctx;
          }
        }
      } else {
        // LicenseManager.Validate throws a LicenseException when no valid license is granted,
        // which makes construction fail. A granted license is kept in lob until the component is
        // disposed.
        lob = System.ComponentModel.LicenseManager.Validate(typeof(As4client), this);
      }
    }
	
	/// <summary>
	/// Starts false and becomes true once the license call for this instance has run. Each public
	/// method tests it before doing anything else.
	/// </summary>
	private bool rtk_pass = false;

    /// <summary>
    /// Releases the license before the engine. lob is set to null afterwards so a repeated dispose
    /// does not release it a second time.
    /// </summary>
    private void MyDispose() {
      if (lob != null) {
        lob.Dispose();
        lob = null;
      }
      if (obj != null) obj.Dispose();
    }

    [Category("AS4Client")]
    [Description("Runtime license key (derived automatically from the development license).")]
    [DefaultValue("")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]    public string RuntimeLicense {
      // Returns the stored key when it is non-empty. Otherwise it asks n.E for one, passing this
      // type and pp by reference, and stores the result in rtk. Null or any exception ends as an
      // empty string. Example: with no key at construction, the first read calls n.E, and if that
      // yields "abc" later reads return "abc" without calling it again.
      get {
        if ((rtk != null) && (rtk.Length > 0))
          return rtk;
        try {
          int pp = 0;
          rtk = n.E(86, typeof(As4client), ref pp);
        } catch (Exception) {
        }
        return rtk == null ? "" : rtk;
      }
      // Null and empty values are ignored, so they cannot clear the key. The single character "-"
      // passes the first test and is stored, then the second test replaces it with null; this is
      // the only way to clear rtk, and the next read calls n.E again.
      set {
        if ((value != null) && (value.Length > 0))
          rtk = value;
		if (value == "-")
          rtk = null;
      }
    }

    /// <summary>
    /// MyDispose runs inside try so that base.Dispose, which removes the component from its
    /// container and raises Disposed, still runs when releasing the engine throws.
    /// </summary>
    protected override void Dispose(bool disposing) {
      try {
        MyDispose();
      } finally {
        base.Dispose(disposing);
      }
    }

    [ParenthesizePropertyName(true)]
    [DefaultValue("EDI Integrator 2016 - www.nsoftware.com")]
    [Description("Information about the component. Click to visit the product web page.")]
    [Editor(typeof(AboutAs4clientTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]    public string About {
      // Always returns the same fixed text. The empty setter lets the property grid treat the
      // property as editable for its about-box editor, while any assigned value is discarded.
      get { return "EDI Integrator 2016 [Build 7259]"; }
      set {}
    }

    /// <summary> Fired immediately after a connection completes (or fails).
/// </summary>
    public delegate void OnConnectedHandler(object sender, As4clientConnectedEventArgs e);
    /// <summary>
    /// Each event below is raised by its matching Fire method. OnError is also raised from the
    /// other Fire methods when a handler throws.
    /// </summary>
    [Description("Fired immediately after a connection completes (or fails).")]
    public event OnConnectedHandler OnConnected;
    /// <summary> Fired when a connection is closed.
/// </summary>
    public delegate void OnDisconnectedHandler(object sender, As4clientDisconnectedEventArgs e);
    [Description("Fired when a connection is closed.")]
    public event OnDisconnectedHandler OnDisconnected;
    /// <summary> Fired when a document finishes transferring.
/// </summary>
    public delegate void OnEndTransferHandler(object sender, As4clientEndTransferEventArgs e);
    [Description("Fired when a document finishes transferring.")]
    public event OnEndTransferHandler OnEndTransfer;
    /// <summary> Information about errors during data delivery.
/// </summary>
    public delegate void OnErrorHandler(object sender, As4clientErrorEventArgs e);
    [Description("Information about errors during data delivery.")]
    public event OnErrorHandler OnError;
    /// <summary> Fired every time a header line comes in.
/// </summary>
    public delegate void OnHeaderHandler(object sender, As4clientHeaderEventArgs e);
    [Description("Fired every time a header line comes in.")]
    public event OnHeaderHandler OnHeader;
    /// <summary> Provides logging information.
/// </summary>
    public delegate void OnLogHandler(object sender, As4clientLogEventArgs e);
    [Description("Provides logging information.")]
    public event OnLogHandler OnLog;
    /// <summary> Fired for each recipient certificate of the encrypted message.
/// </summary>
    public delegate void OnRecipientInfoHandler(object sender, As4clientRecipientInfoEventArgs e);
    [Description("Fired for each recipient certificate of the encrypted message.")]
    public event OnRecipientInfoHandler OnRecipientInfo;
    /// <summary> Fired for every cookie set by the server.
/// </summary>
    public delegate void OnSetCookieHandler(object sender, As4clientSetCookieEventArgs e);
    [Description("Fired for every cookie set by the server.")]
    public event OnSetCookieHandler OnSetCookie;
    /// <summary> Fired during verification of the signed message.
/// </summary>
    public delegate void OnSignerCertInfoHandler(object sender, As4clientSignerCertInfoEventArgs e);
    [Description("Fired during verification of the signed message.")]
    public event OnSignerCertInfoHandler OnSignerCertInfo;
    /// <summary> Fired after the server presents its certificate to the client.
/// </summary>
    public delegate void OnSSLServerAuthenticationHandler(object sender, As4clientSSLServerAuthenticationEventArgs e);
    [Description("Fired after the server presents its certificate to the client.")]
    public event OnSSLServerAuthenticationHandler OnSSLServerAuthentication;
    /// <summary> Shows the progress of the secure connection.
/// </summary>
    public delegate void OnSSLStatusHandler(object sender, As4clientSSLStatusEventArgs e);
    [Description("Shows the progress of the secure connection.")]
    public event OnSSLStatusHandler OnSSLStatus;
    /// <summary> Fired when a document starts transferring (after the headers).
/// </summary>
    public delegate void OnStartTransferHandler(object sender, As4clientStartTransferEventArgs e);
    [Description("Fired when a document starts transferring (after the headers).")]
    public event OnStartTransferHandler OnStartTransfer;
    /// <summary> Fired while a document transfers (delivers document).
/// </summary>
    public delegate void OnTransferHandler(object sender, As4clientTransferEventArgs e);
    [Description("Fired while a document transfers (delivers document).")]
    public event OnTransferHandler OnTransfer;
    /// <summary>
    /// The control through which handlers are marshalled. When it is null, handlers run on whatever
    /// thread calls the Fire method.
    /// </summary>
    private System.Windows.Forms.Control invoker;
	[System.ComponentModel.Browsable(true)]
	[DefaultValue(null)]
	[Description("If set to a valid Control, all event calls are synchronized through it.")]
	public System.Windows.Forms.Control InvokeThrough {
	  get { return this.invoker; }
	  set { this.invoker = value; }
	}
	
	[Description("Gets or sets an object that can be used to synchronize access to this component.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    public object SyncRoot {
	  // Both accessors reach the same engine object: the getter views it as um and the setter
	  // views it as TcpClientEngineBase. A cast that does not hold throws InvalidCastException.
	  get { return ((um)obj).GetSyncRoot(); }
	  set { ((TcpClientEngineBase)obj).SetSyncRoot(value); }
	}
    /// <summary>
    /// Public but hidden from editor completion. When no handler is attached nothing is built, and
    /// not even the charset is read.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireConnected(int statusCode, string description) {
      As4clientConnectedEventArgs e = null;
	  if (OnConnected != null) {
        e = new As4clientConnectedEventArgs();
        // Every args object is stamped with the engine's charset as it is at the moment the event
        // fires.
        e.Charset    = ((um)obj).GetCharset();
        e._StatusCode = statusCode;
        e._Description = description;
        try {
          // Marshalling happens only when a control is set and reports that the caller is on a
          // different thread; otherwise the handler runs inline on the calling thread.
          if ((invoker != null) && (invoker.InvokeRequired)) {
            lock(syncObj) {
              // The handler is queued on the control's thread with BeginInvoke. This thread then
              // waits while holding syncObj, calling wx.J with syncObj and 10 between IsCompleted
              // checks, so the call stays synchronous for its caller.
              System.IAsyncResult ar = invoker.BeginInvoke(OnConnected, new object[]{this, e});
              while (!ar.IsCompleted) wx.J(syncObj, 10);
              // EndInvoke rethrows an exception the handler raised on the control's thread, so it
              // reaches the same catch block as a failure from a directly called handler.
              invoker.EndInvoke(ar);
            }
          } else
            OnConnected(this, e);
        } catch (Exception ex) {
          // A handler failure becomes an EdiEngineException with code -1 and a message prefixed
          // with "External application error: ". OnError, if attached, is then raised directly on
          // this thread rather than through the invoker, and ev2 is passed to obj.z.
          EdiEngineException ev2 = new EdiEngineException(ex, -1, "External application error: " + ex.Message);
          if (OnError != null) {
            As4clientErrorEventArgs errArgs2 = new As4clientErrorEventArgs();
            errArgs2._ErrorCode = ev2.U();
            errArgs2._Description = ev2.w();
            OnError(this, errArgs2);
          }
          obj.z(ev2);
        }
      }
    }

    /// <summary>
    /// Follows the same dispatch as FireConnected and carries the status code and description of
    /// the closed connection.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireDisconnected(int statusCode, string description) {
      As4clientDisconnectedEventArgs e = null;
	  if (OnDisconnected != null) {
        e = new As4clientDisconnectedEventArgs();
        e.Charset    = ((um)obj).GetCharset();
        e._StatusCode = statusCode;
        e._Description = description;
        try {
          if ((invoker != null) && (invoker.InvokeRequired)) {
            lock(syncObj) {
              System.IAsyncResult ar = invoker.BeginInvoke(OnDisconnected, new object[]{this, e});
              while (!ar.IsCompleted) wx.J(syncObj, 10);
              invoker.EndInvoke(ar);
            }
          } else
            OnDisconnected(this, e);
        } catch (Exception ex) {
          EdiEngineException ev2 = new EdiEngineException(ex, -1, "External application error: " + ex.Message);
          if (OnError != null) {
            As4clientErrorEventArgs errArgs2 = new As4clientErrorEventArgs();
            errArgs2._ErrorCode = ev2.U();
            errArgs2._Description = ev2.w();
            OnError(this, errArgs2);
          }
          obj.z(ev2);
        }
      }
    }

    /// <summary>
    /// The direction value is passed through unchanged as an int, and this method applies no checks
    /// of its own to it.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireEndTransfer(int direction) {
      As4clientEndTransferEventArgs e = null;
	  if (OnEndTransfer != null) {
        e = new As4clientEndTransferEventArgs();
        e.Charset    = ((um)obj).GetCharset();
        e._Direction  = direction;
        try {
          if ((invoker != null) && (invoker.InvokeRequired)) {
            lock(syncObj) {
              System.IAsyncResult ar = invoker.BeginInvoke(OnEndTransfer, new object[]{this, e});
              while (!ar.IsCompleted) wx.J(syncObj, 10);
              invoker.EndInvoke(ar);
            }
          } else
            OnEndTransfer(this, e);
        } catch (Exception ex) {
          EdiEngineException ev2 = new EdiEngineException(ex, -1, "External application error: " + ex.Message);
          if (OnError != null) {
            As4clientErrorEventArgs errArgs2 = new As4clientErrorEventArgs();
            errArgs2._ErrorCode = ev2.U();
            errArgs2._Description = ev2.w();
            OnError(this, errArgs2);
          }
          obj.z(ev2);
        }
      }
    }

    /// <summary>
    /// Dispatches OnError the same way the other events are dispatched, but failures are handled
    /// differently.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireError(int errorCode, string description) {
      As4clientErrorEventArgs e = null;
	  if (OnError != null) {
        e = new As4clientErrorEventArgs();
        e.Charset    = ((um)obj).GetCharset();
        e._ErrorCode   = errorCode;
        e._Description = description;
        try {
          if ((invoker != null) && (invoker.InvokeRequired)) {
            lock(syncObj) {
              System.IAsyncResult ar = invoker.BeginInvoke(OnError, new object[]{this, e});
              while (!ar.IsCompleted) wx.J(syncObj, 10);
              invoker.EndInvoke(ar);
            }
          } else
            OnError(this, e);
        } catch (Exception ex) {
          EdiEngineException ev2 = new EdiEngineException(ex, -1, "External application error: " + ex.Message);
          // Unlike the other Fire methods, a failing error handler is not reported back through
          // OnError. Its exception goes only to obj.z, so a throwing handler is not called again
          // for its own failure.
          obj.z(ev2);
        }
      }
    }

    /// <summary>
    /// Called with one field and value pair at a time. With InvokeThrough set, each header costs a
    /// blocking round trip to the control's thread.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireHeader(string field, string value) {
      As4clientHeaderEventArgs e = null;
	  if (OnHeader != null) {
        e = new As4clientHeaderEventArgs();
        e.Charset    = ((um)obj).GetCharset();
        e._Field      = field;
        e._Value      = value;
        try {
          if ((invoker != null) && (invoker.InvokeRequired)) {
            lock(syncObj) {
              System.IAsyncResult ar = invoker.BeginInvoke(OnHeader, new object[]{this, e});
              while (!ar.IsCompleted) wx.J(syncObj, 10);
              invoker.EndInvoke(ar);
            }
          } else
            OnHeader(this, e);
        } catch (Exception ex) {
          EdiEngineException ev2 = new EdiEngineException(ex, -1, "External application error: " + ex.Message);
          if (OnError != null) {
            As4clientErrorEventArgs errArgs2 = new As4clientErrorEventArgs();
            errArgs2._ErrorCode = ev2.U();
            errArgs2._Description = ev2.w();
            OnError(this, errArgs2);
          }
          obj.z(ev2);
        }
      }
    }

    /// <summary>
    /// The log type and message are passed to the handler as given, and a failing log handler is
    /// reported through OnError like the other events.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireLog(string logType, string logMessage) {
      As4clientLogEventArgs e = null;
	  if (OnLog != null) {
        e = new As4clientLogEventArgs();
        e.Charset    = ((um)obj).GetCharset();
        e._LogType    = logType;
        e._LogMessage = logMessage;
        try {
          if ((invoker != null) && (invoker.InvokeRequired)) {
            lock(syncObj) {
              System.IAsyncResult ar = invoker.BeginInvoke(OnLog, new object[]{this, e});
              while (!ar.IsCompleted) wx.J(syncObj, 10);
              invoker.EndInvoke(ar);
            }
          } else
            OnLog(this, e);
        } catch (Exception ex) {
          EdiEngineException ev2 = new EdiEngineException(ex, -1, "External application error: " + ex.Message);
          if (OnError != null) {
            As4clientErrorEventArgs errArgs2 = new As4clientErrorEventArgs();
            errArgs2._ErrorCode = ev2.U();
            errArgs2._Description = ev2.w();
            OnError(this, errArgs2);
          }
          obj.z(ev2);
        }
      }
    }

    /// <summary>
    /// The four certificate fields reach the handler as strings, with no checks made here.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireRecipientInfo(string issuer, string serialNumber, string encryptionAlgorithm, string subjectKeyIdentifier) {
      As4clientRecipientInfoEventArgs e = null;
	  if (OnRecipientInfo != null) {
        e = new As4clientRecipientInfoEventArgs();
        e.Charset    = ((um)obj).GetCharset();
        e._Issuer     = issuer;
        e._SerialNumber = serialNumber;
        e._EncryptionAlgorithm = encryptionAlgorithm;
        e._SubjectKeyIdentifier = subjectKeyIdentifier;
        try {
          if ((invoker != null) && (invoker.InvokeRequired)) {
            lock(syncObj) {
              System.IAsyncResult ar = invoker.BeginInvoke(OnRecipientInfo, new object[]{this, e});
              while (!ar.IsCompleted) wx.J(syncObj, 10);
              invoker.EndInvoke(ar);
            }
          } else
            OnRecipientInfo(this, e);
        } catch (Exception ex) {
          EdiEngineException ev2 = new EdiEngineException(ex, -1, "External application error: " + ex.Message);
          if (OnError != null) {
            As4clientErrorEventArgs errArgs2 = new As4clientErrorEventArgs();
            errArgs2._ErrorCode = ev2.U();
            errArgs2._Description = ev2.w();
            OnError(this, errArgs2);
          }
          obj.z(ev2);
        }
      }
    }

    /// <summary>
    /// Cookie fields are passed as strings plus a secure flag. The handler only reads them, and
    /// nothing from the args flows back to the caller.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireSetCookie(string name, string value, string expires, string domain, string path, bool secure) {
      As4clientSetCookieEventArgs e = null;
	  if (OnSetCookie != null) {
        e = new As4clientSetCookieEventArgs();
        e.Charset    = ((um)obj).GetCharset();
        e._Name       = name;
        e._Value      = value;
        e._Expires    = expires;
        e._Domain     = domain;
        e._Path       = path;
        e._Secure     = secure;
        try {
          if ((invoker != null) && (invoker.InvokeRequired)) {
            lock(syncObj) {
              System.IAsyncResult ar = invoker.BeginInvoke(OnSetCookie, new object[]{this, e});
              while (!ar.IsCompleted) wx.J(syncObj, 10);
              invoker.EndInvoke(ar);
            }
          } else
            OnSetCookie(this, e);
        } catch (Exception ex) {
          EdiEngineException ev2 = new EdiEngineException(ex, -1, "External application error: " + ex.Message);
          if (OnError != null) {
            As4clientErrorEventArgs errArgs2 = new As4clientErrorEventArgs();
            errArgs2._ErrorCode = ev2.U();
            errArgs2._Description = ev2.w();
            OnError(this, errArgs2);
          }
          obj.z(ev2);
        }
      }
    }

    /// <summary>
    /// Carries issuer, serial number and subject key identifier of the signing certificate to the
    /// handler, which returns nothing to the caller.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireSignerCertInfo(string issuer, string serialNumber, string subjectKeyIdentifier) {
      As4clientSignerCertInfoEventArgs e = null;
	  if (OnSignerCertInfo != null) {
        e = new As4clientSignerCertInfoEventArgs();
        e.Charset    = ((um)obj).GetCharset();
        e._Issuer     = issuer;
        e._SerialNumber = serialNumber;
        e._SubjectKeyIdentifier = subjectKeyIdentifier;
        try {
          if ((invoker != null) && (invoker.InvokeRequired)) {
            lock(syncObj) {
              System.IAsyncResult ar = invoker.BeginInvoke(OnSignerCertInfo, new object[]{this, e});
              while (!ar.IsCompleted) wx.J(syncObj, 10);
              invoker.EndInvoke(ar);
            }
          } else
            OnSignerCertInfo(this, e);
        } catch (Exception ex) {
          EdiEngineException ev2 = new EdiEngineException(ex, -1, "External application error: " + ex.Message);
          if (OnError != null) {
            As4clientErrorEventArgs errArgs2 = new As4clientErrorEventArgs();
            errArgs2._ErrorCode = ev2.U();
            errArgs2._Description = ev2.w();
            OnError(this, errArgs2);
          }
          obj.z(ev2);
        }
      }
    }

    /// <summary>
    /// accept is a one-element in/out slot. accept[0] seeds e._Accept, and after the handler it
    /// receives e._Accept back, so a handler can reverse the decision. With no handler attached,
    /// accept[0] is left exactly as the caller set it.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
      As4clientSSLServerAuthenticationEventArgs e = null;
	  if (OnSSLServerAuthentication != null) {
        e = new As4clientSSLServerAuthenticationEventArgs();
        e.Charset    = ((um)obj).GetCharset();
        e._CertEncodedB   = certEncoded;
        e._CertSubject    = certSubject;
        e._CertIssuer     = certIssuer;
        e._Status         = status;
        // Reading accept[0] happens before the try block, so an empty array throws
        // IndexOutOfRangeException out of this method instead of reaching OnError.
        e._Accept         = accept[0];
        try {
          if ((invoker != null) && (invoker.InvokeRequired)) {
            lock(syncObj) {
              System.IAsyncResult ar = invoker.BeginInvoke(OnSSLServerAuthentication, new object[]{this, e});
              while (!ar.IsCompleted) wx.J(syncObj, 10);
              invoker.EndInvoke(ar);
            }
          } else
            OnSSLServerAuthentication(this, e);
        } catch (Exception ex) {
          EdiEngineException ev2 = new EdiEngineException(ex, -1, "External application error: " + ex.Message);
          if (OnError != null) {
            As4clientErrorEventArgs errArgs2 = new As4clientErrorEventArgs();
            errArgs2._ErrorCode = ev2.U();
            errArgs2._Description = ev2.w();
            OnError(this, errArgs2);
          }
          obj.z(ev2);
        }
		// This runs after both the normal path and the catch, so whatever the handler assigned to
		// e._Accept before throwing is still returned. When the handler is marshalled, this line
		// runs only after the wait loop has finished.
		accept[0] = e._Accept;
      }
    }

    /// <summary>
    /// Passes one progress message per call for the secure connection, with the same marshalling
    /// and failure reporting as the other events.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireSSLStatus(string message) {
      As4clientSSLStatusEventArgs e = null;
	  if (OnSSLStatus != null) {
        e = new As4clientSSLStatusEventArgs();
        e.Charset    = ((um)obj).GetCharset();
        e._Message    = message;
        try {
          if ((invoker != null) && (invoker.InvokeRequired)) {
            lock(syncObj) {
              System.IAsyncResult ar = invoker.BeginInvoke(OnSSLStatus, new object[]{this, e});
              while (!ar.IsCompleted) wx.J(syncObj, 10);
              invoker.EndInvoke(ar);
            }
          } else
            OnSSLStatus(this, e);
        } catch (Exception ex) {
          EdiEngineException ev2 = new EdiEngineException(ex, -1, "External application error: " + ex.Message);
          if (OnError != null) {
            As4clientErrorEventArgs errArgs2 = new As4clientErrorEventArgs();
            errArgs2._ErrorCode = ev2.U();
            errArgs2._Description = ev2.w();
            OnError(this, errArgs2);
          }
          obj.z(ev2);
        }
      }
    }

    /// <summary>
    /// Mirrors FireEndTransfer, with the direction int passed through unchanged.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireStartTransfer(int direction) {
      As4clientStartTransferEventArgs e = null;
	  if (OnStartTransfer != null) {
        e = new As4clientStartTransferEventArgs();
        e.Charset    = ((um)obj).GetCharset();
        e._Direction  = direction;
        try {
          if ((invoker != null) && (invoker.InvokeRequired)) {
            lock(syncObj) {
              System.IAsyncResult ar = invoker.BeginInvoke(OnStartTransfer, new object[]{this, e});
              while (!ar.IsCompleted) wx.J(syncObj, 10);
              invoker.EndInvoke(ar);
            }
          } else
            OnStartTransfer(this, e);
        } catch (Exception ex) {
          EdiEngineException ev2 = new EdiEngineException(ex, -1, "External application error: " + ex.Message);
          if (OnError != null) {
            As4clientErrorEventArgs errArgs2 = new As4clientErrorEventArgs();
            errArgs2._ErrorCode = ev2.U();
            errArgs2._Description = ev2.w();
            OnError(this, errArgs2);
          }
          obj.z(ev2);
        }
      }
    }

    /// <summary>
    /// bytesTransferred is a long, so counts past 2,147,483,647 bytes still fit. percentDone and
    /// the raw text bytes reach the handler unchanged.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text) {
      As4clientTransferEventArgs e = null;
	  if (OnTransfer != null) {
        e = new As4clientTransferEventArgs();
        e.Charset    = ((um)obj).GetCharset();
        e._Direction  = direction;
        e._BytesTransferred = bytesTransferred;
        e._PercentDone = percentDone;
        e._TextB      = text;
        try {
          if ((invoker != null) && (invoker.InvokeRequired)) {
            lock(syncObj) {
              System.IAsyncResult ar = invoker.BeginInvoke(OnTransfer, new object[]{this, e});
              while (!ar.IsCompleted) wx.J(syncObj, 10);
              invoker.EndInvoke(ar);
            }
          } else
            OnTransfer(this, e);
        } catch (Exception ex) {
          EdiEngineException ev2 = new EdiEngineException(ex, -1, "External application error: " + ex.Message);
          if (OnError != null) {
            As4clientErrorEventArgs errArgs2 = new As4clientErrorEventArgs();
            errArgs2._ErrorCode = ev2.U();
            errArgs2._Description = ev2.w();
            OnError(this, errArgs2);
          }
          obj.z(ev2);
        }
      }
    }


    /// <summary> Defines information about the originating party.
/// </summary>
    [Category("AS4Client")]
    [Description("Defines information about the originating party.")]
    [DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Content)]
    [Browsable(true)]
    public EBPartyInfo AS4From {
      // Each read wraps the engine's IvJ in a new EBPartyInfo, so two reads return distinct
      // wrapper objects; a null from the engine stays null.
      get {
        try {
          IvJ retVal = obj.GetAS4From();
          return retVal == null ? null : new EBPartyInfo(retVal);
        }catch (EdiEngineException e) { throw new InEDIAs4clientException(e); }
      }
      set {
        // Unwrap hands the engine the inner object behind the wrapper. Assigning null passes null
        // through, and an engine error surfaces as InEDIAs4clientException.
        try {obj.SetAS4From(value == null ? null : value.Unwrap());}
        catch (EdiEngineException e){ throw new InEDIAs4clientException(e);}
      }
    }

    /// <summary>
    /// The designer finds this method through the ShouldSerialize naming convention. It persists
    /// the party only when the getter returns non-null, and because it calls the getter, an engine
    /// error surfaces here too.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeAS4From() {
      return AS4From != null;
    }

    /// <summary> Defines information about the responding party.
/// </summary>
    [Category("AS4Client")]
    [Description("Defines information about the responding party.")]
    [DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Content)]
    [Browsable(true)]
    public EBPartyInfo AS4To {
      // Works the same way as AS4From, wrapping the engine's IvJ in a fresh EBPartyInfo on every
      // read.
      get {
        try {
          IvJ retVal = obj.GetAS4To();
          return retVal == null ? null : new EBPartyInfo(retVal);
        }catch (EdiEngineException e) { throw new InEDIAs4clientException(e); }
      }
      set {
        // Null is passed straight to the engine, and a non-null value is unwrapped first.
        try {obj.SetAS4To(value == null ? null : value.Unwrap());}
        catch (EdiEngineException e){ throw new InEDIAs4clientException(e);}
      }
    }

    /// <summary>
    /// Reports the responding party for serialization whenever the engine holds one.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeAS4To() {
      return AS4To != null;
    }

    /// <summary> The certificate with private key used for decryption.
/// </summary>
    [Category("AS4Client")]
    [Description("The certificate with private key used for decryption.")]
    [DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Content)]
    [Browsable(true)]
    [Editor(typeof(CertificateUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]    public Certificate Certificate {
      // Wraps the engine's CertificateObject in a new Certificate on each read and returns null
      // unchanged.
      get {
        try {
          CertificateObject retVal = obj.GetCertificate();
          return retVal == null ? null : new Certificate(retVal);
        }catch (EdiEngineException e) { throw new InEDIAs4clientException(e); }
      }
      set {
        // The certificate editor's result arrives here and is unwrapped before it reaches the
        // engine.
        try {obj.SetCertificate(value == null ? null : value.Unwrap());}
        catch (EdiEngineException e){ throw new InEDIAs4clientException(e);}
      }
    }

    /// <summary>
    /// Persists the decryption certificate only when one is set.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeCertificate() {
      return Certificate != null;
    }

    /// <summary> Collection of cookies.
/// </summary>
    [Category("AS4Client")]
    [Description("Collection of cookies.")]
    [DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Content)]
    [Browsable(false)]
    public HTTPCookieList Cookies {
      // Collection properties have no setter and build a fresh list wrapper over the engine's
      // collection on every read. They rethrow engine errors as InEDIException rather than
      // InEDIAs4clientException.
      get {
        try {
          return new HTTPCookieList(obj.GetCookies(), false);
        }catch (EdiEngineException e) { throw new InEDIException(e); }
    }
    }

    /// <summary> The EDI data.
/// </summary>
    [Category("AS4Client")]
    [Description("The EDI data.")]
    [DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Content)]
    [Browsable(false)]
    public EBDataList EDIData {
      // A fresh EBDataList wrapper is built over the engine's data collection on each access.
      get {
        try {
          return new EBDataList(obj.GetEDIData(), false);
        }catch (EdiEngineException e) { throw new InEDIException(e); }
    }
    }

    /// <summary> A collection of errors.
/// </summary>
    [Category("AS4Client")]
    [Description("A collection of errors.")]
    [DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Content)]
    [Browsable(true)]
    public EBErrorList Errors {
      // Browsable, unlike most collection properties here, so the property grid shows the engine's
      // error list. Each read builds a new wrapper.
      get {
        try {
          return new EBErrorList(obj.GetErrors(), false);
        }catch (EdiEngineException e) { throw new InEDIException(e); }
    }
    }

    /// <summary> A set of properties related to firewall access.
/// </summary>
    [Category("AS4Client")]
    [Description("A set of properties related to firewall access.")]
    [DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Content)]
    [Browsable(true)]
    public Firewall Firewall {
      // The getter and setter call engine members outside the Get/Set naming used elsewhere. Null
      // handling and exception translation are the same as for the other object properties.
      get {
        try {
          FirewallSettings retVal = obj.oo();
          return retVal == null ? null : new Firewall(retVal);
        }catch (EdiEngineException e) { throw new InEDIAs4clientException(e); }
      }
      set {
        try {obj.Bx(value == null ? null : value.Unwrap());}
        catch (EdiEngineException e){ throw new InEDIAs4clientException(e);}
      }
    }

    /// <summary>
    /// Writes firewall settings to designer code only when the getter returns an object.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeFirewall() {
      return Firewall != null;
    }

    /// <summary> A collection of message properties.
/// </summary>
    [Category("AS4Client")]
    [Description("A collection of message properties.")]
    [DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Content)]
    [Browsable(true)]
    public EBPropertyList MessageProperties {
      // A new EBPropertyList wraps the engine's message properties on every read; it has no
      // setter.
      get {
        try {
          return new EBPropertyList(obj.GetMessageProperties(), false);
        }catch (EdiEngineException e) { throw new InEDIException(e); }
    }
    }

    /// <summary> A set of properties related to proxy access.
/// </summary>
    [Category("AS4Client")]
    [Description("A set of properties related to proxy access.")]
    [DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Content)]
    [Browsable(true)]
    public Proxy Proxy {
      // A null ProxySettings from the engine stays null, and any other value is wrapped in a new
      // Proxy.
      get {
        try {
          ProxySettings retVal = obj.GetProxy();
          return retVal == null ? null : new Proxy(retVal);
        }catch (EdiEngineException e) { throw new InEDIAs4clientException(e); }
      }
      set {
        // Assigning null passes null to the engine, and a non-null value is unwrapped.
        try {obj.SetProxy(value == null ? null : value.Unwrap());}
        catch (EdiEngineException e){ throw new InEDIAs4clientException(e);}
      }
    }

    /// <summary>
    /// Persists proxy settings only when present.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeProxy() {
      return Proxy != null;
    }

    /// <summary> The receipt of a message.
/// </summary>
    [Category("AS4Client")]
    [Description("The receipt of a message.")]
    [DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Content)]
    [Browsable(true)]
    public EBReceipt Receipt {
      // The engine's Ivn is wrapped in a fresh EBReceipt on each read, and null passes through
      // unchanged.
      get {
        try {
          Ivn retVal = obj.GetReceipt();
          return retVal == null ? null : new EBReceipt(retVal);
        }catch (EdiEngineException e) { throw new InEDIAs4clientException(e); }
      }
      set {
        // The receipt set here is unwrapped and stored in the engine; null is passed as null.
        try {obj.SetReceipt(value == null ? null : value.Unwrap());}
        catch (EdiEngineException e){ throw new InEDIAs4clientException(e);}
      }
    }

    /// <summary>
    /// Persists the receipt only when the engine holds one.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeReceipt() {
      return Receipt != null;
    }

    /// <summary> The public certificate used to encrypt files when sending.
/// </summary>
    [Category("AS4Client")]
    [Description("The public certificate used to encrypt files when sending.")]
    [DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Content)]
    [Browsable(false)]
    public CertificateList RecipientCerts {
      // Hidden from the property grid, and each read wraps the engine's certificate collection
      // anew.
      get {
        try {
          return new CertificateList(obj.GetRecipientCerts(), false);
        }catch (EdiEngineException e) { throw new InEDIException(e); }
    }
    }

    /// <summary> The public certificate used to verify signatures.
/// </summary>
    [Category("AS4Client")]
    [Description("The public certificate used to verify signatures.")]
    [DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    [Editor(typeof(CertificateUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]    public Certificate SignerCert {
      // Unlike the other certificate properties, this one is marked Hidden for serialization, so
      // the designer does not write it out whatever ShouldSerializeSignerCert reports.
      get {
        try {
          CertificateObject retVal = obj.GetSignerCert();
          return retVal == null ? null : new Certificate(retVal);
        }catch (EdiEngineException e) { throw new InEDIAs4clientException(e); }
      }
      set {
        // A null value is passed to the engine as null, and any other value is unwrapped first.
        try {obj.SetSignerCert(value == null ? null : value.Unwrap());}
        catch (EdiEngineException e){ throw new InEDIAs4clientException(e);}
      }
    }

    /// <summary>
    /// Still called by the property grid, for example to decide whether a value shows as changed,
    /// even though serialization is hidden.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeSignerCert() {
      return SignerCert != null;
    }

    /// <summary> The certificate with private key used to sign messages and files.
/// </summary>
    [Category("AS4Client")]
    [Description("The certificate with private key used to sign messages and files.")]
    [DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Content)]
    [Browsable(true)]
    [Editor(typeof(CertificateUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]    public Certificate SigningCert {
      // Uses the same wrap-on-read and unwrap-on-write pattern as Certificate, applied to the
      // signing certificate.
      get {
        try {
          CertificateObject retVal = obj.GetSigningCert();
          return retVal == null ? null : new Certificate(retVal);
        }catch (EdiEngineException e) { throw new InEDIAs4clientException(e); }
      }
      set {
        try {obj.SetSigningCert(value == null ? null : value.Unwrap());}
        catch (EdiEngineException e){ throw new InEDIAs4clientException(e);}
      }
    }

    /// <summary>
    /// Persists the signing certificate only when one is set.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeSigningCert() {
      return SigningCert != null;
    }

    /// <summary> Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.
/// </summary>
    [Category("AS4Client")]
    [Description("Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.")]
    [DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Content)]
    [Browsable(true)]
    [Editor(typeof(CertificateUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]    public Certificate SSLAcceptServerCert {
      // The getter and setter call engine members outside the Get/Set naming, and both translate
      // engine errors to InEDIAs4clientException.
      get {
        try {
          CertificateObject retVal = obj.vm();
          return retVal == null ? null : new Certificate(retVal);
        }catch (EdiEngineException e) { throw new InEDIAs4clientException(e); }
      }
      set {
        try {obj.Tm(value == null ? null : value.Unwrap());}
        catch (EdiEngineException e){ throw new InEDIAs4clientException(e);}
      }
    }

    /// <summary>
    /// Persists the pinned server certificate only when one is set.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeSSLAcceptServerCert() {
      return SSLAcceptServerCert != null;
    }

    /// <summary> The certificate to be used during SSL negotiation.
/// </summary>
    [Category("AS4Client")]
    [Description("The certificate to be used during SSL negotiation.")]
    [DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Content)]
    [Browsable(true)]
    [Editor(typeof(CertificateUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]    public Certificate SSLCert {
      // Reached through engine members with short names, this property follows the same null and
      // exception handling as the other certificate properties.
      get {
        try {
          CertificateObject retVal = obj.cW();
          return retVal == null ? null : new Certificate(retVal);
        }catch (EdiEngineException e) { throw new InEDIAs4clientException(e); }
      }
      set {
        try {obj.cR(value == null ? null : value.Unwrap());}
        catch (EdiEngineException e){ throw new InEDIAs4clientException(e);}
      }
    }

    /// <summary>
    /// Writes the client certificate to designer code only when present.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeSSLCert() {
      return SSLCert != null;
    }

    /// <summary> The server certificate for the last established connection.
/// </summary>
    [Category("AS4Client")]
    [Description("The server certificate for the last established connection.")]
    [DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Content)]
    [ReadOnly(true)]
    [Browsable(true)]
    public Certificate SSLServerCert {
      // Read-only, with no setter: the value comes only from the engine, wrapped in a new
      // Certificate on each read.
      get {
        try {
          CertificateObject retVal = obj.vQ();
          return retVal == null ? null : new Certificate(retVal);
        }catch (EdiEngineException e) { throw new InEDIAs4clientException(e); }
      }
    }

    /// <summary>
    /// Always false, so this read-only certificate is never written into designer code.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeSSLServerCert() { return false; }


    /// <summary> The agreement reference.
/// </summary>
    [Category("AS4Client")]
    [Description("The agreement reference.")]
    [DefaultValue("")]
    [Browsable(true)]
    public string AgreementRef {
      // A plain pass-through: the engine decides what values it accepts, and its
      // EdiEngineException is rethrown as InEDIAs4clientException.
      get {
        try { return obj.GetAgreementRef(); }
        catch (EdiEngineException e) { throw new InEDIAs4clientException(e); }
      }
      set {
        try { obj.SetAgreementRef(value); }
        catch(EdiEngineException e) { throw new InEDIAs4clientException(e); }
      }
    }

    /// <summary> A directory to hold information used for asynchronous receipt verification.
/// </summary>
    [Category("AS4Client")]
    [Description("A directory to hold information used for asynchronous receipt verification.")]
    [DefaultValue("")]
    [Browsable(true)]
    public string AsyncReceiptInfoDir {
      // Same pass-through pattern, with an empty default that matches the constructor.
      get {
        try { return obj.GetAsyncReceiptInfoDir(); }
        catch (EdiEngineException e) { throw new InEDIAs4clientException(e); }
      }
      set {
        try { obj.SetAsyncReceiptInfoDir(value); }
        catch(EdiEngineException e) { throw new InEDIAs4clientException(e); }
      }
    }

    /// <summary> The compression format (if any) to use.
/// </summary>
    [Category("AS4Client")]
    [Description("The compression format (if any) to use.")]
    [DefaultValue(As4clientCompressionFormats.ebcfNone)]
    [Browsable(true)]
    public As4clientCompressionFormats CompressionFormat{
      // Casting an int to the enum does not check it, so an engine value that the enum does not
      // name comes back as that raw number.
      get {
        try { return (As4clientCompressionFormats) obj.GetCompressionFormat(); }
        catch (EdiEngineException e) { throw new InEDIAs4clientException(e); }
      } set {
        // The enum is stored in the engine as its underlying int.
        try { obj.SetCompressionFormat((int)value); }
        catch (EdiEngineException e) { throw new InEDIAs4clientException(e); }
      }
    }

    /// <summary> The Conversation Id of the message.
/// </summary>
    [Category("AS4Client")]
    [Description("The Conversation Id of the message.")]
    [DefaultValue("")]
    [Browsable(true)]
    public string ConversationId {
      // Getter and setter pass the value straight to the engine.
      get {
        try { return obj.GetConversationId(); }
        catch (EdiEngineException e) { throw new InEDIAs4clientException(e); }
      }
      set {
        try { obj.SetConversationId(value); }
        catch(EdiEngineException e) { throw new InEDIAs4clientException(e); }
      }
    }

    /// <summary> The algorithm used to encrypt the EDI data.
/// </summary>
    [Category("AS4Client")]
    [Description("The algorithm used to encrypt the EDI data.")]
    [DefaultValue("AES128GCM")]
    [Browsable(true)]
    public string EncryptionAlgorithm {
      // The default "AES128GCM" matches both the constructor and the DefaultValue attribute, so
      // the designer writes this property only when it differs.
      get {
        try { return obj.GetEncryptionAlgorithm(); }
        catch (EdiEngineException e) { throw new InEDIAs4clientException(e); }
      }
      set {
        try { obj.SetEncryptionAlgorithm(value); }
        catch(EdiEngineException e) { throw new InEDIAs4clientException(e); }
      }
    }

    /// <summary> The directory to which incoming files are saved.
/// </summary>
    [Category("AS4Client")]
    [Description("The directory to which incoming files are saved.")]
    [DefaultValue("")]
    [Browsable(true)]
    public string IncomingDirectory {
      // The setter hands the path to the engine unchanged, and the engine does any checking.
      get {
        try { return obj.GetIncomingDirectory(); }
        catch (EdiEngineException e) { throw new InEDIAs4clientException(e); }
      }
      set {
        try { obj.SetIncomingDirectory(value); }
        catch(EdiEngineException e) { throw new InEDIAs4clientException(e); }
      }
    }

    /// <summary> The name of the local host or user-assigned IP interface through which connections are initiated or accepted.
/// </summary>
    [Category("AS4Client")]
    [Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")]
    [DefaultValue("")]
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]    public string LocalHost {
      // Marked Hidden, so the designer never writes this value, even though it is browsable.
      get {
        try { return obj.GetLocalHost(); }
        catch (EdiEngineException e) { throw new InEDIAs4clientException(e); }
      }
      set {
        try { obj.SetLocalHost(value); }
        catch(EdiEngineException e) { throw new InEDIAs4clientException(e); }
      }
    }

    /// <summary> The path to a directory for logging.
/// </summary>
    [Category("AS4Client")]
    [Description("The path to a directory for logging.")]
    [DefaultValue("")]
    [Browsable(true)]
    public string LogDirectory {
      // Empty by default, as the constructor sets it, and forwarded unchanged in both directions.
      get {
        try { return obj.GetLogDirectory(); }
        catch (EdiEngineException e) { throw new InEDIAs4clientException(e); }
      }
      set {
        try { obj.SetLogDirectory(value); }
        catch(EdiEngineException e) { throw new InEDIAs4clientException(e); }
      }
    }

    /// <summary> The log file written.
/// </summary>
    [Category("AS4Client")]
    [Description("The log file written.")]
    [DefaultValue("")]
    [ReadOnly(true)]
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]    public string LogFile {
      // Read-only, with no setter, and hidden from serialization; the value comes only from the
      // engine.
      get {
        try { return obj.GetLogFile(); }
        catch (EdiEngineException e) { throw new InEDIAs4clientException(e); }
      }
    }

    /// <summary> The unique Id of the message.
/// </summary>
    [Category("AS4Client")]
    [Description("The unique Id of the message.")]
    [DefaultValue("")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]    public string MessageId {
      // Not browsable and hidden from serialization. Reading calls GetMessageId, while writing
      // goes through a differently named engine member.
      get {
        try { return obj.GetMessageId(); }
        catch (EdiEngineException e) { throw new InEDIAs4clientException(e); }
      }
      set {
        try { obj.Ih(value); }
        catch(EdiEngineException e) { throw new InEDIAs4clientException(e); }
      }
    }

    /// <summary> The MPC (Message Partition Channel) from which to receive files.
/// </summary>
    [Category("AS4Client")]
    [Description("The MPC (Message Partition Channel) from which to receive files.")]
    [DefaultValue("")]
    [Browsable(true)]
    public string MPC {
      // Passed through unchanged, with an empty default that matches the constructor.
      get {
        try { return obj.GetMPC(); }
        catch (EdiEngineException e) { throw new InEDIAs4clientException(e); }
      }
      set {
        try { obj.SetMPC(value); }
        catch(EdiEngineException e) { throw new InEDIAs4clientException(e); }
      }
    }

    /// <summary> The original SOAP message used to verify the receipt.
/// </summary>
    [Category("AS4Client")]
    [Description("The original SOAP message used to verify the receipt.")]
    [DefaultValue("")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]    public string OriginalSOAPMessage {
      // Hidden from the grid and from serialization, so it can only be set from code.
      get {
        try { return obj.GetOriginalSOAPMessage(); }
        catch (EdiEngineException e) { throw new InEDIAs4clientException(e); }
      }
      set {
        try { obj.SetOriginalSOAPMessage(value); }
        catch(EdiEngineException e) { throw new InEDIAs4clientException(e); }
      }
    }

    /// <summary> The original SOAP message Id used to verify the receipt.
/// </summary>
    [Category("AS4Client")]
    [Description("The original SOAP message Id used to verify the receipt.")]
    [DefaultValue("")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]    public string OriginalSOAPMessageId {
      // Passed through to the engine the same way as OriginalSOAPMessage.
      get {
        try { return obj.GetOriginalSOAPMessageId(); }
        catch (EdiEngineException e) { throw new InEDIAs4clientException(e); }
      }
      set {
        try { obj.SetOriginalSOAPMessageId(value); }
        catch(EdiEngineException e) { throw new InEDIAs4clientException(e); }
      }
    }

    /// <summary> The AS4 profile.
/// </summary>
    [Category("AS4Client")]
    [Description("The AS4 profile.")]
    [DefaultValue(As4clientProfiles.ebpfStandard)]
    [Browsable(true)]
    public As4clientProfiles Profile{
      // Stored as an int in the engine; the cast back to the enum does not check the value.
      get {
        try { return (As4clientProfiles) obj.GetProfile(); }
        catch (EdiEngineException e) { throw new InEDIAs4clientException(e); }
      } set {
        try { obj.SetProfile((int)value); }
        catch (EdiEngineException e) { throw new InEDIAs4clientException(e); }
      }
    }

    /// <summary> The expected receipt reply mode.
/// </summary>
    [Category("AS4Client")]
    [Description("The expected receipt reply mode.")]
    [DefaultValue(As4clientReceiptReplyModes.rrmSync)]
    [Browsable(true)]
    public As4clientReceiptReplyModes ReceiptReplyMode{
      // Reads and writes the int form of the reply mode, with the same unchecked enum cast.
      get {
        try { return (As4clientReceiptReplyModes) obj.GetReceiptReplyMode(); }
        catch (EdiEngineException e) { throw new InEDIAs4clientException(e); }
      } set {
        try { obj.SetReceiptReplyMode((int)value); }
        catch (EdiEngineException e) { throw new InEDIAs4clientException(e); }
      }
    }

    /// <summary> Specifies the RefToMessageId in the message.
/// </summary>
    [Category("AS4Client")]
    [Description("Specifies the RefToMessageId in the message.")]
    [DefaultValue("")]
    [Browsable(true)]
    public string RefToMessageId {
      // Getter and setter both forward to the engine unchanged.
      get {
        try { return obj.GetRefToMessageId(); }
        catch (EdiEngineException e) { throw new InEDIAs4clientException(e); }
      }
      set {
        try { obj.SetRefToMessageId(value); }
        catch(EdiEngineException e) { throw new InEDIAs4clientException(e); }
      }
    }

    /// <summary> The service which acts on the message.
/// </summary>
    [Category("AS4Client")]
    [Description("The service which acts on the message.")]
    [DefaultValue("http://docs.oasis-open.org/ebxml-msg/as4/200902/service")]
    [Browsable(true)]
    public string Service {
      // The default equals the value set in the constructor, so the designer writes this property
      // only when it is changed.
      get {
        try { return obj.GetService(); }
        catch (EdiEngineException e) { throw new InEDIAs4clientException(e); }
      }
      set {
        try { obj.SetService(value); }
        catch(EdiEngineException e) { throw new InEDIAs4clientException(e); }
      }
    }

    /// <summary> The action within a service that acts on the message.
/// </summary>
    [Category("AS4Client")]
    [Description("The action within a service that acts on the message.")]
    [DefaultValue("http://docs.oasis-open.org/ebxml-msg/as4/200902/action")]
    [Browsable(true)]
    public string ServiceAction {
      // The constructor and DefaultValue use the same string, so an unchanged value is not
      // persisted.
      get {
        try { return obj.GetServiceAction(); }
        catch (EdiEngineException e) { throw new InEDIAs4clientException(e); }
      }
      set {
        try { obj.SetServiceAction(value); }
        catch(EdiEngineException e) { throw new InEDIAs4clientException(e); }
      }
    }

    /// <summary> The type of service.
/// </summary>
    [Category("AS4Client")]
    [Description("The type of service.")]
    [DefaultValue("")]
    [Browsable(true)]
    public string ServiceType {
      // Empty by default and forwarded unchanged in both directions.
      get {
        try { return obj.GetServiceType(); }
        catch (EdiEngineException e) { throw new InEDIAs4clientException(e); }
      }
      set {
        try { obj.SetServiceType(value); }
        catch(EdiEngineException e) { throw new InEDIAs4clientException(e); }
      }
    }

    /// <summary> Signature algorithm to be used in the message.
/// </summary>
    [Category("AS4Client")]
    [Description("Signature algorithm to be used in the message.")]
    [DefaultValue("sha-256")]
    [Browsable(true)]
    public string SignatureAlgorithm {
      // Default "sha-256" is shared by the constructor and the attribute.
      get {
        try { return obj.GetSignatureAlgorithm(); }
        catch (EdiEngineException e) { throw new InEDIAs4clientException(e); }
      }
      set {
        try { obj.SetSignatureAlgorithm(value); }
        catch(EdiEngineException e) { throw new InEDIAs4clientException(e); }
      }
    }

    /// <summary> A timeout for the component.
/// </summary>
    [Category("AS4Client")]
    [Description("A timeout for the component.")]
    [DefaultValue(60)]
    [Browsable(true)]
    public int Timeout {
      get {
        // Read through the engine cast to Jt but written directly. 60 is both the constructor's
        // value and the designer default.
        try { return ((Jt)obj).GetTimeout(); }
        catch (EdiEngineException e) { throw new InEDIAs4clientException(e); }
      }
      set {
        try { obj.SetTimeout(value); }
        catch(EdiEngineException e) { throw new InEDIAs4clientException(e); }
      }
    }

    /// <summary> The password used in UsernameToken authentication.
/// </summary>
    [Category("AS4Client")]
    [Description("The password used in UsernameToken authentication.")]
    [DefaultValue("")]
    [Browsable(true)]
    public string TokenPassword {
      // Forwarded unchanged, and empty by default as set in the constructor.
      get {
        try { return obj.GetTokenPassword(); }
        catch (EdiEngineException e) { throw new InEDIAs4clientException(e); }
      }
      set {
        try { obj.SetTokenPassword(value); }
        catch(EdiEngineException e) { throw new InEDIAs4clientException(e); }
      }
    }

    /// <summary> The password type used in UsernameToken authentication.
/// </summary>
    [Category("AS4Client")]
    [Description("The password type used in UsernameToken authentication.")]
    [DefaultValue(As4clientTokenPasswordTypes.tptDigest)]
    [Browsable(true)]
    public As4clientTokenPasswordTypes TokenPasswordType{
      get {
        // The int from the engine is cast to the enum without a range check.
        try { return (As4clientTokenPasswordTypes) obj.GetTokenPasswordType(); }
        catch (EdiEngineException e) { throw new InEDIAs4clientException(e); }
      } set {
        try { obj.SetTokenPasswordType((int)value); }
        catch (EdiEngineException e) { throw new InEDIAs4clientException(e); }
      }
    }

    /// <summary> The username used in UsernameToken authentication.
/// </summary>
    [Category("AS4Client")]
    [Description("The username used in UsernameToken authentication.")]
    [DefaultValue("")]
    [Browsable(true)]
    public string TokenUser {
      // Getter and setter forward the username to the engine unchanged.
      get {
        try { return obj.GetTokenUser(); }
        catch (EdiEngineException e) { throw new InEDIAs4clientException(e); }
      }
      set {
        try { obj.SetTokenUser(value); }
        catch(EdiEngineException e) { throw new InEDIAs4clientException(e); }
      }
    }

    /// <summary> The URL to which the request is made.
/// </summary>
    [Category("AS4Client")]
    [Description("The URL to which the request is made.")]
    [DefaultValue("")]
    [Browsable(true)]
    public string URL {
      // Empty by default; the engine decides what counts as a valid URL.
      get {
        try { return obj.GetURL(); }
        catch (EdiEngineException e) { throw new InEDIAs4clientException(e); }
      }
      set {
        try { obj.SetURL(value); }
        catch(EdiEngineException e) { throw new InEDIAs4clientException(e); }
      }
    }


    /// <summary> Sets configuration values for the component.
/// </summary>
    public string Config(string configurationString) {
	  // The deferred license call. If neither um.T() nor a constructor key set rtk_pass, the first
	  // public method call passes rtk to n.s and then sets the flag. If n.s throws, the flag stays
	  // false and the next call tries again.
	  if (this.rtk_pass == false) {
        n.s(86, typeof(As4client), rtk);
        this.rtk_pass = true;
      }
      // Only the exact, case-sensitive string "NodeID" is answered by J.m() without reaching the
      // engine. "nodeid" or "NodeID=x" goes to the engine's Config instead.
      if (configurationString == "NodeID") return J.m();
      try {
        // Every other configuration string is handed to the engine viewed as um, and its result is
        // returned as given.
        return ((um)obj).Config(configurationString);
      }catch (EdiEngineException e) { throw new InEDIAs4clientException(e); }
    }

    /// <summary> Processes events from the internal message queue.
/// </summary>
    public void DoEvents() {
	// Runs the same one-time license step as Config before handing control to the engine's
	// DoEvents.
	if (this.rtk_pass == false) {
        n.s(86, typeof(As4client), rtk);
        this.rtk_pass = true;
      }
	try {obj.DoEvents();}
      catch (EdiEngineException e) { throw new InEDIAs4clientException(e); }
    }

    /// <summary> Cancels the current method.
/// </summary>
    public void Interrupt() {
	// After the license step, calls obj.cI and translates any engine error into
	// InEDIAs4clientException.
	if (this.rtk_pass == false) {
        n.s(86, typeof(As4client), rtk);
        this.rtk_pass = true;
      }
	try {obj.cI();}
      catch (EdiEngineException e) { throw new InEDIAs4clientException(e); }
    }

    /// <summary> Receives a SOAP with attachments message.
/// </summary>
    public void ReceiveFiles() {
	// Performs the license step first, then lets the engine receive; engine errors become
	// InEDIAs4clientException.
	if (this.rtk_pass == false) {
        n.s(86, typeof(As4client), rtk);
        this.rtk_pass = true;
      }
	try {obj.ReceiveFiles();}
      catch (EdiEngineException e) { throw new InEDIAs4clientException(e); }
    }

    /// <summary> Reset the component.
/// </summary>
    public void Reset() {
	// After the license step, calls obj.ca with the same exception translation.
	if (this.rtk_pass == false) {
        n.s(86, typeof(As4client), rtk);
        this.rtk_pass = true;
      }
	try {obj.ca();}
      catch (EdiEngineException e) { throw new InEDIAs4clientException(e); }
    }

    /// <summary> Sends the EDI data in a SOAP with attachments message.
/// </summary>
    public void SendFiles() {
	// The license step runs before the engine sends, so even the first send makes the pending n.s
	// call.
	if (this.rtk_pass == false) {
        n.s(86, typeof(As4client), rtk);
        this.rtk_pass = true;
      }
	try {obj.SendFiles();}
      catch (EdiEngineException e) { throw new InEDIAs4clientException(e); }
    }

    /// <summary> Sends a receipt.
/// </summary>
    public void SendReceipt() {
	// Same guard and exception translation as SendFiles, ending in the engine's SendReceipt.
	if (this.rtk_pass == false) {
        n.s(86, typeof(As4client), rtk);
        this.rtk_pass = true;
      }
	try {obj.SendReceipt();}
      catch (EdiEngineException e) { throw new InEDIAs4clientException(e); }
    }

    }
}
