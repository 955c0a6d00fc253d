/*
 * Wraps a native packet-capture device in a .NET component that raises events for IP packets,
 * local IP addresses and errors. Each constructor creates the device, passing the component as its
 * raw-packet listener together with a lock object shared with InvokeEvent. The public Fire methods
 * fill a new event-args object and call the attached handlers. Properties and methods forward to
 * the device and rewrap its native exceptions as the library's own exception type. License
 * validation runs in the constructors, and the public methods call RTKCheck before touching the
 * device.
 */
namespace nsoftware.IPWorks;

using System;
using System.ComponentModel;
using System.Threading;

/// <summary>
/// Carries an error's code and text to OnError handlers; the internal fields are filled inside this
/// assembly and the properties only read them.
/// </summary>
public class IPMonitorErrorEventArgs : EventArgs {
  /// <summary>
  /// FireError copies this from the device; ReportEventError leaves it null.
  /// </summary>
  internal string  Charset;
  internal int _ErrorCode;
  public int ErrorCode {
    get {
      return _ErrorCode;
    }
  }
  internal string _Description;
  public string Description {
    get {
      return _Description;
    }
  }
}
public class IPMonitorIPAddressEventArgs : EventArgs {
  internal string  Charset;
  internal string _IpAddress;
  public string IpAddress {
    get {
      return _IpAddress;
    }
  }
}
/// <summary>
/// One IP packet as handed to FireIPPacket: the header fields as plain integers, the raw payload
/// bytes and a timestamp, all stored without any conversion.
/// </summary>
public class IPMonitorIPPacketEventArgs : EventArgs {
  internal string  Charset;
  internal string _SourceAddress;
  public string SourceAddress {
    get {
      return _SourceAddress;
    }
  }
  internal int _SourcePort;
  public int SourcePort {
    get {
      return _SourcePort;
    }
  }
  internal string _DestinationAddress;
  public string DestinationAddress {
    get {
      return _DestinationAddress;
    }
  }
  internal int _DestinationPort;
  public int DestinationPort {
    get {
      return _DestinationPort;
    }
  }
  internal int _IPVersion;
  public int IPVersion {
    get {
      return _IPVersion;
    }
  }
  internal int _TOS;
  public int TOS {
    get {
      return _TOS;
    }
  }
  internal int _Id;
  public int Id {
    get {
      return _Id;
    }
  }
  internal int _Flags;
  public int Flags {
    get {
      return _Flags;
    }
  }
  internal int _Offset;
  public int Offset {
    get {
      return _Offset;
    }
  }
  internal int _TTL;
  public int TTL {
    get {
      return _TTL;
    }
  }
  internal int _Checksum;
  public int Checksum {
    get {
      return _Checksum;
    }
  }
  internal int _IPProtocol;
  public int IPProtocol {
    get {
      return _IPProtocol;
    }
  }
  internal byte[] _PayloadB;
  public byte[] PayloadB {
    get {
      return _PayloadB;
    }
  }

  /// <summary>
  /// Decodes PayloadB again on every read, using the Charset captured when the event was raised.
  /// </summary>
  public string Payload {
    get {
      return Asn1Support.EncodingHelper.ToText(PayloadB, Charset);
    }
  }
  internal long _Timestamp;
  public long Timestamp {
    get {
      return _Timestamp;
    }
  }
}

[DefaultEvent("OnIPPacket")]
[LicenseProvider(typeof(IPMonitorExtraValues))]
public class IPMonitor : System.ComponentModel.Component, CertificateTools.IRawPacketListener {
  /// <summary>
  /// The native device that does the real work. It stays null if its constructor throws a
  /// NativeException, because the constructors swallow that exception.
  /// </summary>
  private CertificateTools.PcapLiveDevice obj;

  /// <summary>
  /// Lock shared with the device at construction; InvokeEvent holds and waits on it while a posted
  /// handler runs.
  /// </summary>
  private object syncObj;
  
  /// <summary>
  /// Runtime key, set by the two-argument constructor or the RuntimeLicense setter, or fetched
  /// lazily by the RuntimeLicense getter.
  /// </summary>
  private string rtk;
  /// <summary>
  /// Set only after CheckRuntimeKey returns without throwing, so later RTKCheck calls skip the
  /// check.
  /// </summary>
  private bool rtk_pass = false;

