/*
 * Exposes an IMAP session object from the aliased library namespace as a designer-aware Component.
 * The constructor builds the session, gives it this instance and a shared lock, seeds its starting
 * values, and then runs one of three license paths. After that, properties and methods forward to
 * the session. Public but editor-hidden Fire* methods raise the events. Each one builds an
 * event-args object and runs the handlers either directly or through an optional
 * SynchronizationContext, blocking until they finish. Handler exceptions are sent to OnError and
 * stored on the session instead of escaping. The rtk field and the rtk_pass flag control the key
 * check that every public method runs first.
 */
using _ip = FtpClient;
 
using System;
using System.ComponentModel;
 
#pragma warning disable 1591

namespace nsoftware.GardeLia {
/// <summary>
/// The component surface is a thin wrapper: every property and method forwards to the session
/// object, and the library's internal exception type is converted to GardeLiaImapException at
/// this boundary.
/// </summary>
[DefaultEvent("OnTransfer")]
[LicenseProvider(typeof(ImapExtraValues))]
public class Imap : System.ComponentModel.Component, _ip.IComponentHost, _ip.IComponentControl{

  //instantiate the .NET component
  private _ip.ImapSession obj;

  /// <summary>
  /// Lock object created once in the constructor and handed to the session. InvokeEvent holds it
  /// for the whole time a marshalled handler runs, so it must never be replaced after construction.
  /// </summary>
  private object syncObj;

  /// <summary>
  /// Runtime key. It is set by the constructor overloads that take a key or by the RuntimeLicense
  /// setter, and read by RTKCheck, RuntimeLicense and Config. Null means no key was supplied, which
  /// sends the constructor down a LicenseManager path instead.
  /// </summary>
  private string rtk;

  /// <summary>
  /// Static so every instance locks and unlocks the LicenseManager context with the same object.
  /// LicenseManager.UnlockContext only succeeds with the object that was passed to LockContext.
  /// </summary>
  private static readonly object licenseManagerLock = new object();

  /// <summary>
  /// Returned first by GetHttpContext when it is not null. When null, the lookup falls through to
  /// GetHttpContextBase.
  /// </summary>
  private static object httpCtx = null;

  /// <summary>
  /// Used only by the constructor to choose a license path. Any exception during the lookup yields
  /// null, so that choice can never throw here; a null result leads to the plain
  /// LicenseManager.Validate branch.
  /// </summary>
  private static object GetHttpContext()
  {
    try {
        // The null-coalescing operator calls GetHttpContextBase only when httpCtx is null.
        return httpCtx ?? GetHttpContextBase();
    }
    catch
    {
      // Swallowing here keeps license-path selection from aborting construction.
      return null;
    }
  }

  /// <summary>
  /// Returns null as shown, so GetHttpContext's result comes from httpCtx alone.
  /// </summary>
  private static object GetHttpContextBase() {
    return null;
  }

  //constructors
  public Imap()
    : this(null, null) {}

  /// <summary>
  /// Passing a key makes the main constructor store it and call RTKCheck at once. Any exception
  /// from that check escapes the constructor instead of waiting for the first method call.
  /// </summary>
  public Imap(string rtk)
    : this(null, rtk) { }

  /// <summary>
  /// Designer overload: the container adopts the component, and with no key the constructor
  /// validates through LicenseManager.
  /// </summary>
  public Imap(System.ComponentModel.IContainer container)
    : this(container, null) {}

  /// <summary>
  /// License object returned by LicenseManager.Validate on the plain branch. MyDispose disposes and
  /// clears it. It stays null when a key was passed or the HTTP-context branch ran, because neither
  /// path keeps a License.
  /// </summary>
  private System.ComponentModel.License lob = null;

  /// <summary>
  /// Becomes true only after LicenseHelper2.F returns without throwing, and is never reset. Once
  /// one check passes, later RTKCheck calls on this instance skip the helper, even if
  /// RuntimeLicense changes afterwards.
  /// </summary>
  private bool rtk_pass = false;

  public Imap(System.ComponentModel.IContainer container, string rtk){
    // Registering with the container first means disposing the container will also dispose this
    // component and, through MyDispose, the session.
    if (container != null) container.Add(this);

    // Session setup is wrapped so that an EngineException2 from any of these calls stops the
    // remaining calls but does not stop construction. The license branch below still runs either
    // way.
    try {
      syncObj = new object();
      // The session receives this instance and the shared lock. InvokeEvent later locks that same
      // object while a marshalled handler runs.
      obj = new _ip.ImapSession(this, syncObj);

      obj.EU("GardeLia");
      obj.vv("8648");

      // Several of these calls are the same ones public setters make. AuthMechanism's setter calls
      // mW, SSLProvider's calls XV, SSLStartMode's calls Xa, Timeout's calls nU and LocalFile's
      // calls pH. These lines therefore give those properties their starting values of 0, 0, 0, 60
      // and an empty string.
      obj.mW(0);
      obj.SetAutoDecodeParts(false);
      obj.pH("");
      // "Inbox" matches the Mailbox property's DefaultValue attribute, so the designer sees a
      // fresh component as unchanged and writes no code for it.
      obj.SetMailbox("Inbox");
      obj.SetHost("");
      obj.SetMessageSet("");
      obj.SetOverwrite(false);
      obj.SetPassword("");
      obj.SetSortCriteria("");
      obj.XV(0);
      obj.Xa(0);
      // Same value as Timeout's DefaultValue(60), keeping the runtime start value and the designer
      // default in step.
      obj.nU(60);
      obj.SetUser("");
    }
    catch (_ip.EngineException2) {
    }

    // Exactly one of three license paths runs. An explicit key is checked by RTKCheck. An
    // available HTTP context at runtime uses a temporary runtime LicenseContext. Every other case
    // calls LicenseManager.Validate normally and keeps the result in lob.
    if(rtk != null) { 
          this.rtk = rtk;
          // Sets rtk_pass on success, so the first method call later skips the helper. An
          // exception here leaves the object unconstructed from the caller's view.
          RTKCheck(); 
      }
      else if(GetHttpContext() != null && System.ComponentModel.LicenseManager.CurrentContext.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime) 
      { 
          // Locking on the LicenseManager type object makes this swap-validate-restore sequence
          // run one thread at a time against any other code that locks the same type.
          lock (typeof(System.ComponentModel.LicenseManager)) { 
              // The saved context is restored in the finally block, so process-wide licensing
              // state is left as it was found.
              System.ComponentModel.LicenseContext lctx = System.ComponentModel.LicenseManager.CurrentContext; 
              try { 
                // Validate below runs against this runtime context instead of whatever context was
                // current.
                System.ComponentModel.LicenseManager.CurrentContext = new _ip.RuntimeLicenseContext();
                // While locked, other code cannot replace LicenseManager.CurrentContext until
                // UnlockContext is called with the same static object.
                System.ComponentModel.LicenseManager.LockContext(licenseManagerLock); 
                // The License returned here is discarded, and any failure is swallowed by the
                // empty catch, so construction always continues on this branch.
                System.ComponentModel.LicenseManager.Validate(typeof(Imap), this); 
              }
              catch(Exception) { } 
              finally { 
                  // Unlocking must come before the restore on the next line. The
                  // LicenseManager.CurrentContext setter throws while the context is locked, so
                  // the reverse order would leave the runtime context installed.
                  System.ComponentModel.LicenseManager.UnlockContext(licenseManagerLock); 
                  // Puts the caller's original LicenseContext back even when Validate threw.
                  System.ComponentModel.LicenseManager.CurrentContext = lctx; 
              }
          }
      }
      else
      { 
          // LicenseManager.Validate throws a LicenseException when no valid license is found, and
          // that exception leaves the constructor. On success the License is kept for disposal.
          lob = System.ComponentModel.LicenseManager.Validate(typeof(Imap), this); 
      }
  }

