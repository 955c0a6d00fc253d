/*
 * Ping wraps an IcmpPinger engine as a designer-visible Component. Most properties and methods
 * forward to obj and rethrow any NativeException as the component's exception type tagged "Ping".
 * The constructor sets the engine's starting values. It then licenses the instance either from a
 * key passed in, checked by RTKCheck, or through LicenseManager with the PingExtraValues provider.
 * Operations call RTKCheck before touching the engine. FireError and FireResponse turn raw values
 * into event args and raise OnError and OnResponse, optionally through InvokeEvent.
 */
using System;
using System.ComponentModel;
using System.Security;
using System.Security.Permissions;
using System.Threading;
using nsoftware.IPWorks;
using CertificateTools;
namespace nsoftware.IPWorks {
[DefaultEvent("OnResponse")]
[LicenseProvider(typeof(nsoftware.IPWorks.PingExtraValues))]
public class Ping : System.ComponentModel.Component , IResponseEvents {
 /// <summary>
 /// Returns the cached httpCtx when set, otherwise what GetHttpContextBase yields. Any exception
 /// yields null, which makes the constructor skip its runtime-context branch.
 /// </summary>
 private static object GetHttpContext() {
  try {
   if (httpCtx != null) return httpCtx;
   return GetHttpContextBase();
  }
  catch {
   return null;
  }
}

 private static object GetHttpContextBase() {
  return null;
}

 private static object httpCtx = null;
	/// <summary>
	/// The engine doing the ICMP work, given this component and syncObj at construction.
	/// </summary>
	private IcmpPinger obj;
	/// <summary>
	/// This lock is shared with the engine and held by InvokeEvent for the whole time a posted
	/// handler runs.
	/// </summary>
	private object syncObj;
	/// <summary>
	/// The runtime key comes from the constructor or the RuntimeLicense setter, or is fetched
	/// lazily by the getter, and is validated by RTKCheck.
	/// </summary>
	private string rtk;
	private bool rtk_pass;
	/// <summary>
	/// Holds the license from LicenseManager.Validate on the plain constructor path; MyDispose
	/// disposes it.
	/// </summary>
	private System.ComponentModel.License lob;

 public Ping() : this(null, null) {
}

 public Ping(string rtk) : this(null, rtk) {
}

 public Ping(System.ComponentModel.IContainer container) : this(container, null) {
}

 public Ping(System.ComponentModel.IContainer container, string rtk) {
  // The component is sited first, so it stays in the container even if license validation below
  // throws.
  if (container != null) container.Add(this);
  // A NativeException from creating or configuring the engine is caught and ignored, so
  // construction still goes on to licensing.
  try {
   syncObj = new object();

   obj = new IcmpPinger(this, syncObj);
   obj.SetProductName("IPWorks");
   obj.SetBuildNumber("9785");// v26.0 build 9785
   // These calls set the engine's real starting values. The DefaultValue attributes on PacketSize,
   // RemoteHost and Timeout only tell designers what counts as default, so both must change
   // together.
   obj.SetPacketSize(64);
   obj.SetRemoteHost("");
   obj.SetTimeout(60);
  } catch (NativeException e) { }
  // A key passed in is checked right away through RTKCheck and LicenseManager is skipped. Any
  // exception from the check propagates out of the constructor.
  if (rtk != null) {
   this.rtk = rtk;
   RTKCheck();
   return;
  }
  // In runtime mode with an HTTP context, validation runs under a temporarily installed
  // RuntimeLicenseContext. Its result is not kept in lob, and exceptions from it are discarded.
  if ((GetHttpContext() != null) && (System.ComponentModel.LicenseManager.CurrentContext.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime)) {
   // Locking on the LicenseManager type serializes this swap of the process-wide CurrentContext
   // among threads taking the same lock. LockContext blocks other changes to it until
   // UnlockContext is called.
   lock (typeof(System.ComponentModel.LicenseManager)) {
    System.ComponentModel.LicenseContext licenseContext = System.ComponentModel.LicenseManager.CurrentContext;
    try {
     System.ComponentModel.LicenseManager.CurrentContext = new RuntimeLicenseContext();
     System.ComponentModel.LicenseManager.LockContext(licenseManagerLock);
     System.ComponentModel.LicenseManager.Validate(typeof(Ping), this);
    }
    catch (Exception eLicense) { }
    finally {
     // The finally block unlocks with the same object and restores the previous context even when
     // validation throws.
     System.ComponentModel.LicenseManager.UnlockContext(licenseManagerLock);
     System.ComponentModel.LicenseManager.CurrentContext = licenseContext;
    }
   }
   return;
  }
  // On the default path, LicenseManager consults the PingExtraValues provider named on the class,
  // and the license is kept for disposal.
  lob = System.ComponentModel.LicenseManager.Validate(typeof(Ping), this);
}

