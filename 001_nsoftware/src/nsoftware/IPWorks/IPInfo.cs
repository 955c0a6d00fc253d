/*
 * Wraps a native IPWorksEngine as a .NET Component that reports local-host, adapter, host-lookup
 * and service information, and offers DNS-cache, DHCP, MAC and name/address resolution calls. The
 * constructors create the engine, seed adapter index and pending requests at 0, and then run one
 * of three licensing paths. Properties and methods forward to the engine and turn any
 * NativeException into an IPWorksException tagged "IPInfo"; the public methods call RTKCheck
 * before they reach the engine. The public Fire methods build event args, raise the matching event
 * either directly or through InvokeEvent, and turn handler exceptions into a NativeException with
 * code -1 that is stored on the engine. The engine and syncObj are the shared state, and Dispose
 * releases the license object and the engine.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Threading;
using System.Runtime.InteropServices;
using nsoftware.IPWorks;

namespace nsoftware.IPWorks
{
	using CertificateTools;

	/// <summary>
	///   The IPInfo component retrieves information about the local host and network adapters and provides helpful methods.
	/// 
	///   <para>First provide an IP address (or name) by setting HostAddress (or HostName) and IPInfo will connect and populate other properties with
	///   information about that host or host machine. To retrieve a list of network adapters and related info, iterated through the AdapterIndex property.</para>
	/// 
	///   <para>IPInfo also provides helpful methods. Use ResolveName to resolve a hostname to an IP Address or ResolveAddress to resolve an IP
	///   AddressAddress to a hostname. GetMAC retrieves a device's physical address from an IP address. Use FlushDNSCache to clear the
	///   DNS cache for performance.</para>
	/// </summary>
	[DefaultEvent("OnRequestComplete")]
	[LicenseProviderAttribute(typeof(nsoftware.IPWorks.IPInfoExtraValues))]
	public class IPInfo : System.ComponentModel.Component, IDnsEvents
	{
		/// <summary>
		/// Engine that holds every value the properties read and write. It is created once in the
		/// constructor with this instance and syncObj, and it is disposed in MyDispose.
		/// </summary>
		private IPWorksEngine obj;
		/// <summary>
		/// InvokeEvent locks this same object for the whole post-and-wait cycle. The engine also
		/// receives it, so both sides contend on one lock.
		/// </summary>
		private object syncObj; /* used to synchronize engine callbacks and event-invoking code */
		/// <summary>
		/// Key passed to the constructor or the RuntimeLicense setter, or fetched lazily by the
		/// RuntimeLicense getter. It is then passed to RTKCheck, to the LicenseInfo config query
		/// and to the FIPS switch in Config.
		/// </summary>
		private string rtk;
		/// <summary>
		/// Set only after LicenseHelper.CheckRuntimeLicense returns without throwing, so later
		/// calls skip the check. If the check throws, the flag stays false and the check runs again
		/// on the next method call.
		/// </summary>
		private bool rtk_pass = false;
		/// <summary>
		/// Holds the license returned by LicenseManager.Validate on the default constructor path
		/// and is null on the other paths. MyDispose disposes it once and then clears it.
		/// </summary>
		private System.ComponentModel.License lob = null;
		private SynchronizationContext invoker;
		/// <summary>
		/// Static, so all instances pass the same object to LicenseManager.LockContext and
		/// UnlockContext. UnlockContext must receive the object that locked the context.
		/// </summary>
		private static readonly object licenseManagerLock = new object();

		private static object httpCtx = null;
		/// <summary>
		/// Returns httpCtx when it is set, otherwise the result of GetHttpContextBase. Any
		/// exception becomes null, so the constructor treats a failed lookup as having no context.
		/// </summary>
		private static object GetHttpContext() {
			try {
				return httpCtx ?? GetHttpContextBase();
			}
			catch {
				return null;
			}
		}
		/// <summary>
		/// Always returns null, so GetHttpContext returns null whenever httpCtx is null.
		/// </summary>
		private static object GetHttpContextBase() {
			return null;
		}

		/// <summary>
		/// The three short constructors pass null for the container and/or key they omit, so all
		/// setup runs in the four-argument constructor.
		/// </summary>
		public IPInfo() : this(null, null) {}
		public IPInfo(string rtk) : this(null, rtk) {}
		public IPInfo(System.ComponentModel.IContainer container) : this(container, null) {}

		/// <summary>
		/// Order matters: the container registration comes first, then engine setup, then
		/// licensing. RTKCheck in the licensing step relies on rtk being set just before it.
		/// </summary>
		public IPInfo(System.ComponentModel.IContainer container, string rtk) {
			// Adding the instance to a container makes the container dispose it along with its
			// other components, which reaches MyDispose through Dispose(bool).
			if (container != null) {
				container.Add(this);
			}

			// A NativeException during engine creation or seeding is caught here, and construction
			// still goes on to the license step.
			try {
				syncObj = new object();
				// The engine receives this component and the shared syncObj when it is created.
				obj = new IPWorksEngine(this, syncObj);
				obj.SetProductName("IPWorks");
				obj.SetBuildNumber("9785");
				// Starting values, so a new instance begins at adapter 0 with zero pending
				// requests.
				obj.SetAdapterIndex(0);
				obj.SetPendingRequests(0);
			} catch(NativeException e) {
			}

			// Explicit key path: the key is stored and checked at once, so any exception from
			// CheckRuntimeLicense leaves the constructor. lob stays null on this path.
			if (rtk != null) {
				this.rtk = rtk;
				RTKCheck();
			}
			else if (IPWorks.IPInfo.GetHttpContext() != null && System.ComponentModel.LicenseManager.CurrentContext.UsageMode != System.ComponentModel.LicenseUsageMode.Designtime) {
				// Locks on the LicenseManager type object so that the context swap below and its
				// restore happen as one unit with respect to other code locking the same object.
				lock (typeof(System.ComponentModel.LicenseManager)) {
					// Saved first so that the finally block can restore the caller's context even
					// when Validate throws.
					System.ComponentModel.LicenseContext savedContext = System.ComponentModel.LicenseManager.CurrentContext;
					try {
						// Validation runs against a fresh RuntimeLicenseContext while the context
						// is locked. The returned license is discarded and exceptions are
						// swallowed, so lob stays null here.
						System.ComponentModel.LicenseManager.CurrentContext = new RuntimeLicenseContext();
						System.ComponentModel.LicenseManager.LockContext(licenseManagerLock);
						System.ComponentModel.LicenseManager.Validate(typeof(IPWorks.IPInfo), this);
					} catch (Exception) {
					} finally {
						// Unlock comes before the restore because, per the LicenseManager API, the
						// current context cannot be replaced while it is locked.
						System.ComponentModel.LicenseManager.UnlockContext(licenseManagerLock);
						System.ComponentModel.LicenseManager.CurrentContext = savedContext;
					}
				}
			}
			else {
				// Default path: LicenseManager.Validate throws a LicenseException when no valid
				// license is found, so construction fails here. On success, the license is kept in
				// lob for disposal.
				lob = System.ComponentModel.LicenseManager.Validate(typeof(IPWorks.IPInfo), this);
			}
		}

		[ParenthesizePropertyName(true)]
		[Editor("nsoftware.IPWorks.AboutIPInfoTypeEditor, nsoftware.IPWorks.Design, Version=26.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		[Description("Information about the component. Click to visit the product web page.")]
		[DefaultValue("IPWorks 2026 - www.nsoftware.example")]
		public string About {
			// Always returns this fixed text. The setter discards any value, so designer edits
			// have no effect.
			get { return "IPWorks 2026 [Build 9785]"; }
			set { }
		}

		[DefaultValue("")]
		[Category("IPInfo")]
		[Description("Runtime license key (derived automatically from the development license).")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public string RuntimeLicense {
			get {
				// A cached non-empty key is returned without consulting LicenseHelper.
				if (rtk != null && rtk.Length > 0) {
					return rtk;
				}
				try {
					int _ErrorCode = 0;
					// The error code filled in by GetRuntimeLicense is not inspected. Exceptions
					// are swallowed, so the getter does not throw from this call, and the result
					// is cached in rtk even when it is null.
					rtk = LicenseHelper.GetRuntimeLicense(15, typeof(IPWorks.IPInfo), ref _ErrorCode);
				} catch(Exception) {
				}
				// A null rtk is returned as "", so callers always get a string.
				return rtk ?? "";
			}
			set {
				// A null or empty value leaves rtk unchanged. Example: setting "-" first stores
				// "-" here and then clears it to null just below, so the next get fetches a key
				// from LicenseHelper again.
				if (value != null && value.Length > 0) {
					rtk = value;
				}
				if (value == "-") {
					rtk = null;
				}
			}
		}

		/// <summary>
		/// Runs the LicenseHelper check at most once per successful pass, using whatever rtk holds
		/// at that moment, which may be null.
		/// </summary>
		private void RTKCheck() {
			if (!rtk_pass) {
				LicenseHelper.CheckRuntimeLicense(15, typeof(IPWorks.IPInfo), this.rtk);
				rtk_pass = true;
			}
		}
		
		/// <summary>
		/// lob is disposed and nulled, so a second Dispose skips it. obj is disposed but keeps its
		/// reference, so a second Dispose calls obj.Dispose again.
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
		/// The finally block guarantees that base.Dispose runs even if disposing the license or the
		/// engine throws.
		/// </summary>
		protected override void Dispose(bool disposing) {
			try {
				MyDispose();
			} finally {
				base.Dispose(disposing);
			}
		}


		/// <summary>
		/// Handler type for OnDNSCacheEntry. It receives this component as sender.
		/// </summary>
		public delegate void OnDNSCacheEntryHandler(object sender, IPInfoDNSCacheEntryEventArgs e);
		[Description("This event fires once for each cached DNS entry.")]
		public event OnDNSCacheEntryHandler OnDNSCacheEntry;

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireDNSCacheEntry(string recordName, int recordType, int timeToLive, int dataLength, string section, string recordValue, string recordInfo) {
			// With no subscribers the method returns before building args, so the engine call made
			// by obj.GetCharset is skipped too.
			if (OnDNSCacheEntry == null)
				return;

			// The args get the engine's current charset plus the raw record values exactly as
			// passed in.
			IPInfoDNSCacheEntryEventArgs e = new IPInfoDNSCacheEntryEventArgs();
			e.Charset = obj.GetCharset();
			e._RecordName = recordName;
			e._RecordType = recordType;
			e._TimeToLive = timeToLive;
			e._DataLength = dataLength;
			e._Section = section;
			e._RecordValue = recordValue;
			e._RecordInfo = recordInfo;

			try {
				// A handler goes through InvokeEvent only when invoker is set and differs from the
				// calling thread's context. Otherwise it runs synchronously on the calling thread.
				if (invoker != null && invoker != SynchronizationContext.Current)				
					InvokeEvent(OnDNSCacheEntry, e);
				else
					OnDNSCacheEntry(this, e);
			} catch (Exception ex) {
					// Any handler exception, including one rethrown by InvokeEvent, is wrapped
					// with code -1 and a message that names the event.
					NativeException ce = new NativeException (ex, -1, "An unhandled error occurred in the DNSCacheEntry event handler: " + ex.Message);
					// The error is reported to OnError first and then stored on the engine. The
					// return keeps the exception from reaching whoever called FireDNSCacheEntry.
					ReportEventError(ce);
					obj.SetEventError(ce);
					return;
			}
		}

		/// <summary>
		/// Handler type for OnError.
		/// </summary>
		public delegate void OnErrorHandler(object sender, IPInfoErrorEventArgs e);
		[Description("Fired when information is available about errors during data delivery.")]
		public event OnErrorHandler OnError;

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description) {
			// No subscriber means no args are built and nothing is stored on the engine.
			if (OnError == null)
				return;

			IPInfoErrorEventArgs e = new IPInfoErrorEventArgs();
			e.Charset = obj.GetCharset();
			e._ErrorCode = errorCode;
			e._Description = description;

			try {
				// Uses the same dispatch rule as the other Fire methods.
				if (invoker != null && invoker != SynchronizationContext.Current)				
					InvokeEvent(OnError, e);
				else
					OnError(this, e);
			} catch (Exception ex) {
					// Unlike the other Fire methods, this one skips ReportEventError, which would
					// hand the failure back to the same OnError handler that just threw. It only
					// stores the error on the engine.
					NativeException ce = new NativeException (ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
					obj.SetEventError(ce);
					return;
			}
		}

		/// <summary>
		/// Handler type for OnRequestComplete. The args carry the request id, status code and
		/// description.
		/// </summary>
		public delegate void OnRequestCompleteHandler(object sender, IPInfoRequestCompleteEventArgs e);
		[Description("This event is fired after an asynchronous request completes.")]
		public event OnRequestCompleteHandler OnRequestComplete;

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireRequestComplete(int requestId, int statusCode, string description) {
			// Returns early when nothing is subscribed.
			if (OnRequestComplete == null)
				return;

			IPInfoRequestCompleteEventArgs e = new IPInfoRequestCompleteEventArgs();
			e.Charset = obj.GetCharset();
			e._RequestId = requestId;
			e._StatusCode = statusCode;
			e._Description = description;

			try {
				// Same context rule as the other Fire methods: a post through InvokeEvent when
				// invoker differs from the current context, otherwise a direct call.
				if (invoker != null && invoker != SynchronizationContext.Current)				
					InvokeEvent(OnRequestComplete, e);
				else
					OnRequestComplete(this, e);
			} catch (Exception ex) {
					// The failure is wrapped with code -1, passed to OnError and stored on the
					// engine, so the error does not propagate out of this method.
					NativeException ce = new NativeException (ex, -1, "An unhandled error occurred in the RequestComplete event handler: " + ex.Message);
					ReportEventError(ce);
					obj.SetEventError(ce);
					return;
			}
		}

		
		/// <summary>
		/// Builds fresh args without a Charset and calls OnError directly on the current thread,
		/// whatever invoker holds. If OnError throws here, that exception leaves the caller's catch
		/// block before the caller's SetEventError line runs.
		/// </summary>
		private void ReportEventError(NativeException ce) {
			/* used when event handling itself yields an error, we can't re-throw without potentially going into an infinite loop, so best we can do is this */
			if (OnError == null)
				return;

			IPInfoErrorEventArgs e = new IPInfoErrorEventArgs();
			e._ErrorCode = ce.GetCode();
			e._Description = ce.GetDescription();
			OnError(this, e);
		}

		[Description("If set to a valid Control, all event calls are synchronized through it.")]
		[DefaultValue(null)]
		[Browsable(true)]
		public SynchronizationContext InvokeThrough {
			// Both accessors throw, so this property can neither be read nor used to set invoker.
			get {
				throw new IPWorksException("InvokeThrough is not supported in net6.0", (Exception)null, "IPInfo");
			}
			set {
				throw new IPWorksException("InvokeThrough is not supported in net6.0", (Exception)null, "IPInfo");
			}
		}

		/// <summary>
		/// Runs a handler on the invoker context and blocks the calling thread until it finishes.
		/// The whole exchange happens under syncObj.
		/// </summary>
		private void InvokeEvent(Delegate onEventDelegate, object onEventArgs) {
			lock(syncObj) {
				bool finished = false;
				System.Exception handlerError = null;
				// Post returns at once. The lambda captures finished and handlerError, which is
				// how the result comes back to this thread.
				invoker.Post(obj => {
					try {
						// DynamicInvoke wraps a handler's exception in a
						// TargetInvocationException. InnerException unwraps it to the handler's
						// own exception, and the outer exception is used only when there is no
						// inner one.
						onEventDelegate.DynamicInvoke(this, onEventArgs);
					} catch (System.Exception ex) { handlerError = ex.InnerException ?? ex; } finally {
						// finished is set in finally, so the wait below ends even when the handler
						// throws on the other context. That exception is kept and rethrown to
						// this caller.
						finished = true;
					}
				}, null);
				// Polls every pass through ThreadWaiter.Wait with syncObj and 10 until the posted
				// callback's finally block sets finished.
				while (finished == false) {
					ThreadWaiter.Wait(syncObj, 10);
				}
				// Rethrows the handler's exception on the calling thread, where the calling Fire
				// method's catch wraps it with code -1.
				if (handlerError != null) throw handlerError;
			}
		}

		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public object SyncRoot {
			// Both accessors forward to the engine. The object is stored and returned by the
			// engine, not by this class.
			get { return obj.GetSyncRoot(); }
			set { obj.SetSyncRoot(value); }
		}
		
		[Category("IPInfo")]
		[Description("This property includes the broadcast address of the adapter.")]
		[DefaultValue("")]
		[ReadOnly(true)]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string AdapterBroadcastAddress
		{
			get {
				try {
					// Each property accessor follows this shape: one engine call, with a
					// NativeException rethrown as an IPWorksException built from it and tagged
					// "IPInfo".
					return obj.GetAdapterBroadcastAddress();
				}
				catch (NativeException e) {
					throw new IPWorksException(e, "IPInfo");
				}
			}
		}

		[Category("IPInfo")]
		[Description("This property includes the number of adapters in the system.")]
		[DefaultValue(0)]
		[ReadOnly(true)]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int AdapterCount
		{
			get {
				// On Mono this throws before touching the engine, so no engine error can appear on
				// that runtime.
				if (ByteConstants.IsMono()) {
					throw new IPWorksException("The AdapterCount property is not available in Mono.", "IPInfo");
				}
				try {
					return obj.GetAdapterCount();
				}
				catch (NativeException e) {
					throw new IPWorksException(e, "IPInfo");
				}
			}
		}

		[Category("IPInfo")]
		[Description("This property includes the description of the adapter identified by AdapterIndex .")]
		[DefaultValue("")]
		[ReadOnly(true)]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string AdapterDescription
		{
			get {
				try {
					// The per-adapter getters take no argument. Each value belongs to whatever
					// adapter the engine's AdapterIndex currently selects.
					return obj.GetAdapterDescription();
				}
				catch (NativeException e) {
					throw new IPWorksException(e, "IPInfo");
				}
			}
		}

		[Category("IPInfo")]
		[Description("This property includes the system index of the adapter identified by AdapterIndex .")]
		[DefaultValue(0)]
		[ReadOnly(true)]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int AdapterDeviceIndex
		{
			get {
				try {
					return obj.GetAdapterDeviceIndex();
				}
				catch (NativeException e) {
					throw new IPWorksException(e, "IPInfo");
				}
			}
		}

		[Category("IPInfo")]
		[Description("This property shows whether or not the adapter identified by AdapterIndex has been DHCP enabled.")]
		[DefaultValue(false)]
		[ReadOnly(true)]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool AdapterDHCPEnabled
		{
			get {
				try {
					return obj.GetAdapterDHCPEnabled();
				}
				catch (NativeException e) {
					throw new IPWorksException(e, "IPInfo");
				}
			}
		}

		[Category("IPInfo")]
		[Description("This property includes the DHCP server of the adapter identified by AdapterIndex .")]
		[DefaultValue("")]
		[ReadOnly(true)]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string AdapterDHCPServer
		{
			get {
				try {
					return obj.GetAdapterDHCPServer();
				}
				catch (NativeException e) {
					throw new IPWorksException(e, "IPInfo");
				}
			}
		}

		[Category("IPInfo")]
		[Description("This property includes the DNS server list for the adapter identified by AdapterIndex .")]
		[DefaultValue("")]
		[ReadOnly(true)]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string AdapterDNSServers
		{
			get {
				try {
					return obj.GetAdapterDNSServers();
				}
				catch (NativeException e) {
					throw new IPWorksException(e, "IPInfo");
				}
			}
		}

		[Category("IPInfo")]
		[Description("This property includes the default gateway of the adapter identified by AdapterIndex .")]
		[DefaultValue("")]
		[ReadOnly(true)]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string AdapterGateway
		{
			get {
				try {
					return obj.GetAdapterGateway();
				}
				catch (NativeException e) {
					throw new IPWorksException(e, "IPInfo");
				}
			}
		}

		[Category("IPInfo")]
		[Description("This property sets the current adapter.")]
		[DefaultValue(0)]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public int AdapterIndex
		{
			get {
				try {
					// Defaults to 0 because the constructor sets that value on the engine.
					return obj.GetAdapterIndex();
				}
				catch (NativeException e) {
					throw new IPWorksException(e, "IPInfo");
				}
			}
			set {
				try {
					// No range check is made here. Example walk: for i from 0 to AdapterCount - 1,
					// set AdapterIndex to i and then read AdapterName or AdapterIPAddress. An
					// index the engine rejects surfaces as an IPWorksException.
					obj.SetAdapterIndex(value);
				}
				catch (NativeException e) {
					throw new IPWorksException(e, "IPInfo");
				}
			}
		}

		[Category("IPInfo")]
		[Description("This property includes the IP address of the adapter identified by AdapterIndex .")]
		[DefaultValue("")]
		[ReadOnly(true)]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string AdapterIPAddress
		{
			get {
				try {
					return obj.GetAdapterIPAddress();
				}
				catch (NativeException e) {
					throw new IPWorksException(e, "IPInfo");
				}
			}
		}

		[Category("IPInfo")]
		[Description("This is the IPv6 address of the adapter identified by AdapterIndex .")]
		[DefaultValue("")]
		[ReadOnly(true)]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string AdapterIPv6Address
		{
			get {
				try {
					return obj.GetAdapterIPv6Address();
				}
				catch (NativeException e) {
					throw new IPWorksException(e, "IPInfo");
				}
			}
		}

		[Category("IPInfo")]
		[Description("This property includes the IPv6 link to the local address of the adapter identified by AdapterIndex .")]
		[DefaultValue("")]
		[ReadOnly(true)]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string AdapterIPv6LinkLocalAddress
		{
			get {
				try {
					return obj.GetAdapterIPv6LinkLocalAddress();
				}
				catch (NativeException e) {
					throw new IPWorksException(e, "IPInfo");
				}
			}
		}

		[Category("IPInfo")]
		[Description("This property includes the expiration date and time of the lease obtained by the adapter identified by AdapterIndex .")]
		[DefaultValue("")]
		[ReadOnly(true)]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string AdapterLeaseExpires
		{
			get {
				try {
					// The lease time arrives as a string, in whatever format the engine produces.
					// This class parses nothing.
					return obj.GetAdapterLeaseExpires();
				}
				catch (NativeException e) {
					throw new IPWorksException(e, "IPInfo");
				}
			}
		}

		[Category("IPInfo")]
		[Description("This property includes the date and time when the current lease was obtained by the adapter identified by AdapterIndex .")]
		[DefaultValue("")]
		[ReadOnly(true)]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string AdapterLeaseObtained
		{
			get {
				try {
					return obj.GetAdapterLeaseObtained();
				}
				catch (NativeException e) {
					throw new IPWorksException(e, "IPInfo");
				}
			}
		}

		[Category("IPInfo")]
		[Description("This property includes the name of the adapter identified by AdapterIndex .")]
		[DefaultValue("")]
		[ReadOnly(true)]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string AdapterName
		{
			get {
				try {
					return obj.GetAdapterName();
				}
				catch (NativeException e) {
					throw new IPWorksException(e, "IPInfo");
				}
			}
		}

		[Category("IPInfo")]
		[Description("This property includes the other IP addresses leased by the adapter specified by AdapterIndex , if any.")]
		[DefaultValue("")]
		[ReadOnly(true)]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string AdapterOtherIPAddresses
		{
			get {
				try {
					return obj.GetAdapterOtherIPAddresses();
				}
				catch (NativeException e) {
					throw new IPWorksException(e, "IPInfo");
				}
			}
		}

		[Category("IPInfo")]
		[Description("This property includes the physical address of the adapter identified by AdapterIndex .")]
		[DefaultValue("")]
		[ReadOnly(true)]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string AdapterPhysicalAddress
		{
			get {
				try {
					return obj.GetAdapterPhysicalAddress();
				}
				catch (NativeException e) {
					throw new IPWorksException(e, "IPInfo");
				}
			}
		}

		[Category("IPInfo")]
		[Description("This property includes the primary WINS server of the adapter identified by AdapterIndex .")]
		[DefaultValue("")]
		[ReadOnly(true)]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string AdapterPrimaryWINSServer
		{
			get {
				try {
					return obj.GetAdapterPrimaryWINSServer();
				}
				catch (NativeException e) {
					throw new IPWorksException(e, "IPInfo");
				}
			}
		}

		[Category("IPInfo")]
		[Description("This property includes the secondary WINS server of the adapter identified by AdapterIndex .")]
		[DefaultValue("")]
		[ReadOnly(true)]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string AdapterSecondaryWINSServer
		{
			get {
				try {
					return obj.GetAdapterSecondaryWINSServer();
				}
				catch (NativeException e) {
					throw new IPWorksException(e, "IPInfo");
				}
			}
		}

		[Category("IPInfo")]
		[Description("This property returns the current status of the adapter.")]
		[DefaultValue("")]
		[ReadOnly(true)]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string AdapterStatus
		{
			get {
				try {
					return obj.GetAdapterStatus();
				}
				catch (NativeException e) {
					throw new IPWorksException(e, "IPInfo");
				}
			}
		}

		[Category("IPInfo")]
		[Description("This property includes the subnet of the adapter identified by AdapterIndex .")]
		[DefaultValue("")]
		[ReadOnly(true)]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string AdapterSubnetMask
		{
			get {
				try {
					return obj.GetAdapterSubnetMask();
				}
				catch (NativeException e) {
					throw new IPWorksException(e, "IPInfo");
				}
			}
		}

		[Category("IPInfo")]
		[Description("This property includes the type of adapter identified by AdapterIndex .")]
		[DefaultValue("")]
		[ReadOnly(true)]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string AdapterType
		{
			get {
				try {
					return obj.GetAdapterType();
				}
				catch (NativeException e) {
					throw new IPWorksException(e, "IPInfo");
				}
			}
		}

		[Category("IPInfo")]
		[Description("This property includes the shows whether or not the adapter identified by AdapterIndex uses WINS.")]
		[DefaultValue(false)]
		[ReadOnly(true)]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool AdapterUsesWINS
		{
			get {
				try {
					return obj.GetAdapterUsesWINS();
				}
				catch (NativeException e) {
					throw new IPWorksException(e, "IPInfo");
				}
			}
		}

		[Category("IPInfo")]
		[Description("This property includes the zone Id of the adapter identified by AdapterIndex .")]
		[DefaultValue(0)]
		[ReadOnly(true)]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int AdapterZoneId
		{
			get {
				try {
					return obj.GetAdapterZoneId();
				}
				catch (NativeException e) {
					throw new IPWorksException(e, "IPInfo");
				}
			}
		}

		[Category("IPInfo")]
		[Description("This property shows whether the local computer is acting as an Address Resolution Protocol (ARP) proxy.")]
		[DefaultValue(false)]
		[ReadOnly(true)]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool ARPProxy
		{
			get {
				try {
					// This getter and the other machine-wide flags below ignore AdapterIndex,
					// since they are single engine values.
					return obj.GetARPProxy();
				}
				catch (NativeException e) {
					throw new IPWorksException(e, "IPInfo");
				}
			}
		}

		[Category("IPInfo")]
		[Description("This property includes the DHCP scope of the DHCP server.")]
		[DefaultValue("")]
		[ReadOnly(true)]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string DHCPScope
		{
			get {
				try {
					return obj.GetDHCPScope();
				}
				catch (NativeException e) {
					throw new IPWorksException(e, "IPInfo");
				}
			}
		}

		[Category("IPInfo")]
		[Description("This property shows whether DNS is enabled on the local computer.")]
		[DefaultValue(false)]
		[ReadOnly(true)]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool DNSEnabled
		{
			get {
				try {
					return obj.GetDNSEnabled();
				}
				catch (NativeException e) {
					throw new IPWorksException(e, "IPInfo");
				}
			}
		}

		[Category("IPInfo")]
		[Description("This property includes the address of the DNS server.")]
		[DefaultValue("")]
		[ReadOnly(true)]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string DNSServer
		{
			get {
				try {
					return obj.GetDNSServer();
				}
				catch (NativeException e) {
					throw new IPWorksException(e, "IPInfo");
				}
			}
		}

		[Category("IPInfo")]
		[Description("This property includes the current network domain on which the system resides.")]
		[DefaultValue("")]
		[ReadOnly(true)]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string DomainName
		{
			get {
				try {
					return obj.GetDomainName();
				}
				catch (NativeException e) {
					throw new IPWorksException(e, "IPInfo");
				}
			}
		}

		[Category("IPInfo")]
		[Description("This property includes an internet address in dotted format. When set, it initiates a search for the corresponding host name.")]
		[DefaultValue("")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string HostAddress
		{
			get {
				try {
					// Returns whatever the engine currently holds, which may have been updated by
					// a HostName lookup.
					return obj.GetHostAddress();
				}
				catch (NativeException e) {
					throw new IPWorksException(e, "IPInfo");
				}
			}
			set {
				try {
					// The value is handed straight to the engine. Any lookup work, and any failure
					// from it, happens inside SetHostAddress and reaches the caller as an
					// IPWorksException.
					obj.SetHostAddress(value);
				}
				catch (NativeException e) {
					throw new IPWorksException(e, "IPInfo");
				}
			}
		}

		[Category("IPInfo")]
		[Description("This property includes other names corresponding to the host with the name HostName.")]
		[DefaultValue("")]
		[ReadOnly(true)]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string HostAliases
		{
			get {
				try {
					return obj.GetHostAliases();
				}
				catch (NativeException e) {
					throw new IPWorksException(e, "IPInfo");
				}
			}
		}

		[Category("IPInfo")]
		[Description("This property includes the domain name of an internet host. When set, it initiates a search for the corresponding address(es).")]
		[DefaultValue("")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string HostName
		{
			get {
				try {
					return obj.GetHostName();
				}
				catch (NativeException e) {
					throw new IPWorksException(e, "IPInfo");
				}
			}
			set {
				try {
					// Same forwarding as HostAddress. HostAliases and OtherAddresses are then read
					// back from the engine.
					obj.SetHostName(value);
				}
				catch (NativeException e) {
					throw new IPWorksException(e, "IPInfo");
				}
			}
		}

		[Category("IPInfo")]
		[Description("This property includes the name of the local host.")]
		[DefaultValue("")]
		[ReadOnly(true)]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string LocalHost
		{
			get {
				try {
					return obj.GetLocalHost();
				}
				catch (NativeException e) {
					throw new IPWorksException(e, "IPInfo");
				}
			}
		}

		[Category("IPInfo")]
		[Description("This property includes the type of node for the system.")]
		[DefaultValue("")]
		[ReadOnly(true)]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string NodeType
		{
			get {
				try {
					return obj.GetNodeType();
				}
				catch (NativeException e) {
					throw new IPWorksException(e, "IPInfo");
				}
			}
		}

		[Category("IPInfo")]
		[Description("This property includes other addresses for the host identified by HostName (for multihomed hosts).")]
		[DefaultValue("")]
		[ReadOnly(true)]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string OtherAddresses
		{
			get {
				try {
					return obj.GetOtherAddresses();
				}
				catch (NativeException e) {
					throw new IPWorksException(e, "IPInfo");
				}
			}
		}

		[Category("IPInfo")]
		[Description("This property includes other DNS servers configured for the host machine.")]
		[DefaultValue("")]
		[ReadOnly(true)]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string OtherDNSServers
		{
			get {
				try {
					return obj.GetOtherDNSServers();
				}
				catch (NativeException e) {
					throw new IPWorksException(e, "IPInfo");
				}
			}
		}

		[Category("IPInfo")]
		[Description("This property includes the number of requests awaiting completion.")]
		[DefaultValue(0)]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public int PendingRequests
		{
			get {
				try {
					// Starts at 0 because the constructor seeds it on the engine.
					return obj.GetPendingRequests();
				}
				catch (NativeException e) {
					throw new IPWorksException(e, "IPInfo");
				}
			}
			set {
				try {
					// Writable and forwarded unchanged, so the engine decides which values it
					// accepts.
					obj.SetPendingRequests(value);
				}
				catch (NativeException e) {
					throw new IPWorksException(e, "IPInfo");
				}
			}
		}

		[Category("IPInfo")]
		[Description("This property includes the handle of the last request.")]
		[DefaultValue(0)]
		[ReadOnly(true)]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int RequestId
		{
			get {
				try {
					// The id comes from the engine. RequestComplete reports a request id as an
					// event argument.
					return obj.GetRequestId();
				}
				catch (NativeException e) {
					throw new IPWorksException(e, "IPInfo");
				}
			}
		}

		[Category("IPInfo")]
		[Description("This property shows whether routing is enabled on the local computer.")]
		[DefaultValue(false)]
		[ReadOnly(true)]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool RoutingEnabled
		{
			get {
				try {
					return obj.GetRoutingEnabled();
				}
				catch (NativeException e) {
					throw new IPWorksException(e, "IPInfo");
				}
			}
		}

		[Category("IPInfo")]
		[Description("This property includes other names by which the service specified by ServiceName / ServicePort is known.")]
		[DefaultValue("")]
		[ReadOnly(true)]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string ServiceAliases
		{
			get {
				try {
					return obj.GetServiceAliases();
				}
				catch (NativeException e) {
					throw new IPWorksException(e, "IPInfo");
				}
			}
		}

		[Category("IPInfo")]
		[Description("This property includes the name for a service. When set, it initiates a search for the corresponding port number and protocol.")]
		[DefaultValue("")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string ServiceName
		{
			get {
				try {
					return obj.GetServiceName();
				}
				catch (NativeException e) {
					throw new IPWorksException(e, "IPInfo");
				}
			}
			set {
				try {
					// Forwarded as-is. ServicePort, ServiceProtocol and ServiceAliases are then
					// read back from the engine.
					obj.SetServiceName(value);
				}
				catch (NativeException e) {
					throw new IPWorksException(e, "IPInfo");
				}
			}
		}

		[Category("IPInfo")]
		[Description("This property includes a port number for a service. When set, it initiates a search for the corresponding service name and protocol.")]
		[DefaultValue(0)]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public int ServicePort
		{
			get {
				try {
					return obj.GetServicePort();
				}
				catch (NativeException e) {
					throw new IPWorksException(e, "IPInfo");
				}
			}
			set {
				try {
					// Forwarded as-is, and the engine rejects any value it does not accept.
					obj.SetServicePort(value);
				}
				catch (NativeException e) {
					throw new IPWorksException(e, "IPInfo");
				}
			}
		}

		[Category("IPInfo")]
		[Description("This property includes the protocol of the service specified by ServiceName / ServicePort .")]
		[DefaultValue("")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string ServiceProtocol
		{
			get {
				try {
					return obj.GetServiceProtocol();
				}
				catch (NativeException e) {
					throw new IPWorksException(e, "IPInfo");
				}
			}
			set {
				try {
					obj.SetServiceProtocol(value);
				}
				catch (NativeException e) {
					throw new IPWorksException(e, "IPInfo");
				}
			}
		}

		/// <summary>
		/// Sets or retrieves component configuration settings.
		/// </summary>
		public string Config(string configurationString) {
			// The first four keys are answered locally, before RTKCheck and without the engine, so
			// they work even without a license check.
			if (configurationString == "NodeID") {
				return NodeIdProvider.GetNodeId();
			}
			if (configurationString == "BuildInfo") {
				// Fixed build string. It matches the build number passed to the engine in the
				// constructor.
				return "26.0.9785";
			}
			if (configurationString == "MajorVersion") {
				return "26";
			}
			if (configurationString == "LicenseInfo") {
				// Passes the current rtk, which may be null when no key was given and
				// RuntimeLicense was never read.
				return LicenseHelper.GetLicenseInfo(15, typeof(IPWorks.IPInfo), this.rtk, "");
			}
			// Case-insensitive prefix. Example: "SetEditionAndPlat=X" drops its first 18
			// characters, so LicenseHelper receives "X", and the method returns "" without calling
			// the engine.
			if (configurationString.StartsWith("SetEditionAndPlat=", StringComparison.OrdinalIgnoreCase)) {
				LicenseHelper.SetEditionAndPlatform(configurationString.Substring("SetEditionAndPlat=".Length));
				return "";
			}
			// Example: "UseFIPSCompliantAPI=true" has '=' at index 19, so FIPS is enabled. The
			// same string then falls through to RTKCheck and the engine's Config.
			if (configurationString != null && configurationString.Trim().StartsWith("UseFIPSCompliantAPI", StringComparison.InvariantCultureIgnoreCase) && configurationString.IndexOf('=') > 0) {
				LicenseHelper.EnableFips(this.rtk);
			}
			// Every other key passes the license check before it reaches the engine.
			RTKCheck();
			try {
				// Returns the engine's answer, which may be empty for a key that only sets a
				// value.
				return obj.Config(configurationString);
			} catch(NativeException e) {
				throw new IPWorksException(e, "IPInfo");
			}
		}
		
		/// <summary>
		///   Releases the existing DHCP assigned IP.
		/// </summary>
		/// <remarks>
		///   This method releases the existing DHCP assigned IP, if any, associated with the adapter identified by AdapterIndex . If the machine does not have a DHCP assigned IP, an error is raised.
		/// </remarks>
		public void DHCPRelease() {
			// The Mono check comes before RTKCheck, so on Mono the call fails without any license
			// check.
			if (ByteConstants.IsMono()) {
				throw new IPWorksException("The DHCPRelease method is not available in Mono.", "IPInfo");
			}
			RTKCheck();
			try {
				obj.DHCPRelease();
			} catch(NativeException e) {
				throw new IPWorksException(e, "IPInfo");
			}
		}

		/// <summary>
		///   Requests a new DHCP assigned IP.
		/// </summary>
		/// <remarks>
		///   This method requests a new DHCP assigned IP for the adapter identified by AdapterIndex .
		///   If the machine does not have a valid DHCP assigned IP, an error event is fired. If the IP is successfully assigned then the AdapterIPAddress property is updated with the new IP.
		/// </remarks>
		public void DHCPRenew() {
			// Runs the license check and then hands the renew to the engine. The outcome reaches
			// the caller only as a return or an IPWorksException.
			RTKCheck();
			try {
				obj.DHCPRenew();
			} catch(NativeException e) {
				throw new IPWorksException(e, "IPInfo");
			}
		}

		/// <summary>
		///   This method displays the local DNS Cache.
		/// </summary>
		/// <remarks>
		///   This method is synchronous, and displays the contents of the client's local DNS cache.
		///   <para>The entries in the DNS cache are displayed through DNSCacheEntry events. The entries can also be displayed by providing the console-based Dnscmd.exe utility with the <B>/displaydns</B> command-line parameter.</para>
		/// </remarks>
		public string DisplayDNSCache() {
			RTKCheck();
			try {
				// Returns the string the engine produces. Entries are also raised one by one
				// through FireDNSCacheEntry when the engine calls it.
				return obj.DisplayDNSCache();
			} catch(NativeException e) {
				throw new IPWorksException(e, "IPInfo");
			}
		}

		/// <summary>
		///   This method processes events from the internal message queue.
		/// </summary>
		/// <remarks>
		///   This method is not normally needed in a component-based environment.
		///   In a console application, it should be called periodically to allow the component to interact with the network stack.
		/// </remarks>
		public void DoEvents() {
			RTKCheck();
			try {
				// Lets the engine process queued work on the calling thread, so events fired from
				// here run on that thread unless invoker differs.
				obj.DoEvents();
			} catch(NativeException e) {
				throw new IPWorksException(e, "IPInfo");
			}
		}

		/// <summary>
		///   Flushes the local DNS cache.
		/// </summary>
		/// <remarks>
		///   This method flushes the DNS resolver cache, deleting the contents of the local DNS cache.
		///   There is an administrator-settable parameter on Win95/98/NT/2K that specifies the maximum number of records to cache. However, in Windows XP or later, the cache can grow without bounds and flushing the cache is the only way to reduce its size.
		/// </remarks>
		public bool FlushDNSCache() {
			RTKCheck();
			try {
				// Returns the engine's boolean result unchanged.
				return obj.FlushDNSCache();
			} catch(NativeException e) {
				throw new IPWorksException(e, "IPInfo");
			}
		}

		/// <summary>
		///   Returns the physical address of a nearby machine.
		///   <para>This method returns the physical address (MAC address) of the machine at the provided IP address. </para>
		/// </summary>
		/// <param name="IPAddress">The IP address of the machine whose physical address is to be returned.</param>
		public string GetMAC(string IPAddress) {
			RTKCheck();
			try {
				// The address string is passed through without validation, so the engine decides
				// which inputs it accepts.
				return obj.GetMAC(IPAddress);
			} catch(NativeException e) {
				throw new IPWorksException(e, "IPInfo");
			}
		}
		
		/// <summary>
		///   Resets the component to its initial state.
		/// </summary>
		/// <remarks>
		///   This method resets or clears the data stored from previous IPInfo Resolve and DHCP operations. This method only resets IPInfo properties, events, and methods. It does not release any OS-specific DHCP leases created by previous operations. To release the local IP address from the DHCP server, use the DHCPRelease method.
		/// </remarks>
		public void Reset() {
			RTKCheck();
			try {
				// Clears engine-held results only. rtk, lob and event subscriptions on this
				// component are left untouched.
				obj.Reset();
			} catch(NativeException e) {
				throw new IPWorksException(e, "IPInfo");
			}
		}

		/// <summary>
		///   Resolves an IP Address to its name representation.
		///   <para>This method resolves an IP Address to its name representation.</para>
		/// </summary>
		/// <param name="hostAddress">The IP address of the host.</param>
		public string ResolveAddress(string hostAddress) {
			RTKCheck();
			try {
				// Returns the engine's answer for the given address without changing HostAddress
				// through this class.
				return obj.ResolveAddress(hostAddress);
			} catch(NativeException e) {
				throw new IPWorksException(e, "IPInfo");
			}
		}

		/// <summary>
		///   Resolves a hostname to its IP Address representation.
		///   <para>This method resolves a hostname to its IP Address representation.</para>
		/// </summary>
		/// <param name="hostName">The name of the host (ex.  www.google.ca ).</param>
		public string ResolveName(string hostName) {
			RTKCheck();
			try {
				// Returns the engine's result for the name, after the same license check and error
				// wrapping as the other methods.
				return obj.ResolveName(hostName);
			} catch(NativeException e) {
				throw new IPWorksException(e, "IPInfo");
			}
		}

	}
}
