/*
 * Exposes an SMTP mail client component whose properties and operations forward to one
 * ActionRunner in obj, which holds the message settings and does the protocol work. Properties
 * read or write obj and convert its MailException into the public exception type. Each async
 * operation rejects a disposed instance, checks the runtime license, waits on the shared objLock,
 * gives obj the caller's token, awaits one obj action, then restores the token and releases the
 * lock. Event raisers build argument objects, mark themselves active on the same lock, await each
 * handler through InvokeHandler, and report handler failures through OnError and obj.
 */
#region Imports
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.ComponentModel;
using System.Security;
using System.Security.Permissions;
using System.Threading.Tasks;

#pragma warning disable 1591

using TlsHandshake;
using nsoftware.async.IPWorks;
#endregion

namespace nsoftware.async.IPWorks {
  /// <summary>
  /// Deriving from Component lets the class sit in a designer container; the
  /// LicenseManager.Validate calls in the constructor use the provider type named in the
  /// LicenseProvider attribute.
  /// </summary>
  [DefaultEvent("OnTransfer")]
  [LicenseProvider(typeof(SMTPExtraValues))]
  public class SMTP : System.ComponentModel.Component, TlsHandshake.IErrorSink, TlsHandshake.ISslEvents {
    /// <summary>
    /// Handlers return a Task so each Fire method can await them one after another; an exception
    /// thrown by a handler, either synchronously or from its task, reaches the raiser's catch block
    /// through that await.
    /// </summary>
    public delegate Task AsyncEventHandler<TEventArgs>(object sender, TEventArgs e);

    #region Private

    /// <summary>
    /// One lock shared by three parties: the operation methods wait for it and take and release its
    /// key, the Fire methods raise and lower its active count around handler calls, and syncObj is
    /// built on it in the constructor.
    /// </summary>
    private readonly TlsHandshake.AsyncReentrantLock objLock = new TlsHandshake.AsyncReentrantLock();
    /// <summary>
    /// Static key passed to LicenseManager.LockContext and UnlockContext, so that while the
    /// constructor has swapped in a runtime license context, no other code can change
    /// CurrentContext without this same key object.
    /// </summary>
    private static readonly  object licenseManagerLock = new object();
    private static          object httpCtx = null;
    /// <summary>
    /// Returns httpCtx when it is set, otherwise GetHttpContextBase's result, and turns any
    /// exception into null; the constructor takes its runtime-license-context branch only when this
    /// returns non-null.
    /// </summary>
    private static object GetHttpContext() { try { return httpCtx ?? GetHttpContextBase(); } catch { return null; } }
    private static object GetHttpContextBase() { return null; }
    /// <summary>
    /// The runner that stores the settings and performs the operations. It is created once in the
    /// constructor with this component and syncObj, and disposed in MyDispose without the field
    /// being cleared, so the operations also test disposed.
    /// </summary>
    private TlsHandshake.ActionRunner obj;
    /// <summary>
    /// Event-call runner built on objLock; once obj exists, its Context is pointed back at obj.
    /// </summary>
    private TlsHandshake.EventCallRunner syncObj;
    /// <summary>
    /// Set by Dispose. Each operation throws ObjectDisposedException when it is true, and the
    /// operations' finally blocks stop handing CancellationToken.None to obj once it is set.
    /// </summary>
    private bool disposed;
    /// <summary>
    /// Runtime license key: the constructor argument, a value assigned through RuntimeLicense, or
    /// the key the RuntimeLicense getter fetches and caches. RTKCheck and Config's LicenseInfo
    /// query read it.
    /// </summary>
    private string rtk;
    /// <summary>
    /// Becomes true after a successful RTKCheck validation or when the machine is already licensed,
    /// and stays true for the life of the instance, so later operations skip validation.
    /// </summary>
    private bool rtk_pass;
    /// <summary>
    /// License object returned by LicenseManager.Validate in the constructor's last branch;
    /// MyDispose disposes it and clears the field.
    /// </summary>
    private System.ComponentModel.License lob;

    /// <summary>
    /// Walks the InnerException chain from e and throws the first TaskCanceledException it finds,
    /// so callers see a cancellation rather than a wrapped mail error. When the chain ends without
    /// one, it returns and the caller goes on to wrap e. Example: a MailException whose inner
    /// exception is a TaskCanceledException is replaced by that inner exception, while a
    /// MailException with no inner exception passes through untouched.
    /// </summary>
    private void CheckCancelException(Exception e) {
      while (e != null) {
        if (e is TaskCanceledException) {
          throw e;
        }
        else {
          e = e.InnerException;
        }
      }
    }


    #region Private Properties


    #endregion


    #region Private Methods


    /// <summary>
    /// Lets OnError subscribers see a failure from another event's handler. It awaits each handler
    /// through InvokeHandler, checks no cancellation, leaves the active count alone, and swallows
    /// anything a handler throws, so reporting cannot replace the original failure. FireError does
    /// not call it.
    /// </summary>
    private async Task ReportEventError(TlsHandshake.MailException ce, CancellationToken cancellationToken) {
      if (OnError != null) {
        SMTPErrorEventArgs args = new SMTPErrorEventArgs( cancellationToken);
        args._ErrorCode = ce.GetErrorCode();
        args._Description = ce.GetErrorMessage();
        try {
          // GetInvocationList takes a snapshot, so subscribing or unsubscribing from inside a
          // handler affects only later raises, not the rest of this loop.
          AsyncEventHandler<SMTPErrorEventArgs>[] invocation = (AsyncEventHandler<SMTPErrorEventArgs>[])OnError.GetInvocationList();
          foreach (AsyncEventHandler<SMTPErrorEventArgs> handler in invocation) {
            await (InvokeHandler(() => handler(this, args)));
          }
        } catch (Exception) { }
      }
    }


    #endregion
    #endregion
    #region  Constructors


    /// <summary>
    /// Parameterless form: no container and no explicit license key.
    /// </summary>
    public SMTP() : this(null, null) { }

    /// <summary>
    /// Supplies a runtime license key up front, which the constructor validates at once instead of
    /// consulting LicenseManager.
    /// </summary>
    public SMTP(string rtk) : this(null, rtk) { }

    /// <summary>
    /// Designer form: the component joins the container, and license checks follow the normal
    /// order.
    /// </summary>
    public SMTP(System.ComponentModel.IContainer container) : this(container, null) { }

    /// <summary>
    /// Main constructor, to which the other three delegate. Settings are written before any license
    /// check, so obj already exists when licensing runs.
    /// </summary>
    public SMTP(System.ComponentModel.IContainer container, string rtk) {
      // Adding to the container gives the component a site and lets the container's disposal
      // dispose this component.
      if (container != null) container.Add(this);

      // Any MailException raised while wiring the runners or writing defaults is swallowed. If
      // that happens before obj is assigned, obj stays null and every operation later throws
      // ObjectDisposedException from its null check.
      try {
        // Order matters here: syncObj must exist before obj because obj's constructor takes it,
        // and syncObj.Context can be set only once obj exists.
        syncObj = new TlsHandshake.EventCallRunner(objLock);
        obj = new TlsHandshake.ActionRunner(this, syncObj);
        syncObj.Context = obj;

        // Product name and build number go to obj first. The remaining calls initialise the
        // settings behind public properties, each through the same setter that property's set
        // accessor uses; for example, SetRawBody backs MailServer and SetCustomHeader backs
        // ReturnPath.
        obj.SetProductName("IPWorks");
        obj.SetBuildNumber("9785");
        // SetTimeout7 is the setter behind AuthMechanism, so this sets that property's starting
        // value.
        obj.SetTimeout7(0);
        obj.SetBcc("");
        obj.SetCc("");
        obj.SetReturnReceiptTo("");
        obj.SetFrom("");
        // SetImportance, SetPriority3 and SetSensitivity back Importance, Priority and
        // Sensitivity, which read these integers back as enum values.
        obj.SetImportance(0);
        obj.SetRawBody("");
        obj.SetBodyString("");
        obj.SetPriority3(0);
        obj.SetDispositionNotifyTo("");
        obj.SetReplyTo("");
        obj.SetCustomHeader("");
        obj.SetTo("");
        obj.SetSensitivity(0);
        obj.SetSslProvider(0);
        // SetIpVersion is the setter behind SSLStartMode.
        obj.SetIpVersion(3);
        obj.SetSubject("");
        // Backs the Timeout property; 60 matches that property's DefaultValue of 60.
        obj.SetTimeout8(60);
      } catch (TlsHandshake.MailException e) {
      }

      // First license path: when LicenseChecker reports a license, RTKCheck is pre-satisfied and
      // neither a key nor LicenseManager is consulted.
      if (TlsHandshake.LicenseChecker.IsLicensed()) {
        rtk_pass = true;
        return;
      }
      // Second path: an explicit key is stored and checked at once through RTKCheck, and rtk_pass
      // is set only if that check returns.
      if (rtk != null) {
        this.rtk = rtk;
        RTKCheck();
        return;
      }
      // Third path, taken only when GetHttpContext is non-null and LicenseManager is in runtime
      // mode. Validation runs under a RuntimeLicenseContext, and any failure is swallowed, so
      // construction succeeds either way. This path neither stores a License in lob nor sets
      // rtk_pass.
      if (GetHttpContext() != null && System.ComponentModel.LicenseManager.CurrentContext.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime) {
        // Locking on the LicenseManager type serialises this swap of the process-wide
        // CurrentContext with other code that locks the same type.
        lock (typeof(System.ComponentModel.LicenseManager)) {
          // The previous context is saved so the finally block can put it back whether validation
          // succeeds or throws.
          System.ComponentModel.LicenseContext savedLicenseContext = System.ComponentModel.LicenseManager.CurrentContext;
          try {
            System.ComponentModel.LicenseManager.CurrentContext = new TlsHandshake.RuntimeLicenseContext();
            System.ComponentModel.LicenseManager.LockContext(licenseManagerLock);
            System.ComponentModel.LicenseManager.Validate(typeof(SMTP), this);
            return;
          } catch (Exception) {
            return;
          } finally {
            // Unlock comes before restoring CurrentContext because LicenseManager refuses to
            // replace a locked context.
            System.ComponentModel.LicenseManager.UnlockContext(licenseManagerLock);
            System.ComponentModel.LicenseManager.CurrentContext = savedLicenseContext;
          }
        }
      }
      // Last path: LicenseManager.Validate throws LicenseException when no valid license is
      // granted, which fails the constructor; a granted License is kept in lob until disposal.
      this.lob = System.ComponentModel.LicenseManager.Validate(typeof(nsoftware.async.IPWorks.SMTP), this);
    }

    #endregion

