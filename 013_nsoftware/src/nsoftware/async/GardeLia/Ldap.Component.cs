/*
 * Wraps an LdapConnection engine object as a designer-friendly Component. The constructor creates
 * the engine, applies starting settings and checks licensing. Properties read and write engine
 * state, turning enums into integers and engine failures into GardeLiaLdapException. The engine
 * calls back into the public Fire methods, which build event-args objects, run the subscribed
 * handlers either inline or through InvokeThrough, and pass handler failures back to the engine.
 * Each async operation checks the runtime license, takes its own one-slot semaphore, hands its
 * cancellation token to the engine for the call and clears it afterwards.
 */
#pragma warning disable 1591
#pragma warning disable 0169

using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Threading;
using nsoftware.async.GardeLia;
using FtpClient;

namespace nsoftware.async.GardeLia {
/// <summary>
/// OnUserList is the event a designer opens by default. LicenseProvider names the provider that the
/// LicenseManager.Validate calls in the constructor consult for this type.
/// </summary>
[DefaultEvent("OnUserList")]
[LicenseProvider(typeof(LdapExtraValues))]
public class Ldap : Component, FtpClient.ILdapSearchEvents, FtpClient.ISslEvents { 

  /// <summary>
  /// The engine that does the protocol work. It is created once in the constructor, and every
  /// property, Fire method and async operation here goes through it; MyDispose disposes it.
  /// </summary>
  private FtpClient.LdapConnection obj;
  /// <summary>
  /// Monitor object shared by two parties: the engine receives it at construction, and InvokeEvent
  /// locks it while waiting for a marshalled handler to finish.
  /// </summary>
  private object syncObj;
  /// <summary>
  /// Static key passed to LicenseManager.LockContext and UnlockContext. Only a caller holding this
  /// same object can unlock the temporarily swapped license context.
  /// </summary>
  private static readonly object licenseManagerLock = new object();
  /// <summary>
  /// Read by GetHttpContext. While it is null, GetHttpContext falls back to GetHttpContextBase.
  /// </summary>
  private static object httpCtx = null;
  /// <summary>
  /// License returned by LicenseManager.Validate in the constructor's last branch. It is kept only
  /// so MyDispose can dispose it and set it back to null.
  /// </summary>
  private System.ComponentModel.License lob = null;

  /// <summary>
  /// Runtime license key. It comes from the constructor argument or the RuntimeLicense setter, or
  /// is filled on demand by the RuntimeLicense getter. RTKCheck and the LicenseInfo config query
  /// pass it to LicenseHelper.
  /// </summary>
  private string rtk;

  /// <summary>
  /// Backing delegates for the sixteen events, one per event in declaration order, from htr for
  /// OnComputerList to hug for OnUserList. Each field is null while nobody is subscribed, and every
  /// Fire method tests its field for null before doing any work.
  /// </summary>
  private System.EventHandler<LdapComputerListEventArgs> htr;
  private System.EventHandler<LdapConnectedEventArgs> hts;
  private System.EventHandler<LdapConnectionStatusEventArgs> htt;
  private System.EventHandler<LdapDisconnectedEventArgs> htu;
  private System.EventHandler<LdapErrorEventArgs> htv;
  private System.EventHandler<LdapExtendedResponseEventArgs> htw;
  private System.EventHandler<LdapGroupListEventArgs> htx;
  private System.EventHandler<LdapPITrailEventArgs> hty;
  private System.EventHandler<LdapResultEventArgs> htz;
  private System.EventHandler<LdapSearchCompleteEventArgs> hua;
  private System.EventHandler<LdapSearchPageEventArgs> hub;
  private System.EventHandler<LdapSearchResultEventArgs> huc;
  private System.EventHandler<LdapSearchResultReferenceEventArgs> hud;
  private System.EventHandler<LdapSSLServerAuthenticationEventArgs> hue;
  private System.EventHandler<LdapSSLStatusEventArgs> huf;
  private System.EventHandler<LdapUserListEventArgs> hug;

  // The current synchronization context,
  // used to synchronize events
  private System.Threading.SynchronizationContext invoker;

  /// <summary>
  /// Returns httpCtx when set, otherwise whatever GetHttpContextBase yields. Any exception from the
  /// lookup is turned into null, so the test in the constructor's license branch cannot throw from
  /// here.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  private static object GetHttpContext() {
    try {
      return httpCtx ?? GetHttpContextBase();
    } catch {
      return null;
    }
  }
  /// <summary>
  /// Fallback for GetHttpContext when httpCtx is null. It returns null, so GetHttpContext yields a
  /// non-null object only when httpCtx holds one.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  private static object GetHttpContextBase() { return null; }

  /// <summary>
  /// Searches the inner-exception chain and rethrows the first TaskCanceledException it finds. A
  /// cancelled call therefore surfaces to the caller as a cancellation rather than being wrapped in
  /// GardeLiaLdapException. When no cancellation is found, the method returns and the caller
  /// wraps the exception.
  /// </summary>
  private void CheckCancelException(Exception e) {
    // Walks from the outer exception inward. Example: an EngineException whose InnerException is
    // an AggregateException wrapping a TaskCanceledException is matched on the third pass, and
    // that inner object itself is thrown.
    for (; e != null; e = e.InnerException) {
      if (e is System.Threading.Tasks.TaskCanceledException)
        throw e;
    }
  }

  /// <summary>
  /// Each convenience constructor funnels into the (container, rtk) constructor, passing null for
  /// whichever argument it does not take.
  /// </summary>
  public Ldap() : this(null, null) {}
  public Ldap(string rtk) : this(null, rtk) {}
  public Ldap(IContainer container) : this(container, null) {}

  /// <summary>
  /// One semaphore per async operation, each with one slot. Concurrent calls to the same operation
  /// queue behind each other, while calls to different operations hold different semaphores and are
  /// not serialized against one another. Dispose disposes all of them once.
  /// </summary>
  private SemaphoreSlim AbandonGuard = new SemaphoreSlim(1, 1);
  private SemaphoreSlim AddGuard = new SemaphoreSlim(1, 1);
  private SemaphoreSlim AttrGuard = new SemaphoreSlim(1, 1);
  private SemaphoreSlim BindGuard = new SemaphoreSlim(1, 1);
  private SemaphoreSlim ChangePasswordGuard = new SemaphoreSlim(1, 1);
  private SemaphoreSlim CompareGuard = new SemaphoreSlim(1, 1);
  private SemaphoreSlim ConfigGuard = new SemaphoreSlim(1, 1);
  private SemaphoreSlim ConnectGuard = new SemaphoreSlim(1, 1);
  private SemaphoreSlim DeleteGuard = new SemaphoreSlim(1, 1);
  private SemaphoreSlim DoEventsGuard = new SemaphoreSlim(1, 1);
  private SemaphoreSlim ExtendedRequestGuard = new SemaphoreSlim(1, 1);
  private SemaphoreSlim InterruptGuard = new SemaphoreSlim(1, 1);
  private SemaphoreSlim ListComputersGuard = new SemaphoreSlim(1, 1);
  private SemaphoreSlim ListGroupMembersGuard = new SemaphoreSlim(1, 1);
  private SemaphoreSlim ListGroupsGuard = new SemaphoreSlim(1, 1);
  private SemaphoreSlim ListUserGroupsGuard = new SemaphoreSlim(1, 1);
  private SemaphoreSlim ModifyGuard = new SemaphoreSlim(1, 1);
  private SemaphoreSlim ModifyRDNGuard = new SemaphoreSlim(1, 1);
  private SemaphoreSlim MoveToDNGuard = new SemaphoreSlim(1, 1);
  private SemaphoreSlim PauseDataGuard = new SemaphoreSlim(1, 1);
  private SemaphoreSlim ProcessDataGuard = new SemaphoreSlim(1, 1);
  private SemaphoreSlim ResetGuard = new SemaphoreSlim(1, 1);
  private SemaphoreSlim SearchGuard = new SemaphoreSlim(1, 1);
  private SemaphoreSlim UnbindGuard = new SemaphoreSlim(1, 1);

