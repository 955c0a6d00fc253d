/*
 * Wraps a ProtocolEngine that performs NTP/SNTP time requests. The engine's settings appear as
 * designer-visible properties and its operations as methods. The constructor sets the engine's
 * default protocol, timeout and server, then validates licensing either through a supplied runtime
 * key or through LicenseManager and the NetClockExtraValues provider. Each public operation first
 * runs the runtime-key check, then forwards to the engine and rethrows NativeException as
 * IPWorksException. Engine errors reach subscribers through FireError, which can marshal them
 * while holding the same syncObj that the engine was given.
 */
namespace nsoftware.IPWorks {
	using System;
	using System.ComponentModel;
	using System.Threading;
	using CertificateTools;

	/// <summary>
	///   The Component provides client-side Network Time Server (NTP/SNTP) functionality.
	/// </summary>
	/// <remarks>
	///   <para>
	///   This Component provides functions to get and set the current time with an NTP or SNTP server. When
	///   a Component is used to request the time from a server, the exchange of data is similar to that of
	///   any other client-oriented Component; the client connects to the server, makes a request, and then
	///   processes the response.
	///   </para>
	/// 
	///   <para>
	///   The <see cref="GetAndSetTime">GetAndSetTime</see> method includes the ability to automatically set
	///   the time of the the calling system to the time returned by the time server. This feature is useful
	///   for synchonizing the clock on a machine with a master time clock.
	///   </para>
	/// </remarks>
	///
	[DefaultEvent("OnError")]
	[LicenseProvider(typeof(NetClockExtraValues))]
	public class NetClock : System.ComponentModel.Component, IErrorListener {
		/// <summary>
		/// Engine that does the protocol work; every property and operation below forwards to it.
		/// </summary>
		private ProtocolEngine obj;
		/// <summary>
		/// Lock object shared with the engine and held by InvokeEvent while it waits for a posted
		/// handler to finish.
		/// </summary>
		private object syncObj;
		/// <summary>
		/// Runtime key in use, supplied through the constructor or RuntimeLicense, or derived by
		/// the RuntimeLicense getter.
		/// </summary>
		private string rtk;
		/// <summary>
		/// Set once RTKCheck has validated rtk, so later calls skip the check.
		/// </summary>
		private bool rtk_pass;
		/// <summary>
		/// License returned by LicenseManager.Validate, kept so MyDispose can release it; it stays
		/// null when a key was passed to the constructor.
		/// </summary>
		private License lob;
		/// <summary>
		/// Context through which FireError marshals the error event when it is set and differs from
		/// the caller's context.
		/// </summary>
		private SynchronizationContext invoker;

		private static readonly object licenseManagerLock = new object();
		private static object httpCtx = null;

		public delegate void OnErrorHandler(object sender, NetClockErrorEventArgs e);

		/// <summary>
		/// Returns httpCtx when set, otherwise the fallback; any exception gives null, and with
		/// null the constructor skips the runtime-context validation branch.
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
		///   NetClock component constructor.
		/// </summary>
		public NetClock() : this(null, null) {
		}

		/// <summary>
		///   Creates a NetClock object that uses the given runtime license.
		/// </summary>
		public NetClock(string rtk) : this(null, rtk) {
		}

		/// <summary>
		///   Creates a NetClock object and adds it to the given container.
		/// </summary>
		public NetClock(IContainer container) : this(container, null) {
		}

