/*
 * Wraps an asynchronous mail engine in a designer-friendly .NET component. The constructor builds
 * an event runner and an engine that share one reentrant async lock, seeds the engine's defaults,
 * and then validates a license through one of four paths. Property accessors pass straight through
 * to engine getters and setters, and every engine MailException is rethrown as IPWorksException.
 * Each public async operation checks disposal and the runtime key, waits on the shared lock, and
 * gives the engine the caller's cancellation token for the length of one awaited engine call. The
 * engine calls back through the Fire methods, which run every subscribed handler in turn,
 * optionally posted to InvokeThrough, and send handler failures to OnError and to the engine.
 */
using System;
using System.Timers;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Threading.Tasks;
using nsoftware.async.IPWorks;

namespace nsoftware.async.IPWorks {
  /// <summary>
  /// Component class whose events are async delegates and whose operations all return Task.
  /// OnTransfer is the event the designer selects by default, and FileMailerExtraValues is the
  /// provider that LicenseManager.Validate consults in the constructor's licensing branches.
  /// </summary>
  [DefaultEvent("OnTransfer")]
  [LicenseProvider(typeof(FileMailerExtraValues))]
  public class FileMailer : System.ComponentModel.Component, TlsHandshake.ITransferEvents, TlsHandshake.ISslEvents {
    /// <summary>
    /// Returns httpCtx when it is set and otherwise GetHttpContextBase, which returns null; any
    /// exception also yields null. Nothing in this class assigns httpCtx, so the result is null and
    /// the constructor's HTTP-context licensing branch is not taken.
    /// </summary>
    private static object GetHttpContext() { try { return httpCtx ?? GetHttpContextBase(); } catch { return null; } }
    private static object GetHttpContextBase() { return null; }
    /// <summary>
    /// Walks the InnerException chain from the outermost exception inward and rethrows the first
    /// TaskCanceledException it meets. A cancelled call therefore surfaces as a cancellation
    /// instead of being wrapped in IPWorksException; if the chain has no such exception, the method
    /// returns and the caller wraps the original.
    /// </summary>
    private void CheckCancelException(System.Exception e) { for (; e != null; e = e.InnerException) { if (e is System.Threading.Tasks.TaskCanceledException) throw e; } }
    #region Shared Fields

    /// <summary>
    /// Static key passed to LicenseManager.LockContext and UnlockContext, so the temporary runtime
    /// license context installed in the constructor cannot be replaced by other code until this
    /// same key unlocks it.
    /// </summary>
    private static readonly object licenseManagerLock = new object();
    /// <summary>
    /// Read by GetHttpContext; it starts as null and nothing in this class assigns it.
    /// </summary>
    private static object httpCtx = null;
    #endregion
    #region Component Designer generated code
    /// <summary>
    /// Chains to the full constructor with no container and no runtime key, so licensing falls to
    /// the pre-licensed check or to LicenseManager validation.
    /// </summary>
    public FileMailer() : this((System.ComponentModel.IContainer) null, (string)null) {
      // empty
    }

    /// <summary>
    /// Supplies an explicit runtime key with no container, so the constructor validates that key
    /// with RTKCheck unless the component is already pre-licensed.
    /// </summary>
    public FileMailer(string rtk) : this((System.ComponentModel.IContainer) null, rtk) {
      // empty
    }

    /// <summary>
    /// Adds the new instance to a designer container and passes no runtime key.
    /// </summary>
    public FileMailer(System.ComponentModel.IContainer container) : this(container, (string)null) {
      // empty
    }

    #endregion

    /// <summary>
    /// The engine that does all protocol and message work. It is created in the constructor, and
    /// each public operation copies it to a local and throws ObjectDisposedException if it is null.
    /// </summary>
    private TlsHandshake.AsyncFileMailerEngine obj;
    /// <summary>
    /// The single lock shared by the public operations, which wait on it and acquire or release a
    /// key, and by the Fire methods, which bracket handler calls with IncrementActive and
    /// DecrementActive.
    /// </summary>
    private readonly TlsHandshake.AsyncReentrantLock objLock = new TlsHandshake.AsyncReentrantLock();
    /// <summary>
    /// Event runner built over objLock and handed to the engine so that engine callbacks share the
    /// same lock as the public operations.
    /// </summary>
    private TlsHandshake.EventCallRunner syncObj;
    /// <summary>
    /// Set once by Dispose. Operations test it on entry to throw ObjectDisposedException and again
    /// in their finally blocks to skip resetting the token on a disposed engine.
    /// </summary>
    private bool disposed;
    /// <summary>
    /// Order matters here: the runner must exist before the engine because the engine takes it, and
    /// the runner's Context is then pointed back at the engine, linking the two in both directions.
    /// </summary>
    public FileMailer(System.ComponentModel.IContainer container, string rtk) {
      // The container registration happens first, so the container owns the instance even if a
      // later engine or license step fails.
      if (container != null) container.Add(this);
      try {
        syncObj = new TlsHandshake.EventCallRunner(objLock);
        obj = new TlsHandshake.AsyncFileMailerEngine(this, syncObj);
        syncObj.Context = obj;
        // Product name and build number are given to the engine before any property defaults are
        // set.
        obj.SetProductName("IPWorks");
        obj.SetBuildNumber("9785");
        // SetTimeout7 is also the setter behind AuthMechanism, so this seeds AuthMechanism with 0.
        obj.SetTimeout7(0);
        // The string setters that follow back BCc, Cc, DeliveryNotificationTo, From, MailServer,
        // MessageText, ReadReceiptTo, ReplyTo, SendTo and Subject, so each of those starts as an
        // empty string.
        obj.SetBcc("");
        obj.SetCc("");
        obj.SetReturnReceiptTo("");
        obj.SetFrom("");
        // Importance, Priority and Sensitivity are seeded with 0 through the same setters their
        // properties use.
        obj.SetImportance(0);
        obj.SetRawBody("");
        obj.SetBodyString("");
        obj.SetPriority3(0);
        obj.SetDispositionNotifyTo("");
        obj.SetReplyTo("");
        obj.SetTo("");
        obj.SetSensitivity(0);
        // SetSslProvider backs SSLProvider, and SetIpVersion on the next line backs SSLStartMode,
        // so these seed those two properties with 0 and 3.
        obj.SetSslProvider(0);
        obj.SetIpVersion(3);
        obj.SetSubject("");
        // SetTimeout8 is the setter behind Timeout, so the timeout starts at 60, matching that
        // property's DefaultValue.
        obj.SetTimeout8(60);
        
      }
      catch (TlsHandshake.MailException) {
      }

      // Licensing is tried in a fixed order: a pre-licensed install, then an explicit runtime key,
      // then validation under a temporary runtime context when an HTTP context exists at runtime,
      // and finally plain LicenseManager validation. When the last path fails,
      // LicenseManager.Validate throws LicenseException out of the constructor.
      if (TlsHandshake.LicenseChecker.IsPreLicensed()) {
        // With a pre-license, rtk_pass is set, so every later RTKCheck returns without validating
        // anything.
        rtk_pass = true;
      }
      else if (rtk != null) {
        // The key is stored before validation so that RuntimeLicense and Config("LicenseInfo") can
        // report it; rtk_pass becomes true only if ValidateRuntimeKey returns without throwing.
        this.rtk = rtk;
        RTKCheck();
      }
      else if (GetHttpContext() != null && System.ComponentModel.LicenseManager.CurrentContext.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime) {
        // Locking on the LicenseManager type serializes the swap of the process-wide
        // CurrentContext with any other code that locks the same object.
        lock (typeof(System.ComponentModel.LicenseManager)) {
          // The caller's context is saved so the finally block can restore it whatever Validate
          // does.
          System.ComponentModel.LicenseContext licenseContext = System.ComponentModel.LicenseManager.CurrentContext;

          try {
            // The replacement context is installed before LockContext, because CurrentContext
            // cannot be assigned while the context is locked.
            System.ComponentModel.LicenseManager.CurrentContext = new TlsHandshake.RuntimeLicenseContext();
            System.ComponentModel.LicenseManager.LockContext(licenseManagerLock);
            // On this path the returned License is not kept in lob, and the empty catch below
            // means a validation failure does not stop construction.
            System.ComponentModel.LicenseManager.Validate(typeof(FileMailer), this);
          }
          catch (Exception) {
          }
          finally {
            // Unlocking must come before restoring, because assigning CurrentContext while it is
            // still locked throws InvalidOperationException.
            System.ComponentModel.LicenseManager.UnlockContext(licenseManagerLock);
            System.ComponentModel.LicenseManager.CurrentContext = licenseContext;
          }
        }

      }
      else {
        // The License returned here is kept in lob so that MyDispose can dispose it.
        lob = System.ComponentModel.LicenseManager.Validate(typeof(FileMailer), this);
      }
    }

/// <summary>
/// Runtime key from the constructor or from the RuntimeLicense setter. It is null until set or
/// derived, and it is passed to license validation, LicenseInfo and FIPS enabling.
/// </summary>
private string rtk;
    /// <summary>
    /// Becomes true after a pre-license or a successful RTKCheck; once true, RTKCheck does nothing.
    /// </summary>
    private bool rtk_pass;
    /// <summary>
    /// License object from the final constructor branch, held until MyDispose disposes it and sets
    /// it back to null.
    /// </summary>
    private System.ComponentModel.License lob;

