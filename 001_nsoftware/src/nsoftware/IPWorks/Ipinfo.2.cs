/*
 * Wraps one internal object, obj, behind a designer-friendly component that reports adapter, DNS,
 * DHCP, WINS, ARP and routing settings, resolves host names, addresses and services, and manages
 * the DNS cache and DHCP lease. Almost every property and method forwards to obj and turns a VOw
 * thrown there into an IPWorksIpinfoException. The constructor builds obj, hands it this instance
 * and syncObj, and then checks the license in one of three ways, chosen by whether a runtime key
 * or an HTTP context is present. Event data reaches handlers through the public Fire methods,
 * which either call the handler directly or, when InvokeThrough is set to another context, post it
 * there through InvokeEvent and wait for it. Most methods call RTKCheck first, so the rtk check
 * runs on first use rather than only at construction.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using nsoftware.IPWorks;
using norviNor;
using System.Threading;

namespace nsoftware.IPWorks {
	/// <summary>
	///   The Ipinfo component provides info about all adapters available in the system.
	/// </summary>
	/// <remarks>
	///   <para>
	///   By default the Ipinfo component shows the default adapter in the system, but you can
	///   choose to target a specific adapter using the AdapterIndex property. The component can get the
	///   DHCP information (DHCP scope, DHCP server and lease information) for the selected adapter.
	///   Additionally, the component will give information about the system network domain, name, as well as the DNS server,
	///   all adapters available, and other systemwide properties such as ARP, WINS, and routing.
	///   </para>
	///
	///   <para>Additionally, the component can release the current DHCP lease and renew it,
	///   as well as maintain the local host DNS cache.</para>
	///   <para>The component can also provide IP address to host name and host name to IP address resolution.</para>
	/// </remarks>
	[System.ComponentModel.DefaultEvent("OnRequestComplete")]
	[System.ComponentModel.LicenseProvider(typeof(IpinfoExtraValues))]
	public class Ipinfo : System.ComponentModel.Component, norviNor.Vli {

		/// <summary>
		/// Created in the constructor with this instance and syncObj. Every member below that
		/// returns data or acts reads or calls it, so a null here would fail on first use.
		/// </summary>
		private norviNor.Vjy obj;
		/// <summary>
		/// One lock object per instance, given to obj at construction and also locked by
		/// InvokeEvent around each posted event.
		/// </summary>
		private object syncObj;
		/// <summary>
		/// Filled by the string constructor, by the RuntimeLicense setter, or on demand by the
		/// RuntimeLicense getter. RTKCheck and Config pass it to XTi.
		/// </summary>
		private string rtk;
		/// <summary>
		/// Holds the license returned by LicenseManager.Validate in the constructor's last branch
		/// only. MyDispose disposes it and clears it.
		/// </summary>
		private License lob;
		/// <summary>
		/// Read by each Fire method to decide between a direct call and InvokeEvent. While it is
		/// null, handlers run on whatever thread raised the event.
		/// </summary>
		private SynchronizationContext invoker;

		/// <summary>
		/// Returns httpCtx when it is set and GetHttpContextBase otherwise. Any exception yields
		/// null, so the constructor's HTTP branch is simply not taken.
		/// </summary>
		private static object GetHttpContext() {
			try {
				return httpCtx ?? GetHttpContextBase();
			} catch {
				return null;
			}
		}

		private static object GetHttpContextBase() {
			return null;
		}

		/// <summary>
		/// Passes a null container and a null rtk, so licensing goes through LicenseManager rather
		/// than through RTKCheck.
		/// </summary>
		public Ipinfo() : this ((System.ComponentModel.IContainer)null, (string) null) { }

		/// <summary>
		/// This constructor is used to create the object without relying on the HttpContext.
		/// When used with runtime license, Ipinfo object can be constructed outside of HttpContext.
		/// </summary>
		public Ipinfo(string rtk): this ((System.ComponentModel.IContainer)null, rtk) { }

		/// <summary>
		/// Adds the component to the container and has no rtk, so licensing goes through
		/// LicenseManager.
		/// </summary>
		public Ipinfo(System.ComponentModel.IContainer container): this(container, (string) null) { }

		/// <summary>
		/// Set once XTi.v has returned without throwing. After that, RTKCheck does nothing for this
		/// instance.
		/// </summary>
		private bool rtk_pass = false;

		/// <summary>
		/// Static so that every instance passes the same key to LockContext and UnlockContext.
		/// LicenseManager rejects an unlock whose key differs from the one that locked it.
		/// </summary>
		static readonly object licenseManagerLock = new object();

		/// <summary>
		/// Static and shared by all instances. GetHttpContext returns it before falling back to
		/// GetHttpContextBase.
		/// </summary>
		static object httpCtx = null;

		/// <summary>
		/// All other constructors end here. The container is registered first, then obj is built,
		/// and the license is checked last.
		/// </summary>
		public Ipinfo(System.ComponentModel.IContainer container, string rtk) {
			// With a null container the component is simply not tracked, and the caller owns its
			// disposal.
			if (container != null) container.Add(this);

			// A VOw during setup is swallowed, so construction goes on to the license step even if
			// obj is not fully configured.
			try {
				syncObj = new object();
				obj = new norviNor.Vjy(this, syncObj);
				obj.SD("IPWorks");
				obj.l("8668");
				// Passes 0 through the same call the AdapterIndex setter uses. The following yf(0)
				// matches the PendingRequests setter.
				obj.Sq(0);
				obj.yf(0);
			} catch (norviNor.VOw) {
			}

			// An explicit key skips LicenseManager entirely. rtk_pass then keeps later RTKCheck
			// calls from repeating the check.
			if (rtk != null) {
				this.rtk = rtk;
				RTKCheck();
			} else if (GetHttpContext() != null && System.ComponentModel.LicenseManager.CurrentContext.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime) {
				// Swapping LicenseManager.CurrentContext is process-wide, so the lock keeps two
				// instances built at once from replacing each other's context.
				lock (typeof(System.ComponentModel.LicenseManager)) {
					System.ComponentModel.LicenseContext oldContext = System.ComponentModel.LicenseManager.CurrentContext;
					try {
						// Validation runs against a substitute context. Its result is not stored
						// in lob, and any failure is ignored, so this branch never makes the
						// constructor throw.
						System.ComponentModel.LicenseManager.CurrentContext = new norviNor.XTm();
						System.ComponentModel.LicenseManager.LockContext(licenseManagerLock);
						System.ComponentModel.LicenseManager.Validate(typeof(Ipinfo), this);
					} catch (Exception) {
					} finally {
						// Unlocking must come before restoring the old context. LicenseManager
						// refuses to change CurrentContext while the context is locked.
						System.ComponentModel.LicenseManager.UnlockContext(licenseManagerLock);
						System.ComponentModel.LicenseManager.CurrentContext = oldContext;
					}
				}
			} else {
				// This branch runs when no rtk is given and there is no HTTP context or the usage
				// mode is not Runtime. Validate throws a LicenseException when no valid license is
				// found, and that exception leaves the constructor.
				lob = System.ComponentModel.LicenseManager.Validate(typeof(Ipinfo), this);
			}
			
		}

		[ParenthesizePropertyName(true)]
		[Description("Information about the component. Click to visit the product web page.")]
		[Editor("nsoftware.IPWorks.AboutIpinfoTypeEditor, nsoftware.IPWorks.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		[DefaultValue("IPWorks 2022 - www.nsoftware.com")]
		public string About {
			// Always returns this fixed text, whatever DefaultValue declares.
			get { return "IPWorks 2022 [Build 8668]"; }
			// Discards any assigned value, so the property always reads the same string.
			set { }
		}

		[System.ComponentModel.Browsable(false)]
		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Content)]
		[Description("Runtime license key (derived automatically from the development license).")]
		[Category("IPInfo")]
		[DefaultValue("")]
		public string RuntimeLicense {
			// A non-empty rtk is returned as is. Otherwise one is derived through XTi.P and cached
			// in rtk, so later reads skip that call.
			get {
				if (rtk != null && rtk.Length > 0) return rtk;
				else {
				try {
					int ckoff = 0;
					rtk = XTi.P(15, typeof(Ipinfo), ref ckoff);
				} catch (Exception) { }
				// If XTi.P threw or returned null, callers get an empty string rather than null.
				return rtk ?? "";
				}
			}
			// A null or empty value leaves rtk unchanged. For example, setting "" keeps the
			// current key, and setting "ABC" replaces it.
			set {
				if (value != null && value.Length > 0) {
					rtk = value;
				}
				// The "-" value first passes the length check and is stored, and this line then
				// clears it. The next getter call will derive a key again.
				if (value == "-") rtk = null;
			}
		}

		/// <summary>
		/// Runs XTi.v at most once successfully per instance. If v throws, rtk_pass stays false and
		/// the next call retries. rtk may be null here.
		/// </summary>
		private void RTKCheck() {
			if (!rtk_pass) {
				XTi.v(15, typeof(Ipinfo), rtk);
				rtk_pass = true;
			}
		}

		/// <summary>
		/// lob is cleared after disposal, so a second Dispose does not dispose it again. obj is
		/// null-checked because the constructor may leave it unset.
		/// </summary>
		private void MyDispose() {
			if (lob != null) {
				lob.Dispose();
				lob = null;
			}
			if (obj != null) obj.Dispose();
		}

		/// <summary>
		/// The finally block makes sure base.Dispose still runs if MyDispose throws, so the
		/// component is still removed from its container.
		/// </summary>
		protected override void Dispose(bool disposing) {
			try {
				MyDispose();
			} finally {
				base.Dispose(disposing);
			}
		}

		/// <summary>
		///   Fired once for each cached DNS entry.
		/// </summary>
		/// <remarks>
		///   This event is fired once for each cached DNS entry. The component must have
		///   called <see cref="Ipinfo.DisplayDNSCache">DisplayDNSCache</see> method for this event to be fired.
		/// </remarks>
		[Description("This event fires once for each cached DNS entry.")]
		public event OnDNSCacheEntryHandler OnDNSCacheEntry;
		public delegate void OnDNSCacheEntryHandler(object sender, IpinfoDNSCacheEntryEventArgs e);

		/// <summary>
		/// Public but hidden from editors. obj, which received this at construction, can reach it.
		/// No argument object is built when there are no subscribers.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireDNSCacheEntry(string recordName, int recordType, int timeToLive, int dataLength, string section, string recordValue, string recordInfo) {
			if (OnDNSCacheEntry != null) {
				IpinfoDNSCacheEntryEventArgs oDNSCacheEntry = new IpinfoDNSCacheEntryEventArgs();
				oDNSCacheEntry.Charset = obj.ue();
				oDNSCacheEntry._RecordName = recordName;
				oDNSCacheEntry._RecordType = recordType;
				oDNSCacheEntry._TimeToLive = timeToLive;
				oDNSCacheEntry._DataLength = dataLength;
				oDNSCacheEntry._Section = section;
				oDNSCacheEntry._RecordValue = recordValue;
				oDNSCacheEntry._RecordInfo = recordInfo;
				try {
					// A handler runs directly when no context is set or when the current thread
					// already runs in that context. Posting there and then waiting would leave the
					// callback queued behind the wait itself.
					if (invoker != null && invoker != SynchronizationContext.Current)
					{
						InvokeEvent(OnDNSCacheEntry, oDNSCacheEntry);
					}
					else
						OnDNSCacheEntry(this, oDNSCacheEntry);
				} catch(System.Exception ex) {
					// The handler's exception is wrapped with code -1 and a prefixed message, then
					// reported to OnError subscribers before being passed to obj.uM.
					norviNor.VOw ce = new norviNor.VOw(ex, -1, "An unhandled error occurred in the DNSCacheEntry event handler: " + ex.Message);
					ReportEventError(ce);
					obj.uM(ce);
				}
			}
		}

		/// <summary>
		///   Fired when information is available about errors during data delivery.
		/// </summary>
		/// <remarks>
		///   The Error event is fired in case of exceptional conditions during processing.
		///   ErrorCode contains an error code corresponding to one of the IPWorks-specific
		///   codes. Description contains a textual
		///   description of the error.
		/// </remarks>
		[Description("Information about errors during data delivery.")]
		public event OnErrorHandler OnError;
		public delegate void OnErrorHandler(object sender, IpinfoErrorEventArgs e);

		/// <summary>
		/// Follows the same pattern as the other Fire methods, except that a failing handler's
		/// error goes only to obj.uM. Routing it through ReportEventError would call the same
		/// OnError handler that just threw.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description) {
			if (OnError != null) {
				IpinfoErrorEventArgs oError = new IpinfoErrorEventArgs();
				oError.Charset = obj.ue();
				oError._ErrorCode = errorCode;
				oError._Description = description;
				try {
					if (invoker != null && invoker != SynchronizationContext.Current)
					{
						InvokeEvent(OnError, oError);
					}
					else
						OnError(this, oError);
				} catch(System.Exception ex) {
					norviNor.VOw ce = new norviNor.VOw(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
					obj.uM(ce);
				}
			}
		}

		/// <summary>
		///   Fired after an asynchronous request completes.
		/// </summary>
		/// <remarks>
		///   Once an asynchronous request completes, this event fires.
		/// </remarks>
		[Description("This event is fired after an asynchronous request completes.")]
		public event OnRequestCompleteHandler OnRequestComplete;
		public delegate void OnRequestCompleteHandler(object sender, IpinfoRequestCompleteEventArgs e);

		/// <summary>
		/// Receives the id, status and text for an asynchronous request. The id can be matched
		/// against the RequestId property read when the request was made.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireRequestComplete(int requestId, int statusCode, string description) {
			if (OnRequestComplete != null) {
				IpinfoRequestCompleteEventArgs oRequestComplete = new IpinfoRequestCompleteEventArgs();
				oRequestComplete.Charset = obj.ue();
				oRequestComplete._RequestId = requestId;
				oRequestComplete._StatusCode = statusCode;
				oRequestComplete._Description = description;
				try {
					if (invoker != null && invoker != SynchronizationContext.Current)
					{
						InvokeEvent(OnRequestComplete, oRequestComplete);
					}
					else
						OnRequestComplete(this, oRequestComplete);
				} catch(System.Exception ex) {
					norviNor.VOw ce = new norviNor.VOw(ex, -1, "An unhandled error occurred in the RequestComplete event handler: " + ex.Message);
					ReportEventError(ce);
					obj.uM(ce);
				}
			}
		}
		
		/// <summary>
		/// Calls OnError directly on the current thread, even when InvokeThrough is set. The error
		/// code and text are read from the VOw through its P and h calls.
		/// </summary>
		private void ReportEventError(norviNor.VOw ce) {
			if (OnError != null) {
				IpinfoErrorEventArgs ee = new IpinfoErrorEventArgs();
				ee._ErrorCode = ce.P();
				ee._Description = ce.h();
				OnError(this, ee);
			}
		}


		/// <summary>
		///   If set to a valid Control, all event calls are synchronized through it.
		/// </summary>
		/// <remarks>
		///   In some situations it may be necessary to receive the events in the same thread in which the control was created. 
		///   If the control was created in the main form's Load() method, the component may behave unexpectedly since events are fired in separate threads by default.
		/// </remarks>
		[Browsable(true)]
		[DefaultValue(null)]
		[Description("If set to a valid Control, all event calls are synchronized through it.")]
		public System.Threading.SynchronizationContext InvokeThrough {
			get {
				return invoker;
			}
			set {
				invoker = value;
			}
		}

		/// <summary>
		/// Posts the call to invoker and blocks the raising thread until it has run. This makes
		/// asynchronous contexts behave like a synchronous call for the Fire method.
		/// </summary>
		private void InvokeEvent(System.Delegate onEventDelegate, object onEventArgs)
		{
			// Holding syncObj serializes posted events from one component, so a second event
			// cannot be posted while a first one is still waiting.
			lock (syncObj) {
				bool finished = false;
				System.Exception handlerError = null;
				invoker.Post(new SendOrPostCallback((obj) =>
					{
						try
						{
							// DynamicInvoke wraps handler exceptions in TargetInvocationException.
							// Keeping InnerException rethrows the handler's own exception, so the
							// Fire method's message shows the real cause.
							onEventDelegate.DynamicInvoke(new object[] { this, onEventArgs });
						}
						catch (System.Exception ex) { handlerError = ex.InnerException ?? ex; }
						finally
						{
							// Set in finally so the waiting loop ends even when the handler
							// throws. That exception is kept and rethrown, so it reaches
							// the catch block of the Fire method that called here.
							finished = true;
						}
					}), null);
				// Repeats the VOl.g call with syncObj and 10 until the posted callback sets
				// finished. If invoker never runs the callback, this loop does not end.
				while (!finished)
				{
					norviNor.VOl.g(syncObj, 10);
				}
				// Rethrowing on the calling thread sends the handler's failure into the Fire
				// method's catch block, just as a direct call would.
				if (handlerError != null) throw handlerError;
			}
		}

		/// <summary>
		/// The getter goes through obj cast to VOn, and the setter passes the value to obj.pT. Both
		/// act on obj rather than on the syncObj field.
		/// </summary>
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		[Browsable(false)]
		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
		public object SyncRoot {
			get {
				return ((VOn)obj).E();
			}
			set {
				obj.pT(value);
			}
		}

		/// <summary>
		/// Like every read below, this forwards to obj and converts a VOw into
		/// IPWorksIpinfoException, so callers only ever see that exception type.
		/// </summary>
		[Category("IPInfo")]
		[ReadOnly(true)]
		[Description("This property includes the broadcast address of the adapter.")]
		[DefaultValue("")]
		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
		[Browsable(true)]
		public string AdapterBroadcastAddress {
			get {
				try {
					return obj.cB();
				} catch (VOw ex) {
					throw new IPWorksIpinfoException(ex);
				}
			}
		}

		/// <summary>
		/// When VOn.c() is true, this throws a Mono-specific message before obj is touched.
		/// Otherwise it returns what obj reports.
		/// </summary>
		[Browsable(true)]
		[ReadOnly(true)]
		[Category("IPInfo")]
		[Description("This property includes the number of adapters in the system.")]
		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
		[DefaultValue(0)]
		public int AdapterCount {
			get {
				if (VOn.c()) throw new IPWorksIpinfoException("The AdapterCount property is not available in Mono.");
				try {
					return obj.t();
				} catch (VOw ex) {
					throw new IPWorksIpinfoException(ex);
				}
			}
		}

		[Browsable(true)]
		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
		[DefaultValue("")]
		[Category("IPInfo")]
		[Description("This property includes the description of the adapter identified by AdapterIndex .")]
		[ReadOnly(true)]
		public string AdapterDescription {
			get {
				try {
					return obj.BN();
				} catch (VOw ex) {
					throw new IPWorksIpinfoException(ex);
				}
			}
		}

		[DefaultValue(0)]
		[Description("This property includes the system index of the adapter identified by AdapterIndex .")]
		[Category("IPInfo")]
		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
		[Browsable(true)]
		[ReadOnly(true)]
		public int AdapterDeviceIndex {
			get {
				try {
					return obj.Bw();
				} catch (VOw ex) {
					throw new IPWorksIpinfoException(ex);
				}
			}
		}

		[Category("IPInfo")]
		[DefaultValue(false)]
		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
		[Browsable(true)]
		[ReadOnly(true)]
		[Description("This property shows whether or not the adapter identified by AdapterIndex has been DHCP enabled.")]
		public bool AdapterDHCPEnabled {
			get {
				try {
					return obj.Bi();
				} catch (VOw ex) {
					throw new IPWorksIpinfoException(ex);
				}
			}
		}

		[DefaultValue("")]
		[ReadOnly(true)]
		[Category("IPInfo")]
		[Description("This property includes the DHCP server of the adapter identified by AdapterIndex .")]
		[Browsable(true)]
		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
		public string AdapterDHCPServer {
			get {
				try {
					return obj.BE();
				} catch (VOw ex) {
					throw new IPWorksIpinfoException(ex);
				}
			}
		}

		[Browsable(true)]
		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
		[Category("IPInfo")]
		[Description("This property includes the DNS server list for the adapter identified by AdapterIndex .")]
		[DefaultValue("")]
		[ReadOnly(true)]
		public string AdapterDNSServers {
			get {
				try {
					return obj.cy();
				} catch (VOw ex) {
					throw new IPWorksIpinfoException(ex);
				}
			}
		}

		[Category("IPInfo")]
		[Description("This property includes the default gateway of the adapter identified by AdapterIndex .")]
		[ReadOnly(true)]
		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
		[Browsable(true)]
		[DefaultValue("")]
		public string AdapterGateway {
			get {
				try {
					return obj.GN();
				} catch (VOw ex) {
					throw new IPWorksIpinfoException(ex);
				}
			}
		}

		/// <summary>
		/// Serialized by the designer (Visible), so an index chosen at design time is written into
		/// the form's setup code. The Adapter properties describe the adapter at this index.
		/// </summary>
		[Category("IPInfo")]
		[Browsable(true)]
		[Description("This property sets the current adapter.")]
		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Visible)]
		[DefaultValue(0)]
		public int AdapterIndex {
			get {
				try {
					return obj.x();
				} catch (VOw ex) {
					throw new IPWorksIpinfoException(ex);
				}
			}
			set {
				try {
					// A VOw raised for the value is rethrown as IPWorksIpinfoException, and the
					// setter adds no range check of its own.
					obj.Sq(value);
				} catch (VOw ex) {
					throw new IPWorksIpinfoException(ex);
				}
			}
		}

		[Browsable(true)]
		[Description("This property includes the IP address of the adapter identified by AdapterIndex .")]
		[DefaultValue("")]
		[ReadOnly(true)]
		[Category("IPInfo")]
		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
		public string AdapterIPAddress {
			get {
				try {
					return obj.BF();
				} catch (VOw ex) {
					throw new IPWorksIpinfoException(ex);
				}
			}
		}

		[Description("This is the the IPv6 address of the adapter identified by AdapterIndex .")]
		[DefaultValue("")]
		[Category("IPInfo")]
		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
		[Browsable(true)]
		[ReadOnly(true)]
		public string AdapterIPv6Address {
			get {
				try {
					return obj.Bt();
				} catch (VOw ex) {
					throw new IPWorksIpinfoException(ex);
				}
			}
		}

		[Browsable(true)]
		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
		[DefaultValue("")]
		[Category("IPInfo")]
		[Description("This property includes the IPv6 link to the local address of the adapter identified by AdapterIndex .")]
		[ReadOnly(true)]
		public string AdapterIPv6LinkLocalAddress {
			get {
				try {
					return obj.Bx();
				} catch (VOw ex) {
					throw new IPWorksIpinfoException(ex);
				}
			}
		}

		[Category("IPInfo")]
		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
		[Description("This property includes the expiration date and time of the lease obtained by the adapter identified by AdapterIndex .")]
		[Browsable(true)]
		[DefaultValue("")]
		[ReadOnly(true)]
		public string AdapterLeaseExpires {
			get {
				try {
					return obj.GF();
				} catch (VOw ex) {
					throw new IPWorksIpinfoException(ex);
				}
			}
		}

		[ReadOnly(true)]
		[Category("IPInfo")]
		[DefaultValue("")]
		[Description("This property includes the date and time when the current lease was obtained by the adapter identified by AdapterIndex .")]
		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
		[Browsable(true)]
		public string AdapterLeaseObtained {
			get {
				try {
					return obj.GE();
				} catch (VOw ex) {
					throw new IPWorksIpinfoException(ex);
				}
			}
		}

		[DefaultValue("")]
		[Category("IPInfo")]
		[ReadOnly(true)]
		[Description("This property includes the name of the adapter identified by AdapterIndex .")]
		[Browsable(true)]
		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
		public string AdapterName {
			get {
				try {
					return obj.Bv();
				} catch (VOw ex) {
					throw new IPWorksIpinfoException(ex);
				}
			}
		}

		[Description("This property includes the other IP addresses leased by the adapter specified by AdapterIndex , if any.")]
		[Category("IPInfo")]
		[DefaultValue("")]
		[Browsable(true)]
		[ReadOnly(true)]
		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
		public string AdapterOtherIPAddresses {
			get {
				try {
					return obj.Gv();
				} catch (VOw ex) {
					throw new IPWorksIpinfoException(ex);
				}
			}
		}

		[DefaultValue("")]
		[ReadOnly(true)]
		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
		[Browsable(true)]
		[Category("IPInfo")]
		[Description("This property includes the physical address of the adapter identified by AdapterIndex .")]
		public string AdapterPhysicalAddress {
			get {
				try {
					return obj.BP();
				} catch (VOw ex) {
					throw new IPWorksIpinfoException(ex);
				}
			}
		}

		[Description("This property includes the primary WINS server of the adapter identified by AdapterIndex .")]
		[Category("IPInfo")]
		[DefaultValue("")]
		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		[Browsable(true)]
		public string AdapterPrimaryWINSServer {
			get {
				try {
					return obj.Gw();
				} catch (VOw ex) {
					throw new IPWorksIpinfoException(ex);
				}
			}
		}

		[ReadOnly(true)]
		[DefaultValue("")]
		[Category("IPInfo")]
		[Description("This property includes the secondary WINS server of the adapter identified by AdapterIndex .")]
		[Browsable(true)]
		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
		public string AdapterSecondaryWINSServer {
			get {
				try {
					return obj.Gi();
				} catch (VOw ex) {
					throw new IPWorksIpinfoException(ex);
				}
			}
		}

		[ReadOnly(true)]
		[DefaultValue("")]
		[Browsable(true)]
		[Category("IPInfo")]
		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
		[Description("This property returns the current status of the adapter.")]
		public string AdapterStatus {
			get {
				try {
					return obj.Gt();
				} catch (VOw ex) {
					throw new IPWorksIpinfoException(ex);
				}
			}
		}

		[Browsable(true)]
		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		[Description("This property includes the subnet of the adapter identified by AdapterIndex .")]
		[DefaultValue("")]
		[Category("IPInfo")]
		public string AdapterSubnetMask {
			get {
				try {
					return obj.Gc();
				} catch (VOw ex) {
					throw new IPWorksIpinfoException(ex);
				}
			}
		}

		[DefaultValue("")]
		[Description("This property includes the type of adapter identified by AdapterIndex .")]
		[Category("IPInfo")]
		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
		[Browsable(true)]
		[ReadOnly(true)]
		public string AdapterType {
			get {
				try {
					return obj.Bc();
				} catch (VOw ex) {
					throw new IPWorksIpinfoException(ex);
				}
			}
		}

		[ReadOnly(true)]
		[Description("This property includes the shows whether or not the adapter identified by AdapterIndex uses WINS.")]
		[DefaultValue(false)]
		[Category("IPInfo")]
		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
		[Browsable(true)]
		public bool AdapterUsesWINS {
			get {
				try {
					return obj.GP();
				} catch (VOw ex) {
					throw new IPWorksIpinfoException(ex);
				}
			}
		}

		[ReadOnly(true)]
		[Browsable(true)]
		[Category("IPInfo")]
		[Description("This property includes the zone Id of the adapter identified by AdapterIndex .")]
		[DefaultValue(0)]
		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
		public int AdapterZoneId {
			get {
				try {
					return obj.Gx();
				} catch (VOw ex) {
					throw new IPWorksIpinfoException(ex);
				}
			}
		}

		/// <summary>
		/// Unlike the Adapter properties, this and the next few values are described as
		/// system-wide, not per adapter. They read from obj the same way.
		/// </summary>
		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		[Browsable(true)]
		[DefaultValue(false)]
		[Description("This property shows whether the local computer is acting as an Address Resolution Protocol (ARP) proxy.")]
		[Category("IPInfo")]
		public bool ARPProxy {
			get {
				try {
					return obj.c();
				} catch (VOw ex) {
					throw new IPWorksIpinfoException(ex);
				}
			}
		}

		[Description("This property includes the DHCP scope of the DHCP server.")]
		[Category("IPInfo")]
		[DefaultValue("")]
		[ReadOnly(true)]
		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
		[Browsable(true)]
		public string DHCPScope {
			get {
				try {
					return obj.N();
				} catch (VOw ex) {
					throw new IPWorksIpinfoException(ex);
				}
			}
		}

		[DefaultValue(false)]
		[Description("This property shows whether DNS is enabled on the local computer.")]
		[Category("IPInfo")]
		[ReadOnly(true)]
		[Browsable(true)]
		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
		public bool DNSEnabled {
			get {
				try {
					return obj.F();
				} catch (VOw ex) {
					throw new IPWorksIpinfoException(ex);
				}
			}
		}

		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
		[DefaultValue("")]
		[Description("This property includes the address of the DNS server.")]
		[Category("IPInfo")]
		[Browsable(true)]
		[ReadOnly(true)]
		public string DNSServer {
			get {
				try {
					return obj.i();
				} catch (VOw ex) {
					throw new IPWorksIpinfoException(ex);
				}
			}
		}

		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
		[Category("IPInfo")]
		[Description("This property includes the current network domain on which the system resides.")]
		[ReadOnly(true)]
		[Browsable(true)]
		[DefaultValue("")]
		public string DomainName {
			get {
				try {
					return obj.P();
				} catch (VOw ex) {
					throw new IPWorksIpinfoException(ex);
				}
			}
		}

		/// <summary>
		/// Read and write but Hidden, so the designer does not save it. A value set in the property
		/// grid is not kept in generated code.
		/// </summary>
		[DefaultValue("")]
		[Category("IPInfo")]
		[Description("This property includes an internet address in dotted format. When set, it initiates a search for the corresponding host name.")]
		[Browsable(true)]
		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
		public string HostAddress {
			get {
				try {
					return obj.cM();
				} catch (VOw ex) {
					throw new IPWorksIpinfoException(ex);
				}
			}
			set {
				try {
					obj.yV(value);
				} catch (VOw ex) {
					throw new IPWorksIpinfoException(ex);
				}
			}
		}

		[Category("IPInfo")]
		[ReadOnly(true)]
		[DefaultValue("")]
		[Browsable(true)]
		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
		[Description("This property includes other names corresponding to the host with the name HostName.")]
		public string HostAliases {
			get {
				try {
					return obj.cD();
				} catch (VOw ex) {
					throw new IPWorksIpinfoException(ex);
				}
			}
		}

		/// <summary>
		/// Setting this passes the name to obj.ya. HostAliases and OtherAddresses are described as
		/// referring to the host named here.
		/// </summary>
		[DefaultValue("")]
		[Category("IPInfo")]
		[Description("This property includes the domain name of an internet host. When set, it initiates a search for the corresponding address(es).")]
		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
		[Browsable(true)]
		public string HostName {
			get {
				try {
					return obj.cu();
				} catch (VOw ex) {
					throw new IPWorksIpinfoException(ex);
				}
			}
			set {
				try {
					obj.ya(value);
				} catch (VOw ex) {
					throw new IPWorksIpinfoException(ex);
				}
			}
		}

		[Description("This property includes the name of the local host.")]
		[ReadOnly(true)]
		[DefaultValue("")]
		[Browsable(true)]
		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
		[Category("IPInfo")]
		public string LocalHost {
			get {
				try {
					return obj.cJ();
				} catch (VOw ex) {
					throw new IPWorksIpinfoException(ex);
				}
			}
		}

		[DefaultValue("")]
		[Description("This property includes the type of node for the system.")]
		[Category("IPInfo")]
		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
		[Browsable(true)]
		[ReadOnly(true)]
		public string NodeType {
			get {
				try {
					return obj.w();
				} catch (VOw ex) {
					throw new IPWorksIpinfoException(ex);
				}
			}
		}

		[Description("This property includes other addresses for the host identified by HostName (for multihomed hosts).")]
		[Category("IPInfo")]
		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
		[DefaultValue("")]
		[Browsable(true)]
		[ReadOnly(true)]
		public string OtherAddresses {
			get {
				try {
					return obj.cq();
				} catch (VOw ex) {
					throw new IPWorksIpinfoException(ex);
				}
			}
		}

		/// <summary>
		/// Browsable(false) keeps it out of the property grid, but it can still be read in code
		/// like the other properties.
		/// </summary>
		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		[Browsable(false)]
		[DefaultValue("")]
		[Category("IPInfo")]
		[Description("This property includes other DNS servers configured for the host machine.")]
		public string OtherDNSServers {
			get {
				try {
					return obj.E();
				} catch (VOw ex) {
					throw new IPWorksIpinfoException(ex);
				}
			}
		}

		/// <summary>
		/// Visible to designer serialization and settable. The setter uses the same call the
		/// constructor makes with 0.
		/// </summary>
		[Description("This property includes the number of requests awaiting completion.")]
		[Category("IPInfo")]
		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Visible)]
		[DefaultValue(0)]
		[Browsable(true)]
		public int PendingRequests {
			get {
				try {
					return obj.cw();
				} catch (VOw ex) {
					throw new IPWorksIpinfoException(ex);
				}
			}
			set {
				try {
					obj.yf(value);
				} catch (VOw ex) {
					throw new IPWorksIpinfoException(ex);
				}
			}
		}

		[Description("This property includes the handle of the last request.")]
		[Category("IPInfo")]
		[ReadOnly(true)]
		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
		[Browsable(true)]
		[DefaultValue(0)]
		public int RequestId {
			get {
				try {
					return obj.co();
				} catch (VOw ex) {
					throw new IPWorksIpinfoException(ex);
				}
			}
		}

		/// <summary>
		/// Also hidden from the property grid by Browsable(false), yet it can still be read in
		/// code.
		/// </summary>
		[Browsable(false)]
		[Description("This property shows whether routing is enabled on the local computer.")]
		[DefaultValue(false)]
		[ReadOnly(true)]
		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
		[Category("IPInfo")]
		public bool RoutingEnabled {
			get {
				try {
					return obj.v();
				} catch (VOw ex) {
					throw new IPWorksIpinfoException(ex);
				}
			}
		}

		[ReadOnly(true)]
		[Browsable(true)]
		[DefaultValue("")]
		[Category("IPInfo")]
		[Description("This property includes other names by which the service specified by ServiceName / ServicePort is known.")]
		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
		public string ServiceAliases {
			get {
				try {
					return obj.ci();
				} catch (VOw ex) {
					throw new IPWorksIpinfoException(ex);
				}
			}
		}

		/// <summary>
		/// ServiceName, ServicePort and ServiceProtocol are all Visible, so values set in the
		/// designer are saved. Each setter forwards to its own call on obj.
		/// </summary>
		[DefaultValue("")]
		[Browsable(true)]
		[Category("IPInfo")]
		[Description("This property includes the name for a service. When set, it initiates a search for the corresponding port number and protocol.")]
		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Visible)]
		public string ServiceName {
			get {
				try {
					return obj.cE();
				} catch (VOw ex) {
					throw new IPWorksIpinfoException(ex);
				}
			}
			set {
				try {
					obj.yM(value);
				} catch (VOw ex) {
					throw new IPWorksIpinfoException(ex);
				}
			}
		}

		[DefaultValue(0)]
		[Description("This property includes a port number for a service. When set, it initiates a search for the corresponding service name and protocol.")]
		[Category("IPInfo")]
		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Visible)]
		[Browsable(true)]
		public int ServicePort {
			get {
				try {
					return obj.cF();
				} catch (VOw ex) {
					throw new IPWorksIpinfoException(ex);
				}
			}
			set {
				try {
					obj.yB(value);
				} catch (VOw ex) {
					throw new IPWorksIpinfoException(ex);
				}
			}
		}

		[Category("IPInfo")]
		[DefaultValue("")]
		[Description("This property includes the protocol of the service specified by ServiceName / ServicePort .")]
		[Browsable(true)]
		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Visible)]
		public string ServiceProtocol {
			get {
				try {
					return obj.ct();
				} catch (VOw ex) {
					throw new IPWorksIpinfoException(ex);
				}
			}
			set {
				try {
					obj.yG(value);
				} catch (VOw ex) {
					throw new IPWorksIpinfoException(ex);
				}
			}
		}

		/// <summary>
		/// The four keys are matched exactly and case-sensitively, and are answered here without
		/// RTKCheck or obj. For example, "BuildInfo" returns "22.0.8668", while "buildinfo" falls
		/// through to obj.TV.
		/// </summary>
		public string Config(string configurationString) {
			if (configurationString == "NodeID") return Xec.g();
			else if (configurationString == "BuildInfo") return "22.0.8668";
			else if (configurationString == "MajorVersion") return "22";
			else if (configurationString == "LicenseInfo") return XTi.i(15, typeof(Ipinfo), rtk, "");
			else {
				// Only setting forms trigger this step. " usefipscompliantapi=true" calls XTi.Y
				// with rtk, but "UseFIPSCompliantAPI" alone does not, and neither does a string
				// starting with '='.
				if (configurationString != null && configurationString.TrimStart().StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0) {
					XTi.Y(rtk);
				}
				// A null string skips the checks above and still reaches RTKCheck and obj.TV.
				RTKCheck();
				try {
					return obj.TV(configurationString);
				} catch (VOw ex) {
					throw new IPWorksIpinfoException(ex);
				}
			}
		}

		/// <summary>
		/// When VOn.c() is true, this refuses with a Mono-specific message before RTKCheck runs.
		/// DHCPRenew has no such check.
		/// </summary>
		public void DHCPRelease() {
			if (VOn.c()) throw new IPWorksIpinfoException("The DHCPRelease method is not available in Mono.");
			RTKCheck();
			try {
				obj.cS();
			} catch (VOw ex) {
				throw new IPWorksIpinfoException(ex);
			}
		}

		public void DHCPRenew() {
			RTKCheck();
			try {
				obj.cL();
			} catch (VOw ex) {
				throw new IPWorksIpinfoException(ex);
			}
		}

		/// <summary>
		/// The returned string comes from obj.cN. Subscribers to OnDNSCacheEntry may receive
		/// entries through FireDNSCacheEntry during this call.
		/// </summary>
		public string DisplayDNSCache() {
			RTKCheck();
			try {
				return obj.cN();
			} catch (VOw ex) {
				throw new IPWorksIpinfoException(ex);
			}
		}

		/// <summary>
		/// Like each action method, this runs RTKCheck first and then converts a VOw from obj into
		/// IPWorksIpinfoException.
		/// </summary>
		public void DoEvents() {
			RTKCheck();
			try {
				obj.Ug();
			} catch (VOw ex) {
				throw new IPWorksIpinfoException(ex);
			}
		}

		/// <summary>
		/// Returns obj's boolean result unchanged. A false result is not turned into an exception
		/// here.
		/// </summary>
		public bool FlushDNSCache() {
			RTKCheck();
			try {
				return obj.cP();
			} catch (VOw ex) {
				throw new IPWorksIpinfoException(ex);
			}
		}

		/// <summary>
		/// The address string is passed to obj.SL as given, and there is no null or format check at
		/// this level.
		/// </summary>
		public string GetMAC(string IPAddress) {
			RTKCheck();
			try {
				return obj.SL(IPAddress);
			} catch (VOw ex) {
				throw new IPWorksIpinfoException(ex);
			}
		}

		/// <summary>
		/// Calls obj.ca. Values held in rtk, invoker and lob belong to this class and are not
		/// touched by the call.
		/// </summary>
		public void Reset() {
			RTKCheck();
			try {
				obj.ca();
			} catch (VOw ex) {
				throw new IPWorksIpinfoException(ex);
			}
		}

		/// <summary>
		/// Takes an address and returns obj.SC's result. Failures arrive only as
		/// IPWorksIpinfoException.
		/// </summary>
		public string ResolveAddress(string hostAddress) {
			RTKCheck();
			try {
				return obj.SC(hostAddress);
			} catch (VOw ex) {
				throw new IPWorksIpinfoException(ex);
			}
		}

		/// <summary>
		/// Takes a host name and returns obj.Sz's result. This is the name-to-address counterpart
		/// of ResolveAddress.
		/// </summary>
		public string ResolveName(string hostName) {
			RTKCheck();
			try {
				return obj.Sz(hostName);
			} catch (VOw ex) {
				throw new IPWorksIpinfoException(ex);
			}
		}

	}
}