    [ParenthesizePropertyName(true)]
    [Editor("nsoftware.async.IPWorks.AboutSMTPTypeEditor, nsoftware.IPWorks.Design, Version=26.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")][Description("Information about the component. Click to visit the product web page.")][DefaultValue("IPWorks 2026 - www.componentvendor.example")]
    public string About {
      // Returns fixed text regardless of state.
      get { return "IPWorks 2026 [Build 9785]"; }
      // Assignments are ignored, so designer serialization or user code can set About without
      // changing anything.
      set { }
    }

    [Browsable(false)]
    [Category("SMTP")][Description("Runtime license key (derived automatically from the development license).")][DefaultValue("")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public string RuntimeLicense {
      // Returns rtk when it holds a non-empty key. Otherwise it asks LicenseHelper for a key for
      // this type, caches it in rtk and returns it. Any exception during that lookup is swallowed,
      // and the result is an empty string if rtk is still null. The ref argument r starts at 0,
      // and its value after the call is not used.
      get {
        if (rtk != null && rtk.Length > 0) return rtk;
        try {
          int r = 0;
          rtk = TlsHandshake.LicenseHelper.GetRuntimeLicense(23, Type.GetType("nsoftware.async.IPWorks.SMTP"), ref r);
        }
        catch (Exception) { }
        return rtk ?? "";
      }
      // Null and empty assignments leave the current key in place. The value "-" clears it: the
      // first test stores "-" and the second replaces it with null, so the next getter call
      // derives a key again. Any other non-empty text becomes the key. Setting a key here does not
      // reset rtk_pass, so an instance that already passed RTKCheck does not validate again.
      set {
        if (value != null && value.Length > 0)
          rtk = value;

        if (value == "-")
          rtk = null;
      }
    }

    /// <summary>
    /// Validates rtk at most once per instance; each operation calls this before taking the lock.
    /// If ValidateRuntimeLicense throws, rtk_pass stays false and the exception leaves the
    /// operation, so the next operation tries again. rtk may be null here when no key was supplied
    /// or derived.
    /// </summary>
    private void RTKCheck() {
      if (!rtk_pass) {
        TlsHandshake.LicenseHelper.ValidateRuntimeLicense(23, Type.GetType("nsoftware.async.IPWorks.SMTP"), rtk);
        rtk_pass = true;
      }
    }

    #region Events

    /// <summary>
    /// Releases the license object and the runner. lob is cleared so a second call skips it, but
    /// obj keeps its reference, so a repeated call reaches obj.Dispose again.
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
    /// Runs MyDispose for both disposing and finalizer calls, then records the disposed state.
    /// base.Dispose sits in finally so Component's own cleanup, such as leaving its container and
    /// raising Disposed, still happens if MyDispose throws; in that case disposed stays false.
    /// </summary>
    protected override void Dispose(bool disposing) {
      try {
        MyDispose();
        if (!disposed)  {
          disposed = true;
        }
      } finally {
        base.Dispose(disposing);
      }
    }

    [Description("Fired to indicate changes in the connection state.")]
    public event AsyncEventHandler<SMTPConnectionStatusEventArgs> OnConnectionStatus;
    /// <summary>
    /// Raises OnConnectionStatus only when someone is subscribed: it fills a fresh argument object,
    /// including obj's current charset, then awaits each handler in subscription order through
    /// InvokeHandler. With no subscribers it returns at once. The other Fire methods repeat this
    /// sequence, with differences only in the argument fields, FireError's error path, and the
    /// copy-back in FireLaunchBrowser and FireSSLServerAuthentication.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public async Task FireConnectionStatus(string connectionEvent, int statusCode, string description, CancellationToken cancellationToken) {
      if (OnConnectionStatus != null) {
        SMTPConnectionStatusEventArgs __e = new SMTPConnectionStatusEventArgs(cancellationToken);
        __e.Charset = this.obj.GetCharset();
        __e._ConnectionEvent = connectionEvent;
        __e._StatusCode = statusCode;
        __e._Description = description;

        // Raising the active count before any handler runs and lowering it in finally keeps the
        // count balanced even when a handler throws or cancellation stops the loop.
        objLock.IncrementActive();
        try {
          AsyncEventHandler<SMTPConnectionStatusEventArgs>[] invocation = (AsyncEventHandler<SMTPConnectionStatusEventArgs>[])OnConnectionStatus.GetInvocationList();
          foreach (AsyncEventHandler<SMTPConnectionStatusEventArgs> handler in invocation) {
            // Checked before each handler, so cancellation skips the remaining handlers. The
            // OperationCanceledException it throws is caught below like any handler failure and
            // reported, not passed to the caller.
            __e.CancellationToken.ThrowIfCancellationRequested();
            await (InvokeHandler(() => handler(this, __e)));
          }
        }
        catch (Exception __ex) {
          // Any failure is wrapped with code -1 and a message naming the event. It is shown first
          // to OnError subscribers through ReportEventError and then handed to obj.OnError.
          TlsHandshake.MailException __ipwex = new TlsHandshake.MailException(__ex, -1, "An unhandled error occurred in the ConnectionStatus event handler: " + __ex.Message);
          await ReportEventError(__ipwex, cancellationToken);
          this.obj.OnError(__ipwex);
        }
        finally {
          objLock.DecrementActive();
        }
      }
    }


    [Description("This event is fired when the message text completes transferring.")]
    public event AsyncEventHandler<SMTPEndTransferEventArgs> OnEndTransfer;
    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    public async Task FireEndTransfer(int direction, CancellationToken cancellationToken) {
      if (OnEndTransfer != null) {
        SMTPEndTransferEventArgs __e = new SMTPEndTransferEventArgs(cancellationToken);
        __e.Charset = this.obj.GetCharset();
        __e._Direction = direction;

        objLock.IncrementActive();
        try {
          AsyncEventHandler<SMTPEndTransferEventArgs>[] invocation = (AsyncEventHandler<SMTPEndTransferEventArgs>[])OnEndTransfer.GetInvocationList();
          foreach (AsyncEventHandler<SMTPEndTransferEventArgs> handler in invocation) {
            __e.CancellationToken.ThrowIfCancellationRequested();
            await (InvokeHandler(() => handler(this, __e)));
          }
        }
        catch (Exception __ex) {
          TlsHandshake.MailException __ipwex = new TlsHandshake.MailException(__ex, -1, "An unhandled error occurred in the EndTransfer event handler: " + __ex.Message);
          await ReportEventError(__ipwex, cancellationToken);
          this.obj.OnError(__ipwex);
        }
        finally {
          objLock.DecrementActive();
        }
      }
    }


    [Description("Fired when information is available about errors during data delivery.")]
    public event AsyncEventHandler<SMTPErrorEventArgs> OnError;
    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    public async Task FireError(int errorCode, string description, CancellationToken cancellationToken) {
      if (OnError != null) {
        SMTPErrorEventArgs __e = new SMTPErrorEventArgs(cancellationToken);
        __e.Charset = this.obj.GetCharset();
        __e._ErrorCode = errorCode;
        __e._Description = description;

        objLock.IncrementActive();
        try {
          AsyncEventHandler<SMTPErrorEventArgs>[] invocation = (AsyncEventHandler<SMTPErrorEventArgs>[])OnError.GetInvocationList();
          foreach (AsyncEventHandler<SMTPErrorEventArgs> handler in invocation) {
            __e.CancellationToken.ThrowIfCancellationRequested();
            await (InvokeHandler(() => handler(this, __e)));
          }
        }
        catch (Exception __ex) {
          TlsHandshake.MailException __ipwex = new TlsHandshake.MailException(__ex, -1, "An unhandled error occurred in the Error event handler: " + __ex.Message);
          this.obj.OnError(__ipwex);
        }
        finally {
          objLock.DecrementActive();
        }
      }
    }


    [Description("This event is fired for every email address returned by the server when the Expand method is called.")]
    public event AsyncEventHandler<SMTPExpandEventArgs> OnExpand;
    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    public async Task FireExpand(string address, CancellationToken cancellationToken) {
      if (OnExpand != null) {
        SMTPExpandEventArgs __e = new SMTPExpandEventArgs(cancellationToken);
        __e.Charset = this.obj.GetCharset();
        __e._Address = address;

        objLock.IncrementActive();
        try {
          AsyncEventHandler<SMTPExpandEventArgs>[] invocation = (AsyncEventHandler<SMTPExpandEventArgs>[])OnExpand.GetInvocationList();
          foreach (AsyncEventHandler<SMTPExpandEventArgs> handler in invocation) {
            __e.CancellationToken.ThrowIfCancellationRequested();
            await (InvokeHandler(() => handler(this, __e)));
          }
        }
        catch (Exception __ex) {
          TlsHandshake.MailException __ipwex = new TlsHandshake.MailException(__ex, -1, "An unhandled error occurred in the Expand event handler: " + __ex.Message);
          await ReportEventError(__ipwex, cancellationToken);
          this.obj.OnError(__ipwex);
        }
        finally {
          objLock.DecrementActive();
        }
      }
    }


    [Description("Fires before launching a browser with the authorization URL.")]
    public event AsyncEventHandler<SMTPLaunchBrowserEventArgs> OnLaunchBrowser;
    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    public async Task FireLaunchBrowser(string[] URL, string[] command, CancellationToken cancellationToken) {
      if (OnLaunchBrowser != null) {
        SMTPLaunchBrowserEventArgs __e = new SMTPLaunchBrowserEventArgs( cancellationToken);
        __e.Charset = this.obj.GetCharset();
        __e._URL = URL[0];
        __e._Command = command[0];

        objLock.IncrementActive();
        try {
          AsyncEventHandler<SMTPLaunchBrowserEventArgs>[] invocation = (AsyncEventHandler<SMTPLaunchBrowserEventArgs>[])OnLaunchBrowser.GetInvocationList();
          foreach (AsyncEventHandler<SMTPLaunchBrowserEventArgs> handler in invocation) {
            __e.CancellationToken.ThrowIfCancellationRequested();
            await (InvokeHandler(() => handler( this, __e)));
          }
        }
        catch (Exception __ex) {
          TlsHandshake.MailException __ipwex = new TlsHandshake.MailException(__ex, -1, "An unhandled error occurred in the LaunchBrowser event handler: " + __ex.Message);
          await ReportEventError(__ipwex, cancellationToken);
          this.obj.OnError(__ipwex);
        }
        finally {
          objLock.DecrementActive();
        }
        // The copy-back sits after the finally block, so it also runs when a handler failed and
        // that failure was reported. With no subscribers, the arrays are left untouched.
        URL[0] = __e._URL;
        command[0] = __e._Command;
      }
    }