    [ParenthesizePropertyName(true), Editor("nsoftware.async.IPWorks.AboutFileMailerTypeEditor, nsoftware.IPWorks.Design, Version=26.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a"), Description("Information about the component. Click to visit the product web page."), DefaultValue("IPWorks 2026 - www.nsoftware.com")]
    public string About {
      // Returns a fixed descriptive string. The empty setter accepts and discards any value, so
      // the designer can show and serialize the property without it ever changing.
      get { return "IPWorks 2026 [Build 9785]"; }
      set {}
    }

    
    [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Description("Runtime license key (derived automatically from the development license)."), Category("FileMailer"), DefaultValue("")]
    public string RuntimeLicense {
      // Returns the stored key when it is non-empty. Otherwise it asks LicenseHelper to derive a
      // key for this type and caches the result in rtk.
      get {
        if (rtk != null && rtk.Length > 0) return rtk;
        // Failures while deriving the key are swallowed and null becomes "", so a fresh instance
        // with no derivable key reads "" and tries again on the next read because rtk stays null.
        try {
          int i = 0;
          rtk = TlsHandshake.LicenseHelper.GetRuntimeKey(41, typeof(FileMailer), ref i);
        }
        catch (Exception) {}
        return rtk ?? "";
      }
      // Null and empty values are ignored and the current key is kept. The value "-" clears it:
      // its length is 1, so the first test stores "-" and the second test then resets rtk to null.
      set {
        if (value != null && value.Length > 0) rtk = value;
        if (value == "-") rtk = null;
      }
    }

    /// <summary>
    /// Validates rtk at most once per instance. It runs before the lock wait in every operation,
    /// and rtk_pass is set only after ValidateRuntimeKey returns normally, so a failing key is
    /// tried again on each call.
    /// </summary>
    private void RTKCheck() {
      if (!rtk_pass){
        TlsHandshake.LicenseHelper.ValidateRuntimeKey(41, typeof(FileMailer), rtk);
        rtk_pass = true;
      }
    }


    /// <summary>
    /// Shared cleanup called from Dispose. It disposes the License and sets lob to null, so a
    /// repeated call skips that step. The engine is disposed but obj is not cleared, so later
    /// operations are stopped by the disposed flag rather than by the null check.
    /// </summary>
    private void MyDispose() {
      if (lob != null) {
        lob.Dispose();
        lob = null;
      }

      if (obj != null) obj.Dispose();

    }

    /// <summary>
    /// MyDispose runs whether disposing is true or false. base.Dispose sits in finally so the
    /// Component base, which removes the instance from its site's container, still runs if
    /// MyDispose throws.
    /// </summary>
    protected override void Dispose(bool disposing) {
      try {
        // call MyDispose (which is shared between the two dispose calls)
        MyDispose();

        // The flag changes only once, from false to true; after that, operations throw
        // ObjectDisposedException and their finally blocks no longer touch the engine's token.
        if (!this.disposed) {
          this.disposed = true;
        }
      }
      finally {
        base.Dispose(disposing);
      }
    }

    #region Event Declarations

    /// <summary>Fired to indicate changes in the connection state.</summary>
    [Description("Fired to indicate changes in the connection state.")]
    public event AsyncEventHandler<FileMailerConnectionStatusEventArgs> OnConnectionStatus;
    /// <summary>
    /// Invoked by the engine for connection-state changes. With no subscribers it returns at once
    /// without building arguments. Otherwise it fills the args, including the engine's current
    /// charset, and awaits each handler in turn.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Advanced)]
    public async Task FireConnectionStatus(string connectionEvent, int statusCode, string description, System.Threading.CancellationToken cancellationToken) {
      FileMailerConnectionStatusEventArgs e;
      if (OnConnectionStatus != null) {
        e = new FileMailerConnectionStatusEventArgs(cancellationToken);
        e.Charset = obj.GetCharset();
        e.@_ConnectionEvent = connectionEvent;
        e.@_StatusCode = statusCode;
        e.@_Description = description;

        
        // IncrementActive before the handlers and DecrementActive in finally keep the lock's
        // active count balanced even when a handler throws or cancellation is requested.
        objLock.IncrementActive();
        try {
          // Walking GetInvocationList lets each async handler be awaited separately; invoking the
          // multicast delegate directly would return only the last handler's Task.
          foreach (AsyncEventHandler<FileMailerConnectionStatusEventArgs> handler in OnConnectionStatus.GetInvocationList()) {
            // A cancelled token throws before the next handler starts. The catch below treats that
            // exception like any handler failure, and the remaining handlers do not run.
            e.CancellationToken.ThrowIfCancellationRequested();
            await InvokeHandler(() => handler(this, e));
          }
        }
        catch (System.Exception exception) {
          // Any handler exception becomes a MailException with code -1 and a message naming the
          // event. It is first reported to OnError subscribers and then passed to the engine's
          // OnError.
          TlsHandshake.MailException exception1 = new TlsHandshake.MailException(exception, -1, "An unhandled error occurred in the ConnectionStatus event handler: " + exception.Message);
          await ReportEventError(exception1, cancellationToken);
          obj.OnError(exception1);
        }
        finally {
          objLock.DecrementActive();
        }


        
      }
      
    }

    /// <summary>This event is fired when the message text completes transferring.</summary>
    [Description("This event is fired when the message text completes transferring.")]
    public event AsyncEventHandler<FileMailerEndTransferEventArgs> OnEndTransfer;
    /// <summary>
    /// Same pattern as FireConnectionStatus, with only the direction in the args; the engine calls
    /// it when the message text finishes transferring.
    /// </summary>
    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    public async Task FireEndTransfer(int direction, System.Threading.CancellationToken cancellationToken) {
      FileMailerEndTransferEventArgs e;
      if (OnEndTransfer != null) {
        e = new FileMailerEndTransferEventArgs(cancellationToken);
        e.Charset = obj.GetCharset();
        e.@_Direction = direction;

        
        // The active count is raised before the first handler and lowered in finally, whatever the
        // handlers do.
        objLock.IncrementActive();
        try {
          foreach (AsyncEventHandler<FileMailerEndTransferEventArgs> handler in OnEndTransfer.GetInvocationList()) {
            e.CancellationToken.ThrowIfCancellationRequested();
            await InvokeHandler(() => handler(this, e));
          }
        }
        catch (System.Exception exception) {
          // Handler failures are wrapped with code -1, reported to OnError subscribers and then
          // given to the engine.
          TlsHandshake.MailException exception1 = new TlsHandshake.MailException(exception, -1, "An unhandled error occurred in the EndTransfer event handler: " + exception.Message);
          await ReportEventError(exception1, cancellationToken);
          obj.OnError(exception1);
        }
        finally {
          objLock.DecrementActive();
        }


        
      }
      
    }

    /// <summary>Fired when information is available about errors during data delivery.</summary>
    [Description("Fired when information is available about errors during data delivery.")]
    public event AsyncEventHandler<FileMailerErrorEventArgs> OnError;
    /// <summary>
    /// Builds error args from the engine's code and description and awaits each OnError handler in
    /// turn.
    /// </summary>
    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    public async Task FireError(int errorCode, string description, System.Threading.CancellationToken cancellationToken) {
      FileMailerErrorEventArgs e;
      if (OnError != null) {
        e = new FileMailerErrorEventArgs(cancellationToken);
        e.Charset = obj.GetCharset();
        e.@_ErrorCode = errorCode;
        e.@_Description = description;

        
        objLock.IncrementActive();
        try {
          foreach (AsyncEventHandler<FileMailerErrorEventArgs> handler in OnError.GetInvocationList()) {
            e.CancellationToken.ThrowIfCancellationRequested();
            await InvokeHandler(() => handler(this, e));
          }
        }
        catch (System.Exception exception) {
          // Unlike the other Fire methods, a failure here is not passed to ReportEventError, so
          // OnError handlers are not run a second time for their own exception; it goes to the
          // engine's OnError only.
          TlsHandshake.MailException exception1 = new TlsHandshake.MailException(exception, -1, "An unhandled error occurred in the Error event handler: " + exception.Message);
          obj.OnError(exception1);
        }
        finally {
          objLock.DecrementActive();
        }


        
      }
      
    }

    /// <summary>Fires before launching a browser with the authorization URL.</summary>
    [Description("Fires before launching a browser with the authorization URL.")]
    public event AsyncEventHandler<FileMailerLaunchBrowserEventArgs> OnLaunchBrowser;
    /// <summary>
    /// URL and command are one-element arrays that act as in/out values. Element 0 of each is read
    /// into the args before any handler runs, so an empty array throws at that point.
    /// </summary>
    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    public async Task FireLaunchBrowser(string[] URL, string[] command, System.Threading.CancellationToken cancellationToken) {
      FileMailerLaunchBrowserEventArgs e;
      if (OnLaunchBrowser != null) {
        e = new FileMailerLaunchBrowserEventArgs(cancellationToken);
        e.Charset = obj.GetCharset();
        e.@_URL = URL[0];
        e.@_Command = command[0];

        
        // The active count brackets the handler loop just as it does in the other Fire methods.
        objLock.IncrementActive();
        try {
          foreach (AsyncEventHandler<FileMailerLaunchBrowserEventArgs> handler in OnLaunchBrowser.GetInvocationList()) {
            e.CancellationToken.ThrowIfCancellationRequested();
            await InvokeHandler(() => handler(this, e));
          }
        }
        catch (System.Exception exception) {
          // A handler failure is reported and given to the engine, and execution then continues to
          // the write-back below.
          TlsHandshake.MailException exception1 = new TlsHandshake.MailException(exception, -1, "An unhandled error occurred in the LaunchBrowser event handler: " + exception.Message);
          await ReportEventError(exception1, cancellationToken);
          obj.OnError(exception1);
        }
        finally {
          objLock.DecrementActive();
        }


        // Handler edits are copied back into element 0 of each array after the handler loop, even
        // when a handler threw. When there are no subscribers, the arrays are not touched.
        URL[0] = e.@_URL;
        command[0] = e.@_Command;
        
      }
      
    }