  /// <summary>
  /// Adding to the container first means the container's own Dispose will also dispose this
  /// component.
  /// </summary>
  public Ldap(System.ComponentModel.IContainer container, string rtk) {
    if (container!=null)
      container.Add(this);
    // Engine creation and the starting settings share one try block. An EngineException from any
    // step is swallowed, the remaining steps in the block are skipped, and execution still
    // continues to the license check below.
    try {
      syncObj = new Object();
      // The engine receives this component, so it can call back into the Fire methods, together
      // with the shared syncObj.
      obj = new FtpClient.LdapConnection(this, syncObj);
      obj.n("GardeLia");
      ((FtpClient.ILicenseGate)obj).T("8648");
      // These are the same engine setters used by the AuthMechanism, DN, PageSize,
      // SearchDerefAliases, SearchReturnValues, SearchScope, SearchSizeLimit, SearchTimeLimit,
      // ServerName, SortAttributes, SSLProvider, SSLStartMode and Timeout properties. So they fix
      // the values those properties report on a fresh instance.
      obj.SetAuthScheme(0);
      obj.SetBaseDn("");
      obj.SetPageSize(0);
      obj.SetDerefPolicy(0);
      obj.SetReturnValues(true);
      obj.SetScope(2);
      obj.SetSizeLimit(0);
      obj.SetTimeLimit(0);
      obj.SetHost("");
      obj.SetControls("");
      obj.js(0);
      obj.sh(0);
      obj.U(60);
    } catch (FtpClient.EngineException) {
    }
    // Licensing takes the first matching branch. When the gate check passes, rtk_pass is set and
    // every later RTKCheck returns at once. A supplied key is stored and verified immediately.
    // Otherwise validation goes through LicenseManager.
    if (FtpClient.ILicenseGate.T()) {
      rtk_pass = true;
    } else if (rtk != null) {
      this.rtk = rtk;
      RTKCheck();
    } else if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
      // Locking on the LicenseManager type keeps concurrent constructors from interleaving their
      // swaps of the process-wide CurrentContext.
      lock (typeof(LicenseManager)) {
        LicenseContext oldContext = LicenseManager.CurrentContext;
        try {
          // Installs a different license context and locks it with licenseManagerLock while
          // Validate runs. Validation failures on this path are swallowed, and the returned
          // license is not kept in lob.
          LicenseManager.CurrentContext = new FtpClient.RuntimeLicenseContext2();
          LicenseManager.LockContext(licenseManagerLock);
          LicenseManager.Validate(typeof(Ldap), this);
        } catch (Exception) {
        } finally {
          // Unlocking comes before restoring, because assigning CurrentContext while it is locked
          // is rejected by LicenseManager. The finally block guarantees both steps even when
          // Validate throws.
          LicenseManager.UnlockContext(licenseManagerLock);
          LicenseManager.CurrentContext = oldContext;
        }
      }
    } else {
        // The validated license is kept in lob so MyDispose can release it. A failed validation
        // throws a LicenseException out of the constructor.
        lob = LicenseManager.Validate(typeof(Ldap), this);
    }
  }

  [Description("Information about the component. Click to visit the product web page.")]
  [DefaultValue("GardeLia 2022 - www.nsoftware.example")]
  [Editor("nsoftware.async.GardeLia.AboutLdapTypeEditor, nsoftware.GardeLia.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
  [ParenthesizePropertyName(true)]
  public string About {
    // Fixed build text. The setter discards any value, so assigning About has no effect.
    get { return "GardeLia 2022 [Build 8648]"; }
    set {}
  }

  [Description("Runtime license key (derived automatically from the development license).")]
  [Browsable(false)]
  [Category("LDAP")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [DefaultValue("")]
  public string RuntimeLicense {
    // A non-empty stored key is returned as is. Otherwise LicenseHelper.t is asked for one and its
    // result is cached in rtk, so a non-empty result is not looked up again. If the lookup throws,
    // rtk is left as it was, and a null rtk is reported as the empty string.
    get {
      if (this.rtk != null && this.rtk.Length > 0)
        return this.rtk;
      else {
        try {
          int rtkObjlen = 0;
          // rtkObjlen is passed by reference only to satisfy the helper's signature; the getter
          // never reads it afterwards.
          rtk = FtpClient.LicenseHelper.t(33, typeof(Ldap), ref rtkObjlen);
        } catch (Exception) {}
        return (this.rtk == null) ? "" : this.rtk;
      }
    }
    // Null and empty assignments are ignored. Assigning "-" first stores "-" because it is
    // non-empty, then clears rtk to null, so the next read derives the key again. Any other
    // non-empty string replaces the key but leaves rtk_pass as it was.
    set {
      if (value != null && value.Length > 0)
        this.rtk = value;
      if (value == "-")
        this.rtk = null;
    }
  }

  /// <summary>
  /// Becomes true once a license check succeeds, after which RTKCheck returns at once. No member
  /// here sets it back to false.
  /// </summary>
  private bool rtk_pass = false;
  /// <summary>
  /// Called first by every async operation except the locally answered Config queries. rtk_pass is
  /// set only after LicenseHelper.j returns, so if that call throws, the flag stays false and the
  /// next operation runs the check again.
  /// </summary>
  private void RTKCheck() {
    if (!rtk_pass) {
      FtpClient.LicenseHelper.j(33, typeof(Ldap), rtk);
      rtk_pass = true;
    }
  }
  /// <summary>
  /// Set on the first Dispose call. The async methods read it to decide whether to wait on and
  /// release their semaphores.
  /// </summary>
  private bool disposed = false;
  /// <summary>
  /// Releases the validated license and then the engine. It runs on every Dispose call, not only
  /// the first. The lob null check and reset make repeated license disposal a no-op.
  /// </summary>
  private void MyDispose() {
    if (lob != null) {
      lob.Dispose();
      lob = null;
    }

    if (obj != null)
      obj.Dispose();
  }

  /// <summary>
  /// MyDispose runs on every call. The semaphores are disposed only on the first call, guarded by
  /// disposed. base.Dispose runs in finally, so Component cleanup, such as removal from its
  /// container, happens even when engine disposal throws.
  /// </summary>
  protected override void Dispose(bool disposing) {
    try {
      MyDispose();
      if (!disposed) {
        // disposed is set before the semaphores are disposed. An async method whose finally block
        // runs after this point therefore skips Release on a semaphore that is being or has been
        // disposed.
        disposed = true;
        
      AbandonGuard.Dispose();
      AddGuard.Dispose();
      AttrGuard.Dispose();
      BindGuard.Dispose();
      ChangePasswordGuard.Dispose();
      CompareGuard.Dispose();
      ConfigGuard.Dispose();
      ConnectGuard.Dispose();
      DeleteGuard.Dispose();
      DoEventsGuard.Dispose();
      ExtendedRequestGuard.Dispose();
      InterruptGuard.Dispose();
      ListComputersGuard.Dispose();
      ListGroupMembersGuard.Dispose();
      ListGroupsGuard.Dispose();
      ListUserGroupsGuard.Dispose();
      ModifyGuard.Dispose();
      ModifyRDNGuard.Dispose();
      MoveToDNGuard.Dispose();
      PauseDataGuard.Dispose();
      ProcessDataGuard.Dispose();
      ResetGuard.Dispose();
      SearchGuard.Dispose();
      UnbindGuard.Dispose();
      }
    } finally {
      base.Dispose(disposing);
    }

  }

  /*
   * LDAP Events
   */
  #region LdapComputerListEventArgs
  /// <summary>This event is fired for each computer entry returned.</summary>
  [Description("This event is fired for each computer entry returned.")]
  public event System.EventHandler<LdapComputerListEventArgs> OnComputerList {
    // Lock-free subscribe: read the current delegate, build the combined list, and store it only
    // if the field still holds the value that was read. If another thread changed it in between,
    // CompareExchange returns that other value and the loop retries with it, so concurrent
    // subscriptions never overwrite each other.
    add { System.EventHandler<LdapComputerListEventArgs> prev;
      do {
        prev = htr;
        System.EventHandler<LdapComputerListEventArgs> nowvalue = (System.EventHandler<LdapComputerListEventArgs>)System.Delegate.Combine(prev, value);
        if(ReferenceEquals(System.Threading.Interlocked.CompareExchange(ref htr, nowvalue, prev), prev))
        break;
      } while (true); }
    // Unsubscribe uses the same retry loop. Delegate.Remove drops the last occurrence of value,
    // returns null when the list becomes empty, and returns the list unchanged when value was
    // never subscribed.
    remove { System.EventHandler<LdapComputerListEventArgs> prev;
      do {
        prev = htr;
        System.EventHandler<LdapComputerListEventArgs> nowvalue = (System.EventHandler<LdapComputerListEventArgs>)System.Delegate.Remove(prev, value);
        if(ReferenceEquals(System.Threading.Interlocked.CompareExchange(ref htr, nowvalue, prev), prev))
        break;
      } while (true); }
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireComputerList(string name, string operatingSystem, string lastLogon, int logonCount, string dn) {
    // With no subscriber the method returns before building args or calling GetEncoding, so an
    // unobserved event costs only this null check.
    if (htr == null) return;

    LdapComputerListEventArgs e = new LdapComputerListEventArgs();
    // Charset is read from the engine at the moment of firing, so handlers see whatever encoding
    // is in effect when the event is raised.
    e.Charset = obj.GetEncoding();
    e._name = name;
    e._operatingSystem = operatingSystem;
    e._lastLogon = lastLogon;
    e._logonCount = logonCount;
    e._dn = dn;
    try {
      // Handlers go through InvokeEvent only when an InvokeThrough context is set and differs from
      // the current thread's context. Otherwise, including when the code is already on that
      // context, they run inline on the firing thread.
      if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
        InvokeEvent(htr, e);
      } else {
        htr(this, e);
      }
    } catch (Exception ex) {
      // A handler exception is not rethrown here. It is wrapped with code -1 and the event name in
      // the message, raised to OnError subscribers through ReportEventError, and then handed to
      // the engine through obj.s.
      EngineException obsCore = new EngineException(ex, -1, "An unhandled error occurred in the ComputerList event handler: " + ex.Message);
      ReportEventError(obsCore);
      obj.s((System.Exception)obsCore);
    }
  }
  #endregion LdapComputerListEventArgs

  #region LdapConnectedEventArgs
  /// <summary>This event is fired immediately after a connection completes (or fails).</summary>
  [Description("This event is fired immediately after a connection completes (or fails).")]
  public event System.EventHandler<LdapConnectedEventArgs> OnConnected {
    // Same compare-and-swap subscription loop as OnComputerList, applied to hts.
    add { System.EventHandler<LdapConnectedEventArgs> prev;
      do {
        prev = hts;
        System.EventHandler<LdapConnectedEventArgs> nowvalue = (System.EventHandler<LdapConnectedEventArgs>)System.Delegate.Combine(prev, value);
        if(ReferenceEquals(System.Threading.Interlocked.CompareExchange(ref hts, nowvalue, prev), prev))
        break;
      } while (true); }
    remove { System.EventHandler<LdapConnectedEventArgs> prev;
      do {
        prev = hts;
        System.EventHandler<LdapConnectedEventArgs> nowvalue = (System.EventHandler<LdapConnectedEventArgs>)System.Delegate.Remove(prev, value);
        if(ReferenceEquals(System.Threading.Interlocked.CompareExchange(ref hts, nowvalue, prev), prev))
        break;
      } while (true); }
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireConnected(int statusCode, string description) {
    // Connected is raised for both successful and failed connection attempts, so handlers read
    // StatusCode to tell them apart. Nothing is built when no handler is attached.
    if (hts == null) return;

    LdapConnectedEventArgs e = new LdapConnectedEventArgs();
    e.Charset = obj.GetEncoding();
    e._StatusCode = statusCode;
    e._Description = description;
    try {
      // Same dispatch rule as the other events: marshal only when InvokeThrough is set and is not
      // the current context.
      if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
        InvokeEvent(hts, e);
      } else {
        hts(this, e);
      }
    } catch (Exception ex) {
      // As with every event except Error, the failure is reported to OnError and then passed to
      // the engine instead of escaping this method.
      EngineException obsCore = new EngineException(ex, -1, "An unhandled error occurred in the Connected event handler: " + ex.Message);
      ReportEventError(obsCore);
      obj.s((System.Exception)obsCore);
    }
  }
  #endregion LdapConnectedEventArgs

  #region LdapConnectionStatusEventArgs
  /// <summary>This event is fired to indicate changes in the connection state.</summary>
  [Description("This event is fired to indicate changes in the connection state.")]
  public event System.EventHandler<LdapConnectionStatusEventArgs> OnConnectionStatus {
    // Same retry-until-published subscription loop, applied to htt.
    add { System.EventHandler<LdapConnectionStatusEventArgs> prev;
      do {
        prev = htt;
        System.EventHandler<LdapConnectionStatusEventArgs> nowvalue = (System.EventHandler<LdapConnectionStatusEventArgs>)System.Delegate.Combine(prev, value);
        if(ReferenceEquals(System.Threading.Interlocked.CompareExchange(ref htt, nowvalue, prev), prev))
        break;
      } while (true); }
    remove { System.EventHandler<LdapConnectionStatusEventArgs> prev;
      do {
        prev = htt;
        System.EventHandler<LdapConnectionStatusEventArgs> nowvalue = (System.EventHandler<LdapConnectionStatusEventArgs>)System.Delegate.Remove(prev, value);
        if(ReferenceEquals(System.Threading.Interlocked.CompareExchange(ref htt, nowvalue, prev), prev))
        break;
      } while (true); }
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireConnectionStatus(string connectionEvent, int statusCode, string description) {
    // Early exit when no handler is attached. In that case the three status values the engine
    // passed are simply dropped.
    if (htt == null) return;

    LdapConnectionStatusEventArgs e = new LdapConnectionStatusEventArgs();
    e.Charset = obj.GetEncoding();
    // ConnectionEvent is a string and StatusCode an int; both are copied from the engine's
    // arguments unchanged, together with Description.
    e._ConnectionEvent = connectionEvent;
    e._StatusCode = statusCode;
    e._Description = description;
    try {
      if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
        InvokeEvent(htt, e);
      } else {
        htt(this, e);
      }
    } catch (Exception ex) {
      EngineException obsCore = new EngineException(ex, -1, "An unhandled error occurred in the ConnectionStatus event handler: " + ex.Message);
      ReportEventError(obsCore);
      obj.s((System.Exception)obsCore);
    }
  }
  #endregion LdapConnectionStatusEventArgs

  #region LdapDisconnectedEventArgs
  /// <summary>This event is fired when a connection is closed.</summary>
  [Description("This event is fired when a connection is closed.")]
  public event System.EventHandler<LdapDisconnectedEventArgs> OnDisconnected {
    // Same compare-and-swap subscription loop, applied to htu.
    add { System.EventHandler<LdapDisconnectedEventArgs> prev;
      do {
        prev = htu;
        System.EventHandler<LdapDisconnectedEventArgs> nowvalue = (System.EventHandler<LdapDisconnectedEventArgs>)System.Delegate.Combine(prev, value);
        if(ReferenceEquals(System.Threading.Interlocked.CompareExchange(ref htu, nowvalue, prev), prev))
        break;
      } while (true); }
    remove { System.EventHandler<LdapDisconnectedEventArgs> prev;
      do {
        prev = htu;
        System.EventHandler<LdapDisconnectedEventArgs> nowvalue = (System.EventHandler<LdapDisconnectedEventArgs>)System.Delegate.Remove(prev, value);
        if(ReferenceEquals(System.Threading.Interlocked.CompareExchange(ref htu, nowvalue, prev), prev))
        break;
      } while (true); }
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireDisconnected(int statusCode, string description) {
    // Early exit when no handler is attached; Disconnected carries the same StatusCode and
    // Description pair as Connected.
    if (htu == null) return;

    LdapDisconnectedEventArgs e = new LdapDisconnectedEventArgs();
    e.Charset = obj.GetEncoding();
    e._StatusCode = statusCode;
    e._Description = description;
    try {
      if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
        InvokeEvent(htu, e);
      } else {
        htu(this, e);
      }
    } catch (Exception ex) {
      EngineException obsCore = new EngineException(ex, -1, "An unhandled error occurred in the Disconnected event handler: " + ex.Message);
      ReportEventError(obsCore);
      obj.s((System.Exception)obsCore);
    }
  }
  #endregion LdapDisconnectedEventArgs

  #region LdapErrorEventArgs
  /// <summary>Information about errors during data delivery.</summary>
  [Description("Information about errors during data delivery.")]
  public event System.EventHandler<LdapErrorEventArgs> OnError {
    // Same compare-and-swap subscription loop, applied to htv. htv is also read by
    // ReportEventError, so subscribing here receives handler failures from every other event too.
    add { System.EventHandler<LdapErrorEventArgs> prev;
      do {
        prev = htv;
        System.EventHandler<LdapErrorEventArgs> nowvalue = (System.EventHandler<LdapErrorEventArgs>)System.Delegate.Combine(prev, value);
        if(ReferenceEquals(System.Threading.Interlocked.CompareExchange(ref htv, nowvalue, prev), prev))
        break;
      } while (true); }
    remove { System.EventHandler<LdapErrorEventArgs> prev;
      do {
        prev = htv;
        System.EventHandler<LdapErrorEventArgs> nowvalue = (System.EventHandler<LdapErrorEventArgs>)System.Delegate.Remove(prev, value);
        if(ReferenceEquals(System.Threading.Interlocked.CompareExchange(ref htv, nowvalue, prev), prev))
        break;
      } while (true); }
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireError(int errorCode, string description) {
    // Early exit when no Error handler is attached. ReportEventError performs the same null check
    // on htv before raising this event for other handlers' failures.
    if (htv == null) return;

    LdapErrorEventArgs e = new LdapErrorEventArgs();
    e.Charset = obj.GetEncoding();
    e._ErrorCode = errorCode;
    e._Description = description;
    try {
      if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
        InvokeEvent(htv, e);
      } else {
        htv(this, e);
      }
    } catch (Exception ex) {
      // Unlike the other Fire methods, a failing Error handler is not fed back through
      // ReportEventError, which would call the same Error handlers again. The wrapped failure goes
      // only to the engine through obj.s.
      EngineException obsCore = new EngineException(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
      obj.s((System.Exception)obsCore);
    }
  }
  #endregion LdapErrorEventArgs

  #region LdapExtendedResponseEventArgs
  /// <summary>This event is fired for Lightweight Directory Access Protocol (LDAP) V3 extended responses.</summary>
  [Description("This event is fired for Lightweight Directory Access Protocol (LDAP) V3 extended responses.")]
  public event System.EventHandler<LdapExtendedResponseEventArgs> OnExtendedResponse {
    // Same compare-and-swap subscription loop, applied to htw.
    add { System.EventHandler<LdapExtendedResponseEventArgs> prev;
      do {
        prev = htw;
        System.EventHandler<LdapExtendedResponseEventArgs> nowvalue = (System.EventHandler<LdapExtendedResponseEventArgs>)System.Delegate.Combine(prev, value);
        if(ReferenceEquals(System.Threading.Interlocked.CompareExchange(ref htw, nowvalue, prev), prev))
        break;
      } while (true); }
    remove { System.EventHandler<LdapExtendedResponseEventArgs> prev;
      do {
        prev = htw;
        System.EventHandler<LdapExtendedResponseEventArgs> nowvalue = (System.EventHandler<LdapExtendedResponseEventArgs>)System.Delegate.Remove(prev, value);
        if(ReferenceEquals(System.Threading.Interlocked.CompareExchange(ref htw, nowvalue, prev), prev))
        break;
      } while (true); }
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireExtendedResponse(int messageId, string DN, int resultCode, string resultDescription, string responseName, byte[] responseValue) {
    // Early exit when no handler is attached. The args carry the message id, DN, result code and
    // description, the response name, and the raw response bytes.
    if (htw == null) return;

    LdapExtendedResponseEventArgs e = new LdapExtendedResponseEventArgs();
    e.Charset = obj.GetEncoding();
    e._MessageId = messageId;
    e._DN = DN;
    e._ResultCode = resultCode;
    e._ResultDescription = resultDescription;
    e._ResponseName = responseName;
    e._ResponseValueB = responseValue;
    try {
      if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
        InvokeEvent(htw, e);
      } else {
        htw(this, e);
      }
    } catch (Exception ex) {
      EngineException obsCore = new EngineException(ex, -1, "An unhandled error occurred in the ExtendedResponse event handler: " + ex.Message);
      ReportEventError(obsCore);
      obj.s((System.Exception)obsCore);
    }
  }
  #endregion LdapExtendedResponseEventArgs

  #region LdapGroupListEventArgs
  /// <summary>This event is fired for each group entry returned.</summary>
  [Description("This event is fired for each group entry returned.")]
  public event System.EventHandler<LdapGroupListEventArgs> OnGroupList {
    // Same compare-and-swap subscription loop, applied to htx.
    add { System.EventHandler<LdapGroupListEventArgs> prev;
      do {
        prev = htx;
        System.EventHandler<LdapGroupListEventArgs> nowvalue = (System.EventHandler<LdapGroupListEventArgs>)System.Delegate.Combine(prev, value);
        if(ReferenceEquals(System.Threading.Interlocked.CompareExchange(ref htx, nowvalue, prev), prev))
        break;
      } while (true); }
    remove { System.EventHandler<LdapGroupListEventArgs> prev;
      do {
        prev = htx;
        System.EventHandler<LdapGroupListEventArgs> nowvalue = (System.EventHandler<LdapGroupListEventArgs>)System.Delegate.Remove(prev, value);
        if(ReferenceEquals(System.Threading.Interlocked.CompareExchange(ref htx, nowvalue, prev), prev))
        break;
      } while (true); }
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireGroupList(string name, string description, string dn) {
    // Early exit when no handler is attached. Group entries carry only name, description and dn,
    // fewer fields than the user and computer list events.
    if (htx == null) return;

    LdapGroupListEventArgs e = new LdapGroupListEventArgs();
    e.Charset = obj.GetEncoding();
    e._name = name;
    e._description = description;
    e._dn = dn;
    try {
      if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
        InvokeEvent(htx, e);
      } else {
        htx(this, e);
      }
    } catch (Exception ex) {
      EngineException obsCore = new EngineException(ex, -1, "An unhandled error occurred in the GroupList event handler: " + ex.Message);
      ReportEventError(obsCore);
      obj.s((System.Exception)obsCore);
    }
  }
  #endregion LdapGroupListEventArgs

  #region LdapPITrailEventArgs
  /// <summary>This event provides detailed information about the interaction with the server.</summary>
  [Description("This event provides detailed information about the interaction with the server.")]
  public event System.EventHandler<LdapPITrailEventArgs> OnPITrail {
    // Same compare-and-swap subscription loop, applied to hty.
    add { System.EventHandler<LdapPITrailEventArgs> prev;
      do {
        prev = hty;
        System.EventHandler<LdapPITrailEventArgs> nowvalue = (System.EventHandler<LdapPITrailEventArgs>)System.Delegate.Combine(prev, value);
        if(ReferenceEquals(System.Threading.Interlocked.CompareExchange(ref hty, nowvalue, prev), prev))
        break;
      } while (true); }
    remove { System.EventHandler<LdapPITrailEventArgs> prev;
      do {
        prev = hty;
        System.EventHandler<LdapPITrailEventArgs> nowvalue = (System.EventHandler<LdapPITrailEventArgs>)System.Delegate.Remove(prev, value);
        if(ReferenceEquals(System.Threading.Interlocked.CompareExchange(ref hty, nowvalue, prev), prev))
        break;
      } while (true); }
  }

  /// <summary>
  /// Early exit when no handler is attached; the engine can raise this trace event without a
  /// subscriber at almost no cost here.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FirePITrail(int direction, string description, string message) {
    if (hty == null) return;

    LdapPITrailEventArgs e = new LdapPITrailEventArgs();
    e.Charset = obj.GetEncoding();
    // Direction is passed as the engine's raw int, and the text fields are copied unchanged.
    e._Direction = direction;
    e._Description = description;
    e._Message = message;
    try {
      if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
        InvokeEvent(hty, e);
      } else {
        hty(this, e);
      }
    } catch (Exception ex) {
      EngineException obsCore = new EngineException(ex, -1, "An unhandled error occurred in the PITrail event handler: " + ex.Message);
      ReportEventError(obsCore);
      obj.s((System.Exception)obsCore);
    }
  }
  #endregion LdapPITrailEventArgs

  #region LdapResultEventArgs
  /// <summary>This event is fired for every server response, except for search responses.</summary>
  [Description("This event is fired for every server response, except for search responses.")]
  public event System.EventHandler<LdapResultEventArgs> OnResult {
    // Same compare-and-swap subscription loop, applied to htz.
    add { System.EventHandler<LdapResultEventArgs> prev;
      do {
        prev = htz;
        System.EventHandler<LdapResultEventArgs> nowvalue = (System.EventHandler<LdapResultEventArgs>)System.Delegate.Combine(prev, value);
        if(ReferenceEquals(System.Threading.Interlocked.CompareExchange(ref htz, nowvalue, prev), prev))
        break;
      } while (true); }
    remove { System.EventHandler<LdapResultEventArgs> prev;
      do {
        prev = htz;
        System.EventHandler<LdapResultEventArgs> nowvalue = (System.EventHandler<LdapResultEventArgs>)System.Delegate.Remove(prev, value);
        if(ReferenceEquals(System.Threading.Interlocked.CompareExchange(ref htz, nowvalue, prev), prev))
        break;
      } while (true); }
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireResult(int messageId, string DN, int resultCode, string resultDescription) {
    // Early exit when no handler is attached. Result carries the same four fields as
    // SearchComplete.
    if (htz == null) return;

    LdapResultEventArgs e = new LdapResultEventArgs();
    e.Charset = obj.GetEncoding();
    e._MessageId = messageId;
    e._DN = DN;
    e._ResultCode = resultCode;
    e._ResultDescription = resultDescription;
    try {
      if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
        InvokeEvent(htz, e);
      } else {
        htz(this, e);
      }
    } catch (Exception ex) {
      EngineException obsCore = new EngineException(ex, -1, "An unhandled error occurred in the Result event handler: " + ex.Message);
      ReportEventError(obsCore);
      obj.s((System.Exception)obsCore);
    }
  }
  #endregion LdapResultEventArgs

  #region LdapSearchCompleteEventArgs
  /// <summary>This event is fired upon completion of a search operation.</summary>
  [Description("This event is fired upon completion of a search operation.")]
  public event System.EventHandler<LdapSearchCompleteEventArgs> OnSearchComplete {
    // Same compare-and-swap subscription loop, applied to hua.
    add { System.EventHandler<LdapSearchCompleteEventArgs> prev;
      do {
        prev = hua;
        System.EventHandler<LdapSearchCompleteEventArgs> nowvalue = (System.EventHandler<LdapSearchCompleteEventArgs>)System.Delegate.Combine(prev, value);
        if(ReferenceEquals(System.Threading.Interlocked.CompareExchange(ref hua, nowvalue, prev), prev))
        break;
      } while (true); }
    remove { System.EventHandler<LdapSearchCompleteEventArgs> prev;
      do {
        prev = hua;
        System.EventHandler<LdapSearchCompleteEventArgs> nowvalue = (System.EventHandler<LdapSearchCompleteEventArgs>)System.Delegate.Remove(prev, value);
        if(ReferenceEquals(System.Threading.Interlocked.CompareExchange(ref hua, nowvalue, prev), prev))
        break;
      } while (true); }
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireSearchComplete(int messageId, string DN, int resultCode, string resultDescription) {
    // Early exit when no handler is attached. The messageId lets handlers match this completion to
    // the search request it ends.
    if (hua == null) return;

    LdapSearchCompleteEventArgs e = new LdapSearchCompleteEventArgs();
    e.Charset = obj.GetEncoding();
    e._MessageId = messageId;
    e._DN = DN;
    e._ResultCode = resultCode;
    e._ResultDescription = resultDescription;
    try {
      if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
        InvokeEvent(hua, e);
      } else {
        hua(this, e);
      }
    } catch (Exception ex) {
      EngineException obsCore = new EngineException(ex, -1, "An unhandled error occurred in the SearchComplete event handler: " + ex.Message);
      ReportEventError(obsCore);
      obj.s((System.Exception)obsCore);
    }
  }
  #endregion LdapSearchCompleteEventArgs

  #region LdapSearchPageEventArgs
  /// <summary>This event is fired for every page returned from a search operation.</summary>
  [Description("This event is fired for every page returned from a search operation.")]
  public event System.EventHandler<LdapSearchPageEventArgs> OnSearchPage {
    // Same compare-and-swap subscription loop, applied to hub.
    add { System.EventHandler<LdapSearchPageEventArgs> prev;
      do {
        prev = hub;
        System.EventHandler<LdapSearchPageEventArgs> nowvalue = (System.EventHandler<LdapSearchPageEventArgs>)System.Delegate.Combine(prev, value);
        if(ReferenceEquals(System.Threading.Interlocked.CompareExchange(ref hub, nowvalue, prev), prev))
        break;
      } while (true); }
    remove { System.EventHandler<LdapSearchPageEventArgs> prev;
      do {
        prev = hub;
        System.EventHandler<LdapSearchPageEventArgs> nowvalue = (System.EventHandler<LdapSearchPageEventArgs>)System.Delegate.Remove(prev, value);
        if(ReferenceEquals(System.Threading.Interlocked.CompareExchange(ref hub, nowvalue, prev), prev))
        break;
      } while (true); }
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireSearchPage(int messageId, string DN, int resultCode, string resultDescription, bool[] cancelSearch) {
    // When no handler is attached the method returns before touching cancelSearch, so the engine's
    // own value in cancelSearch[0] stands.
    if (hub == null) return;

    LdapSearchPageEventArgs e = new LdapSearchPageEventArgs();
    e.Charset = obj.GetEncoding();
    e._MessageId = messageId;
    e._DN = DN;
    e._ResultCode = resultCode;
    e._ResultDescription = resultDescription;
    // cancelSearch is a one-element array used as an in/out slot. Its current value seeds the
    // args, and after the handlers run, its first element is overwritten with whatever the args
    // hold.
    e._CancelSearch = cancelSearch[0];
    try {
      if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
        InvokeEvent(hub, e);
      } else {
        hub(this, e);
      }
    } catch (Exception ex) {
      EngineException obsCore = new EngineException(ex, -1, "An unhandled error occurred in the SearchPage event handler: " + ex.Message);
      ReportEventError(obsCore);
      obj.s((System.Exception)obsCore);
    }
    // The copy-back comes after the try/catch, so the engine sees the handlers' choice even when
    // one of them threw. Handlers share one args object, so the last value written wins.
    // InvokeEvent waits for marshalled handlers, so the value read here is final. Example:
    // incoming false, a handler sets cancel to true, and cancelSearch[0] becomes true.
    cancelSearch[0] = e._CancelSearch;
  }
  #endregion LdapSearchPageEventArgs

  #region LdapSearchResultEventArgs
  /// <summary>This event is fired for every entry returned from a search operation.</summary>
  [Description("This event is fired for every entry returned from a search operation.")]
  public event System.EventHandler<LdapSearchResultEventArgs> OnSearchResult {
    // Same compare-and-swap subscription loop, applied to huc.
    add { System.EventHandler<LdapSearchResultEventArgs> prev;
      do {
        prev = huc;
        System.EventHandler<LdapSearchResultEventArgs> nowvalue = (System.EventHandler<LdapSearchResultEventArgs>)System.Delegate.Combine(prev, value);
        if(ReferenceEquals(System.Threading.Interlocked.CompareExchange(ref huc, nowvalue, prev), prev))
        break;
      } while (true); }
    remove { System.EventHandler<LdapSearchResultEventArgs> prev;
      do {
        prev = huc;
        System.EventHandler<LdapSearchResultEventArgs> nowvalue = (System.EventHandler<LdapSearchResultEventArgs>)System.Delegate.Remove(prev, value);
        if(ReferenceEquals(System.Threading.Interlocked.CompareExchange(ref huc, nowvalue, prev), prev))
        break;
      } while (true); }
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireSearchResult(int messageId, string DN) {
    // Early exit when no handler is attached. Only the message id and DN are passed; handlers read
    // the entry's attributes through the Attributes property.
    if (huc == null) return;

    LdapSearchResultEventArgs e = new LdapSearchResultEventArgs();
    e.Charset = obj.GetEncoding();
    e._MessageId = messageId;
    e._DN = DN;
    try {
      if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
        InvokeEvent(huc, e);
      } else {
        huc(this, e);
      }
    } catch (Exception ex) {
      EngineException obsCore = new EngineException(ex, -1, "An unhandled error occurred in the SearchResult event handler: " + ex.Message);
      ReportEventError(obsCore);
      obj.s((System.Exception)obsCore);
    }
  }
  #endregion LdapSearchResultEventArgs

  #region LdapSearchResultReferenceEventArgs
  /// <summary>This event is fired for every result reference returned from a search operation.</summary>
  [Description("This event is fired for every result reference returned from a search operation.")]
  public event System.EventHandler<LdapSearchResultReferenceEventArgs> OnSearchResultReference {
    // Same compare-and-swap subscription loop, applied to hud.
    add { System.EventHandler<LdapSearchResultReferenceEventArgs> prev;
      do {
        prev = hud;
        System.EventHandler<LdapSearchResultReferenceEventArgs> nowvalue = (System.EventHandler<LdapSearchResultReferenceEventArgs>)System.Delegate.Combine(prev, value);
        if(ReferenceEquals(System.Threading.Interlocked.CompareExchange(ref hud, nowvalue, prev), prev))
        break;
      } while (true); }
    remove { System.EventHandler<LdapSearchResultReferenceEventArgs> prev;
      do {
        prev = hud;
        System.EventHandler<LdapSearchResultReferenceEventArgs> nowvalue = (System.EventHandler<LdapSearchResultReferenceEventArgs>)System.Delegate.Remove(prev, value);
        if(ReferenceEquals(System.Threading.Interlocked.CompareExchange(ref hud, nowvalue, prev), prev))
        break;
      } while (true); }
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireSearchResultReference(int messageId, string ldapUrl) {
    // Early exit when no handler is attached; each referral URL arrives in its own call.
    if (hud == null) return;

    LdapSearchResultReferenceEventArgs e = new LdapSearchResultReferenceEventArgs();
    e.Charset = obj.GetEncoding();
    e._MessageId = messageId;
    e._LdapUrl = ldapUrl;
    try {
      if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
        InvokeEvent(hud, e);
      } else {
        hud(this, e);
      }
    } catch (Exception ex) {
      EngineException obsCore = new EngineException(ex, -1, "An unhandled error occurred in the SearchResultReference event handler: " + ex.Message);
      ReportEventError(obsCore);
      obj.s((System.Exception)obsCore);
    }
  }
  #endregion LdapSearchResultReferenceEventArgs

  #region LdapSSLServerAuthenticationEventArgs
  /// <summary>Fired after the server presents its certificate to the client.</summary>
  [Description("Fired after the server presents its certificate to the client.")]
  public event System.EventHandler<LdapSSLServerAuthenticationEventArgs> OnSSLServerAuthentication {
    // Same compare-and-swap subscription loop, applied to hue.
    add { System.EventHandler<LdapSSLServerAuthenticationEventArgs> prev;
      do {
        prev = hue;
        System.EventHandler<LdapSSLServerAuthenticationEventArgs> nowvalue = (System.EventHandler<LdapSSLServerAuthenticationEventArgs>)System.Delegate.Combine(prev, value);
        if(ReferenceEquals(System.Threading.Interlocked.CompareExchange(ref hue, nowvalue, prev), prev))
        break;
      } while (true); }
    remove { System.EventHandler<LdapSSLServerAuthenticationEventArgs> prev;
      do {
        prev = hue;
        System.EventHandler<LdapSSLServerAuthenticationEventArgs> nowvalue = (System.EventHandler<LdapSSLServerAuthenticationEventArgs>)System.Delegate.Remove(prev, value);
        if(ReferenceEquals(System.Threading.Interlocked.CompareExchange(ref hue, nowvalue, prev), prev))
        break;
      } while (true); }
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
    // When no handler is attached the method returns before touching accept, so accept[0] keeps
    // the value the engine put there.
    if (hue == null) return;

    LdapSSLServerAuthenticationEventArgs e = new LdapSSLServerAuthenticationEventArgs();
    e.Charset = obj.GetEncoding();
    e._CertEncodedB = certEncoded;
    e._CertSubject = certSubject;
    e._CertIssuer = certIssuer;
    e._Status = status;
    // accept works like cancelSearch in FireSearchPage: element zero seeds the args, and the args
    // value is written back after the handlers finish.
    e._Accept = accept[0];
    try {
      if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
        InvokeEvent(hue, e);
      } else {
        hue(this, e);
      }
    } catch (Exception ex) {
      EngineException obsCore = new EngineException(ex, -1, "An unhandled error occurred in the SSLServerAuthentication event handler: " + ex.Message);
      ReportEventError(obsCore);
      obj.s((System.Exception)obsCore);
    }
    // Written back even when a handler threw. Example: the engine passes false for an unverified
    // certificate, a handler sets Accept to true, and accept[0] returns true to the engine.
    accept[0] = e._Accept;
  }
  #endregion LdapSSLServerAuthenticationEventArgs

  #region LdapSSLStatusEventArgs
  /// <summary>Shows the progress of the secure connection.</summary>
  [Description("Shows the progress of the secure connection.")]
  public event System.EventHandler<LdapSSLStatusEventArgs> OnSSLStatus {
    // Same compare-and-swap subscription loop, applied to huf.
    add { System.EventHandler<LdapSSLStatusEventArgs> prev;
      do {
        prev = huf;
        System.EventHandler<LdapSSLStatusEventArgs> nowvalue = (System.EventHandler<LdapSSLStatusEventArgs>)System.Delegate.Combine(prev, value);
        if(ReferenceEquals(System.Threading.Interlocked.CompareExchange(ref huf, nowvalue, prev), prev))
        break;
      } while (true); }
    remove { System.EventHandler<LdapSSLStatusEventArgs> prev;
      do {
        prev = huf;
        System.EventHandler<LdapSSLStatusEventArgs> nowvalue = (System.EventHandler<LdapSSLStatusEventArgs>)System.Delegate.Remove(prev, value);
        if(ReferenceEquals(System.Threading.Interlocked.CompareExchange(ref huf, nowvalue, prev), prev))
        break;
      } while (true); }
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireSSLStatus(string message) {
    // Early exit when no handler is attached. The single message string is passed on unchanged.
    if (huf == null) return;

    LdapSSLStatusEventArgs e = new LdapSSLStatusEventArgs();
    e.Charset = obj.GetEncoding();
    e._Message = message;
    try {
      if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
        InvokeEvent(huf, e);
      } else {
        huf(this, e);
      }
    } catch (Exception ex) {
      EngineException obsCore = new EngineException(ex, -1, "An unhandled error occurred in the SSLStatus event handler: " + ex.Message);
      ReportEventError(obsCore);
      obj.s((System.Exception)obsCore);
    }
  }
  #endregion LdapSSLStatusEventArgs

  #region LdapUserListEventArgs
  /// <summary>This event is fired once for each user entry returned.</summary>
  [Description("This event is fired once for each user entry returned.")]
  public event System.EventHandler<LdapUserListEventArgs> OnUserList {
    // Same compare-and-swap subscription loop, applied to hug; OnUserList is also the designer's
    // default event.
    add { System.EventHandler<LdapUserListEventArgs> prev;
      do {
        prev = hug;
        System.EventHandler<LdapUserListEventArgs> nowvalue = (System.EventHandler<LdapUserListEventArgs>)System.Delegate.Combine(prev, value);
        if(ReferenceEquals(System.Threading.Interlocked.CompareExchange(ref hug, nowvalue, prev), prev))
        break;
      } while (true); }
    remove { System.EventHandler<LdapUserListEventArgs> prev;
      do {
        prev = hug;
        System.EventHandler<LdapUserListEventArgs> nowvalue = (System.EventHandler<LdapUserListEventArgs>)System.Delegate.Remove(prev, value);
        if(ReferenceEquals(System.Threading.Interlocked.CompareExchange(ref hug, nowvalue, prev), prev))
        break;
      } while (true); }
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireUserList(string name, string description, string lastLogon, string memberOf, string dn) {
    // Early exit when no handler is attached. User entries add lastLogon and memberOf to the name,
    // description and dn fields.
    if (hug == null) return;

    LdapUserListEventArgs e = new LdapUserListEventArgs();
    e.Charset = obj.GetEncoding();
    e._name = name;
    e._description = description;
    e._lastLogon = lastLogon;
    e._memberOf = memberOf;
    e._dn = dn;
    try {
      if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
        InvokeEvent(hug, e);
      } else {
        hug(this, e);
      }
    } catch (Exception ex) {
      EngineException obsCore = new EngineException(ex, -1, "An unhandled error occurred in the UserList event handler: " + ex.Message);
      ReportEventError(obsCore);
      obj.s((System.Exception)obsCore);
    }
  }
  #endregion LdapUserListEventArgs

  /// <summary>
  /// Raises OnError on the current thread with the wrapped exception's code from ce.P() and
  /// description from ce.X(). It calls htv directly rather than going through InvokeThrough
  /// marshalling, and it does nothing when no Error handler is attached.
  /// </summary>
  private void ReportEventError(EngineException ce) {
    if (htv != null) {
      LdapErrorEventArgs e = new LdapErrorEventArgs();
      e._ErrorCode = ce.P();
      e._Description = ce.X();
      htv(this, e);
    }
  }

  /// <summary>
  /// If set to a valid Control, all event calls are synchronized through it.
  /// </summary>
  [Description("If set to a valid Control, all event calls are synchronized through it.")]
  [DefaultValue((string)null)]
  [Browsable(true)]
  public System.Threading.SynchronizationContext InvokeThrough {
    // Null, the default, turns marshalling off, and every handler runs on whichever thread the
    // engine fires from.
    get { return invoker; }
    set { invoker = value; }
  }

  /// <summary>Gets or sets an object that can be used to synchronize access to this component.</summary>
  [Description("Gets or sets an object that can be used to synchronize access to this component.")]
  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public object SyncRoot { set { obj.m(value); } get { return ((FtpClient.ILicenseGate)obj).X(); } }



  /// <summary>
  /// Posts the handler call to the InvokeThrough context and blocks the firing thread until it has
  /// run, so Fire methods that copy results back read final values. The wait runs inside
  /// lock(syncObj), the same object the engine was built with, and calls ThreadWaiter.a(syncObj,
  /// 10) on each pass until finished is set.
  /// </summary>
  private void InvokeEvent(System.Delegate onEventDelegate, object onEventArgs) {
    lock (syncObj) {
      bool finished = false;
      // Post is asynchronous, so an exception thrown by the handler is kept and rethrown on this
      // thread, into the catch block of the calling Fire method. The finally block
      // still sets finished, so the waiting loop exits even when the handler throws.
      System.Exception handlerError = null;
      this.invoker.Post(delegate(object sendObj) {
        try {
          // DynamicInvoke wraps a handler's exception in TargetInvocationException. The catch
          // therefore keeps InnerException when present, so the calling Fire method sees the
          // handler's own exception.
          onEventDelegate.DynamicInvoke(new object[] {this, onEventArgs});
        } catch (System.Exception ex) { handlerError = ex.InnerException ?? ex; } finally {
          finished = true;
        }
      }, null);

      while (!finished) {
        ThreadWaiter.a(syncObj, 10);
      }
      if (handlerError != null) throw handlerError;
    }
  }
  #region Property AcceptData
  [Browsable(false)]
  [DefaultValue(true)]
  [Description("This property enables or disables data reception from the server.")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Category("LDAP")]
  public bool AcceptData {
    // A live read from the engine. An EngineException becomes GardeLiaLdapException, as in every
    // property here; exceptions of other types pass through unchanged.
    get {
      try {
        return obj.mo();
      } catch(FtpClient.EngineException e) {
        throw new GardeLiaLdapException(e);
      }
    }
  }


  #endregion

  #region Property Attributes
  /// <summary>This property includes the attributes for the current entry.</summary>
  [Browsable(false)]
  [Description("This property includes the attributes for the current entry.")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [Category("LDAP")]
  public LDAPAttributeList Attributes {
    get {
      try {
        // Each read builds a new LDAPAttributeList over the engine's current list, so two reads
        // return two distinct wrapper objects.
        return new LDAPAttributeList(obj.GetAttributeList(), false);
      } catch(FtpClient.EngineException e) {
        throw new GardeLiaLdapException(e);
      }
    }
  }


  #endregion

  #region Property AuthMechanism
  /// <summary>This property is the authentication mechanism to be used when connecting to the Lightweight Directory Access Protocol (LDAP) server.</summary>
  [Browsable(true)]
  [DefaultValue(LdapAuthMechanisms.lamSimple)]
  [Description("This property is the authentication mechanism to be used when connecting to the Lightweight Directory Access Protocol (LDAP) server.")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [Category("LDAP")]
  public LdapAuthMechanisms AuthMechanism {
    get {
      try {
        // The engine stores the mechanism as an int, and the getter casts it back. An int with no
        // matching member still comes back as an unnamed enum value rather than failing.
        return (LdapAuthMechanisms) obj.i();
      } catch(FtpClient.EngineException e) {
        throw new GardeLiaLdapException(e);
      }
    }
    set {
      try {
        // For an int-backed enum, GetHashCode returns the member's numeric value, so that number
        // is what the engine stores.
        obj.SetAuthScheme(value.GetHashCode());
      } catch(FtpClient.EngineException e) {
        throw new GardeLiaLdapException(e);
      }
    }
  }


  #endregion

  #region Property Connected
  /// <summary>This shows whether the component is connected.</summary>
  [Browsable(false)]
  [DefaultValue(false)]
  [Description("This shows whether the component is connected.")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Category("LDAP")]
  public bool Connected {
    get {
      try {
        // Queried from the engine on every read; this class keeps no connection flag of its own.
        return obj.ax();
      } catch(FtpClient.EngineException e) {
        throw new GardeLiaLdapException(e);
      }
    }
  }


  #endregion

  #region Property DeleteOldRDN
  /// <summary>This property controls whether the old RDN (Relative Distinguished Name) should be deleted.</summary>
  [Browsable(false)]
  [DefaultValue(true)]
  [Description("This property controls whether the old RDN (Relative Distinguished Name) should be deleted.")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Category("LDAP")]
  public bool DeleteOldRDN {
    get {
      try {
        return (bool) obj.GetDeleteOldRdn();
      } catch(FtpClient.EngineException e) {
        throw new GardeLiaLdapException(e);
      }
    }
    set {
      try {
        // Passed straight to the engine. The DefaultValue(true) attribute only guides the
        // designer; the constructor does not call SetDeleteOldRdn.
        obj.SetDeleteOldRdn(value);
      } catch(FtpClient.EngineException e) {
        throw new GardeLiaLdapException(e);
      }
    }
  }


  #endregion

  #region Property DN
  /// <summary>This property includes the distinguished name used as the base for Lightweight Directory Access Protocol (LDAP) operations.</summary>
  [Browsable(true)]
  [DefaultValue("")]
  [Description("This property includes the distinguished name used as the base for Lightweight Directory Access Protocol (LDAP) operations.")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [Category("LDAP")]
  public string DN {
    get {
      try {
        // DN and the engine's base DN are the same value, so the empty string set in the
        // constructor is what DN reports before any assignment.
        return obj.GetBaseDn();
      } catch(FtpClient.EngineException e) {
        throw new GardeLiaLdapException(e);
      }
    }
    set {
      try {
        obj.SetBaseDn(value);
      } catch(FtpClient.EngineException e) {
        throw new GardeLiaLdapException(e);
      }
    }
  }


  #endregion

  #region Property Firewall
  /// <summary>A set of properties related to firewall access.</summary>
  [Description("A set of properties related to firewall access.")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [Browsable(true)]
  [Category("LDAP")]
  public Firewall Firewall {
    get {
      try {
        // A null engine object maps to null. Otherwise each read wraps the engine object in a new
        // Firewall instance.
        FtpClient.FirewallSettings2 ret = obj.mA();
        return ret != null ? new Firewall(ret) : null;
      } catch(FtpClient.EngineException e) {
        throw new GardeLiaLdapException(e);
      }
    }
    set {
      try {
        // Null is passed through to clear the setting. A non-null Firewall is unwrapped to the
        // engine's own settings type first.
        obj.jK(value != null ? value.Unwrap() : null);
      } catch(FtpClient.EngineException e) {
        throw new GardeLiaLdapException(e);
      }
    }
  }
  
  /// <summary>
  /// Found by the designer through the ShouldSerialize naming convention. It reads Firewall, which
  /// queries the engine, and asks for serialization only when that read is non-null.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  private bool ShouldSerializeFirewall() {
    return this.Firewall != null;
  }



  #endregion

  #region Property Idle
  [Browsable(true)]
  [DefaultValue(true)]
  [Description("The current status of the component.")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Category("LDAP")]
  [ReadOnly(true)]
  public bool Idle {
    get {
      try {
        // Read from the engine each time; the attribute marks it read-only for the designer.
        return obj.IsIdle();
      } catch(FtpClient.EngineException e) {
        throw new GardeLiaLdapException(e);
      }
    }
  }


  #endregion

  #region Property LDAPVersion
  /// <summary>The version of the Lightweight Directory Access Protocol (LDAP) used.</summary>
  [Browsable(false)]
  [DefaultValue(3)]
  [Description("The version of the Lightweight Directory Access Protocol (LDAP) used.")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Category("LDAP")]
  public int LDAPVersion {
    get {
      try {
        // The constructor does not set the protocol version, so the first read reports the
        // engine's own starting value.
        return obj.GetProtocolVersion();
      } catch(FtpClient.EngineException e) {
        throw new GardeLiaLdapException(e);
      }
    }
    set {
      try {
        // No range check happens here. If the engine rejects the value with an EngineException, it
        // surfaces as GardeLiaLdapException.
        obj.SetProtocolVersion(value);
      } catch(FtpClient.EngineException e) {
        throw new GardeLiaLdapException(e);
      }
    }
  }


  #endregion

  #region Property LocalHost
  /// <summary>The name of the local host or user-assigned IP interface through which connections are initiated or accepted.</summary>
  [Browsable(true)]
  [DefaultValue("")]
  [Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Category("LDAP")]
  public string LocalHost {
    get {
      try {
        // Both accessors go straight to the engine; no copy of the local host is kept in this
        // class.
        return obj.xZ();
      } catch(FtpClient.EngineException e) {
        throw new GardeLiaLdapException(e);
      }
    }
    set {
      try {
        obj.xm(value);
      } catch(FtpClient.EngineException e) {
        throw new GardeLiaLdapException(e);
      }
    }
  }


  #endregion

  #region Property MessageId
  /// <summary>This property includes the message identifier for the next Lightweight Directory Access Protocol (LDAP) request.</summary>
  [Browsable(false)]
  [DefaultValue(1)]
  [Description("This property includes the message identifier for the next Lightweight Directory Access Protocol (LDAP) request.")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Category("LDAP")]
  public int MessageId {
    get {
      try {
        // The id is read from the engine each time, so it reflects whatever the engine's requests
        // have done to it since the last read.
        return obj.GetMessageId();
      } catch(FtpClient.EngineException e) {
        throw new GardeLiaLdapException(e);
      }
    }
    set {
      try {
        obj.SetMessageId(value);
      } catch(FtpClient.EngineException e) {
        throw new GardeLiaLdapException(e);
      }
    }
  }


  #endregion

  #region Property PageSize
  /// <summary>This property includes the maximum number of results per page for the Search method.</summary>
  [Browsable(true)]
  [DefaultValue(0)]
  [Description("This property includes the maximum number of results per page for the Search method.")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [Category("LDAP")]
  public int PageSize {
    get {
      try {
        // The constructor sets zero, matching DefaultValue(0). No validation happens here before
        // the value reaches the engine.
        return obj.GetPageSize();
      } catch(FtpClient.EngineException e) {
        throw new GardeLiaLdapException(e);
      }
    }
    set {
      try {
        obj.SetPageSize(value);
      } catch(FtpClient.EngineException e) {
        throw new GardeLiaLdapException(e);
      }
    }
  }


  #endregion

  #region Property Password
  /// <summary>This property includes the password used to authenticate to the Lightweight Directory Access Protocol (LDAP) server.</summary>
  [Browsable(false)]
  [DefaultValue("")]
  [Description("This property includes the password used to authenticate to the Lightweight Directory Access Protocol (LDAP) server.")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Category("LDAP")]
  public string Password {
    get {
      try {
        // The password lives in the engine only; the getter returns the engine's current string.
        return obj.GetPassword();
      } catch(FtpClient.EngineException e) {
        throw new GardeLiaLdapException(e);
      }
    }
    set {
      try {
        obj.SetPassword(value);
      } catch(FtpClient.EngineException e) {
        throw new GardeLiaLdapException(e);
      }
    }
  }


  #endregion

  #region Property References
  /// <summary>This property includes a collection of references returned from the server.</summary>
  [Browsable(false)]
  [Description("This property includes a collection of references returned from the server.")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [Category("LDAP")]
  public LDAPReferenceList References {
    get {
      try {
        // Built fresh on each read like Attributes, but with true as the second constructor
        // argument instead of false.
        return new LDAPReferenceList(obj.GetReferrals(), true);
      } catch(FtpClient.EngineException e) {
        throw new GardeLiaLdapException(e);
      }
    }
  }


  #endregion

  #region Property ResultCode
  /// <summary>This property includes the result code returned in the last server response.</summary>
  [Browsable(true)]
  [DefaultValue(0)]
  [Description("This property includes the result code returned in the last server response.")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Category("LDAP")]
  [ReadOnly(true)]
  public int ResultCode {
    get {
      try {
        // Read-only view of the engine's last result code; it changes as requests complete, so
        // read it right after the operation of interest.
        return obj.GetResultCode();
      } catch(FtpClient.EngineException e) {
        throw new GardeLiaLdapException(e);
      }
    }
  }


  #endregion

  #region Property ResultDescription
  /// <summary>This property includes the descriptive text returned in the last server response (if any).</summary>
  [Browsable(true)]
  [DefaultValue("")]
  [Description("This property includes the descriptive text returned in the last server response (if any).")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Category("LDAP")]
  [ReadOnly(true)]
  public string ResultDescription {
    get {
      try {
        // Paired with ResultCode; both are read from the engine at the moment of access.
        return obj.GetResultDescription();
      } catch(FtpClient.EngineException e) {
        throw new GardeLiaLdapException(e);
      }
    }
  }


  #endregion

  #region Property ResultDN
  /// <summary>This property includes the distinguished name returned in the last server response (if any).</summary>
  [Browsable(true)]
  [DefaultValue("")]
  [Description("This property includes the distinguished name returned in the last server response (if any).")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Category("LDAP")]
  [ReadOnly(true)]
  public string ResultDN {
    get {
      try {
        // Comes from the engine's matched DN, which differs from the base DN held by the DN
        // property.
        return obj.GetMatchedDn();
      } catch(FtpClient.EngineException e) {
        throw new GardeLiaLdapException(e);
      }
    }
  }


  #endregion

  #region Property SearchDerefAliases
  /// <summary>This property controls alias dereferencing during searching.</summary>
  [Browsable(true)]
  [DefaultValue(LdapSearchDerefAliases.sdaNever)]
  [Description("This property controls alias dereferencing during searching.")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [Category("Search")]
  public LdapSearchDerefAliases SearchDerefAliases {
    get {
      try {
        // Cast back from the engine's int exactly like AuthMechanism; the constructor stored 0
        // through SetDerefPolicy.
        return (LdapSearchDerefAliases) obj.GetDerefPolicy();
      } catch(FtpClient.EngineException e) {
        throw new GardeLiaLdapException(e);
      }
    }
    set {
      try {
        // Stored as the enum's numeric value via GetHashCode, like the other enum setters.
        obj.SetDerefPolicy(value.GetHashCode());
      } catch(FtpClient.EngineException e) {
        throw new GardeLiaLdapException(e);
      }
    }
  }


  #endregion

  #region Property SearchReturnValues
  /// <summary>This property controls whether the search operation returns values of attributes or only types.</summary>
  [Browsable(true)]
  [DefaultValue(true)]
  [Description("This property controls whether the search operation returns values of  attributes or only types.")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [Category("Search")]
  public bool SearchReturnValues {
    get {
      try {
        // The constructor stores true, matching DefaultValue(true).
        return obj.GetReturnValues();
      } catch(FtpClient.EngineException e) {
        throw new GardeLiaLdapException(e);
      }
    }
    set {
      try {
        obj.SetReturnValues(value);
      } catch(FtpClient.EngineException e) {
        throw new GardeLiaLdapException(e);
      }
    }
  }


  #endregion

  #region Property SearchScope
  /// <summary>This property controls the scope of Lightweight Directory Access Protocol (LDAP) search operations.</summary>
  [Browsable(true)]
  [DefaultValue(LdapSearchScopes.ssWholeSubtree)]
  [Description("This property controls the scope of Lightweight Directory Access Protocol (LDAP) search operations.")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [Category("Search")]
  public LdapSearchScopes SearchScope {
    get {
      try {
        // The engine holds the scope as an int, and the getter casts it to LdapSearchScopes.
        return (LdapSearchScopes) obj.GetScope();
      } catch(FtpClient.EngineException e) {
        throw new GardeLiaLdapException(e);
      }
    }
    set {
      try {
        // Converted to its number with GetHashCode, as with the other enum properties.
        obj.SetScope(value.GetHashCode());
      } catch(FtpClient.EngineException e) {
        throw new GardeLiaLdapException(e);
      }
    }
  }


  #endregion

  #region Property SearchSizeLimit
  /// <summary>This property includes the maximum number of entries that can be returned by the next search  operation.</summary>
  [Browsable(true)]
  [DefaultValue(0)]
  [Description("This property includes the maximum number of entries that can be returned by the next search  operation.")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [Category("Search")]
  public int SearchSizeLimit {
    get {
      try {
        // The constructor stores zero here, matching DefaultValue(0).
        return obj.GetSizeLimit();
      } catch(FtpClient.EngineException e) {
        throw new GardeLiaLdapException(e);
      }
    }
    set {
      try {
        obj.SetSizeLimit(value);
      } catch(FtpClient.EngineException e) {
        throw new GardeLiaLdapException(e);
      }
    }
  }


  #endregion

  #region Property SearchTimeLimit
  /// <summary>This property includes a time limit for the next search operation (in seconds).</summary>
  [Browsable(true)]
  [DefaultValue(0)]
  [Description("This property includes a time limit for the next search operation (in seconds).")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [Category("Search")]
  public int SearchTimeLimit {
    get {
      try {
        // Also zero after construction. The value is passed to the engine without a range check.
        return obj.GetTimeLimit();
      } catch(FtpClient.EngineException e) {
        throw new GardeLiaLdapException(e);
      }
    }
    set {
      try {
        obj.SetTimeLimit(value);
      } catch(FtpClient.EngineException e) {
        throw new GardeLiaLdapException(e);
      }
    }
  }


  #endregion

  #region Property ServerName
  /// <summary>This property includes the name or address of the Lightweight Directory Access Protocol (LDAP) server.</summary>
  [Browsable(true)]
  [DefaultValue("")]
  [Description("This property includes the name or address of the Lightweight Directory Access Protocol (LDAP) server.")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [Category("LDAP")]
  public string ServerName {
    get {
      try {
        // Empty until assigned, because the constructor stores an empty host.
        return obj.GetHost();
      } catch(FtpClient.EngineException e) {
        throw new GardeLiaLdapException(e);
      }
    }
    set {
      try {
        obj.SetHost(value);
      } catch(FtpClient.EngineException e) {
        throw new GardeLiaLdapException(e);
      }
    }
  }


  #endregion

  #region Property ServerPort
  /// <summary>This property includes the server port for the Lightweight Directory Access Protocol (LDAP) connection (the default is 389).</summary>
  [Browsable(false)]
  [DefaultValue(389)]
  [Description("This property includes the server port for the Lightweight Directory Access Protocol (LDAP) connection (the default is 389).")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Category("LDAP")]
  public int ServerPort {
    get {
      try {
        // The constructor never calls SetPort, so a fresh instance reports whatever port the
        // engine starts with.
        return obj.GetPort();
      } catch(FtpClient.EngineException e) {
        throw new GardeLiaLdapException(e);
      }
    }
    set {
      try {
        obj.SetPort(value);
      } catch(FtpClient.EngineException e) {
        throw new GardeLiaLdapException(e);
      }
    }
  }


  #endregion

  #region Property SortAttributes
  /// <summary>This property includes a string of attribute names to sort on with optional relative matching rules.</summary>
  [Browsable(true)]
  [DefaultValue("")]
  [Description("This property includes a string of attribute names to sort on with optional relative matching rules.")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [Category("LDAP")]
  public string SortAttributes {
    get {
      try {
        // The getter reads GetControlsSpec while the setter writes SetControls, so the sort text
        // is kept in the engine's controls setting; the constructor initialises it to empty.
        return obj.GetControlsSpec();
      } catch(FtpClient.EngineException e) {
        throw new GardeLiaLdapException(e);
      }
    }
    set {
      try {
        obj.SetControls(value);
      } catch(FtpClient.EngineException e) {
        throw new GardeLiaLdapException(e);
      }
    }
  }


  #endregion

  #region Property SSLAcceptServerCert
  /// <summary>Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.</summary>
  [Browsable(true)]
  [Editor("nsoftware.async.GardeLia.CertificateUITypeEditor, nsoftware.GardeLia.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
  [Category("LDAP")]
  [Description("Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  public Certificate SSLAcceptServerCert {
    get {
      try {
        // A null engine handle maps to null. Otherwise each read returns a new Certificate
        // wrapper.
        FtpClient.CertificateHandle2 ret = obj.xj();
        return ret != null ? new Certificate(ret) : null;
      } catch(FtpClient.EngineException e) {
        throw new GardeLiaLdapException(e);
      }
    }
    set {
      try {
        // Null clears the accepted certificate; a non-null Certificate is unwrapped to the engine
        // handle first.
        obj.jx(value != null ? value.Unwrap() : null);
      } catch(FtpClient.EngineException e) {
        throw new GardeLiaLdapException(e);
      }
    }
  }
  
  /// <summary>
  /// Each call reads the property, which wraps the engine certificate, only to test it for null.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  private bool ShouldSerializeSSLAcceptServerCert() {
    return SSLAcceptServerCert != null;
  }



  #endregion

  #region Property SSLCert
  /// <summary>The certificate to be used during SSL negotiation.</summary>
  [Browsable(true)]
  [Editor("nsoftware.async.GardeLia.CertificateUITypeEditor, nsoftware.GardeLia.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
  [Category("LDAP")]
  [Description("The certificate to be used during SSL negotiation.")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  public Certificate SSLCert {
    get {
      try {
        // Same null-or-new-wrapper mapping as SSLAcceptServerCert, but for the engine's client
        // certificate.
        FtpClient.CertificateHandle2 ret = obj.xg();
        return ret != null ? new Certificate(ret) : null;
      } catch(FtpClient.EngineException e) {
        throw new GardeLiaLdapException(e);
      }
    }
    set {
      try {
        // Null clears the client certificate in the engine.
        obj.jj(value != null ? value.Unwrap() : null);
      } catch(FtpClient.EngineException e) {
        throw new GardeLiaLdapException(e);
      }
    }
  }
  
  /// <summary>
  /// Serialized only when a client certificate is set; the check goes through the getter and so
  /// through the engine.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  private bool ShouldSerializeSSLCert() {
    return SSLCert != null;
  }



  #endregion

  #region Property SSLProvider
  /// <summary>This specifies the SSL/TLS implementation to use.</summary>
  [Browsable(true)]
  [DefaultValue(LdapSSLProviders.sslpAutomatic)]
  [Description("This specifies the SSL/TLS implementation to use.")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [Category("LDAP")]
  public LdapSSLProviders SSLProvider {
    get {
      try {
        // Cast back from the engine's int. js is the same setter the constructor calls with 0.
        return (LdapSSLProviders) obj.xo();
      } catch(FtpClient.EngineException e) {
        throw new GardeLiaLdapException(e);
      }
    }
    set {
      try {
        obj.js(value.GetHashCode());
      } catch(FtpClient.EngineException e) {
        throw new GardeLiaLdapException(e);
      }
    }
  }


  #endregion

  #region Property SSLServerCert
  /// <summary>The server certificate for the last established connection.</summary>
  [Browsable(true)]
  [ReadOnly(true)]
  [Description("The server certificate for the last established connection.")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [Category("LDAP")]
  public Certificate SSLServerCert {
    get {
      try {
        // Read-only; a new wrapper is built on each read, or null when the engine has no server
        // certificate.
        FtpClient.CertificateHandle2 ret = obj.mD();
        return ret != null ? new Certificate(ret) : null;
      } catch(FtpClient.EngineException e) {
        throw new GardeLiaLdapException(e);
      }
    }
  }
  
  /// <summary>
  /// Always false, so the designer never writes the read-only server certificate into generated
  /// code.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  private bool ShouldSerializeSSLServerCert() {
    return false;
  }


  #endregion

  #region Property SSLStartMode
  /// <summary>Determines how the component starts the SSL negotiation.</summary>
  [Browsable(true)]
  [DefaultValue(LdapSSLStartModes.sslAutomatic)]
  [Description("Determines how the component starts the SSL negotiation.")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [Category("LDAP")]
  public LdapSSLStartModes SSLStartMode {
    get {
      try {
        // sh, used by the setter, is the call the constructor makes with 0.
        return (LdapSSLStartModes) obj.DT();
      } catch(FtpClient.EngineException e) {
        throw new GardeLiaLdapException(e);
      }
    }
    set {
      try {
        obj.sh(value.GetHashCode());
      } catch(FtpClient.EngineException e) {
        throw new GardeLiaLdapException(e);
      }
    }
  }


  #endregion

  #region Property Timeout
  /// <summary>A timeout for the component.</summary>
  [Browsable(true)]
  [DefaultValue(60)]
  [Description("A timeout for the component.")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [Category("LDAP")]
  public int Timeout {
    get {
      try {
        // Read through the engine's ITimeoutProvider view but written with obj.U, the call the
        // constructor makes with 60, matching DefaultValue(60).
        return ((FtpClient.ITimeoutProvider) obj).o();
      } catch(FtpClient.EngineException e) {
        throw new GardeLiaLdapException(e);
      }
    }
    set {
      try {
        obj.U(value);
      } catch(FtpClient.EngineException e) {
        throw new GardeLiaLdapException(e);
      }
    }
  }


  #endregion

#region Async

  /// <summary>
  /// The tokenless overloads pass CancellationToken.None, so the call can still fail but is never
  /// cancelled by the caller.
  /// </summary>
  public Task Abandon(int messageId) {
    return Abandon(messageId, CancellationToken.None);
  }

  /// <summary>
  /// Every async operation follows this sequence. RTKCheck may throw before any semaphore is
  /// touched. The operation's semaphore is then awaited with the token, and the token is installed
  /// on the engine with obj.c for the engine call. In finally, the engine token is reset to None
  /// and the semaphore is released if it was taken.
  /// </summary>
  public async Task Abandon(int messageId, CancellationToken cancellationToken) {
    RTKCheck();
    // acquired records whether WaitAsync completed. A cancelled wait leaves it false, so finally
    // skips Release; an extra Release on this one-slot semaphore would throw
    // SemaphoreFullException.
    bool acquired = false;
    try {
        // After Dispose, disposed is true and the call goes ahead without waiting, so operations
        // are no longer serialized at that point.
        if (!disposed) { await AbandonGuard.WaitAsync(cancellationToken); acquired = true; }
        obj.c(cancellationToken);
        await obj.AbandonAsync(messageId);
    } catch(FtpClient.EngineException e) {
      // Only EngineException is caught here. A cancellation found in its inner chain is rethrown
      // as the TaskCanceledException, and anything else becomes GardeLiaLdapException.
      // OperationCanceledException from WaitAsync and other exception types pass through
      // unwrapped.
      CheckCancelException(e);
      throw new GardeLiaLdapException(e);
    } finally {
        // The reset to None runs on success and failure alike, so the token passed to this call is
        // not left on the engine after it returns.
        obj.c(CancellationToken.None);
		    // Skipped once disposed is set, because the semaphore may already be disposed, and
		    // releasing a disposed SemaphoreSlim throws ObjectDisposedException.
		    if(!disposed && acquired) AbandonGuard.Release();
    }
  }
  public Task Add() {
    return Add(CancellationToken.None);
  }

  /// <summary>
  /// AddGuard serializes only Add calls. Any other operation running at the same time uses the same
  /// engine and the same single token slot set through obj.c.
  /// </summary>
  public async Task Add(CancellationToken cancellationToken) {
    RTKCheck();
    bool acquired = false;
    try {
        if (!disposed) { await AddGuard.WaitAsync(cancellationToken); acquired = true; }
        obj.c(cancellationToken);
        await obj.StartAsync();
    } catch(FtpClient.EngineException e) {
      CheckCancelException(e);
      throw new GardeLiaLdapException(e);
    } finally {
        obj.c(CancellationToken.None);
		    if(!disposed && acquired) AddGuard.Release();
    }
  }
  public Task<string> Attr(string attrType) {
    return Attr(attrType, CancellationToken.None);
  }

  /// <summary>
  /// Returns the engine's string for attrType unchanged. On failure no value is returned and the
  /// shared exception conversion applies.
  /// </summary>
  public async Task<string> Attr(string attrType, CancellationToken cancellationToken) {
    RTKCheck();
    bool acquired = false;
    try {
        if (!disposed) { await AttrGuard.WaitAsync(cancellationToken); acquired = true; }
        obj.c(cancellationToken);
        string value = await obj.GetAttributeAsync(attrType);
        return value;
    } catch(FtpClient.EngineException e) {
      CheckCancelException(e);
      throw new GardeLiaLdapException(e);
    } finally {
        obj.c(CancellationToken.None);
		    if(!disposed && acquired) AttrGuard.Release();
    }
  }
  public Task Bind() {
    return Bind(CancellationToken.None);
  }

  /// <summary>
  /// BindGuard is taken only here, so a Bind waits only behind another Bind.
  /// </summary>
  public async Task Bind(CancellationToken cancellationToken) {
    RTKCheck();
    bool acquired = false;
    try {
        if (!disposed) { await BindGuard.WaitAsync(cancellationToken); acquired = true; }
        obj.c(cancellationToken);
        await obj.DisconnectAsync();
    } catch(FtpClient.EngineException e) {
      CheckCancelException(e);
      throw new GardeLiaLdapException(e);
    } finally {
        obj.c(CancellationToken.None);
		    if(!disposed && acquired) BindGuard.Release();
    }
  }
  public Task ChangePassword(string user, string oldPassword, string newPassword) {
    return ChangePassword(user, oldPassword, newPassword, CancellationToken.None);
  }

  /// <summary>
  /// The three strings are handed to the engine unchanged and are not stored by this method.
  /// </summary>
  public async Task ChangePassword(string user, string oldPassword, string newPassword, CancellationToken cancellationToken) {
    RTKCheck();
    bool acquired = false;
    try {
        if (!disposed) { await ChangePasswordGuard.WaitAsync(cancellationToken); acquired = true; }
        obj.c(cancellationToken);
        await obj.ResetPasswordAsync(user, oldPassword, newPassword);
    } catch(FtpClient.EngineException e) {
      CheckCancelException(e);
      throw new GardeLiaLdapException(e);
    } finally {
        obj.c(CancellationToken.None);
		    if(!disposed && acquired) ChangePasswordGuard.Release();
    }
  }
  public Task Compare() {
    return Compare(CancellationToken.None);
  }

  /// <summary>
  /// Takes no arguments; whatever the engine needs comes from state set earlier through the
  /// properties.
  /// </summary>
  public async Task Compare(CancellationToken cancellationToken) {
    RTKCheck();
    bool acquired = false;
    try {
        if (!disposed) { await CompareGuard.WaitAsync(cancellationToken); acquired = true; }
        obj.c(cancellationToken);
        await obj.RefreshAsync();
    } catch(FtpClient.EngineException e) {
      CheckCancelException(e);
      throw new GardeLiaLdapException(e);
    } finally {
        obj.c(CancellationToken.None);
		    if(!disposed && acquired) CompareGuard.Release();
    }
  }
  public Task<string> Config(string configurationString) {
    return Config(configurationString, CancellationToken.None);
  }

  /// <summary>
  /// Four exact, case-sensitive keys are answered locally before RTKCheck and before any semaphore
  /// or engine call. NodeID, BuildInfo, MajorVersion and LicenseInfo therefore never touch the
  /// engine. An entry such as " usefipscompliantapi=true" (leading spaces and any letter case
  /// allowed, with an '=' after the first character) also calls LicenseHelper.t(rtk), then
  /// continues down the normal path; "UseFIPSCompliantAPI" without '=' does not.
  /// </summary>
  public async Task<string> Config(string configurationString, CancellationToken cancellationToken) {
    if (configurationString == "NodeID")
      return FtpClient.NodeIdentity2.g();
    else if (configurationString == "BuildInfo")
      return "22.0.8648";
    else if (configurationString == "MajorVersion")
      return "22";
    else if (configurationString == "LicenseInfo")
      return FtpClient.LicenseHelper.j(33, typeof(Ldap), this.rtk, "");
    else
      if (configurationString != null && configurationString.TrimStart().StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0)
        FtpClient.LicenseHelper.t(this.rtk);
    // Strings not answered above, including null, go through the normal guarded path and reach
    // GetOrSetPropertyAsync.
    RTKCheck();
    bool acquired = false;
    try {
        if (!disposed) { await ConfigGuard.WaitAsync(cancellationToken); acquired = true; }
        obj.c(cancellationToken);
        // The engine's string reply is returned as is.
        string value = await obj.GetOrSetPropertyAsync(configurationString);
        return value;
    } catch(FtpClient.EngineException e) {
      CheckCancelException(e);
      throw new GardeLiaLdapException(e);
    } finally {
        obj.c(CancellationToken.None);
		    if(!disposed && acquired) ConfigGuard.Release();
    }
  }
  public Task Connect() {
    return Connect(CancellationToken.None);
  }

  /// <summary>
  /// ConnectGuard only stops a second Connect from overlapping this one; property reads and writes
  /// are not guarded.
  /// </summary>
  public async Task Connect(CancellationToken cancellationToken) {
    RTKCheck();
    bool acquired = false;
    try {
        if (!disposed) { await ConnectGuard.WaitAsync(cancellationToken); acquired = true; }
        obj.c(cancellationToken);
        await obj.xl();
    } catch(FtpClient.EngineException e) {
      CheckCancelException(e);
      throw new GardeLiaLdapException(e);
    } finally {
        obj.c(CancellationToken.None);
		    if(!disposed && acquired) ConnectGuard.Release();
    }
  }
  public Task Delete() {
    return Delete(CancellationToken.None);
  }

  /// <summary>
  /// Takes no target argument; the engine works from state set earlier through properties such as
  /// DN.
  /// </summary>
  public async Task Delete(CancellationToken cancellationToken) {
    RTKCheck();
    bool acquired = false;
    try {
        if (!disposed) { await DeleteGuard.WaitAsync(cancellationToken); acquired = true; }
        obj.c(cancellationToken);
        await obj.ReadRootDseAsync();
    } catch(FtpClient.EngineException e) {
      CheckCancelException(e);
      throw new GardeLiaLdapException(e);
    } finally {
        obj.c(CancellationToken.None);
		    if(!disposed && acquired) DeleteGuard.Release();
    }
  }
  public Task DoEvents() {
    return DoEvents(CancellationToken.None);
  }

  /// <summary>
  /// DoEventsGuard keeps two DoEvents calls from running at once while the engine call is in
  /// progress.
  /// </summary>
  public async Task DoEvents(CancellationToken cancellationToken) {
    RTKCheck();
    bool acquired = false;
    try {
        if (!disposed) { await DoEventsGuard.WaitAsync(cancellationToken); acquired = true; }
        obj.c(cancellationToken);
        await obj.t();
    } catch(FtpClient.EngineException e) {
      CheckCancelException(e);
      throw new GardeLiaLdapException(e);
    } finally {
        obj.c(CancellationToken.None);
		    if(!disposed && acquired) DoEventsGuard.Release();
    }
  }
  public Task ExtendedRequest(string requestName, byte[] requestValue) {
    return ExtendedRequest(requestName, requestValue, CancellationToken.None);
  }

  /// <summary>
  /// The request name and bytes reach the engine unchanged.
  /// </summary>
  public async Task ExtendedRequest(string requestName, byte[] requestValue, CancellationToken cancellationToken) {
    RTKCheck();
    bool acquired = false;
    try {
        if (!disposed) { await ExtendedRequestGuard.WaitAsync(cancellationToken); acquired = true; }
        obj.c(cancellationToken);
        await obj.ExtendedRequestAsync(requestName, requestValue);
    } catch(FtpClient.EngineException e) {
      CheckCancelException(e);
      throw new GardeLiaLdapException(e);
    } finally {
        obj.c(CancellationToken.None);
		    if(!disposed && acquired) ExtendedRequestGuard.Release();
    }
  }
  public Task Interrupt() {
    return Interrupt(CancellationToken.None);
  }

  /// <summary>
  /// Interrupt has its own semaphore, so it is not blocked by another operation that currently
  /// holds a different guard.
  /// </summary>
  public async Task Interrupt(CancellationToken cancellationToken) {
    RTKCheck();
    bool acquired = false;
    try {
        if (!disposed) { await InterruptGuard.WaitAsync(cancellationToken); acquired = true; }
        obj.c(cancellationToken);
        await obj.xk();
    } catch(FtpClient.EngineException e) {
      CheckCancelException(e);
      throw new GardeLiaLdapException(e);
    } finally {
        obj.c(CancellationToken.None);
		    if(!disposed && acquired) InterruptGuard.Release();
    }
  }
  public Task ListComputers() {
    return ListComputers(CancellationToken.None);
  }

  /// <summary>
  /// Takes no filter argument; the engine call runs with no parameters.
  /// </summary>
  public async Task ListComputers(CancellationToken cancellationToken) {
    RTKCheck();
    bool acquired = false;
    try {
        if (!disposed) { await ListComputersGuard.WaitAsync(cancellationToken); acquired = true; }
        obj.c(cancellationToken);
        await obj.EnsureConnectedAsync();
    } catch(FtpClient.EngineException e) {
      CheckCancelException(e);
      throw new GardeLiaLdapException(e);
    } finally {
        obj.c(CancellationToken.None);
		    if(!disposed && acquired) ListComputersGuard.Release();
    }
  }
  public Task ListGroupMembers(string group) {
    return ListGroupMembers(group, CancellationToken.None);
  }

  /// <summary>
  /// The group string is passed to the engine unchanged; ListGroupMembersGuard serializes only
  /// calls to this method.
  /// </summary>
  public async Task ListGroupMembers(string group, CancellationToken cancellationToken) {
    RTKCheck();
    bool acquired = false;
    try {
        if (!disposed) { await ListGroupMembersGuard.WaitAsync(cancellationToken); acquired = true; }
        obj.c(cancellationToken);
        await obj.SearchByDnAsync(group);
    } catch(FtpClient.EngineException e) {
      CheckCancelException(e);
      throw new GardeLiaLdapException(e);
    } finally {
        obj.c(CancellationToken.None);
		    if(!disposed && acquired) ListGroupMembersGuard.Release();
    }
  }
  public Task ListGroups() {
    return ListGroups(CancellationToken.None);
  }

  /// <summary>
  /// No arguments; only one ListGroups call runs at a time.
  /// </summary>
  public async Task ListGroups(CancellationToken cancellationToken) {
    RTKCheck();
    bool acquired = false;
    try {
        if (!disposed) { await ListGroupsGuard.WaitAsync(cancellationToken); acquired = true; }
        obj.c(cancellationToken);
        await obj.LoginAsync();
    } catch(FtpClient.EngineException e) {
      CheckCancelException(e);
      throw new GardeLiaLdapException(e);
    } finally {
        obj.c(CancellationToken.None);
		    if(!disposed && acquired) ListGroupsGuard.Release();
    }
  }
  public Task ListUserGroups(string user) {
    return ListUserGroups(user, CancellationToken.None);
  }

  /// <summary>
  /// The user string is passed on unchanged; ListUserGroupsGuard is independent of ListGroupsGuard.
  /// </summary>
  public async Task ListUserGroups(string user, CancellationToken cancellationToken) {
    RTKCheck();
    bool acquired = false;
    try {
        if (!disposed) { await ListUserGroupsGuard.WaitAsync(cancellationToken); acquired = true; }
        obj.c(cancellationToken);
        await obj.SearchAsync(user);
    } catch(FtpClient.EngineException e) {
      CheckCancelException(e);
      throw new GardeLiaLdapException(e);
    } finally {
        obj.c(CancellationToken.None);
		    if(!disposed && acquired) ListUserGroupsGuard.Release();
    }
  }
  public Task Modify() {
    return Modify(CancellationToken.None);
  }

  /// <summary>
  /// No arguments; state for the engine call comes from earlier property assignments.
  /// </summary>
  public async Task Modify(CancellationToken cancellationToken) {
    RTKCheck();
    bool acquired = false;
    try {
        if (!disposed) { await ModifyGuard.WaitAsync(cancellationToken); acquired = true; }
        obj.c(cancellationToken);
        await obj.UnbindAsync();
    } catch(FtpClient.EngineException e) {
      CheckCancelException(e);
      throw new GardeLiaLdapException(e);
    } finally {
        obj.c(CancellationToken.None);
		    if(!disposed && acquired) ModifyGuard.Release();
    }
  }
  public Task ModifyRDN(string newRDN) {
    return ModifyRDN(newRDN, CancellationToken.None);
  }

  /// <summary>
  /// newRDN is handed to the engine unchanged; DeleteOldRDN is engine state set beforehand, not an
  /// argument here.
  /// </summary>
  public async Task ModifyRDN(string newRDN, CancellationToken cancellationToken) {
    RTKCheck();
    bool acquired = false;
    try {
        if (!disposed) { await ModifyRDNGuard.WaitAsync(cancellationToken); acquired = true; }
        obj.c(cancellationToken);
        await obj.SearchByNameAsync(newRDN);
    } catch(FtpClient.EngineException e) {
      CheckCancelException(e);
      throw new GardeLiaLdapException(e);
    } finally {
        obj.c(CancellationToken.None);
		    if(!disposed && acquired) ModifyRDNGuard.Release();
    }
  }
  public Task MoveToDN(string newSuperior) {
    return MoveToDN(newSuperior, CancellationToken.None);
  }

  /// <summary>
  /// newSuperior is passed to the engine unchanged.
  /// </summary>
  public async Task MoveToDN(string newSuperior, CancellationToken cancellationToken) {
    RTKCheck();
    bool acquired = false;
    try {
        if (!disposed) { await MoveToDNGuard.WaitAsync(cancellationToken); acquired = true; }
        obj.c(cancellationToken);
        await obj.SearchDnAsync(newSuperior);
    } catch(FtpClient.EngineException e) {
      CheckCancelException(e);
      throw new GardeLiaLdapException(e);
    } finally {
        obj.c(CancellationToken.None);
		    if(!disposed && acquired) MoveToDNGuard.Release();
    }
  }
  public Task PauseData() {
    return PauseData(CancellationToken.None);
  }

  /// <summary>
  /// PauseData and ProcessData use separate semaphores, so a ProcessData call is not held back
  /// while PauseData is running.
  /// </summary>
  public async Task PauseData(CancellationToken cancellationToken) {
    RTKCheck();
    bool acquired = false;
    try {
        if (!disposed) { await PauseDataGuard.WaitAsync(cancellationToken); acquired = true; }
        obj.c(cancellationToken);
        await obj.mE();
    } catch(FtpClient.EngineException e) {
      CheckCancelException(e);
      throw new GardeLiaLdapException(e);
    } finally {
        obj.c(CancellationToken.None);
		    if(!disposed && acquired) PauseDataGuard.Release();
    }
  }
  public Task ProcessData() {
    return ProcessData(CancellationToken.None);
  }

  /// <summary>
  /// Only one ProcessData call runs at a time; AcceptData reads the related engine state without
  /// any guard.
  /// </summary>
  public async Task ProcessData(CancellationToken cancellationToken) {
    RTKCheck();
    bool acquired = false;
    try {
        if (!disposed) { await ProcessDataGuard.WaitAsync(cancellationToken); acquired = true; }
        obj.c(cancellationToken);
        await obj.mH();
    } catch(FtpClient.EngineException e) {
      CheckCancelException(e);
      throw new GardeLiaLdapException(e);
    } finally {
        obj.c(CancellationToken.None);
		    if(!disposed && acquired) ProcessDataGuard.Release();
    }
  }
  public Task Reset() {
    return Reset(CancellationToken.None);
  }

  /// <summary>
  /// ResetGuard serializes Reset calls only. Other operations already in progress are not waited
  /// for here.
  /// </summary>
  public async Task Reset(CancellationToken cancellationToken) {
    RTKCheck();
    bool acquired = false;
    try {
        if (!disposed) { await ResetGuard.WaitAsync(cancellationToken); acquired = true; }
        obj.c(cancellationToken);
        await obj.ResetAsync();
    } catch(FtpClient.EngineException e) {
      CheckCancelException(e);
      throw new GardeLiaLdapException(e);
    } finally {
        obj.c(CancellationToken.None);
		    if(!disposed && acquired) ResetGuard.Release();
    }
  }
  public Task Search(string searchFilter) {
    return Search(searchFilter, CancellationToken.None);
  }

  /// <summary>
  /// searchFilter is passed on unchanged. PageSize, SearchScope, SearchSizeLimit and the other
  /// search properties are engine state set beforehand. Example: cancelling the token while another
  /// Search holds SearchGuard makes WaitAsync throw OperationCanceledException; acquired stays
  /// false, the engine call never runs, and finally still resets the engine token.
  /// </summary>
  public async Task Search(string searchFilter, CancellationToken cancellationToken) {
    RTKCheck();
    bool acquired = false;
    try {
        if (!disposed) { await SearchGuard.WaitAsync(cancellationToken); acquired = true; }
        obj.c(cancellationToken);
        await obj.SearchFilterAsync(searchFilter);
    } catch(FtpClient.EngineException e) {
      CheckCancelException(e);
      throw new GardeLiaLdapException(e);
    } finally {
        obj.c(CancellationToken.None);
		    if(!disposed && acquired) SearchGuard.Release();
    }
  }
  public Task Unbind() {
    return Unbind(CancellationToken.None);
  }

  /// <summary>
  /// Last of the guarded operations, with the same license check, semaphore, token hand-off and
  /// cleanup order as the others.
  /// </summary>
  public async Task Unbind(CancellationToken cancellationToken) {
    RTKCheck();
    bool acquired = false;
    try {
        if (!disposed) { await UnbindGuard.WaitAsync(cancellationToken); acquired = true; }
        obj.c(cancellationToken);
        await obj.SearchOneAsync();
    } catch(FtpClient.EngineException e) {
      CheckCancelException(e);
      throw new GardeLiaLdapException(e);
    } finally {
        obj.c(CancellationToken.None);
		    if(!disposed && acquired) UnbindGuard.Release();
    }
  }
#endregion


}
}