  /// <summary>
  /// Result of LicenseManager.Validate; MyDispose disposes it. It stays null on the HTTP-context
  /// path and when a key is passed in.
  /// </summary>
  private global::System.ComponentModel.License lob;
  /// <summary>
  /// When non-null and not the caller's current context, handlers are posted through it by
  /// InvokeEvent.
  /// </summary>
  private SynchronizationContext invoker;
  private static readonly object licenseManagerLock = new object();

  private static object httpCtx = null;
      
  /// <summary>
  /// Returns httpCtx if it is set, otherwise the result of GetHttpContextBase, and null if either
  /// throws.
  /// </summary>
  private static object GetHttpContext() {
    try
    {
      return httpCtx ?? GetHttpContextBase();
    }
    catch { return null; }
  }

  private static object GetHttpContextBase() {
    return null;
  }
  
  public IPMonitor() : 
          this((IContainer)null)
  {
  }

  /// <summary>
  /// The key goes to the two-argument constructor, which checks it with RTKCheck and skips
  /// LicenseManager when it is non-null.
  /// </summary>
  public IPMonitor(string rtk) :
          this((IContainer)null, rtk)
  {
  }

  /// <summary>
  /// Adds the component to the container if one is given, creates the device, then validates the
  /// license and keeps the result in lob.
  /// </summary>
  public IPMonitor(IContainer container) {
    if (container != null) {
      container.Add(this);
    }
    try {
      syncObj = new object();
      obj = new CertificateTools.PcapLiveDevice(this, syncObj);
      obj.SetProductName("IPWorks");
      obj.SetBuildNumber("9785");
    } catch (CertificateTools.NativeException) { }

    // With an HTTP context outside design mode, validation runs under a temporary
    // RuntimeLicenseContext. The global lock and LockContext stop other threads from swapping
    // CurrentContext in the meantime, and the finally restores the previous context. Any
    // validation exception is swallowed and lob is not set.
    if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode != LicenseUsageMode.Designtime) {
        lock (typeof(LicenseManager)) {
          global::System.ComponentModel.LicenseContext prevContext = global::System.ComponentModel.LicenseManager.CurrentContext;
          try {
              global::System.ComponentModel.LicenseManager.CurrentContext = new CertificateTools.RuntimeLicenseContext();
              global::System.ComponentModel.LicenseManager.LockContext(licenseManagerLock);
              global::System.ComponentModel.LicenseManager.Validate(typeof(global::nsoftware.IPWorks.IPMonitor), this);
              return;
          } catch (System.Exception) {
              return;
          } finally {
              global::System.ComponentModel.LicenseManager.UnlockContext(licenseManagerLock);
              global::System.ComponentModel.LicenseManager.CurrentContext = prevContext;
          }
        }
    }
    // The provider used here is IPMonitorExtraValues, from the class attribute.
    // LicenseManager.Validate throws LicenseException when no valid license is granted.
    lob = LicenseManager.Validate(typeof(global::nsoftware.IPWorks.IPMonitor), this);
  }