    /// <summary>Fired once for each log message.</summary>
    [Description("Fired once for each log message.")]
    public event AsyncEventHandler<FileMailerLogEventArgs> OnLog;
    /// <summary>
    /// Passes the log level, message and log type to each OnLog handler in turn, following the
    /// shared handler pattern.
    /// </summary>
    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    public async Task FireLog(int logLevel, string message, string logType, System.Threading.CancellationToken cancellationToken) {
      FileMailerLogEventArgs e;
      if (OnLog != null) {
        e = new FileMailerLogEventArgs(cancellationToken);
        e.Charset = obj.GetCharset();
        e.@_LogLevel = logLevel;
        e.@_Message = message;
        e.@_LogType = logType;

        
        // The active count is raised for the length of the handler loop and lowered in finally.
        objLock.IncrementActive();
        try {
          foreach (AsyncEventHandler<FileMailerLogEventArgs> handler in OnLog.GetInvocationList()) {
            e.CancellationToken.ThrowIfCancellationRequested();
            await InvokeHandler(() => handler(this, e));
          }
        }
        catch (System.Exception exception) {
          // A log handler's exception is wrapped with code -1 and then reported and forwarded to
          // the engine.
          TlsHandshake.MailException exception1 = new TlsHandshake.MailException(exception, -1, "An unhandled error occurred in the Log event handler: " + exception.Message);
          await ReportEventError(exception1, cancellationToken);
          obj.OnError(exception1);
        }
        finally {
          objLock.DecrementActive();
        }


        
      }
      
    }

    /// <summary>This event traces the commands sent to the mail server, and the respective replies.</summary>
    [Description("This event traces the commands sent to the mail server, and the respective replies.")]
    public event AsyncEventHandler<FileMailerPITrailEventArgs> OnPITrail;
    /// <summary>
    /// Gives each OnPITrail handler the direction and text of a command or reply exchanged with the
    /// server.
    /// </summary>
    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    public async Task FirePITrail(int direction, string message, System.Threading.CancellationToken cancellationToken) {
      FileMailerPITrailEventArgs e;
      if (OnPITrail != null) {
        e = new FileMailerPITrailEventArgs(cancellationToken);
        e.Charset = obj.GetCharset();
        e.@_Direction = direction;
        e.@_Message = message;

        
        // The active count brackets the handler loop, as in every Fire method.
        objLock.IncrementActive();
        try {
          foreach (AsyncEventHandler<FileMailerPITrailEventArgs> handler in OnPITrail.GetInvocationList()) {
            e.CancellationToken.ThrowIfCancellationRequested();
            await InvokeHandler(() => handler(this, e));
          }
        }
        catch (System.Exception exception) {
          // Handler failures are wrapped, reported to OnError subscribers and handed to the
          // engine.
          TlsHandshake.MailException exception1 = new TlsHandshake.MailException(exception, -1, "An unhandled error occurred in the PITrail event handler: " + exception.Message);
          await ReportEventError(exception1, cancellationToken);
          obj.OnError(exception1);
        }
        finally {
          objLock.DecrementActive();
        }


        
      }
      
    }

    /// <summary>Fired after the server presents its certificate to the client.</summary>
    [Description("Fired after the server presents its certificate to the client.")]
    public event AsyncEventHandler<FileMailerSSLServerAuthenticationEventArgs> OnSSLServerAuthentication;
    /// <summary>
    /// The certificate bytes, subject, issuer and status go into the args, and accept[0] seeds the
    /// args' Accept value so that each handler sees the choice made by the handlers before it.
    /// </summary>
    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    public async Task FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept, System.Threading.CancellationToken cancellationToken) {
      FileMailerSSLServerAuthenticationEventArgs e;
      if (OnSSLServerAuthentication != null) {
        e = new FileMailerSSLServerAuthenticationEventArgs(cancellationToken);
        e.Charset = obj.GetCharset();
        e.@_CertEncodedB = certEncoded;
        e.@_CertSubject = certSubject;
        e.@_CertIssuer = certIssuer;
        e.@_Status = status;
        e.@_Accept = accept[0];

        
        // The active count is held across the whole handler loop.
        objLock.IncrementActive();
        try {
          foreach (AsyncEventHandler<FileMailerSSLServerAuthenticationEventArgs> handler in OnSSLServerAuthentication.GetInvocationList()) {
            e.CancellationToken.ThrowIfCancellationRequested();
            await InvokeHandler(() => handler(this, e));
          }
        }
        catch (System.Exception exception) {
          // A handler failure stops the loop and is reported; the Accept value at that moment is
          // still written back below.
          TlsHandshake.MailException exception1 = new TlsHandshake.MailException(exception, -1, "An unhandled error occurred in the SSLServerAuthentication event handler: " + exception.Message);
          await ReportEventError(exception1, cancellationToken);
          obj.OnError(exception1);
        }
        finally {
          objLock.DecrementActive();
        }


        // The final Accept value is written into accept[0] for the caller to read. With no
        // subscribers, the method skips this block and accept[0] keeps the value it came in with.
        accept[0] = e.@_Accept;
        
      }
      
    }

    /// <summary>Fired when secure connection progress messages are available.</summary>
    [Description("Fired when secure connection progress messages are available.")]
    public event AsyncEventHandler<FileMailerSSLStatusEventArgs> OnSSLStatus;
    /// <summary>
    /// Passes each TLS progress message to the OnSSLStatus handlers in turn.
    /// </summary>
    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    public async Task FireSSLStatus(string message, System.Threading.CancellationToken cancellationToken) {
      FileMailerSSLStatusEventArgs e;
      if (OnSSLStatus != null) {
        e = new FileMailerSSLStatusEventArgs(cancellationToken);
        e.Charset = obj.GetCharset();
        e.@_Message = message;

        
        // The active count brackets the loop and is lowered in finally.
        objLock.IncrementActive();
        try {
          foreach (AsyncEventHandler<FileMailerSSLStatusEventArgs> handler in OnSSLStatus.GetInvocationList()) {
            e.CancellationToken.ThrowIfCancellationRequested();
            await InvokeHandler(() => handler(this, e));
          }
        }
        catch (System.Exception exception) {
          // Handler failures are wrapped with code -1, reported and forwarded to the engine.
          TlsHandshake.MailException exception1 = new TlsHandshake.MailException(exception, -1, "An unhandled error occurred in the SSLStatus event handler: " + exception.Message);
          await ReportEventError(exception1, cancellationToken);
          obj.OnError(exception1);
        }
        finally {
          objLock.DecrementActive();
        }


        
      }
      
    }

    /// <summary>This event is fired when the message text starts transferring.</summary>
    [Description("This event is fired when the message text starts transferring.")]
    public event AsyncEventHandler<FileMailerStartTransferEventArgs> OnStartTransfer;
    /// <summary>
    /// Passes the transfer direction to each OnStartTransfer handler when the message text begins
    /// to transfer.
    /// </summary>
    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    public async Task FireStartTransfer(int direction, System.Threading.CancellationToken cancellationToken) {
      FileMailerStartTransferEventArgs e;
      if (OnStartTransfer != null) {
        e = new FileMailerStartTransferEventArgs(cancellationToken);
        e.Charset = obj.GetCharset();
        e.@_Direction = direction;

        
        // The active count is raised before and lowered after the handler loop.
        objLock.IncrementActive();
        try {
          foreach (AsyncEventHandler<FileMailerStartTransferEventArgs> handler in OnStartTransfer.GetInvocationList()) {
            e.CancellationToken.ThrowIfCancellationRequested();
            await InvokeHandler(() => handler(this, e));
          }
        }
        catch (System.Exception exception) {
          // A handler's exception is wrapped, reported to OnError subscribers and handed to the
          // engine.
          TlsHandshake.MailException exception1 = new TlsHandshake.MailException(exception, -1, "An unhandled error occurred in the StartTransfer event handler: " + exception.Message);
          await ReportEventError(exception1, cancellationToken);
          obj.OnError(exception1);
        }
        finally {
          objLock.DecrementActive();
        }


        
      }
      
    }

