/*
 * Wraps an IMAP client core object as a designer-friendly .NET component, so that applications see
 * ordinary properties, methods and events. The constructor builds the core with this component as
 * its event sink and shares one lock object with it, then checks the license once. The core calls
 * back through the public Fire* methods. Each of these fills an event-args object and raises the
 * matching .NET event, either directly or marshalled through InvokeThrough, and it writes any
 * handler-set flags back into single-element arrays the core passed in. Properties and methods
 * forward to the core, and they turn core SBException failures into the component's own exception
 * types.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing.Design;
using System.Security.Permissions;
using nsoftware.SecureBlackbox;

using sbx220w;

namespace nsoftware.SecureBlackbox {
/// <summary>
/// The component is raised by the core through the IIMAPClientEventSink calls below. The designer
/// shows the TLSShutdown event first, and license checks go through the named provider type.
/// </summary>
[LicenseProvider(typeof(nsoftware.SecureBlackbox.ImapclientExtraValues))]
[DefaultEvent("OnTLSShutdown")]
public class Imapclient : System.ComponentModel.Component, System.IDisposable, IIMAPClientEventSink, IComponentHost {
  #region Event Handler Support Classes
		/// <summary>
		/// Each delegate takes the component as sender plus an event-specific args object, and that
		/// object is built fresh for every Fire* call.
		/// </summary>
		public delegate void OnSupercoreInterceptHandler(object sender, ImapclientSupercoreInterceptEventArgs e);
		public delegate void OnBeforeAuthHandler(object sender, ImapclientBeforeAuthEventArgs e);
		public delegate void OnCommandHandler(object sender, ImapclientCommandEventArgs e);
		public delegate void OnCommandDataHandler(object sender, ImapclientCommandDataEventArgs e);
		public delegate void OnCommandReplyHandler(object sender, ImapclientCommandReplyEventArgs e);
		public delegate void OnCommandReplyDataHandler(object sender, ImapclientCommandReplyDataEventArgs e);
		public delegate void OnErrorHandler(object sender, ImapclientErrorEventArgs e);
		public delegate void OnMailboxStatusHandler(object sender, ImapclientMailboxStatusEventArgs e);
		public delegate void OnNotificationHandler(object sender, ImapclientNotificationEventArgs e);
		public delegate void OnProgressHandler(object sender, ImapclientProgressEventArgs e);
		public delegate void OnTLSCertNeededHandler(object sender, ImapclientTLSCertNeededEventArgs e);
		public delegate void OnTLSCertValidateHandler(object sender, ImapclientTLSCertValidateEventArgs e);
		public delegate void OnTLSEstablishedHandler(object sender, ImapclientTLSEstablishedEventArgs e);
		public delegate void OnTLSHandshakeHandler(object sender, ImapclientTLSHandshakeEventArgs e);
		public delegate void OnTLSPSKHandler(object sender, ImapclientTLSPSKEventArgs e);
		public delegate void OnTLSShutdownHandler(object sender, ImapclientTLSShutdownEventArgs e);
#endregion

  /// <summary>
  /// This is a private token passed to LicenseManager.LockContext and UnlockContext, so that only
  /// this class can unlock the context it locked. It is static so every instance uses the same
  /// token.
  /// </summary>
  private static readonly object licenseManagerLock = new object();
  /// <summary>
  /// This core does the protocol work, and every property and method below delegates to it. It is
  /// created in the constructor and disposed in MyDispose.
  /// </summary>
  private IMAPClientCore obj;
  /// <summary>
  /// This lock object is shared with the core at construction. The Fire* methods lock it while
  /// waiting for a marshalled handler, so the core and this wrapper coordinate on the same monitor.
  /// </summary>
  private object syncObj;
  /// <summary>
  /// Holds the value the RuntimeLicense property returns. It is set by the string constructor, by
  /// the RuntimeLicense setter or lazily by its getter, and it is passed to sblcpp.Runtime.Process
  /// on the first method call when no earlier check passed.
  /// </summary>
  private string rtk;
  /// <summary>
  /// When this control is set and the calling thread is not its UI thread, every event handler runs
  /// on that control's thread, and the Fire* methods block until it finishes.
  /// </summary>
  private Control invoker;

    /// <summary>
    /// Holds the License returned by LicenseManager.Validate in the design-time or non-web path,
    /// and it is released in MyDispose.
    /// </summary>
    private License lob;

  #region GetExtraValues
  /// <summary>
  /// A static context object consulted before GetHttpContextBase, and the shown code never assigns
  /// it.
  /// </summary>
  private static Object httpCtx = null;
  /// <summary>
  /// Returns null in the shown code, and it is only reached when httpCtx is null.
  /// </summary>
  private static Object GetHttpContextBase() {
      return null;
  }
  /// <summary>
  /// Returns httpCtx when it is set and otherwise the base lookup. Any exception from that lookup
  /// yields null, so the constructor treats the failure as a non-web context.
  /// </summary>
  private static Object GetHttpContext() {
      try {
          return httpCtx ?? GetHttpContextBase();
      } catch {
      	return null;
      }
  }
  #endregion

  #region Construction/destruction
  /// <summary>
  /// The parameterless, key-only and container-only constructors all forward to the full
  /// constructor with null for whatever they omit.
  /// </summary>
  public Imapclient() : this(null, null) {}
  public Imapclient(string rtk) : this(null, rtk) {}
  public Imapclient(System.ComponentModel.IContainer container) : this(container, null) {}
  /// <summary>
  /// Set once a license check has succeeded. Every public method tests it before touching the core
  /// and runs the runtime check at most once per instance.
  /// </summary>
  private bool rtk_pass = false;
  /// <summary>
  /// Registers with an optional container, creates the core, applies defaults and then picks one of
  /// three license paths. These are a quick check, an explicit runtime key, or LicenseManager
  /// validation, which branches on web context versus otherwise.
  /// </summary>
  public Imapclient(System.ComponentModel.IContainer container, string rtk) {
    // Adding to the container lets the container dispose this component along with its other
    // children.
    if (container != null) container.Add(this);

    // The toolkit is initialized before the core is created, so the core can rely on it.
    Toolkit.Initialize();
    try {
      // The same lock object is handed to the core and used by the Fire* methods, so both sides
      // wait on one monitor.
      syncObj = new object();
      // Passing this makes the component the core's event sink, and every Fire* method below is
      // reached that way.
      obj = new IMAPClientCore(this, syncObj);
      // The core starts with FIPS mode off and with empty, non-null username and password, which
      // match the DefaultValue attributes on those properties.
      obj.set_SystemFIPSMode(false);
      obj.set_Password("");
      obj.set_Username("");
    } catch (SBException) {}

    // If the quick check passes, no key is needed. Otherwise a supplied key is stored, processed
    // and given to the toolkit, and rtk_pass is then true. With no key, rtk_pass stays false, and
    // the first method call runs Process with a null rtk.
    if (SBLSupport.QuickCheck()) {    this.rtk_pass = true; }
    else {    if (rtk != null)    {      this.rtk = rtk;      sblcpp.Runtime.Process(304, typeof(Imapclient), rtk);      rtk_pass = true;      Toolkit.Config(rtk);    }
    else { if (GetHttpContext() != null && (LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime)) { // web context
            // Locking on the LicenseManager type serializes the swap of the process-wide
            // CurrentContext across instances created on different threads.
            lock (typeof(LicenseManager)) {
              LicenseContext currentContext = LicenseManager.CurrentContext;
              try {
                // A RuntimeLicenseContext is installed temporarily, so validation uses runtime
                // rules whatever context the host had set.
                LicenseManager.CurrentContext = new RuntimeLicenseContext();
                // Locking the context stops other code from replacing CurrentContext while this
                // validation runs.
                LicenseManager.LockContext(licenseManagerLock);
                // The License this returns is not kept on this path, so lob stays null, and
                // validation failures are caught and ignored.
                LicenseManager.Validate(typeof(Imapclient), this);
              } catch (Exception ex) {
              } finally { LicenseManager.UnlockContext(licenseManagerLock); LicenseManager.CurrentContext = currentContext;}
            }
          }    else {
             // Outside a web runtime context, validation failure throws from the constructor. On
             // success, the License is held in lob until dispose.
             lob = LicenseManager.Validate(typeof(Imapclient), this);
          } } }
  }

	/// <summary>
	/// Releases the held License once and nulls it. It then disposes the core.
	/// </summary>
	private void MyDispose() {
	  // Nulling lob keeps a second dispose from disposing the same License again.
	  if (lob != null) { lob.Dispose(); lob = null; }
	  if (obj != null) obj.Dispose();
	}

  /// <summary>
  /// Hidden from the property grid but serialized as content. The getter can derive and cache a key
  /// on first read.
  /// </summary>
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [System.ComponentModel.Category("IMAPClient")]
  [System.ComponentModel.Browsable(false)]
  [System.ComponentModel.Description("Runtime license key (derived automatically from the development license).")]
  [System.ComponentModel.DefaultValue("")]
  public string RuntimeLicense {
    get {
      // A cached non-empty key is returned without calling the runtime again.
      if (rtk != null && rtk.Length > 0) return rtk;
      try {
        int loc = 0;
        // The runtime fills loc through ref, and its string result becomes the cached key. Any
        // exception leaves rtk as it was.
        rtk = sblcpp.Runtime.Process(304, typeof(Imapclient), ref loc);
      } catch (Exception ex) { }
      // Only a non-empty key is passed to the toolkit, and null is reported as an empty string.
      // For example, if Process returns "", the getter returns "" and Toolkit.Config is not
      // called.
      if (!String.IsNullOrEmpty(rtk)) {        Toolkit.Config(rtk);      }      return rtk == null ? "" : rtk;
    }
    set {
      // The literal "-" is a reset. It clears the stored key and configures the toolkit with an
      // empty string, so the next get tries to derive a key again.
      if (value == "-") {
        rtk = null;
        Toolkit.Config("");
      } else {
        // A null or empty value is ignored and leaves the current key and toolkit configuration
        // unchanged. Any other value replaces both.
        if (value != null && value.Length > 0) {
          rtk = value;
          Toolkit.Config(rtk);
        }
      }
    }
  }

  /// <summary>
  /// The base Dispose runs in finally, so component cleanup such as container removal still happens
  /// if disposing the License or core throws.
  /// </summary>
  protected override void Dispose(bool disposing) {
    try {
      MyDispose();
    } finally {
      base.Dispose(disposing);
    }
  }
  #endregion

  #region Events
  /// <summary>
  /// A null value, the default, raises events on whichever thread the core fires them from.
  /// </summary>
  [Browsable(true)]
  [DefaultValue(null)]
  [Description("If set to a valid Control, all event calls are synchronized through it.")]
  public Control InvokeThrough { get { return invoker; } set { invoker = value; } }

  [ParenthesizePropertyName(true)]
  [DefaultValue("SecureBlackbox 2022 - www.vendor.example")]
  [Description("Information about the component. Click to visit the product web page.")]
  [Editor(typeof(AboutImapclientTypeEditor), typeof(UITypeEditor))]
  public string About { get { return "SecureBlackbox 2022 [Build 8874]"; } set { } }

  /// <summary>
  /// The lock object lives in the core. This property only forwards get and set, and it throws if
  /// the core was not created.
  /// </summary>
  [Browsable(false)]
  [Description("Gets or sets an object that can be used to synchronize access to this component.")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public object SyncRoot { get { return obj.get_SyncRoot();} set  { obj.set_SyncRoot(value); } }

	#region Event handler properties
	/// <summary>
	/// Raised through FireSupercoreIntercept with an operation id, a string id and a reference to
	/// an internal core object.
	/// </summary>
	[Description("Allows to work with underlying SBB component.")]
	public event OnSupercoreInterceptHandler OnSupercoreIntercept;

	[Description("Fires before the authentication starts.")]
	public event OnBeforeAuthHandler OnBeforeAuth;

	[Description("Reports a command sent to the server.")]
	public event OnCommandHandler OnCommand;

	[Description("Returns the data that accompanies the command.")]
	public event OnCommandDataHandler OnCommandData;

	[Description("Reports the receipt of a reply to a command.")]
	public event OnCommandReplyHandler OnCommandReply;

	[Description("Returns the data that accompanies a reply to a command.")]
	public event OnCommandReplyDataHandler OnCommandReplyData;

	/// <summary>
	/// Handlers of this event are also called when any other event handler throws, carrying the
	/// wrapped exception's number and message.
	/// </summary>
	[Description("Provides information about errors during SMTP operations.")]
	public event OnErrorHandler OnError;

	[Description("Reports the mailbox status returned from the server.")]
	public event OnMailboxStatusHandler OnMailboxStatus;

	[Description("This event notifies the application about an underlying control flow event.")]
	public event OnNotificationHandler OnNotification;

	[Description("Reports the progress of the data transfer operation.")]
	public event OnProgressHandler OnProgress;

	[Description("Fires when a remote TLS party requests a client certificate.")]
	public event OnTLSCertNeededHandler OnTLSCertNeeded;

	/// <summary>
	/// A handler can set Accept, and FireTLSCertValidate copies the final value back to the core
	/// through its bool array.
	/// </summary>
	[Description("This event is fired upon receipt of the TLS server's certificate, allowing the user to control its acceptance.")]
	public event OnTLSCertValidateHandler OnTLSCertValidate;

	[Description("Fires when a TLS handshake with Host successfully completes.")]
	public event OnTLSEstablishedHandler OnTLSEstablished;

	[Description("Fires when a new TLS handshake is initiated, before the handshake commences.")]
	public event OnTLSHandshakeHandler OnTLSHandshake;

	[Description("Notifies the application about the PSK key exchange.")]
	public event OnTLSPSKHandler OnTLSPSK;

	[Description("Reports the graceful closure of a TLS connection.")]
	public event OnTLSShutdownHandler OnTLSShutdown;
	#endregion

	#endregion

	#region Event trigger methods
	/// <summary>
	/// Shows the pattern every Fire* method follows. It does nothing without subscribers. Otherwise
	/// it builds args, invokes the handlers directly or through InvokeThrough, and reports handler
	/// exceptions rather than letting them escape into the core.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireSupercoreIntercept(int opId, string id, object sbbObj) {
	  if (OnSupercoreIntercept != null) {
		ImapclientSupercoreInterceptEventArgs e = new ImapclientSupercoreInterceptEventArgs();
		// Every args object gets its Charset from the core's get_InBytes before the event-specific
		// fields are set.
		e.Charset = obj.get_InBytes();
		e._opId = opId;
		e._id = id;
		e._obj = sbbObj;
		try {
		// Marshalling happens only when a control is set and the current thread is not its owner.
		// Otherwise the handlers run inline on the core's thread.
		if (invoker != null && invoker.InvokeRequired) {
		  // BeginInvoke queues the handlers on the UI thread. This thread then polls IsCompleted,
		  // waiting on syncObj in 10 ms slices, and EndInvoke rethrows any handler exception here
		  // so the catch below sees it.
		  lock (syncObj) { IAsyncResult iaRes = invoker.BeginInvoke(OnSupercoreIntercept, new object[] {this, e}); while (!iaRes.IsCompleted) { SyncHelper.Wait(syncObj, 10); } invoker.EndInvoke(iaRes); }
		} else {
		OnSupercoreIntercept(this, e);
		}
		} catch (Exception ex) {
		  // The handler failure is wrapped with code -1 and a message naming the event, so OnError
		  // subscribers can tell which handler failed.
		  SBException sbEx = new SBException(ex, -1, "An unhandled error occurred in the SupercoreIntercept event handler: "+ex.Message);
		  if (OnError != null) {
			ImapclientErrorEventArgs errorEventArgs = new ImapclientErrorEventArgs();
			errorEventArgs._ErrorCode = sbEx.Number;
			errorEventArgs._Description = sbEx.Message;
			OnError(this, errorEventArgs);
		  }
		  // The wrapped exception is handed to the core through FireExternalException and is not
		  // rethrown, so control returns normally to the core.
		  obj.FireExternalException = sbEx;
		}
	  }
	}

	/// <summary>
	/// Has no parameters beyond the shared Charset, and it follows the same dispatch and error
	/// routing as FireSupercoreIntercept.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireBeforeAuth() {
	  if (OnBeforeAuth != null) {
                ImapclientBeforeAuthEventArgs e = new ImapclientBeforeAuthEventArgs();
e.Charset = obj.get_InBytes();
		try {
		if (invoker != null && invoker.InvokeRequired) {
		  lock (syncObj) { IAsyncResult iaRes = invoker.BeginInvoke(OnBeforeAuth, new object[] {this, e}); while (!iaRes.IsCompleted) { SyncHelper.Wait(syncObj, 10); } invoker.EndInvoke(iaRes); }
		} else {
		OnBeforeAuth(this, e);
		}
		} catch (Exception ex) {
		  SBException sbEx = new SBException(ex, -1, "An unhandled error occurred in the BeforeAuth event handler: "+ex.Message);
		  if (OnError != null) {
			ImapclientErrorEventArgs errorEventArgs = new ImapclientErrorEventArgs();
			errorEventArgs._ErrorCode = sbEx.Number;
			errorEventArgs._Description = sbEx.Message;
			OnError(this, errorEventArgs);
		  }
		  obj.FireExternalException = sbEx;
		}
	  }
	}

	/// <summary>
	/// Passes the command text to handlers. A handler failure goes to OnError, and then to the core
	/// through FireExternalException.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireCommand(string cmd) {
	  if (OnCommand != null) {
                ImapclientCommandEventArgs e = new ImapclientCommandEventArgs();
e.Charset = obj.get_InBytes();
e._Cmd = cmd;
		try {
		if (invoker != null && invoker.InvokeRequired) {
		  lock (syncObj) { IAsyncResult iaRes = invoker.BeginInvoke(OnCommand, new object[] {this, e}); while (!iaRes.IsCompleted) { SyncHelper.Wait(syncObj, 10); } invoker.EndInvoke(iaRes); }
		} else {
		OnCommand(this, e);
		}
		} catch (Exception ex) {
		  SBException sbEx = new SBException(ex, -1, "An unhandled error occurred in the Command event handler: "+ex.Message);
		  if (OnError != null) {
			ImapclientErrorEventArgs errorEventArgs = new ImapclientErrorEventArgs();
			errorEventArgs._ErrorCode = sbEx.Number;
			errorEventArgs._Description = sbEx.Message;
			OnError(this, errorEventArgs);
		  }
		  obj.FireExternalException = sbEx;
		}
	  }
	}

	/// <summary>
	/// Carries the command and its accompanying data as two separate strings on the args object.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireCommandData(string cmd, string data) {
	  if (OnCommandData != null) {
                ImapclientCommandDataEventArgs e = new ImapclientCommandDataEventArgs();
e.Charset = obj.get_InBytes();
e._Cmd = cmd;
e._Data = data;
		try {
		if (invoker != null && invoker.InvokeRequired) {
		  lock (syncObj) { IAsyncResult iaRes = invoker.BeginInvoke(OnCommandData, new object[] {this, e}); while (!iaRes.IsCompleted) { SyncHelper.Wait(syncObj, 10); } invoker.EndInvoke(iaRes); }
		} else {
		OnCommandData(this, e);
		}
		} catch (Exception ex) {
		  SBException sbEx = new SBException(ex, -1, "An unhandled error occurred in the CommandData event handler: "+ex.Message);
		  if (OnError != null) {
			ImapclientErrorEventArgs errorEventArgs = new ImapclientErrorEventArgs();
			errorEventArgs._ErrorCode = sbEx.Number;
			errorEventArgs._Description = sbEx.Message;
			OnError(this, errorEventArgs);
		  }
		  obj.FireExternalException = sbEx;
		}
	  }
	}

	/// <summary>
	/// Pairs the command with the reply text the core received for it.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireCommandReply(string cmd, string reply) {
	  if (OnCommandReply != null) {
                ImapclientCommandReplyEventArgs e = new ImapclientCommandReplyEventArgs();
e.Charset = obj.get_InBytes();
e._Cmd = cmd;
e._Reply = reply;
		try {
		if (invoker != null && invoker.InvokeRequired) {
		  lock (syncObj) { IAsyncResult iaRes = invoker.BeginInvoke(OnCommandReply, new object[] {this, e}); while (!iaRes.IsCompleted) { SyncHelper.Wait(syncObj, 10); } invoker.EndInvoke(iaRes); }
		} else {
		OnCommandReply(this, e);
		}
		} catch (Exception ex) {
		  SBException sbEx = new SBException(ex, -1, "An unhandled error occurred in the CommandReply event handler: "+ex.Message);
		  if (OnError != null) {
			ImapclientErrorEventArgs errorEventArgs = new ImapclientErrorEventArgs();
			errorEventArgs._ErrorCode = sbEx.Number;
			errorEventArgs._Description = sbEx.Message;
			OnError(this, errorEventArgs);
		  }
		  obj.FireExternalException = sbEx;
		}
	  }
	}

	/// <summary>
	/// Like FireCommandData, but for data that accompanies a reply.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireCommandReplyData(string cmd, string data) {
	  if (OnCommandReplyData != null) {
                ImapclientCommandReplyDataEventArgs e = new ImapclientCommandReplyDataEventArgs();
e.Charset = obj.get_InBytes();
e._Cmd = cmd;
e._Data = data;
		try {
		if (invoker != null && invoker.InvokeRequired) {
		  lock (syncObj) { IAsyncResult iaRes = invoker.BeginInvoke(OnCommandReplyData, new object[] {this, e}); while (!iaRes.IsCompleted) { SyncHelper.Wait(syncObj, 10); } invoker.EndInvoke(iaRes); }
		} else {
		OnCommandReplyData(this, e);
		}
		} catch (Exception ex) {
		  SBException sbEx = new SBException(ex, -1, "An unhandled error occurred in the CommandReplyData event handler: "+ex.Message);
		  if (OnError != null) {
			ImapclientErrorEventArgs errorEventArgs = new ImapclientErrorEventArgs();
			errorEventArgs._ErrorCode = sbEx.Number;
			errorEventArgs._Description = sbEx.Message;
			OnError(this, errorEventArgs);
		  }
		  obj.FireExternalException = sbEx;
		}
	  }
	}

	/// <summary>
	/// Unlike the other Fire* methods, a failing Error handler is not reported to OnError again,
	/// which avoids re-entering the handler that just threw. The failure only goes to the core.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireError(int errorCode, string description) {
	  if (OnError != null) {
                ImapclientErrorEventArgs e = new ImapclientErrorEventArgs();
e.Charset = obj.get_InBytes();
e._ErrorCode = errorCode;
e._Description = description;
		try {
		if (invoker != null && invoker.InvokeRequired) {
		  lock (syncObj) { IAsyncResult iaRes = invoker.BeginInvoke(OnError, new object[] {this, e}); while (!iaRes.IsCompleted) { SyncHelper.Wait(syncObj, 10); } invoker.EndInvoke(iaRes); }
		} else {
		OnError(this, e);
		}
		} catch (Exception ex) {
		  // If the OnError handler throws, its exception is only wrapped and passed to the core.
		  SBException sbEx = new SBException(ex, -1, "An unhandled error occurred in the Error event handler: "+ex.Message);
		  obj.FireExternalException = sbEx;
		}
	  }
	}

	/// <summary>
	/// Copies the name and the five counters from the core into the args unchanged, with no
	/// validation or conversion.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireMailboxStatus(string name, int totalMessages, int recentMessages, int unseenMessages, int nextUID, int UIDValidity) {
	  if (OnMailboxStatus != null) {
                ImapclientMailboxStatusEventArgs e = new ImapclientMailboxStatusEventArgs();
e.Charset = obj.get_InBytes();
e._Name = name;
e._TotalMessages = totalMessages;
e._RecentMessages = recentMessages;
e._UnseenMessages = unseenMessages;
e._NextUID = nextUID;
e._UIDValidity = UIDValidity;
		try {
		if (invoker != null && invoker.InvokeRequired) {
		  lock (syncObj) { IAsyncResult iaRes = invoker.BeginInvoke(OnMailboxStatus, new object[] {this, e}); while (!iaRes.IsCompleted) { SyncHelper.Wait(syncObj, 10); } invoker.EndInvoke(iaRes); }
		} else {
		OnMailboxStatus(this, e);
		}
		} catch (Exception ex) {
		  SBException sbEx = new SBException(ex, -1, "An unhandled error occurred in the MailboxStatus event handler: "+ex.Message);
		  if (OnError != null) {
			ImapclientErrorEventArgs errorEventArgs = new ImapclientErrorEventArgs();
			errorEventArgs._ErrorCode = sbEx.Number;
			errorEventArgs._Description = sbEx.Message;
			OnError(this, errorEventArgs);
		  }
		  obj.FireExternalException = sbEx;
		}
	  }
	}

	/// <summary>
	/// Forwards a generic event id and parameter string from the core without interpreting them.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireNotification(string eventID, string eventParam) {
	  if (OnNotification != null) {
                ImapclientNotificationEventArgs e = new ImapclientNotificationEventArgs();
e.Charset = obj.get_InBytes();
e._EventID = eventID;
e._EventParam = eventParam;
		try {
		if (invoker != null && invoker.InvokeRequired) {
		  lock (syncObj) { IAsyncResult iaRes = invoker.BeginInvoke(OnNotification, new object[] {this, e}); while (!iaRes.IsCompleted) { SyncHelper.Wait(syncObj, 10); } invoker.EndInvoke(iaRes); }
		} else {
		OnNotification(this, e);
		}
		} catch (Exception ex) {
		  SBException sbEx = new SBException(ex, -1, "An unhandled error occurred in the Notification event handler: "+ex.Message);
		  if (OnError != null) {
			ImapclientErrorEventArgs errorEventArgs = new ImapclientErrorEventArgs();
			errorEventArgs._ErrorCode = sbEx.Number;
			errorEventArgs._Description = sbEx.Message;
			OnError(this, errorEventArgs);
		  }
		  obj.FireExternalException = sbEx;
		}
	  }
	}

	/// <summary>
	/// The cancel argument is a one-element array that acts as an in/out flag, so a handler can ask
	/// the core to stop the transfer.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireProgress(long total, long current, bool[] cancel) {
	  if (OnProgress != null) {
                ImapclientProgressEventArgs e = new ImapclientProgressEventArgs();
e.Charset = obj.get_InBytes();
e._Total = total;
e._Current = current;
// The current flag is read before dispatch, so handlers see the core's value. A null or empty
// array throws here, outside the try, and the exception reaches the core.
e._Cancel = cancel[0];
		try {
		// The condition is inverted from the other Fire* methods, but the outcome is the same:
		// inline unless a control is set and needs invoking.
		if (invoker == null || !invoker.InvokeRequired) {
		  OnProgress(this, e);
		} else {
		  lock (syncObj) { IAsyncResult iaRes = invoker.BeginInvoke(OnProgress, new object[] {this, e}); while (!iaRes.IsCompleted) { SyncHelper.Wait(syncObj, 10); } invoker.EndInvoke(iaRes); }
		}
		} catch (Exception ex) {
		  SBException sbEx = new SBException(ex, -1, "An unhandled error occurred in the Progress event handler: "+ex.Message);
		  if (OnError != null) {
			ImapclientErrorEventArgs errorEventArgs = new ImapclientErrorEventArgs();
			errorEventArgs._ErrorCode = sbEx.Number;
			errorEventArgs._Description = sbEx.Message;
			OnError(this, errorEventArgs);
		  }
		  obj.FireExternalException = sbEx;
		}
		// The flag is written back after the try and catch, so a Cancel set before a handler threw
		// still reaches the core.
		cancel[0] = e._Cancel;
	  }
	}

	/// <summary>
	/// Supplies the host and the CA names text, and any client chain a handler sets is read from
	/// the component's ClientChain property, not from the args.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireTLSCertNeeded(string host, string CANames) {
	  if (OnTLSCertNeeded != null) {
                ImapclientTLSCertNeededEventArgs e = new ImapclientTLSCertNeededEventArgs();
e.Charset = obj.get_InBytes();
e._Host = host;
e._CANames = CANames;
		try {
		if (invoker != null && invoker.InvokeRequired) {
		  lock (syncObj) { IAsyncResult iaRes = invoker.BeginInvoke(OnTLSCertNeeded, new object[] {this, e}); while (!iaRes.IsCompleted) { SyncHelper.Wait(syncObj, 10); } invoker.EndInvoke(iaRes); }
		} else {
		OnTLSCertNeeded(this, e);
		}
		} catch (Exception ex) {
		  SBException sbEx = new SBException(ex, -1, "An unhandled error occurred in the TLSCertNeeded event handler: "+ex.Message);
		  if (OnError != null) {
			ImapclientErrorEventArgs errorEventArgs = new ImapclientErrorEventArgs();
			errorEventArgs._ErrorCode = sbEx.Number;
			errorEventArgs._Description = sbEx.Message;
			OnError(this, errorEventArgs);
		  }
		  obj.FireExternalException = sbEx;
		}
	  }
	}

	/// <summary>
	/// Handlers decide acceptance of the server certificate, and the core sees the outcome only
	/// through accept[0] after this returns.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireTLSCertValidate(string serverHost, string serverIP, bool[] accept) {
	  if (OnTLSCertValidate != null) {
                ImapclientTLSCertValidateEventArgs e = new ImapclientTLSCertValidateEventArgs();
e.Charset = obj.get_InBytes();
e._ServerHost = serverHost;
e._ServerIP = serverIP;
// Handlers start from the core's current decision, so a handler that does nothing leaves the
// core's default acceptance unchanged.
e._Accept = accept[0];
		try {
		if (invoker == null || !invoker.InvokeRequired) {
		  OnTLSCertValidate(this, e);
		} else {
		  lock (syncObj) { IAsyncResult iaRes = invoker.BeginInvoke(OnTLSCertValidate, new object[] {this, e}); while (!iaRes.IsCompleted) { SyncHelper.Wait(syncObj, 10); } invoker.EndInvoke(iaRes); }
		}
		} catch (Exception ex) {
		  SBException sbEx = new SBException(ex, -1, "An unhandled error occurred in the TLSCertValidate event handler: "+ex.Message);
		  if (OnError != null) {
			ImapclientErrorEventArgs errorEventArgs = new ImapclientErrorEventArgs();
			errorEventArgs._ErrorCode = sbEx.Number;
			errorEventArgs._Description = sbEx.Message;
			OnError(this, errorEventArgs);
		  }
		  obj.FireExternalException = sbEx;
		}
		// This runs even when the handler threw, so the core receives the value of Accept at the
		// moment of failure.
		accept[0] = e._Accept;
	  }
	}

	/// <summary>
	/// Reports the negotiated version, cipher suite and connection id. Setting Abort in a handler
	/// is returned through abort[0].
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireTLSEstablished(string host, string version, string ciphersuite, byte[] connectionId, bool[] abort) {
	  if (OnTLSEstablished != null) {
                ImapclientTLSEstablishedEventArgs e = new ImapclientTLSEstablishedEventArgs();
e.Charset = obj.get_InBytes();
e._Host = host;
e._Version = version;
e._Ciphersuite = ciphersuite;
e._ConnectionId = connectionId;
e._Abort = abort[0];
		try {
		if (invoker == null || !invoker.InvokeRequired) {
		  OnTLSEstablished(this, e);
		} else {
		  lock (syncObj) { IAsyncResult iaRes = invoker.BeginInvoke(OnTLSEstablished, new object[] {this, e}); while (!iaRes.IsCompleted) { SyncHelper.Wait(syncObj, 10); } invoker.EndInvoke(iaRes); }
		}
		} catch (Exception ex) {
		  SBException sbEx = new SBException(ex, -1, "An unhandled error occurred in the TLSEstablished event handler: "+ex.Message);
		  if (OnError != null) {
			ImapclientErrorEventArgs errorEventArgs = new ImapclientErrorEventArgs();
			errorEventArgs._ErrorCode = sbEx.Number;
			errorEventArgs._Description = sbEx.Message;
			OnError(this, errorEventArgs);
		  }
		  obj.FireExternalException = sbEx;
		}
		abort[0] = e._Abort;
	  }
	}

	/// <summary>
	/// Fires before the handshake, so a handler can set Abort to stop the connection before any TLS
	/// exchange.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireTLSHandshake(string host, bool[] abort) {
	  if (OnTLSHandshake != null) {
                ImapclientTLSHandshakeEventArgs e = new ImapclientTLSHandshakeEventArgs();
e.Charset = obj.get_InBytes();
e._Host = host;
e._Abort = abort[0];
		try {
		if (invoker == null || !invoker.InvokeRequired) {
		  OnTLSHandshake(this, e);
		} else {
		  lock (syncObj) { IAsyncResult iaRes = invoker.BeginInvoke(OnTLSHandshake, new object[] {this, e}); while (!iaRes.IsCompleted) { SyncHelper.Wait(syncObj, 10); } invoker.EndInvoke(iaRes); }
		}
		} catch (Exception ex) {
		  SBException sbEx = new SBException(ex, -1, "An unhandled error occurred in the TLSHandshake event handler: "+ex.Message);
		  if (OnError != null) {
			ImapclientErrorEventArgs errorEventArgs = new ImapclientErrorEventArgs();
			errorEventArgs._ErrorCode = sbEx.Number;
			errorEventArgs._Description = sbEx.Message;
			OnError(this, errorEventArgs);
		  }
		  obj.FireExternalException = sbEx;
		}
		abort[0] = e._Abort;
	  }
	}

	/// <summary>
	/// Passes the host and the server's hint text. Nothing is written back to the core from this
	/// event.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireTLSPSK(string host, string hint) {
	  if (OnTLSPSK != null) {
                ImapclientTLSPSKEventArgs e = new ImapclientTLSPSKEventArgs();
e.Charset = obj.get_InBytes();
e._Host = host;
e._Hint = hint;
		try {
		if (invoker != null && invoker.InvokeRequired) {
		  lock (syncObj) { IAsyncResult iaRes = invoker.BeginInvoke(OnTLSPSK, new object[] {this, e}); while (!iaRes.IsCompleted) { SyncHelper.Wait(syncObj, 10); } invoker.EndInvoke(iaRes); }
		} else {
		OnTLSPSK(this, e);
		}
		} catch (Exception ex) {
		  SBException sbEx = new SBException(ex, -1, "An unhandled error occurred in the TLSPSK event handler: "+ex.Message);
		  if (OnError != null) {
			ImapclientErrorEventArgs errorEventArgs = new ImapclientErrorEventArgs();
			errorEventArgs._ErrorCode = sbEx.Number;
			errorEventArgs._Description = sbEx.Message;
			OnError(this, errorEventArgs);
		  }
		  obj.FireExternalException = sbEx;
		}
	  }
	}

	/// <summary>
	/// Raised on graceful TLS closure with only the host, using the same error routing as the
	/// others.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireTLSShutdown(string host) {
	  if (OnTLSShutdown != null) {
                ImapclientTLSShutdownEventArgs e = new ImapclientTLSShutdownEventArgs();
e.Charset = obj.get_InBytes();
e._Host = host;
		try {
		if (invoker != null && invoker.InvokeRequired) {
		  lock (syncObj) { IAsyncResult iaRes = invoker.BeginInvoke(OnTLSShutdown, new object[] {this, e}); while (!iaRes.IsCompleted) { SyncHelper.Wait(syncObj, 10); } invoker.EndInvoke(iaRes); }
		} else {
		OnTLSShutdown(this, e);
		}
		} catch (Exception ex) {
		  SBException sbEx = new SBException(ex, -1, "An unhandled error occurred in the TLSShutdown event handler: "+ex.Message);
		  if (OnError != null) {
			ImapclientErrorEventArgs errorEventArgs = new ImapclientErrorEventArgs();
			errorEventArgs._ErrorCode = sbEx.Number;
			errorEventArgs._Description = sbEx.Message;
			OnError(this, errorEventArgs);
		  }
		  obj.FireExternalException = sbEx;
		}
	  }
	}
	#endregion

	#region Properties
	#region BlockedCertificates Property

  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [System.ComponentModel.Category("IMAPClient")]
  [System.ComponentModel.Browsable(false)]
  [System.ComponentModel.Description("The certificates that must be rejected as trust anchors.")]
	public nsoftware.SecureBlackbox.CertificateList BlockedCertificates {
	  get {
		try {
		  CertificateListCore retVal =  obj.get_BlockedCertificates();
		  // The second constructor argument is false for the lists that also have setters and true
		  // for the get-only lists such as ServerChain.
		  return retVal == null ? null : new CertificateList(retVal, false, 0);
		} catch (SBException ex) {
		  throw new nsoftware.SecureBlackbox.SecureBlackboxException(ex);
		}
	  }
	  set {
		try {
		  // GetUnderlyingObject must return a CertificateListCore, or the cast throws
		  // InvalidCastException, which the SBException catch does not catch.
		  obj.set_BlockedCertificates(value == null ? null : (CertificateListCore)value.GetUnderlyingObject());
		} catch (SBException ex) {
		  throw new nsoftware.SecureBlackbox.SecureBlackboxException(ex);
		}
	  }
	}

	#endregion

	#region ClientChain Property

  /// <summary>
  /// Uses the same wrap and unwrap pattern as BlockedCertificates, and the core reads it when the
  /// server asks for a client certificate.
  /// </summary>
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [System.ComponentModel.Category("IMAPClient")]
  [System.ComponentModel.Browsable(false)]
  [System.ComponentModel.Description("The TLS client certificate chain.")]
	public nsoftware.SecureBlackbox.CertificateList ClientChain {
	  get {
		try {
		  CertificateListCore retVal =  obj.get_ClientChain();
		  return retVal == null ? null : new CertificateList(retVal, false, 0);
		} catch (SBException ex) {
		  throw new nsoftware.SecureBlackbox.SecureBlackboxException(ex);
		}
	  }
	  set {
		try {
		  obj.set_ClientChain(value == null ? null : (CertificateListCore)value.GetUnderlyingObject());
		} catch (SBException ex) {
		  throw new nsoftware.SecureBlackbox.SecureBlackboxException(ex);
		}
	  }
	}

	#endregion

	#region ConnectionInfo Property

  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [ReadOnly(true)]
  [System.ComponentModel.Category("IMAPClient")]
  [System.ComponentModel.Browsable(false)]
  [System.ComponentModel.Description("Returns the details of the underlying network connection.")]
	public nsoftware.SecureBlackbox.ConnectionInfo ConnectionInfo {
	  get {
		try {
		  ConnectionInfoCore retVal =  obj.get_ConnectionInfo();
		  return retVal == null ? null : new ConnectionInfo(retVal);
		} catch (SBException ex) {
		  throw new nsoftware.SecureBlackbox.SecureBlackboxImapclientException(ex);
		}
	  }
	}

  /// <summary>
  /// The designer serialization convention calls ShouldSerialize plus the property name. Returning
  /// false keeps this runtime-only value out of generated designer code.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
	private bool ShouldSerializeConnectionInfo() {
		return false;
	}

	#endregion

	#region CurrentMailbox Property

  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [ReadOnly(true)]
  [System.ComponentModel.Category("IMAPClient")]
  [System.ComponentModel.Browsable(false)]
  [System.ComponentModel.Description("Returns the selected (active) mailbox status.")]
	public nsoftware.SecureBlackbox.IMAPMailboxStatus CurrentMailbox {
	  get {
		try {
		  IMAPMailboxStatusCore retVal =  obj.get_CurrentMailbox();
		  return retVal == null ? null : new IMAPMailboxStatus(retVal);
		} catch (SBException ex) {
		  throw new nsoftware.SecureBlackbox.SecureBlackboxImapclientException(ex);
		}
	  }
	}

  [EditorBrowsable(EditorBrowsableState.Never)]
	private bool ShouldSerializeCurrentMailbox() {
		return false;
	}

	#endregion

	#region KnownCertificates Property

  /// <summary>
  /// Extra certificates for chain building, using the same get and set wrapping as the other
  /// certificate lists.
  /// </summary>
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [System.ComponentModel.Category("IMAPClient")]
  [System.ComponentModel.Browsable(false)]
  [System.ComponentModel.Description("Additional certificates for chain validation.")]
	public nsoftware.SecureBlackbox.CertificateList KnownCertificates {
	  get {
		try {
		  CertificateListCore retVal =  obj.get_KnownCertificates();
		  return retVal == null ? null : new CertificateList(retVal, false, 0);
		} catch (SBException ex) {
		  throw new nsoftware.SecureBlackbox.SecureBlackboxException(ex);
		}
	  }
	  set {
		try {
		  obj.set_KnownCertificates(value == null ? null : (CertificateListCore)value.GetUnderlyingObject());
		} catch (SBException ex) {
		  throw new nsoftware.SecureBlackbox.SecureBlackboxException(ex);
		}
	  }
	}

	#endregion

	#region KnownCRLs Property

  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [System.ComponentModel.Category("IMAPClient")]
  [System.ComponentModel.Browsable(false)]
  [System.ComponentModel.Description("Additional CRLs for chain validation.")]
	public nsoftware.SecureBlackbox.CRLList KnownCRLs {
	  get {
		try {
		  CRLListCore retVal =  obj.get_KnownCRLs();
		  return retVal == null ? null : new CRLList(retVal, false, 0);
		} catch (SBException ex) {
		  throw new nsoftware.SecureBlackbox.SecureBlackboxException(ex);
		}
	  }
	  set {
		try {
		  obj.set_KnownCRLs(value == null ? null : (CRLListCore)value.GetUnderlyingObject());
		} catch (SBException ex) {
		  throw new nsoftware.SecureBlackbox.SecureBlackboxException(ex);
		}
	  }
	}

	#endregion

	#region KnownOCSPs Property

  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [System.ComponentModel.Category("IMAPClient")]
  [System.ComponentModel.Browsable(false)]
  [System.ComponentModel.Description("Additional OCSP responses for chain validation.")]
	public nsoftware.SecureBlackbox.OCSPResponseList KnownOCSPs {
	  get {
		try {
		  OCSPResponseListCore retVal =  obj.get_KnownOCSPs();
		  return retVal == null ? null : new OCSPResponseList(retVal, false, 0);
		} catch (SBException ex) {
		  throw new nsoftware.SecureBlackbox.SecureBlackboxException(ex);
		}
	  }
	  set {
		try {
		  obj.set_KnownOCSPs(value == null ? null : (OCSPResponseListCore)value.GetUnderlyingObject());
		} catch (SBException ex) {
		  throw new nsoftware.SecureBlackbox.SecureBlackboxException(ex);
		}
	  }
	}

	#endregion

	#region Mailboxes Property

  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [System.ComponentModel.Category("IMAPClient")]
  [System.ComponentModel.Browsable(false)]
  [System.ComponentModel.Description("Populates a list of mailboxes available on the server.")]
	public nsoftware.SecureBlackbox.IMAPMailboxInfoList Mailboxes {
	  get {
		try {
		  IMAPMailboxInfoListCore retVal =  obj.get_Mailboxes();
		  // Constructed with true, like the other get-only lists Messages and ServerChain.
		  return retVal == null ? null : new IMAPMailboxInfoList(retVal, true, 0);
		} catch (SBException ex) {
		  throw new nsoftware.SecureBlackbox.SecureBlackboxException(ex);
		}
	  }
	}

	#endregion

	#region Message Property

  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [System.ComponentModel.Category("IMAPClient")]
  [System.ComponentModel.Browsable(false)]
  [System.ComponentModel.Description("Contains a pinned e-mail message.")]
	public nsoftware.SecureBlackbox.MailMessage Message {
	  get {
		try {
		  MailMessageCore retVal =  obj.get_Message();
		  return retVal == null ? null : new MailMessage(retVal);
		} catch (SBException ex) {
		  throw new nsoftware.SecureBlackbox.SecureBlackboxImapclientException(ex);
		}
	  }
	  set {
		try {
		  obj.set_Message(value == null ? null : value.Unwrap());
		} catch (SBException ex) {
		  throw new nsoftware.SecureBlackbox.SecureBlackboxImapclientException(ex);
		}
	  }
	}
  /// <summary>
  /// The designer serializes Message only when non-null. Each check calls the getter, which builds
  /// a new wrapper.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)] private bool ShouldSerializeMessage() { return Message != null; }

	#endregion

	#region Messages Property

  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [System.ComponentModel.Category("IMAPClient")]
  [System.ComponentModel.Browsable(false)]
  [System.ComponentModel.Description("Populates a list of messages returned by the last list call.")]
	public nsoftware.SecureBlackbox.IMAPMessageInfoList Messages {
	  get {
		try {
		  IMAPMessageInfoListCore retVal =  obj.get_Messages();
		  return retVal == null ? null : new IMAPMessageInfoList(retVal, true, 0);
		} catch (SBException ex) {
		  throw new nsoftware.SecureBlackbox.SecureBlackboxException(ex);
		}
	  }
	}

	#endregion

	#region Proxy Property

  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [ReadOnly(true)]
  [System.ComponentModel.Category("IMAPClient")]
  [System.ComponentModel.Browsable(true)]
  [System.ComponentModel.Description("The proxy server settings.")]
	public nsoftware.SecureBlackbox.ProxySettings Proxy {
	  get {
		try {
		  ProxySettingsCore retVal =  obj.get_Proxy();
		  return retVal == null ? null : new ProxySettings(retVal);
		} catch (SBException ex) {
		  throw new nsoftware.SecureBlackbox.SecureBlackboxImapclientException(ex);
		}
	  }
	}

  [EditorBrowsable(EditorBrowsableState.Never)]
	private bool ShouldSerializeProxy() {
		return false;
	}

	#endregion

	#region ServerChain Property

  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [System.ComponentModel.Category("IMAPClient")]
  [System.ComponentModel.Browsable(false)]
  [System.ComponentModel.Description("The TLS server's certificate chain.")]
	public nsoftware.SecureBlackbox.CertificateList ServerChain {
	  get {
		try {
		  CertificateListCore retVal =  obj.get_ServerChain();
		  return retVal == null ? null : new CertificateList(retVal, true, 0);
		} catch (SBException ex) {
		  throw new nsoftware.SecureBlackbox.SecureBlackboxException(ex);
		}
	  }
	}

	#endregion

	#region ServerInfo Property

  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [ReadOnly(true)]
  [System.ComponentModel.Category("IMAPClient")]
  [System.ComponentModel.Browsable(false)]
  [System.ComponentModel.Description("Encapsulates information about the server.")]
	public nsoftware.SecureBlackbox.IMAPServerInfo ServerInfo {
	  get {
		try {
		  IMAPServerInfoCore retVal =  obj.get_ServerInfo();
		  return retVal == null ? null : new IMAPServerInfo(retVal);
		} catch (SBException ex) {
		  throw new nsoftware.SecureBlackbox.SecureBlackboxImapclientException(ex);
		}
	  }
	}

  [EditorBrowsable(EditorBrowsableState.Never)]
	private bool ShouldSerializeServerInfo() {
		return false;
	}

	#endregion

	#region SocketSettings Property

  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [ReadOnly(true)]
  [System.ComponentModel.Category("IMAPClient")]
  [System.ComponentModel.Browsable(true)]
  [System.ComponentModel.Description("Manages network connection settings.")]
	public nsoftware.SecureBlackbox.SocketSettings SocketSettings {
	  get {
		try {
		  SocketSettingsCore retVal =  obj.get_SocketSettings();
		  return retVal == null ? null : new SocketSettings(retVal);
		} catch (SBException ex) {
		  throw new nsoftware.SecureBlackbox.SecureBlackboxImapclientException(ex);
		}
	  }
	}

  [EditorBrowsable(EditorBrowsableState.Never)]
	private bool ShouldSerializeSocketSettings() {
		return false;
	}

	#endregion

	#region TLSSettings Property

  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [ReadOnly(true)]
  [System.ComponentModel.Category("IMAPClient")]
  [System.ComponentModel.Browsable(true)]
  [System.ComponentModel.Description("Manages TLS layer settings.")]
	public nsoftware.SecureBlackbox.TLSSettings TLSSettings {
	  get {
		try {
		  TLSSettingsCore retVal =  obj.get_TLSSettings();
		  return retVal == null ? null : new TLSSettings(retVal);
		} catch (SBException ex) {
		  throw new nsoftware.SecureBlackbox.SecureBlackboxImapclientException(ex);
		}
	  }
	}

  [EditorBrowsable(EditorBrowsableState.Never)]
	private bool ShouldSerializeTLSSettings() {
		return false;
	}

	#endregion

	#region TrustedCertificates Property

  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [System.ComponentModel.Category("IMAPClient")]
  [System.ComponentModel.Browsable(false)]
  [System.ComponentModel.Description("A list of trusted certificates for chain validation.")]
	public nsoftware.SecureBlackbox.CertificateList TrustedCertificates {
	  get {
		try {
		  CertificateListCore retVal =  obj.get_TrustedCertificates();
		  return retVal == null ? null : new CertificateList(retVal, false, 0);
		} catch (SBException ex) {
		  throw new nsoftware.SecureBlackbox.SecureBlackboxException(ex);
		}
	  }
	  set {
		try {
		  obj.set_TrustedCertificates(value == null ? null : (CertificateListCore)value.GetUnderlyingObject());
		} catch (SBException ex) {
		  throw new nsoftware.SecureBlackbox.SecureBlackboxException(ex);
		}
	  }
	}

	#endregion

	#region FIPSMode Property

  [DefaultValue(false)]
  [System.ComponentModel.Category("IMAPClient")]
  [System.ComponentModel.Browsable(true)]
  [System.ComponentModel.Description("Reserved.")]
	public bool FIPSMode {
	  get {
		try {
		  return
			obj.get_SystemFIPSMode();
		} catch (SBException ex) {
		  throw new SecureBlackboxImapclientException(ex);
		}
	  }
	  set {
		try {
		  obj.set_SystemFIPSMode(value);
		} catch (SBException ex) {
		  throw new SecureBlackboxImapclientException(ex);
		}
	  }
	}

	#endregion

	#region Password Property

  [DefaultValueAttribute("")]
  [System.ComponentModel.Category("IMAPClient")]
  [System.ComponentModel.Browsable(true)]
  [System.ComponentModel.Description("The authentication password.")]
	public string Password {
	  get {
		try {
		  return
			obj.get_Password();
		} catch (SBException ex) {
		  throw new SecureBlackboxImapclientException(ex);
		}
	  }
	  set {
		try {
		  obj.set_Password((string)value);
		} catch (SBException ex) {
		  throw new SecureBlackboxImapclientException(ex);
		}
	  }
	}

	#endregion

	#region Username Property

  [DefaultValueAttribute("")]
  [System.ComponentModel.Category("IMAPClient")]
  [System.ComponentModel.Browsable(true)]
  [System.ComponentModel.Description("The authentication username.")]
	public string Username {
	  get {
		try {
		  return
			obj.get_Username();
		} catch (SBException ex) {
		  throw new SecureBlackboxImapclientException(ex);
		}
	  }
	  set {
		try {
		  obj.set_Username((string)value);
		} catch (SBException ex) {
		  throw new SecureBlackboxImapclientException(ex);
		}
	  }
	}

	#endregion

	#endregion

	#region Methods
	
	/// <summary>
	/// Every method below has the same shape. It runs the one-time runtime license check if no
	/// earlier check passed, delegates to the core, and rethrows core SBException as
	/// SecureBlackboxImapclientException.
	/// </summary>
	public void CloseMailbox() {
	  // Process runs with the stored key, which can be null, and rtk_pass is set afterwards, so a
	  // throwing check is retried on the next call.
	  if (!rtk_pass) { sblcpp.Runtime.Process(304, typeof(Imapclient), rtk); rtk_pass = true; }
	  try {
		  obj.CloseMailbox();
	  } catch (SBException ex) {
		throw new SecureBlackboxImapclientException(ex);
	  }
	}
	
	/// <summary>
	/// Takes a configuration string for the core and returns the core's response text.
	/// </summary>
	public string Config(string configurationString) {
	  if (!rtk_pass) { sblcpp.Runtime.Process(304, typeof(Imapclient), rtk); rtk_pass = true; }
	  // Only the exact case-sensitive string NodeID is answered locally from SystemInfo and never
	  // reaches the core. Anything else, such as nodeid, goes to the core.
	  if (configurationString == "NodeID") {
	    return SystemInfo.GetNodeID();
	  } else {
	  try {
		  return obj.Config(configurationString);
	  } catch (SBException ex) {
		throw new SecureBlackboxImapclientException(ex);
	  }
	  }
	}
	
	/// <summary>
	/// Opens the connection to the given address and port. Events such as TLSHandshake,
	/// TLSCertValidate and BeforeAuth can fire on this thread during the call.
	/// </summary>
	public void Connect(string address, int port) {
	  if (!rtk_pass) { sblcpp.Runtime.Process(304, typeof(Imapclient), rtk); rtk_pass = true; }
	  try {
		  obj.Connect(address, port);
	  } catch (SBException ex) {
		throw new SecureBlackboxImapclientException(ex);
	  }
	}
	
	/// <summary>
	/// Copies the message identified by UID into the named mailbox, leaving translation of failures
	/// to the shared catch.
	/// </summary>
	public void CopyMessage(int UID, string mailboxName) {
	  if (!rtk_pass) { sblcpp.Runtime.Process(304, typeof(Imapclient), rtk); rtk_pass = true; }
	  try {
		  obj.CopyMessage(UID, mailboxName);
	  } catch (SBException ex) {
		throw new SecureBlackboxImapclientException(ex);
	  }
	}
	
	/// <summary>
	/// Creates the named mailbox on the server through the core.
	/// </summary>
	public void CreateMailbox(string name) {
	  if (!rtk_pass) { sblcpp.Runtime.Process(304, typeof(Imapclient), rtk); rtk_pass = true; }
	  try {
		  obj.CreateMailbox(name);
	  } catch (SBException ex) {
		throw new SecureBlackboxImapclientException(ex);
	  }
	}
	
	/// <summary>
	/// Deletes the named mailbox, and any core failure surfaces as the IMAP-specific exception.
	/// </summary>
	public void DeleteMailbox(string name) {
	  if (!rtk_pass) { sblcpp.Runtime.Process(304, typeof(Imapclient), rtk); rtk_pass = true; }
	  try {
		  obj.DeleteMailbox(name);
	  } catch (SBException ex) {
		throw new SecureBlackboxImapclientException(ex);
	  }
	}
	
	/// <summary>
	/// Ends the session, and a TLSShutdown event can fire during this call.
	/// </summary>
	public void Disconnect() {
	  if (!rtk_pass) { sblcpp.Runtime.Process(304, typeof(Imapclient), rtk); rtk_pass = true; }
	  try {
		  obj.Disconnect();
	  } catch (SBException ex) {
		throw new SecureBlackboxImapclientException(ex);
	  }
	}
	
	/// <summary>
	/// Passes an action id and parameter string to the core and returns its string result
	/// unchanged.
	/// </summary>
	public string DoAction(string actionID, string actionParams) {
	  if (!rtk_pass) { sblcpp.Runtime.Process(304, typeof(Imapclient), rtk); rtk_pass = true; }
	  try {
		  return obj.DoAction(actionID, actionParams);
	  } catch (SBException ex) {
		throw new SecureBlackboxImapclientException(ex);
	  }
	}
	
	/// <summary>
	/// Opens the named mailbox through ExamineMailbox. CurrentMailbox then reads whatever state the
	/// core keeps for it.
	/// </summary>
	public void ExamineMailbox(string name) {
	  if (!rtk_pass) { sblcpp.Runtime.Process(304, typeof(Imapclient), rtk); rtk_pass = true; }
	  try {
		  obj.ExamineMailbox(name);
	  } catch (SBException ex) {
		throw new SecureBlackboxImapclientException(ex);
	  }
	}
	
	/// <summary>
	/// Requests status for the named mailbox, and the results arrive through the MailboxStatus
	/// event.
	/// </summary>
	public void GetMailboxStatus(string name) {
	  if (!rtk_pass) { sblcpp.Runtime.Process(304, typeof(Imapclient), rtk); rtk_pass = true; }
	  try {
		  obj.GetMailboxStatus(name);
	  } catch (SBException ex) {
		throw new SecureBlackboxImapclientException(ex);
	  }
	}
	
	/// <summary>
	/// Refreshes the Messages list from the core. Each List*Messages variant below differs only in
	/// the core call it makes.
	/// </summary>
	public void ListAllMessages() {
	  if (!rtk_pass) { sblcpp.Runtime.Process(304, typeof(Imapclient), rtk); rtk_pass = true; }
	  try {
		  obj.ListAllMessages();
	  } catch (SBException ex) {
		throw new SecureBlackboxImapclientException(ex);
	  }
	}
	
	/// <summary>
	/// Lists messages the core treats as deleted into Messages.
	/// </summary>
	public void ListDeletedMessages() {
	  if (!rtk_pass) { sblcpp.Runtime.Process(304, typeof(Imapclient), rtk); rtk_pass = true; }
	  try {
		  obj.ListDeletedMessages();
	  } catch (SBException ex) {
		throw new SecureBlackboxImapclientException(ex);
	  }
	}
	
	/// <summary>
	/// Fills the Mailboxes property from the core.
	/// </summary>
	public void ListMailboxes() {
	  if (!rtk_pass) { sblcpp.Runtime.Process(304, typeof(Imapclient), rtk); rtk_pass = true; }
	  try {
		  obj.ListMailboxes();
	  } catch (SBException ex) {
		throw new SecureBlackboxImapclientException(ex);
	  }
	}
	
	/// <summary>
	/// Lists new messages into Messages, replacing the previous listing.
	/// </summary>
	public void ListNewMessages() {
	  if (!rtk_pass) { sblcpp.Runtime.Process(304, typeof(Imapclient), rtk); rtk_pass = true; }
	  try {
		  obj.ListNewMessages();
	  } catch (SBException ex) {
		throw new SecureBlackboxImapclientException(ex);
	  }
	}
	
	/// <summary>
	/// Lists recent messages into Messages.
	/// </summary>
	public void ListRecentMessages() {
	  if (!rtk_pass) { sblcpp.Runtime.Process(304, typeof(Imapclient), rtk); rtk_pass = true; }
	  try {
		  obj.ListRecentMessages();
	  } catch (SBException ex) {
		throw new SecureBlackboxImapclientException(ex);
	  }
	}
	
	/// <summary>
	/// Lists unseen messages into Messages.
	/// </summary>
	public void ListUnseenMessages() {
	  if (!rtk_pass) { sblcpp.Runtime.Process(304, typeof(Imapclient), rtk); rtk_pass = true; }
	  try {
		  obj.ListUnseenMessages();
	  } catch (SBException ex) {
		throw new SecureBlackboxImapclientException(ex);
	  }
	}
	
	/// <summary>
	/// Takes a message UID, not a sequence position. Removal from the server is a separate step
	/// done by PurgeMessages.
	/// </summary>
	public void MarkMessageDeleted(int UID) {
	  if (!rtk_pass) { sblcpp.Runtime.Process(304, typeof(Imapclient), rtk); rtk_pass = true; }
	  try {
		  obj.MarkMessageDeleted(UID);
	  } catch (SBException ex) {
		throw new SecureBlackboxImapclientException(ex);
	  }
	}
	
	/// <summary>
	/// Sets the seen state on the message with this UID through the core.
	/// </summary>
	public void MarkMessageSeen(int UID) {
	  if (!rtk_pass) { sblcpp.Runtime.Process(304, typeof(Imapclient), rtk); rtk_pass = true; }
	  try {
		  obj.MarkMessageSeen(UID);
	  } catch (SBException ex) {
		throw new SecureBlackboxImapclientException(ex);
	  }
	}
	
	/// <summary>
	/// Sends a keep-alive style request through the core, with the same license and exception
	/// handling as every other method.
	/// </summary>
	public void Ping() {
	  if (!rtk_pass) { sblcpp.Runtime.Process(304, typeof(Imapclient), rtk); rtk_pass = true; }
	  try {
		  obj.Ping();
	  } catch (SBException ex) {
		throw new SecureBlackboxImapclientException(ex);
	  }
	}
	
	/// <summary>
	/// Uploads raw message bytes with a flags value and an internal date string, both passed to the
	/// core unchanged.
	/// </summary>
	public void PostBytes(byte[] bytes, int flags, string internalDate) {
	  if (!rtk_pass) { sblcpp.Runtime.Process(304, typeof(Imapclient), rtk); rtk_pass = true; }
	  try {
		  obj.PostBytes(bytes, flags, internalDate);
	  } catch (SBException ex) {
		throw new SecureBlackboxImapclientException(ex);
	  }
	}
	
	/// <summary>
	/// Same as PostBytes but reads the message from the named file.
	/// </summary>
	public void PostFile(string filename, int flags, string internalDate) {
	  if (!rtk_pass) { sblcpp.Runtime.Process(304, typeof(Imapclient), rtk); rtk_pass = true; }
	  try {
		  obj.PostFile(filename, flags, internalDate);
	  } catch (SBException ex) {
		throw new SecureBlackboxImapclientException(ex);
	  }
	}
	
	/// <summary>
	/// Uploads the message held in the Message property, so set that property before calling.
	/// </summary>
	public void PostMessage(int flags, string internalDate) {
	  if (!rtk_pass) { sblcpp.Runtime.Process(304, typeof(Imapclient), rtk); rtk_pass = true; }
	  try {
		  obj.PostMessage(flags, internalDate);
	  } catch (SBException ex) {
		throw new SecureBlackboxImapclientException(ex);
	  }
	}
	
	/// <summary>
	/// Same as PostBytes but reads from the caller's stream. The stream stays owned by the caller.
	/// </summary>
	public void PostStream(System.IO.Stream stream, int flags, string internalDate) {
	  if (!rtk_pass) { sblcpp.Runtime.Process(304, typeof(Imapclient), rtk); rtk_pass = true; }
	  try {
		  obj.PostStream(stream, flags, internalDate);
	  } catch (SBException ex) {
		throw new SecureBlackboxImapclientException(ex);
	  }
	}
	
	/// <summary>
	/// Asks the core to purge messages, which typically acts on those marked with
	/// MarkMessageDeleted.
	/// </summary>
	public void PurgeMessages() {
	  if (!rtk_pass) { sblcpp.Runtime.Process(304, typeof(Imapclient), rtk); rtk_pass = true; }
	  try {
		  obj.PurgeMessages();
	  } catch (SBException ex) {
		throw new SecureBlackboxImapclientException(ex);
	  }
	}
	
	/// <summary>
	/// Downloads the message with this UID and returns its bytes as the core produced them.
	/// </summary>
	public byte[] ReceiveBytes(int UID) {
	  if (!rtk_pass) { sblcpp.Runtime.Process(304, typeof(Imapclient), rtk); rtk_pass = true; }
	  try {
		  return obj.ReceiveBytes(UID);
	  } catch (SBException ex) {
		throw new SecureBlackboxImapclientException(ex);
	  }
	}
	
	/// <summary>
	/// Downloads the message with this UID into the named file.
	/// </summary>
	public void ReceiveFile(int UID, string filename) {
	  if (!rtk_pass) { sblcpp.Runtime.Process(304, typeof(Imapclient), rtk); rtk_pass = true; }
	  try {
		  obj.ReceiveFile(UID, filename);
	  } catch (SBException ex) {
		throw new SecureBlackboxImapclientException(ex);
	  }
	}
	
	/// <summary>
	/// Downloads the message with this UID into the core, where the Message property then exposes
	/// it.
	/// </summary>
	public void ReceiveMessage(int UID) {
	  if (!rtk_pass) { sblcpp.Runtime.Process(304, typeof(Imapclient), rtk); rtk_pass = true; }
	  try {
		  obj.ReceiveMessage(UID);
	  } catch (SBException ex) {
		throw new SecureBlackboxImapclientException(ex);
	  }
	}
	
	/// <summary>
	/// Writes the message with this UID into the caller's stream.
	/// </summary>
	public void ReceiveStream(int UID, System.IO.Stream stream) {
	  if (!rtk_pass) { sblcpp.Runtime.Process(304, typeof(Imapclient), rtk); rtk_pass = true; }
	  try {
		  obj.ReceiveStream(UID, stream);
	  } catch (SBException ex) {
		throw new SecureBlackboxImapclientException(ex);
	  }
	}
	
	/// <summary>
	/// Asks the core to refresh the current mailbox. CurrentMailbox reflects the core's state
	/// afterwards.
	/// </summary>
	public void RefreshMailbox() {
	  if (!rtk_pass) { sblcpp.Runtime.Process(304, typeof(Imapclient), rtk); rtk_pass = true; }
	  try {
		  obj.RefreshMailbox();
	  } catch (SBException ex) {
		throw new SecureBlackboxImapclientException(ex);
	  }
	}
	
	/// <summary>
	/// Renames a mailbox, passing both names to the core unchanged.
	/// </summary>
	public void RenameMailbox(string name, string newName) {
	  if (!rtk_pass) { sblcpp.Runtime.Process(304, typeof(Imapclient), rtk); rtk_pass = true; }
	  try {
		  obj.RenameMailbox(name, newName);
	  } catch (SBException ex) {
		throw new SecureBlackboxImapclientException(ex);
	  }
	}
	
	/// <summary>
	/// Selects the named mailbox. CurrentMailbox and the list methods then read the core's state
	/// for it.
	/// </summary>
	public void SelectMailbox(string name) {
	  if (!rtk_pass) { sblcpp.Runtime.Process(304, typeof(Imapclient), rtk); rtk_pass = true; }
	  try {
		  obj.SelectMailbox(name);
	  } catch (SBException ex) {
		throw new SecureBlackboxImapclientException(ex);
	  }
	}
	
	/// <summary>
	/// Updates the message's flags through the core with two values. For example, setFlags could
	/// carry a flag to add while clearFlags carries one to remove, both passed unchanged.
	/// </summary>
	public void UpdateMessage(int UID, int setFlags, int clearFlags) {
	  if (!rtk_pass) { sblcpp.Runtime.Process(304, typeof(Imapclient), rtk); rtk_pass = true; }
	  try {
		  obj.UpdateMessage(UID, setFlags, clearFlags);
	  } catch (SBException ex) {
		throw new SecureBlackboxImapclientException(ex);
	  }
	}

	#endregion

}
}