		/// <summary>
		///   Creates a NetClock object, adds it to the given container and uses the given runtime license.
		/// </summary>
		public NetClock(IContainer container, string rtk) {
			if (container != null) {
				container.Add(this);
			}
			// A NativeException during engine setup is swallowed, so construction still goes on to
			// licensing.
			try {
				syncObj = new object();
				obj = new ProtocolEngine(this, syncObj);
				obj.SetProductName("IPWorks");
				obj.SetBuildNumber("9785");
				obj.SetProtocol(1);
				obj.SetTimeout(60);
				obj.SetTimeServer("pool.ntp.org");
			} catch (NativeException) {
			}
			// An explicit key skips LicenseManager: it is stored and checked, and the constructor
			// returns with lob left null.
			if (rtk != null) {
				this.rtk = rtk;
				RTKCheck();
				return;
			}
			// With a host context at run time, validation runs under a temporary
			// RuntimeLicenseContext; the global context is locked meanwhile and restored in
			// finally, and a failed validation is swallowed so construction still succeeds.
			if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
				lock (typeof(LicenseManager)) {
					LicenseContext previousContext = LicenseManager.CurrentContext;
					try {
						LicenseManager.CurrentContext = new RuntimeLicenseContext();
						LicenseManager.LockContext(licenseManagerLock);
						LicenseManager.Validate(typeof(NetClock), this);
						return;
					} catch (Exception) {
						return;
					} finally {
						LicenseManager.UnlockContext(licenseManagerLock);
						LicenseManager.CurrentContext = previousContext;
					}
				}
			}
			// LicenseManager asks the NetClockExtraValues provider named in the class attribute
			// and throws LicenseException if no valid license is granted.
			lob = LicenseManager.Validate(typeof(NetClock), this);
		}

		[
			ParenthesizePropertyName(true),
			Editor("nsoftware.IPWorks.AboutNetClockTypeEditor, nsoftware.IPWorks.Design, Version=26.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a"),
			Description("Information about the component. Click to visit the product web page."),
			DefaultValue("IPWorks 2026 - www.componentvendor.example")
		]
		public string About {
			get {
				return "IPWorks 2026 [Build 9785]";
			}
			// Assignments are ignored; the getter always returns the same fixed text.
			set {
			}
		}

		[
			DefaultValue(""),
			Category("NetClock"),
			Description("Runtime license key (derived automatically from the development license)."),
			Browsable(false),
			DesignerSerializationVisibility(DesignerSerializationVisibility.Content)
		]
		public string RuntimeLicense {
			get {
				// A cached non-empty key wins; otherwise one is derived and cached, and a failure
				// leaves rtk null so the getter returns an empty string.
				if (rtk != null && rtk.Length > 0) {
					return rtk;
				}
				try {
					int resultCode = 0;
					rtk = LicenseHelper.GetRuntimeKey(43, typeof(NetClock), ref resultCode);
				} catch (Exception) {
				}
				return rtk ?? "";
			}
			// Null or empty assignments are ignored; "-" is first stored and then replaced by
			// null, so the next get derives a fresh key.
			set {
				if (value != null && value.Length > 0) {
					rtk = value;
				}
				if (value == "-") {
					rtk = null;
				}
			}
		}

		private void RTKCheck() {
			// rtk_pass is set only after CheckRuntimeKey returns, so a check that throws is tried
			// again on the next call.
			if (!rtk_pass) {
				LicenseHelper.CheckRuntimeKey(43, typeof(NetClock), rtk);
				rtk_pass = true;
			}
		}

		private void MyDispose() {
			if (lob != null) {
				lob.Dispose();
				// Nulled so a second Dispose does not release the license again.
				lob = null;
			}
			if (obj != null) {
				obj.Dispose();
			}
		}

		/// <summary>
		/// base.Dispose is in finally, so it still runs if releasing the license or engine throws.
		/// </summary>
		protected override void Dispose(bool disposing) {
			try {
				MyDispose();
			} finally {
				base.Dispose(disposing);
			}
		}