    /// <summary>This event is fired when the message text is transferred to MailServer .</summary>
    [Description("This event is fired when the message text is transferred to MailServer .")]
    public event AsyncEventHandler<FileMailerTransferEventArgs> OnTransfer;
    /// <summary>
    /// Carries the direction, running byte count, percent done and the raw bytes of the current
    /// chunk to each OnTransfer handler.
    /// </summary>
    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    public async Task FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text, System.Threading.CancellationToken cancellationToken) {
      FileMailerTransferEventArgs e;
      if (OnTransfer != null) {
        e = new FileMailerTransferEventArgs(cancellationToken);
        e.Charset = obj.GetCharset();
        e.@_Direction = direction;
        e.@_BytesTransferred = bytesTransferred;
        e.@_PercentDone = percentDone;
        e.@_TextB = text;

        
        // The active count covers the whole handler loop and is lowered in finally.
        objLock.IncrementActive();
        try {
          foreach (AsyncEventHandler<FileMailerTransferEventArgs> handler in OnTransfer.GetInvocationList()) {
            e.CancellationToken.ThrowIfCancellationRequested();
            await InvokeHandler(() => handler(this, e));
          }
        }
        catch (System.Exception exception) {
          // Handler failures are wrapped with code -1, reported and then forwarded to the engine.
          TlsHandshake.MailException exception1 = new TlsHandshake.MailException(exception, -1, "An unhandled error occurred in the Transfer event handler: " + exception.Message);
          await ReportEventError(exception1, cancellationToken);
          obj.OnError(exception1);
        }
        finally {
          objLock.DecrementActive();
        }


        
      }
      
    }

    #endregion

    /// <summary>
    /// Handlers return Task so that the Fire methods and ReportEventError can await each one before
    /// starting the next.
    /// </summary>
    public delegate Task AsyncEventHandler<TEventArgs>(object sender, TEventArgs e);

    /// <summary>
    /// Sends a wrapped handler failure to the OnError subscribers, using the exception's code and
    /// message. It does not set the charset, check cancellation or touch the active count, and
    /// every exception from these handlers is swallowed, so an error handler that throws cannot
    /// start another round of reporting.
    /// </summary>
    private async Task ReportEventError(TlsHandshake.MailException ce, System.Threading.CancellationToken cancellationToken) {
      FileMailerErrorEventArgs args;
      if (OnError != null) {
        args = new FileMailerErrorEventArgs(cancellationToken);
        args._ErrorCode = ce.GetErrorCode();
        args._Description = ce.GetErrorMessage();
        try {
          foreach (AsyncEventHandler<FileMailerErrorEventArgs> handler in OnError.GetInvocationList()) {
            await InvokeHandler(() => handler(this, args));
          }
        }
        catch (System.Exception) {}
      }
    }

    #region Invoke

    /// <summary>
    /// Backing field for InvokeThrough. When it is null, handlers run inline on whatever thread
    /// fired the event.
    /// </summary>
    private System.Threading.SynchronizationContext invoker;
    
    /// <summary>
    /// If set to a valid Control, all event calls are synchronized through it.
    /// </summary>
    [Description("If set to a valid Control, all event calls are synchronized through it."), DefaultValue(null), Browsable(true)]
    public System.Threading.SynchronizationContext InvokeThrough {
      get { return invoker; }
      set { invoker = value; }
    }
    
    /// <summary>
    /// Runs one handler, posting it to the configured context when a context is set and is not the
    /// current one; otherwise the handler's Task is simply awaited.
    /// </summary>
    private async Task InvokeHandler(Func<Task> invoke) {
      // The field is read once into a local, so a concurrent change to InvokeThrough affects only
      // later handler calls.
      System.Threading.SynchronizationContext ctx = invoker;
      if (ctx != null && ctx != System.Threading.SynchronizationContext.Current) {
        // The TaskCompletionSource carries the handler's own Task out of the posted callback.
        // RunContinuationsAsynchronously stops the awaiting code from resuming inline on the
        // context's thread inside the callback.
        var posted = new System.Threading.Tasks.TaskCompletionSource<Task>(System.Threading.Tasks.TaskCreationOptions.RunContinuationsAsynchronously);
        ctx.Post(_ => {
          // A handler that throws before returning its Task is recorded as an exception on the
          // source, so the await below rethrows it to the Fire method.
          try { posted.TrySetResult(invoke()); }
          catch (System.Exception e) { posted.TrySetException(e); }
        }, null);

        // The outer await waits until the context has run the callback and produced the handler's
        // Task; the inner await waits for that handler to finish and rethrows its exception.
        await (await posted.Task);
      }
      else {
        // either no special synch context is available or
        //  we are already executing in the given context
        await invoke();
      }
    }