    [Description("Fired once for each log message.")]
    public event AsyncEventHandler<SMTPLogEventArgs> OnLog;
    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    public async Task FireLog(int logLevel, string message, string logType, CancellationToken cancellationToken) {
      if (OnLog != null) {
        SMTPLogEventArgs __e = new SMTPLogEventArgs(cancellationToken);
        __e.Charset = this.obj.GetCharset();
        __e._LogLevel = logLevel;
        __e._Message = message;
        __e._LogType = logType;

        objLock.IncrementActive();
        try {
          AsyncEventHandler<SMTPLogEventArgs>[] invocation = (AsyncEventHandler<SMTPLogEventArgs>[])OnLog.GetInvocationList();
          foreach (AsyncEventHandler<SMTPLogEventArgs> handler in invocation) {
            __e.CancellationToken.ThrowIfCancellationRequested();
            await (InvokeHandler(() => handler(this, __e)));
          }
        }
        catch (Exception __ex) {
          TlsHandshake.MailException __ipwex = new TlsHandshake.MailException(__ex, -1, "An unhandled error occurred in the Log event handler: " + __ex.Message);
          await ReportEventError(__ipwex, cancellationToken);
          this.obj.OnError(__ipwex);
        }
        finally {
          objLock.DecrementActive();
        }
      }
    }


    [Description("This event traces the commands sent to the mail server, and the respective replies.")]
    public event AsyncEventHandler<SMTPPITrailEventArgs> OnPITrail;
    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    public async Task FirePITrail(int direction, string message, CancellationToken cancellationToken) {
      if (OnPITrail != null) {
        SMTPPITrailEventArgs __e = new SMTPPITrailEventArgs(cancellationToken);
        __e.Charset = this.obj.GetCharset();
        __e._Direction = direction;
        __e._Message = message;

        objLock.IncrementActive();
        try {
          AsyncEventHandler<SMTPPITrailEventArgs>[] invocation = (AsyncEventHandler<SMTPPITrailEventArgs>[])OnPITrail.GetInvocationList();
          foreach (AsyncEventHandler<SMTPPITrailEventArgs> handler in invocation) {
            __e.CancellationToken.ThrowIfCancellationRequested();
            await (InvokeHandler(() => handler(this, __e)));
          }
        }
        catch (Exception __ex) {
          TlsHandshake.MailException __ipwex = new TlsHandshake.MailException(__ex, -1, "An unhandled error occurred in the PITrail event handler: " + __ex.Message);
          await ReportEventError(__ipwex, cancellationToken);
          this.obj.OnError(__ipwex);
        }
        finally {
          objLock.DecrementActive();
        }
      }
    }


    [Description("Fired after the server presents its certificate to the client.")]
    public event AsyncEventHandler<SMTPSSLServerAuthenticationEventArgs> OnSSLServerAuthentication;
    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    public async Task FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, System.Boolean[] accept, CancellationToken cancellationToken) {
      if (OnSSLServerAuthentication != null) {
        SMTPSSLServerAuthenticationEventArgs __e = new SMTPSSLServerAuthenticationEventArgs(cancellationToken);
        __e.Charset = this.obj.GetCharset();
        __e._CertEncodedB = certEncoded;
        __e._CertSubject = certSubject;
        __e._CertIssuer = certIssuer;
        __e._Status = status;
        __e._Accept = accept[0];

        objLock.IncrementActive();
        try {
          AsyncEventHandler<SMTPSSLServerAuthenticationEventArgs>[] invocation = (AsyncEventHandler<SMTPSSLServerAuthenticationEventArgs>[])OnSSLServerAuthentication.GetInvocationList();
          foreach (AsyncEventHandler<SMTPSSLServerAuthenticationEventArgs> handler in invocation) {
            __e.CancellationToken.ThrowIfCancellationRequested();
            await (InvokeHandler(() => handler(this, __e)));
          }
        }
        catch (Exception __ex) {
          TlsHandshake.MailException __ipwex = new TlsHandshake.MailException(__ex, -1, "An unhandled error occurred in the SSLServerAuthentication event handler: " + __ex.Message);
          await ReportEventError(__ipwex, cancellationToken);
          this.obj.OnError(__ipwex);
        }
        finally {
          objLock.DecrementActive();
        }
        // Written back after the finally block, so the caller sees the flag as it stood when
        // handling stopped, including after a handler failure or cancellation.
        accept[0] = __e._Accept;
      }
    }


    [Description("Fired when secure connection progress messages are available.")]
    public event AsyncEventHandler<SMTPSSLStatusEventArgs> OnSSLStatus;
    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    public async Task FireSSLStatus(string message, CancellationToken cancellationToken) {
      if (OnSSLStatus != null) {
        SMTPSSLStatusEventArgs __e = new SMTPSSLStatusEventArgs(cancellationToken);
        __e.Charset = this.obj.GetCharset();
        __e._Message = message;

        objLock.IncrementActive();
        try {
          AsyncEventHandler<SMTPSSLStatusEventArgs>[] invocation = (AsyncEventHandler<SMTPSSLStatusEventArgs>[])OnSSLStatus.GetInvocationList();
          foreach (AsyncEventHandler<SMTPSSLStatusEventArgs> handler in invocation) {
            __e.CancellationToken.ThrowIfCancellationRequested();
            await (InvokeHandler(() => handler( this, __e)));
          }
        }
        catch (Exception __ex) {
          TlsHandshake.MailException __ipwex = new TlsHandshake.MailException(__ex, -1, "An unhandled error occurred in the SSLStatus event handler: " + __ex.Message);
          await ReportEventError(__ipwex, cancellationToken);
          this.obj.OnError(__ipwex);
        }
        finally {
          objLock.DecrementActive();
        }
      }
    }


    [Description("This event is fired when the message text starts transferring.")]
    public event AsyncEventHandler<SMTPStartTransferEventArgs> OnStartTransfer;
    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    public async Task FireStartTransfer(int direction, CancellationToken cancellationToken) {
      if (OnStartTransfer != null) {
        SMTPStartTransferEventArgs __e = new SMTPStartTransferEventArgs(cancellationToken);
        __e.Charset = this.obj.GetCharset();
        __e._Direction = direction;

        objLock.IncrementActive();
        try {
          AsyncEventHandler<SMTPStartTransferEventArgs>[] invocation = (AsyncEventHandler<SMTPStartTransferEventArgs>[])OnStartTransfer.GetInvocationList();
          foreach (AsyncEventHandler<SMTPStartTransferEventArgs> handler in invocation) {
            __e.CancellationToken.ThrowIfCancellationRequested();
            await (InvokeHandler(() => handler( this, __e)));
          }
        }
        catch (Exception __ex) {
          TlsHandshake.MailException __ipwex = new TlsHandshake.MailException(__ex, -1, "An unhandled error occurred in the StartTransfer event handler: " + __ex.Message);
          await ReportEventError(__ipwex, cancellationToken);
          this.obj.OnError(__ipwex);
        }
        finally {
          objLock.DecrementActive();
        }
      }
    }


