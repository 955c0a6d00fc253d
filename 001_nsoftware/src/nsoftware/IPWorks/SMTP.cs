/*
 * Wraps an internal SmtpMailer (obj) as a designer-friendly component for composing and sending
 * mail. Almost every property and method forwards to obj and rethrows its NativeException as
 * IPWorksException tagged "SMTP", so callers see only that exception type. The constructor first
 * pushes default header and connection values into obj and then validates the license, either from
 * a supplied runtime key or through LicenseManager. The public Fire* methods, hidden from the
 * editor, raise the events: each builds an event-args object, runs the handler directly or through
 * InvokeEvent, and sends any handler exception to OnError and obj.ReportError. Each operation
 * method calls RTKCheck before delegating, so a supplied runtime key is checked before the first
 * real operation.
 */
using nsoftware.BribeNex;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.ComponentModel;
using System.Runtime.CompilerServices;

using System;
using System.IO;
using System.ComponentModel;
using System.Net.Sockets;
using System.Net.Security;
using System.Threading;
using System.Security.Cryptography.X509Certificates;
using CertificateTools;
using Asn1Support;
using SMTPExtraValues = nsoftware.IPWorks.SMTPExtraValues;
using SMTPConnectionStatusEventArgs = nsoftware.IPWorks.SMTPConnectionStatusEventArgs;
using SMTPEndTransferEventArgs = nsoftware.IPWorks.SMTPEndTransferEventArgs;
using SMTPErrorEventArgs = nsoftware.IPWorks.SMTPErrorEventArgs;
using SMTPExpandEventArgs = nsoftware.IPWorks.SMTPExpandEventArgs;
using SMTPLaunchBrowserEventArgs = nsoftware.IPWorks.SMTPLaunchBrowserEventArgs;
using SMTPLogEventArgs = nsoftware.IPWorks.SMTPLogEventArgs;
using SMTPPITrailEventArgs = nsoftware.IPWorks.SMTPPITrailEventArgs;
using SMTPSSLServerAuthenticationEventArgs = nsoftware.IPWorks.SMTPSSLServerAuthenticationEventArgs;
using SMTPSSLStatusEventArgs = nsoftware.IPWorks.SMTPSSLStatusEventArgs;
using SMTPStartTransferEventArgs = nsoftware.IPWorks.SMTPStartTransferEventArgs;
using SMTPTransferEventArgs = nsoftware.IPWorks.SMTPTransferEventArgs;

#pragma warning disable CS0162 // Unreachable code detected

namespace nsoftware.IPWorks {
/// <summary>
/// DefaultEvent makes OnTransfer the event a designer opens by default. LicenseProvider names the
/// provider type that LicenseManager.Validate uses in the constructor's fallback path.
/// </summary>
[DefaultEvent("OnTransfer")]
[LicenseProvider(typeof(SMTPExtraValues))]
public class SMTP : Component, IFtpEvents, ISslEventListener  {
  /// <summary>
  /// obj holds all mail state and does the protocol work. It receives this component in its
  /// constructor, and every accessor below reads or writes through it.
  /// </summary>
  private SmtpMailer obj;

  /// <summary>
  /// syncObj is created once in the constructor and handed to obj. InvokeEvent also locks on it
  /// while it waits for a posted handler to finish.
  /// </summary>
  private object syncObj;
  /// <summary>
  /// rtk is the runtime license key, given to the constructor or set through RuntimeLicense. A null
  /// or empty value means no key has been supplied.
  /// </summary>
  private string rtk;
  /// <summary>
  /// rtk_pass becomes true only after CheckRuntimeLicense returns, so every later RTKCheck returns
  /// at once.
  /// </summary>
  private bool rtk_pass;

  /// <summary>
  /// lob holds the License returned by LicenseManager.Validate on the fallback path. It stays null
  /// when a runtime key was supplied or when the web-context branch returns early, and MyDispose
  /// releases it.
  /// </summary>
  private System.ComponentModel.License lob;

  /// <summary>
  /// invoker is the context that event handlers are marshalled to. The Fire* methods use
  /// InvokeEvent only when it is non-null and differs from the calling thread's
  /// SynchronizationContext.Current.
  /// </summary>
  private SynchronizationContext invoker;

  /// <summary>
  /// This key is passed to LicenseManager.LockContext and UnlockContext. Only code holding the same
  /// object can release the lock on CurrentContext, so the pair must always use this field.
  /// </summary>
  private static readonly object licenseManagerLock = new object();

  /// <summary>
  /// This static value is shared by every instance and consulted first by GetHttpContext.
  /// </summary>
  private static object httpCtx = null;

  /// <summary>
  /// Returns httpCtx when it is set and otherwise the result of GetHttpContextBase. Any exception
  /// becomes null, so the constructor sees an error the same way as having no context.
  /// </summary>
  private static object GetHttpContext() {
    try {
      return httpCtx ?? GetHttpContextBase();
    } catch {
      return null;
    }
  }