#endregion


    #region Properties
    
    /// <summary>
    /// Gets or sets an object that can be used to synchronize access to this component.
    /// </summary>
    [Description("Gets or sets an object that can be used to synchronize access to this component."), Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public object SyncRoot {
      // The getter returns the engine's sync root; the setter passes the value to the engine's
      // OnStateChanged2.
      get { return obj.GetSyncRoot(); }
      set { obj.OnStateChanged2(value); }
    }
    /// <summary>This property contains paths of the files to attach to the message.</summary>
    [Description("This property contains paths of the files to attach to the message."), Category("FileMailer"), Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public nsoftware.IPWorks.FileAttachmentList Attachments {
      // Every property below follows the same pattern: it forwards to one engine member and
      // rethrows an engine MailException as IPWorksException tagged with the component name. Here
      // each read builds a new list object over the engine's attachment collection.
      get {
        try {
          return new nsoftware.IPWorks.FileAttachmentList(obj.GetAttachments2(), false);
        }
        catch(TlsHandshake.MailException e) {
          throw new IPWorksException(e, "FileMailer");
        }
      }
    }
    
    /// <summary>This property is used when connecting to the mail server.</summary>
    [Description("This property is used when connecting to the mail server."), Category("FileMailer"), Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), DefaultValue(FileMailerAuthMechanisms.amUserPassword)]
    public FileMailerAuthMechanisms AuthMechanism {
      // Reads through GetTimeout6 and writes through SetTimeout7, the setter the constructor seeds
      // with 0. The int is cast to and from the enum without a range check.
      get {
        try {
          return (FileMailerAuthMechanisms)obj.GetTimeout6();
        }
        catch(TlsHandshake.MailException e) {
          throw new IPWorksException(e, "FileMailer");
        }
      }
      set {
        try {
          obj.SetTimeout7((int)value);
        }
        catch(TlsHandshake.MailException e) {
          throw new IPWorksException(e, "FileMailer");
        }
      }
    }
    
    /// <summary>This property includes a comma-separated list of addresses for blind carbon copies (optional).</summary>
    [Description("This property includes a comma-separated list of addresses for blind carbon copies (optional)."), Category("FileMailer"), Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), DefaultValue("")]
    public string BCc {
      // Reads and writes the engine's Bcc value directly; the constructor seeds it with "".
      get {
        try {
          return obj.GetBcc();
        }
        catch(TlsHandshake.MailException e) {
          throw new IPWorksException(e, "FileMailer");
        }
      }
      set {
        try {
          obj.SetBcc(value);
        }
        catch(TlsHandshake.MailException e) {
          throw new IPWorksException(e, "FileMailer");
        }
      }
    }
    
    /// <summary>This property includes a comma-separated list of addresses for carbon copies (optional).</summary>
    [Description("This property includes a comma-separated list of addresses for carbon copies (optional)."), Category("FileMailer"), Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), DefaultValue("")]
    public string Cc {
      // Passes straight through to the engine's Cc value, which the constructor seeds with "".
      get {
        try {
          return obj.GetCc();
        }
        catch(TlsHandshake.MailException e) {
          throw new IPWorksException(e, "FileMailer");
        }
      }
      set {
        try {
          obj.SetCc(value);
        }
        catch(TlsHandshake.MailException e) {
          throw new IPWorksException(e, "FileMailer");
        }
      }
    }
    
    /// <summary>Whether the component is connected.</summary>
    [Description("Whether the component is connected."), Category("FileMailer"), Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), ReadOnly(true), DefaultValue(false)]
    public bool Connected {
      // Read-only; reports the engine's IsConnected3.
      get {
        try {
          return obj.IsConnected3();
        }
        catch(TlsHandshake.MailException e) {
          throw new IPWorksException(e, "FileMailer");
        }
      }
    }
    
    /// <summary>This property includes the email address to which to send a delivery notification.</summary>
    [Description("This property includes the email address to which to send a delivery notification."), Category("FileMailer"), Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), DefaultValue("")]
    public string DeliveryNotificationTo {
      // Backed by the engine's ReturnReceiptTo value.
      get {
        try {
          return obj.GetReturnReceiptTo();
        }
        catch(TlsHandshake.MailException e) {
          throw new IPWorksException(e, "FileMailer");
        }
      }
      set {
        try {
          obj.SetReturnReceiptTo(value);
        }
        catch(TlsHandshake.MailException e) {
          throw new IPWorksException(e, "FileMailer");
        }
      }
    }
    
    /// <summary>A set of properties related to firewall access.</summary>
    [Description("A set of properties related to firewall access."), Category("FileMailer"), Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public Firewall Firewall {
      // A null firewall from the engine stays null; otherwise it is wrapped in a new Firewall
      // object on each read.
      get {
        try {
          CertificateTools.FirewallSettings ret0 = obj.GetProxy();
          return ret0 != null ? new Firewall(ret0) : null;
        }
        catch(TlsHandshake.MailException e) {
          throw new IPWorksException(e, "FileMailer");
        }
      }
      // The setter unwraps the public wrapper for the engine and passes null through unchanged.
      set {
        try {
          obj.SetProxy(value != null ? value.Unwrap() : null);
        }
        catch(TlsHandshake.MailException e) {
          throw new IPWorksException(e, "FileMailer");
        }
      }
    }
    /// <summary>
    /// Designer serialization hook: the firewall is serialized only when the getter returns
    /// non-null. The getter can throw IPWorksException here too.
    /// </summary>
    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    private bool ShouldSerializeFirewall() { return this.Firewall != null; }
    
    /// <summary>This property includes the  email address of the sender (required).</summary>
    [Description("This property includes the  email address of the sender (required)."), Category("FileMailer"), Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), DefaultValue("")]
    public string From {
      // Backed by the engine's From value, which the constructor seeds with "".
      get {
        try {
          return obj.GetFrom();
        }
        catch(TlsHandshake.MailException e) {
          throw new IPWorksException(e, "FileMailer");
        }
      }
      set {
        try {
          obj.SetFrom(value);
        }
        catch(TlsHandshake.MailException e) {
          throw new IPWorksException(e, "FileMailer");
        }
      }
    }
    /// <summary>Whether the component is ready to perform a task.</summary>
    [Description("The current status of the component."), Category("FileMailer"), Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), ReadOnly(true), DefaultValue(true)]
    public bool Idle {
      // Read-only; reports the engine's IsIdle4.
      get {
        try {
          return obj.IsIdle4();
        }
        catch(TlsHandshake.MailException e) {
          throw new IPWorksException(e, "FileMailer");
        }
      }
    }
    
    /// <summary>This property indicates the importance of the mail message (optional).</summary>
    [Description("This property indicates the importance of the mail message (optional)."), Category("FileMailer"), Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), DefaultValue(FileMailerImportances.miUnspecified)]
    public FileMailerImportances Importance {
      // The enum is cast to and from the engine's int importance, with no range check in either
      // direction.
      get {
        try {
          return (FileMailerImportances)obj.GetImportance();
        }
        catch(TlsHandshake.MailException e) {
          throw new IPWorksException(e, "FileMailer");
        }
      }
      set {
        try {
          obj.SetImportance((int)value);
        }
        catch(TlsHandshake.MailException e) {
          throw new IPWorksException(e, "FileMailer");
        }
      }
    }
    
    /// <summary>This property indicates the last reply received from the server.</summary>
    [Description("This property indicates the last reply received from the server."), Category("FileMailer"), Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), ReadOnly(true), DefaultValue("")]
    public string LastReply {
      // Read-only; returns the engine's GetResponseText.
      get {
        try {
          return obj.GetResponseText();
        }
        catch(TlsHandshake.MailException e) {
          throw new IPWorksException(e, "FileMailer");
        }
      }
    }
    
    /// <summary>The name of the local host or user-assigned IP interface through which connections are initiated or accepted.</summary>
    [Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted."), Category("FileMailer"), Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), DefaultValue("")]
    public string LocalHost {
      // Passes straight through to the engine's LocalHost value.
      get {
        try {
          return obj.GetLocalHost();
        }
        catch(TlsHandshake.MailException e) {
          throw new IPWorksException(e, "FileMailer");
        }
      }
      set {
        try {
          obj.SetLocalHost(value);
        }
        catch(TlsHandshake.MailException e) {
          throw new IPWorksException(e, "FileMailer");
        }
      }
    }
    
    /// <summary>This property includes the server port for SMTP (default 25).</summary>
    [Description("This property includes the server port for SMTP (default 25)."), Category("FileMailer"), Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), DefaultValue(25)]
    public int MailPort {
      // Reads through GetAttachmentCount and writes through SetBufferSize2.
      get {
        try {
          return obj.GetAttachmentCount();
        }
        catch(TlsHandshake.MailException e) {
          throw new IPWorksException(e, "FileMailer");
        }
      }
      set {
        try {
          obj.SetBufferSize2(value);
        }
        catch(TlsHandshake.MailException e) {
          throw new IPWorksException(e, "FileMailer");
        }
      }
    }
    
    /// <summary>This property includes the name or address of a mail server (mail relay).</summary>
    [Description("This property includes the name or address of a mail server (mail relay)."), Category("FileMailer"), Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), DefaultValue("")]
    public string MailServer {
      // Reads through GetMessageBody and writes through SetRawBody, the setter the constructor
      // seeds with "".
      get {
        try {
          return obj.GetMessageBody();
        }
        catch(TlsHandshake.MailException e) {
          throw new IPWorksException(e, "FileMailer");
        }
      }
      set {
        try {
          obj.SetRawBody(value);
        }
        catch(TlsHandshake.MailException e) {
          throw new IPWorksException(e, "FileMailer");
        }
      }
    }
    
    /// <summary>This property includes the date of the mail message (optional).</summary>
    [Description("This property includes the date of the mail message (optional)."), Category("FileMailer"), Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), DefaultValue("*")]
    public string MessageDate {
      // Backed by the engine's Date value.
      get {
        try {
          return obj.GetDate();
        }
        catch(TlsHandshake.MailException e) {
          throw new IPWorksException(e, "FileMailer");
        }
      }
      set {
        try {
          obj.SetDate(value);
        }
        catch(TlsHandshake.MailException e) {
          throw new IPWorksException(e, "FileMailer");
        }
      }
    }
    
    /// <summary>This property includes the message identifier for the message.</summary>
    [Description("This property includes the message identifier for the message."), Category("FileMailer"), Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), DefaultValue("*")]
    public string MessageId {
      // Backed by the engine's MessageId value.
      get {
        try {
          return obj.GetMessageId();
        }
        catch(TlsHandshake.MailException e) {
          throw new IPWorksException(e, "FileMailer");
        }
      }
      set {
        try {
          obj.SetMessageId(value);
        }
        catch(TlsHandshake.MailException e) {
          throw new IPWorksException(e, "FileMailer");
        }
      }
    }
    
    /// <summary>This property includes the collection of recipients of the message.</summary>
    [Description("This property includes the collection of recipients of the message."), Category("FileMailer"), Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public nsoftware.IPWorks.MessageRecipientList MessageRecipients {
      // Each read wraps the engine's recipient collection in a new MessageRecipientList.
      get {
        try {
          return new nsoftware.IPWorks.MessageRecipientList(obj.GetRecipients(), false);
        }
        catch(TlsHandshake.MailException e) {
          throw new IPWorksException(e, "FileMailer");
        }
      }
    }
    
    /// <summary>This is the full text of the message to send (without headers).</summary>
    [Description("This is the full text of the message to send (without headers)."), Category("FileMailer"), Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), DefaultValue("")]
    public string MessageText {
      // Backed by the engine's BodyString value, which the constructor seeds with "".
      get {
        try {
          return obj.GetBodyString();
        }
        catch(TlsHandshake.MailException e) {
          throw new IPWorksException(e, "FileMailer");
        }
      }
      set {
        try {
          obj.SetBodyString(value);
        }
        catch(TlsHandshake.MailException e) {
          throw new IPWorksException(e, "FileMailer");
        }
      }
    }
    
    /// <summary>The OAuth settings.</summary>
    [Description("The OAuth settings."), Category("FileMailer"), Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), ReadOnly(true)]
    public nsoftware.IPWorks.MailOAuthSettings OAuth {
      // Wraps the OAuthTokens returned by GetAttachments, or returns null when the engine returns
      // null.
      get {
        try {
          CertificateTools.OAuthTokens ret8 = obj.GetAttachments();
          return ret8 != null ? new nsoftware.IPWorks.MailOAuthSettings(ret8) : null;
        }
        catch(TlsHandshake.MailException e) {
          throw new IPWorksException(e, "FileMailer");
        }
      }
    }
    /// <summary>
    /// OAuth is never serialized by the designer.
    /// </summary>
    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    private bool ShouldSerializeOAuth() { return false; }
    
  
    /// <summary>This property includes an RFC 822-compliant string consisting of extra headers.</summary>
    [Description("This property includes an RFC 822-compliant string consisting of extra headers."), Category("FileMailer"), Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), DefaultValue("")]
    public string OtherHeaders {
      // Reads and writes the engine's BodyText value.
      get {
        try {
          return obj.GetBodyText();
        }
        catch(TlsHandshake.MailException e) {
          throw new IPWorksException(e, "FileMailer");
        }
      }
      set {
        try {
          obj.SetBodyText(value);
        }
        catch(TlsHandshake.MailException e) {
          throw new IPWorksException(e, "FileMailer");
        }
      }
    }
    
    /// <summary>This property includes a password for logon to the MailServer .</summary>
    [Description("This property includes a password for logon to the MailServer ."), Category("FileMailer"), Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), DefaultValue("")]
    public string Password {
      // Reads and writes the engine's SenderAddress value.
      get {
        try {
          return obj.GetSenderAddress();
        }
        catch(TlsHandshake.MailException e) {
          throw new IPWorksException(e, "FileMailer");
        }
      }
      set {
        try {
          obj.SetSenderAddress(value);
        }
        catch(TlsHandshake.MailException e) {
          throw new IPWorksException(e, "FileMailer");
        }
      }
    }
    
    /// <summary>This property includes the priority of the mail message (optional).</summary>
    [Description("This property includes the priority of the mail message (optional)."), Category("FileMailer"), Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), DefaultValue(FileMailerPriorities.epUnspecified)]
    public FileMailerPriorities Priority {
      // Casts the enum to and from the int used by Get/SetPriority3, which the constructor seeds
      // with 0.
      get {
        try {
          return (FileMailerPriorities)obj.GetPriority3();
        }
        catch(TlsHandshake.MailException e) {
          throw new IPWorksException(e, "FileMailer");
        }
      }
      set {
        try {
          obj.SetPriority3((int)value);
        }
        catch(TlsHandshake.MailException e) {
          throw new IPWorksException(e, "FileMailer");
        }
      }
    }
    
    /// <summary>This property includes the email address to send a read-receipt to.</summary>
    [Description("This property includes the email address to send a read-receipt to."), Category("FileMailer"), Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), DefaultValue("")]
    public string ReadReceiptTo {
      // Backed by the engine's DispositionNotifyTo value.
      get {
        try {
          return obj.GetDispositionNotifyTo();
        }
        catch(TlsHandshake.MailException e) {
          throw new IPWorksException(e, "FileMailer");
        }
      }
      set {
        try {
          obj.SetDispositionNotifyTo(value);
        }
        catch(TlsHandshake.MailException e) {
          throw new IPWorksException(e, "FileMailer");
        }
      }
    }
    
    /// <summary>This property includes a mail address to which to reply (optional).</summary>
    [Description("This property includes a mail address to which to reply (optional)."), Category("FileMailer"), Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), DefaultValue("")]
    public string ReplyTo {
      // Passes straight through to the engine's ReplyTo value.
      get {
        try {
          return obj.GetReplyTo();
        }
        catch(TlsHandshake.MailException e) {
          throw new IPWorksException(e, "FileMailer");
        }
      }
      set {
        try {
          obj.SetReplyTo(value);
        }
        catch(TlsHandshake.MailException e) {
          throw new IPWorksException(e, "FileMailer");
        }
      }
    }
    
    /// <summary>This property includes a comma-separated list of addresses for destinations (required).</summary>
    [Description("This property includes a comma-separated list of addresses for destinations (required)."), Category("FileMailer"), Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), DefaultValue("")]
    public string SendTo {
      // Backed by the engine's To value, which the constructor seeds with "".
      get {
        try {
          return obj.GetTo();
        }
        catch(TlsHandshake.MailException e) {
          throw new IPWorksException(e, "FileMailer");
        }
      }
      set {
        try {
          obj.SetTo(value);
        }
        catch(TlsHandshake.MailException e) {
          throw new IPWorksException(e, "FileMailer");
        }
      }
    }
    
    /// <summary>This property indicates the sensitivity of the mail message (optional).</summary>
    [Description("This property indicates the sensitivity of the mail message (optional)."), Category("FileMailer"), Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), DefaultValue(FileMailerSensitivities.esUnspecified)]
    public FileMailerSensitivities Sensitivity {
      // The enum is cast to and from the engine's int sensitivity, which the constructor seeds
      // with 0.
      get {
        try {
          return (FileMailerSensitivities)obj.GetSensitivity();
        }
        catch(TlsHandshake.MailException e) {
          throw new IPWorksException(e, "FileMailer");
        }
      }
      set {
        try {
          obj.SetSensitivity((int)value);
        }
        catch(TlsHandshake.MailException e) {
          throw new IPWorksException(e, "FileMailer");
        }
      }
    }
    
    /// <summary>Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.</summary>
    [Description("Instructs the component to unconditionally accept the server certificate that matches the supplied certificate."), Category("FileMailer"), Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Editor("nsoftware.async.IPWorks.CertificateUITypeEditor, nsoftware.IPWorks.Design, Version=26.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
    public Certificate SSLAcceptServerCert {
      // Reads the engine's ServerCertificate and wraps it in a new Certificate when it is
      // non-null.
      get {
        try {
          CertificateTools.Certificate2 ret24 = obj.GetServerCertificate();
          return ret24 != null ? new Certificate(ret24) : null;
        }
        catch(TlsHandshake.MailException e) {
          throw new IPWorksException(e, "FileMailer");
        }
      }
      // Unwraps the assigned certificate for the engine; null clears it.
      set {
        try {
          obj.SetServerCertificate(value != null ? value.Unwrap() : null);
        }
        catch(TlsHandshake.MailException e) {
          throw new IPWorksException(e, "FileMailer");
        }
      }
    }
    /// <summary>
    /// Serialized only when a certificate is set.
    /// </summary>
    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    private bool ShouldSerializeSSLAcceptServerCert() { return SSLAcceptServerCert != null; }
    
    /// <summary>The certificate to be used during Secure Sockets Layer (SSL) negotiation.</summary>
    [Description("The certificate to be used during Secure Sockets Layer (SSL) negotiation."), Category("FileMailer"), Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Editor("nsoftware.async.IPWorks.CertificateUITypeEditor, nsoftware.IPWorks.Design, Version=26.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
    public Certificate SSLCert {
      // Reads through GetClientCertificateBase and writes through SetClientCertificate, wrapping
      // or unwrapping non-null values.
      get {
        try {
          CertificateTools.Certificate2 ret26 = obj.GetClientCertificateBase();
          return ret26 != null ? new Certificate(ret26) : null;
        }
        catch(TlsHandshake.MailException e) {
          throw new IPWorksException(e, "FileMailer");
        }
      }
      set {
        try {
          obj.SetClientCertificate(value != null ? value.Unwrap() : null);
        }
        catch(TlsHandshake.MailException e) {
          throw new IPWorksException(e, "FileMailer");
        }
      }
    }
    /// <summary>
    /// The client certificate is serialized only when one is present.
    /// </summary>
    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    private bool ShouldSerializeSSLCert() { return SSLCert != null; }
    
    /// <summary>This property indicates whether Transport Layer Security/Secure Sockets Layer (TLS/SSL) is enabled.</summary>
    [Description("This property indicates whether Transport Layer Security/Secure Sockets Layer (TLS/SSL) is enabled."), Category("FileMailer"), Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), DefaultValue(false)]
    public bool SSLEnabled {
      // Reads through IsIpv6Enabled and writes through SetIpv6Enabled.
      get {
        try {
          return obj.IsIpv6Enabled();
        }
        catch(TlsHandshake.MailException e) {
          throw new IPWorksException(e, "FileMailer");
        }
      }
      set {
        try {
          obj.SetIpv6Enabled(value);
        }
        catch(TlsHandshake.MailException e) {
          throw new IPWorksException(e, "FileMailer");
        }
      }
    }
    
    /// <summary>The Secure Sockets Layer/Transport Layer Security (SSL/TLS) implementation to use.</summary>
    [Description("The Secure Sockets Layer/Transport Layer Security (SSL/TLS) implementation to use."), Category("FileMailer"), Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), DefaultValue(FileMailerSSLProviders.sslpAutomatic)]
    public FileMailerSSLProviders SSLProvider {
      // Casts the enum to and from the int of Get/SetSslProvider, which the constructor seeds with
      // 0.
      get {
        try {
          return (FileMailerSSLProviders)obj.GetSslProvider();
        }
        catch(TlsHandshake.MailException e) {
          throw new IPWorksException(e, "FileMailer");
        }
      }
      set {
        try {
          obj.SetSslProvider((int)value);
        }
        catch(TlsHandshake.MailException e) {
          throw new IPWorksException(e, "FileMailer");
        }
      }
    }
    
    /// <summary>The server certificate for the last established connection.</summary>
    [Description("The server certificate for the last established connection."), Category("FileMailer"), Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), ReadOnly(true)]
    public Certificate SSLServerCert {
      // Read-only; wraps the engine's GetDefaultCertificate result, or returns null.
      get {
        try {
          CertificateTools.Certificate2 ret29 = obj.GetDefaultCertificate();
          return ret29 != null ? new Certificate(ret29) : null;
        }
        catch(TlsHandshake.MailException e) {
          throw new IPWorksException(e, "FileMailer");
        }
      }
    }
    /// <summary>
    /// The server certificate is never serialized.
    /// </summary>
    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    private bool ShouldSerializeSSLServerCert() { return false; }
    
  
    /// <summary>This property determines how the component starts the Secure Sockets Layer (SSL) negotiation.</summary>
    [Description("This property determines how the component starts the Secure Sockets Layer (SSL) negotiation."), Category("FileMailer"), Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), DefaultValue(FileMailerSSLStartModes.sslNone)]
    public FileMailerSSLStartModes SSLStartMode {
      // Reads through GetIpVersion and writes through SetIpVersion, which the constructor seeds
      // with 3; both directions cast between the enum and int.
      get {
        try {
          return (FileMailerSSLStartModes)obj.GetIpVersion();
        }
        catch(TlsHandshake.MailException e) {
          throw new IPWorksException(e, "FileMailer");
        }
      }
      set {
        try {
          obj.SetIpVersion((int)value);
        }
        catch(TlsHandshake.MailException e) {
          throw new IPWorksException(e, "FileMailer");
        }
      }
    }
    
    /// <summary>This property includes the subject of the mail message (optional).</summary>
    [Description("This property includes the subject of the mail message (optional)."), Category("FileMailer"), Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), DefaultValue("")]
    public string Subject {
      // Backed by the engine's Subject value, which the constructor seeds with "".
      get {
        try {
          return obj.GetSubject();
        }
        catch(TlsHandshake.MailException e) {
          throw new IPWorksException(e, "FileMailer");
        }
      }
      set {
        try {
          obj.SetSubject(value);
        }
        catch(TlsHandshake.MailException e) {
          throw new IPWorksException(e, "FileMailer");
        }
      }
    }
    
    /// <summary>The timeout for the component.</summary>
    [Description("The timeout for the component."), Category("FileMailer"), Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), DefaultValue(60)]
    public int Timeout {
      // Reads through GetTimeout and writes through SetTimeout8, the setter the constructor seeds
      // with 60.
      get {
        try {
          return obj.GetTimeout();
        }
        catch(TlsHandshake.MailException e) {
          throw new IPWorksException(e, "FileMailer");
        }
      }
      set {
        try {
          obj.SetTimeout8(value);
        }
        catch(TlsHandshake.MailException e) {
          throw new IPWorksException(e, "FileMailer");
        }
      }
    }
    
    /// <summary>This property includes the user identifier needed to log in as in the MailServer .</summary>
    [Description("This property includes the user identifier needed to log in as in the MailServer ."), Category("FileMailer"), Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), DefaultValue("")]
    public string User {
      // Reads and writes the engine's SenderName value.
      get {
        try {
          return obj.GetSenderName();
        }
        catch(TlsHandshake.MailException e) {
          throw new IPWorksException(e, "FileMailer");
        }
      }
      set {
        try {
          obj.SetSenderName(value);
        }
        catch(TlsHandshake.MailException e) {
          throw new IPWorksException(e, "FileMailer");
        }
      }
    }
    #endregion
    #region Methods

    
    /// <summary>Adds a file to send as an attachment.</summary>
    public Task AddAttachment(string fileName) {
      // Convenience overload that runs with CancellationToken.None, so the operation cannot be
      // cancelled from outside.
      return AddAttachment(fileName, System.Threading.CancellationToken.None);
    }
    
    /// Adds a file to send as an attachment.
    public async Task AddAttachment(string fileName, System.Threading.CancellationToken cancellationToken) {
      // Every operation below runs the same steps. It throws if disposed, copies the engine to a
      // local, checks the runtime key, and waits on the shared lock. It gives the engine the token
      // only when the lock was entered, awaits one engine call, and in finally clears the token
      // and releases the key.
      if (disposed) throw new ObjectDisposedException("FileMailer");
      // The local copy keeps the rest of the call working on one engine reference.
      TlsHandshake.AsyncFileMailerEngine localObj = obj;
      if (localObj == null) throw new ObjectDisposedException("FileMailer");
      // The license check runs before the lock wait, so an unlicensed call fails without queuing
      // behind other operations.
      RTKCheck();
      // Waiting may throw if the token is cancelled. The returned flag decides whether a key is
      // acquired, whether the token is set, and what ReleaseCurrentKey is told.
      bool entered = await objLock.WaitForLockAsync(cancellationToken);
      if (entered) objLock.AcquireKey();
      try {
        // The engine sees the caller's token only when this call entered the lock.
        if (entered) localObj.SetCancellationToken(cancellationToken);
        await localObj.AddAttachmentByNameAsync((string)fileName);
        return;
      }
      catch(TlsHandshake.MailException e) {
        // A TaskCanceledException anywhere in the inner chain is rethrown as is; any other
        // MailException becomes IPWorksException. Exceptions of other types pass out unwrapped.
        CheckCancelException(e);
        throw new IPWorksException(e, "FileMailer");
      }
      
      finally {
        // Resetting the token to None stops a later call from seeing this call's cancellation.
        // After disposal the engine is not touched.
        if (entered && !disposed) {
          localObj.SetCancellationToken(System.Threading.CancellationToken.None);
        }

        // Release always runs and is given the entered flag, so a call that never entered the lock
        // does not release one it does not hold.
        objLock.ReleaseCurrentKey(entered);
      }
    }
    /// <summary>This method can be called at any time to set or retrieve a configuration setting based on its name.</summary>
    public Task<string> Config(string configurationString) {
      // Runs Config with no cancellation.
      return Config(configurationString, System.Threading.CancellationToken.None);
    }
    
    /// This method can be called at any time to set or retrieve a configuration setting based on its name.
    public async Task<string> Config(string configurationString, System.Threading.CancellationToken cancellationToken) {
      // A few exact, case-sensitive names are answered before the license check and the lock,
      // without reaching the engine. For example, "BuildInfo" returns the build string, while
      // "buildinfo" goes on to the engine.
      if (disposed) throw new ObjectDisposedException("FileMailer");
      TlsHandshake.AsyncFileMailerEngine localObj = obj;
      if (localObj == null) throw new ObjectDisposedException("FileMailer");
      // NodeID, BuildInfo, MajorVersion and LicenseInfo are the four names answered here;
      // LicenseInfo passes the current rtk, which may be null.
      if (configurationString == "NodeID") return TlsHandshake.NodeIdProvider.GetNodeId();
      if (configurationString == "BuildInfo") return "26.0.9785";
      if (configurationString == "MajorVersion") return "26";
      if (configurationString == "LicenseInfo") return TlsHandshake.LicenseHelper.GetLicenseInfo(41, typeof(FileMailer), rtk, "");
      // A setting string that, once trimmed, starts with UseFIPSCompliantAPI in any case and
      // contains '=' after its first character turns on FIPS mode before the whole string is still
      // sent to the engine. "UseFIPSCompliantAPI=true" qualifies, since '=' is at index 19, but
      // "UseFIPSCompliantAPI" alone does not. A null string skips this test and is passed to the
      // engine.
      if (configurationString != null && configurationString.Trim().StartsWith("UseFIPSCompliantAPI", System.StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0) TlsHandshake.LicenseHelper.EnableFipsMode(rtk);
      RTKCheck();
      bool entered = await objLock.WaitForLockAsync(cancellationToken);
      if (entered) objLock.AcquireKey();
      try {
        if (entered) localObj.SetCancellationToken(cancellationToken);
        // The engine's reply is returned as the result of a query or of a setting assignment.
        return await localObj.ConfigAsync((string)configurationString);
      }
      catch(TlsHandshake.MailException e) {
        CheckCancelException(e);
        throw new IPWorksException(e, "FileMailer");
      }
      
      finally {
        if (entered && !disposed) {
          localObj.SetCancellationToken(System.Threading.CancellationToken.None);
        }

        objLock.ReleaseCurrentKey(entered);
      }
    }
    /// <summary>Connects to a Mail Server (SMTP).</summary>
    public Task Connect() {
      // Runs Connect with no cancellation.
      return Connect(System.Threading.CancellationToken.None);
    }
    
    /// Connects to a Mail Server (SMTP).
    public async Task Connect(System.Threading.CancellationToken cancellationToken) {
      // Follows the shared operation pattern; the engine work is ShutdownAsync2.
      if (disposed) throw new ObjectDisposedException("FileMailer");
      TlsHandshake.AsyncFileMailerEngine localObj = obj;
      if (localObj == null) throw new ObjectDisposedException("FileMailer");
      RTKCheck();
      bool entered = await objLock.WaitForLockAsync(cancellationToken);
      if (entered) objLock.AcquireKey();
      try {
        if (entered) localObj.SetCancellationToken(cancellationToken);
        await localObj.ShutdownAsync2();
        return;
      }
      catch(TlsHandshake.MailException e) {
        CheckCancelException(e);
        throw new IPWorksException(e, "FileMailer");
      }
      
      finally {
        if (entered && !disposed) {
          localObj.SetCancellationToken(System.Threading.CancellationToken.None);
        }

        objLock.ReleaseCurrentKey(entered);
      }
    }
    /// <summary>Disconnects from the Mail Server (SMTP).</summary>
    public Task Disconnect() {
      // Runs Disconnect with no cancellation.
      return Disconnect(System.Threading.CancellationToken.None);
    }
    
    /// Disconnects from the Mail Server (SMTP).
    public async Task Disconnect(System.Threading.CancellationToken cancellationToken) {
      // Follows the shared operation pattern and awaits the engine's CloseAsync4.
      if (disposed) throw new ObjectDisposedException("FileMailer");
      TlsHandshake.AsyncFileMailerEngine localObj = obj;
      if (localObj == null) throw new ObjectDisposedException("FileMailer");
      RTKCheck();
      bool entered = await objLock.WaitForLockAsync(cancellationToken);
      if (entered) objLock.AcquireKey();
      try {
        if (entered) localObj.SetCancellationToken(cancellationToken);
        await localObj.CloseAsync4();
        return;
      }
      catch(TlsHandshake.MailException e) {
        CheckCancelException(e);
        throw new IPWorksException(e, "FileMailer");
      }
      
      finally {
        if (entered && !disposed) {
          localObj.SetCancellationToken(System.Threading.CancellationToken.None);
        }

        objLock.ReleaseCurrentKey(entered);
      }
    }
    /// <summary>Processes events from the internal message queue.</summary>
    public Task DoEvents() {
      // Runs DoEvents with no cancellation.
      return DoEvents(System.Threading.CancellationToken.None);
    }
    
    /// Processes events from the internal message queue.
    public async Task DoEvents(System.Threading.CancellationToken cancellationToken) {
      // Follows the shared operation pattern; the engine call is StopAsync.
      if (disposed) throw new ObjectDisposedException("FileMailer");
      TlsHandshake.AsyncFileMailerEngine localObj = obj;
      if (localObj == null) throw new ObjectDisposedException("FileMailer");
      RTKCheck();
      bool entered = await objLock.WaitForLockAsync(cancellationToken);
      if (entered) objLock.AcquireKey();
      try {
        if (entered) localObj.SetCancellationToken(cancellationToken);
        await localObj.StopAsync();
        return;
      }
      catch(TlsHandshake.MailException e) {
        CheckCancelException(e);
        throw new IPWorksException(e, "FileMailer");
      }
      
      finally {
        if (entered && !disposed) {
          localObj.SetCancellationToken(System.Threading.CancellationToken.None);
        }

        objLock.ReleaseCurrentKey(entered);
      }
    }
    /// <summary>Interrupts the current action.</summary>
    public Task Interrupt() {
      // Runs Interrupt with no cancellation.
      return Interrupt(System.Threading.CancellationToken.None);
    }
    
    /// Interrupts the current action.
    public async Task Interrupt(System.Threading.CancellationToken cancellationToken) {
      // Goes through the same disposal check, license check and lock wait as every other operation
      // before awaiting InterruptAsync.
      if (disposed) throw new ObjectDisposedException("FileMailer");
      TlsHandshake.AsyncFileMailerEngine localObj = obj;
      if (localObj == null) throw new ObjectDisposedException("FileMailer");
      RTKCheck();
      bool entered = await objLock.WaitForLockAsync(cancellationToken);
      if (entered) objLock.AcquireKey();
      try {
        if (entered) localObj.SetCancellationToken(cancellationToken);
        await localObj.InterruptAsync();
        return;
      }
      catch(TlsHandshake.MailException e) {
        CheckCancelException(e);
        throw new IPWorksException(e, "FileMailer");
      }
      
      finally {
        if (entered && !disposed) {
          localObj.SetCancellationToken(System.Threading.CancellationToken.None);
        }

        objLock.ReleaseCurrentKey(entered);
      }
    }
    /// <summary>Processes all messages in the specified directory.</summary>
    public Task ProcessQueue(string queueDir) {
      // Runs ProcessQueue with no cancellation.
      return ProcessQueue(queueDir, System.Threading.CancellationToken.None);
    }
    
    /// Processes all messages in the specified directory.
    public async Task ProcessQueue(string queueDir, System.Threading.CancellationToken cancellationToken) {
      // Passes the queue directory to the engine's ExpectReplyAsync under the shared lock.
      if (disposed) throw new ObjectDisposedException("FileMailer");
      TlsHandshake.AsyncFileMailerEngine localObj = obj;
      if (localObj == null) throw new ObjectDisposedException("FileMailer");
      RTKCheck();
      bool entered = await objLock.WaitForLockAsync(cancellationToken);
      if (entered) objLock.AcquireKey();
      try {
        if (entered) localObj.SetCancellationToken(cancellationToken);
        await localObj.ExpectReplyAsync((string)queueDir);
        return;
      }
      catch(TlsHandshake.MailException e) {
        CheckCancelException(e);
        throw new IPWorksException(e, "FileMailer");
      }
      
      finally {
        if (entered && !disposed) {
          localObj.SetCancellationToken(System.Threading.CancellationToken.None);
        }

        objLock.ReleaseCurrentKey(entered);
      }
    }
    /// <summary>Creates a message in the queue from the current message settings.</summary>
    public Task<string> Queue(string queueDir) {
      // Runs Queue with no cancellation and returns the engine's string result.
      return Queue(queueDir, System.Threading.CancellationToken.None);
    }
    
    /// Creates a message in the queue from the current message settings.
    public async Task<string> Queue(string queueDir, System.Threading.CancellationToken cancellationToken) {
      // Awaits EncodeAsync with the queue directory and returns the string it produces.
      if (disposed) throw new ObjectDisposedException("FileMailer");
      TlsHandshake.AsyncFileMailerEngine localObj = obj;
      if (localObj == null) throw new ObjectDisposedException("FileMailer");
      RTKCheck();
      bool entered = await objLock.WaitForLockAsync(cancellationToken);
      if (entered) objLock.AcquireKey();
      try {
        if (entered) localObj.SetCancellationToken(cancellationToken);
        return await localObj.EncodeAsync((string)queueDir);
      }
      catch(TlsHandshake.MailException e) {
        CheckCancelException(e);
        throw new IPWorksException(e, "FileMailer");
      }
      
      finally {
        if (entered && !disposed) {
          localObj.SetCancellationToken(System.Threading.CancellationToken.None);
        }

        objLock.ReleaseCurrentKey(entered);
      }
    }
    /// <summary>Resets the state of the component.</summary>
    public Task Reset() {
      // Runs Reset with no cancellation.
      return Reset(System.Threading.CancellationToken.None);
    }
    
    /// Resets the state of the component.
    public async Task Reset(System.Threading.CancellationToken cancellationToken) {
      // Follows the shared operation pattern; the engine call is ConnectAsync.
      if (disposed) throw new ObjectDisposedException("FileMailer");
      TlsHandshake.AsyncFileMailerEngine localObj = obj;
      if (localObj == null) throw new ObjectDisposedException("FileMailer");
      RTKCheck();
      bool entered = await objLock.WaitForLockAsync(cancellationToken);
      if (entered) objLock.AcquireKey();
      try {
        if (entered) localObj.SetCancellationToken(cancellationToken);
        await localObj.ConnectAsync();
        return;
      }
      catch(TlsHandshake.MailException e) {
        CheckCancelException(e);
        throw new IPWorksException(e, "FileMailer");
      }
      
      finally {
        if (entered && !disposed) {
          localObj.SetCancellationToken(System.Threading.CancellationToken.None);
        }

        objLock.ReleaseCurrentKey(entered);
      }
    }
    /// <summary>Resets all headers to their default value.</summary>
    public Task ResetHeaders() {
      // Runs ResetHeaders with no cancellation.
      return ResetHeaders(System.Threading.CancellationToken.None);
    }
    
    /// Resets all headers to their default value.
    public async Task ResetHeaders(System.Threading.CancellationToken cancellationToken) {
      // Follows the shared operation pattern and awaits the engine's FlushAsync4.
      if (disposed) throw new ObjectDisposedException("FileMailer");
      TlsHandshake.AsyncFileMailerEngine localObj = obj;
      if (localObj == null) throw new ObjectDisposedException("FileMailer");
      RTKCheck();
      bool entered = await objLock.WaitForLockAsync(cancellationToken);
      if (entered) objLock.AcquireKey();
      try {
        if (entered) localObj.SetCancellationToken(cancellationToken);
        await localObj.FlushAsync4();
        return;
      }
      catch(TlsHandshake.MailException e) {
        CheckCancelException(e);
        throw new IPWorksException(e, "FileMailer");
      }
      
      finally {
        if (entered && !disposed) {
          localObj.SetCancellationToken(System.Threading.CancellationToken.None);
        }

        objLock.ReleaseCurrentKey(entered);
      }
    }
    /// <summary>Sends a message to the recipients specified in the SendTo input property, as well as the Cc and BCc recipients.</summary>
    public Task Send() {
      // Runs Send with no cancellation.
      return Send(System.Threading.CancellationToken.None);
    }
    
    /// Sends a message to the recipients specified in the SendTo input property, as well as the Cc and BCc recipients.
    public async Task Send(System.Threading.CancellationToken cancellationToken) {
      // Awaits the engine's SendMessageAsync under the shared lock. Events fired during the send
      // run their handlers through the Fire methods above.
      if (disposed) throw new ObjectDisposedException("FileMailer");
      TlsHandshake.AsyncFileMailerEngine localObj = obj;
      if (localObj == null) throw new ObjectDisposedException("FileMailer");
      RTKCheck();
      bool entered = await objLock.WaitForLockAsync(cancellationToken);
      if (entered) objLock.AcquireKey();
      try {
        if (entered) localObj.SetCancellationToken(cancellationToken);
        await localObj.SendMessageAsync();
        return;
      }
      catch(TlsHandshake.MailException e) {
        CheckCancelException(e);
        throw new IPWorksException(e, "FileMailer");
      }
      
      finally {
        if (entered && !disposed) {
          localObj.SetCancellationToken(System.Threading.CancellationToken.None);
        }

        objLock.ReleaseCurrentKey(entered);
      }
    }
    /// <summary>Sends a custom command to the server.</summary>
    public Task SendCommand(string command) {
      // Runs SendCommand with no cancellation.
      return SendCommand(command, System.Threading.CancellationToken.None);
    }
    
    /// Sends a custom command to the server.
    public async Task SendCommand(string command, System.Threading.CancellationToken cancellationToken) {
      // Passes the command text unchanged to the engine's SendRcptAsync.
      if (disposed) throw new ObjectDisposedException("FileMailer");
      TlsHandshake.AsyncFileMailerEngine localObj = obj;
      if (localObj == null) throw new ObjectDisposedException("FileMailer");
      RTKCheck();
      bool entered = await objLock.WaitForLockAsync(cancellationToken);
      if (entered) objLock.AcquireKey();
      try {
        if (entered) localObj.SetCancellationToken(cancellationToken);
        await localObj.SendRcptAsync((string)command);
        return;
      }
      catch(TlsHandshake.MailException e) {
        CheckCancelException(e);
        throw new IPWorksException(e, "FileMailer");
      }
      
      finally {
        if (entered && !disposed) {
          localObj.SetCancellationToken(System.Threading.CancellationToken.None);
        }

        objLock.ReleaseCurrentKey(entered);
      }
    }
    /// <summary>Sets an alternate source for the message being sent.</summary>
    public Task SetMessageStream(System.IO.Stream messageStream) {
      // Runs SetMessageStream with no cancellation.
      return SetMessageStream(messageStream, System.Threading.CancellationToken.None);
    }
    
    /// Sets an alternate source for the message being sent.
    public async Task SetMessageStream(System.IO.Stream messageStream, System.Threading.CancellationToken cancellationToken) {
      // Wraps the caller's stream with Common.StreamAdapter.Wrap and awaits SendStreamAsync with
      // the wrapped stream.
      if (disposed) throw new ObjectDisposedException("FileMailer");
      TlsHandshake.AsyncFileMailerEngine localObj = obj;
      if (localObj == null) throw new ObjectDisposedException("FileMailer");
      RTKCheck();
      bool entered = await objLock.WaitForLockAsync(cancellationToken);
      if (entered) objLock.AcquireKey();
      try {
        if (entered) localObj.SetCancellationToken(cancellationToken);
        await localObj.SendStreamAsync(Common.StreamAdapter.Wrap(messageStream));
        return;
      }
      catch(TlsHandshake.MailException e) {
        CheckCancelException(e);
        throw new IPWorksException(e, "FileMailer");
      }
      
      finally {
        if (entered && !disposed) {
          localObj.SetCancellationToken(System.Threading.CancellationToken.None);
        }

        objLock.ReleaseCurrentKey(entered);
      }
    }
    #endregion

  }
}