		[
		  Description("Fired when information is available about errors during data delivery.")
		]
		public event NetClock.OnErrorHandler OnError;

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description) {
			if (OnError != null) {
				NetClockErrorEventArgs e = new NetClockErrorEventArgs();
				// Charset is taken from the engine's current setting at the moment the event is
				// raised.
				e.Charset = obj.GetCharset();
				e._ErrorCode = errorCode;
				e._Description = description;
				try {
					// Marshals through invoker only when one is set and the caller is on a
					// different context; otherwise the handler runs synchronously on the raising
					// thread.
					if (invoker != null & !(invoker == SynchronizationContext.Current)) {
						InvokeEvent(OnError, e);
					} else {
						OnError(this, e);
					}
				} catch (Exception ex) {
					// A handler exception does not propagate to the caller; it is wrapped with
					// code -1 and passed to the engine's ReportError.
					NativeException handlerError = new NativeException(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
					obj.ReportError(handlerError);
				}
			}
		}

		private void ReportEventError(NativeException ce) {
			if (OnError != null) {
				NetClockErrorEventArgs e = new NetClockErrorEventArgs();
				e._ErrorCode = ce.GetCode();
				e._Description = ce.GetMessage();
				OnError(this, e);
			}
		}

		[
			Description("If set to a valid Control, all event calls are synchronized through it."),
			DefaultValue((string)null),
			Browsable(true)
		]
		public SynchronizationContext InvokeThrough {
			// Both accessors throw on this target framework, so invoker cannot be assigned through
			// this property.
			get {
				throw new IPWorksException("InvokeThrough is not supported in net6.0", null, "NetClock");
			}
			set {
				throw new IPWorksException("InvokeThrough is not supported in net6.0", null, "NetClock");
			}
		}

		private void InvokeEvent(Delegate onEventDelegate, object onEventArgs) {
			bool finished;
			System.Exception handlerError = null;
			// Posts the handler to invoker and blocks, waiting on syncObj in 10 ms steps, until
			// the callback's finally sets finished; the handler's exception, unwrapped from
			// DynamicInvoke's TargetInvocationException, is rethrown here for FireError to report.
			lock (syncObj) {
				finished = false;
				invoker.Post(new SendOrPostCallback((object state) => {
					try {
						onEventDelegate.DynamicInvoke(new object[] { this, onEventArgs });
					} catch (System.Exception ex) { handlerError = ex.InnerException ?? ex; } finally {
						finished = true;
					}
				}), null);
				while (!finished) {
					ThreadWaiter.Wait(syncObj, 10);
				}
				if (handlerError != null) throw handlerError;
			}
		}

		[
			Description("Gets or sets an object that can be used to synchronize access to this component."),
			Browsable(false),
			DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
		]
		public object SyncRoot {
			get {
				// The sync root is stored and returned by the engine, not by this wrapper.
				return obj.GetSyncRoot();
			}
			set {
				obj.SetSyncRoot(value);
			}
		}

		[
			Category("NetClock"),
			Description("The current status of the component."),
			DefaultValue(true),
			ReadOnly(true),
			Browsable(true),
			DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
		]
		public bool Idle {
			// The properties below share this pattern: the engine holds the value and a
			// NativeException is rethrown as IPWorksException tagged "NetClock".
			get {
				try {
					return obj.IsIdle();
				} catch (NativeException e) {
					throw new IPWorksException(e, "NetClock");
				}
			}
		}

		[
			Category("NetClock"),
			Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted."),
			DefaultValue(""),
			Browsable(true),
			DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
		]
		public string LocalHost {
			get {
				try {
					return obj.GetLocalHost();
				} catch (NativeException e) {
					throw new IPWorksException(e, "NetClock");
				}
			}
			set {
				try {
					obj.SetLocalHost(value);
				} catch (NativeException e) {
					throw new IPWorksException(e, "NetClock");
				}
			}
		}

		[
			Category("NetClock"),
			Description("This property includes the time returned by the TimeServer converted to local time."),
			DefaultValue(""),
			ReadOnly(true),
			Browsable(false),
			DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
		]
		public string LocalTime {
			get {
				try {
					return obj.GetLocalTime();
				} catch (NativeException e) {
					throw new IPWorksException(e, "NetClock");
				}
			}
		}

		[
			Category("NetClock"),
			Description("This property is the protocol used by the component."),
			DefaultValue(NetClockProtocols.tpSNTP),
			Browsable(true),
			DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)
		]
		public NetClockProtocols Protocol {
			get {
				try {
					// The enum and the engine's integer code are converted by plain casts, so an
					// integer outside the enum passes through unchecked.
					return (NetClockProtocols)obj.GetProtocol();
				} catch (NativeException e) {
					throw new IPWorksException(e, "NetClock");
				}
			}
			set {
				try {
					obj.SetProtocol((int)value);
				} catch (NativeException e) {
					throw new IPWorksException(e, "NetClock");
				}
			}
		}

		[
			Category("NetClock"),
			Description("This property includes the time returned by the TimeServer ."),
			DefaultValue(""),
			ReadOnly(true),
			Browsable(false),
			DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
		]
		public string ServerTime {
			get {
				try {
					return obj.GetServerTime();
				} catch (NativeException e) {
					throw new IPWorksException(e, "NetClock");
				}
			}
		}

		[
			Category("NetClock"),
			Description("The timeout for the component."),
			DefaultValue(60),
			Browsable(true),
			DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)
		]
		public int Timeout {
			get {
				try {
					return obj.GetTimeout();
				} catch (NativeException e) {
					throw new IPWorksException(e, "NetClock");
				}
			}
			set {
				try {
					obj.SetTimeout(value);
				} catch (NativeException e) {
					throw new IPWorksException(e, "NetClock");
				}
			}
		}

		[
			Category("NetClock"),
			Description("This property includes the User Datagram Protocol (UDP) port where the remote time server is listening."),
			DefaultValue(123),
			Browsable(false),
			DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
		]
		public int TimePort {
			get {
				try {
					return obj.GetTimePort();
				} catch (NativeException e) {
					throw new IPWorksException(e, "NetClock");
				}
			}
			set {
				try {
					obj.SetTimePort(value);
				} catch (NativeException e) {
					throw new IPWorksException(e, "NetClock");
				}
			}
		}

		[
			Category("NetClock"),
			Description("This property includes the time server from which to request the time."),
			DefaultValue("pool.ntp.org"),
			Browsable(true),
			DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)
		]
		public string TimeServer {
			get {
				try {
					return obj.GetTimeServer();
				} catch (NativeException e) {
					throw new IPWorksException(e, "NetClock");
				}
			}
			set {
				try {
					obj.SetTimeServer(value);
				} catch (NativeException e) {
					throw new IPWorksException(e, "NetClock");
				}
			}
		}

		public string Config(string configurationString) {
			// Some keys are answered here without the runtime-key check or the engine;
			// "MajorVersion", for example, returns "26" directly.
			if (configurationString == "NodeID") {
				return NodeIdProvider.GetNodeId();
			}
			if (configurationString == "BuildInfo") {
				return "26.0.9785";
			}
			if (configurationString == "MajorVersion") {
				return "26";
			}
			if (configurationString == "LicenseInfo") {
				return LicenseHelper.GetLicenseInfo(43, typeof(NetClock), rtk, "");
			}
			// Text after "SetEditionAndPlat=" goes to LicenseHelper, and an empty string is
			// returned without reaching the engine.
			if (configurationString != null && configurationString.StartsWith("SetEditionAndPlat=", StringComparison.InvariantCulture)) {
				LicenseHelper.SetEditionAndPlatform(configurationString.Substring("SetEditionAndPlat=".Length));
				return "";
			}
			// A setting such as "UseFIPSCompliantAPI=true" (leading spaces and case ignored, '='
			// required after the first character) turns on FIPS mode in LicenseHelper and still
			// falls through to the engine.
			if (configurationString != null && configurationString.Trim().StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0) {
				LicenseHelper.EnableFipsMode(rtk);
			}
			// Every other key, including null, reaches the engine only after the runtime-key
			// check.
			RTKCheck();
			try {
				return obj.Config(configurationString);
			} catch (NativeException e) {
				throw new IPWorksException(e, "NetClock");
			}
		}

		/// <summary>
		/// Like each operation below, this checks the runtime key before forwarding, so a rejected
		/// key throws before the engine is called.
		/// </summary>
		public void DoEvents() {
			RTKCheck();
			try {
				obj.DoEvents();
			} catch (NativeException e) {
				throw new IPWorksException(e, "NetClock");
			}
		}

		public void GetAndSetTime() {
			RTKCheck();
			try {
				obj.GetAndSetTime();
			} catch (NativeException e) {
				throw new IPWorksException(e, "NetClock");
			}
		}

		public void GetTime() {
			RTKCheck();
			try {
				obj.GetTime();
			} catch (NativeException e) {
				throw new IPWorksException(e, "NetClock");
			}
		}

		public void Interrupt() {
			RTKCheck();
			try {
				obj.Interrupt();
			} catch (NativeException e) {
				throw new IPWorksException(e, "NetClock");
			}
		}

		/// <summary>
		/// Reset follows the same order: runtime-key check first, then the engine call.
		/// </summary>
		public void Reset() {
			RTKCheck();
			try {
				obj.Reset();
			} catch (NativeException e) {
				throw new IPWorksException(e, "NetClock");
			}
		}
	}
}
