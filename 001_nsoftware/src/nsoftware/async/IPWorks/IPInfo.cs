using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Drawing.Design;
using System.Runtime.InteropServices;
using TlsHandshake;
using nsoftware.async.IPWorks;

namespace nsoftware.async.IPWorks {
/// <summary>
///   The IPInfo component can retrieve network and system configuration-related information.
/// </summary>
/// <remarks>
///   The IPInfo component can retrieve network and system configuration-related information.
/// 
///   IPInfo exposes the adapter-specific properties (such as IP address, gateway,
/// etc.) for the adapter selected by the AdapterIndex property. If, prior to reading a specific property, the
/// application does not change AdapterIndex, then that property will be
/// related to the network adapter with its current value. An application can cycle through
/// each adapter by incrementing AdapterIndex between 0 and (AdapterCount - 1). The
/// adapter-specific properties are:
/// 
/// AdapterBroadcastAddress
/// AdapterDescription
/// AdapterDeviceIndex
/// AdapterDHCPEnabled
/// AdapterDHCPServer
/// AdapterDNSServers
/// AdapterGateway
/// AdapterIPAddress
/// AdapterIPv6Address
/// AdapterIPv6LinkLocalAddress
/// AdapterLeaseExpires
/// AdapterLeaseObtained
/// AdapterName
/// AdapterOtherIPAddresses
/// AdapterPhysicalAddress
/// AdapterPrimaryWINSServer
/// AdapterSecondaryWINSServer
/// AdapterStatus
/// AdapterType
/// AdapterUsesWINS
/// AdapterSubnetMask
/// AdapterZoneId
/// 
/// </remarks>
[DefaultEvent("OnRequestComplete")]
[LicenseProvider(typeof(IPInfoExtraValues))]
public class IPInfo : Component, IDnsEvents {
  /// <summary>
  /// Any exception while getting the context is treated as no context (null).
  /// </summary>
  private static object GetHttpContext() {
	  try {
	    	return (httpCtx ?? GetHttpContextBase());
    } catch {
	    	return null;
	  }
  }

  /// <summary>
  /// Returns null, so GetHttpContext yields null whenever httpCtx is null.
  /// </summary>
  private static object GetHttpContextBase() {
    return null;
  }
  /// <summary>
  /// Walks the InnerException chain and rethrows the first TaskCanceledException found, so a
  /// cancelled call surfaces as cancellation rather than being wrapped in IPWorksException. If none
  /// is found it returns and the caller wraps the error.
  /// </summary>
  private void CheckCancelException(Exception e) {
    while (e != null) {
      if (e is System.Threading.Tasks.TaskCanceledException) {
        throw e;
      }
      e = e.InnerException;
    }
  }


  ///<summary>Creates a new instance of IPInfo.</summary>
  public IPInfo() : this((System.ComponentModel.IContainer)null, (string)null) {
  }

  /// <param name="rtk">The run-time license key for this component.</param>
  /// <summary>Creates a new instance of IPInfo.</summary>
  public IPInfo(string rtk) : this((System.ComponentModel.IContainer)null, rtk) {
  }

  /// <param name="container">An IContainer to associate with this component.</param>
  /// <summary>Creates a new instance of IPInfo.</summary>
  public IPInfo(System.ComponentModel.IContainer container) : this(container, (string)null) {
  }


  /// <summary>
  /// Shared by the public methods and the event runner; the Fire methods also use it to count
  /// handlers in progress.
  /// </summary>
  private readonly AsyncReentrantLock objLock = new AsyncReentrantLock();
  /// <param name="container">An IContainer to associate with this component.</param>
  /// <param name="rtk">The run-time license key for this component.</param>
  /// <summary>Creates a new instance of IPInfo.</summary>
  public IPInfo(System.ComponentModel.IContainer container, string rtk) {
    // Registered with the container before anything else, so the container disposes it even if the
    // license checks below throw.
    if (container != null) container.Add(this);
    try {
      // The runner and the manager refer to each other: the runner is built on the shared lock,
      // the manager takes the runner, and the runner's Context is set to the manager last.
      syncObj = new EventCallRunner(objLock);
      obj = new NetworkConfigManager(this, syncObj);
      syncObj.Context = obj;

      obj.SetProductName("IPWorks");
      obj.SetBuildNumber("9785");

      // Adapter 0 is selected so that adapter-specific properties read the first adapter until
      // AdapterIndex is changed.
      obj.SelectAdapter(0);
      // Starts with the request queue trimmed to 0.
      obj.TrimRequests(0);
    } catch (MailException) {
    }

    // On Mono no license validation runs; rtk_pass is set so every later RTKCheck returns at once.
    if (LicenseChecker.IsMonoRuntime()) {
      rtk_pass = true;
      return;
    }

    // An explicitly supplied key is validated now. rtk_pass is set only if validation returns, so
    // a failing key is tried again on each later call.
    if (rtk != null) {
      this.rtk = rtk;

      RTKCheck();
    } else if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
      // Swaps in a RuntimeLicenseContext for the validation. The static lock keeps concurrent
      // constructors from interleaving context swaps, and LockContext blocks other code from
      // changing the context meanwhile.
      lock (typeof(LicenseManager)) {
        LicenseContext savedContext = LicenseManager.CurrentContext;
        try {
          LicenseManager.CurrentContext = new RuntimeLicenseContext();
          LicenseManager.LockContext(licenseManagerLock);
          LicenseManager.Validate(typeof(IPInfo), this);
        } catch (Exception) {
        } finally {
          // Unlock and restore run in finally so the process-wide context is never left swapped,
          // even though validation errors in this branch are ignored.
          LicenseManager.UnlockContext(licenseManagerLock);
          LicenseManager.CurrentContext = savedContext;
        }
      }
    } else
      lob = LicenseManager.Validate(typeof(IPInfo), this);
  }

  /// <summary>
  /// Displays component version information.
  /// </summary>
  [ParenthesizePropertyName(true), Editor("nsoftware.async.IPWorks.AboutIPInfoTypeEditor, nsoftware.IPWorks.Design, Version=26.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", typeof(UITypeEditor)), Description("Information about the component. Click to visit the product web page."), DefaultValue("IPWorks 2026 - www.component-vendor.example")]
  public string About {
    // The text is fixed; the setter discards values.
    get { string ver = "IPWorks 2026 [Build 9785]"; return ver; }
    set {}
  }
  