/// <summary>
/// Same as the single-argument constructor, except that a non-null key is stored and checked at
/// once. The method then returns before LicenseManager runs, so lob stays null.
/// </summary>
public IPMonitor(IContainer container, string rtk) {
	if (container != null) {
      container.Add(this);
    }
    try {
      syncObj = new object();
      obj = new CertificateTools.PcapLiveDevice(this, syncObj);
      obj.SetProductName("IPWorks");
      obj.SetBuildNumber("9785");
    } catch (CertificateTools.NativeException) { }
	if (rtk != null) {
	  this.rtk = rtk;
	  RTKCheck();
	  return;
	}

	if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode != LicenseUsageMode.Designtime) {
        lock (typeof(LicenseManager)) {
          var prevContext = global::System.ComponentModel.LicenseManager.CurrentContext;
          try {
              global::System.ComponentModel.LicenseManager.CurrentContext = new CertificateTools.RuntimeLicenseContext();
              global::System.ComponentModel.LicenseManager.LockContext(licenseManagerLock);
              global::System.ComponentModel.LicenseManager.Validate(typeof(global::nsoftware.IPWorks.IPMonitor), this);
              return;
          } catch (System.Exception) {
              return;
          } finally {
              global::System.ComponentModel.LicenseManager.UnlockContext(licenseManagerLock);
              global::System.ComponentModel.LicenseManager.CurrentContext = prevContext;
          }
        }
	}
	lob = LicenseManager.Validate(typeof(global::nsoftware.IPWorks.IPMonitor), this);
}


  /// <summary>
  /// The setter discards any value, so the getter always returns the same build string.
  /// </summary>
  [ParenthesizePropertyName(true)]
  [Editor("nsoftware.IPWorks.AboutIPMonitorTypeEditor, nsoftware.IPWorks.Design," +
    " Version=26.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System" +
    ".Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Cultur" +
    "e=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
  [Description("Information about the component. Click to visit the product web page.")]
  [DefaultValue("IPWorks 2026 - www.componentvendor.example")]
  public string About {
    get { return "IPWorks 2026 [Build 9785]"; }
    set { }
  }

  [DefaultValue("")]
  [Category("IPMonitor")]
  [Description("Runtime license key (derived automatically from the development license).")]
  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  public string RuntimeLicense {
    // Returns a stored non-empty key. Otherwise it asks the helper with product code 60 and caches
    // the result in rtk. It returns "" when no key comes back or the helper throws.
    get {
      if (rtk != null && rtk.Length > 0) return rtk;
      try {
          int __tmpVal = 0;
          rtk = CertificateTools.LicenseHelper.GetRuntimeKey(60, typeof(global::nsoftware.IPWorks.IPMonitor), ref __tmpVal);
      } catch (Exception) { }
      return rtk == null ? "" : rtk;
    }
    // A null or empty value leaves the key unchanged. "-" is first stored and then cleared to
    // null, so the next get fetches a fresh key.
    set {
      if (value != null && value.Length > 0) rtk = value;
      if (value == "-") rtk = null;
    }
  }

  /// <summary>
  /// If CheckRuntimeKey throws, rtk_pass stays false and the exception reaches the caller, so the
  /// next call checks again. With no key given, rtk is passed as null.
  /// </summary>
  private void RTKCheck() {
    if (!rtk_pass) {
      CertificateTools.LicenseHelper.CheckRuntimeKey(60, typeof(global::nsoftware.IPWorks.IPMonitor), rtk);
      rtk_pass = true;
    }
  }

  /// <summary>
  /// Releases the license before the native device. The null checks cover a device that failed to
  /// construct.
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
  /// The finally makes base disposal run even if releasing the license or device throws.
  /// </summary>
  protected override void Dispose(bool disposing) {
    try {
      MyDispose();
    }
    finally {
      base.Dispose(disposing);
    }
  }
 
  public delegate void OnErrorHandler(object sender, IPMonitorErrorEventArgs e);

  public delegate void OnIPAddressHandler(object sender, IPMonitorIPAddressEventArgs e);

  public delegate void OnIPPacketHandler(object sender, IPMonitorIPPacketEventArgs e);

  /// <summary>
  /// A handler exception is wrapped as a NativeException with code -1 and sent only to the device.
  /// Unlike the other Fire methods, it does not go through ReportEventError, which would call
  /// OnError again.
  /// </summary>
  [Description("Fired when information is available about errors during data delivery.")]
  public event OnErrorHandler OnError;
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireError(int errorCode, string description) {
    if (OnError != null) {
      IPMonitorErrorEventArgs e = new IPMonitorErrorEventArgs();
      e.Charset = obj.GetCharset();
					e._ErrorCode = errorCode;
					e._Description = description;
      try {
        // Handlers run on the calling thread unless an invoker exists and the caller is not
        // already on it.
        if (invoker != null && invoker != SynchronizationContext.Current) InvokeEvent(OnError, e);
        else OnError(this, e);
      } catch (Exception ex) {
        CertificateTools.NativeException ctex = new CertificateTools.NativeException(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
        obj.ReportError(ctex);
      }
    }
  }

  [Description("This event is fired for each valid IP address on this host.")]
  public event OnIPAddressHandler OnIPAddress;
  /// <summary>
  /// Raises OnIPAddress once per call with the given address. A failing handler is reported both to
  /// OnError handlers and to the device.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireIPAddress(string ipAddress) {
    if (OnIPAddress != null) {
      IPMonitorIPAddressEventArgs e = new IPMonitorIPAddressEventArgs();
      e.Charset = obj.GetCharset();
					e._IpAddress = ipAddress;
      try {
        if (invoker != null && invoker != SynchronizationContext.Current) InvokeEvent(OnIPAddress, e);
        else OnIPAddress(this, e);
      } catch (Exception ex) {
        CertificateTools.NativeException ctex = new CertificateTools.NativeException(ex, -1, "An unhandled error occurred in the IPAddress event handler: " + ex.Message);
        ReportEventError(ctex);
        obj.ReportError(ctex);
      }
    }
  }

  [Description("This event is fired whenever a packet is received.")]
  public event OnIPPacketHandler OnIPPacket;
  /// <summary>
  /// Copies every argument into the args object unchanged. The payload array is stored by
  /// reference, so a handler sees the same array the caller passed.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireIPPacket(string sourceAddress, int sourcePort, string destinationAddress, int destinationPort, int IPVersion, int TOS, int id, int flags, int offset, int TTL, int checksum, int IPProtocol, byte[] payload, long timestamp) {
    if (OnIPPacket != null) {
      IPMonitorIPPacketEventArgs e = new IPMonitorIPPacketEventArgs();
      e.Charset = obj.GetCharset();
					e._SourceAddress = sourceAddress;
					e._SourcePort = sourcePort;
					e._DestinationAddress = destinationAddress;
					e._DestinationPort = destinationPort;
					e._IPVersion = IPVersion;
					e._TOS = TOS;
					e._Id = id;
					e._Flags = flags;
					e._Offset = offset;
					e._TTL = TTL;
					e._Checksum = checksum;
					e._IPProtocol = IPProtocol;
					e._PayloadB = payload;
					e._Timestamp = timestamp;
      try {
        if (invoker != null && invoker != SynchronizationContext.Current) InvokeEvent(OnIPPacket, e);
        else OnIPPacket(this, e);
      } catch (Exception ex) {
        CertificateTools.NativeException ctex = new CertificateTools.NativeException(ex, -1, "An unhandled error occurred in the IPPacket event handler: " + ex.Message);
        ReportEventError(ctex);
        obj.ReportError(ctex);
      }
    }
  }

  /// <summary>
  /// Builds error args from the wrapped exception's code and text and calls OnError directly,
  /// outside any try. An exception thrown by that handler therefore propagates to the caller of the
  /// Fire method.
  /// </summary>
  void ReportEventError(CertificateTools.NativeException ce) {

    if (OnError != null) {
      IPMonitorErrorEventArgs eventException = new IPMonitorErrorEventArgs();
      eventException._ErrorCode = ce.GetCode();
      eventException._Description = ce.GetMessageText();
      OnError(this, eventException);
    }
  }
  
  /// <summary>
  /// Both accessors throw on this target, so invoker cannot be supplied through this property.
  /// </summary>
  [Description("If set to a valid Control, all event calls are synchronized through it.")]
  [DefaultValue(null)]
  [Browsable(true)]
  public SynchronizationContext InvokeThrough
  {
    get { throw new IPWorksException("InvokeThrough is not supported in net6.0", null, "IPMonitor"); }
    set { throw new IPWorksException("InvokeThrough is not supported in net6.0", null, "IPMonitor"); }
  }

  /// <summary>
  /// Makes a posted call synchronous by polling syncObj in 10 ms waits until the delegate finishes.
  /// finished is set in a finally, so the wait also ends when the handler throws. That exception
  /// is kept and rethrown here.
  /// </summary>
  private void InvokeEvent(Delegate onEventDelegate, object onEventArgs) {
    bool finished;
    System.Exception handlerError = null;
    lock (syncObj) {
      finished = false;
      // DynamicInvoke wraps a handler's exception in a TargetInvocationException; taking
      // InnerException keeps the handler's own exception.
      invoker.Post(delegate (object obj) {
        try { onEventDelegate.DynamicInvoke(this, onEventArgs); }
        catch (System.Exception ex) { handlerError = ex.InnerException ?? ex; }
        finally { finished = true; }
      }, null);

      while (!finished) {
        CertificateTools.ThreadWaiter.Wait(syncObj, 10);
      }
      // Rethrowing lets the calling Fire method's catch wrap this exception just as it would for a
      // direct call.
      if (handlerError != null) throw handlerError;
    }
  }
  
  /// <summary>
  /// Reads and replaces the device's lock object. The component's own syncObj, used by InvokeEvent,
  /// is not changed by the setter.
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
  
  /// <summary>
  /// Each accessor and method from here on calls the device and rewraps only NativeException as
  /// IPWorksException tagged with the component name; other exception types pass through unchanged.
  /// </summary>
  [Category("IPMonitor")]
  [Description("This property indicates whether data reception is currently enabled.")]
  [DefaultValue(true)]
  [ReadOnly(true)]
  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public bool AcceptData
  {
    get
    {
      try {
        return obj.IsAcceptingData();
      } catch (CertificateTools.NativeException __ex) {
        throw new IPWorksException(__ex, "IPMonitor");
      }
    }
  }
  
  [Category("IPMonitor")]
  [Description("This property indicates whether the component is active.")]
  [DefaultValue(false)]
  [ReadOnly(true)]
  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public bool Active
  {
    get
    {
      try {
        return obj.IsRunning();
      } catch (CertificateTools.NativeException __ex) {
        throw new IPWorksException(__ex, "IPMonitor");
      }
    }
  }
  
  [Category("IPMonitor")]
  [Description("This property includes the contents of the current packet.")]
  [ReadOnly(true)]
  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public byte[] IPPacketB
  {
    // Returns the array the device hands back; no copy is made here.
    get
    {
      try {
        return obj.GetPacketBuffer();
      } catch (CertificateTools.NativeException __ex) {
        throw new IPWorksException(__ex, "IPMonitor");
      }
    }
  }
  
  [Description("This property includes the contents of the current packet.")]
  [Category("IPMonitor")]
  [DefaultValue("")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Browsable(false)]
  public string IPPacket
  {
    // Fetches the buffer and the charset again on each read and decodes them, so it reflects the
    // same bytes as IPPacketB at that moment.
    get
    {
      try {
        return Asn1Support.EncodingHelper.ToText(obj.GetPacketBuffer(), obj.GetCharset());
      } catch (CertificateTools.NativeException __ex) {
        throw new IPWorksException(__ex, "IPMonitor");
      }
    }
  }
  
  [Category("IPMonitor")]
  [Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")]
  [DefaultValue("")]
  [Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public string LocalHost
  {
    get
    {
      try {
        return obj.GetLocalHost();
      } catch (CertificateTools.NativeException __ex) {
        throw new IPWorksException(__ex, "IPMonitor");
      }
    }
    set
    {
      try {
        obj.SetLocalHost(value);
      } catch (CertificateTools.NativeException __ex) {
        throw new IPWorksException(__ex, "IPMonitor");
      }
    }
  }
  
  /// <summary>
  /// If RTKCheck throws, the device is never activated.
  /// </summary>
  public void Activate() {
    RTKCheck();
    try {
      obj.Activate();
    } catch (CertificateTools.NativeException __ex) {
      throw new IPWorksException(__ex, "IPMonitor");
    }
  }

  /// <summary>
  /// A few exact, case-sensitive keys are answered locally without a license check: NodeID,
  /// BuildInfo, MajorVersion and LicenseInfo. For example, "MajorVersion" returns "26" without
  /// reaching the device. SetEditionAndPlat= is matched case-insensitively, and the text after the
  /// '=' is passed on. Every other string passes RTKCheck and goes to the device.
  /// </summary>
  public string Config(string configurationString) {
    if (configurationString == "NodeID") {
        return CertificateTools.NodeIdProvider.GetNodeId();
    }
    if (configurationString == "BuildInfo")
    {
      return "26.0.9785";
    }
    if (configurationString == "MajorVersion")
    {
      return "26";
    }
    if (configurationString == "LicenseInfo")
    {
      return CertificateTools.LicenseHelper.GetLicenseInfo(60, typeof(global::nsoftware.IPWorks.IPMonitor), rtk, "");
    }
    if (configurationString.StartsWith("SetEditionAndPlat=", StringComparison.InvariantCultureIgnoreCase)) {
      CertificateTools.LicenseHelper.SetEditionAndPlatform(configurationString.Substring("SetEditionAndPlat=".Length));
      return "";
    }
    // The check trims leading spaces, ignores case and needs an '=' after the first character. So
    // "  usefipscompliantapi=true" enables FIPS mode with rtk, and the string is still forwarded
    // to the device.
    if (configurationString != null && configurationString.Trim().StartsWith("UseFIPSCompliantAPI", StringComparison.OrdinalIgnoreCase) && configurationString.IndexOf('=') > 0) CertificateTools.LicenseHelper.EnableFips(rtk);
    RTKCheck();
    try {
      return obj.Config(configurationString);
    } catch (CertificateTools.NativeException __ex) {
      throw new IPWorksException(__ex, "IPMonitor");
    }
  }
  
  public void Deactivate() {
    RTKCheck();
    try {
      obj.Deactivate();
    } catch (CertificateTools.NativeException __ex) {
      throw new IPWorksException(__ex, "IPMonitor");
    }
  }
  
  public void DoEvents() {
    RTKCheck();
    try {
      obj.DoEvents();
    } catch (CertificateTools.NativeException __ex) {
      throw new IPWorksException(__ex, "IPMonitor");
    }
  }
  
  public void ListIPAddresses() {
    RTKCheck();
    try {
      obj.EnumerateAddresses();
    } catch (CertificateTools.NativeException __ex) {
      throw new IPWorksException(__ex, "IPMonitor");
    }
  }
  
  /// <summary>
  /// fileName goes to the device as is; any failure comes back as a rewrapped NativeException.
  /// </summary>
  public void ParsePcapFile(string fileName) {
    RTKCheck();
    try {
      obj.ReadPcapFile(fileName);
    } catch (CertificateTools.NativeException __ex) {
      throw new IPWorksException(__ex, "IPMonitor");
    }
  }
  
  public void PauseData() {
    RTKCheck();
    try {
      obj.PauseData();
    } catch (CertificateTools.NativeException __ex) {
      throw new IPWorksException(__ex, "IPMonitor");
    }
  }
  
  public void ProcessData() {
    RTKCheck();
    try {
      obj.ProcessData();
    } catch (CertificateTools.NativeException __ex) {
      throw new IPWorksException(__ex, "IPMonitor");
    }
  }
  
  public void Reset() {
    RTKCheck();
    try {
      obj.Reset();
    } catch (CertificateTools.NativeException __ex) {
      throw new IPWorksException(__ex, "IPMonitor");
    }
  }
}

/// <summary>
/// Same logic as the IPInfo provider, but with product code 60, which RuntimeLicense and RTKCheck
/// also use, and a cast of the instance to IPMonitor.
/// </summary>
internal class IPMonitorExtraValues : LicenseProvider { 

public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions)
		{
			CertificateTools.ComponentLicense ccbb = null;
			if (context == null)
			{
				return ccbb;
			}
			if (context.UsageMode == LicenseUsageMode.Runtime)
			{
				string text = null;
				try
				{
					text = context.GetSavedLicenseKey(type, null);
				}
				catch (Exception)
				{
				}
				if (text != null)
				{
					// A non-empty saved key is also pushed into the instance's RuntimeLicense, so
					// RTKCheck later checks that same key.
					ccbb = new CertificateTools.ComponentLicense(System.Text.Encoding.Default.GetBytes(text + "\0"));
					((IPMonitor)instance).RuntimeLicense = text;
				}
				if (ccbb != null)
				{
					return ccbb;
				}
			}
			if (ccbb == null)
			{
				string text2 = null;
				int num = 0;
				try
				{
					text2 = CertificateTools.LicenseHelper.GetRuntimeKey(60, type, ref num);
				}
				catch (Exception)
				{
				}
				if (text2 != null)
				{
					context.SetSavedLicenseKey(type, text2);
				}
			}
			// Reached outside runtime or when no key was saved. Any fetched key is saved into the
			// context, and the returned license carries no key bytes.
			return new CertificateTools.ComponentLicense(null);
		}
}