  /// <summary>
  /// Shown in the property grid with its name in parentheses. The editor attribute gives it a
  /// custom UI. The getter returns a fixed string and the setter discards its value, so edits have
  /// no effect.
  /// </summary>
  [Description("Information about the component. Click to visit the product web page.")]
  [DefaultValue("GardeLia 2022 - www.vendor.example")]
  [ParenthesizePropertyName(true)]
  [Editor("nsoftware.GardeLia.AboutImapTypeEditor, nsoftware.GardeLia.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
  public string About {
    get { return "GardeLia 2022 [Build 8648]"; }
    // The empty setter lets the property grid treat About as editable without storing anything.
    set {  }
  }

  /// <summary>
  /// Hidden from the property grid but serialized as content.
  /// </summary>
  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [DefaultValue("")]
  [Category("IMAP")]
  [Description("Runtime license key (derived automatically from the development license).")]
  public string RuntimeLicense {
      // Returns a non-empty rtk at once. Otherwise it asks LicenseHelper2.d for a key, caches the
      // result in rtk, and never returns null. For example, rtk null with d throwing gives "", and
      // rtk null with d returning a string stores and returns that string.
      get {
          if (rtk != null && rtk.Length > 0) return rtk; 
          // sc is only a required ref argument; its value is not used afterwards. Exceptions are
          // swallowed so reading the property never throws.
          try {int sc = 0; rtk = _ip.LicenseHelper2.d(31, typeof(Imap), ref sc); }catch(Exception){}
          return rtk == null ? "" : rtk;
      }
      // Null or empty values are ignored, and the literal "-" clears the key. For example, "ABC"
      // stores "ABC", "" keeps the previous key, and "-" first stores "-" and then resets rtk to
      // null on the next line.
      set { 
          if (value != null && value.Length > 0)
          	{ rtk = value;}
          if (value == "-") rtk = null;
      }
  }

  /// <summary>
  /// Runs before every public method call and before most Config queries. It is idempotent once
  /// passed.
  /// </summary>
  private void RTKCheck() {
    if (!rtk_pass) {
      // If F throws, rtk_pass stays false, so the next method call repeats the check.
      _ip.LicenseHelper2.F(31, typeof(Imap), rtk);
      // Set only after F returned, so a failed check is never recorded as passed.
      rtk_pass = true;
    }
  }

  /// <summary>
  /// Releases the validated License first, then disposes the session. Clearing lob keeps a second
  /// call from disposing the License again.
  /// </summary>
  private void MyDispose() {
    if (lob != null){
      lob.Dispose();
      lob = null;
    }

    // The session is disposed whatever the disposing flag is, because Dispose(bool) calls this
    // unconditionally.
    if (obj != null) 
      obj.Dispose();
  }

  /// <summary>
  /// The try/finally makes base.Dispose run even when MyDispose throws, so Component still does its
  /// own cleanup, such as removing itself from its container.
  /// </summary>
  protected override void Dispose(bool disposing)
  {
    try {
      MyDispose();
    }
    finally {
      base.Dispose(disposing);
    }
  }


    #region Events

    
    /// <summary>
    /// Every event below follows the same delegate-plus-Fire pattern. A handler gets this component
    /// as sender and a freshly built args object for each raise.
    /// </summary>
    public delegate void OnConnectionStatusHandler(object sender, ImapConnectionStatusEventArgs e);

    [Description("This event is fired to indicate changes in the connection state.")]
    public event OnConnectionStatusHandler OnConnectionStatus;

    /// <summary>
    /// Hidden from code completion because it is a raise point, not part of normal use. Nothing is
    /// allocated when no handler is attached. Handlers run directly, or through InvokeEvent when
    /// InvokeThrough is set to a context other than the current one. Any handler exception is
    /// caught and never reaches the code that raised the event.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireConnectionStatus(String connectionEvent, int statusCode, String description)
    {
      // This null check lets the method skip building arguments entirely when nobody listens.
      if (OnConnectionStatus != null) {
        ImapConnectionStatusEventArgs e = new ImapConnectionStatusEventArgs();
        // Charset is read from the session's pH() on every raise, so it reflects the session's
        // state at the moment the event fires.
        e.Charset = obj.pH();
        e._ConnectionEvent = connectionEvent;
        e._StatusCode = statusCode;
        e._Description = description;

        try {
          // The direct call is used when no context is set or when the current thread is already
          // in that context. Posting to the same context and then blocking in InvokeEvent would
          // wait for work that cannot run until the wait ends.
          if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
            InvokeEvent(OnConnectionStatus, e);
          } else
            OnConnectionStatus(this, e);
        }
        catch (Exception ex) {
          // The handler's exception becomes the inner exception, with code -1 and a message naming
          // the event. For example, an ArgumentException("x") becomes "An unhandled error occurred
          // in the ConnectionStatus event handler: x".
          _ip.EngineException2 ce = new _ip.EngineException2(ex, -1, "An unhandled error occurred in the ConnectionStatus event handler: " + ex.Message);
          // Raises OnError with the wrapped error on the current thread. The application therefore
          // hears about the failure even though the exception goes no further.
          ReportEventError(ce);
          // The session also keeps the error, so handler failures are recorded on the session
          // object as well as reported.
          obj.StoreEventError(ce);
        }
      }
    }

    
    /// <summary>
    /// Same raise pattern as ConnectionStatus. The only payload is the transfer direction as an
    /// int.
    /// </summary>
    public delegate void OnEndTransferHandler(object sender, ImapEndTransferEventArgs e);

    [Description("This event is fired when the message or the part data finishes transferring.")]
    public event OnEndTransferHandler OnEndTransfer;

    /// <summary>
    /// Hidden raise point for OnEndTransfer. Handler exceptions are wrapped, reported through
    /// OnError and stored on the session.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireEndTransfer(int direction)
    {
      // Nothing is built or dispatched without a subscriber.
      if (OnEndTransfer != null) {
        ImapEndTransferEventArgs e = new ImapEndTransferEventArgs();
        e.Charset = obj.pH();
        e._Direction = direction;

        try {
          // Marshals only when a different context is set; otherwise the handler runs on the
          // calling thread.
          if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
            InvokeEvent(OnEndTransfer, e);
          } else
            OnEndTransfer(this, e);
        }
        catch (Exception ex) {
          // The wrapped error always has code -1, whatever the handler threw.
          _ip.EngineException2 ce = new _ip.EngineException2(ex, -1, "An unhandled error occurred in the EndTransfer event handler: " + ex.Message);
          ReportEventError(ce);
          obj.StoreEventError(ce);
        }
      }
    }

    
    /// <summary>
    /// Delegate for OnError, which also receives the handler-failure reports built by
    /// ReportEventError.
    /// </summary>
    public delegate void OnErrorHandler(object sender, ImapErrorEventArgs e);

    [Description("Information about errors during data delivery.")]
    public event OnErrorHandler OnError;

    /// <summary>
    /// Unlike the other Fire methods, this one does not call ReportEventError on failure. Doing so
    /// would raise OnError again from the handler that just threw, so the error is only stored on
    /// the session.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireError(int errorCode, String description)
    {
      if (OnError != null) {
        // Charset is filled here but not in ReportEventError's args. Handlers may see it empty
        // when an error comes from another event's handler.
        ImapErrorEventArgs e = new ImapErrorEventArgs();
        e.Charset = obj.pH();
        e._ErrorCode = errorCode;
        e._Description = description;

        try {
          // An exception thrown by an OnError handler on the context thread is rethrown on this
          // thread by InvokeEvent and caught below.
          if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
            InvokeEvent(OnError, e);
          } else
            OnError(this, e);
        }
        catch (Exception ex) {
          _ip.EngineException2 ce = new _ip.EngineException2(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
          // Storing only on the session ends the error chain here.
          obj.StoreEventError(ce);
        }
      }
    }

    
    /// <summary>
    /// Raised once per header line. Field and Value are passed through unchanged.
    /// </summary>
    public delegate void OnHeaderHandler(object sender, ImapHeaderEventArgs e);

    [Description("This event is fired every time a header line comes in.")]
    public event OnHeaderHandler OnHeader;

    /// <summary>
    /// Same dispatch and error handling as the other events. A handler that throws on one header
    /// line does not stop the caller from raising the next one.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireHeader(String field, String value)
    {
      if (OnHeader != null) {
        ImapHeaderEventArgs e = new ImapHeaderEventArgs();
        e.Charset = obj.pH();
        e._Field = field;
        e._Value = value;

        // Each header line pays for a marshalled, blocking handoff whenever InvokeThrough points
        // at another context.
        try {
          if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
            InvokeEvent(OnHeader, e);
          } else
            OnHeader(this, e);
        }
        catch (Exception ex) {
          _ip.EngineException2 ce = new _ip.EngineException2(ex, -1, "An unhandled error occurred in the Header event handler: " + ex.Message);
          ReportEventError(ce);
          obj.StoreEventError(ce);
        }
      }
    }

    
    /// <summary>
    /// The Cancel flag in these args is two-way: the caller reads back whatever the handler leaves
    /// in it.
    /// </summary>
    public delegate void OnIdleInfoHandler(object sender, ImapIdleInfoEventArgs e);

    [Description("This event fires whenever responses from the server are received while idling.")]
    public event OnIdleInfoHandler OnIdleInfo;