  // Runtime License (set at design time)
  private string rtk;
  /// <summary>
  /// The runtime license key of the component.
  /// </summary>
  [DefaultValue(""), Category("IPInfo"), Description("Runtime license key (derived automatically from the development license)."), Browsable(false),  DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  public string RuntimeLicense {
    // Derived on first read and cached. If derivation throws, rtk stays null and an empty string
    // is returned, so the next read tries again.
    get {
      if (rtk != null && rtk.Length > 0) return rtk;
      try {
        int status = 0;
        rtk = LicenseHelper.DeriveRuntimeLicense(15, typeof(IPInfo), ref status);
      } catch (Exception) { }

      return rtk ?? "";
    }
    // Null or empty values are ignored and the current key is kept. "-" clears the key: it is
    // stored first and then replaced with null, so the next read derives it again.
    set {
      if (value != null && value.Length > 0) rtk = value;
      if (value == "-") rtk = null;
    }
  }

  private bool disposed = false;
  private bool rtk_pass = false;

  /// <summary>
  /// Validates at most once per instance; only a successful validation sets rtk_pass.
  /// </summary>
  private void RTKCheck() {
    if (rtk_pass)
      return;

    LicenseHelper.ValidateRuntimeLicense(15, typeof(IPInfo), rtk);
    rtk_pass = true;
  }

  /// <summary>
  /// The license is released and nulled, so a repeated Dispose does not release it twice. The
  /// manager reference is kept, so each Dispose call disposes it again.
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
  /// base.Dispose runs in finally, so container removal and the Disposed event still happen if
  /// releasing resources throws.
  /// </summary>
  protected override void Dispose(bool disposing) {
    try {
      MyDispose();

      // The public methods check this flag and throw ObjectDisposedException once it is set.
      if (!disposed)
        disposed = true;
    }
    finally {
      base.Dispose(disposing);
    }

  }


  #region Events

  /// <summary>
  ///   This event fires once for each cached DNS entry.
  /// </summary>
  /// <remarks>
  ///   This event fires for each cached DNS entry when calling DisplayDNSCache.
  /// </remarks>
  [Description("This event fires once for each cached DNS entry.")]
  public event IPInfo.AsyncEventHandler<IPInfoDNSCacheEntryEventArgs> OnDNSCacheEntry;
  /// <summary>
  /// Handlers return a Task so the component can await each one before continuing.
  /// </summary>
  public delegate System.Threading.Tasks.Task AsyncEventHandler<TEventArgs>(object sender, TEventArgs e);
  [EditorBrowsable(EditorBrowsableState.Never)]
  public async System.Threading.Tasks.Task FireDNSCacheEntry(string recordName, int recordType, int timeToLive, int dataLength, string section, string recordValue, string recordInfo, System.Threading.CancellationToken cancellationToken) {
    // With no subscribers the event args are never built and the lock's active count is not
    // touched.
    if (OnDNSCacheEntry == null) return;
    IPInfoDNSCacheEntryEventArgs e = new IPInfoDNSCacheEntryEventArgs(cancellationToken);
    e.Charset = obj.GetCharset();
    e._RecordName = recordName;
    e._RecordType = recordType;
    e._TimeToLive = timeToLive;
    e._DataLength = dataLength;
    e._Section = section;
    e._RecordValue = recordValue;
    e._RecordInfo = recordInfo;

    // Marks the lock as having an event handler in progress; the matching decrement in finally
    // runs even when a handler throws.
    objLock.IncrementActive();
    try {
      // GetInvocationList takes a snapshot, so handlers added or removed while this event is
      // firing take effect from the next firing. Handlers run one after another, each awaited
      // before the next starts.
      foreach (IPInfo.AsyncEventHandler<IPInfoDNSCacheEntryEventArgs> eventTarget in OnDNSCacheEntry.GetInvocationList()) {
        // Checked before each handler, so a cancelled token stops the remaining handlers. The
        // resulting OperationCanceledException lands in the catch below and is reported like a
        // handler error.
        e.CancellationToken.ThrowIfCancellationRequested();
        await InvokeHandler(() => {
          return eventTarget.Invoke(this, e);
        });
      }
    } catch (Exception ex) {
      // A failing handler does not propagate to the caller. The error goes first to the OnError
      // handlers and then to the manager's error reporting, and any handlers after the failing one
      // are skipped.
      MailException exCode = new MailException(ex, -1, "An unhandled error occurred in the DNSCacheEntry event handler: " + ex.Message);
      await ReportEventError(exCode, cancellationToken);
      obj.ReportError(exCode);
    } finally {
      objLock.DecrementActive();
    }
  }

  /// <summary>
  ///   Fired when information is available about errors during data delivery.
  /// </summary>
  /// <remarks>
  ///   The component fires the Error event when it encounters problems sending or receiving
  /// data. The ErrorCode and Description parameters contain a descriptive error code (see
  /// Error Codes in Appendix A), and message.
  /// </remarks>
  [Description("Fired when information is available about errors during data delivery.")]
  public event IPInfo.AsyncEventHandler<IPInfoErrorEventArgs> OnError;
  [EditorBrowsable(EditorBrowsableState.Never)]
  public async System.Threading.Tasks.Task FireError(int errorCode, string description, System.Threading.CancellationToken cancellationToken) {
    if (OnError == null) return;
    IPInfoErrorEventArgs e = new IPInfoErrorEventArgs(cancellationToken);
    e.Charset = obj.GetCharset();
    e._ErrorCode = errorCode;
    e._Description = description;

    objLock.IncrementActive();
    try {
      foreach (IPInfo.AsyncEventHandler<IPInfoErrorEventArgs> eventTarget in OnError.GetInvocationList()) {
        e.CancellationToken.ThrowIfCancellationRequested();
        await InvokeHandler(() => {
          return eventTarget.Invoke(this, e);
        });
      }
    } catch (Exception ex) {
      // Unlike the other events, a failure here is not routed through ReportEventError, so a
      // throwing OnError handler cannot trigger OnError again.
      MailException exCode = new MailException(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
      obj.ReportError( exCode);
    } finally {
      objLock.DecrementActive();
    }
  }

  /// <summary>
  ///   This event is fired after an asynchronous request completes.
  /// </summary>
  /// <remarks>
  ///   This event is fired when an asynchronous request is completed or when an error occurs
  /// in processing an asynchronous request. You can use the StatusCode and Description
  /// parameters to determine if there were any errors processing the asynchronous request. 
  /// 
  ///   If the request is completed successfully, then StatusCode will be zero; otherwise it
  /// will contain a non-zero error code that indicates the error condition.
  /// </remarks>
  [Description("This event is fired after an asynchronous request completes.")]
  public event IPInfo.AsyncEventHandler<IPInfoRequestCompleteEventArgs> OnRequestComplete;
  [EditorBrowsable(EditorBrowsableState.Never)]
  public async System.Threading.Tasks.Task FireRequestComplete(int requestId, int statusCode, string description, System.Threading.CancellationToken cancellationToken) {
    if (OnRequestComplete == null) return;
    IPInfoRequestCompleteEventArgs e = new IPInfoRequestCompleteEventArgs(cancellationToken);
    e.Charset = obj.GetCharset();
    e._RequestId = requestId;
    e._StatusCode = statusCode;
    e._Description = description;

    objLock.IncrementActive();
    try {
      foreach (IPInfo.AsyncEventHandler<IPInfoRequestCompleteEventArgs> eventTarget in OnRequestComplete.GetInvocationList()) {
        e.CancellationToken.ThrowIfCancellationRequested();
        await InvokeHandler(() => {
          return eventTarget.Invoke(this, e);
        });
      }
    } catch (Exception ex) {
      MailException exCode = new MailException(ex, -1, "An unhandled error occurred in the RequestComplete event handler: " + ex.Message);
      await ReportEventError(exCode, cancellationToken);
      obj.ReportError( exCode);
    } finally {
      objLock.DecrementActive();
    }
  }

  /// <summary>
  /// Delivers an event-handler failure to every OnError subscriber. It does not check the
  /// cancellation token, and exceptions from these handlers are discarded so reporting can never
  /// raise a second error.
  /// </summary>
  private async System.Threading.Tasks.Task ReportEventError(MailException ce, System.Threading.CancellationToken cancellationToken) {
    if (OnError != null) {
      IPInfoErrorEventArgs args = new IPInfoErrorEventArgs(cancellationToken);
      args._ErrorCode = ce.GetErrorCode();
      args._Description = ce.GetErrorMessage();
      // Exceptions from OnError handlers stop the remaining OnError handlers and are discarded.
      try {
        foreach (AsyncEventHandler<IPInfoErrorEventArgs> eventTarget in OnError.GetInvocationList()) {
          await InvokeHandler(() => {
            return eventTarget.Invoke(this, args);
          });
        }
      } catch (Exception) {}
    }
  }
  #endregion


  /// <summary>
  ///   If set to a valid Control, all event calls are synchronized through it.
  /// </summary>
  [Description("If set to a valid Control, all event calls are synchronized through it."), DefaultValue(null), Browsable(true)]
  public System.Threading.SynchronizationContext InvokeThrough {
    get {
      return invoker;
    }
    set {
      invoker = value;
    }
  }
  private System.Threading.SynchronizationContext invoker;

  /// <summary>
  /// Runs an event handler on the InvokeThrough context when one is set and the caller is not
  /// already on it; otherwise the handler is called inline. Either way the returned task completes
  /// only when the handler's own task completes.
  /// </summary>
  private async System.Threading.Tasks.Task InvokeHandler(Func<System.Threading.Tasks.Task> invoke) {
    // Reads the field once so a concurrent change to InvokeThrough cannot switch contexts partway
    // through this call.
    System.Threading.SynchronizationContext invoker = this.invoker;
    // When the current context already is the target, the handler is called directly, saving a
    // Post round trip.
    if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
      // RunContinuationsAsynchronously keeps the awaiting code from resuming inline inside the
      // posted callback on the invoker's thread.
      var posted = new System.Threading.Tasks.TaskCompletionSource<System.Threading.Tasks.Task>(System.Threading.Tasks.TaskCreationOptions.RunContinuationsAsynchronously);
      invoker.Post(state => {
        try {
          // invoke() returns the handler's Task without waiting for it; that Task becomes the
          // result, so the Post callback ends as soon as the handler yields.
          posted.TrySetResult(invoke());
        }
        catch (Exception ex) {
          // A handler that throws before returning a Task is captured here so the exception
          // reaches the awaiting caller instead of the posting context.
          posted.TrySetException(ex);
        }
      }, null);
      // The first await yields the handler's Task once the posted callback has run; the second
      // awaits that Task and rethrows any exception it faulted with.
      await await posted.Task;
      return;
    }
    await invoke();
  }


  private NetworkConfigManager obj;
  private EventCallRunner syncObj;
  

  private System.ComponentModel.License  lob = null;

  private static readonly object licenseManagerLock = new object();

  /// <summary>A synchronization object used to synchronize access to the component.</summary>
  [Description("Gets or sets an object that can be used to synchronize access to this component."), Browsable(false),  DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public object SyncRoot {
    // Both get and set go to the manager, so the lock object is held there, not in this wrapper.
    get { return obj.GetSyncRoot(); }
    set { obj.SetSyncRoot(value); }
  }

  /// <summary>
  /// This property includes the broadcast address of the adapter.
  /// </summary>
  /// <remarks>
  /// This property is read-only and not available at design time.
  /// </remarks>
  [Category("IPInfo"), Description("This property includes the broadcast address of the adapter."), DefaultValue(""), ReadOnly(true), Browsable(true),  DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public string AdapterBroadcastAddress {
    get {
      try {
        return obj.GetBroadcastAddress();
      } catch(MailException _e) {
        throw new IPWorksException(_e, "IPInfo");
      }
    }
  }

  /// <summary>
  /// This property includes the number of adapters in the system.
  /// </summary>
  /// <remarks>
  /// This property is read-only and not available at design time.
  /// </remarks>
  [Category("IPInfo"), Description("This property includes the number of adapters in the system."), DefaultValue(0), ReadOnly(true), Browsable(true),  DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public int AdapterCount {
    get {
      // On Mono this throws before the manager is queried.
      if (LicenseChecker.IsMonoRuntime())
        throw new IPWorksException("The AdapterCount property is not available in Mono.", "IPInfo");

      try {
        return obj.GetAdapterCount();
      } catch(MailException _e) {
        throw new IPWorksException(_e, "IPInfo");
      }
    }
  }

  /// <summary>
  /// This property includes the description of the adapter identified by AdapterIndex .
  /// </summary>
  /// <remarks>
  /// This property is read-only and not available at design time.
  /// </remarks>
  [Category("IPInfo"), Description("This property includes the description of the adapter identified by AdapterIndex ."), DefaultValue(""), ReadOnly(true), Browsable(true),  DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public string AdapterDescription {
    get {
      try {
        return obj.GetDescription();
      } catch(MailException _e) {
        throw new IPWorksException(_e, "IPInfo");
      }
    }
  }

  /// <summary>
  /// This property includes the system index of the adapter identified by AdapterIndex .
  /// </summary>
  /// <remarks>
  /// This property is read-only and not available at design time.
  /// </remarks>
  [Category("IPInfo"), Description("This property includes the system index of the adapter identified by AdapterIndex ."), DefaultValue(0), ReadOnly(true), Browsable(true),  DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public int AdapterDeviceIndex {
    get {
      try {
        return obj.GetInterfaceIndex();
      } catch(MailException _e) {
        throw new IPWorksException(_e, "IPInfo");
      }
    }
  }

  /// <summary>
  /// This property shows whether or not the adapter identified by AdapterIndex has been DHCP enabled.
  /// </summary>
  /// <remarks>
  /// This property is read-only and not available at design time.
  /// </remarks>
  [Category("IPInfo"), Description("This property shows whether or not the adapter identified by AdapterIndex has been DHCP enabled."), DefaultValue(false), ReadOnly(true), Browsable(true),  DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public bool AdapterDHCPEnabled {
    get {
      try {
        return obj.IsDhcpSupported();
      } catch(MailException _e) {
        throw new IPWorksException(_e, "IPInfo");
      }
    }
  }

  /// <summary>
  /// This property includes the DHCP server of the adapter identified by AdapterIndex .
  /// </summary>
  /// <remarks>
  /// This property is read-only and not available at design time.
  /// </remarks>
  [Category("IPInfo"), Description("This property includes the DHCP server of the adapter identified by AdapterIndex ."), DefaultValue(""), ReadOnly(true), Browsable(true),  DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public string AdapterDHCPServer {
    get {
      try {
        return obj.GetGateway();
      } catch(MailException _e) {
        throw new IPWorksException(_e, "IPInfo");
      }
    }
  }

  /// <summary>
  /// This property includes the DNS server list for the adapter identified by AdapterIndex .
  /// </summary>
  /// <remarks>
  /// This property is read-only and not available at design time.
  /// </remarks>
  [Category("IPInfo"), Description("This property includes the DNS server list for the adapter identified by AdapterIndex ."), DefaultValue(""), ReadOnly(true), Browsable(true),  DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public string AdapterDNSServers {
    get {
      try {
        return obj.GetDnsHostName();
      } catch(MailException _e) {
        throw new IPWorksException(_e, "IPInfo");
      }
    }
  }

  /// <summary>
  /// This property includes the default gateway of the adapter identified by AdapterIndex .
  /// </summary>
  /// <remarks>
  /// This property is read-only and not available at design time.
  /// </remarks>
  [Category("IPInfo"), Description("This property includes the default gateway of the adapter identified by AdapterIndex ."), DefaultValue(""), ReadOnly(true), Browsable(true),  DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public string AdapterGateway {
    get {
      try {
        return obj.GetWinsServer();
      } catch(MailException _e) {
        throw new IPWorksException(_e, "IPInfo");
      }
    }
  }

  /// <summary>
  /// This property sets the current adapter.
  /// </summary>
  /// <remarks>
  /// If you do not want to change the value of AdapterIndex prior to setting another adapter-specific
  /// parameter, such as AdapterIPAddress, then the property will be related to the current adapter.
  /// While AdapterId is not the true system index, the default ID for the first (or primary) adapter
  /// on the system will always be "0". In the event that no adapters are present or that an error has occurred, 
  /// AdapterIndex will return -1. Incrementing the AdapterIndex (up to AdapterCount-1) allows one to cycle through
  /// each adapter.
  /// </remarks>
  [Category("IPInfo"), Description("This property sets the current adapter."), DefaultValue(0), Browsable(true),  DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  public int AdapterIndex {
    get {
      try {
        return obj.GetSelectedIndex();
      } catch(MailException _e) {
        throw new IPWorksException(_e, "IPInfo");
      }
    }
    // Changes which adapter every Adapter* property reads; it does not reload anything else.
    set {
      try {
        obj.SelectAdapter(value);
      } catch(MailException _e) {
        throw new IPWorksException(_e, "IPInfo");
      }
    }
  }

  /// <summary>
  /// This property includes the IP address of the adapter identified by AdapterIndex .
  /// </summary>
  /// <remarks>
  /// This property is read-only and not available at design time.
  /// </remarks>
  [Category("IPInfo"), Description("This property includes the IP address of the adapter identified by AdapterIndex ."), DefaultValue(""), ReadOnly(true), Browsable(true),  DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public string AdapterIPAddress {
    get {
      try {
        return obj.GetIpAddressValue();
      } catch(MailException _e) {
        throw new IPWorksException(_e, "IPInfo");
      }
    }
  }

  /// <summary>
  /// This is the IPv6 address of the adapter identified by AdapterIndex .
  /// </summary>
  /// <remarks>
  /// This property is read-only and not available at design time.
  /// </remarks>
  [Category("IPInfo"), Description("This is the IPv6 address of the adapter identified by AdapterIndex ."), DefaultValue(""), ReadOnly(true), Browsable(true),  DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public string AdapterIPv6Address {
    get {
      try {
        return obj.GetSubnetValue();
      } catch(MailException _e) {
        throw new IPWorksException(_e, "IPInfo");
      }
    }
  }

  /// <summary>
  /// This property includes the IPv6 link to the local address of the adapter identified by AdapterIndex .
  /// </summary>
  /// <remarks>
  /// This property is read-only and not available at design time.
  /// </remarks>
  [Category("IPInfo"), Description("This property includes the IPv6 link to the local address of the adapter identified by AdapterIndex ."), DefaultValue(""), ReadOnly(true), Browsable(true),  DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public string AdapterIPv6LinkLocalAddress {
    get {
      try {
        return obj.GetDefaultGateway();
      } catch(MailException _e) {
        throw new IPWorksException(_e, "IPInfo");
      }
    }
  }

  /// <summary>
  /// This property includes the expiration date and time of the lease obtained by the adapter identified by AdapterIndex .
  /// </summary>
  /// <remarks>
  /// This property is read-only and not available at design time.
  /// </remarks>
  [Category("IPInfo"), Description("This property includes the expiration date and time of the lease obtained by the adapter identified by AdapterIndex ."), DefaultValue(""), ReadOnly(true), Browsable(true),  DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public string AdapterLeaseExpires {
    get {
      try {
        return obj.GetLeaseExpiresText();
      } catch(MailException _e) {
        throw new IPWorksException(_e, "IPInfo");
      }
    }
  }

  /// <summary>
  /// This property includes the date and time when the current lease was obtained by the adapter identified by AdapterIndex .
  /// </summary>
  /// <remarks>
  /// This property is read-only and not available at design time.
  /// </remarks>
  [Category("IPInfo"), Description("This property includes the date and time when the current lease was obtained by the adapter identified by AdapterIndex ."), DefaultValue(""), ReadOnly(true), Browsable(true),  DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public string AdapterLeaseObtained {
    get {
      try {
        return obj.GetLeaseObtainedText();
      } catch(MailException _e) {
        throw new IPWorksException(_e, "IPInfo");
      }
    }
  }

  /// <summary>
  /// This property includes the name of the adapter identified by AdapterIndex .
  /// </summary>
  /// <remarks>
  /// This property is read-only and not available at design time.
  /// </remarks>
  [Category("IPInfo"), Description("This property includes the name of the adapter identified by AdapterIndex ."), DefaultValue(""), ReadOnly(true), Browsable(true),  DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public string AdapterName {
    get {
      try {
        return obj.GetAdapterName();
      } catch(MailException _e) {
        throw new IPWorksException(_e, "IPInfo");
      }
    }
  }

  /// <summary>
  /// This property includes the other IP addresses leased by the adapter specified by AdapterIndex , if any.
  /// </summary>
  /// <remarks>
  /// This property is read-only and not available at design time.
  /// </remarks>
  [Category("IPInfo"), Description("This property includes the other IP addresses leased by the adapter specified by AdapterIndex , if any."), DefaultValue(""), ReadOnly(true), Browsable(true),  DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public string AdapterOtherIPAddresses {
    get {
      try {
        return obj.GetDhcpServerValue();
      } catch(MailException _e) {
        throw new IPWorksException(_e, "IPInfo");
      }
    }
  }

  /// <summary>
  /// This property includes the physical address of the adapter identified by AdapterIndex .
  /// </summary>
  /// <remarks>
  /// This property is read-only and not available at design time.
  /// </remarks>
  [Category("IPInfo"), Description("This property includes the physical address of the adapter identified by AdapterIndex ."), DefaultValue(""), ReadOnly(true), Browsable(true),  DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public string AdapterPhysicalAddress {
    get {
      try {
        return obj.GetMacAddress();
      } catch(MailException _e) {
        throw new IPWorksException(_e, "IPInfo");
      }
    }
  }

  /// <summary>
  /// This property includes the primary WINS server of the adapter identified by AdapterIndex .
  /// </summary>
  /// <remarks>
  /// This property is read-only and not available at design time.
  /// </remarks>
  [Category("IPInfo"), Description("This property includes the primary WINS server of the adapter identified by AdapterIndex ."), DefaultValue(""), ReadOnly(true), Browsable(true),  DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public string AdapterPrimaryWINSServer {
    get {
      try {
        return obj.GetLeaseObtained();
      } catch(MailException _e) {
        throw new IPWorksException(_e, "IPInfo");
      }
    }
  }

  /// <summary>
  /// This property includes the secondary WINS server of the adapter identified by AdapterIndex .
  /// </summary>
  /// <remarks>
  /// This property is read-only and not available at design time.
  /// </remarks>
  [Category("IPInfo"), Description("This property includes the secondary WINS server of the adapter identified by AdapterIndex ."), DefaultValue(""), ReadOnly(true), Browsable(true),  DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public string AdapterSecondaryWINSServer {
    get {
      try {
        return obj.GetLeaseExpires();
      } catch(MailException _e) {
        throw new IPWorksException(_e, "IPInfo");
      }
    }
  }

  /// <summary>
  /// This property returns the current status of the adapter.
  /// </summary>
  /// <remarks>
  /// This property returns the current adapter status. Possible values 
  /// for AdapterStatus are:<br>
  /// <br>
  /// OperStatusUp (1)<br>
  /// OperStatusDown (2)<br>
  /// OperStatusTesting (3)<br>
  /// OperStatusUnknown (4)<br>
  /// OperStatusDormant (5)<br>
  /// OperStatusNotPresent (6)<br>
  /// OperStatusLowerLayerDown (7).<br>
  /// </remarks>
  [Category("IPInfo"), Description("This property returns the current status of the adapter."), DefaultValue(""), ReadOnly(true), Browsable(true),  DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public string AdapterStatus {
    get {
      try {
        return obj.GetPrimaryWins();
      } catch(MailException _e) {
        throw new IPWorksException(_e, "IPInfo");
      }
    }
  }

  /// <summary>
  /// This property includes the subnet of the adapter identified by AdapterIndex .
  /// </summary>
  /// <remarks>
  /// This property is read-only and not available at design time.
  /// </remarks>
  [Category("IPInfo"), Description("This property includes the subnet of the adapter identified by AdapterIndex ."), DefaultValue(""), ReadOnly(true), Browsable(true),  DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public string AdapterSubnetMask {
    get {
      try {
        return obj.GetSubnetMaskValue();
      } catch(MailException _e) {
        throw new IPWorksException(_e, "IPInfo");
      }
    }
  }

  /// <summary>
  /// This property includes the type of adapter identified by AdapterIndex .
  /// </summary>
  /// <remarks>
  /// This property is read-only and not available at design time.
  /// </remarks>
  [Category("IPInfo"), Description("This property includes the type of adapter identified by AdapterIndex ."), DefaultValue(""), ReadOnly(true), Browsable(true),  DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public string AdapterType {
    get {
      try {
        return obj.GetIpAddress();
      } catch(MailException _e) {
        throw new IPWorksException(_e, "IPInfo");
      }
    }
  }

  /// <summary>
  /// This property includes the shows whether or not the adapter identified by AdapterIndex uses WINS.
  /// </summary>
  /// <remarks>
  /// This property is read-only and not available at design time.
  /// </remarks>
  [Category("IPInfo"), Description("This property includes the shows whether or not the adapter identified by AdapterIndex uses WINS."), DefaultValue(false), ReadOnly(true), Browsable(true),  DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public bool AdapterUsesWINS {
    get {
      try {
        return obj.IsWinsEnabled();
      } catch(MailException _e) {
        throw new IPWorksException(_e, "IPInfo");
      }
    }
  }

  /// <summary>
  /// This property includes the zone Id of the adapter identified by AdapterIndex .
  /// </summary>
  /// <remarks>
  /// This property is read-only and not available at design time.
  /// </remarks>
  [Category("IPInfo"), Description("This property includes the zone Id of the adapter identified by AdapterIndex ."), DefaultValue(0), ReadOnly(true), Browsable(true),  DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public int AdapterZoneId {
    get {
      try {
        return obj.GetMtu();
      } catch(MailException _e) {
        throw new IPWorksException(_e, "IPInfo");
      }
    }
  }

  /// <summary>
  /// This property shows whether the local computer is acting as an Address Resolution Protocol (ARP) proxy.
  /// </summary>
  /// <remarks>
  /// This property is read-only and not available at design time.
  /// </remarks>
  [Category("IPInfo"), Description("This property shows whether the local computer is acting as an Address Resolution Protocol (ARP) proxy."), DefaultValue(false), ReadOnly(true), Browsable(true),  DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public bool ARPProxy {
    get {
      try {
        return obj.IsDhcpEnabled();
      } catch(MailException _e) {
        throw new IPWorksException(_e, "IPInfo");
      }
    }
  }

  /// <summary>
  /// This property includes the DHCP scope of the DHCP server.
  /// </summary>
  /// <remarks>
  /// This property is read-only and not available at design time.
  /// </remarks>
  [Category("IPInfo"), Description("This property includes the DHCP scope of the DHCP server."), DefaultValue(""), ReadOnly(true), Browsable(true),  DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public string DHCPScope {
    get {
      try {
        return obj.GetPrimaryDns();
      } catch(MailException _e) {
        throw new IPWorksException(_e, "IPInfo");
      }
    }
  }

  /// <summary>
  /// This property shows whether DNS is enabled on the local computer.
  /// </summary>
  /// <remarks>
  /// This property is read-only and not available at design time.
  /// </remarks>
  [Category("IPInfo"), Description("This property shows whether DNS is enabled on the local computer."), DefaultValue(false), ReadOnly(true), Browsable(true),  DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public bool DNSEnabled {
    get {
      try {
        return obj.IsAutoconfigEnabled();
      } catch(MailException _e) {
        throw new IPWorksException(_e, "IPInfo");
      }
    }
  }

  /// <summary>
  /// This property includes the address of the DNS server.
  /// </summary>
  /// <remarks>
  /// This property is read-only and not available at design time.
  /// </remarks>
  [Category("IPInfo"), Description("This property includes the address of the DNS server."), DefaultValue(""), ReadOnly(true), Browsable(true),  DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public string DNSServer {
    get {
      try {
        return obj.GetDomainName();
      } catch(MailException _e) {
        throw new IPWorksException(_e, "IPInfo");
      }
    }
  }

  /// <summary>
  /// This property includes the current network domain on which the system resides.
  /// </summary>
  /// <remarks>
  /// This property is read-only and not available at design time.
  /// </remarks>
  [Category("IPInfo"), Description("This property includes the current network domain on which the system resides."), DefaultValue(""), ReadOnly(true), Browsable(true),  DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public string DomainName {
    get {
      try {
        return obj.GetDnsSuffix();
      } catch(MailException _e) {
        throw new IPWorksException(_e, "IPInfo");
      }
    }
  }

  /// <summary>
  /// This property includes an internet address in dotted format. When set, it initiates a search for the corresponding host name.
  /// </summary>
  /// <remarks>
  ///   When the HostAddress is set, it triggers a resolution for the corresponding host name. Once resolution
  /// is complete the OnRequestComplete event will fire. At that point you can inspect
  /// HostName to view the resolved domain name.
  /// </remarks>
  [Category("IPInfo"), Description("This property includes an internet address in dotted format. When set, it initiates a search for the corresponding host name."), DefaultValue(""), Browsable(true),  DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public string HostAddress {
    get {
      try {
        return obj.GetPrimaryAddress();
      } catch(MailException _e) {
        throw new IPWorksException(_e, "IPInfo");
      }
    }
    // Setting this starts a host-name lookup; completion is reported through OnRequestComplete.
    set {
      try {
        obj.SetHostName(value);
      } catch(MailException _e) {
        throw new IPWorksException(_e, "IPInfo");
      }
    }
  }

  /// <summary>
  /// This property includes other names corresponding to the host with the name HostName.
  /// </summary>
  /// <remarks>
  /// This property is read-only and not available at design time.
  /// </remarks>
  [Category("IPInfo"), Description("This property includes other names corresponding to the host with the name HostName."), DefaultValue(""), ReadOnly(true), Browsable(true),  DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public string HostAliases {
    get {
      try {
        return obj.GetAliases();
      } catch(MailException _e) {
        throw new IPWorksException(_e, "IPInfo");
      }
    }
  }

  /// <summary>
  /// This property includes the domain name of an internet host. When set, it initiates a search for the corresponding address(es).
  /// </summary>
  /// <remarks>
  ///   When the HostName is set, it triggers a resolution for the corresponding address. Once
  /// resolution is complete, the OnRequestComplete event will fire. At that point you can
  /// inspect HostAddress to view the resolved address.
  /// </remarks>
  [Category("IPInfo"), Description("This property includes the domain name of an internet host. When set, it initiates a search for the corresponding address(es)."), DefaultValue(""), Browsable(true),  DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public string HostName {
    get {
      try {
        return obj.GetHostName();
      } catch(MailException _e) {
        throw new IPWorksException(_e, "IPInfo");
      }
    }
    // Setting this starts an address lookup; completion is reported through OnRequestComplete.
    set {
      try {
        obj.SetDomainName(value);
      } catch(MailException _e) {
        throw new IPWorksException(_e, "IPInfo");
      }
    }
  }

  /// <summary>
  /// This property includes the name of the local host.
  /// </summary>
  /// <remarks>
  /// This property is read-only and not available at design time.
  /// </remarks>
  [Category("IPInfo"), Description("This property includes the name of the local host."), DefaultValue(""), ReadOnly(true), Browsable(true),  DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public string LocalHost {
    get {
      try {
        return obj.GetLocalHostName();
      } catch(MailException _e) {
        throw new IPWorksException(_e, "IPInfo");
      }
    }
  }

  /// <summary>
  /// This property includes the type of node for the system.
  /// </summary>
  /// <remarks>
  /// This property is read-only and not available at design time.
  /// </remarks>
  [Category("IPInfo"), Description("This property includes the type of node for the system."), DefaultValue(""), ReadOnly(true), Browsable(true),  DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public string NodeType {
    get {
      try {
        return obj.GetNetBiosModeName();
      } catch(MailException _e) {
        throw new IPWorksException(_e, "IPInfo");
      }
    }
  }

  /// <summary>
  /// This property includes other addresses for the host identified by HostName (for multihomed hosts).
  /// </summary>
  /// <remarks>
  /// This property is read-only and not available at design time.
  /// </remarks>
  [Category("IPInfo"), Description("This property includes other addresses for the host identified by HostName (for multihomed hosts)."), DefaultValue(""), ReadOnly(true), Browsable(true),  DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public string OtherAddresses {
    get {
      try {
        return obj.GetAddressList();
      } catch(MailException _e) {
        throw new IPWorksException(_e, "IPInfo");
      }
    }
  }

  /// <summary>
  /// This property includes other DNS servers configured for the host machine.
  /// </summary>
  /// <remarks>
  /// This property is read-only and not available at design time.
  /// </remarks>
  [Category("IPInfo"), Description("This property includes other DNS servers configured for the host machine."), DefaultValue(""), ReadOnly(true), Browsable(false),  DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public string OtherDNSServers {
    get {
      try {
        return obj.GetDhcpServer();
      } catch(MailException _e) {
        throw new IPWorksException(_e, "IPInfo");
      }
    }
  }

  /// <summary>
  /// This property includes the number of requests awaiting completion.
  /// </summary>
  /// <remarks>
  /// This property includes the number of asynchronous requests currently awaiting completion.
  /// This includes all requests currently executing, and all queued requests.
  /// </remarks>
  [Category("IPInfo"), Description("This property includes the number of requests awaiting completion."), DefaultValue(0), Browsable(true),  DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  public int PendingRequests {
    get {
      try {
        return obj.GetPendingCount();
      } catch(MailException _e) {
        throw new IPWorksException(_e, "IPInfo");
      }
    }
    // The value is passed to TrimRequests; the constructor calls it with 0.
    set {
      try {
        obj.TrimRequests(value);
      } catch(MailException _e) {
        throw new IPWorksException(_e, "IPInfo");
      }
    }
  }

  /// <summary>
  /// This property includes the handle of the last request.
  /// </summary>
  /// <remarks>
  /// This property will return the Id of a request that has been recently initiated. Each time a request is initiated
  /// RequestId will be updated to reflect a new Id. This value corresponds to the RequestId field provided in the 
  /// RequestComplete event and can be used to correlate the staring of requests (through the return value of
  /// asynchronous methods) with the completion of requests.
  /// </remarks>
  [Category("IPInfo"), Description("This property includes the handle of the last request."), DefaultValue(0), ReadOnly(true), Browsable(true),  DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public int RequestId {
    get {
      try {
        return obj.GetRequestSequence();
      } catch(MailException _e) {
        throw new IPWorksException(_e, "IPInfo");
      }
    }
  }

  /// <summary>
  /// This property shows whether routing is enabled on the local computer.
  /// </summary>
  /// <remarks>
  /// This property is read-only and not available at design time.
  /// </remarks>
  [Category("IPInfo"), Description("This property shows whether routing is enabled on the local computer."), DefaultValue(false), ReadOnly(true), Browsable(false),  DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public bool RoutingEnabled {
    get {
      try {
        return obj.IsDnsRegistrationEnabled();
      } catch(MailException _e) {
        throw new IPWorksException(_e, "IPInfo");
      }
    }
  }

  /// <summary>
  /// This property includes other names by which the service specified by ServiceName / ServicePort is known.
  /// </summary>
  /// <remarks>
  /// This property is read-only and not available at design time.
  /// </remarks>
  [Category("IPInfo"), Description("This property includes other names by which the service specified by ServiceName / ServicePort is known."), DefaultValue(""), ReadOnly(true), Browsable(true),  DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public string ServiceAliases {
    get {
      try {
        return obj.GetDnsServers();
      } catch(MailException _e) {
        throw new IPWorksException(_e, "IPInfo");
      }
    }
  }

  /// <summary>
  /// This property includes the name for a service. When set, it initiates a search for the corresponding port number and protocol.
  /// </summary>
  /// <remarks>
  /// ServiceName is also used to set the service explicitly for lookups via HostName and HostAddress.
  /// </remarks>
  [Category("IPInfo"), Description("This property includes the name for a service. When set, it initiates a search for the corresponding port number and protocol."), DefaultValue(""), Browsable(true),  DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  public string ServiceName {
    get {
      try {
        return obj.GetAdapterKey();
      } catch(MailException _e) {
        throw new IPWorksException(_e, "IPInfo");
      }
    }
    set {
      try {
        obj.SetAdapterKey(value);
      } catch(MailException _e) {
        throw new IPWorksException(_e, "IPInfo");
      }
    }
  }

  /// <summary>
  /// This property includes a port number for a service. When set, it initiates a search for the corresponding service name and protocol.
  /// </summary>
  /// <remarks>
  /// ServicePort is also used to set the service port explicitly for lookups via HostName and HostAddress.
  /// </remarks>
  [Category("IPInfo"), Description("This property includes a port number for a service. When set, it initiates a search for the corresponding service name and protocol."), DefaultValue(0), Browsable(true),  DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  public int ServicePort {
    get {
      try {
        return obj.GetAddressSourceIndex();
      } catch(MailException _e) {
        throw new IPWorksException(_e, "IPInfo");
      }
    }
    set {
      try {
        obj.SetAddressSourceIndex(value);
      } catch(MailException _e) {
        throw new IPWorksException(_e, "IPInfo");
      }
    }
  }

  /// <summary>
  /// This property includes the protocol of the service specified by ServiceName / ServicePort .
  /// </summary>
  /// <remarks>
  /// This property is read-only and not available at design time.
  /// </remarks>
  [Category("IPInfo"), Description("This property includes the protocol of the service specified by ServiceName / ServicePort ."), DefaultValue(""), Browsable(true),  DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  public string ServiceProtocol {
    get {
      try {
        return obj.GetExtraConfig();
      } catch(MailException _e) {
        throw new IPWorksException(_e, "IPInfo");
      }
    }
    set {
      try {
        obj.SetExtraConfig(value);
      } catch(MailException _e) {
        throw new IPWorksException(_e, "IPInfo");
      }
    }
  }
  /// <summary>
/// Processes commands sent from the component, performing actions or changing settings as needed.
/// </summary>
/// <remarks>
///   This method provides an extensible way to send commands and configuration
/// options to the component.
/// 
///   For normal operation it is not necessary to use this method.
/// </remarks>
  public Task<string> Config(string configurationString) {
    return Config(configurationString, System.Threading.CancellationToken.None);
  }

  public async Task<string> Config(string configurationString, System.Threading.CancellationToken cancellationToken) {
    if (disposed) {
      throw new ObjectDisposedException("IPInfo");
    }
    // The field is read once; the rest of the call uses this one reference.
    NetworkConfigManager localObj = obj;
    if (localObj == null) {
      throw new ObjectDisposedException("IPInfo");
    }
    // These keys are answered directly, before the runtime license check and without taking the
    // lock.
    if (configurationString == "NodeID")
      return NodeIdProvider.GetNodeId().ToString();
    if (configurationString == "BuildInfo")
      return "26.0.9785";
    if (configurationString == "MajorVersion")
      return "26";
    if (configurationString == "LicenseInfo")
      return LicenseHelper.DescribeLicense(15, typeof(IPInfo), rtk, "");

    if (configurationString != null) {
      // A UseFIPSCompliantAPI setting (leading whitespace and case ignored, '=' required after the
      // first character) is applied here, before the license check. The same string is still
      // passed on to ConfigAsync below.
      if (configurationString.Trim().StartsWith("UseFIPSCompliantAPI", StringComparison.OrdinalIgnoreCase) && configurationString.IndexOf('=') > 0) {
        LicenseHelper.ApplyFipsSetting(rtk);
      }
    }

    // Throws before the lock is taken if the runtime license does not validate; after the first
    // success the check is skipped.
    RTKCheck();
    // The token is installed, and later reset, only when this call entered the lock. When entered
    // is false, an already installed token is left alone and ReleaseCurrentKey is told no key was
    // taken.
    bool entered = await objLock.WaitForLockAsync(cancellationToken);
    if(entered) objLock.AcquireKey();
    try {
      if(entered) localObj.SetCancellationToken(cancellationToken);
      return await localObj.ConfigAsync(configurationString);
    } catch(MailException _e) {
      // Cancellation is rethrown as TaskCanceledException; every other MailException is converted
      // to IPWorksException.
      CheckCancelException(_e);
      throw new IPWorksException(_e, "IPInfo");
    }
    finally {
      // Resetting to None keeps this call's token from cancelling later calls that pass none. The
      // reset is skipped once the component has been disposed.
      if (entered && !disposed) localObj.SetCancellationToken(System.Threading.CancellationToken.None);
      objLock.ReleaseCurrentKey(entered);
    }
  }
  /// <summary>
/// Releases the local IP adapter's current DHCP settings.
/// </summary>
/// <remarks>
/// This simulates the following command line: ipconfig /release.
/// 
/// Warning: this is a potentially dangerous operation. Be sure to call DHCPRenew after a call to DHCPRelease to fully avoid any problems.
/// </remarks>
  public Task DHCPRelease() {
    return DHCPRelease(System.Threading.CancellationToken.None);
  }
  public async Task DHCPRelease(System.Threading.CancellationToken cancellationToken) {
    // The Mono check comes before the disposed check, so on Mono this throws IPWorksException even
    // on a disposed instance.
    if (LicenseChecker.IsMonoRuntime())
      throw new IPWorksException("The DHCPRelease method is not available in Mono.", "IPInfo");

    if (disposed) {
      throw new ObjectDisposedException("IPInfo");
    }
    NetworkConfigManager localObj = obj;
    if (localObj == null) {
      throw new ObjectDisposedException("IPInfo");
    }
    RTKCheck();
    // DHCP release and renew go through the same lock as every other method, so they never overlap
    // with another call on this instance that has entered the lock.
    bool entered = await objLock.WaitForLockAsync(cancellationToken);
    if(entered) objLock.AcquireKey();
    try {
      if(entered) localObj.SetCancellationToken(cancellationToken);
      await localObj.ReleaseDhcpAsync();
      return;
    } catch(MailException _e) {
      CheckCancelException(_e);
      throw new IPWorksException(_e, "IPInfo");
    }
    finally {
      if (entered && !disposed) localObj.SetCancellationToken(System.Threading.CancellationToken.None);
      objLock.ReleaseCurrentKey(entered);
    }
  }
  /// <summary>
/// Obtains a lease for the local IP adapter's DHCP settings.
/// </summary>
/// <remarks>
/// This simulates the following command line: ipconfig /renew.
/// </remarks>
  public Task DHCPRenew() {
    return DHCPRenew(System.Threading.CancellationToken.None);
  }
  public async Task DHCPRenew(System.Threading.CancellationToken cancellationToken) {
    if (disposed) {
      throw new ObjectDisposedException("IPInfo");
    }
    NetworkConfigManager localObj = obj;
    if (localObj == null) {
      throw new ObjectDisposedException("IPInfo");
    }
    RTKCheck();
    bool entered = await objLock.WaitForLockAsync(cancellationToken);
    if(entered) objLock.AcquireKey();
    try {
      if(entered) localObj.SetCancellationToken(cancellationToken);
      await localObj.RenewDhcpAsync();
      return;
    } catch(MailException _e) {
      CheckCancelException(_e);
      throw new IPWorksException(_e, "IPInfo");
    }
    finally {
      if (entered && !disposed) localObj.SetCancellationToken(System.Threading.CancellationToken.None);
      objLock.ReleaseCurrentKey(entered);
    }
  }
  /// <summary>
/// Processes DNS cache entries, firing the DNSCacheEntry event once for each entry.
/// </summary>
/// <returns>The number of entries that are in the local DNS cache.</returns>
/// <remarks>
/// Equivalent to the following command line: ipconfig /displaydns
/// </remarks>
  public Task<string> DisplayDNSCache() {
    return DisplayDNSCache(System.Threading.CancellationToken.None);
  }
  public async Task<string> DisplayDNSCache(System.Threading.CancellationToken cancellationToken) {
    if (disposed) {
      throw new ObjectDisposedException("IPInfo");
    }
    NetworkConfigManager localObj = obj;
    if (localObj == null) {
      throw new ObjectDisposedException("IPInfo");
    }
    RTKCheck();
    bool entered = await objLock.WaitForLockAsync(cancellationToken);
    if(entered) objLock.AcquireKey();
    try {
      if(entered) localObj.SetCancellationToken(cancellationToken);
      // The DNSCacheEntry event fires during this call, inside the lock, once per cache entry.
      return await localObj.DisplayDnsCacheAsync();
    } catch(MailException _e) {
      CheckCancelException(_e);
      throw new IPWorksException(_e, "IPInfo");
    }
    finally {
      if (entered && !disposed) localObj.SetCancellationToken(System.Threading.CancellationToken.None);
      objLock.ReleaseCurrentKey(entered);
    }
  }
  /// <summary>
/// Processes pending events in the message queue.
/// </summary>
/// <remarks>
/// This method processes events for IPWorks components as well as other events, if necessary (from user interface components, etc.).
/// It should be called periodically by blocking processes to ensure that the component's callback methods are called when necessary.
/// </remarks>
  public Task DoEvents() {
    return DoEvents(System.Threading.CancellationToken.None);
  }
  public async Task DoEvents(System.Threading.CancellationToken cancellationToken) {
    if (disposed) {
      throw new ObjectDisposedException("IPInfo");
    }
    NetworkConfigManager localObj = obj;
    if (localObj == null) {
      throw new ObjectDisposedException("IPInfo");
    }
    RTKCheck();
    bool entered = await objLock.WaitForLockAsync(cancellationToken);
    if(entered) objLock.AcquireKey();
    try {
      if(entered) localObj.SetCancellationToken(cancellationToken);
      await localObj.DoEventsAsync();
      return;
    } catch(MailException _e) {
      CheckCancelException(_e);
      throw new IPWorksException(_e, "IPInfo");
    }
    finally {
      if (entered && !disposed) localObj.SetCancellationToken(System.Threading.CancellationToken.None);
      objLock.ReleaseCurrentKey(entered);
    }
  }
  /// <summary>
/// Flushes all entries of the DNS cache.
/// </summary>
/// <returns>True if successful, false if not. If false, check your privilege level.</returns>
/// <remarks>
/// Equivalent to the following command line: ipconfig /flushdns
/// </remarks>
  public Task<bool> FlushDNSCache() {
    return FlushDNSCache(System.Threading.CancellationToken.None);
  }
  public async Task<bool> FlushDNSCache(System.Threading.CancellationToken cancellationToken) {
    if (disposed) {
      throw new ObjectDisposedException("IPInfo");
    }
    NetworkConfigManager localObj = obj;
    if (localObj == null) {
      throw new ObjectDisposedException("IPInfo");
    }
    RTKCheck();
    bool entered = await objLock.WaitForLockAsync(cancellationToken);
    if(entered) objLock.AcquireKey();
    try {
      if(entered) localObj.SetCancellationToken(cancellationToken);
      // A false result is returned as-is rather than raised as an error.
      return await localObj.FlushDnsCacheAsync();
    } catch(MailException _e) {
      CheckCancelException(_e);
      throw new IPWorksException(_e, "IPInfo");
    }
    finally {
      if (entered && !disposed) localObj.SetCancellationToken(System.Threading.CancellationToken.None);
      objLock.ReleaseCurrentKey(entered);
    }
  }
  /// <summary>
/// Returns the MAC address for the IPAddress of the local IP Adapter.
/// </summary>
/// <returns>The MAC address in the format "00-08-61-02-63-A0".</returns>
/// <remarks>
/// This corresponds to the ARP -a &lt;node&gt; commandline.
/// </remarks>
  public Task<string> GetMAC(string IPAddress) {
    return GetMAC(IPAddress, System.Threading.CancellationToken.None);
  }
  public async Task<string> GetMAC(string IPAddress, System.Threading.CancellationToken cancellationToken) {
    if (disposed) {
      throw new ObjectDisposedException("IPInfo");
    }
    NetworkConfigManager localObj = obj;
    if (localObj == null) {
      throw new ObjectDisposedException("IPInfo");
    }
    RTKCheck();
    bool entered = await objLock.WaitForLockAsync(cancellationToken);
    if(entered) objLock.AcquireKey();
    try {
      if(entered) localObj.SetCancellationToken(cancellationToken);
      // The address string is passed through unchanged; lookup failures arrive as MailException
      // and come back as IPWorksException.
      return await localObj.LookupMacAddressAsync(IPAddress);
    } catch(MailException _e) {
      CheckCancelException(_e);
      throw new IPWorksException(_e, "IPInfo");
    }
    finally {
      if (entered && !disposed) localObj.SetCancellationToken(System.Threading.CancellationToken.None);
      objLock.ReleaseCurrentKey(entered);
    }
  }
  /// <summary>
/// Resets the component.
/// </summary>
/// <remarks>
/// This refreshes all configuration settings for the adapter.
/// </remarks>
  public Task Reset() {
    return Reset(System.Threading.CancellationToken.None);
  }
  public async Task Reset(System.Threading.CancellationToken cancellationToken) {
    if (disposed) {
      throw new ObjectDisposedException("IPInfo");
    }
    NetworkConfigManager localObj = obj;
    if (localObj == null) {
      throw new ObjectDisposedException("IPInfo");
    }
    RTKCheck();
    bool entered = await objLock.WaitForLockAsync(cancellationToken);
    if(entered) objLock.AcquireKey();
    try {
      if(entered) localObj.SetCancellationToken(cancellationToken);
      await localObj.ResetStateAsync();
      return;
    } catch(MailException _e) {
      CheckCancelException(_e);
      throw new IPWorksException(_e, "IPInfo");
    }
    finally {
      if (entered && !disposed) localObj.SetCancellationToken(System.Threading.CancellationToken.None);
      objLock.ReleaseCurrentKey(entered);
    }
  }
  /// <summary>
/// Resolves a valid host address to an IP or IPv6 Address.
/// </summary>
/// <returns>The IP or IPv6 Address.</returns>
/// <remarks>
/// Calls to this method will block until the host is completely resolved or an error occurs. A RequestComplete event will be fired to
/// indicate the completion of the operation.
/// 
/// If the host is an IPv6 address or can be identified by the DNS as having an IPv6 address, it will be returned. Otherwise an IPv4
/// address will be returned.
/// </remarks>
  public Task<string> ResolveAddress(string hostAddress) {
    return ResolveAddress(hostAddress, System.Threading.CancellationToken.None);
  }
  public async Task<string> ResolveAddress(string hostAddress, System.Threading.CancellationToken cancellationToken) {
    if (disposed) {
      throw new ObjectDisposedException("IPInfo");
    }
    NetworkConfigManager localObj = obj;
    if (localObj == null) {
      throw new ObjectDisposedException("IPInfo");
    }
    RTKCheck();
    bool entered = await objLock.WaitForLockAsync(cancellationToken);
    if(entered) objLock.AcquireKey();
    try {
      if(entered) localObj.SetCancellationToken(cancellationToken);
      // Blocks until resolution finishes or fails; cancellation is rethrown as
      // TaskCanceledException.
      return await localObj.QueryHostNameAsync(hostAddress);
    } catch(MailException _e) {
      CheckCancelException(_e);
      throw new IPWorksException(_e, "IPInfo");
    }
    finally {
      if (entered && !disposed) localObj.SetCancellationToken(System.Threading.CancellationToken.None);
      objLock.ReleaseCurrentKey(entered);
    }
  }
  /// <summary>
/// Resolves a given host name to an IP or IPv6 Address.
/// </summary>
/// <returns>The IP or IPv6 Address.</returns>
/// <remarks>
/// Calls to this method will block until the host is completely resolved or an error occurs. A RequestComplete event will be fired to
/// indicate the completion of the operation.
/// 
/// If the host is an IPv6 address or can be identified by the DNS as having an IPv6 address
/// 
/// Leaving the address family ambiguous will cause ResolveName to return whatever address family that the OS (and
/// possibly DNS server) sees fit. IPv6 takes priority on some platforms (all MacOS and iOS as well as Windows Vista
/// and later). With other platforms like Windows XP it depends on which function is called. Prior to supporting IPv6 the OS
/// would always return an IPv4 address. After adding IPv6 support some functions would continue to return an IPv4 address
/// but some would return IPv6. It is advised that users first call ResolveName to get an IP address and then use that
/// IP address to connect with.
/// </remarks>
  public Task<string> ResolveName(string hostName) {
    return ResolveName(hostName, System.Threading.CancellationToken.None);
  }
  public async Task<string> ResolveName(string hostName, System.Threading.CancellationToken cancellationToken) {
    if (disposed) {
      throw new ObjectDisposedException("IPInfo");
    }
    NetworkConfigManager localObj = obj;
    if (localObj == null) {
      throw new ObjectDisposedException("IPInfo");
    }
    RTKCheck();
    bool entered = await objLock.WaitForLockAsync(cancellationToken);
    if(entered) objLock.AcquireKey();
    try {
      if(entered) localObj.SetCancellationToken(cancellationToken);
      // Blocks until resolution finishes or fails; cancellation is rethrown as
      // TaskCanceledException.
      return await localObj.QueryDomainNameAsync(hostName);
    } catch(MailException _e) {
      CheckCancelException(_e);
      throw new IPWorksException(_e, "IPInfo");
    }
    finally {
      if (entered && !disposed) localObj.SetCancellationToken(System.Threading.CancellationToken.None);
      objLock.ReleaseCurrentKey(entered);
    }
  }

    /// <summary>
    /// Read by GetHttpContext; while null, it falls back to GetHttpContextBase.
    /// </summary>
    private static object httpCtx = null;

}

}