	[ParenthesizePropertyName(true)]
	[Editor("nsoftware.IPWorks.AboutPingTypeEditor, nsoftware.IPWorks.Design, Version=26.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
	[Description("Information about the component. Click to visit the product web page.")]
	[DefaultValue("IPWorks 2026 - www.vendor.example")]
	public string About
	{
		// The getter returns a fixed string and the setter discards its value.
		get { return "IPWorks 2026 [Build 9785]"; }
		set  {  }
	}

	[DefaultValue("")]
	[Category("Ping")]
	[Description("Runtime license key (derived automatically from the development license).")]
	[Browsable(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	public string RuntimeLicense {
		get {
			// An existing non-empty key is returned as is. Otherwise the key from LicenseHelper is
			// cached in rtk, and the empty string is returned when none is found or the lookup
			// throws.
			if ((rtk != null) && (rtk.Length > 0)) return rtk;
			try { int n = 0; rtk = LicenseHelper.GetRuntimeLicense(44, typeof(Ping), ref n); }
			catch (Exception ) { };
			return rtk ?? "";
		}
		set {
			// Null or empty leaves rtk unchanged, while "-" is stored and then cleared to null by
			// the next line. For example, setting "abc" keeps "abc", then setting "" still gives
			// "abc", and setting "-" gives null.
			if ((value != null) && (value.Length > 0)) rtk = value;
			if (value == "-") rtk = null;
		}
	}

	private void RTKCheck() {
		// rtk_pass is set only after CheckRuntimeLicense returns, so if it throws the check is
		// repeated on the next call.
		if (!rtk_pass) {
			LicenseHelper.CheckRuntimeLicense(44, typeof(Ping), rtk);
			rtk_pass = true;
		}
	}

 /// <summary>
 /// It is static so every instance passes the same object to LockContext and UnlockContext, which
 /// must match.
 /// </summary>
 private static readonly object licenseManagerLock = new object();

	private void MyDispose() {
		if (lob != null) { lob.Dispose(); lob = null; }
		if (obj != null) { obj.Dispose(); }
	}

	protected override void Dispose(bool disposing) {
		// base.Dispose is in finally so the Component teardown, including removal from its
		// container, still runs if disposing the engine throws.
		try {
			MyDispose();
		}
		finally {
			base.Dispose(disposing);
		}
	}

	[Description("Fired when information is available about errors during data delivery.")]
	public event OnErrorHandler OnError;
	public delegate void OnErrorHandler(object sender, PingErrorEventArgs e);
	/// <summary>
	/// Args are built only when a handler is attached, stamped with the engine's current charset. A
	/// handler exception is wrapped as a NativeException with code -1 and handed to
	/// obj.HandleEventException. Unlike FireResponse, it is not routed back into OnError.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireError(int errorCode, string description) {
		if (OnError != null) {
			PingErrorEventArgs e = new PingErrorEventArgs();
			e.Charset = obj.GetCharset();
			e._ErrorCode = errorCode;
			e._Description = description;
			try {
				// The handler runs directly on this thread unless an invoker is set and differs
				// from the current SynchronizationContext. In that case InvokeEvent marshals the
				// call.
				if (invoker != null && invoker != SynchronizationContext.Current)
					InvokeEvent(OnError, e);
				else
					OnError(this, e);
			}
			catch(Exception ex) {
				NativeException ce = new NativeException(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
				obj.HandleEventException(ce);
			}
			}
	}

	[Description("This event is fired when a response packet is received.")]
	public event OnResponseHandler OnResponse;
	public delegate void OnResponseHandler(object sender, PingResponseEventArgs e);
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireResponse(int requestId, string responseSource, string responseStatus, int responseTime) {
		if (OnResponse != null) {
			PingResponseEventArgs e = new PingResponseEventArgs();
			e.Charset = obj.GetCharset();
			e._RequestId = requestId;
			e._ResponseSource = responseSource;
			e._ResponseStatus = responseStatus;
			e._ResponseTime = responseTime;
			try {
				if (invoker != null && invoker != SynchronizationContext.Current)
					InvokeEvent(OnResponse, e);
				else
					OnResponse(this, e);
			}
			catch(Exception ex) {
				NativeException ce = new NativeException(ex, -1, "An unhandled error occurred in the Response event handler: " + ex.Message);
				// A failing Response handler is first reported to OnError, then passed to the
				// engine.
				ReportEventError(ce);
				obj.HandleEventException(ce);
			}
			}
	}

	/// <summary>
	/// OnError is raised directly on the calling thread, without InvokeEvent, using the code and
	/// description carried by the NativeException. Charset stays unset on these args.
	/// </summary>
	private void ReportEventError(NativeException ce) {
		if (OnError != null) {
			PingErrorEventArgs err = new PingErrorEventArgs();
			err._ErrorCode = ce.GetCode();
			err._Description = ce.GetDescription();
		 OnError(this, err);
		 }
   }

	private SynchronizationContext invoker = null;
	/// <summary>
	/// Both accessors throw the component's exception whatever value is given.
	/// </summary>
	[Description("If set to a valid Control, all event calls are synchronized through it.")]
	[DefaultValue(null)]
	[Browsable(true)]
	public SynchronizationContext InvokeThrough {
		get { throw new IPWorksException("InvokeThrough is not supported in net6.0", null, "Ping"); }
		set { throw new IPWorksException("InvokeThrough is not supported in net6.0", null, "Ping"); }
	}

	/// <summary>
	/// The handler is posted to invoker while syncObj is held, and the raising thread repeatedly
	/// calls ThreadWaiter.Wait with 10 until finished is set. The handler's exception, if any, is
	/// then rethrown on the raising thread.
	/// </summary>
	private void InvokeEvent(Delegate onEventDelegate, object onEventArgs) {
		lock (syncObj) {
			bool finished = false;
			System.Exception handlerError = null;
			// params passed to callback
			object[] eventParameters = {this, onEventArgs};

			invoker.Post(obj =>
			{
				try {
					// DynamicInvoke wraps handler exceptions in TargetInvocationException, so the
					// inner exception is kept when present to surface the handler's own error.
					onEventDelegate.DynamicInvoke(eventParameters);
				}
				catch (System.Exception ex) { handlerError = ex.InnerException ?? ex; }
				finally {
					// finished is set in finally so the wait loop ends even when the handler
					// throws.
					finished = true;
				}
			}, null);

			while (!finished)
				ThreadWaiter.Wait(syncObj, 10);
			if (handlerError != null) throw handlerError;
		}
		}
	[Description("Gets or sets an object that can be used to synchronize access to this component.")]
	[Browsable(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public object SyncRoot {
		get { return obj.GetSyncRoot(); }
		set { obj.SetSyncRoot(value); }
	}

	[DefaultValue(false)]
	[Category("Ping")]
	[Description("This property indicates whether the component is active.")]
	[ReadOnly(true)]
	[Browsable(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public bool Active {
		// Active, Idle and the properties below forward to the engine, turning any NativeException
		// into the component's exception tagged "Ping".
		get {
			try {
				return obj.IsActive();
			}
			catch(NativeException e) { throw new IPWorksException(e, "Ping"); }
		}
	}

	[DefaultValue(true)]
	[Category("Ping")]
	[Description("The current status of the component.")]
	[ReadOnly(true)]
	[Browsable(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public bool Idle {
		get {
			try {
				return obj.IsIdle();
			}
			catch(NativeException e) { throw new IPWorksException(e, "Ping"); }
		}
	}

	[DefaultValue("")]
	[Category("Ping")]
	[Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")]
	[Browsable(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public string LocalHost {
		get {
			try {
				return obj.GetLocalHost();
			}
			catch(NativeException e) { throw new IPWorksException(e, "Ping"); }
		}
		set {
			try {
				obj.SetLocalHost(value);
			}
			catch(NativeException e) { throw new IPWorksException(e, "Ping"); }
		}
	}

	[DefaultValue(64)]
	[Category("Ping")]
	[Description("This property includes the size of the packet to send as the ping request.")]
	[Browsable(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	public int PacketSize {
		get {
			try {
				return obj.GetPacketSize();
			}
			catch(NativeException e) { throw new IPWorksException(e, "Ping"); }
		}
		set {
			try {
				obj.SetPacketSize(value);
			}
			catch(NativeException e) { throw new IPWorksException(e, "Ping"); }
		}
	}

	[DefaultValue("")]
	[Category("Ping")]
	[Description("This property includes the address of the RemoteHost. Domain names are resolved to IP addresses.")]
	[Browsable(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	public string RemoteHost {
		get {
			try {
				return obj.GetRemoteHost();
			}
			catch(NativeException e) { throw new IPWorksException(e, "Ping"); }
		}
		set {
			try {
				obj.SetRemoteHost(value);
			}
			catch(NativeException e) { throw new IPWorksException(e, "Ping"); }
		}
	}

	[DefaultValue(0)]
	[Category("Ping")]
	[Description("This property includes a unique identifier for outgoing packets.")]
	[ReadOnly(true)]
	[Browsable(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public int RequestId {
		get {
			try {
				return obj.GetPingId();
			}
			catch(NativeException e) { throw new IPWorksException(e, "Ping"); }
		}
	}

	/// <summary>
	/// ResponseSource, ResponseStatus and ResponseTime read engine state (remote address, status,
	/// round-trip time) each time they are queried, rather than values fixed per event like
	/// PingResponseEventArgs.
	/// </summary>
	[DefaultValue("")]
	[Category("Ping")]
	[Description("This property includes the source of the last PING response.")]
	[ReadOnly(true)]
	[Browsable(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public string ResponseSource {
		get {
			try {
				return obj.GetRemoteAddress();
			}
			catch(NativeException e) { throw new IPWorksException(e, "Ping"); }
		}
	}

	[DefaultValue("")]
	[Category("Ping")]
	[Description("This property includes the status of the last PING response.")]
	[ReadOnly(true)]
	[Browsable(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public string ResponseStatus {
		get {
			try {
				return obj.GetResponseStatus();
			}
			catch(NativeException e) { throw new IPWorksException(e, "Ping"); }
		}
	}

	[DefaultValue(0)]
	[Category("Ping")]
	[Description("This property includes the time elapsed between sending the original packet and the remote host reply.")]
	[ReadOnly(true)]
	[Browsable(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public int ResponseTime {
		get {
			try {
				return obj.GetRoundTripTime();
			}
			catch(NativeException e) { throw new IPWorksException(e, "Ping"); }
		}
	}

	[DefaultValue(60)]
	[Category("Ping")]
	[Description("This property includes the timeout for the component.")]
	[Browsable(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	public int Timeout {
		get {
			try {
				return obj.GetTimeout();
			}
			catch(NativeException e) { throw new IPWorksException(e, "Ping"); }
		}
		set {
			try {
				obj.SetTimeout(value);
			}
			catch(NativeException e) { throw new IPWorksException(e, "Ping"); }
		}
	}

	[DefaultValue(0)]
	[Category("Ping")]
	[Description("This property includes the time-to-live (TTL) value for the ICMP packets sent by the component.")]
	[Browsable(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public int TimeToLive {
		get {
			try {
				return obj.GetTimeToLive();
			}
			catch(NativeException e) { throw new IPWorksException(e, "Ping"); }
		}
		set {
			try {
				obj.SetTimeToLive(value);
			}
			catch(NativeException e) { throw new IPWorksException(e, "Ping"); }
		}
	}

	[DefaultValue(8)]
	[Category("Ping")]
	[Description("This property includes the type of ICMP message sent as a ping request.")]
	[Browsable(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public int TypeOfService {
		get {
			try {
				return obj.GetTimeToLive2();
			}
			catch(NativeException e) { throw new IPWorksException(e, "Ping"); }
		}
		set {
			try {
				obj.SetTimeToLive2(value);
			}
			catch(NativeException e) { throw new IPWorksException(e, "Ping"); }
		}
	}

	/// <summary>
	/// Each operation below runs RTKCheck before touching the engine, then forwards to obj with the
	/// same exception wrapping.
	/// </summary>
	public void Activate() {
		RTKCheck();
      try {
         obj.Activate();
      }
      catch(NativeException e) { throw new IPWorksException(e, "Ping"); }
	}

	/// <summary>
	/// A few keys are answered locally without RTKCheck or the engine: "NodeID", "BuildInfo",
	/// "MajorVersion", "LicenseInfo" and the "SetEditionAndPlat=" prefix. Only the prefix
	/// comparison ignores case, and any other string goes through RTKCheck to obj.Config.
	/// </summary>
	public string Config(string configurationString) {
		if (configurationString == "NodeID") {
			return NodeIdProvider.GetNodeId();
		}
		else if (configurationString == "BuildInfo") {
			return "26.0.9785";
		}
		else if (configurationString == "MajorVersion") {
			return "26";
		}
		else if (configurationString == "LicenseInfo") {
			return LicenseHelper.GetLicenseInfo(44, typeof(Ping), rtk, "");
		}
		else if (configurationString.StartsWith("SetEditionAndPlat=", StringComparison.OrdinalIgnoreCase)) {
		   // For example, "SetEditionAndPlat=XY" passes "XY", everything after the prefix, and
		   // returns the empty string.
		   LicenseHelper.SetEditionAndPlatform(configurationString.Substring("SetEditionAndPlat=".Length));
         return "";
      }
		else if (configurationString != null && configurationString.Trim().StartsWith("UseFIPSCompliantAPI", StringComparison.OrdinalIgnoreCase) && configurationString.IndexOf('=') > 0) {
			LicenseHelper.CheckFipsLicense(rtk);
		}
		RTKCheck();
		try {
			return obj.Config(configurationString);
		}
		catch(NativeException e) { throw new IPWorksException(e, "Ping"); }
	}

	public void Deactivate() {
		RTKCheck();
      try {
         obj.Deactivate();
      }
      catch(NativeException e) { throw new IPWorksException(e, "Ping"); }
	}

	public void DoEvents() {
		RTKCheck();
      try {
         obj.DoEvents();
      }
      catch(NativeException e) { throw new IPWorksException(e, "Ping"); }
	}

	public void Interrupt() {
		RTKCheck();
      try {
         obj.Interrupt();
      }
      catch(NativeException e) { throw new IPWorksException(e, "Ping"); }
	}

	public void PingHost(string host) {
		RTKCheck();
      try {
         obj.Ping(host);
      }
      catch(NativeException e) { throw new IPWorksException(e, "Ping"); }
	}

	public void Reset() {
		RTKCheck();
      try {
         obj.Reset();
      }
      catch(NativeException e) { throw new IPWorksException(e, "Ping"); }
	}

	public void ResolveRemoteHost() {
		RTKCheck();
      try {
         obj.ResolveRemoteHost();
      }
      catch(NativeException e) { throw new IPWorksException(e, "Ping"); }
	}

	/// <summary>
	/// The host and MAC address strings are forwarded unchanged to the engine's SendWakeOnLan.
	/// </summary>
	public void WakeOnLAN(string remoteHost, string MACAddress) {
		RTKCheck();
      try {
         obj.SendWakeOnLan(remoteHost, MACAddress);
      }
      catch(NativeException e) { throw new IPWorksException(e, "Ping"); }
	}

} // class Ping
} // namespace nsoftware.IPWorks