    /// <summary>
    /// cancel is a one-element array used as an in/out flag. Index 0 goes in as e.Cancel, and the
    /// handler's final value is copied back. For example, cancel[0]=false and a handler setting
    /// Cancel=true leaves cancel[0]=true.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireIdleInfo(String message, bool[] cancel)
    {
      if (OnIdleInfo != null) {
        ImapIdleInfoEventArgs e = new ImapIdleInfoEventArgs();
        e.Charset = obj.pH();
        e._Message = message;
        // Only element 0 is read, so callers must pass an array of length one or more; an empty
        // array throws IndexOutOfRangeException here.
        e._Cancel = cancel[0];

        try {
          // When marshalled, InvokeEvent blocks until the handler finishes. The write-back below
          // therefore sees the handler's final Cancel value.
          if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
            InvokeEvent(OnIdleInfo, e);
          } else
            OnIdleInfo(this, e);
        }
        catch (Exception ex) {
          _ip.EngineException2 ce = new _ip.EngineException2(ex, -1, "An unhandled error occurred in the IdleInfo event handler: " + ex.Message);
          ReportEventError(ce);
          obj.StoreEventError(ce);
        }
        // Runs after the try/catch, so a value the handler set before throwing is still returned
        // to the caller.
        cancel[0] = e._Cancel;
      }
    }

    
    /// <summary>
    /// Raised once for each access-rights entry, carrying mailbox, user and rights strings.
    /// </summary>
    public delegate void OnMailboxACLHandler(object sender, ImapMailboxACLEventArgs e);

    [Description("This event fires for each set of access control rights returned by the server.")]
    public event OnMailboxACLHandler OnMailboxACL;

    /// <summary>
    /// Same guarded, possibly marshalled dispatch as the other events. A failing handler is
    /// reported to OnError and stored on the session.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireMailboxACL(String mailbox, String user, String rights)
    {
      if (OnMailboxACL != null) {
        ImapMailboxACLEventArgs e = new ImapMailboxACLEventArgs();
        e.Charset = obj.pH();
        e._Mailbox = mailbox;
        e._User = user;
        e._Rights = rights;

        // Marshalled handlers run while InvokeEvent holds the shared syncObj lock.
        try {
          if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
            InvokeEvent(OnMailboxACL, e);
          } else
            OnMailboxACL(this, e);
        }
        catch (Exception ex) {
          _ip.EngineException2 ce = new _ip.EngineException2(ex, -1, "An unhandled error occurred in the MailboxACL event handler: " + ex.Message);
          ReportEventError(ce);
          obj.StoreEventError(ce);
        }
      }
    }

    
    /// <summary>
    /// Raised once for each mailbox entry, with its name, hierarchy separator and flags text.
    /// </summary>
    public delegate void OnMailboxListHandler(object sender, ImapMailboxListEventArgs e);

    [Description("This event fires for each mailbox received through the ListMailboxes and ListSubscribedMailboxes methods.")]
    public event OnMailboxListHandler OnMailboxList;

    /// <summary>
    /// Each call allocates a new args object, so handlers may keep a reference without it being
    /// overwritten by the next entry.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireMailboxList(String mailbox, String separator, String flags)
    {
      if (OnMailboxList != null) {
        ImapMailboxListEventArgs e = new ImapMailboxListEventArgs();
        e.Charset = obj.pH();
        e._Mailbox = mailbox;
        e._Separator = separator;
        e._Flags = flags;

        // Same context check as every other Fire method. With no InvokeThrough set, the handler
        // runs on the thread that raised the event.
        try {
          if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
            InvokeEvent(OnMailboxList, e);
          } else
            OnMailboxList(this, e);
        }
        catch (Exception ex) {
          _ip.EngineException2 ce = new _ip.EngineException2(ex, -1, "An unhandled error occurred in the MailboxList event handler: " + ex.Message);
          ReportEventError(ce);
          obj.StoreEventError(ce);
        }
      }
    }

    
    /// <summary>
    /// Per-message summary event. Size is a long, so sizes above int.MaxValue fit.
    /// </summary>
    public delegate void OnMessageInfoHandler(object sender, ImapMessageInfoEventArgs e);

    [Description("This event is fired with information for the messages retrieved by the server.")]
    public event OnMessageInfoHandler OnMessageInfo;

    /// <summary>
    /// All six values are copied into the args before any handler runs. A thrown handler is wrapped
    /// as code -1 and reported to OnError.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireMessageInfo(String messageId, String subject, String messageDate, String from, String flags, long size)
    {
      if (OnMessageInfo != null) {
        ImapMessageInfoEventArgs e = new ImapMessageInfoEventArgs();
        e.Charset = obj.pH();
        e._MessageId = messageId;
        e._Subject = subject;
        e._MessageDate = messageDate;
        e._From = from;
        e._Flags = flags;
        e._Size = size;

        // Handler errors here do not reach the caller that raised the event; they go through
        // ReportEventError and StoreEventError.
        try {
          if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
            InvokeEvent(OnMessageInfo, e);
          } else
            OnMessageInfo(this, e);
        }
        catch (Exception ex) {
          _ip.EngineException2 ce = new _ip.EngineException2(ex, -1, "An unhandled error occurred in the MessageInfo event handler: " + ex.Message);
          ReportEventError(ce);
          obj.StoreEventError(ce);
        }
      }
    }

    
    /// <summary>
    /// Per-part event with nine descriptive values, including a long size.
    /// </summary>
    public delegate void OnMessagePartHandler(object sender, ImapMessagePartEventArgs e);

    [Description("This event is fired for each message part when FetchMessageInfo is called.")]
    public event OnMessagePartHandler OnMessagePart;

    /// <summary>
    /// Copies every part attribute into a new args object, then dispatches with the same context
    /// check and error wrapping as the other events.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireMessagePart(String partId, long size, String contentType, String filename, String contentEncoding, String parameters, String multipartMode, String contentId, String contentDisposition)
    {
      if (OnMessagePart != null) {
        ImapMessagePartEventArgs e = new ImapMessagePartEventArgs();
        e.Charset = obj.pH();
        e._PartId = partId;
        e._Size = size;
        e._ContentType = contentType;
        e._Filename = filename;
        e._ContentEncoding = contentEncoding;
        e._Parameters = parameters;
        e._MultipartMode = multipartMode;
        e._ContentId = contentId;
        e._ContentDisposition = contentDisposition;

        // A handler failure for one part does not stop the caller from raising the next one.
        try {
          if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
            InvokeEvent(OnMessagePart, e);
          } else
            OnMessagePart(this, e);
        }
        catch (Exception ex) {
          _ip.EngineException2 ce = new _ip.EngineException2(ex, -1, "An unhandled error occurred in the MessagePart event handler: " + ex.Message);
          ReportEventError(ce);
          obj.StoreEventError(ce);
        }
      }
    }

    
    /// <summary>
    /// Protocol-trace event: direction as an int plus the message text.
    /// </summary>
    public delegate void OnPITrailHandler(object sender, ImapPITrailEventArgs e);

    [Description("This event traces the commands sent to the mail server, and the respective replies.")]
    public event OnPITrailHandler OnPITrail;

    /// <summary>
    /// Same raise pattern as the others. With InvokeThrough set, every traced line is a blocking
    /// cross-thread handoff.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FirePITrail(int direction, String message)
    {
      if (OnPITrail != null) {
        ImapPITrailEventArgs e = new ImapPITrailEventArgs();
        e.Charset = obj.pH();
        e._Direction = direction;
        e._Message = message;

        // Same direct-or-marshalled choice as the other Fire methods.
        try {
          if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
            InvokeEvent(OnPITrail, e);
          } else
            OnPITrail(this, e);
        }
        catch (Exception ex) {
          _ip.EngineException2 ce = new _ip.EngineException2(ex, -1, "An unhandled error occurred in the PITrail event handler: " + ex.Message);
          ReportEventError(ce);
          obj.StoreEventError(ce);
        }
      }
    }

    
    /// <summary>
    /// The Accept flag in these args is two-way and decides what the caller reads back after the
    /// handlers run.
    /// </summary>
    public delegate void OnSSLServerAuthenticationHandler(object sender, ImapSSLServerAuthenticationEventArgs e);

    [Description("Fired after the server presents its certificate to the client.")]
    public event OnSSLServerAuthenticationHandler OnSSLServerAuthentication;

    /// <summary>
    /// accept is a one-element in/out array, like cancel in FireIdleInfo. Index 0 seeds e.Accept
    /// and receives the handler's final value. For example, accept[0]=false and a handler setting
    /// Accept=true returns true.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireSSLServerAuthentication(byte[] certEncoded, String certSubject, String certIssuer, String status, bool[] accept)
    {
      if (OnSSLServerAuthentication != null) {
        ImapSSLServerAuthenticationEventArgs e = new ImapSSLServerAuthenticationEventArgs();
        e.Charset = obj.pH();
        // The encoded certificate array is handed to the args by reference, not copied here.
        e._CertEncodedB = certEncoded;
        e._CertSubject = certSubject;
        e._CertIssuer = certIssuer;
        e._Status = status;
        // Only element 0 is read, so an empty array throws IndexOutOfRangeException.
        e._Accept = accept[0];

        try {
          if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
            InvokeEvent(OnSSLServerAuthentication, e);
          } else
            OnSSLServerAuthentication(this, e);
        }
        catch (Exception ex) {
          _ip.EngineException2 ce = new _ip.EngineException2(ex, -1, "An unhandled error occurred in the SSLServerAuthentication event handler: " + ex.Message);
          ReportEventError(ce);
          obj.StoreEventError(ce);
        }
        // Copied back after the catch, so a value the handler set before throwing still takes
        // effect.
        accept[0] = e._Accept;
      }
    }

    
    /// <summary>
    /// Progress text for the secure-connection setup, dispatched like every other event.
    /// </summary>
    public delegate void OnSSLStatusHandler(object sender, ImapSSLStatusEventArgs e);

    [Description("Shows the progress of the secure connection.")]
    public event OnSSLStatusHandler OnSSLStatus;

    /// <summary>
    /// Same guarded dispatch and -1 error wrapping as the other events.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireSSLStatus(String message)
    {
      if (OnSSLStatus != null) {
        ImapSSLStatusEventArgs e = new ImapSSLStatusEventArgs();
        e.Charset = obj.pH();
        e._Message = message;

        try {
          if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
            InvokeEvent(OnSSLStatus, e);
          } else
            OnSSLStatus(this, e);
        }
        catch (Exception ex) {
          _ip.EngineException2 ce = new _ip.EngineException2(ex, -1, "An unhandled error occurred in the SSLStatus event handler: " + ex.Message);
          ReportEventError(ce);
          obj.StoreEventError(ce);
        }
      }
    }

    
    /// <summary>
    /// Start-of-transfer counterpart to OnEndTransfer, carrying only the direction.
    /// </summary>
    public delegate void OnStartTransferHandler(object sender, ImapStartTransferEventArgs e);

    [Description("This event is fired when the message body or the part data start transferring.")]
    public event OnStartTransferHandler OnStartTransfer;

    /// <summary>
    /// Same raise pattern. Handlers that throw are reported to OnError and stored on the session.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireStartTransfer(int direction)
    {
      if (OnStartTransfer != null) {
        ImapStartTransferEventArgs e = new ImapStartTransferEventArgs();
        e.Charset = obj.pH();
        e._Direction = direction;

        try {
          if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
            InvokeEvent(OnStartTransfer, e);
          } else
            OnStartTransfer(this, e);
        }
        catch (Exception ex) {
          _ip.EngineException2 ce = new _ip.EngineException2(ex, -1, "An unhandled error occurred in the StartTransfer event handler: " + ex.Message);
          ReportEventError(ce);
          obj.StoreEventError(ce);
        }
      }
    }

    
    /// <summary>
    /// Progress event carrying direction, byte count, percent and the transferred text.
    /// </summary>
    public delegate void OnTransferHandler(object sender, ImapTransferEventArgs e);

    [Description("This event is fired while the message is transferred from the MailServer .")]
    public event OnTransferHandler OnTransfer;

    /// <summary>
    /// Builds args from all four values. A handler exception is wrapped as code -1, reported to
    /// OnError and stored on the session.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireTransfer(int direction, long bytesTransferred, int percentDone, String text)
    {
      if (OnTransfer != null) {
        ImapTransferEventArgs e = new ImapTransferEventArgs();
        e.Charset = obj.pH();
        e._Direction = direction;
        e._BytesTransferred = bytesTransferred;
        e._PercentDone = percentDone;
        e._Text = text;

        // Like every Fire method, this dispatch blocks until the handler has finished, even when
        // it is marshalled.
        try {
          if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
            InvokeEvent(OnTransfer, e);
          } else
            OnTransfer(this, e);
        }
        catch (Exception ex) {
          _ip.EngineException2 ce = new _ip.EngineException2(ex, -1, "An unhandled error occurred in the Transfer event handler: " + ex.Message);
          ReportEventError(ce);
          obj.StoreEventError(ce);
        }
      }
    }


    #region Helper Functions to Fire Events
    /// <summary>
    /// Turns a wrapped handler failure into an OnError call on the current thread. It skips
    /// InvokeThrough and FireError's own catch, so it is a separate raise path. The error code and
    /// description both come from ce; Charset is left unset.
    /// </summary>
    private void ReportEventError(_ip.EngineException2 ce) {
      // With no OnError subscriber, the report is dropped; the caller still stores the error on
      // the session.
      if (OnError != null) {
   
        ImapErrorEventArgs e = new ImapErrorEventArgs();
        e._ErrorCode = ce.S();
        e._Description = ce.e();
        OnError(this,e);
   
      }
    }
    #endregion
    #endregion

    #region Properties

    /// <summary>
    /// Target context for event handlers. Null means handlers run on whatever thread raises the
    /// event.
    /// </summary>
    System.Threading.SynchronizationContext invoker;

    /// <summary>
    /// Any SynchronizationContext can be assigned, for example a UI thread's context. Setting null
    /// switches back to direct calls.
    /// </summary>
    [DefaultValue(null)]
    [Browsable(true)]
    [Description("If set to a valid Control, all event calls are synchronized through it.")]
    public System.Threading.SynchronizationContext InvokeThrough {
      get  { return invoker; }
      set  { invoker = value; }
    }

    /// <summary>
    /// Runs a handler on the invoker context and waits for it, so every Fire method keeps
    /// synchronous semantics. The lock on syncObj is held for the whole wait. The handler's
    /// exception is rethrown on the calling thread, where the Fire method's catch deals with it.
    /// </summary>
    private void InvokeEvent(Delegate onEventDelegate, object onEventArgs) {
      lock (syncObj) {
        bool finished = false;
#pragma warning disable CA2012
        System.Exception handlerError = null;
        // Post is asynchronous, so the loop below is what makes the call block until the handler
        // has run.
        invoker.Post((obj) =>
          {
            try {
              // DynamicInvoke wraps a handler's exception in TargetInvocationException. The catch
              // unwraps it through InnerException so the original exception is the one rethrown.
              onEventDelegate.DynamicInvoke(new object[] { this, onEventArgs });
            }
            catch (System.Exception ex) { handlerError = ex.InnerException ?? ex; }
            finally {
              // Set in finally so the waiting loop ends whether the handler returned or threw.
              finished = true;
            }
          }, null);
#pragma warning restore CA2012
        // Loops until the posted callback has run; each pass calls ThreadWaiter2.by with the
        // shared lock and 10.
        while (!finished) {
          _ip.ThreadWaiter2.by(syncObj, 10);
        }
        // Rethrowing here turns a handler failure on the other thread into an exception the
        // calling Fire method catches.
        if (handlerError != null) throw handlerError;
      }
    }

    /// <summary>
    /// Both directions go straight to the session. Reading casts the session to ISyncRootProvider;
    /// writing calls mU.
    /// </summary>
    [Description("Gets or sets an object that can be used to synchronize access to this component.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    public object SyncRoot {
      get {
        return ((_ip.ISyncRootProvider)obj).u();
      }
      set {
        obj.mU(value);
      }
    }

    /// <summary>
    /// This property includes the authentication mechanism to be used when connecting to the mail server.
    /// </summary>
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Category("IMAP")]
    [Description("This property includes the authentication mechanism to be used when connecting to the mail server.")]
    [DefaultValue(ImapAuthMechanisms.amUserPassword)]
    public ImapAuthMechanisms AuthMechanism {
      // Casts the session's int value to the enum. C# enum casts do not validate, so an unknown
      // number comes back as an undefined enum value, not an error.
      get {
        try {
          return (ImapAuthMechanisms)((_ip.ConnectionBase)obj).i();
        }
        catch(_ip.EngineException2 ex) {
          throw new GardeLiaImapException(ex);
        }
      }
      set {
        try {
          // The enum's underlying int is what reaches the session; the constructor seeds this same
          // call with 0.
          obj.mW((int)value);
        }
        catch(_ip.EngineException2 ex) {
          throw new GardeLiaImapException(ex);
        }
      }
    }

    /// <summary>
    /// This property determines whether or not to automatically decode message parts.
    /// </summary>
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Category("IMAP")]
    [Description("This property determines whether or not to automatically decode message parts.")]
    [DefaultValue(false)]
    public bool AutoDecodeParts {
      get {
        try {
          return obj.GetAutoDecodeParts();
        }
        catch(_ip.EngineException2 ex) {
          throw new GardeLiaImapException(ex);
        }
      }
      set {
        try {
          obj.SetAutoDecodeParts(value);
        }
        catch(_ip.EngineException2 ex) {
          throw new GardeLiaImapException(ex);
        }
      }
    }

    /// <summary>
    /// This property can be used to send additional commands directly to the server.
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Category("IMAP")]
    [Description("This property can be used to send additional commands directly to the server.")]
    [DefaultValue("")]
    [System.Obsolete("Please use the SendCommand method instead.")]
    public string Command {
      // Reading always returns an empty string and never touches the session. Only writing
      // forwards to the session.
      get {
        try {
          return "";
        }
        catch(_ip.EngineException2 ex) {
          throw new GardeLiaImapException(ex);
        }
      }
      set {
        try {
          // Forwards the text to the session's SetImapCommand; SendCommand does the same job
          // through SendImapCommand.
          obj.SetImapCommand(value);
        }
        catch(_ip.EngineException2 ex) {
          throw new GardeLiaImapException(ex);
        }
      }
    }

    /// <summary>
    /// This shows whether the component is connected.
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Category("IMAP")]
    [Description("This shows whether the component is connected.")]
    [DefaultValue(false)]
    public bool Connected {
      // Reading forwards to the session's nm and writing to pn. The Connect method uses the
      // session's OnConnected instead.
      get {
        try {
          return obj.nm();
        }
        catch(_ip.EngineException2 ex) {
          throw new GardeLiaImapException(ex);
        }
      }
      set {
        try {
          obj.pn(value);
        }
        catch(_ip.EngineException2 ex) {
          throw new GardeLiaImapException(ex);
        }
      }
    }

    /// <summary>
    /// This property includes the byte index of the position where the transfer should end.
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Category("IMAP")]
    [Description("This property includes the byte index of the position where the transfer should end.")]
    [DefaultValue(0L)]
    public long EndByte {
      // Paired with StartByte; both are plain long values forwarded to the session without range
      // checks here.
      get {
        try {
          return obj.GetEndByte();
        }
        catch(_ip.EngineException2 ex) {
          throw new GardeLiaImapException(ex);
        }
      }
      set {
        try {
          obj.SetEndByte(value);
        }
        catch(_ip.EngineException2 ex) {
          throw new GardeLiaImapException(ex);
        }
      }
    }

    /// <summary>
    /// A set of properties related to firewall access.
    /// </summary>
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Category("IMAP")]
    [Description("A set of properties related to firewall access.")]
    public Firewall Firewall {
      // Each read builds a new Firewall wrapper around the session's settings, or returns null
      // when the session has none. Two reads are therefore never the same object.
      get {
        try {
          _ip.FirewallSettings cltObj = obj.qr();
          return cltObj != null ? new Firewall(cltObj) : null;
        }
        catch(_ip.EngineException2 ex) {
          throw new GardeLiaImapException(ex);
        }
      }
      set {
        try {
          // Null is passed through; otherwise the wrapper's inner settings object goes to the
          // session.
          obj.bV(value != null ? value.Unwrap() : null);
        }
        catch(_ip.EngineException2 ex) {
          throw new GardeLiaImapException(ex);
        }
      }
    }
    /// <summary>
    /// Returns True if the property has been set to a non-default value, and False otherwise.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeFirewall() {
      // Calling the getter builds a throwaway wrapper. Designer code is written whenever the
      // session has firewall settings, whatever their values.
      return (this.Firewall != null);
    }

    /// <summary>
    /// The current status of the component.
    /// </summary>
    [ReadOnly(true)]
    [DefaultValue(true)]
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Category("IMAP")]
    [Description("The current status of the component.")]
    public bool Idle {
      get {
        try {
          // Read-only view of the session's IsIdle; there is no setter.
          return obj.IsIdle();
        }
        catch(_ip.EngineException2 ex) {
          throw new GardeLiaImapException(ex);
        }
      }
    }

    /// <summary>
    /// The last reply from the server.
    /// </summary>
    [ReadOnly(true)]
    [DefaultValue("")]
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Category("IMAP")]
    [Description("The last reply from the server.")]
    public string LastReply {
      get {
        try {
          // The session is cast to ConnectionBase to reach the last reply text.
          return ((_ip.ConnectionBase)obj).C();
        }
        catch(_ip.EngineException2 ex) {
          throw new GardeLiaImapException(ex);
        }
      }
    }

    /// <summary>
    /// This property includes the path to a local file for downloading the message body.
    /// </summary>
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Category("IMAP")]
    [Description("This property includes the path to a local file for downloading the message body.")]
    [DefaultValue("")]
    public string LocalFile {
      get {
        try {
          // Reading forwards to pD and writing to pH. The constructor seeds this property with an
          // empty string through the same pH call.
          return obj.pD();
        }
        catch(_ip.EngineException2 ex) {
          throw new GardeLiaImapException(ex);
        }
      }
      set {
        try {
          obj.pH(value);
        }
        catch(_ip.EngineException2 ex) {
          throw new GardeLiaImapException(ex);
        }
      }
    }

    /// <summary>
    /// The name of the local host or user-assigned IP interface through which connections are initiated or accepted.
    /// </summary>
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Category("IMAP")]
    [Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")]
    [DefaultValue("")]
    public string LocalHost {
      get {
        try {
          // Reading forwards to pa and writing to mf. The empty-string default matches the
          // DefaultValue attribute.
          return obj.pa();
        }
        catch(_ip.EngineException2 ex) {
          throw new GardeLiaImapException(ex);
        }
      }
      set {
        try {
          obj.mf(value);
        }
        catch(_ip.EngineException2 ex) {
          throw new GardeLiaImapException(ex);
        }
      }
    }

    /// <summary>
    /// This property includes the name of the mailbox selected on the server.
    /// </summary>
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Category("IMAP")]
    [Description("This property includes the name of the mailbox selected on the server.")]
    [DefaultValue("Inbox")]
    public string Mailbox {
      get {
        try {
          return obj.GetMailbox();
        }
        catch(_ip.EngineException2 ex) {
          throw new GardeLiaImapException(ex);
        }
      }
      set {
        try {
          // Setting is a plain forward; the constructor's starting value "Inbox" comes from this
          // same SetMailbox call.
          obj.SetMailbox(value);
        }
        catch(_ip.EngineException2 ex) {
          throw new GardeLiaImapException(ex);
        }
      }
    }

    /// <summary>
    /// This property defines flags in the selected mailbox.
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Category("IMAP")]
    [Description("This property defines flags in the selected mailbox.")]
    [ReadOnly(true)]
    [DefaultValue("")]
    public string MailboxFlags {
      get {
        try {
          return obj.GetMailboxFlags();
        }
        catch(_ip.EngineException2 ex) {
          throw new GardeLiaImapException(ex);
        }
      }
    }

    /// <summary>
    /// The property includes the collection of mailboxes listed by the server.
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Category("IMAP")]
    [Description("The property includes the collection of mailboxes listed by the server.")]
    public MailboxList MailboxList {
      get {
        try {
          // Each read wraps the session's current mailbox collection in a new MailboxList. A list
          // kept from an earlier read is a separate object from one read later.
          return new MailboxList(this.obj.GetMailboxes(), true);
        }
        catch(_ip.EngineException2 ex) {
          throw new GardeLiaImapException(ex);
        }
      }
    }

    /// <summary>
    /// This property includes the port of the IMAP server (default is 143).
    /// </summary>
    [DefaultValue(143)]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Category("IMAP")]
    [Description("This property includes the port of the IMAP server (default is 143).")]
    public int MailPort {
      get {
        try {
          return obj.GetPort();
        }
        catch(_ip.EngineException2 ex) {
          throw new GardeLiaImapException(ex);
        }
      }
      set {
        try {
          // Forwards the int unchanged; no range check happens in the wrapper.
          obj.SetPort(value);
        }
        catch(_ip.EngineException2 ex) {
          throw new GardeLiaImapException(ex);
        }
      }
    }

    /// <summary>
    /// This property includes the name or address of the mail server (IMAP server).
    /// </summary>
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Category("IMAP")]
    [Description("This property includes the name or address of the mail server (IMAP server).")]
    [DefaultValue("")]
    public string MailServer {
      get {
        try {
          return obj.GetHost();
        }
        catch(_ip.EngineException2 ex) {
          throw new GardeLiaImapException(ex);
        }
      }
      set {
        try {
          obj.SetHost(value);
        }
        catch(_ip.EngineException2 ex) {
          throw new GardeLiaImapException(ex);
        }
      }
    }

    /// <summary>
    /// This property provides the raw message content.
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Category("IMAP")]
    [Description("This property provides the raw message content.")]
    public byte[] MessageB {
      get {
        try {
          // Returns the session's byte array as-is; no copy is made in this wrapper.
          return obj.GetBody();
        }
        catch(_ip.EngineException2 ex) {
          throw new GardeLiaImapException(ex);
        }
      }
      set {
        try {
          // The clone keeps later changes to the caller's array from reaching the session's body.
          // Null is passed through unchanged.
          obj.SetBody(value != null ? (byte[])value.Clone() : null);
        }
        catch(_ip.EngineException2 ex) {
          throw new GardeLiaImapException(ex);
        }
      }
    }

    /// <summary>
    /// This property provides the raw message content.
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Category("IMAP")]
    [Description("This property provides the raw message content.")]
    [DefaultValue("")]
    public string Message {
      get {
        try {
          // Converts the session's bytes to a string using the same pH() value that the Fire
          // methods put into Charset, so text and events agree.
          return _ip.StringConverter.F(obj.GetBody(), obj.pH());
        }
        catch(_ip.EngineException2 ex) {
          throw new GardeLiaImapException(ex);
        }
      }
      set {
        try {
          // The reverse conversion, using the same pH() value.
          obj.SetBody(_ip.StringConverter.i(value, obj.pH()));
        }
        catch(_ip.EngineException2 ex) {
          throw new GardeLiaImapException(ex);
        }
      }
    }

    /// <summary>
    /// Sets the body from a slice of value, defined by offset and length, through ByteArrayHelper.
    /// Unlike the Message setters, it skips RTKCheck, just like every other property.
    /// </summary>
    public void SetMessage(byte[] value, int offset, int length)
    {
      try {
        obj.SetBody(_ip.ByteArrayHelper.u(value, offset, length));
      }
      catch(_ip.EngineException2 ex) {
        throw new GardeLiaImapException(ex);
      }
    }

    /// <summary>
    /// This property includes the ContentEncoding of the selected message.
    /// </summary>
    [ReadOnly(true)]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Category("IMAP")]
    [Description("This property includes the ContentEncoding of the selected message.")]
    [DefaultValue("")]
    public string MessageContentEncoding {
      get {
        try {
          return obj.GetContentEncoding();
        }
        catch(_ip.EngineException2 ex) {
          throw new GardeLiaImapException(ex);
        }
      }
    }

    /// <summary>
    /// This property includes the ContentType of the message.
    /// </summary>
    [ReadOnly(true)]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Category("IMAP")]
    [Description("This property includes the ContentType of the message.")]
    [DefaultValue("")]
    public string MessageContentType {
      get {
        try {
          return obj.GetContentType();
        }
        catch(_ip.EngineException2 ex) {
          throw new GardeLiaImapException(ex);
        }
      }
    }

    /// <summary>
    /// This property includes the total number of messages on the Mailbox .
    /// </summary>
    [ReadOnly(true)]
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Category("IMAP")]
    [Description("This property includes the total number of messages on the Mailbox .")]
    [DefaultValue(0)]
    public int MessageCount {
      get {
        try {
          // Read-only count forwarded from the session; it is 0 until the session reports
          // otherwise, matching the DefaultValue.
          return obj.GetMessageCount();
        }
        catch(_ip.EngineException2 ex) {
          throw new GardeLiaImapException(ex);
        }
      }
    }

    /// <summary>
    /// The property includes the time the message was created.
    /// </summary>
    [ReadOnly(true)]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Category("IMAP")]
    [Description("The property includes the time the message was created.")]
    [DefaultValue("")]
    public string MessageDate {
      get {
        try {
          return obj.GetMessageDate();
        }
        catch(_ip.EngineException2 ex) {
          throw new GardeLiaImapException(ex);
        }
      }
    }

    /// <summary>
    /// This property includes the time the message was delivered to the mail server.
    /// </summary>
    [ReadOnly(true)]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Category("IMAP")]
    [Description("This property includes the time the message was delivered to the mail server.")]
    [DefaultValue("")]
    public string MessageDeliveryTime {
      get {
        try {
          return obj.GetInternalDate();
        }
        catch(_ip.EngineException2 ex) {
          throw new GardeLiaImapException(ex);
        }
      }
    }

    /// <summary>
    /// This property contains the flags of the current message.
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Category("IMAP")]
    [Description("This property contains the flags of the current message.")]
    [DefaultValue("")]
    public string MessageFlags {
      get {
        try {
          return obj.GetMessageFlags();
        }
        catch(_ip.EngineException2 ex) {
          throw new GardeLiaImapException(ex);
        }
      }
      set {
        try {
          obj.SetMessageFlags(value);
        }
        catch(_ip.EngineException2 ex) {
          throw new GardeLiaImapException(ex);
        }
      }
    }

    /// <summary>
    /// This property includes the address of the author of the message.
    /// </summary>
    [ReadOnly(true)]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Category("IMAP")]
    [Description("This property includes the address of the author of the message.")]
    [DefaultValue("")]
    public string MessageFrom {
      get {
        try {
          return obj.GetMessageFrom();
        }
        catch(_ip.EngineException2 ex) {
          throw new GardeLiaImapException(ex);
        }
      }
    }

    /// <summary>
    /// This property includes the collection of RFC 822-encoded headers of the message.
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Category("IMAP")]
    [Description("This property includes the collection of RFC 822-encoded headers of the message.")]
    public HeaderList MessageHeaders {
      get {
        try {
          // Builds a new HeaderList on each read with false as its second argument, unlike the
          // other collection properties here, which pass true.
          return new HeaderList(this.obj.GetMessageHeaders(), false);
        }
        catch(_ip.EngineException2 ex) {
          throw new GardeLiaImapException(ex);
        }
      }
    }

    /// <summary>
    /// This property includes the string version of the RFC 822-encoded headers in the message.
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Category("IMAP")]
    [Description("This property includes the string version of the RFC 822-encoded headers in the message.")]
    [DefaultValue("")]
    public string MessageHeadersString {
      get {
        try {
          return obj.GetMessageHeadersString();
        }
        catch(_ip.EngineException2 ex) {
          throw new GardeLiaImapException(ex);
        }
      }
      set {
        try {
          obj.SetMessageHeadersString(value);
        }
        catch(_ip.EngineException2 ex) {
          throw new GardeLiaImapException(ex);
        }
      }
    }

    /// <summary>
    /// This property includes the message identifier of the current message.
    /// </summary>
    [ReadOnly(true)]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Category("IMAP")]
    [Description("This property includes the message identifier of the current message.")]
    [DefaultValue("")]
    public string MessageId {
      get {
        try {
          return obj.GetMessageId();
        }
        catch(_ip.EngineException2 ex) {
          throw new GardeLiaImapException(ex);
        }
      }
    }

    /// <summary>
    /// This property includes the collection of messages retrieved by FetchMessageInfo .
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Category("IMAP")]
    [Description("This property includes the collection of messages retrieved by FetchMessageInfo .")]
    public MessageInfoList MessageInfo {
      get {
        try {
          // New MessageInfoList wrapper on each read over the session's current message-info
          // collection.
          return new MessageInfoList(this.obj.GetMessageInfos(), true);
        }
        catch(_ip.EngineException2 ex) {
          throw new GardeLiaImapException(ex);
        }
      }
    }

    /// <summary>
    /// This property includes the unique message identifier of the message being replied to.
    /// </summary>
    [ReadOnly(true)]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Category("IMAP")]
    [Description("This property includes the unique message identifier of the message being replied to.")]
    [DefaultValue("")]
    public string MessageInReplyTo {
      get {
        try {
          return obj.GetInReplyTo();
        }
        catch(_ip.EngineException2 ex) {
          throw new GardeLiaImapException(ex);
        }
      }
    }

    /// <summary>
    /// This property includes the globally unique identifier of the message.
    /// </summary>
    [ReadOnly(true)]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Category("IMAP")]
    [Description("This property includes the globally unique identifier of the message.")]
    [DefaultValue("")]
    public string MessageNetId {
      get {
        try {
          return obj.GetEnvelopeMessageId();
        }
        catch(_ip.EngineException2 ex) {
          throw new GardeLiaImapException(ex);
        }
      }
    }

    /// <summary>
    /// This property includes a collection of message parts collected by FetchMessageInfo .
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Category("IMAP")]
    [Description("This property includes a collection of message parts collected by FetchMessageInfo .")]
    public MessagePartList MessageParts {
      get {
        try {
          // New MessagePartList wrapper on each read over the session's current part collection.
          return new MessagePartList(this.obj.GetMessageParts(), true);
        }
        catch(_ip.EngineException2 ex) {
          throw new GardeLiaImapException(ex);
        }
      }
    }

    /// <summary>
    /// This property includes a collection of recipients for the current message.
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Category("IMAP")]
    [Description("This property includes a collection of recipients for the current message.")]
    public MessageRecipientList MessageRecipients {
      get {
        try {
          // New MessageRecipientList wrapper on each read over the session's recipients.
          return new MessageRecipientList(this.obj.GetRecipients(), true);
        }
        catch(_ip.EngineException2 ex) {
          throw new GardeLiaImapException(ex);
        }
      }
    }

    /// <summary>
    /// This property includes the email addresses to which replies to the message should be sent.
    /// </summary>
    [ReadOnly(true)]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Category("IMAP")]
    [Description("This property includes the email addresses to which replies to the message should be sent.")]
    [DefaultValue("")]
    public string MessageReplyTo {
      get {
        try {
          return obj.GetReplyTo();
        }
        catch(_ip.EngineException2 ex) {
          throw new GardeLiaImapException(ex);
        }
      }
    }

    /// <summary>
    /// This property includes the address of the sender of the message.
    /// </summary>
    [ReadOnly(true)]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Category("IMAP")]
    [Description("This property includes the address of the sender of the message.")]
    [DefaultValue("")]
    public string MessageSender {
      get {
        try {
          return obj.GetSender();
        }
        catch(_ip.EngineException2 ex) {
          throw new GardeLiaImapException(ex);
        }
      }
    }

    /// <summary>
    /// This property includes the set of messages to operate on.
    /// </summary>
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Category("IMAP")]
    [Description("This property includes the set of messages to operate on.")]
    [DefaultValue("")]
    public string MessageSet {
      get {
        try {
          return obj.GetMessageSet();
        }
        catch(_ip.EngineException2 ex) {
          throw new GardeLiaImapException(ex);
        }
      }
      set {
        try {
          // Forwards the set text unchanged; the constructor seeds it with an empty string.
          obj.SetMessageSet(value);
        }
        catch(_ip.EngineException2 ex) {
          throw new GardeLiaImapException(ex);
        }
      }
    }

    /// <summary>
    /// This property includes the size of the selected message.
    /// </summary>
    [ReadOnly(true)]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Category("IMAP")]
    [Description("This property includes the size of the selected message.")]
    [DefaultValue(0L)]
    public long MessageSize {
      get {
        try {
          return obj.GetMessageSize();
        }
        catch(_ip.EngineException2 ex) {
          throw new GardeLiaImapException(ex);
        }
      }
    }

    /// <summary>
    /// This property includes the subject of the message.
    /// </summary>
    [ReadOnly(true)]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Category("IMAP")]
    [Description("This property includes the subject of the message.")]
    [DefaultValue("")]
    public string MessageSubject {
      get {
        try {
          return obj.GetMessageSubject();
        }
        catch(_ip.EngineException2 ex) {
          throw new GardeLiaImapException(ex);
        }
      }
    }

    /// <summary>
    /// This property includes the body of the retrieved message.
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Category("IMAP")]
    [Description("This property includes the body of the retrieved message.")]
    [DefaultValue("")]
    public string MessageText {
      get {
        try {
          return obj.GetMessageText();
        }
        catch(_ip.EngineException2 ex) {
          throw new GardeLiaImapException(ex);
        }
      }
      set {
        try {
          obj.SetMessageText(value);
        }
        catch(_ip.EngineException2 ex) {
          throw new GardeLiaImapException(ex);
        }
      }
    }

    /// <summary>
    /// This property indicates whether or not the component should overwrite files during transfer.
    /// </summary>
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Category("IMAP")]
    [Description("This property indicates whether or not the component should overwrite files during transfer.")]
    [DefaultValue(false)]
    public bool Overwrite {
      get {
        try {
          return obj.GetOverwrite();
        }
        catch(_ip.EngineException2 ex) {
          throw new GardeLiaImapException(ex);
        }
      }
      set {
        try {
          obj.SetOverwrite(value);
        }
        catch(_ip.EngineException2 ex) {
          throw new GardeLiaImapException(ex);
        }
      }
    }

    /// <summary>
    /// This property includes the password to be used to authenticate to the MailServer .
    /// </summary>
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Category("IMAP")]
    [Description("This property includes the password to be used to authenticate to the MailServer .")]
    [DefaultValue("")]
    public string Password {
      get {
        try {
          return obj.GetPassword();
        }
        catch(_ip.EngineException2 ex) {
          throw new GardeLiaImapException(ex);
        }
      }
      set {
        try {
          // Forwards to the session unchanged; the getter returns whatever the session holds,
          // starting from the constructor's empty string.
          obj.SetPassword(value);
        }
        catch(_ip.EngineException2 ex) {
          throw new GardeLiaImapException(ex);
        }
      }
    }

    /// <summary>
    /// When set to True, the message Seen flag is not changed during reading.
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Category("IMAP")]
    [Description("When set to True, the message Seen flag is not changed during reading.")]
    [DefaultValue(false)]
    public bool PeekMode {
      get {
        try {
          return obj.GetPeekMode();
        }
        catch(_ip.EngineException2 ex) {
          throw new GardeLiaImapException(ex);
        }
      }
      set {
        try {
          obj.SetPeekMode(value);
        }
        catch(_ip.EngineException2 ex) {
          throw new GardeLiaImapException(ex);
        }
      }
    }

    /// <summary>
    /// This property includes the number of new messages in the Mailbox .
    /// </summary>
    [ReadOnly(true)]
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Category("IMAP")]
    [Description("This property includes the number of new messages in the Mailbox .")]
    [DefaultValue(0)]
    public int RecentMessageCount {
      get {
        try {
          return obj.GetRecentCount();
        }
        catch(_ip.EngineException2 ex) {
          throw new GardeLiaImapException(ex);
        }
      }
    }

    /// <summary>
    /// This property sorts criteria to use for message retrieval operations.
    /// </summary>
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Category("IMAP")]
    [Description("This property sorts criteria to use for message retrieval operations.")]
    [DefaultValue("")]
    public string SortCriteria {
      get {
        try {
          return obj.GetSortCriteria();
        }
        catch(_ip.EngineException2 ex) {
          throw new GardeLiaImapException(ex);
        }
      }
      set {
        try {
          obj.SetSortCriteria(value);
        }
        catch(_ip.EngineException2 ex) {
          throw new GardeLiaImapException(ex);
        }
      }
    }

    /// <summary>
    /// Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.
    /// </summary>
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Category("IMAP")]
    [Description("Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.")]
    [Editor("nsoftware.GardeLia.CertificateUITypeEditor, nsoftware.GardeLia.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
    public Certificate SSLAcceptServerCert {
      get {
        try {
          // Each read wraps the session's certificate handle in a new Certificate, or returns null
          // when there is none.
          _ip.CertificateHandle cltObj = obj.qc();
          return cltObj != null ? new Certificate(cltObj) : null;
        }
        catch(_ip.EngineException2 ex) {
          throw new GardeLiaImapException(ex);
        }
      }
      set {
        try {
          // Null clears the value; otherwise the wrapper's handle goes to the session.
          obj.Xr(value != null ? value.Unwrap() : null);
        }
        catch(_ip.EngineException2 ex) {
          throw new GardeLiaImapException(ex);
        }
      }
    }
    /// <summary>
    /// Returns True if the property has been set to a non-default value, and False otherwise.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeSSLAcceptServerCert() {
      // Builds a throwaway Certificate wrapper just to test for null. Designer code is written
      // only when a certificate is set.
      return (SSLAcceptServerCert != null);
    }

    /// <summary>
    /// The certificate to be used during SSL negotiation.
    /// </summary>
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Category("IMAP")]
    [Description("The certificate to be used during SSL negotiation.")]
    [Editor("nsoftware.GardeLia.CertificateUITypeEditor, nsoftware.GardeLia.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
    public Certificate SSLCert {
      get {
        try {
          // Same wrap-on-read pattern as SSLAcceptServerCert, using the session's qN.
          _ip.CertificateHandle cltObj = obj.qN();
          return cltObj != null ? new Certificate(cltObj) : null;
        }
        catch(_ip.EngineException2 ex) {
          throw new GardeLiaImapException(ex);
        }
      }
      set {
        try {
          obj.XS(value != null ? value.Unwrap() : null);
        }
        catch(_ip.EngineException2 ex) {
          throw new GardeLiaImapException(ex);
        }
      }
    }
    /// <summary>
    /// Returns True if the property has been set to a non-default value, and False otherwise.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeSSLCert() {
      // Serialized by the designer only when a client certificate is present.
      return (SSLCert != null);
    }

    /// <summary>
    /// This specifies the SSL/TLS implementation to use.
    /// </summary>
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Category("IMAP")]
    [Description("This specifies the SSL/TLS implementation to use.")]
    [DefaultValue(ImapSSLProviders.sslpAutomatic)]
    public ImapSSLProviders SSLProvider {
      get {
        try {
          // An int from the session cast to the enum without validation; the constructor seeds it
          // with 0 through XV.
          return (ImapSSLProviders)obj.qV();
        }
        catch(_ip.EngineException2 ex) {
          throw new GardeLiaImapException(ex);
        }
      }
      set {
        try {
          obj.XV((int)value);
        }
        catch(_ip.EngineException2 ex) {
          throw new GardeLiaImapException(ex);
        }
      }
    }

    /// <summary>
    /// The server certificate for the last established connection.
    /// </summary>
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Category("IMAP")]
    [Description("The server certificate for the last established connection.")]
    [ReadOnly(true)]
    public Certificate SSLServerCert {
      get {
        try {
          // Reflects the last connection's server certificate, or null; there is no setter.
          _ip.CertificateHandle cltObj = obj.qP();
          return cltObj != null ? new Certificate(cltObj) : null;
        }
        catch(_ip.EngineException2 ex) {
          throw new GardeLiaImapException(ex);
        }
      }
    }
    /// <summary>
    /// Returns True if the property has been set to a non-default value, and False otherwise.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeSSLServerCert() {
      // Always false, so the read-only server certificate is never written into designer code.
      return false;
    }

    /// <summary>
    /// Determines how the component starts the SSL negotiation.
    /// </summary>
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Category("IMAP")]
    [Description("Determines how the component starts the SSL negotiation.")]
    [DefaultValue(ImapSSLStartModes.sslAutomatic)]
    public ImapSSLStartModes SSLStartMode {
      get {
        try {
          // Unvalidated enum cast of the session's value; the constructor seeds it with 0 through
          // Xa.
          return (ImapSSLStartModes)obj.ci();
        }
        catch(_ip.EngineException2 ex) {
          throw new GardeLiaImapException(ex);
        }
      }
      set {
        try {
          obj.Xa((int)value);
        }
        catch(_ip.EngineException2 ex) {
          throw new GardeLiaImapException(ex);
        }
      }
    }

    /// <summary>
    /// This property includes the byte index of the position where the transfer should start.
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Category("IMAP")]
    [Description("This property includes the byte index of the position where the transfer should start.")]
    [DefaultValue(0L)]
    public long StartByte {
      get {
        try {
          return obj.GetStartByte();
        }
        catch(_ip.EngineException2 ex) {
          throw new GardeLiaImapException(ex);
        }
      }
      set {
        try {
          obj.SetStartByte(value);
        }
        catch(_ip.EngineException2 ex) {
          throw new GardeLiaImapException(ex);
        }
      }
    }

    /// <summary>
    /// A timeout for the component.
    /// </summary>
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Category("IMAP")]
    [Description("A timeout for the component.")]
    [DefaultValue(60)]
    public int Timeout {
      get {
        try {
          // The session is cast to ITimeoutControl to read the value. Writing goes through nU,
          // which the constructor calls with 60.
          return ((_ip.ITimeoutControl)obj).V();
        }
        catch(_ip.EngineException2 ex) {
          throw new GardeLiaImapException(ex);
        }
      }
      set {
        try {
          obj.nU(value);
        }
        catch(_ip.EngineException2 ex) {
          throw new GardeLiaImapException(ex);
        }
      }
    }

    /// <summary>
    /// If True, this property indicates whether permanent message identifiers are used instead of the default temporary identifiers.
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Category("IMAP")]
    [Description("If True, this property indicates whether permanent message identifiers are used instead of the default temporary identifiers.")]
    [DefaultValue(false)]
    public bool UIDMode {
      get {
        try {
          // Forwards the flag to and from the session's GetUseUid and SetUseUid without changing
          // it.
          return obj.GetUseUid();
        }
        catch(_ip.EngineException2 ex) {
          throw new GardeLiaImapException(ex);
        }
      }
      set {
        try {
          obj.SetUseUid(value);
        }
        catch(_ip.EngineException2 ex) {
          throw new GardeLiaImapException(ex);
        }
      }
    }

    /// <summary>
    /// This property includes the UIDValidity parameter sent from the server in response to SelectMailbox command.
    /// </summary>
    [ReadOnly(true)]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Category("IMAP")]
    [Description("This property includes the UIDValidity parameter sent from the server in response to SelectMailbox command.")]
    [DefaultValue("")]
    public string UIDValidity {
      get {
        try {
          return obj.GetUidValidity();
        }
        catch(_ip.EngineException2 ex) {
          throw new GardeLiaImapException(ex);
        }
      }
    }

    /// <summary>
    /// This property includes the username used to authenticate to the MailServer .
    /// </summary>
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Category("IMAP")]
    [Description("This property includes the username used to authenticate to the MailServer .")]
    [DefaultValue("")]
    public string User {
      get {
        try {
          // Forwarded unchanged; the constructor starts it as an empty string.
          return obj.GetUser();
        }
        catch(_ip.EngineException2 ex) {
          throw new GardeLiaImapException(ex);
        }
      }
      set {
        try {
          obj.SetUser(value);
        }
        catch(_ip.EngineException2 ex) {
          throw new GardeLiaImapException(ex);
        }
      }
    }

    #endregion

        #region Methods
    /// <summary>
    /// Every method first runs RTKCheck, which throws before anything reaches the session if the
    /// key check fails. After that, the library exception is rethrown as GardeLiaImapException.
    /// </summary>
    public void AddMessageFlags(string flags)
    {
      // The check runs outside the try, so any exception it throws reaches the caller unwrapped,
      // not as GardeLiaImapException.
      RTKCheck();
      try {
        obj.AddFlags(flags);
      }
      catch(_ip.EngineException2 ex) {
        throw new GardeLiaImapException(ex);
      }
    }
    public void AppendToMailbox()
    {
      RTKCheck();
      try {
        obj.AppendMessage();
      }
      catch(_ip.EngineException2 ex) {
        throw new GardeLiaImapException(ex);
      }
    }
    public void CheckMailbox()
    {
      RTKCheck();
      try {
        obj.Check();
      }
      catch(_ip.EngineException2 ex) {
        throw new GardeLiaImapException(ex);
      }
    }
    public void CloseMailbox()
    {
      RTKCheck();
      try {
        obj.CloseMailbox();
      }
      catch(_ip.EngineException2 ex) {
        throw new GardeLiaImapException(ex);
      }
    }
    /// <summary>
    /// Four exact, case-sensitive keys are answered locally without RTKCheck: NodeID, BuildInfo,
    /// MajorVersion and LicenseInfo. For example, Config("BuildInfo") returns its fixed string even
    /// when the key check would fail. Any other string goes through the FIPS hook, then RTKCheck,
    /// then the session's DoConfig.
    /// </summary>
    public string Config(string configurationString)
    {
      // Equality comparison, so null or differently cased input falls through to the later checks.
      if(configurationString == "NodeID")
        return _ip.NodeIdentity.q();

      if(configurationString == "BuildInfo")
        return "22.0.8648";
      if(configurationString == "MajorVersion")
        return "22";
      // Passes the current rtk, which may be null, to the license helper along with an empty
      // string.
      if(configurationString == "LicenseInfo")
        return _ip.LicenseHelper2.xE(31, typeof(Imap), rtk, "");

      // Matches a case-insensitive prefix after leading whitespace and requires an '=' after the
      // first character. For example, "  usefipscompliantapi=true" calls LicenseHelper2.V, while
      // "UseFIPSCompliantAPI" without '=' does not. Either way, execution continues to the session
      // below.
      if(configurationString != null && configurationString.TrimStart().StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0)
        _ip.LicenseHelper2.V(rtk);

      // A null configurationString reaches here because every earlier check is null-guarded or
      // uses equality.
      RTKCheck();
      try {
        return obj.DoConfig(configurationString);
      }
      catch(_ip.EngineException2 ex) {
        throw new GardeLiaImapException(ex);
      }
    }
    public void Connect()
    {
      RTKCheck();
      try {
        // Connecting goes through the session's OnConnected, while the Connected setter uses a
        // separate session call, pn.
        obj.OnConnected();
      }
      catch(_ip.EngineException2 ex) {
        throw new GardeLiaImapException(ex);
      }
    }
    public void CopyToMailbox()
    {
      RTKCheck();
      try {
        obj.Copy();
      }
      catch(_ip.EngineException2 ex) {
        throw new GardeLiaImapException(ex);
      }
    }
    public void CreateMailbox()
    {
      RTKCheck();
      try {
        obj.CreateMailbox();
      }
      catch(_ip.EngineException2 ex) {
        throw new GardeLiaImapException(ex);
      }
    }
    public void DeleteFromMailbox()
    {
      RTKCheck();
      try {
        obj.DeleteMessages();
      }
      catch(_ip.EngineException2 ex) {
        throw new GardeLiaImapException(ex);
      }
    }
    public void DeleteMailbox()
    {
      RTKCheck();
      try {
        obj.DeleteMailbox();
      }
      catch(_ip.EngineException2 ex) {
        throw new GardeLiaImapException(ex);
      }
    }
    public void DeleteMailboxACL(string user)
    {
      RTKCheck();
      try {
        obj.DeleteAcl(user);
      }
      catch(_ip.EngineException2 ex) {
        throw new GardeLiaImapException(ex);
      }
    }
    public void Disconnect()
    {
      RTKCheck();
      try {
        // Runs RTKCheck first, like every other method, so disconnecting depends on the key check.
        obj.DoDisconnect();
      }
      catch(_ip.EngineException2 ex) {
        throw new GardeLiaImapException(ex);
      }
    }
    public void DoEvents()
    {
      RTKCheck();
      try {
        ((_ip.ITimeoutControl)obj).qT();
      }
      catch(_ip.EngineException2 ex) {
        throw new GardeLiaImapException(ex);
      }
    }
    public void ExamineMailbox()
    {
      RTKCheck();
      try {
        obj.Examine();
      }
      catch(_ip.EngineException2 ex) {
        throw new GardeLiaImapException(ex);
      }
    }
    public void ExpungeMailbox()
    {
      RTKCheck();
      try {
        obj.Expunge();
      }
      catch(_ip.EngineException2 ex) {
        throw new GardeLiaImapException(ex);
      }
    }
    public void FetchMessageHeaders()
    {
      RTKCheck();
      try {
        obj.FetchHeaders();
      }
      catch(_ip.EngineException2 ex) {
        throw new GardeLiaImapException(ex);
      }
    }
    public void FetchMessageInfo()
    {
      RTKCheck();
      try {
        obj.FetchMessageInfo();
      }
      catch(_ip.EngineException2 ex) {
        throw new GardeLiaImapException(ex);
      }
    }
    public void FetchMessagePart(string partId)
    {
      RTKCheck();
      try {
        obj.FetchPart(partId);
      }
      catch(_ip.EngineException2 ex) {
        throw new GardeLiaImapException(ex);
      }
    }
    public void FetchMessagePartHeaders(string partId)
    {
      RTKCheck();
      try {
        obj.FetchPartHeaders(partId);
      }
      catch(_ip.EngineException2 ex) {
        throw new GardeLiaImapException(ex);
      }
    }
    public void FetchMessageText()
    {
      RTKCheck();
      try {
        obj.FetchText();
      }
      catch(_ip.EngineException2 ex) {
        throw new GardeLiaImapException(ex);
      }
    }
    public void GetMailboxACL()
    {
      RTKCheck();
      try {
        obj.GetAcl();
      }
      catch(_ip.EngineException2 ex) {
        throw new GardeLiaImapException(ex);
      }
    }
    public void Interrupt()
    {
      RTKCheck();
      try {
        // Goes through RTKCheck and then the session's DoInterrupt. It is a normal synchronous
        // call that returns after the session does.
        obj.DoInterrupt();
      }
      catch(_ip.EngineException2 ex) {
        throw new GardeLiaImapException(ex);
      }
    }
    public void ListMailboxes()
    {
      RTKCheck();
      try {
        obj.ListMailboxes();
      }
      catch(_ip.EngineException2 ex) {
        throw new GardeLiaImapException(ex);
      }
    }
    public void ListSubscribedMailboxes()
    {
      RTKCheck();
      try {
        obj.ListSubscribed();
      }
      catch(_ip.EngineException2 ex) {
        throw new GardeLiaImapException(ex);
      }
    }
    public string LocalizeDate(string dateTime)
    {
      RTKCheck();
      try {
        // The date string is passed to the session's DecodeHeaderValue and its result returned
        // unchanged.
        return obj.DecodeHeaderValue(dateTime);
      }
      catch(_ip.EngineException2 ex) {
        throw new GardeLiaImapException(ex);
      }
    }
    public void MoveToMailbox()
    {
      RTKCheck();
      try {
        obj.MoveMessages();
      }
      catch(_ip.EngineException2 ex) {
        throw new GardeLiaImapException(ex);
      }
    }
    public void Noop()
    {
      RTKCheck();
      try {
        obj.Noop();
      }
      catch(_ip.EngineException2 ex) {
        throw new GardeLiaImapException(ex);
      }
    }
    public void RenameMailbox(string newName)
    {
      RTKCheck();
      try {
        obj.RenameMailbox(newName);
      }
      catch(_ip.EngineException2 ex) {
        throw new GardeLiaImapException(ex);
      }
    }
    public void Reset()
    {
      RTKCheck();
      try {
        // Resets through the session's DoReset. Fields held by this wrapper, such as rtk, rtk_pass
        // and invoker, are not touched.
        obj.DoReset();
      }
      catch(_ip.EngineException2 ex) {
        throw new GardeLiaImapException(ex);
      }
    }
    public void ResetMessageFlags()
    {
      RTKCheck();
      try {
        obj.ResetFlags();
      }
      catch(_ip.EngineException2 ex) {
        throw new GardeLiaImapException(ex);
      }
    }
    public void SearchMailbox(string searchCriteria)
    {
      RTKCheck();
      try {
        // The criteria string goes to the session unchanged; no parsing or validation happens
        // here.
        obj.Search(searchCriteria);
      }
      catch(_ip.EngineException2 ex) {
        throw new GardeLiaImapException(ex);
      }
    }
    public void SelectMailbox()
    {
      RTKCheck();
      try {
        obj.SelectMailbox();
      }
      catch(_ip.EngineException2 ex) {
        throw new GardeLiaImapException(ex);
      }
    }
    public void SendCommand(string command)
    {
      RTKCheck();
      try {
        // Preferred over the obsolete Command setter, which reaches the session through a
        // different call.
        obj.SendImapCommand(command);
      }
      catch(_ip.EngineException2 ex) {
        throw new GardeLiaImapException(ex);
      }
    }
    public void SetMailboxACL(string user, string rights)
    {
      RTKCheck();
      try {
        obj.SetAcl(user, rights);
      }
      catch(_ip.EngineException2 ex) {
        throw new GardeLiaImapException(ex);
      }
    }
    public void SetMessageStream(System.IO.Stream messageStream)
    {
      RTKCheck();
      try {
        // The stream must be a _ip.MessageStream. Any other Stream makes the cast throw
        // InvalidCastException, which is not EngineException2 and escapes unwrapped.
        obj.SetMessageStream((_ip.MessageStream)messageStream);
      }
      catch(_ip.EngineException2 ex) {
        throw new GardeLiaImapException(ex);
      }
    }
    public void StartIdle()
    {
      RTKCheck();
      try {
        // Forwards to the session's StartIdle; StopIdle below goes to the session's StopIdle.
        obj.StartIdle();
      }
      catch(_ip.EngineException2 ex) {
        throw new GardeLiaImapException(ex);
      }
    }
    public void StopIdle()
    {
      RTKCheck();
      try {
        obj.StopIdle();
      }
      catch(_ip.EngineException2 ex) {
        throw new GardeLiaImapException(ex);
      }
    }
    public void SubscribeMailbox()
    {
      RTKCheck();
      try {
        obj.Subscribe();
      }
      catch(_ip.EngineException2 ex) {
        throw new GardeLiaImapException(ex);
      }
    }
    public void UnsetMessageFlags()
    {
      RTKCheck();
      try {
        // Clearing flags goes through the session's RemoveFlags; adding uses AddFlags and
        // resetting uses ResetFlags.
        obj.RemoveFlags();
      }
      catch(_ip.EngineException2 ex) {
        throw new GardeLiaImapException(ex);
      }
    }
    public void UnsubscribeMailbox()
    {
      RTKCheck();
      try {
        // Last of the forwarding methods: key check first, then the session call, with
        // EngineException2 rethrown as the wrapper exception.
        obj.Unsubscribe();
      }
      catch(_ip.EngineException2 ex) {
        throw new GardeLiaImapException(ex);
      }
    }
    #endregion    

}

}