    [Description("This event is fired when the message text is transferred to MailServer .")]
    public event AsyncEventHandler<SMTPTransferEventArgs> OnTransfer;
    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    public async Task FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text, CancellationToken cancellationToken) {
      if (OnTransfer != null) {
        SMTPTransferEventArgs __e = new SMTPTransferEventArgs(cancellationToken);
        __e.Charset = this.obj.GetCharset();
        __e._Direction = direction;
        __e._BytesTransferred = bytesTransferred;
        __e._PercentDone = percentDone;
        __e._TextB = text;

        objLock.IncrementActive();
        try {
          AsyncEventHandler<SMTPTransferEventArgs>[] invocation = (AsyncEventHandler<SMTPTransferEventArgs>[])OnTransfer.GetInvocationList();
          foreach (AsyncEventHandler<SMTPTransferEventArgs> handler in invocation) {
            __e.CancellationToken.ThrowIfCancellationRequested();
            await (InvokeHandler(() => handler(this, __e)));
          }
        }
        catch (Exception __ex) {
          TlsHandshake.MailException __ipwex = new TlsHandshake.MailException(__ex, -1, "An unhandled error occurred in the Transfer event handler: " + __ex.Message);
          await ReportEventError(__ipwex, cancellationToken);
          this.obj.OnError(__ipwex);
        }
        finally {
          objLock.DecrementActive();
        }
      }
    }

    #endregion


    #region Properties

    /// <summary>
    /// Optional context for handler calls. InvokeHandler reads it once per handler call, so a
    /// change takes effect at the next handler.
    /// </summary>
    [Description("If set to a valid Control, all event calls are synchronized through it.")]
    [DefaultValue(null)]
    [Browsable(true)]
    public SynchronizationContext InvokeThrough  { get { return invoker; } set {invoker = value;} }
    private SynchronizationContext invoker;

    /// <summary>
    /// Runs one handler either directly or through the InvokeThrough context. When a context is set
    /// and differs from the current one, the call is posted there and a TaskCompletionSource
    /// carries the handler's returned task back; otherwise the handler runs inline. Example: with a
    /// context set and the raise happening on another thread, the handler starts inside that
    /// context's Post callback, and this method resumes when the handler's task finishes.
    /// </summary>
    private async Task InvokeHandler(Func<Task> invoke) {
      // Copied once so the test and the Post below use the same context even if InvokeThrough
      // changes meanwhile.
      SynchronizationContext invokeThrough = invoker; 
      // Comparing with Current avoids posting to the context the code is already running in; in
      // that case the handler simply runs inline.
      if (invokeThrough != null && invokeThrough != SynchronizationContext.Current) {
        // RunContinuationsAsynchronously keeps the awaiting code from running inside the Post
        // callback when the result is set.
        var posted = new TaskCompletionSource<Task>(TaskCreationOptions.RunContinuationsAsynchronously);
        invokeThrough.Post((state) => {
          try {
            // The result is the handler's task, not its outcome. A handler that throws before
            // returning a task is caught below and recorded as the exception instead.
            posted.TrySetResult(invoke());
          }
          catch (Exception e) {
            posted.TrySetException(e);
          }
        }, null);
        // The first await yields the handler's task once the post has run; the second waits for
        // that task to finish and rethrows its exception, if any.
        await await posted.Task;
      }
      else {
        // Inline path: a synchronous throw from invoke becomes the exception of this method's
        // task.
        await invoke();
      }
    }

    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Description("Gets or sets an object that can be used to synchronize access to this component.")]
    public object SyncRoot {
      // Both accessors forward to obj: reads come from GetSyncRoot and writes go to
      // OnStateChanged2, so the component keeps no sync object of its own. Unlike the other
      // properties, neither accessor converts MailException.
      get { return obj.GetSyncRoot(); }
      set { obj.OnStateChanged2(value); }
    }

    #region AllowExtensions Property (SMTP Component)

    /// <summary>
    /// This property is a switch allowing the component to use ESMTP features (Extended SMTP).
    /// </summary>
    [CategoryAttribute("SMTP")][DescriptionAttribute("This property is a switch allowing the component to use ESMTP features (Extended SMTP).")][DefaultValueAttribute(true)]
    [BrowsableAttribute(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public System.Boolean AllowExtensions {
      // Every property accessor below has this shape: one call on obj inside a try, with a
      // MailException rethrown as the public exception type tagged "SMTP". Exceptions of other
      // types pass through unchanged.
      get  {
        try { return obj.IsEnabled(); }
        catch (TlsHandshake.MailException e)  { throw new IPWorksException(e, "SMTP"); }
      }
      // The flag goes to SetEnabled as given.
      set {
        try { obj.SetEnabled(value); }
        catch (TlsHandshake.MailException e)  { throw new IPWorksException(e, "SMTP"); }
      }
    }

    #endregion

    #region AuthMechanism Property (SMTP Component)

    /// <summary>
    /// This property is used when connecting to the mail server.
    /// </summary>
    [CategoryAttribute("SMTP")][DescriptionAttribute("This property is used when connecting to the mail server.")][DefaultValueAttribute(SMTPAuthMechanisms.amUserPassword)]
    [BrowsableAttribute(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public SMTPAuthMechanisms AuthMechanism {
      get  {
        // The integer from GetTimeout6 is cast to the enum without a range check, so an integer
        // with no named member comes back as an unnamed enum value.
        try { return (SMTPAuthMechanisms) obj.GetTimeout6(); }
        catch (TlsHandshake.MailException e)  { throw new IPWorksException(e, "SMTP"); }
      }
      set {
        // Writes through SetTimeout7, the same setter the constructor uses for this property's
        // starting value; any enum value, named or not, is passed on as its integer.
        try { obj.SetTimeout7((int)value); }
        catch (TlsHandshake.MailException e)  { throw new IPWorksException(e, "SMTP"); }
      }
    }

    #endregion

    #region BCc Property (SMTP Component)

    /// <summary>
    /// This property includes a comma-separated list of addresses for blind carbon copies (optional).
    /// </summary>
    [CategoryAttribute("SMTP")][DescriptionAttribute("This property includes a comma-separated list of addresses for blind carbon copies (optional).")][DefaultValueAttribute("")]
    [BrowsableAttribute(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public System.String BCc {
      get  {
        // Returns the text exactly as stored in obj; this class does not split or validate the
        // comma-separated addresses.
        try { return obj.GetBcc(); }
        catch (TlsHandshake.MailException e)  { throw new IPWorksException(e, "SMTP"); }
      }
      set {
        try { obj.SetBcc(value); }
        catch (TlsHandshake.MailException e)  { throw new IPWorksException(e, "SMTP"); }
      }
    }

    #endregion

    #region Cc Property (SMTP Component)

    /// <summary>
    /// This property includes a comma-separated list of addresses for carbon copies (optional).
    /// </summary>
    [CategoryAttribute("SMTP")][DescriptionAttribute("This property includes a comma-separated list of addresses for carbon copies (optional).")][DefaultValueAttribute("")]
    [BrowsableAttribute(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public System.String Cc {
      get  {
        try { return obj.GetCc(); }
        catch (TlsHandshake.MailException e)  { throw new IPWorksException(e, "SMTP"); }
      }
      set {
        // The value, including null, is passed to obj unchanged.
        try { obj.SetCc(value); }
        catch (TlsHandshake.MailException e)  { throw new IPWorksException(e, "SMTP"); }
      }
    }

    #endregion

    #region Connected Property (SMTP Component)

    /// <summary>
    /// Whether the component is connected.
    /// </summary>
    [CategoryAttribute("SMTP")][DescriptionAttribute("Whether the component is connected.")][DefaultValueAttribute(false)]
    [ReadOnlyAttribute(true)]
    [BrowsableAttribute(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public System.Boolean Connected {
      get  {
        // Read-only and queried from obj on each access rather than cached here.
        try { return obj.IsConnected3(); }
        catch (TlsHandshake.MailException e)  { throw new IPWorksException(e, "SMTP"); }
      }
    }

    #endregion

    #region DeliveryNotificationTo Property (SMTP Component)

    /// <summary>
    /// This property includes the email address to which to send a delivery notification.
    /// </summary>
    [CategoryAttribute("SMTP")][DescriptionAttribute("This property includes the email address to which to send a delivery notification.")][DefaultValueAttribute("")]
    [BrowsableAttribute(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public System.String DeliveryNotificationTo {
      get  {
        // Backed by obj's GetReturnReceiptTo and SetReturnReceiptTo pair, which the constructor
        // also initialises.
        try { return obj.GetReturnReceiptTo(); }
        catch (TlsHandshake.MailException e)  { throw new IPWorksException(e, "SMTP"); }
      }
      set {
        try { obj.SetReturnReceiptTo(value); }
        catch (TlsHandshake.MailException e)  { throw new IPWorksException(e, "SMTP"); }
      }
    }

    #endregion

    #region Firewall Property (SMTP Component)
    /// <summary>
    /// Lets the designer serializer skip Firewall when it is null; the check evaluates the getter,
    /// which builds a new wrapper each time.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeFirewall() { return this.Firewall != null; }

    /// <summary>
    /// A set of properties related to firewall access.
    /// </summary>
    [CategoryAttribute("SMTP")][DescriptionAttribute("A set of properties related to firewall access.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [BrowsableAttribute(true)]
    public Firewall Firewall {
      get  {
        try { 
          // GetProxy is called twice, once for the null test and once for the wrapper. Every read
          // returns a new Firewall object, so two reads are never the same reference.
          return (obj.GetProxy() == null) ? null : new Firewall(obj.GetProxy()); }
        catch (TlsHandshake.MailException e)  { throw new IPWorksException(e, "SMTP"); }
      }
      set {
        // Null clears the proxy setting in obj; otherwise the object obtained from Unwrap is
        // stored.
        try { obj.SetProxy(value == null ? null : value.Unwrap()); }
        catch (TlsHandshake.MailException e)  { throw new IPWorksException(e, "SMTP"); }
      }
    }

    #endregion

    #region From Property (SMTP Component)

    /// <summary>
    /// This property includes the  email address of the sender (required).
    /// </summary>
    [CategoryAttribute("SMTP")][DescriptionAttribute("This property includes the  email address of the sender (required).")][DefaultValueAttribute("")]
    [BrowsableAttribute(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public System.String From {
      get  {
        try { return obj.GetFrom(); }
        catch (TlsHandshake.MailException e)  { throw new IPWorksException(e, "SMTP"); }
      }
      set {
        // The sender address is stored in obj unchanged; this class adds no format check.
        try { obj.SetFrom(value); }
        catch (TlsHandshake.MailException e)  { throw new IPWorksException(e, "SMTP"); }
      }
    }

    #endregion

    #region Idle Property (SMTP Component)

    /// <summary>
    /// The current status of the component.
    /// </summary>
    [CategoryAttribute("SMTP")][DescriptionAttribute("The current status of the component.")][DefaultValueAttribute(true)]
    [ReadOnlyAttribute(true)]
    [BrowsableAttribute(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public System.Boolean Idle {
      get  {
        // Read from obj through IsIdle4 on each access.
        try { return obj.IsIdle4(); }
        catch (TlsHandshake.MailException e)  { throw new IPWorksException(e, "SMTP"); }
      }
    }

    #endregion

    #region Importance Property (SMTP Component)

    /// <summary>
    /// This property indicates the importance of the mail message (optional).
    /// </summary>
    [CategoryAttribute("SMTP")][DescriptionAttribute("This property indicates the importance of the mail message (optional).")][DefaultValueAttribute(SMTPImportances.miUnspecified)]
    [BrowsableAttribute(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public SMTPImportances Importance {
      get  {
        // Cast without range checking, like the other enum-valued properties.
        try { return (SMTPImportances) obj.GetImportance(); }
        catch (TlsHandshake.MailException e)  { throw new IPWorksException(e, "SMTP"); }
      }
      set {
        try { obj.SetImportance((int)value); }
        catch (TlsHandshake.MailException e)  { throw new IPWorksException(e, "SMTP"); }
      }
    }

    #endregion

    #region LastReply Property (SMTP Component)

    /// <summary>
    /// This property indicates the last reply received from the server.
    /// </summary>
    [CategoryAttribute("SMTP")][DescriptionAttribute("This property indicates the last reply received from the server.")][DefaultValueAttribute("")]
    [ReadOnlyAttribute(true)]
    [BrowsableAttribute(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public System.String LastReply {
      get  {
        // Read-only, taken from GetResponseText on every access, so it reflects whatever obj
        // stored last.
        try { return obj.GetResponseText(); }
        catch (TlsHandshake.MailException e)  { throw new IPWorksException(e, "SMTP"); }
      }
    }

    #endregion

    #region LocalHost Property (SMTP Component)

    /// <summary>
    /// The name of the local host or user-assigned IP interface through which connections are initiated or accepted.
    /// </summary>
    [CategoryAttribute("SMTP")][DescriptionAttribute("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")][DefaultValueAttribute("")]
    [BrowsableAttribute(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public System.String LocalHost {
      get  {
        // Hidden from designer serialization, so the value is not written into generated code even
        // though the property is browsable.
        try { return obj.GetLocalHost(); }
        catch (TlsHandshake.MailException e)  { throw new IPWorksException(e, "SMTP"); }
      }
      set {
        try { obj.SetLocalHost(value); }
        catch (TlsHandshake.MailException e)  { throw new IPWorksException(e, "SMTP"); }
      }
    }

    #endregion

    #region MailPort Property (SMTP Component)

    /// <summary>
    /// This property includes the server port for SMTP (default 25).
    /// </summary>
    [CategoryAttribute("SMTP")][DescriptionAttribute("This property includes the server port for SMTP (default 25).")][DefaultValueAttribute(25)]
    [BrowsableAttribute(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public System.Int32 MailPort {
      get  {
        // Reads through GetAttachmentCount and writes through SetBufferSize2. The constructor sets
        // neither, so the starting value is whatever obj reports.
        try { return obj.GetAttachmentCount(); }
        catch (TlsHandshake.MailException e)  { throw new IPWorksException(e, "SMTP"); }
      }
      set {
        try { obj.SetBufferSize2(value); }
        catch (TlsHandshake.MailException e)  { throw new IPWorksException(e, "SMTP"); }
      }
    }

    #endregion

    #region MailServer Property (SMTP Component)

    /// <summary>
    /// This property includes the name or address of a mail server (mail relay).
    /// </summary>
    [CategoryAttribute("SMTP")][DescriptionAttribute("This property includes the name or address of a mail server (mail relay).")][DefaultValueAttribute("")]
    [BrowsableAttribute(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public System.String MailServer {
      get  {
        // Reads through GetMessageBody and writes through SetRawBody, the setter the constructor
        // uses to initialise this property.
        try { return obj.GetMessageBody(); }
        catch (TlsHandshake.MailException e)  { throw new IPWorksException(e, "SMTP"); }
      }
      set {
        try { obj.SetRawBody(value); }
        catch (TlsHandshake.MailException e)  { throw new IPWorksException(e, "SMTP"); }
      }
    }

    #endregion

    #region MessageB Property (SMTP Component)

    /// <summary>
    /// This property provides a way to set the raw message content.
    /// </summary>
    [CategoryAttribute("SMTP")][DescriptionAttribute("This property provides a way to set the raw message content.")]
    [BrowsableAttribute(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public byte[] MessageB {
      get  {
        try { return obj.GetBodyBytes(); }
        catch (TlsHandshake.MailException e)  { throw new IPWorksException(e, "SMTP"); }
      }
      set {
        // The array is cloned before storage, so later changes to the caller's array do not alter
        // the stored message; null is passed through without cloning.
        try { obj.SetBodyBytes(value == null ? null : (byte[]) value.Clone()); }
        catch (TlsHandshake.MailException e)  { throw new IPWorksException(e, "SMTP"); }
      }
    }

    #endregion

    #region Message Property (SMTP Component)

    /// <summary>
    /// This property provides a way to set the raw message content.
    /// </summary>
    [CategoryAttribute("SMTP")][DescriptionAttribute("This property provides a way to set the raw message content.")][DefaultValueAttribute("")]
    [BrowsableAttribute(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public System.String Message {
      get  {
        // Decodes obj's stored bytes with obj's current charset. If that charset changes between a
        // set and a get, the text read back can differ from what was set.
        try { return Common.TextCodec.DecodeText(obj.GetBodyBytes(), obj.GetCharset()); }
        catch (TlsHandshake.MailException e)  { throw new IPWorksException(e, "SMTP"); }
      }
      set {
        // Encodes with the charset in effect at the moment of the set and stores bytes through the
        // same SetBodyBytes that MessageB uses.
        try { obj.SetBodyBytes(Common.TextCodec.EncodeText(value, obj.GetCharset())); }
        catch (TlsHandshake.MailException e)  { throw new IPWorksException(e, "SMTP"); }
      }
    }

    /// <summary>
    /// Stores the length bytes of value starting at offset, so a larger buffer can be passed
    /// without trimming it first; range handling is left to CopyRange.
    /// </summary>
    public void SetMessage(byte[] value, int offset, int length) {
      try { obj.SetBodyBytes(TlsHandshake.StringUtil.CopyRange(value, offset, length)); }
      catch (TlsHandshake.MailException e)  { throw new IPWorksException(e, "SMTP"); }
    }

    #endregion

    #region MessageDate Property (SMTP Component)

    /// <summary>
    /// This property includes the date of the mail message (optional).
    /// </summary>
    [CategoryAttribute("SMTP")][DescriptionAttribute("This property includes the date of the mail message (optional).")][DefaultValueAttribute("*")]
    [BrowsableAttribute(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public System.String MessageDate {
      get  {
        // Stored and read as plain text in obj; this class does no date parsing or formatting.
        try { return obj.GetDate(); }
        catch (TlsHandshake.MailException e)  { throw new IPWorksException(e, "SMTP"); }
      }
      set {
        try { obj.SetDate(value); }
        catch (TlsHandshake.MailException e)  { throw new IPWorksException(e, "SMTP"); }
      }
    }

    #endregion

    #region MessageHeaders Property (SMTP Component)

    /// <summary>
    /// This property includes a collection of RFC 822-encoded headers of the message.
    /// </summary>
    [CategoryAttribute("SMTP")][DescriptionAttribute("This property includes a collection of RFC 822-encoded headers of the message.")]
    [BrowsableAttribute(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public HeaderList MessageHeaders {
      get  {
        // Builds a new HeaderList over GetEncodedMessage's result on each read.
        try { return new HeaderList(obj.GetEncodedMessage(), true); }
        catch (TlsHandshake.MailException e)  { throw new IPWorksException(e, "SMTP"); }
      }
    }

    #endregion

    #region MessageHeadersString Property (SMTP Component)

    /// <summary>
    /// This property includes the string representation of RFC 822-encoded headers of the message.
    /// </summary>
    [CategoryAttribute("SMTP")][DescriptionAttribute("This property includes the string representation of RFC 822-encoded headers of the message.")][DefaultValueAttribute("")]
    [ReadOnlyAttribute(true)]
    [BrowsableAttribute(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public System.String MessageHeadersString {
      get  {
        // Read-only text taken from GetRawMessage on every access.
        try { return obj.GetRawMessage(); }
        catch (TlsHandshake.MailException e)  { throw new IPWorksException(e, "SMTP"); }
      }
    }

    #endregion

    #region MessageId Property (SMTP Component)

    /// <summary>
    /// This property includes the message identifier for the message.
    /// </summary>
    [CategoryAttribute("SMTP")][DescriptionAttribute("This property includes the message identifier for the message.")][DefaultValueAttribute("*")]
    [BrowsableAttribute(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public System.String MessageId {
      get  {
        try { return obj.GetMessageId(); }
        catch (TlsHandshake.MailException e)  { throw new IPWorksException(e, "SMTP"); }
      }
      set {
        // Forwarded as text, with no format check in this class.
        try { obj.SetMessageId(value); }
        catch (TlsHandshake.MailException e)  { throw new IPWorksException(e, "SMTP"); }
      }
    }

    #endregion

    #region MessageRecipients Property (SMTP Component)

    /// <summary>
    /// This property includes the collection of recipients of the message.
    /// </summary>
    [CategoryAttribute("SMTP")][DescriptionAttribute("This property includes the collection of recipients of the message.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [BrowsableAttribute(true)]
    public MessageRecipientList MessageRecipients {
      get  {
        // Builds a new MessageRecipientList over GetRecipients' result on every read; the flag
        // passed here is false, whereas MessageHeaders passes true.
        try { return new MessageRecipientList(obj.GetRecipients(), false); }
        catch (TlsHandshake.MailException e)  { throw new IPWorksException(e, "SMTP"); }
      }
    }

    #endregion

    #region MessageText Property (SMTP Component)

    /// <summary>
    /// This property includes the full text of the message to send (without headers).
    /// </summary>
    [CategoryAttribute("SMTP")][DescriptionAttribute("This property includes the full text of the message to send (without headers).")][DefaultValueAttribute("")]
    [BrowsableAttribute(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public System.String MessageText {
      get  {
        // Uses the GetBodyString and SetBodyString pair, which is a different obj accessor pair
        // from the one Message and MessageB use.
        try { return obj.GetBodyString(); }
        catch (TlsHandshake.MailException e)  { throw new IPWorksException(e, "SMTP"); }
      }
      set {
        try { obj.SetBodyString(value); }
        catch (TlsHandshake.MailException e)  { throw new IPWorksException(e, "SMTP"); }
      }
    }

    #endregion

    #region OAuth Property (SMTP Component)
    /// <summary>
    /// Always false, so the designer never writes OAuth settings into generated code.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeOAuth() { return false; }

    /// <summary>
    /// The OAuth settings.
    /// </summary>
    [CategoryAttribute("SMTP")][DescriptionAttribute("The OAuth settings.")]
    [ReadOnlyAttribute(true)]
    [BrowsableAttribute(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public MailOAuthSettings OAuth {
      get  {
        try { 
          // Read-only. A new MailOAuthSettings is built from GetAttachments on each access, with
          // GetAttachments called twice, and a null from obj gives null.
          return (obj.GetAttachments() == null) ? null : new MailOAuthSettings(obj.GetAttachments()); }
        catch (TlsHandshake.MailException e)  { throw new IPWorksException(e, "SMTP"); }
      }
    }

    #endregion

    #region OtherHeaders Property (SMTP Component)

    /// <summary>
    /// This property includes an RFC 822-compliant string consisting of extra headers.
    /// </summary>
    [CategoryAttribute("SMTP")][DescriptionAttribute("This property includes an RFC 822-compliant string consisting of extra headers.")][DefaultValueAttribute("")]
    [BrowsableAttribute(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public System.String OtherHeaders {
      get  {
        // Backed by obj's GetBodyText and SetBodyText pair; the header text is not parsed or
        // validated here.
        try { return obj.GetBodyText(); }
        catch (TlsHandshake.MailException e)  { throw new IPWorksException(e, "SMTP"); }
      }
      set {
        try { obj.SetBodyText(value); }
        catch (TlsHandshake.MailException e)  { throw new IPWorksException(e, "SMTP"); }
      }
    }

    #endregion

    #region Password Property (SMTP Component)

    /// <summary>
    /// This property includes a password for logon to the MailServer .
    /// </summary>
    [CategoryAttribute("SMTP")][DescriptionAttribute("This property includes a password for logon to the MailServer .")][DefaultValueAttribute("")]
    [BrowsableAttribute(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public System.String Password {
      get  {
        // Not browsable and hidden from designer serialization, so the password is never written
        // into generated designer code.
        try { return obj.GetSenderAddress(); }
        catch (TlsHandshake.MailException e)  { throw new IPWorksException(e, "SMTP"); }
      }
      set {
        try { obj.SetSenderAddress(value); }
        catch (TlsHandshake.MailException e)  { throw new IPWorksException(e, "SMTP"); }
      }
    }

    #endregion

    #region Priority Property (SMTP Component)

    /// <summary>
    /// This property includes the priority of the mail message (optional).
    /// </summary>
    [CategoryAttribute("SMTP")][DescriptionAttribute("This property includes the priority of the mail message (optional).")][DefaultValueAttribute(SMTPPriorities.epUnspecified)]
    [BrowsableAttribute(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public SMTPPriorities Priority {
      get  {
        // The integer from GetPriority3 is cast without range checking.
        try { return (SMTPPriorities) obj.GetPriority3(); }
        catch (TlsHandshake.MailException e)  { throw new IPWorksException(e, "SMTP"); }
      }
      set {
        try { obj.SetPriority3((int)value); }
        catch (TlsHandshake.MailException e)  { throw new IPWorksException(e, "SMTP"); }
      }
    }

    #endregion

    #region ReadReceiptTo Property (SMTP Component)

    /// <summary>
    /// This property includes the email address to send a read-receipt to.
    /// </summary>
    [CategoryAttribute("SMTP")][DescriptionAttribute("This property includes the email address to send a read-receipt to.")][DefaultValueAttribute("")]
    [BrowsableAttribute(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public System.String ReadReceiptTo {
      get  {
        // Backed by obj's GetDispositionNotifyTo and SetDispositionNotifyTo pair.
        try { return obj.GetDispositionNotifyTo(); }
        catch (TlsHandshake.MailException e)  { throw new IPWorksException(e, "SMTP"); }
      }
      set {
        try { obj.SetDispositionNotifyTo(value); }
        catch (TlsHandshake.MailException e)  { throw new IPWorksException(e, "SMTP"); }
      }
    }

    #endregion

    #region ReplyTo Property (SMTP Component)

    /// <summary>
    /// This property includes a mail address to which to reply (optional).
    /// </summary>
    [CategoryAttribute("SMTP")][DescriptionAttribute("This property includes a mail address to which to reply (optional).")][DefaultValueAttribute("")]
    [BrowsableAttribute(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public System.String ReplyTo {
      get  {
        try { return obj.GetReplyTo(); }
        catch (TlsHandshake.MailException e)  { throw new IPWorksException(e, "SMTP"); }
      }
      set {
        try { obj.SetReplyTo(value); }
        catch (TlsHandshake.MailException e)  { throw new IPWorksException(e, "SMTP"); }
      }
    }

    #endregion

    #region ReturnPath Property (SMTP Component)

    /// <summary>
    /// This property sets the Return-Path to be used for sending email.
    /// </summary>
    [CategoryAttribute("SMTP")][DescriptionAttribute("This property sets the Return-Path to be used for sending email.")][DefaultValueAttribute("")]
    [BrowsableAttribute(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public System.String ReturnPath {
      get  {
        // Backed by obj's GetCustomHeader and SetCustomHeader pair.
        try { return obj.GetCustomHeader(); }
        catch (TlsHandshake.MailException e)  { throw new IPWorksException(e, "SMTP"); }
      }
      set {
        try { obj.SetCustomHeader(value); }
        catch (TlsHandshake.MailException e)  { throw new IPWorksException(e, "SMTP"); }
      }
    }

    #endregion

    #region SendTo Property (SMTP Component)

    /// <summary>
    /// This property includes a comma-separated list of addresses for destinations (required).
    /// </summary>
    [CategoryAttribute("SMTP")][DescriptionAttribute("This property includes a comma-separated list of addresses for destinations (required).")][DefaultValueAttribute("")]
    [BrowsableAttribute(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public System.String SendTo {
      get  {
        // Stored as one string; nothing here splits or counts the addresses.
        try { return obj.GetTo(); }
        catch (TlsHandshake.MailException e)  { throw new IPWorksException(e, "SMTP"); }
      }
      set {
        try { obj.SetTo(value); }
        catch (TlsHandshake.MailException e)  { throw new IPWorksException(e, "SMTP"); }
      }
    }

    #endregion

    #region Sensitivity Property (SMTP Component)

    /// <summary>
    /// This property indicates the sensitivity of the mail message (optional).
    /// </summary>
    [CategoryAttribute("SMTP")][DescriptionAttribute("This property indicates the sensitivity of the mail message (optional).")][DefaultValueAttribute(SMTPSensitivities.esUnspecified)]
    [BrowsableAttribute(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public SMTPSensitivities Sensitivity {
      get  {
        // The integer from GetSensitivity is cast without range checking.
        try { return (SMTPSensitivities) obj.GetSensitivity(); }
        catch (TlsHandshake.MailException e)  { throw new IPWorksException(e, "SMTP"); }
      }
      set {
        try { obj.SetSensitivity((int)value); }
        catch (TlsHandshake.MailException e)  { throw new IPWorksException(e, "SMTP"); }
      }
    }

    #endregion

    #region SSLAcceptServerCert Property (SMTP Component)
    /// <summary>
    /// Serialized only when a certificate is set; the check itself builds a Certificate through the
    /// getter.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeSSLAcceptServerCert() { return this.SSLAcceptServerCert != null; }

    /// <summary>
    /// Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.
    /// </summary>
    [CategoryAttribute("SMTP")][DescriptionAttribute("Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [BrowsableAttribute(true)]
    [Editor("nsoftware.async.IPWorks.CertificateUITypeEditor, nsoftware.IPWorks.Design, Version=26.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
    public Certificate SSLAcceptServerCert {
      get  {
        try { 
          // A new Certificate wraps obj's value on each read, with GetServerCertificate called
          // twice; null from obj gives null.
          return (obj.GetServerCertificate() == null) ? null : new Certificate(obj.GetServerCertificate()); }
        catch (TlsHandshake.MailException e)  { throw new IPWorksException(e, "SMTP"); }
      }
      set {
        // Null clears the accepted certificate; otherwise the object obtained from Unwrap is
        // stored.
        try { obj.SetServerCertificate(value == null ? null : value.Unwrap()); }
        catch (TlsHandshake.MailException e)  { throw new IPWorksException(e, "SMTP"); }
      }
    }

    #endregion

    #region SSLCert Property (SMTP Component)
    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeSSLCert() { return this.SSLCert != null; }

    /// <summary>
    /// The certificate to be used during Secure Sockets Layer (SSL) negotiation.
    /// </summary>
    [CategoryAttribute("SMTP")][DescriptionAttribute("The certificate to be used during Secure Sockets Layer (SSL) negotiation.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [BrowsableAttribute(true)]
    [Editor("nsoftware.async.IPWorks.CertificateUITypeEditor, nsoftware.IPWorks.Design, Version=26.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
    public Certificate SSLCert {
      get  {
        try { 
          // Reads through GetClientCertificateBase but writes through SetClientCertificate, each
          // time wrapping or unwrapping a Certificate.
          return (obj.GetClientCertificateBase() == null) ? null : new Certificate(obj.GetClientCertificateBase()); }
        catch (TlsHandshake.MailException e)  { throw new IPWorksException(e, "SMTP"); }
      }
      set {
        try { obj.SetClientCertificate(value == null ? null : value.Unwrap()); }
        catch (TlsHandshake.MailException e)  { throw new IPWorksException(e, "SMTP"); }
      }
    }

    #endregion

    #region SSLEnabled Property (SMTP Component)

    /// <summary>
    /// This property indicates whether Transport Layer Security/Secure Sockets Layer (TLS/SSL) is enabled.
    /// </summary>
    [CategoryAttribute("SMTP")][DescriptionAttribute("This property indicates whether Transport Layer Security/Secure Sockets Layer (TLS/SSL) is enabled.")][DefaultValueAttribute(false)]
    [BrowsableAttribute(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public System.Boolean SSLEnabled {
      get  {
        // Reads through IsIpv6Enabled and writes through SetIpv6Enabled.
        try { return obj.IsIpv6Enabled(); }
        catch (TlsHandshake.MailException e)  { throw new IPWorksException(e, "SMTP"); }
      }
      set {
        try { obj.SetIpv6Enabled(value); }
        catch (TlsHandshake.MailException e)  { throw new IPWorksException(e, "SMTP"); }
      }
    }

    #endregion

    #region SSLProvider Property (SMTP Component)

    /// <summary>
    /// The Secure Sockets Layer/Transport Layer Security (SSL/TLS) implementation to use.
    /// </summary>
    [CategoryAttribute("SMTP")][DescriptionAttribute("The Secure Sockets Layer/Transport Layer Security (SSL/TLS) implementation to use.")][DefaultValueAttribute(SMTPSSLProviders.sslpAutomatic)]
    [BrowsableAttribute(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public SMTPSSLProviders SSLProvider {
      get  {
        // The constructor initialises this through SetSslProvider(0); reads cast the stored
        // integer without range checking.
        try { return (SMTPSSLProviders) obj.GetSslProvider(); }
        catch (TlsHandshake.MailException e)  { throw new IPWorksException(e, "SMTP"); }
      }
      set {
        try { obj.SetSslProvider((int)value); }
        catch (TlsHandshake.MailException e)  { throw new IPWorksException(e, "SMTP"); }
      }
    }

    #endregion

    #region SSLServerCert Property (SMTP Component)
    /// <summary>
    /// Always false, so this read-only certificate is never written by the designer.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeSSLServerCert() { return false; }

    /// <summary>
    /// The server certificate for the last established connection.
    /// </summary>
    [CategoryAttribute("SMTP")][DescriptionAttribute("The server certificate for the last established connection.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [ReadOnlyAttribute(true)]
    [BrowsableAttribute(true)]
    public Certificate SSLServerCert {
      get  {
        try { 
          // Read-only. GetDefaultCertificate's result is wrapped in a new Certificate per read, or
          // null is returned when obj has none.
          return (obj.GetDefaultCertificate() == null) ? null : new Certificate(obj.GetDefaultCertificate()); }
        catch (TlsHandshake.MailException e)  { throw new IPWorksException(e, "SMTP"); }
      }
    }

    #endregion

    #region SSLStartMode Property (SMTP Component)

    /// <summary>
    /// This property determines how the component starts the Secure Sockets Layer (SSL) negotiation.
    /// </summary>
    [CategoryAttribute("SMTP")][DescriptionAttribute("This property determines how the component starts the Secure Sockets Layer (SSL) negotiation.")][DefaultValueAttribute(SMTPSSLStartModes.sslNone)]
    [BrowsableAttribute(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public SMTPSSLStartModes SSLStartMode {
      get  {
        // Backed by GetIpVersion and SetIpVersion; the constructor writes its starting value
        // through the same setter.
        try { return (SMTPSSLStartModes) obj.GetIpVersion(); }
        catch (TlsHandshake.MailException e)  { throw new IPWorksException(e, "SMTP"); }
      }
      set {
        try { obj.SetIpVersion((int)value); }
        catch (TlsHandshake.MailException e)  { throw new IPWorksException(e, "SMTP"); }
      }
    }

    #endregion

    #region Subject Property (SMTP Component)

    /// <summary>
    /// This property includes the subject of the mail message (optional).
    /// </summary>
    [CategoryAttribute("SMTP")][DescriptionAttribute("This property includes the subject of the mail message (optional).")][DefaultValueAttribute("")]
    [BrowsableAttribute(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public System.String Subject {
      get  {
        // Returned as stored; this class does no header encoding of the subject.
        try { return obj.GetSubject(); }
        catch (TlsHandshake.MailException e)  { throw new IPWorksException(e, "SMTP"); }
      }
      set {
        try { obj.SetSubject(value); }
        catch (TlsHandshake.MailException e)  { throw new IPWorksException(e, "SMTP"); }
      }
    }

    #endregion

    #region Timeout Property (SMTP Component)

    /// <summary>
    /// The timeout for the component.
    /// </summary>
    [CategoryAttribute("SMTP")][DescriptionAttribute("The timeout for the component.")][DefaultValueAttribute(60)]
    [BrowsableAttribute(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public System.Int32 Timeout {
      get  {
        // Reads through GetTimeout but writes through SetTimeout8; the constructor's
        // SetTimeout8(60) gives the declared default of 60.
        try { return obj.GetTimeout(); }
        catch (TlsHandshake.MailException e)  { throw new IPWorksException(e, "SMTP"); }
      }
      set {
        try { obj.SetTimeout8(value); }
        catch (TlsHandshake.MailException e)  { throw new IPWorksException(e, "SMTP"); }
      }
    }

    #endregion

    #region User Property (SMTP Component)

    /// <summary>
    /// This property includes the user identifier needed to log in as in the MailServer .
    /// </summary>
    [CategoryAttribute("SMTP")][DescriptionAttribute("This property includes the user identifier needed to log in as in the MailServer .")][DefaultValueAttribute("")]
    [BrowsableAttribute(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public System.String User {
      get  {
        // Backed by GetSenderName and SetSenderName, and hidden from the designer like Password.
        try { return obj.GetSenderName(); }
        catch (TlsHandshake.MailException e)  { throw new IPWorksException(e, "SMTP"); }
      }
      set {
        try { obj.SetSenderName(value); }
        catch (TlsHandshake.MailException e)  { throw new IPWorksException(e, "SMTP"); }
      }
    }

    #endregion
    #endregion

    #region Methods

    /// <summary>
    /// Token-less overload that passes CancellationToken.None, so the caller cannot cancel either
    /// the lock wait or the operation. Every other overload pair below has the same shape.
    /// </summary>
    public Task<string> Config(string configurationString) { return Config(configurationString, CancellationToken.None); }
/// <summary>
/// Answers a few fixed queries locally and sends everything else to obj.ConfigAsync under the lock.
/// NodeID, BuildInfo, MajorVersion and LicenseInfo are matched exactly and case-sensitively and
/// return before the license check and lock, so they work even when RTKCheck would fail. The
/// disposed and null-obj checks still come first.
/// </summary>
public async Task<string> Config(string configurationString, CancellationToken cancellationToken) {
      if (disposed) { throw new ObjectDisposedException("SMTP"); }
      // obj is read once into localObj, and every later step, including the finally block, uses
      // that same reference.
      TlsHandshake.ActionRunner localObj = obj;
      if (localObj == null) { throw new ObjectDisposedException("SMTP"); }
      if (configurationString == "NodeID") { return TlsHandshake.NodeIdProvider.GetNodeId(); }
      if (configurationString == "BuildInfo") { return "26.0.9785"; }
      if (configurationString == "MajorVersion") { return "26"; }
      if (configurationString == "LicenseInfo") { return TlsHandshake.LicenseHelper.GetLicenseInfo(23, Type.GetType("nsoftware.async.IPWorks.SMTP"), rtk, ""); }
      // A setting that starts with UseFIPSCompliantAPI, after trimming and ignoring case, and
      // contains '=' after its first character enables FIPS mode in LicenseHelper and still falls
      // through to obj. Example: " usefipscompliantapi=true" matches, but "UseFIPSCompliantAPI"
      // without '=' does not. The text after '=' is not inspected here.
      if (configurationString != null && configurationString.Trim().StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0) { TlsHandshake.LicenseHelper.EnableFips(rtk); }
      // The license check comes before the lock wait, so an unlicensed instance fails without
      // queueing behind other operations.
      RTKCheck();
      // WaitForLockAsync reports whether this call entered the lock. Only then does the method
      // take the key and install the token, and the same flag tells ReleaseCurrentKey what to
      // release.
      bool entered = await objLock.WaitForLockAsync(cancellationToken);
      if (entered) { objLock.AcquireKey(); }
      try {
        // Handing the token to obj lets the running action observe the caller's cancellation.
        if (entered) { localObj.SetCancellationToken(cancellationToken); }
        // The string obj returns is the method's result.
        return await localObj.ConfigAsync(configurationString);
      }
      catch (TlsHandshake.MailException __ex) {
        // A TaskCanceledException anywhere in the inner chain is rethrown as is; otherwise the
        // MailException becomes the public exception. Exceptions of other types are not caught
        // here.
        CheckCancelException(__ex);
        throw new IPWorksException(__ex, "SMTP");
      }
      finally {
        // Resetting to CancellationToken.None keeps a finished call's token from affecting the
        // next operation; the reset is skipped once the instance is disposed.
        if (entered && !disposed) { localObj.SetCancellationToken(CancellationToken.None); }
        // Called on every path, with entered telling it whether there is a key to release.
        objLock.ReleaseCurrentKey(entered);
      }
    }
public Task Connect() { return Connect(CancellationToken.None); }
/// <summary>
/// Awaits obj.ShutdownAsync2 inside the same guard sequence as Config and returns no value.
/// </summary>
public async Task Connect(CancellationToken cancellationToken) {
      // Checked before the license test and the lock, so a disposed instance fails immediately
      // without waiting.
      if (disposed) { throw new ObjectDisposedException("SMTP"); }
      TlsHandshake.ActionRunner localObj = obj;
      if (localObj == null) { throw new ObjectDisposedException("SMTP"); }
      RTKCheck();
      bool entered = await objLock.WaitForLockAsync(cancellationToken);
      if (entered) { objLock.AcquireKey(); }
      try {
        if (entered) { localObj.SetCancellationToken(cancellationToken); }
        await localObj.ShutdownAsync2();
      }
      catch (TlsHandshake.MailException __ex) {
        CheckCancelException(__ex);
        throw new IPWorksException(__ex, "SMTP");
      }
      finally {
        if (entered && !disposed) { localObj.SetCancellationToken(CancellationToken.None); }
        objLock.ReleaseCurrentKey(entered);
      }
    }
public Task Disconnect() { return Disconnect(CancellationToken.None); }
/// <summary>
/// Awaits obj.CloseAsync4 under the shared guard; disconnect failures other than cancellation
/// surface as the public exception.
/// </summary>
public async Task Disconnect(CancellationToken cancellationToken) {
      if (disposed) { throw new ObjectDisposedException("SMTP"); }
      TlsHandshake.ActionRunner localObj = obj;
      if (localObj == null) { throw new ObjectDisposedException("SMTP"); }
      RTKCheck();
      bool entered = await objLock.WaitForLockAsync(cancellationToken);
      if (entered) { objLock.AcquireKey(); }
      try {
        if (entered) { localObj.SetCancellationToken(cancellationToken); }
        await localObj.CloseAsync4();
      }
      catch (TlsHandshake.MailException __ex) {
        CheckCancelException(__ex);
        throw new IPWorksException(__ex, "SMTP");
      }
      finally {
        if (entered && !disposed) { localObj.SetCancellationToken(CancellationToken.None); }
        objLock.ReleaseCurrentKey(entered);
      }
    }
public Task DoEvents() { return DoEvents(CancellationToken.None); }
/// <summary>
/// Awaits obj.StopAsync under the shared guard, so it waits its turn on objLock like any other
/// operation.
/// </summary>
public async Task DoEvents(CancellationToken cancellationToken) {
      if (disposed) { throw new ObjectDisposedException("SMTP"); }
      TlsHandshake.ActionRunner localObj = obj;
      if (localObj == null) { throw new ObjectDisposedException("SMTP"); }
      RTKCheck();
      bool entered = await objLock.WaitForLockAsync(cancellationToken);
      if (entered) { objLock.AcquireKey(); }
      try {
        if (entered) { localObj.SetCancellationToken(cancellationToken); }
        await localObj.StopAsync();
      }
      catch (TlsHandshake.MailException __ex) {
        CheckCancelException(__ex);
        throw new IPWorksException(__ex, "SMTP");
      }
      finally {
        if (entered && !disposed) { localObj.SetCancellationToken(CancellationToken.None); }
        objLock.ReleaseCurrentKey(entered);
      }
    }
public Task Expand(string emailAddress) { return Expand(emailAddress, CancellationToken.None); }
/// <summary>
/// Passes emailAddress unchanged to obj.SendCommandAsync4 under the shared guard; the returned Task
/// carries no address list.
/// </summary>
public async Task Expand(string emailAddress, CancellationToken cancellationToken) {
      if (disposed) { throw new ObjectDisposedException("SMTP"); }
      TlsHandshake.ActionRunner localObj = obj;
      if (localObj == null) { throw new ObjectDisposedException("SMTP"); }
      RTKCheck();
      bool entered = await objLock.WaitForLockAsync(cancellationToken);
      if (entered) { objLock.AcquireKey(); }
      try {
        if (entered) { localObj.SetCancellationToken(cancellationToken); }
        await localObj.SendCommandAsync4(emailAddress);
      }
      catch (TlsHandshake.MailException __ex) {
        CheckCancelException(__ex);
        throw new IPWorksException(__ex, "SMTP");
      }
      finally {
        if (entered && !disposed) { localObj.SetCancellationToken(CancellationToken.None); }
        objLock.ReleaseCurrentKey(entered);
      }
    }
public Task Interrupt() { return Interrupt(CancellationToken.None); }
/// <summary>
/// Awaits obj.InterruptAsync and goes through the same lock wait as every other operation.
/// </summary>
public async Task Interrupt(CancellationToken cancellationToken) {
      if (disposed) { throw new ObjectDisposedException("SMTP"); }
      TlsHandshake.ActionRunner localObj = obj;
      if (localObj == null) { throw new ObjectDisposedException("SMTP"); }
      RTKCheck();
      bool entered = await objLock.WaitForLockAsync(cancellationToken);
      if (entered) { objLock.AcquireKey(); }
      try {
        if (entered) { localObj.SetCancellationToken(cancellationToken); }
        await localObj.InterruptAsync();
      }
      catch (TlsHandshake.MailException __ex) {
        CheckCancelException(__ex);
        throw new IPWorksException(__ex, "SMTP");
      }
      finally {
        if (entered && !disposed) { localObj.SetCancellationToken(CancellationToken.None); }
        objLock.ReleaseCurrentKey(entered);
      }
    }
public Task ProcessQueue(string queueDir) { return ProcessQueue(queueDir, CancellationToken.None); }
/// <summary>
/// Hands queueDir unchanged, null included, to obj.ExpectReplyAsync under the shared guard.
/// </summary>
public async Task ProcessQueue(string queueDir, CancellationToken cancellationToken) {
      if (disposed) { throw new ObjectDisposedException("SMTP"); }
      TlsHandshake.ActionRunner localObj = obj;
      if (localObj == null) { throw new ObjectDisposedException("SMTP"); }
      RTKCheck();
      bool entered = await objLock.WaitForLockAsync(cancellationToken);
      if (entered) { objLock.AcquireKey(); }
      try {
        if (entered) { localObj.SetCancellationToken(cancellationToken); }
        await localObj.ExpectReplyAsync(queueDir);
      }
      catch (TlsHandshake.MailException __ex) {
        CheckCancelException(__ex);
        throw new IPWorksException(__ex, "SMTP");
      }
      finally {
        if (entered && !disposed) { localObj.SetCancellationToken(CancellationToken.None); }
        objLock.ReleaseCurrentKey(entered);
      }
    }
public Task<string> Queue(string queueDir) { return Queue(queueDir, CancellationToken.None); }
/// <summary>
/// Passes queueDir to obj.EncodeAsync and returns the string obj produces.
/// </summary>
public async Task<string> Queue(string queueDir, CancellationToken cancellationToken) {
      if (disposed) { throw new ObjectDisposedException("SMTP"); }
      TlsHandshake.ActionRunner localObj = obj;
      if (localObj == null) { throw new ObjectDisposedException("SMTP"); }
      RTKCheck();
      bool entered = await objLock.WaitForLockAsync(cancellationToken);
      if (entered) { objLock.AcquireKey(); }
      try {
        if (entered) { localObj.SetCancellationToken(cancellationToken); }
        return await localObj.EncodeAsync(queueDir);
      }
      catch (TlsHandshake.MailException __ex) {
        CheckCancelException(__ex);
        throw new IPWorksException(__ex, "SMTP");
      }
      finally {
        if (entered && !disposed) { localObj.SetCancellationToken(CancellationToken.None); }
        objLock.ReleaseCurrentKey(entered);
      }
    }
public Task Reset() { return Reset(CancellationToken.None); }
/// <summary>
/// Awaits obj.ConnectAsync under the shared guard.
/// </summary>
public async Task Reset(CancellationToken cancellationToken) {
      if (disposed) { throw new ObjectDisposedException("SMTP"); }
      TlsHandshake.ActionRunner localObj = obj;
      if (localObj == null) { throw new ObjectDisposedException("SMTP"); }
      RTKCheck();
      bool entered = await objLock.WaitForLockAsync(cancellationToken);
      if (entered) { objLock.AcquireKey(); }
      try {
        if (entered) { localObj.SetCancellationToken(cancellationToken); }
        await localObj.ConnectAsync();
      }
      catch (TlsHandshake.MailException __ex) {
        CheckCancelException(__ex);
        throw new IPWorksException(__ex, "SMTP");
      }
      finally {
        if (entered && !disposed) { localObj.SetCancellationToken(CancellationToken.None); }
        objLock.ReleaseCurrentKey(entered);
      }
    }
public Task ResetHeaders() { return ResetHeaders(CancellationToken.None); }
/// <summary>
/// Awaits obj.FlushAsync4 under the shared guard.
/// </summary>
public async Task ResetHeaders(CancellationToken cancellationToken) {
      if (disposed) { throw new ObjectDisposedException("SMTP"); }
      TlsHandshake.ActionRunner localObj = obj;
      if (localObj == null) { throw new ObjectDisposedException("SMTP"); }
      RTKCheck();
      bool entered = await objLock.WaitForLockAsync(cancellationToken);
      if (entered) { objLock.AcquireKey(); }
      try {
        if (entered) { localObj.SetCancellationToken(cancellationToken); }
        await localObj.FlushAsync4();
      }
      catch (TlsHandshake.MailException __ex) {
        CheckCancelException(__ex);
        throw new IPWorksException(__ex, "SMTP");
      }
      finally {
        if (entered && !disposed) { localObj.SetCancellationToken(CancellationToken.None); }
        objLock.ReleaseCurrentKey(entered);
      }
    }
public Task Send() { return Send(CancellationToken.None); }
/// <summary>
/// Awaits obj.SendMessageAsync under the shared guard; the message is built from whatever settings
/// obj holds when the call runs.
/// </summary>
public async Task Send(CancellationToken cancellationToken) {
      if (disposed) { throw new ObjectDisposedException("SMTP"); }
      TlsHandshake.ActionRunner localObj = obj;
      if (localObj == null) { throw new ObjectDisposedException("SMTP"); }
      RTKCheck();
      bool entered = await objLock.WaitForLockAsync(cancellationToken);
      if (entered) { objLock.AcquireKey(); }
      try {
        if (entered) { localObj.SetCancellationToken(cancellationToken); }
        await localObj.SendMessageAsync();
      }
      catch (TlsHandshake.MailException __ex) {
        CheckCancelException(__ex);
        throw new IPWorksException(__ex, "SMTP");
      }
      finally {
        if (entered && !disposed) { localObj.SetCancellationToken(CancellationToken.None); }
        objLock.ReleaseCurrentKey(entered);
      }
    }
public Task SendCommand(string command) { return SendCommand(command, CancellationToken.None); }
/// <summary>
/// Passes the command text unchanged to obj.SendRcptAsync under the shared guard.
/// </summary>
public async Task SendCommand(string command, CancellationToken cancellationToken) {
      if (disposed) { throw new ObjectDisposedException("SMTP"); }
      TlsHandshake.ActionRunner localObj = obj;
      if (localObj == null) { throw new ObjectDisposedException("SMTP"); }
      RTKCheck();
      bool entered = await objLock.WaitForLockAsync(cancellationToken);
      if (entered) { objLock.AcquireKey(); }
      try {
        if (entered) { localObj.SetCancellationToken(cancellationToken); }
        await localObj.SendRcptAsync(command);
      }
      catch (TlsHandshake.MailException __ex) {
        CheckCancelException(__ex);
        throw new IPWorksException(__ex, "SMTP");
      }
      finally {
        if (entered && !disposed) { localObj.SetCancellationToken(CancellationToken.None); }
        objLock.ReleaseCurrentKey(entered);
      }
    }
public Task SendToTerminalAndEmail() { return SendToTerminalAndEmail(CancellationToken.None); }
/// <summary>
/// Awaits obj.QuitAsync under the shared guard.
/// </summary>
public async Task SendToTerminalAndEmail(CancellationToken cancellationToken) {
      if (disposed) { throw new ObjectDisposedException("SMTP"); }
      TlsHandshake.ActionRunner localObj = obj;
      if (localObj == null) { throw new ObjectDisposedException("SMTP"); }
      RTKCheck();
      bool entered = await objLock.WaitForLockAsync(cancellationToken);
      if (entered) { objLock.AcquireKey(); }
      try {
        if (entered) { localObj.SetCancellationToken(cancellationToken); }
        await localObj.QuitAsync();
      }
      catch (TlsHandshake.MailException __ex) {
        CheckCancelException(__ex);
        throw new IPWorksException(__ex, "SMTP");
      }
      finally {
        if (entered && !disposed) { localObj.SetCancellationToken(CancellationToken.None); }
        objLock.ReleaseCurrentKey(entered);
      }
    }
public Task SendToTerminalOnly() { return SendToTerminalOnly(CancellationToken.None); }
/// <summary>
/// Awaits obj.StartTlsAsync under the shared guard.
/// </summary>
public async Task SendToTerminalOnly(CancellationToken cancellationToken) {
      if (disposed) { throw new ObjectDisposedException("SMTP"); }
      TlsHandshake.ActionRunner localObj = obj;
      if (localObj == null) { throw new ObjectDisposedException("SMTP"); }
      RTKCheck();
      bool entered = await objLock.WaitForLockAsync(cancellationToken);
      if (entered) { objLock.AcquireKey(); }
      try {
        if (entered) { localObj.SetCancellationToken(cancellationToken); }
        await localObj.StartTlsAsync();
      }
      catch (TlsHandshake.MailException __ex) {
        CheckCancelException(__ex);
        throw new IPWorksException(__ex, "SMTP");
      }
      finally {
        if (entered && !disposed) { localObj.SetCancellationToken(CancellationToken.None); }
        objLock.ReleaseCurrentKey(entered);
      }
    }
public Task SendToTerminalOrEmail() { return SendToTerminalOrEmail(CancellationToken.None); }
/// <summary>
/// Awaits obj.ReconnectAsync under the shared guard.
/// </summary>
public async Task SendToTerminalOrEmail(CancellationToken cancellationToken) {
      if (disposed) { throw new ObjectDisposedException("SMTP"); }
      TlsHandshake.ActionRunner localObj = obj;
      if (localObj == null) { throw new ObjectDisposedException("SMTP"); }
      RTKCheck();
      bool entered = await objLock.WaitForLockAsync(cancellationToken);
      if (entered) { objLock.AcquireKey(); }
      try {
        if (entered) { localObj.SetCancellationToken(cancellationToken); }
        await localObj.ReconnectAsync();
      }
      catch (TlsHandshake.MailException __ex) {
        CheckCancelException(__ex);
        throw new IPWorksException(__ex, "SMTP");
      }
      finally {
        if (entered && !disposed) { localObj.SetCancellationToken(CancellationToken.None); }
        objLock.ReleaseCurrentKey(entered);
      }
    }
public Task SetMessageStream(System.IO.Stream messageStream) { return SetMessageStream(messageStream, CancellationToken.None); }
/// <summary>
/// Wraps the caller's stream with Common.StreamAdapter.Wrap and passes it to obj.SendStreamAsync;
/// this method neither disposes nor rewinds the stream.
/// </summary>
public async Task SetMessageStream(System.IO.Stream messageStream, CancellationToken cancellationToken) {
      if (disposed) { throw new ObjectDisposedException("SMTP"); }
      TlsHandshake.ActionRunner localObj = obj;
      if (localObj == null) { throw new ObjectDisposedException("SMTP"); }
      RTKCheck();
      bool entered = await objLock.WaitForLockAsync(cancellationToken);
      if (entered) { objLock.AcquireKey(); }
      try {
        if (entered) { localObj.SetCancellationToken(cancellationToken); }
        await localObj.SendStreamAsync(Common.StreamAdapter.Wrap(messageStream));
      }
      catch (TlsHandshake.MailException __ex) {
        CheckCancelException(__ex);
        throw new IPWorksException(__ex, "SMTP");
      }
      finally {
        if (entered && !disposed) { localObj.SetCancellationToken(CancellationToken.None); }
        objLock.ReleaseCurrentKey(entered);
      }
    }
public Task Verify(string emailAddress) { return Verify(emailAddress, CancellationToken.None); }
/// <summary>
/// Passes emailAddress unchanged to obj.SendHeloAsync under the shared guard.
/// </summary>
public async Task Verify(string emailAddress, CancellationToken cancellationToken) {
      if (disposed) { throw new ObjectDisposedException("SMTP"); }
      TlsHandshake.ActionRunner localObj = obj;
      if (localObj == null) { throw new ObjectDisposedException("SMTP"); }
      RTKCheck();
      bool entered = await objLock.WaitForLockAsync(cancellationToken);
      if (entered) { objLock.AcquireKey(); }
      try {
        if (entered) { localObj.SetCancellationToken(cancellationToken); }
        await localObj.SendHeloAsync(emailAddress);
      }
      catch (TlsHandshake.MailException __ex) {
        CheckCancelException(__ex);
        throw new IPWorksException(__ex, "SMTP");
      }
      finally {
        if (entered && !disposed) { localObj.SetCancellationToken(CancellationToken.None); }
        objLock.ReleaseCurrentKey(entered);
      }
    }


    #endregion
  }
}