  /// <summary>
  /// This base lookup always returns null, so only a non-null httpCtx can lead the constructor into
  /// its web-context branch.
  /// </summary>
  private static object GetHttpContextBase() {
    return null;
  }
  /// <summary>
  /// The three shorter overloads all chain to the two-argument constructor, passing null for
  /// whatever they omit.
  /// </summary>
  public SMTP() : this(null, null) { }
  public SMTP(string rtk) : this(null, rtk) { }
  public SMTP(System.ComponentModel.IContainer container) : this(container, null) { }
  public SMTP(System.ComponentModel.IContainer container, string rtk) {
    // Adding the component to a container lets the container dispose it with its other components.
    // This happens before the try block, so the component is registered even if setup later fails.
    if (container != null) container.Add(this);
    try {
      syncObj = new object();
      // syncObj is created first so that obj shares the same lock object that InvokeEvent later
      // locks on.
      obj = new SmtpMailer(this, syncObj);
      obj.SetProductName("IPWorks");
      obj.SetBuildNumber("9785");
      // OnStateChanged is the same call the AuthMechanism setter uses, so this stores mechanism
      // value 0 as the starting value.
      obj.OnStateChanged(0);
      obj.SetBcc("");
      obj.SetCc("");
      obj.SetReturnReceipt("");
      obj.SetFrom("");
      obj.SetImportance(0);
      // LoadFromFile is the same call the MailServer setter uses, so this starts MailServer as an
      // empty string.
      obj.LoadFromFile("");
      obj.SetMessageText("");
      obj.SetPriority(0);
      obj.SetDispositionNotification("");
      obj.SetReplyTo("");
      obj.SetReturnPath("");
      obj.SetTo("");
      obj.SetSensitivity(0);
      obj.SetSslProviderIndex(0);
      obj.SetSslStartMode(3);
      obj.SetSubject("");
      obj.SetTimeout(60);
    } catch (NativeException ex) { }
    // An explicit runtime key bypasses LicenseManager completely. RTKCheck validates it right
    // away, and the early return leaves lob null.
    if (rtk != null) {
      this.rtk = rtk;
      RTKCheck();
      return;
    }
    // This branch runs only when GetHttpContext finds a context and LicenseManager reports runtime
    // usage, not designer usage.
    if (GetHttpContext() != null && System.ComponentModel.LicenseManager.CurrentContext.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime) {
      // Locking on the LicenseManager type object serializes this swap of the global
      // CurrentContext with any other code that locks on the same type.
      lock(typeof(System.ComponentModel.LicenseManager)) {
        System.ComponentModel.LicenseContext _ctxt = System.ComponentModel.LicenseManager.CurrentContext;
        try {
          // A temporary RuntimeLicenseContext is installed so that Validate runs against runtime
          // context. LockContext then stops other code from replacing it until the finally block
          // unlocks it.
          System.ComponentModel.LicenseManager.CurrentContext = new RuntimeLicenseContext();
          System.ComponentModel.LicenseManager.LockContext(licenseManagerLock);
          // The License returned here is not stored in lob, so on this path MyDispose has no
          // license to release.
          System.ComponentModel.LicenseManager.Validate(typeof(SMTP), this);
          return;
        } catch(Exception) {
          return;  //in a web application the component may want to be initialized even if there is no valid license
        } finally {
          // Unlocking before restoring is required because CurrentContext cannot be set while it
          // is locked. Restoring _ctxt returns the global setting to what it was, even after the
          // early returns above.
          System.ComponentModel.LicenseManager.UnlockContext(licenseManagerLock);
          System.ComponentModel.LicenseManager.CurrentContext = _ctxt;
        }
      }
    }
    // This is the default path. LicenseManager.Validate throws LicenseException when no valid
    // license is found, and that exception comes out of the constructor. The returned License is
    // kept so Dispose can release it.
    lob = System.ComponentModel.LicenseManager.Validate(typeof(SMTP), this);
  }
  [DefaultValue("IPWorks 2026 - www.vendor.example")]
  [ParenthesizePropertyName(true)]
  [Description("Information about the component. Click to visit the product web page.")]
  [Editor("nsoftware.IPWorks.AboutSMTPTypeEditor, nsoftware.IPWorks.Design, Version=26.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
  public string About {
    // The getter returns a fixed string. The empty setter lets designer serialization assign a
    // value without error and without effect.
    get { return "IPWorks 2026 [Build 9785]"; }
    set { }
  }
  [DefaultValue("")]
  [Category("SMTP")]
  [Description("Runtime license key (derived automatically from the development license).")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [Browsable(false)]
  public string RuntimeLicense {
    // A non-empty cached key is returned unchanged. Otherwise LicenseHelper is asked for one and
    // the result is cached in rtk.
    get {
      if (rtk != null && rtk.Length > 0) return rtk;
      try {
        int _ec = 0;
        // Any exception from the lookup is swallowed, and a null result becomes "". Reading this
        // property therefore never throws and never returns null.
        rtk = LicenseHelper.GetRuntimeLicense(23,typeof(SMTP),ref _ec);
      } catch(Exception) {
      }
      return rtk ?? "";
    }
    // Null and empty values are ignored, so they cannot clear an existing key. The value "-" is
    // first stored and then replaced with null, which is the only way to clear the key through
    // this setter.
    set { if (value != null && value.Length > 0) this.rtk = value;
          if (value == "-") this.rtk = null;
    }
  }
  /// <summary>
  /// Checks the key at most once per instance. If CheckRuntimeLicense throws, rtk_pass stays false
  /// and the next call checks again.
  /// </summary>
  private void RTKCheck() {
    if (rtk_pass) return;
    LicenseHelper.CheckRuntimeLicense(23,typeof(SMTP),rtk);
    rtk_pass = true;
  }

  /// <summary>
  /// The license is nulled after release so a second call skips it. obj is not nulled, so a
  /// repeated dispose calls obj.Dispose again.
  /// </summary>
  private void MyDispose() {
    if (lob != null) {lob.Dispose(); lob = null;}
    if (obj != null) obj.Dispose();
  }

  /// <summary>
  /// The finally block makes sure base.Dispose runs even when releasing the license or obj throws.
  /// </summary>
  protected override void Dispose(bool disposing) {
    try {
      MyDispose();
    } finally {
      base.Dispose(disposing);
    }
  }
  
  #region Events

  /// <summary>
  /// Fired to indicate changes in the connection state.
  /// </summary>
  [Description("Fired to indicate changes in the connection state.")]
  public event OnConnectionStatusHandler OnConnectionStatus;
  /// <summary>
  /// Fire* methods are public but hidden from IntelliSense. All of them follow the same steps:
  /// build the args, copy obj's charset into them, run the handler, and report any handler
  /// exception.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireConnectionStatus(string connectionEvent, int statusCode, string description) {
    // When nothing is subscribed, no args object is built and no work is done.
    if (OnConnectionStatus != null) {
      SMTPConnectionStatusEventArgs e = new SMTPConnectionStatusEventArgs();
      e.Charset = obj.GetCharset();
      e._ConnectionEvent = connectionEvent;
      e._StatusCode = statusCode;
      e._Description = description;
      try {
        // The non-short-circuit & evaluates both sides, which gives the same result here.
        // Marshalling happens only when an invoker exists and is not the current context;
        // otherwise the handler runs on the calling thread.
        if (invoker != null & invoker != SynchronizationContext.Current) {
          InvokeEvent(OnConnectionStatus, e);
        } else {
          OnConnectionStatus(this, e);
        }
      } catch (Exception ex) {
        // A handler exception is wrapped with code -1 and the handler's message. It is raised to
        // OnError and then passed to obj.ReportError, and it does not propagate to the caller of
        // this method.
        NativeException ce = new NativeException(ex, -1, "An unhandled error occurred in the ConnectionStatus event handler: " + ex.Message);
        ReportEventError(ce);
        obj.ReportError(ce);
      }
    }
  }

  /// <summary>
  /// This event is fired when the message text completes transferring.
  /// </summary>
  [Description("This event is fired when the message text completes transferring.")]
  public event OnEndTransferHandler OnEndTransfer;
  /// <summary>
  /// Follows the same build, dispatch and report steps as FireConnectionStatus, with only the
  /// transfer direction as payload.
  /// </summary>
  [EditorBrowsableAttribute(EditorBrowsableState.Never)]
  public void FireEndTransfer(int direction) {
    if (OnEndTransfer != null) {
      SMTPEndTransferEventArgs e = new SMTPEndTransferEventArgs();
      e.Charset = obj.GetCharset();
      e._Direction = direction;
      try {
        if (invoker != null & invoker != SynchronizationContext.Current) {
          InvokeEvent(OnEndTransfer, e);
        } else {
          OnEndTransfer(this, e);
        }
      } catch (Exception ex) {
        NativeException ce = new NativeException(ex, -1, "An unhandled error occurred in the EndTransfer event handler: " + ex.Message);
        ReportEventError(ce);
        obj.ReportError(ce);
      }
    }
  }

  /// <summary>
  /// Fired when information is available about errors during data delivery.
  /// </summary>
  [Description("Fired when information is available about errors during data delivery.")]
  public event OnErrorHandler OnError;
  /// <summary>
  /// Unlike the other Fire methods, this one does not call ReportEventError when its handler
  /// throws. Doing so would call the same OnError handler that just failed, so the exception goes
  /// only to obj.ReportError.
  /// </summary>
  [EditorBrowsableAttribute(EditorBrowsableState.Never)]
  public void FireError(int errorCode, string description) {
    if (OnError != null) {
      SMTPErrorEventArgs e = new SMTPErrorEventArgs();
      e.Charset = obj.GetCharset();
      e._ErrorCode = errorCode;
      e._Description = description;
      try {
        if (invoker != null & invoker != SynchronizationContext.Current) {
          InvokeEvent(OnError, e);
        } else {
          OnError(this, e);
        }
      } catch (Exception ex) {
        NativeException ce = new NativeException(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
        obj.ReportError(ce);
      }
    }
  }

  /// <summary>
  /// This event is fired for every email address returned by the server when the Expand method is called.
  /// </summary>
  [Description("This event is fired for every email address returned by the server when the Expand method is called.")]
  public event OnExpandHandler OnExpand;
  /// <summary>
  /// Called once per address returned for an Expand request. The address is the only payload.
  /// </summary>
  [EditorBrowsableAttribute(EditorBrowsableState.Never)]
  public void FireExpand(string address) {
    if (OnExpand != null) {
      SMTPExpandEventArgs e = new SMTPExpandEventArgs();
      e.Charset = obj.GetCharset();
      e._Address = address;
      try {
        if (invoker != null & invoker != SynchronizationContext.Current) {
          InvokeEvent(OnExpand, e);
        } else {
          OnExpand(this, e);
        }
      } catch (Exception ex) {
        NativeException ce = new NativeException(ex, -1, "An unhandled error occurred in the Expand event handler: " + ex.Message);
        ReportEventError(ce);
        obj.ReportError(ce);
      }
    }
  }

  /// <summary>
  /// Fires before launching a browser with the authorization URL.
  /// </summary>
  [Description("Fires before launching a browser with the authorization URL.")]
  public event OnLaunchBrowserHandler OnLaunchBrowser;
  /// <summary>
  /// URL and command are one-element arrays used as in/out parameters. The handler sees element 0
  /// and may replace it through the args.
  /// </summary>
  [EditorBrowsableAttribute(EditorBrowsableState.Never)]
  public void FireLaunchBrowser(string[] URL, string[] command) {
    if (OnLaunchBrowser != null) {
      SMTPLaunchBrowserEventArgs e = new SMTPLaunchBrowserEventArgs();
      e.Charset = obj.GetCharset();
      e._URL = URL[0];
      e._Command = command[0];
      try {
        if (invoker != null & invoker != SynchronizationContext.Current) {
          InvokeEvent(OnLaunchBrowser, e);
        } else {
          OnLaunchBrowser(this, e);
        }
      } catch (Exception ex) {
        NativeException ce = new NativeException(ex, -1, "An unhandled error occurred in the LaunchBrowser event handler: " + ex.Message);
        ReportEventError(ce);
        obj.ReportError(ce);
      }
      // The values are copied back after the try/catch, so the caller receives whatever the
      // handler stored, even if the handler threw after changing them.
      URL[0] = e._URL;  command[0] = e._Command;  
    }
  }

  /// <summary>
  /// Fired once for each log message.
  /// </summary>
  [Description("Fired once for each log message.")]
  public event OnLogHandler OnLog;
  /// <summary>
  /// The log level, message text and log type are copied unchanged into the args.
  /// </summary>
  [EditorBrowsableAttribute(EditorBrowsableState.Never)]
  public void FireLog(int logLevel, string message, string logType) {
    if (OnLog != null) {
      SMTPLogEventArgs e = new SMTPLogEventArgs();
      e.Charset = obj.GetCharset();
      e._LogLevel = logLevel;
      e._Message = message;
      e._LogType = logType;
      try {
        if (invoker != null & invoker != SynchronizationContext.Current) {
          InvokeEvent(OnLog, e);
        } else {
          OnLog(this, e);
        }
      } catch (Exception ex) {
        NativeException ce = new NativeException(ex, -1, "An unhandled error occurred in the Log event handler: " + ex.Message);
        ReportEventError(ce);
        obj.ReportError(ce);
      }
    }
  }

  /// <summary>
  /// This event traces the commands sent to the mail server, and the respective replies.
  /// </summary>
  [Description("This event traces the commands sent to the mail server, and the respective replies.")]
  public event OnPITrailHandler OnPITrail;
  /// <summary>
  /// Traces one protocol line per call, with its direction, using the same dispatch steps.
  /// </summary>
  [EditorBrowsableAttribute(EditorBrowsableState.Never)]
  public void FirePITrail(int direction, string message) {
    if (OnPITrail != null) {
      SMTPPITrailEventArgs e = new SMTPPITrailEventArgs();
      e.Charset = obj.GetCharset();
      e._Direction = direction;
      e._Message = message;
      try {
        if (invoker != null & invoker != SynchronizationContext.Current) {
          InvokeEvent(OnPITrail, e);
        } else {
          OnPITrail(this, e);
        }
      } catch (Exception ex) {
        NativeException ce = new NativeException(ex, -1, "An unhandled error occurred in the PITrail event handler: " + ex.Message);
        ReportEventError(ce);
        obj.ReportError(ce);
      }
    }
  }

  /// <summary>
  /// Fired after the server presents its certificate to the client.
  /// </summary>
  [Description("Fired after the server presents its certificate to the client.")]
  public event OnSSLServerAuthenticationHandler OnSSLServerAuthentication;
  /// <summary>
  /// accept is a one-element in/out array. The handler's decision replaces accept[0] after
  /// dispatch, so a handler can accept a certificate that failed validation or reject one that
  /// passed.
  /// </summary>
  [EditorBrowsableAttribute(EditorBrowsableState.Never)]
  public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
    if (OnSSLServerAuthentication != null) {
      SMTPSSLServerAuthenticationEventArgs e = new SMTPSSLServerAuthenticationEventArgs();
      e.Charset = obj.GetCharset();
      e._CertEncodedB = certEncoded;
      e._CertSubject = certSubject;
      e._CertIssuer = certIssuer;
      e._Status = status;
      e._Accept = accept[0];
      try {
        if (invoker != null & invoker != SynchronizationContext.Current) {
          InvokeEvent(OnSSLServerAuthentication, e);
        } else {
          OnSSLServerAuthentication(this, e);
        }
      } catch (Exception ex) {
        NativeException ce = new NativeException(ex, -1, "An unhandled error occurred in the SSLServerAuthentication event handler: " + ex.Message);
        ReportEventError(ce);
        obj.ReportError(ce);
      }
      // This runs even when the handler threw, so any change made to e.Accept before the throw is
      // still applied. With no subscriber, accept[0] is left untouched.
      accept[0] = e._Accept;
    }
  }

  /// <summary>
  /// Fired when secure connection progress messages are available.
  /// </summary>
  [Description("Fired when secure connection progress messages are available.")]
  public event OnSSLStatusHandler OnSSLStatus;
  /// <summary>
  /// Carries a single progress message through the same dispatch steps.
  /// </summary>
  [EditorBrowsableAttribute(EditorBrowsableState.Never)]
  public void FireSSLStatus(string message) {
    if (OnSSLStatus != null) {
      SMTPSSLStatusEventArgs e = new SMTPSSLStatusEventArgs();
      e.Charset = obj.GetCharset();
      e._Message = message;
      try {
        if (invoker != null & invoker != SynchronizationContext.Current) {
          InvokeEvent(OnSSLStatus, e);
        } else {
          OnSSLStatus(this, e);
        }
      } catch (Exception ex) {
        NativeException ce = new NativeException(ex, -1, "An unhandled error occurred in the SSLStatus event handler: " + ex.Message);
        ReportEventError(ce);
        obj.ReportError(ce);
      }
    }
  }

  /// <summary>
  /// This event is fired when the message text starts transferring.
  /// </summary>
  [Description("This event is fired when the message text starts transferring.")]
  public event OnStartTransferHandler OnStartTransfer;
  /// <summary>
  /// Paired with FireEndTransfer. Both carry only the direction.
  /// </summary>
  [EditorBrowsableAttribute(EditorBrowsableState.Never)]
  public void FireStartTransfer(int direction) {
    if (OnStartTransfer != null) {
      SMTPStartTransferEventArgs e = new SMTPStartTransferEventArgs();
      e.Charset = obj.GetCharset();
      e._Direction = direction;
      try {
        if (invoker != null & invoker != SynchronizationContext.Current) {
          InvokeEvent(OnStartTransfer, e);
        } else {
          OnStartTransfer(this, e);
        }
      } catch (Exception ex) {
        NativeException ce = new NativeException(ex, -1, "An unhandled error occurred in the StartTransfer event handler: " + ex.Message);
        ReportEventError(ce);
        obj.ReportError(ce);
      }
    }
  }

  /// <summary>
  /// This event is fired when the message text is transferred to MailServer .
  /// </summary>
  [Description("This event is fired when the message text is transferred to MailServer .")]
  public event OnTransferHandler OnTransfer;
  /// <summary>
  /// The byte count, percent complete and the raw byte chunk are passed through as given. The text
  /// array is the same reference the caller passed, not a copy.
  /// </summary>
  [EditorBrowsableAttribute(EditorBrowsableState.Never)]
  public void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text) {
    if (OnTransfer != null) {
      SMTPTransferEventArgs e = new SMTPTransferEventArgs();
      e.Charset = obj.GetCharset();
      e._Direction = direction;
      e._BytesTransferred = bytesTransferred;
      e._PercentDone = percentDone;
      e._TextB = text;
      try {
        if (invoker != null & invoker != SynchronizationContext.Current) {
          InvokeEvent(OnTransfer, e);
        } else {
          OnTransfer(this, e);
        }
      } catch (Exception ex) {
        NativeException ce = new NativeException(ex, -1, "An unhandled error occurred in the Transfer event handler: " + ex.Message);
        ReportEventError(ce);
        obj.ReportError(ce);
      }
    }
  }

  #endregion
  #region Private

  /// <summary>
  /// Raises OnError synchronously on the current thread and never marshals through invoker. Charset
  /// is not set on these args, and an exception thrown by the OnError handler here is not caught in
  /// this method.
  /// </summary>
  private void ReportEventError(NativeException ce) {
    if (OnError != null) {
      SMTPErrorEventArgs e = new SMTPErrorEventArgs();
      e._ErrorCode = ce.GetCode();
      e._Description = ce.GetDescription();
      OnError(this, e);
    }
  }

  #endregion Private


  /// <summary>
  /// SyncRoot is stored and returned by obj, not by this class.
  /// </summary>
  [Description("Gets or sets an object that can be used to synchronize access to this component.")]
  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public object SyncRoot {
    get {
      return obj.GetSyncRoot();
    }
    set {
      obj.SetSyncRoot(value);
    }
  }

  [DefaultValue(null)]
  [Browsable(true)]
  [Description("If set to a valid Control, all event calls are synchronized through it.")]
  public SynchronizationContext InvokeThrough {
    // Both accessors throw unconditionally, so invoker cannot be assigned through this property.
    get {
      throw new IPWorksException("InvokeThrough is not supported in net6.0", null, "SMTP");
    }
    set {
      throw new IPWorksException("InvokeThrough is not supported in net6.0", null, "SMTP");
    }
  }

  /// <summary>
  /// Posts the handler to invoker and blocks the raising thread until it completes, which turns an
  /// asynchronous Post into a synchronous call. The lock taken below is held while waiting.
  /// </summary>
  private void InvokeEvent(Delegate onEventDelegate, object onEventArgs) {
    // Copying syncObj to a local means the lock and the wait use the same object even if the field
    // changes.
    object tempSyncObj = syncObj;
    lock (tempSyncObj) {
      bool finished = false;
      System.Exception handlerError = null;
      // DynamicInvoke wraps a handler exception in TargetInvocationException. Taking
      // InnerException recovers the exception the handler actually threw, and the outer exception
      // is used only when there is no inner one.
      invoker.Post((object obj) => {
        try {
          onEventDelegate.DynamicInvoke(new object[]{this, onEventArgs});
        } catch (System.Exception ex) { handlerError = ex.InnerException ?? ex; } finally {
          // Set in finally so a throwing handler still ends the wait. The handler's exception is
          // kept and rethrown on this thread, so the catch in the Fire* method sees it.
          finished = true;
        }  
      }, null);
      // Polls every 10 ms until the posted delegate sets finished. If invoker never runs posted
      // work, this loop never ends.
      while (!finished) {
        ThreadWaiter.Wait(tempSyncObj, 10);
      }
      // Rethrowing on the raising thread moves the handler's failure into the catch block of the
      // calling Fire method.
      if (handlerError != null) throw handlerError;
    }
  }

  /// <summary>
  /// This property is a switch allowing the component to use ESMTP features (Extended SMTP).
  /// </summary>
  [DefaultValue(true)]
  [Category("SMTP")]
  [Description("This property is a switch allowing the component to use ESMTP features (Extended SMTP).")]
  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public bool AllowExtensions {
    // Maps directly to obj's UseEhlo flag.
    get {
      try {
        return obj.GetUseEhlo();
      }
      catch(NativeException ex) {
        throw new IPWorksException(ex, "SMTP");
      }
    }
    set {
      try {
        obj.SetUseEhlo(value);
      }
      catch(NativeException ex) {
        throw new IPWorksException(ex, "SMTP");
      }
    }
  }

  /// <summary>
  /// This property is used when connecting to the mail server.
  /// </summary>
  [DefaultValue(SMTPAuthMechanisms.amUserPassword)]
  [Category("SMTP")]
  [Description("This property is used when connecting to the mail server.")]
  [Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  public SMTPAuthMechanisms AuthMechanism {
    // The getter casts obj's integer to the enum. The setter passes the integer to OnStateChanged,
    // the same call the constructor uses with 0.
    get {
      try {
        return (SMTPAuthMechanisms) obj.GetAuthMechanism();
      }
      catch(NativeException ex) {
        throw new IPWorksException(ex, "SMTP");
      }
    }
    set {
      try {
        obj.OnStateChanged((int) value);
      }
      catch(NativeException ex) {
        throw new IPWorksException(ex, "SMTP");
      }
    }
  }

  /// <summary>
  /// This property includes a comma-separated list of addresses for blind carbon copies (optional).
  /// </summary>
  [DefaultValue("")]
  [Category("SMTP")]
  [Description("This property includes a comma-separated list of addresses for blind carbon copies (optional).")]
  [Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  public string BCc {
    // Stored as the raw comma-separated string. Nothing here splits or checks the addresses.
    get {
      try {
        return obj.GetBcc();
      }
      catch(NativeException ex) {
        throw new IPWorksException(ex, "SMTP");
      }
    }
    set {
      try {
        obj.SetBcc(value);
      }
      catch(NativeException ex) {
        throw new IPWorksException(ex, "SMTP");
      }
    }
  }

  /// <summary>
  /// This property includes a comma-separated list of addresses for carbon copies (optional).
  /// </summary>
  [DefaultValue("")]
  [Category("SMTP")]
  [Description("This property includes a comma-separated list of addresses for carbon copies (optional).")]
  [Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  public string Cc {
    get {
      try {
        return obj.GetCc();
      }
      catch(NativeException ex) {
        throw new IPWorksException(ex, "SMTP");
      }
    }
    set {
      try {
        obj.SetCc(value);
      }
      catch(NativeException ex) {
        throw new IPWorksException(ex, "SMTP");
      }
    }
  }

  /// <summary>
  /// Whether the component is connected.
  /// </summary>
  [DefaultValue(false)]
  [Category("SMTP")]
  [Description("Whether the component is connected.")]
  [ReadOnly(true)]
  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public bool Connected {
    // A read-only query of obj. The component has no setter because Connect and Disconnect change
    // this state.
    get {
      try {
        return obj.IsConnected();
      }
      catch(NativeException ex) {
        throw new IPWorksException(ex, "SMTP");
      }
    }
  }

  /// <summary>
  /// This property includes the email address to which to send a delivery notification.
  /// </summary>
  [DefaultValue("")]
  [Category("SMTP")]
  [Description("This property includes the email address to which to send a delivery notification.")]
  [Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  public string DeliveryNotificationTo {
    // Despite the property name, this reads and writes obj's ReturnReceipt value.
    get {
      try {
        return obj.GetReturnReceipt();
      }
      catch(NativeException ex) {
        throw new IPWorksException(ex, "SMTP");
      }
    }
    set {
      try {
        obj.SetReturnReceipt(value);
      }
      catch(NativeException ex) {
        throw new IPWorksException(ex, "SMTP");
      }
    }
  }

  /// <summary>
  /// A set of properties related to firewall access.
  /// </summary>
  [Category("SMTP")]
  [Description("A set of properties related to firewall access.")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [Browsable(true)]
  public Firewall Firewall {
    // Each read wraps obj's FirewallSettings in a new Firewall object, so changes to that returned
    // object are not known to reach obj. To apply changes, assign a Firewall back through the
    // setter.
    get {
      try {
        FirewallSettings retval = obj.GetFirewall();
        return retval != null ? new Firewall(retval) : null;
      }
      catch(NativeException ex) {
        throw new IPWorksException(ex, "SMTP");
      }
    }
    set {
      try {
        // A null Firewall passes null to obj, and a non-null one is unwrapped back into its
        // settings object.
        obj.SetFirewall(value != null ? value.Unwrap() : null);
      }
      catch(NativeException ex) {
        throw new IPWorksException(ex, "SMTP");
      }
    }
  }

  /// <summary>
  /// Follows the designer's ShouldSerialize naming pattern. Firewall is serialized whenever the
  /// getter returns non-null, and each check builds a new wrapper.
  /// </summary>
  [EditorBrowsableAttribute(EditorBrowsableState.Never)]
  private bool ShouldSerializeFirewall() {
    return this.Firewall != null;
  }

  /// <summary>
  /// This property includes the  email address of the sender (required).
  /// </summary>
  [DefaultValue("")]
  [Category("SMTP")]
  [Description("This property includes the  email address of the sender (required).")]
  [Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  public string From {
    get {
      try {
        return obj.GetFrom();
      }
      catch(NativeException ex) {
        throw new IPWorksException(ex, "SMTP");
      }
    }
    set {
      try {
        obj.SetFrom(value);
      }
      catch(NativeException ex) {
        throw new IPWorksException(ex, "SMTP");
      }
    }
  }

  /// <summary>
  /// The current status of the component.
  /// </summary>
  [DefaultValue(true)]
  [Category("SMTP")]
  [Description("The current status of the component.")]
  [ReadOnly(true)]
  [Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public bool Idle {
    // Idle has only a getter and reports obj's current state.
    get {
      try {
        return obj.IsIdle();
      }
      catch(NativeException ex) {
        throw new IPWorksException(ex, "SMTP");
      }
    }
  }

  /// <summary>
  /// This property indicates the importance of the mail message (optional).
  /// </summary>
  [DefaultValue(SMTPImportances.miUnspecified)]
  [Category("SMTP")]
  [Description("This property indicates the importance of the mail message (optional).")]
  [Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  public SMTPImportances Importance {
    // The enum cast does not check its range, so any integer obj returns becomes an
    // SMTPImportances value.
    get {
      try {
        return (SMTPImportances) obj.GetImportance();
      }
      catch(NativeException ex) {
        throw new IPWorksException(ex, "SMTP");
      }
    }
    set {
      try {
        obj.SetImportance((int) value);
      }
      catch(NativeException ex) {
        throw new IPWorksException(ex, "SMTP");
      }
    }
  }

  /// <summary>
  /// This property indicates the last reply received from the server.
  /// </summary>
  [DefaultValue("")]
  [Category("SMTP")]
  [Description("This property indicates the last reply received from the server.")]
  [ReadOnly(true)]
  [Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public string LastReply {
    // Holds the server's most recent reply as stored by obj.
    get {
      try {
        return obj.GetLastReply();
      }
      catch(NativeException ex) {
        throw new IPWorksException(ex, "SMTP");
      }
    }
  }

  /// <summary>
  /// The name of the local host or user-assigned IP interface through which connections are initiated or accepted.
  /// </summary>
  [DefaultValue("")]
  [Category("SMTP")]
  [Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")]
  [Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public string LocalHost {
    get {
      try {
        return obj.GetLocalHost();
      }
      catch(NativeException ex) {
        throw new IPWorksException(ex, "SMTP");
      }
    }
    set {
      try {
        obj.SetLocalHost(value);
      }
      catch(NativeException ex) {
        throw new IPWorksException(ex, "SMTP");
      }
    }
  }

  /// <summary>
  /// This property includes the server port for SMTP (default 25).
  /// </summary>
  [DefaultValue(25)]
  [Category("SMTP")]
  [Description("This property includes the server port for SMTP (default 25).")]
  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public int MailPort {
    // Despite the name, this reads and writes obj's ServerPort value.
    get {
      try {
        return obj.GetServerPort();
      }
      catch(NativeException ex) {
        throw new IPWorksException(ex, "SMTP");
      }
    }
    set {
      try {
        obj.SetServerPort(value);
      }
      catch(NativeException ex) {
        throw new IPWorksException(ex, "SMTP");
      }
    }
  }

  /// <summary>
  /// This property includes the name or address of a mail server (mail relay).
  /// </summary>
  [DefaultValue("")]
  [Category("SMTP")]
  [Description("This property includes the name or address of a mail server (mail relay).")]
  [Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  public string MailServer {
    // The getter reads obj.GetLocalName, while the setter passes the value to obj.LoadFromFile,
    // the same call the constructor uses with "".
    get {
      try {
        return obj.GetLocalName();
      }
      catch(NativeException ex) {
        throw new IPWorksException(ex, "SMTP");
      }
    }
    set {
      try {
        obj.LoadFromFile(value);
      }
      catch(NativeException ex) {
        throw new IPWorksException(ex, "SMTP");
      }
    }
  }

  /// <summary>
  /// This property provides a way to set the raw message content.
  /// </summary>
  [Category("SMTP")]
  [Description("This property provides a way to set the raw message content.")]
  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public byte[] MessageB {
    // Returns the array from obj as is; only the setter makes a copy.
    get {
      try {
        return obj.GetMessageBytes();
      }
      catch(NativeException ex) {
        throw new IPWorksException(ex, "SMTP");
      }
    }
    set {
      try {
        // The setter clones the array, so later changes the caller makes to its array do not
        // affect the stored message. null is passed through unchanged.
        obj.SetMessageBytes((value != null ? (byte[])value.Clone() : null));
      }
      catch(NativeException ex) {
        throw new IPWorksException(ex, "SMTP");
      }
    }
  }

  /// <summary>
  /// This property provides a way to set the raw message content.
  /// </summary>
  [DefaultValue("")]
  [Category("SMTP")]
  [Description("This property provides a way to set the raw message content.")]
  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public string Message {
    get {
      try {
        // Converts using obj's current charset. Text written under one charset and read after the
        // charset changes may therefore decode differently.
        return EncodingHelper.ToText(obj.GetMessageBytes(), obj.GetCharset());
      }
      catch(NativeException ex) {
        throw new IPWorksException(ex, "SMTP");
      }
    }
    set {
      try {
        // Encodes with the current charset and stores the bytes, sharing storage with MessageB.
        obj.SetMessageBytes((byte[])EncodingHelper.ToBytes(value, obj.GetCharset()));
      }
      catch(NativeException ex) {
        throw new IPWorksException(ex, "SMTP");
      }
    }
  }
  /// <summary>
  /// Stores only the slice of value from offset for length bytes, using StringUtil.SubArray. Unlike
  /// MessageB, nothing here is wrapped in a null check.
  /// </summary>
  public void SetMessage(byte[] value, int offset, int length)
  {
    try
      {
        obj.SetMessageBytes((byte[])StringUtil.SubArray  (value, offset, length));
      }
    catch(NativeException ex) 
      {
        throw new IPWorksException(ex, "SMTP");
      }
  }


  /// <summary>
  /// This property includes the date of the mail message (optional).
  /// </summary>
  [DefaultValue("*")]
  [Category("SMTP")]
  [Description("This property includes the date of the mail message (optional).")]
  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public string MessageDate {
    // The attribute's DefaultValue is "*"; the value read or written is whatever obj holds.
    get {
      try {
        return obj.GetDateHeader();
      }
      catch(NativeException ex) {
        throw new IPWorksException(ex, "SMTP");
      }
    }
    set {
      try {
        obj.SetDateHeader(value);
      }
      catch(NativeException ex) {
        throw new IPWorksException(ex, "SMTP");
      }
    }
  }

  /// <summary>
  /// This property includes a collection of RFC 822-encoded headers of the message.
  /// </summary>
  [Category("SMTP")]
  [Description("This property includes a collection of RFC 822-encoded headers of the message.")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [Browsable(false)]
  public HeaderList MessageHeaders {
    // Each read builds a new HeaderList around obj's header collection and passes true as its
    // second argument.
    get {
      try {
        return new HeaderList(obj.GetMessageHeaders(), true);
      }
      catch(NativeException ex) {
        throw new IPWorksException(ex, "SMTP");
      }
    }
  }

	/// <summary>
	///  This property includes the string representation of RFC 822-encoded headers of the message.
	/// </summary>
	[DefaultValue("")]
	[Category("SMTP")]
	[Description("This property includes the string representation of RFC 822-encoded headers of the message.")]
	[ReadOnly(true)]
	[Browsable(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public string MessageHeadersString {
		// Returns obj's headers already formatted as a single string. This property is read-only.
		get {
      try {
        return obj.GetHeadersString();
      }
      catch(NativeException ex) {
        throw new IPWorksException(ex, "SMTP");
      }
		}
	}


  /// <summary>
  /// This property includes the message identifier for the message.
  /// </summary>
  [DefaultValue("*")]
  [Category("SMTP")]
  [Description("This property includes the message identifier for the message.")]
  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public string MessageId {
    // Like MessageDate, the attribute's DefaultValue is "*".
    get {
      try {
        return obj.GetMessageIdHeader();
      }
      catch(NativeException ex) {
        throw new IPWorksException(ex, "SMTP");
      }
    }
    set {
      try {
        obj.SetMessageIdHeader(value);
      }
      catch(NativeException ex) {
        throw new IPWorksException(ex, "SMTP");
      }
    }
  }

  /// <summary>
  /// This property includes the collection of recipients of the message.
  /// </summary>
  [Category("SMTP")]
  [Description("This property includes the collection of recipients of the message.")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [Browsable(true)]
  public MessageRecipientList MessageRecipients {
    // Builds a new MessageRecipientList on each read and passes false as its second argument,
    // unlike MessageHeaders.
    get {
      try {
        return new MessageRecipientList(obj.GetRecipients(), false);
      }
      catch(NativeException ex) {
        throw new IPWorksException(ex, "SMTP");
      }
    }
  }

  /// <summary>
  /// This property includes the full text of the message to send (without headers).
  /// </summary>
  [DefaultValue("")]
  [Category("SMTP")]
  [Description("This property includes the full text of the message to send (without headers).")]
  [Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  public string MessageText {
    // Holds the body text only; headers are set through the other properties.
    get {
      try {
        return obj.GetMessageText();
      }
      catch(NativeException ex) {
        throw new IPWorksException(ex, "SMTP");
      }
    }
    set {
      try {
        obj.SetMessageText(value);
      }
      catch(NativeException ex) {
        throw new IPWorksException(ex, "SMTP");
      }
    }
  }

  /// <summary>
  /// The OAuth settings.
  /// </summary>
  [Category("SMTP")]
  [Description("The OAuth settings.")]
  [Browsable(false)]
  [ReadOnly(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public MailOAuthSettings OAuth {
    // A new wrapper is built on each read, and null comes back when obj holds no tokens. The
    // property has no setter.
    get {
      try {
        OAuthTokens retval = obj.GetSecurityInfo();
        return retval != null ? new MailOAuthSettings(retval) : null;
      }
      catch(NativeException ex) {
        throw new IPWorksException(ex, "SMTP");
      }
    }
  }
  /// <summary>
  /// Always returns false, so the designer never writes OAuth settings into generated code.
  /// </summary>
  [EditorBrowsableAttribute(EditorBrowsableState.Never)]
  private bool ShouldSerializeOAuth() {
    return false;
  }

  /// <summary>
  /// This property includes an RFC 822-compliant string consisting of extra headers.
  /// </summary>
  [DefaultValue("")]
  [Category("SMTP")]
  [Description("This property includes an RFC 822-compliant string consisting of extra headers.")]
  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public string OtherHeaders {
    // The string is passed to obj unchanged. This property itself does not parse or check the
    // header format.
    get {
      try {
        return obj.GetOtherHeaders();
      }
      catch(NativeException ex) {
        throw new IPWorksException(ex, "SMTP");
      }
    }
    set {
      try {
        obj.SetOtherHeaders(value);
      }
      catch(NativeException ex) {
        throw new IPWorksException(ex, "SMTP");
      }
    }
  }

  /// <summary>
  /// This property includes a password for logon to the MailServer .
  /// </summary>
  [DefaultValue("")]
  [Category("SMTP")]
  [Description("This property includes a password for logon to the MailServer .")]
  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public string Password {
    // Stored in obj and returned as plain text by the getter.
    get {
      try {
        return obj.GetPassword();
      }
      catch(NativeException ex) {
        throw new IPWorksException(ex, "SMTP");
      }
    }
    set {
      try {
        obj.SetPassword(value);
      }
      catch(NativeException ex) {
        throw new IPWorksException(ex, "SMTP");
      }
    }
  }

  /// <summary>
  /// This property includes the priority of the mail message (optional).
  /// </summary>
  [DefaultValue(SMTPPriorities.epUnspecified)]
  [Category("SMTP")]
  [Description("This property includes the priority of the mail message (optional).")]
  [Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  public SMTPPriorities Priority {
    // The integer from obj is cast to SMTPPriorities without a range check, the same way as
    // Importance and Sensitivity.
    get {
      try {
        return (SMTPPriorities) obj.GetPriority();
      }
      catch(NativeException ex) {
        throw new IPWorksException(ex, "SMTP");
      }
    }
    set {
      try {
        obj.SetPriority((int) value);
      }
      catch(NativeException ex) {
        throw new IPWorksException(ex, "SMTP");
      }
    }
  }

  /// <summary>
  /// This property includes the email address to send a read-receipt to.
  /// </summary>
  [DefaultValue("")]
  [Category("SMTP")]
  [Description("This property includes the email address to send a read-receipt to.")]
  [Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  public string ReadReceiptTo {
    // Despite the name, this reads and writes obj's DispositionNotification value.
    get {
      try {
        return obj.GetDispositionNotification();
      }
      catch(NativeException ex) {
        throw new IPWorksException(ex, "SMTP");
      }
    }
    set {
      try {
        obj.SetDispositionNotification(value);
      }
      catch(NativeException ex) {
        throw new IPWorksException(ex, "SMTP");
      }
    }
  }

  /// <summary>
  /// This property includes a mail address to which to reply (optional).
  /// </summary>
  [DefaultValue("")]
  [Category("SMTP")]
  [Description("This property includes a mail address to which to reply (optional).")]
  [Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  public string ReplyTo {
    get {
      try {
        return obj.GetReplyTo();
      }
      catch(NativeException ex) {
        throw new IPWorksException(ex, "SMTP");
      }
    }
    set {
      try {
        obj.SetReplyTo(value);
      }
      catch(NativeException ex) {
        throw new IPWorksException(ex, "SMTP");
      }
    }
  }

  /// <summary>
  /// This property sets the Return-Path to be used for sending email.
  /// </summary>
  [DefaultValue("")]
  [Category("SMTP")]
  [Description("This property sets the Return-Path to be used for sending email.")]
  [Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  public string ReturnPath {
    // Maps directly to obj's ReturnPath value.
    get {
      try {
        return obj.GetReturnPath();
      }
      catch(NativeException ex) {
        throw new IPWorksException(ex, "SMTP");
      }
    }
    set {
      try {
        obj.SetReturnPath(value);
      }
      catch(NativeException ex) {
        throw new IPWorksException(ex, "SMTP");
      }
    }
  }

  /// <summary>
  /// This property includes a comma-separated list of addresses for destinations (required).
  /// </summary>
  [DefaultValue("")]
  [Category("SMTP")]
  [Description("This property includes a comma-separated list of addresses for destinations (required).")]
  [Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  public string SendTo {
    // Despite the name, this reads and writes obj's To value.
    get {
      try {
        return obj.GetTo();
      }
      catch(NativeException ex) {
        throw new IPWorksException(ex, "SMTP");
      }
    }
    set {
      try {
        obj.SetTo(value);
      }
      catch(NativeException ex) {
        throw new IPWorksException(ex, "SMTP");
      }
    }
  }

  /// <summary>
  /// This property indicates the sensitivity of the mail message (optional).
  /// </summary>
  [DefaultValue(SMTPSensitivities.esUnspecified)]
  [Category("SMTP")]
  [Description("This property indicates the sensitivity of the mail message (optional).")]
  [Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  public SMTPSensitivities Sensitivity {
    // Stored in obj as an integer and cast back to the enum on read.
    get {
      try {
        return (SMTPSensitivities) obj.GetSensitivity();
      }
      catch(NativeException ex) {
        throw new IPWorksException(ex, "SMTP");
      }
    }
    set {
      try {
        obj.SetSensitivity((int) value);
      }
      catch(NativeException ex) {
        throw new IPWorksException(ex, "SMTP");
      }
    }
  }

  /// <summary>
  /// Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.
  /// </summary>
  [Category("SMTP")]
  [Description("Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [Editor("nsoftware.IPWorks.CertificateUITypeEditor, nsoftware.IPWorks.Design, Version=26.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
  [Browsable(true)]
  public Certificate SSLAcceptServerCert {
    // Each read wraps obj's certificate in a new Certificate, or returns null when none is set.
    // The setter unwraps the value, or passes null to clear it.
    get {
      try {
        Certificate2 retval = obj.GetSslAcceptServerCert();
        return retval != null ? new Certificate(retval) : null;
      }
      catch(NativeException ex) {
        throw new IPWorksException(ex, "SMTP");
      }
    }
    set {
      try {
        obj.SetSslAcceptServerCert(value != null ? value.Unwrap() : null);
      }
      catch(NativeException ex) {
        throw new IPWorksException(ex, "SMTP");
      }
    }
  }

  /// <summary>
  /// The accepted certificate is serialized only when one is set. Each check reads the property and
  /// so builds a new wrapper.
  /// </summary>
  [EditorBrowsableAttribute(EditorBrowsableState.Never)]
  private bool ShouldSerializeSSLAcceptServerCert() {
    return this.SSLAcceptServerCert != null;
  }

  /// <summary>
  /// The certificate to be used during Secure Sockets Layer (SSL) negotiation.
  /// </summary>
  [Category("SMTP")]
  [Description("The certificate to be used during Secure Sockets Layer (SSL) negotiation.")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [Editor("nsoftware.IPWorks.CertificateUITypeEditor, nsoftware.IPWorks.Design, Version=26.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
  [Browsable(true)]
  public Certificate SSLCert {
    // The client certificate follows the same wrap-on-read and unwrap-on-write steps as
    // SSLAcceptServerCert.
    get {
      try {
        Certificate2 retval = obj.GetSslCert();
        return retval != null ? new Certificate(retval) : null;
      }
      catch(NativeException ex) {
        throw new IPWorksException(ex, "SMTP");
      }
    }
    set {
      try {
        obj.SetSslCert(value != null ? value.Unwrap() : null);
      }
      catch(NativeException ex) {
        throw new IPWorksException(ex, "SMTP");
      }
    }
  }

  [EditorBrowsableAttribute(EditorBrowsableState.Never)]
  private bool ShouldSerializeSSLCert() {
    return this.SSLCert != null;
  }

  /// <summary>
  /// This property indicates whether Transport Layer Security/Secure Sockets Layer (TLS/SSL) is enabled.
  /// </summary>
  [DefaultValue(false)]
  [Category("SMTP")]
  [Description("This property indicates whether Transport Layer Security/Secure Sockets Layer (TLS/SSL) is enabled.")]
  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public bool SSLEnabled {
    // Maps directly to obj's SslEnabled flag.
    get {
      try {
        return obj.GetSslEnabled();
      }
      catch(NativeException ex) {
        throw new IPWorksException(ex, "SMTP");
      }
    }
    set {
      try {
        obj.SetSslEnabled(value);
      }
      catch(NativeException ex) {
        throw new IPWorksException(ex, "SMTP");
      }
    }
  }

  /// <summary>
  /// The Secure Sockets Layer/Transport Layer Security (SSL/TLS) implementation to use.
  /// </summary>
  [DefaultValue(SMTPSSLProviders.sslpAutomatic)]
  [Category("SMTP")]
  [Description("The Secure Sockets Layer/Transport Layer Security (SSL/TLS) implementation to use.")]
  [Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  public SMTPSSLProviders SSLProvider {
    // The provider is stored as an index. The constructor sets index 0 before any assignment made
    // here.
    get {
      try {
        return (SMTPSSLProviders) obj.GetSslProviderIndex();
      }
      catch(NativeException ex) {
        throw new IPWorksException(ex, "SMTP");
      }
    }
    set {
      try {
        obj.SetSslProviderIndex((int) value);
      }
      catch(NativeException ex) {
        throw new IPWorksException(ex, "SMTP");
      }
    }
  }

  /// <summary>
  /// The server certificate for the last established connection.
  /// </summary>
  [Category("SMTP")]
  [Description("The server certificate for the last established connection.")]
  [ReadOnly(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [Browsable(true)]
  public Certificate SSLServerCert {
    // Read-only and wrapped fresh on each read. It returns null when obj has no server
    // certificate.
    get {
      try {
        Certificate2 retval = obj.GetSslServerCert();
        return retval != null ? new Certificate(retval) : null;
      }
      catch(NativeException ex) {
        throw new IPWorksException(ex, "SMTP");
      }
    }
  }
  /// <summary>
  /// Always false, so the server certificate, which only exists at runtime, is never written into
  /// designer code.
  /// </summary>
  [EditorBrowsableAttribute(EditorBrowsableState.Never)]
  private bool ShouldSerializeSSLServerCert() {
    return false;
  }

  /// <summary>
  /// This property determines how the component starts the Secure Sockets Layer (SSL) negotiation.
  /// </summary>
  [DefaultValue(SMTPSSLStartModes.sslNone)]
  [Category("SMTP")]
  [Description("This property determines how the component starts the Secure Sockets Layer (SSL) negotiation.")]
  [Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  public SMTPSSLStartModes SSLStartMode {
    // Stored as an integer index. The constructor starts it at 3 through SetSslStartMode.
    get {
      try {
        return (SMTPSSLStartModes) obj.GetSslStartMode();
      }
      catch(NativeException ex) {
        throw new IPWorksException(ex, "SMTP");
      }
    }
    set {
      try {
        obj.SetSslStartMode((int) value);
      }
      catch(NativeException ex) {
        throw new IPWorksException(ex, "SMTP");
      }
    }
  }

  /// <summary>
  /// This property includes the subject of the mail message (optional).
  /// </summary>
  [DefaultValue("")]
  [Category("SMTP")]
  [Description("This property includes the subject of the mail message (optional).")]
  [Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  public string Subject {
    get {
      try {
        return obj.GetSubject();
      }
      catch(NativeException ex) {
        throw new IPWorksException(ex, "SMTP");
      }
    }
    set {
      try {
        obj.SetSubject(value);
      }
      catch(NativeException ex) {
        throw new IPWorksException(ex, "SMTP");
      }
    }
  }

  /// <summary>
  /// The timeout for the component.
  /// </summary>
  [DefaultValue(60)]
  [Category("SMTP")]
  [Description("The timeout for the component.")]
  [Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  public int Timeout {
    // Stored in obj. The constructor sets 60, which matches the DefaultValue attribute.
    get {
      try {
        return obj.GetTimeout();
      }
      catch(NativeException ex) {
        throw new IPWorksException(ex, "SMTP");
      }
    }
    set {
      try {
        obj.SetTimeout(value);
      }
      catch(NativeException ex) {
        throw new IPWorksException(ex, "SMTP");
      }
    }
  }

  /// <summary>
  /// This property includes the user identifier needed to log in as in the MailServer .
  /// </summary>
  [DefaultValue("")]
  [Category("SMTP")]
  [Description("This property includes the user identifier needed to log in as in the MailServer .")]
  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public string User {
    // Despite the name, this reads and writes obj's UserName value.
    get {
      try {
        return obj.GetUserName();
      }
      catch(NativeException ex) {
        throw new IPWorksException(ex, "SMTP");
      }
    }
    set {
      try {
        obj.SetUserName(value);
      }
      catch(NativeException ex) {
        throw new IPWorksException(ex, "SMTP");
      }
    }
  }


  /// <summary>
  /// Returns the value of the named configuration parameter.
  /// </summary>
  public string Config(string configurationString) {
    // The first five keys are answered here without calling RTKCheck, so they work before a
    // runtime key has been checked.
    if (configurationString == "NodeID") return NodeIdProvider.GetNodeId();
    if (configurationString == "BuildInfo") return "26.0.9785";
    if (configurationString == "MajorVersion") return "26";
    if (configurationString == "LicenseInfo") return LicenseHelper.GetLicenseInfo(23,typeof(SMTP),rtk,"");
    // Any string starting with "SetEditionAndPlat=" passes the text after the prefix to
    // LicenseHelper and returns "". For example, "SetEditionAndPlat=X" passes "X". A null
    // configurationString throws NullReferenceException at this StartsWith call.
    if (configurationString.StartsWith("SetEditionAndPlat=", StringComparison.InvariantCulture)) { LicenseHelper.SetEditionAndPlatform(configurationString.Substring("SetEditionAndPlat=".Length)); return ""; }
    // Only a setter form turns on FIPS. The string is trimmed, matched without regard to case, and
    // must contain '=' after the first character, so " usefipscompliantapi=true" matches while
    // "UseFIPSCompliantAPI" alone does not. The string then falls through to obj.Config as well.
    if (configurationString != null && configurationString.Trim().StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0) LicenseHelper.EnableFips(rtk);
    // Every other key needs the runtime key check to pass before obj processes it.
    RTKCheck();
    try {
      return obj.Config(configurationString);
    }
    catch(NativeException ex) {
      throw new IPWorksException(ex, "SMTP");
    }
  }

  /// <summary>
  /// Connects to the mail server.
  /// </summary>
  public void Connect() {
    // This and every operation method below call RTKCheck first and then forward one call to obj,
    // wrapping any NativeException.
    RTKCheck();
    try {
      obj.Connect();
    }
    catch(NativeException ex) {
      throw new IPWorksException(ex, "SMTP");
    }
  }

  /// <summary>
  /// Closes the connection.
  /// </summary>
  public void Disconnect() {
    RTKCheck();
    try {
      obj.Disconnect();
    }
    catch(NativeException ex) {
      throw new IPWorksException(ex, "SMTP");
    }
  }

  /// <summary>
  /// Processes events from the internal message queue.
  /// </summary>
  public void DoEvents() {
    // Forwards directly to obj.DoEvents after the license check.
    RTKCheck();
    try {
      obj.DoEvents();
    }
    catch(NativeException ex) {
      throw new IPWorksException(ex, "SMTP");
    }
  }

  /// <summary>
  /// Expands an email address.
  /// </summary>
  public void Expand(string emailAddress) {
    // Results are reported through OnExpand, once per address, and not through a return value.
    RTKCheck();
    try {
      obj.ExpandAddress(emailAddress);
    }
    catch(NativeException ex) {
      throw new IPWorksException(ex, "SMTP");
    }
  }

  /// <summary>
  /// Interrupt the current action.
  /// </summary>
  public void Interrupt() {
    RTKCheck();
    try {
      obj.Interrupt();
    }
    catch(NativeException ex) {
      throw new IPWorksException(ex, "SMTP");
    }
  }

  /// <summary>
  /// Processes pending message(s) from a queue directory.
  /// </summary>
  public void ProcessQueue(string queueDir) {
    // Forwards the queue directory to obj.SendQueueDirectory. Queue below writes into such a
    // directory.
    RTKCheck();
    try {
      obj.SendQueueDirectory(queueDir);
    }
    catch(NativeException ex) {
      throw new IPWorksException(ex, "SMTP");
    }
  }

  /// <summary>
  /// Queues a message for processing by ProcessQueue.
  /// </summary>
  public string Queue(string queueDir) {
    // Returns the string that obj.QueueMessage produces for the queued message.
    RTKCheck();
    try {
      return obj.QueueMessage(queueDir);
    }
    catch(NativeException ex) {
      throw new IPWorksException(ex, "SMTP");
    }
  }

  /// <summary>
  /// Resets the component to its initial state.
  /// </summary>
  public void Reset() {
    // Forwards to obj.ResetState, while ResetHeaders below uses ResetSession instead.
    RTKCheck();
    try {
      obj.ResetState();
    }
    catch(NativeException ex) {
      throw new IPWorksException(ex, "SMTP");
    }
  }

  /// <summary>
  /// Resets properties associated with message headers to their default values.
  /// </summary>
  public void ResetHeaders() {
    // Despite its name, this forwards to obj.ResetSession.
    RTKCheck();
    try {
      obj.ResetSession();
    }
    catch(NativeException ex) {
      throw new IPWorksException(ex, "SMTP");
    }
  }

  /// <summary>
  /// Sends the message to mail server.
  /// </summary>
  public void Send() {
    RTKCheck();
    try {
      // Sends using the recipients, headers and body currently held in obj.
      obj.SendMessage();
    }
    catch(NativeException ex) {
      throw new IPWorksException(ex, "SMTP");
    }
  }

  /// <summary>
  /// Sends a custom command to the server.
  /// </summary>
  public void SendCommand(string command) {
    RTKCheck();
    try {
      // The command text is passed through unchanged.
      obj.SendCommand(command);
    }
    catch(NativeException ex) {
      throw new IPWorksException(ex, "SMTP");
    }
  }

  /// <summary>
  /// Sends a message to standard output and sends it via email.
  /// </summary>
  public void SendToTerminalAndEmail() {
    RTKCheck();
    try {
      // Forwards to obj.SendSamlMessage as the name stands.
      obj.SendSamlMessage();
    }
    catch(NativeException ex) {
      throw new IPWorksException(ex, "SMTP");
    }
  }

  /// <summary>
  /// Sends a message to standard output.
  /// </summary>
  public void SendToTerminalOnly() {
    RTKCheck();
    try {
      // Forwards to obj.SendSendMessage.
      obj.SendSendMessage();
    }
    catch(NativeException ex) {
      throw new IPWorksException(ex, "SMTP");
    }
  }

  /// <summary>
  /// Sends a message to standard output unless <i>sendTo</i> is set in which case sends it via email.
  /// </summary>
  public void SendToTerminalOrEmail() {
    RTKCheck();
    try {
      // Forwards to obj.SendSomlMessage.
      obj.SendSomlMessage();
    }
    catch(NativeException ex) {
      throw new IPWorksException(ex, "SMTP");
    }
  }

  /// <summary>
  /// Sets the stream from which the message content is read.
  /// </summary>
  public void SetMessageStream(System.IO.Stream messageStream) {
    RTKCheck();
    try {
      // The Stream is wrapped by ByteStream.FromStream and handed to obj.AttachConnection, which
      // then holds that wrapper.
      obj.AttachConnection(ByteStream.FromStream(messageStream));
    }
    catch(NativeException ex) {
      throw new IPWorksException(ex, "SMTP");
    }
  }

  /// <summary>
  /// Verifies an email address.
  /// </summary>
  public void Verify(string emailAddress) {
    RTKCheck();
    try {
      // Forwards the address to obj.VerifyRecipient; the outcome is kept by obj.
      obj.VerifyRecipient(emailAddress);
    }
    catch(NativeException ex) {
      throw new IPWorksException(ex, "SMTP");
    }
  }

  /// <summary>
  /// One delegate type per event, each taking the sender and its matching SMTP*EventArgs type. The
  /// Fire* methods pass this component as sender.
  /// </summary>
  public delegate void OnConnectionStatusHandler(object sender, SMTPConnectionStatusEventArgs e);
  public delegate void OnEndTransferHandler(object sender, SMTPEndTransferEventArgs e);
  public delegate void OnErrorHandler(object sender, SMTPErrorEventArgs e);
  public delegate void OnExpandHandler(object sender, SMTPExpandEventArgs e);
  public delegate void OnLaunchBrowserHandler(object sender, SMTPLaunchBrowserEventArgs e);
  public delegate void OnLogHandler(object sender, SMTPLogEventArgs e);
  public delegate void OnPITrailHandler(object sender, SMTPPITrailEventArgs e);
  public delegate void OnSSLServerAuthenticationHandler(object sender, SMTPSSLServerAuthenticationEventArgs e);
  public delegate void OnSSLStatusHandler(object sender, SMTPSSLStatusEventArgs e);
  public delegate void OnStartTransferHandler(object sender, SMTPStartTransferEventArgs e);
  public delegate void OnTransferHandler(object sender, SMTPTransferEventArgs e);
}



}
